/*
 * Keeps the in-call participants panel's bound lists of speakers, audience members, waiting-room
 * entries and people being called in step with the shared participant map. A forms timer polls the
 * room's participant list under one semaphore. When the reply's hash, sort order, participant
 * type, breakout state or screen-share state demands it, the context re-syncs and the panel
 * re-renders under a second semaphore. A one-second display timer refreshes counts and calling
 * lists, call-timer messages mark unanswered calls and may end a direct call, and socket and
 * waiting-room messages patch single entries. Context must be set and RegisterMethodsToCommand
 * called before events and commands work.
 */
using GalaSoft.MvvmLight.Command;
using DorriVo.Constant;
using NORVITRO.ModelLayer.Conference.DTOs;
using DorriVo.ModelLayer.Conference.Interfaces;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using NORVITRO.Utilities;
using NORVITRO.ViewModels.Conference.Customlayout;
using DorriVo.Common;
using DorriVo.Entities;
using DorriVo.Entities.Conference;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Login;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.MediaEngine.Conference;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using WMPLib;
using Timer = System.Windows.Forms.Timer;

namespace NORVITRO.ViewModels.Conference
{
    public class ParticipantsViewModel : Core.RootViewModel
    {
        /// <summary>
        /// Invitees known for this meeting. ResetProperties seeds it from the conference model,
        /// AddConferenceUsersToInvitee rebuilds it and AddtoInviteList extends it.
        /// PrepareInviteeList turns the entries not yet in the call into calling-list rows.
        /// </summary>
        private List<Participant> _inviteeParticipantList;
        private readonly IGlobalSearchModel _globalSearchModel;
        private readonly IConferenceService _conferenceService;
        private readonly IDirectCallingModel _directCallingModel;
        private readonly IRoomConnectStatus _roomConnectService;
        /// <summary>
        /// Created in StartTimers with a 1000 ms interval; each tick runs OnDisplayTimerTick.
        /// StopRefreshTimmers and StopDisplayTimer stop it.
        /// </summary>
        public Timer DisplayTimer { get; set; }
        public Services.Interfaces.IServiceUtility GAUtility { get; }
        /// <summary>
        /// Source list of people invited or dialled in this call. The calling and recalling display
        /// lists are rebuilt from clones of it. Entries are removed once the person shows up in the
        /// participant map, and call-timer notifications find their entries through the Tag field.
        /// </summary>
        public List<ConferenceUserDto> ConferenceUsersList { get; set; }
        public ILayoutContext Context { get; set; }
        public WindowsMediaPlayer Myplayer { get; set; }
        public CallDataModel CallData { get; set; }
        /// <summary>
        /// Normal polling interval in milliseconds. StartTimers replaces the 5000 default, and
        /// SetParticipantsFetchInterval replaces it again on every display tick. The fetch tick
        /// returns to it after the short back-off ends.
        /// </summary>
        private int _participantsFetchTimerInterval = 5000;
        /// <summary>
        /// Polls the server for the participant list. It is null until StartTimers runs, and every
        /// tick and every queued start or stop checks for null first.
        /// </summary>
        private Timer _participantsFetchTimer;
        /// <summary>
        /// Counts consecutive successful fetches that found only one participant in the map. It
        /// drives the short back-off in ParticipantsFetchTimer_TickUI and is reset to zero by
        /// SetParticipantsFetchTimerInterval and ClearParticipants.
        /// </summary>
        private int _participantsFetchTimerIndex = 0;
        /// <summary>
        /// Read from the call wrapper singleton on every access and never cached here.
        /// ParticipantsRenderingRefresh raises a change for it so bindings re-read it.
        /// </summary>
        public bool IsClientProfileSupported { get => TaltalixCallWrapper.GetInstance().IsClientProfileSupported(); }
        /// <summary>
        /// Needs both the app config flag and host status on Context; a missing config counts as
        /// false. IsCaller's setter raises a change for it.
        /// </summary>
        public bool IsBreakRoomEnabled { get => (GlobalInstance.AppConfig?.isBreakRoomEnabled ?? false) && Context.IsHost; }
        /// <summary>
        /// Number of back-off steps. While only one participant is present, fetch intervals grow 1
        /// s, 2 s, up to 5 s before returning to the normal interval.
        /// </summary>
        private const int MAX_PARTICIPANTS_REFRESH_RETRIES = 5;

        /// <summary>
        /// Binary semaphore (one slot) that serialises server fetches in ParticipantsReFetchMethod.
        /// ResetParticipantFetchLock releases it only when the slot is taken. This keeps the early
        /// release inside ParticipantsFetchMethod and the release in the finally block from
        /// exceeding the maximum count of one, which would throw SemaphoreFullException.
        /// </summary>
        public SemaphoreSlim _participantFetchLock { get; set; } = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Binary semaphore that serialises ParticipantsRenderingRefresh. Search-text changes, the
        /// loaded command and other callers therefore never rebuild the bound lists at the same
        /// time.
        /// </summary>
        public SemaphoreSlim ParticipantRefreshLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Shared participant map, keyed by participant URI: RefreshParticipantMap looks up and
        /// adds by participantUri. Its Count drives the back-off, the large-call interval and the
        /// displayed participant count.
        /// </summary>
        public readonly IParticipantsMap ParticipantMap;
        /// <summary>
        /// Speaker rows bound to the panel. The instance is never replaced, only cleared and
        /// refilled, and changes go through the dispatcher thread.
        /// </summary>
        public ObservableCollection<ParticipantsModel> ParticipantsList { get; } = new ObservableCollection<ParticipantsModel>();
        /// <summary>
        /// StartTimers replaces it with a 55-second timer whose tick asks Context to update the
        /// current participant.
        /// </summary>
        public Timer ParticipantUpdateTimer = new Timer();
        /// <summary>
        /// SocketNotifications looks handlers up here after parsing a notification's action type
        /// into PortalActions. Each handler receives the source name and whether a toast is wanted.
        /// </summary>
        public Dictionary<PortalActions, Action<string, bool>> PortalActionsHandler = new Dictionary<PortalActions, Action<string, bool>>();

        private string _displayCount;
        private bool _isGSPanelOpen;
        private bool _isDisplayCountVisible;
        private ObservableCollection<UserNodeDto> _usersList;
        private bool _isBRSessionStart;
        private bool addMore;
        private string _channelName;
        private string _participantsRoomName;
        private bool _isVCDialPadVisible;
        private bool _isAudienceMode;
        private bool _forBetaTesting;
        private bool _isRestrictedMeeting;
        private bool _isWaitingRoomGridVisible;
        private bool _isUsersToggleClicked;
        private string _participantsSearch;
        private bool _isBreakoutTabVisible;
        private bool _isNonSpeakerGridVisible;
        private bool _isNonSpeakerVisible;
        private bool _isNonSpeakerToggleClicked;
        private ParticipantsModel _selectedNonSpeaker;
        private bool _isWaitingRoomMorePopOutVisible;
        private bool _isSortByPopOutVisible;
        private bool _isFilterByNameVisible;
        private bool _isNonSpeakerSearchVisible;
        private int _totalNumberOfWaitingList;
        private bool _isOtherInviteVisible;
        private string _participantsEmptyMessage;
        private bool _isWaitingRoomToggleClicked;
        private bool _isOthersToggleClicked;
        private bool _isCaller;
        private string _totalWaitingRoomCount;
        private ObservableCollection<WaitingRoomDto> _waitingParticipants;
        private WaitingRoomDto _selectedWaitingParticipant;
        private string _participantCountExceeds;
        private int _usersCount;
        private string _participantCount;
        private string _waitingRoomCount;
        private bool _isParticipantsEmptyMessageVisible;
        /// <summary>
        /// Starts as the users-in-call label; GetAttendiesCount always returns the same resource.
        /// </summary>
        private string _allAttendiesCount = Properties.Resources.StrUsersincall;
        private string _isAudienceEmptyMessage;
        private ObservableCollection<ContextMenuData> _waitingRoomMoreCollection = new ObservableCollection<ContextMenuData>();
        private ObservableCollection<ContextMenuData> _sortByParticipantCollection = new ObservableCollection<ContextMenuData>();
        private bool _isViewCollapseVisible;
        private bool _isSelfVideoMuteButtonEnabled = true;
        private string _otherInvitesCount;
        private ObservableCollection<ConferenceUserDto> _conferenceCallingList;
        private ObservableCollection<ConferenceUserDto> _conferenceReCallingList;
        private ConferenceUserDto _selectedUser;
        private bool _isAutofillContactDetails;
        private ObservableCollection<GlobalSearchDisplayDto> _globalSearchNodeList;
        private string _userSearchTextEmptyMsg = string.Empty;
        private bool _interoperabilityEnabled;
        private bool _dialVCRoomEnabled;
        private bool isSearchContactEnabled = true;
        private string _userSearchText = string.Empty;
        private bool _isInvitePeopleSearchCloseVisible;
        private ParticipantsModel _selectedParticipant;
        private GlobalSearchDisplayDto _selectedConferenceUserNodeModel;
        private SortBy _sortingType;
        private string _audienceCount = string.Empty;
        private bool _isContactsGridVisible = true;
        private string _nonSpeakerSearch = string.Empty;
        private bool _isVideoDebugStatsEnaled;
        private bool _isUserInBreakout;
        private bool _isRoomLocked;
        private string _currentParticipantURI = string.Empty;
        private ObservableCollection<ParticipantsModel> _nonSpeakersList = new ObservableCollection<ParticipantsModel>();
        /// <summary>
        /// Static, so every instance logs under the same entity name.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(ParticipantsViewModel) };

        /// <summary>
        /// Resolves its services from the default SimpleIoc container, so they must be registered
        /// before the view model is built. It subscribes to messenger notifications at once.
        /// Commands, Context events and menu entries are wired later in RegisterMethodsToCommand.
        /// </summary>
        public ParticipantsViewModel(IMeetingDialogService dialogService) : base(dialogService)
        {
            GAUtility = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<Services.Interfaces.IServiceUtility>();
            _directCallingModel = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IDirectCallingModel>();
            _conferenceService = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IConferenceService>();
            ParticipantMap = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IParticipantsMap>();
            _globalSearchModel = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IGlobalSearchModel>();
            _roomConnectService = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IRoomConnectStatus>();
            RegisterMessengerNotifications();
        }

        public string DisplayCount { get => _displayCount; set { _displayCount = value; RaisePropertyChanged(nameof(DisplayCount)); } }
        public bool IsGSPanelOpen { get => _isGSPanelOpen; set { _isGSPanelOpen = value; RaisePropertyChanged(nameof(IsGSPanelOpen)); } }
        public bool IsDisplayCountVisible { get => _isDisplayCountVisible; set { _isDisplayCountVisible = value; RaisePropertyChanged(nameof(IsDisplayCountVisible)); } }
        public ObservableCollection<UserNodeDto> UserNodeList { get => _usersList; set { _usersList = value; RaisePropertyChanged(nameof(UserNodeList)); } }
        public string CurrentParticipantURI
        {
            get => _currentParticipantURI;
            set { _currentParticipantURI = value; RaisePropertyChanged(nameof(CurrentParticipantURI)); }
        }
        public ObservableCollection<ContextMenuData> WaitingRoomMoreCollection
        {
            get => _waitingRoomMoreCollection;
            set { _waitingRoomMoreCollection = value; RaisePropertyChanged(nameof(WaitingRoomMoreCollection)); }
        }
        public ObservableCollection<ContextMenuData> SortByParticipantCollection
        {
            get => _sortByParticipantCollection;
            set { _sortByParticipantCollection = value; RaisePropertyChanged(nameof(SortByParticipantCollection)); }
        }
        public bool IsSelfVideoMuteButtonEnabled
        {
            get => _isSelfVideoMuteButtonEnabled;
            set
            {
                _isSelfVideoMuteButtonEnabled = value; RaisePropertyChanged(nameof(IsSelfVideoMuteButtonEnabled));
            }
        }

        public bool IsBRSessionStart
        {
            get => _isBRSessionStart;
            set
            {
                _isBRSessionStart = value; RaisePropertyChanged(nameof(IsBRSessionStart));
            }
        }

        public bool AddMore { get => addMore; set { addMore = value; RaisePropertyChanged(nameof(AddMore)); } }
        public string ChannelName { get => _channelName; set { _channelName = value; RaisePropertyChanged(nameof(ChannelName)); } }
        public string ParticipantsRoomName { get => _participantsRoomName; set { _participantsRoomName = value; RaisePropertyChanged(nameof(ParticipantsRoomName)); } }
        public bool IsVCDialPadVisible { get => _isVCDialPadVisible; set { _isVCDialPadVisible = value; RaisePropertyChanged(nameof(IsVCDialPadVisible)); } }
        /// <summary>
        /// The stored flag only counts when the client profile is supported. Without that support
        /// the getter returns false whatever Context reported.
        /// </summary>
        public bool IsAudienceMode { get => _isAudienceMode && IsClientProfileSupported; set { _isAudienceMode = value; RaisePropertyChanged(nameof(IsAudienceMode)); } }
        public bool ForBetaTesting { get => _forBetaTesting; set { _forBetaTesting = value; RaisePropertyChanged(nameof(ForBetaTesting)); } }
        public bool IsRestricedMeeting { get => _isRestrictedMeeting; set { _isRestrictedMeeting = value; RaisePropertyChanged(nameof(IsRestricedMeeting)); } }

        public bool IsWaitingRoomGridVisible { get => _isWaitingRoomGridVisible; set { _isWaitingRoomGridVisible = value; RaisePropertyChanged(nameof(IsWaitingRoomGridVisible)); } }
        public bool IsUsersToggleClicked
        {
            get => _isUsersToggleClicked;
            set
            {
                _isUsersToggleClicked = value; 
                RaisePropertyChanged(nameof(IsUsersToggleClicked));
                // Closing the participants toggle clears the search text, which re-renders the
                // unfiltered list through ParticipantSearch's setter.
                if (!IsUsersToggleClicked)
                {
                    ParticipantSearch = string.Empty;
                }
            }
        }
        /// <summary>
        /// Every change re-renders the panel. The returned task is not awaited, so the setter
        /// returns before the rendering lock is taken or the lists are rebuilt.
        /// </summary>
        public string ParticipantSearch
        {
            get => _participantsSearch;
            set
            {
                _participantsSearch = value;
                RaisePropertyChanged(nameof(ParticipantSearch));
                ParticipantsRenderingRefresh();
            }
        }

