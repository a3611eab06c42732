/*
 * Drives the pre-join screen, where a user joins a meeting by link or by meeting ID and PIN,
 * starts a personal-room or one-time meeting, or starts or joins a meeting picked from the
 * calendar. StartMeeting messages reset the screen through Reset and ResetJoinMeeting, which
 * choose one of those three modes. InitilizeCamera and UpdateVideoState drive the camera preview
 * in WebCamPreview through TaltalixCallWrapper. A join runs JoinMeeting, HandleJoiningError and
 * JoinCall in turn, and its outcome comes back on the UI dispatcher through the
 * OnJoinRequestCompleted event, whose handler clears InProgress and LoaderVisibility and detaches
 * itself. Those two flags are the shared busy state that CanExecuteCommand reads to block repeated
 * join and new-meeting clicks, while RegisterNotifications and UnregisterNotifications attach and
 * detach device, preview and settings handlers as the preview panel loads and unloads.
 */
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using NORVITRO.Utilities;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Enums;
using DorriVo.MediaEngine;
using DorriVo.MediaEngine.Conference;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using GalaSoft.MvvmLight.Command;
using System.Web;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using AutoMapper;
using DorriVo.Entities.Ui.Login;

namespace NORVITRO.ViewModels
{
    /// <summary>
    /// Most properties are plain bindable fields that store the value and raise PropertyChanged
    /// under their own name. The ones that also raise other names or recompute IsChanged are the
    /// ones other members depend on, and they are commented where they do so.
    /// </summary>
    public class JoinMeetingViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised by JoinCall with the join result, the room key, whether the link was a URL, the
        /// stripped extension and the time the join began. JoinMeeting attaches its own handler
        /// just before each JoinCall, and that handler removes itself once it has run.
        /// </summary>
        public event JoinRequestCompleted OnJoinRequestCompleted;

