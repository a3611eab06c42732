/*
 * Receives local microphone add, remove, selection and state notifications with the
 * IDorriVoLocalMicrophone wrapper; state updates also carry a DorriVoDeviceState.
 */
using DorriVo.MediaEngine.Interfaces;
using DorriVo.Entities.Enums;

namespace DorriVo.MediaEngine.ListenerInterface
{
    public interface IDorriVoLocalMicrophoneListener
    {
        void OnLocalMicrophoneAdded(IDorriVoLocalMicrophone localMicrophone);

        void OnLocalMicrophoneRemoved(IDorriVoLocalMicrophone localMicrophone);

        void OnLocalMicrophoneSelected(IDorriVoLocalMicrophone localMicrophone);

        void OnLocalMicrophoneStateUpdated(IDorriVoLocalMicrophone localMicrophone, DorriVoDeviceState state);
    }
}
