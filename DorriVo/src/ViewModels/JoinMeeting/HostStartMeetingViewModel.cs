/*
 * Drives a waiting-room screen with a live camera preview, mic and camera toggles, a separate
 * window and periodic polling of room details. OpenWaitingRoomInSeparateWindow shows the view in
 * its own MetroWindow. CheckRefreshTimer starts a repeating timer whose callback hops to the UI
 * thread and runs GetRoomDetails. Each poll either joins the meeting, keeps waiting, or shows a
 * message and closes the window five seconds later. The preview needs InitilizeCamera to ready the
 * call wrapper and WebCamPreviewLoadedMethod to supply the panel. Every close path goes through
 * CloseWaitingRoomWindow, which stops the timer, hides the preview and clears the global waiting
 * flags.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.MediaEngine;
using DorriVo.MediaEngine.Conference;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using MahApps.Metro.Controls;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;

namespace NORVITRO.ViewModels.JoinMeeting
{
    public class HostStartMeetingViewModel : BaseViewModel
    {
        /// <summary>
        /// Tags this view model's log entries.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(HostStartMeetingViewModel) };

        /// <summary>
        /// Guards the register and unregister methods, so device handlers are attached at most once
        /// and detached only when attached.
        /// </summary>
        private bool _deviceEventsRegistered = false;
        private readonly IConferenceService _conferenceService;
        private readonly IJoinMeetingModel _joinMeetingModel;
        private readonly IServiceUtility _serviceUtility;
        /// <summary>
        /// Stored only when a poll reports a waiting room. LeaveWaitingMethod skips the server call
        /// while it is null or empty. It is separate from the public WaitingRoomId property, which
        /// GetRoomDetails compares against later responses.
        /// </summary>
        private string _waitingRoomId;
        /// <summary>
        /// Created by CheckRefreshTimer and nulled by CloseWaitingRoomMethod. Its Elapsed events
        /// arrive on a pool thread, hence the dispatcher hop in RefreshTimerCallback.
        /// </summary>
        private System.Timers.Timer _refreshTimer;
        /// <summary>
        /// Non-null only while the separate window is open; CloseWaitingRoomWindow closes it and
        /// clears it.
        /// </summary>
        private MetroWindow _waitingRoomWindow;
        /// <summary>
        /// Set just before joining, so that the close that follows does not broadcast audio and
        /// video preferences.
        /// </summary>
        private bool _moveToConference;
        private bool _isWaiting;
        private bool _isMeetingTitle;
        private string _dialogMessage;
        private string _meetingTitle;
        private int _videoWidth;
        private int _videoHeight;
        /// <summary>
        /// Holds the last availability seen. It starts true, so an initial "available" notice is
        /// ignored and only real transitions touch the timer.
        /// </summary>
        private bool _networkState = true;
        private bool _waitingMessageVisible;
        private bool _waitingRoomMessageVisible;
        private string _waitingMessage;
        private bool _mediaEngineInitialised;
        /// <summary>
        /// Lets CheckAndTrackGAEvent report one failure per waiting session; CloseWaitingRoomMethod
        /// sets it back to true.
        /// </summary>
        private bool _canSendGAFailure = true;
        private string _waitingRoomMessage;
        private bool _audioStatus = false;
        /// <summary>
        /// Starts true, so the preview is rendered as soon as the panel loads.
        /// </summary>
        private bool _cameraStatus = true;

        /// <summary>
        /// Hash, Pin, Extension, UserId and TransferCall are sent with every room-details poll.
        /// </summary>
        public string Hash { get; set; }
        public string Pin { get; set; }
        public string Extension { get; set; }
        public string UserId { get; set; }
        public string WaitingRoomId { get; set; }
        public bool Video { get; set; }
        public bool Audio { get; set; }
        public bool ShareScreen { get; set; }
        public string DisplayName { get; set; }
        public bool TransferCall { get; set; }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                _isWaiting = value;
                RaisePropertyChanged(nameof(IsWaiting));
            }
        }

        public bool IsMeetingTitle
        {
            get { return _isMeetingTitle; }
            set
            {
                _isMeetingTitle = value;
                RaisePropertyChanged(nameof(IsMeetingTitle));
            }
        }

        public string DialogMessage
        {
            get { return _dialogMessage; }
            set
            {
                _dialogMessage = value;
                RaisePropertyChanged(nameof(DialogMessage));
            }
        }

        public string MeetingTitle
        {
            get { return _meetingTitle; }
            set
            {
                _meetingTitle = value;
                RaisePropertyChanged(nameof(MeetingTitle));
            }
        }

        public bool CameraStatus
        {
            get { return _cameraStatus; }
            set
            {
                _cameraStatus = value;
                RaisePropertyChanged(nameof(CameraStatus));
                RaisePropertyChanged(nameof(VideoLbl));
                // Toggling the flag shows or hides the native preview at once, because the setter
                // calls into the preview code.
                CameraStatusChange();
            }
        }

        /// <summary>
        /// Derived from CameraStatus; the CameraStatus setter raises the notification for this
        /// label.
        /// </summary>
        public string VideoLbl => CameraStatus ? Resources.StopVideoLbl : Resources.StartVideoLbl;

        public int VideoWidth
        {
            get { return _videoWidth; }
            set
            {
                _videoWidth = value;
                RaisePropertyChanged(nameof(VideoWidth));
            }
        }

        public int VideoHeight
        {
            get { return _videoHeight; }
            set
            {
                _videoHeight = value;
                RaisePropertyChanged(nameof(VideoHeight));
            }
        }

        public bool WaitingMessageVisible
        {
            get { return _waitingMessageVisible; }
            set
            {
                _waitingMessageVisible = value;
                RaisePropertyChanged(nameof(WaitingMessageVisible));
            }
        }

        public bool WaitingRoomMessageVisible
        {
            get { return _waitingRoomMessageVisible; }
            set
            {
                _waitingRoomMessageVisible = value;
                RaisePropertyChanged(nameof(WaitingRoomMessageVisible));
            }
        }

        public string WaitingMessage
        {
            get { return _waitingMessage; }
            set
            {
                _waitingMessage = value;
                RaisePropertyChanged(nameof(WaitingMessage));
            }
        }

        public bool MediaEngineInitialised
        {
            get { return _mediaEngineInitialised; }
            set
            {
                _mediaEngineInitialised = value;
                RaisePropertyChanged(nameof(MediaEngineInitialised));
            }
        }

        public string WaitingRoomMessage
        {
            get { return _waitingRoomMessage; }
            set
            {
                _waitingRoomMessage = value;
                RaisePropertyChanged(nameof(WaitingRoomMessage));
            }
        }
        /// <summary>
        /// A WinForms panel whose native handle the call wrapper renders into. It is null until
        /// WebCamPreviewLoadedMethod runs, and CameraStatusChange does nothing while it is null.
        /// </summary>
        public Panel WaitingRoomPreview { get; set; }

        public bool AudioStatus
        {
            get { return _audioStatus; }
            set
            {
                _audioStatus = value;
                RaisePropertyChanged(nameof(AudioStatus));
                // MicLabel is derived, so it needs its own notification.
                RaisePropertyChanged(nameof(MicLabel));
            }
        }

        public string MicLabel => AudioStatus ? Resources.lblMute : Resources.lblUnmute;
       

        public HostStartMeetingViewModel(IConferenceService conferenceService, IJoinMeetingModel joinMeetingModel,
                                         IServiceUtility serviceUtility,
                                        IDialogService dialogService)

            : base(dialogService)
        {
            _conferenceService = conferenceService;
            _joinMeetingModel = joinMeetingModel;
            _serviceUtility = serviceUtility;

            // A NotificationMessageForWaitingRoom from any sender closes the window through the
            // adapter overload.
            MessengerInstance.Register<NotificationMessageForWaitingRoom>(this, CloseWaitingRoomWindow);
        }

        public ICommand CloseCommand
        {
            get
            {
                // The async lambda runs as async void; LeaveWaitingMethod catches its own
                // exceptions.
                return new RelayCommand(async () =>
                {
                    await LeaveWaitingMethod();
                });
            }
        }

        public ICommand MicClickCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ToggleMicStatusMethod();
                });
            }
        }

        public ICommand VideoClickCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ToggleCameraStatusMethod();
                });
            }
        }

        #region Private Methods

        /// <summary>
        /// Performs local cleanup first, closing the window itself only when isClosed is true. It
        /// then asks the server to stop the waiting room, shows any server error, and for an
        /// explicit leave records a left-waiting-room failure event. The window's Closing handler
        /// passes false, because that window is already closing.
        /// </summary>
        private async Task LeaveWaitingMethod(bool isClosed = true)
        {
            try
            {
                CloseWaitingRoomWindow(isClosed);

                // When offline, or before any poll has reported a waiting room, only the local
                // cleanup happens.
                if (!IsConnectedToInternet() || string.IsNullOrEmpty(_waitingRoomId))
                    return;

                ServiceResult<bool> result = await _conferenceService.StopWaitingRoom(_waitingRoomId, GAConstants.GA_ParticipantPanel, Resources.strWaitingRoomReject);

                // The property pattern also yields false when the result is null.
                if (result is { HasError: true })
                {
                    await DialogService.ShowOkDialog(result.Message, Resources.strWaitingRoom);
                }

                // Only the close command reports GA_LeftWaitingRoom; closing the window from its
                // frame does not.
                if(isClosed)
                {
                    _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_WaitingApproved, GAConstants.GA_Failure, false, "", "", GAConstants.GA_LeftWaitingRoom);

                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, "LeaveWaitingMethod : " + ex, nameof(LeaveWaitingMethod));
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_WaitingApproved, GAConstants.GA_Failure, false, "", "", GAConstants.GA_CodingError);

            }
        }

        /// <summary>
        /// Adapts to the messenger's Action&lt;T&gt; signature and ignores the message contents.
        /// </summary>
        private void CloseWaitingRoomWindow(NotificationMessageForWaitingRoom waitingRoom) => CloseWaitingRoomWindow();

        private void ToggleMicStatusMethod()
        {
            AudioStatus = !AudioStatus;
        }

        private void ToggleCameraStatusMethod()
        {
            CameraStatus = !CameraStatus;
        }

        /// <summary>
        /// Runs after every room-details request. When the global force-logout flag is set, it
        /// tears down the waiting room, resets shared values, sends PreLoginModel and shows the
        /// session-timeout text.
        /// </summary>
        private async Task CheckForceLogOutRequired()
        {
            if (GlobalInstance.ForceLogOut)
            {
                CloseWaitingRoomWindow();
                await _serviceUtility.ResetValues();
                GlobalInstance.ForceLogOut = true;
                Messenger.Default.Send(new PreLoginModel());

                await DialogService.ShowOkDialog(Resources.SessionTimeout, Resources.GeneralErrorMessage);
            }
        }

        /// <summary>
        /// Performs one poll, and the order of the checks matters. Room details lead to a join. A
        /// waiting-room flag keeps the timer polling. Only after those do the error cases show a
        /// message and schedule a close; any other outcome leaves the window open and polling.
        /// </summary>
        private async Task GetRoomDetails()
        {
            bool canCloseWaitingRoom = false;
            try
            {
                Logger.Instance.Info(_entityIdentification, $"{Extension} {Hash} {UserId} {GlobalInstance.UserProfile != null}");
                // The boolean argument tells the server whether a user profile is loaded.
                var response = await _conferenceService.GetRoomDetails(Extension, Pin, Hash, null, null, GlobalInstance.UserProfile != null, UserId, false, TransferCall);
                await CheckForceLogOutRequired();
                //user has join a scheduled meeting
                if (!response.HasError && response.Data != null)
                {
                    // Room details in a successful response trigger the join, and the join closes
                    // the window itself.
                    if (response.Data?.roomDetails != null)
                    {
                        _serviceUtility.TrackGAEvent(GAConstants.GA_WaitingRoom, GAConstants.GA_AdminApproved);
                        _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_WaitingApproved, GAConstants.GA_Success);
                        await JoinScheduledMeeting(response);
                        return;
                    }
                }
                // Only this branch stores the private waiting room id used by LeaveWaitingMethod.
                if (WaitingRoomCheck(response))
                {
                    _waitingRoomId = response?.Data?.waitingroomId;
                    return;
                }

                // Reached only when the response has no waiting-room flag. Example: the first poll
                // stored WaitingRoomId "A", and a later poll returns data whose waitingroomId is
                // null; since null differs from "A", the meeting-ended text is shown.
                if (response.Data != null && response.Data?.waitingroomId != WaitingRoomId)
                {
                    _serviceUtility.TrackGAEvent(GAConstants.GA_WaitingRoom, GAConstants.GA_MeetingJoinError);
                    WaitingRoomMessage = Resources.MeetingEnded;
                    WaitingMessageVisible = false;
                    WaitingRoomMessageVisible = true;
                    canCloseWaitingRoom = true;
                    CheckAndTrackGAEvent(response.Message);
                }
                else if (response.HasError && response.ErrorCode == 467)
                {
                    _serviceUtility.TrackGAEvent(GAConstants.GA_WaitingRoom, GAConstants.GA_MeetingJoinError);
                    WaitingRoomMessage = Resources.HostDenied;
                    WaitingMessage = Resources.strPleaseContactHostAnyMistake;
                    WaitingMessageVisible = true;
                    WaitingRoomMessageVisible = true;
                    canCloseWaitingRoom = true;
                    CheckAndTrackGAEvent(response.Message);
                }
                else if (response.HasError && (response.ErrorCode == 468 || response.ErrorCode == 461))
                {
                    _serviceUtility.TrackGAEvent(GAConstants.GA_WaitingRoom, GAConstants.GA_MeetingJoinError);
                    WaitingRoomMessage = string.Empty;
                    WaitingMessage = response.Message;
                    WaitingMessageVisible = true;
                    WaitingRoomMessageVisible = false;
                    canCloseWaitingRoom = true;
                    CheckAndTrackGAEvent(response.Message);

                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetRoomDetails));
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_WaitingApproved, GAConstants.GA_Failure, false, "", "", GAConstants.GA_CodingError);
            }
            finally
            {
                // The message stays visible for five seconds before the close. The refresh timer
                // keeps running until CloseWaitingRoomMethod stops it.
                if (canCloseWaitingRoom)
                {
                    await Task.Delay(5000);
                    CloseWaitingRoomWindow();
                }
            }

        }

        /// <summary>
        /// When offline it returns without joining or closing, so the timer's next poll tries
        /// again.
        /// </summary>
        private async Task JoinScheduledMeeting(ServiceResult<UrlDecodeResponse> response)
        {
            _serviceUtility.TrackGAEvent(GAConstants.GA_WaitingRoom, GAConstants.GA_AdminApproved);
            Logger.Instance.Info(_entityIdentification, "JoinScheduledMeeting", true, nameof(JoinScheduledMeeting));
            if (!IsConnectedToInternet())
            {
                return;
            }

            // Must be set before the close so that CloseWaitingRoomMethod skips the preferences
            // broadcast.
            _moveToConference = true;
            CloseWaitingRoomWindow();
            // Video and Audio are passed as the negations of CameraStatus and AudioStatus. The
            // display name comes from the shared constant, not the DisplayName property.
            ScheduledMeetingParams scheduledMeetingParams = new()
            {
                Response = response.Data,
                DisplayName = DorriVoConstant.DisplayName,
                Pin = Pin,
                Video = !CameraStatus,
                Audio = !AudioStatus,
                SourcePage = "Home",
                ShareScreen = ShareScreen,
                TransferCall = TransferCall
            };
            await _joinMeetingModel.JoinScheduledMeeting(scheduledMeetingParams);
            // Tags crash reports with the device id once the join call returns.
            BugSplat.CrashReporter.User = BaseGlobalVariables.Instance.DeviceUUid;
        }

        /// <summary>
        /// Changes the response it is given: it marks it as an error with the WaitingRoomEnabled
        /// code and copies its fields into bound properties. The test is whether waitingroom has a
        /// value, not whether it is true, so a false value also counts and sets IsWaiting to false.
        /// </summary>
        private bool WaitingRoomCheck(ServiceResult<UrlDecodeResponse> response)
        {
            bool isWaitRooomCheck = false;
            if (response != null && response.Data?.waitingroom.HasValue == true)
            {
                response.ErrorCode = ErrorCodes.WaitingRoomEnabled;
                response.HasError = true;
                IsWaiting = response.Data.waitingroom.Value;
                // Falls back to the signed-in profile id when the response has none, and the next
                // poll sends this UserId.
                UserId = response.Data?.userId ?? GlobalInstance.UserProfile?._id;
                MeetingTitle = response?.Data?.topic;  //join details
                WaitingRoomId = response.Data.waitingroomId;
                DialogMessage = Resources.WaitingRoomDialogTitle;
                isWaitRooomCheck = true;
            }
            return isWaitRooomCheck;
        }

        /// <summary>
        /// Expects obj to be a Panel. A maximized main window gives a height 50 larger than the
        /// window, and otherwise 40 smaller; for example, a window 900 high yields 950 or 860. It
        /// then attaches device handlers and renders the preview.
        /// </summary>
        public void WebCamPreviewLoadedMethod(object obj)
        {
            WaitingRoomPreview = obj as Panel;
            if (App.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                WaitingRoomPreview.Height = ((int)App.Current.MainWindow.Height) + 50;
            }
            else
            {
                WaitingRoomPreview.Height = ((int)App.Current.MainWindow.Height) - 40;
            }
            WaitingRoomPreview.Width = ((int)App.Current.MainWindow.Width);
            RegisterDeviceNotifications();
            CameraStatusChange();
        }

        /// <summary>
        /// Only detaches the device handlers; the preview and the timer are left as they are.
        /// </summary>
        public void WebCamPreviewUnloadedMethod(object obj)
        {
            UnregisterDeviceNotifications();
        }

        /// <summary>
        /// Stops polling and hides the preview when the camera is on. Unless a join is under way,
        /// it broadcasts the current toggles as AudioVideoPreferences.
        /// </summary>
        private void CloseWaitingRoomMethod()
        {
            _canSendGAFailure = true;
            if (_refreshTimer != null)
            {
                _refreshTimer.Stop();
                _refreshTimer = null;
            }
            Logger.Instance.Info(_entityIdentification, "Stop waiting room refresh timmer:", true, nameof(CloseWaitingRoomMethod));

            if (CameraStatus)
            {
                TaltalixCallWrapper.GetInstance().HideView(WaitingRoomPreview.Handle);
            }

            if (!_moveToConference)
            {
                var values = new AudioVideoPreferences
                {
                    isTurnOffVideo = CameraStatus,
                    isTurnOffMicroPhone = AudioStatus
                };
                MessengerInstance.Send(values);
                _moveToConference = false;
            }
        }

        /// <summary>
        /// Defaults e to null so the method can also be called directly. Invoke with an async
        /// lambda returns at the lambda's first await, so ticks are not held back by a running
        /// poll.
        /// </summary>
        private void RefreshTimerCallback(object sender, ElapsedEventArgs e = null)
        {
            try
            {
                App.Current?.Dispatcher.Invoke(async () =>
                {
                // Offline ticks are skipped; the timer keeps running unless a network-change
                // notice stopped it.
                if (!IsConnectedToInternet())
                    return;

                await GetRoomDetails();
            });
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, $"HostStartMeetingViewModel RefreshTimerCallback : {ex}", nameof(RefreshTimerCallback));
            }
        }

        /// <summary>
        /// Shows the preview at the panel's current size with the selected camera, or hides it.
        /// LoaderVisibility is cleared in finally, even when the wrapper throws.
        /// </summary>
        private void CameraStatusChange()
        {
            try
            {
                LoaderVisibility = true;
                if (CameraStatus && WaitingRoomPreview != null)
                {
                    WaitingRoomPreview.Visible = true;
                    TaltalixCallWrapper.GetInstance().ShowPreview(WaitingRoomPreview.Handle, (uint)WaitingRoomPreview.Width, (uint)WaitingRoomPreview.Height, DeviceManager.GetInstance().SelectedCamera);
                }
                else if (WaitingRoomPreview != null)
                {
                    WaitingRoomPreview.Visible = false;
                    TaltalixCallWrapper.GetInstance().HideView(WaitingRoomPreview.Handle);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(CameraStatusChange));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        private void InitializeCameraInternal()
        {
            try
            {
                LoadDevicesList(true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(InitializeCameraInternal));
            }
        }

        /// <summary>
        /// Runs on the UI thread. On first use it subscribes to onConnectorInitialized and starts
        /// initialisation; once the wrapper is initialised, it goes straight to device loading. The
        /// subscription is removed only by UnregisterDeviceNotifications, and only while device
        /// handlers are registered.
        /// </summary>
        public void InitilizeCamera()
        {
            System.Windows.Application.Current?.Dispatcher.Invoke((Action)(() =>
            {
                try
                {
                    if (!TaltalixCallWrapper.GetInstance().Initialized)
                    {
                        TaltalixCallWrapper.GetInstance().onConnectorInitialized += HostStartMeetingViewModel_onConnectorInitialized;
                        TaltalixCallWrapper.GetInstance().ConnectorInitialize();
                    }
                    else
                    {
                        OnSuccessFullConnectorInitialisation();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(InitilizeCamera));
                }
                return;
            }));
        }

        private void HostStartMeetingViewModel_onConnectorInitialized()
        {
            OnSuccessFullConnectorInitialisation();
        }

        private void OnSuccessFullConnectorInitialisation()
        {
            InitializeCameraInternal();
            // Set after the device list loads, so bindings see true only once devices are
            // available.
            MediaEngineInitialised = true;
        }

        /// <summary>
        /// The size arguments are ignored; the view is redrawn at the origin using the panel's own
        /// Width and Height, and only after the wrapper is initialised.
        /// </summary>
        public void MaximizeMethod(int width, int height = 0, bool initialSize = false) //since height is not used, default val is specified for design purpose.
        {
            try
            {
                if (TaltalixCallWrapper.GetInstance().Initialized)
                    _ = TaltalixCallWrapper.GetInstance().ShowViewAt(WaitingRoomPreview.Handle, EntityUtility.GetViewPosition(0, 0), EntityUtility.GetViewResolution((uint)WaitingRoomPreview.Width, (uint)WaitingRoomPreview.Height), false);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(MaximizeMethod));
            }
        }

        private void RegisterDeviceNotifications()
        {
            if (_deviceEventsRegistered)
                return;
            _mDeviceManager = DeviceManager.GetInstance();
            _mDeviceManager.OnCameraSelectedEvent += HostStartMeetingDeviceManager_onCameraSelected;
            _mDeviceManager.OnMicrophoneSelectedEvent += DeviceManager_onMicrophoneSelected;
            _mDeviceManager.OnSpeakerSelectedEvent += DeviceManager_onSpeakerSelected;
            _deviceEventsRegistered = true;
            Logger.Instance.Info(_entityIdentification, $"Device manager events initialised", true, nameof(RegisterDeviceNotifications));
        }

        private void UnregisterDeviceNotifications()
        {
            if (!_deviceEventsRegistered)
                return;
            TaltalixCallWrapper.GetInstance().onConnectorInitialized -= HostStartMeetingViewModel_onConnectorInitialized;
            _mDeviceManager.OnCameraSelectedEvent -= HostStartMeetingDeviceManager_onCameraSelected;
            _mDeviceManager.OnMicrophoneSelectedEvent -= DeviceManager_onMicrophoneSelected;
            _mDeviceManager.OnSpeakerSelectedEvent -= DeviceManager_onSpeakerSelected;
            _deviceEventsRegistered = false;
            Logger.Instance.Info(_entityIdentification, $"Device manager events uninitialised", true, nameof(UnregisterDeviceNotifications));
        }

        protected void HostStartMeetingDeviceManager_onCameraSelected()
        {
            // updated the device as selected camera changed.
            DeviceManager_onCameraSelected();
            // updating UI state
            CameraStatusChange();
            Logger.Instance.Info(_entityIdentification, $"Camera states updated", true, nameof(HostStartMeetingDeviceManager_onCameraSelected));
        }

        /// <summary>
        /// Calls the base first, then acts only on a real change in availability. The timer is
        /// started or stopped on the UI thread, and only if one exists, so a network change before
        /// CheckRefreshTimer or after a close leaves polling untouched.
        /// </summary>
        public override void OnInternetNetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            base.OnInternetNetworkAvailabilityChanged(networkAvailability);
            if (_networkState == networkAvailability.IsAvailable)
                return;
            App.Current?.Dispatcher.BeginInvoke((Action)(() =>
            {
                _networkState = networkAvailability.IsAvailable;
                if (_refreshTimer != null)
                {
                    if (networkAvailability.IsAvailable)
                    {
                        _refreshTimer?.Start();
                        Logger.Instance.Info(_entityIdentification, "Timers resumed after internet availability", true, nameof(OnInternetNetworkAvailabilityChanged));
                    }
                    else
                    {
                        _refreshTimer?.Stop();
                        Logger.Instance.Info(_entityIdentification, "Timers stopped due to no internet", true, nameof(OnInternetNetworkAvailabilityChanged));
                    }
                }
            }));
        }

        public void OpenWaitingRoomInSeparateWindow(IView waitingRoomView)
        {
            // The view is the locator's one instance: a closed waiting window still holds it.
            if ((waitingRoomView as FrameworkElement)?.Parent is Window closedWindow)
            {
                // Clearing the old window's Content releases the view so it can become the new
                // window's content.
                closedWindow.Content = null;
            }
            _waitingRoomWindow = new()
            {
                Content = waitingRoomView,
                ShowInTaskbar = true,
                ResizeMode = ResizeMode.NoResize,
                ShowTitleBar = true,
                WindowState = WindowState.Normal,
                IsWindowDraggable = true,
                WindowTitleBrush = new SolidColorBrush(Colors.Black),
                Background = new SolidColorBrush(Colors.Transparent),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Top = App.Current.MainWindow.Top + 30,
                Left = App.Current.MainWindow.Left + 30
            };
            _waitingRoomWindow.Show();
            // Closing from the frame triggers a leave with isClosed false. CloseWaitingRoomWindow
            // detaches this handler before calling Close, so a programmatic close does not start a
            // second leave.
            _waitingRoomWindow.Closing += OnwaitingRoomWindowClosing;
            _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_WaitingJoin, GAConstants.GA_Success);
        }

        private async void OnwaitingRoomWindowClosing(object sender, CancelEventArgs e)
        {
            await LeaveWaitingMethod(false);
        }

        /// <summary>
        /// Runs synchronously on the UI thread. When isClosed is false the window is left alone,
        /// because it is already closing. The finally block resets the global waiting flags and the
        /// shared link and PIN, even when cleanup throws.
        /// </summary>
        private void CloseWaitingRoomWindow(bool isClosed = true)
        {
            App.Current?.Dispatcher.Invoke((Action)(() =>
            {
                try
                {
                    if (isClosed && _waitingRoomWindow != null)
                    {
                        _waitingRoomWindow.Closing -= OnwaitingRoomWindowClosing;
                        _waitingRoomWindow.Close();
                        _waitingRoomWindow = null;
                    }

                    // When the global incoming-call flag is set, a StopIncomingCallWindow message
                    // is also sent.
                    if (GlobalInstance.InComingCall)
                        Messenger.Default.Send(new StopIncomingCallWindow());

                    CloseWaitingRoomMethod();
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(CloseWaitingRoomWindow));
                }
                finally
                {
                    GlobalInstance.InWaitingRoom = false;
                    GlobalInstance.IsWaitingRoomInProgress = false;
                    Sharelinkitem.PIN = string.Empty;
                    DorriVoConstant.ShareLink = null;
                }
            }));
        }

        /// <summary>
        /// Stops any existing timer and replaces it. The interval is AppConfig.WaitingInterval in
        /// seconds, or 10 when there is no config; for example, WaitingInterval 15 gives 15000 ms.
        /// AutoReset repeats the ticks until a close or a network loss stops them.
        /// </summary>
        public void CheckRefreshTimer()
        {
            _refreshTimer?.Stop();
            _refreshTimer = new System.Timers.Timer
            {
                Interval = TimeSpan.FromSeconds(GlobalInstance.AppConfig != null ? GlobalInstance.AppConfig.WaitingInterval : 10).TotalMilliseconds
            };
            _refreshTimer.Elapsed += RefreshTimerCallback;
            _refreshTimer.AutoReset = true;
            _refreshTimer.Start();
        }
        /// <summary>
        /// Later failure reasons in the same session are dropped until a close resets the flag.
        /// </summary>
        private void CheckAndTrackGAEvent(string failureReason)
        {
            if (_canSendGAFailure)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_WaitingApproved, GAConstants.GA_Failure, false, "", "", failureReason);
                _canSendGAFailure = false;
            }
        }
        #endregion
    }
}
