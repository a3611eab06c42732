/*
 * View model side of remote window share add, remove and state events, each paired with the
 * sharing participant.
 */
using DorriVo.Entities.Enums;
using DorriVo.MediaEngine.Conference;

namespace DorriVo.MediaEngine.Interfaces
{
    public interface IRemoteWindowShareListenerViewModel
    {
        void OnRemoteWindowShareAdded(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant);

        /// <summary>
        /// isDisconnected is required here but optional, defaulting to false, on
        /// IDorriVoRemoteWindowShareListener.
        /// </summary>
        void OnRemoteWindowShareRemoved(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant, bool isDisconnected);

        void OnRemoteWindowShareStateUpdated(IDorriVoRemoteWindowShare remoteWindowShare, IDorriVoParticipant participant, DorriVoDeviceState state);
    }
}
