/*
 * A base view model that tracks internet connectivity through two timers and a static
 * network-availability event, and exposes the result as bindable flags for a no-internet banner. A
 * three-second update timer re-checks connectivity once after a failed check. A no-internet timer,
 * started on the first offline event, switches the banner from a retry prompt to a relaunch prompt
 * if the connection is still down when it fires. The class also finds the selected meeting in the
 * global lists and downloads recordings to a user-chosen folder with toast feedback. It opens or
 * closes overlays through the dialog service or the messenger, and builds context-menu
 * collections.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Constant;
using DorriVo.Common;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Login;
using DorriVo.Entities.Ui.Meetings;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Utilities;
using NORVITRO.ViewModels;
using Common = DorriVo.Common;

namespace NORVITRO.Core
{
    /// <summary>
    /// Holds methods common and can be used by deriving ViewModel.
    /// </summary>
    public class RootViewModel : ViewModelBase, IViewModel
    {
        /// <summary>
        /// Interval after which the periodic internet check is performed.
        /// </summary>
        private readonly System.Timers.Timer _updateTimer;

        /// <summary>
        /// Holds if Progress Bar styles is set - if true the OPB Styles are set.
        /// </summary>
        public bool InProgress { get; set; }

        /// <summary>
        /// Flag indicating whether user is inside meeting window.
        /// </summary>
        public bool InsideMeeting { get; internal set; }

        /// <summary>
        /// The dialog service.
        /// </summary>
        public IDialogService DialogService { get; internal set; }

        /// <summary>
        /// The view associated with this view model.
        /// </summary>
        public IView View { get; set; }

        /// <summary>
        /// Bindable property with IsVisible flag to show or hide applicationloadscreen.
        /// </summary>
        public bool LoaderVisibility
        {
            get
            {
                return _loaderVisibility;
            }
            set
            {
                // The setter acts only on a real change: it broadcasts the new state to other view
                // models first, then raises PropertyChanged.
                if (_loaderVisibility != value)
                {
                    _loaderVisibility = value;
                    
                    //NORVITRO 5814: Send loader visibility state to other view models.
                    Messenger.Default.Send(new LoaderVisibilityModel { LoaderVisibility = value });
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets IsInternetRequiredCheck flag which indicates
        /// whether we are checking internet availability.
        /// </summary>
        public bool IsInternetRequiredCheck
        {
            get
            {
                return _isInternetRequiredCheck;
            }

            set
            {
                _isInternetRequiredCheck = value;

                // Turning the check on hides the banner and starts the three-second update timer,
                // whose callback re-tests the connection. Turning it off stops that timer.
                // PropertyChanged is raised even when the value did not change.
                if (_isInternetRequiredCheck)
                {
                    IsInternetNotAvailable = false;
                    _updateTimer?.Start();
                }
                else
                {
                    _updateTimer?.Stop();
                }

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether InternetNotAvailable is true.
        /// </summary>
        public bool IsInternetNotAvailable
        {
            get
            {
                return _isInternetNotAvailable;
            }
            set
            {
                _isInternetNotAvailable = value;
                RaisePropertyChanged();
            }
        }

        public ToastNotificationViewModel ToastNotificationViewModel
        {
            get
            {
                return _toastNotificationViewModel;
            }
            set
            {
                _toastNotificationViewModel = value;
                RaisePropertyChanged();
            }
        }

        public bool IsNotificationOpen
        {
            get
            {
                return _isNotificationOpen;
            }
            set
            {
                _isNotificationOpen = value;
                RaisePropertyChanged();
            }
        }

        public bool IsNotificationPopup
        {
            get
            {
                return _isNotificationPopup;
            }
            set
            {
                _isNotificationPopup = value;
                RaisePropertyChanged();
            }
        }

        public string RecordMeetingDownloadedMSG
        {
            get
            {
                return _recordMeetingDownloadedMSG;
            }
            set
            {
                _recordMeetingDownloadedMSG = value;
                RaisePropertyChanged();
            }
        }

        public string InternetNotAvailableMessage
        {
            get
            {
                return _internetNotAvailableMessage;
            }
            set
            {
                _internetNotAvailableMessage = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<ContextMenuData> ContextMenuCollection
        {
            get
            {
                return _contextMenuCollection;
            }
            set
            {
                _contextMenuCollection = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Holds the DateTime of time when user hit start.
        /// </summary>
        public DateTime HitStartTime { get; set; }

        /// <summary>
        /// Gets instance of resource loader.
        /// </summary>
        public DorriVoResourceLoader Resources
        {
            get
            {
                return DorriVoResourceLoader.Instance;
            }
        }

        /// <summary>
        /// Gets instance of GlobalVariables class.
        /// </summary>
        public GlobalVariables GlobalInstance
        {
            get
            {
                return GlobalVariables.Instance;
            }
        }

        /// <summary>
        /// Identifies this class in every Logger call it makes.
        /// </summary>
        private readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "RootViewModel" };

        private bool _isInternetRequiredCheck;

        /// <summary>
        /// Handles the retry flow for Internet status available in App
        /// Set this flag to true, when You retry for checking the status of the Internet
        /// Set this flag to false, when You relaunch the app (constants.RelaunchApp)
        /// </summary>
        private bool _isNetworkRetry = true;

        private bool _isInternetNotAvailable;

        private ToastNotificationViewModel _toastNotificationViewModel;

        private bool _loaderVisibility;

        private bool _isNotificationOpen;

        private bool _isNotificationPopup;

        private string _recordMeetingDownloadedMSG = string.Empty;

        private ObservableCollection<ContextMenuData> _contextMenuCollection;

        /// <summary>
        /// Starts as the reconnect prompt. OnInternetCheckTimerElapsed swaps it for the relaunch
        /// text, and ResetNoInternetTimer restores it.
        /// </summary>
        private string _internetNotAvailableMessage = Common.Properties.Resources.strTryReconnecting;


        /// <summary>
        /// an instance of System.Timer interval For checking internet periodically
        /// </summary>
        private System.Timers.Timer _internetCheckTimer;

        public RootViewModel(IDialogService dialogService)
        {
            DialogService = dialogService;

            //NORVITRO-10474 - Instantiate the internet check timer
            this._updateTimer = new System.Timers.Timer();
            // AutoReset is true, but UpdateTimerCallback stops the timer on its first tick, so
            // each Start produces one check.
            this._updateTimer.AutoReset = true;

            // The update timer is executing after 3 seconds will hide the stack panel
            this._updateTimer.Interval = TimeSpan.FromSeconds(3).TotalMilliseconds;
            this._updateTimer.Elapsed += UpdateTimerCallback;

            // The toast view model shares this instance's dialog service and is used for download
            // progress and completion messages.
            this._toastNotificationViewModel = new ToastNotificationViewModel(dialogService);

            // Added this to observe Network connectivity change in NORVITRO-2134
            NetworkEventsObserver.NetworkAvailabilityChanged += OnInternetNetworkAvailabilityChanged;

        }

        public ICommand CloseButtonCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand instance.
                return new RelayCommand(() => CloseOverlayViews());
            }
        }

        public ICommand CheckInternetCommand
        {
            get
            {
                return new RelayCommand(async () => await CheckInternetMethod());
            }
        }

        public ICommand ContextMenuCommand
        {
            get
            {
                return new RelayCommand<string>(async (o) => await ContextMenuMethod(o));
            }
        }

        /// <summary>
        /// Returns the view based on the type of view model
        /// </summary>
        /// <typeparam name="TViewModel">
        /// View Model associated with the element
        /// </typeparam>
        /// <returns></returns>
        protected IView GetView<TViewModel>() where TViewModel : IViewModel
        {
            // Resolves the view through ViewModelLocator, keyed by the view model type.
            return ViewModelLocator.GetView<TViewModel>();
        }

        /// <summary>
        /// Check if the command is allowed to execute.
        /// </summary>
        /// <returns></returns>
        protected virtual bool CanExecuteCommand()
        {
            // Blocks commands while InProgress is set, and logs each blocked attempt.
            if (InProgress)
            {
                Logger.Instance.Info(_entityIdentification, "Returning here since InProgress flag is true", true);
                return false;
            }

            return true;
        }

        protected bool IsMeetingInProgress()
        {
            try
            {
                // An active call needs both CallIsOn and a conference window; otherwise a waiting
                // room counts separately. Each case sends a MeetingInProgressModel, flagged for
                // the waiting room in the second case. Any exception is logged and the method
                // returns false.
                if (GlobalInstance.CallIsOn && GlobalInstance.ConferenceWindow != null)
                {
                    Logger.Instance.Info(_entityIdentification, Common.Properties.Resources.StrUserInCallMsg, true);

                    Messenger.Default.Send(new MeetingInProgressModel());

                    return true;
                }
                else if (GlobalInstance.IsWaitingRoomInProgress)
                {
                    Logger.Instance.Info(_entityIdentification, Common.Properties.Resources.StrUserInCallMsg, true);

                    Messenger.Default.Send(new MeetingInProgressModel { IsWaitingRoom = true });

                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Feedback, GAConstants.GA_SubmitFeedback, ex);
            }

            return false;
        }

        private async Task CheckInternetMethod()
        {
            // While retry is allowed, this re-tests the connection. Once the no-internet timer has
            // cleared _isNetworkRetry, the same command relaunches the app instead.
            if (_isNetworkRetry == true)
            {
                // just for better UI to show tools are doing something
                IsInternetNotAvailable = false;

                // The banner stays hidden for half a second before the result is shown again.
                await Task.Delay(500); // wait for 0.5 sec

                var networkAvailability = CheckingInternet.CheckForInternetConnection(true);
                IsInternetNotAvailable = !networkAvailability.IsAvailable;

                // Clearing the flag also stops the update timer, so this manual result is not
                // overwritten three seconds later.
                IsInternetRequiredCheck = false;
            }
            else
            {
                ServiceUtility.ReLaunchApp(true);
            }
        }

        public virtual void OnInternetNetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            // Marshals the handling onto the UI dispatcher. When App.Current is null, nothing
            // runs.
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    // While a required check is pending, the update timer owns the banner, so the
                    // event does not change it.
                    if (!IsInternetRequiredCheck)
                    {
                        IsInternetNotAvailable = !networkAvailability.IsAvailable;
                    }

                    // Coming online cancels both the pending check and the no-internet timer.
                    // Going offline creates the timer only if none exists, so repeated offline
                    // events do not stack timers.
                    if (networkAvailability.IsAvailable)
                    {
                        IsInternetRequiredCheck = false;
                        ResetNoInternetTimer();
                    }
                    else if (_internetCheckTimer == null)
                    {
                        InitializeNoInternetTimer();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex);
                }
            });
        }

        /// <summary>
        /// Initialize the No internet x minutes timer
        /// </summary>
        private void InitializeNoInternetTimer()
        {
            this._internetCheckTimer = new System.Timers.Timer();
            this._internetCheckTimer.AutoReset = true;
            // The interval comes from config in minutes; for example, 5 minutes is 300000 ms.
            this._internetCheckTimer.Interval = TimeSpan.FromMinutes(GlobalInstance.AppConfig.NoInternetIntervalInMinutes).TotalMilliseconds;
            this._internetCheckTimer.Elapsed += OnInternetCheckTimerElapsed;
            this._internetCheckTimer.Start();
        }

        /// <summary>
        /// Reset the no internet timer
        /// </summary>
        private void ResetNoInternetTimer()
        {
            // Restores the retry path and its message before the timer is torn down.
            _isNetworkRetry = true;
            InternetNotAvailableMessage = Common.Properties.Resources.strTryReconnecting;

            if (this._internetCheckTimer != null)
            {
                this._internetCheckTimer.Stop();
                // The handler is detached before the reference is dropped, so the discarded timer
                // cannot flip the message later.
                this._internetCheckTimer.Elapsed -= OnInternetCheckTimerElapsed;
                this._internetCheckTimer = null;
            }
        }

        private void UpdateTimerCallback(Object sender, System.Timers.ElapsedEventArgs e = null)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so these properties are
            // set from that thread. Stopping first keeps this a single check.
            _updateTimer.Stop();
            IsInternetRequiredCheck = false;
            IsInternetNotAvailable = !CheckingInternet.IsConnectedToInternet();
        }

        /// <summary>
        /// Does a check for internet connection and returns true/false accordingly.
        /// </summary>
        public bool IsConnectedToInternet(bool notifyNoInternet = true)
        {
            bool isConnected = CheckingInternet.IsConnectedToInternet();

            //Only while connecting in meeting
            if (!isConnected & notifyNoInternet)
            {
                IsInternetRequiredCheck = true;
                IsInternetNotAvailable = false;
            }
            else
            {
                IsInternetRequiredCheck = false;
                IsInternetNotAvailable = !isConnected;
            }

            return isConnected;
        }

        /// <summary>
        /// Check if the command with internet dependency is allowed to execute
        /// </summary>
        /// <returns></returns>
        protected virtual bool CanExecuteWithInternetCommand()
        {
            // Any failed check also updates the banner flags as a side effect of
            // IsConnectedToInternet.
            bool isConnected = IsConnectedToInternet();
            if (!isConnected)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get Meeting Detail from selected item - if item is already selected
        /// </summary>
        /// <returns>return the DashboardMeeting object</returns>
        public DashboardMeeting GetMeetingDetail()
        {
            // The three lists are searched in order and the first list holding ScheduledMeetingId
            // wins. A null list counts as no match. If none match, the method returns null.
            if (GlobalInstance.DashBoardMeetingDetails?.Any(ab => ab._id == GlobalInstance.ScheduledMeetingId) ?? false)
            {
                return GlobalInstance.DashBoardMeetingDetails?.FirstOrDefault(ab => ab._id == GlobalInstance.ScheduledMeetingId);
            }

            if (GlobalInstance.CalendarDashBoardMeetingDetails?.Any(ab => ab._id == GlobalInstance.ScheduledMeetingId) ?? false)
            {
                return GlobalInstance.CalendarDashBoardMeetingDetails?.FirstOrDefault(ab => ab._id == GlobalInstance.ScheduledMeetingId);
            }

            if (GlobalInstance.CalendarEventDetails?.Any(ab => ab._id == GlobalInstance.ScheduledMeetingId) ?? false)
            {
                return GlobalInstance.CalendarEventDetails?.FirstOrDefault(ab => ab._id == GlobalInstance.ScheduledMeetingId);
            }

            return null;
        }

        public async Task RecordingdownlodMethod(Recording recoderSelectedItem)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string baseFolder = Path.GetFullPath(folderBrowserDialog.SelectedPath);
                // Colons are removed from customName and .mp4 is appended. For example, "10:30
                // Sync" becomes "1030 Sync.mp4". A null name yields just ".mp4".
                string filePath = Path.GetFullPath(Path.Combine(baseFolder, recoderSelectedItem.customName?.Replace(":", string.Empty) + ".mp4"));
                // The trailing separator stops a folder like C:\Rec from matching a path under
                // C:\Recordings.
                string basePrefix = baseFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

                // A name containing segments such as "..\" can normalize to a path outside the
                // chosen folder. That download is logged and abandoned.
                if (!filePath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Instance.Info(_entityIdentification, "Recording file name resolves outside the selected folder", true);
                    return;
                }

                if (File.Exists(filePath))
                {
                    string validateMsg = string.Format(Common.Properties.Resources.Stroverridefile, recoderSelectedItem?.customName + ".mp4");
                    // Only a Yes answer overwrites the existing file; any other result skips the
                    // download.
                    switch (await DialogService.ShowDialogYesNo(validateMsg,
                                                        Common.Properties.Resources.Filedownload,
                                                        Common.Properties.Resources.strNo,
                                                        Common.Properties.Resources.StrYes))
                    {
                        case DialogResult.Yes:
                            DownloadFileAsync(filePath, recoderSelectedItem?.url);
                            break;
                    }
                }
                else
                {
                    DownloadFileAsync(filePath, recoderSelectedItem?.url);
                }
            }
        }

        private void DownloadFileAsync(string selectedFolder, string downloadurl)
        {
            // Returns silently, without any toast, when there is no access token or URL.
            if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken) || string.IsNullOrEmpty(downloadurl))
            {
                return;
            }

            using (WebClient wc = new WebClient())
            {
                wc.Headers.Set(Constants.EventTempAuth, DorriVoConstant.Accesstoken);
                // new Uri throws UriFormatException for a malformed URL string.
                Uri URL = new Uri(downloadurl);

                // NORVITRO-26609: To Avoid the undesired "download in progress" message flashing on the screen when the download is completed.
                ToastNotificationViewModel.DisplayToastMessageWithTitle(Common.Properties.Resources.RecordMeetingdownloadingHeader, Common.Properties.Resources.InprogressownloadedMsg, isInfo: true);
                // The completion handler picks the success or failure message and shows the final
                // toast.
                wc.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCallback);

                wc?.DownloadFileAsync(URL, selectedFolder);
            }
        }

        private void DownloadFileCallback(object sender, AsyncCompletedEventArgs e)
        {
            // Any error reported by the download, including cancellation errors, selects the
            // failure text.
            RecordMeetingDownloadedMSG = e.Error != null ? Common.Properties.Resources.RecordMeetingdownloadedfailedMsg : Common.Properties.Resources.RecordMeetingdownloadedMsg;

            //NORVITRO-26609: if there is no pe socket message, a "completed" toast message will be shown.
            if (!IsNotificationPopup)
            {
                // The completion toast is skipped when IsNotificationPopup is already set.
                ToastNotificationViewModel.DisplayToastMessageWithTitle(Common.Properties.Resources.RecordMeetingdownloadedHeader, RecordMeetingDownloadedMSG, isInfo: true);
            }
        }

        /// <summary>
        /// Closes the currently opened dialog/userControl
        /// </summary>
        public virtual void CloseOverlayViews(bool isClearAll = false)
        {
            // Closes the overlay first, then asks listeners to close any preview panel.
            DialogService.CloseOverlayViews(isClearAll);
            base.MessengerInstance.Send(new ClosePreviewPanel());
        }

        /// <summary>
        /// Open a view over Root Panel.
        /// 
        /// We are not using the ViewModelLocater since its giving System.OutOfMemoryException in release mode 
        /// </summary>
        /// <param name="view">View</param>        
        public void OpenOverlayViews(dynamic view, bool isAllowsTransparency= true)
        {
            // Any open popup is closed before the overlay request is sent. The message type
            // depends on whether the dialog service is the meeting variant.
            GlobalInstance.CloseCurrentPopup();

            if (DialogService is IMeetingDialogService)
            {
                var openView = new OpenMeetingOverlayView(view);                
                openView.IsAllowsTransparency = isAllowsTransparency;

                Messenger.Default.Send(openView);
            }
            else
            {
                var openView = new OpenOverlayView(view);                
                openView.IsAllowsTransparency = isAllowsTransparency;

                Messenger.Default.Send(openView);
            }

            
        }

        /// <summary>
        /// Event On InternetCheckTimerElapsed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OnInternetCheckTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Fires on every interval until ResetNoInternetTimer runs. It only switches to the
            // relaunch prompt while the banner still reports no connection.
            if (IsInternetNotAvailable)
            {
                this._isNetworkRetry = false;
                InternetNotAvailableMessage = Common.Properties.Resources.Relaunch;
            }
        }

        /// <summary>
        /// The default does nothing. Derived view models handle the Name values they put into the
        /// menu.
        /// </summary>
        public virtual Task ContextMenuMethod(string name)
        {
            return Task.CompletedTask;
        }

        public ObservableCollection<ContextMenuData> AddGenericMeetingMenuItems(string chatName, string videoCallName, string audioCallName)
        {
            ObservableCollection<ContextMenuData> menuCollection = new ObservableCollection<ContextMenuData>();

            // Initialize header list
            if(!(GlobalInstance?.UserProfile?.clientFeatureFlags?.disableChat ?? false))
            {
                // Chat is listed first unless disableChat is true. A null profile or flags object
                // leaves chat in the menu.
                menuCollection.Add(new ContextMenuData { Label = Common.Properties.Resources.strChat, Name = chatName });
            }
            menuCollection.Add(new ContextMenuData { Label = Common.Properties.Resources.strVideoCall, Name = videoCallName });
            menuCollection.Add(new ContextMenuData { Label = Common.Properties.Resources.strAudioCall, Name = audioCallName });

            return menuCollection;
        }

        public ObservableCollection<ContextMenuData> AddVCMeetingMenuItems(string videoCallName, string audioCallName)
        {
            // Always exactly two entries, video then audio, with no chat item.
            ObservableCollection<ContextMenuData> menuCollection = new ObservableCollection<ContextMenuData>
            {
                new ContextMenuData { Label = Common.Properties.Resources.strVideoCall, Name = videoCallName },
                new ContextMenuData { Label = Common.Properties.Resources.strAudioCall, Name = audioCallName }
            };

            return menuCollection;
        }
    }
}
