/*
 * Tests the screen-share messaging path end to end over loopback ServiceWire TCP. The constructor
 * opens a host exposing a stub client-messaging service, builds the receiver and its host wire,
 * and connects a client wire to it. Each receiver MessageReceived event is queued in a blocking
 * collection, and tests read it as the window would: call the client wire, then take the next
 * queued message and check its name and JSON payload. The stub turns calls back to the client side
 * into reset events, so tests can wait for the receiver's initialization and failure
 * notifications. xUnit builds a new instance per test and disposes it afterwards, so each test
 * gets fresh hosts and wires.
 */
using DorriVo.Common.InterProcess;
using DorriVo.Common.ScreenShare;
using DorriVo.Constant;
using DorriVo.Entities.Enums;
using Newtonsoft.Json;
using ServiceWire.TcpIp;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace ObreNex.Tests
{
    /// <summary>
    /// The client's side of the link as the client joins it: a host for its messaging on port
    /// index 0, reached by the receiver's DorriVoClientWire, and ScreenShareClientWire calling the
    /// receiver that ScreenShareHostWire serves on port index 1.
    /// </summary>
    public partial class ScreenShareWireTests : IDisposable
    {
        private readonly ClientMessaging _client = new ClientMessaging();
        private readonly TcpHost _clientHost;
        private readonly AgoraScreenShareRecevier _receiver;
        private readonly ScreenShareHostWire _hostWire;
        /// <summary>
        /// Buffers receiver messages in arrival order so a test can block until the next one
        /// arrives instead of racing the event.
        /// </summary>
        private readonly BlockingCollection<AgoraScreenShareMessage> _window = new BlockingCollection<AgoraScreenShareMessage>();
        private readonly ScreenShareClientWire _wire;

        public ScreenShareWireTests()
        {
            var port = ServiceWireUtility.GetServiceWirePort(Constants.DorriVoPortsKey, 0);
            // Opened before the receiver initializes, so the receiver's calls back to the client
            // side have somewhere to land.
            _clientHost = new TcpHost(new IPEndPoint(IPAddress.Loopback, port), null, null, new DemoZkRepository());
            _clientHost.AddService<IDorriVoClientMessaging>(_client);
            _clientHost.Open();

            var log = new ScreenShareLog();
            _receiver = new AgoraScreenShareRecevier(log);
            _hostWire = new ScreenShareHostWire(_receiver, log, "127.0.0.1");
            // Subscribed before InitializeScreenShare so no message raised from then on is missed.
            _receiver.MessageReceived += _window.Add;
            _receiver.InitializeScreenShare();
            _wire = new ScreenShareClientWire("127.0.0.1");
        }

        /// <summary>
        /// Tears down in exact reverse of construction: client wire, host wire, receiver, then the
        /// client host.
        /// </summary>
        public void Dispose()
        {
            _wire.Disconnect();
            _hostWire.CloseConnection();
            _receiver.Dispose();
            _clientHost.Close();
        }

        private AgoraScreenShareMessage NextWindowMessage()
        {
            // Waits at most five seconds, then fails the test with a readable reason rather than
            // hanging.
            Assert.True(_window.TryTake(out var message, TimeSpan.FromSeconds(5)), "no message reached the window");
            return message;
        }

        [Fact]
        public void StartRequestFromTheClientReachesTheWindowAsShare()
        {
            // Confirms the receiver has already reached the client host before the start request
            // is sent.
            Assert.True(_client.Initialized.Wait(TimeSpan.FromSeconds(5)));

            Assert.True(_wire.StartScreenShare(new AgoraScreenShareData { Channel = "room-1", UserId = 7, MonitorIndex = 1 }));

            var message = NextWindowMessage();
            // Without this, the receiver's start timeout would later stop the share and notify the
            // client of failure, as the last test shows.
            _receiver.StopShareTimer(); // as the window does on RequestScreenShare
            Assert.Equal("RequestScreenShare", message.Message);
            var data = JsonConvert.DeserializeObject<AgoraScreenShareData>(message.JsonData);
            // The request never set Type, so Share must be filled in somewhere along the path.
            Assert.Equal(ShareType.Share, data.Type);
            Assert.Equal("room-1", data.Channel);
            Assert.Equal(7, data.UserId);
        }

        [Fact]
        public void CaptureUpdateCarriesTheNewParameters()
        {
            // Only Fps and the exclusion list are set; both must survive the JSON round trip
            // unchanged.
            Assert.True(_wire.UpdateScreenShareParams(new AgoraScreenShareData { Fps = 15, ExcludeWindowIDs = new ulong[] { 42 } }));

            var message = NextWindowMessage();
            Assert.Equal("CaptureParamsUpdateRequired", message.Message);
            var data = JsonConvert.DeserializeObject<AgoraScreenShareData>(message.JsonData);
            Assert.Equal(15, data.Fps);
            Assert.Equal(new ulong[] { 42 }, data.ExcludeWindowIDs);
        }

        [Fact]
        public void HealthCheckTellsTheWindowWhetherTheCallIsOn()
        {
            Assert.True(_wire.SendHealthCheckedMessage(false));

            var message = NextWindowMessage();
            Assert.Equal("HealthChecked", message.Message);
            Assert.False(message.CallIsOn);
        }

        [Fact]
        public void ShareNotStartedWithinTwoSecondsStopsItAndTellsTheClient()
        {
            // Calls the receiver directly and never stops its timer, so the start timeout is left
            // to run.
            _receiver.StartScreenShare(new AgoraScreenShareData());
            Assert.Equal("RequestScreenShare", NextWindowMessage().Message);

            // The failure notification reaches the client host first; the StopScreenShare message
            // then follows in the window queue.
            Assert.True(_client.Failed.Wait(TimeSpan.FromSeconds(5)));
            Assert.Equal("StopScreenShare", NextWindowMessage().Message);
        }

        /// <summary>
        /// Stub messaging service: the two reset events record calls that tests wait on, Succeeded
        /// stores "isScreenShare userId" strings, and the other members return fixed values or do
        /// nothing.
        /// </summary>
        private class ClientMessaging : IDorriVoClientMessaging
        {
            public ManualResetEventSlim Initialized { get; } = new ManualResetEventSlim();
            public ManualResetEventSlim Failed { get; } = new ManualResetEventSlim();
            public void InitializeScreenShare() => Initialized.Set();
            public void ScreenShareFailedNotification() => Failed.Set();
            public bool ReceivedHealthCheckNotification() => true;
            public BlockingCollection<string> Succeeded { get; } = new BlockingCollection<string>();
            public void ScreenShareSuccessNotification(bool isScreenShare, int userId) => Succeeded.Add($"{isScreenShare} {userId}");
            public void ScreenShareReJoinSuccessNotification() { }
            public void ScreenShareStoppedNotification() { }
            public void ScreenShareReStartedNotification() { }
            public void ScreenShareStateChangedNotification(int errorType) { }
            public Task StartScreenShareProcess(string appId, string channelName) => Task.CompletedTask;
            public Task ReInitialiseScreenShareProcessIfClosed() => Task.CompletedTask;
            public Task<bool> StartScreenShare(AgoraScreenShareData agoraScreenShareData) => Task.FromResult(true);
            public void StopSceenShare() { }
            public bool ShareOrStopComputerAudio(AgoraScreenShareData agoraScreenShareData) => true;
            public Task UpdateScreenShareParams(AgoraScreenShareData agoraScreenShareData) => Task.CompletedTask;
            public void Disconnect() { }
        }
    }
}
