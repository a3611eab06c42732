/*
 * Holds the session state that every layer of the client reads and writes through one shared
 * object. The first construction, normally the client's derived GlobalVariables, makes itself the
 * Instance, and the static helpers read and write through it. Two static events let other code
 * react when AppConfigSettings.EnvChange switches environment and when SetConnectorType switches
 * media connector. Assigning AppConfig also configures the logger. The helper methods derive
 * limits and switches from the room, the login type and AppConfig. The two overlay methods post
 * messages through the MvvmLight Messenger to whichever views registered for them.
 */
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.Common.InterProcess;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace DorriVo.Common
{
    /// <summary>
    /// Process-wide session state shared by every layer. The client's own GlobalVariables derives
    /// from this class; constructing it makes that object the shared Instance, so it must be
    /// created before anything reads Instance.
    /// </summary>
    public class BaseGlobalVariables
    {
        /// <summary>
        /// Holds the most recently constructed object, because the constructor overwrites it, so a
        /// derived construction replaces a plain one made earlier.
        /// </summary>
        private static BaseGlobalVariables _instance;
        /// <summary>
        /// With nothing constructed yet, a plain BaseGlobalVariables is created here. A derived
        /// object constructed later takes its place, and any reference to the earlier object kept
        /// before then points to a different object from Instance.
        /// </summary>
        public static BaseGlobalVariables Instance => _instance ?? (_instance = new BaseGlobalVariables());

        /// <summary>
        /// Protected, so only a derived class, or the Instance getter above, can create one.
        /// </summary>
        protected BaseGlobalVariables()
        {
            _instance = this;
        }

        /// <summary>
        /// Raised by AppConfigSettings.EnvChange after the endpoints have switched.
        /// </summary>
        public static event Action OnEnvironmentChangeEvent;

        /// <summary>
        /// Raised with the previous and the new media connector when SetConnectorType changes it.
        /// </summary>
        public static event Action<ConnectorType, ConnectorType> ConnectorSwitchEvent;

        /// <summary>
        /// Proxy address configured per network interface name.
        /// </summary>
        public static Dictionary<string, string> ProxyMap { get; } = new Dictionary<string, string>();

        /// <summary>
        /// True once a non-null AppConfig has been assigned.
        /// </summary>
        public static bool IsAppConfig() => Instance.AppConfig != null;

        /// <summary>
        /// Assigns new empty lists instead of clearing the old ones, so a list handed out earlier
        /// keeps its items.
        /// </summary>
        public static void ResetSelections()
        {
            Instance.UserNodeListSelected = new List<UserNodeDto>();
            Instance.VCListSelected = new List<VcRoomNodesDto>();
        }

        /// <summary>
        /// Internal, so it is raised from this assembly, through AppConfigSettings.EnvChange. With
        /// no subscribers the null-conditional call does nothing.
        /// </summary>
        internal static void RaiseEnvironmentChange() => OnEnvironmentChangeEvent?.Invoke();

        private AppConfig _appConfig;
        public AppConfig AppConfig
        {
            get => _appConfig;
            // Every assignment, null included, is passed on to Logger.Instance.Configure, so
            // replacing the config also reconfigures logging.
            set
            {
                _appConfig = value;
                Logger.Instance.Configure(value);
            }
        }

        public UserProfileResponseNodeModel UserProfile { get; set; }
        /// <summary>
        /// Null while no profile is loaded.
        /// </summary>
        public string UserEmail => UserProfile?.email;
        public CallRoomDetailsModel RoomDetails { get; set; }
        public PostRoomDetailsModel CallerRoomDetails { get; set; }
        public VoucherResponseModel VoucherDetails { get; set; }
        public SamlResponse Saml { get; set; }
        public MeetingDetailDto SelectedMeeting { get; set; }
        public List<MeetingDetailDto> UpcomingMeetingDetails { get; set; }
        public List<DashboardMeeting> DashBoardMeetingDetails { get; set; }
        public GlobalSearchDto GlobalSearchResponse { get; set; }
        public AllFavouritesResponceViewModel AllFavouriteList { get; set; }
        public List<ChatThreadDto> AllChatMessagesModelList { get; set; }
        public List<UserGroupDto> AllUsersGroupModelList { get; set; }
        public List<VcRoomNodesDto> AllVCsList { get; set; }
        public ObservableCollection<UserNodeDto> AllUserNodeList { get; set; }
        public ObservableCollection<UserNodeDto> AllPhoneContactList { get; set; }
        public List<UserNodeDto> UserNodeListSelected { get; set; }
        public List<VcRoomNodesDto> VCListSelected { get; set; }
        public SutraClientWire SutraClientWire { get; set; }
        // Windows are kept in object fields so the class loads where WPF is absent (the tests under Mono).
        private object _conferenceWindow, _incomingWindows;
        /// <summary>
        /// The getter casts the stored object back, and a null stays null. Only this setter and the
        /// one below store into the fields, so the casts match what was stored.
        /// </summary>
        public Window ConferenceWindow { get => (Window)_conferenceWindow; set => _conferenceWindow = value; }
        public List<Window> IncomingWindows { get => (List<Window>)_incomingWindows; set => _incomingWindows = value; }
        public TraceSource AgoraLog { get; set; }

        /// <summary>
        /// One writer at a time for the log files (bulk writes and report zips).
        /// </summary>
        public SemaphoreSlim LoggerSeamaphore { get; } = new SemaphoreSlim(1, 1);

        /// <summary>
        /// When GetEntryAssembly returns null this library's own assembly is used, so the directory
        /// and version still resolve.
        /// </summary>
        public string AssemblyDirectoryPath { get; } = Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? typeof(BaseGlobalVariables).Assembly).Location);
        public string CurrentAppVersion { get; } = (Assembly.GetEntryAssembly() ?? typeof(BaseGlobalVariables).Assembly).GetName().Version.ToString();
        public string UserAgent { get; } = "DorriVoWindows";
        public string SupportedLanguages { get; } = Constants.DefaultEnglishLangCode;
        /// <summary>
        /// Evaluated once, when the object is constructed. A missing or non-numeric setting, such
        /// as "abc", gives 20.
        /// </summary>
        public int PageSize { get; } = int.TryParse(AppConfigSettings.pageSize, out var size) ? size : 20;
        /// <summary>
        /// 1 when the system drops menus right-aligned to their item, otherwise 0.
        /// </summary>
        public int MenuPositionValue => SystemParameters.MenuDropAlignment ? 1 : 0;

        public string CurrentEnvironment { get; set; }
        public string CurrentPage { get; set; }
        public string UiCulture { get; set; } = Constants.DefaultEnglishLangCode;
        public string DeviceType { get; set; }
        public string DeviceUUid { get; set; }
        public string HashDeviceUid { get; set; }
        public string HashUserId { get; set; }
        public string IpAddress { get; set; }
        public string OSVersion { get; set; }
        /// <summary>
        /// The site of the environment in use, as the upload and network probe address it.
        /// </summary>
        public string DomainName => "https://" + AppConfigSettings.HostName;
        public string GuestName { get; set; }
        public string UserStatus { get; set; }
        public string DorriVoTune { get; set; }
        public string DorrivoId { get; set; }
        public string MeetingId { get; set; }
        public string ScheduledMeetingId { get; set; }
        public string HistoryId { get; set; }
        public string OwnerTeanantId { get; set; }
        public string JcId { get; set; }
        public string BpUserId { get; set; }
        public string CaptchaId { get; set; }
        public string CaptchaText { get; set; }
        public string AuthorizationToken { get; set; }
        public string EncryptDecryptToken { get; set; }
        public string SessoinToken { get; set; }
        public string EncSessionToken { get; set; }
        public string TaltalixCloudAccessToken { get; set; }
        public string TaltalixCloudRefreshToken { get; set; }
        /// <summary>
        /// Aliases read and write the same property as the cloud access token, so setting either
        /// name changes both. The refresh token and login flag below work the same way.
        /// </summary>
        public string JioCloudAccessToken { get => TaltalixCloudAccessToken; set => TaltalixCloudAccessToken = value; }
        public string JioCloudRefreshToken { get => TaltalixCloudRefreshToken; set => TaltalixCloudRefreshToken = value; }
        public bool IsTaltalixCloudLoggedIn { get; set; }
        public bool IsJioCloudLoggedIn { get => IsTaltalixCloudLoggedIn; set => IsTaltalixCloudLoggedIn = value; }
        public string SelectedMicrophoneId { get; set; }
        public string SelectedSpeakerId { get; set; }
        public DynamicVBProperties SelectedVBProperties { get; set; }
        public BackgroundType SelectedVBType { get; set; }
        public Dictionary<string, int> ListOfDisplayedPopupsFrequency { get; set; }
        public List<string> ListOfPopupsDisplayed { get; set; }
        public List<ulong> ExcludeWindowIDs { get; } = new List<ulong>();
        /// <summary>
        /// Changed only by SetConnectorType. Until that is first called it holds the enum's default
        /// value.
        /// </summary>
        public ConnectorType ConnectorType { get; private set; }

        /// <summary>
        /// Default levels until the user picks others.
        /// </summary>
        public int AgoraMicroPhoneVolume { get; set; } = 50;
        public int AgoraSpeakerVolume { get; set; } = 25;
        public int Volume { get; set; } = 100;
        public int MaxParticipants { get; set; }
        public uint MaxTilesPerPage { get; set; }
        /// <summary>
        /// MaxTilesPerPage stays 0 until it is set, while the whiteboard starts at 4 tiles.
        /// </summary>
        public uint WhiteBoardMaxTilesPerPage { get; set; } = 4;
        public int InitialHeight { get; set; }
        public int TotalUnreadCount { get; set; }
        public int WhatupBannerShowCount { get; set; }
        public int NoOfMeetingsAfterPopupDisplayed { get; set; }

        public bool CallIsOn { get; set; }
        public bool InComingCall { get; set; }
        public bool DirectCall { get; set; }
        public bool SharingOn { get; set; }
        public bool IsHost { get; set; }
        public bool AppExit { get; set; }
        public bool ForceLogOut { get; set; }
        public bool UserLogOut { get; set; }
        public bool FreshLogin { get; set; }
        public bool ChangePasswordFlow { get; set; }
        public bool RequirementClose { get; set; }
        public bool ShowFeedback { get; set; }
        /// <summary>
        /// Only an installed MSI can be upgraded by its updater.
        /// </summary>
        public bool ShowMSIUpdate => MsiInstalled;
        /// <summary>
        /// Backs ShowMSIUpdate above.
        /// </summary>
        public bool MsiInstalled { get; set; }
        public bool NORVITROLogin { get; set; }
        public bool SSOLogin { get; set; }
        public bool OTTLogin { get; set; }
        public bool IsApex { get; set; }
        public bool IsRememberMe { get; set; }
        public bool TourSkip { get; set; }
        public bool IsActiveSpeakerMode { get; set; }
        public bool IsAddAppStartUp { get; set; }
        public bool IsAgoraInsideCallListenersRegistered { get; set; }
        public bool IsAudioDumpChecked { get; set; }
        public bool IsAudioProcessingDisabled { get; set; }
        public bool IsBadConnectionFeatureEnabled { get; set; }
        public bool IsCoHostPopupDisplayed { get; set; }
        public bool IsComputerAudioShared { get; set; }
        /// <summary>
        /// Exclusive capture, noise reduction and turning video off start enabled; the other flags
        /// start false.
        /// </summary>
        public bool IsExclusiveAudioCaptureEnabled { get; set; } = true;
        public bool IsFullScreenPopUpOpened { get; set; }
        public bool IsHideNonVideoParticipantsSelected { get; set; }
        public bool IsMuteMicrophoneEnabled { get; set; }
        public bool IsNoiseReductionChecked { get; set; } = true;
        public bool IsShowConnectedTime { get; set; }
        public bool IsTurnOffVideoEnabled { get; set; } = true;
        public bool MaximiseCallScreen { get; set; }

        /// <summary>
        /// True while no full-screen pop-up is recorded as open.
        /// </summary>
        public bool IsFullScreenPopupNotDislayed() => !IsFullScreenPopUpOpened;

        /// <summary>
        /// In a call the room's limit applies, otherwise the account's.
        /// </summary>
        public int GetMaxParticipants() => RoomDetails != null ? RoomDetails.agoraMaxParticipants : MaxParticipants;

        /// <summary>
        /// Enterprise accounts get the larger layout.
        /// </summary>
        public uint GetMaxTilesPerPage() => NORVITROLogin ? AppConfig?.MaxEnterpriseLayoutTiles ?? 24 : AppConfig?.MaxConsumerLayoutTiles ?? 15;

        /// <summary>
        /// Only an enterprise login can show the VC list, and a missing config counts as enabled.
        /// For example, NORVITROLogin true with AppConfig null gives true.
        /// </summary>
        public bool IsShowVCList() => NORVITROLogin && (AppConfig?.IsVCEnabledForAgoraMeetings ?? true);

        /// <summary>
        /// Pubnub carries the socket events when the config enables it and the machine is in a
        /// domain.
        /// </summary>
        public bool UsePubnub() => AppConfig?.UsePubnub == true && !string.IsNullOrEmpty(CommonUtility.DomainName);

        /// <summary>
        /// Screen-share streams join under the share uid the server hands out with the room.
        /// </summary>
        public bool IsRemoteScreenShareParticipant(string id) =>
            !string.IsNullOrEmpty(id) && RoomDetails?.agoraScreenShareInfo != null && RoomDetails.agoraScreenShareInfo.agoraUid.ToString() == id;

        /// <summary>
        /// The Agora media engine runs on the Agora connector, any other on the native one.
        /// </summary>
        public void SetConnectorType(string mediaEngine)
        {
            // The old value is kept so the event can report both sides of the switch.
            var previous = ConnectorType;
            // Exact, case-sensitive comparison: any other string, null included, selects the
            // native connector.
            ConnectorType = mediaEngine == Constants.Agora ? ConnectorType.AgoraConnector : ConnectorType.native;
            // The event fires only on a real change. Calling twice with the Agora engine raises it
            // at most once.
            if (previous != ConnectorType)
            {
                ConnectorSwitchEvent?.Invoke(previous, ConnectorType);
            }
        }

        /// <summary>
        /// Adds a window to the list kept out of screen capture and returns its handle; with no
        /// window, removes the given handle.
        /// </summary>
        public ulong UpdateExcludeWindowID(Window window, ulong windowId = 0)
        {
            // The removal form: the given id is dropped and 0 is returned. With the default id of
            // 0, only an entry of 0 is removed.
            if (window == null)
            {
                ExcludeWindowIDs.Remove(windowId);
                return 0;
            }
            // EnsureHandle creates the Win32 handle if the window has not been shown yet, so the
            // window can be excluded before it first appears.
            var handle = (ulong)new System.Windows.Interop.WindowInteropHelper(window).EnsureHandle().ToInt64();
            // Goes through the overload below, so a window added twice is listed once.
            UpdateExcludeWindowID(handle, true);
            return handle;
        }

        public void UpdateExcludeWindowID(ulong windowId, bool add)
        {
            // Removing first keeps each id in the list at most once. With add false the call only
            // removes.
            ExcludeWindowIDs.Remove(windowId);
            if (add)
            {
                ExcludeWindowIDs.Add(windowId);
            }
        }

        public void ResetToken()
        {
            // Clears the static token state in DorriVoConstant as well as this object's own tokens
            // below.
            DorriVoConstant.Accesstoken = null;
            DorriVoConstant.Refreshtoken = null;
            DorriVoConstant.AccesstokenExpiry = null;
            DorriVoConstant.RefreshtokenExpiry = null;
            // Set to empty strings, not null.
            AuthorizationToken = string.Empty;
            EncryptDecryptToken = string.Empty;
            SessoinToken = string.Empty;
            // A forced sign-out ends with the tokens; left set, it refuses the next sign-in's calls.
            ForceLogOut = false;
        }

        /// <summary>
        /// Only shouldCloseDynamicWindow reaches the message, as IsClearAll. Views registered with
        /// Messenger.Default for CloseOverlayView handle the close.
        /// </summary>
        public void CloseOverlayView(bool shouldCloseDynamicWindow = false, bool skipWebViewCheck = false)
            => Messenger.Default.Send(new CloseOverlayView { IsClearAll = shouldCloseDynamicWindow });

        /// <summary>
        /// Same pattern for meeting overlays: isClearAll is passed through unchanged to the
        /// registered recipients.
        /// </summary>
        public void CloseMeetingOverlayView(bool isClearAll = false)
            => Messenger.Default.Send(new CloseMeetingOverlayView { IsClearAll = isClearAll });
    }
}
