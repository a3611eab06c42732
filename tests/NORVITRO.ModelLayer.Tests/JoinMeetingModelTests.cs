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
    /// the room it returns, against the test backend.
    /// </summary>
    public class JoinMeetingModelTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        private readonly JoinMeetingModel _model;

        public JoinMeetingModelTests()
        {
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = "access-1";
            BaseGlobalVariables.Instance.AppConfig = new AppConfig();
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { _id = "me", name = "Asha" };
            SimpleIoc.Default.Reset();
            SimpleIoc.Default.Register<IConferenceService>(() => new ConferenceService(_client));
            SimpleIoc.Default.Register<ICallingService>(() => new CallingService(_client));
            SimpleIoc.Default.Register(() => new Mock<IScheduleService>().Object);
            SimpleIoc.Default.Register(() => new Mock<IDialogService>().Object);
            SimpleIoc.Default.Register(() => new Mock<IRoomConnectStatus>().Object);
            SimpleIoc.Default.Register(() => new Mock<IProfileService>().Object);
            SimpleIoc.Default.Register(() => new Mock<ISocketService>().Object);
            SimpleIoc.Default.Register(() => new Mock<IHistoryService>().Object);
            SimpleIoc.Default.Register(() => new Mock<IServiceUtility>().Object);
            _model = new JoinMeetingModel();
        }

        public void Dispose()
        {
            Messenger.Reset();
            SimpleIoc.Default.Reset();
            BaseGlobalVariables.Instance.UserProfile = null;
            BaseGlobalVariables.Instance.AppConfig = null;
            BaseGlobalVariables.Instance.CaptchaId = BaseGlobalVariables.Instance.CaptchaText = BaseGlobalVariables.Instance.HistoryId = null;
            BaseGlobalVariables.Instance.RoomDetails = null;
            DorriVoConstant.Accesstoken = null;
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task MeetingIdAndPinFindTheRoomAndJoinIt()
        {
            ConferenceModel conference = null;
            Messenger.Default.Register<ConferenceModel>(this, c => conference = c);
            _server.Reply(200, "{\"roomDetails\":{\"roomID\":7,\"room_key\":\"key-7\",\"dorrivoId\":\"1234567890\",\"roomPin\":\"Ab1cd\"," +
                               "\"topic\":\"Standup\",\"advancedOptions\":{}},\"ownerDetails\":{\"userId\":\"host\"}}")
                   .Reply(200, "{\"historyId\":\"h-1\"}");

            var result = await _model.GetRoomDetails(new RequestRoomDetails { link = "123-456 7890", pin = "Ab1cd", displayName = "Asha" });
            Assert.False(result.HasError);
            Assert.True(await _model.JoinScheduledMeeting(new ScheduledMeetingParams
            {
                Response = _model.RoomDetailsResponse.Data, DisplayName = "Asha", Pin = "Ab1cd", SourcePage = "Home"
            }));

            var requests = _server.Requests.ToArray();
            Assert.Equal("/api/shorturl/roomdetails/host?blockWaitingRoomSocket=true", requests[0].Path);
            var lookup = JObject.Parse(requests[0].Body);
            Assert.Equal(new[] { "1234567890", "Ab1cd" }, new[] { (string)lookup["extension"], (string)lookup["pin"] });
            Assert.Equal("/api/joinCall/v1", requests[1].Path);
            var join = JObject.Parse(requests[1].Body)["data"];
            Assert.Equal(new[] { "1234567890", "me" }, new[] { (string)join["dorrivoId"], (string)join["users"][0]["userId"] });
            Assert.Equal("Standup", conference.Topic);
            Assert.Equal("key-7", BaseGlobalVariables.Instance.RoomDetails.roomkey);
        }

        [Fact]
        public async Task RefusedPinShowsTheServersMessageKeepsItsCaptchaAndJoinsNothing()
        {
            _server.Reply(400, "{\"customCode\":401,\"message\":\"Wrong PIN\",\"captchaId\":\"c-1\",\"captcha\":\"data:image/png;base64,AA==\"}");

            var result = await _model.GetRoomDetails(new RequestRoomDetails { link = "1234567890", pin = "Zz9yx", displayName = "Asha" });

            Assert.True(result.HasError && result.IsErrorVisible);
            Assert.Equal("Wrong PIN", result.ErrorMessageText);
            Assert.Equal("c-1", BaseGlobalVariables.Instance.CaptchaId);
            Assert.Single(_server.Requests);
        }
    }
}
