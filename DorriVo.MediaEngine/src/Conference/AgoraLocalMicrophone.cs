using DorriVo.Entities.Enums;
using DorriVo.MediaEngine.Interfaces;

namespace DorriVo.MediaEngine.Conference
{
    /// <summary>
    /// A fixed snapshot of a microphone's id and name as the engine lists it. Volume, noise
    /// suppression, audio dumps and DTMF go through the engine as a whole (AgoraConnectorWrapper),
    /// so the per-device calls report that they are not supported.
    /// </summary>
    internal class AgoraLocalMicrophone : AgoraLocalDevice, IDorriVoLocalMicrophone
    {
        public AgoraLocalMicrophone(string id, string name) : base(id, name)
        {
        }

        public bool EnableDebugRecording(string dir)
        {
            return false;
        }

        public bool DisableDebugRecording()
        {
            return false;
        }

        public bool IsDebugRecordingEnabled()
        {
            return false;
        }

        public bool SetAutoGain(bool autoGain)
        {
            return false;
        }

        public bool SetEchoCancellation(IDorriVoLocalSpeaker speaker, bool isEnable)
        {
            return false;
        }

        public bool SetVoiceProcessing(bool voiceProcessing, DorriVoVoiceProcessingMode mode)
        {
            return false;
        }

        public void SetVolume(uint volumePercent)
        {
        }

        public void PlayTone(char dtmfChar)
        {
        }
    }
}
