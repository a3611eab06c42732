using NORVITRO.Services.Tests;
using System;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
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
    /// Meetings after they are scheduled, as the meeting and webinar lists drive them: edit,
    /// cancel of a whole series, and the day's webinars with one selected.
    /// </summary>
    public class MeetingChangesTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        private readonly Mock<IDialogService> _dialogService = new Mock<IDialogService>();
        private readonly ScheduleService _service;
        private readonly ScheduleModel _model;

        public MeetingChangesTests()
        {
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = "access-1";
            var serviceUtility = new Mock<IServiceUtility>().Object;
            _service = new ScheduleService(_client, serviceUtility);
            _model = new ScheduleModel(_service, _dialogService.Object, new Mock<IConferenceService>().Object,
                serviceUtility, new Mock<IProfileService>().Object);
        }

        public void Dispose()
        {
            Messenger.Reset();
            DorriVoConstant.Accesstoken = null;
            BaseGlobalVariables.Instance.UserProfile = null;
            BaseGlobalVariables.Instance.UpcomingMeetingDetails = null;
            BaseGlobalVariables.Instance.SelectedMeeting = null;
            BaseGlobalVariables.Instance.ScheduledMeetingId = null;
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task EditedMeetingIsPutUnderItsIdAndTheReplyReturned()
        {
            _server.Reply(200, "{\"_id\":\"m-1\",\"topic\":\"Renamed\"}");

            var saved = await _model.UpdateScheduleMeeting(new ScheduleMeetingModel { _id = "m-1", topic = "Renamed" }, DateTime.Now);

            Assert.Equal("{\"_id\":\"m-1\",\"topic\":\"Renamed\"}", saved);
            var request = _server.Requests.Single();
            Assert.Equal("PUT /api/meeting/meetingDetails/m-1", request.Method + " " + request.Path);
            Assert.Equal("Renamed", (string)JObject.Parse(request.Body)["topic"]);
        }

        [Fact]
        public async Task CancellingTheWholeSeriesAsksTheServerToCancelAll()
        {
            var refreshed = false;
            Messenger.Default.Register<MeetingMessage>(this, m => refreshed = true);

            await _model.CancelMeeting(DialogResult.EntireSeries, new MeetingDetailDto { _id = "m-1" }, null, false);

            var request = _server.Requests.Single();
            Assert.Equal("POST /api/meeting/cancel/m-1", request.Method + " " + request.Path);
            Assert.Equal("all", (string)JObject.Parse(request.Body)["cancel"]);
            _dialogService.Verify(d => d.ShowOkWithSuccessImgDialog(It.IsAny<string>(), It.IsAny<string>(), true, string.Empty), Times.Once());
            Assert.True(refreshed);
        }

        [Fact]
        public async Task WebinarListFetchesTheDaysWebinarsAndSelectsTheChosenOne()
        {
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { _id = "u-1" };
            _server.Reply(200, "{\"dashboardMeetings\":[{\"_id\":\"w-1\",\"webinar\":{\"enabled\":true}}]}")
                .Reply(200, "{\"meetingDetails\":[{\"_id\":\"w-1\",\"webinar\":{\"enabled\":true}}]}");

            var day = await _service.GetDashboardMeetings("2030-01-02", "true");
            BaseGlobalVariables.Instance.UpcomingMeetingDetails = (await _service.LoadUpcomingEvents()).meetingDetails.ToList();
            _model.SelectedMeetingMethod(new BindableMeetingDto { Id = day.dashboardMeetings.Single(x => x.webinar.enabled)._id });

            Assert.Equal(new[] { "/api/dashboardmeetings/v1?date=2030-01-02&fetchWebinar=true", "/api/meeting/u-1?type=all" },
                _server.Requests.Select(r => r.Path));
            Assert.Equal("w-1", BaseGlobalVariables.Instance.ScheduledMeetingId);
            Assert.True(BaseGlobalVariables.Instance.SelectedMeeting.Webinar.enabled);
        }
    }
}
