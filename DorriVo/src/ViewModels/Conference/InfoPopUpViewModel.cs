/*
 * Fills and drives the meeting info pop-up. A NotificationMessageForInfoPopUp from the MVVM Light
 * messenger makes ShowHostInfoMethod copy the meeting ID, PIN, share link, H.323 and SIP dial-in
 * details and host name from Context into bindable properties on the UI thread. The link and PIN
 * come from the shared DorriVoConstant.ShareLink and Sharelinkitem.PIN, which
 * GAUtility.GetShareUrlAndPinMethod fetches when they are empty or need a refresh. Copy commands
 * put the URL, the streaming link or a full invitation on the clipboard and raise flags that open
 * the copied pop-ups. Context must be set before a message arrives or a command runs, because
 * almost every path reads it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Meetings;
using DorriVo.Common;
using DorriVo.Common.Properties;
using NORVITRO.Core;
using NORVITRO.Services;
using DorriVo.Constant;
using NORVITRO.Services.Interfaces;
using DorriVo.Entities;
using DorriVo.Entities.Ui.Meetings;
using NORVITRO.ViewModels.Conference.Customlayout;
using System.Diagnostics;
using System.Threading.Tasks;

namespace NORVITRO.ViewModels.Conference
{
    public class InfoPopUpViewModel : RootViewModel
    {
        /// <summary>
        /// Supplies meeting IDs, legacy connect details, caller and breakout flags and the
        /// conference model. It is assigned from outside after construction and never null-checked
        /// here.
        /// </summary>
        public ILayoutContext Context { get; set; }

        /// <summary>
        /// Each read of a command property builds a new RelayCommand, so a binding gets a fresh
        /// instance every time it evaluates the getter.
        /// </summary>
        public ICommand OpenLinkbrowserCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenLinkbrowser();
                });
            }
        }

        /// <summary>
        /// Passes the bound string to CopyToClipboard, where it decides which text is copied.
        /// CopyUrlCommand does the same.
        /// </summary>
        public ICommand CopyToClipBoardCommand
        {
            get
            {
                return new RelayCommand<string>((n) =>
                {
                    CopyToClipboard(n);
                });
            }
        }
        /// <summary>
        /// The async lambda becomes an async void Action, so the command returns once
        /// CopyInvitationToClipboard first awaits, and the clipboard write follows later.
        /// </summary>
        public ICommand CopyInvitationCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await CopyInvitationToClipboard();
                });

            }
        }
        public ICommand CopyUrlCommand
        {
            get
            {
                return new RelayCommand<string>((n) =>
                {
                    CopyToClipboard(n);
                });
            }
        }

        /// <summary>
        /// Shared by all instances and tags each log entry written from this class.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "InfoPopUpViewModel" };

        public IServiceUtility GAUtility { get; }

        /// <summary>
        /// Both labels switch on whether the user is in a breakout room. They are read only while
        /// an invitation is built in EmailContent.
        /// </summary>
        private string GetGASuccessLable=>
            Context.IsUserInBreakout ? GAConstants.GA_SuccessBreakoutRoom : GAConstants.GA_Success;

        private string GetGAFailureLable =>
            Context.IsUserInBreakout ? GAConstants.GA_FailureBreakoutRoom : GAConstants.GA_Failure;

        /// <summary>
        /// _mailContent keeps the last invitation text built. _streamingURL is replaced by every
        /// info message and is copied only for the streaming-link button.
        /// </summary>
        private string _mailContent;
        private string _streamingURL;
        private string _hostName = string.Empty;
        private string _endTime = string.Empty;

        /// <summary>
        /// The setter also raises RoomTitle, so views bound to RoomTitle re-read it even though its
        /// value does not change here.
        /// </summary>
        public string HostName
        {
            get
            {
                return _hostName;
            }
            set
            {
                _hostName = value;
                RaisePropertyChanged("HostName");
                RaisePropertyChanged("RoomTitle");
            }
        }

        public string EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        string mainRoomMeetingID = string.Empty;

        public string MainRoomMeetingID
        {
            get
            {
                return this.mainRoomMeetingID;
            }
            set
            {
                this.mainRoomMeetingID = value;
                this.RaisePropertyChanged("MainRoomMeetingID");
            }
        }

        string copiedMessage = string.Empty;

        public string CopiedMessage
        {
            get
            {
                return this.copiedMessage;
            }
            set
            {
                this.copiedMessage = value;
                this.RaisePropertyChanged("CopiedMessage");
            }
        }

        private string _url;

        public string URL
        {
            get
            {
                return this._url;
            }
            set
            {
                this._url = value;
                this.RaisePropertyChanged("URL");
            }
        }

        string pin;
        public string PIN
        {
            get
            {
                return this.pin;
            }
            set
            {
                this.pin = value;
                this.RaisePropertyChanged("PIN");
            }
        }

        string _roomTitle = string.Empty;
        public string RoomTitle
        {
            get
            {
                return _roomTitle;
            }
            set
            {
                _roomTitle = value;
                this.RaisePropertyChanged("RoomTitle");
            }
        }

        /// <summary>
        /// Both visibility flags start true and are recomputed on each info message from whether
        /// PIN and URL are empty.
        /// </summary>
        private bool isInfoPopupPwdVisible = true;
        public bool IsInfoPopupPwdVisible
        {
            get { return isInfoPopupPwdVisible; }
            set
            {
                isInfoPopupPwdVisible = value;
                this.RaisePropertyChanged("IsInfoPopupPwdVisible");
            }
        }

        bool isSipEnable;
        public bool IsSipEnable
        {
            get
            {
                return this.isSipEnable;
            }
            set
            {
                this.isSipEnable = value;
                this.RaisePropertyChanged("IsSipEnable");
            }
        }

        bool isH323Enable;
        public bool IsH323Enable
        {
            get
            {
                return this.isH323Enable;
            }
            set
            {
                this.isH323Enable = value;
                this.RaisePropertyChanged("IsH323Enable");
            }
        }

        private bool isInfoPopupURLVisible = true;
        public bool IsInfoPopupURLVisible
        {
            get { return isInfoPopupURLVisible; }
            set
            {
                isInfoPopupURLVisible = value;
                this.RaisePropertyChanged("IsInfoPopupURLVisible");
            }
        }

        string h323Public;

        public string H323Public
        {
            get
            {
                return this.h323Public;
            }
            set
            {
                this.h323Public = value;
                this.RaisePropertyChanged("H323Public");
            }
        }

        string h323Private;

        public string H323Private
        {
            get
            {
                return this.h323Private;
            }
            set
            {
                this.h323Private = value;
                this.RaisePropertyChanged("H323Private");
            }
        }

        string h323Pin;

        public string H323Pin
        {
            get
            {
                return this.h323Pin;
            }
            set
            {
                this.h323Pin = value;
                this.RaisePropertyChanged("H323Pin");
            }
        }

        string h323Extension;

        public string H323Extension
        {
            get
            {
                return this.h323Extension;
            }
            set
            {
                this.h323Extension = value;
                this.RaisePropertyChanged("H323Extension");
            }
        }

        string sip;

        public string SipUrl
        {
            get
            {
                return this.sip;
            }
            set
            {
                this.sip = value;
                this.RaisePropertyChanged("SipUrl");
            }
        }

        string sipPin;

        public string SipPin
        {
            get
            {
                return this.sipPin;
            }
            set
            {
                this.sipPin = value;
                this.RaisePropertyChanged("SipPin");
            }
        }

        bool _isRestrictedMeeting;
        public bool IsRestricedMeeting
        {
            get { return _isRestrictedMeeting; }
            set { _isRestrictedMeeting = value; RaisePropertyChanged("IsRestricedMeeting"); }
        }

        /// <summary>
        /// Set true only after the URL button copies successfully. Nothing in this class sets it
        /// back to false.
        /// </summary>
        private bool _isCopiedUrlPopupOpen;

        public bool IsCopiedUrlPopupOpen
        {
            get
            {
                return _isCopiedUrlPopupOpen;
            }
            set
            {
                _isCopiedUrlPopupOpen = value;
                this.RaisePropertyChanged("IsCopiedUrlPopupOpen");
            }
        }

        private bool _isCopiedUrlPopupOpenForInvitation;
        public bool IsCopiedUrlPopupOpenForInvitation
        {
            get
            {
                return _isCopiedUrlPopupOpenForInvitation;
            }
            set
            {
                _isCopiedUrlPopupOpenForInvitation = value;
                this.RaisePropertyChanged("IsCopiedUrlPopupOpenForInvitation");
            }
        }

        /// <summary>
        /// Resolves the analytics utility from the default IoC container. Subscribes
        /// ShowHostInfoMethod on the default messenger, so every NotificationMessageForInfoPopUp
        /// sent refreshes this view model.
        /// </summary>
        public InfoPopUpViewModel(IMeetingDialogService dialogService) : base(dialogService)
        {
            GAUtility = SimpleIoc.Default.GetInstance<IServiceUtility>();
            Messenger.Default.Register<NotificationMessageForInfoPopUp>(this,
                   ShowHostInfoMethod);
        }

        /// <summary>
        /// Hands URL to the shell. A null URL or one the system cannot open throws, and the error
        /// is only logged.
        /// </summary>
        public void OpenLinkbrowser()
        {
            try
            {
                Process.Start(URL);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(OpenLinkbrowser));
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher and does nothing when there is no Application. The lambda is
        /// async, so Invoke returns when it first awaits the share-link fetch, and the property
        /// updates finish afterwards on the dispatcher.
        /// </summary>
        private void ShowHostInfoMethod(NotificationMessageForInfoPopUp model)
        {
            Application.Current?.Dispatcher.Invoke(async () =>
            {
                try
                {
                    // Its SIP and H323 parts may be null. The null-conditional reads below turn a
                    // null part into null strings and false flags.
                    var mainRoomLegacyConnect = Context.MainRoomLegacyConnect;

                    _streamingURL = model.StreamingURL;
                    // When offline, it clears the message's selected flag and returns, so every
                    // displayed field keeps its previous value.
                    if (!CheckingInternet.IsConnectedToInternet())
                    {
                        model.IsInfoImageSelected = false;
                        return;
                    }

                    // Fetches a new share URL and PIN when none is cached. With a cached link it
                    // fetches only for a caller with multi-device support who is outside a
                    // breakout room, and only when the message reports the network as up.
                    if (CheckUrlAndPin(model.NetworkState))
                    {
                        await GAUtility.GetShareUrlAndPinMethod(GAConstants.GA_InsideCall, GAConstants.GA_ShowHostInfo);
                    }

                    // If no link exists yet, builds one from the API address with "/api/" removed,
                    // the meeting ID without spaces and the current PIN. For example, meeting ID
                    // "123 456 789" becomes meetingId=123456789. The link is stored in the shared
                    // constant, so later messages reuse it.
                    if (string.IsNullOrEmpty(DorriVoConstant.ShareLink))
                    {
                        DorriVoConstant.ShareLink = string.Format("{0}/shortener?meetingId={1}&pwd={2}", AppConfigSettings.ApiAddress.Replace("/api/", string.Empty), Context.MainRoomMeetingID.Replace(" ", ""), Sharelinkitem.PIN);
                    }

                    MainRoomMeetingID = Context.MainRoomMeetingID;
                    PIN = Sharelinkitem.PIN;
                    URL = DorriVoConstant.ShareLink;
                    IsInfoPopupURLVisible = !string.IsNullOrEmpty(URL);
                    IsInfoPopupPwdVisible = !string.IsNullOrEmpty(PIN);
                    H323Private = mainRoomLegacyConnect?.H323?.privateIP;
                    H323Public = mainRoomLegacyConnect?.H323?.publicIP;
                    H323Extension = mainRoomLegacyConnect?.H323?.extension;
                    H323Pin = mainRoomLegacyConnect?.H323?.pin;
                    SipUrl = mainRoomLegacyConnect?.SIP?.url;
                    SipPin = mainRoomLegacyConnect?.SIP?.pin;
                    // A protocol counts as enabled when its object exists, even if all its fields
                    // are null.
                    IsSipEnable = mainRoomLegacyConnect?.SIP != null;
                    IsH323Enable = mainRoomLegacyConnect?.H323 != null;
                    // ConfModel is dereferenced unchecked. If it is null, the exception is logged
                    // and RoomTitle keeps its old value.
                    HostName = Context.ConfModel.HostName;
                    IsRestricedMeeting = Context.ConfModel.IsRestrictedMeeting;

                    RoomTitle = model.RoomTitle;
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogError(_entityIdentification, ex.ToString(), nameof(ShowHostInfoMethod));
                }
            });
        }

        /// <summary>
        /// Decides whether ShowHostInfoMethod fetches the share link. With no cached link it
        /// returns true whatever the network state. With a cached link it returns true only when
        /// Context.IsCaller is set, AppConfig exists with multiDeviceCallSupport, the user is
        /// outside a breakout room and _networkState is true. For example, a caller in a breakout
        /// room gets false and keeps the cached link.
        /// </summary>
        private bool CheckUrlAndPin(bool _networkState)
        {
            if (!string.IsNullOrEmpty(DorriVoConstant.ShareLink))
                return ((Context.IsCaller && GlobalInstance.AppConfig != null && GlobalInstance.AppConfig.multiDeviceCallSupport && !Context.IsUserInBreakout) && _networkState == true);

            return true;
        }

        /// <summary>
        /// The name "CopyUrlBtn" copies URL, and any other name goes through
        /// CopyStreamingUrlMethod. A blank URL skips both, so even the streaming link is not
        /// copied. A blank result returns with no message and no event, and only the URL button
        /// opens IsCopiedUrlPopupOpen.
        /// </summary>
        private void CopyToClipboard(string name)
        {
            try
            {
                string clipBoardString = string.Empty;

                if (!string.IsNullOrWhiteSpace(URL))
                    clipBoardString = name == "CopyUrlBtn" ? URL : CopyStreamingUrlMethod(name);

                if (string.IsNullOrWhiteSpace(clipBoardString)) return;

                // Clipboard access throws when another process holds the clipboard. The catch then
                // logs the error and sends failure events through GAEventsStatus.
                Clipboard.SetData(System.Windows.DataFormats.Text, clipBoardString);
                CopiedMessage = Resources.strCopied;
                if (name == "CopyUrlBtn")
                {
                    IsCopiedUrlPopupOpen = true;
                }
                GAUtility.TrackGAEvent(GAConstants.GA_Meetings, GAConstants.GA_CopiedtoClipboard);

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(CopyToClipboard));
                GAEventsStatus(GAConstants.GA_Failure, GAConstants.GA_FailureBreakoutRoom);
            }

        }

        /// <summary>
        /// "CopyStreamingLinkButton" maps to the streaming URL from the last message. Every other
        /// name falls back to URL.
        /// </summary>
        private string CopyStreamingUrlMethod(string name)
        {
            return name == "CopyStreamingLinkButton" ? _streamingURL : URL;
        }

        /// <summary>
        /// Sends two events. The in-call copy-link event is labelled successbreakout inside a
        /// breakout room and success otherwise. The clipboard event is always labelled success.
        /// </summary>
        private void GAEventsStatus(string success, string successbreakout)
        {
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_InsideCallCopyLink, Context.IsUserInBreakout ? successbreakout : success);
            GAUtility.TrackGAEvent(GAConstants.GA_Meetings, GAConstants.GA_CopiedtoClipboard, success);
        }

        /// <summary>
        /// If the current meeting ID, spaces removed, matches a dorrivoId in
        /// GlobalInstance.UpcomingMeetingDetails, the text is built from that scheduled meeting;
        /// otherwise it comes from live room data via EmailContent. Only a successful clipboard
        /// write opens the copied pop-up and sets CopiedMessage. A failed write is logged and
        /// changes neither.
        /// </summary>
        async Task CopyInvitationToClipboard()
        {

            var currentDorriVoId = Context.MainRoomMeetingID?.Replace(" ", string.Empty);

            if (GlobalInstance.UpcomingMeetingDetails != null && GlobalInstance.UpcomingMeetingDetails.Any(x => x.dorrivoId == currentDorriVoId))
            {
                var meetingDetailDto = GlobalInstance.UpcomingMeetingDetails?.FirstOrDefault(x => x.dorrivoId == currentDorriVoId);

                if (meetingDetailDto == null) return;

                if (meetingDetailDto?.dorrivoId == Context.MainRoomMeetingID?.Replace(" ", string.Empty))
                {

                    // scheduledDuration is in milliseconds, so 5,400,000 becomes 90 minutes before
                    // strMins formats it. A null duration gives 0.
                    var callDuration = string.Format(Resources.strMins, TimeSpan.FromMilliseconds(meetingDetailDto?.scheduledDuration ?? 0).TotalMinutes);

                    // The PIN is included only when isPinEnabled is true. MeetingId falls back to
                    // extension when dorrivoId is null.
                    var mailBody = new MailBody
                    {
                        Url = meetingDetailDto.meetingUrl,
                        Pin = meetingDetailDto.isPinEnabled ? meetingDetailDto.pin : string.Empty,
                        Topic = meetingDetailDto.topic,
                        StartTime = CommonUtility.GetCopyInvitationTime(meetingDetailDto.startTime),
                        MeetingId = meetingDetailDto.dorrivoId ?? meetingDetailDto.extension,
                        EndTime = CommonUtility.GetCopyInvitationTime(meetingDetailDto.endTime),
                        AddToJmtUrl = meetingDetailDto.addToJmtUrl,
                        LegacyConnectDetail = Context.MainRoomLegacyConnect,
                        CallDuration = callDuration,
                        HostName = meetingDetailDto?.hostInfo?.FullName,
                        DownloadIcsUrl = CommonUtility.GetDownloadIcsUrl(meetingDetailDto.dorrivoId, meetingDetailDto.pin)
                    };

                    _mailContent = ServiceUtility.GetMailBody(mailBody);
                }
            }
            else
            {
                // With no scheduled match, EmailContent may refresh the share link first. It
                // returns an empty string on error or when RoomDetails is missing.
                _mailContent = await EmailContent(GAConstants.GA_Meetings, GAConstants.GA_InvitationClicked);
            }
            try
            {
                Clipboard.SetText(_mailContent);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(CopyInvitationToClipboard));
                return;
            }
            IsCopiedUrlPopupOpenForInvitation = true;
            CopiedMessage = Resources.strCopied;
        }

        /// <summary>
        /// Refreshes the share link when IsShareLinkEmptyOrRefreshRequired says so, then builds the
        /// invitation text. It returns string.Empty with no event when RoomDetails is null, and
        /// string.Empty with a failure event and a log entry when any step throws.
        /// </summary>
        private async Task<string> EmailContent(string eventCategory, string eventAction)
        {
            var mailtext = string.Empty;

            try
            {
                if(IsShareLinkEmptyOrRefreshRequired())
                {
                    await GAUtility.GetShareUrlAndPinMethod(eventCategory, eventAction);
                }

                if (Context.RoomDetails == null) return mailtext;

                // StartTime is the current local time in day-month-year, 24-hour form. IsPmi is
                // true for unscheduled meetings, and EndTime is included only when ConfModel has a
                // non-blank end time.
                var mailBody = new MailBody
                {
                    Url = DorriVoConstant.ShareLink,
                    Pin = Sharelinkitem.PIN,
                    Topic = RoomTitle,
                    StartTime = DateTime.Now.ToLocalTime().ToString("dd-MM-yyyy HH:mm:ss"),
                    MeetingId = MainRoomMeetingID.Replace(" ", string.Empty) ?? Context.RoomDetails.extension,
                    IsPmi = !Context.ConfModel.IsScheduledMeeting,
                    EndTime = !string.IsNullOrWhiteSpace(Context.ConfModel.EndTime) ? EndTime : null,
                    LegacyConnectDetail = Context.MainRoomLegacyConnect,
                    HostName = Context.ConfModel.HostName
                };

                mailtext = ServiceUtility.GetMailBody(mailBody);

                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_InsideCallCopyInvitation, GetGASuccessLable);

            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_InsideCallCopyInvitation, GetGAFailureLable);
                Logger.Instance.Error(_entityIdentification, ex, nameof(EmailContent));
            }
            return mailtext;
        }

        /// <summary>
        /// Same test as CheckUrlAndPin without the network state. It returns true when no link is
        /// cached, or for a caller with multi-device support outside a breakout room; a null
        /// AppConfig counts as no support.
        /// </summary>
        private bool IsShareLinkEmptyOrRefreshRequired()
        {
            if (string.IsNullOrEmpty(DorriVoConstant.ShareLink) ||
               (this.Context.IsCaller && (GlobalInstance.AppConfig?.multiDeviceCallSupport ?? false) && !Context.IsUserInBreakout))
                return true;

            return false;
        }
    }
}
