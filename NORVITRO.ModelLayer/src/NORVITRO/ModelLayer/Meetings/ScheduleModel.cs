/*
 * Turns the client's meeting and webinar actions into calls on the schedule service, and keeps the
 * state the UI binds to: invitation text, the selected meeting and its participant lists. Most
 * flows look up a cached meeting in GlobalInstance.UpcomingMeetingDetails by id and build a
 * MailBody or ScheduleMeetingModel from it. They then call the service and, on HTTP 200, read the
 * body or show a success dialog and send a MeetingMessage so meeting lists reload; other outcomes
 * go through ShowErrorDialog. Invitation copying depends on SetMailContent writing MailContent or
 * AttendeeMailContent before the clipboard reads them. FormValidation runs the private validators
 * in a fixed order, stops at the first failure, and only then writes the computed start and end
 * back onto the form data.
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui.Meetings;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows;

namespace NORVITRO.ModelLayer.Meetings
{
    using Common = DorriVo.Common;
    using Constant = DorriVo.Constant;
    using Properties = DorriVo.Common.Properties;

    /// <summary>
    /// Properties raise change notifications and messages go out through RaisePropertyChanged and
    /// MessengerInstance, which come from the base class, so views bound to this model update when
    /// invitation text or the selection changes.
    /// </summary>
    public class ScheduleModel : BaseModel, IScheduleModel
    {
        #region variables

        /// <summary>
        /// Static identity handed to every Logger call in this class, so log entries from any
        /// instance carry the same entity name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(ScheduleModel) };
        /// <summary>
        /// Injected services. The schedule service does the meeting HTTP calls, the dialog service
        /// shows modal messages, the conference service supplies personal-room details, and the
        /// service utility records analytics timings and events.
        /// </summary>
        private readonly IScheduleService _scheduleService;
        private readonly IDialogService _dialogService;
        private readonly IConferenceService _conferenceService;
        private readonly IServiceUtility _serviceUtility;
        private readonly IProfileService _profileService;

        #endregion variables

        #region Constructor

        /// <summary>
        /// Stores the services exactly as given. Nothing is checked here, so a null dependency only
        /// shows up when a method first uses it.
        /// </summary>
        public ScheduleModel(IScheduleService scheduleService,
            IDialogService dialogService,
            IConferenceService conferenceService,
            IServiceUtility serviceUtility,
            IProfileService profileService)
        {
            _scheduleService = scheduleService;
            _dialogService = dialogService;
            _conferenceService = conferenceService;
            _serviceUtility = serviceUtility;
            _profileService = profileService;
        }

        #endregion Constructor

        #region variables

        /// <summary>
        /// Host-side invitation text, written by SetMailContent or PrepareAttendeeMailContent and
        /// read by the clipboard helpers.
        /// </summary>
        private string _mailContent;

        /// <summary>
        /// Attendee-side invitation text. It is written only when the mail body has a webinar URL
        /// and Attendee is set, and otherwise keeps its previous value.
        /// </summary>
        private string _attendeeMailContent;

        /// <summary>
        /// Set by SelectedMeetingMethod from the cached meeting's webinar flag so the view can
        /// offer the webinar variant of the invitation.
        /// </summary>
        private bool _isWebinarInvitation;

        private BindableMeetingDto _selectedMeetingItem;

        private BindableMeetingDto _selectedPmiItem;

        #endregion variables

        #region EventHandlers

        /// <summary>
        /// Raised by GetDashboardMeetingsAsync after GlobalInstance.DashBoardMeetingDetails has
        /// been replaced, so handlers can read the new list.
        /// </summary>
        public event OnMeetingLoaded OnMeetingLoaded;

        #endregion EventHandlers

        #region variables

        /// <summary>
        /// Each setter notifies on every assignment, even when the new value equals the old one.
        /// </summary>
        public string MailContent { get => _mailContent; set { _mailContent = value; RaisePropertyChanged(nameof(MailContent)); } }

        public string AttendeeMailContent { get => _attendeeMailContent; set { _attendeeMailContent = value; RaisePropertyChanged(nameof(AttendeeMailContent)); } }

        public bool IsWebinarInvitation { get => _isWebinarInvitation; set { _isWebinarInvitation = value; RaisePropertyChanged(nameof(IsWebinarInvitation)); } }

        public BindableMeetingDto SelectedMeetingItem { get => _selectedMeetingItem; set { _selectedMeetingItem = value; RaisePropertyChanged(nameof(SelectedMeetingItem)); } }

        public BindableMeetingDto SelectedPmiItem { get => _selectedPmiItem; set { _selectedPmiItem = value; RaisePropertyChanged(nameof(SelectedPmiItem)); } }

        #endregion variables

        #region Methods
        /// <summary>
        /// Returns the raw response body only for status 200; any other status, including other 2xx
        /// codes, or a null response shows the error dialog and yields null. The timing is measured
        /// from hitStartTime, which the caller captures, so it covers whatever happened before this
        /// call as well as the request, and it is recorded whether or not the call succeeded.
        /// </summary>
        public async Task<string> CreateScheduleMeeting(ScheduleMeetingModel scheduleMeetingModel, DateTime hitStartTime)
        {

            // The same analytics constant is passed as both category and action for this request.
            var response = await _scheduleService.CreateScheduleMeeting(scheduleMeetingModel, Constant.GAConstants.GA_CreateScheduleMeeting, Constant.GAConstants.GA_CreateScheduleMeeting);
            _serviceUtility.TrackGATiming(Constant.GAConstants.GA_CreateScheduleMeeting, Constant.GAConstants.GA_CreateScheduleMeeting, DateTime.Now - hitStartTime);
            if (response?.StatusCode == HttpStatusCode.OK)
                return await response.Content.ReadAsStringAsync();
            else
            {
                await ShowErrorDialog(response);
                return null;
            }
        }

        /// <summary>
        /// Same flow as CreateScheduleMeeting for an edit, except that the action label sent with
        /// the request is a localized resource string rather than a constant.
        /// </summary>
        public async Task<string> UpdateScheduleMeeting(ScheduleMeetingModel scheduleMeetingModel, DateTime hitStartTime)
        {
            var response = await _scheduleService.UpdateScheduleMeeting(scheduleMeetingModel, Constant.GAConstants.GA_EditMeeting, Properties.Resources.strEditMeeting);
            _serviceUtility.TrackGATiming(Constant.GAConstants.GA_EditMeeting, Constant.GAConstants.GA_EditMeeting, DateTime.Now - hitStartTime);
            if (response?.StatusCode == HttpStatusCode.OK)
                return await response.Content.ReadAsStringAsync();
            else
            {
                await ShowErrorDialog(response);
                return null;
            }
        }

        /// <summary>
        /// Joins a meeting from a link. The meeting id and pin come from the link's query string
        /// under the keys held in Constants.MeetingId and Constants.PinQueryName. With no meeting
        /// id, it returns false without a request or a dialog.
        /// </summary>
        public async Task<bool> AddtoDorrivo(Uri url, string eventCategory, string eventAction)
        {
            // ParseQueryString decodes percent escapes; Get returns null for a key that is absent,
            // which is how a missing pin reaches the service.
            NameValueCollection querys = HttpUtility.ParseQueryString(url.Query);
            string meetingId = querys.Get(Constants.MeetingId);
            string pin = querys.Get(Constants.PinQueryName);
            if (string.IsNullOrEmpty(meetingId))
            {
                return false;
            }

            HttpResponseMessage response = await _scheduleService.AddtoDorrivo(null, meetingId, pin, GAConstants.GA_Meetings, GAConstants.GA_AddToDorrivo);
            // The pending link in DorriVoConstant is cleared once the request has returned,
            // whatever the status, before the result is examined.
            DorriVoConstant.AddToDorrivoLink = null;
            if (response?.StatusCode == HttpStatusCode.OK)
            {
                await _dialogService.ShowOkWithSuccessImgDialog(Properties.Resources.AdddToDorriVoSuccess, Properties.Resources.strAddToDorriVo, true, string.Empty);
                return true;
            }
            else
            {
                // A null response is reported with the general error before any content is read.
                if (response == null)
                {
                    await ShowErrorDialog(response);
                    return false;
                }
                // For a non-200 reply the body is read as a RoomDetailErrorResponseModel. When
                // errorsArray is present, the first entry's message is shown; otherwise the plain
                // errors string is shown.
                RoomDetailErrorResponseModel errorResponseModel = JsonConvert.DeserializeObject<RoomDetailErrorResponseModel>(await response?.Content.ReadAsStringAsync());
                string str = errorResponseModel.errorsArray != null ? errorResponseModel?.errorsArray?.FirstOrDefault().message : errorResponseModel?.errors;
                await _dialogService.ShowOkDialog(str, Properties.Resources.GeneralErrorMessage, true, string.Empty);
                return false;
            }
        }

        /// <summary>
        /// Builds one of two participant lists. When the signed-in user is the host and the list is
        /// non-empty, isDeclined picks either only "declined" entries or all others. Otherwise, a
        /// non-declined request gets every participant regardless of status, and a declined request
        /// gets an empty collection. Example: a host viewing three invitees, one declined, gets 1
        /// and 2; a guest gets all 3 and an empty declined list.
        /// </summary>
        public ObservableCollection<ParticipantDto> GetParticipants(IList<Participant> participants, bool isDeclined, string meetingID, string hostId)
        {
            var participantDetails = new ObservableCollection<ParticipantDto>();
            if (isDeclined && CheckParticipantsCount(hostId, participants))
            {
                AddParticipantsDetails(participants.Where(x => x.status == "declined").ToList(), participantDetails, meetingID, hostId);
            }
            else if (CheckParticipantsCount(hostId, participants))
            {
                AddParticipantsDetails(participants.Where(x => x.status != "declined").ToList(), participantDetails, meetingID, hostId);
            }
            else if (!isDeclined)
            {
                AddParticipantsDetails(participants, participantDetails, meetingID, hostId);
            }
            return participantDetails;
        }

        /// <summary>
        /// True only when the profile id equals hostId and there is at least one participant.
        /// string.Equals treats two nulls as equal, so a missing profile id matches a null hostId.
        /// </summary>
        private bool CheckParticipantsCount(string hostId, IList<Participant> participants)
        {
            return string.Equals(GlobalInstance.UserProfile?._id, hostId) && participants != null && participants.Count > 0;
        }

        private void AddParticipantsDetails(IList<Participant> participants, ObservableCollection<ParticipantDto> participantsDetails, string meetingID, string hostId)
        {
            // Keeps a participant that has an email, a phone number, or a userId that does not
            // contain "gu"; a null list produces nothing.
            foreach (var participant in participants != null ? participants.Where(x => !string.IsNullOrEmpty(x.email) || !string.IsNullOrEmpty(x.phoneNo) || (!string.IsNullOrEmpty(x.userId) && !x.userId.Contains("gu"))).ToList() : new List<Participant>())
            {
                participantsDetails?.Add(PrepareParticpant(participant, meetingID, hostId));
            }
        }

        /// <summary>
        /// Maps a cached participant to the row the UI shows. The display name falls back from full
        /// name to email to phone. A phone-only entry is flagged as a mobile user, and an email
        /// without a userId as unregistered. IsSelfUser compares the userId with the signed-in
        /// profile id.
        /// </summary>
        private ParticipantDto PrepareParticpant(Participant participant, string meetingId, string hostid)
        {
            string participantLabel = GetparticipantLabel(participant, hostid);
            var imageMeta = ServiceUtility.GetProfilePictureFromImageMeta(participant.imageMeta);
            var participantDto = new ParticipantDto
            {
                Id = participant._id,
                MeetingId = meetingId,
                Name = participant?.FullName ?? participant.email ?? participant.phoneNo,
                Email = participant.email,
                PhoneNo = participant.phoneNo,
                UserId = participant.userId,
                IsMobileUser = participant.userId == null && participant.email == null && participant.phoneNo != null,
                RemoveAbleUniqeId = RemoveAbleUniqeId(participant),
                HostLabel = participantLabel,
                IsSelfUser = string.Equals(participant.userId, GlobalInstance.UserProfile?._id),
                ProfilePicture = imageMeta,
                IsCoHost = participant.isCoHost,
                IsUnRegisteredUser = !string.IsNullOrEmpty(participant.email) && string.IsNullOrEmpty(participant.userId),
            };
            participantDto.UpdateProfilePicData(false);
            return participantDto;
        }

        /// <summary>
        /// The precedence userId, then email, then phone gives the identifier a removal request
        /// sends back. RemovedParticipants compares against exactly these three fields.
        /// </summary>
        private string RemoveAbleUniqeId(Participant participant)
        {
            return participant.userId ?? participant.email ?? participant.phoneNo;
        }

        /// <summary>
        /// The host label wins over the co-host label: a participant whose userId equals hostid, or
        /// who has isHost set, is shown as host even when isCoHost is also true.
        /// </summary>
        private string GetparticipantLabel(Participant participant, string hostid)
        {
            string coHostLabel = participant.isCoHost ? Properties.Resources.StrCo_Host : string.Empty;
            return (string.Equals(participant.userId, hostid) || participant.isHost) ? Properties.Resources.UserHost : coHostLabel;
        }

        /// <summary>
        /// Replaces each digit 0 to 6 in a comma-separated index string with a shortened day name,
        /// so "1, 3" becomes the first three letters of the Monday and Wednesday resources. The
        /// inserted names contain no digits, so later replacements do not touch earlier ones. Each
        /// day resource must be at least as long as the cut length, or Substring throws.
        /// </summary>
        private string GetDaysOfTheWeek(string indicesString)
        {
            // Outside "en-US", Tuesday and Thursday are cut to 4 characters and Friday to 5; the
            // other days always take 3.
            int size = GlobalInstance.UiCulture == "en-US" ? 3 : 4;
            return indicesString.Replace("0", Properties.Resources.Sunday.Substring(0, 3)).Replace("1", Properties.Resources.Monday.Substring(0, 3)).Replace("2", Properties.Resources.Tuesday.Substring(0, size)).Replace("3", Properties.Resources.Wednesday.Substring(0, 3)).Replace("4", Properties.Resources.Thursday.Substring(0, size)).Replace("5", Properties.Resources.Friday.Substring(0, GlobalInstance.UiCulture == "en-US" ? 3 : 5)).Replace("6", Properties.Resources.Saturday.Substring(0, 3));
        }

        /// <summary>
        /// The parameter named SelectedMeetingItem shadows the property of the same name, and the
        /// lookup uses the parameter. It returns false when the cached list is missing or has no
        /// meeting with that id; otherwise it builds the host or attendee invitation and copies it.
        /// </summary>
        public bool CopyInvitationMethod(object item = null, BindableMeetingDto SelectedMeetingItem = null, bool attendee = false)
        {
            MeetingDetailDto meetingDetail = GlobalInstance.UpcomingMeetingDetails?.FirstOrDefault(x => x._id == SelectedMeetingItem.Id);
            if (meetingDetail == null)
            {
                return false;
            }

            // A disabled pin is passed as an empty string rather than the stored pin, and the
            // webinar URL chosen here prefers the registration link.
            MailBody mailBody = new MailBody
            {
                Url = meetingDetail.meetingUrl,
                Extension = meetingDetail.dorrivoId,
                Pin = meetingDetail.isPinEnabled ? meetingDetail.pin : string.Empty,
                GatewayIp = meetingDetail.gatewayIp,
                Topic = meetingDetail.topic,
                StartTime = CommonUtility.GetCopyInvitationTime(meetingDetail.startTime),
                MeetingId = meetingDetail.dorrivoId,
                EndTime = CommonUtility.GetCopyInvitationTime(meetingDetail.endTime),
                WebinarUrl = GetCopyInvitationWebinarUrl(meetingDetail.Webinar),
                AddToJmtUrl = meetingDetail.addToJmtUrl,
                ParticipantNames = ServiceUtility.GetParticipantList(meetingDetail.participants),
                LegacyConnectDetail = meetingDetail.legacyConnect,
                CallDuration = GetCopyInvitationCallDuration(meetingDetail),
                Attendee = attendee,
                HostName = meetingDetail.hostInfo?.FullName,
                IsWebinar = meetingDetail.Webinar?.enabled ?? false,
                DownloadIcsUrl = CommonUtility.GetDownloadIcsUrl(meetingDetail.dorrivoId, meetingDetail.pin),
            };
            // SetMailContent must run first, because CopyToClipBoard reads the properties it
            // fills.
            SetMailContent(mailBody);
            CopyToClipBoard(item);
            return true;
        }

        /// <summary>
        /// Only an item whose string form equals Constants.CopyAttendeeInvite copies the attendee
        /// text; a null or any other item copies the host text.
        /// </summary>
        private void CopyToClipBoard(object item)
        {
            if (item?.ToString() == Constants.CopyAttendeeInvite)
            {
                Clipboard.SetDataObject(AttendeeMailContent);
            }
            else
            {
                Clipboard.SetDataObject(MailContent);
            }
        }

        /// <summary>
        /// scheduledDuration is in milliseconds. For example, 5,400,000 ms gives TotalMinutes 90,
        /// which is formatted into the strMins resource.
        /// </summary>
        private string GetCopyInvitationCallDuration(MeetingDetailDto meetingDetail)
        {
            return string.Format(Properties.Resources.strMins, (TimeSpan.FromMilliseconds(meetingDetail.scheduledDuration).TotalMinutes));
        }

        /// <summary>
        /// With registration enabled, the registration URL is used (empty if it has none);
        /// otherwise the activation URL is used. A null webinar gives an empty string, which later
        /// sends SetMailContent down the plain host path.
        /// </summary>
        private string GetCopyInvitationWebinarUrl(DorriVo.Entities.Meetings.Webinar webinar)
        {
            return webinar?.registration?.enabled == true ? webinar?.registration?.url ?? string.Empty : webinar?.activation?.url ?? string.Empty;
        }

        /// <summary>
        /// Fetches the personal room's details and returns its legacy connect block, or null when
        /// the service returns no result.
        /// </summary>
        private async Task<LegacyConnect> GetPMILegacyDetails()
        {
            ServiceResult<CallRoomDetailsModel> pmiDetailsResult = await _conferenceService.GetCallRoomDetails(true);
            LegacyConnect pmiLegacyConnect = null;
            if (pmiDetailsResult != null)
            {
                pmiLegacyConnect = pmiDetailsResult.Data.legacyConnect;
            }

            return pmiLegacyConnect;
        }

        /// <summary>
        /// Builds an invitation for the signed-in user's personal room from profile data, stamped
        /// with the current time. IsPmi lets SetMailContent swap in the shortener link. Returns
        /// true only when the generated host text is non-empty, and copies that text to the
        /// clipboard.
        /// </summary>
        public async Task<bool> CopyPersonnelMeetingInvitation(string meetingId)
        {
            //Pmi roomId & roomPin
            string extension = BaseGlobalVariables.Instance.UserProfile?.extension ?? BaseGlobalVariables.Instance.UserProfile?.dorrivoId;
            // The room details are awaited before the mail body is built, so the invitation
            // includes any legacy dial-in details.
            LegacyConnect pmiLegacyConnect = await GetPMILegacyDetails();
            var getPmiUrl = GetPersonnelMeetingUrlExtension();
            MailBody mailBody = new MailBody
            {
                Url = getPmiUrl,
                Extension = extension,
                Pin = GlobalInstance.UserProfile.roomPIN,
                Topic = string.Format(Properties.Resources.DorriVoMeetingTitle, GlobalInstance.UserProfile?.FullName),
                StartTime = CommonUtility.ToShortDateTime(DateTime.Now),
                MeetingId = meetingId,
                IsPmi = true,
                LegacyConnectDetail = pmiLegacyConnect

            };
            SetMailContent(mailBody);
            if (!string.IsNullOrEmpty(MailContent))
            {
                Clipboard.SetDataObject(MailContent);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes every "/api/" from the configured API address, then appends the shortener path
        /// with the profile's dorrivoId (or meetingId when that is null) and roomPIN. The values
        /// are inserted without URL encoding.
        /// </summary>
        private string GetPersonnelMeetingUrlExtension()
        {
            var getPmiUrl = string.Format("{0}/shortener?meetingId={1}&pwd={2}", AppConfigSettings.ApiAddress.Replace("/api/", string.Empty), GlobalInstance.UserProfile.dorrivoId ?? GlobalInstance.UserProfile.meetingId, GlobalInstance.UserProfile.roomPIN);
            return getPmiUrl;
        }

        /// <summary>
        /// Mutates the caller's MailBody and updates only one of MailContent or AttendeeMailContent
        /// per call. An empty or null WebinarUrl always produces host text.
        /// </summary>
        public void SetMailContent(MailBody mailBody)
        {
            // The shortener URL is built on every call, even when the following line keeps the
            // original URL.
            var getUrl = GetMailContentUrlExtension(mailBody);
            // The short link replaces the meeting URL only for personal meetings when signed in
            // with NORVITRO.
            mailBody.Url = GlobalInstance.NORVITROLogin && mailBody.IsPmi ? getUrl : mailBody.Url;
            if (string.IsNullOrEmpty(mailBody.WebinarUrl))
            {
                MailContent = ServiceUtility.GetMailBody(mailBody);
            }
            else
            {
                PrepareAttendeeMailContent(mailBody);
            }
        }

        /// <summary>
        /// For an attendee copy, participant names and legacy dial-in details are cleared and the
        /// URL becomes the webinar URL. A host copy keeps all three. The changes are made on the
        /// passed object, not on a copy.
        /// </summary>
        private void PrepareAttendeeMailContent(MailBody mailBody)
        {
            mailBody.ParticipantNames = !mailBody.Attendee ? mailBody.ParticipantNames : null;
            mailBody.LegacyConnectDetail = !mailBody.Attendee ? mailBody.LegacyConnectDetail : null;
            mailBody.Url = !mailBody.Attendee ? mailBody.Url : mailBody.WebinarUrl;
            var mailContent = ServiceUtility.GetMailBody(mailBody);
            if (!mailBody.Attendee)
            {
                MailContent = mailContent;
            }
            else
            {
                AttendeeMailContent = mailContent;
            }
        }

        /// <summary>
        /// Spaces are removed from the meeting id, so "123 456 789" becomes "123456789". A null or
        /// empty MeetingId falls back to Extension. The pwd value is always the profile's roomPIN,
        /// not mailBody.Pin.
        /// </summary>
        private string GetMailContentUrlExtension(MailBody mailBody)
        {
            var getUrl = string.Format("{0}/shortener?meetingId={1}&pwd={2}", AppConfigSettings.ApiAddress.Replace("/api/", string.Empty), !string.IsNullOrEmpty(mailBody.MeetingId) ? mailBody.MeetingId?.Replace(" ", "") : mailBody.Extension, GlobalInstance.UserProfile.roomPIN);
            return getUrl;
        }

        /// <summary>
        /// Each validator below writes ErrorMessage and Successful=false into the shared response
        /// and returns false on failure. This one requires SelectedDate to match the short date
        /// pattern exactly; the null provider means the current culture is used.
        /// </summary>
        private bool ValidateStartDate(MeetingFormData meetingFormData, ValidationResponse response)
        {
            DateTime ts;
            if (!DateTime.TryParseExact(meetingFormData.SelectedDate, CommonUtility.GetShortDateFormat(), null, System.Globalization.DateTimeStyles.None, out ts))
            {
                response.ErrorMessage = CommonValidationErrors.InvalidStartDate;
                response.Successful = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// An empty topic is replaced by DefaultTopicText on the form data itself, so the
        /// replacement stays even if a later check fails. Any '&lt;' or '&gt;' in the resulting
        /// topic rejects the form.
        /// </summary>
        private bool ValidateTopic(MeetingFormData meetingFormData, ValidationResponse response)
        {
            //Topic
            meetingFormData.TopicText = CustomValidation.IsEmpty(meetingFormData.TopicText) ? meetingFormData.DefaultTopicText : meetingFormData.TopicText;
            if (meetingFormData.TopicText.Contains("<") || meetingFormData.TopicText.Contains(">"))
            {
                response.ErrorMessage = CommonValidationErrors.InvalidMeetingTopic;
                response.Successful = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fails when any selected user is flagged as an error participant; a null form or a null
        /// user list passes.
        /// </summary>
        private bool ValidateSelectedUsers(MeetingFormData meetingFormData, ValidationResponse response)
        {
            //SelectedUsers
            if (meetingFormData?.SelectedUsers?.Any(x => x.IsErrorParticipant) == true)
            {
                response.ErrorMessage = CommonValidationErrors.InvalidParticipants;
                response.Successful = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only a total of exactly zero minutes fails here; other limits come from the max and min
        /// interval checks.
        /// </summary>
        private bool ValidateDuration(int duration, ValidationResponse response)
        {
            //Duration
            if (duration == 0)
            {
                response.ErrorMessage = CommonValidationErrors.InvalidDuration;
                response.Successful = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Overload that checks the combined start date and time through
        /// CustomValidation.IsStartDateValid, reporting Schedule1MinuteFromNow when it fails.
        /// </summary>
        private bool ValidateStartDate(DateTime startDate, ValidationResponse response)
        {
            //StartDate Test
            if (!CustomValidation.IsStartDateValid(startDate))
            {
                response.ErrorMessage = CommonValidationErrors.Schedule1MinuteFromNow;
                response.Successful = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Delegates the upper bound on the start-to-end span to CustomValidation.IsMaxDateValid
        /// and reports MaxInterval.
        /// </summary>
        private bool ValidateMaxDate(DateTime startDate, DateTime endDate, ValidationResponse response)
        {
            //Valid Date Diff
            if (!CustomValidation.IsMaxDateValid(startDate, endDate))
            {
                response.ErrorMessage = CommonValidationErrors.MaxInterval;
                response.Successful = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies only to restricted meetings. It fails when neither invitees nor co-hosts were
        /// chosen, and also when the sole invitee is the signed-in user.
        /// </summary>
        private bool ValidateRestrictedMeeting(MeetingFormData meetingFormData, ValidationResponse response)
        {
            if (meetingFormData.IsRestrictedMeeting)
            {
                if (meetingFormData.SelectedUsers == null || !meetingFormData.SelectedUsers.Any())
                {
                    // Check if SelectedUsersForCoHost is empty for the restricted meeting.
                    if (meetingFormData.SelectedUsersForCoHost == null || !meetingFormData.SelectedUsersForCoHost.Any())
                    {
                        response.ErrorMessage = CommonValidationErrors.RestrictedMeeting;
                        response.Successful = false;
                        return false;
                    }
                }

                // This check ignores the co-host list, so a lone self-invite fails even when
                // co-hosts are present.
                if (CheckUserCount(meetingFormData))
                {
                    response.ErrorMessage = CommonValidationErrors.RestrictedMeeting;
                    response.Successful = false;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True only when exactly one user is selected and that user's Id equals the signed-in
        /// profile id.
        /// </summary>
        private bool CheckUserCount(MeetingFormData meetingFormData)
        {
            return (meetingFormData.SelectedUsers != null && meetingFormData.SelectedUsers.Any() &&
                meetingFormData.SelectedUsers.Count == 1 && meetingFormData.SelectedUsers.FirstOrDefault().Id == GlobalInstance.UserProfile._id);
        }

        /// <summary>
        /// A non-recurring form returns the response unchanged. Otherwise all four checks run
        /// without stopping, and each can overwrite ErrorMessage, so the last failure wins.
        /// Example: weekly with no days and an end before the start sets NoWeekDaySelected, then
        /// NoMeetingForRecurring, and finally RecurringEndDate, which is what the caller sees.
        /// </summary>
        public ValidationResponse ValidateRecuring(MeetingFormData meetingFormData, DateTime startDate, ValidationResponse response)
        {
            if (!meetingFormData.IsRecuring)
            {
                return response;
            }
            response = NoWeekDaySelected(meetingFormData, startDate, response);
            response = NoOnDaySelected(meetingFormData, startDate, response);
            response = NoMeetingForRecurring(meetingFormData, startDate, response);
            response = RecurringEndDate(meetingFormData, startDate, response);
            return response;
        }

        /// <summary>
        /// Weekly with at least one day goes on to the per-day coverage check; weekly with none
        /// fails; other repeat kinds pass unchanged.
        /// </summary>
        public ValidationResponse NoWeekDaySelected(MeetingFormData meetingFormData, DateTime startDate, ValidationResponse response)
        {
            if (meetingFormData.IsWeekly && meetingFormData.weekDays.Any())
            {
                response = NoMeetingForRecurr(meetingFormData, startDate, response);
            }
            else if (meetingFormData.IsWeekly && !meetingFormData.weekDays.Any())
            {
                response.ErrorMessage = CommonValidationErrors.NoWeekDaySelected;
                response.Successful = false;
                return response;
            }

            return response;
        }

        /// <summary>
        /// When RecurringEnd is not before SelectedStartDateTime, it lists startDate plus each day
        /// up to numOfDays+1 and keeps the days whose weekday is selected. Example: start Monday
        /// 10:00, end Wednesday 09:00 gives Days=1, so Range(0,3) yields Monday to Wednesday; with
        /// only Friday selected nothing matches and NoMeetingForRecurring is set.
        /// </summary>
        public ValidationResponse NoMeetingForRecurr(MeetingFormData meetingFormData, DateTime startDate, ValidationResponse response)
        {
            List<DateTime> datesRange;

            if (meetingFormData.RecurringEnd >= meetingFormData.SelectedStartDateTime)
            {
                // The bound is compared with SelectedStartDateTime, but the day count is taken
                // from the startDate argument.
                var numOfDays = (meetingFormData.RecurringEnd - startDate).Days;
                datesRange = Enumerable
                .Range(0, numOfDays + 2)
                .Select(d => startDate.AddDays(d))
                .Where(dt => meetingFormData.weekDays.Contains(dt.DayOfWeek))
                .ToList();
                // A negative day count means the end falls before the start used for counting, and
                // it is reported as no meeting in range.
                response = NoMeetingForRecurringDaysRange(numOfDays < 0, response);
            }
            else
            {
                response.ErrorMessage = CommonValidationErrors.RecurringEndDate;
                response.Successful = false;
                return response;
            }

            // This runs even after the range check has failed; both set the same message.
            response = NoMeetingForRecurringDays(!datesRange.Any(), response);

            return response;
        }

        /// <summary>
        /// Sets the failure only when the flag is true and never resets Successful, so an earlier
        /// failure survives.
        /// </summary>
        public ValidationResponse NoMeetingForRecurringDaysRange(bool daysRange, ValidationResponse response)
        {
            if (daysRange)
            {
                response.ErrorMessage = CommonValidationErrors.NoMeetingForRecurring;
                response.Successful = false;
            }
            return response;
        }

        /// <summary>
        /// Same pattern as the range helper, driven by whether any selected weekday fell within the
        /// range.
        /// </summary>
        public ValidationResponse NoMeetingForRecurringDays(bool NomeetingDays, ValidationResponse response)
        {
            if (NomeetingDays)
            {
                response.ErrorMessage = CommonValidationErrors.NoMeetingForRecurring;
                response.Successful = false;
            }
            return response;
        }

        /// <summary>
        /// For monthly repeats, a blank day or a number outside 1 to 31 fails: "32" and "0" are
        /// rejected, "15" passes.
        /// </summary>
        public ValidationResponse NoOnDaySelected(MeetingFormData meetingFormData, DateTime startDate, ValidationResponse response)
        {
            if (meetingFormData.IsMonthly)
            {
                if (string.IsNullOrWhiteSpace(meetingFormData.OnDayMonthly) || (!string.IsNullOrWhiteSpace(meetingFormData.OnDayMonthly) && Convert.ToInt16(meetingFormData.OnDayMonthly) < 1 || Convert.ToInt16(meetingFormData.OnDayMonthly) > 31))
                {
                    response.ErrorMessage = CommonValidationErrors.NoOnDaySelected;
                    response.Successful = false;
                }
            }

            return response;
        }

        /// <summary>
        /// Compares dates only. meetingFormData.StartDate has not yet been replaced by the combined
        /// start, but both share the same date part, so the result is the same.
        /// </summary>
        public ValidationResponse NoMeetingForRecurring(MeetingFormData meetingFormData, DateTime startDate, ValidationResponse response)
        {
            if (meetingFormData.RecurringEnd.Date < meetingFormData.StartDate.Date)
            {
                response.ErrorMessage = CommonValidationErrors.NoMeetingForRecurring;
                response.Successful = false;
            }
            return response;
        }

        /// <summary>
        /// Fails when the recurrence ends on or before the start date, so an end on the same day as
        /// the start is rejected.
        /// </summary>
        public ValidationResponse RecurringEndDate(MeetingFormData meetingFormData, DateTime startDate, ValidationResponse response)
        {
            if ((DateTime.Compare(meetingFormData.RecurringEnd.Date, startDate.Date) <= 0))
            {
                response.ErrorMessage = CommonValidationErrors.RecurringEndDate;
                response.Successful = false;
            }
            return response;
        }

        /// <summary>
        /// Delegates the lower bound on the start-to-end span to CustomValidation.IsMinDateValid
        /// and reports LeastInterval.
        /// </summary>
        private bool ValidateMinEndDate(DateTime startDate, DateTime endDate, ValidationResponse response)
        {
            //Valid Date Diff
            if (!CustomValidation.IsMinDateValid(startDate, endDate))
            {
                response.ErrorMessage = CommonValidationErrors.LeastInterval;
                response.Successful = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only when the monthly "on day" option is ticked and its value is null or empty does this
        /// report EmptyOnDay. It runs before the recurrence checks, so that message comes first.
        /// </summary>
        private bool ValidateMonthly(MeetingFormData meetingFormData, ValidationResponse response)
        {
            if (meetingFormData.IsMonthly && meetingFormData.OnDayCheck && string.IsNullOrEmpty(meetingFormData.OnDayMonthly))
            {
                response.ErrorMessage = CommonValidationErrors.EmptyOnDay;
                response.Successful = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The start is the date of StartDate plus the hour and minute of StartDateTime; seconds
        /// are dropped. The duration is the first run of digits in each duration text. Example:
        /// 14:45, "1 hr" and "30 min" give 90 minutes and an end at 16:15 on the same day.
        /// </summary>
        public ValidationResponse FormValidation(MeetingFormData meetingFormData)
        {
            int hoursgettotalmin = 0;
            // get time hour min
            TimeSpan getTime = new TimeSpan(hoursgettotalmin, meetingFormData.StartDateTime.Hour, meetingFormData.StartDateTime.Minute, 0);
            // Regex takes the first digit run, so "2 hours" gives 2. Text with no digits gives an
            // empty match, and Convert.ToInt32 throws FormatException on it.
            int durationHour = Convert.ToInt32(Regex.Match(meetingFormData.SelectedHour, @"\d+").Value);
            int durationMin = Convert.ToInt32(Regex.Match(meetingFormData.SelectedMinutes, @"\d+").Value);
            //Datetime start , Date and time
            DateTime newDate = (meetingFormData.StartDate.Date + getTime);//StartDate
            var endDate = newDate.AddMinutes((durationHour * 60) + durationMin);
            var response = new ValidationResponse();
            // The order sets which message the user sees: the topic check comes first and rewrites
            // an empty topic before anything else runs.
            if (!ValidateTopic(meetingFormData, response)) return response;
            if (!ValidateStartDate(meetingFormData, response)) return response;
            if (!ValidateSelectedUsers(meetingFormData, response)) return response;
            if (!ValidateDuration((durationHour * 60) + durationMin, response)) return response;
            if (!ValidateStartDate(newDate, response)) return response;
            if (!ValidateMaxDate(newDate, endDate, response)) return response;
            if (!ValidateMinEndDate(newDate, endDate, response)) return response;
            if (!ValidateMonthly(meetingFormData, response)) return response;
            if (!ValidateRestrictedMeeting(meetingFormData, response)) return response;
            // The recurrence result is not checked before StartDate and EndDate are written, but
            // an earlier failure returns before either is touched.
            response = ValidateRecuring(meetingFormData, newDate, response);
            meetingFormData.StartDate = newDate;
            meetingFormData.EndDate = endDate;
            return response;
        }

        /// <summary>
        /// Records the selection globally even when no meeting details are cached, then fills the
        /// invitation text, the webinar flag and both participant lists. Exceptions are logged and
        /// swallowed, so state set before the failure remains.
        /// </summary>
        public void SelectedMeetingMethod(BindableMeetingDto selectedMeetingItem)
        {
            try
            {
                if (selectedMeetingItem == null)
                {
                    return;
                }

                // Stored before the list check so DownloadICSFile can still find the id later.
                GlobalInstance.ScheduledMeetingId = selectedMeetingItem.Id;
                if (GlobalInstance.UpcomingMeetingDetails == null)
                {
                    return;
                }

                var meetingDetail = GlobalInstance.UpcomingMeetingDetails.FirstOrDefault(x => x._id == selectedMeetingItem.Id);
                GlobalInstance.SelectedMeeting = meetingDetail;
                // When the id is not in the cache, meetingDetail is null and the invitation text
                // keeps its previous value.
                PrepareMeetingInfo(meetingDetail, selectedMeetingItem);
                IsWebinarInvitation = meetingDetail?.Webinar?.enabled == true;
                // The meetings list's participants panel shows who is invited and who declined.
                selectedMeetingItem.ParticipantsDetails = GetParticipants(meetingDetail?.participants, false, selectedMeetingItem.Id, meetingDetail?.userId).ToList();
                selectedMeetingItem.DeclinedParticipantsDetails = GetParticipants(meetingDetail?.participants, true, selectedMeetingItem.Id, meetingDetail?.userId).ToList();
            }
            catch (Exception ex)
            {
                Common.Logger.Instance.LogError(_entityIdentification, "BaseViewModel SelectedMeetingMethod : " + ex, nameof(SelectedMeetingMethod));
            }
        }

        /// <summary>
        /// Personal meetings use PersonalMeetingId as the extension, and MeetingId falls back to
        /// dorrivoId only when that extension is null. Unlike CopyInvitationMethod, the webinar URL
        /// here is always the activation link, and Attendee is not set.
        /// </summary>
        private void PrepareMeetingInfo(MeetingDetailDto meetingDetail, BindableMeetingDto selectedMeetingItem)
        {
            if (meetingDetail == null)
            {
                return;
            }
            string extension = selectedMeetingItem.IsPersonalMeeting ? selectedMeetingItem.PersonalMeetingId : selectedMeetingItem.MeetingId;
            var isRestrictedMeeting = meetingDetail.advancedOptions?.isRestrictedMeeting == true;
            MailBody mailBody = new MailBody
            {
                Url = meetingDetail.meetingUrl,
                Extension = extension,
                Pin = meetingDetail.isPinEnabled ? meetingDetail.pin : string.Empty,
                GatewayIp = meetingDetail.gatewayIp,
                Topic = meetingDetail.topic,
                StartTime = CommonUtility.GetCopyInvitationTime(meetingDetail.startTime),
                MeetingId = extension ?? meetingDetail.dorrivoId,
                EndTime = CommonUtility.GetCopyInvitationTime(meetingDetail.endTime),
                AddToJmtUrl = meetingDetail.addToJmtUrl,
                WebinarUrl = meetingDetail.Webinar?.activation?.url,
                ParticipantNames = ServiceUtility.GetParticipantList(meetingDetail.participants),
                LegacyConnectDetail = meetingDetail.legacyConnect,
                CallDuration = GetCopyInvitationCallDuration(meetingDetail),
                IsRestrictedMeeting = isRestrictedMeeting,
                HostName = meetingDetail?.hostInfo?.FullName,
                IsWebinar = meetingDetail?.Webinar?.enabled == true,
                DownloadIcsUrl = CommonUtility.GetDownloadIcsUrl(meetingDetail.dorrivoId, meetingDetail.pin),
            };
            SetMailContent(mailBody);
        }

        private string GetDeleteSuccessMsg(bool webinarEnabled)
        {
            return !webinarEnabled ? Properties.Resources.strMeetingDeleteSuccessMsg
                                   : Properties.Resources.strWebinarDeleteSuccessMsg;
        }

        /// <summary>
        /// Only the "just this" and "entire series" choices lead to a delete request; any other
        /// dialog result returns null at once. DeleteMeeting also returns null, so this method's
        /// result is null on every path.
        /// </summary>
        public async Task<string> CancelMeeting(DialogResult dialogResult, MeetingDetailDto meetingDetail, ObservableCollection<BindableMeetingDto> meetingsBindingList, bool meetingPage)
        {
            try
            {
                if (dialogResult == DialogResult.JustThis ||
                dialogResult == DialogResult.JustThis ||
                dialogResult == DialogResult.EntireSeries)
                {
                    // JustThis maps to "current" and EntireSeries to "all".
                    var recurenceDeleteOption = GetRecurDeleteOption(dialogResult);
                    var delete = new DeleteMeeting
                    {
                        Id = meetingDetail._id,
                        RecurDeleteOption = recurenceDeleteOption,
                        MeetingDetail = meetingDetail,
                        MeetingPage = meetingPage
                    };
                    return await DeleteMeeting(delete);
                }
            }
            catch (Exception ex)
            {
                Common.Logger.Instance.Error(_entityIdentification, Constant.GAConstants.GA_Meetings, Constant.GAConstants.GA_DeleteMeeting, ex);
            }
            return null;
        }

        /// <summary>
        /// Times only the service call, from a start captured here. On 200 it awaits the success
        /// dialog before sending the refresh messages and then the analytics event, so the event is
        /// recorded only for a successful delete.
        /// </summary>
        public async Task<string> DeleteMeeting(DeleteMeeting delete)
        {
            bool webinarEnabled = delete.MeetingDetail?.Webinar?.enabled == true;
            var header = webinarEnabled ? Properties.Resources.CancelWebinarHeader : Properties.Resources.CancelMeeting;
            var hitStartTime = DateTime.Now;
            HttpResponseMessage response = await _scheduleService.DeleteMeeting(delete.Id, delete.RecurDeleteOption, Constant.GAConstants.GA_Meetings, Constant.GAConstants.GA_DeleteMeeting);
            _serviceUtility.TrackGATiming(Constant.GAConstants.GA_Meetings, Constant.GAConstants.GA_DeleteMeeting, DateTime.Now - hitStartTime);
            if (response?.StatusCode == HttpStatusCode.OK)
            {
                await _dialogService.ShowOkWithSuccessImgDialog(GetDeleteSuccessMsg(webinarEnabled), header, true, string.Empty);
                RefreshMeetingList(delete.MeetingPage, webinarEnabled);
                _serviceUtility.TrackGAEvent(Constant.GAConstants.GA_Meetings, Constant.GAConstants.GA_DeleteMeeting, null);
            }
            else
            {
                await ShowErrorDialog(response);
            }
            return null;
        }

        /// <summary>
        /// Returns the raw body, or the general error message when the body is exactly "{}".
        /// </summary>
        private async Task<string> GetErrorFromResponse(HttpResponseMessage response)
        {
            var errorMessage = await response?.Content.ReadAsStringAsync();
            return !errorMessage.Equals("{}") ? errorMessage : Properties.Resources.GeneralErrorMessage;
        }

        /// <summary>
        /// The list refresh is always sent with the webinar flag; a second message carrying a
        /// MeetingsModel is added only when the delete came from the meetings page.
        /// </summary>
        private void RefreshMeetingList(bool meetingPage, bool webinarEnabled)
        {
            MessengerInstance.Send(new MeetingMessage("meetings", webinarEnabled));
            if (meetingPage)
            {
                MessengerInstance.Send(new MeetingsModel(true, false, null, false, webinarEnabled));
            }
        }

        /// <summary>
        /// Same result handling as the create and update calls, but the timing is recorded with a
        /// null duration because no start time is taken.
        /// </summary>
        public async Task<string> WebinarRegistrationFieldsmelrito(WebinarRegistrationFieldsmelrito model, string meetingId, string webinarRegField, string eventAction)
        {

            var response = await _scheduleService.WebinarRegistrationFieldsmelrito(model, meetingId, webinarRegField, eventAction);
            _serviceUtility.TrackGATiming(GAConstants.GA_WebinarRegField, GAConstants.GA_WebinarRegField, null);
            if (response?.StatusCode == HttpStatusCode.OK)
                return await response.Content.ReadAsStringAsync();
            else
            {
                await ShowErrorDialog(response);
                return null;
            }
        }

        public async Task<EventTagsList> GetEventTags(string GA_StartEvent, string GA_EventTags)
        {
            return await _scheduleService.GetEventTags(GA_StartEvent, GA_EventTags);
        }

        public async Task<EventCategoryTypes> GetEventCategoryTypes(string GA_StartEvent, string GA_EventCategorytypes)
        {
            return await _scheduleService.GetEventCategoryTypes(GA_StartEvent, GA_EventCategorytypes);
        }

        /// <summary>
        /// A restricted meeting with fewer than three participants shows an alert and sends
        /// nothing. Otherwise the participant list is rebuilt without the removed identifier and
        /// the whole meeting is resent; the update result is not returned.
        /// </summary>
        public async Task RemoveParticipantMethod(string removedParticipantId, string meetingId)
        {
            var meetingToupdate = GlobalInstance.UpcomingMeetingDetails.FirstOrDefault(x => x._id == meetingId);
            if (meetingToupdate == null)
            {
                return;
            }
            if (meetingToupdate.participants.Count < 3 && meetingToupdate.advancedOptions.isRestrictedMeeting)
            {
                await _dialogService.ShowOkDialog(Properties.Resources.RestrictedMeeting, Properties.Resources.AlertMessage, true, string.Empty);
                return;
            }
            await UpdateParticipantsAndCoHostsDetails(removedParticipantId, meetingId, new List<string>(), meetingToupdate);
        }

        /// <summary>
        /// Removes every participant whose userId, email or phone equals the id, so duplicates go
        /// together. The query is deferred and is evaluated by the foreach that consumes it.
        /// </summary>
        private IEnumerable<Participant> RemovedParticipants(MeetingDetailDto meetingToupdate, string removedParticipantId)
        {
            return meetingToupdate.participants.Where(x => x.userId != removedParticipantId && x.email != removedParticipantId && x.phoneNo != removedParticipantId);
        }

        /// <summary>
        /// True only for a participant with an email and neither a userId nor a phone number.
        /// </summary>
        private bool IsEmailUser(Participant existingParticipant)
        {
            return string.IsNullOrEmpty(existingParticipant.userId) && string.IsNullOrEmpty(existingParticipant.phoneNo)
                && !string.IsNullOrEmpty(existingParticipant.email);
        }

        /// <summary>
        /// Rebuilds a full update request from the cached meeting, replacing only participants and
        /// co-hosts. It forces recur off, dynamic room and pin on, and resends times as UTC. An id
        /// missing from the cache ends in the catch and returns false.
        /// </summary>
        public async Task<bool> UpdateMeetingDetails(List<string> participants, string meetingId, List<string> cohosts)
        {
            try
            {
                if (GlobalInstance.UpcomingMeetingDetails == null)
                {
                    return false;
                }
                var meetings = GlobalInstance.UpcomingMeetingDetails.FirstOrDefault(ab => ab._id == meetingId);
                // The ':' in the custom format is the culture's time separator, so a culture that
                // uses '.' would write "14.30.00"; Replace turns that back into colons.
                var scheduleMeetingModel = new ScheduleMeetingModel
                {
                    _id = meetingId,
                    advancedOptions = new DorriVo.Entities.AdvancedOptions
                    {
                        hostVideo = meetings.advancedOptions.hostVideo,
                        participantAudio = meetings.advancedOptions.participantAudio,
                        participantHardAudioMute = meetings.advancedOptions.participantHardAudioMute,
                        participantVideo = meetings.advancedOptions.participantVideo,
                        waitingRoom = meetings.advancedOptions.waitingRoom,
                        joinBeforeHost = meetings.advancedOptions.joinBeforeHost,
                        colleagueOnly = meetings.advancedOptions.colleagueOnly,
                        loggedInOnly = meetings.advancedOptions.loggedInOnly,
                        isRestrictedMeeting = meetings.advancedOptions.isRestrictedMeeting,
                    },
                    description = meetings.description,
                    recur = false,
                    startTime = meetings.startTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss").Replace(".", ":"),
                    endTime = meetings.endTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss").Replace(".", ":"),
                    topic = meetings.topic,
                    isDynamicRoom = true,
                    isPinEnabled = true,
                    participants = participants,
                    cohosts = cohosts,
                };
                // Overwrites the repeat options copied from the cache with the shape the update
                // request expects.
                scheduleMeetingModel = PrepareRepeatData(scheduleMeetingModel, meetings);
                HttpResponseMessage scheduleMeetingResponse = await _scheduleService.UpdateScheduleMeeting(scheduleMeetingModel, string.Empty, string.Empty);
                if (scheduleMeetingResponse?.StatusCode == HttpStatusCode.OK)
                {
                    scheduleMeetingResponse.EnsureSuccessStatusCode();
                    Messenger.Default.Send(new MeetingMessage("meetings", false));
                    GlobalInstance.CloseOverlayView(false, true);
                }
                else
                {
                    await ShowErrorDialog(scheduleMeetingResponse);
                    // The refresh is also sent on failure. The cached meeting may already have
                    // been changed by AddCoHosts or RemoveCoHosts before the request.
                    Messenger.Default.Send(new MeetingMessage("meetings", false));
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Common.Logger.Instance.Error(_entityIdentification, ex, nameof(UpdateMeetingDetails));
                return false;
            }
        }

        /// <summary>
        /// The response body, or GeneralErrorMsg when there is no response, is passed through
        /// GetErrorMessage and shown under the general error title.
        /// </summary>
        private async Task ShowErrorDialog(HttpResponseMessage response)
        {
            string errorMessage = CommonUtility.GetErrorMessage(await GetResponseContent(response), false);
            await _dialogService.ShowOkDialog(errorMessage, Properties.Resources.GeneralErrorMessage, true, string.Empty);
        }

        /// <summary>
        /// A null response is never read; the resource text stands in as the content to report.
        /// </summary>
        private async Task<string> GetResponseContent(HttpResponseMessage response)
        {
            var responseContent = string.Empty;
            if (response != null)
            {
                responseContent = await response?.Content?.ReadAsStringAsync();
            }
            else
            {
                responseContent = Properties.Resources.GeneralErrorMsg;
            }
            return responseContent;
        }

        /// <summary>
        /// Always starts from repeat "none"; a missing or "none" source returns without an end date
        /// or time zone. Daily sets all seven day flags, weekly copies the source's first seven
        /// flags, and monthly clears all flags and keeps dateInMonth. Any other repeat value stays
        /// "none" but still gets the end date and zone.
        /// </summary>
        private ScheduleMeetingModel PrepareRepeatData(ScheduleMeetingModel scheduleMeetingModel, MeetingDetailDto meeting)
        {
            scheduleMeetingModel.repeatOptions = new RepeatOptions { repeat = "none" };
            if (meeting.repeatOptions == null || (meeting.repeatOptions != null && meeting.repeatOptions?.repeat == "none"))
            {
                return scheduleMeetingModel;
            }

            switch (meeting.repeatOptions.repeat)
            {
                case "daily":
                    scheduleMeetingModel.repeatOptions.repeat = "daily";
                    scheduleMeetingModel.repeatOptions.daysOfWeek = new List<bool>() { true, true, true, true, true, true, true };
                    scheduleMeetingModel.repeatOptions.weeksInMonth = new List<bool>() { false, false, false, false, false };
                    break;

                case "weekly":
                    scheduleMeetingModel.repeatOptions.repeat = "weekly";
                    // The source daysOfWeek must hold at least seven entries, or indexing throws
                    // and UpdateMeetingDetails returns false.
                    scheduleMeetingModel.repeatOptions.daysOfWeek = new List<bool>() { meeting.repeatOptions.daysOfWeek[0], meeting.repeatOptions.daysOfWeek[1], meeting.repeatOptions.daysOfWeek[2], meeting.repeatOptions.daysOfWeek[3], meeting.repeatOptions.daysOfWeek[4], meeting.repeatOptions.daysOfWeek[5], meeting.repeatOptions.daysOfWeek[6] };
                    scheduleMeetingModel.repeatOptions.weeksInMonth = new List<bool>() { false, false, false, false, false };
                    break;

                case "monthly":
                    scheduleMeetingModel.repeatOptions.repeat = "monthly";
                    scheduleMeetingModel.repeatOptions.weeksInMonth = new List<bool>() { false, false, false, false, false };
                    scheduleMeetingModel.repeatOptions.daysOfWeek = new List<bool>() { false, false, false, false, false, false, false };
                    scheduleMeetingModel.repeatOptions.dateInMonth = meeting.repeatOptions.dateInMonth;
                    break;
            }

            // Reached for every repeat value except "none", including unknown ones; the zone is
            // the local one, not the meeting's.
            scheduleMeetingModel.repeatOptions.endDate = meeting.repeatOptions.endDate;
            scheduleMeetingModel.repeatOptions.timeZone = CommonUtility.GetLocalZoneCode();
            return scheduleMeetingModel;
        }

        /// <summary>
        /// Returns null on success, for an unsupported dialog choice, or after a logged exception;
        /// returns the error text when the service reply is not 200. Exceptions are logged under
        /// the delete-meeting analytics labels.
        /// </summary>
        public async Task<string> DeclineMeeting(DialogResult dialogResult, MeetingDetailDto meetingDetail)
        {
            try
            {
                if (dialogResult == DialogResult.JustThis ||
                    dialogResult == DialogResult.JustThis ||
                    dialogResult == DialogResult.EntireSeries)
                {
                    var recurenceDeleteOption = GetRecurDeleteOption(dialogResult);
                    var response = await _scheduleService.DeclineMeeting(meetingDetail._id, recurenceDeleteOption);
                    if (response?.StatusCode == HttpStatusCode.OK)
                    {
                        RefreshMeetingsAfterDeclined(meetingDetail);
                    }
                    else
                    {
                        return await GetErrorFromResponse(response);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Logger.Instance.Error(_entityIdentification, Constant.GAConstants.GA_Meetings, Constant.GAConstants.GA_DeleteMeeting, ex);
            }
            return null;
        }

        /// <summary>
        /// The dialog call is not awaited, so the refresh message goes out without waiting for the
        /// dialog to close.
        /// </summary>
        private void RefreshMeetingsAfterDeclined(MeetingDetailDto meetingDetail)
        {
            var dispalyMessage = string.Format(Properties.Resources.strDeclineMeetingSuccessMsg, meetingDetail.topic);
            _dialogService.ShowOkWithSuccessImgDialog(dispalyMessage, Properties.Resources.DoneMsg, true, string.Empty);
            MessengerInstance.Send(new MeetingMessage("meetings", false));
        }

        /// <summary>
        /// Any result other than EntireSeries maps to "current".
        /// </summary>
        private string GetRecurDeleteOption(DialogResult dialogResult)
        {
            string recurDeleteOption = "current";
            switch (dialogResult)
            {
                case DialogResult.JustThis:
                    recurDeleteOption = "current";
                    break;

                case DialogResult.EntireSeries:
                    recurDeleteOption = "all";
                    break;
            }
            return recurDeleteOption;
        }

        public async Task<RecordingMeetings> GetRecordingMeetings(string meetingId, string id, List<string> historyids)
        {
            return await _scheduleService.GetRecordingMeetings(meetingId, id, historyids);
        }

        /// <summary>
        /// Weekly repeats list the chosen days, for example flags true at indices 1 and 3 give "1,
        /// 3". That is formatted as the strEvery text, three spaces, the day names and a trailing
        /// space. All seven days switch to the every-day text. Daily and monthly text is returned
        /// only when isRepeatMeeting is true.
        /// </summary>
        public string RepeatMeetingText(DashboardMeeting meeting, bool isRepeatMeeting)
        {
            if (meeting?.repeatOptions == null)
            {
                return string.Empty;
            }
            string repeatText = GetRepeatText(meeting.repeatOptions);
            if (repeatText == Properties.Resources.strEvery)
            {
                // Each true flag keeps its index and each false flag becomes -1, which is then
                // filtered out, leaving only the selected day numbers.
                var indices = string.Join(", ", meeting.repeatOptions.daysOfWeek.Select((value, index) => value ? index : -1).Where(o => o >= 0).ToList());
                // Counts the entries as commas plus one. No selected days still counts as one, so
                // the text is formatted with an empty day list.
                if (indices.Split(',').Count() <= 6)
                {
                    return string.Format("{0} {1} {2} ", repeatText, " ", GetDaysOfTheWeek(indices));
                }
                else
                {
                    return Properties.Resources.RepeatsEveryDay;
                }
            }
            else
            {
                return isRepeatMeeting ? repeatText : string.Empty;
            }
        }

        /// <summary>
        /// Daily gives the every-day resource, weekly the strEvery resource, and monthly the
        /// ordinal of dateInMonth followed by strofMonthly. A null, empty or unknown repeat value
        /// gives an empty string.
        /// </summary>
        private string GetRepeatText(RepeatOptions repeatOptions)
        {
            if (string.IsNullOrEmpty(repeatOptions.repeat))
            {
                return string.Empty;
            }
            string repeatText = string.Empty;
            switch (repeatOptions.repeat)
            {
                case "daily":
                    repeatText = Properties.Resources.RepeatsEveryDay;
                    break;

                case "weekly":
                    repeatText = Properties.Resources.strEvery;
                    break;

                case "monthly":
                    repeatText = string.Format("{0}{1}", CommonUtility.Ordinal(repeatOptions.dateInMonth), Properties.Resources.strofMonthly);
                    break;
            }
            return repeatText;
        }

        public async Task<ExpectedAttendeeCountTypes> GetExpectedAttendeeCountTypes(string GA_StartEvent, string GA_ExpectedAttendeeCountTypes)
        {
            return await _scheduleService.GetExpectedAttendeeCountTypes(GA_StartEvent, GA_ExpectedAttendeeCountTypes);
        }

        public async Task<BrowserRedirectionToEventLinks> GetIsWebinarDetails(IsWebinarDataModel isWebinarDataModel)
        {
            return await _scheduleService.GetIsWebinarDetails(isWebinarDataModel);
        }

        /// <summary>
        /// fetch webinar stats
        /// </summary>
        /// <param name="meetingId"></param>
        /// <returns></returns>
        public async Task<WebinarStatsModel> FetchStats(string meetingId)
        {
            return await _scheduleService.FetchStats(meetingId);
        }

        /// <summary>
        /// Relies on GlobalInstance.ScheduledMeetingId set by SelectedMeetingMethod, so a meeting
        /// must be selected first. The ICS link is handed to Process.Start; any exception is
        /// logged.
        /// </summary>
        public void DownloadICSFile()
        {
            try
            {
                var meetingToupdate = GlobalInstance.UpcomingMeetingDetails.FirstOrDefault(ab => ab._id == GlobalInstance.ScheduledMeetingId);
                if (meetingToupdate == null)
                {
                    return;
                }
                _ = Process.Start(CommonUtility.GetDownloadIcsUrl(meetingToupdate.dorrivoId, meetingToupdate.pin));
            }
            catch (Exception ex)
            {
                Common.Logger.Instance.Error(_entityIdentification, nameof(DownloadICSFile), ex, nameof(DownloadICSFile));
            }
        }

        /// <summary>
        /// The date is parsed and re-emitted in round-trip "O" form with '+' encoded as "%2B", so a
        /// "+05:30" offset is not read as a space in the query string. The cached list and the
        /// event are updated only when the service returns data; an empty reply leaves an empty
        /// list.
        /// </summary>
        public async Task GetDashboardMeetingsAsync(string date, string iswebinar = "false")
        {
            var dashboardMeetings = await _scheduleService.GetDashboardMeetings(DateTimeOffset.Parse(date).ToString("O").Replace("+", "%2B"), string.Empty);
            if (dashboardMeetings != null)
            {
                GlobalInstance.DashBoardMeetingDetails = dashboardMeetings.dashboardMeetings.Count > 0 ? dashboardMeetings.dashboardMeetings.ToList() : new List<DashboardMeeting>();
                OnMeetingLoaded?.Invoke();
            }
        }

        private async Task<bool> UpdateParticipantsAndCoHostsDetails(string removedParticipantId, string meetingId, List<string> participants, MeetingDetailDto meetingToupdate)
        {

            // Passing string.Empty is not null, so RemovedParticipants still runs and drops any
            // participant whose userId, email or phoneNo equals the empty string; only a null id
            // (as the co-host methods pass) keeps the full list.
            IEnumerable<Participant> participantsToUpdate = removedParticipantId == null ? meetingToupdate.participants : RemovedParticipants(meetingToupdate, removedParticipantId);

            // Each remaining participant is sent as its userId, else its phone number, else its
            // email when that is its only identifier; an entry with none of these is left out.
            foreach (var existingParticipant in participantsToUpdate)
            {
                if (!string.IsNullOrEmpty(existingParticipant.userId))
                {
                    participants.Add(existingParticipant.userId);
                }
                else if (string.IsNullOrEmpty(existingParticipant.userId) && !string.IsNullOrEmpty(existingParticipant.phoneNo))
                {
                    participants.Add(existingParticipant.phoneNo);
                }
                else if (IsEmailUser(existingParticipant))
                {
                    participants.Add(existingParticipant.email);
                }
            }
            // Co-hosts are resent as the userIds of the cached co-hosts, so changes made by
            // AddCoHosts or RemoveCoHosts are included.
            return await UpdateMeetingDetails(participants, meetingId, cohosts: meetingToupdate.cohosts?.Select(x => x.userId).ToList());
        }

        /// <summary>
        /// Changes the cached co-host list first, then resends the full participant list (a null id
        /// skips removal) together with the updated co-hosts.
        /// </summary>
        public async Task<bool> AddCoHostMethod(string coHostId, string meetingId)
        {

            var meetingToupdate = GlobalInstance.UpcomingMeetingDetails.FirstOrDefault(x => x._id == meetingId);
            if (meetingToupdate == null)
            {
                return false;
            }
            AddCoHosts(meetingToupdate, coHostId);
            return await UpdateParticipantsAndCoHostsDetails(null, meetingId, new List<string>(), meetingToupdate);
        }

        /// <summary>
        /// Adds the matching participant object itself to the cached co-host list, found by userId.
        /// </summary>
        private void AddCoHosts(MeetingDetailDto meetingToupdate, string addCoHostsId)
        {
            var coHost = meetingToupdate.participants.FirstOrDefault(x => x.userId == addCoHostsId);
            meetingToupdate.cohosts.Add(coHost);
        }

        /// <summary>
        /// Mirrors AddCoHostMethod, but tolerates a missing cache list by returning false.
        /// </summary>
        public async Task<bool> RemoveCoHostMethod(string coHostId, string meetingId)
        {
            var meetingToupdate = GlobalInstance.UpcomingMeetingDetails?.FirstOrDefault(x => x._id == meetingId);
            if (meetingToupdate == null)
            {
                return false;
            }
            RemoveCoHosts(meetingToupdate, coHostId);
            return await UpdateParticipantsAndCoHostsDetails(null, meetingId, new List<string>(), meetingToupdate);
        }

        /// <summary>
        /// Removes the first co-host with that userId from the cached list.
        /// </summary>
        private void RemoveCoHosts(MeetingDetailDto meetingToupdate, string addCoHostsId)
        {
            var coHost = meetingToupdate.cohosts.FirstOrDefault(x => x.userId == addCoHostsId);
            meetingToupdate.cohosts.Remove(coHost);
        }

        public async Task<ResolveParticipantList> GetParticipantList(CopyParticipants copyParticipants)
        {
            return await _scheduleService.GetParticipantList(copyParticipants);
        }

        #endregion Methods
    }
}
