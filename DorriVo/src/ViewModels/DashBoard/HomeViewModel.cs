/*
 * Runs the home dashboard: a live clock, the meeting list for today or a chosen day, and the
 * banners and popups around it, and routes commands and messenger messages to join, share, edit,
 * cancel or schedule meetings. Loading starts in LoadGridDetailsMethod, from the view's loaded
 * command or when the network comes back. It checks connectivity, runs the sign-in checks once per
 * login, starts the background loaders, and then queues the meeting list fetch, the config read
 * and the app-update check. Meeting data sits in the shared GlobalInstance caches
 * UpcomingMeetingDetails and DashBoardMeetingDetails: ListLoadedMethod fills them and MeetingList
 * turns them into MeetingsBindingList. A one-minute timer and refresh messages re-run that path,
 * and clearing the caches forces a server fetch. Most work is marshalled onto the WPF dispatcher
 * because System.Timers callbacks arrive on pool threads.
 */
#pragma warning disable VSTHRD100, VSTHRD110, VSTHRD111

using DorriVo.Entities;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Meetings;
using NORVITRO.Services.Interfaces;
using NORVITRO.ViewModels.Meeting;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.ModelLayer.Chat.Interfaces;
using DorriVo.ModelLayer.Shared;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Models.Ui;
using NORVITRO.Services;
using NORVITRO.Services.Models;
using NORVITRO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace NORVITRO.ViewModels.DashBoard
{
    public class HomeViewModel : BaseListingMeetingViewModel
    {
        #region Private Properties

        /// <summary>
        /// Services and models injected through the constructor. Only _versionUpdateModel is not
        /// readonly, because a ResetUpdateModel message replaces it.
        /// </summary>
        private readonly IAuthService _authService;
        private readonly IScheduleService _scheduleService;
        private readonly ITaltalixCloudService _provisioningToTaltalixCloudService;
        /// <summary>
        /// Fires every minute to re-query the dashboard. ReactToNetworkAvailability stops it while
        /// the network is down and starts it again when the network returns.
        /// </summary>
        private readonly Timer _refreshTimer;
        private readonly IRestClient _restClient;
        private readonly ITaltalixCloudLoginModel _taltalixCloudLogin;
        private readonly IGroupsModel _groupsModel;
        private readonly IJoinMeetingModel _joinMeetingModel;
        /// <summary>
        /// SubscribeVersionUpdate, AppUpdateChecks and OnUpdateCheckCompleted all read this field
        /// at call time, so after a ResetUpdateModel message they act on the new instance.
        /// </summary>
        private IVersionUpdateModel _versionUpdateModel;
        private readonly IVCModel _vCModel;
        private readonly IChatModel _chatModel;
        private readonly IServiceUtility _serviceUtility;
        private readonly IContactsModel _contactsModel;
        private readonly IFavouriteModel _favouriteModel;
        private readonly IScheduleModel _scheduleModel;
        /// <summary>
        /// Last known network state, starting as available. OnInternetNetworkAvailabilityChanged
        /// reacts only when it flips, and StartBackGroundLoader starts nothing while it is false.
        /// </summary>
        private bool _networkState = true;
        /// <summary>
        /// Static, so every instance logs under the same source tag.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(HomeViewModel) };

        #endregion

        #region Public Properties

        /// <summary>
        /// Set by LoadGridDetailsMethod once a full load gets through. While it is false,
        /// ReactToNetworkAvailability re-runs the whole load when the network returns.
        /// </summary>
        public bool HomePageLoaded { get; set; }

        /// <summary>
        /// When true, DoLoginFlowChecks restores the session (SAML or refresh token) and fetches
        /// the profile, and LoadGridDetailsMethod drops the chat and meeting caches, then clears
        /// this flag so later loads skip that work.
        /// </summary>
        public bool LoginFlow { get; set; }

        /// <summary>Run once, when the sign-in set-up below has run (the launch's meeting link).</summary>
        public Action AfterSignInSetUp { get; set; }

        /// <summary>
        /// Bound open state of the meeting options popup. CopySelectedMeetingInvitationMethod holds
        /// it open for 3000 ms to show its confirmation.
        /// </summary>
        private bool _optionsPopUpOpen = false;
        public bool OptionsPopUpOpen
        {
            get
            {
                return _optionsPopUpOpen;
            }
            set
            {
                _optionsPopUpOpen = value;
                RaisePropertyChanged(nameof(OptionsPopUpOpen));
            }
        }
        /// <summary>
        /// Flipped by ProfilePicPopUpMethod, which also pushes the new value to the Popup control
        /// passed as the command parameter.
        /// </summary>
        private bool _isProfilePicPopUpOpen = false;

        public bool IsProfilePicPopUpOpen
        {
            get => _isProfilePicPopUpOpen;
            set
            {
                _isProfilePicPopUpOpen = value;
                RaisePropertyChanged(nameof(IsProfilePicPopUpOpen));
            }
        }

        /// <summary>
        /// Once true, AppUpdateChecks skips any further version check. It is set by
        /// OnUpdateCheckCompleted when an update exists, and by ShowAppUpgrade on any
        /// AppUpdateModel message.
        /// </summary>
        private bool _isUpdateNowVisible = false;
        public bool IsUpdateNowVisible
        {
            get => _isUpdateNowVisible;
            set
            {
                _isUpdateNowVisible = value;
                RaisePropertyChanged(nameof(IsUpdateNowVisible));
            }
        }

        /// <summary>
        /// Seeded at construction, then rewritten by DisplayRunningTime only on the tick that lands
        /// in second zero of a minute.
        /// </summary>
        private string _displayTime = CommonUtility.ToLocalTime();
        public string DisplayTime
        {
            get
            {
                return _displayTime;
            }
            set
            {
                _displayTime = value;
                RaisePropertyChanged(nameof(DisplayTime));
            }
        }

        /// <summary>
        /// Same timing as DisplayTime: rewritten together with it at the start of each minute.
        /// </summary>
        private string _displayDate = CommonUtility.ToLocalLongDayDate();
        public string DisplayDate
        {
            get
            {
                return _displayDate;
            }
            set
            {
                _displayDate = value;
                RaisePropertyChanged(nameof(DisplayDate));
            }
        }

        /// <summary>
        /// Empty-state flag for today's list. UpdateDashboardMeetingDetails and MeetingList never
        /// leave it and NoScheduledMeetings both true at once.
        /// </summary>
        private bool _noUpcomingMeetings;
        public bool NoUpcomingMeetings
        {
            get
            {
                return _noUpcomingMeetings;
            }
            set
            {
                _noUpcomingMeetings = value;
                RaisePropertyChanged(nameof(NoUpcomingMeetings));
            }
        }

        /// <summary>
        /// Empty-state flag used when the dashboard shows a day other than today.
        /// </summary>
        private bool _noScheduledMeetings;
        public bool NoScheduledMeetings
        {
            get
            {
                return _noScheduledMeetings;
            }
            set
            {
                _noScheduledMeetings = value;
                RaisePropertyChanged(nameof(NoScheduledMeetings));
            }
        }

        /// <summary>
        /// Copied from GlobalInstance.UserProfile.FullName after the sign-in checks and on every
        /// ProfileNameUpdate message. It is null while no profile is loaded.
        /// </summary>
        private string _userName;
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                RaisePropertyChanged(nameof(UserName));
            }
        }

        /// <summary>
        /// Set only after ScheduleModel.CopyInvitationMethod returns without throwing.
        /// </summary>
        private bool _isSelectedMeetingInvitationCopied = false;
        public bool IsSelectedMeetingInvitationCopied
        {
            get => _isSelectedMeetingInvitationCopied;
            set
            {
                _isSelectedMeetingInvitationCopied = value;
                RaisePropertyChanged(nameof(IsSelectedMeetingInvitationCopied));
            }
        }

        // Toggle isVideo
        private bool _isVideo;
        public bool IsVideo
        {
            get => _isVideo;
            set
            {
                _isVideo = value;
                RaisePropertyChanged(nameof(IsVideo));
            }
        }

        private string _editMeetingLabel;
        public string EditMeetingLabel
        {
            get => _editMeetingLabel;
            set
            {
                _editMeetingLabel = value;
                RaisePropertyChanged(nameof(EditMeetingLabel));
            }
        }


        private string _cancelMeetingLabel;
        public string CancelMeetingLabel
        {
            get => _cancelMeetingLabel;
            set
            {
                _cancelMeetingLabel = value;
                RaisePropertyChanged(nameof(CancelMeetingLabel));
            }
        }

        /// <summary>
        /// Drives the subscribe banner. ShowNotificationsonWhatsApp decides it from the app config,
        /// the profile's feature-usage flag and WhatupBannerShowCount.
        /// </summary>
        private bool _isShowWhatupSubscribe = false;
        public bool IsShowWhatupSubscribe
        {
            get => _isShowWhatupSubscribe;
            set
            {
                _isShowWhatupSubscribe = value;
                RaisePropertyChanged(nameof(IsShowWhatupSubscribe));
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Stores the injected services, starts the one-minute refresh timer and the one-second
        /// clock timer, and registers this instance for the messenger messages that drive
        /// refreshes, joins and banners.
        /// </summary>
        [PreferredConstructor]
#pragma warning disable VSTHRD110 // Observe result of async calls
#pragma warning disable VSTHRD101 // Avoid unsupported async delegates
#pragma warning disable VSTHRD100 // Avoid async void methods
        public HomeViewModel(IAuthService authService,
                             IScheduleService scheduleService,
                             ITaltalixCloudService provisioningToTaltalixCloudService,
                             IRestClient restClient,
                             ITaltalixCloudLoginModel taltalixCloudLoginModel,
                             IProfileService profileService,
                             IScheduleModel scheduleModel,
                             IDialogService dialogService,
                             ISocketService socketService,
                             IJoinMeetingModel joinMeetingModel,
                             IGroupsModel groupsModel,
                             IVersionUpdateModel versionUpdateModel,
                             IVCModel vCModel,
                             IContactsModel contactsModel,
                             IServiceUtility serviceUtility,
                             IChatModel chatModel,
                             IFavouriteModel favouriteModel) : base(profileService, scheduleModel, dialogService, socketService, serviceUtility, joinMeetingModel)
        {
            _authService = authService;
            _scheduleService = scheduleService;
            _provisioningToTaltalixCloudService = provisioningToTaltalixCloudService;
            _restClient = restClient;
            _taltalixCloudLogin = taltalixCloudLoginModel;
            _groupsModel = groupsModel;
            _versionUpdateModel = versionUpdateModel;
            _joinMeetingModel = joinMeetingModel;
            _contactsModel = contactsModel;
            _vCModel = vCModel;
            _serviceUtility = serviceUtility;
            _chatModel = chatModel;
            _favouriteModel = favouriteModel;
            _scheduleModel = scheduleModel;

            // The interval is one minute in milliseconds, 60000. AutoReset keeps it firing until
            // ReactToNetworkAvailability stops it.
            _refreshTimer = new Timer { Interval = TimeSpan.FromMinutes(value: 1).TotalMilliseconds };
            _refreshTimer.Elapsed += new ElapsedEventHandler(RefreshTimerCallback);
            _refreshTimer.AutoReset = true;
            _refreshTimer.Start();

            // A separate one-second timer keeps the displayed date and time current, independent
            // of network state.
            SetRunningTimer();

            // Built once, with a parameter, because ProfilePicPopUpMethod receives the Popup
            // control as the command parameter.
            ProfilePicPopUpComamnd = new ModelClass(ProfilePicPopUpMethod);

            // MeetingMessage forces a full reload of both meeting lists. BindableMeetingDto and
            // JoinMeetingCalendar messages start joins that were requested from other views.
            MessengerInstance.Register<MeetingMessage>(this, RefreshMessageReceived);
            MessengerInstance.Register<BindableMeetingDto>(this, async (model) => { await JoinActiveCallMethod(model); });
            MessengerInstance.Register<JoinMeetingCalendar>(this, async (model) => { await JoinMeetingviaCalMethod(model); });
            MessengerInstance.Register<DorriVo.Entities.Ui.ProfileNameUpdate>(this, ProfileNameUpdate);
            // Any SocketConnectionState message only shows the connection-error dialog; the state
            // it carries is not read.
            MessengerInstance.Register<SocketConnectionState>(this, PubnubConnectFailed);
            MessengerInstance.Register<ResetUpdateModel>(this, ResetUpdateModel);
            MessengerInstance.Register<VoucherResponseModel>(this, async (VoucherResponseModel o) => { await VoucherDetailUpdatedAsync(o); });
            MessengerInstance.Register<NotificationsonWhatsApp>(this, ShowNotificationsonWhatsApp);
            // This instance also sends AppUpdateModel itself, from ShowUpdateMethod and
            // OnUpdateCheckCompleted, and receives its own sends here, which shows the update
            // button.
            MessengerInstance.Register<AppUpdateModel>(this, (model) => ShowAppUpgrade());

            // When the device resumes, the calendar is reset and today's list is rebuilt from the
            // cache.
            NetworkEventsObserver.PowerModeOnChanged += DateChanged_DeviceOnChanged;

            // Created empty here. MeetingList later updates this same collection in place, so the
            // view stays bound to one instance.
            MeetingsBindingList = new ObservableCollection<BindableMeetingDto>();
        }
        #endregion

        #region Commands
        /// <summary>
        /// Expression-bodied commands, so each read creates a new RelayCommand; none of them has a
        /// CanExecute check.
        /// </summary>
        public ICommand OpenScheduleMeetingComamnd => new RelayCommand(() => { OpenScheduleMeetingMethod(); });
        public ICommand OpenWebinarComamnd => new RelayCommand(() => { OpenWebinarMethod(true); });

        public ICommand OpenMeetingOptionsComamand => new RelayCommand(OpenMeetingOptionsMethod);

        /// <summary>
        /// Same target as OpenScheduleMeetingComamnd, but the MeetingsModel carries refresh set to
        /// true.
        /// </summary>
        public ICommand ListingScheduleMeetingComamnd => new RelayCommand(() => { OpenScheduleMeetingMethod(true); });

        public ICommand IsVideoComamnd => new RelayCommand(ToggleVideo);
        public ICommand ShowUpdateCommand => new RelayCommand(ShowUpdateMethod);

        public ICommand ProfilePicPopUpComamnd { get; set; }

        /// <summary>
        /// A null or empty id makes GotoMeeting fall back to the selected meeting.
        /// </summary>
        public ICommand GotoMeetingCommand => new RelayCommand<string>((string id) => { GotoMeeting(id); });

        public ICommand JoinMeetingCommand => new RelayCommand( async () => { await JoinMeetingviaCalendarMethod(); });

        public ICommand NewMeetingPreparationCommand => new RelayCommand(NewMeetingPreparationMethod);
        public ICommand JoinMeetingPreparationCommand => new RelayCommand(JoinMeetingPreparationMethod);
        public ICommand OpenSendInviteByEmailComamnd => new RelayCommand(OpenSendInviteByEmailMethod);
        public ICommand OpenSendInviteByPhoneComamnd => new RelayCommand(OpenSendInviteByPhoneMethod);
        public ICommand OpenInvitePopupComamnd => new RelayCommand(OpenInvitePopupMethod);
        public ICommand OpenMeetingPopupComamnd => new RelayCommand(OpenMeetingPopupMethod);
        /// <summary>
        /// Bound to the view's loaded event; runs the whole home load path.
        /// </summary>
        public ICommand LoadedCommand => new RelayCommand(async () => { await LoadGridDetailsMethod(); });
        public ICommand SubscribeNowCommand => new RelayCommand(() => { SubscribeNowMethod(); });

        #endregion

        #region Methods
        /// <summary>
        /// Toggles the profile popup and keeps GlobalInstance.CurrentPopup pointing at the passed
        /// control. A parameter that is not a Popup sets CurrentPopup to null, so only the bound
        /// flag flips.
        /// </summary>
        private void ProfilePicPopUpMethod(object obj)
        {
            try
            {
                var popUp = obj as Popup;
                GlobalInstance.CurrentPopup = popUp;
                IsProfilePicPopUpOpen = !IsProfilePicPopUpOpen;

                if (GlobalInstance.CurrentPopup != null)
                {
                    GlobalInstance.CurrentPopup.IsOpen = IsProfilePicPopUpOpen;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(ProfilePicPopUpMethod), ex, null, nameof(ProfilePicPopUpMethod));
            }
        }

        /// <summary>
        /// Joins the selected row: a webinar goes through IsWebinar and then brings the window to
        /// the foreground, and any other meeting opens the join screen.
        /// </summary>
        private async Task JoinMeetingviaCalendarMethod()
        {
            if (IsMeetingInProgress() || SelectedMeetingItem == null)
            {
                //Some meeting is already in progress or no meeting is selected so we ignore the JoinMeetingviaCalMethod method.
                return;
            }
            if (SelectedMeetingItem.IsWebinar)
            {
                await IsWebinar();
                ServiceUtility.BringAppToForeGround(window: null);
            }
            else
            {
                OpenJoinMeeting();
            }
        }

        private void PubnubConnectFailed(SocketConnectionState connectionState)
        {
            try
            {
                DialogService.ShowOkDialog(Resources.PubnubConnectError, Resources.DorriVoTitle);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(PubnubConnectFailed));
            }
        }

        /// <summary>
        /// Rereads the name from the global profile; the message content is ignored.
        /// </summary>
        private void ProfileNameUpdate(DorriVo.Entities.Ui.ProfileNameUpdate msg)
        {
            try
            {
                UserName = GlobalInstance.UserProfile?.FullName;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ProfileNameUpdate));
            }
        }

        /// <summary>
        /// Joins a meeting requested from the calendar. If the id is in the current list, that row
        /// becomes the selection and JoinMeeting chooses between a scheduled join and an ongoing
        /// call. Otherwise a DTO carrying only the id goes straight to JoinMeetingMethod.
        /// InProgress is cleared in finally even when the join throws.
        /// </summary>
        private async Task JoinMeetingviaCalMethod(JoinMeetingCalendar model)
        {
            try
            {
                InProgress = true;
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinLabel, GAConstants.GA_Success);
                // A null model yields false here and takes the else branch, which then builds a
                // DTO with a null id and all flags false.
                var starTingMeetingHasValue = MeetingsBindingList?.Any(x => x.Id == model?.Id) ?? false;
                if (starTingMeetingHasValue)
                {
                    SelectedMeetingItem = MeetingsBindingList?.FirstOrDefault(x => x.Id == model.Id);
                    // The turn-off flags go in as audio and video. For an ongoing call JoinMeeting
                    // inverts them, so IsTurnOffMicroPhone true reaches the call as isAudio false.
                    await this.JoinMeeting(model.IsTurnOffMicroPhone, model.IsTurnOffVideo, isOnAddTransferScreen: model.IsOnAddTransferScreen, transferCall: model.TransferCall);
                }
                else
                {
                    var bindableMeetingDto = new BindableMeetingDto() { Id = model?.Id };
                    // A row missing from the list is treated as a scheduled join: the turn-off
                    // flags pass through unchanged, as JoinMeeting does for scheduled meetings.
                    RequestNewJoinMeeting requestNewJoinMeeting = new RequestNewJoinMeeting() { selectedMeetingItem = bindableMeetingDto, audio = model?.IsTurnOffMicroPhone ?? false, video = model?.IsTurnOffVideo ?? false, isOnAddTransferScreen = model?.IsOnAddTransferScreen ?? false, transferCall = model?.TransferCall ?? false };
                    await _joinMeetingModel.JoinMeetingMethod(requestNewJoinMeeting);
                }
            }
            catch (Exception ex)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_CallJoined, GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, GAConstants.GA_StartMeeting, ex);
            }
            finally
            {
                InProgress = false;
            }
        }

        /// <summary>
        /// Routes the selected meeting. Scheduled meetings go to JoinMeetingMethod with the flags
        /// as given, and any other selection is joined as an ongoing call. With nothing selected no
        /// request is sent, but the loader still shows and then hides.
        /// </summary>
        protected async Task JoinMeeting(bool audio = false, bool video = false, bool isOnAddTransferScreen = false, bool transferCall = false)
        {
            try
            {
                LoaderVisibility = true;
                // join new meeting
                if (SelectedMeetingItem != null && SelectedMeetingItem.IsScheduled)
                {
                    RequestNewJoinMeeting requestNewJoinMeeting = new RequestNewJoinMeeting() { selectedMeetingItem = SelectedMeetingItem, audio = audio, video = video, isOnAddTransferScreen = isOnAddTransferScreen, transferCall = transferCall };
                    await _joinMeetingModel.JoinMeetingMethod(requestNewJoinMeeting);
                }
                // join onGoingCall
                else if (SelectedMeetingItem != null)
                {
                    // Outside the add/transfer screen both flags are inverted before the
                    // ongoing-call join: audio false becomes true. On that screen they pass
                    // through unchanged.
                    if (!isOnAddTransferScreen)
                    {
                        audio = !audio;
                        video = !video;
                    }
                    await JoinOnGoingCall(audio, video, isOnAddTransferScreen, transferCall);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, GAConstants.GA_StartMeeting, ex);
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Sends the ongoing-call join with source "Home" and can show two dialogs in turn. The
        /// first shows the error text when HasError is set and the text is not empty. The second
        /// shows MessageText, or a general message when that is empty, when IsShowPopUp is set. A
        /// null response shows neither.
        /// </summary>
        private async Task JoinOnGoingCall(bool audio, bool video, bool isOnAddTransferScreen, bool transferCall)
        {
            string source = "Home";
            JoinOngoingCall joinOngoingCall = new JoinOngoingCall() { selectedMeetingItem = SelectedMeetingItem, isVideo = video, source = source, isAudio = audio, isOnAddTransferScreen = isOnAddTransferScreen, transferCall = transferCall };
            var response = await _joinMeetingModel.JoinOngoingCall(joinOngoingCall);
            if (response?.HasError ?? false)
            {
                if (!string.IsNullOrEmpty(response?.ErrorMessageText))
                {
                    await DialogService.ShowOkDialog(response.ErrorMessageText, Resources.GeneralErrorMessage);
                }
            }
            if (response?.IsShowPopUp ?? false)
            {
                string textToDisplay = string.IsNullOrEmpty(response.MessageText) ? Resources.GeneralErrorMsg : response.MessageText;
                await DialogService.ShowOkDialog(textToDisplay, Resources.GeneralErrorMessage);
            }
        }

        /// <summary>
        /// Copies the speaker or attendee invitation; the last argument is true only for the
        /// attendee choice. A throwing copy is logged and returns before any confirmation. On
        /// success the options popup opens, stays open for 3000 ms, then closes.
        /// </summary>
        private async Task CopySelectedMeetingInvitationMethod(string item)
        {
            try
            {
                ScheduleModel.CopyInvitationMethod(item, SelectedMeetingItem, item?.ToString() == Constants.CopyAttendeeInvite);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(CopySelectedMeetingInvitationMethod));
                return;
            }
            IsSelectedMeetingInvitationCopied = true;
            OptionsPopUpOpen = true;
            await Task.Delay(3000);
            OptionsPopUpOpen = false;
        }

        /// <summary>
        /// The PreparationRoomModel message goes out before the StartMeeting message that carries
        /// the current selection, so the preparation room is requested first.
        /// </summary>
        private void JoinMeetingPreparationMethod()
        {
            if (IsMeetingInProgress())
            {
                //Some meeting is already in progress so we ignore the JoinMeetingPreparationMethod method.
                return;
            }
            MessengerInstance.Send(new PreparationRoomModel(false, false));
            var model = new StartMeeting { isJoinMeeting = true, SelectedMeetingItem = SelectedMeetingItem };
            MessengerInstance.Send(model);
        }

        /// <summary>
        /// Same sequence as joining, but the first PreparationRoomModel argument is true and
        /// StartMeeting is marked as a new meeting with no selection.
        /// </summary>
        private void NewMeetingPreparationMethod()
        {
            if (IsMeetingInProgress())
            {
                //Some meeting is already in progress so we ignore the NewMeetingPreparationMethod method.
                return;
            }
            MessengerInstance.Send(new PreparationRoomModel(true, false));
            var model = new StartMeeting { isNewMeeting = true };
            MessengerInstance.Send(model);
        }

        /// <summary>
        /// This instance receives its own AppUpdateModel through the registration in the
        /// constructor, so the update button becomes visible.
        /// </summary>
        private void ShowUpdateMethod()
        {
            MessengerInstance.Send(new AppUpdateModel());
        }

        /// <summary>
        /// Opens the detail view for an id, or for the selected meeting when the id is empty. A
        /// past webinar opens the configured past-events page instead and stops. Otherwise the
        /// calendar date is set to the dashboard date and a MeetingsModel asking for the detail
        /// view is posted. The webinar flag comes from the cached dashboard details, so an id
        /// missing from that cache is sent as a non-webinar.
        /// </summary>
        private void GotoMeeting(string id)
        {
            try
            {
                id = string.IsNullOrEmpty(id) ? SelectedMeetingItem?.Id : id;
                var selecteditem = MeetingsBindingList?.FirstOrDefault(x => x.Id == id);
                // Both conditions must be true; an id not in MeetingsBindingList gives null here,
                // which yields false.
                var selectItemPastEventBool = selecteditem?.IsPastMeeting == true && selecteditem?.IsWebinar == true;
                if (selectItemPastEventBool)
                {
                    System.Diagnostics.Process.Start(GlobalVariables.Instance.AppConfig.EventsUrlInfo.PastEventsUrl);
                    return;
                }

                var selectedMeeting = GlobalInstance.DashBoardMeetingDetails?.FirstOrDefault(x => x._id == id);
                //Date is set to primary calendar date
                GlobalVariables.Instance.CalendarMeetingDate = GlobalInstance.DashboardDate;
                GlobalInstance.IgnoreUpcomingMeetingId = true;
                MessengerInstance.Send(new MeetingsModel(false, false,
                                                         new MeetingDetailDto { _id = id },
                                                         true, selectedMeeting?.webinar?.enabled == true));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GotoMeeting));
            }
        }

        /// <summary>
        /// Adds or removes OnUpdateCheckCompleted on the current update model; the default argument
        /// removes it. OnUpdateCheckCompleted calls it with that default, so each subscription
        /// handles one completion.
        /// </summary>
        private void SubscribeVersionUpdate(bool subscribe = false)
        {
            try
            {
                if (_versionUpdateModel == null) return;

                if (subscribe)
                {
                    _versionUpdateModel.OnUpdateCheckCompleted += OnUpdateCheckCompleted;
                }
                else
                {
                    _versionUpdateModel.OnUpdateCheckCompleted -= OnUpdateCheckCompleted;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SubscribeVersionUpdate));
            }
        }

        /// <summary>
        /// These four handlers only post a NotificationMessageForHome with a fixed key string; the
        /// receiving side decides what to open.
        /// </summary>
        private void OpenSendInviteByEmailMethod()
        {
            MessengerInstance.Send(new NotificationMessageForHome("SendInviteByEmail"));
        }
        private void OpenSendInviteByPhoneMethod()
        {
            MessengerInstance.Send(new NotificationMessageForHome("SendInviteByPhone"));
        }
        private void OpenInvitePopupMethod()
        {
            MessengerInstance.Send(new NotificationMessageForHome("ShowInviteBannerPopup"));
        }
        private void OpenMeetingPopupMethod()
        {
            MessengerInstance.Send(new NotificationMessageForHome("ShowMeetingBannerPopup"));
        }

        /// <summary>
        /// The timer ticks every 1000 ms on a pool thread. Its only handler, DisplayRunningTime,
        /// writes the bound text just once per minute.
        /// </summary>
        private void SetRunningTimer()
        {
            var runningTimer = new Timer { Interval = 1000 };
            runningTimer.Elapsed += DisplayRunningTime;
            runningTimer.AutoReset = true;
            runningTimer.Start();
        }

        /// <summary>
        /// Acts only when the tick falls in second zero. For example, a tick at hh:mm:59 changes
        /// nothing and the next one at hh:(mm+1):00 refreshes both date and time.
        /// </summary>
        private void DisplayRunningTime(object sender, ElapsedEventArgs e = null)
        {
            if (DateTime.Now.Second == 0)
            {
                DisplayDate = CommonUtility.ToLocalLongDayDate();
                DisplayTime = CommonUtility.ToLocalTime();
            }
        }

        private void ToggleVideo()
        {
            IsVideo = !IsVideo;
        }

        /// <summary>
        /// Full home load, posted to the dispatcher. It stops early when offline, when the sign-in
        /// checks fail, or when the framework or OS check fails. After those checks it starts the
        /// background loaders and queues the list, config, add-to and update work without awaiting
        /// them. Because the async lambda is passed as an Action, awaiting this method only waits
        /// until the lambda first yields, not until the load ends.
        /// </summary>
        private async Task LoadGridDetailsMethod()
        { 
            await App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    // Both the connectivity flag and the ping must succeed. The early return
                    // happens before the loader is shown, but finally still sets LoaderVisibility
                    // to false.
                    bool ConnectedToInternet = IsConnectedToInternet(false);
                    bool IsPingSucceed = CheckingInternet.PingCheck();
                    if (!ConnectedToInternet || !IsPingSucceed)
                    {
                        Logger.Instance.Info(_entityIdentification, $"IsConnectedToInternet : {ConnectedToInternet} PingCheck : {IsPingSucceed}", isLogInRelease: true);
                        return;
                    }
                    var startTime = DateTime.Now;
                    LoaderVisibility = true;
                    Logger.Instance.Info(_entityIdentification, "Home - LoadGridDetailsMethod Started", isLogInRelease: true);

                    // False on a pending forced logout, a failed SAML exchange or a refresh token
                    // that does not validate; the page then stays not loaded.
                    bool isExecuted = await DoLoginFlowChecks();
                    //API Call failed
                    if (!isExecuted)
                    {
                        return;
                    }

                    // On a fresh login the meeting rows and cached chats are dropped, the banner
                    // decision runs before WhatupBannerShowCount is incremented, and the local
                    // file is saved with a null argument.
                    if(LoginFlow)
                    {
                        MeetingsBindingList.Clear();
                        GlobalInstance.AllChatMessagesModelList = new List<ChatThreadDto>();
                        ShowNotificationsonWhatsApp();
                        GlobalInstance.WhatupBannerShowCount++;
                        await _serviceUtility.SaveLocalFile(null);
                        // The sign-in set-up has run; later loads of the home page skip it.
                        LoginFlow = false;
                        AfterSignInSetUp?.Invoke();
                        AfterSignInSetUp = null;
                    }
                    // Runs after the login work but before any network-heavy step. A failure
                    // either asks for a framework download or shows the Windows-upgrade dialog.
                    if (!ValidateDotNetAndOSVerions())
                    {
                        return;
                    }
                    StartBackGroundLoader();

                    // ApiCalls, ReadConfig and AddToDorriVo only queue work on the dispatcher at
                    // background priority and return at once, so the timing and HomePageLoaded
                    // below do not wait for their results.
                    ApiCalls();
                    //Config Call
                    ReadConfig();
                    //AddToDorriVo API Call
                    AddToDorriVo();
                    //App upgrade checks
                    AppUpdateChecks();
                    _serviceUtility.TrackGAScreenView(GAConstants.GA_Home);
                    // The elapsed time covers only the synchronous part of the load, up to this
                    // line.
                    _serviceUtility.TrackGATiming(GAConstants.GA_Home, GAConstants.GA_OpenWindow, DateTime.Now - startTime);
                    HomePageLoaded = true;
                    Logger.Instance.Info(_entityIdentification, "Home - LoadGridDetailsMethod Completed", isLogInRelease: true);
                }
                catch (System.IO.IOException ioException)
                {
                    Logger.Instance.Error(_entityIdentification, Resources.GeneralErrorMsg, "FileAccessIssue", ioException);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, GAConstants.GA_OpenWindow, ex);
                }
                finally
                {
                    LoaderVisibility = false;
                }
            }), null);
        }

        /// <summary>
        /// Shows the subscribe banner when the feature is enabled in config and the profile is
        /// missing or has not used the notification feature, and only while WhatupBannerShowCount
        /// is below 3. The message parameter is not read.
        /// </summary>
        private void ShowNotificationsonWhatsApp(NotificationsonWhatsApp whatsApp = null)
        {
            if (GlobalInstance.AppConfig.IsWhatsAppEnabled &&
                (GlobalInstance.UserProfile == null || GlobalInstance.UserProfile.whatsappNotification?.usedWhatsappNotifFeature != true))
            {
                // Evaluates to WhatupBannerShowCount < 3. A count of 2 shows the banner and a
                // count of 3 hides it; with a count starting at zero, the first three logins show
                // it.
                IsShowWhatupSubscribe = true ? GlobalInstance.WhatupBannerShowCount < 3 : false;
            }
            else
            {
                IsShowWhatupSubscribe = false;
            }
        }

        /// <summary>
        /// Returns false after requesting a framework download when the registry check fails, or
        /// after showing the upgrade dialog on an OS version below 6.2. That dialog is not awaited.
        /// </summary>
        private bool ValidateDotNetAndOSVerions()
        {
            if(!ServiceUtility.Get462FromRegistry())
            {
                MessengerInstance.Send(new DownloadFrameworkModel());
                return false;
            }

            //Windows Versions Check
            if (CheckEnvironmentVersion())
            {
                DialogService.ShowOkDialog(Resources.strUpgradeToWindows, Resources.DorriVoTitle);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false on a pending forced logout, when the SAML step reset the session, or when
        /// the refresh token does not validate. Otherwise it returns true, including when LoginFlow
        /// is false and nothing was checked. isExecuted tells LoginFlowCheckRefreshMethod whether a
        /// profile was fetched here.
        /// </summary>
        private async Task<bool> DoLoginFlowChecks()
        {
            if (GlobalInstance.ForceLogOut) return false;

            bool isExecuted = false;
            //SSO Login - Get and Delete SAML Details
            if (LoginFlow && GlobalInstance.SSOLogin && GlobalInstance.Saml != null)
            {
                // GetSAMLDetailsAndProfile returns true only after it reset the session and sent
                // the user to pre-login, so true means stop.
                var result = await GetSAMLDetailsAndProfile();
                if (result)
                {
                    return false;
                }
                UserName = GlobalInstance.UserProfile?.FullName;
                isExecuted = true;
            }
            //NORVITRO Login
            else if (LoginFlow)
            {
                // The stored profile is read before the token is validated and passed to
                // GetUserProfile afterwards.
                var profile = _serviceUtility.ReadProfile();
                var value = await ServiceUtility.ValidateRefreshTokenAsync("HomeViewModel=>DoLoginFlowChecks", false);
                if (!value)
                {
                    return false;
                }
                await _serviceUtility.GetUserProfile(profile, true);
                isExecuted = true;
            }
            await LoginFlowCheckRefreshMethod(isExecuted);
            return true;
        }

        /// <summary>
        /// Runs after every passing check. A profile fetched here triggers a picture refresh and
        /// republishes the presence state. A pending RefreshUserInMeeting flag is cleared before
        /// its notification is sent, so that notification goes out once. Voucher details load when
        /// the voucher banner is enabled.
        /// </summary>
        private async Task LoginFlowCheckRefreshMethod(bool isExecuted)
        {
            if (isExecuted)
            {
                MessengerInstance.Send(new ProfileUpdate { PicRefreshRequired = true });
                await SocketService.SetPresenceState(GlobalInstance.UserStatus, false);
            }
            if (GlobalInstance.RefreshUserInMeeting)
            {
                GlobalInstance.RefreshUserInMeeting = false;
                MessengerInstance.Send(new LoggedInuserRefreshNotification());
            }
            if (GlobalInstance.AppConfig.IsVoucherBannerEnable)
            {
                await GetVoucherDetailsAsync();
            }
        }

        private bool CheckEnvironmentVersion()
        {
            // Unmanifested, Windows 8 and later all report 6.2, so only Windows 7 and older
            // can be told apart.
            return Environment.OSVersion.Version < new Version(6, 2);
        }

        /// <summary>
        /// Queued at background priority. It starts the meeting list load and, when no
        /// authorization token exists yet, the cloud user provisioning, then awaits both inside the
        /// queued action. With a token present, provisioning is replaced by an already completed
        /// task.
        /// </summary>
        private void ApiCalls()
        {
            var apiCalls = App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                            new Action(async () =>
                            {
                                //Fetching List items
                                var listLoadedMethod = ListLoadedMethod();
                                var provisioningToTaltalixCloud = string.IsNullOrEmpty(GlobalVariables.Instance.AuthorizationToken) ? UserProvising() : Task.FromResult(true);
                                await Task.WhenAll(listLoadedMethod, provisioningToTaltalixCloud);
                            }));
        }

        /// <summary>
        /// Fetches the app config only when none is cached. Because the fetch is queued, code that
        /// runs right after this call still sees the old value.
        /// </summary>
        private void ReadConfig()
        {
            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(async () =>
            {
                if (GlobalInstance.AppConfig == null)
                {
                    await _serviceUtility.GetAppConfig();
                }
            }));
        }

        /// <summary>
        /// Posts a MeetingsModel with the last flag set only when the config exists, the feature is
        /// enabled and the link constant is not empty.
        /// </summary>
        private void AddToDorriVo()
        {
            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (GlobalInstance.AppConfig != null && GlobalInstance.AppConfig.AddToDorriVoEnabled && !string.IsNullOrEmpty(DorriVoConstant.AddToDorrivoLink))
                {
                    MessengerInstance.Send(new MeetingsModel(false, false, null, false, false, true));
                }
            }));
        }

        /// <summary>
        /// Skipped once the update button is visible. The handler is subscribed before VersionCheck
        /// runs, so a check that completes during the call still reaches OnUpdateCheckCompleted.
        /// </summary>
        private void AppUpdateChecks()
        {
            if (IsUpdateNowVisible) return;
            //subscribe for App version update
            SubscribeVersionUpdate(true);
            _versionUpdateModel.VersionCheck();
        }

        /// <summary>
        /// Unsubscribes first, then continues on the dispatcher. This runs only for MSI installs: a
        /// found update shows the button and sends AppUpdateModel, and with no update the
        /// what's-new content may be shown.
        /// </summary>
        private void OnUpdateCheckCompleted()
        {
            SubscribeVersionUpdate();
            App.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (!GlobalInstance.MsiInstalled) return;

                    if (_versionUpdateModel.UpdateAvailable)
                    {
                        IsUpdateNowVisible = true;
                        MessengerInstance.Send(new AppUpdateModel());
                        Logger.Instance.Info(_entityIdentification, "New version found - upgrade popup message sent", isLogInRelease: true);
                    }
                    else
                    {
                        DisplayWhatsNewContent();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(OnUpdateCheckCompleted));
                }
            }));
        }

        /// <summary>
        /// When eligible, it records the current version as the one seen and saves it locally
        /// before checking the feature flag. The content is therefore offered at most once per
        /// version, and a disabled feature still marks the version as seen.
        /// </summary>
        private void DisplayWhatsNewContent()
        {
            if (CheckEligibility())
            {
                Logger.Instance.Info(_entityIdentification, "What's new window to be displayed", isLogInRelease: true);

                DorriVoConstant.Vesrion = GlobalInstance.CurrentAppVersion;
                _serviceUtility.SaveLocalFile();

                if (GlobalInstance.AppConfig?.isWhatsNewFeatureEnabled ?? false)
                {
                    MessengerInstance.Send(new WhatsNewDto());
                }
            }
        }

        /// <summary>
        /// Eligible only with no call running, a main window that exists, is not minimized and is
        /// active, and a seen version that differs from the current one.
        /// </summary>
        private bool CheckEligibility()
        {
            var mainWindow = App.Current?.MainWindow;
            if (mainWindow == null) return false;

            return !GlobalInstance.CallIsOn &&
                   mainWindow.WindowState != WindowState.Minimized &&
                   mainWindow.IsActive &&
                   !string.Equals(DorriVoConstant.Vesrion, GlobalInstance.CurrentAppVersion);
        }

        /// <summary>
        /// Exchanges the stored SAML id and token for an access token. Status 429 shows a yes/no
        /// dialog built from the parsed error: yes switches sign-in with the returned token, no
        /// goes to pre-login. Status 200 stores the login details, and both of these paths then
        /// load the profile and return false. Any other status or a null response resets values,
        /// goes to pre-login and returns true. Exceptions are logged and return false.
        /// </summary>
        private async Task<bool> GetSAMLDetailsAndProfile()
        {
            try
            {
                // The id and token both come from GlobalInstance.Saml, which DoLoginFlowChecks
                // checked for null before calling.
                string url = Constants.BaseEndPoint + $"session/{GlobalInstance.Saml._id}/accesstoken" + $"?token={GlobalInstance.Saml.token}";
                var requestMessage = new HttpRequestMessage
                {
                    Method = HttpMethod.Get,
                    RequestUri = new Uri(url)
                };
                requestMessage.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                var sessionResponse = await _restClient.SendAsync(requestMessage);
                if (sessionResponse?.StatusCode == (HttpStatusCode)429)
                {
                    var sessionResponseContent = await sessionResponse.Content.ReadAsStringAsync();
                    var objerrorresponse = CommonUtility.ParseError(sessionResponseContent);

                    var result = await DialogService.ShowDialogYesNo(objerrorresponse.errors, Resources.LoginHeaderLabel, Resources.strCancelLabel, Resources.StrSignhere);
                    if (result == DialogResult.Yes)
                    {
                        await _authService.Switch(objerrorresponse.token, GAConstants.GA_Sign, GAConstants.GA_CompanyDomain);
                    }
                    else
                    {
                        MessengerInstance.Send(new PreLoginModel());
                    }
                }
                else if (sessionResponse != null && sessionResponse.StatusCode == HttpStatusCode.OK)
                {
                    var sessionResponseContent = await sessionResponse.Content.ReadAsStringAsync();
                    ServiceUtility.FetchLoginDetails(sessionResponseContent);
                }
                else
                {
                    await _serviceUtility.ResetValues();
                    MessengerInstance.Send(new PreLoginModel());
                    return true;
                }
                await _serviceUtility.GetUserProfile(null);
                UserName = GlobalInstance.UserProfile?.FullName;
                return false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetSAMLDetailsAndProfile));
                return false;
            }
            finally
            {
                // Cleared on every path, so a later load does not repeat the SAML exchange:
                // DoLoginFlowChecks requires Saml to be non-null.
                GlobalInstance.Saml = null;
            }
        }

        /// <summary>
        /// Starts six background loaders, but only while the network is up. Each one starts only
        /// when its global cache is empty, so repeated home loads do not fetch everything again.
        /// </summary>
        private void StartBackGroundLoader()
        {
            try
            {
                if (!_networkState) return;
                LoadGroupsInBackground();
                LoadChatsInBackground();
                LoadVCsInBackground();
                LoadDirectoryInBackground();
                LoadContactsInBackground();
                LoadFavouriteInBackground();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(StartBackGroundLoader), ex, null, nameof(StartBackGroundLoader));
            }
        }

        /// <summary>
        /// Null or zero phone contacts count as not loaded.
        /// </summary>
        private void LoadContactsInBackground()
        {
            if (GlobalInstance.AllPhoneContactList == null || GlobalInstance.AllPhoneContactList.Count == 0)
            {
                _contactsModel.LoadContactsInBackground();
                Logger.Instance.Info(_entityIdentification, "Phone contacts load initiated");
            }
        }

        /// <summary>
        /// Only NORVITROLogin sessions load the directory, and only when the user node cache is
        /// null or empty.
        /// </summary>
        private void LoadDirectoryInBackground()
        {
            if (GlobalInstance.NORVITROLogin)
            {
                if (GlobalInstance.AllUserNodeList == null || GlobalInstance.AllUserNodeList.Count == 0)
                {
                    _contactsModel.LoadDirectoryInBackground();
                    Logger.Instance.Info(_entityIdentification, "UserNode List load initiated");
                }
            }
        }

        private void LoadVCsInBackground()
        {
            if (GlobalInstance.AllVCsList == null || GlobalInstance.AllVCsList.Count == 0)
            {
                _vCModel.LoadVCsInBackground();
                Logger.Instance.Info(_entityIdentification, "VC load initiated");
            }
        }

        private void LoadChatsInBackground()
        {
            if (GlobalInstance.AllChatMessagesModelList == null || GlobalInstance.AllChatMessagesModelList.Count == 0)
            {
                _chatModel.LoadChatsInBackground();
                Logger.Instance.Info(_entityIdentification, "Chats load initiated");
            }
        }

        private void LoadGroupsInBackground()
        {
            if (GlobalInstance.AllUsersGroupModelList == null || GlobalInstance.AllUsersGroupModelList.Count == 0)
            {
                _groupsModel.LoadGroupsInBackground();
                Logger.Instance.Info(_entityIdentification, "groups load initiated");
            }
        }

        /// <summary>
        /// Timer callback, marshalled from a pool thread to the dispatcher. It refreshes quietly
        /// (no loader, isRefresh true) only with an access token and a non-empty dashboard cache,
        /// so a day with no meetings is not re-queried by the timer.
        /// </summary>
        private void RefreshTimerCallback(object sender, ElapsedEventArgs e = null)
        {
            App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    if (!string.IsNullOrEmpty(DorriVoConstant.Accesstoken) && GlobalInstance.DashBoardMeetingDetails != null && GlobalInstance.DashBoardMeetingDetails.Any())
                    {
                        await ListLoadedMethod(loader: false, true);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogError(_entityIdentification, $"{nameof(HomeViewModel)} {nameof(RefreshTimerCallback)} : {ex}");
                }
            }), null);
        }

        /// <summary>
        /// Tracks the analytics event, then posts a MeetingsModel that opens scheduling. The
        /// refresh flag is passed through.
        /// </summary>
        private void OpenScheduleMeetingMethod(bool refresh = false)
        {
            _serviceUtility.TrackGAEvent(GAConstants.GA_Home, GAConstants.GA_Schedule);
            MessengerInstance.Send(new MeetingsModel(refresh, false, null, true, false, false, 0, true));
        }
        private void OpenWebinarMethod(bool refresh = false)
        {
            MessengerInstance.Send(new MeetingsModel(refresh, false, null, true, true));
        }
        
        /// <summary>
        /// Offers a choice between a meeting and a webinar when webinar creation is allowed;
        /// otherwise it goes straight to scheduling. A null GlobalVariables.Instance counts as not
        /// allowed.
        /// </summary>
        private void OpenMeetingOptionsMethod()
        {
            if (GlobalVariables.Instance?.CreateWebinar() ?? false)
            {
                MessengerInstance.Send(new NotificationMessageForHome("OpenMeetingOptionsSelectionView"));
            }
            else
            {
                OpenScheduleMeetingMethod();
            }
        }

        /// <summary>
        /// Fills the dashboard for GlobalInstance.DashboardDate, or for today when that is empty,
        /// both as yyyy-MM-dd. It first makes sure the upcoming cache is filled, then fetches or
        /// reuses the dashboard cache, rebuilds MeetingsBindingList on the dispatcher and posts a
        /// scroll refresh for the date. Being offline, a forced logout or a missing token returns
        /// early, and on a refresh that early return also starts an internet check. The loader is
        /// hidden in finally.
        /// </summary>
        public async Task ListLoadedMethod(bool loader = true, bool isRefresh = false)
        {
            try
            {
                bool ConnectedToInternet = IsConnectedToInternet();
                bool IsAccessTokenNull = string.IsNullOrEmpty(DorriVoConstant.Accesstoken);
                if(!ConnectedToInternet || GlobalInstance.ForceLogOut || IsAccessTokenNull)
                {
                    Logger.Instance.Info(_entityIdentification, $"IsConnectedToInternet : {ConnectedToInternet} ForceLogOut : {GlobalInstance.ForceLogOut} AccesstokenNull : {IsAccessTokenNull}", isLogInRelease: true);
                    Logger.Instance.Info(_entityIdentification, "No Ineternet Hence Returned", isLogInRelease: true);
                    if (isRefresh)
                    {
                        CheckingInternet.CheckForInternetConnection(true, false);
                    }
                    return;
                }

                await GetUpcomingMeetingDetails();

                var date = string.IsNullOrEmpty(GlobalInstance.DashboardDate) ? DateTime.Now.ToString("yyyy-MM-dd") : GlobalInstance.DashboardDate;
                // True only when the shown date is today, compared as yyyy-MM-dd strings in local
                // time.
                ViewTodayPastMeetings = string.Equals(date, DateTime.Now.ToString("yyyy-MM-dd"));
                // The server is queried only when there is no cached dashboard data or on a refresh
                // (timed, or a day picked on the calendar). Otherwise the cached list is rebound.
                if ((GlobalInstance.DashBoardMeetingDetails == null || !GlobalInstance.DashBoardMeetingDetails.Any()) || isRefresh)
                {
                    await _scheduleModel.GetDashboardMeetingsAsync(date);
                }
                UpdateDashboardMeetingDetails(date);
                MessengerInstance.Send(new RefreshMeetingScroll() { date = date });
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(ListLoadedMethod), ex, null, nameof(ListLoadedMethod));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Loads upcoming events only when the cache is null or empty, keeping those whose end time
        /// is not before the start of today in UTC. An empty server list stores an empty list,
        /// which is fetched again on the next call, and a null result leaves the cache unchanged.
        /// </summary>
        private async Task GetUpcomingMeetingDetails()
        {
            if (GlobalInstance.UpcomingMeetingDetails == null || !GlobalInstance.UpcomingMeetingDetails.Any())
            {
                var result = await _scheduleService.LoadUpcomingEvents();
                if (result == null) return;
                GlobalInstance.UpcomingMeetingDetails =
                    (result.meetingDetails.Count > 0) ? result.meetingDetails.Where(x => x.endTime >= DateTime.UtcNow.Date).ToList() : new List<MeetingDetailDto>();
            }
        }

        /// <summary>
        /// Runs synchronously on the dispatcher. With cached dashboard rows it rebuilds the list;
        /// otherwise it clears the list and sets exactly one empty-state flag, NoUpcomingMeetings
        /// for today or NoScheduledMeetings for another day.
        /// </summary>
        private void UpdateDashboardMeetingDetails(string date)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (GlobalInstance.DashBoardMeetingDetails?.Any() == true)
                    {
                        MeetingList(date);
                    }
                    else
                    {
                        MeetingsBindingList?.Clear();
                        NoUpcomingMeetings = string.Equals(date, DateTime.Now.ToString("yyyy-MM-dd"));
                        NoScheduledMeetings = !string.Equals(date, DateTime.Now.ToString("yyyy-MM-dd"));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, nameof(UpdateDashboardMeetingDetails), ex, nameof(UpdateDashboardMeetingDetails));
                }
            }));
        }

        /// <summary>
        /// Builds the display list from the dashboard cache in two parts, ended meetings first and
        /// then current or later ones, and merges the result into MeetingsBindingList.
        /// </summary>
        private void MeetingList(string date)
        {
            try
            {
                // Ended part: end time at or before now in UTC and not active. A meeting that
                // ended an hour ago and is inactive lands here.
                ObservableCollection<BindableMeetingDto> upcomingMeetings = _joinMeetingModel.PrepareMeetingList(GlobalInstance.DashBoardMeetingDetails?.Where(x => x?.endTime <= DateTime.UtcNow && x?.isActive == false).ToList(), true, false);
                // Current part: end time at or after now in UTC, or a "call" whose start and end
                // give the same long time string.
                ObservableCollection<BindableMeetingDto> todaysMeetings = _joinMeetingModel.PrepareMeetingList(GlobalInstance.DashBoardMeetingDetails?.Where(x => (x?.endTime >= DateTime.UtcNow) || (x?.type == "call" && x.startTime.ToLongTimeString() == x.endTime.ToLongTimeString())).ToList(), true, false);
                upcomingMeetings.AddRange(todaysMeetings);
                // Merges into the existing bound collection instead of replacing it, so the view
                // keeps its binding.
                ManipulateMeetingsBindingList(MeetingsBindingList, new List<BindableMeetingDto>(upcomingMeetings));
                // An empty list shows one text: "no upcoming" for today, "no scheduled" for another
                // day.
                NoScheduledMeetings = !(MeetingsBindingList?.Any() ?? false);
                NoUpcomingMeetings = !(MeetingsBindingList?.Any() ?? false);

                if (string.Equals(date, DateTime.Now.ToString("yyyy-MM-dd")))
                {
                    NoScheduledMeetings = false;
                }
                else
                {
                    NoUpcomingMeetings = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, nameof(MeetingList), ex, nameof(MeetingList));
            }

        }

        public ICommand ShareMeetingCommand => new RelayCommand(async () => { await ShareMeetingMethod(); });

        /// <summary>
        /// Fetches the selected meeting's details from the server and posts a ShowMeetingModel with
        /// the topic, formatted id, PIN and link, plus the start date as dd/MM and the time taken
        /// from the selected row. A null response posts nothing.
        /// </summary>
        protected async Task ShareMeetingMethod()
        {
            try
            {
                var response = await _scheduleService.GetMeetingDetails(SelectedMeetingItem?.Id);
                if (response != null)
                {
                    ShowMeetingModel showMeetingModel = new ShowMeetingModel { header = Resources.ShareMeetingDetails, topic = response.topic, dorrivoId = ServiceUtility.NewGetFormattedMeetingId(response.dorrivoId), roomPIN = response.pin, url = response.url, isPMI = false, SelectedMeetingItem = SelectedMeetingItem };
                    showMeetingModel.startDate = SelectedMeetingItem?.StartDateTime.ToString("dd/MM");
                    showMeetingModel.time = SelectedMeetingItem.Time;
                    MessengerInstance.Send(showMeetingModel);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ShareMeetingMethod));
            }
        }

        /// <summary>
        /// Joins an ongoing call for a meeting sent through the messenger. The model becomes the
        /// selection and its turn-off flags go into isVideo and isAudio without the inversion
        /// JoinMeeting applies. An IsShowPopUp response shows the general error text, not the
        /// response's own message.
        /// </summary>
        private async Task JoinActiveCallMethod(BindableMeetingDto model)
        {
            LoaderVisibility = true;
            try
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinLabel, GAConstants.GA_Success);
                SelectedMeetingItem = model;
                string source = "JoinMeeting";
                JoinOngoingCall joinOngoingCall = new JoinOngoingCall() { selectedMeetingItem = SelectedMeetingItem, isVideo = model.IsTurnOffVideo, source = source, isAudio = model.IsTurnOffMicroPhone, isOnAddTransferScreen = model.IsOnAddTransferScreen, transferCall = model.TransferCall };
                var response = await _joinMeetingModel.JoinOngoingCall(joinOngoingCall);
                if (response != null && response.HasError)
                {
                    if (!string.IsNullOrEmpty(response.ErrorMessageText))
                    {
                        await DialogService.ShowOkDialog(response.ErrorMessageText, Resources.GeneralErrorMessage);
                    }
                }
                if (response != null && response.IsShowPopUp)
                {
                    await DialogService.ShowOkDialog(Resources.GeneralErrorMsg, Resources.GeneralErrorMessage);
                }
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_RecentMeetingJoined, GAConstants.GA_Success);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(JoinActiveCallMethod), ex, null, nameof(JoinActiveCallMethod));
                _serviceUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_CallJoined, GAConstants.GA_Failure);
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_RecentMeetingJoined, GAConstants.GA_Failure);
                CommonUtility.TrackError(ex);
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Clears both meeting caches so that the next load goes to the server, reloads this list
        /// and then the listing view's list; it is skipped when no profile is loaded.
        /// Dispatcher.Invoke gets an async lambda, so it returns once the lambda first awaits.
        /// </summary>
        private void RefreshMessageReceived(MeetingMessage model)
        {
            if (App.Current == null)
                return;
            App.Current.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    if (GlobalInstance.UserProfile != null)
                    {
                        GlobalInstance.UpcomingMeetingDetails = null;
                        GlobalInstance.DashBoardMeetingDetails = null;
                        await ListLoadedMethod();
                        var view = ViewModelLocator.GetView<ListingMeetingsViewModel>();
                        var listingViewModel = view.DataContext as ListingMeetingsViewModel;
                        await listingViewModel.MettingsLoadMethod();
                        Logger.Instance.Info(_entityIdentification, "Refresh meeting list received", isLogInRelease: true);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "RefreshMessageReceived", ex, null, nameof(RefreshMessageReceived));
                }
            }));
        }

        /// <summary>
        /// Reacts only to a change of state, so repeated notices of the same availability do
        /// nothing beyond the base handling.
        /// </summary>
        public override void OnInternetNetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            base.OnInternetNetworkAvailabilityChanged(networkAvailability);
            if (_networkState != networkAvailability.IsAvailable)
            {
                _networkState = networkAvailability.IsAvailable;
                ReactToNetworkAvailability();
            }
        }

        /// <summary>
        /// Online: the refresh timer resumes and, if the home page never finished loading, the full
        /// load runs again. Offline: the timer stops, and the clock timer keeps running.
        /// </summary>
        private void ReactToNetworkAvailability()
        {
            App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                if (_networkState)
                {
                    _refreshTimer.Start();
                    if (!HomePageLoaded)
                    {
                        await LoadGridDetailsMethod();
                    }
                    Logger.Instance.Info(_entityIdentification, "Timers resumed after internet availability", isLogInRelease: true);
                }
                else
                {
                    _refreshTimer.Stop();
                    Logger.Instance.Info(_entityIdentification, "Timers stopped due to no internet", isLogInRelease: true);
                }
            }), null);
        }

        /// <summary>
        /// Provisions the user on the cloud service when file attachments are enabled for both the
        /// app and the tenant. Stored jcData in the profile is copied to the globals. Without it
        /// the service is called, and a failed call stops before the cloud login. Any exception is
        /// logged and its message is shown in a dialog.
        /// </summary>
        private async Task UserProvising()
        {
            try
            {
                if (!GlobalInstance.AppConfig.isfileAttachmentEnabled || GlobalInstance.UserProfile == null || GlobalInstance.UserProfile?.isfileAttachmentEnabledForTenant == false)
                {
                    return;
                }
                GlobalInstance.UserProfile.isDomainSystem = CommonUtility.IsDomain;
                if (GlobalInstance.UserProfile?.jcData == null)
                {
                    var userProvisioning = await GetUserProvisioningValue();
                    if (!userProvisioning)
                    {
                        return;
                    }
                }
                else
                {
                    if (GlobalInstance.UserProfile?.jcData != null)
                    {
                        BindProvisionDataFromUserProfile();
                    }
                }
                await _taltalixCloudLogin.TaltalixCloudLoging();
                    
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(ListLoadedMethod), ex, null, nameof(UserProvising));
                await DialogService.ShowOkDialog(ex.Message, Resources.GeneralErrorMessage);
            }          
        }

        /// <summary>
        /// Copies jcId, jcKey and bpUserId from the profile's jcData into GlobalVariables for the
        /// cloud login that follows.
        /// </summary>
        private void BindProvisionDataFromUserProfile()
        {
            GlobalVariables.Instance.JcId = GlobalInstance.UserProfile.jcData.jcId;
            GlobalVariables.Instance.JcKey = GlobalInstance.UserProfile.jcData.jcKey;
            GlobalVariables.Instance.BpUserId = GlobalInstance.UserProfile.jcData.bpUserId;
        }

        /// <summary>
        /// Calls the provisioning service and copies the same three values from its data. A null or
        /// error result is logged and returns false, leaving the globals unchanged.
        /// </summary>
        private async Task<bool> GetUserProvisioningValue()
        {
            var result = await _provisioningToTaltalixCloudService.UserProvisioning(Resources.strTaltalixCloudUserProvising, Resources.strTaltalixCloudProvision);
            if (result == null || result.HasError)
            {
                Logger.Instance.LogError(_entityIdentification, $"Not able to provision the user at cloud server :{result?.Message}", nameof(GetUserProvisioningValue));
                return false;
            }
            GlobalVariables.Instance.JcId = result.Data.jcId;
            GlobalVariables.Instance.JcKey = result.Data.jcKey;
            GlobalVariables.Instance.BpUserId = result.Data.bpUserId;
            return true;
        }

        /// <summary>
        /// Ignored unless the voucher banner is enabled in config; otherwise voucher details are
        /// reprocessed on the dispatcher with the received response.
        /// </summary>
        private async Task VoucherDetailUpdatedAsync(VoucherResponseModel voucherResponse)
        {
            if (!GlobalInstance.AppConfig.IsVoucherBannerEnable) return;
            await App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await GetVoucherDetailsAsync(voucherResponse);
            }));
        }

        /// <summary>
        /// Shows the voucher window when validation passes. If the profile still has the sign-up
        /// congratulation pending, the flag is cleared on the server first and then locally, so it
        /// is shown once.
        /// </summary>
        private async Task GetVoucherDetailsAsync(VoucherResponseModel voucherResponse = null)
        {
            if (await VoucherResponseValidationAsync(voucherResponse))
            {
                MessengerInstance.Send(new NotificationMessageForHome("VoucherWindowDetail"));
                if (GlobalInstance.UserProfile?.voucherMetaData?.showSignUpVoucherCongrats ?? false)
                {
                    await ProfileService.UpdateShowVoucherCongrts(false);
                    GlobalInstance.UserProfile.voucherMetaData.showSignUpVoucherCongrats = false;
                }
            }

        }

        /// <summary>
        /// Passes when a response is given or voucher details are already cached. Otherwise it
        /// fetches them and fails only when the fetch errors and either no congratulation is
        /// pending or the status is 400. For example, a 500 error with the congratulation pending
        /// still passes, and so does a null result.
        /// </summary>
        private async Task<bool> VoucherResponseValidationAsync(VoucherResponseModel voucherResponse)
        {
            if (voucherResponse == null)
            {
                if (GlobalInstance?.VoucherDetails == null)
                {
                    var result = await ProfileService.GetVoucherDetails();
                    if (result != null && result.HasError && ((GlobalInstance.UserProfile.voucherMetaData?.showSignUpVoucherCongrats ?? false) == false || result.StatusCode == HttpStatusCode.BadRequest))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Later update checks subscribe on this new model.
        /// </summary>
        private void ResetUpdateModel(ResetUpdateModel resetUpdateModel)
        {
            _versionUpdateModel = resetUpdateModel.VersionUpdateModel;
        }

        /// <summary>
        /// Asks the messenger to open the subscription page of settings.
        /// </summary>
        private void SubscribeNowMethod()
        {
            try
            {
                MessengerInstance.Send(new OpenSettingsPage(GAConstants.GA_PrepScreen, (int)SettingsPages.Subscription, true));
                Logger.Instance.Info(_entityIdentification, "CloseSettingsMethod", isLogInRelease: true);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), nameof(SubscribeNowMethod));
            }
        }

        /// <summary>
        /// Handler for every AppUpdateModel message. It sets the flag synchronously on the UI
        /// thread, which also makes AppUpdateChecks skip later checks.
        /// </summary>
        private void ShowAppUpgrade()
        {
            App.Current?.Dispatcher.Invoke(new Action(() => 
            {
                IsUpdateNowVisible = true;
            }));
        }
        #endregion

#pragma warning restore VSTHRD110 // Observe result of async calls
#pragma warning restore VSTHRD101 // Avoid unsupported async delegates
#pragma warning restore VSTHRD100 // Avoid async void methods
        /// <summary>
        /// Handles share, edit and details. Every other name goes to OtherContextMenuMethod, and
        /// unknown names do nothing.
        /// </summary>
        public override async Task ContextMenuMethod(string name)
        {
            //string parameter can be passed in to resuse the same method across various context menu items.
            switch (name)
            {
                case "ShareInvitation":
                    await ShareMeetingMethod(); break;
                case "EditMeeting":
                // Meetings and events share one edit path.
                case "EditEvent":
                    EditMeetingMethod(); break;
                case "ViewMeetingDetails":
                    GotoMeeting(SelectedMeetingItem?.Id); break;
                default:
                    await OtherContextMenuMethod(name);
                    break;
            }
        }
        /// <summary>
        /// Delete and cancel-event both cancel against the current list; decline and the two
        /// invite-copy names have their own handlers.
        /// </summary>
        private async Task OtherContextMenuMethod(string name)
        {
            switch (name)
            {
                case "DeleteMeeting":
                case "CancelEvent":
                    await CancelMeeting(MeetingsBindingList); break;
                case "DeclineMeeting":
                    await DeclineMeeting(); break;
                case "CopySpeakerInvite":
                case "CopyAttendeeInvite":
                    await CopySelectedMeetingInvitationMethod(name);
                    break;
            }
        }

        /// <summary>
        /// Acts only on a resume: the calendar is reset, today's list is rebuilt from the cache
        /// without a server call, and a HomeModel is posted.
        /// </summary>
        private void DateChanged_DeviceOnChanged(bool resume)
        {
            if (resume)
            {
                MessengerInstance.Send(new NotificationMessageForHome("ResetCalendar"));
                UpdateDashboardMeetingDetails(DateTime.Now.ToString("yyyy-MM-dd"));
                MessengerInstance.Send(new HomeModel());
            }
        }

        /// <summary>
        /// Unlike the other loaders, an empty but non-null favourites list counts as loaded.
        /// </summary>
        private void LoadFavouriteInBackground()
        {
            if (GlobalInstance.AllFavouriteList == null)
            {
                _favouriteModel.LoadFavouriteInBackground();
                Logger.Instance.Info(_entityIdentification, "favorites load initiated");
            }
        }
    }
}
#pragma warning restore VSTHRD100, VSTHRD110, VSTHRD111
