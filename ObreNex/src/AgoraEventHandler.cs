/*
 * Receives Agora RTC engine callbacks, logs them through IScreenShareLog, and forwards the ones
 * the share window acts on to an IAgoraEventReceiver. Join success, leave, first published frame
 * and a failed connection state are queued onto the WPF dispatcher with BeginInvoke, so the
 * receiver handles them on the UI thread after the callback has returned. Local video state
 * changes are forwarded directly: a non-OK error is reported once until a different one arrives,
 * and an error outside a small benign set also raises NotifyShareScreen(true). prevErrorState and
 * the stats counter are the only values the handler changes between callbacks.
 */
using agora.rtc;
using ObreNex;
using System.Windows;
using DorriVo.Common.InterProcess;
using DorriVo.Common;

namespace ObreNex
{
    public partial class AgoraEventHandler : IAgoraRtcEngineEventHandler
    {
        private readonly IAgoraEventReceiver _agoraEventReceiver;
        private readonly IScreenShareLog _screenShareLog;
        /// <summary>
        /// Counts OnLocalVideoStats calls so that only every fifth one is logged.
        /// </summary>
        private int _screenShareStatPrintCount;
        /// <summary>
        /// Last non-OK local video error passed to the receiver; it is reset to OK when the channel
        /// is left, so a repeated error is forwarded once per channel session.
        /// </summary>
        private LOCAL_VIDEO_STREAM_ERROR prevErrorState;
        /// <summary>
        /// Static, so every instance tags its log lines with this class name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(AgoraEventHandler)
        };

        public AgoraEventHandler(IAgoraEventReceiver agoraEventReceiver, IScreenShareLog screenShareLog)
        {
            _agoraEventReceiver = agoraEventReceiver;
            _screenShareLog = screenShareLog;
        }

