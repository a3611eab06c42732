/*
 * Sets up the conference window's view-model state: backing fields with their starting values,
 * bindable properties that raise PropertyChanged on each set, and command properties that the view
 * binds to. The constructor resolves services from the SimpleIoc container, creates a one-shot
 * timer, the panel views and the child view-models, and calls the registration methods in a fixed
 * order. RegisterMessengerNotifications connects messenger messages and call-wrapper events to
 * handler methods, and _registeredMessageNotifications keeps that wiring to once per instance. The
 * services have to be resolved before registration runs, because registration subscribes to
 * _screenShareModel.
 */
using agora.rtc;
using agora.rtm;
using AutoMapper;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using NORVITRO.Utilities;
using NORVITRO.ViewModels.Conference;
using NORVITRO.Views.Conference;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs.Conference;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Socket;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.Entities.Ui.Login;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.ModelLayer.Chat;
using DorriVo.ModelLayer.Chat.Interfaces;
using DorriVo.ModelLayer.Conference;
using DorriVo.ModelLayer.Conference.Interfaces;
using NORVITRO.Core;
using NORVITRO.Services;
using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;
using CheckBox = System.Windows.Controls.CheckBox;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Screen = System.Windows.Forms.Screen;
using System.Windows.Interop;
using System.Linq.Expressions;

namespace NORVITRO.ViewModels
{
    /// <summary>
    /// Conference view model
    /// </summary>
    public partial class ConferenceViewModel : BaseViewModel, IConferenceViewModel
    {
        #region properties and private method

        #region Properties

        /// <summary>
        /// These flags start true and the message strings start empty rather than null, so bindings
        /// read a defined value before any handler assigns one.
        /// </summary>
        private bool _isStartBreakoutVisible = true;

        private bool _noBreakoutRooms = true;

        private bool _isAddRoomVisible = true;

        private bool _setHostDetails = true;

        private string _disabledToastsMessage = string.Empty;

        private string _priorityBarMessage = string.Empty;

        private string _notificationBarMessage = string.Empty;

        private string _notificationButtonText = string.Empty;

        #endregion

        /// <summary>
        /// Public auto-property despite the underscore name; it maps a string key to the action to
        /// run. Dictionary.Add with a key already present throws ArgumentException, while assigning
        /// through the indexer replaces the earlier action.
        /// </summary>
        public Dictionary<string, Action> _contextMenuMethodHandler { get; set; } = new Dictionary<string, Action>();

        #region private variables

        /// <summary>
        /// The constructor argument is only the queue's initial capacity; Queue&lt;T&gt; keeps
        /// growing past three items, so any limit on its length has to come from the code that
        /// enqueues.
        /// </summary>
        private Queue<int> _recvBwMaxValues = new Queue<int>(3);

        /// <summary>
        /// Lookup from a local audio stream error code to an action; it starts empty, and the
        /// constructor calls InitializeAudioErrorActions only after the device and messenger
        /// registrations.
        /// </summary>
        private Dictionary<LOCAL_AUDIO_STREAM_ERROR, Action> _audioErrorHandler = new Dictionary<LOCAL_AUDIO_STREAM_ERROR, Action>();
        /// <summary>
        /// Video counterpart of _audioErrorHandler; indexing it with an error code that has no
        /// entry throws KeyNotFoundException.
        /// </summary>
        private Dictionary<LOCAL_VIDEO_STREAM_ERROR, Action> _videoErrorHandler = new Dictionary<LOCAL_VIDEO_STREAM_ERROR, Action>();
        private readonly object _lock = new object();
        private bool _networkState = true;

        /// <summary>
        /// Display tips in popup to join meeting
        /// </summary>
        private string _displayedPopupTip = string.Empty;

        /// <summary>
        /// Maps each PortalActions value to a handler taking a string and a bool; it starts empty.
        /// </summary>
        private Dictionary<PortalActions, Action<string, bool>> _portalActionsHandler = new Dictionary<PortalActions, Action<string, bool>>();
        private Dictionary<int, string> _popActions = new Dictionary<int, string>();
        private int _currentPopValue = 1;
        private NetworkQualityType _networkQualityBarMode = NetworkQualityType.Unknown;

        #endregion private variables

        #region Private Properties

        /// <summary>
        /// Public settable strings that start empty rather than null, so readers can compare them
        /// without a null check.
        /// </summary>
        public string EndType { get; set; } = string.Empty;

