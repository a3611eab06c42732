/*
 * View model side of connection outcomes, with async success, failure and disconnect handlers
 * mirroring IDorriVoConnectionListener.
 */
using DorriVo.Entities.Enums;
using System.Threading.Tasks;

namespace DorriVo.MediaEngine.Interfaces
{
    public interface IConnectionListenerViewModel
    {
        void RegisterNotifications();
        void UnRegisterNotifications();

        Task HandleVidyoOnSuccess();

        /// <summary>
        /// showOkDialog defaults to true and isReconnectFailed to false.
        /// </summary>
        Task HandleVidyoOnFailure(TaltalixConnectorFailReason reason, bool showOkDialog = true, bool isReconnectFailed = false);

        Task HandleVidyoOnDisconnected(TaltalixConnectorDisconnectReason reason);
    }
}
