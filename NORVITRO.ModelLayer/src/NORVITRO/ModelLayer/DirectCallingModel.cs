/*
 * Starts outgoing direct calls and in-call invites. A CallDataModel is built from the selected
 * contacts, the selected VC rooms or a user group, then sent through the calling service. After
 * that, either a ringing timer starts (when a call is already on) or a ConferenceModel message
 * opens the call. Most state is shared through GlobalInstance: the selections, room details,
 * history id and CallIsOn. Two fields are also carried between steps: the caller's participant URI
 * and the video flag. InitilizeTimer must run before the notification list is built, because new
 * and updated entries read CallingTimer.Tag; StartCall keeps that order.
 */
using GalaSoft.MvvmLight.Messaging;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Conference;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Structs;
using DorriVo.Entities.Ui;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace NORVITRO.ModelLayer
{
    public class DirectCallingModel : BaseModel, IDirectCallingModel
    {
        #region Private fields

        private readonly NORVITRO.Services.Interfaces.IConferenceService _conferenceService;
        /// <summary>
        /// Identifies this model as the source in every log entry it writes.
        /// </summary>
        private readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(DirectCallingModel) };
        private readonly NORVITRO.Services.Interfaces.ICallingService _callingService;
        private readonly NORVITRO.Services.Interfaces.IServiceUtility _serviceUtility;
        /// <summary>
        /// Set from the inverted audio flag in StartConferenceMethod and the inverted IsVideo flag
        /// in InitiateCall. It is read only when SendStartCallGroupMessage builds its
        /// DirectCallDataModel.
        /// </summary>
        private bool _isVideoOn;

        #endregion
        /// <summary>
        /// Set first from the meeting details, then replaced by the room's agoraUid for a new call.
        /// It is stamped onto conference users only when they are added as the caller's list.
        /// </summary>
        private string _currentParticipantURI;
        #region Constructor

        public DirectCallingModel(
            NORVITRO.Services.Interfaces.IConferenceService conferenceService, 
            NORVITRO.Services.Interfaces.IServiceUtility commonUtilitiesService,
            NORVITRO.Services.Interfaces.ICallingService callingService, NORVITRO.Services.Interfaces.IServiceUtility serviceUtility)
        {
            this._conferenceService = conferenceService;
            this._callingService = callingService;
            this._serviceUtility = serviceUtility;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Created by InitilizeTimer and set to null by DisconnectTimer. Its Tag marks every
        /// conference user added or refreshed while it exists.
        /// </summary>
        public System.Windows.Forms.Timer CallingTimer { get; private set; }

        /// <summary>
        /// Accumulates across DirectCalling calls, because each call passes the current list back
        /// into PrepareNotificationList; Reset clears it.
        /// </summary>
        public List<ConferenceUserDto> ConferenceUsers { get; private set; }

        #endregion

        #region Public Methods
        /// <summary>
        /// Returns false when the media engine is web-only, when no call data could be built, or
        /// when any step throws. In the throw case a failure event is tracked instead of the
        /// success event. It returns true once StartCall has completed.
        /// </summary>
        public async Task<bool> StartConferenceMethod(IDialogService dialogService,
            bool audio = false, string sourcePage = "Contacts", string groupName = null, bool isOnAddTransferScreen = false, MeetingDetails meetingDetails = null,
            bool isCallFromAgoraMeeting = false)
        {
            try
            {
                Logger.Instance.Info(_entityIdentification, "Direct call flow started", isLogInRelease: true);


                // The check has already messaged the UI to offer the web option, so the desktop
                // flow stops here.
                if (this.PexipMediaEngineCheck(isCallFromAgoraMeeting)) return false;

                //if the user is in incoming call screen then we need to stop that window and disconnect that call 
                await CheckIsIncomingCallAsync();

                CallDataModel callData = null;
                // Assigned before PrepareCallData, which overwrites it with the room's agoraUid
                // when no call is on.
                _currentParticipantURI = meetingDetails?.participantURI;

                // Both selection lists are enumerated later without null checks, so they are
                // created empty here when missing.
                if (GlobalInstance.UserNodeListSelected == null)
                    GlobalInstance.UserNodeListSelected = new List<UserNodeDto>();

                if (GlobalInstance.VCListSelected == null)
                    GlobalInstance.VCListSelected = new List<VcRoomNodesDto>();
                
                callData = await PrepareCallData(dialogService, sourcePage, groupName, meetingDetails, callData);
                // Null when nothing is selected, or when the built data has no users, VCs or
                // manual IPs.
                if (callData == null)
                    return false;
                // The call counts as one-to-one purely because no meeting details were passed,
                // whatever the number of selected people.
                callData.isOneToOneCall = meetingDetails == null;
                // Set before StartCall so that an in-call invite broadcasts the right video state.
                _isVideoOn = !audio;

                _serviceUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_InviteInsideCall, GAConstants.GA_Success);
                // CallIsOn picks the branch inside StartCall: an invite into the running call with
                // a ringing timer, or a new call opened through InitiateCall.
                await StartCall(dialogService, GlobalInstance.CallIsOn, callData, audio);
                // Selections are cleared only on success; after an exception they remain for a
                // retry.
                BaseGlobalVariables.ResetSelections();

                return true;
            }
            catch (Exception ex)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_InviteInsideCall, GAConstants.GA_Failure);
                Logger.Instance.Error(this._entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_InviteInsideCall, ex);
                CommonUtility.TrackError(ex);
            }

            return false;
        }

        /// <summary>
        /// Each call replaces CallingTimer with a new 45-second timer (45000 ms) that carries a
        /// fresh random tag. The timer is not started here.
        /// </summary>
        public void InitilizeTimer()
        {
            CallingTimer = new System.Windows.Forms.Timer();
            CallingTimer.Tag = ServiceUtility.GenerateRandomNo(5);
            CallingTimer.Interval = 45000;
            CallingTimer.Tick += NotificationTimer_Tick;
        }

        /// <summary>
        /// Does nothing when no timer exists. Otherwise it stops the timer and detaches the handler
        /// so no further refresh messages are sent.
        /// </summary>
        public void DisconnectTimer()
        {
            if (CallingTimer != null)
            {
                CallingTimer.Stop();
                CallingTimer.Tick -= NotificationTimer_Tick;
                CallingTimer = null;
            }
        }

        /// <summary>
        /// Turns the calling parameters into a ConferenceModel and broadcasts it to the subscribers
        /// that open the call. On the StartConferenceMethod path IsVideo carries the audio flag, so
        /// an audio call (audio = true) gives MuteCamera = true and _isVideoOn = false.
        /// </summary>
        public void InitiateCall(CallingParam callingParam)
        {
            ConferenceModel videoCallModels = new ConferenceModel
            {
                callData = callingParam.CallData,
                IsCaller = callingParam.IsCaller,
                HostName = callingParam.HostName ?? GlobalInstance.UserProfile?.FullName,
                SourcePage = callingParam.SourcePage,
            };
            // Marks the call as direct here; StartCall clears the same flag before sending the
            // request.
            GlobalInstance.DirectCall = true;
            DorriVoConstant.DisplayName = GlobalInstance.UserProfile?.FullName;
            BaseGlobalVariables.Instance.DorrivoId = GlobalInstance.UserProfile?.dorrivoId;
            videoCallModels.MuteCamera = callingParam.IsVideo;
            _isVideoOn = !callingParam.IsVideo;
            videoCallModels.MuteMicrophone = callingParam.IsAudio;
            videoCallModels.roomConnectionStatusInfo = callingParam.roomConnectionStatusInfo;
            this._serviceUtility.TrackGAScreenView(GAConstants.GA_InsideCall);
            this.MessengerInstance.Send(videoCallModels);
        }

        // Preparing calldata in json for VCRoom
        public CallDataModel PrepareSocketMessage(UserGroupDto groupModel = null, bool isGroup = false, string sourcePage = null, string groupName = null)
        {
            // Builds the call payload for the VC room. The caller's profile and the current room
            // details are copied in, and the members are added through AddMembersToCallData. If no
            // recipient ends up in it, null is returned. If a step throws, the error is logged and
            // the partly filled model is returned instead of null.
            CallDataModel callData = null;
            try
            {
                // The list is created on first use, so the AddRange further down always has a
                // target.
                DorriVoConstant.UserActiveNamelst = DorriVoConstant.UserActiveNamelst ?? new List<string>();

                callData = new CallDataModel();
                callData.users = new List<CallUser>();

                UserProfileResponseNodeModel profile = GlobalInstance.UserProfile;
                // Starts with the caller's own name; the group owner, users and VCs are appended
                // after it. The names are appended to UserActiveNamelst rather than replacing it,
                // so repeated calls keep adding entries.
                IList<string> memberNames = new List<string>() { profile?.FullName ?? string.Empty };

                CallRoomDetailsModel room = GlobalInstance.RoomDetails;

                // Runs before the tenant fields are read, because it may fill a missing profile
                // tenant id from the first selected contact or VC.
                AddMembersToCallData(groupModel, isGroup, callData, profile, memberNames);

                callData.callurl = room?.roomurl;
                // A value of "0" stands for a call without a group.
                callData.group_id = groupModel != null ? groupModel.Id : "0";
                callData.is_disconnect = "false";
                callData.owner = profile?.FullName;
                callData.owner_name = profile?.FullName;
                callData.owner_id = profile?._id;
                callData.owner_phoneNo = profile?.phoneNo;
                callData.owner_emailId = profile?.email;
                callData.room = room?.roomkey;
                callData.room_id = Convert.ToString(room?.roomid);
                callData.title = GetTitle(sourcePage, groupName, isGroup, profile, groupModel);
                callData.tenantId = profile?.tenantId;
                callData.owner_tenantId = profile?.tenantId;
                GlobalInstance.OwnerTeanantId = profile?.tenantId;

                DorriVoConstant.UserActiveNamelst.AddRange(memberNames.ToList());

                callData.token = DorriVoConstant.Accesstoken;
                callData.@extension = Convert.ToString(room?.@extension);
                callData.gateway_ip = room?.gatewayip;

                // Only a known history id is copied in, so an empty global value does not blank
                // the field.
                if (!string.IsNullOrEmpty(GlobalInstance.HistoryId))
                    callData.historyId = GlobalInstance.HistoryId;

                var messageData = new PostRoomDetailsModel();
                messageData.@event = "call";
                messageData.data = callData;

                // The wrapped "call" event is stored globally even when GetValue then returns null
                // for lack of recipients.
                GlobalInstance.CallerRoomDetails = messageData;

                return GetValue(callData);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(this._entityIdentification, GAConstants.GA_GroupVideoCall, GAConstants.GA_VideoCall, ex);
            }


            return callData;
        }

        /// <summary>
        /// Without a group the ids come from the selected contacts. With a group they come from the
        /// group's members, and a missing group model gives null.
        /// </summary>
        private IList<string> GetUserIds(UserGroupDto groupModel, bool isGroup)
        {
            if (!isGroup)
                return GlobalInstance.UserNodeListSelected.Select(x => x.Id).ToList();

            if (groupModel == null)
                return null;

            return groupModel.Members.Select(x => x.UserId).ToList();
        }

        /// <summary>
        /// Returns null only when users, VCs and manual IPs are all null or empty. For example, a
        /// single manual IP and nothing else still returns the model.
        /// </summary>
        private CallDataModel GetValue(CallDataModel callData)
        {
            if ((callData.users == null || !callData.users.Any()) && (callData.vcs == null || !callData.vcs.Any()))
                if (callData.manualIps == null || !callData.manualIps.Any())
                    return null;

            return callData;
        }

        /// <summary>
        /// A group name from Recents wins first. Otherwise a non-group call gets the resource title
        /// formatted with the caller's name, and a group call gets the group title.
        /// </summary>
        private string GetTitle(string sourcePage, string groupName, bool isGroup, UserProfileResponseNodeModel profile, UserGroupDto groupModel)
        {
            if (sourcePage == "Recents" && !string.IsNullOrEmpty(groupName))
                return groupName;

            if (!isGroup)
                return string.Format(Resources.DorriVoMeetingTitle, profile.FullName);

            return groupModel.Title;
        }

        /// <summary>
        /// Returns false without a signed-in profile, or when the count has reached the limit. For
        /// example, with a limit of 10 a count of 10 fails, and the limit is passed as the
        /// message's first format argument.
        /// </summary>
        public bool MaxParticipantsCheck(IDialogService dialogService, int selectedCount, bool messageRequired = true, string message = null)
        {
            if (GlobalInstance.UserProfile == null)
                return false;

            if (selectedCount >= GlobalInstance.MaxParticipants)
            {
                if (messageRequired)
                    dialogService.ShowOkDialog(string.Format(message, GlobalInstance.MaxParticipants), Resources.strCreateGroup);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null for null call data. Otherwise the lists are normalised and the room's pin,
        /// vpin, dorrivoId and legacyConnect are copied in, together with the global history and
        /// meeting ids, before the calling service is called. On an exception it returns a new
        /// response with only startTime set to now.
        /// </summary>
        public async Task<DirectCallResponseModel> DirectCalling(IDialogService dialogService, CallDataModel callData, bool isCallOn)
        {
            try
            {
                if (callData == null)
                    return null;

                callData.users = callData.users ?? new List<CallUser>();
                callData.vcs = callData.vcs ?? new List<CallVc>();
                if (callData.users.Any())
                {
                    // Reads CallingTimer.Tag for each user, so the timer must already exist, as
                    // StartCall ensures.
                    this.ConferenceUsers = PrepareNotificationList(callData.users, this.ConferenceUsers, true);

                    // Only invites into a running call broadcast the call data to the rest of the
                    // app.
                    if (isCallOn)
                        SendStartCallGroupMessage(callData);
                }

                callData.room_pin = GlobalInstance.RoomDetails?.roomPin;
                callData.vpin = GlobalInstance.RoomDetails?.vpin;
                callData.historyId = GlobalInstance.HistoryId;
                callData.meetingId = GlobalInstance.MeetingId;
                callData.dorrivoId = GlobalInstance.RoomDetails?.dorrivoId;
                GlobalInstance.DorrivoId = GlobalInstance.RoomDetails?.dorrivoId;
                callData.legacyConnect = GlobalInstance.RoomDetails?.legacyConnect;
                DirectCallResponseModel directCallResponse = await _callingService.DirectCall(callData, isCallOn);
                // Overwritten even when the response is null, which clears the global history id.
                GlobalInstance.HistoryId = directCallResponse?.historyId;

                if (string.IsNullOrEmpty(directCallResponse?.historyId))
                    Logger.Instance.Info(_entityIdentification, "historyId is empty", isLogInRelease: true);
                
                return directCallResponse;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(this._entityIdentification, GAConstants.GA_InsideCall, "CallJoined", ex);
            }

            return new DirectCallResponseModel() { startTime = DateTime.Now };
        }

        /// <summary>
        /// Matches each call user to an existing entry by UserId. Matches are refreshed and others
        /// are appended; a duplicate userId in the input is added once and then refreshed. The same
        /// list instance is returned, or a new one when none was given.
        /// </summary>
        public List<ConferenceUserDto> PrepareNotificationList(List<CallUser> callUsers, List<ConferenceUserDto> conferenceUsers = null, bool isCaller = false)
        {
            conferenceUsers = conferenceUsers ?? new List<ConferenceUserDto>();
            foreach (var user in callUsers)
            {
                ConferenceUserDto existing = conferenceUsers.FirstOrDefault(x => x.UserId == user.userId);
                AddOrUpdateCallingList(conferenceUsers, existing, user, isCaller);
            }

            return conferenceUsers;
        }

        /// <summary>
        /// Fires every 45 seconds while the timer runs and sends the timer itself, so receivers can
        /// tell the ring rounds apart by its tag or stop it.
        /// </summary>
        public void NotificationTimer_Tick(object sender, EventArgs e)
        {
            CallNotificationRefresh callNotificationRefresh = new CallNotificationRefresh();
            callNotificationRefresh.Timer = sender as System.Windows.Forms.Timer;
            Messenger.Default.Send<CallNotificationRefresh>(callNotificationRefresh);
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Creates the timer before DirectCalling because building the notification list reads its
        /// tag. For an in-call invite the timer is started and the method returns; otherwise the
        /// call window is opened through InitiateCall.
        /// </summary>
        private async Task StartCall(IDialogService dialogService, bool isCallOn, CallDataModel callData, bool isVideo)
        {
            GlobalInstance.DirectCall = false;
            this.InitilizeTimer();
            var response = await this.DirectCalling(dialogService, callData, isCallOn);

            if (isCallOn)
            {
                this.CallingTimer.Start();
                return;
            }

            // IsAudio is false here, so the microphone starts unmuted. roomConnectionStatusInfo is
            // null when the service gave no response.
            CallingParam CallingParam = new CallingParam() { CallData = callData, IsAudio = false, IsCaller = true, HostName = null, SourcePage = "Recents", IsDirectCall = true, IsVideo = isVideo, roomConnectionStatusInfo = response?.roomConnectionStatusInfo };
            this.InitiateCall(CallingParam);
        }

        /// <summary>
        /// Does nothing unless at least one user is present. The raw call data goes out on this
        /// model's messenger; the data paired with the current video flag goes out on the default
        /// messenger.
        /// </summary>
        public void SendStartCallGroupMessage(CallDataModel callData)
        {
            if (callData != null && (callData.users?.Any() == true))
            {
                this.MessengerInstance.Send(callData);
                DirectCallDataModel modelCallerAndUsers = new DirectCallDataModel() { callDataModel = callData, isVideo = _isVideoOn };

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(modelCallerAndUsers);
            }
        }

        /// <summary>
        /// A new user gets the name and lname joined by a space, the timer tag, IsCalling = true,
        /// and the default picture when none is given. An existing user gets a fresh tag and
        /// IsNotAnswered cleared.
        /// </summary>
        private void AddOrUpdateCallingList(List<ConferenceUserDto> conferenceUsers, ConferenceUserDto existingUser, CallUser user, bool isCaller)
        {
            conferenceUsers = conferenceUsers ?? new List<ConferenceUserDto>();

            if (existingUser == null)
            {
                ConferenceUserDto conferenceUser = new ConferenceUserDto()
                {
                    Name = user.name + " " + user.lname,
                    Tag = this.CallingTimer.Tag.ToString(),
                    UserId = user.userId,
                    IsCalling = true,
                    IsVC = false,
                    ParticipantURI = isCaller ? _currentParticipantURI : string.Empty,

                    ProfilePicture = string.IsNullOrEmpty(user.profilePicture) ? DorriVo.Constant.Constants.NoProfilePic : user.profilePicture,
                };
                conferenceUser.UpdateProfilePicData();
                conferenceUsers.Add(conferenceUser);
                return;
            }

            existingUser.Tag = this.CallingTimer.Tag.ToString();
            // keep null or false means the user is ringing again; only keep == true leaves
            // IsCalling false.
            existingUser.IsCalling = user.keep == false || !user.keep.HasValue;
            existingUser.IsNotAnswered = false;
            // The participant URI is kept only for the caller's own list; other lists store an
            // empty string.
            existingUser.ParticipantURI = isCaller ? _currentParticipantURI : string.Empty;
            existingUser.UpdateProfilePicData();
        }

        /// <summary>
        /// Skips the signed-in user's own id. An id is added only when AddUsersToCallData finds a
        /// matching selected contact or group member for it.
        /// </summary>
        private void AddUsers(IList<string> userIds, CallDataModel callData, IList<string> memberNames, string currentUserId, bool isGroup, UserGroupDto groupModel = null)
        {
            callData.users = callData?.users ?? new List<CallUser>();

            foreach (var item in userIds)
            {
                if (item == currentUserId)
                    continue;

                CallUser callUser = new CallUser();
                callUser.userId = item;

                if (AddUsersToCallData(memberNames, isGroup, groupModel, item, callUser))
                    callData.users?.Add(callUser);
            }
        }

        /// <summary>
        /// A selected VC with no name, or a null entry, is sent as a SIP manual IP using its
        /// address. Named VCs go into vcs by id, and their names are added to memberNames.
        /// </summary>
        private void AddVcs(CallDataModel callData, IList<string> memberNames)
        {
            callData.vcs = callData.vcs ?? new List<CallVc>();
            callData.manualIps = callData.manualIps ?? new List<ManualIps>();

            foreach (var item in GlobalInstance.VCListSelected)
            {
                if (item == null || string.IsNullOrEmpty(item.Name))
                {
                    callData.manualIps.Add(new ManualIps() { type = DorriVo.Constant.Constants.SIP, ipaddress = item?.Ipaddress });
                    continue;
                }

                callData.vcs.Add(new CallVc() { vcId = item.Id });
                memberNames.Add(item.Name);
            }
        }

        /// <summary>
        /// Returns true at once when there is nothing to invite. Otherwise the details are posted
        /// as JSON, and false is returned only after an error dialog for a response whose status is
        /// not OK. A null response still counts as success.
        /// </summary>
        public async Task<bool> InviteVC(IDialogService dialogService, NORVITRO.Services.Interfaces.IConferenceService conferenceService, VCInviteDtl vCInviteDtl)
        {
            if (vCInviteDtl == null || (vCInviteDtl.vcIds.Count == 0 && vCInviteDtl.manualIps.Count == 0))
                return true;

            JObject postData = JObject.FromObject(vCInviteDtl);
            var response = await conferenceService.InviteVC(postData.ToString());
            if (response != null)
            {
                if (response?.Data != null && response.Data.StatusCode != HttpStatusCode.OK)
                    return await DialogBasedOnResponse(dialogService, response);
            }

            return true;
        }

        /// <summary>
        /// Clears the accumulated list so the next PrepareNotificationList starts from an empty
        /// one.
        /// </summary>
        public void Reset()
        {
            this.ConferenceUsers = null;
        }

        private async Task CheckIsIncomingCallAsync()
        {
            // An incoming-call window is told to close, and the outgoing flow then waits half a
            // second before it continues.
            if (GlobalInstance.InComingCall)
            {
                Messenger.Default.Send(new StopIncomingCallWindow());
                await Task.Delay(500);
            }
        }

        private async Task<bool> DialogBasedOnResponse(IDialogService dialogService, NORVITRO.Services.Models.ServiceResult<HttpResponseMessage> response)
        {
            // Reads the response body and extracts its error message, falling back to the general
            // error text. The method always returns false after the dialog.
            string errorMessage = CommonUtility.GetErrorMessage(await response?.Data?.Content?.ReadAsStringAsync());
            await dialogService.ShowOkDialog(errorMessage ?? Resources.GeneralErrorMsg, Resources.lblDialOutRoom);
            return false;
        }

        private async Task<CallDataModel> PrepareCallData(IDialogService dialogService, string sourcePage, string groupName, MeetingDetails meetingDetails, CallDataModel callData)
        {
            // Room details are fetched only for a new call; inside a call the current room is
            // reused, and so is the caller's participant URI from the meeting details.
            if (!GlobalInstance.CallIsOn)
            {
                var roomResponse = await this._conferenceService.GetCallRoomDetails();
                var model = await this._serviceUtility.ParseResult(roomResponse, dialogService);
                _currentParticipantURI = GlobalInstance.RoomDetails?.agoraUid.ToString();
            }
            // Call data is built only when contacts or VCs are selected; otherwise the null passed
            // in comes back unchanged.
            if (GlobalInstance.UserNodeListSelected?.Any() == true || GlobalInstance.VCListSelected?.Any() == true)
            {
                callData = this.PrepareSocketMessage(null, false, sourcePage, groupName);
            }

            // Inside call, when we are on the classroom / town-hall , we are trying to add the members/guests to the ongoing meeting 
            // So we are replacing the title and the isScheduleMeeting and isClassroomMode with the current meetings conditions
            if (callData != null && meetingDetails != null)
            {
                callData.isClassroomMode = meetingDetails.isClassRoomMode;
                callData.title = !string.IsNullOrEmpty(meetingDetails.roomTitle) ? meetingDetails.roomTitle : callData.title;
                callData.scheduleMeetingId = meetingDetails.scheduleMeetingId;
                callData.isScheduledMeeting = meetingDetails.isScheduledMeeting;
            }

            return callData;
        }

        /// <summary>
        /// The group owner is added first, with name, tenant and picture, unless the owner is the
        /// signed-in user. The selected or member users follow, then the VCs.
        /// </summary>
        private void AddMembersToCallData(UserGroupDto groupModel, bool isGroup, CallDataModel callData, UserProfileResponseNodeModel profile, IList<string> memberNames)
        {
            if (groupModel != null && groupModel.UserId != GlobalInstance.UserProfile?._id)
            {
                var callUser = new CallUser();
                callUser.userId = groupModel.UserId;
                callUser.name = groupModel.OwnerName;
                callUser.tenantId = groupModel.OwnerTenantId;
                callUser.profilePicture = groupModel.ProfilePicture;
                callData.users.Add(callUser);
                memberNames.Add(groupModel.OwnerName);
            }

            if (GlobalInstance.UserNodeListSelected == null)
                GlobalInstance.UserNodeListSelected = new List<UserNodeDto>();

            //preparing users and selected contact list
            var userIds = GetUserIds(groupModel, isGroup);
            if (GlobalInstance.VCListSelected == null)
                GlobalInstance.VCListSelected = new List<VcRoomNodesDto>();

            AddUsers(userIds, callData, memberNames, profile._id, isGroup, groupModel);

            AddVcs(callData, memberNames);

            // A missing tenant id is taken from the first selected contact, and then, if still
            // missing, from the first selected VC.
            if (string.IsNullOrEmpty(profile.tenantId))
            {
                profile.tenantId = GlobalInstance.UserNodeListSelected.FirstOrDefault()?.TenantId;
                profile.tenantId = profile.tenantId ?? GlobalInstance.VCListSelected.FirstOrDefault()?.TenantId;
            }
        }

        /// <summary>
        /// Outside a group the id is looked up among the selected contacts, which supply the name
        /// and picture. In a group it is looked up among the members, which supply the name only.
        /// Returns false when no match is found, so the id is dropped.
        /// </summary>
        private bool AddUsersToCallData(IList<string> memberNames, bool isGroup, UserGroupDto groupModel, string item, CallUser callUser)
        {
            if (!isGroup)
            {
                var selectedvalue = GlobalInstance.UserNodeListSelected?.FirstOrDefault(q => q.Id == item);
                if (selectedvalue == null)
                    return false;

                memberNames.Add(selectedvalue.Name);
                callUser.name = selectedvalue.Name;
                callUser.profilePicture = selectedvalue.ProfilePicture;
                return true;
            }

            if (groupModel != null)
            {
                var selectedvalue = groupModel.Members?.FirstOrDefault(q => q.UserId == item);
                if (selectedvalue == null)
                    return false;

                memberNames.Add(selectedvalue.Name);
                callUser.name = selectedvalue.Name;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Always takes the new-call branch of StartCall, because false is passed as the call-on
        /// flag. The participant URI comes straight from this room response rather than from
        /// GlobalInstance.
        /// </summary>
        public async Task InitiateGroupCallAsync(IDialogService dialogService, UserGroupDto userGroupDto, bool isVideo, string SourcePage = null)
        {
            Logger.Instance.Info(this._entityIdentification, "Direct call flow started", isLogInRelease: true);
           
            if (PexipMediaEngineCheck()) return;

            // Get Calling room details here 
            var roomResponse = await this._conferenceService.GetCallRoomDetails();
            var model = await this._serviceUtility.ParseResult(roomResponse, dialogService);
            this._currentParticipantURI = roomResponse?.Data?.agoraUid.ToString();
            
            Logger.Instance.Info(_entityIdentification,"Calling Type : Groups Direct");
            var callData = PrepareSocketMessage(userGroupDto, true);
            await this.StartCall(dialogService, false, callData, isVideo);
        }

        #region media engine strategy

        /// <summary>
        /// verifies whether the current media engine preference is one supported only on the web and displaying the web call option if so
        /// </summary>
        private bool PexipMediaEngineCheck(bool isCallFromAgoraMeeting = false)
        {
            // Calls that come from an Agora meeting skip the web-only media engine check
            // altogether.
            if (isCallFromAgoraMeeting) return false;
            // A match between the profile's engine preference and the configured web-only engines
            // shows the web call button and tells the caller to stop.
            if (GlobalInstance.AppConfig.webSupportedMediaEngines.Any(x => x == GlobalInstance.UserProfile?.mediaEnginePreference))
            {
                this.MessengerInstance.Send(new MeetingWebSupportMessage() { displayBtn = true, selectedFromGlobalSearch = true });
                return true;
            }

            return false;
        }


        #endregion

        #endregion
    }
}
