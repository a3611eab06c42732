/*
 * Keeps the conference view model's local participant and participant map in step with what the
 * media layer and the server report. LoadMethod caches the hosting control once and registers
 * notifications, while UnregisterMessengerNotifications detaches messenger and call-wrapper
 * handlers behind the _registeredMessageNotifications flag. AddParticipant and
 * CurrentParticpantStateSync hop onto the UI dispatcher. For the local participant, AddParticipant
 * builds CurrentParticipant, adds it to ParticipantMap and finishes any pending room switch.
 * RoomConnectionStatusSync merges a server participant list into the map and derives the mute
 * flags, and scrolling near the bottom loads more map entries into the visible list. Writes of
 * CurrentParticipant in this code are made under _lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Socket;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.Entities.Ui.Webinar;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.ModelLayer.Conference.Interfaces;
using NORVITRO.Core;
using NORVITRO.Utilities;
using NORVITRO.ViewModels.Conference;
using NORVITRO.ViewModels.Webinar;
using NORVITRO.Views.Webinar;
using DorriVo.Entities.DTOs;
using System.Web;
using DorriVo.Entities.DTOs.Conference;
using NORVITRO.Services.Models;
using Common = DorriVo.Common;


namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : BaseViewModel, IConferenceViewModel
    {
        private void UnregisterMessengerNotifications()
        {
            try
            {
                // The flag makes repeated calls do nothing until registration sets it again; it is
                // cleared only at the end, so an exception partway leaves it true and a later call
                // tries again.
                if (!_registeredMessageNotifications)
                    return;

                // Unregister<T>(this) drops every handler this instance registered for message
                // type T, whatever action was attached.
                MessengerInstance.Unregister<CallNotification>(this);
                MessengerInstance.Unregister<CallTransferred>(this);
                MessengerInstance.Unregister<CallNotificationRefresh>(this);
                MessengerInstance.Unregister<ParticipantRefresh>(this);
                MessengerInstance.Unregister<RoomDetailRefresh>(this);
                MessengerInstance.Unregister<EndBreakOutSession>(this);
                MessengerInstance.Unregister<StopShare>(this);
                MessengerInstance.Unregister<WaitingRoomMessage>(this);
                MessengerInstance.Unregister<WaitingRoomData>(this);
                MessengerInstance.Unregister<IDorriVoParticipant>(this);
                MessengerInstance.Unregister<CameraInUse>(this);
                MessengerInstance.Unregister<LocalCameraStateChange>(this);
                MessengerInstance.Unregister<LocalMicrophoneStateChange>(this);
                MessengerInstance.Unregister<NoRecorderAttached>(this);
                MessengerInstance.Unregister<ParticipantSpeaking>(this);
                MessengerInstance.Unregister<TransferCall>(this);
                MessengerInstance.Unregister<PwdUpdatePmiModel>(this);
                MessengerInstance.Unregister<ChatNotificationMessage>(this);
                MessengerInstance.Unregister<LiveStreamResponse>(this);
                MessengerInstance.Unregister<CallDataModel>(this);
                MessengerInstance.Unregister<VidyoMessage>(this);
                MessengerInstance.Unregister<CoHostDto>(this);
                MessengerInstance.Unregister<MuteDialogModel>(this);
                MessengerInstance.Unregister<LocalSharingOn>(this);
                MessengerInstance.Unregister<LocalAudioOnlyMessage>(this);
                MessengerInstance.Unregister<ShowTransferCallMessageModel>(this);
                MessengerInstance.Unregister<DtmfClose>(this);
                MessengerInstance.Unregister<ProfileUpdate>(this);
                MessengerInstance.Unregister<LoggedInuserRefreshNotification>(this);
                MessengerInstance.Unregister<LiveStreamPortalDetails>(this);
                MessengerInstance.Unregister<LiveStreamingGeneralStatus>(this);
                MessengerInstance.Unregister<CloseNotificationToast>(this);
                MessengerInstance.Unregister<SharedScreenItem>(this);
                MessengerInstance.Unregister<ToastAttributes>(this);
                MessengerInstance.Unregister<NotificationMessageForConference>(this);
                _screenShareModel.ScreenShareInfo -= ScreenShareInfo;

                // The two same-UID and broadcaster handlers are detached only when the wrapper
                // instance exists; the handlers below are detached from the instance and its stats
                // provider directly.
                var melriToerenceWrapper = TaltalixCallWrapper.GetInstance();
                if (melriToerenceWrapper != null)
                {
                    melriToerenceWrapper.OnStateChangedForSameUIDEvent -= OnStateChangedForSameUIDMethod;
                    melriToerenceWrapper.OnStateChangedForBroadCastersEvent -= OnStateChangedForBroadCastersMethod;
                }
                TaltalixCallWrapper.GetInstance().GetCallStatsProvider().NetworkInfoQualityChange -= OnNetworkInfoQualityChange;
                TaltalixCallWrapper.GetInstance().GetCallStatsProvider().NetworkBarQualityChange -= OnNetworkBarQualityChange;
                TaltalixCallWrapper.GetInstance().OnAudioDeviceError -= DisplayAudioError;
                TaltalixCallWrapper.GetInstance().OnAudioDeviceSwitched -= DisplayAudioDeviceSwitch;
                TaltalixCallWrapper.GetInstance().OnVideoDeviceError -= DisplayVideoError;
                TaltalixCallWrapper.GetInstance().OnLocalUserSpeaking -= OnLocalUserMicVolumeDetected;
                TaltalixCallWrapper.GetInstance().OnSelectedSpeakerMuted -= OnSelectedSpeakerMuted;
                TaltalixCallWrapper.GetInstance().OnScreenShareReceived -= OnScreenShareReceiveEvent;

                // Cleared only after every detachment above has run, so the flag means "all
                // handlers attached".
                _registeredMessageNotifications = false;
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, ex, $"{nameof(UnregisterMessengerNotifications)}");
            }
        }

        private void LoadMethod(object control)
        {
            // The control is cached only on the first load, so the Unloaded handler is attached
            // once even if the view loads again; device and messenger registration still run on
            // every load.
            if (_conferenceCustomView == null)
            {
                _conferenceCustomView = control as UserControl;
                _conferenceCustomView.Unloaded += ConferenceCustomView_Unloaded;
            }

            RegisterDeviceNotifications();
            RegisterMessengerNotifications();
        }

        private void ParticipantsScrollChangedCommand(ScrollChangedEventArgs e)
        {
            try
            {
                // The scroll viewer is stored before the direction check, so it is kept even for
                // upward or zero scrolls.
                _scroll = (ScrollViewer)e.OriginalSource;
                if (e.VerticalChange <= 0)
                    return;
                // Percent of the scrollable range passed, capped at 100; e.g. offset 600, extent
                // 1000, viewport 200 gives 100*600/800 = 75, which is enough to load more.
                int percentage = (int)Math.Min(100 * e.VerticalOffset / (e.ExtentHeight - e.ViewportHeight), 100);
                // More entries are loaded only with no search text and only while the map holds
                // more participants than the list shows, so a filtered list is never extended from
                // the unfiltered map.
                if (percentage >= 75 && string.IsNullOrEmpty(ParticipantsVM.ParticipantSearch) && ParticipantMap.ParticipantsCount() > ParticipantsVM.ParticipantsList.Count)
                {
                    // The count already shown is passed in, and any returned entries go to
                    // ConvertParticipantToViewModel with true.
                    var filterList = ParticipantMap.GetFilteredList(ParticipantsVM.ParticipantsList.Count);
                    if (filterList != null && filterList.Any())
                        ConvertParticipantToViewModel(ParticipantsVM.ParticipantsList, filterList, true);

                }
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, ex, $"{nameof(ParticipantsScrollChangedCommand)}");
            }
        }

        // Add Participant
        public async Task AddParticipant(IDorriVoParticipant participant)
        {
            // On the UI thread the add is awaited. Otherwise Dispatcher.Invoke runs an async
            // lambda, which returns at its first await, so the returned task does not wait for
            // AddParticipantUI to finish. With no App.Current nothing runs.
            if (App.Current?.Dispatcher.CheckAccess() == true)
                await AddParticipantUI(participant);
            else
            {
                App.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    await AddParticipantUI(participant);
                }));
            }
        }

        private async Task AddParticipantUI(IDorriVoParticipant participant)
        {
            try
            {
                // The map is initialised for every participant; only the local one gets any
                // further handling here.
                ParticipantMap.InitializeMap();
                if (participant.IsLocal())
                {
                    CurrentParticipantsHash = null;
                    // Order matters: RefetchParticipantsIfRequired reads IsRoomSwitch before
                    // CompleteRoomSwitch clears it, so swapping them would skip the refetch after
                    // a room switch.
                    DorriVoGetParticipant localParticipant = SetCurrentParticipant(participant);
                    await AddLocalParticipantUI(localParticipant);
                    SetVideoSizeParams();
                    RefetchParticipantsIfRequired();
                    CompleteRoomSwitch();
                    ResetDirectCallFlag();
                }
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(AddParticipantUI), ex);
            }
        }

        private async Task AddLocalParticipantUI(DorriVoGetParticipant newParticipant)
        {
            // participantType comes from SetCurrentParticipant, which takes it from the call
            // wrapper when client profiles are supported.
            IsAudienceMode = newParticipant.participantType == Constants.Audience;
            await UpdateCurrentParticipant(CurrentParticipant);
            ParticipantsVM.RefreshParticipantsTimer();
            ResetLock();
            ParticipantMap.Add(newParticipant);
            // The meeting URL is prepared in a queued dispatcher call and is not awaited, so it
            // runs after this method yields and may finish after the layout update below.
            App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await PrepareMeetingUrl();
            }));

            DisplayMuteToast();

            ShowMassMeetingToast();
            await LoadWhiteBoardDetailsFromServer(IsWhiteBoardShared);

            UpdateLayout("");
            DorriVo.Common.Logger.Instance.Info(_entityIdentification, $"Local Participant Added {newParticipant.participantId}", isLogInRelease: true);
        }

        public DorriVoGetParticipant SetCurrentParticipant(IDorriVoParticipant participant)
        {
            // Non-local participants keep these defaults: camera and mic on, not legacy.
            var _currentParticipant = new DorriVoGetParticipant
            {
                participantName = participant.GetName(),
                participantUri = participant.GetId(),
                participantId = GetParticipantId(participant),
                isLegacy = false,
                cameraStatus = true,
                micStatus = true
            };

            // Only the local participant changes view model state; for others the new object is
            // simply returned.
            if (participant.IsLocal())
            {
                PopulateCurrentParticipant(participant);
                _currentParticipant.cameraStatus = CameraStatus;
                _currentParticipant.micStatus = MicStatus;
                _currentParticipant.isHandRaise = false;
                _currentParticipant.UserId = GlobalInstance.UserProfile?._id;
                // The type is the one the server update sends, so an audience join is not taken
                // for the default speaker.
                if (IsClientProfileSupported && TaltalixCallWrapper.GetInstance() != null)
                {
                    _currentParticipant.participantType = TaltalixCallWrapper.GetInstance().GetParticipantType();
                }
                // The device id falls back to HashDeviceUid when DeviceUUid is null or empty.
                _currentParticipant.deviceId = !string.IsNullOrEmpty(GlobalInstance.DeviceUUid)
                                                ? GlobalInstance.DeviceUUid
                                                : GlobalVariables.Instance.HashDeviceUid;

                // The reference is swapped under _lock, the same lock held when other code here
                // replaces CurrentParticipant or edits its mic and camera state.
                lock (_lock)
                {
                    CurrentParticipant = _currentParticipant;
                }
            }
            return _currentParticipant;
        }

        private void PopulateCurrentParticipant(IDorriVoParticipant participant)
        {
            // Sets CurrentParticipantURI, which AddToParticipantMap and
            // CheckServerCurrentParticipant use to find the local entry in server lists.
            LocalParticipant = participant;
            CurrentParticipantURI = participant.GetId();
            CurrentParticipantId = GetParticipantId(participant);
        }

        // Connection Status Syncing
        public void RoomConnectionStatusSync(DorriVoParticipants data)
        {
            // With null data the map is left alone and the mute flags below fall back to false.
            AddToParticipantMap(data?.participants);
            ParticipantMap.Insert(CurrentParticipantURI);
            // The shared count is read after both the merge and the Insert, so RefreshLayout's
            // "more than one" check sees both.
            DorriVoConstant.ParticipantCount = ParticipantMap.Count();
            IsRoomForceMuted = data?.isHardMute ?? false;
            // Force mute is on if either the whole room or just the local participant is hard
            // muted; e.g. room false, local true gives true.
            HostControlsVM.IsForceMuted = data?.isHardMute == true || CurrentParticipant?.isHardMute == true;
            IsVideoForceMuted = CurrentParticipant?.isHardVideoMute ?? false;
            // The button offers "unmute all" while force mute is on and the force-mute label
            // otherwise.
            HostControlsVM.ForceMuteUnmuteAllBtnContent = HostControlsVM.IsForceMuted ? DorriVo.Common.Properties.Resources.UnmuteAll : DorriVo.Common.Properties.Resources.strForceMute;
            IsSoftMuteAll = data?.isSoftMute ?? false;
        }

        public void RefreshLayout(bool updateLayout)
        {
            if (updateLayout)
                UpdateLayout("");

            // Uses the count set by RoomConnectionStatusSync: once a second participant is present
            // the call is no longer treated as a direct outgoing call.
            if (DorriVoConstant.ParticipantCount > 1)
            {
                IsDirectOutCall = false;
            }
        }

        private void AddToParticipantMap(List<DorriVoGetParticipant> participants)
        {
            if (participants == null)
            {
                return;
            }

            // Duplicates are found by comparing the list size with its distinct URI count; e.g.
            // URIs a, b, a give 3 against 2, and the name and URI of the first entry in each
            // repeated group are logged.
            if (participants.Count != participants.Select(x => x.participantUri).Distinct().Count())
            {
                DorriVo.Common.Logger.Instance.Info(_entityIdentification, $"participants has duplicates UserId :{string.Join(",", participants.GroupBy(g => g.participantUri).Where(g => g.Count() > 1).Select(x => x.First()).ToArray().AsQueryable().Select(p => p.participantName))} participantUri:{string.Join(",", participants.GroupBy(g => g.participantUri).Where(g => g.Count() > 1).Select(x => x.First()).ToArray().AsQueryable().Select(p => p.participantUri))}", isLogInRelease: true);
            }

            // When the server list contains the local URI, the map is rebuilt from it keeping the
            // first entry per URI, and CurrentParticipant becomes the server's first matching
            // entry.
            if (participants.Any(x => x.participantUri == CurrentParticipantURI))
            {
                ParticipantMap.RemoveAll();
                ParticipantMap.AddRange(participants.GroupBy(x => x.participantUri).Select(x => x.First()).ToList());
                lock (_lock)
                {
                    CurrentParticipant = participants.FirstOrDefault(x => x.participantUri == CurrentParticipantURI);
                }
            }
            else
            {
                // Otherwise the local URI is passed to RemoveAll and the add skips that URI, so
                // CurrentParticipant is left as it was.
                ParticipantMap.RemoveAll(CurrentParticipantURI);
                ParticipantMap.AddRange(participants.GroupBy(x => x.participantUri).Select(x => x.First()).AsQueryable().Where(x => x.participantUri != CurrentParticipantURI));
            }
        }

        // Refresh Participants
        public void RefreshParticipants()
        {
            // The chat thread is requested only when the map holds at least two participants.
            if (ParticipantMap.Count() >= 2)
            {
                MessengerInstance.Send(new ChatNotificationMessage
                {
                    FunctionName = "GetChatThread",
                });
            }
            // Visibility is checked when the queued action runs, not when it is queued.
            App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
            {
                if (IsParticipantsVisible)
                {
                    await ParticipantsVM.ParticipantsRenderingRefresh();
                }
            }));
        }

        public async Task CurrentParticpantStateSync(ServiceResult<DorriVoParticipants> serviceResult, bool isReconnect)
        {
            // Same dispatcher pattern as AddParticipant: off the UI thread the caller's task does
            // not wait for the sync to finish.
            if (App.Current?.Dispatcher.CheckAccess() == true)
                await CurrentParticpantStateSyncInternal(serviceResult, isReconnect);
            else
            {
                App.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    await CurrentParticpantStateSyncInternal(serviceResult, isReconnect);
                }));
            }
        }

        private void CheckServerParticipantType(string setParticipantType)
        {
            // Nothing changes unless the participants view model reports a different type;
            // "Audience" downgrades the local user and any other type upgrades them.
            if (!ParticipantsVM.IsParticipantUpdateRequired(setParticipantType))
            {
                return;
            }
            else if (setParticipantType == Constants.Audience)
            {
                App.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    await SelfDowngradeToAudience(true, "fallback", true);
                }));
                return;
            }
            else
            {
                App.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    await SelfUpgradeToParticipant(true, CurrentParticipantId, "fallback", true);
                }));
            }

        }

        private async Task CheckServerCurrentParticipant(List<DorriVoGetParticipant> participants)
        {
            // With a null list, ?.Any(...) == false is false, so an update is sent only when a
            // list is present and lacks the local URI.
            if (participants?.Any(x => x.participantUri == CurrentParticipantURI) == false)
            {
                await UpdateCurrentParticipant(CurrentParticipant);
            }
        }

        private async Task RefreshBreakoutRooms(bool isCurrentlyActive)
        {
            IsBRSessionStart=isCurrentlyActive;
            IsBreakoutSessionProgress = isCurrentlyActive;
            // Rooms are reloaded only when the breakout tab is showing and the session has just
            // become inactive; the callback below runs in every case.
            if (IsBreakoutTabVisible && !isCurrentlyActive)
            {
                await GetBreakoutRooms(false, IsMainRoom);
            }
            await BreakoutRoomCallback(isCurrentlyActive);
        }

        private void RefetchParticipantsIfRequired()
        {
            // Runs only after a room switch or an incoming call; the incoming-call flag is cleared
            // after the refetch, not when the action is queued.
            if (IsRoomSwitch || ConfModel.IsIncomingCall)
            {
                App.Current?.Dispatcher.BeginInvoke(new Action(
                async () =>
                {
                    await ParticipantsVM.ParticipantsReFetchMethod(null, false, false);
                    ConfModel.IsIncomingCall = false;
                    UpdateLayout("");
                }));
            }
        }

        private void CompleteRoomSwitch()
        {
            // Returns at once unless a room switch is in progress, so the rest runs once per
            // switch.
            if (IsRoomSwitch == false)
                return;

            Common.Logger.Instance.Info(_entityIdentification, $"Room Switch Completed : {ParticipantsRoomName}", isLogInRelease: true);
            IsRoomSwitch = false;
            IsRoomSwitchMethod(false);
            IsHostRoomChange = false;
            IsParticipantsRoomChange = false;
            // Tells the chat side the switch finished and which room name now applies.
            MessengerInstance.Send(new ChatNotificationMessage
            {
                FunctionName = "RoomSwitch",
                BreakOutChatName = ParticipantsRoomName
            });
            if (CurrentParticipant != null)
            {
                lock (_lock)
                {
                    // The local entry is brought back in line with the live mic and camera state,
                    // which a map rebuild during the switch may have replaced.
                    CurrentParticipant.micStatus = MicStatus;
                    CurrentParticipant.cameraStatus = CameraStatus;
                }
            }

            // Privacy is the inverse of MicStatus: mic on (true) means privacy off (false).
            TaltalixCallWrapper.GetInstance().SetMicrophonePrivacy(!MicStatus, false);
            ParticipantsVM.StartTimers();
            // The update timer start and the refresh are queued on the dispatcher, after
            // StartTimers has already run.
            App.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                ParticipantsVM.ParticipantUpdateTimer?.Start();
                ParticipantsVM.RefreshParticipantsTimer();
            }));
        }

        #region Breakout Room Meetings
        private async Task BreakoutRoomCallback(bool isCurrentlyActive)
        {
            try
            {
                // The room details are fetched only when CheckBreakoutRoomCallback allows it; any
                // exception is logged and not rethrown.
                if (CheckBreakoutRoomCallback(isCurrentlyActive) == false)
                    return;

                await GetCurrentRoomDetails();
            }
            catch (Exception ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, ex, $"{nameof(BreakoutRoomCallback)}");
            }
        }
        #endregion
    }
}
