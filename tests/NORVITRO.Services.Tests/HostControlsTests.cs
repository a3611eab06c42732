using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NORVITRO.Services.Tests
{
    /// <summary>
    /// The host's controls over a participant as the participants panel's menu makes them (mute,
    /// remove, grant and revoke host rights).
    /// </summary>
    public partial class RestServicesTests
    {
        [Fact]
        public async Task TheHostMutesAndRemovesAParticipant()
        {
            var service = new RoomConnectStatus(_client);

            var muted = await service.AudioMute("d-1", "7", "p-2", true);
            var removed = await service.RemoveParticipant("d-1", "p-2");

            Assert.True(muted.Data);
            Assert.True(removed.Data);
            var requests = _server.Requests.ToList();
            Assert.Equal(new[] { "/api/roomConnectionStatus/control/audio", "/api/portal/removeparticipant" }, requests.Select(r => r.Path));
            var mute = JObject.Parse(requests[0].Body);
            Assert.Equal(new object[] { "p-2", "7", true }, new object[] { (string)mute["participantId"], (string)mute["roomID"], (bool)mute["audio"] });
            Assert.Equal("p-2", (string)JObject.Parse(requests[1].Body)["participantID"]);
        }

        [Fact]
        public async Task HostRightsAreGrantedAndRevoked()
        {
            _server.Reply(200, "{\"success\":true}").Reply(200, "{\"success\":true}");
            var service = new RoomConnectStatus(_client);

            var granted = await service.UpdateCoHostOrHandRaise("d-1", "7", "pin-1", new[] { "u-2" }, null, true);
            var revoked = await service.UpdateCoHostOrHandRaise("d-1", "7", "pin-1", new[] { "u-2" }, null, false);

            Assert.True(granted.Data);
            Assert.True(revoked.Data);
            var bodies = _server.Requests.Select(r => JObject.Parse(r.Body)).ToList();
            Assert.All(_server.Requests, r => Assert.Equal("/api/roomconnectionstatus/hosts", r.Path));
            Assert.Equal("u-2", (string)bodies[0]["coHostsAdded"].Single());
            Assert.Equal("u-2", (string)bodies[1]["coHostsRemoved"].Single());
            Assert.Null(bodies[1]["coHostsAdded"]);
        }

        [Fact]
        public async Task AGrantTheServerRefusesCarriesItsReason()
        {
            _server.Reply(200, "{\"success\":false,\"message\":\"At most five co-hosts\"}");

            var granted = await new RoomConnectStatus(_client).UpdateCoHostOrHandRaise("d-1", "7", "pin-1", new[] { "u-6" }, null, true);

            Assert.False(granted.Data);
            Assert.Equal("At most five co-hosts", granted.Message);
        }
    }
}
