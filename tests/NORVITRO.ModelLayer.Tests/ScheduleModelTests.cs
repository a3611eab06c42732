/*
 * Drives ScheduleModel, and for a few calls its ScheduleService directly, over one RestClient
 * against a local TestServer, with the dialog service mocked so shown messages can be verified.
 * FormValidation is checked without the backend: the hour and minute picks set EndDate from
 * StartDate, and meetings that are too long, in the past, or restricted with no invitees are
 * refused with the matching CommonValidationErrors text. The request tests queue replies, call one
 * method, and check method, path and JSON body. The edit, remove-participant and co-host tests
 * seed BaseGlobalVariables.UpcomingMeetingDetails first, because the PUT body is built from the
 * cached meeting found by id; Dispose clears that and the other globals.
 */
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
    /// Scheduling a meeting or a webinar as the create views do it (the form rules, then the
    /// requests to the test backend), and the meeting and webinar lists' jobs after it: edit,
    /// cancel of a whole series, decline, share, the chosen webinar and its report.
    /// </summary>
    public class ScheduleModelTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        private readonly Mock<IDialogService> _dialogService = new Mock<IDialogService>();
        /// <summary>
        /// Kept in a field so that tests can call the service directly as well as through the
        /// model.
        /// </summary>
        private readonly ScheduleService _service;
        private readonly ScheduleModel _model;

        public ScheduleModelTests()
        {
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = "access-1";
            // One mock utility shared by the service and the model.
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

        /// <summary>
        /// Builds a form starting at 10:00, `days` days from today, with the duration given as
        /// picker text; Form("1 hr", "30 min") gives tomorrow 10:00 to 11:30.
        /// </summary>
        private static MeetingFormData Form(string hours, string minutes, int days = 1)
        {
            var start = DateTime.Today.AddDays(days).AddHours(10);
            // StartDate, StartDateTime and SelectedDate all come from the same start value.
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
            // "1 hr" plus "30 min" adds 90 minutes to the start to give the end.
            Assert.Equal(TimeSpan.FromMinutes(90), form.EndDate - form.StartDate);
        }

        [Fact]
        public void MeetingLongerThanADayIsRefused()
        {
            // "24 hrs" plus "15 min" is 24 h 15 min, over the one-day limit.
            var result = _model.FormValidation(Form("24 hrs", "15 min"));

            Assert.False(result.Successful);
            Assert.Equal(CommonValidationErrors.MaxInterval, result.ErrorMessage);
        }

        [Fact]
        public void MeetingStartingInThePastIsRefused()
        {
            // days = -1 puts the start at 10:00 yesterday.
            var result = _model.FormValidation(Form("1 hr", "0 min", -1));

            Assert.False(result.Successful);
            Assert.Equal(CommonValidationErrors.Schedule1MinuteFromNow, result.ErrorMessage);
        }

        [Fact]
        public void RestrictedMeetingNeedsInvitees()
        {
            var form = Form("1 hr", "0 min");
            // Restricted, but no invitees are set.
            form.IsRestrictedMeeting = true;

            var result = _model.FormValidation(form);

            Assert.False(result.Successful);
            Assert.Equal(CommonValidationErrors.RestrictedMeeting, result.ErrorMessage);
        }

        [Fact]
        public async Task CreatedMeetingIsPostedAndTheSavedMeetingReturned()
        {
            _server.Reply(200, "{\"_id\":\"m-1\"}");

            // On success the model returns the raw reply body.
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

            // On a 400 it returns null and shows the server's message in an OK dialog.
            Assert.Null(await _model.CreateScheduleMeeting(new ScheduleMeetingModel { topic = "Weekly review" }, DateTime.Now));

            _dialogService.Verify(d => d.ShowOkDialog("Start time is in the past", It.IsAny<string>(), true, string.Empty), Times.Once());
        }

        [Fact]
        public async Task PastedAddressesAreResolvedIntoInviteesAndInvalidOnes()
        {
            // A 400 with customCode, invalid and unregisteredUsers is still parsed into the result
            // rather than treated as a failure.
            _server.Reply(400, "{\"customCode\":400,\"errors\":\"Invalid participants\",\"invalid\":[\"asha@\"],\"unregisteredUsers\":[\"ravi@example.com\"]}");

            // The schedule form's paste handler joins the pasted addresses with commas.
            var resolved = await _model.GetParticipantList(new CopyParticipants { participants = "asha@,ravi@example.com" });

            var request = _server.Requests.Single();
            Assert.Equal("POST /api/meeting/resolveParticipantList", request.Method + " " + request.Path);
            Assert.Equal("asha@,ravi@example.com", (string)JObject.Parse(request.Body)["participants"]);
            // The form adds the unregistered address by name and marks the invalid one, which blocks saving.
            Assert.Equal("ravi@example.com", resolved.unregisteredUsers.Single());
            Assert.Equal(400, resolved.customCode);
            Assert.Equal("asha@", resolved.invalid.Single());
        }

        [Fact]
        public async Task EditedMeetingIsPutUnderItsIdAndTheReplyReturned()
        {
            _server.Reply(200, "{\"_id\":\"m-1\",\"topic\":\"Renamed\"}");

            // Edits are sent as a PUT under the meeting's _id.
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

            // EntireSeries sends cancel "all"; success then shows a dialog and sends a
            // MeetingMessage so the list refreshes.
            await _model.CancelMeeting(DialogResult.EntireSeries, new MeetingDetailDto { _id = "m-1" }, null, false);

            var request = _server.Requests.Single();
            Assert.Equal("POST /api/meeting/cancel/m-1", request.Method + " " + request.Path);
            Assert.Equal("all", (string)JObject.Parse(request.Body)["cancel"]);
            _dialogService.Verify(d => d.ShowOkWithSuccessImgDialog(It.IsAny<string>(), It.IsAny<string>(), true, string.Empty), Times.Once());
            Assert.True(refreshed);
        }

        [Fact]
        public async Task WebinarListSelectsTheChosenWebinarFromTheUpcomingOnes()
        {
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { _id = "u-1" };
            // The upcoming list is fetched for the profile's _id with type=all.
            _server.Reply(200, "{\"meetingDetails\":[{\"_id\":\"w-1\",\"topic\":\"Launch\",\"webinar\":{\"enabled\":true}}]}");

            BaseGlobalVariables.Instance.UpcomingMeetingDetails = (await _service.LoadUpcomingEvents()).meetingDetails.ToList();
            // Looks up the id in the cached upcoming list and sets ScheduledMeetingId and
            // SelectedMeeting from it.
            _model.SelectedMeetingMethod(new BindableMeetingDto { Id = "w-1" });

            Assert.Equal("/api/meeting/u-1?type=all", _server.Requests.Single().Path);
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
            // Fields of the cached meeting that were not changed, such as the topic and
            // waitingRoom, are carried into the body.
            Assert.True((bool)body["advancedOptions"]["waitingRoom"]);
        }

        [Fact]
        public async Task ParticipantRemovedFromAScheduledMeetingKeepsItsMuteOnEntry()
        {
            var start = DateTime.Today.AddDays(1).AddHours(10);
            BaseGlobalVariables.Instance.UpcomingMeetingDetails = new List<MeetingDetailDto>
            {
                new MeetingDetailDto { _id = "mt-1", topic = "Weekly review", startTime = start, endTime = start.AddHours(1),
                    participants = new List<Participant> { new Participant { userId = "u-1" }, new Participant { userId = "u-2" }, new Participant { userId = "u-3" } },
                    advancedOptions = new DorriVo.Entities.AdvancedOptions { participantAudio = false } }
            };

            // As the meetings list's participants popup removes one (ListingMeetingsViewModel).
            await _model.RemoveParticipantMethod("u-3", "mt-1");

            var body = JObject.Parse(_server.Requests.Single().Body);
            Assert.Equal(new[] { "u-1", "u-2" }, body["participants"].ToObject<string[]>());
            Assert.False((bool)body["advancedOptions"]["participantAudio"]);
        }

        [Fact]
        public async Task NewCoHostIsSavedWithEveryParticipantOfTheMeeting()
        {
            var start = DateTime.Today.AddDays(1).AddHours(10);
            BaseGlobalVariables.Instance.UpcomingMeetingDetails = new List<MeetingDetailDto>
            {
                new MeetingDetailDto { _id = "mt-1", topic = "Weekly review", startTime = start, endTime = start.AddHours(1),
                    participants = new List<Participant> { new Participant { userId = "u-1", phoneNo = "" }, new Participant { userId = "u-2", email = "" } },
                    cohosts = new List<Participant>(), advancedOptions = new DorriVo.Entities.AdvancedOptions() }
            };

            // u-2 is already a participant, so the participant list stays at two while u-2 is
            // added as co-host.
            Assert.True(await _model.AddCoHostMethod("u-2", "mt-1"));

            var body = JObject.Parse(_server.Requests.Single().Body);
            Assert.Equal(new[] { "u-1", "u-2" }, body["participants"].ToObject<string[]>());
            Assert.Equal(new[] { "u-2" }, body["cohosts"].ToObject<string[]>());
        }

        [Fact]
        public async Task DecliningAMeetingTellsTheServerAndRefreshesTheList()
        {
            var refreshed = false;
            Messenger.Default.Register<MeetingMessage>(this, m => refreshed = true);

            // JustThis is sent as decline "current"; the list still refreshes through
            // MeetingMessage.
            Assert.Null(await _model.DeclineMeeting(DialogResult.JustThis, new MeetingDetailDto { _id = "m-1", topic = "Weekly review" }));

            var request = _server.Requests.Single();
            Assert.Equal("POST /api/meeting/m-1/decline", request.Method + " " + request.Path);
            Assert.Equal("current", (string)JObject.Parse(request.Body)["decline"]);
            Assert.True(refreshed);
        }

        [Fact]
        public async Task SharedMeetingIsReadFromItsDetails()
        {
            _server.Reply(200, "[{\"_id\":\"m-1\",\"topic\":\"Weekly review\",\"dorrivoId\":\"123456789\",\"pin\":\"4321\",\"url\":\"https://127.0.0.1/j/123456789\"}]");

            // The reply is an array, and its single element is returned as the meeting.
            var shared = await _service.GetMeetingDetails("m-1");

            Assert.Equal("/api/meeting/meetingDetails/m-1", _server.Requests.Single().Path);
            Assert.Equal(new[] { "Weekly review", "123456789", "4321", "https://127.0.0.1/j/123456789" },
                new[] { shared.topic, shared.dorrivoId, shared.pin, shared.url });
        }

        [Fact]
        public async Task ScheduledWebinarIsPostedWithItsEventDetailsThenItsRegistrationFields()
        {
            _server.Reply(200, "{\"eventTypes\":[{\"code\":1,\"displayName\":\"Education\"}]}")
                .Reply(200, "{\"meetingDetails\":{\"_id\":\"w-1\"}}");

            // The category request is the first one, and its displayName becomes the webinar's
            // eventType.
            var category = (await _model.GetEventCategoryTypes(string.Empty, string.Empty)).eventTypes.Single();
            var webinar = new ScheduleWebinarModel
            {
                topic = "Launch",
                webinar = new DorriVo.Entities.Webinar { enabled = true },
                melriTo = new MelriTo { eventType = category.displayName, tags = new List<string> { "Science" } }
            };
            Assert.NotNull(await _model.CreateScheduleMeeting(webinar, DateTime.Now));
            await _model.WebinarRegistrationFieldsmelrito(new WebinarRegistrationFieldsmelrito { fields = new List<Field> { new Field { key = "emailId", required = true } } },
                "w-1", string.Empty, string.Empty);

            var requests = _server.Requests.ToArray();
            // Skip(1) passes over the event-type request.
            Assert.Equal(new[] { "POST /api/meeting", "POST /api/meeting/w-1/webinar/registrationFields" },
                requests.Skip(1).Select(r => r.Method + " " + r.Path));
            var posted = JObject.Parse(requests[1].Body);
            Assert.True((bool)posted["webinar"]["enabled"]);
            Assert.Equal("Education", (string)posted["melriTo"]["eventType"]);
            // Registration fields are posted under the created webinar's id.
            Assert.Equal("emailId", (string)JObject.Parse(requests[2].Body)["fields"][0]["key"]);
        }

        [Fact]
        public async Task StartingAWebinarAsksTheServerWhetherItOpensInTheBrowser()
        {
            _server.Reply(200, "{\"isWebinar\":true,\"redirectUrl\":\"https://127.0.0.1/e/w-1\"}");

            var links = await _model.GetIsWebinarDetails(new IsWebinarDataModel { dorrivoId = "123456789", pin = "4321" });

            var request = _server.Requests.Single();
            Assert.Equal("POST /api/meeting/isWebinar", request.Method + " " + request.Path);
            Assert.Equal("123456789", (string)JObject.Parse(request.Body)["dorrivoId"]);
            Assert.True(links.isWebinar);
            Assert.Equal("https://127.0.0.1/e/w-1", links.redirectUrl);
        }

        [Fact]
        public async Task RecordedMeetingsRecordingsAreAskedForByItsPastCalls()
        {
            _server.Reply(200, "{\"recordings\":[{\"customName\":\"Weekly review\",\"url\":\"https://host/r1.mp4\",\"streamingURL\":\"https://host/play/r1\"}]}");

            // The past-call history ids become indexed historyId[0] and historyId[1] query
            // parameters, while "sm-1" does not appear in the path.
            var result = await _model.GetRecordingMeetings("123456789", "sm-1", new List<string> { "chis-a", "chis-b" });

            Assert.Equal("/api/recording/bymeeting/123456789?historyId[0]=chis-a&historyId[1]=chis-b", _server.Requests.Single().Path);
            Assert.Equal("https://host/play/r1", result.recordings.Single().streamingURL);
        }

        [Fact]
        public async Task WebinarReportIsAskedForAndItsFileNamed()
        {
            _server.Reply(200, "{\"success\":true,\"fileName\":\"attendees.csv\",\"downloadUrl\":\"https://127.0.0.1/files/attendees.csv\"}");

            var report = await _service.DownloadWebinarFiles("w-1", "attendees", true);

            // The report type and the registered flag form the download path and query.
            Assert.Equal("/api/meeting/w-1/webinar/attendees/download?registered=true", _server.Requests.Single().Path);
            Assert.False(report.HasError);
            Assert.Equal("attendees.csv", report.Data.fileName);
        }
    }
}
