using NORVITRO.Services.Tests;
using System;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Ui.Meetings;
using Moq;
using Newtonsoft.Json.Linq;
using NORVITRO.ModelLayer.Meetings;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using Xunit;

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// Scheduling a meeting as the create-meeting view does it: the form rules, then the request
    /// to the test backend.
    /// </summary>
    public class ScheduleModelTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        private readonly Mock<IDialogService> _dialogService = new Mock<IDialogService>();
        private readonly ScheduleModel _model;

        public ScheduleModelTests()
        {
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = "access-1";
            var serviceUtility = new Mock<IServiceUtility>().Object;
            _model = new ScheduleModel(new ScheduleService(_client, serviceUtility), _dialogService.Object,
                new Mock<IConferenceService>().Object, serviceUtility, new Mock<IProfileService>().Object);
        }

        public void Dispose()
        {
            DorriVoConstant.Accesstoken = null;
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
    }
}
