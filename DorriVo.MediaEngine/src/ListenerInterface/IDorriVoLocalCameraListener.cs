/*
 * Receives local camera add, remove, selection and state notifications with the
 * IDorriVoLocalCamera wrapper; state updates also carry a DorriVoDeviceState.
 */
using DorriVo.MediaEngine.Interfaces;
using DorriVo.Entities.Enums;

namespace DorriVo.MediaEngine.ListenerInterface
{
    public interface IDorriVoLocalCameraListener
    {
        void OnLocalCameraAdded(IDorriVoLocalCamera localCamera);

        void OnLocalCameraRemoved(IDorriVoLocalCamera localCamera);

        void OnLocalCameraSelected(IDorriVoLocalCamera localCamera);

        void OnLocalCameraStateUpdated(IDorriVoLocalCamera localCamera, DorriVoDeviceState state);
    }
}
