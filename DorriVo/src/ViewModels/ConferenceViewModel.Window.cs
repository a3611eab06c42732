/*
 * Drives the conference window's chrome and state, and a step-by-step tour of the in-call
 * controls. Bindable properties raise change notifications for the view. The minimize, maximize
 * and full-screen transitions change ConfWindow, record the resulting state in
 * GlobalInstance.ConfWindowPreviousState and resize through ServiceUtility.WindowSize. A
 * right-side panel window is opened with ConfWindow as owner, and the local preview is paused and
 * resumed through TaltalixCallWrapper while video settings are open. The tour keeps its step in
 * _currentPopValue: NextDiscoverabilityPopUpMethod advances it and DiscoverabilityPopUp switches
 * on it to show the matching popup.
 */
using DorriVo.Entities;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using log4net;
using NORVITRO.ModelLayer.Conference.DTOs;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Utilities;
using NORVITRO.Views.Conference;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Web.WebView2.Core;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.FormatProviders.Html;
using DorriVo.Constant;
using DorriVo.Entities.Enums;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using System.Windows.Interop;
using DorriVo.ModelLayer.Chat;
using Button = System.Windows.Controls.Button;
using NORVITRO.Core;
using NORVITRO.ViewModels.Conference;
using DorriVo.Common;
using DorriVo.Entities.DTOs.Conference;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.Services;
using Application = System.Windows.Application;
using ParticipantsViewModel = NORVITRO.ViewModels.Conference.ParticipantsViewModel;
using Point = System.Windows.Point;
using DorriVo.Common.Properties;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : BaseViewModel, IConferenceViewModel
    {
        #region Properties

        public ConferenceModel ConfModel { get; set; }

        /// <summary>
        /// Identifies ty[pe of view in content control
        /// </summary>
        public IView ContentView
        {
            get => _contentView;

            set
            {
                _contentView = value;
                RaisePropertyChanged(nameof(ContentView));
            }
        }

        /// <summary>
        /// The string passed to RaisePropertyChanged must match the property name exactly, or bound
        /// controls will not refresh; unlike ContentView, these setters use literals, so renaming a
        /// property means editing its literal too.
        /// </summary>
        public string ConferenceTitle
        {
            get => _conferenceTitle;

            set
            {
                _conferenceTitle = value;
                RaisePropertyChanged("ConferenceTitle");
            }
        }
        public Brush ConfWindowTitleBrush
        {
            get => _confWindowTitleBrush;

            set
            {
                _confWindowTitleBrush = value;
                RaisePropertyChanged("ConfWindowTitleBrush");
            }
        }
        public string ConfTitleForeground
        {
            get => _confTitleForeGround;

            set
            {
                _confTitleForeGround = value;
                RaisePropertyChanged("ConfTitleForeground");
            }
        }


        public bool IsMaximizeButtonVisible
        {
            get => _isMaximizeButtonVisible;

            set
            {
                _isMaximizeButtonVisible = value;
                RaisePropertyChanged("IsMaximizeButtonVisible");
            }
        }

        /// <summary>
        /// Set to true when the window goes from Normal to Maximized in MaximizeMeetingPage, and
        /// back to false in WindowMaximized when it returns to Normal.
        /// </summary>
        public bool IsMaximizeIconChange
        {
            get => _isMaximizeIconChange;

            set
            {
                _isMaximizeIconChange = value;
                RaisePropertyChanged("IsMaximizeIconChange");
            }
        }

        public bool ShowTitleBar
        {
            get => _showTitleBar;

            set
            {
                _showTitleBar = value;
                RaisePropertyChanged("ShowTitleBar");
            }
        }

        public bool IsFocused
        {
            get => _isFocused;

            set
            {
                _isFocused = value;
                RaisePropertyChanged("IsFocused");
            }
        }

        public bool IsDraggable
        {
            get => _isDraggable;

            set
            {
                _isDraggable = value;
                RaisePropertyChanged("IsDraggable");
            }
        }

        public double MinHeight
        {
            get => minHeight;

            set
            {
                minHeight = value;
                RaisePropertyChanged("MinHeight");
            }
        }
        public double MinWidth
        {
            get => minWidth;

            set
            {
                minWidth = value;
                RaisePropertyChanged("MinWidth");
            }
        }
        public bool IsBackToFullScreenRequired
        {
            get => _isBackToFullScreenRequired;

            set
            {
                _isBackToFullScreenRequired = value;
                RaisePropertyChanged("IsBackToFullScreenRequired");
            }
        }

        /// <summary>
        /// Most methods here return early when this is null; CloseConfWindow sets it to null after
        /// closing the window.
        /// </summary>
        public ConferenceWindow ConfWindow { get; set; }

        #endregion

        #region Commands
        public ICommand MinimizeHomePageCommand
        {
            // A new RelayCommand is built each time the property is read, so the command holds no
            // state between reads.
            get => new RelayCommand(() => { MinimizeMeetingPage(); });
        }

        public ICommand MaximizeHomePageCommand
        {
            get => new RelayCommand(() => { MaximizeMeetingPage(); });
        }

        /// <summary>
        /// Does nothing without a window. The tracking event fires only in PIP mode.
        /// </summary>
        private void MinimizeMeetingPage()
        {
            if (ConfWindow == null)
            {
                return;
            }

            if (IsInPIPMode)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_PIPWindow, GAConstants.GA_MinimizeWindow, GAConstants.GA_Success);
            }

            // The size is read before the state change and passed to ServiceUtility.WindowSize, so
            // the size used is the one on screen before minimizing.
            var height = ConfWindow.ActualHeight;
            var width = ConfWindow.ActualWidth;

            ConfWindow.WindowState = WindowState.Minimized;
            GlobalInstance.ConfWindowPreviousState = WindowState.Minimized;
            ServiceUtility.WindowSize(width, height, ConfWindow);

            // Popup tips are repositioned after every window-state change made here.
            MessengerInstance.Send(new NotificationMessageForConference("SetPopupTipsPosition"));
        }

        /// <summary>
        /// Acts as a toggle. A Normal window is maximized, and a Maximized window is restored
        /// through WindowMaximized. A Minimized window matches neither branch and only gets the
        /// messages and layout recalculation.
        /// </summary>
        public void MaximizeMeetingPage()
        {
            if (ConfWindow == null)
            {
                return;
            }

            // Invoke returns as soon as the async lambda reaches its first incomplete await. In
            // the PIP path, the toast, the tips message and LayoutHeightCal therefore run at least
            // one second later, after the caller has moved on.
            App.Current?.Dispatcher.Invoke(async () =>
           {
               MessengerInstance.Send(new PipWindowData());
               if (ConfWindow.WindowState == WindowState.Normal)
               {
                   // Read before the window state changes, so the branch below uses the mode the
                   // window was in when the command fired.
                   var isPipMode = IsInPIPMode;
                   GlobalInstance.ConfWindowPreviousState = WindowState.Maximized;
                   ConfWindow.WindowState = WindowState.Maximized;
                   IsMaximizeIconChange = true;
                   SetLoudestVisibility(true);
                   if (isPipMode)
                   {

                       await CloseVBViewMethod();
                       // The toast and the tracking event follow one second after
                       // CloseVBViewMethod completes.
                       await Task.Delay(1000);

                       DisplayToastMessage(string.Empty, Resources.ShareWindowMaximizedMsg);
                       // The back-to-meeting event is tracked only while the connection is up.
                       if (!IsConnectionLost)
                       {
                           GAUtility.TrackGAEvent(GAConstants.GA_PIPWindow, GAConstants.GA_BackToMeeting, GAConstants.GA_Success);
                       }
                   }
               }
               else if (ConfWindow.WindowState == WindowState.Maximized)
               {
                   WindowMaximized();
               }

               MessengerInstance.Send(new NotificationMessageForConference("SetPopupTipsPosition"));
               LayoutHeightCal();
               SetShareLabelWidth();
           });
        }

        /// <summary>
        /// Restores a maximized window to Normal. If the local user is the one sharing (sharing on,
        /// ShareParticipantId equal to CurrentParticipantURI) and the share is not a whiteboard,
        /// the window enters PIP mode, keeps its size and hides the loudest-speaker view. Otherwise
        /// the window is resized to Constants.Width by Constants.Height and the loudest view stays
        /// visible.
        /// </summary>
        private void WindowMaximized()
        {
            var setLoudestVisibility = true;
            if (GlobalInstance.SharingOn && string.Equals(ShareParticipantId, CurrentParticipantURI) && !IsWhiteBoardShared)
            {
                setLoudestVisibility = false;
                IsInPIPMode = true;
            }
            else
            {
                ServiceUtility.WindowSize(Constants.Width, Constants.Height, ConfWindow);
            }

            // The previous state is recorded as Normal only outside PIP mode, including the case
            // where PIP mode was already on before this call.
            if (!IsInPIPMode)
            {
                GlobalInstance.ConfWindowPreviousState = WindowState.Normal;
            }

            ConfWindow.WindowState = WindowState.Normal;
            IsMaximizeIconChange = false;
            SetLoudestVisibility(setLoudestVisibility);
        }

        /// <summary>
        /// The global reference is cleared first, so it is null even if closing fails. If Close
        /// throws, the exception is logged, not rethrown, and ConfWindow keeps its reference.
        /// </summary>
        private void CloseConfWindow()
        {
            try
            {
                GlobalInstance.ConferenceWindow = null;
                if (ConfWindow != null)
                {
                    // Removes the window's ID from the global exclude list before the window goes
                    // away.
                    GlobalInstance.UpdateExcludeWindowID(null, ConfWindow.WindowID);
                    ConfWindow.Close();
                    ConfWindow = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "CloseConfWindow");
            }
        }

        /// <summary>
        /// Undoes Normal2FullScreen. The window state comes back from
        /// ServiceUtility.StateBeforeFullScreen, so that value is only meaningful after
        /// Normal2FullScreen has stored it. WindowStyle stays None in both modes, and the custom
        /// title bar is switched on through ShowTitleBar.
        /// </summary>
        public void FullScreen2Normal()
        {
            try
            {
                if (ConfWindow == null)
                {
                    return;
                }

                ConfWindow.WindowState = ServiceUtility.StateBeforeFullScreen;
                ConfWindow.WindowStyle = WindowStyle.None;
                ConfWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                UpdateWindowResizeMode(true);
                ShowTitleBar = true;
                MoreOptionsVM.IsFullScreen = false;

                HandleViewsPlacement();
                // The bottom bar can be hidden by the full-screen timer, so it is forced visible
                // on leaving full screen.
                if (!IsConferenceBottonBarVisible)
                {
                    IsConferenceBottonBarVisible = true;
                }

                // Sharing parameters are enabled only when a share is in progress and the restored
                // state is Normal. For example, a window that was Maximized before full screen
                // gets false.
                SetSharingParams(SharingInProgress && ConfWindow.WindowState == WindowState.Normal);
                ConfWindow.UpdateLayout();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "FullScreen2Normal");
            }
        }

        /// <summary>
        /// Stores the current state, then goes maximized with no border and no resizing. Any
        /// exception, including one from a null ConfWindow, is caught, tracked as a failure event
        /// and logged.
        /// </summary>
        private void Normal2FullScreen()
        {
            try
            {
                // Saved before the state changes, because FullScreen2Normal restores exactly this
                // value.
                ServiceUtility.StateBeforeFullScreen = ConfWindow.WindowState;
                ConfWindow.WindowState = WindowState.Maximized;
                ConfWindow.WindowStyle = WindowStyle.None;
                ConfWindow.ResizeMode = ResizeMode.NoResize;
                ConfWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                ShowTitleBar = false;
                MoreOptionsVM.IsFullScreen = true;

                HandleViewsPlacement();
                // Sharing parameters are always off while in full screen.
                SetSharingParams(false);

                ConfWindow.UpdateLayout();

                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_InsideCallFullScreen, GetGASuccessLable);
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_InsideCallFullScreen, GetGAFailureLable);
                Logger.Instance.Error(_entityIdentification, ex, "Normal2FullScreen");
            }
        }

        #endregion

        /// <summary>
        /// Resets the window to the default size, then centers it in the desktop work area (which
        /// excludes the taskbar), shifted 25 units right and down. For example, with a work area of
        /// 1920 by 1040 at the origin and a window of 1280 by 720, Left is (1920 − 1280) / 2 + 0 +
        /// 25 = 345 and Top is (1040 − 720) / 2 + 0 + 25 = 185.
        /// </summary>
        public void CenterAlignConfWindow()
        {
            try
            {
                if (ConfWindow == null)
                {
                    return;
                }

                ServiceUtility.WindowSize(Constants.Width, Constants.Height, ConfWindow);
                var desktopWorkingArea = System.Windows.SystemParameters.WorkArea;

                ConfWindow.Left = ((desktopWorkingArea.Width - ConfWindow.Width) / 2) + desktopWorkingArea.Left + 25;
                ConfWindow.Top = ((desktopWorkingArea.Height - ConfWindow.Height) / 2) + desktopWorkingArea.Top + 25;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, "CenterAlignConfWindow" + ex, "CenterAlignConfWindow");
            }
        }

        private void SetAudioOnlyMode(LocalAudioOnlyMessage audioOnlyMessage)
        {
            IsPoorLocalNetwork = audioOnlyMessage.IsAudioOnly;
            IsBetterLocalNetwork = audioOnlyMessage.IsAudioOnly;
        }
        /// <summary>
        /// Does nothing unless participants are shown. HeightAndColumnSetting runs on the calling
        /// thread, and the placement helpers then run on the UI thread through Invoke, which blocks
        /// until they finish.
        /// </summary>
        public void HandleViewsPlacement()
        {
            if (!IsShowParticipants)
            {
                return;
            }

            HeightAndColumnSetting(0, 0, false);

            App.Current?.Dispatcher.Invoke(() =>
            {
                HandleRightSideWindowPlacement();
                HandleNetworkInfoPlacement(true);
                HandleDragMovePipWindow();
                HandleDeviceErrorPlacement(true);
                HandleMicAlertPlacement(true);
                UpdateActivateToast();
            });

        }
        /// <summary>
        /// Opens the panel when any tab is open and closes it otherwise. The share-label width and
        /// share-window spacing are updated only while the conference window exists.
        /// </summary>
        public void HandleRightSideView(BottomPanleViews viewName)
        {
            try
            {
                if (IsAnyTabOpened)
                {
                    ShowMeetingRightSideView(viewName);
                }
                else
                {
                    CloseMeetingRightSideView();
                }

                if (ConfWindow == null)
                {
                    return;
                }

                SetShareLabelWidth();
                UpdateLayout("", CustomLayoutUpdateType.ShareWindowSpacingUpdate);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), "HandleRightSideView");
            }
        }

        /// <summary>
        /// Reuses an existing panel by activating it. In that case viewName is ignored and the
        /// content is not replaced. The finally block brings the app to the foreground on every
        /// path, including that early return and any exception.
        /// </summary>
        private void ShowMeetingRightSideView(BottomPanleViews viewName)
        {
            try
            {
                if (_meetingRightSideWindow != null)
                {
                    _meetingRightSideWindow.Activate();
                    return;
                }

                _meetingRightSideWindow = new MeetingRightSideWindow
                {
                    Content = GetView(viewName)
                };

                // DataContext is set before HandleViewsPlacement, and Owner is set before Show, so
                // the panel binds to this view model and stays tied to the conference window when
                // it appears.
                _meetingRightSideWindow.DataContext = this;
                HandleViewsPlacement();
                _meetingRightSideWindow.Owner = ConfWindow;
                _meetingRightSideWindow.OpenedView = viewName;
                _meetingRightSideWindow.Show();
                // The ID returned for the panel is stored on it, the same way CloseConfWindow
                // later passes ConfWindow.WindowID back to UpdateExcludeWindowID.
                _meetingRightSideWindow.WindowID = GlobalInstance.UpdateExcludeWindowID(_meetingRightSideWindow);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), "ShowMeetingRightSideView");
            }
            finally
            {
                ServiceUtility.BringAppToForeGround(true, ConfWindow);
            }
        }
        /// <summary>
        /// The busy-device toast appears only while the camera is on. Its title is the one
        /// VideoSettingsOpenedMethod compares against when clearing device toasts.
        /// </summary>
        private void HandleVideoDeviceBusy()
        {
            if (!CameraStatus)
            {
                return;
            }

            DisplayDeviceErrorMethod(Resources.VideoDeviceBusyLbl, Resources.VideoDeviceBusyMsg);
        }


        /// <summary>
        /// Like HandleVideoDeviceBusy, this toast is shown only with the camera on, and
        /// VideoSettingsOpenedMethod also recognizes its title.
        /// </summary>
        private void HandleVideoFailure()
        {
            if (!CameraStatus)
            {
                return;
            }

            DisplayDeviceErrorMethod(Resources.GeneralVideoErrorLbl, Resources.GeneralDeviceErrorMsg);
        }


        private void HandleShareWindowMinimized()
        {
            DisplayToastMessage(Resources.VideoDeviceScreenshareMsg, Resources.VideoDeviceScreenshare);
        }

        /// <summary>
        /// MouseFreshMoved - Refresh Mouse Move on the boTTOM Bar for 2 Sec
        /// </summary>
        /// <param name="timeout_ms"></param>
        public void MouseFreshMoved(short timeout_ms = 2000)
        {
            // Calling Stop then Start on a System.Timers.Timer restarts its interval, so in full
            // screen the hide countdown begins again on each mouse move.
            if (MoreOptionsVM.IsFullScreen)
            {
                _hideBottomBarTimer.Stop();
                _hideBottomBarTimer.Start();
            }

            // The bottom bar is shown on every call, in full screen or not.
            IsConferenceBottonBarVisible = true;
        }

        private void NotificationProfileUpdate()
        {
            // The chat refresh is started on the UI thread. Invoke returns at the lambda's first
            // await, so the rest of this method does not wait for ShowChatsMethod.
            Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                if (IsChatsVisible)
                {
                    await ShowChatsMethod();
                }
            }));

            // Contact search is enabled only when the config explicitly requires contacts and a
            // user profile is loaded. A null config gives false.
            ParticipantsVM.IsSearchContactEnabled = GlobalInstance.AppConfig?.isContactsRequired == true && GlobalInstance.UserProfile != null;

            // With no participant list, or an empty one, the hash reset, picture update and layout
            // refresh are all skipped.
            if (ParticipantsVM.ParticipantsList == null || ParticipantsVM.ParticipantsList?.Count == 0)
            {
                return;
            }

            CurrentParticipantsHash = null;
            ParticipantsModel tempParticipant = ParticipantsVM.ParticipantsList.FirstOrDefault(x => x.Uri == CurrentParticipantURI);
            // Only the local participant's entry is updated, and only while a call is on.
            if (!string.IsNullOrEmpty(tempParticipant?.Uri) && GlobalInstance.CallIsOn)
            {
                tempParticipant.ProfilePicture = GetProfilePicturePath();
                tempParticipant.UpdateProfilePicData();
            }

            UpdateLayout("", CustomLayoutUpdateType.UnmutedParticipants);
        }

        #region Profile Picuture
        /// <summary>
        /// Get Profile Picture Path
        /// </summary>
        /// <returns></returns>
        private string GetProfilePicturePath()
        {
            // Returns baseurl and path joined with no separator added, or an empty string when the
            // image metadata has no file path.
            if (!string.IsNullOrEmpty(GlobalVariables.Instance.UserProfile.imageMeta?.filePath))
            {
                return GlobalInstance.UserProfile.imageMeta.baseurl + GlobalInstance.UserProfile.imageMeta.path;
            }

            return string.Empty;
        }
        #endregion


        #region VideoOff/On Settings
        /// <summary>
        /// VideoOff/On Settings
        /// </summary>

        #region priority bar

        private void ShowPreviewBar()
        {
            // Audio-only and audience modes take priority and always close the bar. Otherwise the
            // sticky preview bar is shown only while video settings are open.
            if (LayoutVM.IsAudioOnlyMode || IsAudienceMode)
            {
                ClosePriorityBarMethod();
                return;
            }

            if (IsVideoSettingsOpened)
            {
                DisplayPriorityStickyBar(Resources.InCallPreviewMsg, true);
                return;
            }

            ClosePriorityBarMethod();
        }
        #endregion
        #region VideoOff/On
        /// <summary>
        /// VideoOffMothod
        /// will freeze local video rendering
        /// SelfViewOnSettings will store whether video was on or off
        /// </summary>

        public async Task VideoSettingsOpenedMethod()
        {
            // Repeated calls are ignored while settings are open. If an exception occurs before
            // IsVideoSettingsOpened is set, the flag stays false, so a later call tries again.
            try
            {
                if (IsVideoSettingsOpened)
                {
                    return;
                }

                // The camera state is kept here so VideoSettingsClosedMethod can restore it.
                // VideoMethod runs only when the camera was on.
                SelfViewOnSettings = CameraStatus;
                if (SelfViewOnSettings)
                {
                    await VideoMethod();
                }
                TaltalixCallWrapper.GetInstance().HideView(PanelHandle(), false);
                TaltalixCallWrapper.GetInstance().IsVideoStreamDisabled = true;
                IsVideoSettingsOpened = true;

                // Only the two video device-error toasts are closed here; other device-error
                // toasts stay visible.
                if (DeviceErrorToastInfo?.NetworkToastTitle == Resources.VideoDeviceBusyLbl ||
                    DeviceErrorToastInfo?.NetworkToastTitle == Resources.GeneralVideoErrorLbl)
                {
                    CloseDeviceErrorsToastsMethod();
                }

                CloseNotificationBarMethod();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "VideoSettingsOpenedMethod");
            }
        }

        /// <summary>
        /// VideoOnMothod
        /// will resume local video preview
        /// and restore video state stored in SelfViewOnSettings
        /// </summary>
        public async Task VideoSettingsClosedMethod()
        {
            // The flag is cleared first, so a second call returns at once.
            if (!IsVideoSettingsOpened)
            {
                return;
            }

            IsVideoSettingsOpened = false;
            TaltalixCallWrapper.GetInstance().IsVideoStreamDisabled = false;
            TaltalixCallWrapper.GetInstance().ShowPreview(PanelHandle(), PanelWidth(), PanelHeight(), SelectedCamera);
            // In audience or audio-only mode the camera is not turned back on, even if it was on
            // before settings opened, and CameraStatus keeps the state the camera is in.
            if (!IsAudienceMode && !LayoutVM.IsAudioOnlyMode)
            {
                // The camera state is restored by setting CameraStatus to the opposite of what it
                // was before VideoMethod runs. If the camera was on when settings opened,
                // SelfViewOnSettings is true and CameraStatus becomes false first; if it was off,
                // CameraStatus becomes true.
                CameraStatus = !SelfViewOnSettings;
                await VideoMethod();
            }
        }

        #endregion

        /// <summary>
        ///  This will reset the direct call flag for host when group is formed
        /// </summary>
        private void ResetDirectCallFlag()
        {
            // Applies only to the host of a direct call whose call data lists at least one user.
            // IsOnetoOneCall becomes true when exactly one user is listed, and false for two or
            // more.
            if (GlobalInstance.DirectCall && IsHost && ParticipantsVM.CallData?.users?.Count > 0)
            {
                IsOnetoOneCall = ParticipantsVM.CallData?.users?.Count == 1;
            }
        }
        public override void OnInternetNetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            // A repeat of the last recorded availability, or any event while no call is on, is
            // ignored. The recorded state itself is updated later, on the UI thread.
            if (_networkState == networkAvailability.IsAvailable || !GlobalInstance.CallIsOn)
            {
                return;
            }

            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                _networkState = networkAvailability.IsAvailable;
                // When the network comes back, both participant timers are restarted; when it
                // drops, all of them are stopped.
                if (networkAvailability.IsAvailable)
                {
                    ParticipantsVM.ParticipantUpdateTimer?.Start();
                    ParticipantsVM.RefreshParticipantsTimer(true);
                    Logger.Instance.Info(_entityIdentification, "Timers resumed after internet availability", true, "OnInternetNetworkAvailabilityChanged");
                }
                else
                {
                    ParticipantsVM.StopTimers();
                    Logger.Instance.Info(_entityIdentification, "Timers stopped due to no internet", true, "OnInternetNetworkAvailabilityChanged");
                }
            }));
        }

        private void OnLocalUserMicVolumeDetected()
        {
            // Only an explicit false in the config suppresses the alert. A null config gives null
            // == false, which is false, so the alert still shows unless the user is in audience
            // mode.
            if (GlobalInstance.AppConfig?.isPopupEnabledToShowMicMutedOnSpeaking == false ||
                IsAudienceMode)
            {
                return;
            }
            DisplayMicAlertToastMethod(Resources.AreYouSpeaking, Resources.UnmuteMicIfSpeaking);
        }

        private void DisplayAudioDeviceSwitch(string deviceName)
        {
            // A null config or a null flag counts as disabled.
            if (GlobalInstance.AppConfig?.IsDeviceSwitchToastEnabled ?? false)
            {
                DisplayToastMessage(string.Empty, string.Format(Resources.AudioDeviceChangedMsg, deviceName));
            }
        }

        /// <summary>
        /// The call is left when the system suspends (resume is false) during a call. Resume events
        /// do nothing.
        /// </summary>
        private void PowerModeOnChanged(bool resume)
        {
            if (!resume && GlobalInstance.CallIsOn)
            {
                Application.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    Logger.Instance.Info(_entityIdentification, "Call Ended", true, "PowerModeOnChanged");
                    await EventLeave("", true);
                }));
            }
        }

        private void OnScreenShareReceiveEvent(uint screenShareId, bool success)
        {
            // The share ID goes in as a string label with the success or failure result.
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_ScreenShareReceived, success ? GAConstants.GA_Success : GAConstants.GA_Failure, false, "", screenShareId.ToString(), "");
        }
        /// <summary>
        /// Update the Reaction for the current participant
        /// </summary>
        /// <param name="selectedReaction">Selected reaction emoji</param>
        public void UpdateReactionForCurrentParticipant(ReactionData selectedReaction)
        {
            // The reaction name is sent to the group chat, applied locally, and then the layout is
            // refreshed to show it. The popup flag is toggled, so an open popup closes.
            SendGroupChatMessage("PEERVGHSVXHSGVGPQRJHBSOUYSDQ@REACTION_SHARE", null, null, selectedReaction.Name);
            SetReaction(CurrentParticipantURI, selectedReaction.Name);
            UpdateLayout("", CustomLayoutUpdateType.UnmutedParticipants);
            IsReactionPopupOpen = !IsReactionPopupOpen;
        }

        /// <summary>
        /// Set the Emoji to the particular participantId
        /// </summary>
        /// <param name="id">UserName/participantId</param>
        /// <param name="reaction">Selected Emoji</param>
        public virtual void SetReaction(string id, Reactions reaction)
        {

        }

        /// <summary>
        /// Get the Emoji to the particular participantId
        /// </summary>
        /// <param name="id">UserName/participantId</param>
        /// <returns></returns>
        public virtual Reactions GetReaction(string id)
        {
            return Reactions.None;
        }
        #region Discoverability Messaages

        /// <summary>
        /// Uses the same guard as DiscoverabilityConditionalChecks. Steps 2 and 3 are always
        /// registered. Callers also get step 4, and step 5 only when live streaming is enabled.
        /// </summary>
        private void DiscoverabilityPopUpMethod()
        {
            if (!IsShowParticipants || BaseGlobalVariables.Instance.TourSkip || IsUserInBreakout)
            {
                return;
            }

            IsMorePopupVisible = true;
            _popActions.Add(2, "ApplyBackground");
            _popActions.Add(3, "ChangeLayOut");

            if (IsCaller)
            {
                _popActions.Add(4, "Host");
                if (HostControlsVM.IsLiveStreamingEnabled)
                {
                    _popActions.Add(5, "LiveStream");
                }
            }
        }

        /// <summary>
        /// Advances the tour one step. A non-caller on step 3 jumps to 5 and is then incremented to
        /// 6, which hits the default case and hides the remaining popups. For a caller, 1→2 opens
        /// more options if needed, 2→3, 3→4, 4→5 opens host controls if hidden, and 5→6 ends the
        /// tour. NextTourClicked stays true for one second.
        /// </summary>
        public async Task NextDiscoverabilityPopUpMethod()
        {
            if (!IsCaller && _currentPopValue == 3)
            {
                _currentPopValue = 5;
            }

            _currentPopValue++;
            IsMorePopupVisible = false;
            NextTourClicked = true;

            if (_currentPopValue == 2)
            {
                CheckMoreOptionsOpenMethod();
            }

            // Host controls are opened before DiscoverabilityPopUp runs, because case 5 shows the
            // live-stream popup only when they are visible.
            if (_currentPopValue == 5 && !IsHostControlsVisible)
            {
                HostControlsMethod();
            }

            DiscoverabilityPopUp();
            await Task.Delay(1000);
            NextTourClicked = false;
        }

        public void DiscoverabilityPopUp()
        {
            if (DiscoverabilityConditionalChecks())
            {
                return;
            }

            _popActions.ContainsKey(_currentPopValue);
            // Each case shows its step's popup and sets the "n of max" counters from
            // GetPopupMaxCount. Any step outside 1 to 5 hides the layout and live-stream popups.
            switch (_currentPopValue)
            {
                case 1:
                    IsMorePopupVisible = true;
                    PopUpCount = 1;
                    PopUpMaxCount = GetPopupMaxCount();
                    break;
                case 2:
                    OpenVBPopUpPopUp();
                    break;
                case 3:
                    OpenChangeLayoutPopUp();
                    break;
                case 4:
                    MoreOptionsVM.IsChangeLayoutPopUpVisible = false;
                    MoreOptionsVM.NextButtonText = Resources.TextNext;
                    IsHostPopupVisible = true;
                    PopUpCount = 4;
                    PopUpMaxCount = GetPopupMaxCount();
                    break;
                case 5:
                    // When host controls are not visible, step 5 shows nothing.
                    if (IsHostControlsVisible)
                    {
                        IsHostPopupVisible = false;
                        HostControlsVM.IsLiveStreamPopVisible = true;
                        HostControlsVM.NextButtonText = Resources.strDone;
                        HostControlsVM.PopUpCount = 5;
                        HostControlsVM.PopUpMaxCount = GetPopupMaxCount();
                        break;
                    }

                    break;
                default:
                    MoreOptionsVM.IsChangeLayoutPopUpVisible = false;
                    HostControlsVM.IsLiveStreamPopVisible = false;
                    break;
            }
        }
        #region Popup Sub Methods
        /// <summary>
        /// Acts only while the more-options panel is visible. Non-callers end on this step, so
        /// their button reads as the done text.
        /// </summary>
        private void OpenChangeLayoutPopUp()
        {
            if (IsMoreOptionsVisible)
            {
                MoreOptionsVM.IsVBPopUpVisible = false;
                MoreOptionsVM.IsChangeLayoutPopUpVisible = true;
                MoreOptionsVM.PopUpCount = 3;
                MoreOptionsVM.PopUpMaxCount = GetPopupMaxCount();

                if (!IsCaller)
                {
                    MoreOptionsVM.NextButtonText = Resources.strDone;
                }
            }
        }

        /// <summary>
        /// Acts only while the more-options panel is visible, and hides the live-stream popup left
        /// from an earlier step.
        /// </summary>
        private void OpenVBPopUpPopUp()
        {
            if (IsMoreOptionsVisible)
            {
                HostControlsVM.IsLiveStreamPopVisible = false;
                MoreOptionsVM.IsVBPopUpVisible = true;
                MoreOptionsVM.PopUpCount = 2;
                MoreOptionsVM.PopUpMaxCount = GetPopupMaxCount();
                MoreOptionsVM.NextButtonText = Resources.TextNext;
            }
        }

        /// <summary>
        /// True means the tour must not show. This happens when participants are hidden, the tour
        /// was skipped, or the user is in a breakout.
        /// </summary>
        private bool DiscoverabilityConditionalChecks()
        {
            return !IsShowParticipants || BaseGlobalVariables.Instance.TourSkip || IsUserInBreakout;
        }
        private void CheckMoreOptionsOpenMethod()
        {
            if (!IsMoreOptionsVisible)
            {
                // BeginInvoke queues MoreOptionsMethod. When the caller is on the UI thread, the
                // queued call runs only after the current method yields, which is after
                // DiscoverabilityPopUp has already handled step 2.
                Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MoreOptionsMethod();
                }));
            }
        }
        #endregion

        /// <summary>
        /// Matches the last step each path reaches: step 3 for non-callers and step 5 for callers.
        /// </summary>
        private int GetPopupMaxCount()
        {
            if (!IsCaller)
            {
                return 3;
            }

            return 5;
        }

        /// <summary>
        /// Setting TourSkip makes every later guard return early, so the tour stays closed. Every
        /// tour popup is then hidden.
        /// </summary>
        public void CloseDiscoverabilityMethod()
        {
            BaseGlobalVariables.Instance.TourSkip = true;
            IsMorePopupVisible = false;
            IsHostPopupVisible = false;
            HostControlsVM.IsLiveStreamPopVisible = false;
            MoreOptionsVM.IsVBPopUpVisible = false;
            MoreOptionsVM.IsChangeLayoutPopUpVisible = false;
        }
        #endregion

        #endregion
    }

}
