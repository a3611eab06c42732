using System;

namespace agora.rtc
{
    /// <summary>
    /// A fixed list of stand-in devices and the one selected, the first until another is set.
    /// </summary>
    internal class DeviceList
    {
        private readonly DeviceInfo[] _devices;

        public DeviceList(params DeviceInfo[] devices)
        {
            _devices = devices;
            Selected = devices[0];
        }

        public DeviceInfo Selected { get; private set; }

        public bool Muted { get; set; }

        public DeviceInfo[] Enumerate()
        {
            return (DeviceInfo[])_devices.Clone();
        }

        /// <summary>An id not in the list fails and keeps the selection.</summary>
        public ERROR_CODE_TYPE Select(string deviceId)
        {
            int index = Array.FindIndex(_devices, d => d.deviceId == deviceId);
            if (index < 0)
            {
                return ERROR_CODE_TYPE.ERROR_FAILED;
            }

            Selected = _devices[index];
            return ERROR_CODE_TYPE.ERROR_OK;
        }
    }

    internal sealed class VideoDeviceManager : IVideoDeviceManager
    {
        private readonly DeviceList _cameras = new DeviceList(new DeviceInfo("camera-1", "Stand-in Camera"));

        public DeviceInfo[] EnumerateVideoDevices() => _cameras.Enumerate();

        public ERROR_CODE_TYPE SetDevice(string deviceId) => _cameras.Select(deviceId);
    }

    /// <summary>Muting reports the device's mute change to the engine's handler, as the system mixer would.</summary>
    internal sealed class AudioPlaybackDeviceManager : IAudioPlaybackDeviceManager
    {
        private readonly AgoraRtcEngine _engine;
        private readonly DeviceList _speakers = new DeviceList(new DeviceInfo("speaker-1", "Stand-in Speakers"),
                                                               new DeviceInfo("speaker-2", "Stand-in Headphones"));

        public AudioPlaybackDeviceManager(AgoraRtcEngine engine)
        {
            _engine = engine;
        }

        public DeviceInfo[] EnumeratePlaybackDevices() => _speakers.Enumerate();
        public DeviceInfo GetPlaybackDeviceInfo() => _speakers.Selected;
        public ERROR_CODE_TYPE SetPlaybackDevice(string deviceId) => _speakers.Select(deviceId);
        /// <summary>
        /// Does nothing here, where the SDK switches to follow the system's default device.
        /// </summary>
        public ERROR_CODE_TYPE FollowSystemPlaybackDevice(bool enable) => ERROR_CODE_TYPE.ERROR_OK;
        public bool GetPlaybackDeviceMute() => _speakers.Muted;

        public ERROR_CODE_TYPE SetPlaybackDeviceMute(bool mute)
        {
            _speakers.Muted = mute;
            _engine.Raise(h => h.OnAudioDeviceVolumeChanged(MEDIA_DEVICE_TYPE.AUDIO_PLAYOUT_DEVICE, 255, mute));
            return ERROR_CODE_TYPE.ERROR_OK;
        }

        public ERROR_CODE_TYPE StartPlaybackDeviceTest(string testAudioFilePath)
        {
            _engine.Raise(h => h.OnAudioDeviceTestVolumeIndication(AudioDeviceTestVolumeType.SPEAK_DEVICE, 128));
            return ERROR_CODE_TYPE.ERROR_OK;
        }

        public ERROR_CODE_TYPE StopPlaybackDeviceTest() => ERROR_CODE_TYPE.ERROR_OK;
    }

    internal sealed class AudioRecordingDeviceManager : IAudioRecordingDeviceManager
    {
        private readonly AgoraRtcEngine _engine;
        private readonly DeviceList _microphones = new DeviceList(new DeviceInfo("microphone-1", "Stand-in Microphone"),
                                                                  new DeviceInfo("microphone-2", "Stand-in Headset Microphone"));

        public AudioRecordingDeviceManager(AgoraRtcEngine engine)
        {
            _engine = engine;
        }

        public DeviceInfo[] EnumerateRecordingDevices() => _microphones.Enumerate();
        public DeviceInfo GetRecordingDeviceInfo() => _microphones.Selected;
        public ERROR_CODE_TYPE SetRecordingDevice(string deviceId) => _microphones.Select(deviceId);
        public ERROR_CODE_TYPE FollowSystemRecordingDevice(bool enable) => ERROR_CODE_TYPE.ERROR_OK;

        public ERROR_CODE_TYPE SetRecordingDeviceMute(bool mute)
        {
            _microphones.Muted = mute;
            _engine.Raise(h => h.OnAudioDeviceVolumeChanged(MEDIA_DEVICE_TYPE.AUDIO_RECORDING_DEVICE, 255, mute));
            return ERROR_CODE_TYPE.ERROR_OK;
        }

        /// <summary>
        /// One fixed level of 128 is raised once and the interval ignored, where the SDK reports
        /// measured levels at that interval.
        /// </summary>
        public ERROR_CODE_TYPE StartRecordingDeviceTest(int indicationInterval)
        {
            _engine.Raise(h => h.OnAudioDeviceTestVolumeIndication(AudioDeviceTestVolumeType.MIC_DEVICE, 128));
            return ERROR_CODE_TYPE.ERROR_OK;
        }

        public ERROR_CODE_TYPE StopRecordingDeviceTest() => ERROR_CODE_TYPE.ERROR_OK;
    }
}
