// Stand-in for the Agora RTC SDK's event handler base class: the engine stand-in calls these
// callbacks; each does nothing unless overridden. Both callback forms the client's code overrides
// are here: the older one (channel name, uid) and the newer one (RtcConnection).
namespace agora.rtc
{
    public abstract class IAgoraRtcEngineEventHandler
    {
        public virtual void OnJoinChannelSuccess(string channel, uint uid, int elapsed)
        {
        }

        public virtual void OnRejoinChannelSuccess(string channel, uint uid, int elapsed)
        {
        }

        public virtual void OnConnectionLost()
        {
        }

        public virtual void OnLeaveChannel(RtcStats stats)
        {
        }

        public virtual void OnUserJoined(uint uid, int elapsed)
        {
        }

        public virtual void OnUserOffline(uint uid, USER_OFFLINE_REASON_TYPE reason)
        {
        }

        public virtual void OnAudioVolumeIndication(AudioVolumeInfo[] speakers, uint speakerNumber, int totalVolume)
        {
        }

        public virtual void OnError(int err, string msg)
        {
        }

        public virtual void OnActiveSpeaker(uint uid)
        {
        }

        public virtual void OnVideoDeviceStateChanged(string deviceId, int deviceType, int deviceState)
        {
        }

        public virtual void OnRemoteVideoStateChanged(uint uid, REMOTE_VIDEO_STATE state, REMOTE_VIDEO_STATE_REASON reason, int elapsed)
        {
        }

        public virtual void OnConnectionStateChanged(CONNECTION_STATE_TYPE state, CONNECTION_CHANGED_REASON_TYPE reason)
        {
        }

        public virtual void OnVirtualBackgroundSourceEnabled(bool enabled, VIRTUAL_BACKGROUND_SOURCE_STATE_REASON reason)
        {
        }

        public virtual void OnLastmileQuality(int quality)
        {
        }

        public virtual void OnLastmileProbeResult(LastmileProbeResult result)
        {
        }

        public virtual void OnAudioDeviceStateChanged(string deviceId, int deviceType, int deviceState)
        {
        }

        public virtual void OnLocalAudioStateChanged(LOCAL_AUDIO_STREAM_STATE state, LOCAL_AUDIO_STREAM_ERROR error)
        {
        }

        public virtual void OnRemoteAudioStateChanged(uint uid, REMOTE_AUDIO_STATE state, REMOTE_AUDIO_STATE_REASON reason, int elapsed)
        {
        }

        public virtual void OnAudioDeviceVolumeChanged(MEDIA_DEVICE_TYPE deviceType, int volume, bool muted)
        {
        }

        public virtual void OnAudioDeviceTestVolumeIndication(AudioDeviceTestVolumeType volumeType, int volume)
        {
        }

        public virtual void OnRtcStats(RtcStats stats)
        {
        }

        public virtual void OnNetworkQuality(uint uid, int txQuality, int rxQuality)
        {
        }

        public virtual void OnLocalVideoStats(LocalVideoStats stats)
        {
        }

        public virtual void OnRemoteVideoStats(RemoteVideoStats stats)
        {
        }

        public virtual void OnLocalPublishFallbackToAudioOnly(bool isFallbackOrRecover)
        {
        }

        public virtual void OnRemoteSubscribeFallbackToAudioOnly(uint uid, bool isFallbackOrRecover)
        {
        }

        public virtual void OnLocalVideoStateChanged(LOCAL_VIDEO_STREAM_STATE localVideoState, LOCAL_VIDEO_STREAM_ERROR error)
        {
        }

        public virtual void OnFirstRemoteVideoFrame(uint uid, int width, int height, int elapsed)
        {
        }

        public virtual void OnRequestToken()
        {
        }

        public virtual void OnUserMuteAudio(uint uid, bool muted)
        {
        }

        public virtual void OnWarning(int warn, string msg)
        {
        }

        public virtual void OnAudioRouteChanged(AUDIO_ROUTE_TYPE routing)
        {
        }

        public virtual void OnFirstRemoteVideoDecoded(uint uid, int width, int height, int elapsed)
        {
        }

        public virtual void OnVideoSizeChanged(uint uid, int width, int height, int rotation)
        {
        }

        public virtual void OnClientRoleChanged(CLIENT_ROLE_TYPE oldRole, CLIENT_ROLE_TYPE newRole)
        {
        }

        public virtual void OnUserMuteVideo(uint uid, bool muted)
        {
        }

        public virtual void OnApiCallExecuted(int err, string api, string result)
        {
        }

