/*
 * Receives connection success, failure with a reason, and disconnect with a reason.
 */
using DorriVo.Entities.Enums;

namespace DorriVo.MediaEngine.ListenerInterface
{
    public interface IDorriVoConnectionListener
    {
        void OnSuccess();

        /// <summary>
        /// showErrorDialog defaults to true.
        /// </summary>
        void OnFailure(TaltalixConnectorFailReason reason, bool showErrorDialog = true);

        void OnDisconnected(TaltalixConnectorDisconnectReason reason);
    }
}
