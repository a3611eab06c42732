/*
 * Runs the main window as one view model: it swaps ContentView between the login, home, meetings,
 * webinar, contacts, recents and other screens in response to bound commands and to messages
 * received through the MVVM Light messenger. Most navigation calls WindowSettings to set the tab
 * strip height, resize mode and title-bar flags, then DashboardImages to record the current page
 * in GlobalInstance and highlight one tab. The global search box feeds SetSearchValue, and the
 * results and the user's picks live in GlobalSearchNodeList, SelectedUsers,
 * GlobalInstance.UserNodeListSelected and the private _selectedNodes list, which ResetLists clears
 * together. Conference, incoming-call, update and overlay windows are built here and recorded in
 * GlobalInstance, the state shared with the rest of the program. Many handlers run their work
 * through the application dispatcher so view and window objects are touched on the UI thread, and
 * most catch and log exceptions instead of passing them on.
 */
using AutoMapper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Calling;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Login;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.ModelLayer.Shared;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using NORVITRO.Utilities;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Chat;
using NORVITRO.ViewModels.Conference;
using NORVITRO.ViewModels.Contacts;
using NORVITRO.ViewModels.DashBoard;
using NORVITRO.ViewModels.JoinMeeting;
using NORVITRO.ViewModels.Login;
using NORVITRO.ViewModels.Meeting;
using NORVITRO.ViewModels.Webinar;
using NORVITRO.Views;
using NORVITRO.Views.Chat;
using NORVITRO.Views.Conference;
using NORVITRO.Views.JoinMeeting;
using NORVITRO.Views.Settings;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using ResourceDictionary = System.Windows.ResourceDictionary;
using Properties = DorriVo.Common.Properties;
using NORVITRO.Models.Ui;

namespace NORVITRO
{

    /// <summary>
    /// Every messenger registration, window command and property-change notification in this
    /// document has this instance as its recipient or source. LoaderVisibility, IsGSPanelOpen,
    /// SelectedUsers, DialogService, GlobalInstance, IsConnectedToInternet and DisplayToastMessage
    /// are used here but are not declared in this class.
    /// </summary>
    public class MainViewModel : ToastNotificationViewModel, IMainViewModel
    {
        #region class members.

        /// <summary>
        /// Each Logger call in this class passes this value, so every log entry it writes carries
        /// the class name as its entity name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(MainViewModel),
        };

        private readonly IConfigService _configService;
        private readonly ISendInviteService _sendInviteService;
        private readonly IScheduleModel _scheduleModel;
        private readonly IGlobalSearchModel _globalSearchModel;
        /// <summary>
        /// Not readonly, because ResetUpdateModel replaces it with the instance carried by a
        /// ResetUpdateModel message; later CancelUpdate, VersionCheck and subscription calls go to
        /// whichever instance is current.
        /// </summary>
        private IVersionUpdateModel _versionUpdateModel;
        private readonly IDirectCallingModel _directCallingModel;
        private readonly IGoogleAnalyticsService _googleAnalyticsService;
        private readonly IServiceUtility _serviceUtility;
        private readonly ILoginModel _loginModel;
        /// <summary>
        /// Last known network availability, starting as online.
        /// OnInternetNetworkAvailabilityChanged compares each report against it and ignores
        /// repeats, and GoogleAnalytics sends nothing while it is false.
        /// </summary>
        private bool _networkState = true;
        /// <summary>
        /// True only between a user-started CheckForUpdates and the OnUpdateCheckCompleted that
        /// follows. It decides whether a check that finds no update shows the up-to-date dialog or
        /// stays silent.
        /// </summary>
        private bool _versionCheckStarted = false;
        /// <summary>
        /// Only ShowAppUpgradeScreen sets this, and ShowHomeView copies it into every new home view
        /// so an update found earlier stays visible after navigation.
        /// </summary>
        private bool _isUpdateNowVisible = false;
        /// <summary>
        /// Sequence number for live searches. Each SetSearchValue call takes the next value, and a
        /// search whose number is no longer the latest discards its results. For example, typing
        /// "an" starts request 4 and "ann" starts request 5; when the "an" results arrive, 4
        /// differs from 5, so they are dropped.
        /// </summary>
        private int _searchRequestId;
        /// <summary>
        /// Items picked from search results, kept for search history. UpdateSelectedItem appends to
        /// it, SaveSearchResult stores and empties it, ResetLists empties it, and
        /// AddMembersToGroupChat also reads group members back from it.
        /// </summary>
        private readonly List<GlobalSearchDisplayDto> _selectedNodes;
        private string _titleForeGround = "#000000";

        #endregion

        #region public property

        /// <summary>
        /// The view assigns these two scroll viewers; both are null-checked before use, so search
        /// still works if the view leaves them unset.
        /// </summary>
        public ScrollViewer GlobalSearchScroll { get; set; }
        public ScrollViewer SelectedUsersScroll { get; set; }

        #region View models.

        /// <summary>
        /// Backing fields for the bindable properties below. Every setter in this block assigns
        /// without comparing old and new values, so assigning the same value still raises
        /// PropertyChanged.
        /// </summary>
        private IView _contentView;
        private string _notificationsCount;
        private string _userName;
        private string _mainWindowTitle;
        private string _email;
        private double _globalSearchPaneMaxlHeight;
        private bool _isChatNotifyVisible;
        private bool _isChatDisable;
        private int _totalUnreadCount;
        private bool _isMaximizeButtonVisible;
        private bool _isSearchCloseVisible;
        private GlobalSearchDisplayDto _globalSearchSelectedNode;
        private bool _isRecentImageSelected;
        private bool _isMeetingsImageSelected;
        private bool _isWebinarImageSelected;
        private bool _isContactImageSelected;
        private string _globalSearchText;
        private bool _isNotificationsCountVisible;
        private string _emptyText;
        private bool _isMaximizeIconChange;
        private bool _showWebinarOption;
        private bool _isCallTransferredPopupOpen;
        private bool _showChatMeetIcons;
        private string _emptySearchText;
        private bool _isMeetButtonActive;
        private bool _isChatButtonActive;
        private ProfilePicInfo _profilePicData;
        private bool _isUserProfilePopupVisible;
        private bool _isOverlayViewVisible;
        private string _mainWindowState;

