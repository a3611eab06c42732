/*
 * Handles in-meeting UI state for the conference view model: resetting options when a meeting
 * starts, toggling the participant and chat side panels, recomputing the video panel size, and
 * reacting to remote portal actions and local device and stream errors. Most panel toggles change
 * shared visibility flags such as IsChatsVisible and IsParticipantsVisible and then call
 * HeightAndColumnSetting, so column count, side width and panel size follow the open tab. Portal
 * actions and Agora local audio/video stream errors go through lookup tables keyed by enum. The
 * Initialize* methods must run before those tables are read. Device event subscriptions are
 * guarded by a flag so they are added and removed only once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using agora.rtc;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.MediaEngine;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.ModelLayer;
using DorriVo.Entities.Ui.Conference;
using DorriVo.Services;
using DorriVo.Entities.Ui;
using NORVITRO.Services;
using Microsoft.Web.WebView2.Core;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents;
using Rect = System.Windows.Rect;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel
    {
        /// <summary>
        /// Puts the meeting controls back to their start-of-meeting defaults: the mic flag on,
        /// start-breakout shown, end-breakout and main-room entry hidden, and no room status text.
        /// </summary>
        private void ResetOptionsAtMeetingStart()
        {
            MicStatus = true;
            LayoutVM.ResetOptionsAtMeetingStart();
            LayoutVM.IsHideNonVideoParticipantsVisible = true;

            // The camera is switched off only once the call wrapper is initialized; before that,
            // the camera state is left as it is.
            if (TaltalixCallWrapper.GetInstance().Initialized)
                SetCameraStatus(false);

            SetHostDetails = true;
            IsStartBreakoutVisible = true;
            IsEndBreakoutVisible = false;
            IsMainRoomEntryVisible = false;
            RoomConnectionStatusInfo = null;
            // Any open right-side window is closed and the reference dropped, so the next meeting
            // opens a new one.
            _meetingRightSideWindow?.Close();
            _meetingRightSideWindow = null;
        }

        /// <summary>
        /// Creates a new cancellation source and caches its token; code that already holds the
        /// earlier token keeps that token.
        /// </summary>
        public void RefreshSourceAndToken()
        {
            CancellationTokenSource = new CancellationTokenSource();
            CancellationToken = CancellationTokenSource.Token;
        }

        /// <summary>
        /// Virtual no-op hook; derived view models may override it.
        /// </summary>
        protected virtual void ClearAssignments()
        {

        }

        /// <summary>
        /// Does nothing in this class; it is virtual so a derived layout can work out tiles per
        /// page.
        /// </summary>
        public virtual void SetMaxTilesPerPage(bool updateView = false, bool logGA = false)
        {
            return;
        }

        protected virtual void LayoutHeightCal()
        {

        }

        /// <summary>
        /// Toggles the chat panel and recomputes the panel layout so the column count and side
        /// width match the new state.
        /// </summary>
        private void ChatCloseMethod()
        {
            IsChatsVisible = !IsChatsVisible;
            HeightAndColumnSetting();
        }

        /// <summary>
        /// Hides both the normal and the picture-in-picture waiting popups.
        /// </summary>
        private void AdmitMethod()
        {
            IsWaitingPopUp = false;
            IsPIPWaitingPopUp = false;
        }

        /// <summary>
        /// Opens or closes the participant panel, closes the other side panels when it opens,
        /// refetches participants and logs analytics. The finally block brings the window to the
        /// front and places the views even when a step throws.
        /// </summary>
        public async Task ShowParticipantsMethod(string clickedFromSeeMore = null)
        {
            try
            {
                CloseMeetingRightSideView();
                bool showParticipants = IsParticipantsVisible;
                // A normal click toggles the panel, while "btnSeeMore" only ever opens it. For
                // example, with the panel already open, a See More click leaves it open and a
                // plain click closes it.
                if (string.IsNullOrEmpty(clickedFromSeeMore) || clickedFromSeeMore != "btnSeeMore")
                    IsParticipantsVisible = !showParticipants;
                else if (!IsParticipantsVisible)
                    IsParticipantsVisible = true;

                // Opening the participant panel hides the host-control, more-options, chat and
                // breakout panels, so only one side panel is open at a time, and clears the search
                // text.
                if (IsParticipantsVisible)
                {
                    IsHostControlsVisible = false;
                    IsMoreOptionsVisible = false;
                    IsChatsVisible = false;
                    IsBreakoutTabVisible = false;
                    ParticipantsVM.ParticipantSearch = string.Empty;
                    GAUtility.TrackGAScreenView(GAConstants.GA_ParticipantPanel);
                }
                else
                    GAUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_CloseparticipantPanel, GAConstants.GA_Success, false);

                // While a whiteboard is shared, its layout is updated because the right-side
                // window area has changed.
                if (IsWhiteBoardShared)
                    UpdateLayout(string.Empty, CustomLayoutUpdateType.RightSideWindowsChanged);

                if (ParticipantsVM.IsNonSpeakerSearchVisible)
                    ParticipantsVM.NonSpeakerSearch = string.Empty;

                IsPIPWaitingPopUp = false;
                IsWaitingPopUp = false;

                // Sizing is recomputed before the refetch is awaited, so the panel takes its new
                // width before the participant list reloads.
                HeightAndColumnSetting();
                await ParticipantsVM.ParticipantsReFetchMethod(true);
                GAEParticipantsClickedStatus(GAConstants.GA_SuccessBreakoutRoom, GAConstants.GA_Success);
                MessengerInstance.Send(new NotificationMessageForConference("SetPopupTipsPosition"));
                HandleRightSideView(BottomPanleViews.Partcipant);
            }
            catch (Exception ex)
            {
                GAEParticipantsClickedStatus(GAConstants.GA_FailureBreakoutRoom, GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, "ShowParticipant", ex);
            }
            finally
            {
                ServiceUtility.BringAppToForeGround(true, ConfWindow);
                HandleViewsPlacement();
            }
        }

        /// <summary>
        /// Sends the breakout-specific label when the user is in a breakout room and the normal
        /// label otherwise.
        /// </summary>
        private void GAEParticipantsClickedStatus(string breakoutstatus, string status)
        {
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_ParticipantClicked, IsUserInBreakout ? breakoutstatus : status, false);
        }

        /// <summary>
        /// Toggles the chat panel, closes the participant, host-control and more-options panels,
        /// clears the new-message flag and pushes the chat settings to the chat view.
        /// </summary>
        private async Task ShowChatsMethod()
        {
            try
            {
                CloseMeetingRightSideView();
                // With fewer than two participants and the participant panel closed, the
                // participant list is refetched before chat opens.
                if (DorriVoConstant.ParticipantCount < 2 && !IsParticipantsVisible)
                    await ParticipantsVM.ParticipantsReFetchMethod(true);

                bool showChats = IsChatsVisible;
                IsChatsVisible = !showChats;
                IsHostControlsVisible = false;
                IsParticipantsVisible = false;
                IsMoreOptionsVisible = false;

                HeightAndColumnSetting();
                IsNewMessage = false;
                EnableChatOptions();

                if (IsWhiteBoardShared)
                    UpdateLayout(string.Empty, CustomLayoutUpdateType.RightSideWindowsChanged);

                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_InsideCallChatClicked, GetGASuccessLable, false);
                // Waits 100 ms after the toggle and resize before asking for the popup tips to be
                // repositioned.
                await Task.Delay(100);
                MessengerInstance.Send(new NotificationMessageForConference("SetPopupTipsPosition"));
                HandleRightSideView(BottomPanleViews.Chat);
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_InsideCallChatClicked, GetGAFailureLable, false);
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, "ShowChatsMethod", ex);
            }
            finally
            {
                ServiceUtility.BringAppToForeGround(true, ConfWindow);
                HandleViewsPlacement();
            }
        }

        /// <summary>
        /// Chat text is enabled in a breakout room, outside classroom mode, or for the caller. For
        /// example, in classroom mode, outside a breakout room and not the caller, it is disabled.
        /// </summary>
        private void EnableChatOptions()
        {
            IsChatEnable = IsUserInBreakout || !IsClassroomMode || IsCaller;

            // The chat view gets visibility, enable state, room title and classroom mode in a
            // single message.
            MessengerInstance.Send(new InChatMessage
            {
                IsChatsVisible = IsChatsVisible,
                IsChatTextEnable = IsChatEnable,
                MeetingName = RoomTitle,
                IsToPanel = !IsClassroomMode,
                IsClassRoom = IsClassroomMode
            });
        }

        /// <summary>
        /// Handles requests sent by the chat view model, keyed by function name; any other names
        /// are ignored.
        /// </summary>
        private void FromChatViewModelMessage(ChatNotificationMessage chatNotification)
        {
            switch (chatNotification.FunctionName)
            {
                case "ChatWindowClose":
                    // Not awaited, so this handler returns before the toggle finishes.
                    // ShowChatsMethod catches and logs its own exceptions.
                    ShowChatsMethod();
                    break;
                case "ShowNotification":
                    // Notification state is updated only outside PIP mode and only when the window
                    // check passes.
                    if (!IsInPIPMode && CheckWindowActive(string.Empty, chatNotification.FunctionName))
                    {
                        // A red-dot-only notification keeps the current ShowChatNotification
                        // value; the other fields are still copied.
                        ShowChatNotification = chatNotification.IsOnlyRedDot ? ShowChatNotification : chatNotification.ShowChatNotification;
                        IsNewMessage = chatNotification.IsNewMessage;
                        DocumentSavedMessage = chatNotification.DocumentSavedMessage;
                    }
                    Logger.Instance.Info(_entityIdentification, $"ShowNotification: ToastDisplay {chatNotification.IsToastDisplay}, IsInPIPMode {IsInPIPMode}");
                    // In PIP mode the in-window notification is skipped, so a toast shows the
                    // message instead.
                    if (chatNotification.IsToastDisplay && IsInPIPMode)
                    {
                        DisplayToastMessage(string.Empty, chatNotification.DocumentSavedMessage);
                    }
                    break;
            }
        }

        /// <summary>
        /// Recomputes tab layout and video panel size on the UI thread and blocks until done. A
        /// zero width or height means the current panel value is used. If there is no Application,
        /// nothing runs.
        /// </summary>
        public void HeightAndColumnSetting(uint panelWidth = 0, uint panelHeight = 0, bool reAdjust = false)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    // A true result skips all sizing: no window, or a minimized current or
                    // previous state.
                    if (IsTabAdjustmentRequired())
                        return;

                    ReadjustTabs(reAdjust);
                    if (panelHeight == 0)
                        panelHeight = PanelHeight();
                    if (panelWidth == 0)
                        panelWidth = PanelWidth();
                    AdjustVideoPanelSize(PanelHandle(), panelWidth, panelHeight);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex);
                }
            });
        }

        /// <summary>
        /// Returns true when sizing should be skipped. The stored previous state is updated only in
        /// the minimized branch. For example, when restoring from minimized, the first call sees
        /// previous == Minimized, records Normal and skips, and the next call proceeds.
        /// </summary>
        private bool IsTabAdjustmentRequired()
        {
            bool isAdjustmentRequired = false;

            if (ConfWindow == null)
                return true;

            if (ConfWindow.WindowState == WindowState.Minimized || GlobalInstance.ConfWindowPreviousState == WindowState.Minimized)
            {
                GlobalInstance.ConfWindowPreviousState = ConfWindow.WindowState;
                return true;
            }

            return isAdjustmentRequired;
        }

        /// <summary>
        /// Sets video columns, the maximize icon state and the right-side width: "320" when any tab
        /// is open, otherwise "Auto".
        /// </summary>
        private void ReadjustTabs(bool reAdjust)
        {
            // Called for its effect of setting VideoColumns; the returned height is not used here.
            CalulateOrginialHeight(reAdjust);
            TabVisibility();
            RightSideViewWidth = IsAnyTabOpened ? "320" : "Auto";
        }

        /// <summary>
        /// For a Normal window the result is the window height minus 28. Otherwise it is the
        /// work-area or window height, less 31 outside full screen. For example, maximized with a
        /// 1040 work area and no full screen gives 1009.
        /// </summary>
        private double CalulateOrginialHeight(bool reAdjust)
        {
            CalculateVideoColumns();
            double height = CalulateHeight(reAdjust);
            if (ConfWindow.WindowState == WindowState.Normal)
                return ConfWindow.Height - 28;
            else
                return GetHeightWithFullScreen(height);
        }

        private double GetHeightWithFullScreen(double height)
        {
            if (!MoreOptionsVM.IsFullScreen)
                return height - 31;
            else
                return height;
        }

        /// <summary>
        /// One video column while any side tab is open, two when none are.
        /// </summary>
        private void CalculateVideoColumns()
        {
            VideoColumns = IsAnyTabOpened ? "1" : "2";
        }

        /// <summary>
        /// Without reAdjust the screen work-area height is used; with it, the current window height
        /// is used.
        /// </summary>
        private double CalulateHeight(bool reAdjust)
        {
            System.Windows.Rect WorkArea = SystemParameters.WorkArea;
            if (!reAdjust)
                return WorkArea.Height;
            return ConfWindow.Height;
        }

        private void TabVisibility()
        {
            IsMaximizeIconChange = IsWindowStateMaximized();
        }

        private bool IsWindowStateMaximized()
        {
            return (ConfWindow.WindowState == WindowState.Maximized);
        }

        /// <summary>
        /// Marks the local video as force-muted and reports a single-participant "mute" with the
        /// host name as source. It runs on the UI thread, and errors are logged.
        /// </summary>
        private void VideoHardMuteEnabled(string sourceName, bool toastRequired)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    ValidateToastAndSource(sourceName, toastRequired);
                    IsVideoForceMuted = true;
                    ParticipantServerVideoStatusReceived("mute", true, false, true, string.Empty, _hostName, false);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex);
                }
            });
        }

        /// <summary>
        /// The mute-all counterpart of VideoHardMuteDisabled: clears the force-mute flag and
        /// reports "unmute" with the all-participants flag set.
        /// </summary>
        private void VideoHardMuteAllDisabled(string sourceName, bool toastRequired)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    ValidateToastAndSource(sourceName, toastRequired);
                    IsVideoForceMuted = false;
                    ParticipantServerVideoStatusReceived("unmute", true, true, true, string.Empty, _hostName, true);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex);
                }
            });
        }

        /// <summary>
        /// Like VideoHardMuteEnabled, but passes the all-participants flag.
        /// </summary>
        private void VideoHardMuteAllEnabled(string sourceName, bool toastRequired)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    ValidateToastAndSource(sourceName, toastRequired);
                    IsVideoForceMuted = true;
                    ParticipantServerVideoStatusReceived("mute", true, true, true, string.Empty, _hostName, false);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex);
                }
            });
        }

        /// <summary>
        /// Clears the force-mute flag and reports a single-participant "unmute" with the host name.
        /// </summary>
        private void VideoHardMuteDisabled(string sourceName, bool toastRequired)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    ValidateToastAndSource(sourceName, toastRequired);
                    IsVideoForceMuted = false;
                    ParticipantServerVideoStatusReceived("unmute", true, false, true, string.Empty, _hostName, true);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex);
                }
            });
        }

        /// <summary>
        /// Disconnect and disconnect-all share one handler, so both give the same end-call toast.
        /// </summary>
        private void PortalActionsDisonnectAll(string sourceName, bool toastRequired)
        {
            ParsePortalActionsDisonnectToast(sourceName, toastRequired);
        }

        private void PortalActionsDisonnect(string sourceName, bool toastRequired)
        {
            ParsePortalActionsDisonnectToast(sourceName, toastRequired);
        }

        /// <summary>
        /// Closes any open notification, then shows the end-call toast with the source name filled
        /// into the message.
        /// </summary>
        private void ParsePortalActionsDisonnectToast(string sourceName, bool toastRequired)
        {
            try
            {
                ValidateToastAndSource(sourceName, toastRequired);
                IsNotificationOpen = false;
                DisplayToastMessage(Resources.strEndCall, string.Format(Resources.HostEnded, sourceName));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// Refreshes the recorder flag; the toast is shown only on the change to recording, so a
        /// repeated start is not announced again.
        /// </summary>
        private void PortalActionsStartRec(string sourceName, bool toastRequired)
        {
            try
            {
                ValidateToastAndSource(sourceName, toastRequired);
                IsRecorderEnabled = GetRecorderFlag;
                if (!IsRecording)
                {
                    IsRecording = true;
                    DisplayToastMessage(string.Empty, string.Format(Resources.msgHostStartedRecording, sourceName));
                }
            }
            catch(Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// Unlike start, stop always sets recording off and always shows the toast, even if
        /// recording was already off.
        /// </summary>
        private void PortalActionsStopRec(string sourceName, bool toastRequired)
        {
            try
            {
                ValidateToastAndSource(sourceName, toastRequired);
                IsRecorderEnabled = GetRecorderFlag;
                IsRecording = false;
                DisplayToastMessage(string.Empty, string.Format(Resources.msgHostStoppedRecording, sourceName));
            }
            catch(Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// Reports an audio mute from the source and passes the current force-mute flag unchanged.
        /// </summary>
        private void PortalActionsAudioMuted(string sourceName, bool toastRequired)
        {
            ValidateToastAndSource(sourceName, toastRequired);
            ParticipantServerAudioStatusReceived("mute", false, HostControlsVM.IsForceMuted, true, string.Empty, sourceName);
        }

        private void PortalActionsAudioUnMuted(string sourceName, bool toastRequired)
        {
            ValidateToastAndSource(sourceName, toastRequired);
            ParticipantServerAudioStatusReceived("unmute", false, HostControlsVM.IsForceMuted, true, string.Empty, sourceName);
        }

        /// <summary>
        /// Sets the force-mute flag before reporting, so the audio status handler sees hard mute as
        /// on.
        /// </summary>
        private void PortalActionsHardMuteEnabled(string sourceName, bool toastRequired)
        {
            ValidateToastAndSource(sourceName, toastRequired);
            HostControlsVM.IsForceMuted = true;
            ParticipantServerAudioStatusReceived("mute", false, true, true, string.Empty, sourceName);
        }

        /// <summary>
        /// Clears the force-mute flag and reports the unmute with the extra trailing flag set.
        /// </summary>
        private void PortalActionsHardMuteDisabled(string sourceName, bool toastRequired)
        {
            ValidateToastAndSource(sourceName, toastRequired);
            HostControlsVM.IsForceMuted = false;
            ParticipantServerAudioStatusReceived("unmute", false, false, true, string.Empty, sourceName, true);
        }

        private void ValidateToastAndSource(string sourceName, bool toastRequired)
        {
            if (toastRequired && string.IsNullOrEmpty(sourceName))
                return;
        }

        /// <summary>
        /// Installs on the participants view model a table from portal action to a handler that
        /// takes a source name and a toast flag. Calling this again replaces the table. Lock,
        /// unlock and audio mute-all actions go to the host-controls view model; the rest go to
        /// this class.
        /// </summary>
        public void InitializePortalActions()
        {
            ParticipantsVM.PortalActionsHandler = new Dictionary<PortalActions, System.Action<string, bool>>
            {
                { PortalActions.HardMuteAllEnabled, HostControlsVM.HardMuteAllEnabled },
                { PortalActions.HardMuteAllDisabled, HostControlsVM.HardMuteAllDisabled },
                { PortalActions.AttendeeBreakoutLocked, HostControlsVM.PortalActionsLocked },
                { PortalActions.AttendeeBreakoutUnlocked, HostControlsVM.PortalActionsUnlocked },
                { PortalActions.VideoMuted, VideoHardMuteEnabled },
                { PortalActions.VideoMuteAll, VideoHardMuteAllEnabled },
                { PortalActions.VideoUnMuted, VideoHardMuteDisabled },
                { PortalActions.VideoUnMuteAll, VideoHardMuteAllDisabled },
                { PortalActions.Disconnect, PortalActionsDisonnect },
                { PortalActions.DisconnectAll, PortalActionsDisonnectAll },
                { PortalActions.StartRec, PortalActionsStartRec },
                { PortalActions.StopRec, PortalActionsStopRec },
                { PortalActions.AudioMute, PortalActionsAudioMuted },
                { PortalActions.AudioUnMute, PortalActionsAudioUnMuted },
                { PortalActions.AudioMuteHardMute, PortalActionsHardMuteEnabled },
                { PortalActions.AudioUnMuteHardMute, PortalActionsHardMuteDisabled }
            };
        }

        /// <summary>
        /// Detaches itself first so it runs once, drops the view reference, clears participant
        /// data, and removes device and messenger subscriptions.
        /// </summary>
        private void ConferenceCustomView_Unloaded(object sender, RoutedEventArgs e)
        {
            _conferenceCustomView.Unloaded -= ConferenceCustomView_Unloaded;
            _conferenceCustomView = null;
            ClearData();
            UnregisterDeviceNotifications();
            UnregisterMessengerNotifications();
        }

        /// <summary>
        /// Subscribes to device selection and system mute events once. If the call wrapper is not
        /// initialized yet, it returns without setting the flag, so a later call can still
        /// subscribe.
        /// </summary>
        private void RegisterDeviceNotifications()
        {
            // The flag stops double subscription; a second += on an event would make each handler
            // run twice.
            if (_deviceEventsRegistered)
                return;

            if (!TaltalixCallWrapper.GetInstance().Initialized)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, "Connector not initialised");
                return;
            }

            _mDeviceManager = DeviceManager.GetInstance();
            _mDeviceManager.OnCameraSelectedEvent += DeviceManager_onCameraSelected;
            _mDeviceManager.OnMicrophoneSelectedEvent += DeviceManager_onMicrophoneSelected;
            _mDeviceManager.OnSpeakerSelectedEvent += DeviceManager_onSpeakerSelected;
            TaltalixCallWrapper.GetInstance().OnSystemMicMuteStatusChangeEvent += DeviceManager_onSystemMicMuteStatusChange;
            TaltalixCallWrapper.GetInstance().OnSystemSpeakerMuteStatusChangeEvent += DeviceManager_onSystemSpeakerMuteStatusChange;
            _deviceEventsRegistered = true;
            Logger.Instance.Info(_entityIdentification, "Device manager events initialised");
        }

        /// <summary>
        /// Removes the same handlers plus the connector-initialized handler and clears the flag, so
        /// a later Register can subscribe again.
        /// </summary>
        private void UnregisterDeviceNotifications()
        {
            if (!_deviceEventsRegistered)
                return;

            _mDeviceManager.OnCameraSelectedEvent -= DeviceManager_onCameraSelected;
            _mDeviceManager.OnMicrophoneSelectedEvent -= DeviceManager_onMicrophoneSelected;
            _mDeviceManager.OnSpeakerSelectedEvent -= DeviceManager_onSpeakerSelected;
            TaltalixCallWrapper.GetInstance().OnSystemMicMuteStatusChangeEvent -= DeviceManager_onSystemMicMuteStatusChange;
            TaltalixCallWrapper.GetInstance().OnSystemSpeakerMuteStatusChangeEvent -= DeviceManager_onSystemSpeakerMuteStatusChange;
            TaltalixCallWrapper.GetInstance().onConnectorInitialized -= ConferenceViewModel_onConnectorInitialized;
            _deviceEventsRegistered = false;
            Logger.Instance.Info(_entityIdentification, "Device manager events uninitialised");
        }

        /// <summary>
        /// Empties the participant map and clears the selected participant.
        /// </summary>
        private void ClearData()
        {
            ParticipantMap.Clear();
            ParticipantsVM.SelectedParticipant = null;
        }

        /// <summary>
        /// Open overlay views are closed only when the system speaker becomes unmuted; a mute is
        /// ignored.
        /// </summary>
        private void DeviceManager_onSystemSpeakerMuteStatusChange(bool bMuted)
        {
            if (!bMuted)
                CloseOverlayViews();
        }

        /// <summary>
        /// If called off the UI thread, it queues itself on the dispatcher and returns. With no
        /// Application the comparison is null == true, which is false, so it runs on the calling
        /// thread.
        /// </summary>
        private async void OnSelectedSpeakerMuted(bool selectedSpeakerMuted)
        {
            if (!Application.Current?.Dispatcher.CheckAccess() == true)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => { OnSelectedSpeakerMuted(selectedSpeakerMuted); }));
                return;
            }

            try
            {
                // The dialog is shown only for a muted speaker, and the device is unmuted only
                // when the user answers Yes.
                if (selectedSpeakerMuted && (await DialogService.ShowUnmuteDialog() == DialogResult.Yes))
                    TaltalixCallWrapper.GetInstance().SetSelectedAudioDeviceMute(0, false);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// Asks the chat view model to show its attachment list.
        /// </summary>
        private void ViewOpenChatFilesPage()
        {
            MessengerInstance.Send(new ChatNotificationMessage { FunctionName = "ShowAttachmentList" });
        }

        /// <summary>
        /// On the UI thread, sets speaker-label visibility and the active speaker text, then
        /// updates the PIP view.
        /// </summary>
        private void SetParticipantSpeakingLabel(ParticipantSpeaking participantSpeaking)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Visibility needs the message's Enable flag and a non-empty
                    // ParticipantSpeaking property on this view model, not the message text.
                    IsSpeakerLabelVisible = participantSpeaking.Enable && !string.IsNullOrEmpty(ParticipantSpeaking);
                    // A muted speaker or empty text shows the no-one-speaking label instead of a
                    // name.
                    if (participantSpeaking.IsMuted || string.IsNullOrEmpty(participantSpeaking.Text))
                        ActiveSpeaker = Resources.NoneSpeaking;
                    else
                        ActiveSpeaker = participantSpeaking.Text;
                    UpdatePipActiveSpeaker();
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex);
                }
            });
        }

        /// <summary>
        /// Shows the call-switched toast only when the message's id matches the current user's id;
        /// a null model is ignored.
        /// </summary>
        private void ShowTransferCallMessage(ShowTransferCallMessageModel model)
        {
            try
            {
                if (model == null)
                    return;

                if (GlobalInstance.DorrivoId == model.dorrivoId)
                    DisplayToastMessage(Resources.strCallSwitchedTitle, Resources.msgAddToCallNotification);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// Warns that backgrounds are not supported when a background is selected under any
        /// connector other than Agora.
        /// </summary>
        private void ShowBackgroundToast()
        {
            if (isShowParticipants && IsBackgroundSelected && GlobalInstance.ConnectorType != ConnectorType.AgoraConnector)
                DisplayToastMessage(string.Empty, Resources.BackgroundNotSupportedMsg);
        }

        /// <summary>
        /// Shows the mass-meeting toast above five users, for example at 6 but not at 5, and never
        /// in a breakout room or during a room switch.
        /// </summary>
        private void ShowMassMeetingToast()
        {
            if (ParticipantsVM.UsersCount > 5 && isShowParticipants
                && !IsUserInBreakout && !IsRoomSwitch)
                DisplayToastMessage(string.Empty, Resources.MassMeetingToast);
        }

        /// <summary>
        /// Maps Agora local audio stream errors to handlers. No-permission gets a dialog; the other
        /// five listed codes share the general failure handler.
        /// </summary>
        private void InitializeAudioErrorActions()
        {
            _audioErrorHandler = new Dictionary<LOCAL_AUDIO_STREAM_ERROR, Action>
            {
                { LOCAL_AUDIO_STREAM_ERROR.LOCAL_AUDIO_STREAM_ERROR_FAILURE, HandleAudioFailure },
                { LOCAL_AUDIO_STREAM_ERROR.LOCAL_AUDIO_STREAM_ERROR_DEVICE_NO_PERMISSION, HandleAudioNoPermission },
                { LOCAL_AUDIO_STREAM_ERROR.LOCAL_AUDIO_STREAM_ERROR_RECORD_FAILURE, HandleAudioFailure },
                { LOCAL_AUDIO_STREAM_ERROR.LOCAL_AUDIO_STREAM_ERROR_ENCODE_FAILURE, HandleAudioFailure },
                { LOCAL_AUDIO_STREAM_ERROR.LOCAL_AUDIO_STREAM_ERROR_NO_RECORDING_DEVICE, HandleAudioFailure },
                { LOCAL_AUDIO_STREAM_ERROR.LOCAL_AUDIO_STREAM_ERROR_NO_PLAYOUT_DEVICE, HandleAudioFailure }
            };
        }

        /// <summary>
        /// The int is cast to the error enum. Codes without an entry do nothing and are not
        /// tracked. Requires InitializeAudioErrorActions to have run, as the table is read
        /// directly.
        /// </summary>
        private void DisplayAudioError(int errorType)
        {
            if (_audioErrorHandler.ContainsKey((LOCAL_AUDIO_STREAM_ERROR)errorType))
            {
                _audioErrorHandler[(LOCAL_AUDIO_STREAM_ERROR)errorType]();

                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_AudioError, ((LOCAL_AUDIO_STREAM_ERROR)errorType).ToString());
            }
        }

        /// <summary>
        /// The dialog appears only when the config exists and enables device error popups; a null
        /// config suppresses it.
        /// </summary>
        private void HandleAudioNoPermission()
        {
            if (GlobalInstance.AppConfig?.IsDeviceErrorPopupEnabled != true)
                return;

            Application.Current?.Dispatcher.Invoke(async () =>
            {
                await DialogService.ShowOkDialog(Resources.AudioDeviceNoPermissionMsg, Resources.DorriVoTitle);
            });
        }

        /// <summary>
        /// Every general audio failure uses the same label and message.
        /// </summary>
        private void HandleAudioFailure()
        {
            DisplayDeviceErrorMethod(Resources.GeneralAudioErrorLbl, Resources.GeneralDeviceErrorMsg);
        }

        /// <summary>
        /// Maps Agora local video stream errors to handlers. Screen-capture failure shares the
        /// window-closed handler, and several capture codes share the general video failure
        /// handler.
        /// </summary>
        private void InitializeVideoErrorActions()
        {
            _videoErrorHandler = new Dictionary<LOCAL_VIDEO_STREAM_ERROR, Action>
            {
                { LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_FAILURE, HandleVideoFailure },
                { LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_DEVICE_NO_PERMISSION, HandleVideoNoPermission },
                { LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_DEVICE_BUSY, HandleVideoDeviceBusy },
                { LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_CAPTURE_FAILURE, HandleVideoFailure },
                { LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_ENCODE_FAILURE, HandleVideoFailure },
                { LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_DEVICE_NOT_FOUND, HandleVideoFailure },
                { LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_SCREEN_CAPTURE_WINDOW_MINIMIZED, HandleShareWindowMinimized },
                { LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_SCREEN_CAPTURE_WINDOW_CLOSED, HandleShareWindowClosed },
                { LOCAL_VIDEO_STREAM_ERROR.LOCAL_VIDEO_STREAM_ERROR_SCREEN_CAPTURE_FAILURE, HandleShareWindowClosed },
            };
        }

        /// <summary>
        /// Runs the mapped handler and then reports analytics. Unmapped codes are ignored. Requires
        /// InitializeVideoErrorActions to have run first.
        /// </summary>
        private void DisplayVideoError(int errorType)
        {
            if (_videoErrorHandler.ContainsKey((LOCAL_VIDEO_STREAM_ERROR)errorType))
            {
                _videoErrorHandler[(LOCAL_VIDEO_STREAM_ERROR)errorType]();

                TrackVideoErrorGAEvents(errorType);
            }
        }

        private void TrackVideoErrorGAEvents(int errorType)
        {
            // Only numeric codes 1 to 5 and 8 are reported. For example, code 3 is tracked, while
            // a mapped code such as 6 runs its handler without an event.
            if (errorType is (>= 1 and <= 5) or 8)
                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_VideoError, ((LOCAL_VIDEO_STREAM_ERROR)errorType).ToString());
        }

        /// <summary>
        /// The permission dialog shows only when device error popups are enabled and the camera
        /// status is on.
        /// </summary>
        private void HandleVideoNoPermission()
        {
            if (GlobalInstance.AppConfig?.IsDeviceErrorPopupEnabled != true || !CameraStatus)
                return;

            Application.Current?.Dispatcher.Invoke(async () =>
            {
                await DialogService.ShowOkDialog(Resources.VideoDeviceNoPermissionMsg, Resources.DorriVoTitle);
            });
        }
    }
}
