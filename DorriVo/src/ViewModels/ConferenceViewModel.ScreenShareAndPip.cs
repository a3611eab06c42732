/*
 * Manages what the conference window shows while a screen share or whiteboard is running, and the
 * small picture-in-picture (PIP) window used during a local screen share. Entering PIP
 * (SetPipWindow) records the window state, sends LoudestData and LocalSharingOn messages, and
 * shows the local share label. Leaving PIP (ResetOnScreenShareStopped) undoes these and uses the
 * recorded state to restore the window. Share labels and the stop button are computed on the UI
 * thread from ShareParticipantId compared with CurrentParticipantURI. Reconnect handling,
 * whiteboard start and stop, Edge install polling, the virtual background window and the floating
 * PIP bar windows all share these flags.
 */
namespace NORVITRO.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Http;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Connector.Model;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using DorriVo.Common;
    using DorriVo.Constant;
    using DorriVo.Entities.Enums;
    using DorriVo.Entities.Meetings;
    using DorriVo.Entities.Messages;
    using DorriVo.Entities.RequestModels;
    using DorriVo.Entities.ResponseModels;
    using HostInfo = DorriVo.Entities.ResponseModels.HostInfo;
    using DorriVo.Entities.Ui;
    using DorriVo.Entities.Ui.Conference;
    using DorriVo.Entities.Ui.Login;
    using DorriVo.MediaEngine.Conference;
    using DorriVo.MediaEngine.Interfaces;
    using NORVITRO.Core;
    using NORVITRO.Services;
    using NORVITRO.Services.Interfaces;
    using NORVITRO.Services.Models;
    using NORVITRO.Utilities;
    using NORVITRO.ViewModels.Login;
    using NORVITRO.Views.Conference;
    using Microsoft.Web.WebView2.Core;
    using WMPLib;
    using DorriVoConstants = DorriVo.Constant.DorriVoConstant;
    using AppResources = DorriVo.Common.Properties.Resources;
    using Rect = System.Windows.Rect;

    public partial class ConferenceViewModel : BaseViewModel, IConferenceViewModel
    {
        /// <summary>
        /// Undoes the PIP and share state after a local share ends. The virtual background window
        /// is closed first and awaited. Window centering and restore are queued with BeginInvoke,
        /// so they run after this method's remaining synchronous steps. Those steps reapply the
        /// current layout, send LocalSharingOn with Pip false, and send LoudestData with IsReset
        /// true, which SetPipWindow had set to false.
        /// </summary>
        private async Task ResetOnScreenShareStopped()
        {
            await CloseVBViewMethod();
            HandleLoader(string.Empty);
            ClearSelection();
            CleanSharingRelated();
            IsVideoHideInPIP = true;
            IsWhiteBoardShared = false;
            IsConferenceBottonBarVisible = true;
            App.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                CenterAlignConfWindow();
                RenderScreenShare(false);
            }));
            LayoutVM.ChangeLayout(LayoutVM.CurrentLayout, LayoutVM.CurrentTiles, true);
            UpdatePIPMode(false);
            MessengerInstance.Send(new LoudestData { IsReset = true });
        }

        /// <summary>
        /// Broadcasts the PIP state as a LocalSharingOn message, the same type SetLocalShareOn
        /// applies to the window.
        /// </summary>
        public void UpdatePIPMode(bool inPipMode)
        {
            MessengerInstance.Send(new LocalSharingOn { Pip = inPipMode });
        }

        /// <summary>
        /// Does nothing when called with true or when there is no window. The window is maximized
        /// again if it is maximized now or if SetPipWindow recorded Maximized as its previous
        /// state. A pending full-screen request is consumed once, so a second call will not toggle
        /// full screen again.
        /// </summary>
        private void RenderScreenShare(bool isScreenShare)
        {
            if (isScreenShare || ConfWindow == null)
            {
                return;
            }

            bool isWindowMaximized = ConfWindow.WindowState == WindowState.Maximized || GlobalInstance.ConfWindowPreviousState == WindowState.Maximized;
            ConfWindow.WindowState = isWindowMaximized ? WindowState.Maximized : WindowState.Normal;
            IsMaximizeIconChange = isWindowMaximized;
            if (isWindowMaximized && IsBackToFullScreenRequired)
            {
                IsBackToFullScreenRequired = false;
                Normal2FullScreen();
            }
        }

        /// <summary>
        /// Runs the update at once on the UI thread and otherwise blocks on Dispatcher.Invoke. When
        /// App.Current is null, CheckAccess yields false through the null check and Invoke is
        /// skipped, so no label changes.
        /// </summary>
        public void ShowShareLabels(ShareLabel shareLabel)
        {
            if (App.Current?.Dispatcher.CheckAccess() ?? false)
            {
                ShowShareLabelsUI(shareLabel);
                return;
            }

            App.Current?.Dispatcher.Invoke(() => { ShowShareLabelsUI(shareLabel); });
        }

        /// <summary>
        /// A share counts as local when the sharer's URI equals ours. The stop button needs both a
        /// role and a flag. The role is local sharer, caller or owner. The flag is stop or the
        /// whiteboard host flag. Example: a remote screen share with stop true, seen by a caller,
        /// shows the button. Changing tiles stays disabled while any remote share or whiteboard is
        /// active.
        /// </summary>
        private void ShowShareLabelsUI(ShareLabel shareLabel)
        {
            bool isCurrentParticipantShare = CurrentParticipantURI == ShareParticipantId;
            if (shareLabel.isWhiteBoard)
            {
                ShareLabel = GetWhiteBoardShareLable(shareLabel.isOwner, isCurrentParticipantShare, shareLabel.userName);
            }
            else
            {
                ShareLabel = isCurrentParticipantShare ? AppResources.ShareLabel : GetRemoteShareLabel(shareLabel.userName, false);
            }

            IsShareLabelVisible = shareLabel.label;
            ShareParticipantName = shareLabel.userName;
            IsShareStopVisible = (isCurrentParticipantShare || IsCaller || shareLabel.isOwner) && (shareLabel.stop || shareLabel.isWhiteboardStopVisibleForHost);
            LayoutVM.IsChangeTilesEnabled = !GlobalInstance.RemoteSharingOn && !IsWhiteBoardShared;
        }

        /// <summary>
        /// Either flag being true gives the plain own-whiteboard label. Otherwise the remote
        /// whiteboard text carries the sharer's name.
        /// </summary>
        private string GetWhiteBoardShareLable(bool isOwner, bool owner, string userName)
        {
            if (owner || isOwner)
            {
                return AppResources.StrSharewhiteboard;
            }
            else
            {
                return GetRemoteShareLabel(userName, true);
            }
        }

        /// <summary>
        /// Picks one of four resource formats from two inputs: whiteboard or screen, and audio-only
        /// or not. The user name is inserted into the chosen format.
        /// </summary>
        private string GetRemoteShareLabel(string userName, bool isWhiteboard)
        {
            string shareLabel;
            if (isWhiteboard)
            {
                if (!LayoutVM.IsAudioOnlyMode)
                {
                    shareLabel = string.Format(AppResources.Strviewingwhiteboard, userName);
                }
                else
                {
                    shareLabel = string.Format(AppResources.AudioOnlyRemoteWhiteboardLbl, userName);
                }
            }
            else
            {
                if (!LayoutVM.IsAudioOnlyMode)
                {
                    shareLabel = string.Format(AppResources.ShareViewLabel, userName);
                }
                else
                {
                    shareLabel = string.Format(AppResources.AudioOnlyRemoteShareLbl, userName);
                }
            }

            return shareLabel;
        }

        /// <summary>
        /// Enters PIP for a local screen share. A maximized window is set to Normal, and Maximized
        /// is stored in ConfWindowPreviousState along with the full-screen flag, so
        /// RenderScreenShare can restore both later. The label shows the profile name, falling back
        /// to DisplayName. Any exception is logged and not rethrown, so a partial switch can
        /// remain.
        /// </summary>
        private void SetPipWindow()
        {
            try
            {
                MessengerInstance.Send(new LoudestData { IsReset = false });
                if (ConfWindow.WindowState == WindowState.Maximized)
                {
                    IsMaximizeIconChange = false;
                    IsBackToFullScreenRequired = MoreOptionsVM.IsFullScreen;
                    ConfWindow.WindowState = WindowState.Normal;
                    GlobalInstance.ConfWindowPreviousState = WindowState.Maximized;
                }

                UpdatePIPMode(true);
                IsChatsVisible = false;
                IsShowParticipants = false;
                ShareLabel shareLabel = new ShareLabel { label = true, stop = true, userName = GlobalInstance.UserProfile?.FullName ?? DisplayName };
                ShowShareLabels(shareLabel);
                SetSharingParams(true);
                ITaltalixCommonVideoWrapper callWrapper = TaltalixCallWrapper.GetInstance();
                if (callWrapper.Initialized)
                {
                    if (VideoPanel != null)
                        VideoPanel.AutoSize = true;
                }
                Logger.Instance.Info(_entityIdentification, "Screen share started", true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_ShareScreen, ex);
            }
        }

        /// <summary>
        /// Acts only while a global share is on and the share is a screen, not a whiteboard. With
        /// true, the side panels are hidden and the right-side view is closed. The label and bottom
        /// bar are hidden as well. With false, only the label and bottom bar come back; the panel
        /// flags are left false.
        /// </summary>
        public void SetSharingParams(bool isPipMode)
        {
            Logger.Instance.Info(_entityIdentification, string.Format("Setting pip view and value is {0}", isPipMode), true);
            if (GlobalInstance.SharingOn && IsScreenShared)
            {
                SmallPipBottomBar = isPipMode;

                UpdatePIPMode(SmallPipBottomBar);

                if (SmallPipBottomBar)
                {
                    IsParticipantsVisible = !SmallPipBottomBar;
                    IsChatsVisible = !SmallPipBottomBar;
                    IsMoreOptionsVisible = !SmallPipBottomBar;
                    IsHostControlsVisible = !SmallPipBottomBar;
                    CloseMeetingRightSideView();
                }

                IsShareLabelVisible = !SmallPipBottomBar;
                IsConferenceBottonBarVisible = !SmallPipBottomBar;
            }
        }

        /// <summary>
        /// Requires a non-null list. The result is true when someone in the list is sharing, no
        /// whiteboard is shown, and one of the following holds: the sharer's name is empty, it is
        /// all digits (e.g. "12345"), or this is a reconnect.
        /// </summary>
        private bool IsScreenShareUpdateRequired(bool isReconnect, List<DorriVoGetParticipant> participants)
        {
            return ((participants.Any(x => x.isSharingScreen)) &&
                    (string.IsNullOrEmpty(ShareParticipantName) || Regex.IsMatch(ShareParticipantName, @"^\d+$") || isReconnect) &&
                    !IsWhiteBoardShared);
        }

        /// <summary>
        /// A null list or null entries count as nobody sharing. Cleanup runs only on reconnect and
        /// only when we were the recorded sharer. The toast text depends on the local whiteboard
        /// flag. The iswhiteboardshared argument is used only in the log line.
        /// </summary>
        private void ResetShareFlagOnReconnect(bool isReconnect, List<DorriVoGetParticipant> participants, bool iswhiteboardshared)
        {
            if ((participants?.Any(x => x?.isSharingScreen ?? false) != true) && isReconnect && ShareParticipantId == CurrentParticipantURI)
            {
                DisplayToastMessage(string.Empty, IsWhiteBoardShared ? AppResources.WhiteBoardDisconnectMsg : AppResources.ShareDisconnectMsg);
                if (IsWhiteBoardShared)
                {
                    Logger.Instance.Info(_entityIdentification, "Whiteboard stopped based on server flag, nobody sharing");
                    ScreenShareInfo(ScreenShareState.WHITEBOARD_STOP, null);
                }

                ShowShareLabels(new ShareLabel { stop = false, label = false, userName = string.Empty });
                Logger.Instance.Info(_entityIdentification, $"Local share stopped based on flag, Whiteboard: {IsWhiteBoardShared}, server WB flag: {iswhiteboardshared}");
                CleanSharingRelated();
            }
        }

        /// <summary>
        /// A no-op unless reconnecting. If the participant is us, the share restarts only when a
        /// previously chosen item with an Id exists. For any other participant, including a null
        /// one, the local share is reset.
        /// </summary>
        private async Task RestartScreenShare(DorriVoGetParticipant participant, bool isReconnect)
        {
            if (!isReconnect)
            {
                return;
            }

            if (string.Equals(participant?.participantUri, CurrentParticipantURI))
            {
                if (_shareScreenItem?.Id != null)
                {
                    await StartShareSelectedItem(_shareScreenItem);

                    Logger.Instance.Info(_entityIdentification, "Restart local screen-share on reconnect");
                }
            }
            else if (!string.Equals(participant?.participantUri, CurrentParticipantURI))
            {
                Logger.Instance.Info(_entityIdentification, "Stop local screen-share on reconnect");
                await ResetScreenShare();
            }
        }

        /// <summary>
        /// Clears the global sharing flag before touching the media engine. It then turns off
        /// shared computer audio and clears both window and monitor selections by passing nulls.
        /// Finally it resets both share flags to false through the parameter defaults.
        /// </summary>
        public async Task ResetScreenShare()
        {
            Logger.Instance.Info(_entityIdentification, "Reset screen-share started");
            GlobalInstance.SharingOn = false;
            TaltalixCallWrapper.GetInstance().EnableOrDisableComputerAudio(false);
            await TaltalixCallWrapper.GetInstance().SelectLocalWindowShareAsync(null, null);
            await TaltalixCallWrapper.GetInstance().SelectLocalMonitorAsync(null, null);
            Logger.Instance.Info(_entityIdentification, "Reset screen-share related completed");
            UpdateShareFlag();
        }

        /// <summary>
        /// Does nothing if there is no window. The work runs synchronously on the window's
        /// dispatcher. IsInPIPMode is assigned only when the value differs. Without a user profile,
        /// the maximize button follows whether a call is on. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        private void SetLocalShareOn(LocalSharingOn localSharingOn)
        {
            ConfWindow?.Dispatcher?.Invoke(() =>
            {
                try
                {
                    if (IsInPIPMode != localSharingOn.Pip)
                    {
                        IsInPIPMode = localSharingOn.Pip;
                    }

                    if (GlobalInstance.UserProfile == null)
                    {
                        IsMaximizeButtonVisible = GlobalInstance.CallIsOn;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex);
                }
            });
        }

        /// <summary>
        /// Clears the loader and tells the user that the shared window was minimized or closed.
        /// </summary>
        private void HandleShareWindowClosed()
        {
            Logger.Instance.LogWarningMessage(_entityIdentification, "Received window minimized/closed error callback");
            HandleLoader(string.Empty);
            DisplayToastMessage(AppResources.VideoDeviceScreenshareMsg, AppResources.VideoDeviceScreenshareClosed);
        }

        /// <summary>
        /// Both widths are strings. The narrow values, 200 and 60, are used only when the window is
        /// Normal and a side tab is open; every other case uses 400 and 130.
        /// </summary>
        private void SetShareLabelWidth()
        {
            ShareLabelWidth = ConfWindow.WindowState == WindowState.Normal && IsAnyTabOpened ? "200" : "400";
            SpeakingLabelWidth = ConfWindow.WindowState == WindowState.Normal && IsAnyTabOpened ? "60" : "130";
        }

        /// <summary>
        /// Reads both the _isInPIPMode field and the IsInPIPMode property, so they are expected to
        /// agree. Height is forced to 90 only when entering PIP. The window is then anchored to the
        /// bottom-right of the work area. Example: a 1920x1040 work area with PIPWidth 320 and
        /// PIPHeight 90 gives Top 950 and Left 1600. Resizing is disabled in PIP, and toasts,
        /// alerts and the layout are repositioned last.
        /// </summary>
        private void SetPIPWindowParameters()
        {
            if (_isInPIPMode)
            {
                PIPHeight = 90;
            }

            IsPIPWaitingPopUp = false;
            ShowTitleBar = !IsInPIPMode;
            IsVideoHideInPIP = !_isInPIPMode;
            UpdatePipActiveSpeaker();
            PipBackground = IsInPIPMode ? "#34363C" : "#000000";
            ServiceUtility.WindowSize(PIPWidth, PIPHeight, ConfWindow);
            System.Windows.Rect workingArea1 = SystemParameters.WorkArea;
            ConfWindow.Top = workingArea1.Height - Convert.ToInt32(PIPHeight);
            ConfWindow.Left = workingArea1.Width - Convert.ToInt32(PIPWidth);
            SharingInProgressEvent?.Invoke();
            UpdateWindowResizeMode(!_isInPIPMode);
            ConfTitleForeground = IsInPIPMode ? "#FFFFFF" : "#000000";
            ConfWindowTitleBrush = IsInPIPMode ? (SolidColorBrush)new BrushConverter().ConvertFrom("#222222") : (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFF");
            IsMaximizeIconChange = !IsInPIPMode && ConfWindow.WindowState == WindowState.Maximized;
            HandleGenericToastPlacement();
            HandleMicAlertPlacement(false);
            HandleNetworkInfoPlacement(false);
            HandleDeviceErrorPlacement(false);
            ConfWindow.UpdateLayout();
        }

        /// <summary>
        /// The self preview is hidden while sharing the screen. Otherwise it follows the camera
        /// state.
        /// </summary>
        private void UpdateShareScreen()
        {
            if (ShareScreen)
            {
                TaltalixCallWrapper.GetInstance().ShowPreview(false);
            }
            else
            {
                TaltalixCallWrapper.GetInstance().ShowPreview(CameraStatus);
            }
        }

        /// <summary>
        /// Runs only while some share is active. PIP mode and whether we were the sharer are
        /// captured before StopSharedScreen, because stopping can change both. If our share was
        /// overridden, the toast names the share kind in lower case and the new sharer, after a one
        /// second wait when we were in PIP. For someone else's share, a remote-start toast is shown
        /// instead.
        /// </summary>
        public async Task ShareOverrideCheck(string participantName, bool isWhiteBoard)
        {
            if (IsAnySharingGoingOn)
            {
                bool isInPIPMode = IsInPIPMode;
                bool currentShareOverride = CurrentParticipantURI == ShareParticipantId;
                await StopSharedScreen();
                if (currentShareOverride)
                {
                    HandleLoader(string.Empty);
                    IsOverride = true;
                    string message = isWhiteBoard ? AppResources.strWhiteBoard : AppResources.Strscreenshare;
                    ShareOverrideMessage = string.Format(AppResources.Strstartedsharing, message.ToLower(), participantName);

                    if (isInPIPMode)
                    {
                        await Task.Delay(1000);
                    }

                    DisplayToastMessage(message, ShareOverrideMessage);
                    Logger.Instance.Info(_entityIdentification, $"{participantName} overrided screen share => {ShareOverrideMessage}");
                }
                else
                {
                    string message = isWhiteBoard ? AppResources.RemoteWBStarted : AppResources.RemoteScreenShareStarted;
                    DisplayToastMessage(string.Empty, string.Format(message, participantName));
                }
            }
        }

        /// <summary>
        /// Opens the configured whiteboard download link with Process.Start. A missing or blank
        /// link does nothing.
        /// </summary>
        private void InstallEdgeBrowserMethod()
        {
            string url = GlobalInstance?.AppConfig?.whiteboardDownloadLink;
            if (!string.IsNullOrWhiteSpace(url))
            {
                Process.Start(url);
            }
        }

        /// <summary>
        /// An explicit participant name wins. Otherwise the host's name is used, with a space and
        /// lname appended when lname is non-empty: name "X" with lname "Y" gives "X Y", and with an
        /// empty lname gives "X". With neither, the result is an empty string.
        /// </summary>
        private string GetParticipantName(ParticipantInfo participantInfo)
        {
            DorriVo.Entities.ResponseModels.HostInfo hostInfo = participantInfo.Response.hostInfo;
            if (!string.IsNullOrEmpty(participantInfo?.ParticipantName))
            {
                return participantInfo.ParticipantName;
            }
            else if (hostInfo != null)
            {
                return hostInfo.name + (!string.IsNullOrEmpty(hostInfo.lname) ? " " + hostInfo.lname : string.Empty);
            }

            return string.Empty;
        }

        /// <summary>
        /// When the host id matches our profile id, our own URI is returned. Otherwise the
        /// participant map is queried, and an empty string is returned when no participant is
        /// found.
        /// </summary>
        private string GetShareParticipantId(DorriVo.Entities.ResponseModels.HostInfo hostInfo)
        {
            if (hostInfo._id == GlobalInstance.UserProfile?._id)
            {
                return CurrentParticipantURI;
            }
            else
            {
                var participant = ParticipantMap.FetchParticipant(hostInfo?._id).Value;
                return participant == null ? string.Empty : participant.participantUri;
            }
        }

        /// <summary>
        /// The payload is dynamic. A ParticipantInfo means another participant started the
        /// whiteboard, so their name and URI are recorded. Any other value is used as our own
        /// WhiteBoardResponse. In that case a fixed start command is sent to the group chat with
        /// our name and URI.
        /// </summary>
        private void HandleWhiteBoardStarted(dynamic whiteBoardData)
        {
            string participantName = string.Empty;
            WhiteBoardResponse whiteBoardResponse = null;
            if (whiteBoardData is ParticipantInfo whiteBoardParticipantInfo)
            {
                participantName = GetParticipantName(whiteBoardParticipantInfo);
                ShareParticipantId = GetShareParticipantId(whiteBoardParticipantInfo.Response.hostInfo);
                whiteBoardResponse = whiteBoardParticipantInfo.Response;
            }
            else
            {
                participantName = GlobalInstance.UserProfile?.FullName ?? DorriVoConstants.DisplayName;
                SendVidyoGroupChatMessage("WHHEGUYGTUYGJHGBMABJIHJKJANRD@START_WHITEBOARD", participantName, CurrentParticipantURI);
                whiteBoardResponse = whiteBoardData;
            }

            RenderWhiteBoardShare(whiteBoardResponse, participantName);
        }

        /// <summary>
        /// A stop command goes to the group chat only for a host stop or a self stop. It carries
        /// our name, or the host name when both flags are set. The labels, whiteboard view, video
        /// sizes and share flags are then cleared in every case.
        /// </summary>
        private void HandleWhiteBoardStopped(StopRequestModel stopRequestModel)
        {
            if (stopRequestModel?.IsHostStop == true || stopRequestModel?.IsSelfStop == true)
            {
                string whiteBoardStoppedMessage = GlobalInstance.UserProfile?.FullName ?? DorriVoConstants.DisplayName;
                if (stopRequestModel.IsHostStop && stopRequestModel.IsSelfStop)
                {
                    whiteBoardStoppedMessage = stopRequestModel.HostName;
                }

                SendVidyoGroupChatMessage("WHHEGUYGTUYGJHGBMABJIHJKJANRD@STOP_WHITEBOARD", whiteBoardStoppedMessage, null);
            }

            ShowShareLabels(new ShareLabel { stop = false, label = false, userName = string.Empty });
            MessengerInstance.Send(new NotificationMessageForConference("StopWhiteBoard"));
            SetVideoSizeParams();
            UpdateShareFlag(false, false);
            GAUtility.TrackGAEvent(GetTrackingWindow, GAConstants.GA_WhiteBoardStop, GAConstants.GA_Success, false);
        }

        /// <summary>
        /// Ownership comes from comparing host and profile ids. The host stop flag is also set for
        /// a caller or when the sharer is us. In audio-only mode only the label is shown, and the
        /// method returns before the whiteboard is marked shared or the layout changes. Otherwise
        /// the layout switches to the whiteboard and the response is broadcast.
        /// </summary>
        private void RenderWhiteBoardShare(WhiteBoardResponse whiteBoardResponse, string participantName)
        {
            ShareLabel wbShareLabel = new ShareLabel { label = true, stop = false, userName = participantName, isWhiteBoard = true };
            wbShareLabel.isOwner = whiteBoardResponse.hostInfo?._id == GlobalInstance.UserProfile?._id;
            wbShareLabel.isWhiteboardStopVisibleForHost = (IsCaller || (whiteBoardResponse.hostInfo?._id == GlobalInstance.UserProfile?._id || ShareParticipantId == CurrentParticipantId));
            ShowShareLabels(wbShareLabel);

            if (LayoutVM.IsAudioOnlyMode)
            {
                return;
            }

            IsWhiteBoardShared = true;
            SharingInProgressEvent?.Invoke();
            SetVideoSizeParams();
            LayoutVM.ChangeLayout(LayoutType.WhiteBoard, GlobalInstance.WhiteBoardMaxTilesPerPage, true);
            MessengerInstance.Send(whiteBoardResponse);
            HandleLoader(string.Empty);
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_ShareWhiteboard, GAConstants.GA_Success, false);
        }

        /// <summary>
        /// Marks Edge as unavailable and clears the share labels. The install message is placed in
        /// the participant-name field. The popup opens only if the conference window is active.
        /// Polling then starts, to detect when Edge has been installed.
        /// </summary>
        public void ShowEdgeInstallationPopup()
        {
            Logger.Instance.Info(_entityIdentification, "Webview2 render failed due to installed error.", false);
            GlobalInstance.EdgeBetaAvailable = false;
            ShowShareLabels(new ShareLabel { stop = false, label = false, userName = string.Empty });
            ShareLabel = string.Empty;
            ShareParticipantName = AppResources.InstallEdgeErrorMessage;
            IsEdgeInstallationPopupOpen = ConfWindow.IsActive;
            StartWhiteboardDisplayCallback();
        }

        /// <summary>
        /// Stops any existing timer before creating a new one, then polls every 4 seconds.
        /// </summary>
        private void StartWhiteboardDisplayCallback()
        {
            StopWhiteboardDisplayCallback();
            _whiteBoardLoadTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(4) };
            _whiteBoardLoadTimer.Tick += InitiateWhiteboardTimer;
            _whiteBoardLoadTimer.Start();
        }

        /// <summary>
        /// Each tick re-checks the Edge installation and stops polling once Edge is available.
        /// StartRemoteWhiteBoardShare is still awaited on every tick, including the tick that stops
        /// the timer.
        /// </summary>
        private async void InitiateWhiteboardTimer(object sender, EventArgs e)
        {
            NORVITRO.Utilities.UiUtility.EdgeBrowserInstalled();
            if (GlobalInstance.EdgeBetaAvailable)
            {
                StopWhiteboardDisplayCallback();
            }

            await StartRemoteWhiteBoardShare(string.Empty);
        }

        /// <summary>
        /// Stops the timer but keeps the instance and its handler, so a later Start would resume
        /// it.
        /// </summary>
        private void StopWhiteboardDisplayCallback()
        {
            if (_whiteBoardLoadTimer != null)
            {
                _whiteBoardLoadTimer.Stop();
            }
        }

        /// <summary>
        /// Re-evaluates the stop button after a role change while someone else is sharing. A caller
        /// who sees a visible label gains the button, and a non-caller loses it. When we are the
        /// sharer, nothing changes.
        /// </summary>
        public void CheckShareLabelsForCoHost()
        {
            if (IsCaller && IsShareLabelVisible && !IsShareStopVisible && ShareParticipantId != CurrentParticipantURI)
            {
                IsShareStopVisible = true;
            }
            else if (!IsCaller && IsShareStopVisible && ShareParticipantId != CurrentParticipantURI)
            {
                IsShareStopVisible = false;
            }
        }

        private void AddShareOptions()
        {
            // Rebuilds the collection on each call, so options never accumulate. The entire-screen
            // and window options are always present.
            ShareOptions = new ObservableCollection<ContextMenuData>();
            ShareOptions.Add(new ContextMenuData { Label = AppResources.ShareEntireScreen, Name = Constants.ShareEntireScreen, Icon = this.Resources[ResourceConstants.SHAREENTIRESCREENICON] });
            ShareOptions.Add(new ContextMenuData { Label = AppResources.ShareWindow, Name = Constants.ShareWindow, Icon = this.Resources[ResourceConstants.SHAREWINDOWSICON] });
            // The whiteboard option is offered when it is enabled in config or with a NORVITRO
            // login.
            if (GlobalInstance.AppConfig.isWhiteBoardingEnabled || GlobalInstance.NORVITROLogin)
            {
                ShareOptions.Add(new ContextMenuData { Label = AppResources.ShareWhiteBoard, Name = Constants.ShareWhiteBoard, Icon = this.Resources[ResourceConstants.SHAREWHITEBOARDSICON] });
            }
        }

        /// <summary>
        /// Both parameters default to false, so calling this with no arguments clears both flags.
        /// </summary>
        public void UpdateShareFlag(bool sharingInProgress = false, bool shareScreenStarted = false)
        {
            SharingInProgress = sharingInProgress;
            ShareScreenStarted = shareScreenStarted;
        }

        /// <summary>
        /// If the window exists, it is brought to the front. Otherwise the camera state is saved
        /// and VideoMethod is awaited while the camera is on; CloseVBViewMethod calls it again
        /// later. The window opens at the bottom-right, stacked above the conference window's
        /// height. It is registered for exclusion with id 0, and the returned WindowID is kept for
        /// removal.
        /// </summary>
        private async Task OpenVBViewMethod()
        {
            if (_virtualBackgroundWindow != null)
            {
                _virtualBackgroundWindow.Activate();
            }
            else
            {
                _isCamerOn = CameraStatus;
                if (CameraStatus)
                {
                    await VideoMethod();
                }

                _virtualBackgroundVM.UpdateBackgroundImages();
                _virtualBackgroundWindow = new InCallVirtualBackground()
                {
                    DataContext = this,
                    Topmost = true
                };

                _virtualBackgroundWindow.Top = SystemParameters.PrimaryScreenHeight - Constants.InCallVBHeight - ConfWindow.Height;
                _virtualBackgroundWindow.Left = SystemParameters.PrimaryScreenWidth - Constants.InCallVBWidth;
                _virtualBackgroundWindow.Show();
                _virtualBackgroundWindow.WindowID = GlobalInstance.UpdateExcludeWindowID(_virtualBackgroundWindow, 0);
                _virtualBackgroundVM.SetBackgroundOnLoaded();
                if (!_virtualBackgroundVM.VBImagesLoaded)
                {
                    DisplayToastMessage(string.Empty, AppResources.VBImagesNotLoadedMsg, ToastType.Warning);
                }

                EnablePreviewInSettings();
            }
        }

        /// <summary>
        /// Does nothing when no window is open. The window is removed from the exclusion registry
        /// with its stored WindowID, then closed and dropped, and the app comes back to the
        /// foreground. VideoMethod runs again if the camera was on when the window opened.
        /// </summary>
        private async Task CloseVBViewMethod()
        {
            if (_virtualBackgroundWindow != null)
            {
                HidePreviewOnSettings();
                GlobalInstance.UpdateExcludeWindowID(null, _virtualBackgroundWindow.WindowID);
                _virtualBackgroundWindow.Close();
                _virtualBackgroundWindow = null;
                ServiceUtility.BringAppToForeGround(true, ConfWindow);

                if (_isCamerOn)
                {
                    await this.VideoMethod();
                }

                HidePreviewOnSettings();
            }
        }

        /// <summary>
        /// Creates two bar windows owned by the conference window, 10 px in from its left edge. The
        /// top bar sits at the window top and the bottom bar 40 px below it, which is 50 px above
        /// the bottom at the 90 px PIP height. Each bar is registered for exclusion.
        /// </summary>
        private void OpenPIPFloatingWindow()
        {
            _pipTopBarControl = new PIPTopBarControls()
            {
                DataContext = this,
                Owner = ConfWindow
            };

            _pipTopBarControl.Top = ConfWindow.Top;
            _pipTopBarControl.Left = ConfWindow.Left + 10;
            _pipTopBarControl.Show();

            _pipTopBarControl.WindowID = GlobalInstance.UpdateExcludeWindowID(_pipTopBarControl, 0);

            _pipBottomBarControl = new PIPBottomBarControls()
            {
                DataContext = this,
                Owner = ConfWindow
            };

            _pipBottomBarControl.Top = ConfWindow.Top + 40;
            _pipBottomBarControl.Left = ConfWindow.Left + 10;
            _pipBottomBarControl.Show();
            _pipBottomBarControl.WindowID = GlobalInstance.UpdateExcludeWindowID(_pipBottomBarControl, 0);
        }

        /// <summary>
        /// Toggles between heights of 220 and 90 and moves Top by their difference of 130, so the
        /// bottom edge stays fixed. Example: Top 950 with height 90 becomes Top 820 with height
        /// 220, and the bottom stays at 1040.
        /// </summary>
        private void HideVideoMethod()
        {
            IsVideoHideInPIP = !IsVideoHideInPIP;
            PIPHeight = IsVideoHideInPIP ? 220 : 90;

            if (!IsVideoHideInPIP)
            {
                ConfWindow.Top += 130;
            }
            else
            {
                ConfWindow.Top -= 130;
            }

            ServiceUtility.WindowSize(PIPWidth, PIPHeight, ConfWindow);
        }

        /// <summary>
        /// Keeps both bars attached while the window is dragged in PIP. The bottom bar is placed 50
        /// px above the window bottom, e.g. Top + 170 at height 220. Nothing moves unless both bars
        /// exist.
        /// </summary>
        private void HandleDragMovePipWindow()
        {
            if (IsInPIPMode && _pipTopBarControl != null && _pipBottomBarControl != null)
            {
                _pipTopBarControl.Top = ConfWindow.Top;
                _pipTopBarControl.Left = ConfWindow.Left + 10;

                _pipBottomBarControl.Top = ConfWindow.Top + PIPHeight - 50;
                _pipBottomBarControl.Left = ConfWindow.Left + 10;
            }
        }
    }
}
