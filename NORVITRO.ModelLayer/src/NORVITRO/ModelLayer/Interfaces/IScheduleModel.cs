/*
 * Declares the scheduled meeting contract: creating, updating, cancelling and declining meetings,
 * validating meeting forms, building invitation text, managing participants and co-hosts, and
 * fetching dashboard meetings, webinar data, stats and recordings. The two selected meeting items,
 * the two mail texts and the webinar invitation flag are settable properties, so this state
 * persists on the model between calls. The OnMeetingLoaded event is exposed for subscribers.
 */
namespace NORVITRO.ModelLayer.Interfaces
{
    using DorriVo.Common;
    using DorriVo.Entities;
    using DorriVo.Entities.Enums;
    using DorriVo.Entities.Meetings;
    using DorriVo.Entities.Ui.Meetings;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using DorriVo.Entities.ResponseModels;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// ScheduleModel Instance
    /// </summary>
    public interface IScheduleModel
    {
        BindableMeetingDto SelectedMeetingItem { get; set; }
        BindableMeetingDto SelectedPmiItem { get; set; }
        /// <summary>
        /// Host and attendee mail text are held as two separate strings, and CopyInvitationMethod
        /// likewise takes an attendee flag.
        /// </summary>
        string MailContent { get; set; }
        string AttendeeMailContent { get; set; }
        bool IsWebinarInvitation { get; set; }
        event OnMeetingLoaded OnMeetingLoaded;

        /// <summary>
        /// CreateScheduleMeeting in server
        /// </summary>
        /// <param name="scheduleMeetingModel"></param>
        /// <param name="hitStartTime"></param>
        /// <returns></returns>
        Task<string> CreateScheduleMeeting(ScheduleMeetingModel scheduleMeetingModel, DateTime hitStartTime);
        /// <summary>
        /// UpdateScheduleMeeting in server
        /// </summary>
        /// <param name="scheduleMeetingModel"></param>
        /// <param name="hitStartTime"></param>
        /// <returns></returns>
        Task<string> UpdateScheduleMeeting(ScheduleMeetingModel scheduleMeetingModel, DateTime hitStartTime);

        /// <summary>
        /// CancelMeeting
        /// </summary>
        /// <param name="dialogResult"></param>
        /// <param name="meetingDetail"></param>
        /// <param name="meetingsBindingList"></param>
        /// <param name="meetingPage"></param>
        /// <returns></returns>
        Task<string> CancelMeeting(DialogResult dialogResult, MeetingDetailDto meetingDetail, ObservableCollection<BindableMeetingDto> meetingsBindingList, bool meetingPage);

        /// <summary>
        /// AddtoDorrivo
        /// </summary>
        /// <param name="url"></param>
        /// <param name="eventCategory"></param>
        /// <param name="eventAction"></param>
        /// <returns></returns>
        Task<bool> AddtoDorrivo(System.Uri url, string eventCategory, string eventAction);
        #region Form Validations

        /// <summary>
        /// FormValidation
        /// </summary>
        /// <param name="meetingFormData"></param>
        /// <returns></returns>
        ValidationResponse FormValidation(MeetingFormData meetingFormData);

        #endregion Form Validations
        void SelectedMeetingMethod(BindableMeetingDto selectedMeetingItem);

        /// <summary>
        /// Every parameter is optional: item is null, SelectedMeetingItem is null and attendee is
        /// false. The SelectedMeetingItem parameter shares its name with the property above.
        /// </summary>
        bool CopyInvitationMethod(object item = null, BindableMeetingDto SelectedMeetingItem = null, bool attendee = false);

        /// <summary>
        /// Works from the meeting id alone and reports success asynchronously.
        /// </summary>
        Task<bool> CopyPersonnelMeetingInvitation(string meetingId);

        void SetMailContent(MailBody mailBody);
        /// <summary>
        /// Returns a Task&lt;string&gt;. The registration model, meeting id, field string and event
        /// action are all passed in.
        /// </summary>
        Task<string> WebinarRegistrationFieldsmelrito(WebinarRegistrationFieldsmelrito model, string meetingId, string webinarRegField, string eventAction);

        /// <summary>
        /// Each lookup takes a GA_StartEvent string and a second GA_ string, and returns its own
        /// result type.
        /// </summary>
        Task<EventTagsList> GetEventTags(string GA_StartEvent, string GA_EventTags);
        Task<EventCategoryTypes> GetEventCategoryTypes(string GA_StartEvent, string GA_EventCategorytypes);

        /// <summary>
        /// Returns a plain Task, so no success value comes back through the result.
        /// </summary>
        Task RemoveParticipantMethod(string removedParticipantId, string meetingId);

        /// <summary>
        /// Takes the same DialogResult and MeetingDetailDto pair as CancelMeeting, but not the
        /// meeting list or the page flag.
        /// </summary>
        Task<string> DeclineMeeting(DialogResult dialogResult, MeetingDetailDto meetingDetail);

        /// <summary>
        /// Sends participants and co-hosts together for one meeting; both are lists of id strings.
        /// </summary>
        Task<bool> UpdateMeetingDetails(List<string> participants, string meetingId, List<string> cohosts);
        /// <summary>
        /// Builds an ObservableCollection of ParticipantDto from an IList of Participant. The
        /// decline flag, meeting id and host id are passed in.
        /// </summary>
        ObservableCollection<ParticipantDto> GetParticipants(System.Collections.Generic.IList<Participant> participants, bool isDeclined, string meetingID, string hostId);
        string RepeatMeetingText(DashboardMeeting meeting, bool isRepeatMeeting);


        /// <summary>
        /// historyids is a list, so a single call covers several history entries of one meeting.
        /// </summary>
        Task<RecordingMeetings> GetRecordingMeetings(string meetingId, string id, List<string> historyids);
        Task<ExpectedAttendeeCountTypes> GetExpectedAttendeeCountTypes(string GA_StartEvent, string GA_ExpectedAttendeeCountTypes);
        Task<BrowserRedirectionToEventLinks> GetIsWebinarDetails(IsWebinarDataModel isWebinarDataModel);
        Task<WebinarStatsModel> FetchStats(string meetingId);
        /// <summary>
        /// Takes no arguments and returns void, so it works from state already held on the model.
        /// </summary>
        void DownloadICSFile();
        /// <summary>
        /// Both parameters are strings. iswebinar defaults to the text "false", not to a bool.
        /// </summary>
        Task GetDashboardMeetingsAsync(string date, string iswebinar = "false");

        /// <summary>
        /// Adding and removing a co-host are symmetric: each takes a co-host id and a meeting id
        /// and returns a success flag.
        /// </summary>
        Task<bool> AddCoHostMethod(string coHostId, string meetingId);
        Task<bool> RemoveCoHostMethod(string coHostId, string meetingId);

        /// <summary>
        /// Takes a CopyParticipants request and returns a ResolveParticipantList asynchronously.
        /// </summary>
        Task<ResolveParticipantList> GetParticipantList(CopyParticipants copyParticipants);
    }
}
