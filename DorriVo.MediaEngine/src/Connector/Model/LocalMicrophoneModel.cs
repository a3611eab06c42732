using GalaSoft.MvvmLight;
using DorriVo.MediaEngine.Interfaces;

namespace Connector.Model
{
    /// <summary>
    /// A local microphone as the device lists and the UI see it, with the engine microphone's
    /// processing and debug recording calls.
    /// </summary>
    public class LocalMicrophoneModel : ObservableObject
    {
        private bool _isStreamingAudio;

        public LocalMicrophoneModel(IDorriVoLocalMicrophone localMicrophone)
        {
            Object = localMicrophone;
        }

        public IDorriVoLocalMicrophone Object { get; }

        public string Id => Object?.GetId();

        public string DisplayName => Object?.GetName();

        /// <summary>True for the one selected microphone.</summary>
        public bool IsStreamingAudio
        {
            get => _isStreamingAudio;
            set => Set(ref _isStreamingAudio, value);
        }

        /// <summary>
        /// Echo cancellation works against the speaker being played; both results must succeed.
        /// </summary>
        public bool SetAudioProcessing(IDorriVoLocalSpeaker speaker, bool echoCancellation, bool autoGain)
        {
            bool echoSet = Object?.SetEchoCancellation(speaker, echoCancellation) ?? false;
            bool gainSet = Object?.SetAutoGain(autoGain) ?? false;
            return echoSet && gainSet;
        }

        public bool EnableDebugRecording(string dir)
        {
            return Object?.EnableDebugRecording(dir) ?? false;
        }

        public bool DisableDebugRecording()
        {
            return Object?.DisableDebugRecording() ?? false;
        }

        public bool IsDebugRecordingEnabled()
        {
            return Object?.IsDebugRecordingEnabled() ?? false;
        }
    }
}
