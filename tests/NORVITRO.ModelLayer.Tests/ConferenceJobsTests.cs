/*
 * Drives the conference and screen-share models as if inside a call, then checks the requests they
 * send to the test backend and the states they raise. InRoom writes the shared globals that the
 * request bodies and paths read, so each room test calls it before building its model. The share
 * tests subscribe to ScreenShareInfo and take the raised states from a BlockingCollection with a
 * five-second wait. A state raised after the awaited call returns still counts, and a state never
 * raised fails the assertion instead of hanging the test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.ModelLayer.Conference;
using DorriVo.Services;
using Newtonsoft.Json.Linq;
using NORVITRO.Services;
using Xunit;

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// In a call's room: the host ending the meeting for everyone, a whiteboard started and
    /// stopped, another's whiteboard fetched to be shown, as the conference drives them, and a
    /// share's capture error reported by ObreNex.
    /// </summary>
    public partial class CallModelTests
    {
        /// <summary>
        /// These singleton values show up in the requests: HistoryId is sent as historyId, roomid
        /// as roomID, and dorrivoId becomes the room segment of the whiteboard paths, as in
        /// /api/rooms/d-1/whiteboard/startsharing.
        /// </summary>
        private static void InRoom()
        {
            BaseGlobalVariables.Instance.HistoryId = "h-1";
            BaseGlobalVariables.Instance.RoomDetails = new CallRoomDetailsModel { roomid = "7", roomkey = "key-7", dorrivoId = "d-1" };
        }

        [Fact]
        public async Task TheHostEndingTheMeetingForAllLeavesAsHostAndTellsTheOthers()
        {
            InRoom();
            // The caller's room lists two users, me and u-2, yet the expected notice names only
            // u-2, so the entry with id me is left out of the userIds.
            BaseGlobalVariables.Instance.IsHost = true;
            BaseGlobalVariables.Instance.CallerRoomDetails = new PostRoomDetailsModel
            {
                data = new CallDataModel { users = new List<CallUser> { new CallUser { userId = "me" }, new CallUser { userId = "u-2" } } }
            };
            var model = new DorriVo.ModelLayer.Conference.ConferenceModel(new ConferenceService(_client), new CallingService(_client), null, null);

            // An empty end type is the host's end for all (MainWindow's EndAllMeeting).
            await model.LeaveConference(BaseGlobalVariables.Instance.RoomDetails, string.Empty);

            // The indexes rely on order: the leave-all request is expected first and the generic
            // notice second.
            var requests = _server.Requests.ToList();
            Assert.Equal("/api/leaveall", requests[0].Path);
            var leave = JObject.Parse(requests[0].Body);
            Assert.Equal(new[] { "host", "h-1", "7" }, new[] { (string)leave["flow"], (string)leave["historyId"], (string)leave["roomID"] });
            Assert.Equal("/api/generic", requests[1].Path);
            var notice = JObject.Parse(requests[1].Body)["data"];
            Assert.Equal("CallDropToastNotification", (string)notice["eventType"]);
            Assert.Equal(new[] { "u-2" }, notice["userIds"].Select(u => (string)u));
        }

        [Fact]
        public async Task AWhiteboardIsStartedAndStopped()
        {
            InRoom();
            // Replies are queued in request order: the first answers the start request with a
            // whiteboard id and jwt, the second answers the stop request.
            _server.Reply(200, "{\"whiteboardId\":\"wb-1\",\"jwt\":\"jwt-1\"}").Reply(200, "{\"success\":true}");
            var model = new ScreenShareModel(new RoomConnectStatus(_client), new WhiteBoardService(_client)) { CurrentParticipantUri = "p-1" };
            var states = new BlockingCollection<Tuple<ScreenShareState, object>>();
            model.ScreenShareInfo += (state, data) => states.Add(Tuple.Create(state, data));

            await model.StartWhiteBoardShare("p-1");
            // TryTake returns false if nothing is raised within five seconds, which fails the
            // assertion.
            Assert.True(states.TryTake(out var started, TimeSpan.FromSeconds(5)));
            // Stopping a whiteboard goes through the general share check with IsWhiteBoard set,
            // and is expected to reach /api/roomconnectionstatus/sharescreen with action stop
            // rather than a whiteboard path.
            await model.ShareScreenCheckAPI(ScreenShareCheckAction.Stop, new StopRequestModel { IsWhiteBoard = true });
            Assert.True(states.TryTake(out var stopped, TimeSpan.FromSeconds(5)));

            Assert.Equal(ScreenShareState.WBStartShareSuccess, started.Item1);
            Assert.Equal("wb-1", ((WhiteBoardResponse)started.Item2).whiteboardId);
            // A successful start is expected to turn the global SharingOn flag on.
            Assert.True(BaseGlobalVariables.Instance.SharingOn);
            Assert.Equal(ScreenShareState.WBStopShareSuccess, stopped.Item1);
            var requests = _server.Requests.ToList();
            Assert.Equal(new[] { "/api/rooms/d-1/whiteboard/startsharing", "/api/roomconnectionstatus/sharescreen" }, requests.Select(r => r.Path));
            var start = JObject.Parse(requests[0].Body);
            Assert.Equal(new[] { "p-1", "h-1" }, new[] { (string)start["participantUri"], (string)start["historyId"] });
            var stop = JObject.Parse(requests[1].Body);
            Assert.Equal(new[] { "stop", "d-1", "p-1" }, new[] { (string)stop["action"], (string)stop["dorrivoId"], (string)stop["participantUri"] });
        }

        [Fact]
        public async Task AnotherParticipantsWhiteboardIsFetchedToBeShownHere()
        {
            InRoom();
            // The reply carries hostInfo beside the id and jwt, and all three are expected to end
            // up on the shown payload.
            _server.Reply(200, "{\"whiteboardId\":\"wb-2\",\"jwt\":\"jwt-2\",\"hostInfo\":{\"_id\":\"u-2\",\"name\":\"Ravi\"}}");
            var model = new ScreenShareModel(new RoomConnectStatus(_client), new WhiteBoardService(_client));
            var states = new BlockingCollection<Tuple<ScreenShareState, object>>();
            model.ScreenShareInfo += (state, data) => states.Add(Tuple.Create(state, data));

            // As the START_WHITEBOARD chat message has the conference ask (StartRemoteWhiteBoardShare).
            await model.StartRemoteWhiteBoardShare(new ParticipantInfo { ParticipantName = "Ravi" });

            Assert.True(states.TryTake(out var started, TimeSpan.FromSeconds(5)));
            Assert.Equal(ScreenShareState.WBStartShareSuccess, started.Item1);
            // Item2 is a ParticipantInfo whose Response holds the parsed reply.
            var shown = ((ParticipantInfo)started.Item2).Response;
            Assert.Equal(new[] { "wb-2", "jwt-2", "u-2" }, new[] { shown.whiteboardId, shown.jwt, shown.hostInfo._id });
            // The fetch is a single GET under the room's dorrivoId, with no start request sent.
            Assert.Equal("GET /api/rooms/d-1/whiteboard", _server.Requests.Single().Method + " " + _server.Requests.Single().Path);
        }

        [Fact]
        public void AShareCaptureErrorFromTheHelperReachesTheConferenceAsAShareVideoError()
        {
            // This test skips InRoom because reporting the error sends no request.
            var model = new ScreenShareModel(new RoomConnectStatus(_client), new WhiteBoardService(_client));
            var states = new BlockingCollection<Tuple<ScreenShareState, object>>();
            model.ScreenShareInfo += (state, data) => states.Add(Tuple.Create(state, data));

            // ObreNex reports the shared window closed (its capture's error code 12) over the wire.
            new DorriVoClientMessaging(new RoomConnectStatus(_client)).ScreenShareStateChangedNotification(12);

            // The messaging object is never given this model, yet the model's ScreenShareInfo is
            // expected to fire within the five-second wait.
            Assert.True(states.TryTake(out var reported, TimeSpan.FromSeconds(5)));
            Assert.Equal(ScreenShareState.ShareVideoError, reported.Item1);
            // The error code passed to the notification arrives unchanged as
            // ShareFailed.ErrorType.
            Assert.Equal(12, ((ShareFailed)reported.Item2).ErrorType);
        }
    }
}
