/*
 * Tests one-to-one and group calls against a local TestServer that records each request and can be
 * given a reply. It covers accepting an incoming call, calling a contact or a group, and sending
 * the call-cut message. The constructor points Constants.BaseEndPoint at the server, sets a token,
 * a default AppConfig and a user "me". It also registers with the MVVM Light messenger so that the
 * ConferenceModel a call sends when it opens its conference lands in _conference. Dispose clears
 * the messenger and every global these tests set, because BaseGlobalVariables.Instance and the
 * constants are shared by the whole process.
 */
using NORVITRO.Services.Tests;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.ResponseModels;
using DorriVo.ModelLayer.IncomingCall;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Newtonsoft.Json.Linq;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using Xunit;

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// One-to-one calls against the test backend: accepting an incoming call as its window does
    /// (and its ring), and calling a contact as the contacts screen does. Each ends in the conference it opens.
    /// </summary>
    public partial class CallModelTests : IDisposable
    {
        /// <summary>
        /// A new server for each test instance; Requests keeps requests in arrival order, which the
        /// index-based asserts rely on.
        /// </summary>
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        /// <summary>
        /// Set by the messenger callback; it stays null until a model sends a ConferenceModel.
        /// </summary>
        private ConferenceModel _conference;

        public CallModelTests()
        {
            // Asserted paths such as /api/callAccept are relative to this base.
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = "access-1";
            BaseGlobalVariables.Instance.AppConfig = new AppConfig();
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { _id = "me", name = "Asha" };
            // Registered with this test as recipient; Messenger.Reset in Dispose removes it.
            Messenger.Default.Register<ConferenceModel>(this, c => _conference = c);
        }

        public void Dispose()
        {
            Messenger.Reset();
            BaseGlobalVariables.Instance.UserProfile = null;
            BaseGlobalVariables.Instance.AppConfig = null;
            BaseGlobalVariables.Instance.RoomDetails = null;
            BaseGlobalVariables.Instance.HistoryId = null;
            BaseGlobalVariables.Instance.InComingCall = false;
            BaseGlobalVariables.Instance.CallerRoomDetails = null;
            BaseGlobalVariables.Instance.DorriVoTune = null;
            // The chained assignment sets all four flags to false.
            BaseGlobalVariables.Instance.IsHost = BaseGlobalVariables.Instance.SharingOn = BaseGlobalVariables.Instance.DirectCall = BaseGlobalVariables.Instance.IsMuteMicrophoneEnabled = false;
            DorriVoConstant.Accesstoken = null;
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task CallAcceptedAudioOnlyTellsTheCallerAndOpensItsRoomWithTheCameraOff()
        {
            var call = new PostRoomDetailsModel
            {
                data = new CallDataModel { owner = "Ravi", title = "Ravi's call", room = "key-3", roomPIN = "Ab1cd", historyId = "h-3", users = new List<CallUser> { new CallUser { userId = "me" } } }
            };
            // Dialog and join-meeting services are mocks; only CallingService reaches the test
            // server.
            var model = new InComingCallModel(new Mock<IDialogService>().Object, new CallingService(_client), new Mock<IJoinMeetingModel>().Object);

            // The returned roomkey is the call's data.room, here "key-3".
            Assert.Equal("key-3", model.InitializeCalling(call).roomkey);
            // The true argument here is what leaves the conference with MuteCamera set, as the
            // last assert shows.
            await model.AcceptCall(call, call.data, true);

            // A snapshot, so later requests cannot change the indexes being checked.
            var requests = _server.Requests.ToArray();
            Assert.Equal("/api/callAccept", requests[0].Path);
            var accept = JObject.Parse(requests[0].Body)["data"];
            // The bool status reads back through JToken as "True".
            Assert.Equal(new[] { "True", "me", "h-3" }, new[] { (string)accept["status"], (string)accept["userId"], (string)accept["historyId"] });
            // The second request carries the call's historyId "h-3" in its path.
            Assert.Equal("/api/calls/invitedParticipants/h-3", requests[1].Path);
            Assert.False(BaseGlobalVariables.Instance.InComingCall);
            Assert.True(_conference.IsIncomingCall);
            Assert.Equal(new object[] { "Ravi's call", true }, new object[] { _conference.Topic, _conference.MuteCamera });
        }

        [Fact]
        public async Task CallAcceptedIntoAMeetingOfMoreThanFiveSpeakersJoinsMutedWhenMuteOnJoiningIsOn()
        {
            // With mute-on-joining on and speakerCount 6, above five, the conference must start
            // with its microphone muted.
            BaseGlobalVariables.Instance.IsMuteMicrophoneEnabled = true;
            var call = new PostRoomDetailsModel
            {
                data = new CallDataModel { owner = "Ravi", title = "Team call", room = "key-4", roomPIN = "Ab1cd", speakerCount = 6, users = new List<CallUser> { new CallUser { userId = "me" } } }
            };

            // False here, so the camera is not forced off; only the microphone is checked.
            await new InComingCallModel(new Mock<IDialogService>().Object, new CallingService(_client), new Mock<IJoinMeetingModel>().Object).AcceptCall(call, call.data, false);

            // The conference takes this as its MuteMicrophone and starts with the mic off.
            Assert.True(_conference.MuteMicrophone);
        }

        [Fact]
        public async Task WebinarCallAcceptedWithTheCameraOffOpensItsPrepPageWithTheCameraOff()
        {
            // The prep page the app config names, here a stand-in that records the address it was opened as.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // The two placeholders take dorrivoId and roomPIN, so "d-1" and "Ab1cd" give
            // prep-d-1-Ab1cd, the file names created below.
            BaseGlobalVariables.Instance.AppConfig.EventsUrlInfo.PreppageUrl = dir + "/prep-{0}-{1}";
            foreach (var page in new[] { "prep-d-1-Ab1cd", "prep-d-1-Ab1cd" + Constants.CameraPrivacy })
            {
                File.WriteAllText(Path.Combine(dir, page), "#!/bin/sh\necho \"$0\" > \"$(dirname \"$0\")/opened\"\n");
                Process.Start("chmod", "+x \"" + Path.Combine(dir, page) + "\"").WaitForExit();
            }
            var call = new PostRoomDetailsModel { data = new CallDataModel { isWebinar = true, dorrivoId = "d-1", roomPIN = "Ab1cd" } };
            var opened = Path.Combine(dir, "opened");

            await new InComingCallModel(new Mock<IDialogService>().Object, new CallingService(_client), new Mock<IJoinMeetingModel>().Object).AcceptCall(call, call.data, true);

            // Polls for up to 100 × 100 ms, ten seconds, because the page runs in another process
            // and writes the file later.
            for (var i = 0; i < 100 && !(File.Exists(opened) && new FileInfo(opened).Length > 0); i++) await Task.Delay(100);
            var openedAs = File.Exists(opened) ? File.ReadAllText(opened).Trim() : null;
            Directory.Delete(dir, true);
            // Ending in the CameraPrivacy suffix shows that the camera-off variant of the page was
            // the one opened.
            Assert.EndsWith("prep-d-1-Ab1cd" + Constants.CameraPrivacy, openedAs);
        }

        [Fact]
        public void SilentTuneChosenInSettingsRingsNothingButTheUnansweredCallStillTimesOut()
        {
            BaseGlobalVariables.Instance.DorriVoTune = DorriVo.Common.Properties.Resources.strSilent;
            var model = new InComingCallModel(new Mock<IDialogService>().Object, new CallingService(_client), new Mock<IJoinMeetingModel>().Object);

            // As IncomingViewModel starts the ring when the call's window opens.
            model.UpdateMyplayer();

            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // Reads the private timer by name through reflection; renaming the field breaks this
            // lookup.
            var timeout = (System.Threading.Timer)typeof(InComingCallModel).GetField("_stateTimer", flags).GetValue(model);
            // Disposed so it cannot fire during later tests; ?. lets a null reach the NotNull
            // assert below instead of throwing here.
            timeout?.Dispose();
            // With the silent tune no player is created.
            Assert.Null(typeof(InComingCallModel).GetField("myplayer", flags).GetValue(model));
            // The 42-second timeout that closes the window as a missed call.
            Assert.NotNull(timeout);
        }

        [Fact]
        public async Task CallingAContactTakesARoomAndOpensTheCallWithTheContact()
        {
            // The call's single user, u-2, comes from this selected-contact list.
            BaseGlobalVariables.Instance.UserNodeListSelected = new List<UserNodeDto> { new UserNodeDto { Id = "u-2" } };
            // Canned reply for the room request; its roomkey becomes callData.room.
            _server.Reply(200, "{\"roomid\":9,\"roomkey\":\"key-9\",\"gatewayip\":\"127.0.0.1\"}");
            var model = new DirectCallingModel(new ConferenceService(_client), null, new CallingService(_client), new Mock<IServiceUtility>().Object);

            Assert.True(await model.StartConferenceMethod(new Mock<IDialogService>().Object, audio: true));

            var room = _server.Requests.First();
            Assert.Equal("POST /api/getroom/", room.Method + " " + room.Path);
            // A direct call asks for a new room, not the caller's personal one.
            Assert.False((bool)JObject.Parse(room.Body)["usePersonal"]);
            Assert.True(_conference.IsCaller);
            // audio: true leaves the conference with its camera muted.
            Assert.True(_conference.MuteCamera);
            Assert.Equal("key-9", _conference.callData.room);
            Assert.Equal("u-2", _conference.callData.users.Single().userId);
        }

        [Fact]
        public async Task CallFromAGroupChatRingsTheGroupsOwnerAndMembersButNotTheCaller()
        {
            _server.Reply(200, "{\"roomid\":9,\"roomkey\":\"key-9\",\"gatewayip\":\"127.0.0.1\"}");
            var model = new DirectCallingModel(new ConferenceService(_client), null, new CallingService(_client), new Mock<IServiceUtility>().Object);
            // The chat's group, as OutSideChatViewModel finds it for a "g-" thread.
            var group = new UserGroupDto { Id = "g-1", UserId = "u-9", Title = "UnitTest", Members = new List<CallUserDto>
                { new CallUserDto { UserId = "me" }, new CallUserDto { UserId = "u-2" } } };

            await model.InitiateGroupCallAsync(new Mock<IDialogService>().Object, group, true, "Recents");

            Assert.Equal("POST /api/getroom/", _server.Requests.First().Method + " " + _server.Requests.First().Path);
            Assert.True(_conference.IsCaller);
            Assert.Equal("g-1", _conference.callData.group_id);
            // The group owner comes first, then members other than the caller "me".
            Assert.Equal(new[] { "u-9", "u-2" }, _conference.callData.users.Select(u => u.userId));
        }

        [Fact]
        public async Task DeclinedCallTellsTheCallerAndTheOthersInvitedThatItWasCut()
        {
            var call = new PostRoomDetailsModel
            {
                data = new CallDataModel { owner_id = "ravi", room = "key-3", room_id = "3", historyId = "h-3",
                    users = new List<CallUser> { new CallUser { userId = "me" }, new CallUser { userId = "meera" } } }
            };
            // The drop message's historyId and invitees come from here, since
            // SendCallDropMessageToHost is not given h-3 or meera; this call must come first.
            new InComingCallModel(new Mock<IDialogService>().Object, new CallingService(_client), new Mock<IJoinMeetingModel>().Object).InitializeCalling(call);
            var conferenceModel = new DorriVo.ModelLayer.Conference.ConferenceModel(new ConferenceService(_client), new CallingService(_client), null, null);

            await conferenceModel.SendCallDropMessageToHost("ravi", "key-3", "3", "CallCutNotification");

            // Single also asserts that exactly one request was sent.
            var cut = _server.Requests.Single();
            Assert.Equal("POST /api/generic", cut.Method + " " + cut.Path);
            var data = JObject.Parse(cut.Body)["data"];
            Assert.Equal(new[] { "CallCutNotification", "key-3", "h-3", "me" }, new[] { (string)data["eventType"], (string)data["roomKey"], (string)data["historyId"], (string)data["userId"] });
            // userIds holds the owner, then the other invitees; the sender goes in userId instead.
            Assert.Equal(new[] { "ravi", "meera" }, data["userIds"].Values<string>());
        }
    }
}
