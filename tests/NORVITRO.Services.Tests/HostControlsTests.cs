/*
 * Runs the host's controls through RoomConnectStatus and ConferenceService, checking the path and
 * JSON body of each request and how replies and refusals are read. As a part of RestServicesTests,
 * it uses that class's backend and client, so each test starts with a fresh backend set as the API
 * address. Where success depends on a success field in the reply, the test queues that reply;
 * elsewhere the default answer stands for success.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Constant;
using DorriVo.Entities.Ui;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NORVITRO.Services.Tests
{
    /// <summary>
    /// The host's controls over a participant as the participants panel's menu makes them (mute,
    /// remove, grant and revoke host rights, move to the audience and back), and the host controls
    /// panel's mute all, lock and record.
    /// </summary>
    public partial class RestServicesTests
    {
        [Fact]
        public async Task TheHostMutesAndRemovesAParticipant()
        {
            var service = new RoomConnectStatus(_client);

            // Arguments in order are the dorrivo id, the room id, the participant id and the audio
            // flag; the body check below covers the last three.
            var muted = await service.AudioMute("d-1", "7", "p-2", true);
            var removed = await service.RemoveParticipant("d-1", "p-2");

            Assert.True(muted.Data);
            Assert.True(removed.Data);
            var requests = _server.Requests.ToList();
            Assert.Equal(new[] { "/api/roomConnectionStatus/control/audio", "/api/portal/removeparticipant" }, requests.Select(r => r.Path));
            var mute = JObject.Parse(requests[0].Body);
            Assert.Equal(new object[] { "p-2", "7", true }, new object[] { (string)mute["participantId"], (string)mute["roomID"], (bool)mute["audio"] });
            // The removal body spells participantID with a capital D, unlike participantId in the
            // mute body; each endpoint is pinned to its own spelling.
            Assert.Equal("p-2", (string)JObject.Parse(requests[1].Body)["participantID"]);
        }

        [Fact]
        public async Task TheHostMutesEveryone()
        {
            // The two false flags come out in the body as audio and hard, in that order.
            var muted = await new RoomConnectStatus(_client).AudioAll("d-1", "7", false, false);

            Assert.True(muted.Data);
            var request = _server.Requests.Single();
            Assert.Equal("/api/roomConnectionStatus/control/audioAll", request.Path);
            var body = JObject.Parse(request.Body);
            // Boxed values compare by Equals, so the strings and bools are checked element by
            // element.
            Assert.Equal(new object[] { "d-1", "7", false, false }, new object[] { (string)body["dorrivoId"], (string)body["roomID"], (bool)body["audio"], (bool)body["hard"] });
        }

        [Fact]
        public async Task TheHostLocksTheRoomAndARefusedUnlockCarriesItsReason()
        {
            // The lock gets 200 and the unlock gets 400.
            _server.Reply(200, "{}").Reply(400, "{\"message\":\"Not the host\"}");
            var service = new ConferenceService(_client);

            // The body is passed as a ready JSON string, and the second argument becomes the path
            // under api/.
            var locked = await service.LockUnlockRoom("{\"roomID\":\"7\",\"historyId\":\"h-1\"}", "lock-room");
            var unlocked = await service.LockUnlockRoom("{\"roomID\":\"7\",\"historyId\":\"h-1\"}", "unlock-room");

            Assert.False(locked.HasError);
            Assert.True(unlocked.HasError);
            Assert.Equal("Not the host", unlocked.Message);
            Assert.Equal(new[] { "/api/lock-room", "/api/unlock-room" }, _server.Requests.Select(r => r.Path));
            Assert.Equal("7", (string)JObject.Parse(_server.Requests.First().Body)["roomID"]);
        }

        [Fact]
        public async Task RecordingIsStartedAndStopped()
        {
            var service = new ConferenceService(_client);

            // The flag picks the path, true for recording/start and false for recording/stop; the
            // last two arguments are left null.
            var started = await service.Recording("h-1", true, null, null);
            var stopped = await service.Recording("h-1", false, null, null);

            Assert.True(started.Data);
            Assert.True(stopped.Data);
            Assert.Equal(new[] { "/api/recording/start", "/api/recording/stop" }, _server.Requests.Select(r => r.Path));
            Assert.All(_server.Requests, r => Assert.Equal("h-1", (string)JObject.Parse(r.Body)["historyId"]));
        }

        [Fact]
        public async Task HostRightsAreGrantedAndRevoked()
        {
            // Both replies carry success true, which is what makes Data true here; compare the
            // refused grant at the end.
            _server.Reply(200, "{\"success\":true}").Reply(200, "{\"success\":true}");
            var service = new RoomConnectStatus(_client);

            // The final flag picks the list: true sends the ids as coHostsAdded, false sends them
            // as coHostsRemoved.
            var granted = await service.UpdateCoHostOrHandRaise("d-1", "7", "pin-1", new[] { "u-2" }, null, true);
            var revoked = await service.UpdateCoHostOrHandRaise("d-1", "7", "pin-1", new[] { "u-2" }, null, false);

            Assert.True(granted.Data);
            Assert.True(revoked.Data);
            var bodies = _server.Requests.Select(r => JObject.Parse(r.Body)).ToList();
            Assert.All(_server.Requests, r => Assert.Equal("/api/roomconnectionstatus/hosts", r.Path));
            Assert.Equal("u-2", (string)bodies[0]["coHostsAdded"].Single());
            Assert.Equal("u-2", (string)bodies[1]["coHostsRemoved"].Single());
            // A revoke sends no coHostsAdded field, rather than an empty one.
            Assert.Null(bodies[1]["coHostsAdded"]);
        }

        [Fact]
        public async Task TheHostMovesASpeakerToTheAudienceAndMakesThemASpeakerAgain()
        {
            _server.Reply(200, "{\"success\":true}").Reply(200, "{\"success\":true}");
            var service = new RoomConnectStatus(_client);

            // As the panel's Move to audience and Make speaker post it (UpdatePartcipantType).
            var moved = await service.UpdateParticipantType(new ParticipantType { dorrivoId = "d-1", roomID = "7", roomPin = "pin-1", participantType = Constants.Audience, participantIds = new List<string> { "p-2" } });
            var made = await service.UpdateParticipantType(new ParticipantType { dorrivoId = "d-1", roomID = "7", roomPin = "pin-1", participantType = Constants.Speaker, participantIds = new List<string> { "p-2" } });

            Assert.True(moved.Data && made.Data);
            Assert.All(_server.Requests, r => Assert.Equal("/api/roomconnectionstatus/control/participantType", r.Path));
            var bodies = _server.Requests.Select(r => JObject.Parse(r.Body)).ToList();
            // Constants.Audience and Constants.Speaker go out as audience and speaker, and both
            // changes use the same path.
            Assert.Equal(new[] { "audience", "speaker" }, bodies.Select(b => (string)b["participantType"]));
            Assert.Equal(new[] { "d-1", "7", "p-2" }, new[] { (string)bodies[0]["dorrivoId"], (string)bodies[0]["roomID"], (string)bodies[0]["participantIds"].Single() });
        }

        [Fact]
        public async Task AGrantTheServerRefusesCarriesItsReason()
        {
            // A 200 reply can still refuse: success false gives Data false together with the
            // reply's message.
            _server.Reply(200, "{\"success\":false,\"message\":\"At most five co-hosts\"}");

            var granted = await new RoomConnectStatus(_client).UpdateCoHostOrHandRaise("d-1", "7", "pin-1", new[] { "u-6" }, null, true);

            Assert.False(granted.Data);
            Assert.Equal("At most five co-hosts", granted.Message);
        }
    }
}
