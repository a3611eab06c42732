/*
 * Breakout-room half of the conference view model, alongside the per-call state fields it shares
 * with the rest of the class. Bindable properties store a value and raise PropertyChanged, and a
 * few setters also push the value on to other view models or handlers. The ICommand properties
 * only forward to breakout methods. Assigning participants works as a loop: a row click toggles
 * one entry in AssignedParticipantsList, and SelectedItemMethod then recomputes the button label,
 * its enabled state and the select-all box. The overlay methods configure a view's view model and
 * open it; each method catches and logs its own exceptions under _cvmEntityIdentification.
 */
#region USING DIRECTIVES

using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.DTOs.Conference;
using DorriVo.Entities.Enums;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.Ui.Conference;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.ModelLayer.Chat.Interfaces;
using DorriVo.ModelLayer.Conference.Interfaces;
using NORVITRO.Core;
using NORVITRO.Models;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.ViewModels.Chat;
using NORVITRO.ViewModels.Conference;
using NORVITRO.ViewModels.Conference.Layout;
using NORVITRO.Views.Conference;
using log4net;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Web.WebView2.Core;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Contexts;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using File = System.IO.File;
using Key = System.Windows.Input.Key;
using Size = System.Windows.Size;
using ParticipantsModel = NORVITRO.ModelLayer.Conference.DTOs.ParticipantsModel;
using Resources = DorriVo.Common.Properties.Resources;
#endregion USING DIRECTIVES

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : BaseViewModel, IConferenceViewModel
    {
        #region METHODS

        #region Properties For Hosting filter

        #region Member variables

        /// <summary>
        /// Room-move state; ResetBreakoutControls clears both flags to false when breakout controls
        /// go back to their defaults.
        /// </summary>
        private bool _isTransfer;
        private bool _isRoomMovementInProgress;

        private string _host;
        private string _token;
        private string _displayName;
        private string _channelName;
        private string _participantsSpeaking;
        private bool _isSpeakerLabelVisible;
        private string _speakingParticipantId;
        private bool _enableDebug;
        private string _error;
        private System.Windows.Forms.Timer _reactionPopupTimer;
        private bool _isInfoImageSelected;
        private bool _thresholdInformedToHost;
        private bool _isAudienceMode;
        private bool _isPriorityBarVisible;
        private bool _isPriorityBarAlignmentCenter;
        private ButtonBarAction _buttonBarAction;
        private bool _isNotificationBarVisible;
        private bool _isLargeMeetingBarVisible;
        private bool _isWarningBarVisible;
        private bool _isNotificationButtonVisible;
        private GenericToastWindow _genericToastWindow;
        private GenericToastModel _genericToastInfo;
        private NetworkInfoWindow _networkInfoWindow;
        private NetworkQualityType _networkQualityMode;
        private NetworkToastModel _networkToastInfo;
        private bool _isMicAlertPopupManuallyClosed;
        private NetworkInfoWindow _micAlertsWindow;
        private NetworkToastModel _micAlertToastInfo;
        private bool _isNetworkQualityButtonSelected;
        private NetworkInfoWindow _deviceErrorsWindow;
        private NetworkToastModel _deviceErrorToastInfo;
        private bool _isBadConnection;
        private bool _isPoorNetworkPopupShow;
        private bool _isPoorNetworkPopupDismissed;
        private bool _isConnectionLost;
        private bool _isAudioConnectionLost;
        private string _audioConnectionError;
        private bool _isCallLockRoomRequired;
        private bool _isPoorLocalNetwork;
        private bool _isBetterLocalNetwork;
        /// <summary>
        /// Services and models held in readonly fields; each can be assigned only during
        /// construction and keeps that reference for the object's life.
        /// </summary>
        private readonly IConferenceService _conferenceService;
        private readonly IConfigService _configService;
        private readonly IWaitingRoomService _waitingRoomService;
        private readonly IBreakoutRoomService _breakoutRoomService;
        private readonly ITaltalixCloudLoginModel _taltalixCloudLogin;
        private readonly IConferenceModel _conferenceModel;
        private readonly IChatModel _chatModel;
        private readonly IAttachmentModel _attachmentModel;
        private DateTime _currentStartTime;
        private DateTime _currentEndTime;
        private System.Windows.Controls.ScrollViewer _scroll;
        private DateTime _lastAction;
        private System.Windows.Controls.UserControl _conferenceCustomView;
        private bool _deviceEventsRegistered;
        private bool _registeredMessageNotifications;
        private bool _cameraInUseMessageShown;
        private bool _autoUpgrade;
        private MeetingRightSideWindow _meetingRightSideWindow;
        private ParticipantsTabControlView _participantPanelView;
        private InCallChatView _inCallChatView;
        private InCallSettingsView _inCallSettingsView;
        private InCallVBView _inCallVBView;
        private bool _isScheduledMeeting;
        private ILiveStreamingService _liveStreamingService;
        private SharedScreenItem _shareScreenItem;
        private bool _isCoHostCache;
        protected bool _leaveStarted;
        /// <summary>
        /// Speakers keyed by string; protected, so derived view models can read or change the same
        /// dictionary.
        /// </summary>
        protected Dictionary<string, IDorriVoParticipant> _activeSpeakerList;
        public readonly IParticipantsMap ParticipantMap;
        private HostControlsViewModel _hostControlsVM;
        private ChangeLayoutViewModel _layoutVM;
        private MoreOptionsViewModel _moreOptionsVM;
        private InfoPopUpViewModel _infoPopUpVM;
        private ParticipantsViewModel _participantsVM;
        private string _waitingParticipantNames;
        private AudioVideoSettingsViewModel _audioVideoSettingsVM;
        private bool _isBreakoutSessionProgress;
        private bool _isWaitingPopUp;
        private bool _isAdmitAllbtnVisible;
        private string _agoraChanelStats;
        private bool _leftCall;
        private bool _isRestrictedMeeting;
        private bool _isBackgroundSelectionEnabled;
        private bool _isRecording;
        private bool _isVideoDebugStatsEnaled;
        private string _hostName;
        private bool _isHost;
        private string _roomTitle;
        private bool isForcedMuteEnabled;
        private bool isRoomForceMuted;
        private bool isVideoForceMuted;
        private bool videoMuteAll;
        private bool addMore;
        private bool selfMuteAudio;
        /// <summary>
        /// A plain delegate field rather than an event, so any code in the assembly can invoke it
        /// or replace the whole handler list, not only add or remove handlers.
        /// </summary>
        internal PropertyChangedEventHandler SelfMuteVideoChanged;
        private bool selfMuteVideo;
        private bool isShowParticipants;
        private bool isShowEndOption;
        private bool recordingLoaderVisibility;
        private bool showChatNotification;
        private bool isNewMessage;
        private string _documentSavedMessage;
        public readonly ParticipantListenerViewModel ParticipantListenerViewModel;
        private bool isVideoDisplay;
        private bool isAudioDisplay;
        private bool _isCoHost;
        private bool _isClassroomMode;
        private bool _isChatEnable;
        private bool _hostTransferVisible;
        private bool _isCaller;
        private System.Timers.Timer _hideBottomBarTimer;
        private bool _isShowConnectedTime;
        private bool _isRecorderEnabled;
        private bool _isPreviewToggleSelected;
        private bool _cameraStatus;
        private bool isShowOtherOptionSelected;
        private string _layoutLabel;
        private bool _isVCDialPadVisibilityEnabled;
        private bool _isDirectOutCall;
        private bool _isVideoSettingsOpened;
        private NetworkStatusModel _networkInfo;
        private string _networkDisplayIcon;
        private bool _isChatDisable;
        private bool _isParticipantsVisible;
        private bool _isBreakoutTabVisible;
        private bool _isChatsVisible;
        private bool _isMoreOptionsVisible;
        private bool _isChatsPopOutVisible;
        private ObservableCollection<ReactionData> _reactionsList;
        private ReactionData _selectedReaction;
        private bool _isReactionPopupOpen;
        private bool _isHostControlsVisible;
        private bool _isMorePopupVisible;
        private bool _isHostPopupVisible;
        private int _popUpMaxCount;
        private bool _isLoggedInUser;
        private IView _contentView;
        private string _conferenceTitle;
        private bool _isMaximizeButtonVisible;
        private bool _isMaximizeIconChange;
        private bool _isBackToFullScreenRequired;
        private bool _isCamerOn;
        private bool _intermediateShare;
        private DispatcherTimer _whiteBoardLoadTimer;
        private readonly IScreenShareModel _screenShareModel;
        private InCallVirtualBackground _virtualBackgroundWindow;
        private PIPBottomBarControls _pipBottomBarControl;
        private PIPTopBarControls _pipTopBarControl;
        private System.Windows.Forms.Panel _webCamPreview;
        private DispatcherTimer _screenShareTimer;
        private System.Windows.Forms.Panel _webCamPreviewWindow;
        private bool _isSharing;
        private bool _isWhiteBoardShared;
        private bool _isEdgeInstallationPopupOpen;
        private bool _sharingInProgress;
        private bool _sharingInitiated;
        private string _shareOverrideMessage;
        private bool _isOverride;
        private bool _isScreenShared;
        private string _shareLabel;
        private bool _isShareLabelVisible;
        private bool _isShareStopVisible;
        private bool _smallPipBottomBar;
        private bool _isInPIPMode;
        private bool _isPIPWaitingPopUp;
        private string _waitingParticipantId;
        private bool _isActiveSpeaker;
        private VirtualBackgroundViewModel _virtualBackgroundVM;

        /// <summary>
        /// Win32 call that sets the calling thread's execution-state flags with the OS;
        /// SetLastError lets Marshal.GetLastWin32Error report why a call failed.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern ExecutionStates SetThreadExecutionState(ExecutionStates esFlags);

        #endregion Member variables

        /// <summary>
        /// Backing list for BreakoutRoomsList; replaced wholesale by ResetBreakoutControls rather
        /// than cleared.
        /// </summary>
        ObservableCollection<BreakoutRoomViewModel> _breakoutRoomsList;

        public ObservableCollection<BreakoutRoomViewModel> BreakoutRoomsList
        {
            get => _breakoutRoomsList;
            // The setter replaces the collection reference and notifies, so bindings switch to the
            // new instance; items added to an existing instance notify through
            // ObservableCollection itself.
            set
            {
                _breakoutRoomsList = value;
                RaisePropertyChanged(nameof(BreakoutRoomsList));
            }
        }

        ObservableCollection<BreakoutRoomViewModel> _moveToBreakoutRoomList;

        public ObservableCollection<BreakoutRoomViewModel> MoveToBreakoutRoomList
        {
            get => _moveToBreakoutRoomList;
            set
            {
                _moveToBreakoutRoomList = value;
                RaisePropertyChanged(nameof(MoveToBreakoutRoomList));
            }
        }

        BreakoutRoomViewModel _moveToBreakoutRoom;

        public BreakoutRoomViewModel MoveToBreakoutRoom
        {
            get => _moveToBreakoutRoom;
            // Assigning a non-null room here starts MoveBreakoutRoom at once, whether a binding or
            // code sets it; assigning null only raises the notification.
            set
            {
                _moveToBreakoutRoom = value;
                RaisePropertyChanged(nameof(MoveToBreakoutRoom));

                // A null check means clearing the selection after a move does not trigger another
                // move.
                if (_moveToBreakoutRoom != null)
                {
                    MoveBreakoutRoom();
                }
            }
        }

        BreakoutRoomParticipant _breakoutSelectedParticipant;

        public BreakoutRoomParticipant BreakoutSelectedParticipant
        {
            get => _breakoutSelectedParticipant;
            set
            {
                _breakoutSelectedParticipant = value;
                RaisePropertyChanged(nameof(BreakoutSelectedParticipant));
            }
        }

        BreakoutRoomViewModel _selectedBreakoutRoom;

        public BreakoutRoomViewModel SelectedBreakoutRoom
        {
            get => _selectedBreakoutRoom;
            set
            {
                _selectedBreakoutRoom = value;
                RaisePropertyChanged(nameof(SelectedBreakoutRoom));
            }
        }



        public bool IsStartBreakoutVisible
        {
            get => _isStartBreakoutVisible;
            set
            {
                _isStartBreakoutVisible = value;
                RaisePropertyChanged(nameof(IsStartBreakoutVisible));
            }
        }
        bool _isBRSessionStart;
        /// <summary>
        /// Besides notifying bindings, the setter passes the new value to IsBRSessionStartChange if
        /// any handler is attached; the null-conditional call skips it when none is.
        /// </summary>
        public bool IsBRSessionStart
        {
            get => _isBRSessionStart;
            set
            {
                _isBRSessionStart = value;
                RaisePropertyChanged(nameof(IsBRSessionStart));

                IsBRSessionStartChange?.Invoke(value);
            }
        }

        bool _isEndBreakoutVisible;

        public bool IsEndBreakoutVisible
        {
            get => _isEndBreakoutVisible;
            set
            {
                _isEndBreakoutVisible = value;
                RaisePropertyChanged(nameof(IsEndBreakoutVisible));
            }
        }

        public bool NoBreakoutRooms
        {
            get => _noBreakoutRooms;
            set
            {
                _noBreakoutRooms = value;
                RaisePropertyChanged(nameof(NoBreakoutRooms));
            }
        }

        string _mainRoomCount;

        public string MainRoomCount
        {
            get => _mainRoomCount;
            set
            {
                _mainRoomCount = value;
                RaisePropertyChanged(nameof(MainRoomCount));
            }
        }

        string _participantsRoomName;

        /// <summary>
        /// The setter also forwards the new name to IsParticipantsRoomNameChange, if subscribed;
        /// OpenDeleteBreakoutRoomMethod reads this name when it builds the leave text.
        /// </summary>
        public string ParticipantsRoomName
        {
            get => _participantsRoomName;
            set
            {
                _participantsRoomName = value;
                RaisePropertyChanged(nameof(ParticipantsRoomName));
                IsParticipantsRoomNameChange?.Invoke(value);
            }
        }

        string _addParticipants;

        public string AddParticipants
        {
            get => _addParticipants;
            set
            {
                _addParticipants = value;
                RaisePropertyChanged(nameof(AddParticipants));
            }
        }

        bool _isParticipantsRoomChange;

        public bool IsParticipantsRoomChange
        {
            get => _isParticipantsRoomChange;
            set
            {
                _isParticipantsRoomChange = value;
                RaisePropertyChanged(nameof(IsParticipantsRoomChange));
            }
        }

        bool _isHostRoomChange;

        public bool IsHostRoomChange
        {
            get => _isHostRoomChange;
            set
            {
                _isHostRoomChange = value;
                RaisePropertyChanged(nameof(IsHostRoomChange));
            }
        }

        bool _isAddParticipantsEnable;

        public bool IsAddParticipantsEnable
        {
            get => _isAddParticipantsEnable;
            set
            {
                _isAddParticipantsEnable = value;
                RaisePropertyChanged(nameof(IsAddParticipantsEnable));
            }
        }

        bool _isUnassignAllVisible;

        public bool IsUnassignAllVisible
        {
            get => _isUnassignAllVisible;
            set
            {
                _isUnassignAllVisible = value;
                RaisePropertyChanged(nameof(IsUnassignAllVisible));
            }
        }

        string _participantsRoomChange;

        public string ParticipantsRoomChange
        {
            get => _participantsRoomChange;
            set
            {
                _participantsRoomChange = value;
                RaisePropertyChanged(nameof(ParticipantsRoomChange));
            }
        }

        bool _isRoomSwitch;

        public bool IsRoomSwitch
        {
            get => _isRoomSwitch;
            set
            {
                _isRoomSwitch = value;
                RaisePropertyChanged(nameof(IsRoomSwitch));
            }
        }

        bool _isMainRoomEntryVisible;

        public bool IsMainRoomEntryVisible
        {
            get => _isMainRoomEntryVisible;
            set
            {
                _isMainRoomEntryVisible = value;
                RaisePropertyChanged(nameof(IsMainRoomEntryVisible));
            }
        }

        bool _isStartBreakoutEnable;

        public bool IsStartBreakoutEnable
        {
            get => _isStartBreakoutEnable;
            set
            {
                _isStartBreakoutEnable = value;
                RaisePropertyChanged(nameof(IsStartBreakoutEnable));
            }
        }


        public bool IsAddRoomVisible
        {
            get => _isAddRoomVisible;
            set
            {
                _isAddRoomVisible = value;
                RaisePropertyChanged(nameof(IsAddRoomVisible));
            }
        }

        ObservableCollection<ParticipantsModel> _mainRoomParticipantsList;

        /// <summary>
        /// Replacing the list also raises MainRoomCount so bindings re-read the count text, though
        /// this setter does not change the stored count string.
        /// </summary>
        public ObservableCollection<ParticipantsModel> MainRoomParticipantsList
        {
            get => _mainRoomParticipantsList;
            set
            {
                _mainRoomParticipantsList = value;
                RaisePropertyChanged(nameof(MainRoomParticipantsList));
                RaisePropertyChanged(nameof(MainRoomCount));
            }
        }

        ObservableCollection<ParticipantsModel> _assignedParticipantsList;

        /// <summary>
        /// Participants shown for assignment; SelectedParticpantethod and SelectedItemMethod read
        /// and change IsSelected on its items and expect it to be non-null.
        /// </summary>
        public ObservableCollection<ParticipantsModel> AssignedParticipantsList
        {
            get => _assignedParticipantsList;
            set
            {
                _assignedParticipantsList = value;
                RaisePropertyChanged(nameof(AssignedParticipantsList));
            }
        }

        string _assignRoomName;

        public string AssignRoomName
        {
            get => _assignRoomName;
            set
            {
                _assignRoomName = value;
                RaisePropertyChanged(nameof(AssignRoomName));
            }
        }

        RoomParticipant _hostDeatils;

        public RoomParticipant HostDeatils
        {
            get => _hostDeatils;
            set
            {
                _hostDeatils = value;
                RaisePropertyChanged(nameof(HostDeatils));
            }
        }

        public bool SetHostDetails
        {
            get => _setHostDetails;
            set
            {
                _setHostDetails = value;
                RaisePropertyChanged(nameof(SetHostDetails));
            }
        }


        bool _isUserInBreakout;

        /// <summary>
        /// The setter also raises IsHostInMainRoom, which is computed from this flag and has no
        /// notification of its own. It then copies the value into ParticipantsVM and shows the
        /// lock-meeting option in HostControlsVM only when not in a breakout. There is no
        /// try/catch, so both view models must already exist when this is set.
        /// </summary>
        public bool IsUserInBreakout
        {
            get => _isUserInBreakout;
            set
            {
                _isUserInBreakout = value;
                RaisePropertyChanged(nameof(IsUserInBreakout));
                RaisePropertyChanged(nameof(IsHostInMainRoom));
                ParticipantsVM.IsUserInBreakout = value;
                HostControlsVM.IsShowLockMeeting = !value;
            }
        }

        string _breakoutRoomID;

        public string BreakoutRoomID
        {
            get => _breakoutRoomID;
            set
            {
                _breakoutRoomID = value;
                RaisePropertyChanged(nameof(BreakoutRoomID));
            }
        }

        bool _isAddParticipantsPopupOpen;

        public bool IsAddParticipantsPopupOpen
        {
            get => _isAddParticipantsPopupOpen;
            set
            {
                _isAddParticipantsPopupOpen = value;
                RaisePropertyChanged(nameof(IsAddParticipantsPopupOpen));
            }
        }

        /// <summary>
        /// Pure negation with no backing field; its change notification comes from the
        /// IsUserInBreakout setter.
        /// </summary>
        public bool IsHostInMainRoom => !IsUserInBreakout;

        bool _selectAll;

        public bool SelectAll
        {
            get => _selectAll;
            set
            {
                _selectAll = value;
                RaisePropertyChanged(nameof(SelectAll));
            }
        }

        bool _isMainRoomToggleClicked;

        public bool IsMainRoomToggleClicked
        {
            get => _isMainRoomToggleClicked;
            set
            {
                _isMainRoomToggleClicked = value;
                RaisePropertyChanged(nameof(IsMainRoomToggleClicked));
            }
        }


        /// <summary>
        /// Every read of a command property builds a new RelayCommand, so bindings that read it
        /// again get a fresh instance. The async lambda becomes an async void Action, so Execute
        /// returns at the first await, before the work ends.
        /// </summary>
        public ICommand AddRoomCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await AddBreakoutRoom();
                });
            }
        }

        public ICommand GetRoomsCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await GetBreakoutRooms();
                });
            }
        }

        public ICommand OpenAddParticipantsPopupCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenAddParticipantsPopup();
                });
            }
        }

        public ICommand OpenMoveParticipantsPopupCommand
        {
            get
            {
                // The command parameter is passed straight through as the user id of the
                // participant to move.
                return new RelayCommand<string>((userId) =>
                {
                    OpenMoveParticipantsPopup(userId);
                });
            }
        }

        public ICommand OpenDeleteBreakoutRoomCommand
        {
            get
            {
                // Opens the shared confirmation overlay in its delete variant;
                // EndBreakoutRoomCommand opens the same overlay in its end variant.
                return new RelayCommand(() =>
                {
                    OpenDeleteBreakoutRoomMethod(isDelete: true, isEnd: false);
                });
            }
        }

        public ICommand AddParticipantsToBreakoutRoomCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await AddParticipantsToBreakoutRoomMethod();
                });
            }
        }

        public ICommand StartBreakoutRoomCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await StartBreakoutRoomMethod();
                });
            }
        }

        public ICommand EndBreakoutRoomCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenDeleteBreakoutRoomMethod(false, isEnd: true);
                });
            }
        }

        public ICommand EditBreakoutRoomCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    EditBreakoutRoomMethod();
                });
            }
        }

        public ICommand HostJoinBreakRoomCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await HostJoinBreakRoomMethod();
                });
            }
        }

        public ICommand JoinMainRoomCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await JoinMainRoomMethod();
                });
            }
        }

        public ICommand SelectedParticpantCommand
        {
            get
            {
                // The method group is bound directly, so the command parameter (the clicked row's
                // model) is the argument.
                return new RelayCommand<ParticipantsModel>(SelectedParticpantethod);
            }
        }

        public ICommand UnassignAllCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await UnassignAllMethod();
                });
            }
        }

        public ICommand SelectedAllCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    SelectedAllMethod();
                });
            }
        }

        /// <summary>
        /// Restores the host's breakout panel to its starting state: add-room shown, unassign and
        /// start hidden or disabled, the user treated as in the main room, and an empty room list.
        /// Setting IsUserInBreakout to false here also updates ParticipantsVM and makes the
        /// lock-meeting option visible again.
        /// </summary>
        public void ResetBreakoutControls()
        {
            IsAddRoomVisible = true;

            IsUnassignAllVisible = false;

            IsStartBreakoutEnable = false;

            IsUserInBreakout = false;

            IsHostRoomChange = false;

            IsParticipantsRoomChange = false;

            NoBreakoutRooms = true;

            // A new empty collection rather than Clear, so the list binding receives a property
            // change with the new instance.
            BreakoutRoomsList = new ObservableCollection<BreakoutRoomViewModel>();
            _isRoomMovementInProgress = false;

            _isTransfer = false;
        }

        #endregion

        /// <summary>
        /// Toggles the clicked participant, then always recomputes the assignment controls. A null
        /// item or an empty Uri skips the toggle but still runs the recompute.
        /// </summary>
        void SelectedParticpantethod(ParticipantsModel selectedItem)
        {
            try
            {
                if (!String.IsNullOrEmpty(selectedItem?.Uri))
                {
                    // The list entry is looked up by Uri, but the new value is the negation of the
                    // passed item's flag. When both are the same object, the flag simply toggles:
                    // true becomes false. If no entry has that Uri, selectItem is null, the
                    // assignment throws, and the catch logs it, so SelectedItemMethod is skipped.
                    var selectItem = AssignedParticipantsList.FirstOrDefault(x => x.Uri == selectedItem.Uri);
                    selectItem.IsSelected = !selectedItem.IsSelected;
                }
                SelectedItemMethod();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex, "SelectedParticpantethod");
            }
        }

        /// <summary>
        /// Derives three bound values from the IsSelected flags in AssignedParticipantsList. With 3
        /// entries selected, AddParticipants becomes the lblAddParticipants text followed by " (3)"
        /// and the button is enabled; with none selected it is the bare text and the button is
        /// disabled.
        /// </summary>
        void SelectedItemMethod(bool isFromSelectAll = false)
        {
            try
            {
                if (AssignedParticipantsList.Any(x => x.IsSelected))
                {
                    AddParticipants = String.Concat(Resources.lblAddParticipants, " (", AssignedParticipantsList.Count(x => x.IsSelected), ")");
                }
                else
                {
                    AddParticipants = Resources.lblAddParticipants;
                }

                IsAddParticipantsEnable = AssignedParticipantsList.Any(x => x.IsSelected);

                // A caller doing select-all passes true so this step does not overwrite the
                // SelectAll value it has just set.
                if (!isFromSelectAll)
                {
                    // The current host is excluded before checking, so an unselected host row does
                    // not clear the box. All returns true on an empty sequence, so a list holding
                    // only the host sets SelectAll to true.
                    SelectAll = AssignedParticipantsList.Where(u => !u.IsCurrentHost).All(x => x.IsSelected);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex, "SelectedItemMethod");
            }
        }

        /// <summary>
        /// Opens the rename overlay preloaded with the selected room's id and current name.
        /// EditRoomName is emptied so the input starts blank on every open. A null
        /// SelectedBreakoutRoom throws on the first read, and the catch logs it without opening
        /// anything.
        /// </summary>
        private void EditBreakoutRoomMethod()
        {
            try
            {
                var view = ViewModelLocator.GetView<EditBreakRoomViewModel>(false);
                var vmDC = view.DataContext as EditBreakRoomViewModel;
                vmDC._ID = SelectedBreakoutRoom._ID;
                vmDC.RoomName = SelectedBreakoutRoom.Name;
                vmDC.EditRoomName = string.Empty;
                vmDC.OpenOverlayViews(view);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex, "EditBreakoutRoomMethod");
            }
        }

        /// <summary>
        /// Configures one confirmation overlay for one of three actions. isDelete wins over isEnd,
        /// and both false selects leave, so (false, true) means end and (false, false) means leave.
        /// Each branch sets all three mode flags, leaving exactly one true, and fills the title,
        /// description and sub-description from resources.
        /// </summary>
        public void OpenDeleteBreakoutRoomMethod(bool isDelete, bool isEnd)
        {
            try
            {
                var view = ViewModelLocator.GetView<LeaveBreakoutRoomViewModel>(false);
                var vmDC = view.DataContext as LeaveBreakoutRoomViewModel;
                if (isDelete)
                {
                    vmDC.IsDeleteBreakout = true;
                    vmDC.IsEndBreakout = false;
                    vmDC.IsLeaveBreakout = false;
                    vmDC.ChannelText = Resources.DeleteBreakout;
                    // With no selected room, the null-conditional passes null to string.Format,
                    // which formats it as empty text instead of throwing.
                    vmDC.ActionDescription = string.Format(Resources.DeleteBreakoutDescription, SelectedBreakoutRoom?.Name);
                    vmDC.SubDescription = Resources.DeleteSubDescription;
                }
                else if (isEnd)
                {
                    vmDC.IsDeleteBreakout = false;
                    vmDC.IsEndBreakout = true;
                    vmDC.IsLeaveBreakout = false;
                    vmDC.ChannelText = Resources.EndBreakoutRoom;
                    vmDC.ActionDescription = Resources.EndBreakoutDescription;
                    vmDC.SubDescription = Resources.EndBreakoutSubDescription;
                }
                else
                {
                    vmDC.IsDeleteBreakout = false;
                    vmDC.IsEndBreakout = false;
                    vmDC.IsLeaveBreakout = true;
                    vmDC.ChannelText = Resources.LeaveBreakoutRoom;
                    // The leave text names the room held in ParticipantsRoomName, not
                    // SelectedBreakoutRoom.
                    vmDC.ActionDescription = string.Format(Resources.LeaveDescription, ParticipantsRoomName);
                    vmDC.SubDescription = Resources.LeaveSubDescription;
                }
                // The participant search filter is cleared before the overlay opens, in every
                // branch.
                ParticipantsVM.UserSearchText = string.Empty;
                vmDC.OpenOverlayViews(view);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex, "OpenDeleteBreakoutRoomMethod");
            }
        }

        #endregion METHODS
    }
}
