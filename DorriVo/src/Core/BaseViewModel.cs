/*
 * Base view model that the program's view models extend; it bundles shared services, an
 * internet-availability banner, local media device selection, overlay and presence helpers. The
 * constructor resolves most services from SimpleIoc and listens for socket-reset messages and
 * network availability events. Internet state moves through IsInternetRequiredCheck,
 * IsInternetNotAvailable and InternetNotAvailableMessage: a three-second timer defers a recheck,
 * and a minutes-long timer later turns the retry command into an app relaunch. Device properties
 * and the DeviceManager_on handlers forward to a protected DeviceManager that derived classes must
 * assign, and to the TaltalixCallWrapper singleton. Other helpers send Messenger messages for the
 * loader, overlays and meeting-in-progress notices.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Utilities;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Login;
using DorriVo.MediaEngine;
using DorriVo.MediaEngine.Conference;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Services.SocketLayer;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using DorriVo.Common.Properties;
using Connector.Model;

namespace NORVITRO.Core
{
    /// <summary>
    /// A class to be used as the base for all the ViewModels in the application.
    /// Provides common functionality/attributes for all ViewModel classes.
    /// </summary>
    public class BaseViewModel : ViewModelBase, IViewModel
    {
        /// <summary>
        /// Static and shared by every instance, so all log entries written from this class carry
        /// the same entity name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "BaseViewModel"
        };

        /// <summary>
        /// Set from outside the class; it is never read here.
        /// </summary>
        public IView View { get; set; }

        /// <summary>
        /// Flag that indicates whether a command is in progress or not.
        /// </summary>
        public bool InProgress { get; set; }

        /// <summary>
        /// Both properties return the process-wide singletons on each read instead of holding a
        /// copy.
        /// </summary>
        public GlobalVariables GlobalInstance => GlobalVariables.Instance;
        public DorriVoResourceLoader Resources => DorriVoResourceLoader.Instance;

        /// <summary>
        /// Created in the constructor and started only through the IsInternetRequiredCheck setter;
        /// its callback stops it, so each start gives one recheck three seconds later despite
        /// AutoReset.
        /// </summary>
        private readonly System.Timers.Timer _updateTimer;
        /// <summary>
        /// Null while no outage is being timed; OnInternetNetworkAvailabilityChanged uses the null
        /// check so that repeated "down" events do not create a second timer.
        /// </summary>
        private System.Timers.Timer _internetCheckTimer;
        /// <summary>
        /// True means the retry command checks the connection again; OnInternetCheckTimerElapsed
        /// sets it to false after a long outage, which makes the same command relaunch the app
        /// instead.
        /// </summary>
        private bool _isNetworkRetry = true;
        protected DeviceManager _mDeviceManager;
        /// <summary>
        /// Lock shared with derived classes; it guards preview-label work on the selected camera.
        /// </summary>
        protected volatile object _syncRoot = new object();

        //Meeting Detail/Features
        private DateTime _hitStartTime;

        //Additional Attributes

        private ObservableCollection<SelectedParticipantDto> _selectedUsers;
        public DateTime HitStartTime
        {
            get => _hitStartTime;
            set
            {
                _hitStartTime = value;
                RaisePropertyChanged(() => HitStartTime);
            }
        }

        #region Service Properties

        public IDialogService DialogService { get; }

        public ICallingService CallingService { get; }
        public IProfileService ProfileService { get; }
        public IRoomConnectStatus RoomConnectService { get; }
        public ISocketService SocketService { get; set; }
        #endregion Service Properties

        #region Notification

        public ObservableCollection<SelectedParticipantDto> SelectedUsers
        {
            get => _selectedUsers;
            set
            {
                _selectedUsers = value;
                // Raised by string name, unlike the expression-based notifications elsewhere, so
                // renaming the property needs this string updated too.
                RaisePropertyChanged("SelectedUsers");
            }
        }

        private string _fillType;

        public string FillType
        {
            get => _fillType;
            set
            {
                _fillType = value;
                RaisePropertyChanged(() => FillType);
            }
        }

        private bool _isNotificationOpen;

        public bool IsNotificationOpen
        {
            get => _isNotificationOpen;
            set
            {
                _isNotificationOpen = value;
                RaisePropertyChanged(() => IsNotificationOpen);
            }
        }

        private bool? _isChatAttachmentEnable;

        public bool? IsChatAttachmentEnable
        {
            get => _isChatAttachmentEnable;
            set
            {
                _isChatAttachmentEnable = value;
                RaisePropertyChanged(() => IsChatAttachmentEnable);
            }
        }

        private bool _isAttachmentButtonVisible = true;
        public bool IsAttachmentButtonVisible
        {
            get => _isAttachmentButtonVisible;
            set
            {
                _isAttachmentButtonVisible = value;
                RaisePropertyChanged(() => IsAttachmentButtonVisible);
            }
        }

        private bool _isGSPanelOpen;

        public bool IsGSPanelOpen
        {
            get => _isGSPanelOpen;
            set
            {
                _isGSPanelOpen = value;
                RaisePropertyChanged(() => IsGSPanelOpen);
            }
        }

        private bool _loaderVisibility;

        public bool LoaderVisibility
        {
            get => _loaderVisibility;
            set
            {
                // Only a real change is acted on, so setting the same value twice sends no
                // duplicate LoaderVisibilityModel message.
                if (_loaderVisibility != value)
                {
                    _loaderVisibility = value;
                    // The message goes out before the property notification, so Messenger
                    // listeners learn of the change no later than bound views.
                    Messenger.Default.Send(new LoaderVisibilityModel { LoaderVisibility = value });
                    RaisePropertyChanged(() => LoaderVisibility);
                }
            }
        }

        #endregion Notification

        /// <summary>
        /// The dialog service is the only injected dependency; the other four services come from
        /// SimpleIoc, so they must be registered before any view model is built.
        /// </summary>
        public BaseViewModel(IDialogService dialogService)
        {
            DialogService = dialogService;
            CallingService = SimpleIoc.Default.GetInstance<ICallingService>();
            ProfileService = SimpleIoc.Default.GetInstance<IProfileService>();
            RoomConnectService = SimpleIoc.Default.GetInstance<IRoomConnectStatus>();
            SocketService = SimpleIoc.Default.GetInstance<ISocketService>();
            // When a ResetSocketConnectionModel message arrives, SocketService is swapped for the
            // new instance it carries.
            MessengerInstance.Register<ResetSocketConnectionModel>(this,
                model => ResetSocketConnection(model));
            // The interval is 3 seconds, so 3000 ms; the timer is created stopped.
            _updateTimer = new System.Timers.Timer
            {
                AutoReset = true,
                Interval = TimeSpan.FromSeconds(3).TotalMilliseconds
            };
            _updateTimer.Elapsed += UpdateTimerCallback;
            //Subscribe the network events observer for Internet up/down events
            NetworkEventsObserver.NetworkAvailabilityChanged += OnInternetNetworkAvailabilityChanged;
        }

        protected IView GetView<TViewModel>() where TViewModel : IViewModel
        {
            return ViewModelLocator.GetView<TViewModel>(false);
        }

        #region Internet CommandHandlers

        private string _internetNotAvailableMessage = DorriVo.Common.Properties.Resources.strTryReconnecting;

        /// <summary>
        /// Each read of this property builds a new RelayCommand around the same handler.
        /// </summary>
        public ICommand CheckInternetCommand => new RelayCommand(async () => await CheckInternetMethod());

        /// <summary>
        /// With retry allowed, the banner is hidden for half a second and then shown again only if
        /// the check still finds no connection; once the long-outage timer has cleared
        /// _isNetworkRetry, the same command relaunches the app.
        /// </summary>
        private async Task CheckInternetMethod()
        {
            if (_isNetworkRetry)
            {
                IsInternetNotAvailable = false;
                await Task.Delay(500);

                var networkAvailability = CheckingInternet.CheckForInternetConnection(check: true, includeVpn: false);
                IsInternetNotAvailable = !networkAvailability.IsAvailable;
                // Clearing the flag also stops the deferred recheck timer, so it cannot overwrite
                // the result just computed.
                IsInternetRequiredCheck = false;
            }
            else
            {
                ServiceUtility.ReLaunchApp(true);
            }
        }

        /// <summary>
        /// Called from the network observer; the body is sent through the application dispatcher
        /// and any exception is logged instead of being thrown back to the caller.
        /// </summary>
        public virtual void OnInternetNetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    // While a deferred recheck is pending, the event leaves the banner alone so
                    // the three-second grace period set by IsConnectedToInternet is kept.
                    if (!IsInternetRequiredCheck)
                    {
                        IsInternetNotAvailable = !networkAvailability.IsAvailable;
                    }
                    // Coming back online clears the pending check and tears down the long-outage
                    // timer; going offline starts that timer only if none is running.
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
                    Logger.Instance.LogError(_entityIdentification, ex.ToString(), "OnInternetNetworkAvailabilityChanged");
                }
            });
        }

        /// <summary>
        /// The interval comes from configuration in minutes; for example a value of 2 gives 2 × 60
        /// 000 = 120 000 ms. AutoReset keeps it firing until ResetNoInternetTimer stops it.
        /// </summary>
        private void InitializeNoInternetTimer()
        {
            _internetCheckTimer = new System.Timers.Timer
            {
                AutoReset = true,
                Interval = TimeSpan.FromMinutes(GlobalInstance.AppConfig.NoInternetIntervalInMinutes).TotalMilliseconds
            };
            _internetCheckTimer.Elapsed += OnInternetCheckTimerElapsed;
            _internetCheckTimer.Start();
        }

        /// <summary>
        /// Restores the retry behaviour and the reconnect message, then stops and unhooks the timer
        /// before dropping it, so no late Elapsed call switches the message to relaunch.
        /// </summary>
        private void ResetNoInternetTimer()
        {
            _isNetworkRetry = true;
            InternetNotAvailableMessage = DorriVo.Common.Properties.Resources.strTryReconnecting;
            if (_internetCheckTimer != null)
            {
                _internetCheckTimer.Stop();
                _internetCheckTimer.Elapsed -= OnInternetCheckTimerElapsed;
                _internetCheckTimer = null;
            }
        }
        /// <summary>
        /// Acts only if the banner is still showing when the interval passes; from then on
        /// CheckInternetMethod relaunches the app instead of retrying.
        /// </summary>
        private void OnInternetCheckTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (IsInternetNotAvailable)
            {
                _isNetworkRetry = false;
                InternetNotAvailableMessage = DorriVo.Common.Properties.Resources.Relaunch;
            }
        }

        private bool _isInternetRequiredCheck;

        /// <summary>
        /// Runs once per start: it stops its own timer, ends the pending check and sets the banner
        /// from a fresh connectivity test.
        /// </summary>
        private void UpdateTimerCallback(object sender, ElapsedEventArgs e = null)
        {
            _updateTimer.Stop();
            IsInternetRequiredCheck = false;
            IsInternetNotAvailable = !CheckingInternet.IsConnectedToInternet();
        }

        /// <summary>
        /// Setting true starts the three-second recheck timer and setting false stops it, so this
        /// flag also marks whether a deferred recheck is pending.
        /// </summary>
        public bool IsInternetRequiredCheck
        {
            get => _isInternetRequiredCheck;
            set
            {
                _isInternetRequiredCheck = value;
                if (_isInternetRequiredCheck)
                {
                    _updateTimer?.Start();
                }
                else
                {
                    _updateTimer?.Stop();
                }
                RaisePropertyChanged(() => IsInternetRequiredCheck);
            }
        }

        #region IsInternetNotAvailable

        private bool _isInternetNotAvailable;

        public bool IsInternetNotAvailable
        {
            get => _isInternetNotAvailable;
            set
            {
                _isInternetNotAvailable = value;
                RaisePropertyChanged(() => IsInternetNotAvailable);
            }
        }
        #endregion IsInternetNotAvailable
        /// <summary>
        /// Returns the raw connectivity result. When offline and notifying, the banner is hidden
        /// and the three-second recheck is armed; otherwise any pending check is cancelled and the
        /// banner mirrors the result at once. For example, offline with notifyNoInternet false sets
        /// IsInternetNotAvailable to true immediately.
        /// </summary>
        public bool IsConnectedToInternet(bool notifyNoInternet = true)
        {
            bool isConnected = CheckingInternet.IsConnectedToInternet();
            // The non-short-circuit & is used here; both operands are plain booleans, so the
            // result is the same as with &&.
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
        /// Guard for commands that need the network; an offline result also arms the deferred
        /// banner through IsConnectedToInternet.
        /// </summary>
        protected virtual bool CanExecuteWithInternetCommand()
        {
            if (!IsConnectedToInternet(notifyNoInternet: true))
            {
                return false;
            }

            return true;
        }

        #region Additional Properties

        public string InternetNotAvailableMessage
        {
            get => _internetNotAvailableMessage;
            set
            {
                _internetNotAvailableMessage = value;
                RaisePropertyChanged(() => InternetNotAvailableMessage);
            }
        }

        #endregion Additional Properties

        #endregion Internet CommandHandlers

        private ObservableCollection<ContextMenuData> _contextMenuCollection;
        public ObservableCollection<ContextMenuData> ContextMenuCollection
        {
            get => _contextMenuCollection;
            set
            {
                _contextMenuCollection = value;
                RaisePropertyChanged(() => ContextMenuCollection);
            }
        }
        /// <summary>
        /// Forwards the string command parameter to the overridable ContextMenuMethod; the base
        /// version does nothing and returns a completed task.
        /// </summary>
        public ICommand ContextMenuCommand => new RelayCommand<string>(async (o) =>
        {
            await ContextMenuMethod(o);
        });

        public virtual Task ContextMenuMethod(string menuParameter) { return Task.CompletedTask; }

        #region Devices

        /// <summary>
        /// Returns false unless configuration enables virtual backgrounds. With it enabled, the
        /// result is true when no user profile is loaded, and otherwise true only when the
        /// profile's media engine preference equals Constants.Agora.
        /// </summary>
        public bool IsChangeBackgroundSupported()
        {

            if (BaseGlobalVariables.Instance.AppConfig?.IsVirtualBackgroundEnabled == true)
            {
                // Check if user profile is avialable or not
                if (GlobalInstance.UserProfile != null)
                {
                    return (GlobalInstance.UserProfile?.mediaEnginePreference == DorriVo.Constant.Constants.Agora);
                }
                return true;
            }

            return false;
        }


        #region ConnectionState

        private ConnectionState _connectionState;

        /// <summary>
        /// Every set is logged, including sets that repeat the current state.
        /// </summary>
        public ConnectionState RoomConnectState
        {
            get => _connectionState;
            set
            {
                _connectionState = value;
                Logger.Instance.Info(_entityIdentification, $"Set conference connection state={value}", methodName: nameof(RoomConnectState));
                RaisePropertyChanged(() => RoomConnectState);
            }
        }

        #endregion ConnectionState

        #region Audio Video

        private bool _isAudio;
        public bool IsAudio
        {
            get => _isAudio;
            set
            {
                _isAudio = value;
                RaisePropertyChanged(() => IsAudio);
            }
        }

        private bool _isVideo;
        public bool IsVideo
        {
            get => _isVideo;
            set
            {
                _isVideo = value;
                RaisePropertyChanged(() => IsVideo);
            }
        }
        #endregion

        #region IsPageAudioSelected

        private bool _isPageAudioSelected = true;

        public bool IsPageAudioSelected
        {
            get => _isPageAudioSelected;
            set
            {
                _isPageAudioSelected = value;
                RaisePropertyChanged(() => IsPageAudioSelected);
            }
        }
        #endregion

        #region Audio Processing

        private bool _isAudioProcessingDisabled;

        public bool IsAudioProcessingDisabled
        {
            get => _isAudioProcessingDisabled;
            set
            {
                _isAudioProcessingDisabled = value;
                RaisePropertyChanged(() => IsAudioProcessingDisabled);
                // Besides notifying bindings, each set copies the value to the global settings and
                // pushes it to the call wrapper, even when the value has not changed.
                GlobalInstance.IsAudioProcessingDisabled = value;
                TaltalixCallWrapper.GetInstance().UpdateAudioProcessingInVidyo(GlobalInstance.IsAudioProcessingDisabled);
            }
        }

        /// <summary>
        /// Audio processing is re-applied only when the wrapper accepts the new speaker; the
        /// microphone handler below follows the same rule.
        /// </summary>
        protected void DeviceManager_onSpeakerSelected()
        {
            if (TaltalixCallWrapper.GetInstance().SelectLocalSpeakerAsync(_mDeviceManager.SelectedSpeaker))
            {
                TaltalixCallWrapper.GetInstance().UpdateAudioProcessingInVidyo(GlobalInstance.IsAudioProcessingDisabled);
            }
        }

        protected void DeviceManager_onMicrophoneSelected()
        {
            if (TaltalixCallWrapper.GetInstance().SelectLocalMicrophoneAsync(_mDeviceManager.SelectedMicroPhone))
            {
                TaltalixCallWrapper.GetInstance().UpdateAudioProcessingInVidyo(GlobalInstance.IsAudioProcessingDisabled);
            }
        }

        /// <summary>
        /// When the wrapper accepts the camera, the preview label is refreshed under _syncRoot.
        /// GetPreviewLable takes the same lock again, which C# lock allows on the same thread.
        /// </summary>
        protected void DeviceManager_onCameraSelected()
        {
            if (TaltalixCallWrapper.GetInstance().SelectLocalCameraAsync(_mDeviceManager.SelectedCamera))
            {
                lock (_syncRoot)
                {
                    // Checked inside the lock so the camera read for logging and labelling is the
                    // one tested here.
                    if (_mDeviceManager.SelectedCamera != null)
                    {
                        Logger.Instance.Info(_entityIdentification, $"BaseViewModel::SelectedCamera.set({_mDeviceManager.SelectedCamera.DisplayName})", methodName: nameof(DeviceManager_onCameraSelected));
                        _mDeviceManager.SelectedCamera.SetPreviewLabel(GetPreviewLable());
                    }
                }

            }
        }


        /// <summary>
        /// Reads false whenever no app configuration is loaded.
        /// </summary>
        public bool IsAudioProcessingFeatureEnabled => GlobalInstance.AppConfig?.isAudioProcessingFeatureEnabled ?? false;

        #endregion

        #region Media devices

        /// <summary>
        /// The getters below return null while _mDeviceManager is unassigned, but the setters
        /// dereference it directly, so a derived class must assign it before any device is set.
        /// </summary>
        public ObservableCollection<LocalCameraModel> LocalCameras => _mDeviceManager?.LocalCameras;

        public LocalMicrophoneModel SelectedMicroPhone
        {
            get => _mDeviceManager?.SelectedMicroPhone;
            set
            {
                _mDeviceManager.SelectedMicroPhone = value;
                RaisePropertyChanged(nameof(SelectedMicroPhone));
            }

        }

        public LocalSpeakerModel SelectedSpeaker
        {
            get => _mDeviceManager?.SelectedSpeaker;
            set
            {
                _mDeviceManager.SelectedSpeaker = value;
                RaisePropertyChanged(nameof(SelectedSpeaker));
            }
        }

        public LocalCameraModel SelectedCamera
        {
            get => _mDeviceManager?.SelectedCamera;
            set
            {
                _mDeviceManager.SelectedCamera = value;
                RaisePropertyChanged(nameof(SelectedCamera));
            }
        }

        #endregion

        #region Stream states

        private bool _isCameraOn;

        /// <summary>
        /// Logged on every set so camera state changes can be traced during calls; IsMicrophoneOn
        /// below does the same.
        /// </summary>
        public bool IsCameraOn
        {
            get => _isCameraOn;
            set
            {
                _isCameraOn = value;
                Logger.Instance.Info(_entityIdentification, $"Set local camera is on={value}", methodName: nameof(IsCameraOn));
                RaisePropertyChanged(() => IsCameraOn);
            }
        }

        private bool _isMicOn;

        public bool IsMicrophoneOn
        {
            get => _isMicOn;
            set
            {
                _isMicOn = value;
                Logger.Instance.Info(_entityIdentification, $"Set local microphone is on={value}", methodName: nameof(IsMicrophoneOn));
                RaisePropertyChanged(() => IsMicrophoneOn);
            }
        }
        #endregion

        #region Settings version

        /// <summary>
        /// Picks the label in order: the profile's full name on a direct call (null if no profile
        /// is loaded), the guest-user constant when no display name is set, otherwise the stored
        /// display name.
        /// </summary>
        public string GetPreviewLable()
        {
            string displayName = string.Empty;
            lock (_syncRoot)
            {
                if (GlobalInstance.DirectCall)
                {
                    displayName = GlobalInstance.UserProfile?.FullName;
                }
                else if (string.IsNullOrEmpty(DorriVoConstant.DisplayName))
                {
                    displayName = DorriVo.Constant.Constants.GuestLoginUser;
                }
                else
                {
                    displayName = DorriVoConstant.DisplayName;
                }
            }

            return displayName;
        }

        public void SetPreviewLabel()
        {
            string displayName = GetPreviewLable();
            // Does nothing when no camera is selected.
            SelectedCamera?.SetPreviewLabel(displayName);
        }

        /// <summary>
        /// Empty hook for derived classes; the base class never calls it.
        /// </summary>
        protected virtual void SetSpeakerTestVolume(int volume)
        {

        }

        /// <summary>
        /// Pushes the current camera, microphone and speaker to the call wrapper without checking
        /// the results, then re-applies audio processing so the setting survives the device change.
        /// </summary>
        private void UpdateCurrentDevices()
        {
            TaltalixCallWrapper.GetInstance().SelectLocalCameraAsync(SelectedCamera);
            TaltalixCallWrapper.GetInstance().SelectLocalMicrophoneAsync(SelectedMicroPhone);
            TaltalixCallWrapper.GetInstance().SelectLocalSpeakerAsync(SelectedSpeaker);
            // Save audio processing on selecting local device
            TaltalixCallWrapper.GetInstance().UpdateAudioProcessingInVidyo(GlobalInstance.IsAudioProcessingDisabled);
        }

        /// <summary>
        /// The retainSelection argument is not read. Re-assigning IsAudioProcessingDisabled from
        /// the global value runs its setter, which notifies bindings and pushes the setting to the
        /// wrapper once more; failures are logged, not thrown.
        /// </summary>
        public void LoadDevicesList(bool retainSelection = true)
        {
            try
            {
                UpdateCurrentDevices();

                IsAudioProcessingDisabled = GlobalInstance.IsAudioProcessingDisabled;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, DorriVo.Constant.GAConstants.GA_InsideCall, nameof(LoadDevicesList), ex, null, nameof(LoadDevicesList));
            }
        }

        /// <summary>
        /// Stop camera preview
        /// </summary>
        public void StopCameraPreview()
        {
            try
            {
                // Returns early when the call wrapper has not been initialized, so no device call
                // reaches it before setup.
                if (!TaltalixCallWrapper.GetInstance().Initialized)
                {
                    return;
                }

                // Assigns IntPtr.Zero as the view handle for the selected camera.
                TaltalixCallWrapper.GetInstance().AssignViewToLocalCamera(IntPtr.Zero, SelectedCamera, displayCropped: true, allowZoom: true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(StopCameraPreview));
            }
        }

        /// <summary>
        /// Only the reference is replaced; views that already hold the old socket service are not
        /// updated here.
        /// </summary>
        private void ResetSocketConnection(ResetSocketConnectionModel socketConnectionModel)
        {
            SocketService = socketConnectionModel.NewSocketService;
        }

        /// <summary>
        /// Blocks commands while InProgress is true. InProgress raises no change notification, so
        /// command availability is refreshed only when something else asks again.
        /// </summary>
        protected virtual bool CanExecuteCommand()
        {
            // Check if in progress is true will not execute
            if (InProgress)
            {
                Logger.Instance.Info(_entityIdentification, "Returning here since InProgress flag is true", isLogInRelease: true, methodName: nameof(CanExecuteCommand));
                return false;
            }

            return true;
        }
        #endregion

        #endregion Devices

        #region In Progress Meeting handling

        /// <summary>
        /// Method to check if a meeting or the waiting room is in progress.
        /// </summary>
        public bool IsMeetingInProgress()
        {
            // A live call with an open conference window takes precedence over the waiting room,
            // so at most one MeetingInProgressModel message is sent per call.
            if (GlobalInstance.CallIsOn && GlobalInstance.ConferenceWindow != null)
            {
                Logger.Instance.Info(_entityIdentification, DorriVo.Common.Properties.Resources.StrUserInCallMsg, isLogInRelease: true, methodName: nameof(IsMeetingInProgress));
                Messenger.Default.Send(new MeetingInProgressModel());
                return true;
            }
            if (GlobalInstance.IsWaitingRoomInProgress)
            {
                Logger.Instance.Info(_entityIdentification, DorriVo.Common.Properties.Resources.StrUserInWaitingRoomMsg, isLogInRelease: true, methodName: nameof(IsMeetingInProgress));
                Messenger.Default.Send(new MeetingInProgressModel { IsWaitingRoom = true});
                return true;
            }
            return false;
        }
        #endregion

        #region Handle Overlay View
        /// <summary>
        /// Delegates to the dialog service; isClearAll is passed through unchanged.
        /// </summary>
        public void CloseOverlayViews(bool isClearAll = false)
        {
            DialogService.CloseOverlayViews(isClearAll);
        }

        public void OpenOverlayViews(object view)
        {
            // The current popup is closed first so it does not remain above the overlay.
            GlobalVariables.Instance.CloseCurrentPopup();
            // The message type depends on whether the dialog service is the meeting variant; the
            // dynamic cast makes the message constructor overload be chosen at run time from the
            // view's actual type.
            if (DialogService is IMeetingDialogService)
            {
                Messenger.Default.Send(new OpenMeetingOverlayView((dynamic)view));
            }
            else
            {
                Messenger.Default.Send(new OpenOverlayView((dynamic)view));
            }
        }
        #endregion Handle Overlay View

        #region Presence
        /// <summary>
        /// Does nothing offline, apart from arming the deferred banner. The main window's
        /// DataContext must be a MainViewModel; otherwise neither the local status nor the socket
        /// presence changes. Exceptions are logged.
        /// </summary>
        public void UpdateProfileStatus(string userStatus)
        {
            try
            {
                if (!IsConnectedToInternet(notifyNoInternet: true))
                {
                    return;
                }

                MetroWindow currentWindow = App.Current?.MainWindow as MetroWindow;
                MainViewModel mainVM = currentWindow?.DataContext as MainViewModel;

                if (mainVM != null)
                {
                    mainVM.UserStatus = userStatus;
                    SocketService?.SetPresenceState(userStatus, false);
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(UpdateProfileStatus));
            }
        }

        /// <summary>
        /// Meant as a BackgroundWorker DoWork handler: presence is requested only when the argument
        /// is a non-empty list of strings.
        /// </summary>
        public async void ContactsOnline_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (e.Argument is List<string> contacts && contacts.Any())
                {
                    await SocketService.GetPresenceState(contacts);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, DorriVo.Constant.GAConstants.GA_Home, nameof(ContactsOnline_DoWork), ex, null, nameof(ContactsOnline_DoWork));
            }
            finally
            {
                // Runs whether the request succeeded or failed; the cast throws if sender is not a
                // BackgroundWorker.
                var worker = (BackgroundWorker)sender;
                worker.Dispose();
            }
        }
        #endregion Presence
    }
}
