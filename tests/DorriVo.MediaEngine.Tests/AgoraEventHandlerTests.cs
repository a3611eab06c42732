/*
 * Drives Agora callbacks into AgoraEventHandler and checks what the handler reports. StartEngine
 * makes an engine, attaches a handler bound to the wrapper singleton and registers one
 * EngineListeners object as the connection listener and as all four participant listeners. Every
 * report therefore lands in one queue, which tests read in order with Next. Tests either act on
 * the engine (join, mute, leave) or call a handler callback directly, then compare the reported
 * strings and IsConnected. The reason-mapping rows call TaltalixEnumTypesMapper alone.
 */
using agora.rtc;
using DorriVo.Entities.Enums;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Conference.Agora;
using Xunit;

namespace DorriVo.MediaEngine.Tests
{
    /// <summary>
    /// The engine's callbacks joined as AgoraConnectorWrapper.InitializeAgora joins them: the
    /// engine calls AgoraEventHandler, which checks users with the wrapper and reports to the
    /// registered listeners. The wrapper's own Initialise (and so ConnectToRoom and the privacy
    /// calls, which need it initialised) and the client's listeners go through the WPF
    /// dispatcher, which Mono lacks.
    /// </summary>
    public class AgoraEventHandlerTests
    {
        /// <summary>
        /// The handler is attached before Initialize, and listeners are registered before any join,
        /// so the first connection callback is already reported.
        /// </summary>
        private static IAgoraRtcEngine StartEngine(EngineListeners listeners, out AgoraEventHandler handler)
        {
            IAgoraRtcEngine engine = AgoraRtcEngine.GetEngine(new RtcEngineConfig("app", new LogConfig(), AREA_CODE.AREA_CODE_GLOB));
            handler = new AgoraEventHandler(AgoraConnectorWrapper.GetInstance(), new AgoraQualityManager());
            engine.InitEventHandler(handler);
            engine.Initialize(new RtcEngineContext("app", AREA_CODE.AREA_CODE_GLOB));
            handler.RegisterConnectionEventListener(listeners);
            // Passing one object four times puts events of every kind into one ordered queue.
            handler.RegisterParticipantListeners(listeners, listeners, listeners, listeners);
            return engine;
        }

        [Fact]
        public void JoiningAndLeavingARoomIsReportedToTheListeners()
        {
            var listeners = new EngineListeners();
            IAgoraRtcEngine engine = StartEngine(listeners, out AgoraEventHandler handler);

            // Joining as uid 11 yields two reports in this order: the connection, then the local
            // join.
            Assert.Equal(ERROR_CODE_TYPE.ERROR_OK, engine.JoinChannel("token", "room-join", "", 11));
            Assert.Equal("connected", listeners.Next());
            Assert.Equal("joined 11 local", listeners.Next());
            Assert.True(handler.IsConnected);

            engine.LeaveChannel();
            // Leaving reports a disconnect with the mapped reason and clears IsConnected.
            Assert.Equal("disconnected TaltalixConnectordisconnectreasonDisconnected", listeners.Next());
            Assert.False(handler.IsConnected);
        }

        [Fact]
        public void ARemoteUserJoiningMutingAndLeavingIsReportedToTheListeners()
        {
            var listeners = new EngineListeners();
            IAgoraRtcEngine engine = StartEngine(listeners, out _);
            engine.JoinChannel("token", "room-remote", "", 11);
            Assert.Equal("connected", listeners.Next());
            Assert.Equal("joined 11 local", listeners.Next());

            // A second engine joining the same room as uid 22 acts as the remote user; its own
            // listeners are not read.
            IAgoraRtcEngine remote = StartEngine(new EngineListeners(), out _);
            remote.JoinChannel("token", "room-remote", "", 22);
            Assert.Equal("joined 22", listeners.Next());

            remote.MuteLocalAudioStream(true);
            // Muting the remote's audio reaches this engine's listeners as Paused for uid 22, and
            // unmuting as Resumed.
            Assert.Equal("microphone DorriVoDevicestatePaused 22", listeners.Next());
            remote.MuteLocalAudioStream(false);
            Assert.Equal("microphone DorriVoDevicestateResumed 22", listeners.Next());
            remote.MuteLocalVideoStream(true);
            Assert.Equal("camera off 22", listeners.Next());
            remote.MuteLocalVideoStream(false);
            Assert.Equal("camera on 22", listeners.Next());

            remote.LeaveChannel();
            // The remote leaving is reported as a quit by a non-audience user.
            Assert.Equal("left 22 audience:False quit:True", listeners.Next());
        }

        [Theory]
        [InlineData(REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_REMOTE_MUTED, DorriVoDeviceState.DorriVoDevicestatePaused)]
        [InlineData(REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_REMOTE_UNMUTED, DorriVoDeviceState.DorriVoDevicestateResumed)]
        [InlineData(REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_LOCAL_MUTED, DorriVoDeviceState.DorriVoDevicestatePaused)]
        [InlineData(REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_LOCAL_UNMUTED, DorriVoDeviceState.DorriVoDevicestateResumed)]
        [InlineData(REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_NETWORK_RECOVERY, DorriVoDeviceState.DorriVoDevicestateResumed)]
        public void ARemoteAudioReasonMapsToTheMuteStateItMeans(REMOTE_AUDIO_STATE_REASON reason, DorriVoDeviceState state)
        {
            // Paused is muted and Resumed unmuted, as OnRemoteAudioStateChanged reports them above.
            Assert.Equal(state, TaltalixEnumTypesMapper.GetMappedDorriVoDeviceState(reason));
        }

        /// <summary>
        /// Each row pairs a connection-failure reason with the reported text. For example,
        /// CONNECTION_CHANGED_INTERRUPTED reports ...InvalidToken.
        /// </summary>
        [Theory]
        [InlineData(CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_INTERRUPTED, "failed TaltalixConnectorfailreasonInvalidToken")]
        [InlineData(CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_JOIN_FAILED, "failed TaltalixConnectorFailReasonTokenExpired")]
        [InlineData(CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_SAME_UID_LOGIN, "failed TaltalixConnectorfailreasonMiscError")]
        public void AFailedConnectionIsReportedWithItsMappedReason(CONNECTION_CHANGED_REASON_TYPE reason, string reported)
        {
            var listeners = new EngineListeners();
            IAgoraRtcEngine engine = StartEngine(listeners, out AgoraEventHandler handler);
            // The room name includes the reason, so each row joins a room of its own.
            engine.JoinChannel("token", "room-failure-" + reason, "", 11);
            Assert.Equal("connected", listeners.Next());
            Assert.Equal("joined 11 local", listeners.Next());

            // What the SDK reports when the room is lost for good.
            handler.OnConnectionStateChanged(CONNECTION_STATE_TYPE.CONNECTION_STATE_FAILED, reason);

            Assert.Equal(reported, listeners.Next());
            // A failed state clears IsConnected as a normal leave does.
            Assert.False(handler.IsConnected);
        }
    }
}