        private readonly IConferenceService _conferenceService;
        private readonly IHistoryService _historyService;
        /// <summary>
        /// WinForms panel whose native Handle and size are passed to TaltalixCallWrapper for the
        /// camera preview. It stays null until WebCamPreviewLoadedMethod stores it;
        /// UpdateVideoState checks for it, while the join, home and transfer paths read its Handle
        /// directly.
        /// </summary>
        public Panel WebCamPreview { get; set; }
        /// <summary>
        /// Guard that lets the constructor and every panel load call RegisterNotifications without
        /// attaching the same handlers twice; UnregisterNotifications clears it.
        /// </summary>
        private bool _registeredMessageEvents;
        private string displayName;
        private readonly IEnvironmentSwitchModel _environmentSwitchModel;
        private readonly IJoinMeetingModel _joinMeetingModel;
        /// <summary>
        /// Set when the user picks an entry from the recent-calls panel in SelectedItemMethod and
        /// cleared by Reset; it is passed on to the add-or-transfer screen.
        /// </summary>
        private bool _isJoinActiveCall;
        private bool joinMeetingLoader = false;
        /// <summary>
        /// Set by Reset when the screen was opened from a deep link; the analytics helpers then
        /// report the deep-link label instead of the URL or ID-and-PIN label.
        /// </summary>
        private bool _isDeepLinking;
        private readonly IServiceUtility _serviceUtility;
        /// <summary>
        /// Remembers the video state last chosen with TurnOffMyVideoMethod, so
        /// BackFromSettingsMessage can restore it after the settings pages have switched the
        /// preview off. UnregisterNotifications resets it to false.
        /// </summary>
        private bool _isVideoToggledOn;


        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
                RaisePropertyChanged("DisplayName");
                // Only Link and DisplayName count here. The Pin setter and ValidateLink write the
                // same flag under their own conditions, so IsChanged reflects whichever of these
                // setters ran last.
                IsChanged = !string.IsNullOrWhiteSpace(Link) && !string.IsNullOrWhiteSpace(DisplayName);
            }
        }

        private string companyName = string.Empty;
        public string CompanyName
        {
            get { return companyName; }
            set
            {
                companyName = value;
                RaisePropertyChanged("CompanyName");
            }
        }
        public bool JoinMeetingLoader
        {
            get
            {
                return joinMeetingLoader;
            }
            set
            {
                joinMeetingLoader = value;
                RaisePropertyChanged("JoinMeetingLoader");
            }
        }

        private string topRowHeight = "35";
        public string TopRowHeight
        {
            get
            {
                return topRowHeight;
            }
            set
            {
                topRowHeight = value;
                RaisePropertyChanged("TopRowHeight");
            }
        }

        private string rememberMeHeight = "38";
        public string RememberMeHeight
        {
            get
            {
                return rememberMeHeight;
            }
            set
            {
                rememberMeHeight = value;
                RaisePropertyChanged("RememberMeHeight");
                // IsRememberNameToggleVisible is computed from this value, so it is raised here as
                // well.
                RaisePropertyChanged("IsRememberNameToggleVisible");
            }
        }

        private bool isPwdInfoPopupOpen;
        public bool IsPwdInfoPopupOpen
        {
            get { return isPwdInfoPopupOpen; }
            set
            {
                isPwdInfoPopupOpen = value;
                RaisePropertyChanged("IsPwdInfoPopupOpen");
            }
        }

        private string errorMeetingID;
        public string ErrorMeetingID
        {
            get
            {
                return errorMeetingID;
            }
            set
            {
                errorMeetingID = value;
                RaisePropertyChanged("ErrorMeetingID");
            }
        }

        private bool errorMeetingIDVisible;
        public bool ErrorMeetingIDVisible
        {
            get { return errorMeetingIDVisible; }
            set
            {
                errorMeetingIDVisible = value;
                RaisePropertyChanged("ErrorMeetingIDVisible");
            }

        }

        private string errorPasswordID;
        public string ErrorPasswordID
        {
            get
            {
                return errorPasswordID;
            }
            set
            {
                errorPasswordID = value;
                RaisePropertyChanged("ErrorPasswordID");
            }
        }

        private bool isErrorVisible;
        public bool IsErrorVisible
        {
            get { return isErrorVisible; }
            set
            {
                isErrorVisible = value;
                RaisePropertyChanged("IsErrorVisible");
            }
        }

        private string errorMessageText;
        public string ErrorMessageText
        {
            get
            {
                return errorMessageText;
            }
            set
            {
                errorMessageText = value;
                RaisePropertyChanged("ErrorMessageText");
            }
        }

        private bool errorPasswordVisible;
        public bool ErrorPasswordVisible
        {
            get { return errorPasswordVisible; }
            set
            {
                errorPasswordVisible = value;
                RaisePropertyChanged("ErrorPasswordVisible");
            }

        }

        private bool isGuestUser;
        public bool IsGuestUser
        {
            get { return isGuestUser; }
            set
            {
                isGuestUser = value;
                RaisePropertyChanged("IsGuestUser");
            }
        }

        public bool IsRememberNameToggleVisible
        {
            get
            {
                // True only for the exact string "38"; any other height hides the remember-name
                // toggle.
                return RememberMeHeight == "38";
            }
        }

        private bool isChanged;
        public bool IsChanged
        {
            get { return isChanged; }
            set
            {
                isChanged = value;
                RaisePropertyChanged("IsChanged");
            }
        }

        private bool rememberName;
        public bool RememberName
        {
            get
            {
                return rememberName;
            }
            set
            {
                rememberName = value;
                RaisePropertyChanged("RememberName");
            }
        }

        private string link;
        public string Link
        {
            get
            {
                return link;
            }
            set
            {
                // The backing field is written first because SetPin and ValidateLink read it.
                // ValidateLink may then rewrite it by turning %26 into &, and that rewrite raises
                // no second Link notification.
                link = value;
                // SetPin writes the backing field directly, so the Pin setter's IsChanged
                // calculation and change notification do not run here. ValidateLink below
                // recalculates IsChanged instead.
                if (!string.IsNullOrEmpty(value) && Link.Contains(Constants.PinQueryName))
                {
                    SetPin();
                }

                RaisePropertyChanged("Link");

                // Recomputes PasswordVisibility and IsChanged from the new link; an empty link
                // also clears Pin.
                ValidateLink();

                // The recent-calls search runs only for a signed-in, non-guest user.
                // SetSearchMeeting runs on the thread pool and is not awaited; it moves its
                // collection updates back onto the dispatcher itself.
                if (!string.IsNullOrWhiteSpace(Link) && !IsGuestUser && GlobalVariables.Instance.UserProfile != null)
                {
                    IsNormalSearchmode = false;
                    Task.Run(() =>
                    {
                        return SetSearchMeeting();
                    });
                }
            }
        }

        private bool isSearchCloseVisible;
        public bool IsSearchCloseVisible
        {
            get
            {
                return isSearchCloseVisible;
            }
            set
            {
                isSearchCloseVisible = value;
                RaisePropertyChanged("IsSearchCloseVisible");
            }
        }

        /// <summary>
        /// Starts true; the Link setter sets it false when a signed-in user's search starts.
        /// </summary>
        private bool isNormalSearchmode = true;
        public bool IsNormalSearchmode
        {
            get
            {
                return isNormalSearchmode;
            }
            set
            {
                isNormalSearchmode = value;
                RaisePropertyChanged("IsNormalSearchmode");
            }
        }

        private string pin;
        public string Pin
        {
            get
            {
                return pin;
            }
            set
            {
                pin = value;
                RaisePropertyChanged("Pin");
                // Besides Link, Pin and DisplayName being non-blank, the PIN must be longer than
                // four characters: "1234" leaves IsChanged false, while "12345" can set it true.
                IsChanged = !string.IsNullOrWhiteSpace(Link) && !string.IsNullOrWhiteSpace(Pin) && !string.IsNullOrWhiteSpace(DisplayName) && Pin.Length > 4;
            }
        }

        private bool pinEnabled;
        public bool PinEnabled
        {
            get
            {
                return pinEnabled;
            }
            set
            {
                pinEnabled = value;
                RaisePropertyChanged("PinEnabled");
            }
        }

        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        private bool isTurnOffMicroPhone;
        public bool IsTurnOffMicroPhone
        {
            get { return isTurnOffMicroPhone; }
            set
            {
                isTurnOffMicroPhone = value;
                RaisePropertyChanged("IsTurnOffMicroPhone");
            }
        }

        private bool isBackHome;
        public bool IsBackHome
        {
            get { return isBackHome; }
            set
            {
                isBackHome = value;
                RaisePropertyChanged("IsBackHome");
            }
        }

        private bool isVideoOn;
        public bool IsVideoOn
        {
            get { return isVideoOn; }
            set
            {
                isVideoOn = value;
                RaisePropertyChanged("IsVideoOn");
            }
        }

        private bool _isUserProfilePopupVisible;
        public bool IsUserProfilePopupVisible
        {
            get
            {
                return _isUserProfilePopupVisible;
            }
            set
            {
                _isUserProfilePopupVisible = value;
                RaisePropertyChanged("IsUserProfilePopupVisible");
            }
        }

        public string PageHeading
        {
            get
            {
                // EnterPinHeading is shown whenever the join page is hidden; otherwise the heading
                // depends on sign-in and on webinar creation through SetPageHeaderIfProfileNull.
                return !IsJoinPageVisible ? DorriVo.Common.Properties.Resources.EnterPinHeading : SetPageHeaderIfProfileNull();
            }
        }

        public string PageHeadingWaterMark
        {
            get
            {
                // Guests get the plain join watermark. Signed-in users get the webinar variant
                // when CreateWebinar reports true.
                return GlobalVariables.Instance.UserProfile != null ? GetPageHeadingWaterMarkWithWebinar() : DorriVo.Common.Properties.Resources.JoinMeetingWaterMark;
            }
        }

        private bool isJoinPageVisible = true;
        public bool IsJoinPageVisible
        {
            get { return isJoinPageVisible; }
            set
            {
                isJoinPageVisible = value;
                RaisePropertyChanged("IsJoinPageVisible");
                // PageHeading and PageHeadingWaterMark are computed from this flag, so they are
                // raised again for their bindings.
                RaisePropertyChanged("PageHeading");
                RaisePropertyChanged("PageHeadingWaterMark");
            }
        }

        private bool isEnterPinPageVisible;
        public bool IsEnterPinPageVisible
        {
            get { return isEnterPinPageVisible; }
            set
            {
                isEnterPinPageVisible = value;
                RaisePropertyChanged("IsEnterPinPageVisible");
            }
        }

        private bool isShowPopUp;
        /// <summary>
        /// Paired with MessageText: the error paths set the text and set this flag true to show it.
        /// </summary>
        public bool IsShowPopUp
        {
            get { return isShowPopUp; }
            set
            {
                isShowPopUp = value;
                RaisePropertyChanged("IsShowPopUp");
            }
        }

        /// <summary>
        /// Computed on each read as the negation of IsVisible; it has no backing field.
        /// </summary>
        public bool BackToHome { get { return !this.IsVisible; } }



        private string captchaText;
        public string CaptchaText
        {
            get
            {
                return captchaText;
            }
            set
            {
                captchaText = value;
                RaisePropertyChanged("CaptchaText");
            }
        }

        private string messageText;
        public string MessageText
        {
            get
            {
                return messageText;
            }
            set
            {
                messageText = value;
                RaisePropertyChanged("MessageText");
            }
        }

        /// <summary>
        /// Calendar meeting id, copied from StartMeeting._id by ResetJoinMeeting and sent by
        /// JoinMeetingviaCalendar.
        /// </summary>
        private string id;
        public string Id
        {
            get { return id; }
            set
            {
                id = value;
                RaisePropertyChanged("Id");
            }
        }

        private string captureTextVerification;
        public string CaptureTextVerification
        {
            get
            {
                return captureTextVerification;
            }
            set
            {
                captureTextVerification = value;
                RaisePropertyChanged("CaptureTextVerification");
                // A captcha answer sets IsChanged from the answer alone, replacing any value
                // computed from the link, PIN or name. CaptchaRefreshMethod clears the answer and
                // so clears the flag.
                IsChanged = !string.IsNullOrWhiteSpace(CaptureTextVerification);
            }
        }

        private string emptySearchText;
        public string EmptySearchText
        {
            get
            {
                return emptySearchText;
            }
            set
            {
                emptySearchText = value;
                RaisePropertyChanged("EmptySearchText");
            }
        }

        public string JoinMeetingGridHeight
        {
            get
            {
                // Returns one of two fixed height strings, chosen only by IsCaptchaVisible; the
                // IsCaptchaVisible setter raises this property again.
                return !IsCaptchaVisible ? "431" : "554";
            }
        }

        private bool isCaptchaVisible;
        public bool IsCaptchaVisible
        {
            get { return isCaptchaVisible; }
            set
            {
                isCaptchaVisible = value;
                RaisePropertyChanged("IsCaptchaVisible");
                RaisePropertyChanged("JoinMeetingGridHeight");
            }
        }

        private ImageSource captchaImageSource;
        public ImageSource CaptchaImageSource
        {
            get
            {
                return captchaImageSource;
            }
            set
            {
                captchaImageSource = value;
                RaisePropertyChanged("CaptchaImageSource");
            }
        }

        //Active calls list details
        private ObservableCollection<BindableMeetingDto> activeCallsDetails;
        /// <summary>
        /// SetSearchMeeting replaces this with a new collection on every search instead of clearing
        /// it, so bindings see a property change. It is filled from the first five call-history
        /// entries.
        /// </summary>
        public ObservableCollection<BindableMeetingDto> ActiveCallsDetails
        {
            get
            {
                return activeCallsDetails;
            }
            set
            {
                activeCallsDetails = value;
                RaisePropertyChanged("ActiveCallsDetails");
            }
        }

        /// <summary>
        /// The meeting chosen in the recent-calls panel or passed in StartMeeting; it is forwarded
        /// to the add-or-transfer screen.
        /// </summary>
        public BindableMeetingDto SelectedMeetingItem { get; set; }
        /// <summary>
        /// Raw call-history entries that SetSearchMeeting converts into ActiveCallsDetails.
        /// </summary>
        public ObservableCollection<CallHistoryModel> AvailableCallsDetails { get; set; }

        /// <summary>
        /// Each read builds a new RelayCommand; SelectedItemMethod receives the clicked
        /// BindableMeetingDto as the command parameter.
        /// </summary>
        public ICommand SelectedItemCommand
        {
            get
            {
                return new RelayCommand<BindableMeetingDto>(SelectedItemMethod);
            }
        }

        public ICommand JoinMeetingviaCalendarCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    JoinMeetingviaCalendar();
                });
            }
        }

        public ICommand BackToPreLoginCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    BackToPreLogin();
                });
            }
        }

        private bool _isEnvironmentSwitchEnabled;
        public bool IsEnvironmentSwitchEnabled
        {
            get
            {
                return _isEnvironmentSwitchEnabled;
            }

            set
            {
                _isEnvironmentSwitchEnabled = value;
                RaisePropertyChanged("IsEnvironmentSwitchEnabled");
            }
        }

        private string personalMeetingId;
        public string PersonalMeetingId
        {
            get
            {
                return personalMeetingId;
            }
            set
            {
                personalMeetingId = value;
                RaisePropertyChanged("PersonalMeetingId");
            }
        }


        private bool newMeetingVisibility;
        public bool NewMeetingVisibility
        {
            get
            {
                return newMeetingVisibility;
            }
            set
            {
                newMeetingVisibility = value;
                RaisePropertyChanged("NewMeetingVisibility");
            }
        }

        private bool startMeetingVisibility;
        public bool StartMeetingVisibility
        {
            get
            {
                return startMeetingVisibility;
            }
            set
            {
                startMeetingVisibility = value;
                RaisePropertyChanged("StartMeetingVisibility");
            }
        }

        private string startMeetingLabel;
        public string StartMeetingLabel
        {
            get
            {
                return startMeetingLabel;
            }
            set
            {
                startMeetingLabel = value;
                RaisePropertyChanged("StartMeetingLabel");
            }
        }

        private bool isParticipant;
        public bool IsParticipant
        {
            get { return isParticipant; }
            set
            {
                isParticipant = value;
                RaisePropertyChanged("IsParticipant");
            }
        }

        private string meetingName;
        public string MeetingName
        {
            get
            {
                return meetingName;
            }
            set
            {
                meetingName = value;
                RaisePropertyChanged("MeetingName");
            }
        }

        private bool joinMeetingVisibility;
        public bool JoinMeetingVisibility
        {
            get
            {
                return joinMeetingVisibility;
            }
            set
            {
                joinMeetingVisibility = value;
                RaisePropertyChanged("JoinMeetingVisibility");
            }
        }

        /// <summary>
        /// Backing field for IsPersonnelRoom, declared away from its property. It starts true, so
        /// the personal room is selected until ResetJoinMeeting or IsPersonnelRoomSelected changes
        /// it.
        /// </summary>
        private bool isPersonnelRoom = true;
        private bool personalMeetingIdVisibility = true;
        public bool PersonalMeetingIdVisibility
        {
            get
            {
                return personalMeetingIdVisibility;
            }
            set
            {
                personalMeetingIdVisibility = value;
                RaisePropertyChanged("PersonalMeetingIdVisibility");
            }
        }

        private bool passwordVisibility;
        public bool PasswordVisibility
        {
            get
            {
                return passwordVisibility;
            }
            set
            {
                passwordVisibility = value;
                RaisePropertyChanged("PasswordVisibility");
            }
        }

        private bool imageProgressVisibility;
        public bool ImageProgressVisibility
        {
            get
            {
                return imageProgressVisibility;
            }
            set
            {
                imageProgressVisibility = value;
                RaisePropertyChanged("ImageProgressVisibility");
            }
        }

        /// <summary>
        /// PMIEnabled and DynamicEnabled both start true; ResetJoinMeeting sets PMIEnabled false
        /// and DynamicEnabled true for a new meeting.
        /// </summary>
        private bool pmiEnabled = true;
        public bool PMIEnabled
        {
            get
            {
                return pmiEnabled;
            }
            set
            {
                pmiEnabled = value;
                RaisePropertyChanged("PMIEnabled");
            }
        }

        private bool dynamicEnabled = true;
        public bool DynamicEnabled
        {
            get
            {
                return dynamicEnabled;
            }
            set
            {
                dynamicEnabled = value;
                RaisePropertyChanged("DynamicEnabled");
            }
        }

        /// <summary>
        /// Set true by OnSuccessFullVidyoInitialisation once the connector is ready and the wait
        /// for the preview panel has passed.
        /// </summary>
        private bool vidyoInitialised;
        public bool VidyoInitialised
        {
            get
            {
                return vidyoInitialised;
            }

            set
            {
                vidyoInitialised = value;
                RaisePropertyChanged("VidyoInitialised");
            }
        }

        private bool _isBlockedToRestrictedMeeting;
        public bool IsBlockedToRestrictedMeeting
        {
            get
            {
                return _isBlockedToRestrictedMeeting;
            }
            set
            {
                _isBlockedToRestrictedMeeting = value;
                RaisePropertyChanged("IsBlockedToRestrictedMeeting");
            }
        }
        public bool IsPersonnelRoom
        {
            get
            {
                return isPersonnelRoom;
            }
            set
            {
                isPersonnelRoom = value;
                RaisePropertyChanged("IsPersonnelRoom");
            }

        }

        private bool _isBackgroundEnabled;
        public bool IsBackgroundEnabled
        {
            get
            {
                return _isBackgroundEnabled;
            }
            set
            {
                _isBackgroundEnabled = value;
                RaisePropertyChanged("IsBackgroundEnabled");
            }
        }

        /// <summary>
        /// Set by HandleVideoError on a camera error. It is cleared on an OK code or when
        /// notifications are unregistered.
        /// </summary>
        private bool _isVideoDeviceError;
        public bool IsVideoDeviceError
        {
            get { return _isVideoDeviceError; }
            set
            {
                _isVideoDeviceError = value;
                RaisePropertyChanged("IsVideoDeviceError");
            }
        }

        private bool _displayLastmile;
        public bool DisplayLastmile
        {
            get
            {
                return _displayLastmile;
            }
            set
            {
                _displayLastmile = value;
                RaisePropertyChanged("DisplayLastmile");
            }
        }

        /// <summary>
        /// Shown when a probe result arrives and hidden each time StartLastMileTest runs.
        /// </summary>
        private bool _displayLastmileTestResult;
        public bool DisplayLastmileTestResult
        {
            get
            {
                return _displayLastmileTestResult;
            }

            set
            {
                _displayLastmileTestResult = value;
                RaisePropertyChanged("DisplayLastmileTestResult");
            }
        }

        private string _lastmileQuality;
        public string LastmileQuality
        {
            get
            {
                return _lastmileQuality;
            }

            set
            {
                _lastmileQuality = value;
                RaisePropertyChanged("LastmileQuality");
            }
        }

        /// <summary>
        /// Static, so one instance is shared by every view model of this type; it marks this class
        /// as the source of log entries.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = "JoinMeetingViewModel"
        };

        /// <summary>
        /// Stores the injected services and subscribes to messages before any screen is shown.
        /// pinEnabled is assigned on the field, so no PinEnabled notification is raised here.
        /// </summary>
        public JoinMeetingViewModel(IConferenceService videoHelperService, IHistoryService historyService, IEnvironmentSwitchModel environmentSwitchModel, IJoinMeetingModel joinMeetingModel, IServiceUtility serviceUtility, IDialogService dialogService) : base(dialogService)
        {
            _conferenceService = videoHelperService;
            _historyService = historyService;
            _environmentSwitchModel = environmentSwitchModel;
            _joinMeetingModel = joinMeetingModel;
            _serviceUtility = serviceUtility;
            // Remember-name starts switched on only when a guest name was saved earlier.
            this.RememberName = !string.IsNullOrWhiteSpace(GlobalInstance.GuestName);
            pinEnabled = false;
            // IsVisible is true when there is no signed-in profile or its FullName is blank.
            this.IsVisible = string.IsNullOrWhiteSpace(GlobalInstance.UserProfile?.FullName);
            // StartMeeting messages open and reset the screen. The other registrations handle
            // restricted-meeting prompts, custom dialogs, the add-or-transfer screen and returns
            // to the pre-login screen.
            MessengerInstance.Register<StartMeeting>(this, StartJoinMeeting);
            MessengerInstance.Register<UnSignedInRestrictedMeetingMessage>(this, OnUnSignedInRestrictedMeetingMessage);
            MessengerInstance.Register<CustomDialogBoxModel>(this, OpenCustomDialogBox);
            MessengerInstance.Register<AddOrTransferCallToDeviceModel>(this, OpenAddTransferCallToDeviceViewMethod);
            MessengerInstance.Register<PreLoginModel>(this, ResetToGuestLogin);
            RegisterNotifications();
            // The connectivity result is not used here.
            IsConnectedToInternet(true);
            // Builds the environment context menu and ticks the current environment.
            UpdateEnvironment();
        }

        public ICommand JoinMeetingCommand
        {
            get
            {
                // A new RelayCommand is created on each read. CanExecuteCommand disables it while
                // a join or the loader is active, and JoinMeeting catches and reports its own
                // exceptions.
                return new RelayCommand(async () => await JoinMeeting(), CanExecuteCommand);
            }
        }

        public ICommand SignInCommand
        {
            get
            {
                return new RelayCommand(async () => await SignIn());
            }
        }

        public ICommand RememberNameCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    RememberName = !RememberName;
                });
            }
        }

        public ICommand SaveNameCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await SaveNameMethod();
                });
            }
        }

        public ICommand EnableLastMileTest
        {
            get
            {
                // Both probe commands go through StartLastMileTest, which stops any running probe
                // before anything else.
                return new RelayCommand(() => StartLastMileTest(true));
            }
        }

        public ICommand DisableLastMileTest
        {
            get
            {
                return new RelayCommand(() => StartLastMileTest(false));
            }
        }

        public ICommand ViewBackgroundSettingsCommand
        {
            get
            {
                return new RelayCommand(() => ViewBackgroundSettingsMethod());
            }
        }

        public ICommand WebCamPreviewLoadedCommand { get; set; }

        public ICommand IsPersonnelRoomComamnd
        {
            get
            {
                return new RelayCommand(() => IsPersonnelRoomSelected(true));
            }
        }

        public ICommand IsNewMeetingComamnd
        {
            get
            {
                return new RelayCommand(() => IsPersonnelRoomSelected(false));
            }
        }

        public ICommand ShowHomePageCommand
        {
            get
            {
                return new RelayCommand(() => ShowHomePage());
            }

        }

        public ICommand BackToHomeCommand
        {
            get
            {
                return new RelayCommand(() => BackToHomeMethod());
            }
        }

        public ICommand CaptchaRefreshCommand
        {
            get
            {
                return new RelayCommand(async () => await CaptchaRefreshMethod());
            }
        }

        public ICommand TurnOffMyMicroPhone
        {
            get
            {
                // Only flips the flag; the microphone state is applied later through the join and
                // new-meeting requests.
                return new RelayCommand(() => IsTurnOffMicroPhone = !IsTurnOffMicroPhone);
            }
        }

        public ICommand TurnOffMyVideo
        {
            get
            {
                return new RelayCommand(() => TurnOffMyVideoMethod());
            }
        }

        public ICommand NewMeetingCommand
        {
            get
            {
                // Uses the same CanExecuteCommand as the join command, so each of the two is
                // blocked while the other is running.
                return new RelayCommand(async () => await NewMeeting(), CanExecuteCommand);
            }
        }

        public ICommand ShareMeetingCommand
        {
            get
            {
                return new RelayCommand(() => ShareMeetingMethod());
            }
        }

        public ICommand ViewSettingsCommand
        {
            get
            {
                return new RelayCommand(() => ViewSettingsMethod());
            }
        }

        /// <summary>
        /// Guests get the plain join header; signed-in users get the webinar variant through
        /// GetPageHeaderWithWebinar.
        /// </summary>
        private string SetPageHeaderIfProfileNull()
        {
            return GlobalVariables.Instance.UserProfile != null ? GetPageHeaderWithWebinar() : DorriVo.Common.Properties.Resources.JoinMeetingHeaderLabel;
        }

        private string GetPageHeaderWithWebinar()
        {
            // A null GlobalVariables.Instance counts as false through ?? false and gives the plain
            // header label.
            return ((GlobalVariables.Instance?.CreateWebinar() ?? false) ? DorriVo.Common.Properties.Resources.JoinMeetingWebinarLabel : DorriVo.Common.Properties.Resources.JoinMeetingHeaderLabel);
        }

        private string GetPageHeadingWaterMarkWithWebinar()
        {
            return ((GlobalVariables.Instance?.CreateWebinar() ?? false) ? DorriVo.Common.Properties.Resources.JoinMeetingWebinarWaterMark : DorriVo.Common.Properties.Resources.JoinMeetingWaterMark);
        }

        /// <summary>
        /// Turns the preview off. A HidePreview message can also ask for the microphone flag to be
        /// reset; JoinMeetingviaCalendar calls this with no argument and leaves the microphone as
        /// it is.
        /// </summary>
        private void StopCamera(HidePreview hidePreview = null)
        {
            try
            {
                IsVideoOn = false;
                UpdateVideoState();
                // micMuteForPexip set to true clears IsTurnOffMicroPhone; false or a null message
                // leaves it unchanged.
                if (hidePreview?.micMuteForPexip == true)
                {
                    IsTurnOffMicroPhone = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "StopCamera");
            }
        }

        /// <summary>
        /// HttpUtility.ParseQueryString splits the whole Link on &amp; and =. In a full URL,
        /// everything before the first = becomes part of the first key, so the PIN is found only in
        /// a pair that follows an &amp;. A missing or empty value keeps the previous PIN.
        /// </summary>
        private void SetPin()
        {
            var pin = HttpUtility.ParseQueryString(Link).Get(Constants.PinQueryName);
            if (!string.IsNullOrEmpty(pin))
            {
                this.pin = pin;
            }
        }

        /// <summary>
        /// Decides from the link whether a separate PIN is needed and whether the join can proceed.
        /// </summary>
        private void ValidateLink()
        {
            // A blank link hides the PIN box and clears Pin. The Pin setter then also computes
            // IsChanged as false, because Link is blank.
            if (string.IsNullOrWhiteSpace(link))
            {
                this.PasswordVisibility = false;
                this.IsChanged = false;
                this.Pin = string.Empty;
                return;
            }
            // Decodes an encoded & in place on the backing field, so later reads of Link see the
            // decoded text without a change notification.
            link = link.Replace("%26", "&");

            //validate url
            var isUrl = Uri.TryCreate(link, UriKind.Absolute, out Uri validatedUri) && (validatedUri.Scheme == Uri.UriSchemeHttp || validatedUri.Scheme == Uri.UriSchemeHttps);

            this.PasswordVisibility = !isUrl;
            if (isUrl)
            {
                this.IsChanged = !string.IsNullOrWhiteSpace(DisplayName);
            }
            else
            {
                this.IsChanged = !string.IsNullOrWhiteSpace(Link) && !string.IsNullOrWhiteSpace(Pin) && !string.IsNullOrWhiteSpace(DisplayName);
            }
        }

        /// <summary>
        /// Gate for the join and new-meeting commands. Both are refused while InProgress or
        /// LoaderVisibility is set, and each refusal is logged.
        /// </summary>
        protected override bool CanExecuteCommand()
        {
            if (InProgress || LoaderVisibility)
            {
                Logger.Instance.Info(_entityIdentification, $"Returning here since either flag is true InProgress - {InProgress}, LoaderVisibility - {LoaderVisibility}", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Joins from the link form: it checks connectivity and any meeting already running, asks
        /// the model for room details, stops at HandleJoiningError on a refusal, then hands over to
        /// JoinCall, whose result arrives later through OnJoinRequestCompleted. finally clears
        /// LoaderVisibility once JoinCall returns, but on success InProgress stays set until the
        /// completion handler clears it.
        /// </summary>
        private async Task JoinMeeting()
        {
            try
            {
                if (!IsConnectedToInternet(true))
                {
                    return;
                }

                // Stops any network probe first. This also clears LoaderVisibility before it is
                // set again below.
                StartLastMileTest(false);

                if (IsMeetingInProgress())
                {
                    return;
                }

                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinLabel, GAConstants.GA_Success);


                // Both busy flags make CanExecuteCommand refuse a second click while this join
                // runs.
                InProgress = true;
                LoaderVisibility = true;
                Logger.Instance.Info(_entityIdentification, "Join meeting initiated: " + link, true);

                // Start time for the join-duration timing that the completion handler reports.
                var hitTime = DateTime.Now;

                // roomKey stays empty and is passed unchanged through JoinCall into
                // ScheduledMeetingParams and the completion event.
                string roomKey = string.Empty;

                var _tempExtension = this.link;
                // The link without spaces and hyphens, e.g. "123-456 789" becomes "123456789";
                // JoinCall uses it when choosing DorrivoId.
                _tempExtension = _tempExtension.Replace(" ", "").Replace("-", "").Trim();

                // Decodes %26 again before the URL test below, matching ValidateLink.
                link = link.Replace("%26", "&");

                bool isUrl = Uri.TryCreate(link, UriKind.Absolute, out Uri validatedUri) && (validatedUri.Scheme == Uri.UriSchemeHttp || validatedUri.Scheme == Uri.UriSchemeHttps);
                TaltalixCallWrapper.GetInstance().HideView(WebCamPreview.Handle, false);

                // audio and video carry IsTurnOffMicroPhone and IsVideoOn unchanged, and the
                // captcha answer goes along when a captcha is shown.
                var roomDetails = new RequestRoomDetails
                {
                    link = this.Link,
                    displayName = this.displayName,
                    pin = this.Pin,
                    audio = this.IsTurnOffMicroPhone,
                    video = this.IsVideoOn,
                    isCaptchaVisible = this.IsCaptchaVisible,
                    captureText = this.CaptureTextVerification
                };

                // The remember-name choice is saved before the request, so it is stored whether or
                // not the join succeeds.
                await SaveNameMethod();
                // JoinCall later reads the model's RoomDetailsResponse for the room PIN and ID.
                var responseDTO = await _joinMeetingModel.GetRoomDetails(roomDetails);

                // A null or error response has already cleared the busy flags inside
                // HandleJoiningError.
                if (!HandleJoiningError(responseDTO))
                {
                    _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinLabel, GAConstants.GA_Failure);
                    return;
                }

                // Attached just before JoinCall so the Invoke inside it reaches this handler; the
                // handler detaches itself after it runs.
                OnJoinRequestCompleted += JoinMeetingViewModel_OnJoinRequestCompleted;
                await JoinCall(roomKey, isUrl, _tempExtension, hitTime);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinClicked, ex, uri: null);
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinLabel, GAConstants.GA_Failure);
                CommonUtility.TrackError(ex);
                // Only InProgress is reset here, because finally clears LoaderVisibility.
                InProgress = false;
                IsShowPopUp = true;
                MessageText = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Records a join error under the signed-in or the guest category, chosen by isGuestUser.
        /// </summary>
        private void TrackGAEventForJoinFailure()
        {
            if (!isGuestUser)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_MeetingJoinError, GAConstants.GA_Success);
                return;
            }
            _serviceUtility.TrackGAEvent(GAConstants.GA_JoinGuest, GAConstants.GA_JoinGuestMeetingError, GAConstants.GA_Success);
        }

        /// <summary>
        /// Moves to the UI dispatcher before touching bindable state. A failure shows the general
        /// error popup. A success logs the entry events and the time since hitTime, e.g. a join
        /// started at 10:00:00 and finished at 10:00:07 reports 7 seconds. finally clears both busy
        /// flags and unsubscribes, so the next join attaches a fresh handler.
        /// </summary>
        private void JoinMeetingViewModel_OnJoinRequestCompleted(bool success, string roomKey, bool isUrl, string _tempExtension, DateTime hitTime)
        {
            App.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (!success)
                    {
                        LogGoogleAnalytics(isUrl, GAConstants.GA_Failure);
                        IsShowPopUp = true;
                        MessageText = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
                        return;
                    }

                    LogGoogleAnalytics(isUrl, GAConstants.GA_Success);

                    _serviceUtility.TrackGATiming(GAConstants.GA_JoinGuest, GAConstants.GA_JoinClicked, DateTime.Now - hitTime);
                }
                finally
                {
                    this.InProgress = false;
                    this.LoaderVisibility = false;
                    Logger.Instance.Info(_entityIdentification, string.Format($"LoaderVisibility: {LoaderVisibility}"), false);
                    OnJoinRequestCompleted -= JoinMeetingViewModel_OnJoinRequestCompleted;
                }
            });
        }

        /// <summary>
        /// Guest or signed-in analytics is chosen by whether a profile exists when the join
        /// completes, not by IsGuestUser.
        /// </summary>
        private void LogGoogleAnalytics(bool isUrl, string success)
        {
            if (GlobalInstance.UserProfile == null)
            {
                TrackGAEventForJoinMeetingAsGuest(isUrl, success);
                return;
            }
            TrackGAEventForJoinMeeting(isUrl, success);
        }

        /// <summary>
        /// Sends three events: how the user joined, with a deep link overriding URL versus ID and
        /// PIN; then the video label chosen from IsVideoOn; then the audio label chosen from
        /// IsTurnOffMicroPhone.
        /// </summary>
        private void TrackGAEventForJoinMeetingAsGuest(bool isUrl, string success)
        {
            string action = isUrl ? GAConstants.GA_JoinGuestwithURL : GAConstants.GA_JoinGuestwithIdPassword;
            string label = _isDeepLinking ? GAConstants.GA_JoinAsGuestDeeplinking : action;
            _serviceUtility.TrackGAEvent(GAConstants.GA_JoinGuest, label, success);
            _serviceUtility.TrackGAEvent(GAConstants.GA_JoinGuest, IsVideoOn ? GAConstants.GA_JoinGuestMettingVideoOn : GAConstants.GA_JoinGuestMettingVideoOff, success);
            _serviceUtility.TrackGAEvent(GAConstants.GA_JoinGuest, IsTurnOffMicroPhone ? GAConstants.GA_JoinGuestMettingAudioOn : GAConstants.GA_JoinGuestMettingAudioOff, success);
        }

        /// <summary>
        /// The same three events as the guest version, under the signed-in category; the first one
        /// also carries whether the profile has an image.
        /// </summary>
        private void TrackGAEventForJoinMeeting(bool isUrl, string success)
        {
            string action = isUrl ? GAConstants.GA_JoinwithURL : GAConstants.GA_JoinWithIdPassword;
            string label = _isDeepLinking ? GAConstants.GA_JoinMeetingDeeplinking : action;
            _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, label, success, IsProfileSet());
            _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, IsVideoOn ? GAConstants.GA_JoinMettingVideoOn : GAConstants.GA_JoinMettingVideoOff, success);
            _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, IsTurnOffMicroPhone ? GAConstants.GA_JoinMettingAudioOn : GAConstants.GA_JoinMettingAudioOff, success);
        }

        private bool IsProfileSet()
        {
            // Joins base URL and file path, so either part alone is enough: "x" plus null gives
            // "x" and true, while two nulls give "" and false.
            return (!string.IsNullOrWhiteSpace(GlobalInstance.UserProfile?.imageMeta?.baseurl + GlobalInstance.UserProfile?.imageMeta?.filePath));
        }


        /// <summary>
        /// Queues the join on the dispatcher at Background priority. The delegate is an async
        /// lambda cast to Action, so awaiting BeginInvoke completes when that delegate first
        /// yields, not when JoinScheduledMeeting finishes. The real outcome is reported only
        /// through OnJoinRequestCompleted, with false on any exception inside.
        /// </summary>
        private async Task JoinCall(string roomKey, bool isUrl, string _tempExtension, DateTime hitTime)
        {
            try
            {
                await App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                (Action)(async () =>
                {
                    try
                    {
                        // Video and Audio are the negations of IsVideoOn and IsTurnOffMicroPhone,
                        // and the response's room PIN wins over the typed Pin. DisplayName comes
                        // from DorriVoConstant.DisplayName, which InitilizeCamera sets to the
                        // profile's FullName, not from the typed name. DorrivoId takes
                        // _tempExtension only when the link is a URL and that value is empty;
                        // otherwise it takes the response's dorrivoId.
                        var data = new ScheduledMeetingParams
                        {
                            Response = _joinMeetingModel.RoomDetailsResponse?.Data,
                            DisplayName = DorriVoConstant.DisplayName,
                            Pin = _joinMeetingModel.RoomDetailsResponse?.Data?.roomDetails.roomPin ?? this.Pin,
                            RoomKey = roomKey,
                            Video = !this.IsVideoOn,
                            Audio = !this.IsTurnOffMicroPhone,
                            DorrivoId = isUrl && string.IsNullOrEmpty(_tempExtension) ? _tempExtension : _joinMeetingModel.RoomDetailsResponse?.Data?.roomDetails.dorrivoId,
                            SourcePage = "Home",
                        };

                        var joinMeetingTask = _joinMeetingModel.JoinScheduledMeeting(data);
                        await joinMeetingTask;
                        // The second await on the finished task just yields its bool result.
                        OnJoinRequestCompleted?.Invoke(await joinMeetingTask, roomKey, isUrl, _tempExtension, hitTime);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(_entityIdentification, ex, "JoinCall");
                        OnJoinRequestCompleted?.Invoke(false, roomKey, isUrl, _tempExtension, hitTime);
                    }
                }));
            }
            catch (Exception ex)
            {
                // Catches only failures in queuing the delegate; errors inside the delegate are
                // handled by the inner catch.
                Logger.Instance.Error(_entityIdentification, ex, "JoinCall");
            }
        }

        /// <summary>
        /// Starts sign-in. A connected guest is sent to the pre-login screen after the name is
        /// saved. Otherwise, including an offline guest, a forced-logout LoginDto is sent with the
        /// profile's name, which is null for a guest. A connected signed-in user is then marked
        /// online and the local file saved, and the overlay is closed on every path.
        /// </summary>
        private async Task SignIn()
        {
            // Clearing Pin through its setter also sets IsChanged false.
            Pin = string.Empty;
            if (GlobalInstance.UserProfile == null && IsConnectedToInternet(true))
            {
                await SaveNameMethod();
                var message = new PreLoginModel();
                MessengerInstance.Send<PreLoginModel>(message);
            }
            else
            {
                var loginDto = new LoginDto
                {
                    UserName = GlobalInstance.UserProfile?.FullName,
                    Password = string.Empty,
                    ForceLogout = true,
                    LoginFlow = false,
                    RefreshRequired = false
                };
                var model = ServiceUtility.CreateLoginDTOModel(loginDto);
                MessengerInstance.Send<LoginDto>(model);
            }
            if (GlobalInstance.UserProfile != null && IsConnectedToInternet(true))
            {
                UpdateProfileStatus("online");
                await _serviceUtility.SaveLocalFile(null);
            }
            GlobalInstance.CloseOverlayView(false, true);
        }

        /// <summary>
        /// Sends the same forced-logout LoginDto as the else branch of SignIn, with no connectivity
        /// or profile check.
        /// </summary>
        private void BackToHomeMethod()
        {
            var loginDto = new LoginDto
            {
                UserName = GlobalInstance.UserProfile?.FullName,
                Password = "",
                ForceLogout = true,
                LoginFlow = false,
                RefreshRequired = false
            };
            var model = ServiceUtility.CreateLoginDTOModel(loginDto);
            MessengerInstance.Send<LoginDto>(model);
        }

        /// <summary>
        /// Asks the conference service for a new captcha for the current CaptchaId, with no answer.
        /// The new id and base64 text are stored globally and the answer box cleared, which also
        /// clears IsChanged. The image is rebuilt only when text came back. Null Data leaves
        /// everything unchanged, and a thrown error is only logged.
        /// </summary>
        private async Task CaptchaRefreshMethod()
        {
            try
            {
                var response = await _conferenceService.CaptchaVerifyOrRefresh(GlobalVariables.Instance.CaptchaId, null, false);

                if (response.Data != null)
                {
                    GlobalVariables.Instance.CaptchaId = response.Data.captchaId;
                    GlobalVariables.Instance.CaptchaText = response.Data.captcha;
                    this.CaptureTextVerification = string.Empty;

                    if (!string.IsNullOrWhiteSpace(GlobalInstance.CaptchaText))
                    {
                        _joinMeetingModel.ConvertBase64ToImage(GlobalInstance.CaptchaText);
                        this.CaptchaImageSource = _joinMeetingModel.CaptchaImageSource as ImageSource;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "CaptchaRefreshMethod", ex, uri: null, methodName: "CaptchaRefreshMethod");
            }
        }

        /// <summary>
        /// Saves DisplayName as the guest name only when RememberName is set and stores an empty
        /// name otherwise, then writes the local file. The analytics event is sent as a success on
        /// every call, including the calls from JoinMeeting and SignIn.
        /// </summary>
        private async Task SaveNameMethod()
        {
            GlobalInstance.GuestName = this.RememberName ? this.DisplayName : string.Empty;
            await _serviceUtility.SaveLocalFile(null);
            _serviceUtility.TrackGAEvent(GAConstants.GA_JoinGuest, GAConstants.GA_RememberMeOnGuest, GAConstants.GA_Success);
        }

        /// <summary>
        /// Leaves for the home screen. It hides the preview, stops any probe and clears the
        /// restricted flag before sending HomeModel.
        /// </summary>
        private void ShowHomePage()
        {
            TaltalixCallWrapper.GetInstance().HideView(WebCamPreview.Handle, false);
            this.StartLastMileTest(false);
            this.IsBlockedToRestrictedMeeting = false;
            MessengerInstance.Send<HomeModel>(new HomeModel());
        }

        /// <summary>
        /// Shared by the personal-room and new-meeting commands; the meeting-ID line is shown only
        /// for the personal room.
        /// </summary>
        private void IsPersonnelRoomSelected(bool isPersonnelRoom)
        {
            this.IsPersonnelRoom = isPersonnelRoom;
            this.PersonalMeetingIdVisibility = isPersonnelRoom;
        }

        /// <summary>
        /// Handler for StartMeeting. Reset runs an async delegate through Dispatcher.Invoke, so it
        /// can return while GetAppConfig is still pending. The finally here can therefore clear the
        /// loader before Reset has applied the new mode.
        /// </summary>
        private void StartJoinMeeting(StartMeeting model)
        {
            try
            {
                StartLastMileTest(false);
                LoaderVisibility = true;
                Logger.Instance.Info(_entityIdentification, $"LoaderVisibility: {LoaderVisibility}", false);
                Reset(model);
                BaseGlobalVariables.Instance.CurrentPage = GAConstants.GA_JoinMeetingPage;
                // Camera setup starts after Reset and does not wait for the connector to finish
                // initializing.
                InitilizeCamera();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "StartJoinMeeting");
            }
            finally
            {
                LoaderVisibility = false;
                Logger.Instance.Info(_entityIdentification, $"LoaderVisibility: {LoaderVisibility}", false);
            }
        }

        /// <summary>
        /// A user counts as blocked only when signed in with an id and marked as refused by the
        /// model; anyone else is shown the restricted-meeting overlay.
        /// </summary>
        private void OnUnSignedInRestrictedMeetingMessage(UnSignedInRestrictedMeetingMessage unSignedInRestrictedMeetingMessage)
        {
            var isBlockedToRestrictedMeeting = false;
            if (GlobalInstance.UserProfile != null && !string.IsNullOrEmpty(GlobalInstance.UserProfile._id) && _joinMeetingModel.IsBlockedToRestrictedMeeting)
            {
                isBlockedToRestrictedMeeting = true;
            }
            this.IsBlockedToRestrictedMeeting = isBlockedToRestrictedMeeting;
            this.RaisePropertyChanged("IsBlockedToRestrictedMeeting");
            // A guest is offered to sign in instead.
            if (!isBlockedToRestrictedMeeting)
            {
                OpenOverlayViews(GetView<JoinMeeting.UnSignedInRestrictedMeetingViewModel>());
            }
        }

        /// <summary>
        /// A meeting kept to its organisation (466) only tells so and closes; one that needs
        /// sign-in (465, sent after the pre-login screen is shown, so the dialog opens over it)
        /// offers the sign-in button, and its title bar's X dismisses it.
        /// </summary>
        private void OpenCustomDialogBox(CustomDialogBoxModel customDialogBoxModel)
        {
            // The dialog is set up through the view's DataContext before OpenOverlayViews shows
            // it. The cast expects GetView to return a view bound to CustomDialogViewModel.
            var view = GetView<JoinMeeting.CustomDialogViewModel>();
            var dialog = (JoinMeeting.CustomDialogViewModel)view.DataContext;
            dialog.DialogMessage1 = DorriVo.Common.Properties.Resources.RestrictedMeeting;
            dialog.DialogMessage2 = customDialogBoxModel.OrganizationOnly ? DorriVo.Common.Properties.Resources.OrganizationOnlyMeetingMsg : DorriVo.Common.Properties.Resources.SignInToJoinMeetingMsg;
            dialog.ButtonContent = customDialogBoxModel.OrganizationOnly ? DorriVo.Common.Properties.Resources.strClose : DorriVo.Common.Properties.Resources.strSignIn;
            dialog.IsTitleBarVisible = !customDialogBoxModel.OrganizationOnly;
            OpenOverlayViews(view);
        }

        /// <summary>
        /// Waits one second, once, when the preview panel has not loaded yet. It does not check
        /// again, so the panel may still be null afterwards.
        /// </summary>
        private async Task InitializeCameraInternal()
        {
            if (this.WebCamPreview == null)
            {
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// VidyoInitialised is set after the wait whether or not the panel has appeared.
        /// </summary>
        private async Task OnSuccessFullVidyoInitialisation()
        {
            await InitializeCameraInternal();
            VidyoInitialised = true;
        }

        /// <summary>
        /// Runs on the UI dispatcher. It stores the signed-in name, null for a guest, in
        /// DorriVoConstant.DisplayName for JoinCall. It then either starts the connector and waits
        /// for its onConnectorInitialized event, or finishes straight away when the connector is
        /// already initialized. Because the delegate is async, Invoke returns at its first await.
        /// </summary>
        private void InitilizeCamera()
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    DorriVoConstant.DisplayName = GlobalInstance.UserProfile?.FullName;
                    if (!TaltalixCallWrapper.GetInstance().Initialized)
                    {
                        // The handler is removed in WebCamPreviewUnloadedMethod.
                        TaltalixCallWrapper.GetInstance().onConnectorInitialized += JoinMeetingViewModel_onConnectorInitialized;
                        TaltalixCallWrapper.GetInstance().ConnectorInitialize();
                    }
                    else
                    {
                        await OnSuccessFullVidyoInitialisation();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, "InitilizeCamera");
                }
            }));
        }

        /// <summary>
        /// Event-handler form of OnSuccessFullVidyoInitialisation for the connector's initialized
        /// event.
        /// </summary>
        private async void JoinMeetingViewModel_onConnectorInitialized()
        {
            await OnSuccessFullVidyoInitialisation();
        }

        /// <summary>
        /// Applies IsVideoOn to the preview. On shows the selected camera in the panel at the
        /// panel's current size; off hides the view. It returns without action while the wrapper or
        /// panel is missing, so the preview follows IsVideoOn only from the next call after the
        /// panel loads.
        /// </summary>
        private void UpdateVideoState()
        {
            try
            {
                if (TaltalixCallWrapper.GetInstance() == null || this.WebCamPreview == null)
                {
                    return;
                }

                if (IsVideoOn)
                {
                    TaltalixCallWrapper.GetInstance().ShowPreview(WebCamPreview.Handle, (uint)this.WebCamPreview.Width, (uint)this.WebCamPreview.Height, DeviceManager.GetInstance()?.SelectedCamera);
                }
                else
                {
                    TaltalixCallWrapper.GetInstance().HideView(this.WebCamPreview.Handle, false);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "UpdateVideoState");
            }
        }

        /// <summary>
        /// Applies an AudioVideoPreferences message by copying its microphone flag and
        /// isTurnOffVideo into IsTurnOffMicroPhone and IsVideoOn as they arrive, then refreshing
        /// the preview.
        /// </summary>
        private void ResetPreferences(AudioVideoPreferences model)
        {
            try
            {
                this.IsTurnOffMicroPhone = model.isTurnOffMicroPhone;
                this.IsVideoOn = model.isTurnOffVideo;
                UpdateVideoState();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "ResetPreferences");
            }
        }

        /// <summary>
        /// Called when the preview panel loads; an argument that is not a Panel stores null.
        /// RegisterNotifications re-attaches handlers after an unload has removed them.
        /// </summary>
        public void WebCamPreviewLoadedMethod(object obj)
        {
            this.WebCamPreview = obj as Panel;
            RegisterNotifications();
        }

        /// <summary>
        /// Runs only when a panel was stored. It detaches the connector handler, hides the preview
        /// and unregisters all notifications, which also resets the saved video toggle and the
        /// device-error flag. WebCamPreview keeps pointing at the old panel.
        /// </summary>
        public void WebCamPreviewUnloadedMethod(object obj)
        {
            if (TaltalixCallWrapper.GetInstance() != null && this.WebCamPreview != null)
            {
                TaltalixCallWrapper.GetInstance().onConnectorInitialized -= JoinMeetingViewModel_onConnectorInitialized;
                TaltalixCallWrapper.GetInstance().HideView(WebCamPreview.Handle, false);
                UnregisterNotifications();
            }
        }

        /// <summary>
        /// Records the new state before flipping it: with video off, _isVideoToggledOn becomes
        /// true, IsVideoOn becomes true and the preview starts.
        /// </summary>
        private void TurnOffMyVideoMethod()
        {
            _isVideoToggledOn = !IsVideoOn;
            IsVideoOn = !IsVideoOn;
            UpdateVideoState();
        }

        /// <summary>
        /// Starts a personal-room or one-time meeting. InProgress is set before the checks, and the
        /// early return still passes through finally, which clears both busy flags. Video and audio
        /// are sent as the negations of IsVideoOn and IsTurnOffMicroPhone, and EventStatus reports
        /// success only when NewMeetingMethod completes without throwing.
        /// </summary>
        private async Task NewMeeting()
        {
            try
            {
                this.InProgress = true;

                if (IsMeetingInProgress() || !IsConnectedToInternet(true))
                {
                    return;
                }

                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinLabel, GAConstants.GA_Success);

                LoaderVisibility = true;
                TaltalixCallWrapper.GetInstance().HideView(WebCamPreview.Handle, false);
                RequestNewMeeting requestNewMeeting = new RequestNewMeeting
                {
                    personnelRoom = IsPersonnelRoom,
                    video = !IsVideoOn,
                    audio = !IsTurnOffMicroPhone
                };
                await _joinMeetingModel.NewMeetingMethod(requestNewMeeting);
                EventStatus(GAConstants.GA_Success);
            }
            catch (Exception ex)
            {
                EventStatus(GAConstants.GA_Failure);
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinLabel, GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, GAConstants.GA_StartMeeting, ex, uri: null);
            }
            finally
            {
                this.LoaderVisibility = false;
                this.InProgress = false;
            }
        }

        /// <summary>
        /// Sends three analytics events with the given status: the room type (personal or one-time,
        /// with the profile-image flag), the video label and the audio label.
        /// </summary>
        private void EventStatus(string status)
        {
            _serviceUtility.TrackGAEvent(GAConstants.GA_StartMeeting, IsPersonnelRoom ? GAConstants.GA_StartPMI : GAConstants.GA_StartOneTimeMeeting, status, IsProfileSet());
            _serviceUtility.TrackGAEvent(GAConstants.GA_StartMeeting, IsVideoOn ? GAConstants.GA_StartMettingVideoOn : GAConstants.GA_StartMettingVideoOff, status);
            _serviceUtility.TrackGAEvent(GAConstants.GA_StartMeeting, IsTurnOffMicroPhone ? GAConstants.GA_StartMettingAudioOn : GAConstants.GA_StartMettingAudioOff, status);
        }

        /// <summary>
        /// Hands sharing of the personal meeting to whichever handler receives SharePmiMeeting, and
        /// records the click.
        /// </summary>
        private void ShareMeetingMethod()
        {
            MessengerInstance.Send<SharePmiMeeting>(new SharePmiMeeting());
            _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_SharePMI, GAConstants.GA_Success);
        }

        /// <summary>
        /// Turns the preview off before opening settings; BackFromSettingsMessage later restores
        /// IsVideoOn from _isVideoToggledOn. The second OpenSettingsPage argument is the only one
        /// that differs from ViewBackgroundSettingsMethod.
        /// </summary>
        private void ViewSettingsMethod()
        {
            try
            {
                IsVideoOn = false;
                UpdateVideoState();
                MessengerInstance.Send<OpenSettingsPage>(new OpenSettingsPage(GAConstants.GA_PrepScreen, 0, true));
                IsUserProfilePopupVisible = false;
                _serviceUtility?.TrackGAScreenView(GAConstants.GA_Settings);
                GoogleAnalyticsEventStatus(GAConstants.GA_Success);
            }
            catch(Exception ex)
            {
                GoogleAnalyticsEventStatus(GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, ex, "ViewSettingsMethod");
            }
        }

        /// <summary>
        /// Same as ViewSettingsMethod apart from the second OpenSettingsPage argument, and without
        /// the analytics or profile-popup changes.
        /// </summary>
        private void ViewBackgroundSettingsMethod()
        {
            IsVideoOn = false;
            UpdateVideoState();
            MessengerInstance.Send<OpenSettingsPage>(new OpenSettingsPage(GAConstants.GA_PrepScreen, 2, true));
        }

        /// <summary>
        /// Guests report under the guest settings event. Others report under start or join, chosen
        /// by PersonalMeetingIdVisibility.
        /// </summary>
        private void GoogleAnalyticsEventStatus(string status)
        {
            if (isGuestUser)
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinGuest, GAConstants.GA_JoinGuestSettings, status);
            else
                _serviceUtility.TrackGAEvent(PersonalMeetingIdVisibility ? GAConstants.GA_StartMeeting : GAConstants.GA_JoinAMeeting, PersonalMeetingIdVisibility ? GAConstants.GA_StartMeetingSettings : GAConstants.GA_JoinMeetingSettings, status);
        }

        /// <summary>
        /// Resets the screen for a StartMeeting message on the UI dispatcher; the async delegate
        /// makes Invoke return at the first await, which happens only when AppConfig has to be
        /// loaded. Order matters: transient flags are cleared, ResetJoinMeeting picks the mode, and
        /// a deep link goes through the Link setter before IsGuestUser is updated, so that setter's
        /// search check still sees the previous IsGuestUser value.
        /// </summary>
        private void Reset(StartMeeting model)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    if ((model == null))
                    {
                        // A null model leaves the screen unchanged.
                        return;
                    }
                    if (GlobalInstance.AppConfig == null)
                    {
                        await _serviceUtility.GetAppConfig(false, true, false);
                    }
                    IsTurnOffMicroPhone = false;
                    IsVideoOn = false;
                    IsCaptchaVisible = false;
                    // The environment switch is offered only when the app config asks for it and
                    // nobody is signed in.
                    this.IsEnvironmentSwitchEnabled =
                        GlobalInstance.AppConfig?.ShowEnvironmentSelectionPopup == true && GlobalInstance.UserProfile == null;
                    SelectedMeetingItem = model?.SelectedMeetingItem;
                    _isJoinActiveCall = false;
                    this.IsBlockedToRestrictedMeeting = false;
                    InProgress = false;
                    LoaderVisibility = false;
                    _isDeepLinking = false;

                    ResetJoinMeeting(ref model);

                    if (model.isDeepLinking)
                    {
                        // The Link setter extracts any PIN, validates the URL and may start the
                        // search; _isDeepLinking is set after it for the analytics labels.
                        Link = model.MeetingUrl;
                        _isDeepLinking = true;
                    }
                    IsBackHome = !model.isGuestUser;
                    IsGuestUser = model.isGuestUser;
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, "Reset");
                }
            }));
        }

        /// <summary>
        /// Picks one of three modes, checked in this order: a new meeting, a join by link, or a
        /// calendar meeting. The first flag that is true wins, and when none is set nothing here
        /// changes.
        /// </summary>
        private void ResetJoinMeeting(ref StartMeeting model)
        {
            if (model.isNewMeeting)
            {

                this.IsPersonnelRoom = false;
                PMIEnabled = false;
                DynamicEnabled = true;
                PersonalMeetingIdVisibility = true;
                NewMeetingVisibility = true;
                JoinMeetingVisibility = false;
                StartMeetingVisibility = false;
                // Clearing the captcha answer through its setter also sets IsChanged false.
                this.CaptureTextVerification = string.Empty;
                // A dorrivoId is preferred, and the profile's meetingId is used only when it is
                // null.
                var meetingID = GlobalInstance.UserProfile?.dorrivoId ?? GlobalInstance.UserProfile?.meetingId;
                PersonalMeetingId = ServiceUtility.NewGetFormattedMeetingId(meetingID);
            }
            else if (model.isJoinMeeting)
            {
                // Clearing Link through its setter runs the blank branch of ValidateLink, which
                // already empties Pin and hides the PIN box.
                this.Link = string.Empty;
                this.Pin = string.Empty;
                this.PasswordVisibility = false;
                NewMeetingVisibility = false;
                JoinMeetingVisibility = true;
                StartMeetingVisibility = false;
                ErrorMeetingIDVisible = false;
                ErrorPasswordVisible = false;
                IsErrorVisible = false;
                // The name is filled last, after the link reset has cleared IsChanged.
                SetDisplayName();
            }
            else if (model.joinMeetingviaCalendar)
            {
                NewMeetingVisibility = false;
                JoinMeetingVisibility = false;
                StartMeetingVisibility = true;
                MeetingName = model.meetingName;
                // IsParticipant has to be set before GetMeetingLabel, which reads the property.
                IsParticipant = model?.isParticipant ?? false;
                StartMeetingLabel = GetMeetingLabel(model);
                Id = model._id;
            }
        }

        /// <summary>
        /// For a guest, GuestName is reloaded from the stored profile and becomes null when none is
        /// read; it fills DisplayName only when the rememberName field is set. A signed-in user
        /// always gets the profile's FullName.
        /// </summary>
        private void SetDisplayName()
        {
            if (GlobalInstance.UserProfile == null)
            {
                var dorriVoProfile = ServiceUtility.ReadUserProfile(false);
                GlobalInstance.GuestName = dorriVoProfile?.GuestName;
            }
            if (GlobalInstance.UserProfile != null)
            {
                DisplayName = GlobalInstance.UserProfile.FullName;
            }
            else if (GlobalInstance.UserProfile == null)
            {
                DisplayName = rememberName ? GlobalInstance.GuestName : string.Empty;
            }
        }

        /// <summary>
        /// A two-by-two choice: a non-participant gets a start label and a participant a join
        /// label, each in its webinar form when the selected item is a webinar. For example, a
        /// non-participant with a webinar item gets StartWebinar, and no selected item counts as
        /// not a webinar.
        /// </summary>
        private string GetMeetingLabel(StartMeeting model)
        {
            return !IsParticipant ? GetMeetingLabelWithoutIsParticipant(model) : GetMeetingLabelWithIsParticipant(model);
        }

        private string GetMeetingLabelWithoutIsParticipant(StartMeeting model)
        {
            return (model.SelectedMeetingItem?.IsWebinar ?? false) ? DorriVo.Common.Properties.Resources.StartWebinar : DorriVo.Common.Properties.Resources.StartMeeting;
        }

        private string GetMeetingLabelWithIsParticipant(StartMeeting model)
        {
            return (model.SelectedMeetingItem?.IsWebinar ?? false) ? DorriVo.Common.Properties.Resources.JoinWebinar : DorriVo.Common.Properties.Resources.JoinMeeting;
        }

        /// <summary>
        /// Runs on a thread-pool thread from the Link setter. Text that is not a valid meeting link
        /// fetches the call history and shows at most its first five entries, while a valid link
        /// closes the panel. The collections are built and assigned inside BeginInvoke so bound
        /// changes happen on the dispatcher, and the panel opens only when at least one entry
        /// exists.
        /// </summary>
        private async Task SetSearchMeeting()
        {
            if (!CommonUtility.IsValidMeetingLink(Link))
            {
                // Link is not passed to the history request; null and 0 go to it as they stand.
                ServiceResult<AvailableCallHistoryResponseModel> response = await _historyService.GetCallHistoryDetails(null, 0);
                if (response?.Data != null && response.Data.callHistory != null)
                {
                    App.Current?.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.AvailableCallsDetails = new ObservableCollection<CallHistoryModel>(response.Data.callHistory.Take(5).ToList());
                        this.ActiveCallsDetails = new ObservableCollection<BindableMeetingDto>();
                        foreach (var meeting in AvailableCallsDetails)
                        {
                            this.ActiveCallsDetails.Add(ConvertActiveCallsToViewModel(meeting));
                        }
                        this.IsGSPanelOpen = this.ActiveCallsDetails.Count > 0;
                    }));
                }
            }
            else
            {
                if (IsGSPanelOpen)
                {
                    IsGSPanelOpen = false;
                }
            }
        }

        /// <summary>
        /// Copies the history fields onto a bindable item, with Constants.strNA as the PIN and a
        /// blank HostEmail. MeetingTime is set only for meetings inside the time window tested
        /// below.
        /// </summary>
        private BindableMeetingDto ConvertActiveCallsToViewModel(CallHistoryModel meeting)
        {
            BindableMeetingDto meet = new BindableMeetingDto();
            meet.MeetingId = GetMeetingId(meeting);
            meet.Id = meeting._id;
            meet.Name = meeting.title;
            meet.HostEmail = string.Empty;
            meet.Pin = Constants.strNA;
            meet.Extension = meeting.extension;

            // ToLocalTime leaves a Local value unchanged and treats an Unspecified one as UTC;
            // DateTime.Now is already local.
            DateTime startMeeting = meeting.startMeeting.ToLocalTime();
            var diffResult = startMeeting.Subtract(DateTime.Now.ToLocalTime());

            // TimeSpan components all share the sign of the whole span. A future meeting passes
            // only with Hours 0 and Minutes under 15, so one in 10 minutes passes while one in 20
            // minutes or 1 hour 5 minutes does not. Every past meeting less than a day old passes,
            // e.g. 1 hour 20 minutes ago gives Hours -1 and Minutes -20.
            if (diffResult.Days == 0 && diffResult.Hours <= 0 && diffResult.Minutes < 15)
            {
                // Only meetings that started within the last hour with a whole negative minute
                // hide the add-to-calendar option: 5 minutes ago does, while 30 seconds ago
                // (Minutes 0) and 2 hours ago do not.
                if (diffResult.Hours == 0 && diffResult.Minutes < 0)
                {
                    meet.AddtoCalendarVisible = false;
                }
                UpdateMeetingTime(meet, diffResult);
            }

            meet.OwnerEmailId = meeting.ownerEmailId;
            meet.OwnerName = meeting.ownerName;
            meet.GroupId = meeting.groupId;
            meet.TenantId = meeting.tenantId;
            meet.OwnerPhoneNo = meeting.ownerPhoneNo;
            return meet;
        }

        /// <summary>
        /// The first matching label wins. A positive span under a minute gives "starts in 1 min",
        /// and positive minutes round up, so 10 min 30 s gives 11 while exactly 10 min gives 10.
        /// Minus one minute and below within the hour give the minutes-ago labels with the sign
        /// stripped, Hours -1 gives the one-hour label, and lower Hours put the hour count into
        /// strStartedMinutesAgo. A zero span, or less than a minute ago, sets no label.
        /// </summary>
        private void UpdateMeetingTime(BindableMeetingDto meet, TimeSpan diffResult)
        {
            if (diffResult.Minutes == 0 && diffResult.Seconds > 0)
            {
                meet.MeetingTime = DorriVo.Common.Properties.Resources.strStartsIn1min;
            }
            else if (diffResult.Minutes > 0)
            {
                var minutes = diffResult.Seconds > 0 ? diffResult.Minutes + 1 : diffResult.Minutes;
                meet.MeetingTime = string.Format(DorriVo.Common.Properties.Resources.strStartsinMins, minutes);
            }
            else if (IsMeetingStartedMinuteAgo(diffResult))
            {
                meet.MeetingTime = DorriVo.Common.Properties.Resources.strStarted1MinuteAgo;
            }
            else if (IsMeetingStartedCoupleOfMinutesAgo(diffResult))
            {
                meet.MeetingTime = string.Format(DorriVo.Common.Properties.Resources.strStartedMinutesAgo, diffResult.Minutes.ToString().Replace("-", string.Empty));
            }
            else if (diffResult.Hours == -1)
            {
                meet.MeetingTime = DorriVo.Common.Properties.Resources.strStartedOneHourAgo;
            }
            else if (diffResult.Hours < -1)
            {
                meet.MeetingTime = string.Format(DorriVo.Common.Properties.Resources.strStartedMinutesAgo, diffResult.Hours.ToString().Replace("-", string.Empty));
            }
        }

        private bool IsMeetingStartedMinuteAgo(TimeSpan diffResult)
        {
            return diffResult.Hours == 0 && diffResult.Minutes == -1;
        }

        private bool IsMeetingStartedCoupleOfMinutesAgo(TimeSpan diffResult)
        {
            return diffResult.Hours == 0 && diffResult.Minutes < -1;
        }

        private string GetMeetingId(CallHistoryModel meeting)
        {
            // The formatted dorrivoId is used when it is available. The extension is used only
            // when formatting the id yields null.
            return ServiceUtility.NewGetFormattedMeetingId(meeting.dorrivoId) ?? ServiceUtility.NewGetFormattedMeetingId(meeting.extension);
        }

        /// <summary>
        /// Hands the calendar meeting in Id to the JoinMeetingCalendar handler, with both flags
        /// inverted, then turns the camera off. Nothing is sent when offline or when another
        /// meeting is in progress.
        /// </summary>
        private void JoinMeetingviaCalendar()
        {
            if (!IsConnectedToInternet(true) || IsMeetingInProgress())
            {
                return;
            }
            var selected = new JoinMeetingCalendar();
            selected.Id = Id;
            selected.IsTurnOffMicroPhone = !this.IsTurnOffMicroPhone;
            selected.IsTurnOffVideo = !this.IsVideoOn;
            selected.IsOnAddTransferScreen = false;
            MessengerInstance.Send<JoinMeetingCalendar>(selected);
            StopCamera();
        }

        /// <summary>
        /// Joins a meeting picked from the recent-calls panel. The preview is hidden, the current
        /// microphone and video flags are copied onto the item unchanged, and the item is sent on
        /// and the panel closed. A null item throws at the first property write and is only logged,
        /// after the preview was already hidden.
        /// </summary>
        private void SelectedItemMethod(BindableMeetingDto selectedItem = null)
        {
            try
            {
                TaltalixCallWrapper.GetInstance().HideView(WebCamPreview.Handle, false);
                selectedItem.IsTurnOffMicroPhone = this.IsTurnOffMicroPhone;
                selectedItem.IsTurnOffVideo = this.IsVideoOn;
                SelectedMeetingItem = selectedItem;
                _isJoinActiveCall = true;
                MessengerInstance.Send<BindableMeetingDto>(selectedItem);
                IsGSPanelOpen = false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "SelectedItemMethod");
            }
        }

        /// <summary>
        /// Returns to the pre-login screen. ResetToGuestLogin in this view model is registered for
        /// the same message and acts only when IsReset is set.
        /// </summary>
        private void BackToPreLogin()
        {
            TaltalixCallWrapper.GetInstance().HideView(WebCamPreview.Handle, false);
            StartLastMileTest(false);
            var message = new PreLoginModel();
            MessengerInstance.Send<PreLoginModel>(message);
        }

        /// <summary>
        /// Restores the video choice saved by TurnOffMyVideoMethod, undoing the switch-off done
        /// before settings opened.
        /// </summary>
        private void BackFromSettingsMessage(BackFromSettings backFromSettings)
        {
            IsVideoOn = _isVideoToggledOn;
            UpdateVideoState();
        }

        /// <summary>
        /// Switches to the environment chosen in the context menu. The check marks move only when
        /// SwitchEnvironment succeeds; a failure is logged and the old mark stays. The loader is
        /// cleared on every path.
        /// </summary>
        public override async Task ContextMenuMethod(string menuParameter)
        {
            try
            {
                LoaderVisibility = true;
                await _environmentSwitchModel.SwitchEnvironment(menuParameter);
                RefreshEnvironment(menuParameter);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "ContextMenuMethod");
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Attaches the device-manager, messenger and call-wrapper handlers once; later calls
        /// return at the guard until UnregisterNotifications clears it. A null device manager skips
        /// only the device events, and the other handlers are still attached and the flag set.
        /// </summary>
        private void RegisterNotifications()
        {
            if (_registeredMessageEvents)
                return;
            _mDeviceManager = DeviceManager.GetInstance();
            if (_mDeviceManager != null)
            {
                _mDeviceManager.OnCameraSelectedEvent += JoinMeetingDeviceManager_onCameraSelected;
                _mDeviceManager.OnMicrophoneSelectedEvent += DeviceManager_onMicrophoneSelected;
                _mDeviceManager.OnSpeakerSelectedEvent += DeviceManager_onSpeakerSelected;
            }
            MessengerInstance.Register<HidePreview>(this, StopCamera);
            MessengerInstance.Register<AudioVideoPreferences>(this, ResetPreferences);
            MessengerInstance.Register<BackFromSettings>(this, BackFromSettingsMessage);
            TaltalixCallWrapper.GetInstance().OnVideoDeviceError += HandleVideoError;
            TaltalixCallWrapper.GetInstance().OnLastmileQualityTested += DisplayLastmileQualityResult;
            _registeredMessageEvents = true;
            Logger.Instance.Info(_entityIdentification, "Device manager events initialised", true);
        }

        /// <summary>
        /// Counterpart of RegisterNotifications, run when the preview unloads. It also forgets the
        /// saved video toggle and clears the device-error flag, so the next screen starts without
        /// them.
        /// </summary>
        private void UnregisterNotifications()
        {
            if (!_registeredMessageEvents)
                return;
            _mDeviceManager.OnCameraSelectedEvent -= JoinMeetingDeviceManager_onCameraSelected;
            _mDeviceManager.OnMicrophoneSelectedEvent -= DeviceManager_onMicrophoneSelected;
            _mDeviceManager.OnSpeakerSelectedEvent -= DeviceManager_onSpeakerSelected;
            MessengerInstance.Unregister<HidePreview>(this, StopCamera);
            MessengerInstance.Unregister<AudioVideoPreferences>(this, ResetPreferences);
            MessengerInstance.Unregister<BackFromSettings>(this, BackFromSettingsMessage);
            TaltalixCallWrapper.GetInstance().OnVideoDeviceError -= HandleVideoError;
            TaltalixCallWrapper.GetInstance().OnLastmileQualityTested -= DisplayLastmileQualityResult;
            _registeredMessageEvents = false;
            _isVideoToggledOn = false;
            IsVideoDeviceError = false;
            Logger.Instance.Info(_entityIdentification, "Device manager events uninitialised", true);
        }

        private void HandleVideoError(int errorType)
        {
            // Switches to the UI dispatcher before changing bound properties.
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                // The raw code is read as agora.rtc.LOCAL_VIDEO_STREAM_ERROR; any value other than
                // OK is treated as an error.
                var code = (agora.rtc.LOCAL_VIDEO_STREAM_ERROR)errorType;
                if (code == agora.rtc.LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_OK)
                {
                    // An OK code clears the error state. This keeps the flag consistent with a
                    // camera that just recovered.
                    IsVideoDeviceError = false;
                }
                else
                {
                    // A non-OK code turns the preview off, sets the error flag and tells the main
                    // window with a CameraOnError notification.
                    IsVideoOn = false;
                    UpdateVideoState();
                    IsVideoDeviceError = true;
                    MessengerInstance.Send<NotificationMessageForMainwindow>(new NotificationMessageForMainwindow("CameraOnError", false));
                }
            });
        }

        /// <summary>
        /// Runs the base camera-selection handling first, then applies IsVideoOn again so a newly
        /// chosen camera appears in the preview.
        /// </summary>
        private void JoinMeetingDeviceManager_onCameraSelected()
        {
            DeviceManager_onCameraSelected();
            UpdateVideoState();
            Logger.Instance.Info(_entityIdentification, "Camera state updated", true);
        }

        /// <summary>
        /// Packs the current screen state into OpenAddTransferScreenModel together with the
        /// message's meeting ID: the mode flags, the microphone and video flags, the link, the PIN
        /// and the selected item. The preview is hidden and the loader cleared before the model is
        /// sent.
        /// </summary>
        private void OpenAddTransferCallToDeviceViewMethod (AddOrTransferCallToDeviceModel message)
        {
            TaltalixCallWrapper.GetInstance().HideView(WebCamPreview.Handle, false);
            var addTransceCallScreen = new OpenAddTransferScreenModel();
            addTransceCallScreen.IsJoinMeeting = JoinMeetingVisibility;
            addTransceCallScreen.JoinMeetingviaCalendar = StartMeetingVisibility;
            addTransceCallScreen.IsPersonalRoom = IsPersonnelRoom;
            addTransceCallScreen.IsJoinActiveCall = _isJoinActiveCall;
            addTransceCallScreen.IsAudio = IsTurnOffMicroPhone;
            addTransceCallScreen.IsVideo = IsVideoOn;
            addTransceCallScreen.Link = Link;
            addTransceCallScreen.Pin = Pin;
            addTransceCallScreen.MeetingID = message.MeetingID;
            addTransceCallScreen.SelectedMeetingItem = SelectedMeetingItem;
            this.LoaderVisibility = false;
            MessengerInstance.Send<OpenAddTransferScreenModel>(addTransceCallScreen);
        }

        /// <summary>
        /// Returns true only for a usable response; a null response clears both busy flags and
        /// returns false. An error response logs the failure, refreshes the preview unless a
        /// waiting room is enabled, maps the response onto this view model, shows any captcha,
        /// hides the popup when error text is present, clears the busy flags and returns false. A
        /// webinar success clears InProgress at once.
        /// </summary>
        private bool HandleJoiningError(JoinMeetingResponeDto responseDTO)
        {
            if (responseDTO == null)
            {
                InProgress = false;
                LoaderVisibility = false;
                return false;
            }

            if (responseDTO.HasError)
            {
                TrackGAEventForJoinFailure();
                if (!responseDTO.IsWaitingRoomEnabled)
                {
                    UpdateVideoState();
                }
                // AutoMapper copies the response's mapped values onto this instance through its
                // setters, so the mapped properties raise their change notifications.
                AutoMapper.Mapper.Map(responseDTO, this);
                // A refusal that carries a captcha leaves it stored (ConferenceService): it is
                // shown, and the next join sends the answer for VerifyCapcha.
                IsCaptchaVisible = !string.IsNullOrWhiteSpace(GlobalInstance.CaptchaText);
                if (IsCaptchaVisible)
                {
                    _joinMeetingModel.ConvertBase64ToImage(GlobalInstance.CaptchaText);
                    CaptchaImageSource = _joinMeetingModel.CaptchaImageSource as ImageSource;
                }
                // Concatenation treats nulls as empty, so the popup is hidden when any one of the
                // three error texts is non-empty; with all three null or empty the popup is left
                // as it was.
                if (!string.IsNullOrEmpty(responseDTO.ErrorMessageText + responseDTO.ErrorMeetingID + responseDTO.ErrorPasswordID))
                {
                    this.IsShowPopUp = false;
                }
                InProgress = false;
                LoaderVisibility = false;
                return false;
            }
            if (responseDTO.IsWebinar)
            {
                InProgress = false;
            }
            return true;
        }

        /// <summary>
        /// Stops any running probe and hides the last result before anything else. Starting shows
        /// the loader until DisplayLastmileQualityResult hides it; stopping hides the loader, so
        /// every caller that stops the probe also clears LoaderVisibility.
        /// </summary>
        private void StartLastMileTest(bool startTest)
        {
            TaltalixCallWrapper.GetInstance().StopLastMileProbeTest();
            DisplayLastmileTestResult = false;
            if (startTest)
            {
                LoaderVisibility = true;
                TaltalixCallWrapper.GetInstance().StartLastMileProbeTest();
            }
            else
            {
                LoaderVisibility = false;
                TaltalixCallWrapper.GetInstance().StopLastMileProbeTest();
            }
        }

        /// <summary>
        /// Formats the quality as its NetworkQualityType name, and a value outside that enum prints
        /// as its number. The result is shown and the loader hidden.
        /// </summary>
        private void DisplayLastmileQualityResult (int quality)
        {
            LastmileQuality = $"Network Quality status: {(NetworkQualityType)quality}";
            DisplayLastmileTestResult = true;
            LoaderVisibility = false;
        }

        /// <summary>
        /// Rebuilds the environment menu with eight entries. Labels come from resources while Name
        /// holds the constant that RefreshEnvironment matches, so a label and its Name need not
        /// read alike. The current environment is ticked at the end.
        /// </summary>
        private void UpdateEnvironment()
        {
            ContextMenuCollection = new ObservableCollection<ContextMenuData>();
            ContextMenuCollection.Add(new ContextMenuData
            {
                Label = DorriVo.Common.Properties.Resources.strStage1,
                Name = Constants.STAGE1
            });
            ContextMenuCollection.Add(new ContextMenuData
            {
                Label = DorriVo.Common.Properties.Resources.JoinMeetingViewstage,
                Name = Constants.PRESTAGE
            });
            ContextMenuCollection.Add(new ContextMenuData
            {
                Label = DorriVo.Common.Properties.Resources.strStage2,
                Name = Constants.STAGE2
            });
            ContextMenuCollection.Add(new ContextMenuData
            {
                Label = DorriVo.Common.Properties.Resources.strReplica,
                Name = Constants.REPLICA
            });
            ContextMenuCollection.Add(new ContextMenuData
            {
                Label = DorriVo.Common.Properties.Resources.strDemo,
                Name = Constants.PREPROD
            });
            ContextMenuCollection.Add(new ContextMenuData
            {
                Label = DorriVo.Common.Properties.Resources.strSIT,
                Name = Constants.DR
            });
            ContextMenuCollection.Add(new ContextMenuData
            {
                Label = DorriVo.Common.Properties.Resources.strDev,
                Name = Constants.Dev
            });
            ContextMenuCollection.Add(new ContextMenuData
            {
                Label = DorriVo.Common.Properties.Resources.strProd,
                Name = Constants.PRO
            });
            RefreshEnvironment(GlobalInstance.CurrentEnvironment);
        }
        /// <summary>
        /// Unticks every entry, then ticks the one whose Name equals evn when both are lower-cased;
        /// no match leaves all of them unticked.
        /// </summary>
        private void RefreshEnvironment(string evn)
        {
            ContextMenuCollection.ToList().ForEach(x =>
            {
                x.IsChecked = false;
            });

            var currentEnv = ContextMenuCollection.FirstOrDefault(x => x.Name.ToLower() == evn.ToLower());
            if (currentEnv != null)
            {
                currentEnv.IsChecked = true;
            }
        }

        /// <summary>
        /// Only a PreLoginModel with IsReset set clears the typed name and the remember-name
        /// choice. SignIn and BackToPreLogin send their own PreLoginModel, which also reaches this
        /// handler.
        /// </summary>
        private void ResetToGuestLogin(PreLoginModel preLoginModel)
        {
            if (preLoginModel.IsReset)
            {
                this.DisplayName = string.Empty;
                this.RememberName = false;
            }
        }
    }
}
