/*
 * Implements the in-call controls of the conference view model: loading the view and starting the
 * call, toggling the local microphone and camera, reacting to device and messenger notifications,
 * leaving or ending the meeting, switching full screen and resetting state between meetings.
 * Messenger handlers for room refresh, breakout end, camera-in-use and local device changes first
 * move onto the UI dispatcher and then apply the change. Mic and camera toggles flip MicStatus or
 * CameraStatus, call the room service when a force-mute is involved, and then copy the new state
 * into the current participant's entries in ParticipantMap, ParticipantsList and the
 * current-participant record under the refresh lock. Leave and end actions are sent as string
 * notifications through MessengerInstance. ResetControls returns the shared flags to their
 * start-of-meeting values.
 */
using agora.rtc;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Socket;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.MediaEngine;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using NORVITRO.ModelLayer.Conference.DTOs;
using DorriVo.Services;
using NORVITRO.Views.Conference;
using log4net.Plugin;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;

using Timer = System.Timers.Timer;
using Constant = DorriVo.Constant;
using Entities = DorriVo.Entities;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : NORVITRO.Core.BaseViewModel, DorriVo.MediaEngine.Interfaces.IConferenceViewModel
    {
        /// <summary>
        /// The base versions return 0, complete at once or do nothing; derived view models can
        /// override them.
        /// </summary>
        public virtual int MaxParticipantsList() { return default; }
        public virtual int WindowSharesCount() { return default; }

        protected virtual async Task ChangeVideoCrop() { await Task.CompletedTask; }

		protected virtual void DisplaySpeakingLabel(string participantId, bool left = false, bool featureToggled = false) { }

        #region CaptionMessanger

        /// <summary>
        /// Stores the flag in _leaveStarted; ResetControls clears it again for the next meeting.
        /// </summary>
        public virtual void LeaveStarted(bool leave) { _leaveStarted = leave; }

        #endregion

        #region LoadedMethod

        /// <summary>
        /// Runs the start-up sequence in order: participant timers start before the call is placed,
        /// and participants are called and breakout rooms fetched only after StartCall completes.
        /// </summary>
        private async Task LoadedMethod(object sender)
        {
            Logger.Instance.Info(_entityIdentification, $"Conference View Load Started", true);

            // The sender is cast to a Windows Forms panel; if it is any other type, VideoPanel
            // becomes null.
            VideoPanel = sender as System.Windows.Forms.Panel;                        

            ParticipantsVM.StartTimers();
            // Make a call
            await StartCall();
            ParticipantsVM.CallParticipants();
            await GetBreakoutRooms(true);

            // A logged-in user is one with a loaded user profile.
            IsLoggedInUser = GlobalInstance.UserProfile != null;
            Logger.Instance.Info(_entityIdentification, $"Conference View Load Completed", true);
        }

        /// <summary>
        /// Entry point for the view's Loaded event; it registers device and messenger notifications
        /// and records HitStartTime before the call sequence in LoadedMethod starts.
        /// </summary>
        protected virtual async void ConferenceLoadedMethod(object sender)
        {
            // The Unloaded handler is attached only on the first load, while _conferenceCustomView
            // is still unset, so reloading the view does not attach it again.
            if (_conferenceCustomView == null)
            {
                _conferenceCustomView = sender as System.Windows.Controls.UserControl;
                _conferenceCustomView.Unloaded += ConferenceCustomView_Unloaded;
            }
            RegisterDeviceNotifications();
            RegisterMessengerNotifications();            
            HitStartTime = DateTime.Now;

            await LoadedMethod(sender);
        }

        #endregion

        #region Show Conference Methods

        /// <summary>
        /// The first block runs only while the participants view is not yet shown; it starts the
        /// update timer and window setup, and the second block re-evaluates the end option on later
        /// calls.
        /// </summary>
        public async Task ShowParticipants()
        {
            if (IsShowParticipants == false)
            {
                // This leaves IsShowParticipants false when ParticipantCount is 0, so
                // UpdateWindowState returns early and the whole first block runs again on the next
                // call.
                EnableShowParticipants();
                EnableShowEndOption();
                ParticipantsVM.ParticipantUpdateTimer?.Start();
                await UpdateWindowState();
                // For Recording
                IsRecorderEnabled = GetRecorderFlag;
            }

            if (IsShowEndOption == false)
            {
                EnableShowEndOption();
            }
        }
        /// <summary>
        /// Makes the conference window focusable, draggable and resizable once participants are
        /// shown, maximizes it when configured, then refreshes the app config; any exception is
        /// logged and swallowed.
        /// </summary>
        private async Task UpdateWindowState()
        {
            try
            {
                if (IsShowParticipants == false || ConfWindow == null)
                {
                    return;
                }                
                IsFocused = true;
                IsDraggable = true;
                IsMaximizeButtonVisible = true;
                if (!IsInPIPMode)
                    UpdateWindowResizeMode(true);

                // Maximizes only when the global setting asks for it and neither the small PIP
                // bottom bar nor screen sharing is active.
                if (GlobalInstance.MaximiseCallScreen && !SmallPipBottomBar && !ShareScreen)
                {
                    ConfWindow.WindowState = WindowState.Maximized;
                    Normal2FullScreen();
                }
                // The second argument is true only when no app config has been loaded yet.
                await GAUtility.GetAppConfig(false, GlobalInstance.AppConfig == null);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }
        /// <summary>
        /// CallDuration is refreshed only while the participants view is shown.
        /// </summary>
        public void GetCallDuration()
        {
            if (IsShowParticipants)
                CallDuration = UpdateCallDuration();

        }
        /// <summary>
        /// The count is written only when the map has entries, so an empty map leaves
        /// ParticipantCount at its last value.
        /// </summary>
        public void UpdateParticipantCount()
        {
            if (ParticipantMap.Any())
                DorriVoConstant.ParticipantCount = ParticipantMap.Count();
        }

        public void UpdateAudienceMode()
        {
            // Audience mode is updated only for client-profile calls with an existing call
            // wrapper; otherwise IsAudienceMode keeps its value.
            if (IsClientProfileSupported && TaltalixCallWrapper.GetInstance() != null)
            {
                IsAudienceMode = TaltalixCallWrapper.GetInstance().GetParticipantType() == Constants.Audience;
            }
        }

        private void EnableShowParticipants()
        {
            IsShowParticipants = DorriVoConstant.ParticipantCount >= 1;
        }
        private void EnableShowEndOption()
        {
            // Outside a direct call the end option is always shown; in a direct call it needs at
            // least one participant or the local user as caller. Example: direct call, count 0,
            // not caller gives false.
            IsShowEndOption = (GlobalInstance.DirectCall && (DorriVoConstant.ParticipantCount >= 1 || IsCaller)) || !GlobalInstance.DirectCall;
        }
        /// <summary>
        /// Formats the time since _currentStartTime as hh:mm:ss using the Hours component of the
        /// span. Example: 1 h 5 min 9 s gives "01:05:09".
        /// </summary>
        private string UpdateCallDuration()
        {
            _currentEndTime = DateTime.Now;
            TimeSpan ts = _currentEndTime - _currentStartTime;
            return string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
        }

        #endregion

        #region Notification Messenger
        #region Recieved Methods

        #region RoomDetailRefreshReceived

        /// <summary>
        /// Closes any overlay, then runs the refresh directly when already on the UI thread.
        /// Otherwise it invokes it on the dispatcher, where the async lambda returns at its first
        /// await, so this task can finish before the refresh does. If App.Current is null, nothing
        /// runs.
        /// </summary>
        private async Task RoomDetailRefreshReceived(RoomDetailRefresh model)
        {
            CloseOverlayViews(false);
            if (App.Current?.Dispatcher.CheckAccess()==true)
            {
                await RoomDetailRefreshMethod(model);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    await RoomDetailRefreshMethod(model);
                }));
            }
        }
        #endregion

        #region EndBRSessionReceived

        /// <summary>
        /// Uses the same dispatcher pattern as the room refresh handler to end the breakout session
        /// on the UI thread.
        /// </summary>
        private async Task EndBRSessionReceived(EndBreakOutSession model)
        {
            if (App.Current?.Dispatcher.CheckAccess() == true)
            {
                await EndBreakoutRoomSession(model);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    await EndBreakoutRoomSession(model);
                }));
            }
        }
        #endregion

        #region CameraInUseMessageReceived

        /// <summary>
        /// Shows the camera-in-use dialog at most once while the flag is set, and only during a
        /// call. The flag is set before the dialog is awaited, so messages that arrive while it is
        /// open are ignored.
        /// </summary>
        private async Task CameraInUseMessageReceived()
        {
            if (_cameraInUseMessageShown || !GlobalInstance.CallIsOn)
                return;

            if (App.Current?.Dispatcher.CheckAccess() == true)
            {
                _cameraInUseMessageShown = true;
                await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.StrReleaseCameraInsidecall, DorriVo.Common.Properties.Resources.StrReleaseCameraInsidecall1);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    _cameraInUseMessageShown = true;
                    await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.StrReleaseCameraInsidecall, DorriVo.Common.Properties.Resources.StrReleaseCameraInsidecall1);
                }));
            }
        }
        #endregion

        #region LocalMicrophoneStateChangeReceived

        /// <summary>
        /// Marshals the microphone change onto the UI thread, following the same pattern as the
        /// other handlers.
        /// </summary>
        private async Task LocalMicrophoneStateChangeReceived(LocalMicrophoneStateChange model)
        {
            if (App.Current?.Dispatcher.CheckAccess() == true)
            {
                await LocalMicrophoneStateChangeReceivedUI(model);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    await LocalMicrophoneStateChangeReceivedUI(model);
                }));
            }
        }
        
        /// <summary>
        /// Acts only while the room is connected. When the change requires an update during a call
        /// that the user has not self-muted, it sets MicStatus from the event and lets MicMethod
        /// branch on that value.
        /// </summary>
        private async Task LocalMicrophoneStateChangeReceivedUI(LocalMicrophoneStateChange model)
        {
            if (RoomConnectState != ConnectionState.Connected)
            {
                return;
            }
            if (GlobalInstance.CallIsOn && !SelfMuteAudio && model.UpdatedRequired)
            {
                // A pending forced-mute action makes MicStatus false here whatever model.Started
                // says.
                MicStatus = !IsForcedMuteActionDone && model.Started;
                await MicMethod();
            }
            // The forced-mute marker is consumed by one change event, including events that did
            // not update anything.
            IsForcedMuteActionDone = false;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Keeps the call mic in step with the system mute switch; it is ignored when not connected
        /// or in audience mode.
        /// </summary>
        private async Task DeviceManager_onSystemMicMuteStatusChange(bool bMuted)
        {
            if (RoomConnectState != ConnectionState.Connected || IsAudienceMode)
            {
                return;
            }
            // MicMethod runs only when MicStatus equals bMuted. Example: system muted (true) while
            // MicStatus is true, so MicMethod mutes and MicStatus becomes false.
            if (MicStatus != !bMuted)
            {                
                await MicMethod();
            }
        }
        #endregion

        #region LocalCameraStateChangeReceived

        /// <summary>
        /// Marshals the camera change onto the UI thread, following the same pattern as the other
        /// handlers.
        /// </summary>
        private async Task LocalCameraStateChangeReceived(LocalCameraStateChange model)
        {
            if (App.Current?.Dispatcher.CheckAccess() == true)
            {
                await LocalCameraStateChangeReceivedUI(model);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    await LocalCameraStateChangeReceivedUI(model);
                }));
            }
        }
        
        /// <summary>
        /// When an update is required and the reported state differs from CameraStatus, it toggles
        /// through VideoMethod. Otherwise it only corrects the cached flags without calling the
        /// engine.
        /// </summary>
        private async Task LocalCameraStateChangeReceivedUI(LocalCameraStateChange model)
        {
            if (!IsLocalCameraStateChangeRequired()) return;

            if (model.UpdatedRequired)
            {
                if (ShowSelfView(model))
                {
                    await VideoMethod();
                }
            }
            else if (CameraStatus != model.Started && model.CameraId == _mDeviceManager.SelectedCamera.Id)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, $@"Camera state is different what is cached locally, local state: {CameraStatus}, received state: {model.Started}!");
                CameraStatus = model.Started;
                SelfMuteVideo = !CameraStatus;
                MuteCamera = !CameraStatus;
            }
        }
        /// <summary>
        /// True when the reported state and CameraStatus differ. Example: Started true and
        /// CameraStatus false give true, and VideoMethod then takes its camera-on path.
        /// </summary>
        private bool ShowSelfView(LocalCameraStateChange model)
        {
            return model.Started && !CameraStatus || !model.Started && CameraStatus;
        }

        /// <summary>
        /// Changes are processed only during a call, and only when connected or in a breakout room.
        /// </summary>
        private bool IsLocalCameraStateChangeRequired()
        {
            if ((!IsUserInBreakout && RoomConnectState != ConnectionState.Connected) || !GlobalInstance.CallIsOn)
            {
                return false;
            }
            return true;
        }
        #endregion
        #endregion

        #region Send Methods
        /// <summary>
        /// When connected it leaves through EventLeave. Otherwise it tears down the connector,
        /// marks the room NotConnected and stops the call with the connection-lost reason.
        /// Dispatcher.Invoke returns each lambda's task so it can be awaited.
        /// </summary>
        public async Task EndCallIfNotAnswered()
        {
            if (RoomConnectState == ConnectionState.Connected)
            {
                await App.Current.Dispatcher.Invoke(async () =>
                {
                    Logger.Instance.Info(_entityIdentification, "End Call: Users not Answered the call", true);
                    await EventLeave("", true);
                });
            }
            else
            {
                await App.Current.Dispatcher.Invoke(async () =>
                {
                    try
                    {
                        await UninitializeConnector();
                        RoomConnectState = ConnectionState.NotConnected;
                        await StopCall(Entities.Enums.TaltalixConnectorDisconnectReason.TaltalixConnectordisconnectreasonConnectionLost);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(_entityIdentification, ex);
                    }
                });
            }
        }

        /// <summary>
        /// Builds the one-line stats text from the RTC and local video stats; it returns without
        /// change when there is no stats provider.
        /// </summary>
        protected void UpdateChannelStats()
        {
            ITaltalixCallStatsObjectProvider delegateCallback = TaltalixCallWrapper.GetInstance().GetCallStatsProvider();
            if (delegateCallback == null) { return; }
            RtcStats rtcStats = delegateCallback.GetRtcStats();
            LocalVideoStats videoStats = delegateCallback.GetLocalVideoStats();

            // Example: tx 512, rx 800, losses 0 and 2, 1280x720 at 30 give "Send: 512 Kbps  Recv:
            // 800 Kbps  Send Loss: 0 %  Recv Loss: 2 %  Send Res/Rate: 1280x720@30".
            AgoraChanelStats = $"Send: {rtcStats.txKBitRate} Kbps  Recv: {rtcStats.rxKBitRate} Kbps  Send Loss: {rtcStats.txPacketLossRate} %  Recv Loss: {rtcStats.rxPacketLossRate} %  Send Res/Rate: {videoStats.encodedFrameWidth}x{videoStats.encodedFrameHeight}@{videoStats.encoderOutputFrameRate}";
        }
        /// <summary>
        /// Returns immediately unless in-call network alerts are enabled in the app config.
        /// </summary>
        private async void OnNetworkInfoQualityChange(NetworkQualityType networkQualityMode)
        {
            if (!GlobalInstance.AppConfig.isNetworkQualityInCallAlertsEnabled)
            {
                return;
            }
            Logger.Instance.Info(_entityIdentification, $"NetworkQualityMode changed to {networkQualityMode}", true);
            // On a drop to Down, it remembers whether audio-only was already on; other quality
            // values keep the remembered value.
            LayoutVM.IsAudioOnlyAtNetworkSwitch = networkQualityMode == NetworkQualityType.Down ? LayoutVM.IsAudioOnlyMode : LayoutVM.IsAudioOnlyAtNetworkSwitch;
            DisplayNetworkToastMessage(networkQualityMode);
            // Audio-only mode is switched back off at Excellent only if it was not on before the
            // drop. Example: audio-only off, quality Down, mode turned on later, then Excellent
            // switches it off.
            if (networkQualityMode == NetworkQualityType.Excellent && !LayoutVM.IsAudioOnlyAtNetworkSwitch && LayoutVM.IsAudioOnlyMode)
            {
                await LayoutVM.SwitchAudioOnlyModeMethod(null, true);
            }
        }
        /// <summary>
        /// Toggles the local mic from MicStatus: true mutes, false unmutes. A participant who is
        /// not the caller and is force-muted gets a toast instead, and the participant state is not
        /// synced. On failure it tracks the attempted action and logs it.
        /// </summary>
        public async Task MicMethod()
        {
            try
            {
                if (MicStatus)
                {
                    await MuteMic();
                }
                else
                {
                    if(!IsCaller && HostControlsVM.IsForceMuted)
                    {
                        DisplayToastMessage(DorriVo.Common.Properties.Resources.StrForceMuteTitle, GetMuteUnmuteMessage, ToastType.Good);
                        return;
                    }
                    await UnMuteMic();
                }
                await SetCurrentParticipantAudioVideoStatus(true);
                MuteMicrophone = !MicStatus;
                Logger.Instance.Info(_entityIdentification, $"Participant mic status {MicStatus}", true);
            }
            catch (Exception ex)
            {
                TrackMicStatus(MicStatus);
                Logger.Instance.Error(_entityIdentification, Constant.GAConstants.GA_InsideCall, Constant.GAConstants.GA_Mute, ex);
            }
        }
        /// <summary>
        /// The label is GA_Mute when micStatus is true, meaning a mute was being attempted.
        /// </summary>
        private void TrackMicStatus(bool micStatus)
        {
            var label = micStatus ? Constant.GAConstants.GA_Mute : Constant.GAConstants.GA_UnMute;
            GAUtility.TrackGAEvent(GetTrackingWindow, label, GetGAFailureLable);
        }
        /// <summary>
        /// Picks the room-wide force-mute message when the whole room is force-muted, otherwise the
        /// individual one.
        /// </summary>
        private string GetMuteUnmuteMessage
        {
            get
            {
                return IsRoomForceMuted? DorriVo.Common.Properties.Resources.PtpUnmuteMsgOnForceMuteAll : DorriVo.Common.Properties.Resources.PtpUnmuteMsgOnForceMute;
            }
        }
        /// <summary>
        /// When force-muted, it reports the mute to the room service with false before updating the
        /// local flags and _lastAction.
        /// </summary>
        public async Task MuteMic()
        {
            if (HostControlsVM.IsForceMuted)
            {
                await RoomConnectService.AudioMute(RoomDetails.dorrivoId, RoomDetails.roomid.ToString(), CurrentParticipantId, false);
            }
            SelfMuteAudio = true;
            MicStatus = false;
            _lastAction = DateTime.Now;
            GAUtility.TrackGAEvent(GetTrackingWindow, Constant.GAConstants.GA_Mute, GetGASuccessLable);
        }
        /// <summary>
        /// This method will unmute the local participants Mic
        /// </summary>
        private async Task UnMuteMic()
        {
            // Reached while force-muted only by the caller, because MicMethod stops others; it
            // reports with true to the room service.
            if (HostControlsVM.IsForceMuted)
            {
                await RoomConnectService.AudioMute(RoomDetails.dorrivoId, RoomDetails.roomid.ToString(), CurrentParticipantId, true);
            }
            SelfMuteAudio = false;
            MicStatus = true;
            _lastAction = DateTime.Now;
            GAUtility.TrackGAEvent(GetTrackingWindow, Constant.GAConstants.GA_UnMute, GetGASuccessLable);
        }

        /// <summary>
        /// Pushes the local mic (audio true) or camera state into the participant records while
        /// holding the refresh lock. The finally block releases the lock on every path, including
        /// the early returns for an empty map or a missing current participant. Exceptions are
        /// logged and swallowed.
        /// </summary>
        private async Task SetCurrentParticipantAudioVideoStatus(bool audio)
        {
            try
            {
                await _isRefreshRequiredLock.WaitAsync();
                if (!ParticipantMap.Any())
                {
                    return;
                }
                if (!ParticipantMap.ContainsKey(CurrentParticipantURI))
                {
                    return;
                }
                DorriVoGetParticipant currentParticipant = ParticipantMap.Get(CurrentParticipantURI);
                if (currentParticipant == null)
                {
                    return;
                }
                if (audio)
                {
                    await SetCurrentParticipantMicStatus(currentParticipant);
                    CloseMicAlertMessageToastsMethod();
                }
                else
                {
                    await SetCurrentParticipantVideoStatus(currentParticipant);
                }
                // Device error toasts are closed only when IsDeviceErrorsCloseRequired allows it
                // for this kind of change.
                if (IsDeviceErrorsCloseRequired(audio))
                {
                    CloseDeviceErrorsToastsMethod();
                }
                return;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString());
            }
            finally
            {
                RestRefreshRequiredLock();
            }
        }

        /// <summary>
        /// Copies MicStatus into the participant object, ParticipantMap and the matching list item,
        /// then refreshes the current participant and the PIP active speaker. It runs while the
        /// caller holds the refresh lock.
        /// </summary>
        private async Task SetCurrentParticipantMicStatus(DorriVoGetParticipant currentParticipant)
        {
            currentParticipant.micStatus = MicStatus;
            ParticipantMap.UpdateStatus("mic", CurrentParticipantURI, MicStatus);
            ParticipantsModel model = ParticipantsVM.ParticipantsList.FirstOrDefault(x => x.Uri == CurrentParticipantURI);
            if (model != null)
            {
                model.IsAudioStatus = MicStatus;
            }
            await UpdateCurrentParticipant(currentParticipant);
            UpdatePipActiveSpeaker();

        }

        /// <summary>
        /// Switches camera privacy to the opposite of bEnabled and returns whether it worked. The
        /// cached camera flags change only on success; an exception is logged and counts as
        /// failure.
        /// </summary>
        protected bool SetCameraStatus(bool bEnabled)
        {
            var bRes = false;
            try
            {
                bRes = TaltalixCallWrapper.GetInstance().SetCameraPrivacyAsync(!bEnabled);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, ex.Message);
            }

            if (bRes)
            {
                CameraStatus = bEnabled;
                SelfMuteVideo = !CameraStatus;
                MuteCamera = !CameraStatus;
            }
            else
            {
                Logger.Instance.LogError(_entityIdentification, $"Could NOT {(bEnabled ? @"enable" : @"disable")} camera !");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Does not toggle while video settings or the virtual background window is open; it shows
        /// the preview bar instead. Otherwise CameraStatus true turns the camera off and false
        /// turns it on, unless a non-caller is video force-muted. Then it syncs the participant
        /// state and asks for the popup tips to be repositioned.
        /// </summary>
        public async Task VideoMethod()
        {
            try
            {
                if(IsVideoSettingsOpened || _virtualBackgroundWindow != null)
                {
                    ShowPreviewBar(); 
                    return;
                }
                if (CameraStatus)
                {
                    UnMuteVideo();
                }
                else
                {
                    if(IsVideoForceMuted && !IsCaller)
                    {
                        DisplayToastMessage(DorriVo.Common.Properties.Resources.StrForceMuteTitle, DorriVo.Common.Properties.Resources.StrAllparticipantsvideomute, ToastType.Good);
                        return;
                    }
                    await MuteVideo();
                }
                Logger.Instance.Info(_entityIdentification, $"### Going to toggle IsPreviewToggleSelected from: {IsPreviewToggleSelected} to {!IsPreviewToggleSelected}", true);
                await SetCurrentParticipantAudioVideoStatus(false);
                MuteCamera = !CameraStatus;
                MessengerInstance.Send(new NotificationMessageForConference("SetPopupTipsPosition"));
                Logger.Instance.Info(_entityIdentification, $"Participant camera status {CameraStatus}", true);
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GetTrackingWindow, CameraStatus ? Constant.GAConstants.GA_StopVideo : Constant.GAConstants.GA_StartVideo, GetGAFailureLable);
                Logger.Instance.Error(_entityIdentification, Constant.GAConstants.GA_InsideCall, Constant.GAConstants.GA_StartVideo, ex);
            }
        }
        /// <summary>
        /// Turns the camera off through SetCameraStatus(false). Setting _cameraInUseMessageShown
        /// suppresses the camera-in-use dialog while the camera is off.
        /// </summary>
        private void UnMuteVideo()
        {
            _cameraInUseMessageShown = true;
            if (!SetCameraStatus(false))
            {
                GAUtility.TrackGAEvent(GetTrackingWindow, Constant.GAConstants.GA_StopVideo, GetGAFailureLable);
                return;
            }
            _lastAction = DateTime.Now;
            GAUtility.TrackGAEvent(GetTrackingWindow, Constant.GAConstants.GA_StopVideo, GetGASuccessLable);
        }

        /// <summary>
        /// Turns the camera on. Clearing _cameraInUseMessageShown lets the camera-in-use dialog
        /// appear once again.
        /// </summary>
        private async Task MuteVideo()
        {
            _cameraInUseMessageShown = false;
            if (!SetCameraStatus(true))
            {
                GAUtility.TrackGAEvent(GetTrackingWindow, Constant.GAConstants.GA_StopVideo, GetGAFailureLable);
                return;
            }
            // Only the caller can reach this while video force-muted; it reports to the room
            // service and clears the flag.
            if (IsVideoForceMuted)
            {
                await RoomConnectService.VideoMute(RoomDetails.dorrivoId, RoomDetails.roomid.ToString(), CurrentParticipantId, true);
                IsVideoForceMuted = false;
            }
            _lastAction = DateTime.Now;
            GAUtility.TrackGAEvent(GetTrackingWindow, Constant.GAConstants.GA_StartVideo, GetGASuccessLable);
        }

        /// <summary>
        /// The video counterpart of SetCurrentParticipantMicStatus, copying CameraStatus into the
        /// same three places; errors are logged, not rethrown.
        /// </summary>
        private async Task SetCurrentParticipantVideoStatus(DorriVoGetParticipant currentParticipant)
        {
            try
            {
                currentParticipant.cameraStatus = CameraStatus;
                ParticipantMap.UpdateStatus("camera", CurrentParticipantURI, CameraStatus);
                ParticipantsModel model = ParticipantsVM.ParticipantsList.FirstOrDefault(x => x.Uri == CurrentParticipantURI);
                if (model != null)
                {
                    model.IsVideoStatus = CameraStatus;
                }
                await UpdateCurrentParticipant(currentParticipant);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString());
            }
        }

        #endregion
        #endregion

        #region Notification Methods

        #region EndAllMeetingMethod
        /// <summary>
        /// The exact, case-sensitive value "Close" opens the leave dialog; null, blank or any other
        /// value ends the meeting.
        /// </summary>
        private void EndAllMeetingMethod(string param)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(param) && param.Equals("Close"))
                {
                    CloseMeetingWindow();
                }
                else
                {
                    EndMeeting();
                }
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GetTrackingWindow, IsInPIPMode ? Constant.GAConstants.GA_MeetingEnd : Constant.GAConstants.GA_EndMeeting, Constant.GAConstants.GA_Failure);
                GAUtility.TrackGAEvent(Constant.GAConstants.GA_InsideCall, Constant.GAConstants.GA_MeetingDuration, Constant.GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// Records success events, then sends "EndAllMeeting" so the handler registered for it
        /// performs the actual end.
        /// </summary>
        private void EndMeeting()
        {
            GAUtility.TrackGAEvent(GetTrackingWindow, IsInPIPMode ? Constant.GAConstants.GA_MeetingEnd : Constant.GAConstants.GA_EndMeeting, Constant.GAConstants.GA_Success);
            GAUtility.TrackGAEvent(Constant.GAConstants.GA_InsideCall, Constant.GAConstants.GA_MeetingDuration, Constant.GAConstants.GA_Success);
            MessengerInstance.Send(new NotificationMessageForConference("EndAllMeeting"));
        }
        /// <summary>
        /// Prepares the leave dialog from the view locator; host and co-host both count as caller
        /// in the dialog, and Reset runs before it is opened.
        /// </summary>
        private void CloseMeetingWindow()
        {
            LeaveConferenceDialogView leaveConfDialog = ViewModelLocator.GetView<LeaveConferenceDialogViewModel>() as LeaveConferenceDialogView;
            LeaveConferenceDialogViewModel leaveConfVM = leaveConfDialog.DataContext as LeaveConferenceDialogViewModel;
            leaveConfVM.IsCaller = IsCaller || IsCoHost;
            leaveConfVM.Reset();
            leaveConfVM.OpenOverlayViews(leaveConfDialog);
        }

        #endregion
        #region ReconnectingPopup        

        /// <summary>
        /// Queued on the dispatcher without waiting. It closes overlays and shows the reconnecting
        /// popup, sized to the conference window, only while the connection is lost and a window
        /// exists.
        /// </summary>
        public void OpenReconnectingPopupView()
        {
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    CloseOverlayViews(false);
                    if (IsConnectionLost && ConfWindow != null)
                    {
                        ReconnectingPopup view = new ReconnectingPopup
                        {
                            DataContext = this,
                            Width = ConfWindow.ActualWidth,
                            Height = ConfWindow.ActualHeight,
                        };
                        OpenOverlayViews(view);
                        IsNetworkQualityButtonSelected = false;
                        IsInfoImageSelected = false;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex);
                }
            }));
        }
        /// <summary>
        /// In a breakout room, the host is sent back to the main room and other users get the
        /// leave-breakout popup; outside breakout rooms the meeting is left.
        /// </summary>
        private void HangCallMethod()
        {
            try
            {
                if (IsUserInBreakout)
                {
                    if (GlobalInstance.IsHost)
                    {
                        MessengerInstance.Send(new NotificationMessageForConference("HostJoinMainRoom"));
                    }
                    else
                    {
                        MessengerInstance.Send(new NotificationMessageForConference("LeaveBreakoutPopUp"));
                    }

                }
                else
                {
                    LeaveMeeting();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// In PIP mode it asks for confirmation with a toast offering cancel and leave actions;
        /// otherwise it leaves at once.
        /// </summary>
        private void LeaveMeetingMethod()
        {
            try
            {
                App.Current?.Dispatcher.BeginInvoke(new Action(() => 
                { 
                    if(IsInPIPMode)
                    {
                        DisplayToastMessage(DorriVo.Common.Properties.Resources.strMeetingleaveLbl, DorriVo.Common.Properties.Resources.LeaveMeetingConfirmation, ToastType.Good, ToastAction.CancelMeeting, ToastAction.LeaveMeeting);
                    }
                    else
                    {
                        LeaveMeeting();
                        Logger.Instance.Info(_entityIdentification, "Leave meeting from reconnecting popup", true);
                    }
                }));
            }
            catch (Exception ex)
            {
                GAEventsFailOrSuccess(Constant.GAConstants.GA_FailureBreakoutRoom, Constant.GAConstants.GA_Failure);                
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }
        /// <summary>
        /// A one-to-one call is ended for everyone instead of only being left.
        /// </summary>
        private void LeaveMeeting()
        {
            GAEventsFailOrSuccess(Constant.GAConstants.GA_SuccessBreakoutRoom, Constant.GAConstants.GA_Success);
            string message = IsOnetoOneCall ? "EndAllMeeting" : "LeaveMeeting";
            MessengerInstance.Send(new NotificationMessageForConference(message));
        }

        /// <summary>
        /// The tracked label depends on whether the user is in a breakout room.
        /// </summary>
        private void GAEventsFailOrSuccess(string successbreakout, string success)
        {
            GAUtility.TrackGAEvent(GetTrackingWindow, Constant.GAConstants.GA_LeaveMeeting, IsUserInBreakout ? successbreakout : success);
        }
        #endregion

        #endregion
        #region Commands



        #region FullScreenChange

        /// <summary>
        /// Entering full screen starts the timer that hides the bottom bar. Leaving stops it and
        /// shows the bar again unless sharing is on. The change event is then raised in both cases.
        /// </summary>
        public void FullScreenChange(bool _isFullScreen)
        {
            if (_isFullScreen)
            {
                _hideBottomBarTimer.Start();
            }
            else
            {
                _hideBottomBarTimer.Stop();
                if (GlobalInstance.SharingOn == false && IsConferenceBottonBarVisible == false)
                {
                    IsConferenceBottonBarVisible = true;
                }
            }

            FullScreenStateChange?.Invoke(_isFullScreen);
        }

        #endregion
        #region FullScreenMethod
        /// <summary>
        /// Sends PipWindowData before switching and recalculates the layout height afterwards, for
        /// both directions.
        /// </summary>
        public void FullScreenMethod()
        {
            MessengerInstance.Send(new PipWindowData());
            if (MoreOptionsVM.IsFullScreen)
            {
                FullScreen2Normal();
            }
            else
            {
                Normal2FullScreen();
            }
            LayoutHeightCal();
        }
        #endregion        

        #region Reset Properties
        /// <summary>
        /// Closes side panels, clears mute-all and notification flags and resets the participants
        /// view model against ConfModel.
        /// </summary>
        private void ResetProperties()
        {
            IsNotificationBarVisible = false;
            _thresholdInformedToHost = false;
            IsSoftMuteAll = false;
            VideoMuteAll = false;
            GridWidth = "0";
            IsPageAudioSelected = true;            
            MoreOptionsVM.IsSettingsViewVisible = false;
            MoreOptionsVM.IsChangeLayoutViewVisible = false;
            IsMoreOptionsVisible = false;
            IsParticipantsVisible = false;
            IsChatsVisible = false;
            IsHostControlsVisible = false;
            MoreOptionsVM.IsVBVisible = false;
            ParticipantsVM.ResetProperties(ConfModel);
            CloseMeetingRightSideView();
        }
        #endregion

        #region Reset Controls
        /// <summary>
        /// Returns the call state to start-of-meeting values. A room switch keeps the meeting-start
        /// options, because ResetOptionsAtMeetingStart runs only when isRoomSwitch is false.
        /// </summary>
        private void ResetControls(bool isRoomSwitch = false)
        {
            ResetProperties();
            if (!isRoomSwitch)
            {
                ResetOptionsAtMeetingStart();
            }
            // The preview toggle mirrors the camera: selected when the camera is off.
            IsPreviewToggleSelected = !CameraStatus;
            IsConnectionLost = false;
            _recvBwMaxValues.Clear();
            SourcePage = string.Empty;
            IsShowConnectedTime = GlobalInstance.IsShowConnectedTime;
            RaiseHandIconImageSource = Resources[ResourceConstants.RAISEHANDICON];
            IsChatsPopOutVisible = false;
            IsAdmitAllbtnVisible = false;
            IsRecording = false;
            IsCallLockRoomRequired = false;
            IsForcedMuteActionDone = false;
            _leaveStarted = false;
            _cameraInUseMessageShown = false;
            AudioConnectionError = string.Empty;
            IsAudioConnectionLost = false;
            LeftCall = false;
            MessengerInstance.Send(new ParticipantSpeaking { Text = string.Empty, Enable = false });
            CamerasCount = 0;
            _autoUpgrade = false;
            LayoutVM.CurrentLayout = LayoutType.ActiveSpeakerView;
            IsPoorLocalNetwork = false;
            IsBetterLocalNetwork = false;
            IsMaxParticipantCheckDone = false;
            IsHost = GlobalInstance.IsHost;
            IsSpeaker = false;
            ParticipantMap.Reset();
            SpeakingParticipantId = null;
            CurrentParticipantsHash = string.Empty;
            GlobalInstance.IsComputerAudioShared = false;
            MoreOptionsVM.IsComputerAudioShared = false;
            // Chat is disabled only when the user's client feature flags say so; a missing profile
            // or flags leave chat enabled.
            IsChatDisable = GlobalInstance.UserProfile?.clientFeatureFlags?.disableChat ?? false;
            ClosePriorityBarMethod();
            RemoteShareScreenId = string.Empty;
            // Popup numbering restarts at 1 with an empty action map for the new meeting.
            _currentPopValue = 1;
            _popActions = new Dictionary<int, string>();
            UpdateShareFlag(false);
            HostControlsVM.ResetLiveStreaming();
            _shareScreenItem = null;
            MoreOptionsVM.IsPreviewToggled = false;
        }
        #endregion

        #endregion
    }
}
