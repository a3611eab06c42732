/*
 * Tests SingleInstance over ipc channels. The first instance created on a channel owns it and
 * listens, and a later instance hands its UriData across with a timeout in milliseconds. A send
 * with nobody listening returns false.
 */
using System;
using System.Threading;
using DorriVo.Entities.Ui.Login;
using NORVITRO;
using Xunit;

namespace DorriVo.Tests
{
    public class SingleInstanceTests
    {
        // A channel of its own per test, so tests never meet another instance.
        private static string NewChannel() => "ipc://DorriVoTest" + Guid.NewGuid().ToString("N");

        [Fact]
        public void ALaterLaunchHandsItsArgumentsToTheRunningInstance()
        {
            string channel = NewChannel();
            using (var first = new SingleInstance(channel))
            {
                ExistProcessData received = null;
                var arrived = new ManualResetEventSlim();
                // The callback may run on another thread, so the event lets the test wait for it.
                first.Listen(data => { received = data; arrived.Set(); });

                var second = new SingleInstance(channel);
                // The "4242" passed here comes back as AliveProcessID on the receiving side.
                bool sent = second.SendToFirstInstance(new UriData(new[] { "https://127.0.0.1/join/42" }, false, "1.0.0", "4242"), 10000);

                // Ownership follows creation order: the first instance made on the channel is the
                // first instance.
                Assert.True(first.IsFirstInstance);
                Assert.False(second.IsFirstInstance);
                Assert.True(sent);
                Assert.True(arrived.Wait(10000));
                Assert.Equal("4242", received.AliveProcessID);
                Assert.Equal(new[] { "https://127.0.0.1/join/42" }, received.UriData.Args);
            }
        }

        [Fact]
        public void SendingFailsWhenNoInstanceListens()
        {
            using (var lone = new SingleInstance(NewChannel()))
            {
                // The lone instance never calls Listen, so the send gets no answer within 200 ms
                // and reports false.
                Assert.False(lone.SendToFirstInstance(new UriData(new string[0], false, "1.0.0"), 200));
            }
        }
    }
}
