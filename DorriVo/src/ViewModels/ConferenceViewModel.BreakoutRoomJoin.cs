/*
 * Moves the host between breakout rooms and the main room, routes breakout-room socket events,
 * toggles a participant's video, and runs the last step of joining a call. The two room-move
 * methods set _isRoomMovementInProgress for their whole run and clear it in finally, even when
 * they fail. Before refetching the room list with GetBreakoutRooms, they update the local lists:
 * room-mate collections and "Name (count)" labels. The join sync awaits its checks one after
 * another in a fixed order.
 */
using System.Linq;

namespace NORVITRO.ViewModels {
    public partial class ConferenceViewModel : NORVITRO.Core.BaseViewModel, DorriVo.MediaEngine.Interfaces.IConferenceViewModel {
        private async System.Threading.Tasks.Task HostJoinBreakRoomMethod() {
            try {
                _isRoomMovementInProgress = true;
                // The room the host is leaving is the first room whose exit button is hidden. It
                // has to be found before the next line hides the exit on the target room, or the
                // target itself could be picked. If no room matches, the move starts from
                // GlobalInstance.HistoryId.
                NORVITRO.ViewModels.Conference.BreakoutRoomViewModel fromId = BreakoutRoomsList.FirstOrDefault(x => !x.IsExitRoomVisible);
                SelectedBreakoutRoom.IsExitRoomVisible = false;
                ParticipantsVM.UserSearchText = string.Empty;
                await HostSwitchtoRoom(fromId?._ID ?? GlobalInstance.HistoryId, SelectedBreakoutRoom?._ID);
                // The exit button on the room just left comes back only after the switch returns.
                // If HostSwitchtoRoom throws, this and every later step are skipped.
                BreakoutRoomsList?.Where(x => x == fromId).ToList().ForEach(i => i.IsExitRoomVisible = true);
                // The host entry is added locally, so the target room lists the host at once
                // instead of waiting for the refetch.
                NORVITRO.ViewModels.Conference.BreakoutRoomParticipant hostParticipant = new NORVITRO.ViewModels.Conference.BreakoutRoomParticipant() {
                    UserId = HostDeatils.userId,
                    Name = string.Concat(HostDeatils.participantName, DorriVo.Common.Properties.Resources.strHostandMe),
                    ParticipantUri = HostDeatils.participantUri,
                    MoveParticipantsVisible = false,
                    DeviceId = HostDeatils.deviceId,
                    ProfilePicture = HostDeatils.ProfilePicture
                };
                hostParticipant.UpdateProfilePicData(false);
                SelectedBreakoutRoom.RoomMates.Add(hostParticipant);
                // The label shows the room-mate count after the host was added. For example, "Room
                // 1" with 3 mates becomes "Room 1 (3)".
                SelectedBreakoutRoom.BreakoutRoomName = string.Concat(new object[] { SelectedBreakoutRoom.Name, " (", SelectedBreakoutRoom.RoomMates.Count, ")" });
                if (fromId != null) {
                    // The host entry is matched by ParticipantUri, not UserId, when it is taken
                    // out of the old room.
                    fromId.RoomMates.Remove(fromId.RoomMates.FirstOrDefault(x => x.ParticipantUri == HostDeatils.participantUri));
                    // If RoomMates is null, the count adds nothing and the label ends in "()".
                    fromId.BreakoutRoomName = string.Concat(new object[] { fromId.Name, " (", fromId.RoomMates?.Count, ")" });
                }
                GAUtility.TrackGAEvent(DorriVo.Constant.GAConstants.GA_BreakoutRoom, DorriVo.Constant.GAConstants.GA_EnterSpecificBreakoutRoom, DorriVo.Constant.GAConstants.GA_Success, false, "", "", "");
                await GetBreakoutRooms(false, false);
                CloseNotificationBarMethod();
                CloseGenericToastMethod(false);
                ParticipantsVM.AddConferenceUsersToInvitee();
            } catch (System.Exception ex) {
                GAUtility.TrackGAEvent(DorriVo.Constant.GAConstants.GA_BreakoutRoom, DorriVo.Constant.GAConstants.GA_EnterSpecificBreakoutRoom, DorriVo.Constant.GAConstants.GA_Failure, false, "", "", "");
                DorriVo.Common.Logger.Instance.Error(_cvmEntityIdentification, ex, "HostJoinBreakRoomMethod");
            } finally {
                _isRoomMovementInProgress = false;
            }
        }

