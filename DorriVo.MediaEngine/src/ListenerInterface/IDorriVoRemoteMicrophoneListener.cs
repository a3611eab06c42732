/*
 * Receives remote microphone add, remove and state updates with the owning participant.
 */
using DorriVo.MediaEngine.Conference;
using DorriVo.Entities.Enums;

namespace DorriVo.MediaEngine.ListenerInterface
{
    public interface IDorriVoRemoteMicrophoneListener
    {
        void OnRemoteMicrophoneAdded(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant);

        void OnRemoteMicrophoneRemoved(IDorriVoRemoteMicrophone remoteMicrophone, IDorriVoParticipant participant);

        void OnRemoteMicrophoneStateUpdated(IDorriVoRemoteMicrophone remoteMicrophone,
            IDorriVoParticipant participant, DorriVoDeviceState state);

        /// <summary>
        /// Same signature as OnRemoteMicrophoneStateUpdated and as
        /// IConferenceViewModel.RemoteMicrophoneStateUpdated; implementers must provide both
        /// methods here.
        /// </summary>
        void RemoteMicrophoneStateUpdated(IDorriVoRemoteMicrophone remoteMicrophone,
            IDorriVoParticipant participant, DorriVoDeviceState state);
    }
}
