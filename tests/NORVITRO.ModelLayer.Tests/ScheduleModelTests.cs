using NORVITRO.Services.Tests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui.Meetings;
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
    /// Scheduling a meeting as the create-meeting view does it (the form rules, then the request
    /// to the test backend), and the meeting and webinar lists' jobs after it: edit, cancel of a
    /// whole series, and the day's webinars with one selected.
    /// </summary>
    public class ScheduleModelTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        private readonly Mock<IDialogService> _dialogService = new Mock<IDialogService>();
        private readonly ScheduleService _service;
        private readonly ScheduleModel _model;

        public ScheduleModelTests()
        {
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = "access-1";
            var serviceUtility = new Mock<IServiceUtility>().Object;
            _service = new ScheduleService(_client, serviceUtility);
            _model = new ScheduleModel(_service, _dialogService.Object,
                new Mock<IConferenceService>().Object, serviceUtility, new Mock<IProfileService>().Object);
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

        private static MeetingFormData Form(string hours, string minutes, int days = 1)
        {
            var start = DateTime.Today.AddDays(days).AddHours(10);
            return new MeetingFormData
            {
                TopicText = "Weekly review",
                StartDate = start,
                StartDateTime = start,
                SelectedHour = hours,
                SelectedMinutes = minutes,
                SelectedDate = CommonUtility.GetShortDate(start)
            };
        }

        [Fact]
        public void FormTakesItsEndFromTheChosenDuration()
        {
            var form = Form("1 hr", "30 min");

            var result = _model.FormValidation(form);

            Assert.True(result.Successful);
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(10), form.StartDate);
            Assert.Equal(TimeSpan.FromMinutes(90), form.EndDate - form.StartDate);
        }

        [Fact]
        public void MeetingLongerThanADayIsRefused()
        {
            var result = _model.FormValidation(Form("24 hrs", "15 min"));

            Assert.False(result.Successful);
            Assert.Equal(CommonValidationErrors.MaxInterval, result.ErrorMessage);
        }

        [Fact]
        public void MeetingStartingInThePastIsRefused()
        {
            var result = _model.FormValidation(Form("1 hr", "0 min", -1));

            Assert.False(result.Successful);
            Assert.Equal(CommonValidationErrors.Schedule1MinuteFromNow, result.ErrorMessage);
        }

        [Fact]
        public void RestrictedMeetingNeedsInvitees()
        {
            var form = Form("1 hr", "0 min");
            form.IsRestrictedMeeting = true;

            var result = _model.FormValidation(form);

            Assert.False(result.Successful);
            Assert.Equal(CommonValidationErrors.RestrictedMeeting, result.ErrorMessage);
        }

        [Fact]
        public async Task CreatedMeetingIsPostedAndTheSavedMeetingReturned()
        {
            _server.Reply(200, "{\"_id\":\"m-1\"}");

            var saved = await _model.CreateScheduleMeeting(new ScheduleMeetingModel { topic = "Weekly review" }, DateTime.Now);

            Assert.Equal("{\"_id\":\"m-1\"}", saved);
            var request = _server.Requests.Single();
            Assert.Equal("POST /api/meeting", request.Method + " " + request.Path);
            Assert.Equal("Weekly review", (string)JObject.Parse(request.Body)["topic"]);
        }

        [Fact]
        public async Task RefusedMeetingShowsTheServersMessage()
        {
            _server.Reply(400, "{\"message\":\"Start time is in the past\"}");

            Assert.Null(await _model.CreateScheduleMeeting(new ScheduleMeetingModel { topic = "Weekly review" }, DateTime.Now));

            _dialogService.Verify(d => d.ShowOkDialog("Start time is in the past", It.IsAny<string>(), true, string.Empty), Times.Once());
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

        [Fact]
        public async Task ContactInvitedToAScheduledMeetingIsSavedWithItsParticipantsAndCoHosts()
        {
            var start = DateTime.Today.AddDays(1).AddHours(10);
            BaseGlobalVariables.Instance.UpcomingMeetingDetails = new List<MeetingDetailDto>
            {
                new MeetingDetailDto { _id = "mt-1", topic = "Weekly review", startTime = start, endTime = start.AddHours(1),
                    advancedOptions = new DorriVo.Entities.AdvancedOptions { waitingRoom = true } }
            };

            // The meeting's participants and then the contact picked, as InviteContactViewModel passes them.
            Assert.True(await _model.UpdateMeetingDetails(new List<string> { "u-1", "u-2" }, "mt-1",
                new List<string> { "u-1" }));

            var request = _server.Requests.Single();
            Assert.Equal("PUT /api/meeting/meetingDetails/mt-1", request.Method + " " + request.Path);
            var body = JObject.Parse(request.Body);
            Assert.Equal(new[] { "u-1", "u-2" }, body["participants"].ToObject<string[]>());
            Assert.Equal(new[] { "u-1" }, body["cohosts"].ToObject<string[]>());
            Assert.Equal("Weekly review", (string)body["topic"]);
            Assert.True((bool)body["advancedOptions"]["waitingRoom"]);
        }
    }
}
