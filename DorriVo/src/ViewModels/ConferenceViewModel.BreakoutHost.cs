/*
 * Handles the host side of breakout rooms in the conference view model: it reacts to room-move and
 * room-update notifications, leaves a breakout room for the main room, transfers the call to
 * another room, and sets the visibility flags behind the breakout panel. Host room changes follow
 * one order: StopTimmers halts participant refresh and waits on the participant fetch lock,
 * PrepareRoomDetails loads the new room data, then RoomSwitchAsyncMethod reconnects under
 * _roomSwitchLock. TransferCall has the same shape, but it fills the global room details itself
 * and uses _roomTransferLock instead. The rest holds bindable connection properties, the local
 * window and monitor collections, and JoinCall and LeaveCall, which drive the call wrapper
 * singleton.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Socket;
using DorriVo.Entities.Ui;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.MediaEngine.Models;
using NORVITRO.Core;
using NORVITRO.ModelLayer;
using NORVITRO.ModelLayer.Conference.DTOs;
using NORVITRO.Services;
using NORVITRO.Services.Models;
using NORVITRO.ViewModels.Conference;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Connector.Model;
using Telerik.Windows.Controls;
using FrameworkElement = System.Windows.FrameworkElement;
using Telerik.Windows.Controls.RichTextBoxUI;
using JioCallWrapper = DorriVo.MediaEngine.Conference.TaltalixCallWrapper;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : BaseViewModel, IConferenceViewModel
    {

        #region Breakout Room Host Details

        /// <summary>
        /// Moves the host into the room described by roomDetail. IsUserInBreakout is set before the
        /// awaited switch, while IsMainRoomEntryVisible and BreakoutRoomID are set only after it.
        /// An empty or null breakoutRoomId means the target is the main room, so both visibility
        /// flags end up false.
        /// </summary>
        private async Task HostBreakoutRoomMove(RoomDetailRefresh roomDetail)
        {
            await this.StopTimmers();
            // When force mute is active and ParticipantMap.Any("isHost", CurrentParticipantURI) is
            // false, ForceMuteMethod runs once more before the room changes.
            if (this.HostControlsVM.IsForceMuted && !this.ParticipantMap.Any("isHost", this.CurrentParticipantURI))
                await this.HostControlsVM.ForceMuteMethod();

            // The banner text is built from roomDetail before PrepareRoomDetails replaces the
            // current room data.
            this.ParticipantsRoomChange = this.GetParticipantsRoomChange(roomDetail);
            this.IsHostRoomChange = true;
            await this.PrepareRoomDetails(roomDetail.data, null);
            this.ParticipantsRoomName = roomDetail.data?.name;
            this.IsUserInBreakout = !string.IsNullOrEmpty(roomDetail.data.breakoutRoomId);
            await this.RoomSwitchAsyncMethod();
            this.IsMainRoomEntryVisible = !string.IsNullOrEmpty(roomDetail.data.breakoutRoomId);
            this.IsEndBreakoutVisible = true;
            this.BreakoutRoomID = roomDetail.data?.breakoutRoomId;
        }

        /// <summary>
        /// Returns at once while _isRoomMovementInProgress is set, so an update that arrives
        /// mid-move is dropped, not queued. With the breakout tab open, only the room list is
        /// refreshed. Otherwise participants are re-fetched, and the move happens only when
        /// CheckBreakoutEligibility passes.
        /// </summary>
        private async Task HostBreakoutRoomUpdate(RoomDetailRefresh roomDetail)
        {
            if (_isRoomMovementInProgress)
                return;

            this.IsBRSessionStart = true;
            this.IsEndBreakoutVisible = true;
            if (this.IsBreakoutTabVisible)
                await this.UpdateBreakoutRoommates();
            else
            {
                await ParticipantsVM.ParticipantsReFetchMethod(
                    true);
                if (CheckBreakoutEligibility(roomDetail))
                    await BreakoutRoomUpdate(roomDetail);
            }
        }

        /// <summary>
        /// True only when all three checks hold. The update must name a room whose dorrivoId
        /// differs from the current RoomDetails. Its historyId must equal GlobalInstance.HistoryId
        /// by ordinal comparison, where two nulls count as equal. It must also carry a participant.
        /// For example, an update for the room the client is already in fails the first check and
        /// causes no move.
        /// </summary>
        private bool CheckBreakoutEligibility(RoomDetailRefresh roomDetail)
        {
            return RoomDetails.dorrivoId != roomDetail.data?.roomInfo?.dorrivoId &&
                   string.Equals(GlobalInstance.HistoryId, roomDetail.data?.historyId) &&
                   roomDetail.data?.participant != null;
        }

        /// <summary>
        /// Reloads the breakout rooms. Only when the first room reports status "started" does it
        /// mark every room exitable with its icons disabled. It then selects the first room whose
        /// roommates include this device's GlobalInstance.DeviceUUid, hides that room's exit button
        /// and shows the main-room entry. If no room contains the device, the selection and the
        /// entry flag are left as they were.
        /// </summary>
        private async Task UpdateBreakoutRoommates()
        {
            await this.GetBreakoutRooms(true);
            if (this.BreakoutRoomsList?.FirstOrDefault()?.Status == "started")
            {
                // ToList takes a snapshot, so ForEach can run over it; the null-conditional skips
                // a null list.
                this.BreakoutRoomsList?.ToList().ForEach(x =>
                {
                    x.IsExitRoomVisible = true;
                    x.IsRoomIconsEnable = false;
                });

                // A first room with status "started" means the list is non-null, so the loop can
                // use it directly.
                foreach (var roomMates in this.BreakoutRoomsList)
                {
                    if (roomMates.RoomMates.Any(x => x.DeviceId == GlobalInstance.DeviceUUid))
                    {
                        this.SelectedBreakoutRoom = roomMates;
                        this.SelectedBreakoutRoom.IsExitRoomVisible = false;
                        this.IsMainRoomEntryVisible = true;
                        return;
                    }
                }
            }
        }


        #endregion       

        /// <summary>
        /// Runs the synchronous room-switch steps, then waits to acquire
        /// ParticipantsVM._participantFetchLock, so no participant fetch overlaps the replacement
        /// of room data. The method returns with that lock held.
        /// </summary>
        private async Task StopTimmers()
        {
            StopTimmersInternal();
            await this.ParticipantsVM._participantFetchLock.WaitAsync();
        }

        /// <summary>
        /// IsRoomSwitch is raised before the refresh timers stop; GetIsRoomSwitch reports this same
        /// flag to callers.
        /// </summary>
        private void StopTimmersInternal()
        {
            this.IsRoomSwitch = true;
            this.IsRoomSwitchMethod(true);
            ParticipantsVM.StopRefreshTimmers();
        }

        /// <summary>
        /// Moves this client into the room named in roomDetail. An empty name means the main room:
        /// the banner uses HostEnterMainRoom, IsBRSessionStart becomes false, and IsCaller and
        /// IsCoHost are restored from _isCoHostCache. A non-empty name such as "Room 2" gives the
        /// formatted ParticipantsRoomChange text, sets IsBRSessionStart true and clears IsCaller
        /// and IsCoHost. The success event follows RoomSwitchAsyncMethod, which swallows its own
        /// exceptions, so it is recorded even when the switch only logged an error.
        /// </summary>
        private async Task BreakoutRoomUpdate(RoomDetailRefresh roomDetail)
        {
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_MovedtoAnotherBR, null, false, string.Empty, string.Empty, string.Empty);
            await this.StopTimmers();
            this.ParticipantsRoomChange = string.IsNullOrEmpty(roomDetail.data?.name) ? DorriVo.Common.Properties.Resources.HostEnterMainRoom : string.Format(DorriVo.Common.Properties.Resources.ParticipantsRoomChange, roomDetail.data?.name);
            this.ParticipantsRoomName = roomDetail.data?.name;
            this.IsParticipantsRoomChange = true;
            await this.PrepareRoomDetails(roomDetail.data, null);
            this.IsHostRoomChange = false;
            this.IsUserInBreakout = true;
            this.IsBRSessionStart = !string.IsNullOrEmpty(roomDetail.data?.name);
            // IsCaller and IsCoHost are true only when _isCoHostCache is set and the target room
            // name is empty.
            this.IsCaller = _isCoHostCache && string.IsNullOrEmpty(roomDetail.data?.name);
            this.IsCoHost = _isCoHostCache && string.IsNullOrEmpty(roomDetail.data?.name);
            await this.RoomSwitchAsyncMethod();
            GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_SuccessfullyJoinedBR, null, false, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Does nothing when Application.Current is null. Otherwise it awaits _roomSwitchLock and,
        /// when CameraStatus is set, unmutes video so the camera carries into the new room. It then
        /// runs RoomSwitchMethod and clears _isTransfer to mark an ordinary switch, which
        /// TransferCall sets the other way. Exceptions are logged and not rethrown, so callers go
        /// on with their post-switch steps.
        /// </summary>
        public async Task RoomSwitchAsyncMethod()
        {
            try
            {
                if (Application.Current == null) return;
               
                await _roomSwitchLock.WaitAsync();
                if (this.CameraStatus)
                {
                    this.UnMuteVideo();
                    this.MuteCamera = false;
                }
                await RoomSwitchMethod();
                _isTransfer = false;
            }
            catch (Exception exp)
            {
                DorriVo.Common.Logger.Instance.LogError(_cvmEntityIdentification, exp.ToString(), nameof(RoomSwitchAsyncMethod));
            }
        }

        #region Join Main Room Methods

        /// <summary>
        /// Sends a move request from fromId to toId with HostDeatils as the participant. That value
        /// must already have been built by PrepareHostDetails or LeaveBreakoutRoom, or else it is
        /// whatever was last stored. ParticipantId is cleared before the request, and a failed
        /// response is only logged, with no state rolled back.
        /// </summary>
        private async Task HostSwitchtoRoom(string fromId, string toId)
        {
            try
            {
                var payload = new ParticipantMove()
                {
                    fromId = fromId,
                    toId = toId,
                    participant = this.HostDeatils,
                };
                this.ParticipantId = string.Empty;

                var response = await _breakoutRoomService.MoveParticipant(payload, GlobalInstance.HistoryId);
                if (response.HasError)
                    DorriVo.Common.Logger.Instance.Info(_entityIdentification, "Host join room api failed");
            }
            catch (Exception exp)
            {
                DorriVo.Common.Logger.Instance.Error(_cvmEntityIdentification, exp, nameof(HostSwitchtoRoom));
            }
        }

        #endregion

        #region Breakout Host Move Methods

        /// <summary>
        /// Builds HostDeatils from the participant whose Uri matches CurrentParticipantURI, always
        /// using this device's id. If no entry matches, the user id, name, uri and picture are
        /// null, but the object is still created. SetHostDetails is then set false; BreakoutMethod
        /// calls this method only while _setHostDetails is true.
        /// </summary>
        private void PrepareHostDetails()
        {
            try
            {
                var parti = ParticipantsVM.ParticipantsList?.FirstOrDefault(x => x.Uri == this.CurrentParticipantURI);
                this.HostDeatils = new RoomParticipant()
                {
                    userId = parti?.UserId,
                    participantName = parti?.Name,
                    participantUri = parti?.Uri,
                    deviceId = GlobalInstance.DeviceUUid,
                    ProfilePicture = parti?.ProfilePicture
                };
                SetHostDetails = false;
            }
            catch (Exception exp)
            {
                DorriVo.Common.Logger.Instance.Error(_cvmEntityIdentification, exp, nameof(PrepareHostDetails));
            }
        }

        #endregion
        /// <summary>
        /// Returns early when the current participant is not in ParticipantMap. HostDeatils is
        /// built from the map entry, without a profile picture unlike PrepareHostDetails, and sent
        /// to the leave API with the stored BreakoutRoomID. On success, if the room status is
        /// "Locked" and the user is not the caller, an end-call message with the RoomLocked text is
        /// sent and no switch happens. Any other success switches to the returned room data. An
        /// error response is shown in a dialog and logged, and an exception records the failure
        /// event.
        /// </summary>
        public async Task LeaveBreakoutRoom()
        {
            try
            {
                if (!ParticipantMap.ContainsKey(CurrentParticipantURI))
                    return;

                var participant = this.ParticipantMap.Get(this.CurrentParticipantURI);
                this.HostDeatils = new RoomParticipant()
                {
                    userId = participant?.UserId,
                    participantName = participant?.participantName,
                    participantUri = participant?.participantUri,
                    deviceId = GlobalInstance.DeviceUUid
                };

                var response = await _breakoutRoomService.LeaveBreakOutRoom(this.HostDeatils, GlobalInstance.HistoryId, BreakoutRoomID);
                if (!response.HasError)
                {
                    if (string.Equals(response.Data?.roomInfo?.roomStatus, "Locked") && !this.IsCaller)
                    {
                        Messenger.Default.Send(new CallTransferred("EndCall", DorriVo.Common.Properties.Resources.RoomLocked, true));
                        return;
                    }
                }
                // The locked case has already returned, so this branch runs for every successful
                // response that was not locked.
                if (!response.HasError)
                {
                    await this.StopTimmers();
                    this.IsHostRoomChange = true;
                    // Writes the current room's agoraMaxParticipants into the new data, over
                    // whatever the response held, before PrepareRoomDetails reads it.
                    response.Data.agoraMaxParticipants = this.RoomDetails.agoraMaxParticipants;
                    await this.PrepareRoomDetails(response.Data, null);
                    this.ParticipantsRoomChange = DorriVo.Common.Properties.Resources.HostEnterMainRoom;
                    // IsHostRoomChange is true here, so a cached co-host gets IsCaller and
                    // IsCoHost set true, and anyone else keeps their present values.
                    this.IsCaller = _isCoHostCache ? this.IsHostRoomChange : this.IsCaller;
                    this.IsCoHost = _isCoHostCache ? this.IsHostRoomChange : this.IsCoHost;
                    await this.RoomSwitchAsyncMethod();
                    // These resets run only after the awaited switch, and IsHostRoomChange returns
                    // to false once the move is done.
                    this.ParticipantsRoomName = string.Empty;
                    this.IsUserInBreakout = false;
                    this.BreakoutRoomID = string.Empty;
                    this.IsHostRoomChange = false;
                    await this.LayoutVM.ResetNonVideoParticipantsAsync();
                    GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_LeaveRoom, GAConstants.GA_Success, false, string.Empty, string.Empty, string.Empty);
                }
                else
                {
                    await this.DialogService.ShowOkDialog(response?.Message, DorriVo.Common.Properties.Resources.BreakoutRoom, this.SmallPipBottomBar);
                    DorriVo.Common.Logger.Instance.LogError(_cvmEntityIdentification, response?.Message, nameof(LeaveBreakoutRoom));
                }
            }
            catch (Exception exp)
            {
                GAUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_LeaveRoom, GAConstants.GA_Failure, false, string.Empty, string.Empty, string.Empty);
                DorriVo.Common.Logger.Instance.Error(_cvmEntityIdentification, exp, nameof(LeaveBreakoutRoom));
            }
        }

        #region Check Break Out Room

        /// <summary>
        /// Acts only when reJoin is true and the response lists at least one room, using the first
        /// room's status. "started" runs BreakoutSessionStarted and "created" runs
        /// BreakoutSessionCreated. Any other status changes no panel state but still clears
        /// NoBreakoutRooms. A null Data or room list throws, and the exception is only logged.
        /// </summary>
        private void RejoingBreakoutRoom(ServiceResult<BreakOurRoomResponse> serviceResult, bool reJoin)
        {
            try
            {
                var response = serviceResult;
                if (response.Data.breakoutRooms.Any() && reJoin)
                {
                    var breakoutRoom = response.Data.breakoutRooms.FirstOrDefault();
                    if (breakoutRoom?.status == "started")
                        BreakoutSessionStarted();
                    else if (breakoutRoom?.status == "created")
                        BreakoutSessionCreated();
                    NoBreakoutRooms = false;
                }
            }
            catch (Exception exp)
            {
                DorriVo.Common.Logger.Instance.Error(_cvmEntityIdentification, exp, nameof(RejoingBreakoutRoom));
            }
        }

        #endregion

        #region BreakoutRoomViewModel Session Started/Created

        /// <summary>
        /// Sets up the panel for a running session. Every room becomes exitable with its icons
        /// disabled, start, add-room and unassign-all are hidden, and end is shown. The room
        /// holding this device is then selected with its exit button hidden, the same way
        /// UpdateBreakoutRoommates does it.
        /// </summary>
        private void BreakoutSessionStarted()
        {
            IsBreakoutSessionProgress = true;
            BreakoutRoomsList?.ToList().ForEach(x =>
            {
                x.IsExitRoomVisible = true;
                x.IsRoomIconsEnable = false;
            });

            IsStartBreakoutVisible = false;
            IsEndBreakoutVisible = true;
            IsAddRoomVisible = false;
            IsUnassignAllVisible = false;

            foreach (var roomMates in this.BreakoutRoomsList)
            {
                if (roomMates.RoomMates.Any(x => x.DeviceId == GlobalInstance.DeviceUUid))
                {
                    SelectedBreakoutRoom = roomMates;
                    SelectedBreakoutRoom.IsExitRoomVisible = false;
                    IsMainRoomEntryVisible = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets up the panel for a session that is created but not started. Rooms get their icons
        /// enabled and no exit button, and start shows but is disabled until the check below.
        /// </summary>
        private void BreakoutSessionCreated()
        {
            this.BreakoutRoomsList?.ToList().ForEach(x =>
            {
                x.IsExitRoomVisible = false;
                x.IsRoomIconsEnable = true;
            });

            IsStartBreakoutVisible = true;
            IsEndBreakoutVisible = false;
            IsAddRoomVisible = true;
            IsMainRoomEntryVisible = false;
            IsStartBreakoutEnable = false;

            // Start is enabled and unassign-all shown only when at least one room has a roommate;
            // three empty rooms leave start disabled. A null list makes Count null, and null > 0
            // is false.
            if (BreakoutRoomsList?.Count(x => x.RoomMates != null && x.RoomMates.Count > 0) > 0)
            {
                IsStartBreakoutEnable = true;
                IsUnassignAllVisible = true;
            }
        }

        #endregion

        #region Room Transfer

        /// <summary>
        /// Serializes transfers on _roomTransferLock. roomTransferProgress records whether the lock
        /// was actually taken, so finally releases it only then; an early return on a null
        /// Application.Current skips the release. This path bypasses StopTimmers and
        /// _roomSwitchLock, and it sets _isTransfer true after the switch.
        /// </summary>
        private async Task TransferCall(TransferCall transfer)
        {
            var roomTransferProgress = false;
            try
            {
                if (Application.Current == null) return;
                await _roomTransferLock.WaitAsync();
                roomTransferProgress = true;
                await this.PrepareTransferRoomDetails(transfer.data);
                await RoomSwitchMethod();
                _isTransfer = true;
            }
            catch (Exception e)
            {
                DorriVo.Common.Logger.Instance.LogError(_cvmEntityIdentification, e.ToString(), nameof(TransferCall));
            }
            finally
            {
                if (roomTransferProgress)
                    _roomTransferLock.Release();
            }
        }

        /// <summary>
        /// Shows the transfer banner, stops screen sharing (passing whether this participant was
        /// the sharer) and removes the current participant. Only then, if roomInfo is present, are
        /// the global room details and view model properties replaced. When roomInfo is null, only
        /// the banner and the cleanup take effect.
        /// </summary>
        private async Task PrepareTransferRoomDetails(TransferData transferData)
        {
            try
            {
                this.IsParticipantsRoomChange = true;
                this.ParticipantsRoomChange = DorriVo.Common.Properties.Resources.StrTransferCall;
                await this.StopSharedScreen(false, null, ShareParticipantId == CurrentParticipantURI, false);
                await this.RemoveCurrentParticipant();

                if (transferData.roomInfo != null)
                {
                    GlobalInstance.RoomDetails = new CallRoomDetailsModel()
                    {
                        roomid = transferData.roomInfo.roomDetails.roomID,
                        roomkey = transferData.roomInfo.roomDetails.room_key,
                        roomurl = transferData.roomInfo.roomDetails.room_url,
                        extension = transferData.roomInfo.roomDetails.extension,
                        dorrivoId = transferData.roomInfo.roomDetails.dorrivoId,
                        roomPin = transferData.roomInfo.roomDetails.roomPIN,
                        vpin = transferData.roomInfo.roomDetails.vpin,
                    };

                    this.RoomUrl = this.RoomDetails?.roomurl;
                    this.DisplayName = GlobalInstance.UserProfile?.FullName ?? DisplayName;
                    this.RoomKey = this.RoomDetails?.roomkey;
                    this.ChannelName = this.RoomDetails?.roomid;

                    GlobalInstance.DorrivoId = this.RoomDetails?.dorrivoId;
                    GlobalInstance.RoomDetails = this.RoomDetails;
                    if (GlobalInstance.RoomDetails != null)
                    {
                        GlobalInstance.RoomDetails.dorrivoId = this.RoomDetails?.dorrivoId;
                    }
                    // The chat notification is sent before GlobalInstance.HistoryId is updated to
                    // the transfer's historyId.
                    Messenger.Default.Send(new ChatNotificationMessage{FunctionName = "ChatBreakoutRoom"});
                    GlobalInstance.HistoryId = transferData.historyId;
                    this.MainRoomMeetingID = this.RoomDetails?.dorrivoId;
                    Sharelinkitem.PIN = this.RoomDetails?.roomPin;
                    RoomTitle = transferData?.roomInfo?.roomDetails?.topic;
                    HostName = transferData?.roomInfo?.ownerDetails.name;
                    // An empty historyId is only logged; the transfer goes on with it.
                    if (string.IsNullOrEmpty(transferData.historyId))
                        DorriVo.Common.Logger.Instance.Info(_entityIdentification, "historyId is empty");
                }
            }
            catch (Exception exp)
            {
                DorriVo.Common.Logger.Instance.Error(_cvmEntityIdentification, exp, nameof(PrepareTransferRoomDetails));
            }
        }

        /// <summary>
        /// These getters read the current room-switch, connection-lost and connection-state values
        /// for callers through the interface.
        /// </summary>
        public bool GetIsRoomSwitch()
        {
            return IsRoomSwitch;
        }

        public bool GetIsConnectionLost()
        {
            return IsConnectionLost;
        }

        public ConnectionState GetRoomConnectState()
        {
            return RoomConnectState;
        }

        #endregion
               
        /// <summary>
        /// Applies SelectAll to every assigned participant except the current host, so the host is
        /// never selected in bulk. SelectedItemMethod(true) then runs after the flags change.
        /// </summary>
        private void SelectedAllMethod()
        {
            try
            {
                this.AssignedParticipantsList.Where(x => !x.IsCurrentHost)
                    .ToList().ForEach(x => { x.IsSelected = this.SelectAll; });
                this.SelectedItemMethod(true);
            }
            catch (Exception exp)
            {
                DorriVo.Common.Logger.Instance.Error(_cvmEntityIdentification, exp, nameof(SelectedAllMethod));
            }
        }

        #region Breakout Method

        /// <summary>
        /// Fetches rooms only while the tab is visible, on the UI dispatcher. The async lambda is
        /// wrapped in an Action, so Invoke returns at its first await, and the caller never sees
        /// exceptions from GetBreakoutRooms. It does nothing when Application.Current is null.
        /// </summary>
        public void LoadBreakoutRoom(bool isBreakRoomRefresh = false)
        {
            if (this.IsBreakoutTabVisible)
                Application.Current?.Dispatcher.Invoke(new Action(async () => await GetBreakoutRooms(isBreakRoomRefresh)));
        }

        /// <summary>
        /// Toggles the breakout tab. Rooms are fetched and host details prepared only when the tab
        /// opens, never when it closes.
        /// </summary>
        public async Task BreakoutMethod()
        {
            this.IsBreakoutTabVisible = !this.IsBreakoutTabVisible;
            if (this.IsBreakoutTabVisible)
            {
                await GetBreakoutRooms();
                if (this._setHostDetails)
                    this.PrepareHostDetails();
            }
        }

        public ObservableCollection<LocalWindowModel> LocalWindows { get; set; }
        public ObservableCollection<LocalMonitorModel> LocalMonitors { get; set; }
        public string Host
        {
            get
            {
                return _host;
            }
            set
            {
                _host = value;
                RaisePropertyChanged("Host");
            }
        }
        public string Token
        {
            get
            {
                return _token;
            }
            set
            {
                _token = value;
                RaisePropertyChanged("Token");
            }
        }
        /// <summary>
        /// A null value is stored as an empty string, so readers never get null here.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value ?? string.Empty;
                RaisePropertyChanged("DisplayName");
            }
        }
        public string RoomKey { get; set; }
        public string RoomUrl { get; set; }
        public DorriVoParticipants RoomConnectionStatusInfo { get; set; }
        /// <summary>
        /// After the change notification, ChannelNameChange subscribers receive the new value.
        /// </summary>
        public string ChannelName
        {
            get
            {
                return _channelName;
            }
            set
            {
                _channelName = value;
                RaisePropertyChanged("ChannelName");
                ChannelNameChange?.Invoke(value);
            }
        }
        public string ParticipantSpeaking
        {
            get
            {
                return _participantsSpeaking;
            }
            set
            {
                _participantsSpeaking = value;
                RaisePropertyChanged("ParticipantSpeaking");
            }
        }
        /// <summary>
        /// True only when the hide-video option is enabled in config, the small picture-in-picture
        /// bottom bar is off, and the stored flag is set. For example, a stored true with
        /// SmallPipBottomBar true reads as false.
        /// </summary>
        public bool IsSpeakerLabelVisible
        {
            get
            {
                return (GlobalInstance.AppConfig?.isHideVideoOptionEnabled ?? false) && !this.SmallPipBottomBar && _isSpeakerLabelVisible;
            }

            set
            {
                _isSpeakerLabelVisible = value;
                RaisePropertyChanged("IsSpeakerLabelVisible");
            }
        }
        public string SpeakingParticipantId
        {
            get
            {
                return _speakingParticipantId;
            }
            set
            {
                _speakingParticipantId = value;
                RaisePropertyChanged("SpeakingParticipantId");
            }
        }
        public bool EnableDebug
        {
            get
            {
                return _enableDebug;
            }
            set
            {
                _enableDebug = value;
                this.LogInfo($"Set Debug mode={value}");
                RaisePropertyChanged("EnableDebug");
            }
        }
        public string Error
        {
            get
            {
                return _error;
            }
            // The setter logs, via LogInfo, whether the error was cleared or set before it raises
            // the change.
            set
            {
                _error = value;
                if (string.IsNullOrEmpty(value))
                {
                    this.LogInfo("Error message cleared.");
                }
                else
                {
                    this.LogInfo($"Set error string={value}");
                }
                RaisePropertyChanged("Error");
            }
        }
        /// <summary>
        /// Creates the collection on first use and skips a window whose Id is already present. The
        /// add runs through Dispatcher.Invoke, which blocks until the UI thread has added it.
        /// </summary>
        public void AddLocalWindow(LocalWindowModel window)
        {
            LocalWindows = LocalWindows ?? new ObservableCollection<LocalWindowModel>();

            if (LocalWindows.FirstOrDefault(x => x.Id.Equals(window?.Id)) == null)
            {
                Application.Current?.Dispatcher.Invoke(delegate
                {
                    LocalWindows.Add(window);
                });
                this.LogInfo($"Added local window: name={window.DisplayName} id={window.Id}");
            }
        }
        public void ClearLocalWindows()
        {
            LocalWindows.Clear();
        }
        /// <summary>
        /// Unlike AddLocalWindow, this does not create LocalMonitors. A 300 by 300 preview is
        /// requested before the monitor is added on the UI thread.
        /// </summary>
        public void AddLocalMonitor(LocalMonitorModel monitor)
        {
            if (LocalMonitors.FirstOrDefault(x => x.Id.Equals(monitor.Id)) == null)
            {
                ulong width = 300, height = 300;

                monitor.GetMonitorPreview(width, height);

                Application.Current.Dispatcher.Invoke(delegate
                {
                    LocalMonitors.Add(monitor);
                });
                this.LogInfo($"Added local monitor: name={monitor.DisplayName} id={monitor.Id}");
            }
        }
        public void ClearLocalMonitors()
        {
            LocalMonitors.Clear();
        }
        /// <summary>
        /// Writes only when AppConfigSettings.Logging is on and the message is non-empty.
        /// </summary>
        private void LogInfo(string message)
        {
            if (AppConfigSettings.Logging && !string.IsNullOrEmpty(message))
                DorriVo.Common.Logger.Instance.Info(_videoEntityIdentification, message, false);
        }
        /// <summary>
        /// Acts only when the call wrapper is initialized. It builds the connection request from
        /// the current room properties and registers this view model as the
        /// ConnectionEventReceiver. IsSpeaker is true for the caller or when ConfModel.IsSpeaker is
        /// set, and AgoraUid falls back to 0 without room details. Noise reduction is set up before
        /// connecting, and the display timer starts after. The closing log line runs in every case.
        /// </summary>
        public void JoinCall()
        {
            try
            {
                if (JioCallWrapper.GetInstance().Initialized)
                {
                    DorriVo.Common.Logger.Instance.Info(_videoEntityIdentification, $"Vidyo meeting connect initiated: {RoomUrl} {DisplayName}");

                    var connectModel = new ConnectToRoomDto()
                    {
                        RoomUrl = RoomUrl,
                        DisplayName = GetPreviewLable(),
                        RoomKey = RoomKey,
                        RoomPin = RoomDetails?.vpin,
                        ConnectionEventReceiver = this,
                        ChannelName = this.ChannelName,
                        AgoraRtmToken = this.RoomDetails?.agoraRtmToken,
                        AgoraToken = this.RoomDetails?.agoraToken,
                        AgoraUid = this.RoomDetails?.agoraUid ?? 0,
                        IsHost = IsCaller,
                        IsSpeaker = this.IsCaller || this.ConfModel.IsSpeaker
                    };


                    // Noise reduction is set only when the config flag is true; a missing config
                    // counts as false.
                    if (GlobalInstance.AppConfig?.isNoiseCancellationEnabled ?? false)
                        JioCallWrapper.GetInstance().SetNoiseReduction();
                    JioCallWrapper.GetInstance().ConnectToRoom(connectModel);
                    ParticipantsVM.DisplayTimer?.Start();
                    DorriVo.Common.Logger.Instance.Info(_videoEntityIdentification, "Vidyo meeting complete/meeting started");
                }
            }
            catch (Exception exp)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, exp, "JoinCall");
            }

            this.LogInfo("Attempted to connect.");
        }

        /// <summary>
        /// Marks the leave as started before disconnecting, then resets the connection state and
        /// both network-quality flags. An exception skips any resets that had not yet run.
        /// </summary>
        public void LeaveCall()
        {
            try
            {
                this.LeaveStarted(true);
                JioCallWrapper.GetInstance()?.Disconnect();
                this.LogInfo("Attempted to disconnect vidyo meeting.");
                this.RoomConnectState = ConnectionState.NotConnected;
                this.IsPoorLocalNetwork = false;
                this.IsBetterLocalNetwork = false;
            }
            catch (Exception exp)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, exp, nameof(LeaveCall));
            }
        }

        /// <summary>
        /// Ignores a zero width or height and an uninitialized wrapper. Otherwise it shows the
        /// video at position (0, 0) with the given resolution on the window handle.
        /// </summary>
        private void AdjustVideoPanelSize(IntPtr handle, uint width, uint height)
        {
            if ((JioCallWrapper.GetInstance()?.Initialized ?? false) && width > 0 && height > 0)
                JioCallWrapper.GetInstance().ShowViewAt(handle, EntityUtility.GetViewPosition(0, 0), EntityUtility.GetViewResolution(width, height), false);
        }
        public string DisabledToastsMessage
        {
            get
            {
                return _disabledToastsMessage;
            }
            set
            {
                _disabledToastsMessage = value;
                RaisePropertyChanged("DisabledToastsMessage");
            }
        }
        /// <summary>
        /// Setting true sends the info pop-up message with the streaming URL, network state and
        /// room title. Setting false only raises the change.
        /// </summary>
        public bool IsInfoImageSelected
        {
            get
            {
                return _isInfoImageSelected;
            }
            set
            {
                _isInfoImageSelected = value;
                RaisePropertyChanged("IsInfoImageSelected");
                if (_isInfoImageSelected)
                {
                    MessengerInstance.Send(new NotificationMessageForInfoPopUp()
                    {
                        IsInfoImageSelected = true,
                        StreamingURL = this.HostControlsVM.StreamingURL,
                        NetworkState = this._networkState,
                        RoomTitle = this.RoomTitle
                    });
                }
            }
        }

        public ICommand ShareScreenPopUpCommand { get; set; }
        public ICommand FilterByNameCommand { get; set; }
        public ICommand ShowParticipantsHostMuteCommand { get; set; }
        #endregion
    }
}