        public override void OnJoinChannelSuccess(string channel, uint uid, int elapsed)
        {
            _screenShareLog.MediaInfo(_entityIdentification, $"OnJoinChannelSuccess channel: {channel}, uid: {uid}, elapsed: {elapsed}");
            // BeginInvoke only queues the call; the receiver then starts the screen or window
            // share on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                _agoraEventReceiver.OnJoinChannelSuccessEvent();

            }));
        }

        /// <summary>
        /// Only logged; no receiver method is called for a rejoin.
        /// </summary>
        public override void OnRejoinChannelSuccess(string channel, uint uid, int elapsed)
        {
            _screenShareLog.MediaInfo(_entityIdentification, $"OnReJoinChannelSuccess channel: {channel}, uid: {uid}, elapsed: {elapsed}");
        }

        public override void OnLeaveChannel(RtcStats stats)
        {
            _screenShareLog.MediaInfo(_entityIdentification, $"OnLeaveChannel duration: {stats.duration}, rxPacketLossRate: {stats.rxPacketLossRate}, txPacketLossRate: {stats.txPacketLossRate}");
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                _agoraEventReceiver.OnLeaveChannelSuccessEvent();
                // Reset inside the queued action, after the receiver has handled the leave, so the
                // first error of the next session is reported even if it equals the last one.
                prevErrorState = LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_OK;
            }));
        }

        public override void OnFirstLocalVideoFramePublished(int elapsed)
        {
            // Queued before the log line is written, so the receiver runs after this method has
            // logged.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                _agoraEventReceiver.OnScreenShareStartSuccessEvent();

            }));
            _screenShareLog.MediaInfo(_entityIdentification, $"OnFirstLocalVideoFramePublished - elapsed: {elapsed}");
        }

        public override void OnConnectionStateChanged(CONNECTION_STATE_TYPE state, CONNECTION_CHANGED_REASON_TYPE reason)
        {
            // Only the FAILED state reaches the receiver, which acts on it only while its
            // connector is Idle; a failure after a successful join is just logged.
            if (state == CONNECTION_STATE_TYPE.CONNECTION_STATE_FAILED)
            {
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    _agoraEventReceiver.OnJoinChannelFailureEvent();
                }));
            }
            _screenShareLog.MediaInfo(_entityIdentification, $"OnConnectionStateChanged {state} {reason}");
        }

        public override void OnUserEnableVideo(uint uid, bool enabled)
        {
            _screenShareLog.MediaInfo(_entityIdentification, $"{uid} {enabled}");
        }

        public override void OnVideoDeviceStateChanged(string deviceId, int deviceType, int deviceState)
        {
            _screenShareLog.MediaInfo(_entityIdentification, $"{deviceId} {deviceType} {deviceState}");
        }

        public override void OnUserEnableLocalVideo(uint uid, bool enabled)
        {
            _screenShareLog.MediaInfo(_entityIdentification, $"{uid} {enabled}");
        }

        public override void OnVideoPublishStateChanged(string channel, STREAM_PUBLISH_STATE oldState, STREAM_PUBLISH_STATE newState, int elapseSinceLastState)
        {
            _screenShareLog.MediaInfo(_entityIdentification, $"{channel} {oldState} {newState} {elapseSinceLastState}");
        }

        public override void OnVideoSubscribeStateChanged(string channel, uint uid, STREAM_SUBSCRIBE_STATE oldState, STREAM_SUBSCRIBE_STATE newState, int elapseSinceLastState)
        {
            _screenShareLog.MediaInfo(_entityIdentification, $"{channel} {oldState} {newState} {elapseSinceLastState}");
        }

        public override void OnLocalVideoStats(LocalVideoStats stats)
        {
            _screenShareStatPrintCount++;
            // Example: calls 1 to 4 are skipped, call 5 logs, and the next log comes on call 10.
            if (_screenShareStatPrintCount % 5 == 0)
            {
                _screenShareLog.MediaInfo(_entityIdentification, $"OnLocalVideoStats: sentFrameRate {stats.sentFrameRate}, encodedFrameWidth {stats.encodedFrameWidth}, " +
                    $"encodedFrameHeight {stats.encodedFrameHeight}, ");
            }
        }

        public override void OnLocalVideoStateChanged(LOCAL_VIDEO_STREAM_STATE localVideoState, LOCAL_VIDEO_STREAM_ERROR error)
        {
            _screenShareLog.MediaInfo(_entityIdentification, $"{localVideoState} {error}");
            // Trace: errors A, A, B forward A then B; A, OK, A forward A only once, because OK
            // never updates prevErrorState and only the leave callback resets it.
            if (error != LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_OK &&
                prevErrorState != error)
            {
                _agoraEventReceiver.OnScreenShareStateChangedEvent((int)error);
                prevErrorState = error;
            }
            // Any error outside the five values listed in IsNotifyErrorInvalid triggers
            // NotifyShareScreen(true); the receiver acts on it only while no share is running.
            if (!IsNotifyErrorInvalid(error))
            {
                _agoraEventReceiver.NotifyShareScreen(true);
            }
        }

        public override void OnRemoteVideoStateChanged(uint uid, REMOTE_VIDEO_STATE state, REMOTE_VIDEO_STATE_REASON reason, int elapsed)
        {
            _screenShareLog.MediaInfo(_entityIdentification, $"{uid} {state} {reason}");
        }

        /// <summary>
        /// Returns true for OK and the four window-related errors, which never count as a share
        /// failure here; every other value returns false.
        /// </summary>
        private bool IsNotifyErrorInvalid(LOCAL_VIDEO_STREAM_ERROR error)
        {
            switch (error)
            {
                case LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_OK:
                case LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_WINDOW_OCCLUDED:
                case LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_WINDOW_MINIMIZED:
                case LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_WINDOW_CLOSED:
                case LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_WINDOW_NOT_SUPPORTED:
                    return true;
                default:
                    return false;
            }
        }
    }
}
