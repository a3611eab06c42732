/*
 * A static channel map, locked on itself, is what lets engines in one process see each other. Each
 * engine posts its handler callbacks through its own queue, and an engine with no handler drops
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace agora.rtc
{
    /// <summary>
    /// Stand-in RTC engine: sends and receives no media. It keeps the joined channel and the device
    /// state (see DeviceManagers.cs) and calls the registered handler for joining, leaving, the
    /// local camera, screen capture and the network probe. Engines that join the same channel name in one process see each other
    /// as remote users, with their joins, leaves and camera and microphone mutes.
    /// </summary>
    public sealed class AgoraRtcEngine : IAgoraRtcEngine
    {
        private static readonly Dictionary<string, List<AgoraRtcEngine>> Channels = new Dictionary<string, List<AgoraRtcEngine>>();
        private static uint _lastAssignedUid = 1000;

        private readonly CallbackQueue _callbacks = new CallbackQueue();
        private readonly VideoDeviceManager _videoDevices = new VideoDeviceManager();
        private readonly AudioPlaybackDeviceManager _playbackDevices;
        private readonly AudioRecordingDeviceManager _recordingDevices;
        private IAgoraRtcEngineEventHandler _handler;
        private bool _initialized;
        private bool _videoEnabled;
        private string _channel;
        private uint _uid;

        private AgoraRtcEngine()
        {
            _playbackDevices = new AudioPlaybackDeviceManager(this);
            _recordingDevices = new AudioRecordingDeviceManager(this);
        }

        public static AgoraRtcEngine GetEngine(RtcEngineConfig config)
        {
            return new AgoraRtcEngine();
        }

        public ERROR_CODE_TYPE Initialize(RtcEngineContext context)
        {
            // The context, app id included, is ignored and this always succeeds; the Agora SDK
            // rejects an invalid app id.
            _initialized = true;
            return ERROR_CODE_TYPE.ERROR_OK;
        }

        public ERROR_CODE_TYPE InitEventHandler(IAgoraRtcEngineEventHandler engineEventHandler)
        {
            _handler = engineEventHandler;
            return ERROR_CODE_TYPE.ERROR_OK;
        }

        public void Dispose(bool sync = false)
        {
            LeaveChannel();
            _handler = null;
            _initialized = false;
        }

        /// <summary>
        /// A second join before leaving is rejected. Uid 0 gets a uid assigned, as the SDK does.
        /// </summary>
        public ERROR_CODE_TYPE JoinChannel(string token, string channelId, string info, uint uid)
        {
            // The token and info are never read, so no token is checked, unlike the Agora SDK.
            if (!_initialized || string.IsNullOrEmpty(channelId))
            {
                return ERROR_CODE_TYPE.ERROR_FAILED;
            }

            lock (Channels)
            {
                if (_channel != null)
                {
                    return ERROR_CODE_TYPE.ERROR_JOIN_CHANNEL_REJECTED;
                }

                _channel = channelId;
                // Assigned uids count up from 1001 across all engines in the process; the Agora
                // SDK assigns a random uid.
                _uid = uid != 0 ? uid : ++_lastAssignedUid;
                if (!Channels.TryGetValue(channelId, out List<AgoraRtcEngine> engines))
                {
                    engines = new List<AgoraRtcEngine>();
                    Channels[channelId] = engines;
                }

                string channel = _channel;
                uint localUid = _uid;
                RtcConnection connection = new RtcConnection(channel, localUid);
                Raise(h => h.OnConnectionStateChanged(CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED,
                                                      CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_JOIN_SUCCESS));
                Raise(h => h.OnConnectionStateChanged(connection, CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED,
                                                      CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_JOIN_SUCCESS));
                Raise(h => h.OnJoinChannelSuccess(channel, localUid, 0));
                Raise(h => h.OnJoinChannelSuccess(connection, 0));
                foreach (AgoraRtcEngine other in engines)
                {
                    uint otherUid = other._uid;
                    other.Raise(h => h.OnUserJoined(localUid, 0));
                    Raise(h => h.OnUserJoined(otherUid, 0));
                }

                engines.Add(this);
            }

            return ERROR_CODE_TYPE.ERROR_OK;
        }

        public ERROR_CODE_TYPE JoinChannel(string token, string channelId, string info, uint uid, ChannelMediaOptions options)
        {
            return JoinChannel(token, channelId, info, uid);
        }

        public ERROR_CODE_TYPE LeaveChannel()
        {
            lock (Channels)
            {
                if (_channel == null)
                {
                    return ERROR_CODE_TYPE.ERROR_OK;
                }

                List<AgoraRtcEngine> engines = Channels[_channel];
                engines.Remove(this);
                uint localUid = _uid;
                foreach (AgoraRtcEngine other in engines)
                {
                    other.Raise(h => h.OnUserOffline(localUid, USER_OFFLINE_REASON_TYPE.USER_OFFLINE_QUIT));
                }

                RtcConnection connection = new RtcConnection(_channel, localUid);
                RtcStats stats = new RtcStats();
                Raise(h => h.OnLeaveChannel(stats));
                Raise(h => h.OnLeaveChannel(connection, stats));
                Raise(h => h.OnConnectionStateChanged(CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED,
                                                      CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_LEAVE_CHANNEL));
                Raise(h => h.OnConnectionStateChanged(connection, CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED,
                                                      CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_LEAVE_CHANNEL));
                _channel = null;
            }

            return ERROR_CODE_TYPE.ERROR_OK;
        }

        /// <summary>Other engines in the channel see this user's microphone muted or unmuted.</summary>
        public ERROR_CODE_TYPE MuteLocalAudioStream(bool mute)
        {
            REMOTE_AUDIO_STATE state = mute ? REMOTE_AUDIO_STATE.REMOTE_AUDIO_STATE_STOPPED : REMOTE_AUDIO_STATE.REMOTE_AUDIO_STATE_DECODING;
            REMOTE_AUDIO_STATE_REASON reason = mute ? REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_REMOTE_MUTED
                                                    : REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_REMOTE_UNMUTED;
            RaiseOnOthers(h => h.OnRemoteAudioStateChanged(_uid, state, reason, 0));
            return ERROR_CODE_TYPE.ERROR_OK;
        }

        /// <summary>Other engines in the channel see this user's camera stopped or decoding.</summary>
        public ERROR_CODE_TYPE MuteLocalVideoStream(bool mute)
        {
            REMOTE_VIDEO_STATE state = mute ? REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_STOPPED : REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_DECODING;
            REMOTE_VIDEO_STATE_REASON reason = mute ? REMOTE_VIDEO_STATE_REASON.REMOTE_VIDEO_STATE_REASON_REMOTE_MUTED
                                                    : REMOTE_VIDEO_STATE_REASON.REMOTE_VIDEO_STATE_REASON_REMOTE_UNMUTED;
            RaiseOnOthers(h => h.OnRemoteVideoStateChanged(_uid, state, reason, 0));
            return ERROR_CODE_TYPE.ERROR_OK;
        }

        /// <summary>The local camera reports capturing when turned on with video enabled, stopped when turned off.</summary>
        public ERROR_CODE_TYPE EnableLocalVideo(bool enabled)
        {
            if (enabled && _videoEnabled)
            {
                Raise(h => h.OnLocalVideoStateChanged(LOCAL_VIDEO_STREAM_STATE.LOCAL_VIDEO_STREAM_STATE_CAPTURING,
                                                      LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_OK));
            }
            else if (!enabled)
            {
                Raise(h => h.OnLocalVideoStateChanged(LOCAL_VIDEO_STREAM_STATE.LOCAL_VIDEO_STREAM_STATE_STOPPED,
                                                      LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_OK));
            }

            return ERROR_CODE_TYPE.ERROR_OK;
        }

        public ERROR_CODE_TYPE EnableVideo()
        {
            _videoEnabled = true;
            return ERROR_CODE_TYPE.ERROR_OK;
        }

        public ERROR_CODE_TYPE DisableVideo()
        {
            _videoEnabled = false;
            return ERROR_CODE_TYPE.ERROR_OK;
        }

        /// <summary>The one screen of the stand-in; it lists no windows.</summary>
        public ScreenCaptureSourceInfo[] GetScreenCaptureSources(SIZE thumbSize, SIZE iconSize, bool includeScreen)
        {
            return includeScreen
                ? new[] { new ScreenCaptureSourceInfo { type = ScreenCaptureSourceType.ScreenCaptureSourceType_Screen, sourceId = 0, sourceName = "Screen 1", hasVideo = true } }
                : new ScreenCaptureSourceInfo[0];
        }

        /// <summary>In a channel, capture starting publishes its first frame.</summary>
        public ERROR_CODE_TYPE StartScreenCaptureByDisplayId(uint displayId, Rectangle regionRect, ScreenCaptureParameters captureParams)
        {
            return StartScreenCapture();
        }

        public ERROR_CODE_TYPE StartScreenCaptureByWindowId(uint windowId, Rectangle regionRect, ScreenCaptureParameters captureParams)
        {
            return StartScreenCapture();
        }

        private ERROR_CODE_TYPE StartScreenCapture()
        {
            if (_channel != null)
            {
                Raise(h => h.OnFirstLocalVideoFramePublished(0));
            }

            return ERROR_CODE_TYPE.ERROR_OK;
        }

        /// <summary>The stand-in network always rates good.</summary>
        public ERROR_CODE_TYPE StartLastmileProbeTest(LastmileProbeConfig config)
        {
            Raise(h => h.OnLastmileQuality((int)QUALITY_TYPE.QUALITY_GOOD));
            Raise(h => h.OnLastmileProbeResult(new LastmileProbeResult()));
            return ERROR_CODE_TYPE.ERROR_OK;
        }

        public IVideoDeviceManager GetAgoraRtcVideoDeviceManager() => _videoDevices;
        public IAudioPlaybackDeviceManager GetAgoraRtcAudioPlaybackDeviceManager() => _playbackDevices;
        public IAudioRecordingDeviceManager GetAgoraRtcAudioRecordingDeviceManager() => _recordingDevices;

        /// <summary>
        /// These calls are accepted and ignored. No preview or canvas is rendered, and volume,
        /// profile, proxy and stream settings have no effect. Remote mutes change nothing, whereas
        /// in the Agora SDK each of these acts on the media.
        /// </summary>
        public ERROR_CODE_TYPE SetClientRole(CLIENT_ROLE_TYPE role) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE AdjustRecordingSignalVolume(int volume) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE AdjustPlaybackSignalVolume(int volume) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE SetChannelProfile(CHANNEL_PROFILE_TYPE profile) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE SetCloudProxy(CLOUD_PROXY_TYPE proxyType) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE SetParameters(string parameters) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE EnableAudio() => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE DisableAudio() => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE SetAudioProfile(AUDIO_PROFILE_TYPE profile, AUDIO_SCENARIO_TYPE scenario) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE EnableAudioVolumeIndication(int interval, int smooth, bool reportVad) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE AdjustLoopbackRecordingSignalVolume(int volume) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE EnableLoopbackRecording(bool enabled, string deviceName) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE EnableDeepLearningDenoise(bool enabled) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE MuteRemoteVideoStream(uint uid, bool mute) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE MuteAllRemoteVideoStreams(bool muted) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE StartPreview() => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE StopPreview() => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE SetupLocalVideo(VideoCanvas canvas) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE SetupRemoteVideo(VideoCanvas canvas) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE SetLocalRenderMode(RENDER_MODE_TYPE renderMode, VIDEO_MIRROR_MODE_TYPE mirrorMode) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE SetVideoEncoderConfiguration(VideoEncoderConfiguration config) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE EnableDualStreamMode(bool enabled) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE SetRemoteVideoStreamType(uint uid, REMOTE_VIDEO_STREAM_TYPE streamType) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE SetLocalPublishFallbackOption(STREAM_FALLBACK_OPTIONS option) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE SetRemoteSubscribeFallbackOption(STREAM_FALLBACK_OPTIONS option) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE EnableVirtualBackground(bool enabled, VirtualBackgroundSource backgroundSource) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE UpdateScreenCaptureParameters(ScreenCaptureParameters captureParams) => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE StopScreenCapture() => ERROR_CODE_TYPE.ERROR_OK;
        public ERROR_CODE_TYPE StopLastmileProbeTest() => ERROR_CODE_TYPE.ERROR_OK;

        internal void Raise(Action<IAgoraRtcEngineEventHandler> callback)
        {
            IAgoraRtcEngineEventHandler handler = _handler;
            if (handler != null)
            {
                _callbacks.Post(() => callback(handler));
            }
        }

        private void RaiseOnOthers(Action<IAgoraRtcEngineEventHandler> callback)
        {
            lock (Channels)
            {
                if (_channel == null)
                {
                    return;
                }

                foreach (AgoraRtcEngine other in Channels[_channel].Where(e => e != this))
                {
                    other.Raise(callback);
                }
            }
        }
    }
}
