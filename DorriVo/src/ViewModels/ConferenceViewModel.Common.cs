/*
 * Handles one partial part of the conference view model: breakout-room switching, resetting
 * meeting state, building participant lists, network and help actions, recording, and preview.
 * GetCurrentRoomDetails asks the conference service for the current room, and when the server
 * reports a different room it hands the result to SwitchToRoom. ResetMeetingProperties rebuilds
 * most call state from ConfModel through a chain of small reset helpers and ends by freeing the
 * participant locks. Participant dictionaries are copied onto UI-bound collections on the
 * dispatcher thread. StartRecordingMethod holds the participants fetch lock while it starts or
 * stops recording, and releases it in its finally block.
 */
using NORVITRO;
using NORVITRO.Utilities;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Socket;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.MediaEngine.Conference;
using NORVITRO.ModelLayer.Conference.DTOs;
using NORVITRO.Services;
using NORVITRO.Services.Models;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace NORVITRO.ViewModels
{

    public partial class ConferenceViewModel
    {
        #region MeetingProperties

        /// <summary>
        /// Asks the server which room this client belongs to and reacts to the answer. Error 468
        /// ends the call. A room ID that differs from GlobalInstance.DorrivoId starts a switch,
        /// unless a switch is already running. Other error responses are not handled here and fall
        /// through to the room comparison.
        /// </summary>
        private async Task GetCurrentRoomDetails()
        {
            string dorriVoId = GlobalInstance.DorrivoId;
            // Spaces are removed from MainRoomMeetingID before the call, which is the same
            // normalization RecorderServerMessageReceived uses. The login state is passed as
            // whether a user profile exists, and the current room id is passed as a string or
            // null.
            var response = await _conferenceService?.GetRoomDetails(
                        MainRoomMeetingID.Replace(" ", ""),
                       Sharelinkitem.PIN,
                        null,
                        null,
                        null,
                        GlobalInstance.UserProfile != null,
                        null,
                        true,
                        false,
                        true,
                        RoomDetails?.roomid?.ToString());

            if (response != null && response.HasError)
            {
                // Error code 468 is logged as a locked room, so the client ends the call instead
                // of moving into the main room.
                if (response.ErrorCode == 468)
                {
                    Logger.Instance.Info
                        (_entityIdentification,
                        "EndCall: Room Locked hence we are ending call when switching to main room " + response.Message,
                        true,
                        nameof(GetCurrentRoomDetails));
                    // The call is ended by sending a CallNotification through the messenger, and
                    // the method then returns without checking for a room switch.
                    MessengerInstance.Send(new DorriVo.Entities.Messages.CallNotification
                        (
                        "end",
                        "endcall",
                        3000));
                    return;
                }
            }

            // IsRoomSwitch stops this callback from starting a second switch while one is already
            // in progress.
            if (!IsRoomSwitch)
            {
                // The switch happens only when the returned room's dorrivoId differs from the
                // global one. A null Data or roomDetails, such as from a failed request, skips it.
                if (response?.Data?.roomDetails != null && response.Data.roomDetails.dorrivoId != dorriVoId)
                {
                    Logger.Instance.Info(_entityIdentification,
                        "User is swiching between rooms using Breakout Room Callback", true,
                        nameof(GetCurrentRoomDetails));
                    await SwitchToRoom(response.Data);
                }
            }
        }

        /// <summary>
        ///     CheckBreakoutRoomCallback:
        ///     Returns true when no room switch is in progress and the user's breakout state
        ///     does not match whether the breakout room is currently active.
        /// </summary>
        /// <param name="isCurrentlyActive">Whether the breakout room is currently active.</param>
        public bool CheckBreakoutRoomCallback(bool isCurrentlyActive)
        {
            // Returns true when the user's breakout membership does not match the room's active
            // state. For example, not in breakout and active gives true, and in breakout and
            // active gives false. While the connection is lost, or a switch is running, the result
            // is always false.
            if (!IsConnectionLost)
            {
                if (!IsRoomSwitch && ((!IsUserInBreakout && isCurrentlyActive) || (IsUserInBreakout && !isCurrentlyActive)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Switch between rooms.
        /// </summary>       
        private async Task SwitchToRoom(UrlDecodeResponse response)
        {
            // Timers are stopped before any room state changes. The presence of breakoutDetail
            // then decides breakout versus main room for every flag set below.
            StopTimmersInternal();
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_ParticipantMovedBR, null);
            IsBRSessionStart = response?.breakoutDetail != null ? true : false;
            // For a breakout room, the notice is formatted with that room's name; without breakout
            // details, the main-room notice text is used.
            ParticipantsRoomChange = response?.breakoutDetail != null ? string.Format(DorriVo.Common.Properties.Resources.ParticipantsRoomChange, response?.breakoutDetail?.name) : DorriVo.Common.Properties.Resources.HostEnterMainRoom;
            IsParticipantsRoomChange = true;
            // PrepareRoomDetails runs before IsUserInBreakout and BreakoutRoomID are updated, so
            // it still sees the previous room's values.
            await PrepareRoomDetails(null, response);
            ParticipantsRoomName = response?.breakoutDetail?.name;
            IsHostRoomChange = false;
            // These are set before RoomSwitchAsyncMethod, so that method sees the new breakout
            // membership and room id.
            IsUserInBreakout = response?.breakoutDetail != null ? true : false;
            BreakoutRoomID = response?.breakoutDetail?._id;
            await RoomSwitchAsyncMethod();
            // Visibility depends on breakoutDetail.roomId, not on breakoutDetail alone. A breakout
            // detail with an empty roomId shows Start Breakout and hides End Breakout and
            // main-room entry.
            IsStartBreakoutVisible = string.IsNullOrEmpty(response?.breakoutDetail?.roomId);
            IsEndBreakoutVisible = !string.IsNullOrEmpty(response?.breakoutDetail?.roomId);
            IsMainRoomEntryVisible = !string.IsNullOrEmpty(response?.breakoutDetail?.roomId);
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_SuccessfullyJoinedBR, null);
        }

        /// <summary>
        /// Updates the layout; overridden by derived view models.
        /// </summary>
        public virtual void UpdateLayout(string idOfparticpantTobeUpdated = "",
            CustomLayoutUpdateType customLayoutUpdateType = CustomLayoutUpdateType.RecordingControls)
        {

        }


        /// <summary>
        /// ResetMeetingProperties
        /// </summary>
        public void ResetMeetingProperties(bool isUseCustomLayout)
        {
            // Resets UI flags, then copies meeting state from ConfModel through the helpers below.
            // Order matters: UpdateRoomTitle must run before ConferenceTitle is copied from
            // RoomTitle, and ResetLock runs last.
            LoaderVisibility = false;
            RecordingLoaderVisibility = false;
            // The host flag is taken from ConfModel.IsCaller, so only the caller starts as host.
            GlobalInstance.IsHost = ConfModel.IsCaller;
            IsBreakoutSessionProgress = false;
            IsFocused = false;
            IsDraggable = true;
            ShowTitleBar = true;
            IsMaximizeButtonVisible = false;
            GlobalInstance.CurrentPage = "Conference";
            ResetControls(false);
            ResetBreakoutControls();
            UpdateRoomTitle();
            ConferenceTitle = RoomTitle;
            HostName = ConfModel.HostName;
            VideoColumns = "2";
            _isScheduledMeeting = ConfModel.IsScheduledMeeting;
            // Clears the layout and sets audio, video, mute and role flags; see
            // ResetAudioVideoProperties for their order.
            ResetAudioVideoProperties(isUseCustomLayout);
            ResetMeetingOptions();
            ResetPanelsAndRoles();
            ResetRoomOrigin();
            ResetVCDialOption();
            ResetLock();
        }

        /// <summary>
        /// Each semaphore is released only when its count is zero, meaning it is held. A lock that
        /// is already free is not released again, which would raise its count and let two holders
        /// in at once.
        /// </summary>
        private void ResetLock()
        {
            ParticipantsVM.ResetParticipantRefreshLock();
            ParticipantsVM.ResetParticipantFetchLock();
            if (_participantUpdateLock.CurrentCount == 0)
            {
                _participantUpdateLock.Release();
            }
            RestRefreshRequiredLock();
        }

        private void RestRefreshRequiredLock()
        {
            if (_isRefreshRequiredLock.CurrentCount == 0)
            {
                _isRefreshRequiredLock.Release();
            }
        }

        /// <summary>
        /// ResetAudioVideoProperties:This includes IsAudio, IsVideo, MicStatus, GridLayout
        /// </summary>
        private void ResetAudioVideoProperties(bool isUseCustomLayout)
        {
            // The layout is cleaned up first. IsVideo is the inverse of ConfModel.IsAudio, so an
            // audio-only call starts with video off.
            LayoutVM.CleanUp(isUseCustomLayout);
            IsAudio = ConfModel.IsAudio;
            IsVideo = !ConfModel.IsAudio;
            IsVideoDisplay = IsVideo;
            IsAudioDisplay = IsAudio;
            HostControlsVM.IsForceMuted = ConfModel.ForceMute;
            IsSoftMuteAll = ConfModel.SoftMute;
            // The microphone starts on only when neither force mute nor soft mute is set. For
            // example, ForceMute false and SoftMute true leaves MicStatus false.
            MicStatus = !ConfModel.ForceMute && !ConfModel.SoftMute;
            FillType = GetFillType;
            // HostTransferVisible must be set before IsCaller, because IsCaller also grants caller
            // rights to a co-host when the co-host feature is enabled.
            HostTransferVisible = GetHostTransferVisible;
            IsCaller = (ConfModel.IsCaller || (HostTransferVisible && ConfModel.IsCoHost));
            IsForcedMuteEnabled = GetIsForcedMuteValue;
        }

        private void ResetMeetingOptions()
        {
            // See GetMeetingID for how the main-room ID is chosen.
            MainRoomMeetingID = GetMeetingID();
            // A null legacy-connect value in ConfModel falls back to RoomDetails.legacyConnect.
            // Null mute options become false, so the microphone and camera are not muted by
            // default.
            MainRoomLegacyConnect = ConfModel.MainRoomLegacyConnect ?? RoomDetails?.legacyConnect;
            MuteMicrophone = ConfModel.MuteMicrophone ?? false;
            MuteCamera = ConfModel.MuteCamera ?? false;
            ShareScreen = ConfModel.ShareScreen;
            IsRestricedMeeting = ConfModel.IsRestrictedMeeting;
            IsRecorderEnabled = GetRecorderValue;
            AutoDisconnect = ConfModel.AutoDisconnect;
            EndType = ConfModel.EndType;
        }

        private void ResetPanelsAndRoles()
        {
            IsParticipantsVisible = false;
            IsChatsVisible = false;
            IsCoHost = ConfModel.IsCoHost;
            // The side panels are hidden and the grid width set to "0" together, so no empty panel
            // column stays open.
            GridWidth = "0";
            CallDuration = string.Empty;
            IsClassroomMode = ConfModel.IsClassroomMode;
            IsVideoDebugStatsEnabled = AppConfigSettings.Logging;
            HostControlsVM.ResetProperties(ConfModel);
        }

        private void ResetVCDialOption()
        {
            // The VC dial pad is shown only when the app config enables it and client profiles are
            // supported.
            IsVCDialPadVisibilityEnabled = GlobalInstance.AppConfig.IsDialPadEnabled && IsClientProfileSupported;
        }
        private void ResetRoomOrigin()
        {
            SourcePage = ConfModel.SourcePage;
            // Breakout membership, room name and room id are restored from ConfModel. The co-host
            // cache is cleared, and the caller is always treated as a speaker.
            IsUserInBreakout = ConfModel.IsUserInBreakout;
            ParticipantsRoomName = ConfModel.ParticipantsRoomName;
            BreakoutRoomID = ConfModel.RoomId;
            _isCoHostCache = false;
            IsSpeaker = ConfModel.IsCaller || ConfModel.IsSpeaker;
        }

        /// <summary>
        /// ConfModel.MainRoomDorriVoID is used unchanged when present. Otherwise the ID is
        /// formatted by ServiceUtility, taken from RoomDetails or, failing that, from
        /// GlobalInstance.DorrivoId.
        /// </summary>
        private string GetMeetingID()
        {
            if (!string.IsNullOrEmpty(ConfModel.MainRoomDorriVoID)) {
                return ConfModel.MainRoomDorriVoID;
            }
            return ServiceUtility.NewGetFormattedMeetingId(RoomDetails?.dorrivoId ?? GlobalInstance.DorrivoId);
        }

        /// <summary>
        /// Recording is enabled when the active call details carry a non-empty recorderId.
        /// </summary>
        private bool GetRecorderValue => !string.IsNullOrEmpty(GlobalInstance.ActiveCallDetails?.recorderId);

        /// <summary>
        /// Only a primary screen exactly 1366 wide gets "UniformToFill"; any other width, such as
        /// 1920, gets "Fill".
        /// </summary>
        private string GetFillType => SystemParameters.PrimaryScreenWidth == 1366d ? "UniformToFill" : "Fill";

        /// <summary>
        /// The comparison with true makes a null GlobalInstance, AppConfig or flag count as false;
        /// the same applies to the force-mute flag below.
        /// </summary>
        private bool GetHostTransferVisible => GlobalInstance?.AppConfig?.isCoHostFeatureEnabled == true;

        private bool GetIsForcedMuteValue => (GlobalInstance?.AppConfig?.Force_Mute_Enabled == true);

        /// <summary>
        /// Title precedence is the topic, then callData.title, then a resource string built from
        /// the host name. For example, with an empty topic and a title equal to HostName, the third
        /// branch is used.
        /// </summary>
        private void UpdateRoomTitle()
        {
            if (!string.IsNullOrEmpty(ConfModel.Topic))
            {
                RoomTitle = ConfModel.Topic;
            }
            else if (ConfModel.callData != null && !string.IsNullOrEmpty(ConfModel.callData.title) && ConfModel.callData.title != ConfModel.HostName)
            {
                RoomTitle = ConfModel.callData.title;
            }
            else
            {
                RoomTitle = string.Format(DorriVo.Common.Properties.Resources.DorriVoMeetingTitle, ConfModel.HostName);
            }
        }

        /// <summary>
        /// Queued on the UI dispatcher without waiting, and it does nothing unless a call is on.
        /// Participant timers are stopped first so periodic updates do not run while the current
        /// participant is rewritten with the logged-in profile. An update tick and a fetch are then
        /// forced before the timers restart.
        /// </summary>
        private void LoggedInuserRefreshNotification()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                if (GlobalInstance.CallIsOn)
                {
                    ParticipantsVM.ParticipantUpdateTimer.Stop();
                    ParticipantsVM.RefreshParticipantsTimer(false);
                    await UpdateCurrentParticipant(CurrentParticipant, true, true, false, false);
                    UpdateLoggedInParticipant();
                    ParticipantsVM.ParticipantUpdateTimer_Tick(null, null);
                    await ParticipantsVM.ParticipantsFetchTimer_TickUI();
                    ParticipantsVM.ParticipantUpdateTimer.Start();
                    ParticipantsVM.RefreshParticipantsTimer(true);
                    NotificationProfileUpdate();
                }
            }));
        }

        /// <summary>
        /// Replaces the guest identity with the profile's id and full name, and clears the guest
        /// name. isHost is true when the user id matches the owner_id in CallerRoomDetails. The
        /// change is then pushed into ParticipantMap.
        /// </summary>
        private void UpdateLoggedInParticipant()
        {
            if (GlobalInstance.UserProfile != null && CurrentParticipant != null)
            {
                GlobalInstance.GuestName = null;
                CurrentParticipant.UserId = GlobalInstance.UserProfile?._id;
                CurrentParticipant.participantName = GlobalInstance.UserProfile?.FullName;
                CurrentParticipant.isHost = CurrentParticipant.UserId == GlobalInstance.CallerRoomDetails?.data?.owner_id;
                ParticipantMap?.UpdateParticipant(CurrentParticipant);
            }
        }

        #endregion

        #region PreFilledEvents

        /// <summary>
        /// ConvertParticipantToViewModel
        /// </summary>
        public void ConvertParticipantToViewModel(ObservableCollection<ParticipantsModel> targetList, Dictionary<string, DorriVoGetParticipant> sourceList, bool scroll = false, ObservableCollection<ParticipantsModel> targetList2 = null)
        {
            // Collections bound to the UI must change on the dispatcher thread. On that thread the
            // work runs directly and exceptions reach the caller. From another thread it runs
            // through a blocking Invoke that logs exceptions. With no Application.Current, nothing
            // happens.
            if (App.Current?.Dispatcher.CheckAccess() == true)
            {
                ConvertAndRenderParticipantList(targetList, sourceList, scroll, targetList2);
            }
            else
            {
                App.Current?.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        ConvertAndRenderParticipantList(targetList, sourceList, scroll, targetList2);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(_entityIdentification, ex, nameof(ConvertParticipantToViewModel));
                    }
                });
            }
        }

        /// <summary>
        /// ConvertAndRenderParticipantList
        /// </summary>
        private void ConvertAndRenderParticipantList(ObservableCollection<ParticipantsModel> targetList, Dictionary<string, DorriVoGetParticipant> sourceList, bool scroll = false, ObservableCollection<ParticipantsModel> targetList2 = null)
        {
            // When client profiles are supported, non-audience participants go to targetList and
            // audience participants go to targetList2; each list is filled only if it is non-null.
            // Without that support, the whole source goes to targetList and targetList2 is
            // ignored.
            if (IsClientProfileSupported)
            {
                Dictionary<string, DorriVoGetParticipant> renderKeyValuePair;
                if (targetList != null)
                {
                    renderKeyValuePair = sourceList.Where(p => p.Value.participantType != Constants.Audience).ToDictionary(x => x.Key, x => x.Value);
                    ConvertParticipantToViewModelUI(targetList, renderKeyValuePair, scroll);
                }
                if (targetList2 != null)
                {
                    renderKeyValuePair = sourceList.Where(p => p.Value.participantType == Constants.Audience).ToDictionary(x => x.Key, x => x.Value);
                    ConvertParticipantToViewModelUI(targetList2, renderKeyValuePair, scroll);
                }
            }
            else if (targetList != null)
            {
                ConvertParticipantToViewModelUI(targetList, sourceList, scroll);
            }
        }
        /// <summary>
        /// Updates the list by marking and sweeping. Every existing item is flagged, then source
        /// entries overwrite items by position, and items beyond the old length are appended. For
        /// example, with 5 items and 3 source entries, positions 0 to 2 are replaced and unflagged,
        /// while 3 and 4 stay flagged and are removed.
        /// </summary>
        private void ConvertParticipantToViewModelUI(ObservableCollection<ParticipantsModel> targetList, Dictionary<string, DorriVoGetParticipant> sourceList, bool scroll = false)
        {
            foreach (var participant in targetList)
            {
                participant.FlagProcessing = true;
            }
            for (int j = 0; j < sourceList.Count; j++)
            {
                // Each source value, taken in the dictionary's order, is turned into a new
                // ParticipantsModel by AddParticpants.
                ParticipantsModel p = AddParticpants(sourceList.Values.ToList()[j]);
                if (j < targetList.Count)
                {
                    targetList[j] = p;
                    targetList[j].FlagProcessing = false;
                }
                else
                {
                    targetList.Add(p);
                    // Profile picture data is loaded only for appended items; items that replace
                    // an existing position do not get this call.
                    p.UpdateProfilePicData(true);
                }
            }
            RemoveUnProcessedParticipants(scroll, targetList);
        }

        private void RemoveUnProcessedParticipants(bool scroll, ObservableCollection<ParticipantsModel> targetList)
        {
            // When scroll is true nothing is removed, so leftover items stay in the list with
            // their flag still set.
            if (!scroll)
            {
                for (int j = 0; j < targetList.Count;)
                {
                    if (targetList[j].FlagProcessing)
                    {
                        Logger.Instance.Info(_entityIdentification, "Removed Participant:" + targetList[j].Name, false, nameof(RemoveUnProcessedParticipants));
                        // The index is not advanced after a removal, because the next item shifts
                        // into position j.
                        targetList.RemoveAt(j);
                        continue;
                    }
                    j++;
                }
            }
        }

        /// <summary>
        /// GetParticipantCount
        /// </summary>
        /// <returns></returns>
        public int GetParticipantCount()
        {
            // The fixed DorriVoConstant.ParticipantCount is returned whenever the participant map
            // has not been created yet or client profiles are unsupported. The speakers count is
            // used only when the map exists and profiles are supported.
            return !ParticipantMap.HasParticipantsMap() || !IsClientProfileSupported ? DorriVoConstant.ParticipantCount : ParticipantMap.SpeakersCount();
        }

        #endregion

        #region Network and Help Event
        private void OnNetworkBarQualityChange(NetworkQualityType networkQualityMode)
        {

            // The received quality is always stored, but the icon changes only when the signal-bar
            // feature is enabled in the app config.
            _networkQualityBarMode = networkQualityMode;
            if (GlobalInstance.AppConfig.isNetworkQualityNetworkSignalBarEnabled)
            {
                UpdateNetworkIcon(networkQualityMode);
            }
        }

        private void UpdateNetworkIcon(NetworkQualityType networkQualityMode)
        {
            // Any quality other than Good, Bad or Poor leaves the current icon unchanged.
            switch (networkQualityMode)
            {
                case NetworkQualityType.Good:
                    NetworkDisplayIcon = Resources[ResourceConstants.GOODNETWORKICON];
                    break;
                case NetworkQualityType.Bad:
                    NetworkDisplayIcon = Resources[ResourceConstants.BADNETWORKICON];
                    break;
                case NetworkQualityType.Poor:
                    NetworkDisplayIcon = Resources[ResourceConstants.POORNETWORKICON];
                    break;
            }
        }

        /// <summary>
        /// Loads the app config first, passing whether it is still missing. It then opens the
        /// domain name plus faq_url with Process.Start. Any exception, including one from reading
        /// the culture, is logged and tracked as a failure.
        /// </summary>
        private async Task ShowHelpWindow()
        {
            try
            {
                await GAUtility.GetAppConfig(noCache: false, GlobalInstance.AppConfig == null);
                string currentLanguage = GlobalInstance.UiCulture.Substring(0, 2);

                string url = GlobalInstance.DomainName + GlobalInstance.AppConfig?.faq_url;
                System.Diagnostics.Process.Start(url);

                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_InsideCallHelp, GetGASuccessLable);
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_InsideCallHelp, GetGAFailureLable);
                Logger.Instance.Error(_entityIdentification, ex, nameof(ShowHelpWindow));
            }
        }
        #endregion

        #region Recordings

        /// <summary>
        /// Toggles recording. The participants fetch lock is held during the toggle so it does not
        /// overlap a participant fetch. The finally block hides the loader and resets that lock on
        /// every path, including the early return.
        /// </summary>
        public async Task StartRecordingMethod(bool autoStart = false)
        {
            try
            {
                RecordingLoaderVisibility = true;
                await ParticipantsVM._participantFetchLock.WaitAsync();
                // An automatic start is skipped when recording is already on, and nothing is done
                // while the network is down. A manual call with IsRecording true goes on to the
                // stop path.
                if ((autoStart && IsRecording) || !_networkState)
                {
                    Logger.Instance.Info
                        (_entityIdentification,
                        String.Format("autoStart: {0} IsRecording: {1} _networkState: {2}", autoStart, IsRecording, !_networkState),
                        true,
                        nameof(StartRecordingMethod));
                    return;
                }
                if (!IsRecording)
                {
                    await StartRecording();
                }
                else
                {
                    await StopRecordingMethod();
                }
            }
            catch (Exception exception)
            {
                GAUtility.TrackGAEvent
                    (GetTrackingWindow,
                    IsInPIPMode ? GAConstants.GA_StartRecording : GAConstants.GA_RecordingStarted,
                    GetGAFailureLable);
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_RecordingStarted, exception, null, nameof(StartRecordingMethod));
            }
            finally
            {
                RecordingLoaderVisibility = false;
                ParticipantsVM.ResetParticipantFetchLock();
            }
        }

        /// <summary>
        /// In PIP mode a toast with accept and decline actions is shown and nothing is stopped
        /// here. Otherwise a confirm dialog is shown, and only Yes stops the recording.
        /// </summary>
        private async Task StopRecordingMethod()
        {
            if (IsInPIPMode)
            {
                DisplayToastMessage(DorriVo.Common.Properties.Resources.strStopRecording, DorriVo.Common.Properties.Resources.StopRecording,
                    ToastType.Good, ToastAction.DeclineStopRecording, ToastAction.AcceptStopRecording);
            }
            else
            {
                var result = await DialogService.ShowConfirmDialog(DorriVo.Common.Properties.Resources.StopRecording, DorriVo.Common.Properties.Resources.strStopRecording, DorriVo.Common.Properties.Resources.StrYes, DorriVo.Common.Properties.Resources.strNo, optionsReverseRequired: true);
                if (result == DialogResult.Yes)
                {
                    await StopRecording();
                }
            }
        }

        private async Task StartRecording()
        {
            // Success is decided by GAUtility.ParseResult on the service response. On failure,
            // only PIP mode shows a toast, using the server message or a default text.
            var response = await _conferenceService.Recording(GlobalInstance.HistoryId, true, GAConstants.GA_InsideCall, GAConstants.GA_RecordingStarted);
            bool result = await GAUtility.ParseResult(response, DialogService, IsInPIPMode);
            if (result)
            {
                IsRecording = true;
                // The popup-tip event is tracked only when the tip currently shown is the
                // "Recording" one.
                if (!string.IsNullOrEmpty(_displayedPopupTip) && _displayedPopupTip == "Recording")
                {
                    // Track success of recording enabled
                    GAUtility.TrackGAEvent(GAConstants.GA_RecordPopupTip, GAConstants.GA_RecordButtonClicked, GAConstants.GA_Success);
                }
                DisplayToastMessage(string.Empty, DorriVo.Common.Properties.Resources.RecordingStaredMsg, ToastType.Good, ToastAction.None, ToastAction.None);
                // Participants are told through group chat with a fixed marker string;
                // StopRecording sends the same marker with @STOP instead of @START.
                SendGroupChatMessage("RECSTAHJDKDMNASBMASHWQEQWOECBEIWURGEWFBDSN@START", null, null, Reactions.Userleave);
                if (IsInPIPMode)
                {
                    UpdateLayout(String.Empty, CustomLayoutUpdateType.RecordingControls);
                }
                GAUtility.TrackGAEvent(GetTrackingWindow, IsInPIPMode ? GAConstants.GA_StartRecording : GAConstants.GA_RecordingStarted, GetGASuccessLable);
            }
            else
            {
                //Failure condition
                if (IsInPIPMode)
                {
                    string message = response?.Message ?? DorriVo.Common.Properties.Resources.msgStartRecordingFailedError;
                    DisplayToastMessage(string.Empty, message, ToastType.Good, ToastAction.None, ToastAction.None);
                    GAUtility.TrackGAEvent(GAConstants.GA_PIPWindow, GAConstants.GA_StartRecording, GAConstants.GA_Failure);
                }
            }
        }

        private async Task StopRecording()
        {
            // A failed stop in PIP mode shows the server message and leaves IsRecording set. A
            // NotFound status is excluded from that path and goes through ParseResult like a
            // normal response.
            var response = await _conferenceService.Recording(GlobalInstance.HistoryId, false, GAConstants.GA_InsideCall, DorriVo.Common.Properties.Resources.strRecordingStopped);
            if (response.HasError && IsInPIPMode && response.StatusCode != System.Net.HttpStatusCode.NotFound)
            { //Failed to stop recording
                DisplayToastMessage(string.Empty, response.Message, ToastType.Good, ToastAction.None, ToastAction.None);
                GAUtility.TrackGAEvent(GetTrackingWindow, IsInPIPMode ? GAConstants.GA_StopRecording : GAConstants.GA_RecordingStopped, GetGAFailureLable);
            }
            else
            {
                // False is passed as the PIP flag to ParseResult here, unlike in StartRecording.
                bool result = await GAUtility.ParseResult(response, DialogService, false);
                if (result)
                {
                    IsRecording = false;
                    DisplayToastMessage(string.Empty, DorriVo.Common.Properties.Resources.RecordingEndMsg, ToastType.Good, ToastAction.None, ToastAction.None);
                    SendGroupChatMessage("RECSTAHJDKDMNASBMASHWQEQWOECBEIWURGEWFBDSN@STOP", null, null, Reactions.Userleave);
                    if (IsInPIPMode)
                    {
                        UpdateLayout(String.Empty, CustomLayoutUpdateType.RecordingControls);
                    }
                    GAUtility.TrackGAEvent(GetTrackingWindow, IsInPIPMode ? GAConstants.GA_StopRecording : GAConstants.GA_RecordingStopped, GetGASuccessLable);
                }
            }
        }

        /// <summary>
        /// Stop recorder locally if no recorder present on server or due to some http failure occured while attaching or detaching recorder
        /// </summary>        
        public void RecorderServerMessageReceived(NoRecorderAttached model)
        {
            try
            {
                // Recording is stopped locally only when the message's dorrivoId matches this
                // meeting's ID with spaces removed and recording is on. The stop shows a message
                // to the caller.
                if (model?.dorrivoId == MainRoomMeetingID.Replace(" ", "") && IsRecording)
                {
                    OnRecordingStopped(model?.message, true);
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(RecorderServerMessageReceived));
            }
        }

        /// <summary>
        /// OnRecordingStopped
        /// </summary>
        public async void OnRecordingStopped(string message = "", bool toastRequired = false)
        {
            try
            {
                if (!IsRecording)
                {
                    return;
                }

                App.Current?.Dispatcher.Invoke(() =>
                {
                    ResetCommonRecordingFlags();
                });

                message = string.IsNullOrEmpty(message) ? DorriVo.Common.Properties.Resources.msgStartRecordingFailedError : message;
                if (toastRequired && IsCaller)
                {
                    await DialogService.ShowOkDialog(message, DorriVo.Common.Properties.Resources.DorriVoTitle, SmallPipBottomBar, String.Empty);
                }
                if (IsInPIPMode)
                {
                    UpdateLayout(String.Empty, CustomLayoutUpdateType.RecordingControls);
                }
                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_RecordingStopped, GetGAFailureLable);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(OnRecordingStopped));
            }
        }

        /// <summary>
        /// Resets the recording flags.
        /// </summary>
        private void ResetCommonRecordingFlags()
        {
            // The recorder flag is re-read before recording is cleared.
            IsRecorderEnabled = GetRecorderFlag;
            IsRecording = false;
        }

        /// <summary>
        /// OnRecordingStarted
        /// </summary>
        public void OnRecordingStarted()
        {
            // Runs synchronously on the dispatcher. The flags change only when recording was off,
            // so a repeated notice changes nothing, but the PIP layout is refreshed either way.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (!IsRecording)
                    {
                        IsRecorderEnabled = GetRecorderFlag;
                        IsRecording = true;
                    }
                    if (IsInPIPMode)
                    {
                        UpdateLayout(String.Empty, CustomLayoutUpdateType.RecordingControls);
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(OnRecordingStarted));
                }
            });
        }

        #endregion Recordings

        #region ConnectionChanged
        private void OnStateChangedForSameUIDMethod()
        {
            Logger.Instance.Info(_entityIdentification, "Connection state changed for UID", true, nameof(OnStateChangedForSameUIDMethod));
        }

        /// <summary>
        /// When there are too many broadcasters, the user is downgraded to audience with the
        /// "fallback" reason. Being async void, this handler cannot be awaited.
        /// </summary>
        private async void OnStateChangedForBroadCastersMethod()
        {
            Logger.Instance.Info(_entityIdentification, "Connection state changed for too many broadcasters", true, nameof(OnStateChangedForBroadCastersMethod));
            await SelfDowngradeToAudience(true, "fallback", true);
        }

        #endregion ConnectionChanged
        #region BackFromSettings

        public async Task BackFromSettingsPage()
        {
            try
            {
                // After the settings page closes, microphone privacy is applied again as the
                // inverse of MicStatus: MicStatus true sets privacy off.
                await VideoSettingsClosedMethod();
                TaltalixCallWrapper.GetInstance().SetMicrophonePrivacy(!MicStatus, false);

            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(BackFromSettingsPage));
            }

        }

        private void UpdateWindowResizeMode(bool canResize)
        {
            // Does nothing when no conference window is attached.
            if (ConfWindow != null)
            {
                ConfWindow.ResizeMode = canResize ? ResizeMode.CanResize : ResizeMode.NoResize;
            }
        }

        #endregion BackFromSettings
        #region Preview
        public void Preview()
        {
            try
            {
                // The toggle flag flips before the video wrapper is told. If the wrapper is not
                // initialized or rejects the change, the flag stays flipped and only an error is
                // logged.
                IsPreviewToggleSelected = !IsPreviewToggleSelected;
                SetVideoSizeParams();
                LogPreviewError();
                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_Preview, GAConstants.GA_InsideCall);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(Preview));
            }
        }

        private void LogPreviewError()
        {
            ITaltalixCommonVideoWrapper _VCWrapper = TaltalixCallWrapper.GetInstance();
            if (_VCWrapper.Initialized)
            {
                // ShowPreview returns false on failure, and that is only logged; an uninitialized
                // wrapper is skipped without a log.
                var previewToastMsg = _VCWrapper.ShowPreview(IsPreviewToggleSelected);
                if (!previewToastMsg)
                {
                    Logger.Instance.LogError(_entityIdentification, string.Format("Failed to toggle preview to:{0}", IsPreviewToggleSelected), nameof(LogPreviewError));
                }
            }
        }



        #endregion Preview

        #region Virtual Method
        /// <summary>
        /// The base versions of these hooks do nothing, and IsParticipantInRenderList returns
        /// false, so derived view models must override them to take part.
        /// </summary>
        public virtual void IsRoomSwitchMethod(bool isRoomSwitch)
        {

        }

        public virtual void UpdateConferenceMessage()
        {
        }

        /// <summary>
        /// ParticipantInRenderList
        /// </summary>
        /// <param name="participantId"></param>
        public virtual bool IsParticipantInRenderList(string participantId)
        {
            return false;
        }
        #endregion
    }

}
