/*
 * Supplies invitation content and Gmail sharing for inviting people to a meeting, either from a
 * scheduled meeting or from inside a running call. UpdateRoomDetails reads an invite object and
 * sets IsRestrictedmeeting from the matching upcoming meeting. ShareViaGmailCommand builds a mail
 * body, through GetMailContent for scheduled-meeting invites or EmailContent for in-call ones,
 * escapes a few characters and opens a Gmail compose URL with it. Both content builders read
 * shared state in GlobalInstance, and EmailContent may first refresh the share link and PIN
 * through the service utility.
 */
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui.Meetings;
using NORVITRO.Core;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Contacts
{
    public class InCallInviteContactViewModel : BaseListingViewModel
    {
        #region Private Member
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "InCallInviteContactViewModel" };
        /// <summary>
        /// Protected, so types deriving from this one can use the same utility.
        /// </summary>
        protected IServiceUtility _serviceUtility;
        private bool _isRestrictedmeeting;
        private string _inviteTitle;
        private bool _inviteFromMeeting;
        private bool _isWebinar;
        private string _mailContent;
        private string _roomTitle;
        /// <summary>
        /// EmailContent treats tab index 1 as the attendee tab of a webinar, which switches the
        /// link to the attendee URL and marks the mail as for attendees.
        /// </summary>
        private int _webinarParticipantsTab;
        /// <summary>
        /// Passed into the in-call mail only when it holds non-whitespace text; otherwise the mail
        /// gets no end time.
        /// </summary>
        private string _endTime;
        private bool _isInsideMeeting;
        #endregion
        #region Properties

        public bool IsRestrictedmeeting { get { return _isRestrictedmeeting; } set { _isRestrictedmeeting = value; RaisePropertyChanged(); } }
        public string InviteTitle
        {
            get { return _inviteTitle; }
            set { _inviteTitle = value; RaisePropertyChanged(); }
        }
        public bool InviteFromMeeting
        {
            get { return _inviteFromMeeting; }
            set { _inviteFromMeeting = value; RaisePropertyChanged(); }
        }
        public bool IsWebinar { get { return _isWebinar; } set { _isWebinar = value; RaisePropertyChanged(); } }
        public string MailContent { get { return _mailContent; } set { _mailContent = value; RaisePropertyChanged(); } }
        public string RoomTitle { get { return _roomTitle; } set { _roomTitle = value; RaisePropertyChanged(); } }

        public int WebinarParticipantsTab
        {
            get { return _webinarParticipantsTab; }
            set { _webinarParticipantsTab = value; RaisePropertyChanged(); }
        }

        public string EndTime
        {
            get { return _endTime; }
            set { _endTime = value; RaisePropertyChanged(); }
        }
        public bool IsInsideMeeting { get { return _isInsideMeeting; } set { _isInsideMeeting = value; RaisePropertyChanged(); } }
        #endregion
        #region Constructor
        public InCallInviteContactViewModel(IDialogService dialogService, ISocketService socketService, IServiceUtility serviceUtility) : base(dialogService, socketService)
        {
            _serviceUtility = serviceUtility;
        }
        #endregion

        #region Call
        public ICommand ShareViaGmailCommand => new RelayCommand(async () => await ShareViaGmail());
        #endregion

        #region Methods
        /// <summary>
        /// Accepts any object and acts only on MeetingInvite or InSideMeetingInvite; any other type
        /// leaves IsRestrictedmeeting untouched. For both types the meeting is found by matching
        /// _id to GlobalInstance.ScheduledMeetingId, and when none matches the previous flag value
        /// stays.
        /// </summary>
        public void UpdateRoomDetails(object inviteDetail)
        {
            if (inviteDetail is MeetingInvite meetingInvite)
            {

                if (!meetingInvite.InviteFromMeetings)
                {
                    // No need to worry because isRestrictedMeeting variable has only meaningful value in case of scheduled meeting
                    return;
                }
                MeetingDetailDto obj = GlobalInstance.UpcomingMeetingDetails?.FirstOrDefault(x => x._id == GlobalInstance.ScheduledMeetingId);
                if (obj != null)
                {
                    // A null advancedOptions or a null flag compares unequal to true, so either
                    // gives false.
                    IsRestrictedmeeting = obj?.advancedOptions?.isRestrictedMeeting == true ? true : false;
                }

            }

            if (inviteDetail is InSideMeetingInvite insideMeetingInvite)
            {
                if (!insideMeetingInvite.InviteFromMeetings)
                {

                    // No need to worry because isRestrictedMeeting variable has only meaningful value in case of scheduled meeting
                    return;

                }
                MeetingDetailDto obj = GlobalInstance.UpcomingMeetingDetails?.FirstOrDefault(x => x._id == GlobalInstance.ScheduledMeetingId);
                if (obj != null)
                {
                    IsRestrictedmeeting = obj?.advancedOptions?.isRestrictedMeeting == true ? true : false;
                }

            }
        }

        private async Task ShareViaGmail()
        {
            try
            {
                CommonUtility.TrackEvent("Invited Via Default Gmail");
                // {0} takes the subject and {1} the body; the to field is left empty.
                var link = "https://mail.google.com/mail/u/0/?view=cm&fs=1&tf=1&to=&su={0}&body={1}";
                var mailContent = string.Empty;
                if (InviteFromMeeting)
                {
                    mailContent = GetMailContent();
                }
                else
                {
                    // The analytics category and action are forwarded to the share-link refresh
                    // inside EmailContent.
                    var content = await EmailContent(GAConstants.GA_InsideCall, GAConstants.GA_SendInvitation);
                    mailContent = content;

                }

                // Only three replacements are made: & and # would otherwise end the body parameter
                // or start a URL fragment, and CRLF becomes an encoded line feed. For example "A &
                // B\r\n#1" becomes "A %26 B%0A%231"; other characters, and the title, are inserted
                // unescaped.
                mailContent = mailContent.Replace("&", "%26");
                mailContent = mailContent.Replace("\r\n", "%0A");
                mailContent = mailContent.Replace("#", "%23");
                // Webinars wrap the room title in the StrJoinWebinar format; other meetings use
                // the title as is.
                var title = IsWebinar ? string.Format(Resources.StrJoinWebinar, RoomTitle) : RoomTitle;
                link = string.Format(link, title, mailContent);
                // The finished URL is passed to Process.Start to open it; any exception here or
                // above is logged and the final analytics event is skipped.
                System.Diagnostics.Process.Start(link);
                _serviceUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_SendInvitation, GAConstants.GA_InsideCall);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e, nameof(ShareViaGmail));
            }
        }

        private string GetMailContent()
        {
            // Looks up the scheduled meeting by ScheduledMeetingId, the same key UpdateRoomDetails
            // uses.
            var meetingDetail = GlobalInstance.UpcomingMeetingDetails?.FirstOrDefault(x => x._id == GlobalInstance.ScheduledMeetingId);
            if (meetingDetail != null)
            {

                // The meeting ID prefers dorrivoId and falls back to extension, and start and end
                // are converted to local short date-time text.
                var mailBody = new MailBody()
                {
                    Url = meetingDetail.meetingUrl,
                    Pin = meetingDetail.pin,
                    Topic = meetingDetail.topic,
                    StartTime = CommonUtility.ToLocalShortDateTime(meetingDetail.startTime),
                    MeetingId = meetingDetail.dorrivoId ?? meetingDetail.extension,
                    EndTime = CommonUtility.ToLocalShortDateTime(meetingDetail.endTime),
                    AddToJmtUrl = meetingDetail.addToJmtUrl,
                    ParticipantNames = ServiceUtility.GetParticipantList(meetingDetail.participants),
                    HostName = meetingDetail?.hostInfo?.FullName
                };
                // Stored in MailContent, raising its change notification, as well as returned.
                MailContent = ServiceUtility.GetMailBody(mailBody);
            }

            // When no meeting matches, nothing is rebuilt and whatever MailContent held before is
            // returned, which may be null.
            return MailContent;

        }

        /// <summary>
        /// Gets the sharelink and updates pin from there if empty
        /// </summary>
        /// <returns></returns>
        private async Task<string> EmailContent(string eventCategory, string eventAction)
        {

            var mailtext = string.Empty;
            try
            {
                // The share link and PIN are refreshed when no link is cached, and on every call
                // when the app config enables multi-device call support.
                if (string.IsNullOrEmpty(DorriVoConstant.ShareLink) || (GlobalInstance.AppConfig != null && GlobalInstance.AppConfig.multiDeviceCallSupport == true))
                {
                    await _serviceUtility.GetShareUrlAndPinMethod(eventCategory, eventAction);
                }

                // Read after the awaited refresh. A webinar on tab 1 uses the attendee URL; every
                // other case uses the general share link.
                var shareLink = IsWebinar && WebinarParticipantsTab == 1 ? Sharelinkitem.AttendeeURL : DorriVoConstant.ShareLink;

                CallRoomDetailsModel rsd = GlobalInstance.RoomDetails;
                // Matched by dorrivoId here, unlike GetMailContent which matches by _id; this
                // meeting only supplies addToJmtUrl and the host name, and both become null when
                // it is absent.
                var scheduledMeetingDtl = GlobalInstance.UpcomingMeetingDetails?.FirstOrDefault(x => x.dorrivoId == rsd.dorrivoId);
                if (GlobalInstance.RoomDetails != null)
                {
                    // StartTime is the current time rather than a meeting start, IsPmi is always
                    // false, and MeetingId prefers dorrivoId over extension as in GetMailContent.
                    var mailBody = new MailBody()
                    {
                        Url = shareLink,
                        Pin = Sharelinkitem.PIN,
                        Topic = RoomTitle,
                        StartTime = CommonUtility.ToShortDateTime(DateTime.Now),
                        AddToJmtUrl = scheduledMeetingDtl?.addToJmtUrl,
                        MeetingId = rsd.dorrivoId ?? rsd.extension,
                        IsPmi = false,
                        EndTime = !string.IsNullOrWhiteSpace(EndTime) ? EndTime : null,
                        Attendee = IsWebinar && WebinarParticipantsTab == 1,
                        IsWebinar = IsWebinar,
                        LegacyConnectDetail = GlobalInstance.RoomDetails?.legacyConnect,
                        CallDuration = rsd.callDuration,
                        HostName = scheduledMeetingDtl?.hostInfo?.FullName
                    };
                    mailtext = ServiceUtility.GetMailBody(mailBody);

                }

            }
            catch (Exception ex)
            {
                // On any failure the error is logged and the empty string set at the start is
                // returned, so ShareViaGmail still opens a compose window, with an empty body.
                Logger.Instance.Error(_entityIdentification, ex, nameof(EmailContent));
            }

            return mailtext;

        }
        #endregion


    }
}
