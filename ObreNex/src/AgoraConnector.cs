/*
 * Drives the Agora RTC engine for a screen-share sender. Initialise starts engine setup on a
 * background task and polls it with a one-shot timer. JoinChannel sets the proxy, video and
 * channel profile before joining, and the Start, Update and Stop methods configure and control
 * screen or window capture. All of these use the one engine held in _connector, so Initialise must
 * have run and its task finished before any other call, and Dispose clears the engine. Every
 * engine result code goes through CheckAndPrintError, which only logs, so a failed step never
 * stops the steps after it.
 */
using agora.rtc;
using DorriVo.Common;
using DorriVo.Common.ScreenShare;
using DorriVo.Entities.Enums;
using System;
using System.Threading.Tasks;
using System.Timers;

namespace ObreNex
{
    public class AgoraConnector : IAgoraConnector, IDisposable
    {
        /// <summary>
        /// One-shot timer that checks _agoraTaskInit on each elapse and re-arms itself until the
        /// task has ended.
        /// </summary>
        private Timer _initTimer;
        private IAgoraRtcEngine _connector;
        /// <summary>
        /// Set only by OnTimedEventInitialized once the init task has ended. Until then a repeated
        /// Initialise call is not blocked and starts another task and timer, though that task
        /// returns early if _connector is already set.
        /// </summary>
        private bool _connectorInitialsed;
        private Task _agoraTaskInit;
        private readonly IAgoraEventReceiver _agoraEventReceiver;
        private readonly IScreenShareLog _logger;
        private bool _disposed;
        /// <summary>
        /// Shared static identity that tags every log line from this class with the class name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = nameof(AgoraConnector)
        };
        public TaltalixConnectorState State { get; set; } = TaltalixConnectorState.CONNECTOR_NOT_INITIALISED;

        internal AgoraConnector(IAgoraEventReceiver agoraEventReceiver, IScreenShareLog screenShareLog )
        {
            _agoraEventReceiver = agoraEventReceiver;
            _logger = screenShareLog;
        }

        /// <summary>
        /// Returns at once if the timer has already confirmed an earlier initialisation; otherwise
        /// it starts the background setup and arms the 2500 ms poll.
        /// </summary>
        public void Initialise(AgoraConnectorInit initData)
        {
            if (_connectorInitialsed)
            {
                return;
            }

            _logger.MediaInfo(_entityIdentification, $"Connector initialisation started {initData.AppId}, app id: {initData.AppId}");
            _agoraTaskInit = InitializeAgora(initData);
            // With AutoReset false the timer fires once, and the handler restarts it while the
            // task is still running. A setup taking 6 seconds is therefore confirmed on the third
            // elapse, about 7.5 seconds in.
            _initTimer = new Timer(2500);
            _initTimer.Elapsed += OnTimedEventInitialized;
            _initTimer.AutoReset = false;
            _initTimer.Start();
        }

        /// <summary>
        /// Runs engine creation and setup on a thread-pool task so Initialise returns immediately.
        /// Any exception is caught and logged inside the task, so the task completes rather than
        /// faulting.
        /// </summary>
        private Task InitializeAgora(AgoraConnectorInit agoraConnectorInit)
        {
            return Task.Run(() =>
            {
                try
                {
                    // Skips all setup if an engine already exists, so a repeated call neither
                    // creates nor reconfigures a second engine.
                    if (_connector != null)
                    {
                        return;
                    }

                    var commonPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    // The log file lives under the common application data folder and carries the
                    // current day as yyyyMMdd in its name, so each day's runs write to a separate
                    // file.
                    var path = $"{commonPath}\\NORVITRO\\AgoraLogs\\share_agorasdk" + DateTime.Today.ToString("yyyyMMdd") + ".log";
                    var logConfig = new LogConfig
                    {
                        filePath = path,
                        fileSize = 10000,
                        level = LOG_LEVEL.LOG_LEVEL_INFO
                    };

                    // The engine config here and the RtcEngineContext below both use the same app
                    // id and the global area code.
                    var rtcEngineConfig = new RtcEngineConfig(agoraConnectorInit.AppId, logConfig, AREA_CODE.AREA_CODE_GLOB);
                    _connector = AgoraRtcEngine.GetEngine(rtcEngineConfig);
                    var agoraEventHandler = new AgoraEventHandler(_agoraEventReceiver, _logger);
                    // The callback handler is built from the receiver and logger, which connects
                    // engine callbacks to _agoraEventReceiver.
                    _connector.InitEventHandler(agoraEventHandler);
                    var retErr = _connector.Initialize(new RtcEngineContext(agoraConnectorInit.AppId, AREA_CODE.AREA_CODE_GLOB));
                    CheckAndPrintError(retErr, "ScreenShare InitializeAgora.Initialize");
                    // Live broadcasting, the broadcaster role, audio off and all remote video
                    // muted make this engine send-only; JoinChannel later sets the final channel
                    // profile.
                    retErr = _connector.SetChannelProfile(CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_LIVE_BROADCASTING);
                    CheckAndPrintError(retErr, "ScreenShare InitializeAgora.SetChannelProfile");
                    retErr = _connector.SetClientRole(CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER);
                    CheckAndPrintError(retErr, "ScreenShare InitializeAgora.SetClientRole");
                    retErr = _connector.DisableAudio();
                    CheckAndPrintError(retErr, "ScreenShare InitializeAgora.DisableAudio");
                    retErr = _connector.MuteAllRemoteVideoStreams(muted: true);
                    CheckAndPrintError(retErr, "ScreenShare InitializeAgora.muteAllRemoteVideoStreams");
                    
                    // Makes audio playback follow the system playback device.
                    UpdateAudioPlaybackDeviceManager();
                }
                catch (Exception ex)
                {
                    _logger.MediaError(_entityIdentification, ex.ToString());
                }
            });
        }

