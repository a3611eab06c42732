/*
 * Manages breakout rooms for a conference: it opens the add and move popups, sends assignments and
 * moves to the breakout room service, creates rooms, unassigns everyone, and rebuilds the room and
 * main-room lists from the service's answer. The popups fill shared state (SelectedBreakoutRoom,
 * BreakoutSelectedParticipant, MoveToBreakoutRoom, AssignedParticipantsList) that the later
 * command methods read, so a popup must be opened before its command runs. After a successful
 * write, the methods call GetBreakoutRooms with isBreakRoomRefresh set, which replaces every room
 * view model and then restores the selected room by id. Service errors show a dialog and record an
 * analytics failure event, and exceptions are logged.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Meetings;
using NORVITRO.ModelLayer.Conference.DTOs;
using NORVITRO.Services;
using NORVITRO.Services.Models;
using NORVITRO.ViewModels.Conference;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel
    {
        #region Breakout Room Command

        private void OpenAddParticipantsPopup()
        {
            // The popup is closed first, so when no room is selected it stays closed and nothing
            // else changes.
            IsAddParticipantsPopupOpen = false;

            if (SelectedBreakoutRoom != null)
            {
                SelectAll = false;

                AssignRoomName = DorriVo.Common.Properties.Resources.StrAssign + SelectedBreakoutRoom.Name;

                IsAddParticipantsPopupOpen = true;
                // Clears the check marks left over from an earlier opening, so each opening starts
                // with nobody picked.
                MainRoomParticipantsList
                    ?.ToList()
                    .ForEach(x => x.IsSelected = false);

                IsAddParticipantsEnable = false;
                AddParticipants = DorriVo.Common.Properties.Resources.lblAddParticipants;
                // This is the same collection instance as MainRoomParticipantsList, not a copy, so
                // the check marks set in the popup are set on the main-room entries themselves.
                // UpdateMainRoomParticipants later swaps in a new collection, and this reference
                // only follows it when the popup is opened again.
                AssignedParticipantsList = MainRoomParticipantsList;
            }
        }

        private void OpenMoveParticipantsPopup(string userId)
        {
            try
            {
                // Only someone in the currently selected room can be found; when the user id
                // matches nobody, no popup opens and no state changes.
                var breakoutRoomParticipant = SelectedBreakoutRoom?.RoomMates?.FirstOrDefault(x => x.UserId == userId);

                if (breakoutRoomParticipant != null)
                {
                    // The flag is set on the room's own entry, which is what opens its popup;
                    // MoveParticipants clears it again on the selected room's SelectedRoomMate.
                    breakoutRoomParticipant.IsMoveParticipantsPopupOpen = true;

                    // BreakoutSelectedParticipant becomes a separate copy of the entry, so a later
                    // list refresh does not replace the object the move commands read; a missing
                    // picture falls back to NoProfilePic.
                    var murmurNoMoveParticipant = new BreakoutRoomParticipant()
                    {
                        UserId = breakoutRoomParticipant?.UserId,
                        ParticipantUri = breakoutRoomParticipant?.ParticipantUri,
                        Name = breakoutRoomParticipant?.Name,
                        ParticipantId = breakoutRoomParticipant?.ParticipantId,
                        IsLegacy = breakoutRoomParticipant?.IsLegacy,
                        DeviceId = breakoutRoomParticipant?.DeviceId,
                        ProfilePicture = breakoutRoomParticipant?.ProfilePicture ?? DorriVo.Constant.Constants.NoProfilePic
                    };
                    murmurNoMoveParticipant.UpdateProfilePicData(false);
                    AssignRoomName = DorriVo.Common.Properties.Resources.StrAssign + SelectedBreakoutRoom?.Name;
                    BreakoutSelectedParticipant = murmurNoMoveParticipant;
                    // The copy is created with the popup flag cleared, so only the room's own
                    // entry carries the open state.
                    BreakoutSelectedParticipant.IsMoveParticipantsPopupOpen = false;
                    MoveToBreakoutRoomList = new ObservableCollection<BreakoutRoomViewModel>();
                    // The main room uses GlobalInstance.HistoryId as its id, the same id the
                    // service calls take as the conference id, and it is always the first
                    // destination.
                    var mainBreakoutRoom = new BreakoutRoomViewModel()
                    {
                        _ID = GlobalInstance.HistoryId,
                        Name = DorriVo.Common.Properties.Resources.strMainRoom
                    };
                    MoveToBreakoutRoomList.Add(mainBreakoutRoom);
                    // The room the participant is already in is left out. Example: with rooms A, B
                    // and C and A selected, the list is Main room, B, C.
                    MoveToBreakoutRoomList.AddRange(new ObservableCollection<BreakoutRoomViewModel>(BreakoutRoomsList.Where(x => x._ID != SelectedBreakoutRoom?._ID).ToList()));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, $"{nameof(OpenMoveParticipantsPopup)}");
            }
        }

        #endregion Breakout Room Command

        #region Move Participants from Legacy Room

        private async Task MoveParticipants()
        {
            try
            {
                // The request body always goes to the service, and it carries no participant when
                // BreakoutSelectedParticipant is null.
                var Participants = new Participants
                {
                    participants = new List<RoomParticipant>()
                };
                // Any open move popup on the selected room's SelectedRoomMate is closed before the
                // request is sent.
                if (BreakoutSelectedParticipant != null)
                {
                    if (SelectedBreakoutRoom?.SelectedRoomMate != null)
                    {
                        SelectedBreakoutRoom.SelectedRoomMate.IsMoveParticipantsPopupOpen = false;
                    }

                    var selectedParticipant = new RoomParticipant
                    {
                        userId = BreakoutSelectedParticipant.UserId,
                        participantUri = BreakoutSelectedParticipant.ParticipantUri,
                        participantName = BreakoutSelectedParticipant.Name,
                        deviceId = DeviceId(),
                        isLegacy = BreakoutSelectedParticipant.IsLegacy ?? false,
                        participantId = BreakoutSelectedParticipant.ParticipantId
                    };
                    Participants.participants.Add(selectedParticipant);
                }

                await MoveSelectedParticipant(Participants);
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_BreakoutRoomMoveParticipants, GAConstants.GA_Failure);
                Logger.Instance.Error(_cvmEntityIdentification, ex, $"{nameof(MoveParticipants)}");
            }
        }

        private async Task MoveSelectedParticipant(Participants participants)
        {
            // Assigns to MoveToBreakoutRoom, which can be the main-room entry whose id is
            // HistoryId; this path is reached through ValidateAndMoveParticipants when
            // IsEndBreakoutVisible is false.
            var serviceResult = await _breakoutRoomService.AssignParticipantsRoom(participants, GlobalInstance.HistoryId, MoveToBreakoutRoom?._ID);
            // A null or failed result only records the failure event; no dialog is shown.
            if (serviceResult == null || serviceResult.HasError)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_BreakoutRoomMoveParticipants, GAConstants.GA_Failure);
            }
            else
            {
                await GetBreakoutRooms(isBreakRoomRefresh: true);
                GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_BreakoutRoomMoveParticipants, GAConstants.GA_Success);
                // When IsBRSessionStart is false and no room holds anyone, starting and
                // unassign-all are turned off. If BreakoutRoomsList is null, the count is null and
                // does not equal 0, so both flags keep their values.
                if (!IsBRSessionStart && BreakoutRoomsList?.Count(x => x.RoomMates != null && x.RoomMates.Count > 0) == 0)
                {
                    IsStartBreakoutEnable = false;
                    IsUnassignAllVisible = false;
                }
            }
        }

        #endregion Move Participants from Legacy Room

        /// <summary>
        /// Reloads the rooms after a move and keeps the same room selected.
        /// </summary>
        private async Task RefreshSelectedBreakoutRoomParticipants()
        {
            // The id is taken before the refresh because GetBreakoutRooms replaces every room
            // instance; if the room no longer exists, the old instance stays selected.
            string selectedRoomId = SelectedBreakoutRoom?._ID;
            await GetBreakoutRooms(isBreakRoomRefresh: true);
            SelectedBreakoutRoom = BreakoutRoomsList?.FirstOrDefault(x => x._ID == selectedRoomId) ?? SelectedBreakoutRoom;
        }

        #region Move Participants between rooms

        private async Task MoveBreakoutRoom()
        {
            try
            {
                // False means either the request already went through the assign path or a room id
                // is missing; in both cases nothing is sent here.
                bool res = await ValidateAndMoveParticipants();
                if (!res) return;
                // The move names its source and destination rooms by id, unlike the assign path,
                // which names only the destination.
                ParticipantMove participantMove = new ParticipantMove()
                {
                    fromId = SelectedBreakoutRoom?._ID,
                    toId = MoveToBreakoutRoom?._ID
                };
                var participant = new RoomParticipant
                {
                    userId = BreakoutSelectedParticipant.UserId,
                    participantUri = BreakoutSelectedParticipant.ParticipantUri,
                    participantName = BreakoutSelectedParticipant.Name,
                    deviceId = DeviceId(),
                    isLegacy = BreakoutSelectedParticipant.IsLegacy == true,
                    participantId = BreakoutSelectedParticipant.ParticipantId
                };
                participantMove.participant = participant;
                var serviceResult = await _breakoutRoomService.MoveParticipant(participantMove, GlobalInstance.HistoryId);

                // Success needs both Data true and no error. When Data is false without an error,
                // neither branch runs, and nothing is refreshed or reported.
                if (serviceResult.Data && !serviceResult.HasError)
                {
                    await RefreshSelectedBreakoutRoomParticipants();
                    GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_BreakoutRoomMoveParticipants, GAConstants.GA_Success);
                }
                else if (serviceResult.HasError)
                {
                    GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_BreakoutRoomMoveParticipants, GAConstants.GA_Failure);
                    await DialogService.ShowOkDialog(serviceResult.Message, DorriVo.Common.Properties.Resources.BreakoutRoom, true);
                }
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_BreakoutRoomMoveParticipants, GAConstants.GA_Failure);
                Logger.Instance.Error(_cvmEntityIdentification, ex, $"{nameof(MoveBreakoutRoom)}");
            }
        }

        /// <summary>
        /// BreakoutSelectedParticipant must be set before this is called. Only an explicit IsLegacy
        /// of false uses this device's UUID; true or null uses the participant's own ParticipantId.
        /// Example: IsLegacy null gives ParticipantId.
        /// </summary>
        private string DeviceId()
        {
            return BreakoutSelectedParticipant.IsLegacy == false ? GlobalInstance.DeviceUUid : BreakoutSelectedParticipant.ParticipantId;
        }

        private async Task<bool> ValidateAndMoveParticipants()
        {
            // While IsEndBreakoutVisible is false, the participant is assigned with
            // AssignParticipantsRoom instead of moved, and false stops MoveBreakoutRoom from also
            // sending a move.
            if (!IsEndBreakoutVisible)
            {
                await MoveParticipants();
                return false;
            }

            // Both room ids are needed for the move's fromId and toId.
            if (MoveToBreakoutRoom?._ID == null || SelectedBreakoutRoom?._ID == null) return false;

            return true;
        }

        #endregion Move Participants between rooms

        #region Add Participants to Breakout Room Command

        /// <summary>
        /// Add Participants to BreakoutRoom
        /// </summary>
        private async Task AddParticipantsToBreakoutRoomMethod()
        {
            try
            {
                // With nothing checked, the method returns without calling the service or changing
                // the popup.
                if (!AssignedParticipantsList.Any(x => x.IsSelected)) return;
                var Participants = new Participants
                {
                    participants = new List<RoomParticipant>()
                };
                // The checked entries are copied first, so changes to the list during the loop do
                // not affect what is sent.
                foreach (var item in AssignedParticipantsList.Where(x => x.IsSelected).ToList())
                {
                    // Legacy entries use their IpAddress as the user id and their Id as the device
                    // id. Other entries use their UserId and this device's UUID.
                    var participant = new RoomParticipant
                    {
                        userId = !item.IsLegacy ? item.UserId : item.IpAddress,
                        participantUri = item.Uri,
                        participantName = item.Name,
                        deviceId = !item.IsLegacy ? GlobalInstance.DeviceUUid : item.Id,
                        isLegacy = item.IsLegacy,
                        participantId = item.Id
                    };
                    Participants.participants.Add(participant);
                }

                await AssignParticipantsToRoomAndRefreshListing(Participants);
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_BreakoutRoomAddParticipants, GAConstants.GA_Failure);
                Logger.Instance.Error(_cvmEntityIdentification, ex, $"{nameof(AddParticipantsToBreakoutRoomMethod)}");
            }
        }

        private async Task AssignParticipantsToRoomAndRefreshListing(Participants participants)
        {
            // SelectedBreakoutRoom must be non-null here; OpenAddParticipantsPopup only opens the
            // popup when it is set.
            var serviceResult = await _breakoutRoomService.AssignParticipantsRoom(participants, GlobalInstance.HistoryId, SelectedBreakoutRoom._ID);
            if (serviceResult != null && !serviceResult.HasError)
            {
                // Assign the Reference BreakoutRoom Inorder to open popup for same room
                this.SelectedBreakoutRoom = this.BreakoutRoomsList.FirstOrDefault(x => x._ID == SelectedBreakoutRoom._ID);

                GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_BreakoutRoomAddParticipants, GAConstants.GA_Success);
                IsAddParticipantsPopupOpen = false;
                await GetBreakoutRooms(isBreakRoomRefresh: true);
                // At least one room now has participants, so starting is enabled without checking
                // the counts again.
                IsStartBreakoutEnable = true;
            }
            else if (serviceResult != null && serviceResult.HasError)
            {
                await DialogService.ShowOkDialog(serviceResult.Message, DorriVo.Common.Properties.Resources.BreakoutRoom, true);
                GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_BreakoutRoomAddParticipants, GAConstants.GA_Failure);
            }
            // Runs after every service answer. Unassign-all is hidden while IsBRSessionStart is
            // true; otherwise it shows when any room holds a participant. A null list gives null >
            // 0, which is false.
            IsUnassignAllVisible = IsBRSessionStart ? false : BreakoutRoomsList?.Count(x => x.RoomMates != null && x.RoomMates.Count > 0) > 0;
        }

        #endregion Add Participants to Breakout Room Command

        #region BreakoutRoomActionMethod Command

        private async Task AddBreakoutRoom()
        {
            try
            {
                // A null list is replaced first, because the new rooms are added to it below.
                BreakoutRoomsList = BreakoutRoomsList ?? new ObservableCollection<BreakoutRoomViewModel>();
                // Each request asks the service for exactly one room, named with the strRoomNo
                // resource.
                BreakOutRoomModel addRoomsRequest = new BreakOutRoomModel()
                {
                    breakoutRooms = new List<BreakoutRoom>
                    {
                        new BreakoutRoom { name = DorriVo.Common.Properties.Resources.strRoomNo }
                    }
                };
                var serviceResult = await _breakoutRoomService.CreateBreakoutRooms(addRoomsRequest, GlobalInstance.HistoryId);
                if (serviceResult != null && !serviceResult.HasError)
                {
                    // The returned rooms are appended to the existing collection without a full
                    // refresh, so the other rooms and the selection keep their instances.
                    foreach (var room in serviceResult.Data.breakoutRooms)
                    {
                        this._breakoutRoomsList.Add(ConvertRoomToRoomViewModel(room));
                    }
                    NoBreakoutRooms = false;
                    GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_AddRoom, GAConstants.GA_Success);
                }
                else if (serviceResult?.HasError == true && _networkState)
                {
                    await DialogService.ShowOkDialog(serviceResult.Message, DorriVo.Common.Properties.Resources.BreakoutRoom, true);
                    GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_AddRoom, GAConstants.GA_Failure);
                }
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_AddRoom, GAConstants.GA_Failure);
                Logger.Instance.Error(_cvmEntityIdentification, ex, $"{nameof(AddBreakoutRoom)}");
            }
        }

        protected BreakoutRoomViewModel ConvertRoomToRoomViewModel(BreakoutRooms breakRoom, bool reJoin = false)
        {
            // Each room-info field is read with ?., so a room without roomInfo gets null for all
            // of them.
            BreakoutRoomViewModel breakoutRoom = new BreakoutRoomViewModel()
            {
                Name = breakRoom.name,
                _ID = breakRoom._id,
                RoomID = breakRoom.roomInfo?.roomID,
                RoomKey = breakRoom.roomInfo?.roomKey,
                RoomUrl = breakRoom.roomInfo?.roomurl,
                Extension = breakRoom.roomInfo?.@extension,
                DorrivoId = breakRoom.roomInfo?.dorrivoId,
                RoomPIN = breakRoom.roomInfo?.roomPIN,
                Vpin = breakRoom.roomInfo?.vpin,
            };

            breakoutRoom.RoomMates = new ObservableCollection<BreakoutRoomParticipant>();

            // breakRoom.participants must be non-null; a room with no participants needs an empty
            // list.
            foreach (var participant in breakRoom.participants)
            {
                var hostDetail = GetHostDetail(participant);

                BreakoutRoomParticipant participantMate = new BreakoutRoomParticipant()
                {
                    UserId = participant.userId,
                    ParticipantUri = participant.participantUri,
                    Name = participant.participantName + hostDetail,
                    MoveParticipantsVisible = participant.userId != GlobalInstance.UserProfile?._id,
                    IsLegacy = participant.isLegacy,
                    ParticipantId = participant.participantId,
                    DeviceId = participant.deviceId,
                    ProfilePicture = Services.ServiceUtility.GetProfilePictureFromImageMeta(participant.imageMeta) ?? DorriVo.Constant.Constants.NoProfilePic,
                    IsMobileUser = participant?.deviceType?.ToLower() == DorriVo.Constant.Constants.Android ||
                participant?.deviceType?.ToLower() == DorriVo.Constant.Constants.iOS,
                };
                participantMate.UpdateProfilePicData(false);
                breakoutRoom.RoomMates.Add(participantMate);
            }

            // Example: a room named Room 1 with three participants shows as "Room 1 (3)".
            breakoutRoom.BreakoutRoomName = $"{breakoutRoom.Name} ({breakoutRoom.RoomMates.Count})";
            breakoutRoom.Status = breakRoom.status;
            // Matches the current user on this exact device, not just by user id.
            var item = breakRoom.participants.FirstOrDefault(x => x.userId == GlobalInstance.UserProfile?._id && x.deviceId == GlobalInstance.DeviceUUid);
            // && binds before ||, so the exit option shows when reJoin is true, or when
            // IsBreakoutSessionProgress is true and this device is not in the room. Example: in
            // progress, not in the room, reJoin false gives visible.
            breakoutRoom.IsExitRoomVisible = IsBreakoutSessionProgress && item == null || reJoin;

            // Room icons are disabled while IsBreakoutSessionProgress is true.
            breakoutRoom.IsRoomIconsEnable = !IsBreakoutSessionProgress;
            return breakoutRoom;
        }

        private string GetHostDetail(Participant participant)
        {
            // The suffix added to a participant's name: strHostandMe when both the user id and the
            // device match this device's user, otherwise the check below.
            return (GlobalInstance.UserProfile?._id == participant?.userId && GlobalInstance.DeviceUUid == participant?.deviceId) ? DorriVo.Common.Properties.Resources.strHostandMe :  BreakoutRoomParticipantCheckMethod(participant);
        }

        private string BreakoutRoomParticipantCheckMethod(Participant participant)
        {
            // The same user on another device gets strHost; everyone else gets no suffix.
            return GlobalInstance.UserProfile?._id == participant?.userId ? DorriVo.Common.Properties.Resources.strHost : string.Empty;
        }

        public async Task GetBreakoutRooms(bool isBreakRoomRefresh = false, bool reJoin = false)
        {
            try
            {
                var serviceResult = await _breakoutRoomService.GetBreakoutRooms(GlobalInstance.HistoryId);

                // Without data, nothing changes, including the main-room list and the rejoin
                // handling.
                if (serviceResult?.Data == null)
                {
                    return;
                }

                if (isBreakRoomRefresh)
                {
                    // The selection is saved before the list is replaced and restored afterwards,
                    // so a popup can reopen on the same room. It is matched by id to the rebuilt
                    // instance.
                    BreakoutRoomViewModel breakoutRoomVM = this.SelectedBreakoutRoom;

                    // A new collection replaces the old one, so views bound to BreakoutRoomsList
                    // see a fresh list instead of many item changes.
                    BreakoutRoomsList = new ObservableCollection<BreakoutRoomViewModel>();

                    foreach (var room in serviceResult.Data.breakoutRooms)
                    {
                        this._breakoutRoomsList.Add(ConvertRoomToRoomViewModel(room, reJoin: reJoin));
                    }

                    // Assign the Reference BreakoutRoom Inorder to open popup for same room
                    this.SelectedBreakoutRoom = (breakoutRoomVM == null ? null : this._breakoutRoomsList.FirstOrDefault(x => x._ID == breakoutRoomVM._ID)) ?? breakoutRoomVM;
                }
                // Runs after the rooms are rebuilt because the legacy filter in
                // UpdateMainRoomParticipants reads the current roommates. Without
                // isBreakRoomRefresh, the room list is left as it was and only the main room and
                // rejoin are processed.
                UpdateMainRoomParticipants(serviceResult: serviceResult);
                RejoingBreakoutRoom(serviceResult, reJoin: reJoin);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_cvmEntityIdentification, ex, $"{nameof(GetBreakoutRooms)}");
            }
        }

        private void UpdateMainRoomParticipants(ServiceResult<BreakOurRoomResponse> serviceResult)
        {
            // Without a main-room participant list, the previous MainRoomParticipantsList, its
            // count label and NoBreakoutRooms are kept.
            if(serviceResult?.Data?.mainRoom?.participants == null)
            {
                return;
            }
            MainRoomParticipantsList = new ObservableCollection<ParticipantsModel>();
            // When IsClientProfileSupported is true, only speakers whose device type is not
            // "Legacy" are listed; otherwise every main-room participant is.
            var participants = !IsClientProfileSupported ? serviceResult.Data.mainRoom.participants :
                              serviceResult.Data.mainRoom.participants.Where(x => x.participantType == DorriVo.Constant.Constants.Speaker && x.deviceType != "Legacy").ToList();
            foreach (var participant in participants)
            {
                MainRoomParticipantsList.Add(AddParticpants(participant));
            }

            // Legacy participants from ParticipantMap are added only when _isUserInBreakout and
            // IsClientProfileSupported are both false. BreakoutRoomsList must be non-null at this
            // point.
            if (!_isUserInBreakout && !IsClientProfileSupported)
            {
                foreach (KeyValuePair<string, DorriVoGetParticipant> pair in ParticipantMap.GetLegacy(IsClientProfileSupported))
                {
                    // Check if legacy user is in any of the breakout rooms. If present, don't add it to main room list
                    if (!BreakoutRoomsList.Any(m => m.RoomMates.Any(u => u.ParticipantId == pair.Value.participantId)))
                        MainRoomParticipantsList.Add(AddParticpants(pair.Value));
                }
            }

            // Example: five listed participants give the main-room label followed by " (5)".
            MainRoomCount = $"{DorriVo.Common.Properties.Resources.strMainRoom} ({MainRoomParticipantsList.Count()})";
            // True when the room list is null or empty.
            NoBreakoutRooms = !(BreakoutRoomsList?.Count > 0);
        }
        #endregion BreakoutRoomActionMethod Command

        #region UnassignCommand Command

        private async Task UnassignAllMethod()
        {
            try
            {
                var serviceResult = await _breakoutRoomService.UnassignAll(GlobalInstance.HistoryId);
                // The service's Data stays true on failure; HasError tells a refused unassign.
                if (serviceResult != null && !serviceResult.HasError)
                {
                    // On success the rooms are rebuilt and starting is disabled, since no room
                    // holds anyone any more.
                    await GetBreakoutRooms(isBreakRoomRefresh: true);
                    IsStartBreakoutEnable = false;
                    GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_UnAssignAll, GAConstants.GA_Success);
                }
                else if (serviceResult != null && serviceResult.HasError)
                {
                    await DialogService.ShowOkDialog(serviceResult.Message, DorriVo.Common.Properties.Resources.BreakoutRoom, true);
                    GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_UnAssignAll, GAConstants.GA_Failure);
                }
            }
            catch (Exception ex)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_UnAssignAll, GAConstants.GA_Failure);
                Logger.Instance.Error(_cvmEntityIdentification, ex, $"{nameof(UnassignAllMethod)}");
            }
        }

        #endregion UnassignCommand Command

        /// <summary>
        /// The breakout dialogs' and the hang-up's requests, and a whiteboard's stop, reach the
        /// method that does each. Other types are for other receivers.
        /// </summary>
        private async Task BreakoutOrWhiteBoardRequestReceived(NotificationMessageForConference notification)
        {
            // Matches exact, case-sensitive type strings; any other type does nothing here.
            switch (notification.Type)
            {
                case "DeleteBreakoutRoom":
                    // Open overlays are closed before the delete, end and leave actions and before
                    // the refresh. HostJoinMainRoom and LeaveBreakoutPopUp leave them open.
                    CloseOverlayViews();
                    await DeleteBreakoutRoomMethod();
                    break;
                case "EndBreakoutRoom":
                    CloseOverlayViews();
                    await EndBreakoutRoomMethod();
                    break;
                case "LeaveBreakoutRoom":
                    CloseOverlayViews();
                    await LeaveBreakoutRoom();
                    break;
                case "HostJoinMainRoom":
                    await JoinMainRoomMethod();
                    break;
                case "LeaveBreakoutPopUp":
                    OpenDeleteBreakoutRoomMethod(false, false);
                    break;
                case "GetBreakoutRooms":
                    CloseOverlayViews();
                    // The refresh restores the selected room by id, so an open room popup keeps
                    // pointing at the same room.
                    await GetBreakoutRooms(isBreakRoomRefresh: true);
                    break;
                case "StopWhiteBoard":
                    // The whiteboard's page hides and the tiles return to the layout they had before
                    // it (kept as CurrentLayout when the whiteboard layout was applied).
                    IsWhiteBoardShared = false;
                    LayoutVM.ChangeLayout(LayoutVM.CurrentLayout, LayoutVM.CurrentTiles, false);
                    break;
            }
        }
    }
}