        public bool IsBreakoutTabVisible { get => _isBreakoutTabVisible; set { _isBreakoutTabVisible = value; RaisePropertyChanged(nameof(IsBreakoutTabVisible)); } }

        public bool IsNonSpeakerGridVisible { get => _isNonSpeakerGridVisible; set { _isNonSpeakerGridVisible = value; RaisePropertyChanged(nameof(IsNonSpeakerGridVisible)); } }

        public bool IsNonSpeakerVisible { get => _isNonSpeakerVisible; set { _isNonSpeakerVisible = value; RaisePropertyChanged(nameof(IsNonSpeakerVisible)); } }
        public bool IsNonSpeakerToggleClicked
        {
            get => _isNonSpeakerToggleClicked;
            set
            {
                _isNonSpeakerToggleClicked = value; RaisePropertyChanged(nameof(IsNonSpeakerToggleClicked));
                // Closing the audience toggle hides the audience search box and clears its text.
                // Clearing the text re-renders the panel through NonSpeakerSearch's setter.
                if (IsNonSpeakerSearchVisible && !_isNonSpeakerToggleClicked)
                {
                    IsNonSpeakerSearchVisible = false;
                }
                if (!IsNonSpeakerToggleClicked)
                {
                    NonSpeakerSearch = string.Empty;
                }
            }
        }

        public bool IsSearchContactEnabled { get => isSearchContactEnabled; set { isSearchContactEnabled = value; RaisePropertyChanged(nameof(IsSearchContactEnabled)); } }

        public string AudienceCount { get => _audienceCount; set { _audienceCount = value; RaisePropertyChanged(nameof(AudienceCount)); } }
        public ParticipantsModel SelectedNonSpeaker { get => _selectedNonSpeaker; set { _selectedNonSpeaker = value; RaisePropertyChanged(nameof(SelectedNonSpeaker)); } }
        public bool IsWaitingRoomMorePopOutVisible { get => _isWaitingRoomMorePopOutVisible; set { _isWaitingRoomMorePopOutVisible = value; RaisePropertyChanged(nameof(IsWaitingRoomMorePopOutVisible)); } }
        public bool IsSortByPopOutVisible { get => _isSortByPopOutVisible; set { _isSortByPopOutVisible = value; RaisePropertyChanged(nameof(IsSortByPopOutVisible)); } }
        public bool IsFilterByNameVisible { get => _isFilterByNameVisible; set { _isFilterByNameVisible = value; RaisePropertyChanged(nameof(IsFilterByNameVisible)); } }
        public bool IsNonSpeakerSearchVisible { get => _isNonSpeakerSearchVisible; set { _isNonSpeakerSearchVisible = value; RaisePropertyChanged(nameof(IsNonSpeakerSearchVisible)); } }
        public int TotalNumberOfWaitingList { get => _totalNumberOfWaitingList; set { _totalNumberOfWaitingList = value; RaisePropertyChanged(nameof(TotalNumberOfWaitingList)); } }

        public bool IsOtherInviteVisible { get => _isOtherInviteVisible; set { _isOtherInviteVisible = value; RaisePropertyChanged(nameof(IsOtherInviteVisible)); } }

        public string ParticipantsEmptyMessage { get => _participantsEmptyMessage; set { _participantsEmptyMessage = value; RaisePropertyChanged(nameof(ParticipantsEmptyMessage)); } }
        public bool IsWaitingRoomToggleClicked
        {
            get => _isWaitingRoomToggleClicked;
            set
            {
                _isWaitingRoomToggleClicked = value; RaisePropertyChanged(nameof(IsWaitingRoomToggleClicked));
            }
        }
        public bool IsOthersToggleClicked { get => _isOthersToggleClicked; set { _isOthersToggleClicked = value; RaisePropertyChanged(nameof(IsOthersToggleClicked)); } }
        public string TotalWaitingRoomCount
        {
            get => _totalWaitingRoomCount;
            set
            {
                _totalWaitingRoomCount = value;
                RaisePropertyChanged(nameof(TotalWaitingRoomCount));
            }
        }
        public ObservableCollection<WaitingRoomDto> WaitingParticipants
        {
            get => _waitingParticipants;
            set
            {
                // Raising TotalWaitingRoomCount as well lets bindings on that label re-read it
                // whenever the collection instance is swapped.
                _waitingParticipants = value; RaisePropertyChanged(nameof(WaitingParticipants)); RaisePropertyChanged(nameof(TotalWaitingRoomCount));
            }
        }
        public WaitingRoomDto SelectedWaitingParticipant { get => _selectedWaitingParticipant; set { _selectedWaitingParticipant = value; RaisePropertyChanged(nameof(SelectedWaitingParticipant)); } }
        public string ParticipantCountExceeds { get => _participantCountExceeds; set { _participantCountExceeds = value; RaisePropertyChanged(nameof(ParticipantCountExceeds)); } }

        public int UsersCount { get => _usersCount; set { _usersCount = value; RaisePropertyChanged(nameof(UsersCount)); } }

        public string ParticipantCount { get => _participantCount; set { _participantCount = value; RaisePropertyChanged(nameof(ParticipantCount)); } }

        public string WaitingRoomCount { get => _waitingRoomCount; set { _waitingRoomCount = value; RaisePropertyChanged(nameof(WaitingRoomCount)); } }
        public bool IsContactsGridVisible { get => _isContactsGridVisible; set { _isContactsGridVisible = value; RaisePropertyChanged(nameof(IsContactsGridVisible)); } }

        public bool IsParticipantsEmptyMessageVisible { get => _isParticipantsEmptyMessageVisible; set { _isParticipantsEmptyMessageVisible = value; RaisePropertyChanged(nameof(IsParticipantsEmptyMessageVisible)); } }

        public string IsAudienceEmptyMessage { get => _isAudienceEmptyMessage; set { _isAudienceEmptyMessage = value; RaisePropertyChanged(nameof(IsAudienceEmptyMessage)); } }
        public string NonSpeakerSearch
        {
            get => _nonSpeakerSearch;
            set
            {
                _nonSpeakerSearch = value;
                RaisePropertyChanged(nameof(NonSpeakerSearch));
                ParticipantsRenderingRefresh();
            }
        }
        public bool IsCaller
        {
            get => _isCaller;
            set
            {
                _isCaller = value; RaisePropertyChanged(nameof(IsCaller));
                // Host status feeds IsBreakRoomEnabled, so its change is raised too.
                RaisePropertyChanged(nameof(IsBreakRoomEnabled));
            }
        }
        public bool IsViewCollapseVisible { get => _isViewCollapseVisible; set { _isViewCollapseVisible = value; RaisePropertyChanged(nameof(IsViewCollapseVisible)); } }
        public ObservableCollection<ParticipantsModel> NonSpeakersList { get => _nonSpeakersList; set { _nonSpeakersList = value; RaisePropertyChanged(nameof(NonSpeakersList)); } }

        public string AllAttendiesCount { get => _allAttendiesCount; set { _allAttendiesCount = value; RaisePropertyChanged(nameof(AllAttendiesCount)); } }

        public string OtherInvitesCount { get => _otherInvitesCount; set { _otherInvitesCount = value; RaisePropertyChanged(nameof(OtherInvitesCount)); } }
        public ObservableCollection<ConferenceUserDto> ConferenceCallingList { get => _conferenceCallingList; set { _conferenceCallingList = value; RaisePropertyChanged(nameof(ConferenceCallingList)); } }
        public ObservableCollection<ConferenceUserDto> ConferenceReCallingList
        {
            get => _conferenceReCallingList;
            set
            {
                _conferenceReCallingList = value;
                RaisePropertyChanged(nameof(ConferenceReCallingList));
            }
        }
        public ConferenceUserDto SelectedUser { get => _selectedUser; set { _selectedUser = value; RaisePropertyChanged(nameof(SelectedUser)); } }
        public bool IsAutofillContactDetails { get => _isAutofillContactDetails; set { _isAutofillContactDetails = value; RaisePropertyChanged(nameof(IsAutofillContactDetails)); } }
        public ObservableCollection<GlobalSearchDisplayDto> GlobalSearchNodeList { get => _globalSearchNodeList; set { _globalSearchNodeList = value; RaisePropertyChanged(nameof(GlobalSearchNodeList)); } }
        public string UserSearchTextEmptyMsg
        {
            get => _userSearchTextEmptyMsg;
            set
            {
                _userSearchTextEmptyMsg = value;
                RaisePropertyChanged(nameof(UserSearchTextEmptyMsg));
            }
        }
        public bool InteroperabilityEnabled
        {
            get => _interoperabilityEnabled;
            set
            {
                _interoperabilityEnabled = value;
                RaisePropertyChanged(nameof(InteroperabilityEnabled));
            }
        }

        public bool DialVCRoomEnabled
        {
            get => _dialVCRoomEnabled;
            set
            {
                _dialVCRoomEnabled = value; RaisePropertyChanged(nameof(DialVCRoomEnabled));
            }
        }
        public bool IsInvitePeopleSearchCloseVisible
        {
            get => _isInvitePeopleSearchCloseVisible;
            set
            {
                _isInvitePeopleSearchCloseVisible = value;
                RaisePropertyChanged(nameof(IsInvitePeopleSearchCloseVisible));
            }
        }
        public ParticipantsModel SelectedParticipant { get => _selectedParticipant; set { _selectedParticipant = value; RaisePropertyChanged(nameof(SelectedParticipant)); } }
        public string UserSearchText
        {
            get => _userSearchText;
            set
            {
                _userSearchText = value;
                RaisePropertyChanged(nameof(UserSearchText));
                // Non-empty text runs a global search, which is not awaited, and shows the close
                // button. Clearing the text, as DialVCRoomMethod, InviteVC and
                // StartConferenceMethod do, hides the autofill list and the close button instead.
                if (!string.IsNullOrEmpty(_userSearchText))
                {
                    SearchUserNodeMethod();
                    IsInvitePeopleSearchCloseVisible = true;
                }
                else
                {
                    CloseSearchParticpants();
                }
            }
        }
        /// <summary>
        /// Choosing a search result starts dialling it at once. No change notification is raised
        /// and the returned task is not awaited, so errors are handled by the try block inside
        /// StartConferenceMethod.
        /// </summary>
        public GlobalSearchDisplayDto SelectedConferenceUserNodeModel
        {
            get => _selectedConferenceUserNodeModel;
            set
            {
                _selectedConferenceUserNodeModel = value;
                StartConferenceMethod();
            }
        }
        public SortBy SortingType { get => _sortingType; set { _sortingType = value; RaisePropertyChanged(nameof(SortingType)); } }

        public bool IsVideoDebugStatsEnabled { get => _isVideoDebugStatsEnaled; set { _isVideoDebugStatsEnaled = value; RaisePropertyChanged(nameof(IsVideoDebugStatsEnabled)); } }

        public bool IsUserInBreakout
        {
            get => _isUserInBreakout;
            set
            {
                _isUserInBreakout = value;
                RaisePropertyChanged(nameof(IsUserInBreakout));
            }
        }

        public bool IsRoomLocked { get => _isRoomLocked; set { _isRoomLocked = value; RaisePropertyChanged(nameof(IsRoomLocked)); } }
        /// <summary>
        /// Assigned in RegisterMethodsToCommand and null until then.
        /// </summary>
        public ICommand NonSpeakerSearchVisibilityCommand { get; set; }
        public ICommand ShowWaitingRoomParticipantMorePopOutCommand { get; set; }
        public ICommand ShowSortByParticipantPopOutCommand { get; set; }
        public ICommand ShowVCDialPadPopUpCommand { get; set; }
        /// <summary>
        /// Expression-bodied, so each read builds a new RelayCommand. The async lambdas run as
        /// async void actions, so the command returns before the work ends, and Context must be set
        /// before they run.
        /// </summary>
        public ICommand ParticipantAudioCommand => new RelayCommand(async () => await Context.ParticipantAudioMethod());
        public ICommand ParticipantVideoCommand => new RelayCommand(async () => await Context.ParticipantVideoMethod());
        public ICommand AudienceLowerHandCommand => new RelayCommand(async () => await Context.ParticipantLowerHandMethod(SelectedNonSpeaker));
        public ICommand ParticipantsLoadedCommand => new RelayCommand(async () => await ParticipantsRenderingRefresh());
        public ICommand ClearPeopleSearchCommand => new RelayCommand(ClearPeopleSearchExecution);
        public ICommand ClearInviteSearchCommand => new RelayCommand(ClearInvitePeopleSearchExecution);
        public ICommand ClearNonSpeakerSearchCommand => new RelayCommand(ClearNonSpeakerSearchExecution);
        public ICommand DialVCRoomCommand => new RelayCommand(() => DialVCRoomMethod());
        public ICommand AddInteroperableVTCCommand => new RelayCommand(() => AddInteroperableVTCMethod());
        public ICommand ParticipantLowerHandCommand => new RelayCommand(async () => await Context.ParticipantLowerHandMethod(SelectedParticipant));
        public ICommand CallAgainCommand => new RelayCommand(async () => await CallAgain());
        public ICommand ToggleBreakoutCommand => new RelayCommand(async () => await Context.BreakoutMethod());
        public ICommand ParticipantToAudienceCommand => new RelayCommand(async () => await Context.DowngradeParticipantToAudience(SelectedParticipant));
        public ICommand AudienceToParticipantCommand => new RelayCommand(() => Context.UpgradeAudienceToParticipant());
        public ICommand ShowParticipantsCommand => new RelayCommand(async () => await Context.ShowParticipantsMethod());
        /// <summary>
        /// The bool picks all waiting participants (true) or only the selected one (false). The two
        /// remove commands below follow the same pattern.
        /// </summary>
        public ICommand AdmitAllWaitingParticipantCommand => new RelayCommand(async () => await Context.AdmitWaitingParticipantsMethod(true));
        public ICommand AdmitSingleParticipantCommand => new RelayCommand(async () => await Context.AdmitWaitingParticipantsMethod(false));
        public ICommand RemoveAllWaitingParticipantCommand => new RelayCommand(async () => await Context.RemoveWaitingParticipantMethod(true));
        public ICommand RemoveSingleWaitingParticipantCommand => new RelayCommand(async () => await Context.RemoveWaitingParticipantMethod(false));