        private void UpdateAudioPlaybackDeviceManager()
        {
            var manager = _connector.GetAgoraRtcAudioPlaybackDeviceManager();
            manager.FollowSystemPlaybackDevice(true);
        }

        public void Dispose()
        {
            Dispose(dispose: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the engine once, and _disposed turns repeat calls into no-ops. With _connector
        /// null, later engine calls throw NullReferenceException, which the try blocks in the join
        /// and capture methods catch and log.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (_disposed || !dispose)
            {
                return;
            }
            _connector?.Dispose(false);
            _connector = null;
            _disposed = true;
        }

        /// <summary>
        /// Called from JoinChannel before the join: it turns the video module on, stops any local
        /// preview, then applies the channel profile from the share data.
        /// </summary>
        private void SetVideoEncoderConfiguration(AgoraScreenShareData agoraScreenShareData)
        {
            var retVal = _connector.EnableVideo();
            CheckAndPrintError(retVal, "ScreenShare SetVideoEncoderConfiguration.EnableVideo");
            retVal = _connector.StopPreview();
            CheckAndPrintError(retVal, "ScreenShare SetVideoEncoderConfiguration.StopPreview");
            SetChannelProfile(agoraScreenShareData);
        }
        
        /// <summary>
        /// HdChannelProfile matters only when computer audio is shared: 0 gives communication, 2
        /// gives game, and any other value gives live broadcasting. Without shared audio the
        /// profile stays live broadcasting, so HdChannelProfile 0 with IsComputerAudioShared false
        /// still yields live broadcasting. This method has no try block, so exceptions reach the
        /// caller.
        /// </summary>
        public void SetChannelProfile(AgoraScreenShareData agoraScreenShareData)
        {
            var channelProfile = CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_LIVE_BROADCASTING;
            if (agoraScreenShareData.IsComputerAudioShared)
            {
                switch (agoraScreenShareData.HdChannelProfile)
                {
                    case 0:
                        channelProfile = CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_COMMUNICATION;
                        break;

                    case 2:
                        channelProfile = CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_GAME;
                        break;

                    default:
                        channelProfile = CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_LIVE_BROADCASTING;
                        break;
                }
            }

            var retVal = _connector.SetChannelProfile(channelProfile);
            CheckAndPrintError(retVal, "ScreenShare SetChannelProfile");
            _logger.MediaInfo(_entityIdentification, $"Screen share configured profile: {channelProfile}");
        }

        /// <summary>
        /// Runs on a thread-pool thread. IsCompleted is also true when the task caught and logged
        /// an error, so the flag is set even when setup logged a failure.
        /// </summary>
        private void OnTimedEventInitialized(System.Object sender, ElapsedEventArgs e)
        {
            if (!_agoraTaskInit.IsCompleted)
            {
                _logger.MediaInfo(_entityIdentification, "Connector initialisation still in progress");
                // Re-arms the one-shot timer for another check 2500 ms later.
                _initTimer.Start();
                return;
            }
            _logger.MediaInfo(_entityIdentification, "Connector is initialised");
            _connectorInitialsed = true;
        }

        /// <summary>
        /// Returns true only when the engine's JoinChannel returns ERROR_OK; an exception anywhere
        /// in the sequence yields false. Local video is switched off first, so nothing is published
        /// until StartScreenShare or StartWindowShare switches it back on.
        /// </summary>
        public bool JoinChannel(AgoraScreenShareData agoraScreenShareData)
        {
            var retVal = false;
            try
            {
                SetCloudProxy(agoraScreenShareData);
                var retErr = _connector.EnableLocalVideo(false);
                CheckAndPrintError(retErr, "ScreenShare JoinChannel.EnableLocalVideo");
                SetVideoEncoderConfiguration(agoraScreenShareData);
                // Both auto-subscribe flags are off, so this connection does not receive remote
                // audio or video.
                var options = new ChannelMediaOptions
                {
                    autoSubscribeAudio = false,
                    autoSubscribeVideo = false
                };

                // UserId is cast to uint. In the default unchecked context a negative id wraps
                // around, so -1 becomes 4294967295.
                retErr = _connector.JoinChannel(agoraScreenShareData.AgoraToken, agoraScreenShareData.Channel, string.Empty, (uint)agoraScreenShareData.UserId, options);
                retVal = retErr == ERROR_CODE_TYPE.ERROR_OK;
                CheckAndPrintError(retErr, "ScreenShare JoinChannel.JoinChannel");
            }
            catch (Exception ex)
            {
                _logger.MediaError(_entityIdentification, ex.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// ProxyEnabled selects the UDP cloud proxy, otherwise no proxy; JoinChannel calls this as
        /// its first step, before the join.
        /// </summary>
        private void SetCloudProxy(AgoraScreenShareData agoraScreenShareData)
        {
            var cloudProxyType = agoraScreenShareData.ProxyEnabled
             ? CLOUD_PROXY_TYPE.UDP_PROXY : CLOUD_PROXY_TYPE.NONE_PROXY;

            _logger.MediaInfo(_entityIdentification, $"Cloud Proxy Type: {cloudProxyType}");
            var retErr = _connector.SetCloudProxy(cloudProxyType);
            CheckAndPrintError(retErr, nameof(SetCloudProxy));
        }

        /// <summary>
        /// Start capturing the screen/window and publish it.
        /// </summary>
        /// <param name="agoraScreenShareData"></param>
        public void StartScreenShare(AgoraScreenShareData agoraScreenShareData)
        {
            try
            {
                // MonitorIndex is cast to ulong here and narrowed again to uint at the capture
                // call.
                var monitorId = (ulong)(agoraScreenShareData.MonitorIndex);
                var fps = agoraScreenShareData.Fps;
                var captureWidth = 0; //Use full monitor width
                var captureHeight = 0; //Use full monitor height
                var bitRate = agoraScreenShareData.Bitrate;

                // With computer audio shared, the HD fps, width and height replace the defaults.
                // Otherwise width and height stay 0 and Fps is used; UpdateCaptureParameters and
                // StartWindowShare repeat this choice.
                if (agoraScreenShareData.IsComputerAudioShared)
                {
                    fps = agoraScreenShareData.Hdfps;
                    captureWidth = agoraScreenShareData.HdWidth;
                    captureHeight = agoraScreenShareData.HdHeight;
                }

                var videoDimensions = new VideoDimensions()
                {
                    width = captureWidth,
                    height = captureHeight
                };

                // SB_STANDARD goes to the constructor, but bitrate is then overwritten with the
                // share data's Bitrate. applyToStream is true here, and the excluded window ids
                // come from the share data.
                var parameters = new ScreenCaptureParameters(
                            videoDimensions,
                            fps,
                            BITRATE.SB_STANDARD,
                            captureMouseCursor: true,
                            applyToStream: true,
                            agoraScreenShareData.ExcludeWindowIDs
                            );

                parameters.bitrate = bitRate;
                // An empty Rectangle is passed as the capture region.
                var rec = new Rectangle();
                _logger.MediaInfo(_entityIdentification, $"Screen share details {captureWidth} {captureHeight}@{fps}, monitorID: {monitorId}");
                var retVal = _connector.StartScreenCaptureByDisplayId((uint)monitorId, rec, parameters);
                CheckAndPrintError(retVal, "ScreenShare StartScreenShare.StartScreenCaptureByDisplayId");
                // Local video is enabled after the capture call whatever that call returned, which
                // reverses the EnableLocalVideo(false) done in JoinChannel.
                retVal = _connector.EnableLocalVideo(true);
                CheckAndPrintError(retVal, "ScreenShare StartScreenShare.EnableLocalVideo");
            }
            catch (Exception ex)
            {
                _logger.MediaError(_entityIdentification, ex.ToString());
            }
        }

        /// <summary>
        /// Returns true when the engine reports ERROR_OK; a failure code is logged here directly
        /// rather than through CheckAndPrintError.
        /// </summary>
        public bool LeaveChannel()
        {
            var retVal = ERROR_CODE_TYPE.ERROR_OK;
            try
            {
                retVal = _connector.LeaveChannel();

                if (retVal != ERROR_CODE_TYPE.ERROR_OK)
                {
                    _logger.MediaError(_entityIdentification, $"LeaveChannel API failed with error {retVal}");
                }
            }
            catch (Exception ex)
            {
                _logger.MediaError(_entityIdentification, ex.ToString());
            }
            return retVal == ERROR_CODE_TYPE.ERROR_OK;
        }

        /// <summary>
        /// Stops sending the local video and stops the screen capture.
        /// </summary>
        /// <returns></returns>
        public bool StopScreenShare(AgoraScreenShareData agoraScreenShareData)
        {
            // The result reflects only StopScreenCapture: a failed EnableLocalVideo(false) is just
            // logged, and an exception leaves false. The share data argument is not read.
            var retVal = false;
            try
            {
                var retErr = _connector.EnableLocalVideo(false);
                CheckAndPrintError(retErr, "ScreenShare StopScreenShare.EnableLocalVideo");
                retErr = _connector.StopScreenCapture();
                if (retErr != ERROR_CODE_TYPE.ERROR_OK)
                {
                    _logger.MediaError(_entityIdentification, $"StopScreenCapture API Failed with {retErr}");
                    retVal = false;
                }
                else
                {
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                _logger.MediaError(_entityIdentification, ex.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Follows StartScreenShare but captures by window id, passes no excluded windows and
        /// returns nothing to the caller.
        /// </summary>
        public void StartWindowShare(AgoraScreenShareData agoraScreenShareData)
        {
            var retVal = ERROR_CODE_TYPE.ERROR_FAILED;
            try
            {
                // WindowId is cast to uint for the engine call.
                var windowId = (uint)agoraScreenShareData.WindowId;
                var fps = agoraScreenShareData.Fps;
                var captureWidth = 0;
                var captureHeight = 0;
                var bitRate = agoraScreenShareData.Bitrate;

                if (agoraScreenShareData.IsComputerAudioShared)
                {
                    fps = agoraScreenShareData.Hdfps;
                    captureWidth = agoraScreenShareData.HdWidth;
                    captureHeight = agoraScreenShareData.HdHeight;
                }

                var videoDimensions = new VideoDimensions()
                {
                    width = captureWidth,
                    height = captureHeight
                };

                var parameters = new ScreenCaptureParameters(
                             videoDimensions,
                             fps,
                             BITRATE.SB_STANDARD,
                             captureMouseCursor: true,
                             applyToStream: true,
                             null);//Not sharing windows, hence it is null

                parameters.bitrate = bitRate;
                var rec = new Rectangle();
                _logger.MediaInfo(_entityIdentification, $"Screen share details {captureWidth} {captureHeight}@{fps}");
                retVal = _connector.StartScreenCaptureByWindowId(windowId, rec, parameters);
                CheckAndPrintError(retVal, nameof(StartWindowShare));
                retVal = _connector.EnableLocalVideo(true);
                CheckAndPrintError(retVal, "ScreenShare StartWindowShare.EnableLocalVideo");
            }
            catch (Exception ex)
            {
                _logger.MediaError(_entityIdentification, ex.ToString());
            }
        }

        /// <summary>
        /// Logs any code other than ERROR_OK together with the step name and never throws, so
        /// callers carry on with their next step.
        /// </summary>
        private void CheckAndPrintError(ERROR_CODE_TYPE retErr, string func)
        {
            if (retErr != ERROR_CODE_TYPE.ERROR_OK)
            {
                _logger.MediaError(_entityIdentification, $"{func} Failed: {retErr}");
            }
        }

        /// <summary>
        /// Derives fps, size and bitrate the same way as the start methods and applies them to the
        /// running capture, with applyToStream false instead of true.
        /// </summary>
        public void UpdateCaptureParameters(AgoraScreenShareData agoraScreenShareData)
        {
            try
            {
                var fps = agoraScreenShareData.Fps;
                var captureWidth = 0;
                var captureHeight = 0;
                var bitRate = agoraScreenShareData.Bitrate;

                if (agoraScreenShareData.IsComputerAudioShared)
                {
                    fps = agoraScreenShareData.Hdfps;
                    captureWidth = agoraScreenShareData.HdWidth;
                    captureHeight = agoraScreenShareData.HdHeight;
                }

                var videoDimensions = new VideoDimensions()
                {
                    width = captureWidth,
                    height = captureHeight
                };

                var parameters = new ScreenCaptureParameters(
                            videoDimensions,
                            fps,
                            BITRATE.SB_STANDARD,
                            captureMouseCursor: true,
                            applyToStream: false,
                            agoraScreenShareData.ExcludeWindowIDs
                            );
                parameters.bitrate = bitRate;
                var retVal = _connector.UpdateScreenCaptureParameters(parameters);
                CheckAndPrintError(retVal, "UpdateCaptureParams");
            }
            catch (Exception ex)
            {
                _logger.MediaError(_entityIdentification, ex.ToString());
            }
        }
    }
}