        private async System.Threading.Tasks.Task HandleBreakoutRoomEvent(DorriVo.Entities.Socket.RoomDetailRefresh roomDetail) {
            // Event names not listed here are ignored.
            switch (roomDetail.@event) {
                case "breakoutRoomEnd":
                    await ParticipantBreakoutRoomEnd(roomDetail);
                    break;
                case "breakoutRoomMove":
                    await ParticipantBreakoutRoomMove(roomDetail);
                    break;
                case "breakoutRoomUpdate":
                    // Waits two seconds before refetching participants. BreakoutRoomUpdate then
                    // runs only when the event's dorrivoId differs from the current room's; if
                    // both are null, it is skipped.
                    await System.Threading.Tasks.Task.Delay(2000);
                    await ParticipantsVM.ParticipantsReFetchMethod(true, false, false, false);
                    if (RoomDetails?.dorrivoId != roomDetail.data?.roomInfo?.dorrivoId) {
                        await BreakoutRoomUpdate(roomDetail);
                    }
                    break;
                case "breakoutRoomStart":
                    await ParticipantBreakoutRoomStart(roomDetail);
                    break;
            }
        }

        private async System.Threading.Tasks.Task JoinMainRoomMethod() {
            try {
                IsMainRoomEntryVisible = false;
                _isRoomMovementInProgress = true;
                // This is the reverse of the join: it moves from the selected room back to the
                // room id in GlobalInstance.HistoryId.
                await HostSwitchtoRoom(SelectedBreakoutRoom?._ID, GlobalInstance.HistoryId);
                if (SelectedBreakoutRoom != null) {
                    // After the switch, the selection is reset to the room whose exit is hidden,
                    // which is the room the host was in. The current user is then removed from it
                    // by matching UserId to the profile's _id, and the room's exit button is shown
                    // again.
                    SelectedBreakoutRoom = BreakoutRoomsList?.FirstOrDefault(x => !x.IsExitRoomVisible);
                    if (SelectedBreakoutRoom != null) {
                        SelectedBreakoutRoom.RoomMates.Remove(SelectedBreakoutRoom?.RoomMates?.FirstOrDefault(x => x.UserId == GlobalInstance.UserProfile?._id));
                        SelectedBreakoutRoom.IsExitRoomVisible = true;
                        IsUserInBreakout = false;
                        SelectedBreakoutRoom.BreakoutRoomName = string.Concat(new object[] { SelectedBreakoutRoom.Name, " (", SelectedBreakoutRoom.RoomMates.Count, ")" });
                    }
                }
                await GetBreakoutRooms(false, false);
            } catch (System.Exception ex) {
                DorriVo.Common.Logger.Instance.Error(_cvmEntityIdentification, ex, "JoinMainRoomMethod");
            } finally {
                _isRoomMovementInProgress = false;
            }
        }

        private async System.Threading.Tasks.Task ToggleParticipantVideo(NORVITRO.ModelLayer.Conference.DTOs.ParticipantsModel selectedParticipant) {
            // Nothing is sent for a null participant, or for a non-legacy participant whose video
            // is already off. Legacy participants can always be toggled.
            if (selectedParticipant == null || !selectedParticipant.IsLegacy && !selectedParticipant.IsVideoStatus) {
                return;
            }
            // The request asks for the negation of the current video status. The local map's
            // cameraStatus is changed to that value only when the call returns Data true.
            NORVITRO.Services.Models.ServiceResult<bool> result = await RoomConnectService.VideoMute(RoomDetails.dorrivoId, RoomDetails.roomid.ToString(), selectedParticipant.Id, !selectedParticipant.IsVideoStatus);
            if (result != null && result.Data) {
                if (ParticipantMap.ContainsKey(selectedParticipant?.Uri)) {
                    DorriVo.Entities.Ui.DorriVoGetParticipant participant = ParticipantMap.Get(selectedParticipant.Uri);
                    participant.cameraStatus = !selectedParticipant.IsVideoStatus;
                }
            }
        }

        private async System.Threading.Tasks.Task CurrentParticpantStateSyncInternal(NORVITRO.Services.Models.ServiceResult<DorriVo.Entities.Ui.DorriVoParticipants> serviceResult, bool isReconnect) {
            // The participant hash is set first, and the breakout rooms are refreshed before the
            // share-screen, whiteboard and participant checks run. If serviceResult is null, each
            // step gets null or false.
            SetCurrentParticipantsHash(serviceResult);
            await RefreshBreakoutRooms(serviceResult?.Data?.brRoom?.isCurrentlyActive ?? false);
            await UpdateShareScreenLabel(serviceResult, isReconnect);
            await CheckForWhiteBoardSharing(serviceResult?.Data?.whiteboardshared == true);
            await DoSelfUpgradeOrDegradeChecks(serviceResult?.Data?.participants);
            await CheckServerCurrentParticipant(serviceResult?.Data?.participants);
            CheckServerParticipantType(serviceResult?.Data?.setParticipantType);
            HostControlsVM.SetConferenceLockStatus(serviceResult?.Data?.roomStatus);
            DorriVo.Common.Logger.Instance.Info(_entityIdentification, "Join call flow Ended.", true, "CurrentParticpantStateSyncInternal");
        }
    }
}
