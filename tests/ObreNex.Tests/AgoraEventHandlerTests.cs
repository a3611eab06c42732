/*
 * Calls AgoraEventHandler's engine callbacks directly, as the engine would, and checks which
 * receiver methods they lead to and in what order. The handler gets a Receiver that records each
 * call as a string, so no dispatcher or engine is needed. Each test builds a fresh handler and
 * receiver, so any state the handler keeps does not pass from one test to the next.
 */
using agora.rtc;
using DorriVo.Common.ScreenShare;
using System.Collections.Generic;
using Xunit;

namespace ObreNex.Tests
{
    /// <summary>
    /// Engine callbacks that reach the receiver without the WPF dispatcher.
    /// </summary>
    public class AgoraEventHandlerTests
    {
        private readonly Receiver _receiver = new Receiver();
        private readonly AgoraEventHandler _handler;
        /// <summary>
        /// The channel name and user id only identify the connection passed to the callbacks.
        /// </summary>
        private readonly RtcConnection _connection = new RtcConnection("room-1", 7);

        public AgoraEventHandlerTests()
        {
            _handler = new AgoraEventHandler(_receiver, new ScreenShareLog());
        }

        [Fact]
        public void LostConnectionStartsRecoveryAndTheShareTimer()
        {
            // A disconnect reported only as a state change reaches the receiver with nothing.
            _handler.OnConnectionStateChanged(_connection, CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED, CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_INTERRUPTED);
            Assert.Empty(_receiver.Calls);

            _handler.OnConnectionLost(_connection);

            // Losing the connection reports recovery started and then starts the share timer, in
            // that order.
            Assert.Equal(new[] { "StateChanged " + (int)ScreenShareNetworkState.ShareRecoveryStarted, "StartShareTimer" }, _receiver.Calls);
        }

        [Fact]
        public void CaptureSourceChangeForwardsTheErrorOnlyWhenVideoIsGone()
        {
            // The starting source is a valid screen with video.
            var before = new ScreenCaptureSourceInfo { type = ScreenCaptureSourceType.ScreenCaptureSourceType_Screen, state = ScreenCaptureSourceState.ScreenCaptureSourceState_Valid, hasVideo = true };
            var videoOnly = new ScreenCaptureSourceInfo { type = ScreenCaptureSourceType.ScreenCaptureSourceType_Screen, state = ScreenCaptureSourceState.ScreenCaptureSourceState_Blur, hasVideo = true, errorCode = 3 };
            // hasVideo is left false: the same blurred screen, with the video gone and error 4.
            var noVideo = new ScreenCaptureSourceInfo { type = ScreenCaptureSourceType.ScreenCaptureSourceType_Screen, state = ScreenCaptureSourceState.ScreenCaptureSourceState_Blur, errorCode = 4 };

            _handler.OnScreenCaptureInfoUpdated(_connection, before, videoOnly);
            _handler.OnScreenCaptureInfoUpdated(_connection, before, noVideo);

            // Only the update that lost video is forwarded, as its error code 4; the blurred
            // update that kept its video, with error 3, is not.
            Assert.Equal(new[] { "StateChanged 4" }, _receiver.Calls);
        }

        [Fact]
        public void BrowserTabTurnedComputerByTheEngineIsNoFailure()
        {
            var tab = new ScreenCaptureSourceInfo { type = ScreenCaptureSourceType.ScreenCaptureSourceType_Browser, state = ScreenCaptureSourceState.ScreenCaptureSourceState_Blur, hasVideo = true };
            // The engine switching a browser tab to a whole-computer capture, still with video and
            // now with audio, comes with error 2.
            var computer = new ScreenCaptureSourceInfo { type = ScreenCaptureSourceType.ScreenCaptureSourceType_Computer, state = ScreenCaptureSourceState.ScreenCaptureSourceState_Valid, hasAudio = true, hasVideo = true, errorCode = 2 };

            _handler.OnScreenCaptureInfoUpdated(_connection, tab, computer);

            Assert.Empty(_receiver.Calls);
        }

        [Fact]
        public void CaptureErrorIsReportedOnceAndWindowErrorsAreNoFailure()
        {
            // A minimized window produces only the state change, with no NotifyShareScreen.
            _handler.OnLocalVideoStateChanged(LOCAL_VIDEO_STREAM_STATE.LOCAL_VIDEO_STREAM_STATE_STOPPED, LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_WINDOW_MINIMIZED);
            _handler.OnLocalVideoStateChanged(LOCAL_VIDEO_STREAM_STATE.LOCAL_VIDEO_STREAM_STATE_STOPPED, LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_CAPTURE_FAILURE);
            _handler.OnLocalVideoStateChanged(LOCAL_VIDEO_STREAM_STATE.LOCAL_VIDEO_STREAM_STATE_STOPPED, LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_CAPTURE_FAILURE);

            // The first capture failure produces the state change and NotifyShareScreen, while the
            // repeat produces only NotifyShareScreen, so the state change is reported once.
            Assert.Equal(new[]
            {
                "StateChanged " + (int)LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_WINDOW_MINIMIZED,
                "StateChanged " + (int)LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_CAPTURE_FAILURE,
                "NotifyShareScreen True",
                "NotifyShareScreen True",
            }, _receiver.Calls);
        }

        /// <summary>
        /// Methods with empty bodies record nothing, so an assertion on Calls cannot see them.
        /// </summary>
        private class Receiver : IAgoraEventReceiver
        {
            public List<string> Calls { get; } = new List<string>();
            public void OnScreenShareStateChangedEvent(int errorType) => Calls.Add("StateChanged " + errorType);
            public void NotifyShareScreen(bool isError) => Calls.Add("NotifyShareScreen " + isError);
            public void StartShareTimer() => Calls.Add("StartShareTimer");
            public void StopShareTimer() => Calls.Add("StopShareTimer");
            public void ScreenShareReJoinSuccessNotification() => Calls.Add("ReJoin");
            public void OnJoinChannelSuccessEvent() { }
            public void OnLeaveChannelSuccessEvent() { }
            public void OnScreenShareStartSuccessEvent() { }
            public void OnJoinChannelFailureEvent() { }
        }
    }
}
