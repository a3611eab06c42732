/*
 * Receives remote window share add, remove and state updates with the sharing participant.
 */
using DorriVo.MediaEngine.Conference;
using DorriVo.Entities.Enums;

namespace DorriVo.MediaEngine.ListenerInterface
{
    public interface IDorriVoRemoteWindowShareListener
    {
        void OnRemoteWindowShareAdded(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant);

        /// <summary>
        /// isDisconnected defaults to false here, while the view model's matching method requires
        /// it.
        /// </summary>
        void OnRemoteWindowShareRemoved(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant, bool isDisconnected = false);

        void OnRemoteWindowShareStateUpdated(IDorriVoRemoteWindowShare remoteWindowShare,
            IDorriVoParticipant participant, DorriVoDeviceState state);
    }
}
