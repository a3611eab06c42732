/*
 * Receives remote camera add, remove and state updates, each with the owning participant; state
 * updates also carry a DorriVoDeviceState.
 */
using DorriVo.MediaEngine.Conference;
using DorriVo.Entities.Enums;

namespace DorriVo.MediaEngine.ListenerInterface
{
    public interface IDorriVoRemoteCameraListener
    {
        void OnRemoteCameraAdded(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant);

        void OnRemoteCameraRemoved(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant);

        void OnRemoteCameraStateUpdated(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant,
            DorriVoDeviceState state);
    }
}
