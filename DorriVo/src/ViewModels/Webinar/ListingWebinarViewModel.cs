/*
 * Drives a WPF webinar list for one calendar date, building on the shared meeting-listing base
 * class. WebinarLoadMethod fetches that day's events into GlobalInstance.CalendarEventDetails,
 * keeps only webinar-enabled ones and fills a cache of upcoming meetings.
 * UpdateDashboardEventDetails and PrepareBindableList then turn the events into EventsBindingList
 * and choose the selected item. Reloads come from a 55-second timer, refresh messages, the refresh
 * command, the today button and a resume notice from NetworkEventsObserver. Losing the network
 * stops the timer and getting it back restarts it. Commands open configured web pages, copy invite
 * links, list recordings, and save attendee, comment or Q&A files into a folder the user picks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.Entities.Meetings;
using DorriVoConstant = DorriVo.Constant.DorriVoConstant;
using Constants = DorriVo.Constant.Constants;
using System.Web;
using System.Security.Policy;
using System.Windows.Forms;
using DialogResult = DorriVo.Entities.Enums.DialogResult;
using Newtonsoft.Json;
using NORVITRO.Utilities;
using NORVITRO.ViewModels.Meeting;
using NORVITRO.Services.Interfaces;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Models;

namespace NORVITRO.ViewModels.Webinar
{
    using Properties = DorriVo.Common.Properties;

    public class ListingWebinarViewModel : ListingMeetingsViewModel
    {
        /// <summary>
        /// Identity passed to every Logger call in this class, so log entries can be traced back to
        /// this view model.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(ListingWebinarViewModel) };
        /// <summary>
        /// Kept for PrepareMeetingList, which turns raw MeetingDetailDto lists into the
        /// BindableMeetingDto items shown in EventsBindingList.
        /// </summary>
        private readonly IJoinMeetingModel _joinMeetingModel;
        /// <summary>
        /// Fires every 55 seconds while the network is up. TimerCallback only reloads when the
        /// webinar page is current and events are already cached.
        /// </summary>
        private readonly System.Timers.Timer _refreshTimer;
        /// <summary>
        /// Last network availability seen by OnInternetNetworkAvailabilityChanged. It starts as
        /// true, so a first "available" notice is ignored and only real changes start or stop the
        /// timer.
        /// </summary>
        private bool _networkState = true;
        public bool IsLoad { get; set; } = true;

        public Popup InvitePanelist { get; set; }
        public Popup InviteAttendee { get; set; }

        private ObservableCollection<BindableMeetingDto> _eventsBindingList;
        private string _eventCustomiseLink = string.Empty;
        /// <summary>
        /// Items shown in the list. UpdateDashboardEventDetails and ViewPastEventsMethod update it
        /// in place through ManipulateMeetingsBindingList, and PrepareBindableList or
        /// UpdateDashboardEventDetails clear it when there are no events.
        /// </summary>
        public ObservableCollection<BindableMeetingDto> EventsBindingList
        {
            get => _eventsBindingList;
            set
            {
                _eventsBindingList = value;
                RaisePropertyChanged(() => EventsBindingList);
            }
        }

        private bool _isNoUpcomingWebinar;
        /// <summary>
        /// Set at the end of PrepareBindableList, from whether the rebuilt binding list is empty.
        /// </summary>
        public bool IsNoUpcomingWebinar
        {
            get => _isNoUpcomingWebinar;
            set
            {
                _isNoUpcomingWebinar = value;
                RaisePropertyChanged(() => IsNoUpcomingWebinar);
            }
        }

        private bool _registrationOptionsVisible;
        /// <summary>
        /// Set by PopulateForWebinar to the selected webinar's registration.enabled flag.
        /// </summary>
        public bool RegistrationOptionsVisible
        {
            get => _registrationOptionsVisible;
            set
            {
                _registrationOptionsVisible = value;
                RaisePropertyChanged(() => RegistrationOptionsVisible);
            }
        }

        private bool _approvalOptionVisible;
        /// <summary>
        /// True only when registration is enabled and auto-approve is not set. PopulateForWebinar
        /// keeps this rule.
        /// </summary>
        public bool ApprovalOptionVisible
        {
            get => _approvalOptionVisible;
            set
            {
                _approvalOptionVisible = value;
                RaisePropertyChanged(() => ApprovalOptionVisible);
            }
        }

        private bool _isBrandingUrlMode;
        /// <summary>
        /// Copied from AppConfig.BrandingUrlInfo.isUrlBrandingPreview each time
        /// LoadGridDetailsMethod runs. It is false when the config or branding info is missing.
        /// </summary>
        public bool IsBrandingUrlMode
        {
            get => _isBrandingUrlMode;
            set
            {
                _isBrandingUrlMode = value;
                RaisePropertyChanged(() => IsBrandingUrlMode);
            }
        }

        private string _upcomingPreviousWebinarText;
        public string UpcomingPreviousWebinarText
        {
            get => _upcomingPreviousWebinarText;
            set
            {
                _upcomingPreviousWebinarText = value;
                RaisePropertyChanged(() => UpcomingPreviousWebinarText);
            }
        }

        private ObservableCollection<DisplayRecodingItem> _recordingList;
        public ObservableCollection<DisplayRecodingItem> RecordingList
        {
            get => _recordingList;
            set
            {
                _recordingList = value;
                RaisePropertyChanged(() => RecordingList);
            }
        }

        private bool isHost;
        /// <summary>
        /// True when the selected webinar's host id equals the signed-in user's profile id. See
        /// PopulateForWebinar.
        /// </summary>
        public bool IsHost
        {
            get => isHost;
            set
            {
                isHost = value;
                RaisePropertyChanged(() => IsHost);
            }
        }

        /// <summary>
        /// URL built by formatting EventCustomiseUrl with the selected meeting id. It is refreshed
        /// both on selection and just before the customise page opens.
        /// </summary>
        public string EventCustomiseLink
        {
            get => _eventCustomiseLink;
            set
            {
                _eventCustomiseLink = value;
                RaisePropertyChanged(() => EventCustomiseLink);
            }
        }

        private bool _viewCalendarEvents;

        /// <summary>
        /// Shows or hides the calendar. LoadGridDetailsMethod sets it to true, TodayEventsMethod
        /// sets it to false, and EventsCalendarMethod flips it.
        /// </summary>
        public bool ViewCalendarEvents
        {
            get => _viewCalendarEvents;
            set
            {
                _viewCalendarEvents = value;
                RaisePropertyChanged(() => ViewCalendarEvents);
            }
        }

        private bool _noUpcomingEvents;
        /// <summary>
        /// First set in WebinarListLoad from the unfiltered calendar result, then set again in
        /// PrepareBindableList from the final binding list.
        /// </summary>
        public bool NoUpcomingEvents
        {
            get => _noUpcomingEvents;
            set
            {
                _noUpcomingEvents = value;
                RaisePropertyChanged(() => NoUpcomingEvents);
            }
        }

        private string _dowloadType = string.Empty;
        /// <summary>
        /// Capitalised label of the file kind being downloaded, such as "Attendees" or "Qnas".
        /// DownloadFileCallback uses it to word the toast.
        /// </summary>
        public string DowloadType
        {
            get => _dowloadType;
            set
            {
                _dowloadType = value;
                RaisePropertyChanged(() => DowloadType);
            }
        }

        /// <summary>
        /// Marks the constructor the MvvmLight container should use.
        /// </summary>
        [PreferredConstructor]
        public ListingWebinarViewModel(IScheduleService iScheduleService, IConferenceService videoHelperService, IProfileService profileService, IScheduleModel scheduleModel, IDialogService dialogService, ISocketService socketService, IJoinMeetingModel joinMeetingModel, IServiceUtility serviceUtility, IFavouriteModel favouriteModel)
            : base(iScheduleService, profileService, scheduleModel, dialogService, socketService, joinMeetingModel, serviceUtility, favouriteModel)
        {
            _joinMeetingModel = joinMeetingModel;

            // The timer starts as soon as the view model is built, and AutoReset makes it fire
            // again every 55000 ms until the network handler stops it.
            _refreshTimer = new System.Timers.Timer
            {
                Interval = (int)TimeSpan.FromSeconds(55).TotalMilliseconds
            };

            _refreshTimer.Elapsed += TimerCallback;
            _refreshTimer.AutoReset = true;
            _refreshTimer.Start();
            // Subscribes to a resume notice so the list and calendar can be rebuilt after the
            // device wakes. See DateChanged_DeviceOnChanged.
            NetworkEventsObserver.PowerModeOnChanged += DateChanged_DeviceOnChanged;

            // Starts with an empty collection so later Clear calls and in-place updates always
            // have a target.
            EventsBindingList = new ObservableCollection<BindableMeetingDto>();
        }
        /// <summary>
        /// Each command property below builds a new RelayCommand every time it is read. The bound
        /// view holds whichever instance it read.
        /// </summary>
        public ICommand UpcomingListLoadedCommand => new RelayCommand(async () =>
        {
            await LoadGridDetailsMethod();
        });
        public ICommand CreateNewWebinarCommand => new RelayCommand(() =>
        {
            CreateNewWebinar();
        });

        public ICommand CopyInvitationURLCommand => new RelayCommand(() => CopyInvitationURLMethod(true));

        public ICommand CopyRegistrationURLCommand => new RelayCommand(() => CopyInvitationURLMethod(false));

        public ICommand CustomiseCommand => new RelayCommand(() => CustomiseCommandMethod());
        public ICommand DownloadMeetingRecordingsCommand => new RelayCommand(async () => await DownloadMeetingRecordingsMethod());
        public ICommand ManualRegisteredViewUriCommand => new RelayCommand(() => ManualRegisteredViewUriCommandMethod());

        /// <summary>
        /// The string passed here picks the file kind. "registered" becomes an attendee download
        /// with registered set to true. See DownloadWebinarFiles(string).
        /// </summary>
        public ICommand AttendeesDownloadCommand => new RelayCommand(async () => await DownloadWebinarFiles("attendees"));
        public ICommand CommentsDownloadCommand => new RelayCommand(async () => await DownloadWebinarFiles("comments"));
        public ICommand QADownloadCommand => new RelayCommand(async () => await DownloadWebinarFiles("qnas"));
        public ICommand TotalRegDownloadCommand => new RelayCommand(async () => await DownloadWebinarFiles("registered"));
        public ICommand TodayEventsCommand => new RelayCommand(async () => await TodayEventsMethod());
        public ICommand EventsCalendarCommand => new RelayCommand(() => EventsCalendarMethod());
        public ICommand ViewPastCalendarEventsCommand => new RelayCommand(() => ViewPastCalendarEventsMethod());
        /// <summary>
        /// The command parameter is the id of the webinar row the user clicked.
        /// </summary>
        public ICommand StartWebinarClick => new RelayCommand<string>(async (string _id) => { await StartWebinar(_id); });
        /// <summary>
        /// Does nothing while a meeting is already in progress or when no item is selected.
        /// Otherwise it switches the selection to the given id, hands off to the base IsWebinar
        /// flow, and brings the app window to the front. Any exception is logged with the
        /// start-meeting analytics tags and is not rethrown.
        /// </summary>
        private async Task StartWebinar(string id = null)
        {
            try
            {
                if (IsMeetingInProgress() || SelectedMeetingItem is null)
                {
                    return;
                }
                SetSelectedMeeting(id);
                await IsWebinar();
                ServiceUtility.BringAppToForeGround(true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, GAConstants.GA_StartMeeting, ex, null, nameof(StartWebinar));
            }
        }
        /// <summary>
        /// Opens the configured event-creation URL with the shell's default handler, then brings
        /// the app to the front.
        /// </summary>
        private void CreateNewWebinar()
        {
            try
            {
                Process.Start(GlobalInstance.AppConfig.EventsUrlInfo.EventCreateUrl);
                ServiceUtility.BringAppToForeGround(true);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e, nameof(CreateNewWebinar));
            }
        }
        /// <summary>
        /// Maps the command's file kind to the API type and the registered flag. For example,
        /// "registered" becomes type "attendees" with registered true, and DowloadType becomes
        /// "Attendees". "qnas" falls to the default case and stays "qnas" with registered false.
        /// The loader stays visible until the folder dialog and the download request have finished.
        /// </summary>
        private async Task DownloadWebinarFiles(string type)
        {
            try
            {
                LoaderVisibility = true;
                bool registered;
                // Only the switch uses the lowercased value. In the default case, type keeps the
                // case it came in with.
                switch (type.ToLowerInvariant())
                {
                    case "btnattendees":
                        registered = false;
                        type = "attendees";
                        break;
                    case "btnregisteredattendees" or "registered":
                        registered = true;
                        type = "attendees";
                        break;
                    default:
                        registered = false;
                        break;
                }

                // Nothing is downloaded without a selected webinar. The loader is still hidden in
                // the finally block.
                if (SelectedMeetingItem != null)
                {
                    DowloadType = string.Empty;
                    // Capitalises the first letter for display. For example, "comments" becomes
                    // "Comments".
                    DowloadType = type[0].ToString().ToUpper() + type.Substring(1);
                    await DownloadWebinarFiles(type, registered);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(DownloadWebinarFiles));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Asks for a target folder first. If the user cancels, no request is sent to the server.
        /// </summary>
        private async Task DownloadWebinarFiles(string type, bool registered)
        {
            var openFileDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                await DownloadWebinarFilesFor(openFileDialog, type, registered);
            }
        }

        /// <summary>
        /// Tries the download request up to three times. The loop ends at once when the response
        /// reports an error, which is shown in a dialog, or reports success. It repeats only when
        /// the response is null or reports neither.
        /// </summary>
        private async Task DownloadWebinarFilesFor(System.Windows.Forms.FolderBrowserDialog openFileDialog, string type, bool registered)
        {
            const int maxRetryCount = 3;

            for (var retry = 0; retry < maxRetryCount; retry++)
            {
                // For a repeating meeting, the occurrence's actual start time in UTC format is
                // sent so the server can pick that occurrence. For other meetings an empty string
                // is sent.
                var attendeeDownloadtype = SelectedMeetingItem?.IsRepeatMeeting ?? false ? CommonUtility.GetUtcFormatDate(SelectedMeetingItem.ActualStartTime) : string.Empty;
                var response = await _scheduleService.DownloadWebinarFiles(SelectedMeetingItem.Id, type, registered, attendeeDownloadtype);
                if (response?.HasError == true)
                {
                    await DialogService.ShowOkDialog(response.Message, Properties.Resources.DownloadFiles);
                    break;
                }
                else if (response?.Data?.success == true)
                {
                    // Colons are removed from the server-supplied name because Windows file names
                    // cannot contain them, and GetFileName drops any directory part. For example,
                    // "report 10:30.csv" becomes "report 1030.csv".
                    var fileName = Path.GetFileName(response.Data.fileName?.Replace(":", string.Empty));
                    var filePath = Path.Combine(openFileDialog.SelectedPath, fileName);
                    await CheckFileExistsAndStartDownload(filePath, response);
                    break;
                }
            }
        }

        /// <summary>
        /// When a file with that name already exists, the user must confirm before it is replaced.
        /// Otherwise the download starts right away.
        /// </summary>
        private async Task CheckFileExistsAndStartDownload(string filePath, ServiceResult<DownloadFiles> response)
        {
            if (File.Exists(filePath))
            {
                // The dialog's buttons are No and Yes. Only Yes continues to StartDownloadFile.
                var dialogResult = await DialogService.ShowConfirmDialog(string.Format(Properties.Resources.Stroverridefile, response.Data.fileName),
                    Properties.Resources.Filedownload, Properties.Resources.strNo, Properties.Resources.StrYes);
                ChecckdialogResult(dialogResult, response, filePath);
            }
            else
            {
                StartDownloadFile(response, filePath);
            }
        }

        private void ChecckdialogResult(DialogResult dialogResult, ServiceResult<DownloadFiles> response, string filePath)
        {
            if (dialogResult == DialogResult.Yes)
            {
                StartDownloadFile(response, filePath);
            }
        }

        /// <summary>
        /// Returns without downloading when there is no access token or no download URL. Otherwise
        /// it sends the token in the EventTempAuth header and starts an asynchronous file download.
        /// The loader is shown here and hidden again in DownloadFileCallback.
        /// </summary>
        private void StartDownloadFile(ServiceResult<DownloadFiles> response, string filePath)
        {
            if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken) || string.IsNullOrEmpty(response?.Data?.downloadUrl))
            {
                return;
            }

            using (var client = new WebClient())
            {
                client.Headers.Set(Constants.EventTempAuth, DorriVoConstant.Accesstoken);
                Uri uri = new Uri(response?.Data?.downloadUrl);
                LoaderVisibility = true;
                client.DownloadFileCompleted += DownloadFileCallback;
                client?.DownloadFileAsync(uri, filePath);
            }
        }

        /// <summary>
        /// Runs when the WebClient download ends. Whether an error is present picks the failed or
        /// the success message, and each message is filled with DowloadType before the toast is
        /// shown.
        /// </summary>
        private void DownloadFileCallback(object sender, AsyncCompletedEventArgs e)
        {
            LoaderVisibility = false;
            var content = e.Error != null ? string.Format(Properties.Resources.PastEventsDownloadedfailedMsg, DowloadType) : string.Format(Properties.Resources.PastEventsdownloadedMsg, DowloadType);
            ToastNotificationViewModel.DisplayToastMessageWithTitle(Properties.Resources.RecordMeetingdownloadedHeader, content, true);
        }

        /// <summary>
        /// Full reload used when the list view loads. It runs on the UI dispatcher, clears both
        /// cached meeting lists so GetUpcomingMeetingDetails fetches again, and resets the calendar
        /// and selection state. Then it runs the forced webinar reload and, if enabled, the add-to
        /// step at the same time. Errors are logged, and the loader is hidden in the finally block.
        /// </summary>
        private async Task LoadGridDetailsMethod()
        {
            await App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    LoaderVisibility = true;
                    Logger.Instance.Info(_entityIdentification, "Webinar - LoadGridDetailsMethod Started", true);
                    // Two settings must agree before the add-to step runs: the config flag here
                    // and the AddToDorriVo property.
                    var addToTaltalix = GlobalInstance.AppConfig?.AddToDorriVoEnabled ?? false;

                    IsBrandingUrlMode = GlobalInstance.AppConfig?.BrandingUrlInfo?.isUrlBrandingPreview ?? false;
                    GlobalInstance.CalendarDashBoardMeetingDetails = null;
                    GlobalInstance.UpcomingMeetingDetails = null;
                    // GoToMeeting decides whether the calendar date is moved back to today before
                    // the calendar reset message is sent.
                    SetIsGotoMeeting(GoToMeeting);
                    ResetParameters();
                    ViewCalendarEvents = true;

                    // Start both operations in parallel
                    var webinarLoadTask = WebinarLoadMethod(isRefresh: true);
                    // A completed Task.FromResult(true) stands in when the add-to step is off, so
                    // WhenAll can wait on both tasks the same way.
                    var addToTaltalixTask = (AddToDorriVo && addToTaltalix) ? AddtoDorriVo() : Task.FromResult(true);

                    // Await both tasks
                    await Task.WhenAll(webinarLoadTask, addToTaltalixTask);
                    Logger.Instance.Info(_entityIdentification, "Webinar - LoadGridDetailsMethod Started", true);
                }
                catch (Exception httpEx)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(LoadGridDetailsMethod), httpEx, null, nameof(LoadGridDetailsMethod));
                }
                finally
                {
                    LoaderVisibility = false;
                }
            }));
        }
        /// <summary>
        /// The calendar date is reset to today's short-format date only when not going to a
        /// specific meeting. The reset-calendar message is sent in both cases.
        /// </summary>
        private void SetIsGotoMeeting(bool gotoMeeting)
        {
            if (!gotoMeeting)
            {
                GlobalVariables.Instance.CalendarMeetingDate = DateTime.Now.Date.ToString(CommonUtility.GetShortDateFormat());
            }
            MessengerInstance.Send(new ResetWebinarCalendar());
        }

        /// <summary>
        /// Finds the selected meeting in the upcoming-meetings cache. The registration URL is taken
        /// from registration when that is enabled, and from activation otherwise. If the meeting is
        /// not cached, both URLs are left as they were.
        /// </summary>
        protected override void SetInvitationUrls()
        {
            var model = GlobalInstance.UpcomingMeetingDetails.FirstOrDefault(x => x._id == SelectedMeetingItem.Id);
            if (model is not null)
            {
                InvitationURL = model.meetingUrl;
                RegistrationURL = model.Webinar?.registration?.enabled == true ? model.Webinar?.registration?.url : model.Webinar?.activation?.url;
            }
        }

        /// <summary>
        /// The refresh command shows the no-internet handling when offline (passes true) and
        /// otherwise forces a reload from the server.
        /// </summary>
        protected override async Task RefreshCommandMethod()
        {
            if (!IsConnectedToInternet(true))
            {
                return;
            }
            await WebinarLoadMethod(true);
        }

        /// <summary>
        /// Main reload path. It returns early when offline, when a forced logout is pending or when
        /// there is no access token. Because that return sits inside the try block, the finally
        /// block still runs: PrepareBindableList rebuilds from the cached events and the loader is
        /// hidden. Steps run in order: calendar events, then the upcoming cache, then the binding
        /// list for the date. Any error is logged and shown in a dialog.
        /// </summary>
        public async Task WebinarLoadMethod(bool isRefresh = false)
        {
            try
            {
                if (!IsConnectedToInternet(false) || GlobalInstance.ForceLogOut || string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return;
                }
                LoaderVisibility = true;
                IsSelectedMeetingDetailsVisible = false;
                // An empty stored calendar date means today, written in the app's short date
                // format.
                var date = string.IsNullOrEmpty(GlobalInstance.CalendarMeetingDate) ? DateTime.Now.ToString(CommonUtility.GetShortDateFormat()) : GlobalInstance.CalendarMeetingDate;
                DisplayCalendarDate = GetClandarEventDate(date);
                // Plain string match, so it is true only when the date string is exactly today's
                // short-format string.
                ViewTodayPastMeetings = string.Equals(date, DateTime.Now.ToString(CommonUtility.GetShortDateFormat()));
                MeetingDate = Properties.Resources.lblMeetingTodayText + "," + CommonUtility.ToLocalLongDayDate(DateTime.Now.Date, false, false);
                // Dates before today get the "previous webinars" heading. Today and future dates
                // get the "all events" heading.
                AllMeetingMessage = !ViewTodayPastMeetings && DateTime.Parse(date) < DateTime.Today ? Properties.Resources.strPreviousWebinars : Properties.Resources.strAllEvents;
                await WebinarListLoad(date, isRefresh);
                await GetUpcomingMeetingDetails();
                UpdateDashboardEventDetails(date);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(WebinarLoadMethod), ex, null, nameof(WebinarLoadMethod));
                await DialogService.ShowOkDialog(ex.Message, Properties.Resources.GeneralErrorMessage);
            }
            finally
            {
                PrepareBindableList();
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Calls the server only when the cache is missing or empty, or when a refresh is asked
        /// for. NoUpcomingEvents is worked out before non-webinar events are removed, so a day with
        /// only ordinary meetings gives false here. PrepareBindableList later recomputes it from
        /// the final list.
        /// </summary>
        private async Task WebinarListLoad(string date, bool isRefresh)
        {
            if (GlobalInstance.CalendarEventDetails is null || !GlobalInstance.CalendarEventDetails.Any() || isRefresh)
            {
                GlobalInstance.CalendarEventDetails = await GetCalendarMeetingDetails(date, "true");
                NoUpcomingEvents = GlobalInstance.CalendarEventDetails.Count == 0;
                // Keeps only events whose webinar.enabled is true. A missing webinar object counts
                // as not enabled.
                GlobalInstance.CalendarEventDetails = GlobalInstance.CalendarEventDetails.Where(x => x.webinar?.enabled ?? false).ToList();
                if (NoUpcomingEvents)
                {
                    // The empty-list message depends on whether the day is today and whether it
                    // lies in the past.
                    NoMeetingsMessageDisplay = GetDisplayMessage(ViewTodayPastMeetings, DateTime.Parse(date) < DateTime.Today);
                    ResetParameters();
                }
            }
        }

        /// <summary>
        /// Loads the upcoming list only when the cache is null or empty, so LoadGridDetailsMethod
        /// nulls it to force a new fetch. It keeps meetings that end on or after midnight of
        /// today's UTC date. A null service result leaves the cache as it was.
        /// </summary>
        private async Task GetUpcomingMeetingDetails()
        {
            if (GlobalInstance.UpcomingMeetingDetails != null && GlobalInstance.UpcomingMeetingDetails.Any())
            {
                return;
            }
            var upcomingEvents = await _scheduleService.LoadUpcomingEvents();

            if (upcomingEvents is null)
            {
                return;
            }

            var result = upcomingEvents.meetingDetails.Count > 0 ? upcomingEvents.meetingDetails.Where(x => x.endTime >= DateTime.UtcNow.Date).ToList() : new List<MeetingDetailDto>();
            GlobalInstance.UpcomingMeetingDetails = result;

        }

        /// <summary>
        /// Runs after every WebinarLoadMethod call. An empty (non-null) event cache clears the
        /// list. Otherwise today's view is rebuilt and a selection is chosen in this order: the
        /// scheduled meeting id if it is present, then the first item if the old selection has
        /// gone, and otherwise the item in the new list that matches the old selection.
        /// </summary>
        private void PrepareBindableList()
        {
            if (GlobalInstance.CalendarEventDetails != null && !GlobalInstance.CalendarEventDetails.Any())
            {
                EventsBindingList.Clear();
                return;
            }
            ViewPastEventsMethod();
            // Holds the old selection before the rebuilt list replaces the items, so its id can be
            // matched against the new list.
            var selrcttdmettg = SelectedMeetingItem;

            if (!string.IsNullOrEmpty(GlobalInstance.ScheduledMeetingId) && EventsBindingList?.FirstOrDefault(x => x.Id == GlobalInstance.ScheduledMeetingId) != null)
            {
                SelectedMeetingItem = EventsBindingList.FirstOrDefault(x => x.Id == GlobalInstance.ScheduledMeetingId);
                IsSelectedMeetingDetailsVisible = true;
            }
            else if (EventsBindingList?.Count > 0 && !EventsBindingList.Any(x => x.Id == selrcttdmettg?.Id))
            {
                SelectedMeetingItem = EventsBindingList[0];
                IsSelectedMeetingDetailsVisible = true;
            }
            else if (selrcttdmettg != null)
            {
                SelectedMeetingItem = EventsBindingList?.FirstOrDefault(x => x.Id == selrcttdmettg.Id);
            }
            NoUpcomingEvents = EventsBindingList?.Count == 0;
            IsNoUpcomingWebinar = EventsBindingList?.Count == 0;
        }

        /// <summary>
        /// Runs on the UI thread with Invoke because it changes the bound collection. When the date
        /// equals today in yyyy-MM-dd form, it shows either events that end after now or, in past
        /// mode, events that have already ended. Any other date shows all cached events. Items are
        /// sorted by start time and then merged into EventsBindingList.
        /// </summary>
        private void UpdateDashboardEventDetails(string date)
        {
            App.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (GlobalInstance.CalendarEventDetails == null || !GlobalInstance.CalendarEventDetails.Any())
                    {
                        EventsBindingList.Clear();
                        return;
                    }

                    List<BindableMeetingDto> result;
                    if (string.Equals(date, DateTime.Now.ToString("yyyy-MM-dd")) && !ViewPastMeetings)
                    {
                        result = new List<BindableMeetingDto>(_joinMeetingModel.PrepareMeetingList(GlobalInstance.CalendarEventDetails.Where(x => x.endTime >= DateTime.UtcNow).ToList()));
                    }
                    else if (string.Equals(date, DateTime.Now.ToString("yyyy-MM-dd")) && ViewPastMeetings)
                    {
                        result = new List<BindableMeetingDto>(_joinMeetingModel.PrepareMeetingList(GlobalInstance.CalendarEventDetails.Where(x => x.endTime <= DateTime.UtcNow).ToList()));
                    }
                    else
                    {
                        result = new List<BindableMeetingDto>(_joinMeetingModel.PrepareMeetingList(GlobalInstance.CalendarEventDetails));
                    }
                    ManipulateMeetingsBindingList(EventsBindingList, result.OrderBy(x => x.StartDateTime).ToList());
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, "UpdateDashboardMeetingDetails", ex, nameof(UpdateDashboardEventDetails));
                }
            }));
        }

        /// <summary>
        /// Reads the "errors" text from the API's JSON error body and shows it in a general error
        /// dialog. The dialog task is not awaited.
        /// </summary>
        protected override void HandleMeetingApiFailure(string content)
        {
            var errors = JsonConvert.DeserializeObject<Errors>(content);
            var iniviteFailure = errors.errors;
            DialogService.ShowOkDialog(iniviteFailure, Properties.Resources.GeneralErrorMessage);
        }

        /// <summary>
        /// Ignores messages that are not about webinars. Live-stream refreshes also bring the
        /// window to the front before the forced reload, which runs on the UI dispatcher.
        /// </summary>
        protected override void RefreshMessageReceived(MeetingMessage model)
        {
            if (!model.IsWebinar)
            {
                return;
            }
            App.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    if (model?.IsLiveStreamRefresh ?? false)
                    {
                        ServiceUtility.BringAppToForeGround(true);
                    }
                    await WebinarLoadMethod(true);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(RefreshMessageReceived));
                }
            }));
        }

        /// <summary>
        /// Elapsed fires on a thread-pool thread, so the reload is marshalled to the UI dispatcher.
        /// The outer catch logs failures raised while dispatching.
        /// </summary>
        private void TimerCallback(object sender, ElapsedEventArgs e = null)
        {
            try
            {
                App.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    if (CheckUpcomingTabSelected())
                    {
                        await WebinarLoadMethod(true);
                    }
                }));
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, $"ListingMeetingViewModel TimerCallback : {ex}", nameof(TimerCallback));
            }
        }

        /// <summary>
        /// The timer only reloads when the current page is "Webinar", events have already been
        /// loaded and a user profile exists. This stops background refreshes before the first load
        /// and on other pages.
        /// </summary>
        private bool CheckUpcomingTabSelected() => GlobalInstance.CurrentPage == "Webinar" && GlobalInstance.CalendarEventDetails != null &&
                    GlobalInstance.CalendarEventDetails.Any() && GlobalInstance.UserProfile != null;



        /// <summary>
        /// true copies the panelist invite using the "invitePanelistButton" key, with false as the
        /// third argument. false copies the attendee invite using CopyAttendeeInvite, with true as
        /// the third argument.
        /// </summary>
        public void CopyInvitationURLMethod(bool type)
        {
            try
            {
                ScheduleModel.CopyInvitationMethod(type ? "invitePanelistButton" : Constants.CopyAttendeeInvite, SelectedMeetingItem, !type);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(CopyInvitationURLMethod));
            }
        }

        /// <summary>
        /// Looks the id up in the current binding list. If no item matches, the selection becomes
        /// null.
        /// </summary>
        protected override void SetSelectedMeeting(string id)
        {
            SelectedMeetingItem = EventsBindingList?.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Fills the webinar-only detail fields for the selected meeting. For example, registration
        /// enabled with autoApprove false gives RegistrationOptionsVisible true and
        /// ApprovalOptionVisible true. Registration disabled gives false for both.
        /// </summary>
        protected override void PopulateForWebinar(MeetingDetailDto model)
        {
            if (model is null)
            {
                return;
            }

            IsHost = model.hostInfo?._id == GlobalInstance.UserProfile?._id;
            EventCustomiseLink = string.Format(GlobalInstance.AppConfig.EventsUrlInfo.EventCustomiseUrl, SelectedMeetingItem?.Id ?? string.Empty);

            var registrationEnabled = model.Webinar?.registration?.enabled == true;
            if (registrationEnabled)
            {
                var autoApproveEnabled = model.Webinar?.registration?.autoApprove == true;
                ApprovalOptionVisible = !autoApproveEnabled;
            }
            else
            {
                ApprovalOptionVisible = false;
            }

            RegistrationOptionsVisible = registrationEnabled;
        }


        /// <summary>
        /// Calls the base handler first, then acts only when availability really changes. The timer
        /// is started or stopped on the UI dispatcher, and the new state is recorded there.
        /// </summary>
        public override void OnInternetNetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            base.OnInternetNetworkAvailabilityChanged(networkAvailability);

            if (_networkState == networkAvailability.IsAvailable)
            {
                return;
            }

            App.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                _networkState = networkAvailability.IsAvailable;

                if (networkAvailability.IsAvailable)
                {
                    _refreshTimer.Start();
                    Logger.Instance.Info(_entityIdentification, "Timers resumed after internet availability", true);
                }
                else
                {
                    _refreshTimer.Stop();
                    Logger.Instance.Info(_entityIdentification, "Timers stopped due to no internet", true);
                }
            }));
        }



        /// <summary>
        /// Sends a MeetingsModel message for this meeting so its notification can be opened
        /// elsewhere.
        /// </summary>
        protected override void OpenMeetingsNotification(MeetingDetailDto model)
        {
            MessengerInstance.Send(new MeetingsModel(false, false, model, false, true));
        }

        /// <summary>
        /// Finds the selected event's dorrivoId in the event cache and removes its spaces before
        /// asking for recordings. Each recording becomes one display row with its creation time in
        /// local time, for example "05-03-2024 02:05 PM". The rows are sent as a
        /// DisplayRecodingList message. If there are no recordings, a dialog is shown.
        /// </summary>
        private async Task DownloadMeetingRecordingsMethod()
        {
            try
            {
                LoaderVisibility = true;
                var response = await _scheduleService.GetMeetingRecordings(GlobalInstance.CalendarEventDetails?.FirstOrDefault(x => x._id == SelectedMeetingItem?.Id)?.dorrivoId?.Replace(" ", string.Empty));
                List<DisplayRecodingItem> displayRecodingItems = new();
                if (response != null && response.recordings?.Any() == true)
                {
                    foreach (var recording in response.recordings)
                    {
                        var listItems = new DisplayRecodingItem
                        {
                            RecordingName = response.roomName,
                            TimeStamp = recording.dateCreated.ToLocalTime().ToString("dd-MM-yyyy hh:mm tt"),
                            Downloadurl = recording.url,
                            CustomName = recording.customName,
                            DownloadLabel = Properties.Resources.strDownload
                        };
                        displayRecodingItems.Add(listItems);
                    }
                    var displayRecodingList = new DisplayRecodingList();
                    displayRecodingList.RecordingItems = displayRecodingItems;
                    MessengerInstance.Send(displayRecodingList);

                }
                else
                {
                    await DialogService.ShowOkDialog(Properties.Resources.NoRecodingList, Properties.Resources.RecodingListHeader);
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e, nameof(DownloadMeetingRecordingsMethod));
            }
            finally
            {
                // The loader is hidden on every path, including when an exception is thrown.
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// Rebuilds the customise URL from the current selection, with an empty id when nothing is
        /// selected, then opens it. A failure to open is logged.
        /// </summary>
        private void CustomiseCommandMethod()
        {
            try
            {
                EventCustomiseLink = string.Format(GlobalInstance.AppConfig.EventsUrlInfo.EventCustomiseUrl, SelectedMeetingItem?.Id ?? string.Empty);
                Process.Start(EventCustomiseLink);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e, nameof(CustomiseCommandMethod));
            }
        }

        /// <summary>
        /// Formats the manual-registration URL with the selected meeting id and the lowercased
        /// attendees label, then opens it.
        /// </summary>
        private void ManualRegisteredViewUriCommandMethod()
        {
            try
            {
                var meetingDownloadUrl = string.Format(GlobalInstance.AppConfig.EventsUrlInfo.EventManualRegisteredViewUrl, SelectedMeetingItem.Id, Properties.Resources.WebinarAttendeesText.ToLower());
                Process.Start(meetingDownloadUrl);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ManualRegisteredViewUriCommandMethod));
            }
        }

        /// <summary>
        /// Jumps to today: it sets the stored date, hides the calendar, resets state, tells the
        /// calendar to reset and forces a reload.
        /// </summary>
        public async Task TodayEventsMethod()
        {
            GlobalVariables.Instance.CalendarMeetingDate = DateTime.Now.ToString(CommonUtility.GetShortDateFormat());
            ViewCalendarEvents = false;
            ResetParameters();
            MessengerInstance.Send(new ResetWebinarCalendar());
            await WebinarLoadMethod(true);
        }

        private void EventsCalendarMethod()
        {
            ViewCalendarEvents = !ViewCalendarEvents;
        }

        /// <summary>
        /// Parses the stored date with Convert.ToDateTime using the current culture and returns it
        /// as a long date with a day suffix for the header.
        /// </summary>
        private string GetClandarEventDate(string date)
        {
            DateTime convertedDate = Convert.ToDateTime(date);
            return CommonUtility.GetFullDateFormatWithSuffix(convertedDate, true);
        }

        /// <summary>
        /// Opens the configured past-events web page.
        /// </summary>
        private void ViewPastCalendarEventsMethod()
        {
            Process.Start(GlobalInstance.AppConfig.EventsUrlInfo.PastEventsUrl);
        }

        /// <summary>
        /// Acts only when today is shown. It rebuilds the list from the cached events, keeping
        /// ended events in past mode and not-yet-ended events otherwise, sorted by start time.
        /// </summary>
        private void ViewPastEventsMethod()
        {
            if (!ViewTodayPastMeetings)
            {
                return;
            }
            List<BindableMeetingDto> result;
            if (ViewPastMeetings)
            {
                result = new List<BindableMeetingDto>(_joinMeetingModel.PrepareMeetingList(GlobalInstance.CalendarEventDetails?.Where(x => x.endTime <= DateTime.UtcNow).ToList()));
            }
            else
            {
                result = new List<BindableMeetingDto>(_joinMeetingModel.PrepareMeetingList(GlobalInstance.CalendarEventDetails?.Where(x => x.endTime >= DateTime.UtcNow).ToList()));
            }
            ManipulateMeetingsBindingList(EventsBindingList, result.OrderBy(x => x.StartDateTime).ToList());
        }

        /// <summary>
        /// Only a resume notice (true) triggers work: the calendar is reset, and the list is
        /// rebuilt from cached events for today's date in yyyy-MM-dd form, which is the format
        /// UpdateDashboardEventDetails checks for today.
        /// </summary>
        private void DateChanged_DeviceOnChanged(bool resume)
        {
            if (resume)
            {
                var dateNow = DateTime.Now.ToString("yyyy-MM-dd");
                MessengerInstance.Send(new ResetWebinarCalendar());
                UpdateDashboardEventDetails(dateNow);
            }
        }
    }
}