        public string SourcePage { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the participantUri of participant
        /// </summary>
        public string ParticipantURI { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the ParticipantId of participant
        /// </summary>
        public string ParticipantId { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the ParticipantId of participant
        /// </summary>
        public string CurrentParticipantId { get; set; } = string.Empty;

        private bool _isSelfVideoMuteButtonEnabled = true;

        private bool _micStatus = true;


        /// <summary>
        /// Sizes are held as strings in WPF grid-length syntax: "0" gives no space, "*" takes the
        /// remaining space and "Auto" sizes to content.
        /// </summary>
        private string _otherRowSpan = "0";

        private string _videoSpan = "*";

        private string _currentParticipantURI = string.Empty;

        /// <summary>
        /// Built once per instance from "/" plus the entry assembly's name plus the icon constant;
        /// Assembly.GetEntryAssembly() has to return an assembly here, since a null result makes
        /// this initializer throw NullReferenceException.
        /// </summary>
        private string raiseHandIconImageSource = "/" + Assembly.GetEntryAssembly().GetName().Name + ResourceConstants.RAISEHANDICON;

        private string callDuration = string.Empty;

        /// <summary>
        /// Starts visible; the Elapsed handler of _hideBottomBarTimer sets
        /// IsConferenceBottonBarVisible to false unless a whiteboard is shared.
        /// </summary>
        private bool _isConferenceBottonBarVisible = true;

        private string _gridWidth = "0";

        /// <summary>
        /// Gets or sets the RightSideView width
        /// </summary>
        private string _rightSideViewWidth = "Auto";

        /// <summary>
        /// Widths and the column count are stored as strings and surfaced through properties such
        /// as SpeakingLabelWidth and VideoColumns.
        /// </summary>
        private string _speakingLabelWidth = "130";
        private string _videoColumns = "2";

        private int _popUpCount = 5;
        /// <summary>
        /// BrushConverter parses "#FFFFFF" into a white SolidColorBrush; the title foreground is
        /// kept separately as the string "#000000".
        /// </summary>
        private Brush _confWindowTitleBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFF");

        private string _confTitleForeGround = "#000000";

        private bool _showTitleBar = true;

        private bool _isFocused = true;
        private bool _isDraggable = true;
        /// <summary>
        /// The minimum window size comes from shared constants rather than literals here.
        /// </summary>
        private double minHeight = DorriVo.Constant.Constants.Height;
        private double minWidth = DorriVo.Constant.Constants.Width;

        private string _shareLabelWidth = "200";
        private string _shareParticipantName = string.Empty;
        private bool _isVideoHideInPIP = true;

        /// <summary>
        /// The PIP size starts at 270 wide by 90 high.
        /// </summary>
        private double _pipHeight = 90;
        private double _pipWidth = 270;

        public string ShareParticipantId { get; set; } = string.Empty;

        public string RemoteShareScreenId { get; set; } = string.Empty;

        private ObservableCollection<ContextMenuData> _shareOptions = new ObservableCollection<ContextMenuData>();
        /// <summary>
        /// Initial texts are read from the localized resource strings at construction, so they
        /// follow the resource culture active then.
        /// </summary>
        private string _screenShareProgressText = DorriVo.Common.Properties.Resources.PreparingYourScreenShare;
        private string _activeSpeaker = DorriVo.Common.Properties.Resources.NoneSpeaking;
        private string _pipBackground = "#000000";

        /// <summary>
        /// Maps each ScreenShareState to its handler; it starts empty and the constructor fills it
        /// later through InitializescreenShareActions.
        /// </summary>
        private Dictionary<ScreenShareState, Action<object>> _screenShareHandler = new Dictionary<ScreenShareState, Action<object>>();

        #endregion Private Properties

        #region Public Properties



        /// <summary>
        /// Like the other settable properties here, the setter stores the value and raises
        /// PropertyChanged with no equality check, so assigning the same value still notifies
        /// bindings.
        /// </summary>
        public bool IsParticipantsVisible
        {
            get
            {
                return _isParticipantsVisible;
            }

            set
            {
                _isParticipantsVisible = value;
                RaisePropertyChanged(nameof(IsParticipantsVisible));
            }
        }

        public bool IsBreakoutTabVisible
        {
            get
            {
                return _isBreakoutTabVisible;
            }

            set
            {
                _isBreakoutTabVisible = value;
                RaisePropertyChanged(nameof(IsBreakoutTabVisible));
                // After the change notification, the new value goes to BreakoutTabVisibleChange;
                // with no subscribers the null-conditional call does nothing, and subscribers
                // still run when the value did not change.
                BreakoutTabVisibleChange?.Invoke(value);

            }
        }

        /// <summary>
        /// Gets or sets the value whether speaking participant label width of the call
        /// </summary>
        public string SpeakingLabelWidth
        {
            get
            {
                return _speakingLabelWidth;
            }
            set
            {
                _speakingLabelWidth = value;
                RaisePropertyChanged(nameof(SpeakingLabelWidth));
            }
        }

        /// <summary>
        /// Gets or sets the value whether chats tab is visible
        /// </summary>
        public bool IsChatsVisible
        {
            get
            {
                return _isChatsVisible;
            }

            set
            {
                _isChatsVisible = value;
                RaisePropertyChanged(nameof(IsChatsVisible));
            }
        }

        /// <summary>
        /// Gets or sets the value whether more options tab is visible
        /// </summary>
        public bool IsMoreOptionsVisible
        {
            get
            {
                return _isMoreOptionsVisible;
            }

            set
            {
                _isMoreOptionsVisible = value;
                RaisePropertyChanged(nameof(IsMoreOptionsVisible));
                // Each set, whether opening or closing, calls MoreOptionsVM.SaveMicSpeaker(), so
                // MoreOptionsVM must be assigned before this property is first written.
                MoreOptionsVM.SaveMicSpeaker();
            }
        }

        /// <summary>
        /// Gets or sets the value whether chats tab is popped out
        /// </summary>
        public bool IsChatsPopOutVisible
        {
            get
            {
                return _isChatsPopOutVisible;
            }

            set
            {
                _isChatsPopOutVisible = value;
                RaisePropertyChanged(nameof(IsChatsPopOutVisible));
            }
        }

        public string VideoColumns
        {
            get
            {
                return _videoColumns;
            }
            set
            {
                _videoColumns = value;
                RaisePropertyChanged(nameof(VideoColumns));
            }
        }

        /// <summary>
        /// The setter replaces the whole collection and notifies; adding or removing items inside
        /// the ObservableCollection raises its own collection notifications without going through
        /// here.
        /// </summary>
        public ObservableCollection<ReactionData> ReactionsList
        {
            get
            {
                return _reactionsList;
            }
            set
            {
                _reactionsList = value;
                RaisePropertyChanged(nameof(ReactionsList));
            }
        }
        public ReactionData SelectedReaction
        {
            get
            {
                return _selectedReaction;
            }
            set
            {
                _selectedReaction = value;
                RaisePropertyChanged(nameof(SelectedReaction));
            }
        }
        public bool IsReactionPopupOpen
        {
            get
            {
                return _isReactionPopupOpen;
            }
            set
            {
                _isReactionPopupOpen = value;
                RaisePropertyChanged(nameof(IsReactionPopupOpen));
            }
        }


        /// <summary>
        /// Read-only and recomputed on each read: "0" when IsCaller is false and "40" otherwise. It
        /// raises no notification itself, so the view only sees a new height when something raises
        /// PropertyChanged for this name.
        /// </summary>
        public string ParticipantsInviteHeight
        {
            get
            {
                if (IsCaller == false)
                {
                    return "0";
                }
                else
                {
                    return "40";
                }
            }
        }

        /// <summary>
        /// Gets or sets the value whether host control button is visible
        /// </summary>
        public bool IsHostControlsVisible
        {
            get
            {
                return _isHostControlsVisible;
            }

            set
            {
                _isHostControlsVisible = value;
                RaisePropertyChanged(nameof(IsHostControlsVisible));
            }
        }
        /// <summary>
        /// Gets or sets the value whether more button is visible
        /// </summary>
        public bool IsMorePopupVisible
        {
            get
            {
                return _isMorePopupVisible;
            }

            set
            {
                _isMorePopupVisible = value;
                RaisePropertyChanged(nameof(IsMorePopupVisible));
            }
        }
        public bool IsHostPopupVisible
        {
            get
            {
                return _isHostPopupVisible;
            }

            set
            {
                _isHostPopupVisible = value;
                RaisePropertyChanged(nameof(IsHostPopupVisible));
            }
        }

        /// <summary>
        /// Gets the pop up count
        /// </summary>
        public int PopUpCount
        {
            // Returns _popUpCount, which starts at 5.
            get
            {
                return _popUpCount;
            }
            set
            {
                _popUpCount = value;
                RaisePropertyChanged(nameof(PopUpCount));
            }
        }

        public int PopUpMaxCount
        {
            get
            {
                return _popUpMaxCount;
            }

            set
            {
                _popUpMaxCount = value;
                RaisePropertyChanged(nameof(PopUpMaxCount));
            }
        }

        public bool IsLoggedInUser
        {
            get
            {
                return _isLoggedInUser;
            }
            set
            {
                _isLoggedInUser = value;
                RaisePropertyChanged(nameof(IsLoggedInUser));
            }
        }
        #endregion Public Properties

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ConferenceViewModel class.
        /// </summary>
        /// <param name="dialogService"></param>
        public ConferenceViewModel(IMeetingDialogService dialogService) : base(dialogService)
        {
            Logger.Instance.Info(_entityIdentification, "ConferenceViewModel initialization started", isLogInRelease: true);
            // Each service comes from SimpleIoc.Default before anything subscribes;
            // RegisterMessengerNotifications later attaches to _screenShareModel, so moving that
            // call above these lines would hit an unset field.
            this.ParticipantMap = SimpleIoc.Default.GetInstance<IParticipantsMap>();
            this.GAUtility = SimpleIoc.Default.GetInstance<IServiceUtility>();
            _conferenceService = SimpleIoc.Default.GetInstance<IConferenceService>();
            _configService = SimpleIoc.Default.GetInstance<IConfigService>();
            _waitingRoomService = SimpleIoc.Default.GetInstance<IWaitingRoomService>();
            _liveStreamingService = SimpleIoc.Default.GetInstance<ILiveStreamingService>();
            _breakoutRoomService = SimpleIoc.Default.GetInstance<IBreakoutRoomService>();
            _taltalixCloudLogin = SimpleIoc.Default.GetInstance<ITaltalixCloudLoginModel>();
            _conferenceModel = SimpleIoc.Default.GetInstance<IConferenceModel>();
            this._attachmentModel = SimpleIoc.Default.GetInstance<IAttachmentModel>();
            this._chatModel = SimpleIoc.Default.GetInstance<IChatModel>();
            _screenShareModel = SimpleIoc.Default.GetInstance<IScreenShareModel>();
            // One-shot timer: with AutoReset false it fires once, 10 seconds (10000 ms) after each
            // Start, and has to be started again to fire again. Its Elapsed handler runs on a
            // thread-pool thread, not the UI thread.
            _hideBottomBarTimer = new System.Timers.Timer()
            {
                Interval = TimeSpan.FromSeconds(10).TotalMilliseconds,
                AutoReset = false
            };
            _hideBottomBarTimer.Elapsed += (sender, e) =>
            {
                // While a whiteboard is shared the bar is left as it is; otherwise the elapsed
                // timer hides it.
                if (!IsWhiteBoardShared)
                    IsConferenceBottonBarVisible = false;
            };

            // Keyed by string, so each key holds at most one participant.
            _activeSpeakerList = new Dictionary<string, IDorriVoParticipant>();

            // A new token source per instance; CancellationToken holds its token, so cancelling
            // the source signals every operation that was given that token.
            CancellationTokenSource = new CancellationTokenSource();
            CancellationToken = CancellationTokenSource.Token;

            // These two commands are created once and stored, unlike the command properties below
            // that build a new command on each read.
            ConferenceLoadedCommand = new ModelClass(ConferenceLoadedMethod);
            ConferencePageLoadedCommand = new ModelClass(LoadMethod);

            LocalWindows = new ObservableCollection<Connector.Model.LocalWindowModel>();
            LocalMonitors = new ObservableCollection<Connector.Model.LocalMonitorModel>();
            // Setup order: menus, device notifications, messenger and call-wrapper subscriptions,
            // then the error and screen-share lookup tables. Handlers are therefore live before
            // those tables are filled and before the child view-models at the end of the
            // constructor are assigned.
            AddContextMenuCollection();
            AddParticipantMenuCollection();
            RegisterDeviceNotifications();
            RegisterMessengerNotifications();
            InitializeAudioErrorActions();
            InitializeVideoErrorActions();
            InitializescreenShareActions();
            // Starts with the good-network icon taken from the resource dictionary.
            NetworkDisplayIcon = Resources[ResourceConstants.GOODNETWORKICON];
            // Logging the hash code tells separate ConferenceViewModel instances apart in the log.
            Logger.Instance.Info(_entityIdentification, $"ConferenceViewModel created {this.GetHashCode()}", isLogInRelease: true);
            Logger.Instance.Info(_entityIdentification, "ConferenceViewModel initialization completed", isLogInRelease: true);
            // These are WPF controls, so the constructor has to run on an STA thread, normally the
            // UI dispatcher thread.
            this._participantPanelView = new ParticipantsTabControlView();
            this._inCallChatView = new InCallChatView();
            this._inCallSettingsView = new InCallSettingsView();
            this._inCallVBView = new InCallVBView();
            // adding network monitor
            NetworkEventsObserver.PowerModeOnChanged += PowerModeOnChanged;
            // The child view-models share the dialog service passed to this constructor; the first
            // two also receive the GAUtility resolved above.
            VirtualBackgroundVM = new VirtualBackgroundViewModel(dialogService, GAUtility);
            AudioVideoSettingsVM = new AudioVideoSettingsViewModel(dialogService, GAUtility);
            ParticipantsVM = new Conference.ParticipantsViewModel(dialogService);
            _virtualBackgroundVM.OpeningView = GAConstants.GA_PIPWindow;
            // Waiting-room state starts cleared, with zero waiting participants and the waiting
            // grid hidden.
            ParticipantsVM.TotalNumberOfWaitingList = 0;
            ParticipantsVM.IsWaitingRoomGridVisible = false;
        }
        #endregion

        #region ICommand Methods
        /// <summary>
        /// Every command property except the two settable ones builds a new RelayCommand each time
        /// it is read, so a binding that holds a command keeps the instance it first received.
        /// </summary>
        public ICommand HangCallCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    HangCallMethod();
                });
            }
        }

