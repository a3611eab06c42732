/*
 * Keeps whiteboard sharing in step with a server flag, and drives picture-in-picture bars, camera
 * preview panels, a loader overlay, background-image toasts and computer-audio sharing for the
 * conference view model. CheckForWhiteBoardSharing compares the server flag with the local
 * IsWhiteBoardShared. When only the server reports sharing, it fetches the participant list and
 * passes it through RenderWhiteBoardOnResponse into UpdateParticipantList, which fills the
 * participant map, refreshes the list and relayouts. The preview methods store a panel and then
 * call InitVideoSettings, while EnablePreviewInSettings and HidePreviewOnSettings choose the PIP
 * or the main panel by IsInPIPMode. The semaphores are static, so every instance of the view model
 * shares them.
 */
namespace NORVITRO.ViewModels
{
    using DorriVo.MediaEngine.Conference;
    using DorriVo.MediaEngine.Interfaces;
    using DorriVo.Common;
    using DorriVo.Common.Properties;
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using NORVITRO.Views;
    using NORVITRO.Views.Conference;
    using NORVITRO.ViewModels.Conference;
    using NORVITRO.Services;
    using NORVITRO.Services.Models;
    using NORVITRO.Utilities;
    using DorriVo.Constant;
    using DorriVo.Entities;
    using DorriVo.Entities.Enums;
    using DorriVo.Entities.Meetings;
    using DorriVo.Entities.Messages;
    using DorriVo.Entities.Structs;
    using DorriVo.Entities.Ui;
    using DorriVo.Entities.RequestModels;
    using DorriVo.ModelLayer.Conference.Interfaces;
    using static DorriVo.Constant.GAConstants;

    using ViewModelBase = NORVITRO.Core.BaseViewModel;
    using Windows = System.Windows;

#pragma warning disable SA1650
    public partial class ConferenceViewModel : ViewModelBase, IConferenceViewModel
#pragma warning restore SA1650
    {
        #region Fields

        /// <summary>
        /// Static control to lock room switch
        /// </summary>
        private static readonly SemaphoreSlim _roomSwitchLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Static with an initial and maximum count of one, so at most one caller across all
        /// instances holds it at a time.
        /// </summary>
        private static readonly SemaphoreSlim _roomTransferLock = new SemaphoreSlim(1, 1);


#pragma warning disable SA1600
        /// <summary>
        /// The four identification objects are identical, each carrying this class's name as the
        /// entity name of the log entries made with it.
        /// </summary>
        private static readonly IEntityIdentification _cvmEntityIdentification = new EntityIdentification
        {
            EntityName = nameof(ConferenceViewModel),
        };
        private static readonly IEntityIdentification _videoEntityIdentification = new EntityIdentification
        {
            EntityName = nameof(ConferenceViewModel),
        };
        private static readonly IEntityIdentification _confviewmlEntityIdentification = new EntityIdentification
        {
            EntityName = nameof(ConferenceViewModel),
        };
        /// <summary>
        /// Every log call in this file passes this instance.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = nameof(ConferenceViewModel),
        };
#pragma warning restore SA1600

        /// <summary>
        /// Static Semaphore Lock for _participantUpdateFlag bool variable.
        /// </summary>
        private static SemaphoreSlim _participantUpdateLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Static Semaphore Lock for _isRefreshRequired bool variable.
        /// </summary>
        private static SemaphoreSlim _isRefreshRequiredLock = new SemaphoreSlim(1, 1);

        #endregion
        #region helper methods

        /// <summary>
        /// Get the printable name of the tracking window.
        /// </summary>
        private string GetTrackingWindow
        {
            get
            {
                // Gives the PIP window label while in picture-in-picture mode and the inside-call
                // label otherwise, so a tracking event is attributed to the window currently in
                // use.
                return IsInPIPMode ? GAConstants.GA_PIPWindow : GAConstants.GA_InsideCall;
            }
        }


        #endregion
        #region Media Engine


        /// <summary>
        /// Does nothing unless the server reports a shared whiteboard and the connection is up.
        /// </summary>
        private async Task LoadWhiteBoardDetailsFromServer(bool whiteboardshared)
        {
            if (whiteboardshared && !IsConnectionLost)
            {
                // Called before EdgeBetaAvailable is read on the next lines.
                UiUtility.EdgeBrowserInstalled();

                // The OR can only turn these flags on: when EdgeBetaAvailable is false, both keep
                // their previous values.
                GlobalInstance.SharingOn = GlobalInstance.EdgeBetaAvailable || GlobalInstance.SharingOn;

                IsWhiteBoardShared = GlobalInstance.EdgeBetaAvailable || IsWhiteBoardShared;

                Logger.Instance.Info(_entityIdentification, $"Whiteboard updated based on server flag {IsWhiteBoardShared}", true);

                // Starts the remote whiteboard share, labelled with the name of the current share
                // participant.
                await StartRemoteWhiteBoardShare(ShareParticipantName);
            }
        }

