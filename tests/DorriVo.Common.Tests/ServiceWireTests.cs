/*
 * Tests the port helper and the client wire over loopback. The first test asks for two port slots
 * under a unique key. It checks that the two ports differ, that a repeated request returns the
 * stored port, and that the port can be bound, and it always deletes the key from
 * HKCU\Software\DorriVo. The second test hosts a fake IDorriVoClientMessaging on slot 0 of
 * Constants.DorriVoPortsKey and calls it through DorriVoClientWire. It then checks that a new wire
 * reports a failed health check once the host is closed.
 */
using DorriVo.Common.InterProcess;
using DorriVo.Common.ScreenShare;
using DorriVo.Constant;
using Microsoft.Win32;
using ServiceWire.TcpIp;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace DorriVo.Common.Tests
{
    [Collection("Logger")] // failed connections log; keep them out of the logger test's file
    public class ServiceWireTests
    {
        [Fact]
        public void PortsArePickedFreeOnceAndReusedByEveryCaller()
        {
            // A unique key, so no port stored by an earlier run is read back.
            var key = "TestPortsKey" + Guid.NewGuid().ToString("N");
            try
            {
                // Slot 1 is requested before slot 0 to show that slots can be filled in any order.
                var second = ServiceWireUtility.GetServiceWirePort(key, 1);
                var first = ServiceWireUtility.GetServiceWirePort(key, 0);

                Assert.NotEqual(first, second);
                // The same key and index returns the stored port rather than picking a new one.
                Assert.Equal(second, ServiceWireUtility.GetServiceWirePort(key, 1));
                // Binding and releasing the port shows that it was free when picked.
                var listener = new TcpListener(IPAddress.Loopback, second);
                listener.Start();
                listener.Stop();
            }
            finally
            {
                // Removes the value the helper stored; ?. covers a missing key, and false stops
                // DeleteValue from throwing when the value is absent.
                using (var settings = Registry.CurrentUser.OpenSubKey(@"Software\DorriVo", true))
                {
                    settings?.DeleteValue(key, false);
                }
            }
        }

        [Fact]
        public void ClientWireGetsTheHostsAnswerOnLoopback()
        {
            var client = new FakeClientMessaging();
            // The wire gets only an address, so calls reaching the fake show that it looked up
            // this same stored port.
            var port = ServiceWireUtility.GetServiceWirePort(Constants.DorriVoPortsKey, 0);
            var host = new TcpHost(new IPEndPoint(IPAddress.Loopback, port), null, null, new DemoZkRepository());
            host.AddService<IDorriVoClientMessaging>(client);
            host.Open();
            try
            {
                var wire = new DorriVoClientWire("127.0.0.1");

                // Returns true, and the fake records the 1 it was sent as LastErrorType.
                Assert.True(wire.ScreenShareStateChangedNotification(1));
                Assert.True(wire.ReceivedHealthCheckNotification());
                Assert.Equal(1, client.LastErrorType);
                wire.Disconnect();
            }
            finally
            {
                // Closed in finally, so a failed assert does not leave the port bound for later
                // tests.
                host.Close();
            }

            // With the client gone, the screen-share process sees a failed health check.
            Assert.False(new DorriVoClientWire("127.0.0.1").ReceivedHealthCheckNotification());
        }

        /// <summary>
        /// Records only the error type it is sent; every other member does nothing or reports
        /// success.
        /// </summary>
        private class FakeClientMessaging : IDorriVoClientMessaging
        {
            public int LastErrorType { get; private set; }
            public void ScreenShareStateChangedNotification(int errorType) => LastErrorType = errorType;
            public bool ReceivedHealthCheckNotification() => true;
            public void InitializeScreenShare() { }
            public void ScreenShareSuccessNotification(bool isScreenShare, int userId) { }
            public void ScreenShareFailedNotification() { }
            public void ScreenShareReJoinSuccessNotification() { }
            public void ScreenShareStoppedNotification() { }
            public void ScreenShareReStartedNotification() { }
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
