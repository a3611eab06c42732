/*
 * Checks that BreakoutRoomService sends each breakout call as a POST to the expected path under
 * the call's id, and that it reads replies and refusals correctly. Each test gets a fresh backend,
 * set as the API address with no access token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Constant;
using DorriVo.Entities.RequestModels;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NORVITRO.Services.Tests
{
    /// <summary>
    /// The breakout room calls as the conference makes them (create, assign, start, end, leave),
    /// against the test backend.
    /// </summary>
    public class BreakoutRoomServiceTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        private readonly BreakoutRoomService _service;

        public BreakoutRoomServiceTests()
        {
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = null;
            _service = new BreakoutRoomService(_client);
        }

        public void Dispose()
        {
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task ARoomIsCreatedAssignedOpenedClosedAndLeft()
        {
            // Only the create call gets a queued reply. The four later calls get the backend's
            // default answer, which must still read as no error.
            _server.Reply(200, "{\"breakoutRooms\":[{\"_id\":\"br-1\",\"name\":\"Room 1\"}]}");
            var rooms = new BreakOutRoomModel { breakoutRooms = new List<BreakoutRoom> { new BreakoutRoom { name = "Room 1" } } };
            var mate = new Participants { participants = new List<RoomParticipant> { new RoomParticipant { userId = "u-2" } } };

            var created = await _service.CreateBreakoutRooms(rooms, "h-1");
            // The calls are awaited one by one, so the recorded requests arrive in the same order
            // as the paths asserted below.
            var outcomes = new[]
            {
                (await _service.AssignParticipantsRoom(mate, "h-1", "br-1")).HasError,
                (await _service.StartBreakout("h-1")).HasError,
                (await _service.EndBreakout("h-1")).HasError,
                (await _service.LeaveBreakOutRoom(new RoomParticipant { userId = "u-1" }, "h-1", "br-1")).HasError
            };

            Assert.Equal("br-1", created.Data.breakoutRooms.Single()._id);
            // No true value means none of the four calls reported an error.
            Assert.DoesNotContain(true, outcomes);
            var requests = _server.Requests.ToList();
            Assert.Equal(new[] { "/api/calls/h-1/breakout", "/api/calls/h-1/breakout/br-1/assign", "/api/calls/h-1/breakout/start",
                "/api/calls/h-1/breakout/end", "/api/calls/h-1/breakout/br-1/leave" }, requests.Select(r => r.Path));
            Assert.All(requests, r => Assert.Equal("POST", r.Method));
            // The room name sent at creation is read back from the first body to check the model's
            // shape on the wire.
            Assert.Equal("Room 1", (string)JObject.Parse(requests[0].Body)["breakoutRooms"][0]["name"]);
            Assert.Equal("u-2", (string)JObject.Parse(requests[1].Body)["participants"][0]["userId"]);
            // The leave body must not carry an isLegacy field at all.
            Assert.Null(JObject.Parse(requests[4].Body)["isLegacy"]);
        }

        [Fact]
        public async Task ARefusedStartIsAnErrorCarryingTheServersMessage()
        {
            // A 400 reply whose message field becomes the result's Message.
            _server.Reply(400, "{\"message\":\"No one is assigned\"}");

            var result = await _service.StartBreakout("h-1");

            Assert.True(result.HasError);
            Assert.Equal("No one is assigned", result.Message);
        }
    }
}
