/*
 * Declares scheduling and webinar operations: upcoming events, dashboard meetings and meeting
 * details, and creating, updating, deleting and declining meetings. It also covers invites,
 * recordings, webinar files, registration fields and stats. Writes return the raw
 * HttpResponseMessage and reads return models or bytes. Only DownloadWebinarFiles wraps its result
 * in ServiceResult. Many calls carry event category and action strings next to their data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DorriVo.Entities;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.Entities.Ui.Webinar;
using NORVITRO.Services.Models;
using Newtonsoft.Json.Linq;

namespace NORVITRO.Services.Interfaces
{
    public interface IScheduleService
    {
        /// <summary>
        /// All four filters are optional. from, end and limit are passed as strings, and webinar
        /// defaults to false.
        /// </summary>
        Task<UserMeetingsDto> LoadUpcomingEvents(
            string from = null,
            string end = null,
            string limit = null,
            bool webinar = false);
        Task<MeetingDetailDto> GetMeetingDetails(string meetingId);
        Task<HttpResponseMessage> CreateScheduleMeeting(ScheduleMeetingModel scheduleMeetingModel, string eventCategory, string eventAction);
        Task<HttpResponseMessage> UpdateScheduleMeeting(ScheduleMeetingModel scheduleMeetingModel, string eventCategory, string eventAction);
        Task<HttpResponseMessage> DeleteMeeting(string meetingId, string recurDeleteOption, string eventCategory, string eventAction);
        Task<HttpResponseMessage> AddtoDorrivo(string hash,string meetingId,string pin, string eventCategory, string eventAction);

        /// <summary>
        /// When omitted, isRegistered defaults to false and date to an empty string.
        /// </summary>
        Task<ServiceResult<DownloadFiles>> DownloadWebinarFiles(string meetingID, string Type, bool isRegistered = false, string date = "");

        Task<HttpResponseMessage> InviteParticipant(List<string> participantList, string meetingId, string eventCategory, string eventAction);

        /// <summary>
        /// iswebinar is a string that defaults to "false", unlike the bool webinar flag of
        /// LoadUpcomingEvents.
        /// </summary>
        Task<DashboardMeetings> GetDashboardMeetings(string date, string iswebinar = "false");

        Task<EventCategoryTypes> GetEventCategoryTypes(string eventCategory, string eventAction);

        Task<EventTagsList> GetEventTags(string eventCategory, string eventAction);

        Task<MeetingRecordings> GetMeetingRecordings(string meetingId);

        /// <summary>
        /// Returns a recording as raw bytes, looked up by hash code rather than by meeting id.
        /// </summary>
        Task<byte[]> GetRecordings(string hashCode);

        Task<HttpResponseMessage> WebinarRegistrationFieldsmelrito(WebinarRegistrationFieldsmelrito model, string meetingId, string webinarRegField, string webinarSendRegFields);

        Task<HttpResponseMessage> DeclineMeeting(string meetingId, string recurDeleteOption);

        Task<RecordingMeetings> GetRecordingMeetings(string meetingId, string id, List<string> historyids);

        Task<ExpectedAttendeeCountTypes> GetExpectedAttendeeCountTypes(string GA_StartEvent, string GA_ExpectedAttendeeCountTypes);
        Task<BrowserRedirectionToEventLinks> GetIsWebinarDetails(IsWebinarDataModel isWebinarDataModel);
        Task<WebinarStatsModel> FetchStats(string meetingId);

        Task<ResolveParticipantList> GetParticipantList(CopyParticipants copyParticipants);
    }
}
