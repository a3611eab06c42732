/*
 * Loads the meetings for the calendar's selected day and lists them, ended meetings first and then
 * current and future ones, and keeps one of them selected. Fetched data is cached in
 * GlobalInstance as UpcomingMeetingDetails and CalendarDashBoardMeetingDetails. A load reuses
 * these caches unless a caller clears them first or passes isRefresh. Loads start from
 * ListLoadedCommand, the refresh and today commands, MeetingMessage messages, a one-minute timer
 * and power resume. Each load path ends by rebuilding MeetingsBindingList through
 * OrderMeetingEntries and then choosing a selection. The same class runs the actions on the
 * selected meeting and participant: viewing a profile, removing a participant, changing co-hosts,
 * favourites, sharing, recordings and the ICS download. It does these through the schedule and
 * favourite models and the messenger.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Meetings;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using NORVITRO.Utilities;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RichTextBoxUI;
using Clipboard = System.Windows.Clipboard;
using ResourceConstants = DorriVo.Common.ResourceConstants;

namespace NORVITRO.ViewModels.Meeting
{
    public class ListingMeetingsViewModel : BaseListingMeetingViewModel
    {
        /// <summary>
        /// Passed as the source of the log entries this class writes.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
            { EntityName = nameof(ListingMeetingsViewModel) };
        /// <summary>
        /// Protected, so derived view models share it. Here it fetches the dashboard meetings, the
        /// upcoming events and the details of a single meeting.
        /// </summary>
        protected IScheduleService _scheduleService;
        private readonly IJoinMeetingModel _joinMeetingModel;
        private readonly IServiceUtility _serviceUtility;
        private readonly IScheduleModel _scheduleModel;
        private readonly IFavouriteModel _favouriteModel;
        private readonly ISocketService _socketService;
        /// <summary>
        /// Raises Elapsed every minute on a thread-pool thread, so TimerCallback moves its work
        /// onto the UI dispatcher. The constructor starts it, and
        /// OnInternetNetworkAvailabilityChanged stops and restarts it.
        /// </summary>
        private readonly System.Timers.Timer _refreshTimer;
        public bool RTCCheck { get; set; }
        /// <summary>
        /// Set by the caller before the list loads. LoadGridDetailsMethod keeps it only when the
        /// app configuration enables the feature, and while it is set the normal load is replaced
        /// by AddtoDorriVo.
        /// </summary>
        public bool AddToDorriVo { get; set; }
        /// <summary>
        /// When true, LoadGridDetailsMethod keeps the calendar date already stored instead of
        /// resetting it to today.
        /// </summary>
        public bool GoToMeeting { get; set; }
        private bool _isAddToDorriVoEnabled;
        public bool IsAddToDorriVoEnabled
        {
            get => _isAddToDorriVoEnabled;
            set
            {
                _isAddToDorriVoEnabled = value;
                RaisePropertyChanged(nameof(IsAddToDorriVoEnabled));
            }
        }
        private bool _isMeetingOptionsOpen;
        public bool IsMeetingOptionsOpen
        {
            get => _isMeetingOptionsOpen;
            set
            {
                _isMeetingOptionsOpen = value;
                RaisePropertyChanged(nameof(IsMeetingOptionsOpen));
            }
        }

        private bool isSelectedMeetingDetailsVisible;

        public bool IsSelectedMeetingDetailsVisible
        {
            get => isSelectedMeetingDetailsVisible;
            set
            {
                isSelectedMeetingDetailsVisible = value;
                RaisePropertyChanged(nameof(IsSelectedMeetingDetailsVisible));
            }
        }
        private bool _isParticipantPopupOpen;

        public bool IsParticipantPopupOpen
        {
            get => _isParticipantPopupOpen;
            set
            {
                _isParticipantPopupOpen = value;
                RaisePropertyChanged(nameof(IsParticipantPopupOpen));
                // Closing the popup also clears the IsSelected flag on the selected meeting's
                // participants.
                UpdateParticipantPopupOpen(value);
            }
        }
        private bool _viewProfileVisibility;

        public bool ViewProfileVisibility
        {
            get => _viewProfileVisibility;
            set
            {
                _viewProfileVisibility = value;
                RaisePropertyChanged(nameof(ViewProfileVisibility));
            }
        }
        /// <summary>
        /// Starts as true, so the timer is only stopped or restarted when availability actually
        /// flips; a repeated report of the same state is ignored.
        /// </summary>
        private bool _networkState = true;
        private bool _viewPastCalendarMeetings;
        public bool ViewPastCalendarMeetings
        {
            get => _viewPastCalendarMeetings;
            set
            {
                _viewPastCalendarMeetings = value;
                RaisePropertyChanged(nameof(ViewPastCalendarMeetings));
            }
        }
        private bool _noUpcomingMeetings;
        public bool NoUpcomingMeetings
        {
            get => _noUpcomingMeetings;
            set
            {
                _noUpcomingMeetings = value;
                RaisePropertyChanged(nameof(NoUpcomingMeetings));
            }
        }
        private string _displaycalendardate;
        public string DisplayCalendarDate
        {
            get => _displaycalendardate;
            set
            {
                _displaycalendardate = value;
                RaisePropertyChanged(nameof(DisplayCalendarDate));
            }
        }
        private Recording _recoderSelectedItem;
        public Recording RecoderSelectedItem
        {
            get => _recoderSelectedItem;
            set
            {
                _recoderSelectedItem = value;
                RaisePropertyChanged(nameof(RecoderSelectedItem));
            }
        }
        
        private string _noMeetingsMessageDisplay;

        public string NoMeetingsMessageDisplay
        {
            get => _noMeetingsMessageDisplay;
            set
            {
                _noMeetingsMessageDisplay = value;
                RaisePropertyChanged(nameof(NoMeetingsMessageDisplay));
            }
        }

        private bool _isRecordingToggleClicked;
        public bool IsRecordingToggleClicked
        {
            get => _isRecordingToggleClicked;
            set
            {
                _isRecordingToggleClicked = value;
                RaisePropertyChanged(nameof(IsRecordingToggleClicked));
            }
        }
        /// <summary>
        /// Row height as a grid length string: "*" while the recordings panel is open, otherwise
        /// the fixed value "100".
        /// </summary>
        private string _recordMeetingHeight = "100";
        public string RecordMeetingHeight
        {
            get => _recordMeetingHeight;
            set
            {
                _recordMeetingHeight = value;
                RaisePropertyChanged(nameof(RecordMeetingHeight));
            }
        }
        /// <summary>
        /// Same scheme as RecordMeetingHeight: "*" while the participants panel is open, otherwise
        /// "110".
        /// </summary>
        private string _participantMeetingHeight = "110";
        public string ParticipantMeetingHeight
        {
            get => _participantMeetingHeight;
            set
            {
                _participantMeetingHeight = value;
                RaisePropertyChanged(nameof(ParticipantMeetingHeight));
            }
        }
        private bool _isParticipantToggleClicked;
        public bool IsParticipantToggleClicked
        {
            get => _isParticipantToggleClicked;
            set
            {
                _isParticipantToggleClicked = value;
                RaisePropertyChanged(nameof(IsParticipantToggleClicked));
            }
        }
        /// <summary>
        /// Keeps the injected services, starts the refresh timer at once and subscribes to
        /// messenger and power-mode events. The subscriptions and the running timer keep this
        /// instance reachable from those sources.
        /// </summary>
        [PreferredConstructor]
        public ListingMeetingsViewModel(IScheduleService iScheduleService, IProfileService profileService,
            IScheduleModel scheduleModel, IDialogService dialogService, ISocketService socketService, IJoinMeetingModel joinMeetingModel
            , IServiceUtility serviceUtility, IFavouriteModel favouriteModel) : base(profileService, scheduleModel, dialogService, socketService, serviceUtility,joinMeetingModel)
        {
            _scheduleService = iScheduleService;
            _joinMeetingModel = joinMeetingModel;
            _serviceUtility = serviceUtility;
            _scheduleModel = scheduleModel;
            _favouriteModel = favouriteModel;
            _socketService = socketService;
            _refreshTimer = new System.Timers.Timer();
            // One minute, expressed in milliseconds: 60000.
            _refreshTimer.Interval = TimeSpan.FromMinutes(1).TotalMilliseconds;
            _refreshTimer.Elapsed += TimerCallback;
            // AutoReset makes the timer repeat instead of firing once.
            _refreshTimer.AutoReset = true;
            _refreshTimer.Start();
            // Another screen can trigger a reload of this list by sending a MeetingMessage.
            MessengerInstance.Register<MeetingMessage>(this, RefreshMessageReceived);
            MeetingsBindingList = new System.Collections.ObjectModel.ObservableCollection<DorriVo.Entities.Meetings.BindableMeetingDto>();
            // Add and remove requests for favourites arrive as messages.
            // OnAddOrRemoveFavouriteContact ignores the ones that came from other screens.
            MessengerInstance.Register<AddRemoveFaviouriteContactMessage>(this,async o => await OnAddOrRemoveFavouriteContact(o));
            // The handler gets true on resume and then recomputes the list against the current
            // time.
            NetworkEventsObserver.PowerModeOnChanged += DateChanged_DeviceOnChanged;
        }
        #region [Common] === Commands & Click event(s) ===
        /// <summary>
        /// Each access to one of these properties builds a new RelayCommand. The async lambdas are
        /// not awaited by the command, so any exception they let through is not observed by the
        /// caller.
        /// </summary>
        public ICommand InviteContactsCommand => new RelayCommand(InviteContactsMethod);
        public ICommand ShareMeetingCommand => new RelayCommand(async () => await ShareMeetingMethod());
        public ICommand RecentViewProfileCommand => new RelayCommand(async () => await RecentViewProfileMethod());
        public ICommand RemoveParticipantCommand => new RelayCommand(async () => await RemoveParticipantMethod());
        public ICommand DeclineMeetingCommand => new RelayCommand(async () => await DeclineMeeting());
        public ICommand ListLoadedCommand => new RelayCommand(async () => await LoadGridDetailsMethod());
        public ICommand RefreshCommand => new RelayCommand(async () => await RefreshCommandMethod());
        public ICommand UpcomingCommand => new RelayCommand(async () => await MettingsLoadMethod());
        public ICommand CreateNewMeetingCommand => new RelayCommand(CreateNewMeeting);
        public ICommand MeetingOptionsCommand => new RelayCommand(MeetingOptionsMethod);
        public ICommand CancelMeetingCommand => new RelayCommand(async () => await CancelMeeting(MeetingsBindingList));
        public ICommand EditMeetingCommand => new RelayCommand(EditMeetingMethod);
        /// <summary>
        /// The command parameter carries the id of the meeting to join.
        /// </summary>
        public ICommand JoinButtonClick => new RelayCommand<string>((string _id) => StartMeeting(_id));
        public ICommand DownloadICSCommand => new RelayCommand(DownloadICS);
        public ICommand TodayMeetingsCommand => new RelayCommand(async () => await TodayMeetingsMethod());
        public ICommand RecordingCopyUrlCommand => new RelayCommand(() => RecordingCopyUrlMethod(RecoderSelectedItem));
        public ICommand RecordingdownlodCommand => new RelayCommand(async () => await RecordingdownlodMethod(RecoderSelectedItem));
        public ICommand RecordingCustomNameUriCommand => new RelayCommand(() => RecordingCustomNameUriCommandMethod(RecoderSelectedItem));
        public ICommand ViewRecordMeetingsToggleCommand => new RelayCommand(async () => await ViewRecordMeetingsToggleMethod());
        public ICommand ViewParticipantsToggleCommand => new RelayCommand(() => ViewParticipantsToggleMethod());

        /// <summary>
        /// Sends a MeetingInvite marked as coming from the meetings screen, along with this view
        /// model's dialog service.
        /// </summary>
        private void InviteContactsMethod() => MessengerInstance.Send(new MeetingInvite() { InviteFromMeetings = true, DialogService = DialogService });
        #endregion [Common]

        /// <summary>
        /// Needs both a selected meeting and a selected participant. Builds a RecentProfileModel
        /// from that participant and loads the favourites list only if it is not cached yet. The
        /// profile is marked as a favourite when a favourite contact's userId matches the
        /// participant. The model is then sent over the messenger for a profile view. If no
        /// participant is found, the model is still sent with an empty UserNodeModel.
        /// </summary>
        private async Task RecentViewProfileMethod()
        {
            try
            {
                if (SelectedMeetingItem == null || string.IsNullOrEmpty(SelectedParticipant))
                {
                    return;
                }
                _serviceUtility.TrackGAScreenView(GAConstants.GA_ViewProfile);
                var profile = new RecentProfileModel();
                profile.UserNodeModel = new UserNodeModel();
                var user = BindUserModelFromMeetingParticipant();
                if (user != null)
                {
                    profile.UserNodeModel = user;
                    Logger.Instance.Info(_entityIdentification, $"Viewing profile of, id:{user._id}, name:{user.name},{GAConstants.GA_Email}:{user.email}",true,nameof(RecentViewProfileMethod));
                }
                else
                {
                    Logger.Instance.Info(_entityIdentification, "No user to view profile!", true, nameof(RecentViewProfileMethod));
                }
                
               if(GlobalInstance.AllFavouriteList == null)
               {
                   await _favouriteModel.LoadFavouriteList();
               }
               // The null-conditional chain yields null when the list, or its contacts, is still
               // missing after the load, so IsFavourite ends up false.
               var faviouriteuser = GlobalInstance?.AllFavouriteList?.contacts?.FirstOrDefault(x => x.userId == SelectedParticipant);
               profile.IsSingleCall = true;
               profile.FabId = faviouriteuser?.fabId;
               profile.IsFromRecentProfile = false;
               profile.IsFavourite = faviouriteuser != null;
               profile.ScreenName = ScreenNames.Meetings;
               MessengerInstance.Send(profile);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(RecentViewProfileMethod), ex, null , nameof(RecentViewProfileMethod));
            }
        }
        /// <summary>
        /// Maps the participant to a UserNodeModel; a missing participant yields a model with null
        /// fields and the default picture. The participant id, in a one-element list, is handed to
        /// UserOnline_DoWork on a BackgroundWorker. The model is returned without waiting for that
        /// work to finish.
        /// </summary>
        private  UserNodeModel BindUserModelFromMeetingParticipant()
        {
            try
            {
                var participant = GetViewProfileParticpant();

                var am = new UserNodeModel
                {
                    _id = participant?.UserId,
                    name = participant?.Name,
                    status = participant?.Status,
                    email = participant?.Email,  
                    phoneNo = UiUtility.GetConvertMobileNo(participant?.PhoneNo),
                    profilePic = participant?.ProfilePicture ?? Constants.NoProfilePic  
                };
                var viewWorker = new BackgroundWorker();
                viewWorker.DoWork += UserOnline_DoWork;
                viewWorker.RunWorkerAsync(new List<string> { participant?.UserId });
                return am;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "BindUserModelFromChatThread", ex, null , nameof(BindUserModelFromMeetingParticipant));
            }
            return null;
        }

        /// <summary>
        /// Looks first among the accepted participants and then among the declined ones. An entry
        /// matches on UserId equal to SelectedParticipant, and any entry whose Id equals the
        /// current user's profile _id is skipped.
        /// </summary>
        private ParticipantDto GetViewProfileParticpant()
        {
            ParticipantDto participant = null;
            if (ParticipantsDetails != null || DeclinedParticipantsDetails != null)
            {
              participant  = ParticipantsDetails.FirstOrDefault(x => x.Id != GlobalInstance.UserProfile._id && x.UserId == SelectedParticipant);
              if (participant == null)
              {
                  participant = DeclinedParticipantsDetails.FirstOrDefault(x =>
                      x.Id != GlobalInstance.UserProfile._id && x.UserId == SelectedParticipant);
              }
            }
            return participant;
        }
        /// <summary>
        /// Returns at once when there is no connection. Otherwise it writes the ICS file through
        /// the schedule model and brings the app back to the foreground.
        /// </summary>
        private void DownloadICS()
        {
            try
            {
                if (!IsConnectedToInternet(true))
                {
                    return;
                }
                ScheduleModel.DownloadICSFile();
                ServiceUtility.BringAppToForeGround();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(DownloadICS));
            }
        }

        /// <summary>
        /// Returns without action when a meeting is already in progress or nothing is selected.
        /// That check runs on the selection from before SetSelectedMeeting. Once the meeting is
        /// picked by id, the join flow opens.
        /// </summary>
        private void StartMeeting(string id = null)
        {
            try
            { 
                if (IsMeetingInProgress() || SelectedMeetingItem== null) 
                    return;

                SetSelectedMeeting(id);
                OpenJoinMeeting();
                _serviceUtility.TrackGAEvent(GAConstants.GA_Meetings, GAConstants.GA_StartMeeting); 
            }
            catch (Exception ex)
            { 
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, GAConstants.GA_StartMeeting, ex, null , nameof(StartMeeting));
            }
        }
     
        protected virtual void SetSelectedMeeting(string id)
        {
            // Becomes null when the list is null or holds no meeting with that id.
            SelectedMeetingItem = MeetingsBindingList?.FirstOrDefault(x => x.Id == id);
        }

        private void CreateNewMeeting()
        {
            
            // The new-meeting form starts on the calendar's selected date, parsed from the
            // short-date string stored in GlobalInstance.
            MessengerInstance.Send(new MeetingsModel(false, false,
                null, false, false, false, 0, false,
                DateTime.Parse(GlobalInstance.CalendarMeetingDate)));
        }

        private void MeetingOptionsMethod() => IsMeetingOptionsOpen = true;
        
        /// <summary>
        /// Runs the load on the UI dispatcher. The delegate is async, so the awaited dispatcher
        /// operation ends when the delegate first yields, not when loading finishes. Both caches
        /// are cleared first, so the data is always fetched again. The loader stays visible until
        /// the work inside finishes or fails.
        /// </summary>
        private async Task LoadGridDetailsMethod()
        {
            await (Application.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    LoaderVisibility = true;
                    Logger.Instance.Info(_entityIdentification, $"Meetings - {nameof(LoadGridDetailsMethod)} Started",true,nameof(LoadGridDetailsMethod));
                    IsAddToDorriVoEnabled = GlobalInstance.AppConfig?.AddToDorriVoEnabled ?? false;
                    DateTime startTime = DateTime.Now;
                    // An AddToDorriVo request is dropped when the configuration has the feature
                    // turned off.
                    AddToDorriVo = AddToDorriVo && IsAddToDorriVoEnabled;
                    GlobalInstance.CalendarDashBoardMeetingDetails = null;
                    GlobalInstance.UpcomingMeetingDetails = null;
                    // Runs before the load so that MettingsLoadMethod reads the calendar date that
                    // was reset, or the one kept for GoToMeeting.
                    SetIsGotoMeeting(GoToMeeting);
                    ResetParameters();
                    // When AddToDorriVo is set, the normal load is skipped. AddtoDorriVo ends by
                    // calling RefreshCommandMethod, which clears the caches and loads the meetings
                    // itself.
                    var meetingDetailTask = AddToDorriVo ? Task.FromResult(true) : MettingsLoadMethod();
                    var addToDorriVoTask = AddToDorriVo ? AddtoDorriVo() : Task.FromResult(true);
                    await Task.WhenAll(meetingDetailTask, addToDorriVoTask);
                    // Sent after both tasks finish, so the view scrolls using the date that was
                    // finally loaded.
                    MessengerInstance.Send(new RefreshMeetingPageScroll { date = GlobalInstance.CalendarMeetingDate });
                    _serviceUtility.TrackGAScreenView(GAConstants.GA_Meetings);
                    // Reports how long the load took, timed from startTime up to this point.
                    _serviceUtility.TrackGATiming(GAConstants.GA_Meetings, GAConstants.GA_OpenWindow,  DateTime.Now - startTime);
                    Logger.Instance.Info(_entityIdentification, $"Meetings - {nameof(LoadGridDetailsMethod)} Started",true,nameof(LoadGridDetailsMethod));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(LoadGridDetailsMethod), ex,null, nameof(LoadGridDetailsMethod));
                }
                finally
                {
                    LoaderVisibility = false;
                }
            })));
        }

        /// <summary>
        /// Without a target meeting, the calendar goes back to today's date in the app's short-date
        /// format. The calendar view is told to reset in both cases.
        /// </summary>
        private void SetIsGotoMeeting(bool gotoMeeting)
        {
            if (!gotoMeeting)
            {
                GlobalInstance.CalendarMeetingDate = DateTime.Now.Date.ToString(CommonUtility.GetShortDateFormat())
                    .ToString();
            }
            MessengerInstance.Send(new ResetMeetingCalendar());
        }

        /// <summary>
        /// Clears both caches so that MettingsLoadMethod fetches the upcoming and dashboard
        /// meetings again rather than reusing them. It stops early when there is no connection.
        /// AddtoDorriVo also ends by calling this method.
        /// </summary>
        protected virtual async Task RefreshCommandMethod()
        {
            try
            {
                if (!IsConnectedToInternet(true))
                    return;

                LoaderVisibility = true;
                GlobalInstance.UpcomingMeetingDetails = null;
                GlobalInstance.CalendarDashBoardMeetingDetails = null;
                await MettingsLoadMethod();
                _serviceUtility.TrackGAEvent(GAConstants.GA_Meetings, GAConstants.GA_RefreshMeeting);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(RefreshCommandMethod), ex,null, nameof(RefreshCommandMethod));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }
        /// <summary>
        /// Skips the fetch when offline, when a logout is forced or when there is no access token.
        /// On a refresh that finds no connection, it starts an internet check. The day loaded is
        /// GlobalInstance.CalendarMeetingDate, or today when that is empty. The finally block runs
        /// PrepareBindableList even after the early return or an error, so the list is rebuilt from
        /// whatever the cache holds. A failure is also shown to the user in an OK dialog.
        /// </summary>
        public async Task MettingsLoadMethod(bool reset = true, bool isRefresh = false)
        {
            try
            {
                var internetAvailable = IsConnectedToInternet(true);
                var accesstokenNull = string.IsNullOrEmpty(DorriVoConstant.Accesstoken);
                if ((internetAvailable == false) || GlobalInstance.ForceLogOut || accesstokenNull)

                {
                    Logger.Instance.Info(_entityIdentification, $"IsConnectedToInternet : {internetAvailable} ForceLogOut : {GlobalInstance.ForceLogOut} AccesstokenNull : {accesstokenNull}", true, nameof(MettingsLoadMethod));
                    Logger.Instance.Info(_entityIdentification, "No Ineternet Hence Returned" , true, nameof(MettingsLoadMethod));
                    if (isRefresh)
                    {
                        CheckingInternet.CheckForInternetConnection(true);
                    }
                    return;
                }
                LoaderVisibility = true;
                await GetUpcomingMeetingDetails();
                IsSelectedMeetingDetailsVisible = false;
                var date = !string.IsNullOrEmpty(GlobalInstance.CalendarMeetingDate) ? GlobalInstance.CalendarMeetingDate : DateTime.Now.ToString(CommonUtility.GetShortDateFormat());
                DisplayCalendarDate = GetClandareMeetingDate(date);
                // True only for a day before today, despite its name. For example, yesterday gives
                // true, and AllMeetingMessage shows the previous-meetings text.
                IsFeatureDate = Convert.ToDateTime(date) < DateTime.Today;
                // Always today's date in "dd MMM yyyy" form, whatever day the calendar shows.
                MeetingDate = $"{Resources.lblMeetingTodayText}," + DateTime.Now.Date.ToString("dd MMM yyyy");
                AllMeetingMessage = IsFeatureDate ? Resources.strPreviousMeetings : Resources.strallmetting;

                // The dashboard fetch comes after GetUpcomingMeetingDetails and before
                // UpdateDashboardMeetingDetails, which orders what was just cached.
                await RefreshDashBoardMeetings(isRefresh, date);
                UpdateDashboardMeetingDetails(date); 
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(MettingsLoadMethod), ex, null , nameof(MettingsLoadMethod));
                await DialogService.ShowOkDialog(ex.Message, Resources.GeneralErrorMessage);
            }
            finally
            {
                PrepareBindableList();
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Does nothing unless a pending link is stored. A malformed link makes the Uri constructor
        /// throw, which is logged here. The link is cleared only after the schedule model handles
        /// it, so a failed attempt leaves it in place. The final refresh reloads the meetings.
        /// </summary>
        public async Task AddtoDorriVo()
        {
            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.AddToDorrivoLink))
                    return;
                Uri mailLink = new Uri(DorriVoConstant.AddToDorrivoLink);
                await _scheduleModel.AddtoDorrivo(mailLink, GAConstants.GA_Meetings, GAConstants.GA_AddToDorrivo);
                DorriVoConstant.AddToDorrivoLink = null;
                GlobalInstance.CalendarDashBoardMeetingDetails = null;
                GlobalInstance.UpcomingMeetingDetails = null;
                await RefreshCommandMethod();
            }
            catch (Exception e)
            {
                Logger.Instance.LogError(_entityIdentification, "ListingMeetingViewModel AddtoDorriVo : " + e, nameof(AddtoDorriVo));
            }
        }

        /// <summary>
        /// With an empty cache only ShowParticipants is updated and the list is left as it is.
        /// Otherwise the entries are ordered and a selection is chosen. When no entries remain, the
        /// empty-state message is shown and the detail flags are reset. Participants are shown only
        /// for a meeting that is not past and whose details are visible.
        /// </summary>
        private void PrepareBindableList()
        {
            if (GlobalInstance.CalendarDashBoardMeetingDetails == null ||
                !GlobalInstance.CalendarDashBoardMeetingDetails.Any())
            {
                ShowParticipants = !ShowPastMeetings && IsSelectedMeetingDetailsVisible;
                return;
            }
            OrderMeetingEntries(GlobalInstance.CalendarMeetingDate);
            SetSelectedMeetingItem();
            NoUpcomingMeetings = MeetingsBindingList?.Count == 0;
            if (NoUpcomingMeetings)
            {
                NoMeetingsMessageDisplay = GetDisplayMessage(ViewTodayPastMeetings, IsFeatureDate);
                ResetParameters();
            }
            ShowParticipants = !ShowPastMeetings && IsSelectedMeetingDetailsVisible;
        }

        protected virtual void RefreshMessageReceived(MeetingMessage model)
        {
            // Only meeting messages trigger a reload (the webinar list takes the webinar ones), and
            // the reload always refreshes from the service.
            if (model.IsWebinar || App.Current == null)
                return;
            // Dispatcher.Invoke returns when the async lambda first awaits, so the reload goes on
            // after this handler has returned.
            App.Current.Dispatcher.Invoke(async () => {
                try
                {
                    if (model.ResetSelectedMeetingItem)
                    {
                        SelectedMeetingItem = null;
                    }
                    // isRefresh is true, so the dashboard meetings for the current date are
                    // fetched again even when they are cached.
                    await MettingsLoadMethod(false,true);
                }
                catch (Exception e)
                {
                    Logger.Instance.Error(_entityIdentification, e, nameof(RefreshMessageReceived));
                }
            });
        }
        /// <summary>
        /// Each tick reloads only when a user is signed in, the Meetings page is current, and the
        /// cached day has no meetings, whether the cache is null or empty. A day that already has
        /// entries is not polled.
        /// </summary>
        private void TimerCallback(Object sender, ElapsedEventArgs e = null)
        {
            if (App.Current == null)
            {
                return;
            }
            App.Current?.Dispatcher.Invoke(async () =>
            {
                try
                {
                    if (GlobalInstance.UserProfile == null || GlobalInstance.CurrentPage != "Meetings" ||
                        GlobalInstance.CalendarDashBoardMeetingDetails?.Any() == true)
                        return;
                    await MettingsLoadMethod(false, true);
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogError(_entityIdentification, "ListingMeetingViewModel TimerCallback : " + ex, nameof(TimerCallback));
                }
            });
        }
        /// <summary>
        /// The base handler runs first. Only a change from the last known state is acted on. The
        /// stored state and the timer are updated on the UI dispatcher.
        /// </summary>
        public override void OnInternetNetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            base.OnInternetNetworkAvailabilityChanged(networkAvailability);
            if (_networkState == networkAvailability.IsAvailable)
            {
                return;
            }
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                _networkState = networkAvailability.IsAvailable;
                if (networkAvailability.IsAvailable)
                {
                    _refreshTimer.Start();
                    Logger.Instance.Info(_entityIdentification, "Timers resumed after internet availability");
                }
                else
                {
                    _refreshTimer.Stop();
                    Logger.Instance.Info(_entityIdentification, "Timers stopped due to no internet");
                }
            }));
        }

        /// <summary>
        /// Fetches the selected meeting's details from the service. When nothing comes back, it
        /// falls back to sharing the personal meeting built from MeetingId and Password. Otherwise
        /// the share dialog gets the formatted meeting id, pin, url, the start date as "dd/MM" and
        /// the time.
        /// </summary>
        protected async Task ShareMeetingMethod()
        {
            try
            {
                var schduleDetails = await _scheduleService.GetMeetingDetails(SelectedMeetingItem.Id);

                if (schduleDetails == null)
                {
                    ShareDynamicMeetingMethod();
                    return;
                }
                var obj = new ShowMeetingModel()
                {
                    header = Resources.ShareMeetingDetails,
                    topic = schduleDetails.topic,
                    dorrivoId = ServiceUtility.NewGetFormattedMeetingId(schduleDetails.dorrivoId),
                    roomPIN = schduleDetails.pin,
                    url = schduleDetails.url,
                    isPMI = false,
                    SelectedMeetingItem = SelectedMeetingItem,
                    startDate = SelectedMeetingItem.StartDateTime.ToString("dd/MM"),
                    time = SelectedMeetingItem.Time
                };
                Messenger.Default.Send(obj);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ShareMeetingMethod));
            }
        }

        /// <summary>
        /// The link is built from the API address with its "/api/" segment removed, followed by a
        /// shortener query. Spaces are taken out of the meeting id, so "123 456" becomes "123456".
        /// </summary>
        protected void ShareDynamicMeetingMethod()
        {
            try
            {
                var obj = new ShowMeetingModel()
                {
                    header = Resources.SharePMIMeeting,
                    topic = MeetingSubject,
                    dorrivoId = ServiceUtility.NewGetFormattedMeetingId(this.MeetingId),
                    roomPIN = this.Password,
                    url = $"{AppConfigSettings.ApiAddress.Replace("/api/", string.Empty)}/shortener?meetingId={this.MeetingId.Replace(" ", "")}&pwd={this.Password}",
                    isPMI = true
                };
                Messenger.Default.Send(obj);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ShareDynamicMeetingMethod));
            }
        }
        /// <summary>
        /// The user confirms first, and only then is a past meeting refused with a toast. The
        /// removal is made on the selected meeting by the schedule model.
        /// </summary>
        protected async Task RemoveParticipantMethod()
        {
            var dialog = await DialogService.ShowConfirmDialog(Resources.strRemoveParticipantConfirmation, Resources.strRemoveParticipant, Resources.strRemove, Resources.strCancelLabel, optionsReverseRequired: true);
            if (dialog == DialogResult.Yes)
            {
                if (PastMeetingCheck())
                {
                    return;
                }
                await _scheduleModel.RemoveParticipantMethod(SelectedParticipant, SelectedMeetingItem.Id);
            }
        }

        /// <summary>
        /// Only closing is handled: every participant of the selected meeting that is flagged
        /// IsSelected is set back to false.
        /// </summary>
        private void UpdateParticipantPopupOpen(bool value)
        {
            if(!value)
            {
                var selectedParticipants = SelectedMeetingItem?.ParticipantsDetails?.Where(x=>x.IsSelected);
                if (selectedParticipants != null)
                {
                    foreach (var participant in selectedParticipants)
                    {
                        participant.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns only when both the cache and the date are null. Ended meetings come first,
        /// followed by current and future ones. The first future meeting becomes
        /// ScheduledMeetingId, unless IgnoreUpcomingMeetingId is set; SetSelectedMeetingItem
        /// prefers that meeting. The date is used only for the scroll message.
        /// </summary>
        private void OrderMeetingEntries(string date)
        {
            try
            {
                if (GlobalInstance.CalendarDashBoardMeetingDetails == null && date == null)
                {
                    return;
                }
                FilterPastAndFutureMeetings(out ObservableCollection<BindableMeetingDto> pastMeetings, out ObservableCollection<BindableMeetingDto> futureMeeting);
                // The past list is extended in place and becomes the combined list passed on.
                pastMeetings.AddRange(futureMeeting);
                if (!GlobalInstance.IgnoreUpcomingMeetingId && futureMeeting.Count >= 1)
                    GlobalInstance.ScheduledMeetingId = futureMeeting.FirstOrDefault().Id;

                ManipulateMeetingsBindingList(MeetingsBindingList, new List<BindableMeetingDto>(pastMeetings));
                MessengerInstance.Send(new RefreshMeetingPageScroll { date = date });
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, "OrderMeeting", e, nameof(OrderMeetingEntries));
            }
        }

        /// <summary>
        /// The day is sent as a round-trip "O" timestamp. Its "+" is encoded as "%2B" so the offset
        /// survives in the query string; for example "+05:30" is sent as "%2B05:30". Returns an
        /// empty list, never null, when the response is missing or holds no meetings.
        /// </summary>
        public async Task<List<DashboardMeeting>> GetCalendarMeetingDetails(string date,string iswebinar = "false")
        {
            var response = await _scheduleService.GetDashboardMeetings(DateTimeOffset.Parse(date).ToString("O").Replace("+", "%2B"),iswebinar);
            return response?.dashboardMeetings?.Count > 0 ? response.dashboardMeetings.ToList() : new List<DashboardMeeting>();
        }

        /// <summary>
        /// Returns early when the cache already has items, and leaves the cache untouched when the
        /// response is null. Only meetings ending on or after midnight UTC of the current day are
        /// kept.
        /// </summary>
        private async Task GetUpcomingMeetingDetails()
        {
            if (GlobalInstance.UpcomingMeetingDetails?.Any() == true)
            {
                return;
            }
            var response = await _scheduleService.LoadUpcomingEvents(null, null, null, webinar: false);
            if (response == null)
                return;
            var meetingDetails = response.meetingDetails.Count > 0 ? response.meetingDetails.Where(x => x.endTime >= DateTime.UtcNow.Date)?.ToList(): new List<MeetingDetailDto>();
            GlobalInstance.UpcomingMeetingDetails = meetingDetails;
        }
        /// <summary>
        /// Turns the stored date string into the app's full date format with a day suffix.
        /// </summary>
        private string GetClandareMeetingDate(string date)
        {
            var pastMeetingTime = Convert.ToDateTime(date);
            return CommonUtility.GetFullDateFormatWithSuffix(pastMeetingTime, true);
        }
        /// <summary>
        /// Runs synchronously on the UI dispatcher. An empty cache clears the visible list;
        /// otherwise the entries are ordered again for the given date.
        /// </summary>
        private void UpdateDashboardMeetingDetails(string date)
        {
            App.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {

                    if (GlobalInstance.CalendarDashBoardMeetingDetails == null ||
                        !GlobalInstance.CalendarDashBoardMeetingDetails.Any())
                    {
                        MeetingsBindingList.Clear();
                        return;
                    }
                    OrderMeetingEntries(date);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, nameof(UpdateDashboardMeetingDetails), ex, nameof(UpdateDashboardMeetingDetails));
                }
            }));
        }
        
        /// <summary>
        /// Moves the calendar to today, resets the detail panels and the calendar view, and then
        /// reloads with isRefresh set so today's meetings are fetched again.
        /// </summary>
        public async Task TodayMeetingsMethod()
        {
            GlobalVariables.Instance.CalendarMeetingDate = DateTime.Now.ToString(CommonUtility.GetShortDateFormat());
            ResetParameters();
            MessengerInstance.Send(new ResetMeetingCalendar());
            await MettingsLoadMethod(false,true);
        }

        /// <summary>
        /// A recording with an empty URL is ignored. Otherwise the URL goes to the clipboard and a
        /// "copied" toast is shown.
        /// </summary>
        private void RecordingCopyUrlMethod(Recording recoderSelectedItem)
        {
            
            if (!string.IsNullOrEmpty(recoderSelectedItem.streamingURL))
            {
                Clipboard.SetDataObject(recoderSelectedItem.streamingURL);
                ToastNotificationViewModel.DisplayToastMessageWithTitle(Resources.strCopied, Resources.RecordMeetingcopiedMsg);
            }
        }
        
       
        /// <summary>
        /// Hands the streaming URL to Process.Start. The loader is shown only while that call runs,
        /// and an exception is logged.
        /// </summary>
        private void RecordingCustomNameUriCommandMethod(Recording recoderSelectedItem)
        {
            try
            {
                LoaderVisibility = true;
                if (!string.IsNullOrEmpty(recoderSelectedItem.streamingURL))
                {
                    Process.Start(recoderSelectedItem.streamingURL);
                }
                
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(RecordingCustomNameUriCommandMethod));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }


        /// <summary>
        /// Returns the detail area to its default state and closes the participants and recordings
        /// panels through ViewParticipantsToggleMethod(true).
        /// </summary>
        public void ResetParameters()
        {
            IsRecorded = false;
            IsNormalMeetingVisible = false;
            ShowPastMeetings = true;
            ShowParticipants = false;
            ViewParticipantsToggleMethod(true);
        }

        /// <summary>
        /// Handles only messages whose calling screen is Meetings. An add uses the user id in the
        /// message; a remove uses SelectedParticipant.
        /// </summary>
        private async Task OnAddOrRemoveFavouriteContact(AddRemoveFaviouriteContactMessage msg)
        {
            if (msg.CallingScreen != ScreenNames.Meetings)
                return;
            if (msg.IsAdd)
            {
                await AddContactToFavourite(msg.UserId);
            }
            else
            {
                await RemoveContactFavourite();
            }
        }
         /// <summary>
         /// The name in the success dialog comes from the accepted participants only, so it is null
         /// for anyone else. The favourite is created with the lowercase name of the Chat resource
         /// type. On success the cached favourites are dropped and loaded again, contacts are told
         /// to refresh their favourites, and the method returns true. Otherwise a failure toast is
         /// shown and it returns false.
         /// </summary>
         public async Task<bool> AddContactToFavourite(string resourceId)
        {
            try
            {
                var contact = ParticipantsDetails?.FirstOrDefault(x => x.UserId == resourceId);
                var resourceName = contact?.Name;
                var favouriteResourceType = FavouritesResourceType.Chat;
                var vowRes = await _favouriteModel.CreateFavourite(resourceId, favouriteResourceType.ToString().ToLower(),
                    GAConstants.GA_ContactProfile, GAConstants.GA_ContactStarred);
                if (vowRes != null && !vowRes.HasError)
                {
                        await DialogService.ShowOkWithSuccessImgDialog(string.Format(Resources.FavouriteAdded, resourceName)
                        , Resources.strAddToFavourites, true, Resources[ResourceConstants.STAR]);
                        GlobalInstance.AllFavouriteList = null;
                        await FatchAllFavoriteDetailsList();
                        MessengerInstance.Send(new ContactRefresh("fabs"));
                        return true;
                    
                }
                else
                {
                    MessengerInstance.Send(new ToastDisplayModel()
                        { Name = string.Empty, Mesage = Resources.StrFailedToStarContactMsg });
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification,e, nameof(AddContactToFavourite));
                return false;
            }
            return false;
        }

        private async Task RemoveContactFavourite()
        {
            try
            {
                // Favourites are matched on userId, as when viewing a profile. If
                // nothing matches, the request is built with null fields.
                var user = GlobalInstance.AllFavouriteList.contacts?.FirstOrDefault(x => x.userId == SelectedParticipant);
                // SingleCall is always true here, and the name shown in the confirmation comes
                // from the matched favourite.
                var favoriteDto = new FavouriteDto
                    {_Id = user?._id, SingleCall = true, FabId = user?.fabId, Name = user?.FullName};
                var chatProfile = await _favouriteModel.RemoveFavourite(favoriteDto, GAConstants.GA_ContactProfile,
                    GAConstants.GA_ContactUnstarred);
                // On success the favourites are reloaded and any open overlay is closed before
                // contacts are told to refresh.
                if (chatProfile != null && !chatProfile.HasError)
                {
                    await DialogService.ShowOkWithSuccessImgDialog(string.Format(Resources.FavouriteRemoved, favoriteDto.Name), Resources.DoneMsg);
                    GlobalInstance.AllFavouriteList = null;
                    await FatchAllFavoriteDetailsList();
                    CloseOverlayViews();
                    MessengerInstance.Send(new ContactRefresh("fabs"));
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e, nameof(RemoveContactFavourite));
            }
        }
         /// <summary>
         /// Loads only when the cache is null. Callers set AllFavouriteList to null first when they
         /// need a fresh copy.
         /// </summary>
         protected async Task FatchAllFavoriteDetailsList()
        {
            if (GlobalInstance.AllFavouriteList == null)
            {
                await _favouriteModel.LoadFavouriteList();
            }
        }
        /// <summary>
        /// Each call flips the recordings panel and sets its height. Closing the panel does not
        /// clear Recordings.
        /// </summary>
        private async Task ViewRecordMeetingsToggleMethod()
        {
            IsRecordingToggleClicked = !IsRecordingToggleClicked;
            RecordMeetingHeight = IsRecordingToggleClicked ? "*" : "100";
            // Opening the panel asks for the selected meeting's recordings by its meeting id, its
            // own id and the ids of its past calls.
            if (IsRecordingToggleClicked)
            {
                // The meeting is looked up in the dashboard cache by the selected id. When it is
                // not found, null ids are passed on.
                var meeting = GlobalInstance.CalendarDashBoardMeetingDetails?.FirstOrDefault(x => x._id == SelectedMeetingItem?.Id);
                Recordings = (await _scheduleModel.GetRecordingMeetings(meeting?.dorrivoId, meeting?._id, meeting?.historyIds))?.recordings;
            }
        }

        /// <summary>
        /// With selectedMeetingChange set, both panels close. Otherwise only the participants panel
        /// flips: closed becomes open with height "*", and open becomes closed with height "110".
        /// </summary>
        public override void ViewParticipantsToggleMethod(bool selectedMeetingChange = false)
        {
            IsParticipantToggleClicked = !selectedMeetingChange && !IsParticipantToggleClicked;
            // The recordings of the meeting selected before are closed with it.
            IsRecordingToggleClicked = IsRecordingToggleClicked && !selectedMeetingChange;
            ParticipantMeetingHeight = IsParticipantToggleClicked ? "*" : "110";
        }

        /// <summary>
        /// The name comes from the context menu item. Unknown names are ignored, and
        /// "ViewMeetingDetails" only shows the details.
        /// </summary>
        public override async Task ContextMenuMethod(string name)
        {
            switch (name)
            {
                case "ViewProfile":
                    await RecentViewProfileMethod();
                    break;
                case "RemoveParticipant":
                    await RemoveParticipantMethod();
                    break;
                case "MakeCoHost":
                    await MakeCoHostMethod();
                    break;
                case "RevokeCoHost":
                    await RemoveCoHostMethod();
                    break;
                case "ViewMeetingDetails":
                    IsSelectedMeetingDetailsVisible = true;
                    break;
            }
        }

        /// <summary>
        /// On resume the calendar is told to reset its date. The cached meetings are then split
        /// again against the current time, without fetching, so meetings that ended while the
        /// device slept move to the past group.
        /// </summary>
        private void DateChanged_DeviceOnChanged(bool resume)
        {
            if (resume)
            {
                MessengerInstance.Send(new ResetMeetingCalendar() { DateReset=true});
                // The date string is used only for OrderMeetingEntries' null check and for its
                // scroll message; the split itself compares against UtcNow.
                UpdateDashboardMeetingDetails(DateTime.Now.ToString("yyyy-MM-dd"));
            }
        }

        /// <summary>
        /// Fetches the day when the cache is empty or isRefresh is set. If the cached list then
        /// holds no meetings, the empty-state message for past or current days is shown and the
        /// detail panels are reset.
        /// </summary>
        private async Task RefreshDashBoardMeetings(bool isRefresh, string date)
        {
            if ((GlobalInstance.CalendarDashBoardMeetingDetails == null || !GlobalInstance.CalendarDashBoardMeetingDetails.Any()) || isRefresh)
            {
                GlobalInstance.CalendarDashBoardMeetingDetails = await GetCalendarMeetingDetails(date);
            }
            NoUpcomingMeetings = GlobalInstance.CalendarDashBoardMeetingDetails?.Count == 0;
            if (NoUpcomingMeetings)
            {
                NoMeetingsMessageDisplay = GetDisplayMessage(ViewTodayPastMeetings, IsFeatureDate);
                ResetParameters();
            }
        }

        /// <summary>
        /// Chooses the selection in order of priority. First comes the scheduled meeting, when it
        /// is in the list. Next, if the previous selection is no longer listed, the current meeting
        /// of the calendar day is chosen. Otherwise the previous selection is kept, looked up again
        /// by id so it points at the item now in the list. The first two cases also show the
        /// meeting details.
        /// </summary>
        private void SetSelectedMeetingItem()
        {
            var selectedMeetingItem = SelectedMeetingItem;
            if (!string.IsNullOrEmpty(GlobalInstance.ScheduledMeetingId) && MeetingsBindingList?.FirstOrDefault(x => x.Id == GlobalInstance.ScheduledMeetingId)!=null)
            {
              SelectedMeetingItem =  MeetingsBindingList?.FirstOrDefault(x => x.Id == GlobalInstance.ScheduledMeetingId);
              IsSelectedMeetingDetailsVisible = true;
              return;
            }
            if (MeetingsBindingList?.Count > 0 && !MeetingsBindingList.Any(x=>x.Id == selectedMeetingItem?.Id))
            {
                SelectedMeetingItem = GetCurrentMeeting(GlobalInstance.CalendarMeetingDate, "meeting");
                IsSelectedMeetingDetailsVisible = true;
                return;
            }
            if (selectedMeetingItem != null)
            {
                SelectedMeetingItem = MeetingsBindingList?.FirstOrDefault(x => x.Id == selectedMeetingItem.Id);
            }
        }

        /// <summary>
        /// Past holds meetings that ended at or before now and are not active. Future holds
        /// meetings ending at or after now, plus "call" entries whose start and end have the same
        /// time of day. Both filtered lists are turned into bindable items by PrepareMeetingList.
        /// </summary>
        private void FilterPastAndFutureMeetings(out ObservableCollection<BindableMeetingDto> pastMeetings, out ObservableCollection<BindableMeetingDto> futureMeeting)
        {
            pastMeetings = _joinMeetingModel.PrepareMeetingList(GlobalInstance.CalendarDashBoardMeetingDetails?.Where(x => x.endTime <= DateTime.UtcNow && !x.isActive)?.ToList());
            futureMeeting = _joinMeetingModel.PrepareMeetingList(GlobalInstance.CalendarDashBoardMeetingDetails?.Where(x => x.endTime >= DateTime.UtcNow || (x.type == "call" && x.startTime.ToLongTimeString() == x.endTime.ToLongTimeString()))?.ToList());
        }
        /// <summary>
        /// Confirms with the participant's name and refuses past meetings. The meeting is looked up
        /// in the upcoming cache, not the dashboard cache, and the method stops if it is not there.
        /// A meeting whose co-host count already equals the profile's coHostLimit is refused with a
        /// toast; for example, with a limit of 2 and two co-hosts, nothing is sent.
        /// </summary>
        protected async Task MakeCoHostMethod()
        {
            var dialog = await DialogService.ShowConfirmDialog(string.Format(Resources.MakeCoHostMsg, SelectedParticipantName()), Resources.StrCoHost, Resources.strPopUpOkLabel, Resources.strCancelLabel, optionsReverseRequired: true);
            if (dialog == DialogResult.Yes)
            {
                if (PastMeetingCheck())
                {
                    return;
                }
                var selectedMeeting = GlobalInstance.UpcomingMeetingDetails?.FirstOrDefault(x => x._id == SelectedMeetingItem?.Id);
                if (selectedMeeting == null)
                    return;
                if (GlobalInstance.UserProfile != null && selectedMeeting.cohosts?.Count == GlobalInstance.UserProfile.coHostLimit)
                {
                    this.ToastNotificationViewModel.DisplayToastMessage(string.Format(Resources.CoHostUnsuccessfullToastMsg, GlobalInstance.UserProfile.coHostLimit), false, true, Resources.CoHostUnsuccessfullToastLabel);
                    return;
                }
                var isSuccess = await _scheduleModel.AddCoHostMethod(SelectedParticipant, SelectedMeetingItem.Id);
                if (isSuccess)
                {
                    MessengerInstance.Send(new ToastDisplayModel { Name = SelectedParticipantName(), Mesage = Resources.MakeCoHostToastMsg });
                }
            }
        }
        /// <summary>
        /// Follows the same confirm and past-meeting steps as MakeCoHostMethod but has no limit
        /// check. A toast is shown only when the schedule model reports success.
        /// </summary>
        protected async Task RemoveCoHostMethod()
        {
            var dialog = await DialogService.ShowConfirmDialog(string.Format(Resources.RemoveCoHostMsg, SelectedParticipantName()), Resources.RemoveCoHost, Resources.strPopUpOkLabel, Resources.strCancelLabel, optionsReverseRequired: true);
            if (dialog == DialogResult.Yes)
            {
                if (PastMeetingCheck())
                {
                    return;
                }
                var isSuccess = await _scheduleModel.RemoveCoHostMethod(SelectedParticipant, SelectedMeetingItem.Id);
                if (isSuccess)
                {
                    MessengerInstance.Send(new ToastDisplayModel { Name = SelectedParticipantName(), Mesage = Resources.RemoveCoHostToastMsg });
                }
            }
        }

        /// <summary>
        /// Looks among the accepted participants, then the declined ones, and returns an empty
        /// string when neither list has the selected participant.
        /// </summary>
        private string SelectedParticipantName()
        {
            var participant = ParticipantsDetails?.FirstOrDefault(x => x.UserId == SelectedParticipant) ?? DeclinedParticipantsDetails?.FirstOrDefault(x => x.UserId == SelectedParticipant);
            return participant != null ? participant.Name : string.Empty;
        }

        /// <summary>
        /// Returns true, and shows a toast, only when IsPastMeeting is exactly true. Callers stop
        /// their update when it does.
        /// </summary>
        private bool PastMeetingCheck()
        {
            if (IsPastMeeting == true)
            {
                MessengerInstance.Send(new ToastDisplayModel { Name = string.Empty, Mesage = Resources.CannotUpdatePastMeetingMsg });
                return true;
            }
            return false;
        }
    }
}
