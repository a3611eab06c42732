/*
 * Runs the host's and participant's side of breakout rooms in the conference view model. The host
 * starts, ends and deletes rooms through _breakoutRoomService and then switches the control
 * visibility flags. Server refresh events enter RoomDetailRefreshMethod, which passes them to the
 * host or participant handlers. Those handlers load the new room details with PrepareRoomDetails
 * before RoomSwitchAsyncMethod moves the call. A switch through RoomSwitchMethod leaves the
 * current call, then waits for the connector's disconnect event. OnConnectorDisconnected then runs
 * RoomConnect, which rejoins and releases _roomSwitchLock.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Socket;
using DorriVo.Entities.Ui;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Conference.Agora;
using DorriVo.MediaEngine.Interfaces;
using NORVITRO.Core;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : BaseViewModel, IConferenceViewModel
    {
        // Starts the breakout room session
        private async Task StartBreakoutRoomMethod()
        {
            try
            {
                // The start button is disabled before the awaited request so it cannot be pressed
                // twice. It is enabled again only on a refused start (HasError). A null result or
                // an exception leaves it disabled.
                IsStartBreakoutEnable = false;
                var result = await _breakoutRoomService.StartBreakout(GlobalInstance.HistoryId);
                // The service's Data stays true on failure; HasError tells a refused start.
                if (result != null && !result.HasError)
                {
                    IsBRSessionStart = true;
                    // There is a fixed two-second pause before the room list is reloaded with
                    // GetBreakoutRooms(true, false). The loop below marks the rooms in that
                    // reloaded list.
                    await Task.Delay(2000);
                    await GetBreakoutRooms(true, false);
                    // ToList takes a snapshot so the ForEach extension can be used. Each room
                    // shows its exit button and disables its icons while the session runs.
                    BreakoutRoomsList?.ToList().ForEach(x =>
                    {
                        x.IsExitRoomVisible = true;
                        x.IsRoomIconsEnable = false;
                    });
                    // The host controls switch to the running-session layout: start hidden, end
                    // shown, and room adding and unassign-all hidden.
                    IsStartBreakoutVisible = false;
                    IsEndBreakoutVisible = true;
                    IsAddRoomVisible = false;
                    IsUnassignAllVisible = false;
                    ParticipantsVM.UserSearchText = string.Empty;
                    GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_StartBreakoutSession, GAConstants.GA_Success, false);
                    // This flag is set last, after the list and the controls are in place.
                    // EndBreakoutRoomSession clears it.
                    IsBreakoutSessionProgress = true;
                }
                else if (result != null && result.HasError)
                {
                    // A refused start enables the button again so the host can retry, and the
                    // server's message is shown unchanged.
                    IsStartBreakoutEnable = true;
                    GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_StartBreakoutSession, GAConstants.GA_Failure, false);
                    await DialogService.ShowOkDialog(result.Message, Resources.BreakoutRoom, true);
                }
            }
            catch (Exception ex)
            {
                // The exception path records a failure but does not enable the start button again.
                GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_StartBreakoutSession, GAConstants.GA_Failure, false);
                Logger.Instance.Error(_cvmEntityIdentification, ex);
            }
        }

        public async Task DeleteBreakoutRoomMethod()
        {
            try
            {
                // No request is sent without a selected room id or while _networkState is false.
                // SelectedBreakoutRoom is dereferenced with no null check, so a null selection
                // throws and ends in the catch below.
                if (string.IsNullOrEmpty(SelectedBreakoutRoom._ID) || !_networkState)
                {
                    return;
                }
                var result = await _breakoutRoomService.DeleteSingleBreakoutRoom(GlobalInstance.HistoryId, SelectedBreakoutRoom._ID);
                if (result != null && !result.HasError)
                {
                    // The deleted room is first removed from the local list, then the list is
                    // reloaded from the server with GetBreakoutRooms(false, false).
                    RefreshDeleteBreakoutRoom();
                    await GetBreakoutRooms(false, false);
                    GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_DeleteBreakoutRoom, GAConstants.GA_Success, false);
                }
                else if (result != null && result.HasError)
                {
                    await DialogService.ShowOkDialog(result.Message, Resources.BreakoutRoom, true);
                    GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_DeleteBreakoutRoom, GAConstants.GA_Failure, false);
                }
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_DeleteBreakoutRoom, GAConstants.GA_Failure, false);
                Logger.Instance.Error(_cvmEntityIdentification, ex);
            }
        }

        /// <summary>
        /// Removes the selected room from the list and works out again whether a session can start.
        /// Start is enabled only if some remaining room has at least one roommate. Example: after
        /// room C is deleted, rooms A (0 mates) and B (2 mates) remain, so start is enabled. If no
        /// rooms remain, unassign-all is hidden and NoBreakoutRooms is set.
        /// </summary>
        private void RefreshDeleteBreakoutRoom()
        {
            BreakoutRoomsList?.Remove(BreakoutRoomsList?.FirstOrDefault(x => x._ID == SelectedBreakoutRoom?._ID!)!);
            IsStartBreakoutEnable = false;
            // The loop stops at the first room that has any roommates; one such room is enough to
            // allow a start.
            foreach (var room in BreakoutRoomsList!)
            {
                if (room.RoomMates?.Any() ?? false)
                {
                    IsStartBreakoutEnable = true;
                    break;
                }
            }
            if (BreakoutRoomsList?.Count == 0)
            {
                IsUnassignAllVisible = false;
                NoBreakoutRooms = true;
            }
        }

        public async Task EndBreakoutRoomMethod()
        {
            try
            {
                // While offline, the end request is not sent and the session UI stays as it is.
                if(!_networkState)
                {
                    return;
                }
                // A null result matches neither branch below, so nothing changes.
                var result = await _breakoutRoomService.EndBreakout(GlobalInstance.HistoryId);
                // The service's Data stays true on failure; HasError tells a refused end.
                if (result?.HasError == false)
                {
                    await EndBreakoutRoomSession();
                }
                else if (result?.HasError == true)
                {
                    // On a refused end, the server message is shown and the room list reloaded, so
                    // the host sees the rooms as the server has them.
                    await DialogService.ShowOkDialog(result.Message, Resources.BreakoutRoom, true);
                    await GetBreakoutRooms(true, false);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex);
            }
        }

        /// <summary>
        /// Puts the host controls back into their pre-session state. It is called with no model
        /// after a local end, and with the server's EndBreakOutSession model for a pushed end.
        /// </summary>
        private async Task EndBreakoutRoomSession(EndBreakOutSession? model = null)
        {
            try
            {
                // A null model means the end came from this client. A server event applies only
                // when its dorrivoId matches the current one.
                if (model == null || GlobalInstance.DorrivoId == model.data.dorrivoId)
                {
                    // Undoes what StartBreakoutRoomMethod set on each room: the exit button is
                    // hidden and the room icons are enabled again.
                    BreakoutRoomsList?.ToList().ForEach(x =>
                    {
                        x.IsExitRoomVisible = false;
                        x.IsRoomIconsEnable = true;
                    });
                    IsStartBreakoutVisible = true;
                    IsEndBreakoutVisible = false;
                    IsAddRoomVisible = true;
                    IsUnassignAllVisible = false;
                    IsMainRoomEntryVisible = false;
                    IsBRSessionStart = false;
                    // The room list is fetched once before IsBreakoutSessionProgress is cleared
                    // and once after.
                    await GetBreakoutRooms(true, false);
                    GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, Resources.EndBreakoutSession);
                    IsBreakoutSessionProgress = false;
                    await GetBreakoutRooms(true, false);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex);
            }
        }

        // Switch room related methods
        private async Task RoomSwitchMethod()
        {
            try
            {
                // The handler is attached before the call is left, so a connector disconnect after
                // LeaveCall reaches OnConnectorDisconnected, which starts the reconnect.
                TaltalixCallWrapper.GetInstance().onConnectorDisconnected += OnConnectorDisconnected;
                Logger.Instance.Info(_entityIdentification, "OnConnectorDisconnected subscribed", isLogInRelease: true);
                await SimulateParticipantLeftAndLeaveCall();
                LeaveCall();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex);
            }
        }

        private async Task SimulateParticipantLeftAndLeaveCall()
        {
            var taltalixCall = TaltalixCallWrapper.GetInstance();
            // When the wrapper asks for it, ParticipantLeft is raised for each participant key
            // that parses as a uint and is not the current user. Example: keys "1001", "1002" and
            // "abc" with current user "1001" raise it only for 1002.
            if (taltalixCall.IsParticipantLeftSimulationRequired())
            {
                var participants = ParticipantMap.GetParticipants();
                foreach (var participant in participants.Keys)
                {
                    if (uint.TryParse(participant, out var participantId) && participant != CurrentParticipantURI)
                    {
                        var participantLeft = new AgoraParticipant(participantId, false);
                        taltalixCall.ParticipantLeft(participantLeft);
                    }
                }
                if (GlobalInstance.RemoteSharingOn)
                {
                    // uint.Parse throws if RemoteShareScreenId is not numeric. The exception
                    // reaches RoomSwitchMethod's catch, and LeaveCall is then not called.
                    uint id = uint.Parse(RemoteShareScreenId);
                    var remoteShareView = new AgoraRemoteWindowShare(id);
                    var participant = new AgoraParticipant(id,false);
                    taltalixCall.RemoteWindowShareRemoved(remoteShareView, participant);
                }
            }
            // Assignments and the layout are reset whether or not the simulation ran, and a 500 ms
            // pause follows before the caller leaves the call.
            ClearAssignments();
            UpdateLayout(string.Empty, CustomLayoutUpdateType.LayoutReset);
            await Task.Delay(500);
        }

        /// <summary>
        /// This is an async void event handler, so nothing awaits it and exceptions must be caught
        /// here. It detaches itself first, so one disconnect gives one reconnect.
        /// </summary>
        private async void OnConnectorDisconnected()
        {
            try
            {
                TaltalixCallWrapper.GetInstance().onConnectorDisconnected -= OnConnectorDisconnected;
                await RoomConnect();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_cvmEntityIdentification, ex.ToString());
            }
        }

        private async Task RoomConnect()
        {
            try
            {
                // A one-second pause comes before rejoining; the log lines around the join bracket
                // the switch.
                await Task.Delay(1000);
                Logger.Instance.Info(_entityIdentification, "Breakout Room Swtich Startred" + ParticipantsRoomName, true, "RoomConnect");
                // Update participant side info.
                if (!IsCaller && !_isTransfer)
                {
                    // A plain participant (not caller, not transfer) gets a banner. It reads the
                    // main-room text when ParticipantsRoomName is empty. Otherwise it reads "title
                    // - name"; for example RoomTitle "Sales" and name "Room 1" are formatted into
                    // AssignedBRRoom as "Sales - Room 1".
                    IsParticipantsRoomChange = false;
                    ParticipantsRoomChange = string.IsNullOrEmpty(ParticipantsRoomName) ? string.Format(Resources.AssignedMainRoom) : string.Format(Resources.AssignedBRRoom, RoomTitle + " - " + ParticipantsRoomName);
                    IsHostRoomChange = true;
                }
                // Controls are reset before joining. A transfer joins with mic and camera off.
                ResetControls(true);
                if (_isTransfer)
                {
                    IsParticipantsRoomChange = false;
                    MicStatus = false;
                    CameraStatus = false;
                }
                JoinCall();
                // The call start time is reset after JoinCall, so elapsed time counts from
                // entering the new room.
                _currentStartTime = DateTime.Now;
                // The chat panel is closed and the layout recomputed; the participants panel is
                // also hidden.
                if (IsChatsVisible)
                {
                    IsChatsVisible = false;
                    HeightAndColumnSetting();
                }
                IsParticipantsVisible = false;
                // The recording and whiteboard state saved by PrepareRoomDetails is applied once
                // and then cleared below, so a later connect does not use it again.
                if (RoomConnectionStatusInfo != null)
                {
                    SetRecordingLabel(new DorriVoParticipants()
                    {
                        isRecording = RoomConnectionStatusInfo!.isRecording,
                        whiteboardshared = RoomConnectionStatusInfo.whiteboardshared,
                        isRecordingAllowedForRoom = RoomConnectionStatusInfo.isRecordingAllowedForRoom,
                    }, false);
                }
                RoomConnectionStatusInfo = null;
                ParticipantsVM.SetInviteeParticipant();
                Logger.Instance.Info(_entityIdentification, "Breakout Room Swtich Completed" + ParticipantsRoomName, true, "RoomConnect");
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_cvmEntityIdentification, ex.ToString());
            }
            finally
            {
                // The switch lock is released in finally on success and failure alike. RoomConnect
                // is the step that ends a room switch.
                _roomSwitchLock.Release();
            }
        }

        /// <summary>
        /// The shared screen is stopped and the current participant removed before the room details
        /// are replaced, so both act on the room being left. Afterwards the URL, key, channel and
        /// dorrivo id all come from the new details.
        /// </summary>
        private async Task PrepareRoomDetails(RoomDetails? roomDetails = null, UrlDecodeResponse? response = null)
        {
            try
            {
                // Either source may be null: roomInfo comes from a refresh event and roomDetail
                // from a URL decode response.
                var roomInfo = roomDetails?.roomInfo;
                var roomDetail = response?.roomDetails;
                await StopSharedScreen(false, null, ShareParticipantId == CurrentParticipantURI);
                await RemoveCurrentParticipant();
                GlobalInstance.RoomDetails = GetCallRoomDetails(roomInfo, roomDetail, roomDetails, response);
                RoomUrl = RoomDetails?.roomurl;
                // Without a user profile, the current display name is kept.
                DisplayName = GlobalInstance.UserProfile?.FullName ?? DisplayName;
                RoomKey = RoomDetails?.roomkey;
                ChannelName = RoomDetails?.roomid;
                GlobalInstance.DorrivoId = RoomDetails?.dorrivoId;
                // The value read back through RoomDetails is stored globally, and its dorrivoId is
                // copied again from the same object.
                GlobalInstance.RoomDetails = RoomDetails;
                if (GlobalInstance.RoomDetails != null)
                {
                    GlobalInstance.RoomDetails.dorrivoId = RoomDetails?.dorrivoId;
                }
                // The connection status is kept for RoomConnect. If it is null, a warning is
                // logged and RoomConnect skips the recording label.
                RoomConnectionStatusInfo = roomDetails?.roomConnectionStatusInfo;
                if (RoomConnectionStatusInfo == null)
                {
                    Logger.Instance.LogWarningMessage(_cvmEntityIdentification, "roomConnectionStatusInfo is null");
                }
                // The chat side is told of the breakout room change through the MVVM Light
                // messenger.
                Messenger.Default.Send(new ChatNotificationMessage() { FunctionName = "ChatBreakoutRoom" });
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex);
            }
        }

        /// <summary>
        /// The event's roomInfo is used first, and the response's roomDetails only when roomInfo is
        /// null. If both are null, the null-conditional reads leave every room field null.
        /// </summary>
        private CallRoomDetailsModel GetCallRoomDetails(RoomInfo? roomInfo, CallRoomDetails2? callRoomDetail, RoomDetails? roomDetails, UrlDecodeResponse? response)
        {
            return roomInfo != null ? PrepareRoomInfo(roomInfo, roomDetails, response) : PrepareRoomDetails(callRoomDetail!, roomDetails, response);
        }

        /// <summary>
        /// Copies the room fields from RoomInfo. The Agora fields come from roomDetails when it
        /// exists, and from the response otherwise. ?? binds tighter than ?:, so the defaults apply
        /// only on the response side. Example: roomDetails and response both null give agoraUid 0,
        /// agoraMaxParticipants 30 and forBetaTesting false.
        /// </summary>
        private CallRoomDetailsModel PrepareRoomInfo(RoomInfo roomInfo, RoomDetails? roomDetails, UrlDecodeResponse? response = null)
        {
            return new CallRoomDetailsModel
            {
                roomid = roomInfo?.roomID,
                roomkey = roomInfo?.roomKey,
                roomurl = roomInfo?.roomurl,
                extension = roomInfo?.extension,
                dorrivoId = roomInfo?.dorrivoId,
                roomPin = roomInfo?.roomPIN,
                vpin = roomInfo?.vpin,
                agoraRtmToken = roomDetails != null ? roomDetails.agoraRtmToken : response?.agoraRtmToken,
                agoraToken = roomDetails != null ? roomDetails.agoraToken : response?.agoraToken,
                agoraUid = roomDetails != null ? roomDetails.agoraUid : response?.agoraUid ?? 0,
                agoraMaxParticipants = roomDetails != null ? roomDetails.agoraMaxParticipants : response?.agoraMaxParticipants ?? 30,
                forBetaTesting = roomDetails != null ? roomDetails.forBetaTesting : response?.forBetaTesting ?? false,
            };
        }

        /// <summary>
        /// Same mapping and defaults as PrepareRoomInfo, read from CallRoomDetails2, which uses the
        /// field names room_key and room_url.
        /// </summary>
        private CallRoomDetailsModel PrepareRoomDetails(CallRoomDetails2 callRoomDetail, RoomDetails? roomDetails, UrlDecodeResponse? response = null)
        {
            return new CallRoomDetailsModel
            {
                roomid = callRoomDetail?.roomID,
                roomkey = callRoomDetail?.room_key,
                roomurl = callRoomDetail?.room_url,
                extension = callRoomDetail?.extension,
                dorrivoId = callRoomDetail?.dorrivoId,
                roomPin = callRoomDetail?.roomPin,
                vpin = callRoomDetail?.vpin,
                agoraRtmToken = roomDetails != null ? roomDetails.agoraRtmToken : response?.agoraRtmToken,
                agoraToken = roomDetails != null ? roomDetails.agoraToken : response?.agoraToken,
                agoraUid = roomDetails != null ? roomDetails.agoraUid : response?.agoraUid ?? 0,
                agoraMaxParticipants = roomDetails != null ? roomDetails.agoraMaxParticipants : response?.agoraMaxParticipants ?? 30,
                forBetaTesting = roomDetails != null ? roomDetails.forBetaTesting : response?.forBetaTesting ?? false,
            };
        }

        /// <summary>
        /// The checks run in this order: the lock check, which may end the call; then the device
        /// filter; then a matching history id, a live connection and no switch already under way.
        /// Non-hosts go to HandleBreakoutRoomEvent and hosts to HostBreakoutRoomActions.
        /// </summary>
        private async Task RoomDetailRefreshMethod(RoomDetailRefresh roomDetail)
        {
            try
            {
                if (await CheckRoomLocked(roomDetail))
                {
                    bool isCurrentUser = IsCurrentParticipant(roomDetail);
                    if (!IsConnectionLost && isCurrentUser && roomDetail.data?.historyId == GlobalInstance.HistoryId && !IsRoomSwitch)
                    {
                        Logger.Instance.Info(_entityIdentification, roomDetail.@event + "event received", true, "RoomDetailRefreshMethod");
                        if(!GlobalInstance.IsHost)
                        {
                             await HandleBreakoutRoomEvent(roomDetail);
                        }
                        else
                        {
                            await HostBreakoutRoomActions(roomDetail);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex);
            }
        }

        /// <summary>
        /// Handles a move between rooms. An empty room name means a return to the main room, and
        /// then IsUserInBreakout and IsBRSessionStart are false. A co-host loses caller and co-host
        /// rights for the move and gets them back only when returning to the main room with
        /// _isCoHostCache set.
        /// </summary>
        private async Task ParticipantBreakoutRoomMove(RoomDetailRefresh roomDetail)
        {
            await StopTimmers();
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_MovedtoAnotherBR);
            ParticipantsRoomChange = GetRoomName(roomDetail);
            ParticipantsRoomName = roomDetail.data?.name;
            IsParticipantsRoomChange = true;
            // New details must be in place before RoomSwitchAsyncMethod, so the switch uses the
            // target room's URL, key and channel.
            await PrepareRoomDetails(roomDetail.data);
            IsHostRoomChange = false;
            IsUserInBreakout = (!string.IsNullOrEmpty(roomDetail.data?.name)) ? true : false;
            IsBRSessionStart = (!string.IsNullOrEmpty(roomDetail.data?.name)) ? true : false;
            BreakoutRoomID = roomDetail.data?.breakoutRoomId;
            CloseOverlayViews(false);
            if (IsCoHost)
            {
                IsCaller = false;
                IsCoHost = false;
            }
            if (_isCoHostCache)
            {
                if (string.IsNullOrEmpty(roomDetail.data?.name))
                {
                    IsCaller = true;
                    IsCoHost = true;
                }
            }
            await RoomSwitchAsyncMethod();
            await LayoutVM.ResetNonVideoParticipantsAsync();
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_SuccessfullyJoinedBR);
        }

        /// <summary>
        /// Example: name "Room 2" is formatted into ParticipantsRoomChange; a null or empty name
        /// gives HostEnterMainRoom.
        /// </summary>
        private string GetRoomName(RoomDetailRefresh roomDetail)
        {
            if (!string.IsNullOrEmpty(roomDetail.data?.name))
            {
                return string.Format(Resources.ParticipantsRoomChange, roomDetail.data?.name);
            }
            return Resources.HostEnterMainRoom;
        }

        /// <summary>
        /// Returns a participant to the main room and clears the breakout name and id. A co-host
        /// recorded in _isCoHostCache becomes caller and co-host again.
        /// </summary>
        private async Task ParticipantBreakoutRoomEnd(RoomDetailRefresh roomDetail)
        {
            await StopTimmers();
            IsBRSessionStart = false;
            ParticipantsRoomChange = Resources.HostEnterMainRoom;
            IsParticipantsRoomChange = true;
            await PrepareRoomDetails(roomDetail.data);
            ParticipantsRoomName = string.Empty;
            IsHostRoomChange = false;
            IsUserInBreakout = false;
            BreakoutRoomID = string.Empty;
            CloseOverlayViews(false);
            if (_isCoHostCache)
            {
                IsCaller = true;
                IsCoHost = true;
            }
            await RoomSwitchAsyncMethod();
            await LayoutVM.ResetNonVideoParticipantsAsync();
        }

        /// <summary>
        /// Moves a participant into a breakout room when the session starts. A co-host is recorded
        /// in _isCoHostCache and loses caller and co-host rights while inside. The end and move
        /// handlers read that cache.
        /// </summary>
        private async Task ParticipantBreakoutRoomStart(RoomDetailRefresh roomDetail)
        {
            await StopTimmers();
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_ParticipantMovedBR);
            IsBRSessionStart = true;
            ParticipantsRoomChange = string.Format(Resources.ParticipantsRoomChange, roomDetail.data?.name);
            IsParticipantsRoomChange = true;
            ParticipantsVM.UserSearchText = string.Empty;
            await PrepareRoomDetails(roomDetail.data);
            ParticipantsRoomName = roomDetail.data?.name;
            IsHostRoomChange = false;
            IsUserInBreakout = true;
            BreakoutRoomID = roomDetail?.data?.breakoutRoomId;
            if (IsCoHost)
            {
                _isCoHostCache = true;
                IsCaller = false;
                IsCoHost = false;
            }
            await RoomSwitchAsyncMethod();
            await LayoutVM.ResetNonVideoParticipantsAsync();
            // The invitee list is filled only after the switch and the layout reset have finished.
            ParticipantsVM.AddConferenceUsersToInvitee();
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_SuccessfullyJoinedBR);
        }

        private async Task ParticipantBreakoutRoomActions(RoomDetailRefresh roomDetail)
        {
            // Events other than the three below are ignored.
            switch (roomDetail.@event)
            {
                case "breakoutRoomStart":
                    await ParticipantBreakoutRoomStart(roomDetail);
                    break;
                case "breakoutRoomMove":
                    await ParticipantBreakoutRoomMove(roomDetail);
                    break;
                case "breakoutRoomEnd":
                    await ParticipantBreakoutRoomEnd(roomDetail);
                    break;
            }
        }

        private async Task HostBreakoutRoomActions(RoomDetailRefresh roomDetail)
        {
            // Unlike the participant switch, the host's switch also handles breakoutRoomUpdate;
            // any other event is ignored.
            switch (roomDetail.@event)
            {
                case "breakoutRoomStart":
                    {
                        await HostBreakoutRoomStart(roomDetail);
                    }
                    break;
                case "breakoutRoomMove":
                    {
                        await HostBreakoutRoomMove(roomDetail);
                    }
                    break;
                case "breakoutRoomEnd":
                    {
                        await HostBreakoutRoomEnd(roomDetail);
                    }
                    break;
                case "breakoutRoomUpdate":
                    {
                        await HostBreakoutRoomUpdate(roomDetail);
                    }
                    break;
            }
        }

        /// <summary>
        /// Has a side effect: it always sets DirectCall to false. Without multi-device support,
        /// every event counts as for this user. With it, an event counts only if it names no
        /// participant or names this device.
        /// </summary>
        bool IsCurrentParticipant(RoomDetailRefresh roomDetail)
        {
            bool isCurrentUser = true;
            GlobalInstance.DirectCall = false; // set to false when connecting to breakout rooms
            if (GlobalInstance.AppConfig != null && GlobalInstance.AppConfig.multiDeviceCallSupport)
            {
                isCurrentUser = (roomDetail.data?.participant == null) || ((roomDetail.data?.participant != null) && roomDetail.data.participant.deviceId == GlobalInstance.DeviceUUid);
            }

            return isCurrentUser;
        }

        /// <summary>
        /// Only a non-caller whose event room is marked "Locked" queries the main room again.
        /// ErrorCode 468 sends an end-call notification and returns false. Any other outcome
        /// returns true.
        /// </summary>
        private async Task<bool> CheckRoomLocked(RoomDetailRefresh roomDetail)
        {
            if (roomDetail.data?.roomInfo?.roomStatus?.Equals("Locked") == true && IsCaller == false)
            {
                var response = await _conferenceService.GetRoomDetails(MainRoomMeetingID.Replace(" ", string.Empty), Sharelinkitem.PIN, null, null, null, GlobalInstance.UserProfile != null, null, true, false, true, null);
                if (response != null && response.HasError && response.ErrorCode == 468)
                {
                    Logger.Instance.Info(_entityIdentification, "EndCall: Room Locked hence we are ending call when switching to main room " + response.Message, isLogInRelease: true);
                    Messenger.Default.Send(new CallNotification("end", "endcall", 3000));
                    return false;
                }
            }
            return true;
        }

        private async Task HostBreakoutRoomStart(RoomDetailRefresh roomDetail)
        {
            // Runs only when the event's device id equals this device's. string.Equals treats two
            // nulls as equal, so null ids on both sides also pass.
            if (string.Equals(GlobalInstance.DeviceUUid, roomDetail?.data?.participant?.deviceId))
            {
                await StopTimmers();
                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_ParticipantMovedBR);
                IsBRSessionStart = true;
                NoBreakoutRooms = false;
                ParticipantsRoomChange = string.Format(Resources.ParticipantsRoomChange, roomDetail?.data?.name);
                IsParticipantsRoomChange = true;
                await PrepareRoomDetails(roomDetail?.data);
                ParticipantsRoomName = roomDetail?.data?.name;
                IsHostRoomChange = false;
                IsUserInBreakout = true;
                BreakoutRoomID = roomDetail?.data?.breakoutRoomId;
                // Unlike a participant's start, a host co-host keeps IsCaller and IsCoHost; only
                // the cache is set.
                if (IsCoHost)
                {
                    _isCoHostCache = true;
                }
                await RoomSwitchAsyncMethod();
                GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_SuccessfullyJoinedBR);
            }
        }

        /// <summary>
        /// An empty breakoutRoomId means the host goes back to the main room. data is assumed
        /// non-null. EndBreakoutRoomSession is called with no model, so its dorrivoId check is
        /// skipped.
        /// </summary>
        private async Task HostBreakoutRoomEnd(RoomDetailRefresh roomDetail)
        {
            await StopTimmers();
            ParticipantsRoomChange = GetParticipantsRoomChange(roomDetail);
            IsHostRoomChange = true;
            await PrepareRoomDetails(roomDetail.data);
            ParticipantsRoomName = roomDetail.data?.name;
            IsUserInBreakout = !string.IsNullOrEmpty(roomDetail.data!.breakoutRoomId);
            await RoomSwitchAsyncMethod();
            IsMainRoomEntryVisible = !string.IsNullOrEmpty(roomDetail.data!.breakoutRoomId);
            await EndBreakoutRoomSession();
        }

        /// <summary>
        /// The text uses the selected room's name, not the name in the event. Example: an empty
        /// breakoutRoomId gives HostEnterMainRoom.
        /// </summary>
        private string GetParticipantsRoomChange(RoomDetailRefresh roomDetail)
        {
            if (string.IsNullOrEmpty(roomDetail.data!.breakoutRoomId))
            {
                return Resources.HostEnterMainRoom;
            }
            return string.Format(Resources.HostRoomChange, SelectedBreakoutRoom.Name);
        }
    }
}