        /// <summary>
        /// Each call subscribes the Context and HostControlsVM handlers again and appends the
        /// pop-out menu entries again. Repeated calls therefore double event handling and menu
        /// rows.
        /// </summary>
        public void RegisterMethodsToCommand()
        {
            NonSpeakerSearchVisibilityCommand = new ModelClass(NonSpeakerSearchVisibilityMethod);
            ShowSortByParticipantPopOutCommand = new ModelClass(SortByParticipantPopOutMethod);
            ShowWaitingRoomParticipantMorePopOutCommand = new ModelClass(ShowWaitingRoomParticipantMorePopOutMethod);
            ShowVCDialPadPopUpCommand = new ModelClass(ShowVCDialPadPopUpMethod);
            Context.IsCallerChange += Context_IsCallerChange;
            Context.IsAudienceModeChange += Context_IsAudienceModeChange;
            Context.IsParticipantsRoomNameChange += Context_ParticipantsRoomNameChange;
            Context.IsSelfVideoMuteChange += Context_IsSelfVideoMuteButtonChange;
            Context.IsBRSessionStartChange += Context_IsBRSessionStartChange;
            Context.ChannelNameChange += Context_ChannelNameChange;
            Context.BreakoutTabVisibleChange += Context_BreakoutTabChange;
            Context.AddMoreChange += Context_AddMoreChange;
            Context.HostControlsVM.RoomLockedChange += Context_RoomLockedChange;
            AddWaitingRoomMoreOptions();
            AddSortByParticipant();
        }

        /// <summary>
        /// Copies Context's caller flag into IsCaller, whose setter also refreshes
        /// IsBreakRoomEnabled.
        /// </summary>
        private void Context_IsCallerChange(bool isCaller)
        {
            IsCaller = isCaller;
        }

        private void Context_IsSelfVideoMuteButtonChange(bool isCaller)
        {
            IsSelfVideoMuteButtonEnabled = isCaller;
        }

        private void Context_AddMoreChange(bool value)
        {
            AddMore = value;
        }

        private void Context_RoomLockedChange(bool value)
        {
            IsRoomLocked = value;
        }

        private void Context_IsAudienceModeChange(bool isAudienceMode)
        {
            IsAudienceMode = isAudienceMode;
        }

        private void Context_IsBRSessionStartChange(bool brSessionStart)
        {
            IsBRSessionStart = brSessionStart;
        }

        private void Context_ChannelNameChange(string channelName)
        {
            ChannelName = channelName;
        }

        private void Context_BreakoutTabChange(bool value)
        {
            IsBreakoutTabVisible = value;
        }

        private void Context_ParticipantsRoomNameChange(string roomName)
        {
            ParticipantsRoomName = roomName;
        }

        /// <summary>
        /// Closes the dial pad whenever a DtmfClose message arrives; the message content is not
        /// read.
        /// </summary>
        private void DTMFCloseReceived(DtmfClose dTMFClose)
        {
            IsVCDialPadVisible = false;
        }

        /// <summary>
        /// Task.Delay(0) completes at once, so the lookup runs synchronously. Names missing from
        /// Context's handler dictionary are ignored rather than throwing.
        /// </summary>
        public override async Task ContextMenuMethod(string name)
        {
            await Task.Delay(0);
            if (Context._contextMenuMethodHandler.ContainsKey(name))
            {
                Context._contextMenuMethodHandler[name].Invoke();
            }
        }

        /// <summary>
        /// Shows the name filter box and records the analytics event. The search text itself is
        /// applied through ParticipantSearch.
        /// </summary>
        public void FilterByNameMethod()
        {
            IsFilterByNameVisible = true;
            GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_FilterByName, GAConstants.GA_Success);
        }

        /// <summary>
        /// Each message type is registered with this instance as recipient. CallNotificationRefresh
        /// is wrapped in an async lambda, so the messenger does not wait for its task.
        /// </summary>
        public void RegisterMessengerNotifications()
        {
            MessengerInstance.Register<ParticipantRefresh>(this, ParticipantRefreshMessageReceived);
            MessengerInstance.Register<CallNotificationRefresh>(this, async o => await RefreshMessageReceived(o));
            MessengerInstance.Register<WaitingRoomMessage>(this, WaitingRoomMessageReceived);
            MessengerInstance.Register<DtmfClose>(this, DTMFCloseReceived);
        }

        /// <summary>
        /// A null or empty list leaves ConferenceUsersList untouched. Otherwise the calling model
        /// merges the names into it and returns the list to keep.
        /// </summary>
        public void PrepareNotificationList(List<CallUser> memberNames)
        {
            if (memberNames == null || !memberNames.Any())
                return;
            ConferenceUsersList = _directCallingModel.PrepareNotificationList(memberNames, ConferenceUsersList);
        }

        /// <summary>
        /// The calling model creates a new calling timer, which is then started if it exists.
        /// CallAgain relies on this timer's Tag to mark the user it dials.
        /// </summary>
        public void InitilizeTimer()
        {
            _directCallingModel.InitilizeTimer();
            _directCallingModel.CallingTimer?.Start();
        }

        /// <summary>
        /// Hands the current search text to the home view through the messenger, together with the
        /// interoperable screen view name.
        /// </summary>
        private void AddInteroperableVTCMethod()
        {
            MessengerInstance.Send<NotificationMessageForHome>(new NotificationMessageForHome(UserSearchText, "InteroperableScreenView"));
        }

        /// <summary>
        /// Clearing the search first closes the autofill list through UserSearchText's setter
        /// before the home view is asked to open the VC room dialer.
        /// </summary>
        private void DialVCRoomMethod()
        {
            UserSearchText = string.Empty;
            MessengerInstance.Send<NotificationMessageForHome>(new NotificationMessageForHome("DialVCRoom"));
        }