        /// <summary>
        /// Handles three cases. If the server reports sharing that is not yet shown locally, it
        /// fetches participants. If the server reports no sharing but it is still shown locally, it
        /// stops the share. If both agree, nothing happens.
        /// </summary>
        public async Task CheckForWhiteBoardSharing(bool whiteboardshared)
        {
            Logger.Instance.Info(_entityIdentification, $"Whiteboard server flag: {whiteboardshared}, local flag: {IsWhiteBoardShared}", true);

            if (whiteboardshared && !IsWhiteBoardShared)
            {
                // The sorting type is lower-cased before it is sent with the room's identifiers
                // and PIN.
                var result = await RoomConnectService.GetParticipantsList(RoomDetails.dorrivoId, RoomDetails.roomid.ToString(), RoomDetails.roomPin, ParticipantsVM.SortingType.ToString().ToLower());

                // A result with null Data counts as not shared, so a failed fetch falls into the
                // else branch and stops the share.
                if (result.Data?.whiteboardshared ?? false)
                {
                    Logger.Instance.Info(_entityIdentification, $"Whiteboard updated based on server flag {result.Data.whiteboardshared}", true);
                    await RenderWhiteBoardOnResponse(result);

                    // An active breakout room only adds a log entry with both meeting IDs; it does
                    // not change state.
                    if (result.Data.brRoom.isCurrentlyActive)
                    {
                        Logger.Instance.Info(_entityIdentification,$"MainRoom MeetingID {MainRoomMeetingID}, Breakout MeetingID {RoomDetails.dorrivoId}", true);
                    }
                }
                else
                {
                    Logger.Instance.Info(_entityIdentification, $"Whiteboard stopped based on server flag {result.Data?.whiteboardshared}", true);
                    ScreenShareInfo(ScreenShareState.ShareStopped);
                }

                // Lock status is updated only when Data exists, so a failed fetch stops the share
                // but leaves the lock status as it was.
                if (result.Data != null)
                {
                    HostControlsVM.SetConferenceLockStatus(result.Data.roomStatus);
                }
            }
            else if (!whiteboardshared && IsWhiteBoardShared)
            {
                Logger.Instance.Info(_entityIdentification, "Whiteboard stopped based on server flag, nobody sharing", true);
                // Runs while IsWhiteBoardShared is still true, as the else-if condition
                // guarantees, which the toast's own check requires.
                ShowWBUserDisconnectedToast();
                ScreenShareInfo(ScreenShareState.ShareStopped);
            }
        }

        /// <summary>
        /// Show Toast for Whiteboard disconnect
        /// </summary>
        private void ShowWBUserDisconnectedToast()
        {
            // The sharer's own client gets no toast, because the toast shows only when the share
            // participant is someone other than the local user.
            if (IsWhiteBoardShared && ShareParticipantId != CurrentParticipantURI)
            {
                DisplayToastMessage(String.Empty, Resources.WBParticipantDisconnectMsg, ToastType.Normal);
                // Resets the share labels with an empty user name, so no sharer is shown.
                ShowShareLabels(new ShareLabel { stop = false, label = false, userName = String.Empty });
            }
        }

        private async Task RenderWhiteBoardOnResponse(ServiceResult<DorriVoParticipants> serviceResult)
        {
            var meeting = serviceResult.Data;
            UiUtility.EdgeBrowserInstalled();
            GlobalInstance.SharingOn = GlobalInstance.EdgeBetaAvailable || GlobalInstance.SharingOn;
            IsWhiteBoardShared = GlobalInstance.EdgeBetaAvailable || IsWhiteBoardShared;
            // A screenSharingState of 1 maps to START, and any other value maps to ShareStopped.
            ScreenShareInfo(meeting.screenSharingState == 1 ? ScreenShareState.START : ScreenShareState.ShareStopped, meeting.isShareParticipant);
            // Participants flagged as sharing their screen have isBeingShared cleared before the
            // list goes into the participant map.
            var busyParticipants = meeting.participants.Where(x => x.isSharingScreen).ToList();
            if (busyParticipants.Count > 0)
            {
                busyParticipants.ForEach(p => p.isBeingShared = false);
            }
            await UpdateParticipantList(meeting);
        }

