/*
 * Starts a share through the wire, reads back the data sent to the window and reports success with
 * it; the client must then record "True 9" within five seconds.
 */
using System;
using DorriVo.Common.ScreenShare;
using Newtonsoft.Json;
using Xunit;

namespace ObreNex.Tests
{
    public partial class ScreenShareWireTests
    {
        [Fact]
        public void AStartedScreenShareIsReportedToTheClient()
        {
            Assert.True(_wire.StartScreenShare(new AgoraScreenShareData { Channel = "room-2", UserId = 9, IsScreenShare = true }));
            var data = JsonConvert.DeserializeObject<AgoraScreenShareData>(NextWindowMessage().JsonData);
            _receiver.StopShareTimer();

            // Once capture is published, the window reports the share it was asked for.
            _receiver.ScreenShareSuccessNotification(data.IsScreenShare, data.UserId);

            Assert.True(_client.Succeeded.TryTake(out var success, TimeSpan.FromSeconds(5)), "no success reached the client");
            // The expected text is IsScreenShare and UserId, taken from the data that made the
            // round trip.
            Assert.Equal("True 9", success);
        }
    }
}