        /// <summary>
        /// Dials the search result picked in SelectedConferenceUserNodeModel. Someone already in
        /// the participant map gets an error dialog and the search is cleared. A contact becomes
        /// the single selected user node, and a VC system goes through InviteVC instead. Any other
        /// result is dialled with whatever selection GlobalInstance.UserNodeListSelected already
        /// holds.
        /// </summary>
        private async Task StartConferenceMethod()
        {
            try
            {
                if (_selectedConferenceUserNodeModel == null)
                    return;
                // FetchParticipant returns a pair whose Value is non-null when the id is already
                // in the call, so an existing participant is not dialled twice.
                if (ParticipantMap.FetchParticipant(_selectedConferenceUserNodeModel.Id).Value != null)
                {
                    await DialogService.ShowOkDialog(Properties.Resources.CallErrorNotification, Properties.Resources.CallNotification, true);
                    UserSearchText = string.Empty;
                    return;
                }
                IsAutofillContactDetails = false;
                if (_selectedConferenceUserNodeModel.IsContact)
                {
                    GlobalInstance.UserNodeListSelected = new List<UserNodeDto> {
                        new UserNodeDto
                        { Id = _selectedConferenceUserNodeModel.Id, Name = _selectedConferenceUserNodeModel.Name, ProfilePicture = _selectedConferenceUserNodeModel.ProfilePicture }
                    };
                }
                else if (_selectedConferenceUserNodeModel.IsVCS)
                {
                    InviteVC();
                    return;
                }
                // The lambda runs on the dispatcher, but its work after the first await is not
                // awaited here. The success event below can therefore be logged before dialling
                // finishes.
                App.Current?.Dispatcher.Invoke(async () =>
                {
                    // After the calling model starts the call, its conference users are merged in,
                    // the pick is remembered as an invitee and the display lists are rebuilt.
                    // Clearing the search text last closes the autofill list.
                    await _directCallingModel.StartConferenceMethod(DialogService, true, "Contacts", meetingDetails: PrepapreMeetingDetails());
                    AddToConferenceUsersList();
                    AddtoInviteList();
                    RefreshCallingList();
                    UserSearchText = string.Empty;
                });
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_ParticipantDialed, GAConstants.GA_Success);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e, nameof(StartConferenceMethod));
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_ParticipantDialed, GAConstants.GA_Failure);
            }
        }
        /// <summary>
        /// Snapshot of the room's current classroom flag, participant URI, title and scheduled
        /// flag, passed to the calling model with each dial.
        /// </summary>
        private MeetingDetails PrepapreMeetingDetails()
        {
            return new MeetingDetails
            {
                isClassRoomMode = Context.ConfModel.IsClassroomMode,
                participantURI = Context.CurrentParticipantURI,
                roomTitle = Context.RoomTitle,
                isScheduledMeeting = Context.ConfModel.IsScheduledMeeting
            };
        }

        /// <summary>
        /// Merges the calling model's ConferenceUsers into ConferenceUsersList by UserId. An empty
        /// list is replaced wholesale by the model's list. Otherwise new ids are appended and an
        /// existing id is overwritten by the model's entry, whose picture is copied from
        /// SelectedUser's recalling row (null when there is none). Example: with [A, B] here and
        /// [B', C] in the model, the result is [A, B', C].
        /// </summary>
        private void AddToConferenceUsersList()
        {
            try
            {
                var confUserList = ConferenceUsersList;
                var temp = _directCallingModel.ConferenceUsers;
                if (confUserList?.Count == 0)
                {
                    confUserList = _directCallingModel.ConferenceUsers;
                }
                else
                {
                    foreach (var item in temp)
                    {
                        var existingItem = confUserList?.FirstOrDefault(x => x.UserId == item.UserId);
                        if (existingItem == null)
                        {
                            confUserList.Add(item);
                        }
                        else
                        {
                            item.ProfilePicture = ConferenceReCallingList?.FirstOrDefault(x => x.UserId == _selectedUser?.UserId)?.ProfilePicture;
                            confUserList[confUserList.IndexOf(existingItem)] = item;
                        }
                    }
                }
                // The property is assigned on the dispatcher thread, directly when already there
                // and through a synchronous Invoke otherwise.
                if (App.Current?.Dispatcher.CheckAccess() ?? false)
                {
                    ConferenceUsersList = confUserList;
                }
                else
                {
                    App.Current?.Dispatcher.Invoke(new Action(() => {
                        ConferenceUsersList = confUserList;
                    }));
                }
                Logger.Instance.Info(_entityIdentification, $"ConferenceUsersList: {ConferenceUsersList?.Count} ", true, nameof(AddToConferenceUsersList));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(AddToConferenceUsersList));
            }
        }

        /// <summary>
        /// Builds an invite for the selected VC system in the current room, with an empty manual-IP
        /// list, and sends it on the dispatcher. BeginInvoke returns at once, so the search text is
        /// cleared only after the invite call finishes.
        /// </summary>
        private void InviteVC()
        {
            var vCInviteDtl = new VCInviteDtl { roomID = Convert.ToString(Context.RoomDetails.roomid), vcIds = new List<string>(), manualIps = new List<ManualIps>() };
            vCInviteDtl.vcIds.Add(Convert.ToString(_selectedConferenceUserNodeModel.Id));
            App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await _directCallingModel.InviteVC(DialogService, _conferenceService, vCInviteDtl);
                UserSearchText = string.Empty;
            }));
        }

        private void ClearInvitePeopleSearchExecution()
        {
            UserSearchText = string.Empty;
        }

        /// <summary>
        /// Empties the bound speaker list before resetting the search text; the setter's refresh
        /// then refills it from the participant map.
        /// </summary>
        private void ClearPeopleSearchExecution()
        {
            Logger.Instance.Info(_entityIdentification, "ClearPeopleSearchExecution, clearing participant:");
            ClearParticipantsUI();
            ParticipantSearch = string.Empty;
            IsFilterByNameVisible = false;
        }

        private void ClearNonSpeakerSearchExecution()
        {
            Logger.Instance.Info(_entityIdentification, "ClearNonSpeakerSearchExecution, clearing participant:");
            ClearNonSpeakerListUI();
            NonSpeakerSearch = string.Empty;
        }
        /// <summary>
        /// Collections bound to WPF controls must be changed on the dispatcher thread, so the clear
        /// is marshalled with a synchronous Invoke when called from elsewhere. When App.Current is
        /// null nothing is cleared.
        /// </summary>
        private void ClearParticipantsUI()
        {
            if (App.Current?.Dispatcher.CheckAccess() ?? false)
                ParticipantsList?.Clear();
            else
                App.Current?.Dispatcher.Invoke(new Action(() => { ParticipantsList?.Clear(); }));
        }

        private void ClearNonSpeakerListUI()
        {
            if (App.Current?.Dispatcher.CheckAccess() ?? false)
                NonSpeakersList?.Clear();
            else
                App.Current?.Dispatcher.Invoke(new Action(() => { NonSpeakersList?.Clear(); }));
        }

        /// <summary>
        /// Creates the display, fetch and update timers and hooks their ticks, but starts none of
        /// them. It also hides the end option and the participants view on Context.
        /// </summary>
        public void StartTimers()
        {
            DisplayTimer = new Timer
            {
                Interval = 1000
            };
            DisplayTimer.Tick += OnDisplayTimerTick;
            _participantsFetchTimer = new Timer();
            // Configured refresh times under 3000 ms get 2000 ms added: 1500 becomes 3500 and 2999
            // becomes 4999. A refresh time of 3000 or 5000 stays as it is.
            _participantsFetchTimerInterval = GlobalInstance.AppConfig.Participant_Refresh_Time < 3000 ?
                GlobalInstance.AppConfig.Participant_Refresh_Time + 2000 : GlobalInstance.AppConfig.Participant_Refresh_Time;
            _participantsFetchTimer.Interval = _participantsFetchTimerInterval;
            _participantsFetchTimer.Tick += ParticipantsFetchTimer_Tick;
            Logger.Instance.Info(_entityIdentification, "participantsRefreshTimer.Interval:" + _participantsFetchTimer.Interval, true);
            ParticipantUpdateTimer = new Timer
            {
                Interval = (int)new TimeSpan(0, 0, 55).TotalMilliseconds
            };
            ParticipantUpdateTimer.Tick += ParticipantUpdateTimer_Tick;
            Context.IsShowEndOption = false;
            Context.IsShowParticipants = false;
        }

        /// <summary>
        /// Stops the calling timer and the display timer, then the update timer and the fetch timer
        /// through StopTimers.
        /// </summary>
        public void StopRefreshTimmers()
        {
            _directCallingModel?.CallingTimer?.Stop();
            DisplayTimer?.Stop();
            StopTimers();
        }

        /// <summary>
        /// Runs once a second. With no participants counted, the tick skips its body and only does
        /// the ring-tone check. Otherwise it refreshes participants, call duration and counts on
        /// Context, asks chat to refresh its private dropdown, prunes calling lists of people who
        /// joined, and picks the next fetch interval. It is async void, so failures are logged here
        /// rather than thrown to the timer.
        /// </summary>
        private async void OnDisplayTimerTick(object sender, EventArgs e)
        {
            try
            {
                if (DorriVoConstant.ParticipantCount <= 0)
                {
                    return;
                }
                DorriVoConstant.UserActiveNamelst = DorriVoConstant.UserActiveNamelst ?? new List<string>();
                await Context.ShowParticipants();
                Context.GetCallDuration();
                Context.UpdateParticipantCount();
                MessengerInstance.Send<ChatNotificationMessage>(new ChatNotificationMessage { FunctionName = "PrivateDropdown" });
                UpdateCallingUsersList();
                Context.UpdateAudienceMode();
                RefreshUserCount();
                SetParticipantsFetchInterval();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, $"{GAConstants.GA_InsideCall}", "DisplayTimer_Tick", ex);
            }
            finally
            {
                // In a direct call the ring tone stops once more than one participant is counted,
                // even when the tick body failed.
                if (GlobalInstance.DirectCall && DorriVoConstant.ParticipantCount > 1 && Myplayer != null)
                {
                    StopRingTone();
                }
            }
        }

        /// <summary>
        /// Uses the normal refresh time below 99 participants and the large-call refresh time from
        /// 99 up: 98 in the map gives Participant_Refresh_Time and 99 gives LargeCall_Refresh_Time.
        /// Unlike StartTimers, no 2000 ms is added. The value takes effect when the fetch tick next
        /// restores the normal interval.
        /// </summary>
        private void SetParticipantsFetchInterval()
        {
            _participantsFetchTimerInterval = ParticipantMap.Count() < 99 ? GlobalInstance.AppConfig.Participant_Refresh_Time : GlobalInstance.AppConfig.LargeCall_Refresh_Time;
        }

        /// <summary>
        /// Returns at once when no player exists. Clearing the reference after closing means later
        /// calls from the display tick, SetInviteVisible and CallNotificationRefresh find nothing
        /// to stop.
        /// </summary>
        public void StopRingTone()
        {
            if (Myplayer == null)
                return;
            Myplayer.controls.stop();
            Myplayer.close();
            Myplayer = null;
        }

        /// <summary>
        /// Removes from ConferenceUsersList everyone who now appears in the participant map,
        /// matched by UserId, because they have joined. A null or empty list resets both display
        /// lists instead. The calling list and its overflow count are rebuilt either way.
        /// </summary>
        private void UpdateCallingUsersList()
        {
            if (ConferenceUsersList?.Any() == true)
            {
                foreach (var participant in ParticipantMap.GetParticipants())
                {
                    if (ConferenceUsersList?.Any(x => x.UserId == participant.Value.UserId) == true)
                    {
                        RefreshCallingUsersList(ConferenceUsersList, participant.Value.UserId);
                    };
                }
            }
            else
            {
                ConferenceCallingList = new ObservableCollection<ConferenceUserDto>();
                ConferenceReCallingList = new ObservableCollection<ConferenceUserDto>();
            }
            RefreshCallingList();
            RefreshCallingCount();
        }

        /// <summary>
        /// Returns false at once only for a non-null empty list; a null list still falls through.
        /// It makes sure CallerRoomDetails.data and its users list exist before
        /// RemoveCallingUserList may append to them, then returns whether a user was removed.
        /// </summary>
        public bool RefreshCallingUsersList(List<ConferenceUserDto> confUserList, string userId)
        {
            var refreshRequired = false;
            if (confUserList != null && !confUserList.Any())
                return refreshRequired;
            GlobalVariables.Instance.CallerRoomDetails.data = GlobalVariables.Instance.CallerRoomDetails.data ?? new CallDataModel();
            GlobalVariables.Instance.CallerRoomDetails.data.users = GlobalVariables.Instance.CallerRoomDetails.data.users ?? new List<CallUser>();
            refreshRequired = RemoveCallingUserList(confUserList, userId);
            Logger.Instance.Info(_entityIdentification, "Calling List refreshed");
            return refreshRequired;
        }

        /// <summary>
        /// Nothing is rebuilt while ConferenceUsersList is null or empty, so in that case the
        /// display lists keep their last contents.
        /// </summary>
        public void RefreshCallingList()
        {
            if (ConferenceUsersList?.Count > 0)
            {
                SetConferenceCallingList();
                SetConferenceReCallingList();
                SetInviteVisible();
            }
        }

        /// <summary>
        /// Rebuilds the recalling list from clones of every conference user. An empty recalling
        /// list is replaced by the whole clone set on the first pass, and the method returns.
        /// Otherwise each clone is merged by UserId, so existing rows keep their identity and only
        /// their calling flags change. ConferenceReCallingList must be non-null here.
        /// </summary>
        private void SetConferenceReCallingList()
        {
            PrintEmptyUserlist();
            var reCallCollection = new ObservableCollection<ConferenceUserDto>(ConferenceUsersList.Clone().ToList());
            if (reCallCollection.Count == 0)
            {
                ConferenceReCallingList = new ObservableCollection<ConferenceUserDto>();
            }
            for (int nPos = 0; nPos < reCallCollection.Count; nPos++)
            {
                if (ConferenceReCallingList.Count == 0)
                {
                    ConferenceReCallingList = new ObservableCollection<ConferenceUserDto>(reCallCollection.Clone().ToList());
                    ConferenceReCallingList.ToList().ForEach(x => x.UpdateProfilePicData(false));
                    return;
                }
                SetConferenceReCallingList(reCallCollection[nPos]);
            }
        }

        /// <summary>
        /// A new UserId is appended and every row's picture data is refreshed. An existing row only
        /// takes the calling flag, with not-answered set to its opposite: calling true gives
        /// not-answered false.
        /// </summary>
        private void SetConferenceReCallingList(ConferenceUserDto conferenceUserDto)
        {
            if (!ConferenceReCallingList.Any(x => x.UserId == conferenceUserDto.UserId))
            {
                ConferenceReCallingList.Add(conferenceUserDto);
                ConferenceReCallingList.ToList().ForEach(x => x.UpdateProfilePicData(false));
                return;
            }
            var existingUser = ConferenceReCallingList.FirstOrDefault(x => x.UserId == conferenceUserDto.UserId);
            if (existingUser != null)
            {
                existingUser.IsCalling = conferenceUserDto.IsCalling;
                existingUser.IsNotAnswered = !conferenceUserDto.IsCalling;
            }
        }

        /// <summary>
        /// Logs, joined by commas, the conference users whose Name is null or empty. Nothing is
        /// logged when there are none.
        /// </summary>
        private void PrintEmptyUserlist()
        {
            var emptyUsers = ConferenceUsersList?.Where(x => string.IsNullOrEmpty(x.Name)).ToList();
            if (emptyUsers?.Count > 0)
            {
                Logger.Instance.Info(_entityIdentification, string.Join(",", emptyUsers), true);
            }
        }

        /// <summary>
        /// Marks the selected user's recalling row as calling, or as not answered when asked, and
        /// stamps it with the calling timer's Tag. A row for _selectedUser must exist in
        /// ConferenceReCallingList. CallAgain calls it right after InitilizeTimer, so the Tag is
        /// the new timer's.
        /// </summary>
        private void UpdateReCallingList(bool isNotAnswered = false)
        {
            var user = ConferenceReCallingList.FirstOrDefault(x => x.UserId == _selectedUser.UserId);
            user.IsCalling = !isNotAnswered;
            user.IsNotAnswered = isNotAnswered;
            user.Tag = _directCallingModel.CallingTimer?.Tag.ToString();
        }

        /// <summary>
        /// Call-timer notifications can arrive on any thread, so CallNotificationRefresh runs on
        /// the dispatcher, directly or via Invoke. This method does not wait for the async work
        /// queued through Invoke.
        /// </summary>
        private async Task RefreshMessageReceived(CallNotificationRefresh model)
        {
            if (App.Current?.Dispatcher.CheckAccess() ?? false)
            {
                await CallNotificationRefresh(model.Timer);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(async () =>
                {
                    await CallNotificationRefresh(model.Timer);
                });
            }
        }

        /// <summary>
        /// Handles a call timer running out. Users dialled with that timer who are still ringing
        /// are marked as unanswered, and the lists and count are rebuilt. When IsmeetingEndValid
        /// returns false, the call is ended with auto-disconnect off and an end type that is empty
        /// for the caller and "self" for a callee. The ring tone is stopped in every case.
        /// </summary>
        private async Task CallNotificationRefresh(object sender)
        {
            try
            {
                var timer = sender as Timer;
                App.Current?.Dispatcher.Invoke(() =>
                {
                });
                await RefreshCallingListAfterTimerInterval(timer);
                RefreshCallingList();
                RefreshCallingCount();

                if (IsmeetingEndValid())
                    return;

                Context.EndType = Context.IsCaller ? string.Empty : "self";
                Context.AutoDisconnect = false;
                await Context.EndCallIfNotAnswered();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, $"{GAConstants.GA_InsideCall}", "CallTimer_Tick", ex);
            }
            finally
            {
                StopRingTone();
            }
        }

        /// <summary>
        /// Returns true (keep the call) unless this is a direct call with at most one participant,
        /// no feedback screen and no breakout session. In that case the call is kept only while the
        /// audience list has entries. Example: a direct call nobody answered, with ParticipantCount
        /// 1 and no audience, returns false and the call ends.
        /// </summary>
        private bool IsmeetingEndValid()
        {
            if (GlobalInstance.DirectCall && DorriVoConstant.ParticipantCount <= 1 && !GlobalInstance.ShowFeedback && !Context.IsBRSessionStart)
                return NonSpeakersList?.Count > 0;
            return true;
        }

        /// <summary>
        /// The timer's Tag ties it to the users dialled with it, and nothing happens unless one of
        /// them is still ringing. A caller who is not screen sharing then sees a toast. Every user
        /// with that Tag leaves the calling list and is marked not calling, and only on the
        /// caller's side is it flagged not answered.
        /// </summary>
        private async Task RefreshCallingListAfterTimerInterval(Timer timer)
        {
            if (ConferenceUsersList?.Any(x => x.Tag == timer.Tag.ToString() && x.IsCalling) == true)
            {
                if (!GlobalInstance.SharingOn && Context.IsCaller)
                {
                    await ShowToastIfNotAnswered(timer);
                }
                foreach (var item in ConferenceUsersList.Where(x => x.Tag == timer.Tag.ToString()))
                {
                    RefreshConferenceCallingList(item);
                    RefreshConferenceReCallingList(item);
                    item.IsCalling = false;
                    item.IsNotAnswered = Context.IsCaller;
                }
            }
        }

        /// <summary>
        /// Shown only when the expired batch includes a ringing user dialled from this
        /// participant's URI. The text names the first user of the batch and how many others there
        /// are: one user gives "Name" followed by the timer message, three give "Name+2" followed
        /// by it.
        /// </summary>
        private async Task ShowToastIfNotAnswered(Timer timer)
        {
            if (ConferenceUsersList?.Any(x => x.Tag == timer.Tag.ToString() && x.IsCalling && x.ParticipantURI == Context.CurrentParticipantURI) == true)
            {
                var count = ConferenceUsersList.Count(x => x.Tag == timer.Tag.ToString());
                var datastr = count == 1 ? ConferenceUsersList.FirstOrDefault(x => x.Tag == timer.Tag.ToString()).Name + Properties.Resources.TextCallTimerMsg :
                    ConferenceUsersList.FirstOrDefault(x => x.Tag == timer.Tag.ToString()).Name + "+" + (count - 1) + Properties.Resources.TextCallTimerMsg;
                await DialogService.ShowOkDialog(datastr, Properties.Resources.CallNotification, Context.SmallPipBottomBar);
            }
        }

        /// <summary>
        /// Matches by UserId or by Name, so a row is removed even when its id differs but the name
        /// is the same. Only the first match is removed.
        /// </summary>
        private void RefreshConferenceCallingList(ConferenceUserDto user)
        {
            var item = ConferenceCallingList?.FirstOrDefault(x => x.UserId == user.UserId || x.Name == user.Name);
            if (item != null)
                ConferenceCallingList?.Remove(item);
        }

        private void RefreshConferenceReCallingList(ConferenceUserDto user)
        {
            var item = ConferenceReCallingList?.FirstOrDefault(x => x.UserId == user.UserId || x.Name == user.Name);
            if (item != null)
            {
                item.IsCalling = false;
                item.IsNotAnswered = Context.IsCaller;
            }
        }

        /// <summary>
        /// Shows at most three ringing users; RefreshCallingCount reports the rest as a "+N" label.
        /// Rows are clones, so flags changed on them do not touch ConferenceUsersList. An empty
        /// display list is replaced by the clones, otherwise missing ids are appended. Rows of
        /// users who stopped ringing stay here until RefreshConferenceCallingList or
        /// RemoveFromCallingList removes them.
        /// </summary>
        private void SetConferenceCallingList()
        {
            var temp = ConferenceUsersList?.Where(x => x.IsCalling).Take(3).ToList();
            ObservableCollection<ConferenceUserDto> callCollection = new ObservableCollection<ConferenceUserDto>(temp.Clone().ToList());
            if (callCollection.Count == 0)
            {
                ConferenceCallingList = new ObservableCollection<ConferenceUserDto>();
            }
            for (int nPos = 0; nPos < callCollection.Count; nPos++)
            {
                if (ConferenceCallingList.Count == 0)
                {
                    ConferenceCallingList = new ObservableCollection<ConferenceUserDto>
                            (callCollection.ToList().Clone().ToList());
                    ConferenceCallingList.ToList().ForEach(x => x.UpdateProfilePicData(false));
                    break;
                }
                else
                {
                    if (!ConferenceCallingList.Any(x => x.UserId == callCollection[nPos].UserId))
                    {
                        ConferenceCallingList.Add(callCollection[nPos]);
                        ConferenceCallingList.ToList().ForEach(x => x.UpdateProfilePicData(false));
                    }
                }
            }
        }

        /// <summary>
        /// With five users ringing the label is visible and reads "+2" followed by the more-text,
        /// matching the three rows shown. With one to three ringing it is visible but empty, and
        /// with none it is hidden.
        /// </summary>
        public void RefreshCallingCount()
        {
            if (ConferenceUsersList == null)
                return;
            var val = ConferenceUsersList.Count(x => x.IsCalling);
            IsDisplayCountVisible = val >= 1;
            DisplayCount = val > 3 ? "+" + (val - 3) + Properties.Resources.TextMore : "";
        }

        /// <summary>
        /// Runs synchronously on the dispatcher. A user found in the list is first recorded in
        /// CallerRoomDetails' users if not already there, then removed, and the result becomes
        /// true. The calling and recalling rows for the id are removed whether or not the user was
        /// found. Errors are logged and leave the result unchanged. With App.Current null nothing
        /// runs and false is returned.
        /// </summary>
        private bool RemoveCallingUserList(List<ConferenceUserDto> confUserList, string userId)
        {
            var refreshRequired = false;
            App.Current?.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    var removeItem = confUserList?.FirstOrDefault(x => x.UserId == userId);
                    if (removeItem != null)
                    {
                        // Comparing with false means a null users list, where the null-conditional
                        // chain yields null, skips the add instead of counting as absent.
                        if (GlobalVariables.Instance.CallerRoomDetails?.data?.users?.Any(x => x.userId == removeItem.UserId) == false)
                        {
                            GlobalVariables.Instance.CallerRoomDetails?.data?.users?.Add(new CallUser { userId = removeItem.UserId, name = removeItem.Name });
                        }
                        confUserList.Remove(removeItem);
                        refreshRequired = true;
                    }
                    RemoveFromCallingList(userId);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(RemoveCallingUserList));
                }
            }));
            return refreshRequired;
        }
        /// <summary>
        /// Records the picked search result as an invitee unless one with the same UserId already
        /// exists. An empty picture is replaced by the no-picture constant.
        /// </summary>
        private void AddtoInviteList()
        {
            if (_inviteeParticipantList?.Any(x => x.UserId == _selectedConferenceUserNodeModel.Id) == true)
                return;
            var participant = new Participant
            {
                Name = _selectedConferenceUserNodeModel.Name,
                UserId = _selectedConferenceUserNodeModel.Id,
                ProfilePicture = string.IsNullOrEmpty(_selectedConferenceUserNodeModel.ProfilePicture) ? Constants.NoProfilePic : _selectedConferenceUserNodeModel.ProfilePicture
            };
            participant.UpdateProfilePicData(false);
            _inviteeParticipantList.Add(participant);
        }

        /// <summary>
        /// Recomputes the invites section and its count from the recalling list, and stops the ring
        /// tone once the map holds more than one participant.
        /// </summary>
        private void SetInviteVisible()
        {
            IsOtherInviteVisible = SetOtherInviteVisible();
            OtherInvitesCount = ConferenceReCallingList?.Count.ToString();
            if (ParticipantMap.Count() > 1)
            {
                StopRingTone();
            }
        }

        /// <summary>
        /// Puts the participant row with this URI back into the conference users as not answered,
        /// so it reappears in the recalling list and can be called again. Only a row with a
        /// non-empty name and a UserId starting with "u" qualifies. No check for an existing
        /// conference user with that id is made here.
        /// </summary>
        public void ReAddInviteParticipant(string uri)
        {
            var participant = ParticipantsList?.FirstOrDefault(x =>
                x != null && x.Uri == uri && x.UserId.StartsWith("u"));
            if (!string.IsNullOrEmpty(participant?.Name) && !string.IsNullOrEmpty(participant?.UserId))
            {
                var confUser = new ConferenceUserDto
                {
                    Name = participant.Name,
                    UserId = participant.UserId,
                    ParticipantURI = string.Empty,
                    IsNotAnswered = true,
                    ProfilePicture = participant?.ProfilePicture ?? Constants.NoProfilePic
                };
                ConferenceUsersList = ConferenceUsersList ?? new List<ConferenceUserDto>();
                ConferenceUsersList.Add(confUser);
                RefreshCallingList();
                RefreshCallingCount();
                Logger.Instance.Info(_entityIdentification, $"ReAddInvitee: {ConferenceUsersList.Count} ", true, nameof(ReAddInviteParticipant));
            }
        }

        /// <summary>
        /// Turns invitees who are neither in the participant map nor the signed-in user into
        /// not-answered conference users. The picture comes from imageMeta when present, else from
        /// the stored picture, and FullName wins over Name. A null invitee list gives an empty
        /// result.
        /// </summary>
        private List<ConferenceUserDto> PrepareInviteeList()
        {
            var temp = new List<ConferenceUserDto>();
            var participants = _inviteeParticipantList?.Where(x => !ParticipantMap.Any("userID", x.UserId) && x.userId != GlobalInstance.UserProfile?._id).ToList();
            if (participants?.Count > 0)
            {
                foreach (var p in participants)
                {
                    var single = new ConferenceUserDto
                    {
                        Name = p.FullName ?? p.Name,
                        UserId = p.userId,
                        ParticipantURI = string.Empty,
                        ProfilePicture = p?.imageMeta == null ? p?.ProfilePicture : ServiceUtility.GetProfilePictureFromImageMeta(p?.imageMeta),
                        IsNotAnswered = true
                    };
                    single.UpdateProfilePicData(false);
                    temp.Add(single);
                }
            }
            return temp;
        }

        /// <summary>
        /// Rebuilds the invitee list from the current conference users, discarding whatever it
        /// held.
        /// </summary>
        public void AddConferenceUsersToInvitee()
        {
            _inviteeParticipantList = new List<Participant>();
            var calledUsers = ConferenceUsersList?.ToList();
            if (calledUsers?.Count > 0)
            {
                foreach (var u in calledUsers)
                {
                    var temp = new Participant { Name = u.Name, LName = u.LName, userId = u.UserId, ProfilePicture = u?.ProfilePicture };
                    temp.UpdateProfilePicData(false);
                    _inviteeParticipantList.Add(temp);
                }
            }
        }

        /// <summary>
        /// Ignored until Context is set, then runs on the dispatcher. A message for this room that
        /// carries a member name adds the waiting entry and pops up the notice; any other message
        /// is only logged. The admit-all button shows only when two or more are waiting, and the
        /// waiting counts are renewed.
        /// </summary>
        private void WaitingRoomMessageReceived(WaitingRoomMessage model)
        {
            if (Context == null)
                return;
            App.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    WaitingParticipants = WaitingParticipants ?? new ObservableCollection<WaitingRoomDto>();
                    if (IsVaildWaitingParticipants(model))
                    {
                        UpdateWaitingParticipantInfo(model);
                    }
                    else
                    {
                        Logger.Instance.Info(_entityIdentification, GAConstants.GA_Requestjiometid + model.data?.dorrivoId + "," + model.data?.memberName, true);
                    }
                    Context.IsAdmitAllbtnVisible = TotalNumberOfWaitingList > 1;
                    UpdateWaitingRoomInfo();
                    RaisePropertyChanged(nameof(WaitingParticipants));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, $"{GAConstants.GA_InsideCall}", "MessageReceived", ex);
                }
            }));
        }

        /// <summary>
        /// Valid only when the message's room id equals the current room's and a member name is
        /// present. A null data block fails both checks.
        /// </summary>
        private bool IsVaildWaitingParticipants(WaitingRoomMessage model)
        {
            return GlobalInstance.RoomDetails.dorrivoId == model.data?.dorrivoId && model.data?.memberName != null;
        }

        private void UpdateWaitingRoomInfo()
        {
            if (Context.IsCaller)
            {
                TotalNumberOfWaitingList = WaitingParticipants != null ? WaitingParticipants.Count : 0;
                // The grid is visible exactly when someone is waiting; a null collection counts as
                // none. Its header count is renewed with it.
                ShowWaitingRoomList();
            }
        }

        /// <summary>
        /// A member is added only if no entry has both the same member id and the same waiting-room
        /// id, so the same member with a new waiting-room id is added again. The popup text, the
        /// last member id and the popup itself are updated even when nothing was added.
        /// </summary>
        private void UpdateWaitingParticipantInfo(WaitingRoomMessage model)
        {
            if (model?.data == null)
                return;
            if ((WaitingParticipants == null || !WaitingParticipants.Any(x => x.UserId == model.data.memberId && x.WaitingRoomId == model.data.waitingRoomId)))
            {
                var participant = new WaitingRoomDto { DorriVoId = model.data.dorrivoId, UserId = model.data.memberId, Name = model.data.memberName, WaitingRoomId = model.data.waitingRoomId, ProfilePicture = ServiceUtility.GetProfilePictureFromImageMeta(model.data.imageMeta) };
                participant.UpdateProfilePicData(false);
                WaitingParticipants = WaitingParticipants ?? new ObservableCollection<WaitingRoomDto>();
                WaitingParticipants.Add(participant);
            }
            Context.WaitingParticipantNames = GetWaitingParticipentNames();
            Context.WaitingParticipantId = model.data.memberId;
            Context.ShowWaitingPopUp();
        }

        /// <summary>
        /// An empty collection yields an empty string. WaitingParticipants must be non-null here,
        /// which the message handler ensures before calling.
        /// </summary>
        private string GetWaitingParticipentNames()
        {
            if (!WaitingParticipants.Any())
                return string.Empty;
            return GetWaitingParticipent();
        }

        /// <summary>
        /// One waiting member gives the entry resource formatted with that name. Two or more give
        /// the count followed by the waiting-room resource, for example "3" plus its text.
        /// </summary>
        private string GetWaitingParticipent()
        {
            return WaitingParticipants.Count == 1 ?
                string.Format(Properties.Resources.StrEnterWaitingRoom, WaitingParticipants.FirstOrDefault().Name) : WaitingParticipants.Count.ToString() + Properties.Resources.StrparticipantswaitingRoom;
        }

        /// <summary>
        /// async void timer handler whose body runs on the dispatcher, directly when already there.
        /// </summary>
        public async void ParticipantsFetchTimer_Tick(object sender, EventArgs e)
        {
            if (App.Current?.Dispatcher.CheckAccess() ?? false)
            {
                await ParticipantsFetchTimer_TickUI();
            }
            else
            {
                App.Current?.Dispatcher.Invoke(async () => { await ParticipantsFetchTimer_TickUI(); });
            }
        }
        /// <summary>
        /// Every 55 s calls Context.UpdateCurrentParticipant for the current participant with the
        /// panel's visibility. ConfigureAwait(true) keeps the continuation on the captured
        /// dispatcher context.
        /// </summary>
        public async void ParticipantUpdateTimer_Tick(object sender, EventArgs e)
        {
            Logger.Instance.Info(_entityIdentification, "UpdateCurrentParticipant Called", true);
            if (App.Current?.Dispatcher.CheckAccess() ?? false)
            {
                await Context.UpdateCurrentParticipant(Context.CurrentParticipant, false, Context.IsShowParticipants, true).ConfigureAwait(true);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(async () => { await Context.UpdateCurrentParticipant(Context.CurrentParticipant, false, Context.IsShowParticipants, true).ConfigureAwait(true); });
            }
        }

        /// <summary>
        /// The timer is stopped for the whole fetch so ticks never overlap, then restarted at the
        /// end. When the timer is gone or the call is off, it stays stopped. Exceptions are logged
        /// and also leave it stopped.
        /// </summary>
        public async Task ParticipantsFetchTimer_TickUI()
        {
            try
            {
                if(_participantsFetchTimer == null || !GlobalInstance.CallIsOn)
                {
                    RefreshParticipantsTimer(false);
                    return;
                }
                // The bool argument lands in the sender parameter, so the layout, sort and
                // reconnect flags stay false.
                bool isSuccess = await ParticipantsReFetchMethod(true);
                RefreshParticipantsTimer(false);
                if (isSuccess)
                {
                    Logger.Instance.Info(_entityIdentification, $"ParticipantsRefreshTimer_Tick, total participants:{ParticipantsList?.Count}, full list:{ParticipantMap?.Count()}");
                    if (ParticipantMap?.Count() == 1 && _participantsFetchTimer != null)
                    {
                        _participantsFetchTimerIndex++;
                        // While successive successful fetches find exactly one participant, the
                        // interval steps 1000, 2000, 3000, 4000 and 5000 ms. The sixth such tick
                        // returns to the normal interval. Any other outcome restores the normal
                        // interval and resets the step counter.
                        if (_participantsFetchTimerIndex <= MAX_PARTICIPANTS_REFRESH_RETRIES)
                        {
                            _participantsFetchTimer.Interval = (_participantsFetchTimerIndex) * 1000;
                        }
                        else
                        {
                            _participantsFetchTimer.Interval = _participantsFetchTimerInterval;
                        }
                        Logger.Instance.Info(_entityIdentification, "ParticipantsRefreshTimer_Tick Interval:" + _participantsFetchTimer?.Interval);
                    }
                    else
                    {
                        SetParticipantsFetchTimerInterval();
                    }
                }
                else
                {
                    SetParticipantsFetchTimerInterval();
                }
                RefreshParticipantsTimer();
            }
            catch(Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ParticipantsFetchTimer_TickUI));
            }
        }

        /// <summary>
        /// Start and stop are queued with BeginInvoke, so they run later on the dispatcher in the
        /// order queued. A timer nulled before the queued action runs is skipped.
        /// </summary>
        public void RefreshParticipantsTimer(bool start = true)
        {
            App.Current?.Dispatcher.BeginInvoke(new Action(() => {
                if (_participantsFetchTimer == null)
                    return;
                if (start)
                {
                    _participantsFetchTimer.Start();
                }
                else
                {
                    _participantsFetchTimer.Stop();
                }
            }));
        }

        /// <summary>
        /// Fetches one at a time through _participantFetchLock. Returns false only when there is no
        /// app, no call or a room switch before fetching. A completed fetch and one that threw
        /// (which is logged) both return true. The finally block releases the lock even if
        /// ParticipantsFetchMethod already released it.
        /// </summary>
        public async Task<bool> ParticipantsReFetchMethod(object sender = null, bool updateLayout = false, bool isSortCmd = false, bool isReconnect = false)
        {
            try
            {
                await _participantFetchLock.WaitAsync();
                Logger.Instance.Info(_entityIdentification, "ParticipantsReFetchMethod");
                if (App.Current == null || !GlobalInstance.CallIsOn || Context.IsRoomSwitch)
                {
                    return false;
                }
                await ParticipantsFetchMethod(updateLayout, isSortCmd ,isReconnect);
            }
            catch (Exception e)
            {
                Logger.Instance.LogError(_entityIdentification, e.ToString(), nameof(ParticipantsReFetchMethod));
            }
            finally
            {
                ResetParticipantFetchLock();
            }
            return true;
        }

        /// <summary>
        /// Asks the room-connect service for the list, passing the sort type in lower case. When
        /// IsParticipantsFetchRequired says so, connection status, current-participant state and
        /// the participant list are synced in that order. The active speaker and live-streaming
        /// state are updated after every fetch, including one that returned no data.
        /// </summary>
        public async Task ParticipantsFetchMethod(bool updateLayout, bool isSortCmd, bool isReconnect)
        {
            try
            {
                Logger.Instance.Info(_entityIdentification, "ParticipantsFetchMethod");
                if (InvalidParticipantsFetch())
                {
                    return;
                }
                var serviceResult = await _roomConnectService.GetParticipantsList(Context.RoomDetails.dorrivoId,
                Context.RoomDetails.roomid.ToString(), Context.RoomDetails.roomPin, SortingType.ToString().ToLower(), Context.CurrentParticipantId);

                if (IsParticipantsFetchRequired(serviceResult, isSortCmd, isReconnect))
                {
                    LogForceMuteFlag(serviceResult?.Data);
                    Context.RoomConnectionStatusSync(serviceResult?.Data);
                    await Context.CurrentParticpantStateSync(serviceResult, isReconnect);
                    // Releasing the fetch lock before the list sync lets another fetch begin while
                    // the lists are rebuilt.
                    ResetParticipantFetchLock();
                    await ParticpantsListSync(serviceResult, updateLayout, isSortCmd);
                    Context.SetVideoSizeParams();
                }
                Context.UpdatePipActiveSpeaker();
                Context.HostControlsVM.SyncLiveStreamingStatus(serviceResult?.Data);
                serviceResult = null;
            }
            catch (Exception ex)
            {
                // A failure counts as a failed sort in analytics only when the fetch came from a
                // sort command.
                GAEventsSortParticipants(SortingType, GAConstants.GA_Failure, isSortCmd);
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), nameof(ParticipantsFetchMethod));
            }
        }

        /// <summary>
        /// Stores the new hash first, so a later fetch returning the same hash is skipped by
        /// IsParticipantsFetchRequired. It then refreshes the current participant, the participants
        /// and the layout.
        /// </summary>
        private async Task ParticpantsListSync(ServiceResult<DorriVoParticipants> serviceResult, bool updateLayout, bool isSortCmd)
        {
            Context.SetCurrentParticipantsHash(serviceResult);
            await Context.RefreshCurrentParticipant(Context.CurrentParticipant);
            GAEventsSortParticipants(SortingType, GAConstants.GA_Success, isSortCmd);
            Context.RefreshParticipants();
            Context.RefreshLayout(updateLayout);
        }

        /// <summary>
        /// Fetching is skipped without an app, outside a call, while the call is closing, or before
        /// room details exist.
        /// </summary>
        private bool InvalidParticipantsFetch()
        {
            return App.Current == null || !GlobalInstance.CallIsOn || GlobalInstance.CallIsClosing || Context.RoomDetails == null;
        }

        /// <summary>
        /// No data means no sync. Any one of these forces it: a hash different from the stored one,
        /// a sort command, a server-set participant type that differs from the local one, a
        /// breakout state that CheckBreakoutRoomCallback rejects, or a screen-share mismatch.
        /// </summary>
        private bool IsParticipantsFetchRequired(ServiceResult<DorriVoParticipants> serviceResult, bool isSortCmd, bool isReconnect)
        {
            if (serviceResult?.Data == null)
                return false;
            if (!string.Equals(Context.CurrentParticipantsHash, serviceResult.Data.participantsHash) || isSortCmd 
                || IsParticipantUpdateRequired(serviceResult.Data.setParticipantType) || !Context.CheckBreakoutRoomCallback(serviceResult.Data.brRoom?.isCurrentlyActive ?? false) 
                || IsScreenShareUpdateRequired(serviceResult.Data, isReconnect))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only logs, when the host controls' force-mute flag disagrees with both the server flag
        /// and the current participant's flag; nothing is changed.
        /// </summary>
        private void LogForceMuteFlag(DorriVoParticipants data)
        {
            if (Context.HostControlsVM.IsForceMuted != (data?.isHardMute == true || Context.CurrentParticipant?.isHardMute == true))
                Logger.Instance.Info(_entityIdentification, $"InCorrect Force muted status {Context.HostControlsVM.IsForceMuted} {data?.isHardMute ?? false} {Context.CurrentParticipant?.isHardMute ?? false}");
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true in two cases. Either something is
        /// shared locally but no fetched participant is sharing (or the list is null), or on
        /// reconnect no local share name is set while a fetched participant is sharing.
        /// </summary>
        private bool IsScreenShareUpdateRequired(DorriVoParticipants data, bool isReconnect)
        {
            bool IsRefreshRequired = (!string.IsNullOrEmpty(Context.ShareParticipantName) || Context.IsAnySharingGoingOn)
                && (data.participants == null || !data.participants.Any(x => x.isSharingScreen))
                || string.IsNullOrEmpty(Context.ShareParticipantName) && isReconnect && data.participants != null && data.participants.Any(x => x.isSharingScreen);
            Logger.Instance.Info(_entityIdentification, $"Refreshrequired: {IsRefreshRequired}, name: {Context.ShareParticipantName}, SharingOn: {Context.IsAnySharingGoingOn}", true);
            return IsRefreshRequired;
        }

        /// <summary>
        /// An empty server type never forces an update. Otherwise it must differ from the call
        /// wrapper's current type, compared ordinally and case-sensitively.
        /// </summary>
        public bool IsParticipantUpdateRequired(string setParticipantType)
        {
            return !string.IsNullOrEmpty(setParticipantType) && !string.Equals(setParticipantType, TaltalixCallWrapper.GetInstance().GetParticipantType());
        }

        /// <summary>
        /// Drops messages without data, then handles them on the dispatcher. Invoke waits for the
        /// handler when called from another thread.
        /// </summary>
        private void ParticipantRefreshMessageReceived(ParticipantRefresh model)
        {
            try
            {
                if (model == null || model.data == null)
                    return;
                if (App.Current?.Dispatcher.CheckAccess() ?? false)
                {
                    ParticipantRefreshMessageReceivedUI(model);
                }
                else
                {
                    App.Current?.Dispatcher.Invoke(new Action(() => { ParticipantRefreshMessageReceivedUI(model); }));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ParticipantRefreshMessageReceived));
            }
        }

        private void ParticipantRefreshMessageReceivedUI(ParticipantRefresh model)
        {
            try
            {
                if (Context == null)
                    return;
                Logger.Instance.Info(_entityIdentification, model.data?.actionType, true);
                // Toasts are wanted only during a call, for portal events without a device id. A
                // null data block gives false because isPortal then defaults to false.
                var toastRequired = IsToastRequired(model);
                Logger.Instance.Info(_entityIdentification, $"Event type {model.data?.eventType}, action type is {model.data?.actionType} and is participant entry present : {model.data?.data?.Any(x => x?.participantId == Context?.CurrentParticipantId)}", true);
                SocketNotifications(model.data?.actionType, model.data?.sourceName, toastRequired);
                // Updates for this room that are not removals patch the single participant.
                // Everything else, including other rooms' updates, goes to
                // UpdateRemoveParticipant, which acts only on leave and RemoveParticipant events.
                if (model.data?.eventType == "update" && GlobalInstance.DorrivoId == model.data?.dorrivoId && model.data?.actionType != Constants.RemoveParticipants)
                {
                    ParticipantUpdateMessageReceived(model);
                }
                else
                {
                    UpdateRemoveParticipant(model.data);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ParticipantRefreshMessageReceivedUI));
            }
        }

        /// <summary>
        /// Analytics are tracked only for sort commands; SortBy values other than the four listed
        /// record nothing.
        /// </summary>
        private void GAEventsSortParticipants(SortBy option, string success, bool isSortCmd)
        {
            if (!isSortCmd)
                return;
            switch (option)
            {
                case SortBy.AToZ:
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_FilterByNameAToZ, success);
                    break;
                case SortBy.ZToA:
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_FilterByNameZToA, success);
                    break;
                case SortBy.Camera:
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_SortByCameraStatus, success);
                    break;
                case SortBy.Mic:
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_SortByMicStatus, success);
                    break;
            }
        }

        /// <summary>
        /// Returns polling to the normal interval and restarts the back-off count from zero.
        /// </summary>
        private void SetParticipantsFetchTimerInterval()
        {
            if (_participantsFetchTimer == null)
                return;
            _participantsFetchTimer.Interval = _participantsFetchTimerInterval;
            _participantsFetchTimerIndex = 0;
            Logger.Instance.Info(_entityIdentification, "ParticipantsRefreshTimer_Tick Interval:" + _participantsFetchTimer.Interval);
        }

        /// <summary>
        /// Rebuilds the bound lists from the participant map under ParticipantRefreshLock, which
        /// the finally block always releases. Nothing happens while the panel is hidden. An empty
        /// map only sets the no-participants message and leaves the lists as they were. Otherwise
        /// speakers and audience are filtered, counts and visibility flags are recomputed, and the
        /// breakout room is reloaded.
        /// </summary>
        public async Task ParticipantsRenderingRefresh(object sender = null)
        {
            try
            {
                await ParticipantRefreshLock.WaitAsync();
                if (App.Current == null || !Context.IsParticipantsVisible)
                    return;
                Logger.Instance.Info(_entityIdentification, "ParticipantsRenderingRefresh");
                var participantsMap = ParticipantMap.GetParticipants();
                IsParticipantsEmptyMessageVisible = false;
                // A null map is not treated as empty here and falls through to the filters.
                if (participantsMap != null && !participantsMap.Any())
                {
                    ParticipantsEmptyMessage = Properties.Resources.NoParticipants;
                    return;
                }
                FilterParticpantList(participantsMap);
                FilterAudienceList(participantsMap);
                RefreshUserCount();
                OtherInvitesCount = ConferenceReCallingList?.Count.ToString();
                AllAttendiesCount = GetAttendiesCount();
                // Publishes the map size to the shared constant that the display tick checks
                // before doing work.
                DorriVoConstant.ParticipantCount = ParticipantMap.Count();
                IsContactsGridVisible = ParticipantsList?.Any() ?? false;
                IsNonSpeakerGridVisible = NonSpeakersList?.Any() ?? false;
                IsOtherInviteVisible = SetOtherInviteVisible();
                ParticipantsEmptyMessage = GetParticipantsEmptyMessage();
                // The empty message shows exactly when no speaker row is present.
                IsParticipantsEmptyMessageVisible = !IsContactsGridVisible;
                IsAudienceEmptyMessage = GetAudienceEmptyMessage();
                Context.LoadBreakoutRoom(false);
                RaisePropertyChanged(nameof(IsClientProfileSupported));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, "ParticipantsRefresh", ex);
            }
            finally
            {
                ParticipantRefreshLock.Release();
            }
        }

        /// <summary>
        /// A non-blank audience search, with the toggle open and profile support, replaces the
        /// audience list with the matches. Otherwise the full audience is shown when any exists.
        /// </summary>
        private void FilterAudienceList(Dictionary<string, DorriVoGetParticipant> participantsMap)
        {
            if (IsAudienceSearchRequired())
            {
                PrepareAudienceSearchFilterData(participantsMap);
                return;
            }
            if (IsAudienceAvailable())
            {
                PrepareAudienceData(participantsMap);
            }
        }

        private void FilterParticpantList(Dictionary<string, DorriVoGetParticipant> participantsMap)
        {
            if (IsParticpantSearchRequired())
            {
                PrepareParticpantSearchFilterData(participantsMap);
                return;
            }
            PrepareParticpantData(participantsMap);
        }

        /// <summary>
        /// Names are lower-cased and compared case-insensitively with the search text, and legacy
        /// or nameless entries are dropped. The list is cleared even when nothing matches, so an
        /// unmatched search shows an empty list.
        /// </summary>
        private void PrepareAudienceSearchFilterData(Dictionary<string, DorriVoGetParticipant> participantsMap)
        {
            var filteredMap = participantsMap.Where(x => x.Value.participantName != null
                && ExtensionHelper.CaseInsensitiveContains(x.Value.participantName.ToLower(), NonSpeakerSearch, StringComparison.CurrentCultureIgnoreCase)
                && !x.Value.isLegacy).ToDictionary(i => i.Key, i => i.Value);
            ClearNonSpeakerListUI();
            if (filteredMap != null && filteredMap.Any())
            {
                Context.ConvertParticipantToViewModel(null, filteredMap, false, NonSpeakersList);
            }
        }

        /// <summary>
        /// Same filter as the audience search, applied to ParticipantSearch and the speaker list.
        /// Context converts the matches into ParticipantsList rows.
        /// </summary>
        private void PrepareParticpantSearchFilterData(Dictionary<string, DorriVoGetParticipant> participantsMap)
        {
            var filteredMap = participantsMap.Where(x => x.Value.participantName != null
                && ExtensionHelper.CaseInsensitiveContains(x.Value.participantName.ToLower(), ParticipantSearch, StringComparison.CurrentCultureIgnoreCase)
                && !x.Value.isLegacy).ToDictionary(i => i.Key, i => i.Value);
            ClearParticipantsUI();
            if (filteredMap != null && filteredMap.Any())
            {
                Context.ConvertParticipantToViewModel(ParticipantsList, filteredMap, false, null);
            }
        }

        /// <summary>
        /// AudienceCount reads "audience/maximum": three rows give "3/" followed by
        /// Constants.MaxAudienceCount. ParticipantCount is the map size, with "/" and the maximum
        /// appended (12 gives "12/" plus the maximum) only when the client profile is supported and
        /// the user is outside breakout. The collapse control shows for a null or non-empty
        /// audience list.
        /// </summary>
        private void RefreshUserCount()
        {
            AudienceCount = (NonSpeakersList?.Count ?? 0) + "/" + Constants.MaxAudienceCount;
            IsViewCollapseVisible = NonSpeakersList == null || NonSpeakersList.Count != 0;
            var participantCount = (ParticipantMap?.Count() ?? 0).ToString();
            var participantCountWithMax = Context.IsUserInBreakout ? participantCount : $"{participantCount}/{GlobalInstance.GetMaxParticipants()}";
            ParticipantCount = IsClientProfileSupported ? participantCountWithMax : participantCount;
        }

        private string GetAttendiesCount()
        {
            return Properties.Resources.StrUsersincall;
        }

        /// <summary>
        /// Keeps the current message while speakers are listed and falls back to the
        /// no-participants text otherwise.
        /// </summary>
        private string GetParticipantsEmptyMessage()
        {
            return IsContactsGridVisible ? ParticipantsEmptyMessage : Properties.Resources.NoParticipants;
        }

        /// <summary>
        /// A non-empty audience search reports no match. With no search, the text says there is no
        /// audience, formatted with the maximum participants.
        /// </summary>
        private string GetAudienceEmptyMessage()
        {
            return !string.IsNullOrEmpty(NonSpeakerSearch) ? Properties.Resources.NoMatchFound
                : string.Format(Properties.Resources.NoAudienceFound, GlobalInstance.GetMaxParticipants());
        }

        /// <summary>
        /// Restricted meetings hide other invites from non-hosts. Otherwise the section shows when
        /// the recalling list has entries, the user is outside breakout, contact search is enabled
        /// and audience mode is off.
        /// </summary>
        private bool SetOtherInviteVisible()
        {
            if (IsRestricedMeeting && !IsCaller)
                return false;
            return (ConferenceReCallingList?.Any() ?? false) && !IsUserInBreakout && IsSearchContactEnabled && !IsAudienceMode;
        }

        /// <summary>
        /// Search applies only while the toggle is open and the text has non-whitespace content;
        /// whitespace-only text lists everyone.
        /// </summary>
        private bool IsParticpantSearchRequired()
        {
            return IsUsersToggleClicked && !string.IsNullOrWhiteSpace(ParticipantSearch);
        }

        /// <summary>
        /// Without a search, every non-legacy participant is passed to Context for the speaker
        /// list. The list is not cleared first here.
        /// </summary>
        private void PrepareParticpantData(Dictionary<string, DorriVoGetParticipant> participantsMap)
        {
            var filteredMap = participantsMap.Where(x => !x.Value.isLegacy).ToDictionary(i => i.Key, i => i.Value);
            if (filteredMap != null && filteredMap.Any())
            {
                Context.ConvertParticipantToViewModel(ParticipantsList, filteredMap, false, null);
            }
        }

        private bool IsAudienceSearchRequired()
        {
            return IsClientProfileSupported && IsNonSpeakerToggleClicked && !string.IsNullOrWhiteSpace(NonSpeakerSearch);
        }

        /// <summary>
        /// Parsed as (profile supported and any audience in the map) or audience rows already
        /// listed. An existing list is therefore refreshed even without profile support.
        /// </summary>
        private bool IsAudienceAvailable()
        {
            return IsClientProfileSupported && ParticipantMap.Any("participantType", Constants.Audience) || NonSpeakersList.Any();
        }

        private void PrepareAudienceData(Dictionary<string, DorriVoGetParticipant> participantsMap)
        {
            var filteredMap = participantsMap.Where(x => !x.Value.isLegacy).ToDictionary(i => i.Key, i => i.Value);
            if (filteredMap != null && filteredMap.Any())
            {
                Context.ConvertParticipantToViewModel(null, filteredMap, false, NonSpeakersList);
            }
        }

        /// <summary>
        /// Release only when the slot is taken; releasing a free slot would exceed the count of one
        /// and throw.
        /// </summary>
        public void ResetParticipantFetchLock()
        {
            if (_participantFetchLock.CurrentCount == 0)
            {
                _participantFetchLock.Release();
            }
        }

        /// <summary>
        /// Same guarded release for the rendering lock.
        /// </summary>
        public void ResetParticipantRefreshLock()
        {
            if (ParticipantRefreshLock.CurrentCount == 0)
            {
                ParticipantRefreshLock.Release();
            }
        }

        /// <summary>
        /// Disconnects the calling model's timer and stops the one-second display timer. The fetch
        /// and update timers are not touched.
        /// </summary>
        public void StopDisplayTimer()
        {
            _directCallingModel.DisconnectTimer();
            DisplayTimer?.Stop();
        }

        /// <summary>
        /// A caller who is not co-host, in a direct call with call data, rings out: the calling
        /// timer starts, the ring tone plays, the model's users are merged in and the group start
        /// message is sent. Anyone else takes the pending invitees as conference users. The calling
        /// lists and count are rebuilt in both cases.
        /// </summary>
        public void CallParticipants()
        {
            try
            {
                if (!Context.IsCoHost && Context.IsCaller && GlobalInstance.DirectCall && CallData != null)
                {
                    _directCallingModel.CallingTimer?.Start();
                    PlayCallReceiveTune();
                    AddToConferenceUsersList();
                    _directCallingModel.SendStartCallGroupMessage(CallData);
                }
                else
                {
                    SetInviteeParticipant();
                }
                RefreshCallingList();
                RefreshCallingCount();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(CallParticipants), ex);
            }
        }

        /// <summary>
        /// Skipped inside breakout rooms. ConferenceUsersList is replaced by the invitees still
        /// outside the call, and only when at least one remains; with none, the current list is
        /// kept.
        /// </summary>
        public void SetInviteeParticipant()
        {
            if (Context.IsUserInBreakout)
                return;
            var inviteeList = PrepareInviteeList();
            if (inviteeList != null && inviteeList.Any())
            {
                Logger.Instance.Info(_entityIdentification, "SetInviteeStart");
                var pendingInvitees = inviteeList.Where(x => !ParticipantMap.Any("userID", x.UserId) && x.UserId != GlobalInstance.UserProfile?._id)?.ToList();
                if (pendingInvitees?.Count == 0)
                    return;
                ConferenceUsersList = inviteeList;
                Logger.Instance.Info(_entityIdentification, $"SetInvitee: {ConferenceUsersList?.Count} ", true);
            }
        }

        /// <summary>
        /// Plays the ring file from the assembly folder five times at the global volume;
        /// StopRingTone ends it.
        /// </summary>
        private void PlayCallReceiveTune()
        {
            Myplayer = new WindowsMediaPlayer
            {
                URL = GlobalInstance.AssemblyDirectoryPath + "\\call_receive.mp3"
            };
            Myplayer.settings.playCount = 5;
            Myplayer.settings.volume = GlobalInstance.Volume;
            Myplayer.controls.play();
        }

        /// <summary>
        /// Redials the selected user from the recalling list unless the room is locked. A fresh
        /// calling timer is created first because its Tag marks both the recalling row and the
        /// conference user, which lets the later timer notification find them. CallData is reduced
        /// to this one user with no VCs before dialling, and the lists and count are rebuilt
        /// afterwards.
        /// </summary>
        private async Task CallAgain()
        {
            try
            {
                if (SelectedUser == null || !CheckLockRoom())
                    return;
                InitilizeTimer();
                UpdateReCallingList();
                var user = ConferenceUsersList.FirstOrDefault(x => x.UserId == _selectedUser.UserId);
                user.IsCalling = true;
                user.IsNotAnswered = false;
                user.Tag = _directCallingModel.CallingTimer?.Tag.ToString();
                CallData = CallData ?? new CallDataModel();
                CallData.users = new List<CallUser>();
                CallData.vcs = new List<CallVc>();
                CallData.users.Add(new CallUser { userId = user.UserId, name = user.Name });
                await _directCallingModel.DirectCalling(DialogService, CallData, true);
                AddToConferenceUsersList();
                RefreshCallingCount();
                RefreshCallingList();
                GAECallAgain(GAConstants.GA_Success);
            }
            catch (Exception ex)
            {
                GAECallAgain(GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(CallAgain), ex);
            }
        }

        /// <summary>
        /// Returns false and shows a locked-room toast when a user is selected and the host
        /// controls report the room locked; otherwise returns true.
        /// </summary>
        private bool CheckLockRoom()
        {
            if (SelectedUser != null && Context.HostControlsVM.IsRoomLocked)
            {
                Context.DisplayToastMessage(Properties.Resources.RoomLockToolTip, Properties.Resources.StrMeetingRoomLockedLabel, ToastType.Normal, ToastAction.None, ToastAction.None);
                return false;
            }
            return true;
        }

        private void GAECallAgain(string success)
        {
            GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_CallParicipantAgain, success);
        }

        /// <summary>
        /// Stops the 55-second update timer and queues a stop for the fetch timer. The display
        /// timer is not touched.
        /// </summary>
        public void StopTimers()
        {
            ParticipantUpdateTimer?.Stop();
            RefreshParticipantsTimer(false);
        }

        /// <summary>
        /// When an updated participant matches a waiting entry by UserId, the entry is removed and
        /// the waiting count, admit-all button and waiting grid are renewed. Otherwise nothing
        /// changes.
        /// </summary>
        private void RefreshWaitingRoom(DorriVoGetParticipant participant)
        {
            var waitingParticipant = WaitingParticipants?.FirstOrDefault(x => x.UserId == participant?.UserId);
            if (waitingParticipant != null)
            {
                WaitingParticipants.Remove(waitingParticipant);
                TotalNumberOfWaitingList = WaitingRoomParticipantCount();
                Context.IsAdmitAllbtnVisible = TotalNumberOfWaitingList > 1;
                IsWaitingRoomGridVisible = WaitingParticipants?.Any() ?? false;
                ShowWaitingRoomList();
            }
        }

        /// <summary>
        /// Null and empty collections both count as zero.
        /// </summary>
        public int WaitingRoomParticipantCount()
        {
            if (!(WaitingParticipants?.Any() ?? false))
                return 0;
            return WaitingParticipants.Count;
        }

        /// <summary>
        /// The label is the bracket resource followed by the count and a closing bracket, for
        /// example the resource then "2)".
        /// </summary>
        public void ShowWaitingRoomList()
        {
            IsWaitingRoomGridVisible = WaitingParticipants?.Any() ?? false;
            WaitingRoomCount = Properties.Resources.strWaitingRoomWithBracket + WaitingRoomParticipantCount() + ")";
        }

        /// <summary>
        /// Both display lists must be non-null; each loses at most its first row with the id.
        /// </summary>
        private void RemoveFromCallingList(string userId)
        {
            var callingUser = ConferenceCallingList.FirstOrDefault(x => x.UserId == userId);
            if (callingUser != null)
                ConferenceCallingList.Remove(callingUser);
            var reCallingUser = ConferenceReCallingList.FirstOrDefault(x => x.UserId == userId);
            if (reCallingUser != null)
                ConferenceReCallingList.Remove(reCallingUser);
        }

        /// <summary>
        /// Closes the pop-out, stores the sort type, then fetches with the sort flag set so
        /// IsParticipantsFetchRequired syncs even when the hash is unchanged. The leading true
        /// fills the sender parameter.
        /// </summary>
        public async Task SortParticipantList(SortBy option)
        {
            IsSortByPopOutVisible = false;
            SortingType = option;
            Logger.Instance.Info(_entityIdentification, $"SortingType {SortingType}", true);
            await ParticipantsReFetchMethod(true, false, true);
        }

        /// <summary>
        /// The search runs off the dispatcher and its results are applied through BeginInvoke. A
        /// null response becomes an empty list. A non-null response opens the autofill list and
        /// clears UserNodeList. The no-results message shows only when the list is empty.
        /// </summary>
        private async Task SearchUserNodeMethod()
        {
            try
            {
                // A NORVITRO login also searches users and VCs; otherwise only contacts are
                // searched.
                var searchType = GlobalInstance.NORVITROLogin ? "users,contacts,contacts_ex,vcs" : "contacts,contacts_ex";
                var globalSearchResponse = await _globalSearchModel.SearchUserNodeMethod(UserSearchText, searchType);
                App.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (globalSearchResponse != null)
                    {
                        GlobalSearchNodeList = globalSearchResponse;
                        UserNodeList = new ObservableCollection<UserNodeDto>();
                        IsAutofillContactDetails = true;
                        GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_ParticipantSearched, GAConstants.GA_Success);
                    }
                    else
                    {
                        GlobalSearchNodeList = new ObservableCollection<GlobalSearchDisplayDto>();
                    }
                    UserSearchTextEmptyMsg = GlobalSearchNodeList.Any() ? string.Empty : Properties.Resources.IncallGlobalsearchNoResults;
                }));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SearchUserNodeMethod));
                GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_ParticipantSearched, GAConstants.GA_Failure);
            }
        }

        private bool IsToastRequired(ParticipantRefresh model)
        {
            return GlobalInstance.CallIsOn && string.IsNullOrEmpty(model.data?.deviceId) && (model.data?.isPortal ?? false);
        }

        /// <summary>
        /// Acts only on leave or removal events. When the event is for this room, the source is not
        /// the signed-in user (compared by full name) and chat is visible, chat is told about the
        /// member. The breakout room list is then reloaded.
        /// </summary>
        private void UpdateRemoveParticipant(ParticipantRefreshData data)
        {
            if (!ValidateEventAndActionType(data))
                return;
            if (GlobalInstance.DorrivoId == data?.dorrivoId && GlobalInstance.UserProfile?.FullName != data?.sourceName && Context.IsChatsVisible)
            {
                MessengerInstance.Send<MemberInfo>(new MemberInfo { name = data?.sourceName });
            }
            Context.LoadBreakoutRoom(true);
        }

        private bool ValidateEventAndActionType(ParticipantRefreshData data)
        {
            return (data?.eventType == "refresh" && data?.actionType == "leave")
                || (data?.eventType == "update" && data?.actionType == "RemoveParticipant");
        }

        /// <summary>
        /// Only the first participant in the message is used. Someone else is patched into the UI
        /// list and the map and removed from the waiting room. Co-host changes and a breakout
        /// reload follow in both cases.
        /// </summary>
        private void ParticipantUpdateMessageReceived(ParticipantRefresh model)
        {
            var participant = model.data?.data?.FirstOrDefault();
            if (participant != null && participant.participantUri != Context?.CurrentParticipantURI)
            {
                RefreshUIParticipantList(participant);
                RefreshParticipantMap(participant);
                Context.IsDirectOutCall = false;
                RefreshWaitingRoom(participant);
                Context.SetVideoSizeParams();
            }
            if (participant != null && participant.participantUri == Context?.CurrentParticipantURI)
            {
                // For the local participant only the caller flag is recomputed, from host, co-host
                // or the global host setting.
                Context.IsCaller = participant.isHost || participant.isCoHost || GlobalInstance.IsHost;
            }
            HandleCoHostRightsChange(model, participant);
            Context.LoadBreakoutRoom(false);
        }

        /// <summary>
        /// Shows a toast only to the local participant on a co-host change, naming the source: the
        /// grant text when isCoHost is set and the revoke text otherwise.
        /// </summary>
        private void HandleCoHostRightsChange(ParticipantRefresh model, DorriVoGetParticipant participant)
        {
            if (model == null || participant == null)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, "ParticipantRefresh Model is null", nameof(HandleCoHostRightsChange));
                return;
            }
            if (participant.participantUri == Context.CurrentParticipantURI && model?.data?.actionType == "coHostsChanged")
            {
                Context.DisplayToastMessage(string.Empty,
                    string.Format(participant.isCoHost ? Properties.Resources.GrantHostRightsAccept : Properties.Resources.msgOnRevokeHostRights, model?.data?.sourceName),
                    ToastType.Normal, ToastAction.None, ToastAction.None);
            }
        }

        /// <summary>
        /// Speakers go to ParticipantsList and everyone else to NonSpeakersList. A new row is
        /// appended only if it passes the active search, and the user count is renewed after any
        /// change.
        /// </summary>
        private void RefreshUIParticipantList(DorriVoGetParticipant participant)
        {
            bool isHandRaisedChanged = false;
            string updatedParticipantUri = string.Empty;
            Logger.Instance.Info(_entityIdentification, $"Participant update recevied for user {participant.participantUri}", true);
            bool isSpeaker = participant.participantType == Constants.Speaker;
            var userList = isSpeaker ? ParticipantsList : NonSpeakersList;
            if (userList != null)
            {
                var updatedParticipant = Context.AddParticpants(participant);
                // An existing row is replaced at its index so the list order is kept. A changed
                // hand-raise state is noted so the layout is updated afterwards.
                if (userList.Any(x => x.Uri == participant.participantUri))
                {
                    var existingParticipant = userList.FirstOrDefault(x => x.Uri == participant.participantUri);
                    int index = userList.IndexOf(existingParticipant);
                    isHandRaisedChanged = existingParticipant.IsHandRaise != updatedParticipant.IsHandRaise;
                    if (isHandRaisedChanged)
                    {
                        updatedParticipantUri = updatedParticipant.Uri;
                    }
                    userList.RemoveAt(index);
                    userList.Insert(index, updatedParticipant);
                    Logger.Instance.Info(_entityIdentification, "Added Participant2 insert:" + updatedParticipant.Name + ", index:" + index);
                }
                else
                {
                    UpdateParticpantlist(isSpeaker, userList, updatedParticipant);
                    updatedParticipant.UpdateProfilePicData(true);
                }
                RefreshUserCount();
            }
            UpdateLayoutOnHandRaise(isHandRaisedChanged, updatedParticipantUri);
        }

        private void UpdateParticpantlist(bool isSpeaker, ObservableCollection<ParticipantsModel> userList, ParticipantsModel particpantTobeUpdated)
        {
            // While a search is active, a new participant is appended only if their name contains
            // the search text; with no search, the participant is always appended.
            if (isSpeaker && (string.IsNullOrEmpty(ParticipantSearch) || (particpantTobeUpdated?.Name != null && ExtensionHelper.CaseInsensitiveContains(particpantTobeUpdated.Name, ParticipantSearch, StringComparison.CurrentCultureIgnoreCase))))
            {
                UpdateParticipantUserList(userList, particpantTobeUpdated);
                return;
            }
            if (!isSpeaker && (string.IsNullOrEmpty(NonSpeakerSearch) || (particpantTobeUpdated?.Name != null && ExtensionHelper.CaseInsensitiveContains(particpantTobeUpdated.Name, NonSpeakerSearch, StringComparison.CurrentCultureIgnoreCase))))
            {
                UpdateParticipantUserList(userList, particpantTobeUpdated);
            }
        }

        /// <summary>
        /// Nothing happens unless the hand-raise state changed; the layout is then updated for that
        /// URI.
        /// </summary>
        private void UpdateLayoutOnHandRaise(bool isHandRaisedChanged, string idOfparticpantTobeUpdated)
        {
            if (isHandRaisedChanged)
            {
                Context.UpdateLayout(idOfparticpantTobeUpdated, CustomLayoutUpdateType.HandRaised);
            }
        }

        private void UpdateParticipantUserList(ObservableCollection<ParticipantsModel> userList, ParticipantsModel particpantTobeUpdated)
        {
            userList.Add(particpantTobeUpdated);
            Logger.Instance.Info(_entityIdentification, "Added Participant2 add:" + particpantTobeUpdated.Name);
        }

        /// <summary>
        /// A missing action type does nothing, and a missing source name becomes the host string.
        /// Only action types that Enum.TryParse maps to a PortalActions value with a registered
        /// handler are dispatched.
        /// </summary>
        private void SocketNotifications(string actionType, string sourceName, bool toastRequired = true)
        {
            if (string.IsNullOrEmpty(actionType))
                return;
            if (string.IsNullOrEmpty(sourceName))
            {
                sourceName = Constants.StringHost;
            }
            if (Enum.TryParse(actionType, out PortalActions portalAction) && PortalActionsHandler.ContainsKey(portalAction))
            {
                PortalActionsHandler[portalAction].Invoke(sourceName, toastRequired);
            }
        }

        /// <summary>
        /// Known URIs are updated in place. A new URI is added and announced to the layout as
        /// joined, except when the name equals the recorder constant.
        /// </summary>
        private void RefreshParticipantMap(DorriVoGetParticipant participant)
        {
            if (ParticipantMap == null || participant == null)
                return;
            if (ParticipantMap.ContainsKey(participant.participantUri))
            {
                ParticipantMap.UpdateParticipant(participant);
                return;
            }
            ParticipantMap.Add(participant);
            if (!string.Equals(Constants.Recorder, participant.participantName))
            {
                Context.UpdateLayout(participant.participantUri, CustomLayoutUpdateType.ParticipantJoined);
            }
        }

        /// <summary>
        /// Flips the audience search box, marks the audience toggle open and clears the search,
        /// which re-renders through the setter.
        /// </summary>
        private void NonSpeakerSearchVisibilityMethod(object obj)
        {
            IsNonSpeakerSearchVisible = !IsNonSpeakerSearchVisible;
            IsNonSpeakerToggleClicked = true;
            NonSpeakerSearch = string.Empty;
        }

        /// <summary>
        /// The popup passed by the view becomes the global current popup and is opened or closed to
        /// match the toggled flag.
        /// </summary>
        private void SortByParticipantPopOutMethod(object obj)
        {
            GlobalInstance.CurrentPopup = obj as Popup;
            IsSortByPopOutVisible = !IsSortByPopOutVisible;
            GlobalInstance.CurrentPopup.IsOpen = IsSortByPopOutVisible;
        }

        private void ShowWaitingRoomParticipantMorePopOutMethod(object obj)
        {
            GlobalInstance.CurrentPopup = obj as Popup;
            IsWaitingRoomMorePopOutVisible = !IsWaitingRoomMorePopOutVisible;
            GlobalInstance.CurrentPopup.IsOpen = IsWaitingRoomMorePopOutVisible;
        }

        /// <summary>
        /// Prepares the panel for a meeting: toggles and searches cleared, calling lists emptied,
        /// sort back to A to Z, and feature flags read from config and login state. Invitees come
        /// from Context.ConfModel, while call data and the restricted flag come from the ConfModel
        /// argument. The calling model is reset only outside direct calls. Setting
        /// ParticipantSearch re-renders the list through its setter.
        /// </summary>
        public void ResetProperties(ConferenceModel ConfModel)
        {
            IsUsersToggleClicked = false;
            ClearNonSpeakerListUI();
            IsNonSpeakerToggleClicked = false;
            IsNonSpeakerGridVisible = false;
            ConferenceUsersList = new List<ConferenceUserDto>();
            IsDisplayCountVisible = false;
            IsOtherInviteVisible = false;
            ConferenceReCallingList = new ObservableCollection<ConferenceUserDto>();
            ConferenceCallingList = new ObservableCollection<ConferenceUserDto>();
            Context.IsPageAudioSelected = true;
            SortingType = SortBy.AToZ;
            _inviteeParticipantList = Context.ConfModel.InvitedParticipants ?? new List<Participant>();
            if (!GlobalInstance.DirectCall)
            {
                _directCallingModel.Reset();
            }
            TotalNumberOfWaitingList = 0;
            IsWaitingRoomGridVisible = false;
            ParticipantSearch = string.Empty;
            IsNonSpeakerVisible = IsClientProfileSupported && !Context.IsUserInBreakout;
            InteroperabilityEnabled = GetInteroperabilityValue;
            DialVCRoomEnabled = GetDialRoomValue;
            CallData = ConfModel.callData;
            IsSearchContactEnabled = (GlobalInstance.AppConfig?.isContactsRequired ?? false) && GlobalInstance.UserProfile != null;
            ParticipantCountExceeds = IsClientProfileSupported && !Context.IsUserInBreakout
                ? string.Format(Properties.Resources.StrParticipantCountExceeds, GlobalInstance.GetMaxParticipants())
                : Properties.Resources.strParticipantstxt;
            ForBetaTesting = Context.RoomDetails?.forBetaTesting ?? false;
            IsRestricedMeeting = ConfModel.IsRestrictedMeeting;
            CurrentParticipantURI = Context.CurrentParticipantURI;
            IsVideoDebugStatsEnabled = AppConfigSettings.Logging;
        }

        /// <summary>
        /// Clears the search and speaker rows, drops call data, empties the calling and conference
        /// user lists and nulls the waiting collection. WaitingRoomMessageReceived recreates that
        /// collection on the next message.
        /// </summary>
        public void CleanUp()
        {
            ClearPeopleSearchExecution();
            CallData = null;
            ConferenceCallingList = new ObservableCollection<ConferenceUserDto>();
            ConferenceReCallingList = new ObservableCollection<ConferenceUserDto>();
            ConferenceUsersList = new List<ConferenceUserDto>();
            WaitingParticipants = null;
        }

        /// <summary>
        /// Interoperability needs the config flag, a NORVITRO login and the VC list shown; dialling
        /// a VC room needs only the last two.
        /// </summary>
        private bool GetInteroperabilityValue => (GlobalInstance.AppConfig?.InteroperabilityEnabled ?? false) && GlobalInstance.NORVITROLogin && GlobalInstance.IsShowVCList();

        private bool GetDialRoomValue => GlobalInstance.NORVITROLogin && GlobalInstance.IsShowVCList();

        /// <summary>
        /// Closes any meeting overlay, opens the given popup, shows the dial pad and sends ResetPin
        /// with the selected participant's URI, so SelectedParticipant must be set.
        /// </summary>
        private void ShowVCDialPadPopUpMethod(object obj)
        {
            GlobalInstance.CloseMeetingOverlayView();
            ShowCurrentPopUp(obj);
            IsVCDialPadVisible = true;
            MessengerInstance.Send(new ResetPin { selectedParticipantURI = _selectedParticipant.Uri });
        }

        private void ShowCurrentPopUp(object obj)
        {
            Popup popUp = obj as Popup;
            popUp.IsOpen = true;
            GlobalInstance.CurrentPopup = popUp;
        }

        /// <summary>
        /// Runs synchronously on the dispatcher. It stops fetch polling, resets the back-off,
        /// empties the shared map and speaker rows, stops the update timer, resets the calling
        /// model and clears the recalling list. The fetch stop is itself queued with BeginInvoke,
        /// so it runs after this block.
        /// </summary>
        public void ClearParticipants()
        {
            App.Current?.Dispatcher.Invoke(new Action(() =>
            {
                Logger.Instance.Info(_entityIdentification, "ClearParticipants", true);
                RefreshParticipantsTimer(false);
                _participantsFetchTimerIndex = 0;
                ParticipantMap.Clear();
                ClearParticipantsUI();
                ParticipantUpdateTimer?.Stop();
                _directCallingModel.Reset();
                ConferenceReCallingList.Clear();
            }));
        }

        public void CloseSearchParticpants()
        {
            IsAutofillContactDetails = false;
            IsInvitePeopleSearchCloseVisible = false;
        }
        /// <summary>
        /// Each entry carries a display label and a Name constant; RegisterMethodsToCommand appends
        /// them again on each call.
        /// </summary>
        private void AddWaitingRoomMoreOptions()
        {
            WaitingRoomMoreCollection.Add(new ContextMenuData { Label = Properties.Resources.PopOutAdmitText, Name = Constants.AdmitAll });
            WaitingRoomMoreCollection.Add(new ContextMenuData { Label = Properties.Resources.strRejectAll, Name = Constants.RemoveAll });
        }

        private void AddSortByParticipant()
        {
            SortByParticipantCollection.Add(new ContextMenuData { Label = Properties.Resources.strFilterByName, Name = Constants.FilterByName });
            SortByParticipantCollection.Add(new ContextMenuData { Label = Properties.Resources.PopOutSortAZText, Name = Constants.SortAZText });
            SortByParticipantCollection.Add(new ContextMenuData { Label = Properties.Resources.PopOutSortZAText, Name = Constants.SortZAText });
            SortByParticipantCollection.Add(new ContextMenuData { Label = Properties.Resources.PopOutSortStausText, Name = Constants.SortStausText });
            SortByParticipantCollection.Add(new ContextMenuData { Label = Properties.Resources.PopOutSortMicText, Name = Constants.SortMicText });
        }
    }
}