        /// <summary>
        /// Takes the server's participant list into the participant map and refreshes the list
        /// and the layout.
        /// </summary>
        private Task UpdateParticipantList(DorriVoParticipants meeting)
        {
            // If meeting is null, the null-conditional passes null participants to the map update.
            AddToParticipantMap(meeting?.participants);
            RefreshParticipants();
            UpdateLayout();
            // All work here is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        #endregion
        #region helper methods


        /// <summary>
        /// Close All PIP Floating Window
        /// </summary>
        private void ClosePIPFloatingWindow()
        {
            // While picture-in-picture is active the bars stay open; they are only closed after
            // PIP mode has ended.
            if (IsInPIPMode)
                return;

            if (_pipBottomBarControl != null)
            {
                // The bar's window ID is handed to UpdateExcludeWindowID before Close, while the
                // control still exists.
                GlobalInstance.UpdateExcludeWindowID(null, _pipBottomBarControl.WindowID);
                _pipBottomBarControl.Close();
                // Clearing the field makes a repeated call skip this bar.
                _pipBottomBarControl = null; // Just to check it close properly.
            }

            if (_pipTopBarControl != null)
            {
                GlobalInstance.UpdateExcludeWindowID(null, _pipTopBarControl.WindowID);
                _pipTopBarControl.Close();
                _pipTopBarControl = null; // Just to check it close properly.
            }

            // Brings the conference window to the foreground once both bars are gone.
            ServiceUtility.BringAppToForeGround(true, ConfWindow);
        }

        /// <summary>
        /// Sets the loudest visibility.
        /// </summary>
        /// <param name="isReset">if set to <c>true</c> [is reset].</param>
        private void SetLoudestVisibility(bool isReset)
        {
            // The loudest-speaker message is sent only while some sharing is going on; otherwise
            // the call has no effect.
            if (IsAnySharingGoingOn)
            {
                MessengerInstance.Send(new LoudestData() { IsReset = isReset });
            }
        }

        /// <summary>
        /// Display preview of web-cam in Virtual Background section.
        /// </summary>
        public void WebCamPreviewInVBWindow(object objBackground)
        {
            // The `as` cast leaves the field null for any object that is not a Panel.
            _webCamPreviewWindow = objBackground as Panel;
            InitVideoSettings();
        }

        /// <summary>
        /// Display preview of web-cam.
        /// </summary>
        public void WebCamPreviewLoaded(object objBackground)
        {
            _webCamPreview = objBackground as Panel;
            // InitVideoSettings checks only _webCamPreview, so setting the virtual-background
            // panel alone syncs devices only once the main preview panel exists.
            InitVideoSettings();
        }

        /// <summary>
        /// Init video settings
        /// </summary>
        private void InitVideoSettings()
        {
            try
            {
                // Returns without syncing when the call wrapper or the main preview panel is
                // missing.
                if (TaltalixCallWrapper.GetInstance() == null || _webCamPreview == null)
                    return;

                TaltalixCallWrapper.GetInstance().SyncSelectedDevices();
            }
            catch (Exception exc)
            {
                // Exceptions are logged under the settings label and not rethrown, so the preview
                // setup never fails its caller.
                Logger.Instance.Error(_entityIdentification,
                    GAConstants.GA_Settings, "InitVidyoSettings", exc, methodName: "InitVideoSettings");
            }
        }

        /// <summary>
        /// Enable preview when device settings are visible.
        /// </summary>
        public void EnablePreviewInSettings()
        {
            Panel selectedWebCamPreview = null;

            // Picks the virtual-background panel in PIP mode and the main preview panel otherwise.
            selectedWebCamPreview = IsInPIPMode ?  _webCamPreviewWindow : _webCamPreview;

            // The preview is sized to the panel's current dimensions: a 320 by 180 panel gives a
            // 320 by 180 resolution.
            ViewResolution viewResolution = new ViewResolution
            {
                Width = (uint)selectedWebCamPreview.Width,
                Height = (uint)selectedWebCamPreview.Height
            };

            // Renders the local preview of the selected camera into the panel's window handle.
            TaltalixCallWrapper.GetInstance().
                ShowLocalSettingsPreview(selectedWebCamPreview.Handle, viewResolution, SelectedCamera, false);
        }

        /// <summary>
        /// Hide preview when devices settings are not visisble
        /// </summary>
        public void HidePreviewOnSettings()
        {
            try
            {
                Panel webCamPreview = IsInPIPMode ? _webCamPreviewWindow : _webCamPreview;
                // Acts only when the wrapper exists, has been initialized and the chosen panel is
                // set; otherwise the method returns quietly.
                if (TaltalixCallWrapper.GetInstance() != null && TaltalixCallWrapper.GetInstance().Initialized && webCamPreview != null)
                {
                    // Camera privacy is switched on before the view is hidden.
                    TaltalixCallWrapper.GetInstance().SetCameraPrivacyAsync(true);
                    Logger.Instance.Info(_entityIdentification, "HidePreviewOnSettings > _connector.Instance.HideView(WebCamPreview.Handle); >>", true);
                    TaltalixCallWrapper.GetInstance().HideView(webCamPreview.Handle); // To stop camera capturing.
                    Logger.Instance.Info(_entityIdentification, "HidePreviewOnSettings > _connector.Instance.HideView(WebCamPreview.Handle); <<", true);
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, "HidePreviewOnSettings");
            }
        }

        /// <summary>
        /// Updates the pip ActiveSpeaker.
        /// </summary>
        public void UpdatePipActiveSpeaker()
        {
            // A participant map with one entry or none means the user is alone. For example, alone
            // with the mic on gives IsActiveSpeaker true and the user's display name; alone with
            // the mic off gives false and the alone message.
            if (ParticipantMap.Count() <= 1)
            {
                IsActiveSpeaker = MicStatus;

                if (!MicStatus)
                    ActiveSpeaker = Resources.YouAreAloneHere;
                else
                    ActiveSpeaker = DisplayName;

            }
            else
            {
                IsActiveSpeaker = true;
                // With others present, the current speaker is kept, or the none-speaking text is
                // shown if no speaker name is set.
                ActiveSpeaker = string.IsNullOrEmpty(ActiveSpeaker) ? Resources.NoneSpeaking : ActiveSpeaker;
            }
        }

        public void HandleLoader(string loaderText = "")
        {
            // On the UI thread the loader is updated directly; from any other thread it is
            // marshalled with a blocking Invoke. Without a current application, neither branch
            // runs.
            if (Windows.Application.Current?.Dispatcher.CheckAccess() == true)
            {
                HandleLoaderMain(loaderText);
                return;
            }
            Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                HandleLoaderMain(loaderText);
            });
        }

        private void HandleLoaderMain(string loaderText)
        {
            ScreenShareProgressText = loaderText;

            // Non-empty text hides the inline loader and opens a transparent loader overlay, while
            // empty text closes the overlays, so HandleLoader() with no argument dismisses the
            // loader.
            if (!string.IsNullOrEmpty(ScreenShareProgressText))
            {
                LoaderVisibility = false;
                MessengerInstance.Send(new OpenMeetingOverlayView(new LoaderView()) { IsTransparent = true });
            }
            else
            {
                CloseOverlayViews(false);
            }
        }

        private void DisplayToastOnAttributes(ToastAttributes toastAttributes)
        {
            // A toast with a null or empty description is skipped, even if it has a title.
            if (string.IsNullOrEmpty(toastAttributes.ToastDescription)) return;
            DisplayToastMessage(toastAttributes.ToastTitle, toastAttributes.ToastDescription, toastAttributes.ToastType);
        }

        public void HandleImageSelection(BackgroundImageProperties backgroundImage)
        {
            // Only the exact, case-sensitive action "Custom" opens custom image selection, which
            // reports its toast through the out parameter; any other action is passed straight to
            // background type selection.
            if (backgroundImage.Action.Equals("Custom"))
            {
                _virtualBackgroundVM.CustomImageSelectionMethod(out var selectBackgroundToast);
                DisplayToastOnAttributes(selectBackgroundToast);
            }
            else
            {
                _virtualBackgroundVM.ChooseBackgroundTypeMethod(backgroundImage);
            }
        }

        /// <summary>
        /// Used to send and stop computer audio
        /// </summary>
        private void StartOrStopComputerAudioShare(bool? value)
        {
            try
            {
                Logger.Instance.Info(_entityIdentification, "Computer audio started");
                // Null toggles the current state, for example false becomes true, while true or
                // false sets it explicitly.
                if (value != null)
                    MoreOptionsVM.IsComputerAudioShared = (bool)value;
                else
                    MoreOptionsVM.IsComputerAudioShared = !MoreOptionsVM.IsComputerAudioShared;

                // Mirrors the new state into the global instance before the media engine is told.
                GlobalInstance.IsComputerAudioShared = MoreOptionsVM.IsComputerAudioShared;
                EnableOrDisableComputerAudio();
            }
            catch (Exception exc)
            {
                // Failures are logged under the inside-call and share-screen labels and are not
                // rethrown.
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_ShareScreen,
                    exc, methodName: "StartOrStopComputerAudioShare");
            }
        }

        /// <summary>
        /// Enables or Disables ComputerAudio
        /// </summary>
        public void EnableOrDisableComputerAudio()
        {
            GlobalInstance.IsComputerAudioShared = MoreOptionsVM.IsComputerAudioShared;
            // Sends the current computer-audio state to the media engine; its success result is
            // used only for tracking.
            var isSuccess = TaltalixCallWrapper.GetInstance().EnableOrDisableComputerAudio(MoreOptionsVM.IsComputerAudioShared);
            // Success or failure is tracked only in PIP mode; outside PIP the result is not
            // recorded.
            if(IsInPIPMode)
            GAUtility.TrackGAEvent(GA_PIPWindow, GA_ShareAudio, isSuccess? GA_Success:GA_Failure);
            Logger.Instance.Info(_entityIdentification, "Computer audio started");
        }

        #endregion
    }
}