        /// <summary>
        /// The screen in the main window's content area. Navigation methods replace it with a view
        /// from GetView and then cast its DataContext to the matching view model to reset that
        /// screen's fields.
        /// </summary>
        public NORVITRO.Core.IView ContentView
        {
            get
            {
                return _contentView;
            }
            set
            {
                _contentView = value;
                RaisePropertyChanged(() => ContentView);
            }
        }
        public string NotificationsCount
        {
            get => _notificationsCount;
            set
            {
                _notificationsCount = value;
                RaisePropertyChanged(() => NotificationsCount);
            }
        }
        public string TitleForeground
        {
            get => _titleForeGround;
            set
            {
                _titleForeGround = value;
                RaisePropertyChanged(() => TitleForeground);
            }
        }
        /// <summary>
        /// These labels are read from the resources on each get; nothing raises change notification
        /// for them.
        /// </summary>
        public string HomeText => Properties.Resources.strAppBarHomeText;
        public string ChatText => Properties.Resources.strChat;
        public string MeetingsText => Properties.Resources.MeetingsLabel;
        public string ContactsText => Properties.Resources.strContacts;
        public string WebinarText => Properties.Resources.WebinarLabel;
        /// <summary>
        /// Assigning a status has side effects beyond the binding: the setter pushes it through
        /// SocketService.SetPresenceState and mirrors it into GlobalInstance.UserStatus. So the
        /// "offline" assignment on network loss also reaches the presence service.
        /// </summary>
        public string UserStatus
        {
            get
            {
                return _userStatus;
            }
            set
            {
                _userStatus = value;
                RaisePropertyChanged(() => UserStatus);
                SocketService.SetPresenceState(_userStatus, false);
                GlobalInstance.UserStatus = value;
            }
        }
        /// <summary>
        /// The status to restore later: OnInternetNetworkAvailabilityChanged puts it back when the
        /// network returns, and ShowFeedbackAndUpdateUserStatus applies it before showing feedback.
        /// </summary>
        public string PreviousUserStatus
        {
            get
            {
                return _previousUserStatus;
            }
            set
            {
                _previousUserStatus = value;
                RaisePropertyChanged(() => PreviousUserStatus);
            }
        }
        /// <summary>
        /// Both statuses start as Constants.Stronline, so a restore before any change sets that
        /// same value.
        /// </summary>
        private string _userStatus = Constants.Stronline;
        private string _previousUserStatus = Constants.Stronline;
        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                RaisePropertyChanged(() => UserName);
            }
        }
        public string MainWindowTitle
        {
            get => _mainWindowTitle;
            set
            {
                _mainWindowTitle = value;
                RaisePropertyChanged(() => MainWindowTitle);
            }
        }
        private bool _isFocused = true;
        public bool IsFocused
        {
            get => _isFocused;
            set
            {
                _isFocused = value;
                RaisePropertyChanged(() => IsFocused);
            }
        }
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                RaisePropertyChanged(() => Email);
            }
        }
        /// <summary>
        /// SetSearchValue sets this after each search: 1500 when the main window is maximized,
        /// otherwise 1000.
        /// </summary>
        public double GlobalSearchPanelMaxHeight
        {
            get => _globalSearchPaneMaxlHeight;
            set
            {
                _globalSearchPaneMaxlHeight = value;
                RaisePropertyChanged(() => GlobalSearchPanelMaxHeight);
            }
        }
        private bool _isOpen = true;
        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }

        public bool IsChatNotifyVisible
        {
            get => _isChatNotifyVisible;
            set
            {
                _isChatNotifyVisible = value;
                RaisePropertyChanged(() => IsChatNotifyVisible);
            }
        }

        public bool IsChatDisable
        {
            get => _isChatDisable;
            set
            {
                _isChatDisable = value;
                RaisePropertyChanged(() => IsChatDisable);
            }
        }

        public int TotalUnreadCount
        {
            get => _totalUnreadCount;
            set
            {
                _totalUnreadCount = value;
                RaisePropertyChanged(() => TotalUnreadCount);
            }
        }

        private string _title = Properties.Resources.LoginHeaderLabel;
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        private bool _isCloseButton = true;
        public bool IsCloseButton
        {
            get => _isCloseButton;
            set
            {
                _isCloseButton = value;
                RaisePropertyChanged(() => IsCloseButton);
            }
        }

        private bool _isInConferencePage = true;
        /// <summary>
        /// IsMaximizeButtonVisible's getter depends on this flag, so its notification is raised
        /// here as well; without it the maximize button would not update when only this flag
        /// changes.
        /// </summary>
        public bool IsInConferencePage
        {
            get => _isInConferencePage;
            set
            {
                _isInConferencePage = value;
                RaisePropertyChanged(() => IsInConferencePage);
                RaisePropertyChanged(() => IsMaximizeButtonVisible);
            }
        }
        /// <summary>
        /// The visible value is the stored flag AND IsInConferencePage. After LogOutAsync stores
        /// false, the button stays hidden even though WindowSettings sets IsInConferencePage to
        /// true, until LoginSuccess stores true again.
        /// </summary>
        public bool IsMaximizeButtonVisible
        {
            get => _isMaximizeButtonVisible && IsInConferencePage;
            set
            {
                _isMaximizeButtonVisible = value;
                RaisePropertyChanged(() => IsMaximizeButtonVisible);
            }
        }

        private bool _isEnableGlobalSearch = true;
        public bool IsEnableGlobalSearch
        {
            get => _isEnableGlobalSearch;
            set
            {
                _isEnableGlobalSearch = value;
                RaisePropertyChanged(() => IsEnableGlobalSearch);
            }
        }

        public bool IsSearchCloseVisible
        {
            get => _isSearchCloseVisible;
            set
            {
                _isSearchCloseVisible = value;
                RaisePropertyChanged(() => IsSearchCloseVisible);
            }
        }
        /// <summary>
        /// ClearGlobalSearchMethod and ResetLists set this to null instead of emptying it, and
        /// SetSearchValue replaces it only when a search returns a non-null list.
        /// </summary>
        private ObservableCollection<GlobalSearchDisplayDto> _globalSearchNodeList = new ObservableCollection<GlobalSearchDisplayDto>();
        public ObservableCollection<GlobalSearchDisplayDto> GlobalSearchNodeList
        {
            get => _globalSearchNodeList;
            set
            {
                _globalSearchNodeList = value;
                RaisePropertyChanged(() => GlobalSearchNodeList);
            }
        }
        public GlobalSearchDisplayDto GlobalSearchSelectedNode
        {
            get
            {
                return _globalSearchSelectedNode;
            }
            set
            {
                _globalSearchSelectedNode = value;
                RaisePropertyChanged(() => GlobalSearchSelectedNode);
            }
        }

        /// <summary>
        /// The home tab starts highlighted; the other tab flags start false.
        /// </summary>
        private bool _isHomeImageSelected = true;

        /// <summary>
        /// DashboardImages sets the five tab flags so that exactly one is true for each of its
        /// screen names "Contacts", "Home", "Recents", "Meetings" and "Webinar"; any other name
        /// leaves them unchanged.
        /// </summary>
        public bool IsRecentImageSelected
        {
            get => _isRecentImageSelected;
            set
            {
                _isRecentImageSelected = value;
                RaisePropertyChanged(() => IsRecentImageSelected);
            }
        }

        public bool IsHomeImageSelected
        {
            get => _isHomeImageSelected;
            set
            {
                _isHomeImageSelected = value;
                RaisePropertyChanged(() => IsHomeImageSelected);
            }
        }

        public bool IsMeetingsImageSelected
        {
            get => _isMeetingsImageSelected;
            set
            {
                _isMeetingsImageSelected = value;
                RaisePropertyChanged(() => IsMeetingsImageSelected);
            }
        }
        public bool IsWebinarImageSelected
        {
            get => _isWebinarImageSelected;
            set
            {
                _isWebinarImageSelected = value;
                RaisePropertyChanged(() => IsWebinarImageSelected);
            }
        }
        public bool IsContactImageSelected
        {
            get => _isContactImageSelected;
            set
            {
                _isContactImageSelected = value;
                RaisePropertyChanged(() => IsContactImageSelected);
            }
        }
        /// <summary>
        /// Held as text and bound to the window. The values used in this class,
        /// "CanResizeWithGrip", "CanMinimize", "NoResize" and "CanResize", are names of WPF
        /// ResizeMode members.
        /// </summary>
        private string _resizeMode = "CanResizeWithGrip";
        public string ResizeMode
        {
            get => _resizeMode;
            set
            {
                _resizeMode = value;
                RaisePropertyChanged(() => ResizeMode);
            }
        }
        private bool _isDraggable = true;
        public bool IsDraggable
        {
            get => _isDraggable;
            set
            {
                _isDraggable = value;
                RaisePropertyChanged(() => IsDraggable);
            }
        }
        private bool _showTitleBar = true;
        public bool ShowTitleBar
        {
            get => _showTitleBar;
            set
            {
                _showTitleBar = value;
                RaisePropertyChanged(() => ShowTitleBar);
            }
        }
        /// <summary>
        /// The constructor sets this to "0" straight away, so "70" is replaced before the window
        /// can show it.
        /// </summary>
        private string _tabsGridHeight = "70";
        /// <summary>
        /// The setter derives tab visibility from the text: "0" hides the tab strip and any other
        /// value, such as "60", shows it. A later direct assignment to IsTabsGridVisible holds only
        /// until this property is set again.
        /// </summary>
        public string TabsGridHeight
        {
            get => _tabsGridHeight;
            set
            {
                _tabsGridHeight = value;
                RaisePropertyChanged(() => TabsGridHeight);
                IsTabsGridVisible = TabsGridHeight != "0";
            }
        }
        private bool _isTabsGridVisible = true;
        public bool IsTabsGridVisible
        {
            get => _isTabsGridVisible;
            set
            {
                _isTabsGridVisible = value;
                RaisePropertyChanged(() => IsTabsGridVisible);
            }
        }
        /// <summary>
        /// Starting window size. StartConferenceWindow also uses the same constants for the
        /// conference window.
        /// </summary>
        private double _mainWindowHeight = Constants.Height;
        public double MainWindowHeight
        {
            get => _mainWindowHeight;
            set
            {
                _mainWindowHeight = value;
                RaisePropertyChanged(() => MainWindowHeight);
            }
        }
        private double _mainWindowWidth = Constants.Width;
        public double MainWindowWidth
        {
            get => _mainWindowWidth;
            set
            {
                _mainWindowWidth = value;
                RaisePropertyChanged(() => MainWindowWidth);
            }
        }
        /// <summary>
        /// Non-blank text clears the empty-result message, leaves normal search mode, starts a live
        /// search and opens the panel. SetSearchValue is started without awaiting, so results
        /// arrive later through the dispatcher. Blank text hides the clear button and keeps the
        /// panel open only while picked users exist. ResetLists sets SelectedUsers to null before
        /// clearing the text, so that call closes the panel.
        /// </summary>
        public string GlobalSearchText
        {
            get => _globalSearchText;
            set
            {
                _globalSearchText = value;
                RaisePropertyChanged(() => GlobalSearchText);
                if (!string.IsNullOrWhiteSpace(GlobalSearchText))
                {
                    EmptySearchText = string.Empty;
                    IsNormalSearchmode = false;
                    SetSearchValue();
                    IsGSPanelOpen = true;
                }
                else
                {
                    IsSearchCloseVisible = false;
                    IsGSPanelOpen = SelectedUsers?.Any() == true;
                }
            }
        }
        public bool IsNotificationsCountVisible
        {
            get => _isNotificationsCountVisible;
            set
            {
                _isNotificationsCountVisible = value;
                RaisePropertyChanged(() => IsNotificationsCountVisible);
            }
        }
        public string EmptyText
        {
            get => _emptyText;
            set
            {
                _emptyText = value;
                RaisePropertyChanged(() => EmptyText);
            }
        }
        public bool IsMaximizeIconChange
        {
            get => _isMaximizeIconChange;
            set
            {
                _isMaximizeIconChange = value;
                RaisePropertyChanged(() => IsMaximizeIconChange);
            }
        }
        private Brush _windowTitleBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFF");
        public Brush WindowTitleBrush
        {
            get => _windowTitleBrush;
            set
            {
                _windowTitleBrush = value;
                RaisePropertyChanged(() => WindowTitleBrush);
            }
        }

        public bool ShowWebinarOption
        {
            get => _showWebinarOption;
            set
            {
                _showWebinarOption = value;
                RaisePropertyChanged(() => ShowWebinarOption);
            }
        }

        /// <summary>
        /// Read from the app config when the instance is built, with a null config counting as
        /// true; SetProfileData reads it again whenever the profile is refreshed.
        /// </summary>
        private bool _isContactsRequired = BaseGlobalVariables.Instance.AppConfig?.isContactsRequired ?? true;

        public bool IsContactsRequired
        {
            get => _isContactsRequired;
            set
            {
                _isContactsRequired = value;
                RaisePropertyChanged(() => IsContactsRequired);
            }
        }

        /// <summary>
        /// SetProfileData refreshes this from isWhatsNewFeatureEnabled, with a null config counting
        /// as true.
        /// </summary>
        private bool _isWhatsNewEnabled = true;

        public bool IsWhatsNewEnabled
        {
            get => _isWhatsNewEnabled;
            set
            {
                _isWhatsNewEnabled = value;
                RaisePropertyChanged(() => IsWhatsNewEnabled);
            }
        }

        /// <summary>
        /// Set to false whenever text is typed into the search box or search history is shown.
        /// </summary>
        private bool _isNormalSearchmode = true;
        public bool IsNormalSearchmode
        {
            get => _isNormalSearchmode;
            set
            {
                _isNormalSearchmode = value;
                RaisePropertyChanged(() => IsNormalSearchmode);
            }
        }

        /// <summary>
        /// Starts true. StartConferenceWindow sets it to false once the conference window is shown,
        /// and ShowFeedbackAndUpdateUserStatus sets it back from GlobalInstance.CallIsOn.
        /// </summary>
        private bool _disableOptionsWhenCallOn = true;

        public bool DisableOptionsWhenCallOn
        {
            get => _disableOptionsWhenCallOn;
            set
            {
                _disableOptionsWhenCallOn = value;
                RaisePropertyChanged(() => DisableOptionsWhenCallOn);
            }
        }
        public bool IsCallTransferredPopupOpen
        {
            get => _isCallTransferredPopupOpen;
            set
            {
                _isCallTransferredPopupOpen = value;
                RaisePropertyChanged(() => IsCallTransferredPopupOpen);
            }
        }

        /// <summary>
        /// SetSearchValue sets this to true when there are picked users or any search results, and
        /// to false otherwise.
        /// </summary>
        public bool ShowChatMeetIcons
        {
            get => _showChatMeetIcons;
            set
            {
                _showChatMeetIcons = value;
                RaisePropertyChanged(() => ShowChatMeetIcons);
            }
        }

        public string EmptySearchText
        {
            get => _emptySearchText;
            set
            {
                _emptySearchText = value;
                RaisePropertyChanged(() => EmptySearchText);
            }
        }

        /// <summary>
        /// ActivateChatMeet computes this from the number of picks, and other methods set it to
        /// false when they reset the search.
        /// </summary>
        public bool IsMeetButtonActive
        {
            get => _isMeetButtonActive;
            set
            {
                _isMeetButtonActive = value;
                RaisePropertyChanged(() => IsMeetButtonActive);
            }
        }
        /// <summary>
        /// True while GlobalInstance.UserNodeListSelected has at least one entry;
        /// SelectedItemMethod and RemoveSelectedUsersExecution recompute it after each change.
        /// </summary>
        public bool IsChatButtonActive
        {
            get => _isChatButtonActive;
            set
            {
                _isChatButtonActive = value;
                RaisePropertyChanged(() => IsChatButtonActive);
            }
        }

        /// <summary>
        /// Rebuilt by UpdateProfilePicData from the current user name and image path.
        /// </summary>
        public ProfilePicInfo ProfilePicData
        {
            get => _profilePicData;
            set
            {
                _profilePicData = value;
                RaisePropertyChanged(() => ProfilePicData);
            }
        }
        public bool IsUserProfilePopupVisible
        {
            get => _isUserProfilePopupVisible;
            set
            {
                _isUserProfilePopupVisible = value;
                RaisePropertyChanged(() => IsUserProfilePopupVisible);
            }
        }

        /// <summary>
        /// OpenOverlayViewMethod and CloseOverlayViewMethod set this together with IsDraggable and
        /// ResizeMode.
        /// </summary>
        public bool IsOverlayViewVisible
        {
            get => _isOverlayViewVisible;
            set
            {
                _isOverlayViewVisible = value;
                RaisePropertyChanged(() => IsOverlayViewVisible);
            }
        }

        /// <summary>
        /// Holds "Maximized", "Normal" or "Minimized" as set by the maximize and minimize commands.
        /// It tracks only changes made through those commands, not every change to the window's
        /// state.
        /// </summary>
        public string MainWindowState { get => _mainWindowState; set { _mainWindowState = value; RaisePropertyChanged(() => MainWindowState); } }
        #endregion
        #endregion

        /// <summary>
        /// Stores the injected services and wires up logout handling, the popup commands, every
        /// messenger registration and the system locale event. SystemEvents.UserPreferenceChanged
        /// is a static event, so it keeps a reference to this instance. _selectedNodes is readonly,
        /// so its assignment here is the only one.
        /// </summary>
        [PreferredConstructor]
        public MainViewModel(ISendInviteService sendInviteService, IGlobalSearchModel globalSearchModel, IConfigService configService, IScheduleModel scheduleModel, ILoginModel loginModel, IVersionUpdateModel versionUpdateModel, IDirectCallingModel directCallingModel, IServiceUtility serviceUtility, IGoogleAnalyticsService googleAnalyticsService, IDialogService dialogService) : base(dialogService)
        {
            // Through the TabsGridHeight setter this also sets IsTabsGridVisible to false, so the
            // tab strip starts hidden for the sign-in screens.
            TabsGridHeight = "0";
            _sendInviteService = sendInviteService;
            _globalSearchModel = globalSearchModel;
            _configService = configService;
            _scheduleModel = scheduleModel;
            _loginModel = loginModel;
            _versionUpdateModel = versionUpdateModel;
            _directCallingModel = directCallingModel;
            _serviceUtility = serviceUtility;
            _googleAnalyticsService = googleAnalyticsService;
            // Each logout raised by the service utility also runs GlobalVariables.Reset.
            _serviceUtility.OnLogout += GlobalVariables.Reset;
            MainWindowTitle = Properties.Resources.DorriVoTitle;
            EmptyText = Properties.Resources.strGridEmptyMessage;
            // Both popups share PopupMouseEnterMethod, which opens the popup passed as the command
            // parameter and records it as GlobalInstance.CurrentPopup.
            PopupMouseEnter = new ModelClass(PopupMouseEnterMethod);
            StatusPopupMouseEnter = new ModelClass(PopupMouseEnterMethod);
            RegisterMessengerNotifications();
            SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
            // Registered apart from the rest: a MeetingInProgressModel message shows the
            // user-in-call or user-in-waiting-room toast through NotificationReceived.
            MessengerInstance.Register<MeetingInProgressModel>(this, NotificationReceived);
            _selectedNodes = new List<GlobalSearchDisplayDto>();
        }

        #region Delegate Command Notifications

        /// <summary>
        /// Each command property below builds a new RelayCommand every time it is read. None
        /// defines a CanExecute check, so whether an action is allowed is decided inside the called
        /// method.
        /// </summary>
        public ICommand OpenReportScreenCommand => new GalaSoft.MvvmLight.Command.RelayCommand(() => OpenReportScreenMethod());
        /// <summary>
        /// The command parameter becomes HomeModel.Selection. "btnhomepage", in any letter case,
        /// forces the home view; any other value re-shows the current page (see ShowHomePage).
        /// </summary>
        public ICommand ShowHomePageCommand => new RelayCommand<string>((o) => ShowHomePage(new HomeModel { Selection = o }));

        public ICommand AboutDorriVoCommand => new RelayCommand(() => ShowAboutDorriVoPage());

        public ICommand CloseHomePageCommand => new RelayCommand(() => CloseHomePage());

        public ICommand MinimizeHomePageCommand => new RelayCommand(() => MinimizeHomePage());

        public ICommand MaximizeHomePageCommand => new RelayCommand(() => MaximizeHomePage());

        public ICommand TermsAndConditionsCommand => new RelayCommand(() => TermsAndConditionsMethod());
        public ICommand PrivacyPolicyCommand => new RelayCommand(() => PrivacyPolicyMethod());

        /// <summary>
        /// An empty MeetingsModel has no meeting and GotoMeeting false, so CheckMeetingEligibility
        /// lets it through to the listing.
        /// </summary>
        public ICommand ShowMeetingsTabCommand => new RelayCommand(() => ShowMeetingsTab(new MeetingsModel()));

        public ICommand ShowRecentsCommand => new RelayCommand(() => ShowRecentsMethod(new RecentsModel()));

        public ICommand ShowNewContactsViewCommand => new RelayCommand(() => ShowNewContactsViewMethod(new ContactListModel()));

        public ICommand ShowHelpViewCommand => new RelayCommand(() => ShowHelpWindow());

        public ICommand ClearGlobalSearchCommand => new RelayCommand(() => ClearGlobalSearchMethod());

        /// <summary>
        /// IsWebinar is set because CheckWebinarEligibility rejects any model without it.
        /// </summary>
        public ICommand ShowWebinarTabCommand => new RelayCommand(() => ShowWebinarTab(new MeetingsModel { IsWebinar = true }));

        public ICommand SelectedItemCommand => new RelayCommand<GlobalSearchDisplayDto>(SelectedItemMethod);

        /// <summary>
        /// multiChat true builds the chat from the picked users; the group-result path calls
        /// CreateNewChatMethod with false instead.
        /// </summary>
        public ICommand MultiPartyChatCommand => new RelayCommand(() => CreateNewChatMethod(true));

        /// <summary>
        /// The flag is the isMuteCamera argument: false here starts a call with the camera on, and
        /// the audio command below passes true.
        /// </summary>
        public ICommand MultiPartyCallCommand => new RelayCommand(async () => await MultiPartyCallMethod(false));

        public ICommand MultiPartyAudioCallCommand => new RelayCommand(async () => await MultiPartyCallMethod(true));

        public ICommand InviteCommand => new RelayCommand<GlobalSearchDisplayDto>(async (o) => await InviteUsersExecution(o));

        public ICommand RemoveSelectedUsersCommand => new RelayCommand<SelectedParticipantDto>(RemoveSelectedUsersExecution);

        public ICommand LogoutCommand => new RelayCommand(async () => await LogOutAsync());

        public ICommand ProfileCommand => new RelayCommand(() => ProfileLoadedMethod());

        /// <summary>
        /// Assigned once in the constructor; the setter exists only so it can be a plain
        /// auto-property.
        /// </summary>
        public ICommand PopupMouseEnter
        {
            get;
            set;
        }

        public ICommand StatusPopupMouseEnter
        {
            get;
            set;
        }

        public ICommand SetStatusCommand => new RelayCommand<string>((o) => UpdateOurProfileStatus(o));

        public ICommand ViewSettingsCommand => new RelayCommand(() => ViewSettingsMethod());
        public ICommand ViewUpdatesPageCommand => new RelayCommand(() => CheckForUpdates());
        /// <summary>
        /// The WhatsNewDto parameter is ignored; ShowWhatsNew reads the feature list from
        /// GlobalInstance.AppConfig.
        /// </summary>
        public ICommand WhatsNewPageCommand => new RelayCommand<WhatsNewDto>((o) => ShowWhatsNew());

        /// <summary>
        /// Maps each message type to a handler for this recipient. MeetingsModel is registered
        /// twice, so every MeetingsModel message reaches both ShowMeetingsTab and ShowWebinarTab;
        /// the webinar handler acts only when the model's IsWebinar is set and its eligibility
        /// checks pass.
        /// </summary>
        private void RegisterMessengerNotifications()
        {
            MessengerInstance.Register<LoginDto>(this, LoginSuccess);
            MessengerInstance.Register<ConferenceModel>(this, StartConferenceWindow);
            MessengerInstance.Register<PreLoginModel>(this, BackToLogin);
            MessengerInstance.Register<IncomingModel>(this, NotifyIncomingCallMethod);
            MessengerInstance.Register<SamlViewDto>(this, SamlLogin);
            MessengerInstance.Register<AnalyticsModel>(this, GoogleAnalytics);
            MessengerInstance.Register<ForgotPasswordModel>(this, ForgotPasswrodPage);
            MessengerInstance.Register<MeetingsModel>(this, ShowMeetingsTab);
            MessengerInstance.Register<RecentsModel>(this, ShowRecentsMethod);
            MessengerInstance.Register<PreparationRoomModel>(this, ShowPreparationRoomMethod);
            MessengerInstance.Register<OpenAddTransferScreenModel>(this, ShowAddOrTransferCallToDeviceView);
            MessengerInstance.Register<DownloadFrameworkModel>(this, OpenDownloadFramework);
            // Async lambdas are registered as plain actions, so the sender does not wait for them
            // and never sees exceptions raised after their first await.
            MessengerInstance.Register<SignInModel>(this, async (o) => await ShowLoginViewMethod(o));
            MessengerInstance.Register<EmailLoginModel>(this, ShowEmailLoginMethod);
            MessengerInstance.Register<MobileLoginModel>(this, ShowMobileLoginMethod);
            MessengerInstance.Register<NORVITRO.ViewModels.Login.SignUpViewModel>(this, async (o) => await ShowSignupMethod(o));
            MessengerInstance.Register<NORVITRO.ViewModels.Login.SignUpVerificationViewModel>(this, ShowSignUpVerificationViewMethod);
            MessengerInstance.Register<MeetingsModel>(this, ShowWebinarTab);
            MessengerInstance.Register<AddToDorriVoModel>(this, async (o) => await AddToDorriVo(o));
            MessengerInstance.Register<FirstChangePasswordModel>(this, ShowChangePasswordPage);
            MessengerInstance.Register<CallNotification>(this, MessageReceived);
            // The dialog is shown through Dispatcher.Invoke, so the sending thread waits until the
            // call has run on the UI thread; with no current application nothing is shown.
            MessengerInstance.Register<OpenOverlayDialog>(this, o => Application.Current?.Dispatcher?.Invoke(() => DialogService.ShowOkDialog(o.Message, o.Header, o.AutoClose)));
            MessengerInstance.Register<ContactListModel>(this, ShowNewContactsViewMethod);
            MessengerInstance.Register<RecentProfileModel>(this, OpenRecentsProfile);
            MessengerInstance.Register<NotificationMessageForChat>(this, ChatNotification);
            MessengerInstance.Register<ProfileUpdate>(this, (o) => NotificationMessageReceived());
            MessengerInstance.Register<PropertyChangedMessage<int>>(this, ChatMessageConter);
            MessengerInstance.Register<SharePmiMeeting>(this, async (o) => await SharePMIMeetingMethod(o));
            MessengerInstance.Register<AppUpdateModel>(this, async (o) => await ShowAppUpgradeScreen());
            MessengerInstance.Register<HomeModel>(this, ShowHomePage);
            MessengerInstance.Register<ShowMeetingModel>(this, OpenSharePopup);
            MessengerInstance.Register<WhatsNewDto>(this, (o) => ShowWhatsNew());
            MessengerInstance.Register<LoaderVisibilityModel>(this, UpdateLoaderVisibility);
            MessengerInstance.Register<FeedbackNotification>(this, ShowFeedbackAndUpdateUserStatus);
            MessengerInstance.Register<NotifyConfigUpdate>(this, async (o) => await ConfigUpdate());
            MessengerInstance.Register<ResetUpdateModel>(this, ResetUpdateModel);
            MessengerInstance.Register<StopIncomingCallWindow>(this, async (o) => await CloseInComingInternalMethodAsync());
            MessengerInstance.Register<NotificationMessageForMainwindow>(this, DeviceNotificationReceived);
            MessengerInstance.Register<ToastDisplayModel>(this, NotificationRecievedRemoveUserGroup);
            MessengerInstance.Register<SignUpGuestModel>(this, BackToGuestLogin);
            MessengerInstance.Register<MeetingWebSupportMessage>(this, MeetingWebSupportMessageMethod);
        }
        #endregion
        #region ICommand Members (Methods to Execute)
        #region Menu Commands.

        /// <summary>
        /// Clears the search and resets GlobalInstance.AppKilled before closing the main window.
        /// </summary>
        private void CloseHomePage()
        {
            GlobalSearchText = string.Empty;
            GlobalInstance.AppKilled = false;
            Application.Current.MainWindow.Close();
        }
        /// <summary>
        /// The URL is the domain name followed by the relative path from the app config. If
        /// AppConfig is null, the concatenation treats the missing path as empty and the bare
        /// domain name is opened.
        /// </summary>
        private void TermsAndConditionsMethod()
        {
            IsUserProfilePopupVisible = false;
            var url = GlobalInstance.DomainName + GlobalInstance.AppConfig?.tnc_url;
            Process.Start(url);
        }

        private void PrivacyPolicyMethod()
        {
            IsUserProfilePopupVisible = false;
            var url = GlobalInstance.DomainName + GlobalInstance.AppConfig?.privacy_url;
            Process.Start(url);
        }

        /// <summary>
        /// Records the screen view, asks another screen to open the report form through a
        /// ReportProblem message, and closes the profile popup.
        /// </summary>
        private void OpenReportScreenMethod()
        {
            _serviceUtility.TrackGAScreenView(GAConstants.GA_ReportProblem);
            MessengerInstance.Send(new ReportProblem());
            IsUserProfilePopupVisible = false;
        }
        /// <summary>
        /// Toggles between Normal and Maximized and updates the icon flag and MainWindowState to
        /// match. From any other state, such as Minimized, only the search panel is closed and the
        /// state is recorded.
        /// </summary>
        private void MaximizeHomePage()
        {
            IsGSPanelOpen = false;
            if (Application.Current.MainWindow.WindowState == WindowState.Normal)
            {
                Application.Current.MainWindow.WindowState = WindowState.Maximized;
                IsMaximizeIconChange = true;
                MainWindowState = "Maximized";
            }
            else if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                Application.Current.MainWindow.WindowState = WindowState.Normal;
                IsMaximizeIconChange = false;
                MainWindowState = "Normal";
            }
            // Stores the resulting state in ServiceUtility.StateBeforeMinimizedMainWindow, the
            // same field MinimizeHomePage writes, so it holds the last non-minimized state.
            NORVITRO.Services.ServiceUtility.StateBeforeMinimizedMainWindow = Application.Current.MainWindow.WindowState;
        }

        /// <summary>
        /// The current state is saved before minimizing; the order matters, because reading it
        /// afterwards would only record Minimized.
        /// </summary>
        private void MinimizeHomePage()
        {
            IsGSPanelOpen = false;
            NORVITRO.Services.ServiceUtility.StateBeforeMinimizedMainWindow = Application.Current.MainWindow.WindowState;
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
            MainWindowState = "Minimized";
        }
        /// <summary>
        /// Hovering opens the panel when there is search text or saved history. Checking history
        /// also loads it into the list, so this call has a side effect.
        /// </summary>
        public void OpenGSPanelOnMouseEnter()
        {
            IsGSPanelOpen = !string.IsNullOrEmpty(GlobalSearchText) || IsSearchCachePresent();
        }

        /// <summary>
        /// True only when search history is enabled and the model has a cache. In that case it also
        /// starts SetSearchValue in history mode without awaiting it, so the list fills in shortly
        /// afterwards.
        /// </summary>
        private bool IsSearchCachePresent()
        {
            if (GlobalInstance.AppConfig.isSearchHistoryEnabled && _globalSearchModel.IsSearchCachePresent())
            {
                SetSearchValue(true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the FAQ page, built the same way as the terms link: the domain name plus the
        /// relative faq_url. Any exception while building or launching it is logged instead of
        /// shown.
        /// </summary>
        private void ShowHelpWindow()
        {
            try
            {
                IsUserProfilePopupVisible = false;
                var helpLanguageStr = GlobalInstance.UiCulture.Substring(0, 2);
                var url = GlobalInstance.DomainName + GlobalInstance.AppConfig?.faq_url;
                Process.Start(url);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ShowHelpWindow));
            }
        }

        /// <summary>
        /// Returns to the pre-login screen on the UI thread with the login title and the tab strip
        /// hidden. When no application exists, Application.Current?. skips the whole call.
        /// </summary>
        public void BackToLogin(PreLoginModel model = null)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    ContentView = this.GetView<PreLoginViewModel>();
                    Title = Properties.Resources.LoginHeaderLabel;
                    WindowSettings("0", false);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(BackToLogin));
                }
            });
        }
        /// <summary>
        /// Shows the sign-in screen and resets its toasts and validation flag. The user name is
        /// filled in only when remember-me is on.
        /// </summary>
        public async Task ShowLoginViewMethod(SignInModel model)
        {
            if (!WindowSettings("0", false))
            {
                return;
            }

            ContentView = this.GetView<LoginViewModel>();
            var latestView = ContentView.DataContext as LoginViewModel;
            latestView.UserName = GlobalInstance.IsRememberMe ? DorriVoConstant.Email : string.Empty;
            latestView.IsLongToastVisible = false;
            latestView.IsToastVisible = false;
            latestView.IsInValidUser = false;

            // The app config is fetched and awaited here when its version is missing, so
            // ValidateSocialLogins and the config-based flags below read a loaded config.
            if (GlobalInstance.AppConfig?.version == null)
            {
                await _serviceUtility.GetAppConfig(false, true, false);
            }

            latestView.ValidateSocialLogins();
            latestView.IsEnvironmentSwitchEnabled = GlobalInstance.AppConfig?.ShowEnvironmentSelectionPopup ?? false;
            latestView.IsSignupFlowEnabled = BaseGlobalVariables.Instance.AppConfig?.isSignupFlowEnabled ?? true;
            // A company login request opens the domain-login panel with the domain search hidden;
            // any other request, including a null model, shows the normal sign-in page.
            if (model != null && model.IsCompanyLogin)
            {
                latestView.IsSignInPageVisible = false;
                latestView.IsCompanyLoginVisible = true;
                latestView.IsCompanyDomainLoginVisible = true;
                latestView.IsCompanyDomainSearchVisible = false;
            }
            else
            {
                latestView.IsSignInPageVisible = true;
                latestView.IsCompanyLoginVisible = false;
            }

        }

        /// <summary>
        /// The message itself is a SignUpVerificationViewModel carrying the typed sign-up details.
        /// They are copied onto the view model attached to the view from GetView, and the OTP and
        /// validation popup are cleared.
        /// </summary>
        public void ShowSignUpVerificationViewMethod(NORVITRO.ViewModels.Login.SignUpVerificationViewModel model)
        {
            if (!WindowSettings("0", false))
            {
                return;
            }

            ContentView = this.GetView<NORVITRO.ViewModels.Login.SignUpVerificationViewModel>();
            var latestView = ContentView.DataContext as NORVITRO.ViewModels.Login.SignUpVerificationViewModel;
            latestView.UserName = model.UserName;
            latestView.IsSignUpByEmail = model.IsSignUpByEmail;
            latestView.IsSignUpByPhone = model.IsSignUpByPhone;
            latestView.LastName = model.LastName;
            latestView.FirstName = model.FirstName;
            latestView.OTP = string.Empty;
            latestView.IsValidationPopup = false;
        }

        /// <summary>
        /// Opens the email login with the given user name, an empty password and no toasts, then
        /// re-checks the social login options.
        /// </summary>
        public void ShowEmailLoginMethod(EmailLoginModel model)
        {
            if (!WindowSettings("0", false))
            {
                return;
            }

            ContentView = this.GetView<EmailLoginViewModel>();
            var latestView = ContentView.DataContext as EmailLoginViewModel;
            latestView.UserName = model.userName;
            latestView.Password = string.Empty;
            latestView.IsToastVisible = false;
            latestView.IsLongToastVisible = false;
            latestView.ValidateSocialLogins();
        }

        /// <summary>
        /// The OTP popup opens only when the main window is active and not minimized, so a code
        /// request does not show a popup on a hidden window.
        /// </summary>
        public void ShowMobileLoginMethod(MobileLoginModel model)
        {
            if (!WindowSettings("0", false))
            {
                return;
            }

            ContentView = this.GetView<MobileLoginViewModel>();

            var latestView = ContentView.DataContext as MobileLoginViewModel;
            latestView.UserName = model.userName;
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow.IsActive && mainWindow.WindowState != WindowState.Minimized)
            {
                latestView.IsOTPPopupOpened = true;
            }

            latestView.OTP = string.Empty;
            latestView.IsToastVisible = false;
        }

        /// <summary>
        /// Fills the sign-up form from the message; a null invite code becomes an empty string, and
        /// the OTP field is hidden and cleared.
        /// </summary>
        public async Task ShowSignupMethod(NORVITRO.ViewModels.Login.SignUpViewModel model)
        {
            if (!WindowSettings("0", false))
            {
                return;
            }

            ContentView = this.GetView<NORVITRO.ViewModels.Login.SignUpViewModel>();
            var latestView = ContentView.DataContext as NORVITRO.ViewModels.Login.SignUpViewModel;
            latestView.FirstName = model.FirstName;
            latestView.LastName = model.LastName;
            latestView.EmailOrPhone = model.EmailOrPhone;
            latestView.InviteCode = model.InviteCode ?? string.Empty;
            latestView.IsOTPFieldVisible = false;
            latestView.OTP = string.Empty;
            // Same config fetch as the sign-in screen, here also run when AppConfig itself is
            // null, before the social logins are validated.
            if ((GlobalInstance.AppConfig == null) || GlobalInstance.AppConfig?.version == null)
            {
                await _serviceUtility.GetAppConfig(false, true, false);
            }
            latestView.ValidateSocialLogins();
        }


        /// <summary>
        /// Sends nothing when the connectivity probe fails or the stored network state is offline.
        /// Otherwise the event is handed to the analytics service on a thread-pool task so the UI
        /// thread does not wait for it.
        /// </summary>
        private void GoogleAnalytics(AnalyticsModel model = default(AnalyticsModel))
        {
            try
            {
                var isInternetConnected = CheckingInternet.IsConnectedToInternet();
                if (!isInternetConnected || !_networkState)
                {
                    return;
                }

                Task.Run(delegate
                {
                    _googleAnalyticsService.GoogleAnalytics(model);
                });
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "Google Analytics", ex, null, nameof(GoogleAnalytics));
            }
        }

        /// <summary>
        /// Builds a new SamlViewModel with the source URL from the message, which may be null, and
        /// a new SamlIEView each time, unlike screens obtained from GetView. The main window's
        /// width is set back to Constants.Width.
        /// </summary>
        private void SamlLogin(SamlViewDto model = null)
        {
            try
            {
                if (!WindowSettings("0", false))
                {
                    return;
                }
                var samlViewModel = new NORVITRO.ViewModels.Login.SamlViewModel(DialogService)
                {
                    SourceURL = model?.SourceURL,
                };
                IView samlIEView = new NORVITRO.Views.SamlIEView();
                samlIEView.DataContext = samlViewModel;
                ContentView = samlIEView;
                if (Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.Width = Constants.Width;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and reported to the user with a general error dialog.
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Sign, GAConstants.GA_CompanyDomain, ex, null, nameof(SamlLogin));
                DialogService.ShowOkDialog(Properties.Resources.GeneralErrorMsg, Properties.Resources.GeneralErrorMessage);
            }
        }

        /// <summary>
        /// Runs after a successful sign-in: shows the home view with the login flag passed on and
        /// allows resizing again. The loader is set before the work and cleared in finally, so it
        /// is also cleared when a step throws.
        /// </summary>
        private void LoginSuccess(LoginDto loginModel)
        {
            try
            {
                LoaderVisibility = true;
                ShowHomeView(loginModel.LoginFlow);

                // A sign-in that needs a refresh drops cached active-call details so they are
                // reloaded.
                if (loginModel.RefreshRequired)
                {
                    GlobalInstance.ActiveCallDetails = null;
                }

                IsMaximizeButtonVisible = true;
                SetWindowResizeMode("CanResizeWithGrip");
                // Only a real login flow asks the home screen to reset its calendar through a
                // "ResetCalendar" message.
                if (loginModel.LoginFlow)
                {
                    MessengerInstance.Send(new NotificationMessageForHome("ResetCalendar"));
                }
                // Set true only when a call is on and its conference window still exists.
                GlobalInstance.RefreshUserInMeeting = GlobalInstance.CallIsOn && GlobalInstance.ConferenceWindow != null;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(LoginSuccess));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Clears the global search and shows the forgot-password screen. IsVisible is true only
        /// when there is no signed-in profile with a full name.
        /// </summary>
        private void ForgotPasswrodPage(ForgotPasswordModel joinModel)
        {
            if (!WindowSettings("0", false))
            {
                return;
            }
            ContentView = this.GetView<ForgotPasswordViewModel>();
            var latestView = ContentView.DataContext as ForgotPasswordViewModel;
            GlobalSearchText = string.Empty;
            latestView.IsVisible = string.IsNullOrWhiteSpace(GlobalInstance.UserProfile?.FullName);
        }

        /// <summary>
        /// Only the "CameraOnError" type is handled; any other type is ignored. IsInfo is passed as
        /// the info flag and its inverse as the second flag, so each message is shown as exactly
        /// one of the two.
        /// </summary>
        private void DeviceNotificationReceived(NotificationMessageForMainwindow model)
        {
            var messageType = model.Type;
            if (messageType == "CameraOnError")
            {
                DisplayToastMessage(Properties.Resources.CameraOnErrorMsg, model.IsInfo, !model.IsInfo);
            }
        }

        /// <summary>
        /// Records the screen view, sets the formatted app version on the About view model and
        /// opens it as an overlay on the main window.
        /// </summary>
        private void ShowAboutDorriVoPage()
        {
            IsUserProfilePopupVisible = false;
            _serviceUtility.TrackGAScreenView(Properties.Resources.AboutDorriVo);
            var content = ViewModelLocator.GetView<AboutDorriVoViewModel>(false);
            var aboutDorriVoViewModel = content.DataContext as AboutDorriVoViewModel;
            aboutDorriVoViewModel.AppVersion = string.Format(Properties.Resources.CurrentVersionLabel, GlobalInstance.CurrentAppVersion);
            aboutDorriVoViewModel.OpenOverlayViews(content, true);
        }

        /// <summary>
        /// HidePreview is sent before the dispatch and the eligibility checks, so the preview is
        /// hidden even when the request is rejected. The rest runs on the UI thread.
        /// </summary>
        private void ShowMeetingsTab(MeetingsModel model)
        {
            MessengerInstance.Send(new HidePreview());
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    // The eligibility check runs first, so WindowSettings is not called for
                    // rejected requests.
                    if (!CheckMeetingEligibility(model) || !WindowSettings())
                    {
                        return;
                    }
                    // When the meeting was planned from the home page, the listing is not opened;
                    // only the eligibility side effects and the window settings remain.
                    if (!model.IsMeetingPlannedFromHomePage)
                    {
                        DashboardImages("Meetings");
                        ContentView = this.GetView<ListingMeetingsViewModel>();
                        var latestView = ContentView.DataContext as ListingMeetingsViewModel;
                        latestView.AddToDorriVo = model.AddToDorriVo;
                        latestView.GoToMeeting = model.GotoMeeting;
                        UpdateMeetingGloableVariables(model);
                        latestView.RTCCheck = IsRTCCheck(model);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(ShowMeetingsTab));
                }
            });
        }

        /// <summary>
        /// A request that carries a meeting selects it globally. Refresh clears the dashboard
        /// caches, and only a refresh that also has RTCCheck drops the active-call details;
        /// UpdateWebinarGloableVariables handles RTCCheck on its own instead.
        /// </summary>
        private void UpdateMeetingGloableVariables(MeetingsModel model)
        {
            if (model != null && model.MeetingModel != null)
            {
                GlobalInstance.ScheduledMeetingId = model.MeetingModel._id;
                GlobalInstance.SelectedMeeting = model.MeetingModel;
            }
            if (model != null && model.Refresh)
            {
                GlobalInstance.CalendarDashBoardMeetingDetails = null;
                GlobalInstance.UpcomingMeetingDetails = null;
                if (IsRTCCheck(model))
                {
                    GlobalInstance.ActiveCallDetails = null;
                }
            }
        }

        /// <summary>
        /// Decides whether a meetings request is acted on. A request with a meeting but neither
        /// GotoMeeting nor AddToDorriVo is rejected. A go-to request with no meeting and no refresh
        /// is rejected and its GotoMeeting flag is cleared on the message object itself. Every
        /// other request passes, and AddToDorriVo also brings the app to the foreground. The empty
        /// model from ShowMeetingsTabCommand passes.
        /// </summary>
        private bool CheckMeetingEligibility(MeetingsModel model)
        {
            if (model.MeetingModel != null && !model.GotoMeeting && !model.AddToDorriVo)
            {
                return false;
            }

            if (model.MeetingModel == null && !model.Refresh && model.GotoMeeting)
            {
                model.GotoMeeting = false;
                return false;
            }

            if (model.AddToDorriVo)
            {
                ServiceUtility.BringAppToForeGround(true, null);
            }
            return true;
        }

        /// <summary>
        /// Runs on the calling thread, unlike ShowMeetingsTab. HidePreview is sent before the
        /// eligibility check, and IsLoad is set last, after the view's other fields are set.
        /// </summary>
        private void ShowWebinarTab(MeetingsModel model)
        {
            MessengerInstance.Send(new HidePreview());
            if (!CheckWebinarEligibility(model))
            {
                return;
            }
            DashboardImages("Webinar");
            ContentView = this.GetView<ListingWebinarViewModel>();
            var latestView = ContentView.DataContext as ListingWebinarViewModel;
            latestView.AddToDorriVo = model.AddToDorriVo;
            latestView.GoToMeeting = model.GotoMeeting;
            UpdateWebinarGloableVariables(model);
            latestView.RTCCheck = IsRTCCheck(model);
            latestView.IsLoad = true;
        }

        /// <summary>
        /// Null-safe read of RTCCheck: a null model counts as false.
        /// </summary>
        private bool IsRTCCheck(MeetingsModel model)
        {
            return model != null && model.RTCCheck;
        }

        private bool CheckWebinarEligibility(MeetingsModel model)
        {
            // Unlike meetings, adding to DorriVo alone does not make a webinar request with a
            // meeting eligible. Only a go-to request with a meeting is.
            if (model.MeetingModel != null && !model.GotoMeeting)
            {

                return false;
            }

            // Same rule as meetings: a go-to request with no meeting and no refresh is rejected,
            // and its GotoMeeting flag is cleared on the message.
            if (model.MeetingModel == null && !model.Refresh && model.GotoMeeting)
            {

                model.GotoMeeting = false;
                return false;
            }
            // WindowSettings runs only after the other checks pass, so a rejected request does not
            // change the window settings. Requests without IsWebinar, such as the ones meant for
            // ShowMeetingsTab, stop here.
            if (!model.IsWebinar || !WindowSettings())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Like the meetings version, but a refresh clears CalendarEventDetails instead of the
        /// dashboard details, and RTCCheck drops the active-call details whether or not Refresh is
        /// set.
        /// </summary>
        private void UpdateWebinarGloableVariables(MeetingsModel model)
        {
            if (model == null)
            {
                return;
            }

            if (model.MeetingModel != null)
            {
                GlobalInstance.ScheduledMeetingId = model.MeetingModel._id;
                GlobalInstance.SelectedMeeting = model.MeetingModel;
            }
            if (model.Refresh)
            {
                GlobalInstance.CalendarEventDetails = null;
                GlobalInstance.UpcomingMeetingDetails = null;
            }
            if (model.RTCCheck)
            {
                GlobalInstance.ActiveCallDetails = null;
            }
        }

        /// <summary>
        /// Puts the contacts screen back to its starting state. The group list is rebuilt from
        /// GlobalInstance.AllUsersGroupModelList sorted by Title and passed through Clone; a null
        /// global list gives an empty collection. BaseGlobalVariables.ResetSelections runs even
        /// when the model is null.
        /// </summary>
        private void ResetContactsModel(DirectoryAndChannelViewModel model, bool isVCRoomReturn = false)
        {
            try
            {
                if (model != null)
                {
                    model.UserGroupsList = GlobalInstance.AllUsersGroupModelList != null ? new
                                    ObservableCollection<UserGroupDto>(GlobalInstance.AllUsersGroupModelList.OrderBy(x => x.Title).ToList().Clone()) : new ObservableCollection<UserGroupDto>();
                    model.UserGroupsList?.ToList().ForEach(x => x.UpdateProfilePicData(false));
                    model.SelectedGroupModel = null;
                    model.SelectedUserNodeModel = null;
                    // The VC room results are emptied only when a VC search was active. With the
                    // clear button visible and isVCRoomReturn false, the list is emptied and the
                    // next line hides the button; with isVCRoomReturn true the button stays
                    // visible.
                    model.VCRoomNodesList = model.IsVCClearSearchBtnVisible ? new ObservableCollection<VcRoomNodesDto>()
                                            : model.VCRoomNodesList;
                    model.IsVCClearSearchBtnVisible = isVCRoomReturn && model.IsVCClearSearchBtnVisible;
                    model.SelectedVCRoomNode = null;
                    model.SelectedFavouriteModel = null;
                    model.UserSearchText = null;
                    model.VCSearchText = null;
                    model.IsVCRoomCreateSelectionVisible = false;
                    model.IsVCRoomTextVisible = true;
                    model.ManulIpAddress = string.Empty;
                    model.SelectedIpType = Constants.SIP;
                    model.DialOutGridVisibility = false;
                    model.VCGridVisibility = true;
                    model.ResetVisibiltyFlags();
                    model.IsNoContactSvgVisible = true;
                    model.ContactSearchText = string.Empty;
                    model.ClearVCSearchMethod();
                }
                BaseGlobalVariables.ResetSelections();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ResetContactsModel));
            }
        }

        /// <summary>
        /// Opens the conference window on the UI thread. Order matters: the preconditions run
        /// first; the view model is configured before the window is shown;
        /// GlobalInstance.ConferenceWindow is set afterwards, and ValidateMeetingPreCondition reads
        /// it to refuse a second conference while a call is on.
        /// </summary>
        private void StartConferenceWindow(ConferenceModel conferenceModel)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (!ValidateMeetingPreCondition())
                    {
                        return;
                    }

                    IView conferenceView = this.GetView<ConferenceViewModel2>();
                    // This log line reports the main window's current ContentView, not the
                    // conference view.
                    Logger.Instance.Info(_entityIdentification, $"Conference view: {ContentView.GetHashCode()}, typeof: {ContentView.GetType()}", false);
                    var conferenceViewModel = conferenceView.DataContext as ConferenceViewModel;
                    conferenceViewModel.ConfModel = conferenceModel;
                    conferenceViewModel.ContentView = conferenceView;
                    // The new window opens at the standard size, 25 pixels right of and below the
                    // main window's top-left corner.
                    var confWindow = new ConferenceWindow
                    {
                        Width = Constants.Width,
                        Height = Constants.Height,
                        WindowState = WindowState.Normal,
                        DataContext = conferenceViewModel,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Top = Application.Current.MainWindow.Top + 25,
                        Left = Application.Current.MainWindow.Left + 25,
                    };
                    conferenceViewModel.ConfWindow = confWindow;
                    conferenceViewModel.ResetMeetingProperties(true);
                    conferenceViewModel.IsBackgroundSelectionEnabled = IsInsideCallBackgroundEnabled();
                    conferenceViewModel.IsBackgroundSelected = IsBackgroundSelectedOnJoin();
                    conferenceViewModel.SetRecordingLabel(conferenceModel.roomConnectionStatusInfo, true);
                    conferenceViewModel.RoomConnectionStatusSync(conferenceModel.roomConnectionStatusInfo);
                    conferenceViewModel.IsShowConnectedTime = GlobalInstance.IsShowConnectedTime;
                    // When call data is present, its speaker count seeds the participant count
                    // shown before the participant list arrives.
                    if (conferenceModel?.callData != null)
                    {
                        conferenceViewModel.ParticipantsVM.UsersCount = conferenceModel.callData.speakerCount;
                    }
                    // Any pending app update is cancelled before the conference window is shown.
                    _versionUpdateModel.CancelUpdate();
                    confWindow.Show();
                    DisableOptionsWhenCallOn = false;
                    GlobalInstance.ConferenceWindow = confWindow;
                    // The main window then returns to the home page, or to sign-in when there is
                    // no profile.
                    CheckUserProfileAndNaviagte();
                    // The conference window's ID is registered first, then any glow windows are
                    // registered by UpdateExcludeWindows.
                    confWindow.WindowID = GlobalInstance.UpdateExcludeWindowID(confWindow);
                    UpdateExcludeWindows();

                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(StartConferenceWindow));
                }
            });
        }

        /// <summary>
        /// Refuses only when a call is on and a conference window exists: with CallIsOn true but no
        /// window the check passes. On success it hides the preview, clears the picked users,
        /// selects the Agora connector and sets the background type. Any exception counts as
        /// failure.
        /// </summary>
        private bool ValidateMeetingPreCondition()
        {
            try
            {
                if (GlobalInstance.CallIsOn && GlobalInstance.ConferenceWindow != null)
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification, "Meeting is already running.." + NORVITRO.Services.ServiceUtility.NewGetFormattedMeetingId(GlobalInstance.RoomDetails?.dorrivoId ?? GlobalInstance.RoomDetails?.extension), nameof(ValidateMeetingPreCondition));
                    return false;
                }
                var meetingId = GetFormattedMeetingID();
                Logger.Instance.Info(_entityIdentification, $"Start meeting initiated: {meetingId}", true);
                MessengerInstance.Send(new HidePreview());
                SelectedUsers = null;
                GlobalInstance.SetConnectorType(Constants.Agora);
                // SetConnectorType runs first, so GetBackgroundType's connector check reads the
                // value just set.
                GlobalInstance.SelectedVBType = GetBackgroundType();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ValidateMeetingPreCondition));
                return false;
            }
        }

        /// <summary>
        /// Formats the room's dorrivoId, or its extension when dorrivoId is null.
        /// </summary>
        private string GetFormattedMeetingID()
        {
            return ServiceUtility.NewGetFormattedMeetingId(GlobalInstance.RoomDetails?.dorrivoId ?? GlobalInstance.RoomDetails?.extension);
        }

        /// <summary>
        /// Each open window whose title contains "GlowWindow_" is registered through
        /// GlobalInstance.UpdateExcludeWindowID, the same call used for the conference window.
        /// </summary>
        private void UpdateExcludeWindows()
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window != null && window.Title?.Contains("GlowWindow_") == true)
                {
                    GlobalInstance.UpdateExcludeWindowID(window);
                }
            }
        }


        /// <summary>
        /// Forces Image when in-call backgrounds are enabled and a background image URL is
        /// selected; otherwise the current GlobalInstance.SelectedVBType is kept.
        /// </summary>
        private BackgroundType GetBackgroundType()
        {
            if (IsInsideCallBackgroundEnabled() && !string.IsNullOrEmpty(GlobalInstance.SelectedVBProperties?.VBImageURL))
            {
                return BackgroundType.Image;
            }
            return GlobalInstance.SelectedVBType;
        }

        /// <summary>
        /// HidePreview is false here, so returning home after a conference starts does not send
        /// another HidePreview message.
        /// </summary>
        private void CheckUserProfileAndNaviagte()
        {
            if (GlobalInstance.UserProfile != null)
            {
                ShowHomePage(new HomeModel { Selection = "btnhomepage", HidePreview = false });
            }
            else
            {
                BackToLogin(null);
            }
        }

        /// <summary>
        /// In-call background changes need both support for background changes and the Agora
        /// connector.
        /// </summary>
        private bool IsInsideCallBackgroundEnabled()
        {
            return IsChangeBackgroundSupported() && (GlobalInstance.ConnectorType == ConnectorType.AgoraConnector);
        }

        private bool IsBackgroundSelectedOnJoin()
        {
            return IsChangeBackgroundSupported() && GlobalInstance.SelectedVBType != BackgroundType.None;
        }

        /// <summary>
        /// Shows one incoming-call window at a time. Earlier incoming windows are closed first, the
        /// view is moved into a new borderless transparent window, and the window is recorded in
        /// GlobalInstance.IncomingWindows so that CloseInComingInternalMethodAsync can decline and
        /// close it.
        /// </summary>
        private void ShowIncomingCallPage(IncomingModel model)
        {
            try
            {
                var incomingView = ViewModelLocator.GetView<IncomingViewModel>(false) as IncomingView;
                var incomingViewModel = incomingView.DataContext as IncomingViewModel;
                // The same generated value is written to the log and becomes the view model's tag
                // and the window's Tag, so log lines can be matched to a window.
                string number = NORVITRO.Services.ServiceUtility.GenerateRandomNo(5);
                Logger.Instance.Info(_entityIdentification, "Incoming Call :" + number, false);
                // The list is created on first use.
                GlobalInstance.IncomingWindows = GlobalInstance.IncomingWindows ?? new List<Window>();
                // Runs before the new window is added, so only previous windows are closed and
                // removed from the list.
                CloseInComingWindows(incomingViewModel);
                incomingViewModel.IncomingCallDetails = model.CallDetails;
                incomingViewModel.SetTag(number);
                // The view is the locator's one instance: a closed incoming window still holds it.
                if (incomingView.Parent is Window closedWindow)
                {
                    closedWindow.Content = null;
                }
                // The popup height comes from Constants.PopUpHeight; the width is a fixed 420.
                incomingView.Height = Constants.PopUpHeight;
                incomingView.Width = 420;
                MahApps.Metro.Controls.MetroWindow incomingWindow = new MahApps.Metro.Controls.MetroWindow()
                {
                    Content = incomingView,
                    ResizeMode = System.Windows.ResizeMode.NoResize,
                    ShowTitleBar = false,
                    TitleBarHeight = 0,
                    Tag = number,
                    BorderThickness = new Thickness(0),
                    BorderBrush = Brushes.Transparent,
                    WindowStyle = WindowStyle.None,
                    DataContext = incomingViewModel,
                    ShowInTaskbar = true,
                    AllowsTransparency = true,
                    Background = new SolidColorBrush(Colors.Transparent)
                };
                GlobalInstance.IncomingWindows.Add(incomingWindow);
                // When the main window is active and not minimized, the call window is owned by it
                // and centred on screen. Otherwise it is made topmost and placed in the
                // bottom-right corner so it is seen over other applications.
                if (Application.Current.MainWindow.IsActive && Application.Current.MainWindow.WindowState != WindowState.Minimized)
                {
                    incomingWindow.Owner = Application.Current.MainWindow;
                    incomingWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                else
                {
                    incomingWindow.Topmost = true;
                    incomingViewModel.DisplayInBottomRight();
                }

                incomingWindow.Show();
                // After the call window is shown, an active main window is minimized so the call
                // window stays in front.
                if (Application.Current.MainWindow.IsActive)
                {
                    Application.Current.MainWindow.WindowState = WindowState.Minimized;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_IncomingCall, GAConstants.GA_IncomingCall, ex, null, nameof(ShowIncomingCallPage));
            }
        }

        private void NotifyIncomingCallMethod(IncomingModel model)
        {
            ShowIncomingCallPage(model);
        }
        #endregion
        /// <summary>
        /// Dispatches on the message type string; unknown types are ignored.
        /// </summary>
        private void ChatNotification(NotificationMessageForChat msg)
        {
            try
            {
                switch (msg.Type)
                {
                    // Takes the total GlobalInstance has already counted; the badge is shown only
                    // for a positive count.
                    case "ChatNotificationCounterOnLoad":
                        TotalUnreadCount = GlobalInstance.TotalUnreadCount;
                        IsChatNotifyVisible = GlobalInstance.TotalUnreadCount > 0;
                        break;
                    case "ChatNotification":
                        ChatNotificationMethod();
                        break;
                    case "ChatNotificationCounter":
                        UpdateChatNotificationCounter();
                        break;
                    // A socket-delivered message adds one to the badge unless the user is on the
                    // Recents page. For example, a count of 3 on the home page becomes 4 and the
                    // badge shows.
                    case "ChatNotificationCounterFromSocket":
                        if (GlobalInstance.CurrentPage != "Recents")
                        {
                            TotalUnreadCount += 1;
                            IsChatNotifyVisible = TotalUnreadCount > 0;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ChatNotification));
            }
        }

        /// <summary>
        /// Recounts from the full thread list: the badge total is the sum of each thread's unread
        /// count and the thread count is the list length. Nothing changes while the list is null.
        /// </summary>
        private void ChatNotificationMethod()
        {
            if (GlobalInstance.AllChatMessagesModelList != null)
            {
                TotalUnreadCount = GlobalInstance.AllChatMessagesModelList.Sum(x => x.UnreadCount);
                GlobalInstance.TotalChatThreadCount = GlobalInstance.AllChatMessagesModelList.Count;
                IsChatNotifyVisible = TotalUnreadCount > 0;
            }
        }

        /// <summary>
        /// With a zero count and a loaded list, the total is recomputed from the list; with a
        /// positive count, one is added. For example, a count of 0 with threads holding 2 and 1
        /// unread becomes 3, while a count of 5 becomes 6. The thread count is then filled in if it
        /// is still zero.
        /// </summary>
        private void UpdateChatNotificationCounter()
        {
            if (((TotalUnreadCount == 0 && GlobalInstance.AllChatMessagesModelList != null)) && (GlobalInstance.CurrentPage != "Recents" || GlobalInstance.CurrentPage == "Recents"))
            {
                CheckUnreadCount();
            }
            else if (TotalUnreadCount > 0)
            {
                TotalUnreadCount += 1;
                IsChatNotifyVisible = TotalUnreadCount > 0;
            }
            UpdateChatThreadCount();
        }

        /// <summary>
        /// Fills the thread count only while it is zero, so an existing non-zero count is not
        /// overwritten.
        /// </summary>
        private void UpdateChatThreadCount()
        {
            if (GlobalInstance.TotalChatThreadCount == 0 && GlobalInstance.AllChatMessagesModelList != null)
            {
                GlobalInstance.TotalChatThreadCount = GlobalInstance.AllChatMessagesModelList.Count;
            }
        }

        private void CheckUnreadCount()
        {
            TotalUnreadCount = GlobalInstance.AllChatMessagesModelList.Sum(x => x.UnreadCount);
            IsChatNotifyVisible = TotalUnreadCount > 0;
        }

        /// <summary>
        /// Runs on the UI thread. "btnhomepage" forces the home view; otherwise the current page is
        /// compared in lower case and re-opened with a fresh model. For example, CurrentPage
        /// "Meetings" from DashboardImages becomes "meetings" and re-shows the meetings tab; any
        /// other page falls back to home.
        /// </summary>
        private void ShowHomePage(HomeModel model)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    var currentPage = GlobalInstance.CurrentPage?.ToLowerInvariant();
                    // Only an explicit HidePreview true sends the message; a null model or false
                    // does not.
                    if (model?.HidePreview == true)
                    {
                        MessengerInstance.Send(new HidePreview());
                    }
                    if (model?.Selection?.ToLowerInvariant() == "btnhomepage")
                    {
                        ShowHomeView();
                    }
                    else
                    {
                        switch (currentPage)
                        {
                            case "meetings":
                                ShowMeetingsTab(new MeetingsModel());
                                break;
                            case "webinar":
                                ShowWebinarTab(new MeetingsModel { IsWebinar = true });
                                break;
                            default:
                                ShowHomeView();
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(ShowHomePage));
                }
            });
        }
        /// <summary>
        /// Builds the home view on the UI thread with the update flag, user name and pending login
        /// flow, then applies the default window settings with the tab strip shown at height "60".
        /// </summary>
        public void ShowHomeView(bool loginFlow = false)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    DashboardImages("Home");
                    ContentView = this.GetView<HomeViewModel>();
                    var latestView = ContentView.DataContext as HomeViewModel;
                    latestView.IsUpdateNowVisible = _isUpdateNowVisible;
                    // A sign-in whose home page has not run its set-up (offline, or another screen
                    // opened first) stays pending until the home page loads and runs it.
                    latestView.LoginFlow |= loginFlow;
                    latestView.UserName = GlobalInstance.UserProfile?.FullName;
                    // The login flag is passed on, so an offline sign-in does not take
                    // WindowSettings' offline profile-refresh path.
                    WindowSettings(isLoginFlow: loginFlow);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, nameof(ShowHomeView), ex, nameof(ShowHomeView));
                }
            });
        }

        /// <summary>
        /// Opens the contacts screen after the window settings and preview are handled. The
        /// previous page is read before DashboardImages overwrites CurrentPage, because it decides
        /// whether the contacts view is reset.
        /// </summary>
        private void ShowNewContactsViewMethod(ContactListModel model)
        {
            if (!WindowSettings())
            {
                return;
            }
            MessengerInstance.Send(new HidePreview());
            var previousPage = GlobalInstance.CurrentPage;
            DashboardImages(GAConstants.GA_Contacts);
            ContentView = this.GetView<DirectoryAndChannelViewModel>();
            var latestView = ContentView.DataContext as DirectoryAndChannelViewModel;
            // The VC room accordion is hidden for OTT logins and when GlobalInstance.IsShowVCList
            // returns false.
            latestView.IsVCAccordionVisible = !GlobalInstance.OTTLogin && GlobalInstance.IsShowVCList();
            // A VC room picked from global search is handed to the view. DashboardImages does not
            // clear GlobalSearchSelectedNode for this screen name, so the pick is still held here.
            if (model.IsVCSelected)
            {
                GlobalInstance.IsFromGlobalSearch = model.IsVCSelected;
                latestView.GlobalSearchSelectedNode = _globalSearchSelectedNode;
            }
            else if (!string.Equals(previousPage, GAConstants.GA_Contacts))
            {
                ResetContactsModel(latestView, model.IsVCRoomReturn);
            }
            // The return flag is cleared on the message object, so reusing the same model later
            // does not count as a return.
            model.IsVCRoomReturn = false;
            // An RTC check also drops the cached active-call details; the view's flag follows the
            // model either way.
            if (model.RTCCheck)
            {
                GlobalInstance.ActiveCallDetails = null;
                latestView.RTCCheck = true;
            }
            else
            {
                latestView.RTCCheck = false;
            }
        }

        /// <summary>
        /// Guests get a hidden tab strip ("0") and signed-in users a visible one ("60"). Background
        /// support and the last-mile test are offered only when supported; the guest case hides the
        /// tab strip again after the view is set.
        /// </summary>
        private void ShowPreparationRoomMethod(PreparationRoomModel model)
        {
            if (!WindowSettings(model.isGuestUser ? "0" : "60", false))
            {
                return;
            }

            ContentView = this.GetView<JoinMeetingViewModel>();
            var latestView = ContentView.DataContext as JoinMeetingViewModel;
            latestView.IsGuestUser = model.isGuestUser;
            latestView.IsBackgroundEnabled = IsChangeBackgroundSupported();
            latestView.DisplayLastmile = IsLastMileSupported();
            if (model.isGuestUser)
            {
                IsTabsGridVisible = false;
            }
        }

        /// <summary>
        /// The last-mile test is offered only when the config enables it and the user's media
        /// engine preference is Agora; a null config counts as disabled.
        /// </summary>
        private bool IsLastMileSupported()
        {
            if (BaseGlobalVariables.Instance.AppConfig?.IsLastmileTestEnabled ?? false)
            {
                return GlobalVariables.Instance.UserProfile?.mediaEnginePreference == Constants.Agora;
            }
            return false;
        }

        /// <summary>
        /// Copies the join or transfer details from the message onto the view and hides the tab
        /// strip. Unlike most screens, it does not call WindowSettings, so resize and title-bar
        /// flags keep their current values.
        /// </summary>
        private void ShowAddOrTransferCallToDeviceView(OpenAddTransferScreenModel model)
        {
            try
            {
                ContentView = this.GetView<AddOrTransferCallToDeviceViewModel>();
                var latestView = ContentView.DataContext as AddOrTransferCallToDeviceViewModel;
                latestView.IsJoinMeeting = model.IsJoinMeeting;
                latestView.IsJoinMeetingViaCalendar = model.JoinMeetingviaCalendar;
                latestView.IsPersonalRoom = model.IsPersonalRoom;
                latestView.IsJoinActiveCall = model.IsJoinActiveCall;
                latestView.IsAudio = model.IsAudio;
                latestView.IsVideo = model.IsVideo;
                latestView.Link = model.Link;
                latestView.Pin = model.Pin;
                latestView.MeetingID = model.MeetingID;
                latestView.SelectedMeetingItem = model.SelectedMeetingItem;
                TabsGridHeight = "0";
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ShowAddOrTransferCallToDeviceView));
            }
        }

        /// <summary>
        /// Opens the chat and recents screen and sets chat-related global flags from the app config
        /// and CommonUtility. The camera preview is stopped last, after the view is in place.
        /// </summary>
        private void ShowRecentsMethod(RecentsModel model)
        {
            try
            {
                if (!WindowSettings())
                {
                    return;
                }
                MessengerInstance.Send(new HidePreview());
                DashboardImages("Recents");
                ContentView = this.GetView<RecentDetailsViewModel>();
                var latestView = ContentView.DataContext as RecentDetailsViewModel;
                latestView.JumpToSearchText = string.Empty;
                GlobalInstance.IsChatClicked = true;
                if (GlobalInstance.UserProfile != null)
                {
                    GlobalInstance.UserProfile.isDomainSystem = CommonUtility.IsDomain;
                }
                GlobalInstance.IsChatAttachmentEnable = BaseGlobalVariables.Instance.AppConfig.isfileAttachmentEnabled;
                GlobalInstance.IsAttachmentButtonVisible = CommonUtility.IsTaltalixCloudEnabled();
                GlobalInstance.PreviewAndDownloadAccess = CommonUtility.CanDownloadAndPreview();
                // An RTC check drops the cached active-call details and tells the view to
                // re-check; otherwise the view's flag is cleared.
                if (model != null && model.RTCCheck)
                {
                    GlobalInstance.ActiveCallDetails = null;
                    latestView.RTCCheck = true;
                }
                else
                {
                    latestView.RTCCheck = false;
                }
                StopCameraPreview();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ShowRecentsMethod));
            }
        }

        /// <summary>
        /// Called on each tab change. It re-enables search, records the page in
        /// GlobalInstance.CurrentPage, clears the from-search flag and runs ResetLists, so changing
        /// tabs drops search text, results and picks.
        /// </summary>
        private void DashboardImages(string screenName)
        {
            IsEnableGlobalSearch = true;
            GlobalInstance.CurrentPage = screenName;
            GlobalInstance.IsFromGlobalSearch = false;
            ResetLists();
            switch (screenName)
            {
                case "Contacts":
                    IsRecentImageSelected = false;
                    IsHomeImageSelected = false;
                    IsContactImageSelected = true;
                    IsMeetingsImageSelected = false;
                    IsWebinarImageSelected = false;
                    break;

                case "Home":
                    IsEnableGlobalSearch = true;
                    IsHomeImageSelected = true;
                    IsRecentImageSelected = false;
                    IsContactImageSelected = false;
                    IsMeetingsImageSelected = false;
                    // Home, Meetings and Webinar also clear the selected search node; Contacts and
                    // Recents keep it, which ShowNewContactsViewMethod relies on for VC room
                    // picks.
                    GlobalSearchSelectedNode = null;
                    IsWebinarImageSelected = false;
                    break;

                case "Recents":
                    IsRecentImageSelected = true;
                    IsContactImageSelected = false;
                    IsMeetingsImageSelected = false;
                    IsHomeImageSelected = false;
                    IsWebinarImageSelected = false;
                    break;

                case "Meetings":
                    IsRecentImageSelected = false;
                    IsHomeImageSelected = false;
                    IsContactImageSelected = false;
                    IsMeetingsImageSelected = true;
                    GlobalSearchSelectedNode = null;
                    IsWebinarImageSelected = false;
                    break;
                case "Webinar":
                    IsRecentImageSelected = false;
                    IsHomeImageSelected = false;
                    IsContactImageSelected = false;
                    IsMeetingsImageSelected = false;
                    GlobalSearchSelectedNode = null;
                    IsWebinarImageSelected = true;
                    break;
            }
        }

        /// <summary>
        /// Clears all three password fields and their selection flags; the visibility strings show
        /// the masked password boxes and hide the plain text boxes.
        /// </summary>
        private void ShowChangePasswordPage(FirstChangePasswordModel model)
        {
            if (!WindowSettings("0", false))
            {
                return;
            }

            ContentView = this.GetView<ChangePasswordViewModel>();
            var latestView = ContentView.DataContext as ChangePasswordViewModel;
            latestView.Password = string.Empty;
            latestView.NewPassword = string.Empty;
            latestView.ConfirmPassword = string.Empty;
            latestView.IsConfirmPasswordSelected = false;
            latestView.IsOldPasswordSelected = false;
            latestView.IsNewPasswordSelected = false;
            latestView.OldPasswordBoxVisibility = "Visible";
            latestView.OldTextBoxVisibility = "Hidden";
            latestView.ConfirmPasswordBoxVisibility = "Visible";
            latestView.ConfirmTextBoxVisibility = "Hidden";
            latestView.NewPasswordBoxVisibility = "Visible";
            latestView.NewTextBoxVisibility = "Hidden";
        }

        /// <summary>
        /// Applies the common window settings. Offline, outside a login flow, with the tab strip
        /// hidden and a profile present, the profile fields are refreshed from the cached profile.
        /// The resize mode is "CanResizeWithGrip" with a profile and "CanMinimize" without one. For
        /// example, the sign-in screens pass "0" before login, which hides the tabs and only allows
        /// minimizing.
        /// </summary>
        private bool WindowSettings(string tabsHeight = "60", bool isLoginFlow = false)
        {
            if (!IsConnectedToInternet() && !isLoginFlow)
            {
                if (TabsGridHeight == "0")
                {
                    if (GlobalInstance.UserProfile != null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            SetProfileData();
                        });
                    }
                }
            }
            TabsGridHeight = tabsHeight;
            var resizeMode = GlobalInstance.UserProfile != null ? "CanResizeWithGrip" : "CanMinimize";
            SetWindowResizeMode(resizeMode);
            IsDraggable = true;
            // Draggable, close button and title bar are turned back on, undoing any earlier change
            // such as the one OpenOverlayViewMethod makes to dragging.
            IsInConferencePage = true;
            IsCloseButton = true;
            ShowTitleBar = true;
            return true;
        }

        /// <summary>
        /// Only locale changes are handled; other preference categories are ignored. As an async
        /// void handler, its exceptions are not returned to the event source.
        /// </summary>
        private async void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            if (e.Category == UserPreferenceCategory.Locale)
            {
                await ModelUtility.LanguageChangeMethod(_serviceUtility, DialogService);
            }
        }

        /// <summary>
        /// Handler for NotifyConfigUpdate: fetches the app config again through the service
        /// utility.
        /// </summary>
        private async Task ConfigUpdate()
        {
            var appConfig = await _serviceUtility.GetAppConfig(true, true, false);
        }

        /// <summary>
        /// Restores the pre-call status, then shows the feedback dialog once if it is requested, no
        /// forced password change is under way and a profile exists. The feedback count and request
        /// flag are cleared so it does not repeat. The app is then brought forward and the options
        /// are re-enabled when no call is on.
        /// </summary>
        private void ShowFeedbackAndUpdateUserStatus(FeedbackNotification feedbackNotification)
        {
            try
            {
                // Set user status before showing the feedback
                if (GlobalInstance.UserProfile != null)
                {
                    UpdateProfileStatus(PreviousUserStatus);
                }
                if (GlobalInstance.ShowFeedback && !GlobalInstance.ChangePasswordFlow && GlobalInstance.UserProfile != null)
                {
                    DialogService.ShowFeedbackDialog(autoClose: false);

                    GlobalInstance.FeedbackCount = 0;
                    GlobalInstance.ShowFeedback = false;
                }
                ServiceUtility.BringAppToForeGround(true, null);
                DisableOptionsWhenCallOn = !GlobalInstance.CallIsOn;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(ShowFeedbackAndUpdateUserStatus), ex, null, nameof(ShowFeedbackAndUpdateUserStatus));
            }
        }

        /// <summary>
        /// New results are shown from the top of the list, and the picked-users strip scrolls to
        /// its newest entry at the end.
        /// </summary>
        private void DoScrollMove()
        {
            if (GlobalSearchScroll != null)
            {
                GlobalSearchScroll.ScrollToTop();
            }

            if (SelectedUsersScroll != null)
            {
                SelectedUsersScroll.ScrollToBottom();
            }
        }

        /// <summary>
        /// Two modes. History mode reads the cache for the current picks synchronously; live mode
        /// awaits a search for the current text and drops stale results (see _searchRequestId). The
        /// UI update is queued with BeginInvoke, and it reads GlobalSearchText at the time it runs.
        /// </summary>
        private async Task SetSearchValue(bool isForHistory = false)
        {
            try
            {
                DoScrollMove();
                var requestId = ++_searchRequestId;
                ObservableCollection<GlobalSearchDisplayDto> globalSearchResponse;
                if (isForHistory)
                {
                    globalSearchResponse = _globalSearchModel.GetCachedSearchNodeList(_selectedNodes);
                }
                else
                {
                    globalSearchResponse = await _globalSearchModel.SearchUserNodeMethod(GlobalSearchText, string.Empty);
                    // A newer search started while this one was running, so its results are dropped.
                    if (requestId != _searchRequestId)
                    {
                        return;
                    }
                }

                App.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A null response leaves the previous list in place.
                    if (globalSearchResponse != null)
                    {
                        GlobalSearchNodeList = globalSearchResponse;
                    }
                    IsSearchCloseVisible = !string.IsNullOrWhiteSpace(GlobalSearchText);
                    // Online, the message is empty or says nothing was found (see
                    // GetSearchString); offline it is the general error text.
                    EmptySearchText = CheckingInternet.IsConnectedToInternet() ? GetSearchString() : Properties.Resources.strSomethingWentWrong;
                    ShowChatMeetIcons = SelectedUsers?.Any() == true || GlobalSearchNodeList?.Any() == true;
                    GlobalSearchPanelMaxHeight = System.Windows.Application.Current.MainWindow.WindowState == WindowState.Maximized ? 1500 : 1000;
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Home, GAConstants.GA_SearchClicked, GAConstants.GA_Home);
                    // History opens the panel only when the cache produced at least one entry.
                    if (isForHistory)
                    {
                        if (GlobalSearchNodeList.Count > 0)
                        {
                            IsNormalSearchmode = false;
                            IsGSPanelOpen = true;
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetSearchValue));
            }
        }
        /// <summary>
        /// Loads history only when it is enabled and the box is empty, so typed text is not
        /// replaced by history.
        /// </summary>
        public async Task ReadAndLoadSearchHistoryAsync()
        {
            if (!GlobalInstance.AppConfig.isSearchHistoryEnabled || !string.IsNullOrEmpty(GlobalSearchText))
            {
                return;
            }
            await SetSearchValue(isForHistory: true);
        }

        /// <summary>
        /// An empty message when the list is null or has entries; only an empty list gives the
        /// "could not find" text with the query filled in. For example, a search for "zed" with
        /// zero results shows that text with "zed".
        /// </summary>
        private string GetSearchString()
        {
            if (GlobalSearchNodeList == null || GlobalSearchNodeList.Any())
            {
                return string.Empty;
            }
            return string.Format(Properties.Resources.StrCouldnofindandaccount, GlobalSearchText);
        }

        /// <summary>
        /// Offline, the early return still runs the finally block, so the search text is cleared
        /// and the loader is hidden either way. On success the invited email is stored and the home
        /// screen is told an invitation was sent.
        /// </summary>
        private async Task InviteUsersExecution(GlobalSearchDisplayDto selectedItem)
        {
            try
            {
                if (!IsConnectedToInternet())
                {
                    return;
                }

                LoaderVisibility = true;
                var inviteResponse = await _sendInviteService.GlobalSearchInvite(selectedItem.Id, GAConstants.GA_InvitationFlow, GAConstants.GA_InviteByEmail);
                var isSucceed = await _serviceUtility.ParseResult(inviteResponse, DialogService, false);
                if (isSucceed)
                {
                    GlobalInstance.InviteEmail = selectedItem.Email;
                    MessengerInstance.Send(new NotificationMessageForHome("InvitationSent"));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(InviteUsersExecution));
            }
            finally
            {
                GlobalSearchText = string.Empty;
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Handles a click on a search result. Deactivated items are ignored. A null item opens the
        /// panel and clears the selected node. VC rooms and groups are handled by
        /// UpdateSelectedItem. Other items toggle: not yet picked means added, already picked means
        /// removed.
        /// </summary>
        private void SelectedItemMethod(GlobalSearchDisplayDto selectedItem = null)
        {
            try
            {
                if (selectedItem?.IsActivated == false)
                {
                    return;
                }
                IsGSPanelOpen = true;
                GlobalSearchSelectedNode = selectedItem;
                // SelectedUsers is created here on first use because AddSelectedUser adds to it.
                SelectedUsers = SelectedUsers ?? new ObservableCollection<SelectedParticipantDto>();
                if (selectedItem == null || UpdateSelectedItem(selectedItem))
                {
                    return;
                }
                GlobalInstance.UserNodeListSelected = GlobalInstance.UserNodeListSelected ?? new List<UserNodeDto>();
                if (!GlobalInstance.UserNodeListSelected.Any(x => x.Id == selectedItem.Id))
                {
                    AddSelectedUser(selectedItem);
                }
                else
                {
                    var selectedUser = new SelectedParticipantDto
                    {
                        Id = selectedItem.Id,
                        Name = selectedItem.Name,
                        IsContact = selectedItem.IsContact
                    };
                    RemoveSelectedUsersExecution(selectedUser);
                }
                IsChatButtonActive = GlobalInstance.UserNodeListSelected.Count > 0;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SelectedItemMethod));
            }
        }

        /// <summary>
        /// Records the pick in _selectedNodes first, so VC rooms and groups also reach search
        /// history. A VC room saves the history, opens contacts through a ContactListModel with
        /// IsVCSelected and clears the text; a group opens a chat. True means the pick was handled
        /// here.
        /// </summary>
        private bool UpdateSelectedItem(GlobalSearchDisplayDto selectedItem)
        {
            _selectedNodes.Add(selectedItem);
            if (selectedItem.IsVCS)
            {
                GlobalInstance.IsFromGlobalSearch = true;
                IsGSPanelOpen = false;
                var model = new ContactListModel();
                model.IsVCSelected = true;
                SaveSearchResult();
                MessengerInstance.Send(model);
                GlobalSearchText = string.Empty;
                return true;
            }
            if (selectedItem.IsGroup)
            {
                GlobalInstance.IsFromGlobalSearch = true;
                IsGSPanelOpen = false;

                CreateNewChatMethod();
                return true;
            }

            return false;
        }

        /// <summary>
        /// With search history disabled, nothing is saved and _selectedNodes keeps its items until
        /// ResetLists clears them.
        /// </summary>
        private void SaveSearchResult()
        {
            if (!GlobalInstance.AppConfig.isSearchHistoryEnabled)
            {
                return;
            }
            _globalSearchModel.SaveSearchResult(_selectedNodes);
            _selectedNodes.Clear();
        }

        /// <summary>
        /// Unless the participant limit is reached, the pick is added to
        /// GlobalInstance.UserNodeListSelected, marked IsSelected and added as a chip to
        /// SelectedUsers. ActivateChatMeet runs either way.
        /// </summary>
        private void AddSelectedUser(GlobalSearchDisplayDto selectedItem)
        {
            if (!CheckUserCount())
            {
                GlobalInstance.UserNodeListSelected.Add(new UserNodeDto
                {
                    Id = selectedItem.Id,
                    Name = selectedItem.Name
                });
                selectedItem.IsSelected = true;
                SelectedUsers.Add(new SelectedParticipantDto
                {
                    Id = selectedItem.Id,
                    Name = selectedItem.Name,
                    IsContact = selectedItem.IsContact,
                    IsGroup = selectedItem.IsGroup,
                    IsVCRoom = selectedItem.IsVCS
                });
            }
            ActivateChatMeet();
        }

        /// <summary>
        /// For example, with MaxParticipants 10, nine picks are allowed; a tenth attempt finds
        /// Count 9 &gt;= 9, shows the dialog and returns true, which blocks the add.
        /// </summary>
        private bool CheckUserCount()
        {
            if (GlobalInstance.UserNodeListSelected.Count >= GlobalInstance.MaxParticipants - 1) //one for owner/host.
            {
                DialogService.ShowOkDialog(Properties.Resources.MinOfMultiParty, Properties.Resources.MultiParty);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The meet button is active for one to MaxParticipants - 1 picks. Every row's highlight is
        /// cleared, then rows whose Id is picked are highlighted again, so the highlights match the
        /// current picks.
        /// </summary>
        private void ActivateChatMeet()
        {
            IsMeetButtonActive = GlobalInstance.UserNodeListSelected != null && GlobalInstance.UserNodeListSelected.Any() && GlobalInstance.UserNodeListSelected.Count <= GlobalInstance.MaxParticipants - 1;
            GlobalSearchNodeList.ToList().ForEach(x => x.RowSelected = false);
            foreach (var item in GlobalInstance.UserNodeListSelected)
            {
                if (GlobalSearchNodeList.Any(x => x.Id == item.Id))
                {
                    GlobalSearchNodeList.FirstOrDefault(x => x.Id == item.Id).RowSelected = true;
                }
            }
            if (SelectedUsersScroll != null)
            {
                SelectedUsersScroll.ScrollToBottom();
            }
        }

        /// <summary>
        /// Acts only for contacts with a non-blank Id: removes the Id from the global picks, from
        /// _selectedNodes and from the chips, clears the row's IsSelected, then refreshes the meet
        /// state. The chat button is recomputed in every case.
        /// </summary>
        private void RemoveSelectedUsersExecution(SelectedParticipantDto parameter)
        {
            try
            {
                if (parameter != null && !string.IsNullOrWhiteSpace(parameter.Id) && parameter.IsContact)
                {
                    if (GlobalInstance.UserNodeListSelected?.Any(x => x.Id == parameter.Id) == true)
                    {
                        GlobalInstance.UserNodeListSelected.RemoveAll(x => x.Id == parameter.Id);
                        _selectedNodes.RemoveAll(x => x.Id == parameter.Id);
                    }
                    RemoveSelectedUsers(parameter.Id);
                    UnSelectGlobalSearchContact(parameter.Id);
                    ActivateChatMeet();
                }
                IsChatButtonActive = GlobalInstance.UserNodeListSelected.Count > 0;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(RemoveSelectedUsersExecution));
            }
        }

        /// <summary>
        /// Removes the first chip with the given Id; with no match nothing changes.
        /// </summary>
        private void RemoveSelectedUsers(string id)
        {
            if (SelectedUsers?.Any(x => x.Id == id) == true)
            {
                var item = SelectedUsers.FirstOrDefault(x => x.Id == id);
                SelectedUsers.Remove(item);
            }
        }

        /// <summary>
        /// Clears IsSelected on the first result row with the Id; other rows keep their state.
        /// </summary>
        private void UnSelectGlobalSearchContact(string id)
        {
            if (GlobalSearchNodeList.Any(x => x.Id == id))
            {
                GlobalSearchNodeList.FirstOrDefault(x => x.Id == id).IsSelected = false;
            }
        }

        /// <summary>
        /// History is saved before the checks, so picks are stored even when the call is refused. A
        /// meeting in progress or no internet resets the search and stops. Otherwise the text and
        /// buttons are cleared but GlobalInstance.UserNodeListSelected is left in place before the
        /// conference is started.
        /// </summary>
        private async Task MultiPartyCallMethod(bool isMuteCamera = true)
        {
            try
            {
                IsGSPanelOpen = false;
                SaveSearchResult();
                if (IsMeetingInProgress() || !IsConnectedToInternet())
                {
                    ResetLists();
                    return;
                }

                GlobalSearchText = string.Empty;
                IsMeetButtonActive = false;
                IsChatButtonActive = false;
                await _directCallingModel.StartConferenceMethod(DialogService, isMuteCamera, GlobalInstance.CurrentPage);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(MultiPartyCallMethod), ex, null, nameof(MultiPartyCallMethod));
            }
        }

        /// <summary>
        /// Clears the text, message and results; picked users are kept.
        /// </summary>
        private void ClearGlobalSearchMethod()
        {
            GlobalSearchText = string.Empty;
            IsSearchCloseVisible = false;
            EmptySearchText = string.Empty;
            GlobalSearchNodeList = null;
        }

        /// <summary>
        /// Builds the chat model before navigating: ShowRecentsMethod runs DashboardImages, whose
        /// ResetLists clears the picks the model is built from. The Recents screen is opened before
        /// the ChatThreadDto is sent, and finally ResetLists runs again.
        /// </summary>
        private void CreateNewChatMethod(bool multiChat = false)
        {
            try
            {
                IsGSPanelOpen = false;
                var model = new ChatThreadDto();
                if (multiChat && GlobalInstance.UserNodeListSelected?.Any() == true)
                {
                    AddSelectedMembersToChat(model);
                }
                else
                {
                    AddMembersToGroupChat(model);
                }
                SaveSearchResult();
                // A null or empty thread list is replaced with a new empty list.
                if (GlobalInstance.AllChatMessagesModelList == null || GlobalInstance.AllChatMessagesModelList.Count == 0)
                {
                    GlobalInstance.AllChatMessagesModelList = new List<ChatThreadDto>();
                }
                ShowRecentsMethod(new RecentsModel());
                MessengerInstance.Send(model);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(CreateNewChatMethod), ex, null, nameof(CreateNewChatMethod));
            }
            finally
            {
                ResetLists();
            }
        }

        /// <summary>
        /// One pick gives a single chat keyed by that user's Id and named with the OTT user name,
        /// or the pick's own name when that is empty. Two or more picks give a group chat.
        /// </summary>
        private void AddSelectedMembersToChat(ChatThreadDto model)
        {
            if (GlobalInstance.UserNodeListSelected.Count == 1)
            {
                model.IsGroupChat = false;
                model.IsSingleChat = true;
                model.Id = GlobalInstance.UserNodeListSelected.FirstOrDefault().Id;
                var ottName = _serviceUtility.GetOttUserName(GlobalInstance.UserNodeListSelected.FirstOrDefault()?.Id ?? GlobalInstance.UserNodeListSelected.FirstOrDefault()?.UserId);
                ottName = !string.IsNullOrEmpty(ottName) ? ottName : GlobalInstance.UserNodeListSelected.FirstOrDefault()?.Name;
                model.Name = ottName;
            }
            else
            {
                AddMembersToChat(model);
            }
        }

        /// <summary>
        /// Builds a group chat from the selected search node; a node that is not a group returns
        /// with the model unchanged. Group members plus the owner come from
        /// GlobalInstance.GlobalSearchResponse, or from the members stored earlier on the matching
        /// _selectedNodes entry when there is no response group list.
        /// </summary>
        private void AddMembersToGroupChat(ChatThreadDto model)
        {
            if (GlobalSearchSelectedNode?.IsGroup == false)
            {
                return;
            }
            model.Id = GlobalSearchSelectedNode.Id;
            model.Name = GlobalSearchSelectedNode.Name;
            model.IsGroupChat = true;
            if (GlobalInstance.GlobalSearchResponse?.Groups != null)
            {
                var groupNode = GlobalInstance.GlobalSearchResponse.Groups.FirstOrDefault(x => x.Id == GlobalSearchSelectedNode.Id);
                // Members is created before the null check, so a group with no member list leaves
                // an empty collection.
                model.Members = new ObservableCollection<CallUserDto>();
                if (groupNode.Members == null)
                {
                    return;
                }
                foreach (var item in groupNode.Members)
                {
                    model.Members.Add(new CallUserDto
                    {
                        Id = item.UserId,
                        Email = item.Email,
                        Name = item.Name,
                    });
                }
                // The owner is added after the listed members. For example, one member plus the
                // owner gives two, so no dialog is shown.
                model.Members.Add(new CallUserDto
                {
                    Id = groupNode.UserId,
                    Email = groupNode.OwnerEmailId,
                    Name = groupNode.OwnerName
                });
                // The dialog only informs the user; building the model continues.
                if (model.Members.Count < 2)
                {
                    DialogService.ShowOkDialog(Properties.Resources.MinMembersForChat, Properties.Resources.MembersForChat);
                }
                // The members are stored on the picked node so a later history entry carries them.
                _selectedNodes.First(x => x.Id == GlobalSearchSelectedNode.Id).Members = new List<CallUserDto>(model.Members);
            }
            else
            {
                model.Members = new ObservableCollection<CallUserDto>(_selectedNodes.First(x => x.Id == GlobalSearchSelectedNode.Id).Members);
            }
        }

        /// <summary>
        /// The signed-in user is the first member, followed by each pick. The name takes the first
        /// non-null name, then each later pick sets "name +count more" using the total number of
        /// picks. For example, picks A, B and C end as "C +3 more".
        /// </summary>
        private void AddMembersToChat(ChatThreadDto model)
        {
            model.IsGroupChat = true;
            model.Members = new ObservableCollection<CallUserDto>
            {
                new CallUserDto
                {
                    Id = GlobalInstance.UserProfile?._id,
                    Name = GlobalInstance.UserProfile?.FullName
                }
            };
            foreach (var item in GlobalInstance.UserNodeListSelected)
            {
                model.Members.Add(new CallUserDto
                {
                    Id = item.Id ?? item.UserId,
                    Email = item.Email,
                    Name = item.Name,
                });
                var ottName = _serviceUtility.GetOttUserName(item.UserId ?? item.Id);
                ottName = string.IsNullOrEmpty(ottName) ? item?.Name : ottName;
                if (ottName != null && model.Name == null)
                {
                    model.Name = ottName;
                }
                else
                    model.Name = ottName + " +" + GlobalInstance.UserNodeListSelected.Count + " more";
            }
        }

        /// <summary>
        /// Clears all search state together. SelectedUsers is set to null before the text is
        /// cleared, so the text setter's check finds no picks and closes the panel.
        /// </summary>
        private void ResetLists()
        {
            _selectedNodes.Clear();
            SelectedUsers = null;
            GlobalSearchText = string.Empty;
            IsMeetButtonActive = false;
            IsChatButtonActive = false;
            GlobalInstance.UserNodeListSelected = null;
            GlobalSearchNodeList = null;
        }

        /// <summary>
        /// A call notification with no Type is shown as a dialog only while no call is on; all
        /// other cases are ignored.
        /// </summary>
        private void MessageReceived(CallNotification model)
        {
            if (!GlobalInstance.CallIsOn && string.IsNullOrEmpty(model.Type))
            {
                Application.Current?.Dispatcher?.Invoke(() =>
                {
                    try
                    {
                        DialogService.ShowOkDialog(model.Message, Properties.Resources.CallNotification);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(_entityIdentification, ex, nameof(MessageReceived));
                    }
                });
            }
        }

        /// <summary>
        /// Runs only after a Yes on the confirmation dialog; any other answer just closes the
        /// popup. UserLogOut is true for the whole sequence. An active call is hung up and given
        /// 500 ms before the socket is closed, then the UI state and cloud tokens are cleared and
        /// the login model logs out.
        /// </summary>
        private async Task LogOutAsync()
        {
            try
            {
                LoaderVisibility = true;
                IsUserProfilePopupVisible = false;
                DialogResult result = await DialogService.ShowDialogYesNo(Properties.Resources.LogoutConfirmationText, Properties.Resources.LogoutHeaderLabel, Properties.Resources.strNo, Properties.Resources.StrYes);
                if (result == DialogResult.Yes)
                {
                    Logger.Instance.Info(_entityIdentification, "User log-out started", true);
                    if (GlobalInstance.InWaitingRoom)
                    {
                        // The waiting room is told first so it can leave before the socket closes.
                        Messenger.Default.Send(new NotificationMessageForWaitingRoom());
                    }
                    GlobalInstance.UserLogOut = true;
                    if (GlobalInstance.CallIsOn)
                    {
                        Logger.Instance.LogWarningMessage(_entityIdentification, "Closing the meeting window during log-out");
                        Messenger.Default.Send(new NotificationMessageForConference("HangCall"));
                        await Task.Delay(500);
                    }
                    SocketService.Close();
                    UserName = string.Empty;
                    GlobalSearchText = string.Empty;
                    NotificationsCount = string.Empty;
                    TotalUnreadCount = 0;
                    IsChatNotifyVisible = false;
                    IsMaximizeButtonVisible = false;
                    TaltalixCloudLoggedOut();
                    await _loginModel.LogOutAsync();
                    GlobalInstance.UserLogOut = false;
                    Logger.Instance.Info(_entityIdentification, "User log-out completed", true);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Signout, GAConstants.GA_Signout, ex, null, nameof(LogOutAsync));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Asks for the settings page through a message, closes the profile popup and records the
        /// screen view.
        /// </summary>
        private void ViewSettingsMethod()
        {
            MessengerInstance.Send(new OpenSettingsPage(GAConstants.GA_Settings));
            IsUserProfilePopupVisible = false;
            _serviceUtility.TrackGAScreenView(GAConstants.GA_Settings);
        }

        /// <summary>
        /// Refused while offline, during a call or while a conference window exists, and the reason
        /// is logged. Otherwise any overlay is closed, the home update flag is set, the config is
        /// reloaded, and the update overlay opens with an updating entry at the top of the feature
        /// list.
        /// </summary>
        private async Task ShowAppUpgradeScreen()
        {
            try
            {
                bool isConnectedToInternet = IsConnectedToInternet();
                if (!isConnectedToInternet || GlobalInstance.CallIsOn || GlobalInstance.ConferenceWindow != null)
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification, $"Update window can't be opened network {isConnectedToInternet} call {GlobalInstance.CallIsOn} confwindow {GlobalInstance.ConferenceWindow != null}");
                    return;
                }
                LoaderVisibility = true;
                Logger.Instance.Info(_entityIdentification, "New version found - opening upgrade window", true);

                GlobalInstance.CloseOverlayView();
                _isUpdateNowVisible = true;
                var appConfig = await _serviceUtility.GetAppConfig(true, true, true);

                var content = ViewModelLocator.GetView<CheckForUpdatesViewModel>(false) as CheckForUpdatesView;
                var viewModel = content.DataContext as CheckForUpdatesViewModel;
                viewModel.LatestVersion = appConfig?.version;
                var whatsNewModelList = new ObservableCollection<WhatsNewFeature>();
                whatsNewModelList.AddRange(GetUserCheckEnterpriseOTT(appConfig));
                // Inserted at index 0 after the features are added, so this entry is shown first
                // and becomes the initial selection.
                whatsNewModelList.Insert(0, new WhatsNewFeature
                {
                    title = Properties.Resources.strUpdatingDorriVo,
                    description = Properties.Resources.strNewUpdatingDorrivoDesc
                });
                viewModel.WhatsNewModelList = whatsNewModelList;
                viewModel.SelectedWhatsNew = whatsNewModelList.FirstOrDefault();
                DoForceUpdateChecks(viewModel, appConfig);
                content.DataContext = viewModel;
                viewModel.OpenOverlayViews(content, true);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, $"MainViewModel ViewUpdates : {ex}", nameof(ShowAppUpgradeScreen));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// An update is forced when the config demands it, when there is no supported-version list,
        /// or when the list lacks the current version. A null config counts as no list, so it also
        /// forces the update. The option to skip is shown only when the update is not forced.
        /// </summary>
        private void DoForceUpdateChecks(CheckForUpdatesViewModel context, AppConfig appConfig)
        {
            var instanceForceUpdate = appConfig?.forceUpgrade ?? false;
            var isListEmpty = appConfig?.SupportedVersions == null;
            var isVersionNotPresent = !isListEmpty && !appConfig.SupportedVersions.Any(x => x.Equals(GlobalInstance.CurrentAppVersion));
            var currentVersion = context.GlobalInstance.CurrentAppVersion;
            Logger.Instance.Info(_entityIdentification, $"Force Update forceUpdate:{instanceForceUpdate} listEmpty:{isListEmpty} versionNotPresent:{isVersionNotPresent} currentVersion:{currentVersion}", true);
            context.ForceUpdate = (instanceForceUpdate || isListEmpty || isVersionNotPresent);
            context.GetUpdateVisibility = !context.ForceUpdate;
        }

        /// <summary>
        /// Fills the overlay from the current config. One entry shows "get started", more than one
        /// shows "next", and an empty list shows neither. The failure path records an analytics
        /// failure event.
        /// </summary>
        private void ShowWhatsNew()
        {
            try
            {
                LoaderVisibility = true;
                IsUserProfilePopupVisible = false;
                _serviceUtility.TrackGAEvent(GAConstants.GA_EditProfile, GAConstants.GA_WhatsNew, GAConstants.GA_Success);

                var content = ViewModelLocator.GetView<WhatsNewViewModel>(false) as WhatsNewView;
                var viewModel = content.DataContext as WhatsNewViewModel;
                viewModel.WhatsNewModelList = GetUserCheckEnterpriseOTT(GlobalInstance.AppConfig);
                viewModel.GetStartedVisibility = viewModel.WhatsNewModelList?.Count() == 1;
                viewModel.NextVisibility = viewModel.WhatsNewModelList?.Count() > 1;
                content.DataContext = viewModel;
                viewModel.OpenOverlayViews(content, true);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, $"MainViewModel ViewUpdates : {ex}", nameof(ShowWhatsNew));
                _serviceUtility.TrackGAEvent(GAConstants.GA_EditProfile, GAConstants.GA_WhatsNew, GAConstants.GA_Failure);
            }
            finally
            {
                LoaderVisibility = false;
                Logger.Instance.Info(_entityIdentification, "Opening What's new Screen Completed", false);
            }
        }


        /// <summary>
        /// For example, with entries E (enterprise), O (OTT) and C (neither), a NORVITRO sign-in
        /// gets [E, C] and any other sign-in gets [O, C]. With no feature entries an empty list is
        /// returned.
        /// </summary>
        private List<WhatsNewFeature> GetUserCheckEnterpriseOTT(AppConfig appConfig)
        {
            if (appConfig.WhatsNewFeature?.ToList().Any() != true)
            {
                return new List<WhatsNewFeature>();
            }

            // Enterprise entries are shown for NORVITRO sign-ins and OTT entries for the others.
            // Entries flagged as neither are appended for everyone.
            var tempList = (GlobalInstance.NORVITROLogin) ? appConfig.WhatsNewFeature?.ToList()?.Where(x => x.isEnterprise)?.ToList() :
            appConfig.WhatsNewFeature?.ToList()?.Where(x => x.isOTT)?.ToList();
            if (tempList == null)
            {
                tempList = new List<WhatsNewFeature>();
            }
            var commonList = appConfig.WhatsNewFeature?.Where(x => !x.isEnterprise && !x.isOTT)?.ToList();
            if (commonList == null)
            {
                commonList = new List<WhatsNewFeature>();
            }
            tempList?.AddRange(commonList);
            return tempList;
        }

        /// <summary>
        /// Offline, a NoInternetInfo message is sent instead. The completion handler is subscribed
        /// before VersionCheck starts so a quick result is not missed, and the loader stays on
        /// until OnUpdateCheckCompleted clears it.
        /// </summary>
        private void CheckForUpdates()
        {
            try
            {
                if (!IsConnectedToInternet())
                {
                    MessengerInstance.Send(new NoInternetInfo());
                    return;
                }
                LoaderVisibility = true;
                IsUserProfilePopupVisible = false;
                _versionCheckStarted = true;
                SubscribeVersionUpdate(true);
                _versionUpdateModel.VersionCheck();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Updates, GAConstants.GA_TakeVersionUpdate, ex, null, nameof(CheckForUpdates));
            }
        }

        /// <summary>
        /// Shows the email in the profile popup, or the phone number when there is no email.
        /// </summary>
        private void ProfileLoadedMethod()
        {
            var profileEmail = GlobalInstance.UserProfile?.email;
            Email = profileEmail ?? GlobalInstance.UserProfile?.phoneNo;
            IsUserProfilePopupVisible = true;
        }

        /// <summary>
        /// With no update model, neither subscribing nor unsubscribing is attempted.
        /// </summary>
        private void SubscribeVersionUpdate(bool subscribe = false)
        {
            try
            {
                if (_versionUpdateModel == null)
                {
                    return;
                }
                if (subscribe)
                {
                    _versionUpdateModel.OnUpdateCheckCompleted += OnUpdateCheckCompleted;
                    return;
                }
                _versionUpdateModel.OnUpdateCheckCompleted -= OnUpdateCheckCompleted;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SubscribeVersionUpdate));
            }
        }

        /// <summary>
        /// Unsubscribes first, so each CheckForUpdates receives one completion. An available update
        /// is announced as an AppUpdateModel message, which opens ShowAppUpgradeScreen; with no
        /// update, the up-to-date dialog appears only for a user-started check. The finally block
        /// clears the loader and the user-started flag.
        /// </summary>
        private void OnUpdateCheckCompleted()
        {
            try
            {
                SubscribeVersionUpdate(subscribe: false);
                Application.Current?.Dispatcher?.Invoke(async () =>
                {
                    try
                    {
                        if (_versionUpdateModel.UpdateAvailable)
                        {
                            MessengerInstance.Send(new AppUpdateModel());
                            Logger.Instance.Info(_entityIdentification, "New version found - upgrade popup message sent", true);
                        }
                        else if (_versionCheckStarted)
                        {
                            Logger.Instance.Info(_entityIdentification, "You are upto date", true);
                            await DialogService.ShowOkDialog(Properties.Resources.strYouAreUptoDate, Properties.Resources.strUpdates, false, Properties.Resources.strExploringDorriVo);
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger.Instance.Error(_entityIdentification, exc, nameof(OnUpdateCheckCompleted));
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(OnUpdateCheckCompleted));
            }
            finally
            {
                LoaderVisibility = false;
                _versionCheckStarted = false;
            }
        }

        /// <summary>
        /// Offline, it returns before the loader is shown. Without a profile, the return inside try
        /// still runs finally, so the loader is hidden. The profile is reloaded before its fields
        /// are read so the share popup gets current meeting details.
        /// </summary>
        public async Task SharePMIMeetingMethod(SharePmiMeeting sharePMIMeeting)
        {
            if (!IsConnectedToInternet())
            {
                return;
            }
            LoaderVisibility = true;
            Logger.Instance.Info(_entityIdentification, $"LoaderVisibility: {LoaderVisibility}", false);
            try
            {
                if (BaseGlobalVariables.Instance.UserProfile == null)
                {
                    return;
                }

                var model = new ShowMeetingModel();

                model.header = Properties.Resources.SharePMIMeeting;
                await ProfileService.GetUserProfileFromNodeAPI();
                model.topic = string.Format(Properties.Resources.DorriVoMeetingTitle, GlobalInstance.UserProfile?.FullName);
                model.dorrivoId = NORVITRO.Services.ServiceUtility.NewGetFormattedMeetingId(GlobalVariables.Instance.UserProfile?.dorrivoId ?? GlobalVariables.Instance.UserProfile?.meetingId);
                model.roomPIN = GlobalVariables.Instance.UserProfile.roomPIN;
                // The share link is the API address with "/api/" removed, plus the shortener path.
                // It uses dorrivoId when set, otherwise meetingId, plus the room PIN.
                model.url = $"{AppConfigSettings.ApiAddress.Replace("/api/", string.Empty)}/shortener?meetingId={GlobalVariables.Instance.UserProfile.dorrivoId ?? GlobalVariables.Instance.UserProfile.meetingId}&pwd={GlobalVariables.Instance.UserProfile.roomPIN}";
                model.isPMI = true;
                Messenger.Default.Send(model);
            }
            catch (Exception ex)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_SharePMI, GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, ex, nameof(SharePMIMeetingMethod));
            }
            finally
            {
                LoaderVisibility = false;
                Logger.Instance.Info(_entityIdentification, $"LoaderVisibility: {LoaderVisibility}", false);
            }
        }

        /// <summary>
        /// The view model is taken from the SimpleIoc container, which returns its shared default
        /// instance, so every field is overwritten on each open. The view itself is new each time
        /// at a fixed size of 479 by 360.
        /// </summary>
        private void OpenSharePopup(ShowMeetingModel model)
        {
            try
            {
                var viewModel = SimpleIoc.Default.GetInstance<ShareMeetingViewModel>();
                var content = new NORVITRO.Views.JoinMeeting.ShareMeetingView
                {
                    Height = 360,
                    Width = 479,
                };
                viewModel.Header = model.header;
                viewModel.Topic = model.topic;
                viewModel.DorrivoId = model.dorrivoId;
                viewModel.Url = model.url;
                viewModel.RoomPIN = model.roomPIN;
                viewModel.MeetingItem = model.SelectedMeetingItem;
                viewModel.IsPMI = model.isPMI;
                viewModel.StartDate = model.startDate;
                viewModel.Time = model.time;
                content.DataContext = viewModel;
                viewModel.OpenOverlayViews(content, true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(OpenSharePopup));
            }
        }

        /// <summary>
        /// Maps the user node into a FavouriteDto and fills the favourite flags and name. The email
        /// row is shown only for a non-empty value that is not all digits; for example "12345" is
        /// hidden.
        /// </summary>
        private void OpenRecentsProfile(RecentProfileModel model)
        {
            try
            {
                var viewModel = SimpleIoc.Default.GetInstance<RecentProfileViewModel>();
                var content = new RecentProfileView();
                viewModel.FavouriteViewModel = new FavouriteDto();
                viewModel.FavouriteViewModel = Mapper.Map<FavouriteDto>(model.UserNodeModel);
                viewModel.IsFromRecentProfile = model.IsFromRecentProfile;
                if (viewModel.FavouriteViewModel != null)
                {
                    viewModel.IsEmailVisible = !string.IsNullOrEmpty(viewModel.FavouriteViewModel.Email) && !viewModel.FavouriteViewModel.Email.All(char.IsDigit);
                    viewModel.FavouriteViewModel.IsFavourite = model.IsFavourite;
                    viewModel.FavouriteViewModel.FabId = model.FabId;
                    viewModel.FavouriteViewModel.Name = model.UserNodeModel.name;
                    viewModel.FavouriteViewModel.UpdateProfilePicData(false);
                }
                viewModel.UserId = model.UserNodeModel._id;
                viewModel.ScreenName = model.ScreenName;
                content.DataContext = viewModel;
                viewModel.OpenOverlayViews(content, true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(OpenRecentsProfile), ex, null, nameof(OpenRecentsProfile));
            }
        }

        /// <summary>
        /// The command parameter is taken as a Popup, opened and stored as
        /// GlobalInstance.CurrentPopup so CloseCurrentPopup can close it later.
        /// </summary>
        private void PopupMouseEnterMethod(object obj)
        {
            var popup = obj as System.Windows.Controls.Primitives.Popup;
            popup.IsOpen = true;
            GlobalInstance.CurrentPopup = popup;
        }

        /// <summary>
        /// Replaces the main content with the download framework view from the view locator.
        /// </summary>
        private void OpenDownloadFramework(DownloadFrameworkModel model)
        {
            ContentView = ViewModelLocator.GetView<DownloadFrameworkViewModel>(false);
        }

        /// <summary>
        /// Closes the open popup before applying the chosen status, then hides the profile popup.
        /// </summary>
        private void UpdateOurProfileStatus(string status)
        {
            GlobalInstance.CloseCurrentPopup();
            UpdateProfileStatus(status);
            IsUserProfilePopupVisible = false;
        }

        /// <summary>
        /// A ProfileUpdate message refreshes the shown profile on the UI thread.
        /// </summary>
        private void NotificationMessageReceived()
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    SetProfileData();
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(NotificationMessageReceived));
                }
            });
        }

        /// <summary>
        /// Copies the user name, webinar permission, chat-disable flag and config flags into the
        /// bindable properties. DorriVoConstant.DisplayName is updated to the same name, and the
        /// profile picture is rebuilt last because it uses UserName.
        /// </summary>
        private void SetProfileData()
        {
            try
            {
                UserName = GlobalInstance.UserProfile?.FullName;
                DorriVoConstant.DisplayName = UserName;
                ShowWebinarOption = GlobalInstance?.CreateWebinar() ?? false;
                IsChatDisable = GlobalInstance.UserProfile?.clientFeatureFlags?.disableChat ?? false;
                IsContactsRequired = BaseGlobalVariables.Instance.AppConfig?.isContactsRequired ?? true;
                IsWhatsNewEnabled = BaseGlobalVariables.Instance.AppConfig?.isWhatsNewFeatureEnabled ?? true;
                UpdateProfilePicData();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetProfileData));
            }
        }

        /// <summary>
        /// When imageMeta.filePath is set, the picture is baseurl followed by path; otherwise
        /// Constants.NoProfilePic is used.
        /// </summary>
        private void UpdateProfilePicData()
        {
            var imagePath = Constants.NoProfilePic;
            if (!string.IsNullOrEmpty(GlobalInstance?.UserProfile?.imageMeta?.filePath))
            {
                imagePath = GlobalInstance.UserProfile.imageMeta.baseurl + GlobalInstance.UserProfile.imageMeta.path;
            }
            ProfilePicData = new ProfilePicInfo(UserName, imagePath);
        }

        /// <summary>
        /// The loader is changed on the UI thread, and only when the requested value differs from
        /// the current one.
        /// </summary>
        private void UpdateLoaderVisibility(LoaderVisibilityModel visibilityModel)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (visibilityModel.LoaderVisibility != LoaderVisibility)
                    {
                        LoaderVisibility = visibilityModel.LoaderVisibility;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(UpdateLoaderVisibility));
                }
            });
        }

        /// <summary>
        /// Chooses the add link or the share link by the flag and stops on an empty link. The share
        /// path ends after the schedule call. The add path brings the app forward, clears the
        /// stored add link so it is used once, clears the meeting caches and tells the meetings
        /// screen to reload. A malformed link makes the Uri constructor throw, and that is logged.
        /// </summary>
        public async Task AddToDorriVo(AddToDorriVoModel model)
        {
            try
            {
                var addToDorriVoLink = model.AddToDorriVo ? DorriVoConstant.AddToDorrivoLink : DorriVoConstant.ShareLink;
                if (string.IsNullOrEmpty(addToDorriVoLink))
                {
                    return;
                }
                Uri uri = new Uri(addToDorriVoLink);
                await _scheduleModel.AddtoDorrivo(uri, GAConstants.GA_Meetings, GAConstants.GA_AddToDorrivo);
                if (!model.AddToDorriVo)
                {
                    return;
                }
                ServiceUtility.BringAppToForeGround(true, null);
                DorriVoConstant.AddToDorrivoLink = null;
                GlobalInstance.CalendarDashBoardMeetingDetails = null;
                GlobalInstance.UpcomingMeetingDetails = null;
                MessengerInstance.Send(new MeetingMessage("meetings"));
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, $"ListingMeetingViewModel AddtoDorriVo : {ex}", nameof(AddToDorriVo));
            }
        }

        /// <summary>
        /// Blanks the cloud and session tokens held in GlobalInstance; LogOutAsync calls it before
        /// the login model logs out.
        /// </summary>
        public void TaltalixCloudLoggedOut()
        {
            GlobalInstance.JcId = string.Empty;
            GlobalInstance.JcKey = string.Empty;
            GlobalInstance.BpUserId = string.Empty;
            GlobalInstance.EncryptDecryptToken = string.Empty;
            GlobalInstance.TaltalixCloudRefreshToken = string.Empty;
            GlobalInstance.TaltalixCloudAccessToken = string.Empty;
            GlobalInstance.AuthorizationToken = string.Empty;
            GlobalInstance.SessoinToken = string.Empty;
            GlobalInstance.EncSessionToken = string.Empty;
        }
        #endregion
        #region overrides
        /// <summary>
        /// The base handler runs first; a report equal to the stored state is ignored. The change
        /// is handled on the UI thread: coming online reloads the config, announces
        /// AppConfigRefreshed and restores the previous status; going offline sets "offline", which
        /// the UserStatus setter also pushes to the presence service.
        /// </summary>
        public override void OnInternetNetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            base.OnInternetNetworkAvailabilityChanged(networkAvailability);
            if (_networkState == networkAvailability.IsAvailable)
            {
                return;
            }
            Application.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    _networkState = networkAvailability.IsAvailable;
                    if (networkAvailability.IsAvailable)
                    {
                        Logger.Instance.Info(_entityIdentification, "Timers resumed after internet availability", true);
                        await _serviceUtility.GetAppConfig(true, true, false);
                        MessengerInstance.Send(new AppConfigRefreshed());
                        UserStatus = PreviousUserStatus;
                        return;
                    }
                    UserStatus = "offline";
                    Logger.Instance.Info(_entityIdentification, "Timers stopped due to no internet", true);
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogError(_entityIdentification, ex.ToString(), nameof(OnInternetNetworkAvailabilityChanged));
                }
            }));
        }

        /// <summary>
        /// Later CheckForUpdates, VersionCheck and CancelUpdate calls use the instance from this
        /// message.
        /// </summary>
        private void ResetUpdateModel(ResetUpdateModel resetUpdateModel)
        {
            _versionUpdateModel = resetUpdateModel.VersionUpdateModel;
        }

        /// <summary>
        /// The waiting-room flag chooses between the waiting-room message and the in-call message;
        /// both share the same header.
        /// </summary>
        private void NotificationReceived(MeetingInProgressModel meetingInProgressModel)
        {
            string toastDisplayMsg = meetingInProgressModel.IsWaitingRoom ? Properties.Resources.StrUserInWaitingRoomMsg : Properties.Resources.StrUserInCallMsg;
            DisplayToastMessage(toastDisplayMsg, true, false, Properties.Resources.StrUserInCallMsgHeader);
        }

        /// <summary>
        /// The message text is formatted with the name; an empty Title is passed as null, otherwise
        /// the title is used as the toast header.
        /// </summary>
        private void NotificationRecievedRemoveUserGroup(ToastDisplayModel editGroup)
        {
            if (string.IsNullOrEmpty(editGroup.Title))
            {
                DisplayToastMessage(string.Format(editGroup.Mesage, editGroup.Name), true, false, null);
            }
            else
            {
                DisplayToastMessage(string.Format(editGroup.Mesage, editGroup.Name), true, false, editGroup.Title);
            }
        }

        /// <summary>
        /// The window list is copied and cleared before any decline is awaited, so changes to the
        /// list during the awaits do not disturb the loop. Each call is declined before its window
        /// closes.
        /// </summary>
        private async Task CloseInComingInternalMethodAsync()
        {
            if (GlobalInstance.IncomingWindows?.Any() == true)
            {
                var windows = GlobalInstance.IncomingWindows.ToArray();
                GlobalInstance.IncomingWindows.Clear();
                foreach (var window in windows)
                {
                    var incomingModel = window.DataContext as IncomingViewModel;
                    await incomingModel.DeclineCallMethod();
                    window.Close();
                }

            }
        }
        /// <summary>
        /// Closes and forgets every incoming window on the UI thread; the view model's player is
        /// updated only when there were windows to close.
        /// </summary>
        private void CloseInComingWindows(IncomingViewModel incomingViewModel)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (GlobalInstance.IncomingWindows?.Any() == true)
                    {
                        foreach (Window win in GlobalInstance.IncomingWindows)
                        {
                            win.Close();
                        }
                        GlobalInstance.IncomingWindows.Clear();
                        incomingViewModel.UpdateMyplayer();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(CloseInComingWindows));
                }
            });

        }

        /// <summary>
        /// While an overlay is open the main window can neither be dragged nor resized.
        /// </summary>
        public void OpenOverlayViewMethod()
        {
            IsDraggable = false;
            IsOverlayViewVisible = true;
            SetWindowResizeMode("NoResize");
        }

        /// <summary>
        /// Restores dragging and sets "CanResize", not the grip mode that WindowSettings uses for a
        /// signed-in user.
        /// </summary>
        public void CloseOverlayViewMethod()
        {
            IsDraggable = true;
            IsOverlayViewVisible = false;
            SetWindowResizeMode("CanResize");
        }
        private void SetWindowResizeMode(string resizeMode)
        {
            ResizeMode = resizeMode;
        }
        /// <summary>
        /// Shows the guest sign-up screen on the UI thread with the login title and the tab strip
        /// hidden.
        /// </summary>
        public void BackToGuestLogin(SignUpGuestModel model = null)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                ContentView = this.GetView<SignUpGuestViewModel>();
                Title = Properties.Resources.LoginHeaderLabel;
                WindowSettings("0", isLoginFlow: false);
            });
        }

        /// <summary>
        /// Only messages named "ChatNotificationCounter" are used: the read count is subtracted
        /// from the badge. For example, 5 unread minus 2 read leaves 3, and the badge stays
        /// visible.
        /// </summary>
        private void ChatMessageConter(PropertyChangedMessage<int> readMessageCount)
        {
            if (readMessageCount.PropertyName == "ChatNotificationCounter")
            {
                TotalUnreadCount -= readMessageCount.NewValue;
                IsChatNotifyVisible = TotalUnreadCount > 0;
            }
        }
        #endregion
        /// <summary>
        /// Offline, it returns before the loader is shown. Otherwise the shared view model from the
        /// container gets the meeting ID, password, mic and camera states and button flag, and a
        /// new view opens as an overlay. The view is 480 by 224 when opened from global search and
        /// 460 by 189 otherwise.
        /// </summary>
        public void MeetingWebSupportMessageMethod(MeetingWebSupportMessage meetingWebSupportMessage)
        {
            if (!IsConnectedToInternet())
            {
                return;
            }
            LoaderVisibility = true;
            Logger.Instance.Info(_entityIdentification, $"LoaderVisibility: {LoaderVisibility}", false);
            try
            {
                var viewModel = SimpleIoc.Default.GetInstance<MeetingWebSupportedMessageViewModel>();
                var content = new NORVITRO.Views.JoinMeeting.MeetingWebSupportedMessageView
                {
                    Height = meetingWebSupportMessage.selectedFromGlobalSearch ? 224 : 189,
                    Width = meetingWebSupportMessage.selectedFromGlobalSearch ? 480 : 460,
                };

                content.DataContext = viewModel;
                viewModel.View = content;
                viewModel.MeetingId = meetingWebSupportMessage.meetingId;
                viewModel.MeetingPassword = meetingWebSupportMessage.password;
                viewModel.IsMicEnable = meetingWebSupportMessage.micState;
                viewModel.IsVideoEnable = meetingWebSupportMessage.cameraState;
                viewModel.IsDisplayButtonsVisible = meetingWebSupportMessage.displayBtn;
                viewModel.OpenOverlayViews(content, true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(MeetingWebSupportMessageMethod));
            }
            finally
            {
                LoaderVisibility = false;
                Logger.Instance.Info(_entityIdentification, $"LoaderVisibility: {LoaderVisibility}", false);
            }
        }
    }
}