        public ICommand LeaveCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    LeaveMeetingMethod();
                });
            }
        }

        /// <summary>
        /// Gets the ICommand for EndAllMeetingCommand
        /// </summary>
        public ICommand EndAllMeetingCommand
        {
            get
            {
                // The command parameter string is passed straight to EndAllMeetingMethod, and it
                // is null when the binding supplies none.
                return new RelayCommand<string>((s) =>
                {
                    EndAllMeetingMethod(s);
                });
            }
        }

        /// <summary>
        /// Gets the ICommand for MicClickCommand
        /// </summary>
        public ICommand MicClickCommand
        {
            // Can-execute is false in audience mode, so the mic button is disabled there.
            get
            {
                return new RelayCommand(async () =>
                {
                    // A new command is returned on every get; IsAudienceMode raises this
                    // property, so the bound button re-reads its can-execute.
                    await MicMethod();
                }, () => { return IsAudienceMode == false; });
            }
        }

        /// <summary>
        /// Gets the ICommand for VideoClickCommand
        /// </summary>
        public ICommand VideoClickCommand
        {
            // Enabled only when both conditions hold: not in audience mode and
            // IsSelfVideoMuteButtonEnabled true. For example, audience mode alone disables it even
            // when the button flag is true.
            get
            {
                // Async lambdas like this one become async void delegates. RelayCommand does not
                // await them, and an exception after the first await is raised on the captured
                // context rather than returned to the caller.
                return new RelayCommand(async () =>
                {
                    await VideoMethod();
                }, () => { return IsAudienceMode == false && IsSelfVideoMuteButtonEnabled == true; });
            }
        }

        public ICommand ConferencePageLoadedCommand { get; set; }

        /// <summary>
        /// Gets the ICommand for RecordingCallCommand
        /// </summary>
        public ICommand RecordingCallCommand
        {
            get
            {
                // Always passes false to StartRecordingMethod.
                return new RelayCommand(async () =>
               {
                   await StartRecordingMethod(false);
               });
            }
        }

        public ICommand DismissPoorNetworkPopup
        {
            get
            {
                return new RelayCommand(() =>
                {
                    DismissPoorNetworkPopupMethod();
                });
            }
        }

        public ICommand ShowHelpViewCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ShowHelpWindow();
                });
            }
        }
        public ICommand ConferenceLoadedCommand { get; set; }

        public ICommand SeeMoreWaitingParticipantsCommand
        {
            get
            {
                // Forwards its command parameter to ShowParticipantsMethod, while
                // ShowParticipantsCommand passes null to the same method.
                return new RelayCommand<string>(async (s) =>
                {
                    await ShowParticipantsMethod(s);
                });
            }
        }
        /// <summary>
        /// Gets the ICommand for ChatCloseCommand
        /// </summary>
        public ICommand ChatCloseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ChatCloseMethod();
                });
            }
        }

        public ICommand ViewOpenChatFilesCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ViewOpenChatFilesPage();
                });
            }
        }

        /// <summary>
        /// Gets the ICommand for StartOrStopComputerAudioCommand
        /// </summary>
        public ICommand StartOrStopComputerAudioCommand
        {
            get
            {
                // The parameter is typed bool?, so a binding without CommandParameter reaches
                // StartOrStopComputerAudioShare as null.
                return new RelayCommand<bool?>((o) =>
                {
                    StartOrStopComputerAudioShare(o);
                });
            }
        }

        public ICommand AdmitClickCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    AdmitMethod();
                });
            }
        }

        /// <summary>
        /// Initializes the chats view
        /// </summary>
        public ICommand ShowChatsCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ShowChatsMethod();
                });
            }
        }

        public ICommand HostControlsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    HostControlsMethod();
                });
            }
        }
        /// <summary>
        /// Initializes the more options.
        /// </summary>
        public ICommand MoreOptionsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MoreOptionsMethod();
                });
            }
        }
        /// <summary>
        /// Initializes to navigate to more call options
        /// </summary>
        public ICommand BackMoreOptionsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    BackMoreOptionsMethod();
                });
            }
        }
        /// <summary>
        /// Initializes the close More Options view
        /// </summary>
        public ICommand CloseMoreOptionsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CloseMoreOptionsMethod();
                });
            }
        }

        /// <summary>
        /// Initializes the participant view
        /// </summary>
        public ICommand ShowParticipantsCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ShowParticipantsMethod(null);
                });
            }
        }

        public ICommand ToggleBreakoutCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await BreakoutMethod();
                });
            }
        }

        public ICommand NextDiscoverabilityPopUpCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await NextDiscoverabilityPopUpMethod();
                });
            }
        }

        public ICommand CloseDiscoverabilityCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CloseDiscoverabilityMethod();
                });
            }
        }
        #endregion

        #region Messenger notification registration
        /// <summary>
        /// To receive messages for call notification and participant notification
        /// </summary>
        private void RegisterMessengerNotifications()
        {
            // Guard so repeated calls do not subscribe twice; the flag is set only at the very
            // end, after every subscription line has run.
            if (this._registeredMessageNotifications)
                return;
            // notifications received from inside meeting
            // call notification
            MessengerInstance.Register<CallNotification>(this, async (o) => { await CallNotificationReceived(o); });
            // call transfer within meeting
            MessengerInstance.Register<CallTransferred>(this, async (o) => { await CallTransferredReceived(o); });

            // refresh room detail notification
            MessengerInstance.Register<RoomDetailRefresh>(this, async (o) => { await RoomDetailRefreshReceived(o); });
            // end breakout room session notification
            MessengerInstance.Register<EndBreakOutSession>(this, async (o) => { await EndBRSessionReceived(o); });
            // The StopShare payload is ignored; each such message calls StopSharedScreen with the
            // same fixed arguments.
            MessengerInstance.Register<StopShare>(this, async (o) => { await StopSharedScreen(false, null, false, false); });

            // The messenger invokes handlers synchronously on the sender's thread. Method-group
            // handlers like this one finish before Send returns, while the async lambdas return to
            // the messenger at their first incomplete await.
            MessengerInstance.Register<WaitingRoomData>(this, MessageReceivedToRemoveWaitingRoomParticipant);
            // The messenger matches on the type argument the sender uses, and Register without the
            // derived-messages flag receives only messages sent as exactly that type, here the
            // participant interface.
            MessengerInstance.Register<IDorriVoParticipant>(this, async o => { await AddParticipant(o); });
            MessengerInstance.Register<CameraInUse>(this, async o => { await CameraInUseMessageReceived(); });
            MessengerInstance.Register<LocalCameraStateChange>(this, async o => { await LocalCameraStateChangeReceived(o); });
            MessengerInstance.Register<LocalMicrophoneStateChange>(this, async o => { await LocalMicrophoneStateChangeReceived(o); });
            // Each registration uses this instance as recipient, so
            // MessengerInstance.Unregister(this) removes all of them at once.
            MessengerInstance.Register<NoRecorderAttached>(this, RecorderServerMessageReceived);

            MessengerInstance.Register<ParticipantSpeaking>(this, SetParticipantSpeakingLabel);
            MessengerInstance.Register<TransferCall>(this, async o => { await TransferCall(o); });
            MessengerInstance.Register<PwdUpdatePmiModel>(this, UpdateMeetingPassword);
            MessengerInstance.Register<ChatNotificationMessage>(this, FromChatViewModelMessage);

            MessengerInstance.Register<CallDataModel>(this, SendStartCallGroupMessage);
            MessengerInstance.Register<VidyoMessage>(this, SendVidyoGroupChatMessage);

            MessengerInstance.Register<CoHostDto>(this, GrantRevokeCoHostRights);
            MessengerInstance.Register<MuteDialogModel>(this, ShowHostRightsDialog);
            MessengerInstance.Register<LocalSharingOn>(this, SetLocalShareOn);
            MessengerInstance.Register<ShowTransferCallMessageModel>(this, ShowTransferCallMessage);

            MessengerInstance.Register<LocalAudioOnlyMessage>(this, SetAudioOnlyMode);
            MessengerInstance.Register<ProfileUpdate>(this, (o) => { NotificationProfileUpdate(); });

            MessengerInstance.Register<LoggedInuserRefreshNotification>(this, (o) => { LoggedInuserRefreshNotification(); });
            MessengerInstance.Register<ShowConnectTimerUpdate>(this, o => { ShowConnectTimerUpdate(); });
            MessengerInstance.Register<CloseNotificationToast>(this, (o) => { HandleCustomLayoutActivate(); });
            MessengerInstance.Register<SharedScreenItem>(this, async (o) => { await StartShareSelectedItem(o); });

            MessengerInstance.Register<ToastAttributes>(this, DisplayToastOnAttributes);
            MessengerInstance.Register<NotificationMessageForConference>(this, async o => await BreakoutOrWhiteBoardRequestReceived(o));



            // notification from inside meeting
            _screenShareModel.ScreenShareInfo += ScreenShareInfo;
            // notification from JMBLL
            var taltalixCallMgr = TaltalixCallWrapper.GetInstance();
            // The call-wrapper events now hold references to this view-model's handlers, so it
            // stays reachable from them until each handler is removed with -=.
            taltalixCallMgr.OnStateChangedForSameUIDEvent += OnStateChangedForSameUIDMethod;
            taltalixCallMgr.OnStateChangedForBroadCastersEvent += OnStateChangedForBroadCastersMethod;
            TaltalixCallWrapper.GetInstance().OnAudioDeviceError += DisplayAudioError;
            TaltalixCallWrapper.GetInstance().OnAudioDeviceSwitched += DisplayAudioDeviceSwitch;
            TaltalixCallWrapper.GetInstance().OnVideoDeviceError += DisplayVideoError;

            // Call Quality Event
            TaltalixCallWrapper.GetInstance().GetCallStatsProvider().NetworkInfoQualityChange += OnNetworkInfoQualityChange;
            // Both network-quality events are attached to the provider returned by
            // GetCallStatsProvider, each to its own handler.
            TaltalixCallWrapper.GetInstance().GetCallStatsProvider().NetworkBarQualityChange += OnNetworkBarQualityChange;

            TaltalixCallWrapper.GetInstance().OnLocalUserSpeaking += OnLocalUserMicVolumeDetected;
            TaltalixCallWrapper.GetInstance().OnSelectedSpeakerMuted += OnSelectedSpeakerMuted;

            // This is the last subscription before the flag is set. If any line above throws, the
            // flag stays false, and a later call repeats the registrations that had already
            // succeeded, subscribing those handlers twice.
            TaltalixCallWrapper.GetInstance().OnScreenShareReceived += OnScreenShareReceiveEvent;
            this._registeredMessageNotifications = true;
        }
        #endregion
    }
}