        public virtual void OnFirstLocalAudioFramePublished(int elapsed)
        {
        }

        public virtual void OnStreamInjectedStatus(string url, uint uid, int status)
        {
        }

        public virtual void OnStreamMessageError(uint uid, int streamId, int code, int missed, int cached)
        {
        }

        public virtual void OnStreamMessage(uint uid, int streamId, byte[] data, uint length)
        {
        }

        public virtual void OnTranscodingUpdated()
        {
        }

        public virtual void OnMediaEngineStartCallSuccess()
        {
        }

        public virtual void OnUserSuperResolutionEnabled(uint uid, bool enabled, SUPER_RESOLUTION_STATE_REASON reason)
        {
        }

        public virtual void OnMediaEngineLoadSuccess()
        {
        }

        public virtual void OnTokenPrivilegeWillExpire(string token)
        {
        }

        public virtual void OnRemoteAudioStats(RemoteAudioStats stats)
        {
        }

        public virtual void OnLocalAudioStats(LocalAudioStats stats)
        {
        }

        public virtual void OnFirstLocalVideoFrame(int width, int height, int elapsed)
        {
        }

        public virtual void OnFirstLocalVideoFramePublished(int elapsed)
        {
        }

        public virtual void OnUserEnableVideo(uint uid, bool enabled)
        {
        }

        public virtual void OnRemoteAudioMixingBegin()
        {
        }

        public virtual void OnRemoteAudioMixingEnd()
        {
        }

        public virtual void OnAudioEffectFinished(int soundId)
        {
        }

        public virtual void OnUserEnableLocalVideo(uint uid, bool enabled)
        {
        }

        public virtual void OnRtmpStreamingStateChanged(string url, RTMP_STREAM_PUBLISH_STATE state, RTMP_STREAM_PUBLISH_ERROR_TYPE errCode)
        {
        }

        public virtual void OnLocalUserRegistered(uint uid, string userAccount)
        {
        }

        public virtual void OnUserInfoUpdated(uint uid, UserInfo info)
        {
        }

        public virtual void OnAudioPublishStateChanged(string channel, STREAM_PUBLISH_STATE oldState, STREAM_PUBLISH_STATE newState, int elapseSinceLastState)
        {
        }

        public virtual void OnVideoPublishStateChanged(string channel, STREAM_PUBLISH_STATE oldState, STREAM_PUBLISH_STATE newState, int elapseSinceLastState)
        {
        }

        public virtual void OnAudioMixingStateChanged(AUDIO_MIXING_STATE_TYPE state, AUDIO_MIXING_REASON_TYPE reason)
        {
        }

        public virtual void OnNetworkTypeChanged(NETWORK_TYPE type)
        {
        }

        public virtual void OnChannelMediaRelayStateChanged(CHANNEL_MEDIA_RELAY_STATE state, CHANNEL_MEDIA_RELAY_ERROR code)
        {
        }

        public virtual void OnChannelMediaRelayEvent(CHANNEL_MEDIA_RELAY_EVENT code)
        {
        }

        public virtual void OnVideoSubscribeStateChanged(string channel, uint uid, STREAM_SUBSCRIBE_STATE oldState, STREAM_SUBSCRIBE_STATE newState, int elapseSinceLastState)
        {
        }

        public virtual void OnJoinChannelSuccess(RtcConnection connection, int elapsed)
        {
        }

        public virtual void OnLeaveChannel(RtcConnection connection, RtcStats stats)
        {
        }

        public virtual void OnRejoinChannelSuccess(RtcConnection connection, int elapsed)
        {
        }

        public virtual void OnRtcStats(RtcConnection connection, RtcStats stats)
        {
        }

        public virtual void OnNetworkQuality(RtcConnection connection, int uid, int txQuality, int rxQuality)
        {
        }

        public virtual void OnTempScreenCaptureStoppedOnDeviceInUse(RtcConnection connection, SCREEN_CAPTURE_STOPPED_REASON reason)
        {
        }

        public virtual void OnScreenCaptureInfoUpdated(RtcConnection connection, ScreenCaptureSourceInfo beforeUpdate, ScreenCaptureSourceInfo afterUpdate)
        {
        }

        public virtual void OnConnectionLost(RtcConnection connection)
        {
        }

        public virtual void OnConnectionStateChanged(RtcConnection connection, CONNECTION_STATE_TYPE state, CONNECTION_CHANGED_REASON_TYPE reason)
        {
        }

        public virtual void OnUploadLogResult(string requestId, bool success, UPLOAD_ERROR_REASON reason)
        {
        }
    }
}
