/*
 * Local microphone wrapper covering identity, debug recording, gain, echo cancellation against a
 * given speaker, voice processing mode, volume, DTMF tones and the native object.
 */
using DorriVo.Entities.Enums;

namespace DorriVo.MediaEngine.Interfaces
{
    public interface IDorriVoLocalMicrophone
    {
        bool DisableDebugRecording();

        bool EnableDebugRecording(string dir);

        string GetId();

        string GetName();

        bool IsDebugRecordingEnabled();

        bool SetAutoGain(bool autoGain);

        bool SetEchoCancellation(IDorriVoLocalSpeaker speaker, bool isEnable);

        bool SetVoiceProcessing(bool voiceProcessing, DorriVoVoiceProcessingMode mode);

        /// <summary>
        /// Volume is given as a uint percentage.
        /// </summary>
        void SetVolume(uint volumePercent);

        object GetNativeObject();

        void PlayTone(char dtmfChar);
    }
}
