/*
 * Drives JoinMeetingModel against a local TestServer. Each test queues canned replies with Reply,
 * which the server hands out in request order. It then calls the model and checks the recorded
 * requests' paths and JSON bodies, along with the ConferenceModel, lobby model or
 * restricted-meeting message caught through Messenger. The constructor points the static API
 * address and token at the server. It also rebuilds the SimpleIoc container with real conference,
 * calling, room-connect and utility services over one RestClient, and mocks for everything else.
 * JoinMeetingModel is constructed without arguments only after those registrations are in place.
 * GetRoomDetails runs first and JoinScheduledMeeting is given its RoomDetailsResponse.Data, so the
 * join always follows a lookup.
 */
using NORVITRO.Services.Tests;
using System;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Newtonsoft.Json.Linq;
using NORVITRO.ModelLayer.Meetings;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using Xunit;

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// Joining by meeting id and PIN as the join screen drives it: the room lookup, then the join of
    /// the room it returns (after a captcha, as a guest, or after a wait in the lobby), and a new
    /// meeting, against the test backend.
    /// </summary>
    public class JoinMeetingModelTests : IDisposable
    {
        /// <summary>
        /// Local backend: every request it receives is kept in Requests for the assertions, and
        /// each queued reply answers the next request in turn.
        /// </summary>
        private readonly TestServer _server = new TestServer();
        /// <summary>
        /// One client shared by all the real services registered below, so every call they make
        /// reaches _server.
        /// </summary>
        private readonly RestClient _client = new RestClient();
        /// <summary>
        /// Mocked so no socket is opened; the guest test verifies that Wireup(true) is called on it
        /// exactly once.
        /// </summary>
        private readonly Mock<ISocketService> _socket = new Mock<ISocketService>();
        private readonly JoinMeetingModel _model;
        /// <summary>
        /// Canned lookup reply for room 7, whose key, ten-digit id and PIN the join assertions
        /// check; tests queue it after other replies when the room must come later.
        /// </summary>
        private const string Room = "{\"roomDetails\":{\"roomID\":7,\"room_key\":\"key-7\",\"dorrivoId\":\"1234567890\",\"roomPin\":\"Ab1cd\"," +
                                    "\"topic\":\"Standup\",\"advancedOptions\":{}},\"ownerDetails\":{\"userId\":\"host\"}}";

        public JoinMeetingModelTests()
        {
            // The "api/" suffix is why every asserted path starts with /api/.
            Constants.BaseEndPoint = _server.Url + "api/";
            // With a token and a profile set, the user counts as signed in: the lookup goes to the
            // /host path and the join is sent under the profile id "me". The guest tests clear
            // both.
            DorriVoConstant.Accesstoken = "access-1";
            BaseGlobalVariables.Instance.AppConfig = new AppConfig();
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { _id = "me", name = "Asha" };
            // Empties the container left by the previous test so the registrations below start
            // fresh.
            SimpleIoc.Default.Reset();
            // Conference, calling and room-connect services are real and share _client, so their
            // requests land on the test server.
            SimpleIoc.Default.Register<IConferenceService>(() => new ConferenceService(_client));
            SimpleIoc.Default.Register<ICallingService>(() => new CallingService(_client));
            // Services the tests never inspect are bare mocks.
            SimpleIoc.Default.Register(() => new Mock<IScheduleService>().Object);
            SimpleIoc.Default.Register(() => new Mock<IDialogService>().Object);
            SimpleIoc.Default.Register<IRoomConnectStatus>(() => new RoomConnectStatus(_client));
            SimpleIoc.Default.Register(() => new Mock<IProfileService>().Object);
            // The same socket mock is handed out here and passed into ServiceUtility, so a Verify
            // sees calls made through either route.
            SimpleIoc.Default.Register(() => _socket.Object);
            SimpleIoc.Default.Register(() => new Mock<IHistoryService>().Object);
            SimpleIoc.Default.Register(() => Mock.Of<IGenericPubnubService>());
            // ServiceUtility gets the shared socket mock and _client; its other dependencies are
            // fresh mocks, separate from the ones registered above.
            SimpleIoc.Default.Register<IServiceUtility>(() => new ServiceUtility(Mock.Of<IDialogService>(), Mock.Of<IConferenceService>(),
                Mock.Of<IConfigService>(), _socket.Object, Mock.Of<IReportProblemService>(), Mock.Of<IStorageService>(), _client));
            // Built after the container is filled.
            _model = new JoinMeetingModel();
        }

        public void Dispose()
        {
            // Drops the handlers the tests registered through Messenger.Default, so a later test
            // does not receive messages aimed at this one.
            Messenger.Reset();
            SimpleIoc.Default.Reset();
            BaseGlobalVariables.Instance.UserProfile = null;
            BaseGlobalVariables.Instance.AppConfig = null;
            // Captcha values written by the refused-PIN and captcha tests would otherwise carry
            // into the next test.
            BaseGlobalVariables.Instance.CaptchaId = BaseGlobalVariables.Instance.CaptchaText = BaseGlobalVariables.Instance.HistoryId = null;
            BaseGlobalVariables.Instance.RoomDetails = null;
            // ResetToken and GuestUserId undo what the guest sign-in stores.
            BaseGlobalVariables.Instance.ResetToken();
            DorriVoConstant.GuestUserId = null;
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task MeetingIdAndPinFindTheRoomAndJoinIt()
        {
            ConferenceModel conference = null;
            // The join's outcome is visible only through the ConferenceModel message the model
            // sends.
            Messenger.Default.Register<ConferenceModel>(this, c => conference = c);
            // Two replies in call order: the room lookup first, then the join reply carrying a
            // history id.
            _server.Reply(200, "{\"roomDetails\":{\"roomID\":7,\"room_key\":\"key-7\",\"dorrivoId\":\"1234567890\",\"roomPin\":\"Ab1cd\"," +
                               "\"topic\":\"Standup\",\"advancedOptions\":{}},\"ownerDetails\":{\"userId\":\"host\"}}")
                   .Reply(200, "{\"historyId\":\"h-1\"}");

            // The typed link "123-456 7890" reaches the lookup body as the bare extension
            // "1234567890", as asserted below.
            var result = await _model.GetRoomDetails(new RequestRoomDetails { link = "123-456 7890", pin = "Ab1cd", displayName = "Asha" });
            Assert.False(result.HasError);
            Assert.True(await _model.JoinScheduledMeeting(new ScheduledMeetingParams
            {
                Response = _model.RoomDetailsResponse.Data, DisplayName = "Asha", Pin = "Ab1cd", SourcePage = "Home"
            }));

            var requests = _server.Requests.ToArray();
            // blockWaitingRoomSocket=true on the first lookup; the lobby polls send false.
            Assert.Equal("/api/shorturl/roomdetails/host?blockWaitingRoomSocket=true", requests[0].Path);
            var lookup = JObject.Parse(requests[0].Body);
            Assert.Equal(new[] { "1234567890", "Ab1cd" }, new[] { (string)lookup["extension"], (string)lookup["pin"] });
            Assert.Equal("/api/joinCall/v1", requests[1].Path);
            // The join body nests its fields under "data", and the first user there is the
            // signed-in profile's _id.
            var join = JObject.Parse(requests[1].Body)["data"];
            Assert.Equal(new[] { "1234567890", "me" }, new[] { (string)join["dorrivoId"], (string)join["users"][0]["userId"] });
            Assert.Equal("Standup", conference.Topic);
            // The join also stores the room globally, with the reply's room_key ending up in
            // roomkey.
            Assert.Equal("key-7", BaseGlobalVariables.Instance.RoomDetails.roomkey);
        }

        [Fact]
        public async Task RoomWithoutOwnerOrOptionsIsJoinedAsWell()
        {
            ConferenceModel conference = null;
            Messenger.Default.Register<ConferenceModel>(this, c => conference = c);
            // This reply has no ownerDetails and no advancedOptions; the join must still succeed
            // and leave the co-host and restricted flags false.
            _server.Reply(200, "{\"roomDetails\":{\"roomID\":7,\"room_key\":\"key-7\",\"dorrivoId\":\"1234567890\",\"roomPin\":\"Ab1cd\",\"topic\":\"Standup\"}}")
                   .Reply(200, "{\"historyId\":\"h-1\"}");

            await _model.GetRoomDetails(new RequestRoomDetails { link = "1234567890", pin = "Ab1cd", displayName = "Asha" });
            Assert.True(await _model.JoinScheduledMeeting(new ScheduledMeetingParams
            {
                Response = _model.RoomDetailsResponse.Data, DisplayName = "Asha", Pin = "Ab1cd", SourcePage = "Home"
            }));

            Assert.Equal("Standup", conference.Topic);
            Assert.False(conference.IsCoHost || conference.IsRestrictedMeeting);
        }

        [Fact]
        public async Task RefusedPinShowsTheServersMessageKeepsItsCaptchaAndJoinsNothing()
        {
            // A 400 whose body has customCode 401, a message and a captcha: the message goes to
            // the result and the captcha id to the global CaptchaId.
            _server.Reply(400, "{\"customCode\":401,\"message\":\"Wrong PIN\",\"captchaId\":\"c-1\",\"captcha\":\"data:image/png;base64,AA==\"}");

            var result = await _model.GetRoomDetails(new RequestRoomDetails { link = "1234567890", pin = "Zz9yx", displayName = "Asha" });

            Assert.True(result.HasError && result.IsErrorVisible);
            Assert.Equal("Wrong PIN", result.ErrorMessageText);
            Assert.Equal("c-1", BaseGlobalVariables.Instance.CaptchaId);
            // One request only, so a refused lookup triggers no join call.
            Assert.Single(_server.Requests);
        }

        [Fact]
        public async Task MeetingClosedToOutsidersIsReportedToTheJoinScreen()
        {
            var told = false;
            // With a 400 and customCode 469, the model must both send this message and set
            // IsBlockedToRestrictedMeeting.
            Messenger.Default.Register<DorriVo.Entities.Messages.UnSignedInRestrictedMeetingMessage>(this, m => told = true);
            _server.Reply(400, "{\"customCode\":469,\"message\":\"Restricted\"}");

            var result = await _model.GetRoomDetails(new RequestRoomDetails { link = "1234567890", pin = "Ab1cd", displayName = "Asha" });

            Assert.True(result.HasError);
            Assert.True(told && _model.IsBlockedToRestrictedMeeting);
        }

        [Fact]
        public async Task CheckedCaptchaAnswerLetsTheJoinFindTheRoom()
        {
            // Seeds the captcha id and image that a refused lookup leaves behind.
            BaseGlobalVariables.Instance.CaptchaId = "c-1";
            BaseGlobalVariables.Instance.CaptchaText = "data:image/png;base64,AA==";
            // The first reply answers the captcha check and the second answers the room lookup.
            _server.Reply(200, "{\"success\":true}").Reply(200, Room);

            // With isCaptchaVisible set, captureText is verified together with the stored
            // CaptchaId before the lookup is sent.
            var result = await _model.GetRoomDetails(new RequestRoomDetails
            {
                link = "1234567890", pin = "Ab1cd", displayName = "Asha", isCaptchaVisible = true, captureText = "x7Yz"
            });

            Assert.False(result.HasError);
            var requests = _server.Requests.ToArray();
            Assert.Equal("/api/captcha/verify", requests[0].Path);
            var answer = JObject.Parse(requests[0].Body);
            Assert.Equal(new[] { "c-1", "x7Yz" }, new[] { (string)answer["captchaId"], (string)answer["captchaText"] });
            Assert.Equal("/api/shorturl/roomdetails/host?blockWaitingRoomSocket=true", requests[1].Path);
        }

        [Fact]
        public async Task NewMeetingTakesARoomJoinsItsCallAndOpensItAsTheHost()
        {
            ConferenceModel conference = null;
            Messenger.Default.Register<ConferenceModel>(this, c => conference = c);
            // The new-room reply uses roomid/roomkey, not the lookup's roomID/room_key field
            // names.
            _server.Reply(200, "{\"roomid\":9,\"roomkey\":\"key-9\",\"dorrivoId\":\"1112223334\",\"roomPin\":\"Xy1ab\"}")
                   .Reply(200, "{\"historyId\":\"h-9\"}");

            // personnelRoom false is sent as usePersonal false in the getroom body.
            await _model.NewMeetingMethod(new RequestNewMeeting { personnelRoom = false, video = true, sourcePage = "Home" });

            var requests = _server.Requests.ToArray();
            Assert.Equal("POST /api/getroom/", requests[0].Method + " " + requests[0].Path);
            Assert.False((bool)JObject.Parse(requests[0].Body)["usePersonal"]);
            // The new meeting joins through the same joinCall endpoint as a scheduled join, but
            // opens with IsCaller set.
            Assert.Equal("/api/joinCall/v1", requests[1].Path);
            var join = JObject.Parse(requests[1].Body)["data"];
            Assert.Equal(new[] { "1112223334", "me" }, new[] { (string)join["dorrivoId"], (string)join["users"][0]["userId"] });
            Assert.True(conference.IsCaller);
            Assert.True(conference.MuteCamera);
            Assert.Equal("key-9", BaseGlobalVariables.Instance.RoomDetails.roomkey);
        }

        [Fact]
        public async Task GuestSignsInToTheRoomConnectsTheSocketAndJoinsUnderTheGuestId()
        {
            // With no profile and no token, the model takes the guest path.
            BaseGlobalVariables.Instance.UserProfile = null;
            DorriVoConstant.Accesstoken = null;
            ConferenceModel conference = null;
            Messenger.Default.Register<ConferenceModel>(this, c => conference = c);
            // Three replies: the lookup, the guest room login returning a jwt and guestUserId,
            // then the join.
            _server.Reply(200, Room).Reply(200, "{\"jwt\":\"guest-1\",\"guestUserId\":\"g-1\"}").Reply(200, "{\"historyId\":\"h-1\"}");

            Assert.False((await _model.GetRoomDetails(new RequestRoomDetails { link = "1234567890", pin = "Ab1cd", displayName = "Asha" })).HasError);
            Assert.True(await _model.JoinScheduledMeeting(new ScheduledMeetingParams
            {
                Response = _model.RoomDetailsResponse.Data, DisplayName = DorriVoConstant.DisplayName, Pin = "Ab1cd", SourcePage = "Home"
            }));

            var requests = _server.Requests.ToArray();
            // Without a profile, the lookup path has no /host segment.
            Assert.Equal("/api/shorturl/roomdetails?blockWaitingRoomSocket=true", requests[0].Path);
            Assert.Equal("/api/roomconnectionstatus/login", requests[1].Path);
            var login = JObject.Parse(requests[1].Body);
            // The numeric roomID 7 from the lookup reply is sent in the login body and reads back
            // here as the string "7".
            Assert.Equal(new[] { "1234567890", "7", "Ab1cd" }, new[] { (string)login["dorrivoId"], (string)login["roomID"], (string)login["roomPin"] });
            // The socket is wired once, between the guest login and the guest join.
            _socket.Verify(s => s.Wireup(true), Times.Once());
            Assert.Equal("/api/joincall/v1/guest", requests[2].Path);
            // The guest joins under the guestUserId from the login reply, not a profile id.
            Assert.Equal("g-1", (string)JObject.Parse(requests[2].Body)["data"]["users"][0]["userId"]);
            // Exactly three requests are made: lookup, login and join.
            Assert.Equal(3, requests.Length);
            Assert.False(conference.IsCaller);
            Assert.Equal("Standup", conference.Topic);
        }

        [Fact]
        public async Task GuestHeldInTheLobbyPollsUntilAdmittedThenJoins()
        {
            BaseGlobalVariables.Instance.UserProfile = null;
            DorriVoConstant.Accesstoken = null;
            WaitingRoomDialogModel lobby = null;
            Messenger.Default.Register<WaitingRoomDialogModel>(this, w => lobby = w);
            // A waiting-room reply has no roomDetails; the lookup then reports
            // IsWaitingRoomEnabled and sends a WaitingRoomDialogModel.
            const string waiting = "{\"waitingroom\":true,\"waitingroomId\":\"w-1\",\"userId\":\"g-1\",\"topic\":\"Standup\"}";
            // Five replies: the first lookup, two polls (still waiting, then admitted with Room),
            // the guest login and the join.
            _server.Reply(200, waiting).Reply(200, waiting).Reply(200, Room)
                   .Reply(200, "{\"jwt\":\"guest-1\",\"guestUserId\":\"g-1\"}").Reply(200, "{\"historyId\":\"h-1\"}");

            Assert.True((await _model.GetRoomDetails(new RequestRoomDetails { link = "1234567890", pin = "Ab1cd", displayName = "Asha" })).IsWaitingRoomEnabled);
            // The polls are made here directly through the registered conference service, using
            // the extension, PIN, hash and user id carried by the lobby model.
            var conferenceService = SimpleIoc.Default.GetInstance<IConferenceService>();
            var stillWaiting = await conferenceService.GetRoomDetails(lobby.Extension, lobby.Pin, lobby.Hash, null, null, false, lobby.UserId, false);
            var admitted = await conferenceService.GetRoomDetails(lobby.Extension, lobby.Pin, lobby.Hash, null, null, false, lobby.UserId, false);
            // A still-waiting poll deserializes with null roomDetails; the admitted poll carries
            // the room that the join is given.
            Assert.Equal(new[] { true, false }, new[] { stillWaiting.Data.roomDetails == null, admitted.Data.roomDetails == null });
            Assert.True(await _model.JoinScheduledMeeting(new ScheduledMeetingParams
            {
                Response = admitted.Data, DisplayName = DorriVoConstant.DisplayName, Pin = lobby.Pin, SourcePage = "Home"
            }));

            var requests = _server.Requests.ToArray();
            // requests[1] is the first poll, which sends blockWaitingRoomSocket=false and the
            // lobby's user id in its body.
            Assert.Equal("/api/shorturl/roomdetails?blockWaitingRoomSocket=false", requests[1].Path);
            var poll = JObject.Parse(requests[1].Body);
            Assert.Equal(new[] { "1234567890", "Ab1cd", "g-1" }, new[] { (string)poll["extension"], (string)poll["pin"], (string)poll["userId"] });
            // After the three lookups come only the guest login and the guest join.
            Assert.Equal(new[] { "/api/roomconnectionstatus/login", "/api/joincall/v1/guest" }, requests.Skip(3).Select(r => r.Path));
            Assert.Equal("w-1", lobby.WaitingRoomId);
        }
    }
}
