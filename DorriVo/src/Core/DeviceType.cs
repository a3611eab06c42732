using agora.rtc;

namespace NORVITRO.Core
{
    /// <summary>
    /// Device kinds the audio device test takes: the speaker plays a file, the microphone records.
    /// </summary>
    public static class DeviceType
    {
        public const int VIDYO_DEVICETYPE_SPEAKER = (int)MEDIA_DEVICE_TYPE.AUDIO_PLAYBACK_DEVICE;

        public const int VIDYO_DEVICETYPE_MICROPHONE = (int)MEDIA_DEVICE_TYPE.AUDIO_RECORDING_DEVICE;
    }
}
