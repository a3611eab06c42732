// Stand-in for the engine and device-manager interfaces of the Agora RTC SDK for Windows: the
// calls the client and ObreNex make. Every engine call returns ERROR_CODE_TYPE.
namespace agora.rtc
{
    public interface IAgoraRtcEngine
    {
        ERROR_CODE_TYPE Initialize(RtcEngineContext context);
        ERROR_CODE_TYPE InitEventHandler(IAgoraRtcEngineEventHandler engineEventHandler);
        void Dispose(bool sync = false);

        ERROR_CODE_TYPE SetChannelProfile(CHANNEL_PROFILE_TYPE profile);
        ERROR_CODE_TYPE SetClientRole(CLIENT_ROLE_TYPE role);
        ERROR_CODE_TYPE SetCloudProxy(CLOUD_PROXY_TYPE proxyType);
        ERROR_CODE_TYPE SetParameters(string parameters);
        ERROR_CODE_TYPE JoinChannel(string token, string channelId, string info, uint uid);
        ERROR_CODE_TYPE JoinChannel(string token, string channelId, string info, uint uid, ChannelMediaOptions options);
        ERROR_CODE_TYPE LeaveChannel();

        ERROR_CODE_TYPE EnableAudio();
        ERROR_CODE_TYPE DisableAudio();
        ERROR_CODE_TYPE SetAudioProfile(AUDIO_PROFILE_TYPE profile, AUDIO_SCENARIO_TYPE scenario);
        ERROR_CODE_TYPE EnableAudioVolumeIndication(int interval, int smooth, bool reportVad);
        ERROR_CODE_TYPE MuteLocalAudioStream(bool mute);
        ERROR_CODE_TYPE AdjustRecordingSignalVolume(int volume);
        ERROR_CODE_TYPE AdjustPlaybackSignalVolume(int volume);
        ERROR_CODE_TYPE AdjustLoopbackRecordingSignalVolume(int volume);
        ERROR_CODE_TYPE EnableLoopbackRecording(bool enabled, string deviceName);
        ERROR_CODE_TYPE EnableDeepLearningDenoise(bool enabled);

        ERROR_CODE_TYPE EnableVideo();
        ERROR_CODE_TYPE DisableVideo();
        ERROR_CODE_TYPE EnableLocalVideo(bool enabled);
        ERROR_CODE_TYPE MuteLocalVideoStream(bool mute);
        ERROR_CODE_TYPE MuteRemoteVideoStream(uint uid, bool mute);
        ERROR_CODE_TYPE MuteAllRemoteVideoStreams(bool muted);
        ERROR_CODE_TYPE StartPreview();
        ERROR_CODE_TYPE StopPreview();
        ERROR_CODE_TYPE SetupLocalVideo(VideoCanvas canvas);
        ERROR_CODE_TYPE SetupRemoteVideo(VideoCanvas canvas);
        ERROR_CODE_TYPE SetLocalRenderMode(RENDER_MODE_TYPE renderMode, VIDEO_MIRROR_MODE_TYPE mirrorMode);
        ERROR_CODE_TYPE SetVideoEncoderConfiguration(VideoEncoderConfiguration config);
        ERROR_CODE_TYPE EnableDualStreamMode(bool enabled);
        ERROR_CODE_TYPE SetRemoteVideoStreamType(uint uid, REMOTE_VIDEO_STREAM_TYPE streamType);
        ERROR_CODE_TYPE SetLocalPublishFallbackOption(STREAM_FALLBACK_OPTIONS option);
        ERROR_CODE_TYPE SetRemoteSubscribeFallbackOption(STREAM_FALLBACK_OPTIONS option);
        ERROR_CODE_TYPE EnableVirtualBackground(bool enabled, VirtualBackgroundSource backgroundSource);

        ScreenCaptureSourceInfo[] GetScreenCaptureSources(SIZE thumbSize, SIZE iconSize, bool includeScreen);
        ERROR_CODE_TYPE StartScreenCaptureByDisplayId(uint displayId, Rectangle regionRect, ScreenCaptureParameters captureParams);
        ERROR_CODE_TYPE StartScreenCaptureByWindowId(uint windowId, Rectangle regionRect, ScreenCaptureParameters captureParams);
        ERROR_CODE_TYPE UpdateScreenCaptureParameters(ScreenCaptureParameters captureParams);
        ERROR_CODE_TYPE StopScreenCapture();

        ERROR_CODE_TYPE StartLastmileProbeTest(LastmileProbeConfig config);
        ERROR_CODE_TYPE StopLastmileProbeTest();

        IVideoDeviceManager GetAgoraRtcVideoDeviceManager();
        IAudioPlaybackDeviceManager GetAgoraRtcAudioPlaybackDeviceManager();
        IAudioRecordingDeviceManager GetAgoraRtcAudioRecordingDeviceManager();
    }

    public interface IVideoDeviceManager
    {
        DeviceInfo[] EnumerateVideoDevices();
        ERROR_CODE_TYPE SetDevice(string deviceId);
    }

    public interface IAudioPlaybackDeviceManager
    {
        DeviceInfo[] EnumeratePlaybackDevices();
        DeviceInfo GetPlaybackDeviceInfo();
        ERROR_CODE_TYPE SetPlaybackDevice(string deviceId);
        ERROR_CODE_TYPE FollowSystemPlaybackDevice(bool enable);
        ERROR_CODE_TYPE SetPlaybackDeviceMute(bool mute);
        bool GetPlaybackDeviceMute();
        ERROR_CODE_TYPE StartPlaybackDeviceTest(string testAudioFilePath);
        ERROR_CODE_TYPE StopPlaybackDeviceTest();
    }

    public interface IAudioRecordingDeviceManager
    {
        DeviceInfo[] EnumerateRecordingDevices();
        DeviceInfo GetRecordingDeviceInfo();
        ERROR_CODE_TYPE SetRecordingDevice(string deviceId);
        ERROR_CODE_TYPE FollowSystemRecordingDevice(bool enable);
        ERROR_CODE_TYPE SetRecordingDeviceMute(bool mute);
        ERROR_CODE_TYPE StartRecordingDeviceTest(int indicationInterval);
        ERROR_CODE_TYPE StopRecordingDeviceTest();
    }
}
