/*
 * Builds meeting invitations, copies them to the clipboard, and either adds the selected contacts
 * to a scheduled meeting or starts a conference with them. Each command checks InviteFromMeeting.
 * When it is true, the data comes from the meeting in GlobalInstance whose _id equals
 * ScheduledMeetingId. When it is false, the data comes from the current room in
 * GlobalInstance.RoomDetails and the share link cached in DorriVoConstant.ShareLink, which
 * GetShareUrlAndPin refreshes first. Separately, the view model listens on the messenger for user
 * status replies and copies those statuses onto matching UserNodeList entries on the UI thread.
 * Every public path catches and logs its own exceptions instead of letting them reach the caller.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using System;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;

using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.Entities.ResponseModels;

using NORVITRO.Services;
using NORVITRO.Services.Interfaces;

using NORVITRO.ModelLayer.Interfaces;
using System.Collections.Generic;
namespace NORVITRO.ViewModels.Contacts
{
    /// <summary>
    /// Each bindable property below raises PropertyChanged under its own name on every set, even
    /// when the new value equals the old one.
    /// </summary>
    public class InviteContactViewModel : ContactsTabViewModel
    {

        private readonly IScheduleModel _scheduleModel;

        /// <summary>
        /// One static identification is shared by every instance and passed as the source to each
        /// Logger.Instance.Error call in this class.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "InviteContactViewModel" };

        private string _mailContent;

        /// <summary>
        /// GetMailContent fills this and CopyInvitationToClipboard copies it, so the text stays
        /// from one scheduled-meeting copy to the next.
        /// </summary>
        public string MailContent
        {
            get { return _mailContent; }
            set
            {
                _mailContent = value;
                RaisePropertyChanged("MailContent");
            }
        }

        private string _roomTitle;

        /// <summary>
        /// EmailContent uses this as the invitation topic for an instant room.
        /// </summary>
        public string RoomTitle
        {
            get { return _roomTitle; }
            set
            {
                _roomTitle = value;
                RaisePropertyChanged("RoomTitle");
            }
        }

        private string _roomPwd;

        public string RoomPwd
        {
            get { return _roomPwd; }
            set
            {
                _roomPwd = value;
                RaisePropertyChanged("RoomPwd");
            }
        }

        private bool _isContactsInviteTabVisible;

        public bool IsContactsInviteTabVisible
        {
            get { return _isContactsInviteTabVisible; }
            set
            {
                _isContactsInviteTabVisible = value;
                RaisePropertyChanged("IsContactsInviteTabVisible");
            }
        }

        private bool _isShareInviteVisible;
        public bool IsShareInviteVisible
        {
            get { return _isShareInviteVisible; }
            set
            {
                _isShareInviteVisible = value;
                RaisePropertyChanged("IsShareInviteVisible");
            }
        }

        private string _endTime;
        /// <summary>
        /// EmailContent passes this on only when it holds non-whitespace text; otherwise the mail
        /// body gets a null end time.
        /// </summary>
        public string EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        private bool _isCopiedUrlPopupOpen;
        public bool IsCopiedUrlPopupOpen
        {
            get { return _isCopiedUrlPopupOpen; }
            set
            {
                _isCopiedUrlPopupOpen = value;
                RaisePropertyChanged("IsCopiedUrlPopupOpen");
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification, so the view is not told when
        /// CloseOverlayViews resets it.
        /// </summary>
        public bool IsOpened { get; set; }

        private string _PlacementOfArrowEnum;
        /// <summary>
        /// Holds the name of an ArrowPlacement value as a string; CopyURLMethod sets it to "Up".
        /// </summary>
        public string PlacementOfArrowEnum
        {
            get { return _PlacementOfArrowEnum; }
            set
            {
                _PlacementOfArrowEnum = value;
                RaisePropertyChanged("PlacementOfArrowEnum");
            }
        }

        private string _copiedMessage;
        public string CopiedMessage
        {
            get { return _copiedMessage; }
            set
            {
                _copiedMessage = value;
                RaisePropertyChanged("CopiedMessage");
            }
        }

        private bool _isRestrictedmeeting;
        public bool IsRestrictedmeeting
        {
            get { return _isRestrictedmeeting; }
            set
            {
                _isRestrictedmeeting = value;
                RaisePropertyChanged("IsRestrictedmeeting");
            }
        }

        private InCallInviteContactViewModel inCallInviteContactViewModel;
        /// <summary>
        /// Created once in the constructor with the same dialog, socket and utility services, and
        /// replaced only through this setter.
        /// </summary>
        public InCallInviteContactViewModel InCallInviteContactViewModel
        {
            get { return inCallInviteContactViewModel; }
            set
            {
                inCallInviteContactViewModel = value;
                RaisePropertyChanged("InCallInviteContactViewModel");
            }
        }

        #region Constructor(s)
        public InviteContactViewModel(IConferenceService conferenceService,
            IGlobalSearchModel globalSearchModel, IFavouriteModel favouriteModel,
            IExternalContactsModel externalContactsModel, IVCModel vCModel,
            IContactsModel contactsModel, IDialogService dialogService,
            ISocketService socketService, IDirectCallingModel directCallingModel,
            IServiceUtility serviceUtility, IJoinMeetingModel joinMeetingModel,
            IScheduleModel scheduleModel)
            : base(conferenceService, globalSearchModel, favouriteModel, externalContactsModel,
                  vCModel, contactsModel, dialogService, socketService, directCallingModel, serviceUtility, joinMeetingModel)
        {
            _serviceUtility = serviceUtility;
            _scheduleModel = scheduleModel;
            _directCallingModel = directCallingModel;
            // Status replies can arrive on any thread, so SearchedParticipantsStatus marshals its
            // work onto the dispatcher.
            MessengerInstance.Register<ResponseUserStatusDetail>(this, SearchedParticipantsStatus);

            InCallInviteContactViewModel = new InCallInviteContactViewModel(dialogService, socketService, serviceUtility);
        }
        #endregion Constructor(s)

        #region ICommand(s)

        /// <summary>
        /// Each read of a command property builds a new RelayCommand. The async lambda becomes an
        /// Action, so Execute returns at the first await and the work finishes later without being
        /// awaited.
        /// </summary>
        public ICommand CopyURLCommand
        {
            get { return new RelayCommand(async () => { await CopyURLMethod(); }); }
        }

        public ICommand CopyInvitationCommand
        {
            get { return new RelayCommand(async () => { await CopyInvitationToClipboard(); }); }
        }

        public ICommand InviteStartConferenceCommand
        {
            get { return new RelayCommand(async () => { await InviteCommonMethod(); }); }
        }

        /// <summary>
        /// With InviteFromMeeting set, the selection is merged into the scheduled meeting.
        /// Otherwise, a conference is started with the "Contacts" tag, but only if the connectivity
        /// check passes.
        /// </summary>
        private async Task InviteCommonMethod()
        {
            if (InviteFromMeeting)
            {
                await InviteContactsToMeeting();
            }
            else
            {
                if (IsConnectedToInternet(true))
                {
                    await _directCallingModel.StartConferenceMethod(DialogService, true, "Contacts");
                }
            }
        }
        #endregion ICommand(s)

        #region Friend Method(s)
        /// <summary>
        /// Sends the full participant list (existing invitees plus new selections), not just the
        /// additions. Example: existing [a, b] with selection [b, c] gives [a, b, c], and the
        /// update is sent; selection [a, b] shows the "already invited" dialog instead.
        /// </summary>
        private async Task InviteContactsToMeeting()
        {
            try
            {
                var participants = new List<string>();

                // The meeting is looked up in CalendarDashBoardMeetingDetails, unlike the copy
                // methods, which use UpcomingMeetingDetails. If there is no match, nothing is
                // updated and no message is shown.
                var meetingToupdate = GlobalInstance?.CalendarDashBoardMeetingDetails?
                    .FirstOrDefault(x => x._id == GlobalInstance?.ScheduledMeetingId);
                if (meetingToupdate != null)
                {
                    participants = PrepareMeetingInviteList(meetingToupdate, participants);

                    // With an empty selection, Any() is false, so no dialog appears and the
                    // existing list is sent back unchanged.
                    var isParticipantAlreadyInMeetingInvite = GlobalInstance.UserNodeListSelected.Any();
                    // The flag stays true only when every selected id was already on the list.
                    // The "already invited" dialog appears only in that case, and the update is
                    // skipped when the dialog returns.
                    foreach (var id in GlobalInstance.UserNodeListSelected.Select(x => x.Id).ToList())
                    {
                        if (!participants.Any(x => x == id))
                        {
                            participants.Add(id);
                            isParticipantAlreadyInMeetingInvite = false;
                        }
                    }

                    if (isParticipantAlreadyInMeetingInvite)
                    {
                        await DialogService.ShowOkWithSuccessImgDialog(Resources.ParticipantAlreadyinvited, Resources.InviteLabel);
                        return;
                    }

                    // Cohost ids are sent as they are on the meeting; if the meeting has no
                    // cohosts, null is passed.
                    await _scheduleModel.UpdateMeetingDetails(participants, GlobalInstance.ScheduledMeetingId,
                         meetingToupdate.cohosts?.Select(x => x.userId).ToList());
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// Returns the invitation text for the current instant room, built after an optional link
        /// refresh. Returns an empty string when RoomDetails is null or when an exception is
        /// logged.
        /// </summary>
        private async Task<string> EmailContent(string eventCategory, string eventAction)
        {
            string mailtext = string.Empty;

            try
            {
                await GetShareUrlAndPin(eventCategory, eventAction);
                string url = DorriVoConstant.ShareLink;

                var roomDetails = GlobalInstance.RoomDetails;
                var meetingDetails = GlobalInstance.UpcomingMeetingDetails?.FirstOrDefault(x => x.dorrivoId == roomDetails.dorrivoId);

                if (GlobalInstance.RoomDetails != null)
                {
                    // StartTime is the moment of copying, not a scheduled time. MeetingId falls
                    // back to the room extension when dorrivoId is null, and the host name and
                    // calendar link come from any upcoming meeting with the same dorrivoId.
                    MailBody obj = new MailBody()
                    {
                        Url = url,
                        Pin = Sharelinkitem.PIN,
                        Topic = RoomTitle,
                        StartTime = CommonUtility.ToShortDateTime(DateTime.Now),
                        AddToJmtUrl = meetingDetails?.addToJmtUrl,
                        MeetingId = roomDetails.dorrivoId ?? roomDetails.extension,
                        IsPmi = false, EndTime = !String.IsNullOrWhiteSpace(EndTime) ? EndTime : null,
                        LegacyConnectDetail = GlobalInstance.RoomDetails?.legacyConnect,
                        CallDuration = roomDetails.callDuration,
                        HostName = meetingDetails?.hostInfo?.FullName
                    };
                    mailtext = ServiceUtility.GetMailBody(obj);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            return mailtext;
        }

        /// <summary>
        /// Only the instant-room branch refreshes the share link. The scheduled-meeting branch
        /// reads the meeting URL directly.
        /// </summary>
        private async Task CopyURLMethod()
        {
            try
            {
                string url = string.Empty;

                if (InviteFromMeeting)
                {
                    url = GetMeetingInfo();
                }
                else
                {
                    await GetShareUrlAndPin(GAConstants.GA_Meetings, GAConstants.GA_InvitationClicked);
                    url = GetMeetingInfo();
                }

                // Outside a scheduled meeting a non-empty ShareLink wins, so the composed text
                // from GetMeetingInfo is only used when no share link is cached. For a scheduled
                // meeting the composed text, which begins with "Url : ", is always used.
                Clipboard.SetText(!InviteFromMeeting && !string.IsNullOrEmpty(DorriVoConstant.ShareLink) ? DorriVoConstant.ShareLink : url);
                // These three settings drive the "copied" popup; this method never closes the
                // popup.
                IsCopiedUrlPopupOpen = true;
                PlacementOfArrowEnum = ArrowPlacement.Up.ToString();
                CopiedMessage = Resources.strCopied;

                // The analytics event is sent only after the clipboard write succeeds, because an
                // exception jumps to the catch first.
                _serviceUtility.TrackGAEvent(GAConstants.GA_Meetings, GAConstants.GA_InvitationClicked);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// For a scheduled meeting the result is one line, "Url : " plus the meeting URL, and that
        /// URL is left empty when no upcoming meeting matches. For an instant room it has three
        /// lines: the share link, the meeting id label with the formatted id, and the PIN label
        /// with Sharelinkitem.PIN.
        /// </summary>
        private string GetMeetingInfo()
        {
            var url = string.Empty;
            if (InviteFromMeeting)
            {
                var meetingToupdate = GlobalInstance.UpcomingMeetingDetails.FirstOrDefault(x => x._id == GlobalInstance.ScheduledMeetingId);
                url = "Url : " + meetingToupdate?.meetingUrl;
            }
            else
            {
                url = "Url : " + DorriVoConstant.ShareLink + Environment.NewLine;
                url += Resources.strMeetingID1 + ServiceUtility.NewGetFormattedMeetingId(GlobalInstance.RoomDetails.dorrivoId) + Environment.NewLine;

                url += Resources.lblSchedulePin + Sharelinkitem.PIN;
            }
            return url;
        }

        /// <summary>
        /// If no upcoming meeting matches, MailContent is left unchanged, so the caller copies
        /// whatever text was built last. Unlike EmailContent, this version uses the stored start
        /// and end times converted to local time, the participant names and an ICS download link.
        /// </summary>
        private void GetMailContent()
        {
            var meetingToupdate = GlobalInstance.UpcomingMeetingDetails?.FirstOrDefault(x => x._id == GlobalInstance.ScheduledMeetingId);
            if (meetingToupdate == null)
                return;

            MailBody obj = new MailBody()
            {
                Url = meetingToupdate.meetingUrl,
                Pin = meetingToupdate.pin,
                Topic = meetingToupdate.topic,
                StartTime = CommonUtility.ToLocalShortDateTime(meetingToupdate.startTime),
                MeetingId = meetingToupdate.dorrivoId ?? meetingToupdate.extension,
                EndTime = CommonUtility.ToLocalShortDateTime(meetingToupdate.endTime),
                AddToJmtUrl = meetingToupdate.addToJmtUrl,
                ParticipantNames = ServiceUtility.GetParticipantList(meetingToupdate.participants),
                HostName = meetingToupdate?.hostInfo?.FullName,
                LegacyConnectDetail = meetingToupdate.legacyConnect,
                DownloadIcsUrl = CommonUtility.GetDownloadIcsUrl(meetingToupdate.dorrivoId, meetingToupdate.pin)
            };

            MailContent = ServiceUtility.GetMailBody(obj);
        }

        /// <summary>
        /// For a scheduled meeting the stored mail text is copied. For an instant room the share
        /// link may be fetched here with the conference/clipboard event names and again inside
        /// EmailContent with the meetings/invitation names. With multi-device support on, both
        /// fetches run.
        /// </summary>
        private async Task CopyInvitationToClipboard()
        {
            try
            {
                if (InviteFromMeeting)
                {
                    GetMailContent();
                    Clipboard.SetText(MailContent);
                }
                else
                {
                    if (string.IsNullOrEmpty(DorriVoConstant.ShareLink) || (GlobalInstance.AppConfig?.multiDeviceCallSupport ?? false))
                    {
                        await _serviceUtility.GetShareUrlAndPinMethod(GAConstants.GA_Conference,
                            GAConstants.GA_CopiedtoClipboard);
                    }
                    var res = await EmailContent(GAConstants.GA_Meetings, GAConstants.GA_InvitationClicked);
                    if (res == null) return;
                    // The mail body encodes line breaks as "%0A", which is the URL-encoded
                    // newline; they are turned into real newlines so the pasted text reads
                    // correctly.
                    res = res.Replace("%0A", Environment.NewLine);
                    Clipboard.SetText(res);
                }

                // Only the message text is updated here; unlike CopyURLMethod, this does not open
                // the popup.
                CopiedMessage = Resources.strCopied;
                _serviceUtility.TrackGAEvent(GAConstants.GA_Meetings, GAConstants.GA_InvitationClicked);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// Handles capturing the searched participants user status.
        /// </summary>
        private void SearchedParticipantsStatus(ResponseUserStatusDetail userList)
        {
            // A null reply or a reply without data is ignored before any dispatcher work is
            // queued.
            if (userList == null || userList.data == null) return;

            // Invoke runs the update synchronously on the UI thread, because Status is bound to
            // the view. If App.Current is null, the update is skipped.
            App.Current?.Dispatcher.Invoke(() =>
              {
                  try
                  {
                      if (UserNodeList == null || !UserNodeList.Any()) return;

                      foreach (var user in userList.data)
                      {
                          // Only the first entry with the same UserId is updated; users in the
                          // reply who are not in UserNodeList are ignored.
                          var fromUser = UserNodeList.FirstOrDefault(x => x.UserId == user.userId);
                          if (fromUser != null)
                              fromUser.Status = user.status;
                      }
                  }
                  catch (Exception ex)
                  {
                      Logger.Instance.Error(_entityIdentification, GAConstants.GA_InvitedParticipant,
                          nameof(SearchedParticipantsStatus), ex);
                  }
              });
        }
        #endregion Friend Method(s)

        #region Private Method(s)

        /// <summary>
        /// Appends one key per existing participant, in priority order: userId first, then phone
        /// number, then email. Participants with none of these are skipped. Example: {userId "u1"},
        /// {phone "555"}, {email "e@x"} add "u1", "555", "e@x". The list passed in is the one
        /// filled and returned, and duplicates are kept.
        /// </summary>
        private List<string> PrepareMeetingInviteList(DashboardMeeting meetingToupdate, List<string> participants)
        {
            if (meetingToupdate != null)
            {
                foreach (var existingParticipant in meetingToupdate.participants)
                {
                    if (!string.IsNullOrEmpty(existingParticipant.userId))
                    {
                        participants.Add(existingParticipant.userId);
                    }
                    else if (ExistingParticipantPhoneNoExist(existingParticipant))
                    {
                        participants.Add(existingParticipant.phoneNo);
                    }
                    else if (ExistingParticipantEmailExist(existingParticipant))
                    {
                        participants.Add(existingParticipant.email);
                    }
                }
            }
            return participants;
        }

       
        /// <summary>
        /// The autofill panel is closed before the base class closes its overlays, and IsOpened is
        /// cleared only after the base call returns.
        /// </summary>
        public override void CloseOverlayViews(bool isClearAll = false)
        {
            IsAutoFillPanelOpen = false;
            base.CloseOverlayViews(isClearAll);
            IsOpened = false;
        }

        /// <summary>
        /// Fetches a new link when none is cached, and also on every call when the app config
        /// enables multi-device calls. The event names are passed through for analytics.
        /// </summary>
        private async Task GetShareUrlAndPin(string eventCategory, string eventAction)
        {
            if (string.IsNullOrEmpty(DorriVoConstant.ShareLink) || (GlobalInstance.AppConfig != null &&
                GlobalInstance.AppConfig.multiDeviceCallSupport))
            {
                await _serviceUtility.GetShareUrlAndPinMethod(eventCategory, eventAction);
            }
        }

        /// <summary>
        /// True only for a participant with no userId but a phone number, matching the second
        /// branch of the priority order.
        /// </summary>
        private bool ExistingParticipantPhoneNoExist(Participant existingParticipant)
        {
            return string.IsNullOrEmpty(existingParticipant.userId) &&
                                  !string.IsNullOrEmpty(existingParticipant.phoneNo);
        }

        /// <summary>
        /// True only when userId and phone are both empty and an email is present, so this
        /// predicate and the one above never both hold.
        /// </summary>
        private bool ExistingParticipantEmailExist(Participant existingParticipant)
        {
            return string.IsNullOrEmpty(existingParticipant.userId) &&
                                string.IsNullOrEmpty(existingParticipant.phoneNo) &&
                                !string.IsNullOrEmpty(existingParticipant.email);
        }

        #endregion Private Method(s)
    }
}
