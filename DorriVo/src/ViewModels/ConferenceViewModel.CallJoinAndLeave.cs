/*
 * Manages a conference call's lifecycle in this view model and keeps the poor-network popup state
 * current. StartCall marks a logged-in user busy and resets per-call flags. It then either starts
 * the call connector, with ConferenceViewModel_onConnectorInitialized continuing later, or calls
 * ProceedWithCall at once; that method binds the video panel, registers handlers, sets devices and
 * joins the room. On leaving, EventLeave resets role and mute flags, then EventLeaveContinueMethod
 * stops sharing, leaves locally and sends the leave requests to the server. StopCall clears UI and
 * shared static state in GlobalInstance and DorriVoConstant, unregisters listeners and closes the
 * window.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using NORVITRO.Core;
using NORVITRO.Utilities;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Calling;
using DorriVo.Entities.Ui.Conference;
using DorriVo.Entities.Ui.Login;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.Entities.Socket;
using DorriVo.Entities.Ui;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.Services;
using NORVITRO.Services;
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Media.Effects;
using DorriVo.Common;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Enums;
using System.Linq;
using DorriVo.Common.Properties;
using Microsoft.AppCenter.Analytics;
using System.Windows.Forms;
using System.Windows.Threading;
using NORVITRO.Views;
using log4net;
using log4net.Repository.Hierarchy;
using System.Linq.Expressions;
using NORVITRO.Views.Conference;
using Telerik.Windows.Controls;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : BaseViewModel, IConferenceViewModel
    {
        /// <summary>
        /// Gets the left value on which when user is in a maximized window it restricts from not moving appropriately.
        /// </summary>
        /// <param name="primaryScreenWidth">window width</param>
        /// <param name="maximizedLeft">left value</param>
        /// <returns></returns>
        double GetMaximizedLeft(double primaryScreenWidth, double maximizedLeft)
        {
            // With a side tab window open, the left edge moves by half that window's width:
            // maximizedLeft 100 and a side window 400 wide give 100 - 200 = -100.
            if (IsAnyTabOpened && _meetingRightSideWindow != null)
                maximizedLeft -= (_meetingRightSideWindow.Width) / 2;

            // Any width of the conference window beyond the screen is also taken off: ActualWidth
            // 2000 on a 1920 screen subtracts 80 more.
            if (ConfWindow.ActualWidth > primaryScreenWidth)
                maximizedLeft -= ConfWindow.ActualWidth - primaryScreenWidth;
            return maximizedLeft;
        }

        /// <summary>
        /// To close all the user action toasts
        /// </summary>
        /// <param name="actionToastType"></param>
        void CloseUserActionToastsMethod(ActionToastType actionToastType)
        {
            // Only these three toast types have a close routine here; any other type goes straight
            // to the foreground step below.
            switch (actionToastType)
            {
                case ActionToastType.DeviceError:
                    CloseDeviceErrorsToastsMethod();
                    break;
                case ActionToastType.MicAlert:
                    // Mic alerts are closed here with true, while UserActionMethod closes them
                    // with false before running the mic action.
                    CloseMicAlertMessageToastsMethod(true);
                    break;
                case ActionToastType.NetworkAlert:
                    CloseNetworkMessageToastsMethod();
                    break;
            }
            // The conference window is brought to the foreground only when not in PIP mode,
            // whatever toast type was closed.
            if (!IsInPIPMode)
                ServiceUtility.BringAppToForeGround(state: true, ConfWindow);
        }

        /// <summary>
        /// Runs the action button of a toast: network alerts run their own action, and mic alerts
        /// close any open mic toast before MicMethod runs; other types do nothing.
        /// </summary>
        async Task UserActionMethod(ActionToastType type)
        {
            switch (type)
            {
                case ActionToastType.NetworkAlert:
                    await NetworkMessageActionMethod();
                    break;
                case ActionToastType.MicAlert:
                    if (_micAlertsWindow != null)
                    {
                        CloseMicAlertMessageToastsMethod(false);
                    }
                    await MicMethod();
                    break;
            }
        }
        /// <summary>
        /// Display Name of the currently logged user
        /// </summary>
        string GetDisplayName => !string.IsNullOrEmpty(DorriVoConstant.DisplayName) ?
                                                       DorriVoConstant.DisplayName : DorriVo.Common.Properties.Resources.strGuestLogin;

        /// <summary>
        /// When the Mode of call changes from Audio video to Audio only
        /// </summary>
        public event EventHandler ManualAudioOnlyModeChanged;
        /// <summary>
        /// The setter also raises IsPoorNetworkPopupShow, because that getter reads this flag and
        /// the UI would otherwise keep a stale popup state.
        /// </summary>
        public bool IsBadConnection
        {
            get { return _isBadConnection; }
            set
            {
                _isBadConnection = value;
                RaisePropertyChanged(nameof(IsBadConnection));
                RaisePropertyChanged(nameof(IsPoorNetworkPopupShow));
            }
        }
        /// <summary>
        /// Computed on each read rather than stored, so every setter of an input it reads raises a
        /// change for it.
        /// </summary>
        public bool IsPoorNetworkPopupShow
        {
            get
            {
                //allow it to show only when three conditions meet.
                //when icon is green -- dismiss is set to false
                //when icon is red -- dismiss is set to false, and network popup is not displayed
                //when it was dismissed -- means icon remains red only due to green flag will go in between after few seconds .
                bool Dd = (IsBadConnection || _isPoorNetworkPopupShow) && !IsPoorNetworkPopupDismissed && (!LayoutVM.IsManualAudioOnlyModeEnabled) && (!IsConnectionLost) && (!SmallPipBottomBar);
                // Example: IsBadConnection true, not dismissed, not manual audio-only, connection
                // not lost and no small PIP bar gives true; any one of the last four conditions
                // failing gives false.
                if (Dd)
                {
                    // The getter latches _isPoorNetworkPopupShow, so the popup stays up after
                    // IsBadConnection turns false again, until it is dismissed or StartCall clears
                    // the latch for the next call.
                    _isPoorNetworkPopupShow = true;
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Setting this to true hides the popup even while the latch or bad connection is still
        /// set; StartCall sets it back to false.
        /// </summary>
        public bool IsPoorNetworkPopupDismissed
        {
            get { return _isPoorNetworkPopupDismissed; }
            set
            {
                _isPoorNetworkPopupDismissed = value;
                RaisePropertyChanged(nameof(IsPoorNetworkPopupDismissed));
                RaisePropertyChanged(nameof(IsPoorNetworkPopupShow));
            }
        }
        /// <summary>
        /// A lost connection suppresses the poor-network popup, so the setter re-raises
        /// IsPoorNetworkPopupShow as well.
        /// </summary>
        public bool IsConnectionLost
        {
            get { return _isConnectionLost; }
            set
            {
                _isConnectionLost = value;
                RaisePropertyChanged(nameof(IsConnectionLost));
                RaisePropertyChanged(nameof(IsPoorNetworkPopupShow));
            }

        }
        public bool IsAudioConnectionLost
        {
            get { return _isAudioConnectionLost; }
            set
            {
                _isAudioConnectionLost = value;
                RaisePropertyChanged(nameof(IsAudioConnectionLost));
            }
        }
        public string AudioConnectionError
        {
            get { return _audioConnectionError; }
            set
            {
                _audioConnectionError = value;
                RaisePropertyChanged(nameof(AudioConnectionError));
            }
        }


        public bool IsCallLockRoomRequired
        {
            get { return _isCallLockRoomRequired; }
            set
            {
                _isCallLockRoomRequired = value;
                RaisePropertyChanged(nameof(IsCallLockRoomRequired));
            }
        }

        public bool IsPoorLocalNetwork
        {
            get { return _isPoorLocalNetwork; }
            set
            {
                _isPoorLocalNetwork = value;
                RaisePropertyChanged(nameof(IsPoorLocalNetwork));
            }
        }
        public bool IsBetterLocalNetwork
        {
            get { return _isBetterLocalNetwork; }
            set
            {
                _isBetterLocalNetwork = value;
                RaisePropertyChanged(nameof(IsBetterLocalNetwork));
            }
        }
        /// <summary>
        /// Returns IntPtr.Zero when there is no video panel or reading its handle throws; the
        /// exception is logged and not rethrown.
        /// </summary>
        protected virtual IntPtr PanelHandle()
        {
            var handle = IntPtr.Zero;
            try
            {
                if (VideoPanel != null)
                    handle = VideoPanel.Handle;
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, ex, "PanelHandle");
            }
            return handle;
        }

        /// <summary>
        /// Width and height fall back to 0 without a panel, which makes ProceedWithCall skip
        /// placing the video view.
        /// </summary>
        protected virtual uint PanelWidth()
        {
            if (VideoPanel != null)
                return (uint)VideoPanel.Width;
            return 0;
        }

        protected virtual uint PanelHeight()
        {
            if (VideoPanel != null)
                return (uint)VideoPanel.Height;
            return 0;
        }

        async Task ProceedWithCall()
        {
            try
            {
                DorriVo.Common.Logger.Instance.Info(_entityIdentification, "ProceedWithCall start", true, "ProceedWithCall");
                var w = PanelWidth();
                var h = PanelHeight();
                // The view is placed only when both sizes are positive; with a zero size
                // ShowViewAt is skipped and the call still goes on.
                if (w > 0 && h > 0)
                {
                    // The video view fills the panel from its top-left corner at the panel's
                    // current width and height.
                    TaltalixCallWrapper.GetInstance().ShowViewAt(PanelHandle(), EntityUtility.GetViewPosition(0, 0), EntityUtility.GetViewResolution(w, h), false);
                    DorriVo.Common.Logger.Instance.Info(_entityIdentification, string.Format("Showing view with width={0} and height={1}", w, h), false, "ProceedWithCall");
                }

                // Marked in progress before handler registration, since registering may already
                // raise the conference-started event.
                this.RoomConnectState = ConnectionState.OperationInProgress;

                // Note: This call most likely will trigger OnConferenceStarted event.
                TaltalixCallWrapper.GetInstance().RegisterEventHandlersAsync(this, PanelHandle());
                // During screen sharing the camera and microphone start off; otherwise both start
                // on.
                this.IsCameraOn = !this.ShareScreen;
                this.IsMicrophoneOn = !this.ShareScreen;
                this.EnableDebug = false;

                TaltalixCallWrapper.GetInstance().SetAdvancedOptions(false);
                TaltalixCallWrapper.GetInstance().ShowAudioMeters(PanelHandle(), true);

                // Device icons are set from the mute options before the device list is loaded and
                // the room is joined.
                await ResetDeviceIcons();
                LoadDevicesList(true);
                DirectJoinConference(RoomDetails);
                GAUtility.TrackGAEvent(DorriVo.Constant.GAConstants.GA_InsideCall, DorriVo.Constant.GAConstants.GA_VideoConnectorStarting);
                JoinCall();
                GlobalInstance.CallIsOn = true;
                AddMore = IsCaller;
                IsVideoDisplay = IsVideo;
                IsAudioDisplay = IsAudio;
                // Asks that the display stay on for the call; StopCall passes ES_CONTINUOUS alone
                // to clear it.
                SetThreadExecutionState(ExecutionStates.ES_CONTINUOUS | ExecutionStates.ES_DISPLAY_REQUIRED);
                IsConferenceBottonBarVisible = true;
                // The end option is shown only to the caller of a direct call.
                IsShowEndOption = GlobalInstance.DirectCall && IsCaller;
                // With no app config loaded, chat attachments stay disabled.
                IsChatAttachmentEnable = GlobalVariables.Instance.AppConfig?.isfileAttachmentEnabled ?? false;
                // StartCall sends the same reset before joining; it is sent again here once the
                // join has begun.
                Messenger.Default.Send(new ChatNotificationMessage() { FunctionName = "FreshCallReset" });
                // SetPreviewLabel runs under _syncRoot so it does not overlap other code that
                // locks on the same object.
                lock (_syncRoot)
                {
                    SetPreviewLabel();
                }
                TaltalixCallWrapper.GetInstance().InitScreenShare();
                GAUtility.TrackGAEvent(DorriVo.Constant.GAConstants.GA_InsideCall, DorriVo.Constant.GAConstants.GA_CallJoined, DorriVo.Constant.GAConstants.GA_Success);
                DorriVo.Common.Logger.Instance.Info(_entityIdentification, "ProceedWithCall end", true, "ProceedWithCall");
            }
            catch (Exception ex)
            {
                // A failure is logged, tracked as a failed join and shown as a general error;
                // state already set above, such as RoomConnectState and CallIsOn, stays as it is.
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, DorriVo.Constant.GAConstants.GA_InsideCall, "ProceedWithCall", ex, null, "ProceedWithCall");
                GAUtility.TrackGAEvent(DorriVo.Constant.GAConstants.GA_InsideCall, DorriVo.Constant.GAConstants.GA_CallJoined, DorriVo.Constant.GAConstants.GA_Failure);
                await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.GeneralErrorMsg, DorriVo.Common.Properties.Resources.GeneralErrorMessage, true);
            }
        }

        /// <summary>
        /// Entry point of a call. It resets per-call state, then either starts the connector or
        /// goes on to ProceedWithCall.
        /// </summary>
        async Task StartCall()
        {
            try
            {
                var mainWindow = App.Current.MainWindow;
                // The main window stops being topmost for the call.
                mainWindow.Topmost = false;
                var mainViewModel = mainWindow.DataContext as MainViewModel;
                // Only logged-in users have their status saved in PreviousUserStatus and set to
                // busy; guests skip this.
                if (GlobalInstance.UserProfile != null)
                {
                    mainViewModel.PreviousUserStatus = mainViewModel.UserStatus;
                    UpdateProfileStatus("busy");
                }

                JoinStarted = true;
                IsVideoDisplay = false;
                IsAudioDisplay = false;
                GlobalInstance.ShowFeedback = false;
                // Clears both the dismiss flag and the popup latch, so a popup from the last call
                // does not carry over.
                IsPoorNetworkPopupDismissed = false;
                _isPoorNetworkPopupShow = false;
                _currentStartTime = DateTime.Now;

                Messenger.Default.Send(new ChatNotificationMessage() { FunctionName = "FreshCallReset" });
                // Subscribed for the call; StopCall removes the same handler.
                SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
                if (VideoPanel != null)
                    VideoPanel.AutoSize = true;

                // If the connector is not initialized, initialization is queued on the UI
                // dispatcher at Background priority and ProceedWithCall runs later from the
                // initialized event. The await only waits for the queued delegate to run, not for
                // initialization to finish.
                if (!TaltalixCallWrapper.GetInstance().Initialized)
                {
                    await App.Current?.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                    {
                        TaltalixCallWrapper.GetInstance().onConnectorInitialized += ConferenceViewModel_onConnectorInitialized;
                        TaltalixCallWrapper.GetInstance().ConnectorInitialize();
                    }));

                }
                else
                {
                    await ProceedWithCall();
                }
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, DorriVo.Constant.GAConstants.GA_InsideCall, "StartCall", ex, null, "StartCall");
                await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.GeneralErrorMsg, DorriVo.Common.Properties.Resources.GeneralErrorMessage, true);
            }
        }

        /// <summary>
        /// Initialization of TaltalixCallWrapper is completed.
        /// </summary>
        private async void ConferenceViewModel_onConnectorInitialized()
        {
            try
            {
                // Device notifications are registered only on this path, when the connector had to
                // be initialized first.
                RegisterDeviceNotifications();
                await ProceedWithCall();

            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, DorriVo.Constant.GAConstants.GA_InsideCall, "ConferenceViewModel_onConnectorInitialized", ex, null, "ConferenceViewModel_onConnectorInitialized");
                await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.GeneralErrorMsg, DorriVo.Common.Properties.Resources.GeneralErrorMessage, true);
            }
            finally
            {
                // Logged in finally, so it is written even when ProceedWithCall failed.
                DorriVo.Common.Logger.Instance.Info(_entityIdentification, "VidyConnector init completed", true, "ConferenceViewModel_onConnectorInitialized");

            }
        }
        /// <summary>
        /// MicStatus becomes true when soft mute-all is on or MuteMicrophone is true, then
        /// MicMethod runs. Under a host force-mute MicStatus is set to false and MicMethod is
        /// skipped.
        /// </summary>
        private async Task ResetDeviceIcons()
        {
            if (HostControlsVM.IsForceMuted == false)
            {
                MicStatus = IsSoftMuteAll || (MuteMicrophone.HasValue && MuteMicrophone.Value);
                await MicMethod();
            }
            else
            {
                MicStatus = false;
            }
            // A missing MuteCamera counts as muted: null gives isMuted true, as does true; only
            // false gives false.
            await UpdateVideoStatus(!MuteCamera.HasValue || MuteCamera.Value);
            UpdateShareScreen();
        }
        private async Task UpdateVideoStatus(bool isMuted)
        {
            // Until camera privacy is initialized in the wrapper, the current CameraStatus is
            // pushed to it first.
            if (!TaltalixCallWrapper.GetInstance().IsCameraPrivacyInitialised)
            {
                SetCameraStatus(this.CameraStatus);
            }

            // VideoMethod runs only when the two values are equal: isMuted true with CameraStatus
            // true, or false with false; otherwise nothing changes.
            if (isMuted == this.CameraStatus)
            {
                await VideoMethod();
            }
        }

        #region Record start/stop label show/hide

        public void SetRecordingLabel(DorriVoParticipants dorriVoParticipant, bool restBR = false)
        {
            try
            {
                // Recording needs both the room to allow it and the user profile to have it
                // enabled; a null participant or profile gives false.
                this.RecordingConfigValue = dorriVoParticipant?.isRecordingAllowedForRoom == true && GlobalInstance.UserProfile?.recordingEnabled == true;
                // Read after RecordingConfigValue is set, because GetRecorderFlag is computed from
                // it.
                this.IsRecorderEnabled = GetRecorderFlag;
                this.IsRecording = dorriVoParticipant?.isRecording ?? false;
                IsMainRoom = dorriVoParticipant?.brRoom?.isMainRoom ?? false;
                // Uses IsEndBreakoutVisible as it was before the restBR update below.
                IsAddRoomVisible = !IsEndBreakoutVisible;

                IsWhiteBoardShared = dorriVoParticipant?.whiteboardshared ?? false;

                // The breakout flags are refreshed only when restBR is true; otherwise they keep
                // their values.
                if (restBR)
                {
                    IsEndBreakoutVisible = dorriVoParticipant?.brRoom?.isCurrentlyActive ?? false;
                    IsBreakoutSessionProgress = dorriVoParticipant?.brRoom?.isCurrentlyActive ?? false;
                }
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, DorriVo.Constant.GAConstants.GA_InsideCall, "IsRecordingStarted", ex, null, "SetRecordingLabel");
            }
        }

        /// <summary>
        /// The recorder is enabled only for the caller, and only when recording is allowed by
        /// config.
        /// </summary>
        public bool GetRecorderFlag => this.IsCaller && this.RecordingConfigValue;

        #endregion

        public async Task UserEngagedInCall()
        {
            try
            {
                // Guests, with no profile, send no engagement data at all.
                if (GlobalInstance.UserProfile == null)
                    return;

                UserEngagedData engagedData = new UserEngagedData()
                {
                    userId = GlobalInstance.UserProfile?._id ?? DorriVoConstant.GuestUserId,
                    historyId = GlobalInstance.HistoryId ?? string.Empty,
                    meetingId = GlobalInstance.MeetingId ?? string.Empty,
                    machineIp = NORVITRO.Services.ServiceUtility.GetIpAddress(),
                    participantEndPointType = "Windows",
                    participantEndPointName = GlobalVariables.Instance.DeviceType
                };

                // Failures are logged only; the call goes on either way.
                await CallingService.UserEngagedInCall(engagedData);
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, DorriVo.Constant.GAConstants.GA_InsideCall, "UserEngagedInCall", ex, null, "UserEngagedInCall");
            }
        }
        public async Task UninitializeConnector()
        {
            try
            {
                // Order is cleanup, stop the ring tone, release local devices, then a fixed 200 ms
                // wait before returning.
                TaltalixCallWrapper.GetInstance().Cleanup();
                ParticipantsVM.StopRingTone();
                TaltalixCallWrapper.GetInstance().UnSelectLocalDevicesAsync();
                await Task.Delay(200);
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, DorriVo.Constant.GAConstants.GA_InsideCall, "UninitializeConnector", ex, null, "UninitializeConnector");
            }
        }

        private async Task LeaveApiCalls()
        {
            try
            {
                DorriVo.Common.Logger.Instance.Info(_entityIdentification, "LeaveApiCalls Called", true, "LeaveApiCalls");
                // With no internet connection no leave request is sent at all; the local leave has
                // already been done by the caller.
                var availNetworkFlag = CheckingInternet.IsConnectedToInternet();
                if (availNetworkFlag)
                {
                    // With AutoDisconnect the call-joined update is replaced by a task already
                    // completed with true.
                    var disconnectTask = AutoDisconnect ? Task.FromResult<bool>(true) : _conferenceModel.CallJoined(true);
                    var leaveTask = _conferenceModel.LeaveConference(RoomDetails, EndType, AutoDisconnect, IsCoHost, IsBreakoutSessionProgress);
                    var participantUpdateTask = UpdateCurrentParticipant(CurrentParticipant, true, true);
                    // Live streams are stopped only when no co-host is left, streaming is on and
                    // this participant is host or co-host.
                    var stopStreamsTask = !IsAnyCoHost && HostControlsVM.IsLiveStreaming && (CurrentParticipant.isCoHost || CurrentParticipant.isHost) ? HostControlsVM.EndCallStoppedLivesStreams() : Task.FromResult<bool>(true);
                    // The four requests run at the same time; WhenAll waits for all of them and
                    // the first failure reaches the catch and is logged.
                    await Task.WhenAll(disconnectTask, leaveTask, participantUpdateTask, stopStreamsTask);
                }
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, "Call End", "LeaveCall", ex, null, "LeaveApiCalls");
            }
        }


        /// <summary>
        /// Notifies that the call was joined
        /// </summary>
        public async Task NotifyCallJoined()
        {
            try
            {
                // Called without an argument here, while LeaveApiCalls passes true on leaving.
                await _conferenceModel.CallJoined();

            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, ex, "NotifyCallJoined");
            }


        }

        public async Task StopCall(TaltalixConnectorDisconnectReason reason = TaltalixConnectorDisconnectReason.TaltalixConnectordisconnectreasonDisconnected)
        {
            try
            {
                ParticipantsVM.StopRefreshTimmers();
                // Start of the end sequence; CloseConferenceWindow reports the time from here as
                // the call-end timing.
                HitStartTime = DateTime.Now;
                GlobalInstance.IsAudioDumpChecked = false;
                Messenger.Default.Send(new ParticipantSpeaking() { Text = string.Empty, Enable = false });
                ParticipantsVM.StopDisplayTimer();
                ParticipantsVM.ClearParticipants();
                IsCaller = false;
                IsParticipantsVisible = false;
                IsShowParticipants = false;
                IsShowEndOption = false;
                CallDuration = string.Empty;
                IsConnectionLost = false;
                LeaveStarted(true);
                GlobalVariables.Instance.FeedbackCount = GlobalVariables.Instance.FeedbackCount + 1;
                // Worked out after the count is raised and before CleanUp and
                // CloseConferenceWindow reset the direct-call and not-answered flags it reads.
                GlobalInstance.ShowFeedback = GetShowFeedbackValue();
                // Resets shared call state before listeners are unregistered and the window is
                // closed.
                CleanUp();
                // The next call registers its own listeners over its own view model.
                TaltalixCallWrapper.GetInstance().UnregisterListenersAsync();
                DorriVoConstant.ParticipantCount = 0;
                GlobalInstance.ActiveCallDetails = null;
                // Clears the display-required request made in ProceedWithCall.
                SetThreadExecutionState(ExecutionStates.ES_CONTINUOUS);
                SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
                IsVideoDisplay = IsVideo;
                IsAudioDisplay = IsAudio;
                DorriVo.Entities.Sharelinkitem.StreamingURL = null;
                HostControlsVM.IsLiveStreaming = false;
                UpdateConferenceMessage();
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, ex, "StopCall");
            }
            finally
            {
                // In finally, so the window closes and logs are uploaded even when a teardown step
                // throws.
                await CloseConferenceWindow(reason);
                // The upload runs on a pool thread and is awaited, so StopCall completes only
                // after the upload finishes.
                await Task.Run(async () => { await NORVITRO.Services.ServiceUtility.LogsUpload("On Meeting End", true); }).ConfigureAwait(false);
            }
        }
        private bool GetShowFeedbackValue()
        {
            // No feedback after a forced logout or an unanswered direct call; otherwise true once
            // the count reaches the config threshold, for example a threshold of 3 and a count of
            // 3.
            if (GlobalInstance.ForceLogOut || (GlobalInstance.DirectCall && GlobalInstance.CallNotAnswered))
                return false;
            else if (GlobalInstance.FeedbackCount >= GlobalVariables.Instance.AppConfig.showFeedBackOnCount)
            {
                return true;
            }
            return false;
        }

        private async Task CloseConferenceWindow(TaltalixConnectorDisconnectReason reason)
        {
            try
            {
                // The view models are reset right after closing, before any navigation, dialog or
                // feedback message below.
                CloseConfWindow();
                // The closed window keeps this view as its content: the next call gets a fresh
                // conference view model and view from the locator.
                base.MessengerInstance.Send(new ResetConferenceViewsModels());
                // On app exit the main window is closed; otherwise SwitchToSourcePage handles a
                // forced logout.
                if (GlobalInstance.AppExit)
                {
                    var mainWindow = App.Current.MainWindow;
                    mainWindow.Close();
                }
                else
                {
                    SwitchToSourcePage();
                }
                // The end dialog stays for 3 seconds before the feedback and sign-up messages are
                // sent.
                if (EndCallDialogDisplayCheck(reason))
                {
                    GlobalInstance.OpenOverlayDialog(new OpenOverlayDialog(GetEndMessage(), DorriVo.Common.Properties.Resources.CallNotification, false));
                    await Task.Delay(3000);
                }
                base.MessengerInstance.Send(new FeedbackNotification());
                if (GlobalInstance.UserProfile == null)
                {
                    // Guests, with no profile, are offered sign-up after the call.
                    base.MessengerInstance.Send(new SignUpGuestModel());
                }
                GAUtility.TrackGATiming(DorriVo.Constant.GAConstants.GA_InsideCall, DorriVo.Constant.GAConstants.GA_CallEnd, DateTime.Now - HitStartTime);
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, ex, "CloseConferenceWindow");
            }
            finally
            {
                // Cleared in finally, so the next call always starts with CallNotAnswered false.
                GlobalInstance.CallNotAnswered = false;
            }
        }

        /// <summary>
        /// Default text is the removed-from-call message; a participant end names the host as
        /// disconnecting, an end-all names the host as ending the call.
        /// </summary>
        private string GetEndMessage()
        {
            var endMessage = DorriVo.Common.Properties.Resources.StrRemovedFromCall;

            if (EndType == Constants.strParticipant)
            {
                endMessage = string.Format(DorriVo.Common.Properties.Resources.HostDisconnected, _hostName);
            }
            else if (EndType == Constants.strEndAll)
            {
                endMessage = string.Format(DorriVo.Common.Properties.Resources.HostEnded, _hostName);
            }
            return endMessage;
        }

        private bool EndCallDialogDisplayCheck(TaltalixConnectorDisconnectReason reason)
        {
            // The end dialog shows when the connector reports Terminated or the host ended the
            // call; a plain disconnect by the user shows none.
            return reason == TaltalixConnectorDisconnectReason.TaltalixConnectordisconnectreasonTerminated || EndType == Constants.strParticipant
                || EndType == Constants.strEndAll;
        }

        private void SwitchToSourcePage()
        {
            // Runs synchronously on the UI thread; only a forced logout does anything here.
            App.Current?.Dispatcher.Invoke(delegate ()
            {
                try
                {
                    if (GlobalInstance.ForceLogOut)
                    {
                        DorriVo.Common.Logger.Instance.Info(_entityIdentification, MethodBase.GetCurrentMethod().Name + " call SocketServiceInstnce.Close()", false, "SwitchToSourcePage");
                        // The pre-login message is sent before the socket is closed.
                        Messenger.Default.Send(new PreLoginModel());
                        SocketService.Close();
                    }
                }
                catch (Exception ex)
                {
                    DorriVo.Common.Logger.Instance.Error(_entityIdentification, ex, "SwitchToSourcePage");
                }
            });
        }

        void CleanUp()
        {
            CloseOverlayViews(false);
            GlobalInstance.CallIsOn = false;
            GlobalInstance.CallIsClosing = false;
            DorriVoConstant.UserActiveNamelst = null;
            BaseGlobalVariables.ResetSelections();
            GlobalInstance.DirectCall = false;
            DorriVo.Entities.Sharelinkitem.PIN = string.Empty;
            DorriVoConstant.ShareLink = null;
            // OnCallInAnotherDevice keeps the AutoDisconnect value after the other call state has
            // been reset.
            GlobalInstance.OnCallInAnotherDevice = AutoDisconnect;
            GlobalInstance.ConfWindowPreviousState = System.Windows.WindowState.Normal;
            CleanSharingRelated();
            SetCameraStatus(false);
            SelfMuteAudio = false;
            this.CurrentParticipantURI = string.Empty;
            IsRecording = false;
            // With DisplayName empty, GetDisplayName returns the guest login text until a name is
            // set again.
            DorriVoConstant.DisplayName = string.Empty;
            GlobalInstance.RemoteSharingOn = false;
            IsSelfVideoMuteButtonEnabled = true;
            IsConnectionLost = false;
            IsBRSessionStart = false;
            IsPoorLocalNetwork = false;
            IsBetterLocalNetwork = false;                        
            GlobalInstance.IsHideNonVideoParticipantsSelected = false;
            // Every toast type is closed, so none stays open after the call.
            CloseMicAlertMessageToastsMethod(false);
            CloseNetworkMessageToastsMethod();
            CloseGenericToastMethod(false);
            CloseDeviceErrorsToastsMethod();
            LayoutVM.Clean();
            ParticipantsVM.CleanUp();
        }

        /// <summary>
        /// When the Host remove the cohost
        /// </summary>
        /// <param name="hostName"></param>
        public async Task EventLeave(string hostName = "", bool isUnlockRoomCheckRequired = true)
        {
            try
            {
                DorriVo.Common.Logger.Instance.Info(_entityIdentification, "EventLeave Called", true, "EventLeave");
                ParticipantsVM.StopRefreshTimmers();
                // An empty or null host name falls back to the default host text.
                hostName = string.IsNullOrEmpty(hostName)? Constants.StringHost : hostName;
                    
                // The end toast and window messages are sent only when the host disconnected this
                // participant or ended the call for all.
                if (EndType == Constants.strParticipant || EndType == Constants.strEndAll)
                {
                    HostName = hostName;
                    var message = EndType == Constants.strParticipant ? string.Format(DorriVo.Common.Properties.Resources.HostDisconnected, hostName) : string.Format(DorriVo.Common.Properties.Resources.HostEnded, hostName);
                    IsNotificationOpen = false;
                    DisplayToastMessage(DorriVo.Common.Properties.Resources.strEndCall, message);
                    // The window state is sent as the text Maximized or Normal.
                    base.MessengerInstance.Send(new NotificationMessageForConference((ConfWindow.WindowState == System.Windows.WindowState.Maximized) ? "Maximized" : "Normal"));
                    base.MessengerInstance.Send(new ChatNotificationMessage() { FunctionName = "ResetControl" });
                }
                await HostControlsVM.UnlockRoomCheckRequired(isUnlockRoomCheckRequired);
                // Set here while leaving; CleanUp sets it back to false.
                GlobalInstance.CallIsClosing = true;
                IsConnectionLost = false;
                IsVideoDisplay = false;
                IsAudioDisplay = false;
                IsCaller = false;
                IsShowParticipants = false;
                IsShowEndOption = false;
                HostControlsVM.IsForceMuted = false;
                IsRoomForceMuted = false;
                IsDirectOutCall = false;
                IsOnetoOneCall = false;
                DorriVoConstant.DisconnectedUserlst = null;
                // The continuation clears participants, stops sharing and sends the leave
                // requests.
                await EventLeaveContinueMethod();
                DorriVo.Common.Logger.Instance.Info(_entityIdentification, "Meeting stopped", true, "EventLeave");
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, ex, "EventLeave");

            }
        }

        private async Task EventLeaveContinueMethod()
        {
            ParticipantsVM.ClearParticipants();
            // The whiteboard stop message is sent only when this participant is the sharer and a
            // whiteboard is shared.
            if (ShareParticipantId == CurrentParticipantURI && IsWhiteBoardShared)
            {
                SendVidyoGroupChatMessage("WHHEGUYGTUYGJHGBMABJIHJKJANRD@STOP_WHITEBOARD", null, null);
            }
            // Sharing is stopped before leaving, and full screen is restored afterwards.
            await StopSharedScreen(isSelfStop: false);
            LeaveCall();
            if (MoreOptionsVM.IsFullScreen)
            {
                FullScreen2Normal();
            }
            // LeaveApiCalls reads CurrentParticipant, RoomDetails and the role flags, so the
            // globals and CurrentParticipant are cleared only after it returns.
            await LeaveApiCalls();
            GlobalInstance.HistoryId = null;
            GlobalInstance.MeetingId = null;
            GlobalInstance.DorrivoId = null;
            GlobalInstance.IsHost = false;
            GlobalInstance.CallerRoomDetails = null;
            Messenger.Default.Send(new CancelUploadFiles());
            HostControlsVM.IsForceMuted = false;
            this.IsSoftMuteAll = false;
            CurrentParticipant = null;
        }



        /// <param name="message"></param>
        /// <param name="isForAll"></param>
        /// <param name="isHardMute">For the current user to self-mute by himself</param>
        /// <param name="actionRequired">for location user - means get permission from user </param>
        /// <param name="targetUserId"></param>
        /// <param name="hostName"></param>
        /// <param name="fromMeetingControls"></param>
        public void ParticipantServerAudioStatusReceived(string message, bool isForAll = false, bool isHardMute = false, bool actionRequired = true, string targetUserId = "", string hostName = "", bool fromMeetingControls = false)
        {
            try
            {
                hostName = string.IsNullOrEmpty(hostName) ? Constants.StringHost : hostName;

                // The async lambda becomes an async void Action: Invoke returns at its first
                // await, the rest runs later on the UI thread, and the outer catch sees only
                // exceptions thrown before that await.
                App.Current.Dispatcher.Invoke(new Action(async () =>
               {
                   DorriVo.Common.Logger.Instance.Info(_entityIdentification, $"ServerAudioStatusReceived: Status {message}, ForAll {isForAll}, HardMute {isHardMute}, Host {hostName}, ActionRequired {actionRequired}", true, "ParticipantServerAudioStatusReceived");

                   // Three branches: mute; unmute when the host lifts a hard mute with no action
                   // needed; anything else, including an unmute that needs the user's consent,
                   // goes to UpdateAudioStatusReceived.
                   if (message == "mute")
                   {
                       MicStatus = false;
                       ProcessHardMuteAudio(isHardMute, hostName, isForAll);
                       // The room counts as force-muted only when the mute was for everyone.
                       IsRoomForceMuted = isForAll;
                       RaisePropertyChanged(nameof(IsHandRaiseButtonVisible));
                       await SetCurrentParticipantAudioVideoStatus(true);
                   }
                   else if (message == "unmute" && !actionRequired && isHardMute)
                   {
                       // Lifting a hard mute clears both the host force-mute flag and the room
                       // flag before telling the user.
                       HostControlsVM.IsForceMuted = false;
                       IsRoomForceMuted = false;
                       DisplayToastMessage(DorriVo.Common.Properties.Resources.UnmuteAll, string.Format(DorriVo.Common.Properties.Resources.msgHostRemoveForceMute, hostName));
                   }
                   else
                   {
                       await UpdateAudioStatusReceived(targetUserId, hostName, fromMeetingControls);
                   }
               }));
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_confviewmlEntityIdentification, ex, "ParticipantServerAudioStatusReceived");
            }
        }

    }

}
