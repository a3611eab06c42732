/*
 * Turns raw socket text into in-app notifications. Process drops empty or "{}"-only payloads and
 * anything arriving without an access token or after logout, then reads the "event" field and
 * looks it up in a key-to-handler table built once in the constructor. Each handler re-reads the
 * raw string into its own model and mostly either broadcasts it through the MvvmLight Messenger or
 * changes shared GlobalVariables and DorriVoConstant state such as CallIsOn, InComingCall, the
 * disconnected-user list and the cached group and chat lists. Call-related events also feed a
 * chain of checks that decides whether to show a decline or busy toast and whether to end the
 * conference.
 */
using AutoMapper;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Calling;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Messages.Webinar;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Socket;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.Entities.Ui.Login;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.MediaEngine.Conference;
using NORVITRO.Services.Interfaces;
using NORVITRO.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace NORVITRO.Services.Socket_Layer
{
    public class MessageProcesser : IMessageProcesser
    {
        /// <summary>
        /// One static identity used as the log tag by every log call in this class.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(MessageProcesser) };
        private readonly ICallingService _callingService;
        /// <summary>
        /// Holds the event-key-to-handler table. InitializePortalActions replaces this empty
        /// instance in the constructor, so lookups only work after construction finishes.
        /// </summary>
        private Dictionary<string, Action<string>> _processHandler = new Dictionary<string, Action<string>>();

        /// <summary>
        /// The calling service is used only by SendOnAnotherCall, to report back that this user is
        /// busy.
        /// </summary>
        public MessageProcesser(ICallingService callingService)
        {
            _callingService = callingService;
            // Must run here: Process looks up every event in the table this call builds.
            InitializePortalActions();
        }

        public void Process(string message)
        {
            // This catch sees only synchronous failures. An async lambda in the table runs as
            // async void, so errors after its first await never reach here.
            try
            {
                // Not to process the message,
                if (NotInValidStateToProcess(message))
                    return;

                // Parsing the message if the user in valid state to process the message.
                JObject json = JObject.Parse(message);
                // The JSON is parsed here only to read the key. Each handler gets the untouched
                // string and deserializes it again into its own model.
                var EventKey = json["event"]?.ToString();
                Logger.Instance.Info(_entityIdentification, "Received Socket Event : " + EventKey, true);

                if (!string.IsNullOrEmpty(EventKey))
                {
                    // Unknown event names are ignored; the only trace is the info log above.
                    if (_processHandler.ContainsKey(EventKey)) _processHandler[EventKey].Invoke(message);
                }
            }
            catch (Exception ex)
            {
                // The raw payload is logged first so a parse failure can be matched to the exact
                // text received.
                Logger.Instance.LogError(_entityIdentification, message is null ? "empty socket" : message);
                Logger.Instance.LogError(_entityIdentification, ("SocketService: Websocket_MessageReceived" + ex));
            }
        }

        /// <summary>
        /// Returns true when the message should be skipped. For example, "{}" and "{}{}" both
        /// become empty after removing every "{}", so they are rejected, as are null and empty
        /// strings.
        /// </summary>
        private bool NotInValidStateToProcess(string message)
        {
            if (string.IsNullOrEmpty(message) || string.IsNullOrEmpty(message.Replace("{}", "")))
                return true;

            // Events are dropped until an access token exists and again once the user has logged
            // out.
            if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken) || BaseGlobalVariables.Instance.UserLogOut)
                return true;

            return false;
        }

        private void InitializePortalActions()
        {
            // Several keys share one handler. For example, the five meeting keys all clear the
            // same caches, "breakoutRoomEndCall" and "endCall" share the end-call check, and the
            // three live-stream detail updates share one model. The async entries become async
            // void delegates.
            _processHandler = new Dictionary<string, Action<string>>()
            {
                {"call", async (o) => await HandleCallEvent(o) },
                {"isonline",  HandleIsonlineEvent },
                {"GroupAddOrEdit", HandleGroupAddOrEditEvent },
                {"GroupDelete", HandleGroupsDeleteEvent },
                {"refreshMeetingList", (o) => HandleMeetingsEvent() },
                {"refreshmeetings", (o) => HandleMeetingsEvent() },
                {"MeetingDelete", (o) => HandleMeetingsEvent() },
                {"MeetingAddOrEdit",(o) => HandleMeetingsEvent() },
                {"notifyDeclineToAll", (o) => HandleMeetingsEvent() },
                {"generic", async (o) => await HandleGenericEvent(o) },
                {"callFinish", HandleCallFinishEvent },
                {"disconnectActiveCall", HandleDisconnectActiveCallEvent },
                {"notificationAdded", (o) => HandleNotificationAddedEvent() },
                {"callAccept", HandleCallAcceptEvent },
                {"joiningInvitation", HandleJoiningInvitationEvent },
                {"joiningInvitationWaitingStopped", HandleJoiningInvitationWaitingStoppedEvent },
                {"waitingRoomJoiningInvitationAction", HandleWaitingRoomJoiningInvitationActionEvent },
                {"chatThreadAddOrEdit", HandleChatThreadAddOrEditEvent },
                {"chatMessage", HandleChatMessageEvent },
                {"chatMessageUpdate", HandleChatMessageUpdateEvent },
                {"chatThreadRemoved", HandleChatThreadRemovedEvent },
                {"profileUpdate", async (o) => await HandleProfileUpdateEvent() },
                {"externalContactInvitation", (o) => HandleExternalContactInvitationEvent() },
                {"roomconnectionstatusupdate", HandleRoomConnectionStatusUpdateEvent },
                {"breakoutRoomStart", HandleBreakoutRoomStartEvent },
                {"breakoutRoomEnd", HandleBreakoutRoomEndEvent },
                {"breakoutRoomUpdate", HandleBreakoutRoomUpdateEvent },
                {"breakoutRoomMove", HandleBreakoutRoomMoveEvent },
                {"breakoutSessionEnded", HandleBreakoutSessionEndedEvent },
                {"dropExisingCall", HandleDropExisingCallEvent },
                {"pwdUpdatePMI", HandlePwdUpdatePMIEvent },
                {"NORECORDERATTACHED", HandleNoRecorderAttachedEvent },
                {"transferUserToDiffMeeting", HandleTransferUserToDiffMeetingEvent },
                {"ytlivestream", HandleYtLiveStreamEvent },
                {"fblivestream", HandleFbLiveStreamEvent },
                {"customlivestream", HandleCustomLiveStreamEvent },
                {"ytlivestreamerror", HandleYtLiveStreamErrorEvent },
                {"fblivestreamerror", HandleFbLiveStreamErrorEvent },
                {"customlivestreamerror", HandleCustomLivesSreamErrorEvent },
                {"breakoutRoomEndCall", (o) => HandleEndCallEvent() },
                {"endCall", (o) => HandleEndCallEvent() },
                {"addToExistingCall", HandleAddToExistingCallEvent },
                {"notifyUsersAboutConfigUpdate", HandleNotifyUsersAboutConfigUpdateEvent },
                {"ytlivestreamdetailsupdate", (o) => HandleLiveStreamUpdateEvent(o) },
                {"fblivestreamdetailsupdate", (o) => HandleLiveStreamUpdateEvent(o) },
                {"customlivestreamdetailsupdate", (o) => HandleLiveStreamUpdateEvent(o) },
                {"signupvoucher" , HandleSignUpVoucherEvent}
            };
        }

        /// <summary>
        /// Decides whether an incoming "call" event should ring. If AppConfig is null, the "==
        /// false" test is false, so the code skips the busy branch and only checks CallIsOn.
        /// </summary>
        private async Task HandleCallEvent(string message)
        {
            // When multi-device call is not supported and device is busy in a call.
            if (GlobalVariables.Instance.AppConfig?.multiDeviceCallSupport == false 
                && (GlobalVariables.Instance.CallIsOn || GlobalVariables.Instance.OnCallInAnotherDevice || GlobalVariables.Instance.InComingCall))
                await SendOnAnotherCall(message);
            else if (!GlobalVariables.Instance.CallIsOn)
            {
                // InComingCall is set before the worker starts, so a second "call" event arriving
                // meanwhile counts as busy. IncomingCall clears the flag again if the call turns
                // out stale or unparsable.
                GlobalVariables.Instance.InComingCall = true;
                // The worker only hops onto the UI dispatcher. IncomingCall disposes it in its
                // finally block.
                BackgroundWorker bg = new BackgroundWorker();
                bg.DoWork += new DoWorkEventHandler(IncomingCall);
                bg.RunWorkerAsync(message);
            }
        }

        /// <summary>
        /// Accepts two payload shapes. If the text contains no "[", it is a single status object
        /// that gets wrapped into a one-item list. Otherwise the data is already an array.
        /// </summary>
        private void HandleIsonlineEvent(string message)
        {
            try
            {
                JObject json = JObject.Parse(message);
                var EventKey = json["event"]?.ToString();
                // The re-check of the event name guards against the handler being mapped to
                // another key.
                if (EventKey == "isonline")
                {
                    ResponseUserStatusDetail userStatus = new ResponseUserStatusDetail();
                    if (!message.Contains("["))
                    {
                        var data = JsonConvert.DeserializeObject<IsOnlineDetails>(message);
                        userStatus.@event = "isonline";
                        userStatus.data = new List<ResponseUserStatus>() { new ResponseUserStatus() { status = data.data.status, userId = data.data.userId } };
                    }
                    else
                        userStatus = JsonConvert.DeserializeObject<ResponseUserStatusDetail>(message);
                    if (userStatus?.data != null)
                    {
                        // Offline entries are filtered out. If every entry is offline, nothing is
                        // broadcast at all.
                        if (userStatus.data.Any(x => x.status != Constants.Offline))
                        {
                            BroadcastPresenceStatus(userStatus.data.Where(x => x.status != Constants.Offline).ToList());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ("SocketService: Websocket_MessageReceived" + ex));
            }
        }

        /// <summary>
        /// Group changes also refresh history and the call meeting list through HistoryRefresh,
        /// after the group list is updated.
        /// </summary>
        private void HandleGroupAddOrEditEvent(string message)
        {
            GroupUpdate(message);
            HistoryRefresh();
        }

        private void HandleGroupsDeleteEvent(string message)
        {
            GroupDelete(message);
            HistoryRefresh();
        }

        /// <summary>
        /// Handles "generic" call-status events from other participants. It checks sharing, then
        /// the room, then whether the user is closing or was disconnected, then the event type.
        /// Each stage can end processing early.
        /// </summary>
        private async Task HandleGenericEvent(string message)
        {
            try
            {
                var json = JObject.Parse(message)["data"];
                var EventKey = JObject.Parse(message)["event"]?.ToString();
                // The 100 ms pause comes before the payload is read, so the global call flags
                // checked below are read after this delay.
                await Task.Delay(100);
                var messageData = JsonConvert.DeserializeObject<CutCallDetails>(message);
                var userName = messageData.data.name ?? string.Empty;
                var userID = messageData.data.ownId ?? string.Empty;
                var eventType = messageData.data.eventType;
                // While screen sharing is on, generic events are only logged and otherwise
                // ignored.
                if (EventKey != "generic" || GlobalVariables.Instance.SharingOn)
                {
                    Logger.Instance.LogInfoMessage(_entityIdentification, $"event : {EventKey} event type :{eventType} sharing status {GlobalVariables.Instance.SharingOn} call status {GlobalVariables.Instance.CallIsOn}");
                    return;
                }
                // The room is matched by either roomKey or roomID from the payload's data object.
                var room = GetRoomKey(json, "roomKey");
                var roomID = GetRoomKey(json, "roomID");
                if (CheckCallProgress(room, roomID))
                    return;
                // HandleCallStatus returns false once the disconnect path has already ended the
                // conference, so the event-type path below does not run a second time.
                if (!HandleCallStatus(userName, eventType, json, userID))
                    return;
                HandleCallAcceptOrDisconnect(eventType, userName, userID);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString());
            }
        }

        /// <summary>
        /// Sends CallAlreadyAccepted when the event names this user during ringing. It then makes
        /// sure the disconnected list exists before HandleCallDisconnect or
        /// HandleCallAcceptOrDisconnect add to it.
        /// </summary>
        private bool HandleCallStatus(string userName, string eventType, JToken json, string userId)
        {
            if (HandleCallAlreadyAccepted(userName, eventType))
                Messenger.Default.Send(new CallAlreadyAccepted());
            DorriVoConstant.DisconnectedUserlst = DorriVoConstant.DisconnectedUserlst ?? new List<string>();
            if (HandleCallDisconnect(json, userName, userId))
                return false;
            return true;
        }

        /// <summary>
        /// For the four event types in CheckCallStatus, the sender's name goes on the disconnected
        /// list before EndConference. CheckActiveUser compares that list's count when deciding
        /// whether to end the call.
        /// </summary>
        private void HandleCallAcceptOrDisconnect(string eventType, string userName, string userId)
        {
            if (CheckCallStatus(eventType))
            {
                Logger.Instance.Info(_entityIdentification, userName + " " + eventType);
                DorriVoConstant.DisconnectedUserlst.Add(userName);
                EndConference(eventType, userName, userId);
            }
        }

        /// <summary>
        /// The name comparison uses the profile's FullName, so it matches the payload's "name"
        /// field, not an id.
        /// </summary>
        private bool HandleCallAlreadyAccepted(string userName, string eventType)
        {
            return GlobalVariables.Instance.UserProfile?.FullName == userName && GlobalVariables.Instance.InComingCall && eventType.ToLower() == "callcutnotification";
        }

        /// <summary>
        /// Returns true to stop further handling. That happens either when this device is already
        /// closing the call, or when the payload carries is_disconnect. In the second case an
        /// empty-string entry is counted as disconnected and EndConference runs with an empty
        /// event.
        /// </summary>
        private bool HandleCallDisconnect(JToken json, string userName, string userId)
        {
            try
            {
                if (GlobalVariables.Instance.CallIsClosing)
                    return true;
                DorriVoConstant.DisconnectedUserlst = DorriVoConstant.DisconnectedUserlst ?? new List<string>();
                // The match is a case-sensitive string comparison against the text form of the
                // token, which must read exactly "true".
                if (Convert.ToString(json["is_disconnect"]).Equals("true"))
                {
                    DorriVoConstant.DisconnectedUserlst.Add(string.Empty);
                    EndConference(string.Empty, userName, userId);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ("SocketService: Websocket_MessageReceived" + ex));
            }
            return false;
        }

        /// <summary>
        /// Returns true to skip the event. It skips when there is neither an active nor a ringing
        /// call, or when both roomKey and roomID differ from the current room. For example, a
        /// matching roomkey with a different roomid still proceeds.
        /// </summary>
        private bool CheckCallProgress(string room, string roomID)
        {
            if (!GlobalVariables.Instance.CallIsOn && !GlobalVariables.Instance.InComingCall)
                return true;
            if (GlobalVariables.Instance.RoomDetails?.roomkey != room)
                if (GlobalVariables.Instance.RoomDetails?.roomid != roomID)
                    return true;
            return false;
        }

        private string GetRoomKey(JToken json, string key)
        {
            return json[key]?.ToString();
        }

        /// <summary>
        /// Matches case-insensitively against four event types. Any other eventType leaves the call
        /// untouched.
        /// </summary>
        private bool CheckCallStatus(string eventType)
        {
            return eventType.ToLower() == "callcutnotification" || eventType.ToLower() == "callnotanswernotification" || eventType.ToLower() == "inanothercallnotification" || eventType.ToLower() == "calldroptoastnotification";
        }

        /// <summary>
        /// History is refreshed before the CallFinish model is broadcast.
        /// </summary>
        private void HandleCallFinishEvent(string message)
        {
            HistoryRefresh();
            var callFinish = JsonConvert.DeserializeObject<CallFinish>(message);
            Messenger.Default.Send(callFinish);
        }

        /// <summary>
        /// History is refreshed even when multi-device support makes the rest of this handler
        /// return early.
        /// </summary>
        private void HandleDisconnectActiveCallEvent(string message)
        {
            HistoryRefresh();
            if (GlobalVariables.Instance.AppConfig?.multiDeviceCallSupport == true) return;
            var disconnectActiveCall = JsonConvert.DeserializeObject<DisconnectActiveCall>(message);
            // The call ends here only when this device is in a call, the event came from a
            // different device, and isDisconnect is false.
            if (GlobalVariables.Instance.CallIsOn && !GlobalVariables.Instance.DeviceUUid.Equals(disconnectActiveCall.data.deviceId) && !disconnectActiveCall.data.isDisconnect)
            {
                // The AND can only keep ShowFeedback true or turn it off. The event never turns it
                // on.
                GlobalVariables.Instance.ShowFeedback = disconnectActiveCall.data.showFeedbackPopup && GlobalVariables.Instance.ShowFeedback;
                Messenger.Default.Send(new CallTransferred("EndCall"));
            }
        }

        private void HandleNotificationAddedEvent()
        {
            Messenger.Default.Send(new NotificationRefresh());
        }

        /// <summary>
        /// When this device is not in a call and the accept came from another device id,
        /// CallAlreadyAccepted is sent.
        /// </summary>
        private void HandleCallAcceptEvent(string message)
        {
            try
            {
                var callAccept = JsonConvert.DeserializeObject<CallAccept>(message);
                if (!GlobalVariables.Instance.CallIsOn && !GlobalVariables.Instance.DeviceUUid.Equals(callAccept.data.deviceId))
                    Messenger.Default.Send(new CallAlreadyAccepted());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ("SocketService: Websocket_MessageReceived" + ex));
            }
        }

        /// <summary>
        /// Waiting-room events are ignored outside a call. This one broadcasts the whole message
        /// model, while the next two broadcast only its data part.
        /// </summary>
        private void HandleJoiningInvitationEvent(string message)
        {
            if (GlobalVariables.Instance.CallIsOn)
            {
                var WaitingRoomMessages = JsonConvert.DeserializeObject<WaitingRoomMessage>(message);
                Messenger.Default.Send(WaitingRoomMessages);
            }
        }

        private void HandleJoiningInvitationWaitingStoppedEvent(string message)
        {
            if (GlobalVariables.Instance.CallIsOn)
            {
                var WaitingRoomMessages = JsonConvert.DeserializeObject<WaitingRoomMessage>(message);
                Messenger.Default.Send(WaitingRoomMessages.data);
            }
        }

        private void HandleWaitingRoomJoiningInvitationActionEvent(string message)
        {
            if (GlobalVariables.Instance.CallIsOn)
            {
                var WaitingRoomMessages = JsonConvert.DeserializeObject<WaitingRoomMessage>(message);
                Messenger.Default.Send(WaitingRoomMessages.data);
            }
        }

        private void HandleChatThreadAddOrEditEvent(string message)
        {
            ChatThreadUpdate(message);
        }

        private void HandleChatMessageEvent(string message)
        {
            ChatMessage(message);
        }

        private void HandleChatMessageUpdateEvent(string message)
        {
            ChatMessageUpdate(message);
        }

        private void HandleChatThreadRemovedEvent(string message)
        {
            ChatThreadRemoved(message);
        }

        /// <summary>
        /// The profile service is resolved from SimpleIoc on each event. The refresh runs only for
        /// a signed-in profile, and the two messages go out after the fetch completes.
        /// </summary>
        private async Task HandleProfileUpdateEvent()
        {
            try
            {
                if (BaseGlobalVariables.Instance.UserProfile != null)
                {

                    IProfileService profileService = SimpleIoc.Default.GetInstance<IProfileService>();

                    /// <summary>
                    ///  Get user profile data from the Node API
                    /// </summary>
                    await profileService.GetUserProfileFromNodeAPI(false);

                    /// <summary>
                    ///  Update launch screen profile pic
                    /// </summary>
                    Messenger.Default.Send(new ProfileUpdate() { PicRefreshRequired = true });
                    Messenger.Default.Send(new NotificationsonWhatsApp());
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString());
            }
        }

        private void HandleExternalContactInvitationEvent()
        {
            try
            {
                Messenger.Default.Send(new ChatRefresh("ExternalContactInvitation"));
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(_entityIdentification, "SocketService: ExternalContactInvitation" + ex.Message);
            }
        }

        /// <summary>
        /// The update is forwarded only when its dorrivoId equals the current one. string.Equals
        /// also treats two nulls as equal, so a null id on both sides still forwards it.
        /// </summary>
        private void HandleRoomConnectionStatusUpdateEvent(string message)
        {
            try
            {
                ParticipantRefresh participantUpdateMessage = JsonConvert.DeserializeObject<ParticipantRefresh>(message);
                if (string.Equals(GlobalVariables.Instance?.DorrivoId, participantUpdateMessage?.data?.dorrivoId))
                    Messenger.Default.Send(participantUpdateMessage);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ("SocketService: Websocket_MessageReceived" + ex));
            }
        }

        private void HandleBreakoutRoomStartEvent(string message)
        {
            BreakoutRoomStart(message);
        }

        /// <summary>
        /// End, update, and move events all use the same RoomDetailRefresh path as start. Only
        /// "breakoutSessionEnded" takes the EndBreakOutSession branch.
        /// </summary>
        private void HandleBreakoutRoomEndEvent(string message)
        {
            BreakoutRoomStart(message);
        }

        private void HandleBreakoutRoomUpdateEvent(string message)
        {
            BreakoutRoomStart(message);
        }

        private void HandleBreakoutSessionEndedEvent(string message)
        {
            BreakoutRoomStart(message, true);
        }

        private void HandleBreakoutRoomMoveEvent(string message)
        {
            BreakoutRoomStart(message);
        }

        /// <summary>
        /// The call is ended only when this device's id is in deviceIds. AddTransferNotify then
        /// parses the same message again to show the transfer notice with isTransfer true.
        /// </summary>
        private void HandleDropExisingCallEvent(string message)
        {
            try
            {
                var ttt = JsonConvert.DeserializeObject<DropExistingCallSocketModel>(message);
                if (ttt?.data?.deviceIds?.Any(x => x == GlobalVariables.Instance.DeviceUUid) == true)
                {
                    Messenger.Default.Send(new CallTransferred("EndCall", null, false));
                }

                AddTransferNotify(message, true);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, "SocketService: Websocket_MessageReceived" + ex);
            }
        }

        private void HandlePwdUpdatePMIEvent(string message)
        {
            var pwdUpdatePMIModel = JsonConvert.DeserializeObject<PwdUpdatePmiModel>(message);
            Messenger.Default.Send(pwdUpdatePMIModel);
        }

        /// <summary>
        /// Only the data part of the parsed message is broadcast.
        /// </summary>
        private void HandleNoRecorderAttachedEvent(string message)
        {
            var recorderModel = JsonConvert.DeserializeObject<NoRecorderAttachedMessage>(message);
            Messenger.Default.Send(recorderModel.data);
        }

        private void HandleTransferUserToDiffMeetingEvent(string message)
        {
            var transferCallDetails = JsonConvert.DeserializeObject<TransferCall>(message);
            Messenger.Default.Send(transferCallDetails);
        }
        /// <summary>
        /// The YouTube, Facebook, and custom stream events all broadcast the same
        /// StreamingPortalInfoMessage model unchanged.
        /// </summary>
        private void HandleYtLiveStreamEvent(string message)
        {
            var transferCallDetails = JsonConvert.DeserializeObject<StreamingPortalInfoMessage>(message);
            Messenger.Default.Send(transferCallDetails);
        }

        private void HandleFbLiveStreamEvent(string message)
        {
            var transferCallDetails = JsonConvert.DeserializeObject<StreamingPortalInfoMessage>(message);
            Messenger.Default.Send(transferCallDetails);
        }

        private void HandleCustomLiveStreamEvent(string message)
        {
            var transferCallDetails = JsonConvert.DeserializeObject<StreamingPortalInfoMessage>(message);
            Messenger.Default.Send(transferCallDetails);
        }

        private void HandleYtLiveStreamErrorEvent(string message)
        {
            try
            {
                var liveStreamResponse = JsonConvert.DeserializeObject<LiveStreamResponse>(message);
                // All three error events share one model, so the platform is written into
                // data.type here. A payload without data throws and is logged by the catch.
                liveStreamResponse.data.type = "yt";
                Messenger.Default.Send(liveStreamResponse);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, "SocketService: Websocket_MessageReceived" + ex);
            }
        }

        private void HandleFbLiveStreamErrorEvent(string message)
        {
            try
            {
                var liveStreamResponse = JsonConvert.DeserializeObject<LiveStreamResponse>(message);
                liveStreamResponse.data.type = "fb";
                Messenger.Default.Send(liveStreamResponse);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, "SocketService: Websocket_MessageReceived" + ex);
            }
        }

        private void HandleCustomLivesSreamErrorEvent(string message)
        {
            try
            {
                var liveStreamResponse = JsonConvert.DeserializeObject<LiveStreamResponse>(message);
                liveStreamResponse.data.type = "custom";
                Messenger.Default.Send(liveStreamResponse);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, "SocketService: Websocket_MessageReceived" + ex);
            }
        }

        /// <summary>
        /// An end-all notification goes out with a 3000 value only when the call wrapper reports
        /// that ending is required.
        /// </summary>
        private void HandleEndCallEvent()
        {
            if (TaltalixCallWrapper.GetInstance().IsEndCallRequired())
                Messenger.Default.Send(new CallNotification(Constants.strEndAll, "endcall", 3000));
        }

        /// <summary>
        /// Same notice as a drop, but with isTransfer false and without ending the current call.
        /// </summary>
        private void HandleAddToExistingCallEvent(string message)
        {
            AddTransferNotify(message, false);
        }

        private void HandleNotifyUsersAboutConfigUpdateEvent(string message)
        {
            var notifyUsersAboutConfigUpdate = JsonConvert.DeserializeObject<NotifyUsersAboutConfigUpdate>(message);
            // A case-sensitive match: only platform "windows" triggers NotifyConfigUpdate.
            if (notifyUsersAboutConfigUpdate.data.platform == "windows")
                Messenger.Default.Send(new NotifyConfigUpdate());
        }

        private void HandleLiveStreamUpdateEvent(string message)
        {
            var transferCallDetails = JsonConvert.DeserializeObject<StreamingPortalUpdateInfoMessage>(message);
            Messenger.Default.Send(transferCallDetails);
        }

        /// <summary>
        /// Send the user presence to
        /// UI to update by the message header 'isonline'
        /// </summary>
        /// <param name="userStatuses"></param>
        public void BroadcastPresenceStatus(List<ResponseUserStatus> userStatuses)
        {
            // BeginInvoke queues the send on the UI thread and returns at once. If App.Current is
            // null, nothing is sent.
            App.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    ResponseUserStatusDetail message = new ResponseUserStatusDetail()
                    {
                        @event = "isonline",
                        data = userStatuses
                    };
                    Messenger.Default.Send(message);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex);
                }
            }));
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread but does all its work synchronously on the UI
        /// dispatcher. The call payload arrives as the worker's argument.
        /// </summary>
        private void IncomingCall(object sender, DoWorkEventArgs e)
        {
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {

                    // Any open overlay is closed before the new call is parsed.
                    NORVITRO.Utilities.GlobalVariables.Instance.CloseOverlayView(true);
                    var message = e.Argument as string;
                    IncomingModel call = new IncomingModel()
                    {
                        CallDetails = JsonConvert.DeserializeObject<PostRoomDetailsModel>(message)
                    };
                    // Late events are not shown. The cut-off is AppConfig.IncomingCallSocketTime
                    // seconds after the server timestamp.
                    if (IsIcomingSocketReciveOnTime(call.CallDetails.data.time))
                    {
                        Messenger.Default.Send(call);
                    }
                    else
                    {
                        // Nothing rings for it, so this device is not left counted as ringing.
                        GlobalVariables.Instance.InComingCall = false;
                        Logger.Instance.LogWarningMessage(_entityIdentification, $"SocketService: Received After {GlobalVariables.Instance.AppConfig.IncomingCallSocketTime} Sec");
                    }

                }
                catch (Exception ex)
                {
                    // A call event that fails to parse rings for nothing either.
                    GlobalVariables.Instance.InComingCall = false;
                    Logger.Instance.LogWarningMessage(_entityIdentification, "SocketService: IncomingCall" + ex.Message);
                }
                finally
                {
                    // The sender is the worker created in HandleCallEvent, disposed once the call
                    // is handled or rejected.
                    var bg = (BackgroundWorker)sender;
                    bg.Dispose();
                }
            });
        }
        /// <summary>
        /// The time is Unix milliseconds. For example, an event stamped 5000 ms before now gives
        /// diff 5, which passes a limit of 30. A timestamp ahead of the local clock gives a
        /// negative diff and also passes.
        /// </summary>
        private bool IsIcomingSocketReciveOnTime(long time)
        {
            var eventTime = DateTimeOffset.FromUnixTimeMilliseconds(time).DateTime;
            var currentUtcTime = DateTime.UtcNow;
            double diff = currentUtcTime.Subtract(eventTime).TotalSeconds;
            Logger.Instance.LogWarningMessage(_entityIdentification, $"SocketService: IncomingCall Received EventTime {eventTime} : {currentUtcTime} : {diff}");
            return diff <= GlobalVariables.Instance.AppConfig.IncomingCallSocketTime;

        }

        /// <summary>
        /// Routing depends on context. In a call, the in-call refresh is sent. On the Recents page,
        /// the thread list is refreshed. Otherwise the cached chat list is set to null, which also
        /// makes UpdateUnreadCount a no-op until it is rebuilt.
        /// </summary>
        private void ChatThreadUpdate(string message)
        {
            try
            {
                var chatThread = JsonConvert.DeserializeObject<ChatThreadRefresh>(message);
                var data = chatThread.data;
                if (GlobalVariables.Instance.CallIsOn)
                {
                    Messenger.Default.Send(new ChatRefresh("InCallChatThreadsRefresh", data));
                }
                else
                {
                    if (GlobalVariables.Instance.CurrentPage == "Recents")
                    {
                        Messenger.Default.Send(new ChatRefresh("ChatThreadsRefresh", data));
                    }
                    else
                    {
                        GlobalVariables.Instance.AllChatMessagesModelList = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, "SocketService: ChatThreadUpdate" + ex.Message);

            }

        }

        private void ChatMessageUpdate(string message)
        {
            try
            {
                if (string.IsNullOrEmpty(message)) return;
                var chatThread = JsonConvert.DeserializeObject<ChatMessageRefresh>(message);
                var data = chatThread.data;
                // GlobalThreadId is set before broadcasting, so receivers see the thread this
                // update belongs to.
                GlobalVariables.Instance.GlobalThreadId = data.threadId;
                if (GlobalVariables.Instance.CallIsOn)
                {
                    // The in-call and Recents checks are independent. During a call while on
                    // Recents, both updates are sent.
                    Messenger.Default.Send(new ChatRefresh("InCallChatMessageUpdate", null, data));
                }

                if (GlobalVariables.Instance.CurrentPage == "Recents")
                {
                    Messenger.Default.Send(new ChatRefresh("OutSideChatMessageUpdate", null, data));
                }
            }
            catch (InvalidOperationException iopex)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, "MessageProcesser: ChatMessageUpdate" + iopex.Message);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, "MessageProcesser: ChatMessageUpdate" + ex.Message);
            }
        }

        /// <summary>
        /// A new message sets GlobalThreadId, then goes to the in-call view if a call is on.
        /// Separately, it either refreshes Recents or, on any other page, updates the collection,
        /// the unread count, and possibly the chat badge.
        /// </summary>
        private void ChatMessage(string message)
        {
            try
            {
                if (string.IsNullOrEmpty(message)) return;
                var chatThread = JsonConvert.DeserializeObject<ChatMessageRefresh>(message);
                var data = chatThread.data;
                GlobalVariables.Instance.GlobalThreadId = data.threadId;
                if (GlobalVariables.Instance.CallIsOn)
                {
                    Messenger.Default.Send(new ChatRefresh("InCallChatMessageRefresh", null, data));
                }

                if (GlobalVariables.Instance.CurrentPage == "Recents")
                {
                    Messenger.Default.Send(new ChatRefresh("OutSideChatMessageRefresh", null, data));
                    Messenger.Default.Send(new NotificationMessageForChat("ChatNotificationCounter"));
                }
                else
                {
                    Messenger.Default.Send(new RefreshChatCollection(data));
                    UpdateUnreadCount(data);

                    // The badge counter is sent only for messages with text or attachments that
                    // another user wrote.
                    if (CheckChatNotifyCounter(data))
                        Messenger.Default.Send(new NotificationMessageForChat("ChatNotificationCounterFromSocket"));

                }
            }
            catch (InvalidOperationException ioex)
            {
                Logger.Instance.Info(_entityIdentification, "MessageProcesser: ChatMessage " + ioex.Message);
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(_entityIdentification, "MessageProcesser: ChatMessage " + ex.Message);
            }
        }

        /// <summary>
        /// A message written by the current user never counts. If the profile is null, the id
        /// comparison is against null.
        /// </summary>
        private bool CheckChatNotifyCounter(Message data)
        {
            if (!string.IsNullOrEmpty(data.messageComponent.text) || data.messageComponent.attachments.Any())
                return data.createdBy != GlobalVariables.Instance.UserProfile?._id;
            return false;
        }

        /// <summary>
        /// Adds 1 to the unread count of the first cached thread whose Id equals the message's
        /// threadId. Nothing changes if the cache is null, the id is empty, or no thread matches.
        /// </summary>
        private void UpdateUnreadCount(Message data)
        {
            if (GlobalVariables.Instance.AllChatMessagesModelList != null)
            {
                if (!string.IsNullOrEmpty(data?.threadId))
                {
                    ChatThreadDto model = GlobalVariables.Instance.AllChatMessagesModelList.FirstOrDefault(x => x.Id == data.threadId);
                    if (model != null)
                    {
                        model.UnreadCount += 1;
                    }
                }
            }
        }

        private void ChatThreadRemoved(string message)
        {
            try
            {
                var chatThread = JsonConvert.DeserializeObject<ChatThreadRefresh>(message);
                var data = chatThread.data;
                Messenger.Default.Send(new ChatRefresh("ChatThreadRemoved", data));
            }
            catch (Exception ex)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, "SocketService: ChatThreadRemoved" + ex.Message);
            }
        }

        /// <summary>
        /// Parsing happens off the UI thread, but the group list is changed inside
        /// Dispatcher.Invoke. When the cache has not been loaded, the event is parsed and then
        /// dropped.
        /// </summary>
        private void GroupUpdate(string message)
        {
            var groupMessage = JsonConvert.DeserializeObject<GroupRefresh>(message);

            if (GlobalVariables.Instance.AllUsersGroupModelList == null) return;
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    // The index is taken before mapping, so an existing entry is replaced in place
                    // rather than appended again.
                    int existing = GlobalVariables.Instance.AllUsersGroupModelList.FindIndex(x => x.Id.Equals(groupMessage.data._id));
                    UserGroupDto model = Mapper.Map<UserGroupDto>(groupMessage.data);
                    // If the user is neither the owner nor a member, the group is removed from the
                    // cache, even if the event is an edit.
                    if (model.UserId != GlobalVariables.Instance.UserProfile?._id
                        && !model.Members.Any(x => x.UserId == GlobalVariables.Instance.UserProfile?._id))
                    {
                        GlobalVariables.Instance.AllUsersGroupModelList.RemoveAll(x => x.Id == model.Id);
                    }
                    else
                    {
                        model.Name = model.Title;
                        model.IsEditButtonVisible = true;
                        // The member count plus one for the owner is joined with a singular or
                        // plural label. For example, 2 members give "3" with the plural label, and
                        // 0 members give "1" with the singular one. With null Members, the count
                        // text is empty and the plural label is used.
                        model.NoOfParticipants = (model.Members?.Count + 1) + ((model.Members?.Count + 1 <= 1) ? Resources.strparticipant : Resources.strParticipantstxt);
                        model.NoOfMembers = model.Members != null ? model.Members.Count + 1 : 0;
                        // A group counts as a favourite exactly when the payload has a fabId.
                        model.IsFavourite = (groupMessage.data.fabId != null);
                        if (existing >= 0)
                            GlobalVariables.Instance.AllUsersGroupModelList[existing] = model;
                        else
                            GlobalVariables.Instance.AllUsersGroupModelList.Add(model);
                    }
                    // The favourites and groups views are refreshed whether the group was removed,
                    // replaced, or added.
                    Messenger.Default.Send(new ContactRefresh("fabs", false, false));
                    Messenger.Default.Send(new ContactRefresh("groups", false, false) { ID = groupMessage.data._id });
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogError(_entityIdentification, ("SocketService: GroupUpdate" + ex));
                }
            });
        }
        /// <summary>
        /// Removes the group by id from the group cache and from the favourite groups, then
        /// refreshes both views. A cache that was never loaded ends the call before parsing.
        /// </summary>
        private void GroupDelete(string message)
        {
            try
            {
                if (GlobalVariables.Instance.AllUsersGroupModelList == null) return;
                var groupMessage = JsonConvert.DeserializeObject<GroupRefresh>(message);

                GlobalVariables.Instance.AllUsersGroupModelList?.RemoveAll(x => x.Id == groupMessage?.data?._id);
                GlobalVariables.Instance.AllFavouriteList.groups?.RemoveAll(x => x._id == groupMessage?.data?._id);
                Messenger.Default.Send(new ContactRefresh("groups", false, false));
                Messenger.Default.Send(new ContactRefresh("fabs", false, false));
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ("SocketService: GroupDelete" + ex));
            }
        }

        /// <summary>
        /// The flag picks the model. EndBreakOutSession is used only for a session end, and every
        /// other breakout event is sent as RoomDetailRefresh.
        /// </summary>
        private void BreakoutRoomStart(string message, bool isEndBRSession = false)
        {
            try
            {
                if (isEndBRSession)
                {
                    var endBRSessonMessage = JsonConvert.DeserializeObject<EndBreakOutSession>(message);
                    Messenger.Default.Send(endBRSessonMessage);
                }
                else
                {
                    var breakroutMessage = JsonConvert.DeserializeObject<RoomDetailRefresh>(message);
                    Messenger.Default.Send(breakroutMessage);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ("SocketService: GroupDelete" + ex));
            }
        }

        /// <summary>
        /// Every meeting-related key lands here. The three cached meeting collections are cleared
        /// before the meetings message goes out.
        /// </summary>
        private void HandleMeetingsEvent()
        {
            GlobalVariables.Instance.DashBoardMeetingDetails = null;
            GlobalVariables.Instance.CalendarEventDetails = null;
            GlobalVariables.Instance.CalendarDashBoardMeetingDetails = null;
            Messenger.Default.Send(new MeetingMessage("meetings"));
        }

        /// <summary>
        /// Events about the current user's own id are ignored. During an active call, it may show a
        /// toast and end the call. During ringing with no active call, it ends the ringing as a
        /// missed call.
        /// </summary>
        public void EndConference(string @event, string userName, string userId)
        {
            var user = GlobalVariables.Instance.UserProfile;
            if (user?._id == userId)
            {
                return;
            }

            if (GlobalVariables.Instance.CallIsOn)
            {
                var notification = new CallNotification(userName, "Message", 1500) { userId = userId, userName = userName };
                CheckCallRejectNotify(@event, notification, userName);
                // The active-name list is created if needed before CheckActiveUser reads its
                // Count.
                DorriVoConstant.UserActiveNamelst = DorriVoConstant.UserActiveNamelst ?? new List<string>();
                CheckCanEndCall(@event);
            }
            if (!GlobalVariables.Instance.CallIsOn && GlobalVariables.Instance.InComingCall)
            {
                Logger.Instance.Info(_entityIdentification, "Call missed/disconnected hence we are ending call", true);
                Messenger.Default.Send(new CallNotification("Call missed", "endcall", 3000));
            }
        }

        /// <summary>
        /// "InAnotherCallNotification" is compared case-sensitively and gets the busy text.
        /// "callcutnotification" is compared in any case and gets the declined text. Other events
        /// show no toast.
        /// </summary>
        private void CheckCallRejectNotify(string @event, CallNotification notification, string userName)
        {
            if (@event == "InAnotherCallNotification")
            {
                notification.Message = userName + Resources.strIsBusyOnAnotherCall;
                notification.Type = @event;
                Messenger.Default.Send(notification);
            }
            else if (@event.ToLower() == "callcutnotification")
            {
                notification.Message = string.Format(Resources.strDeclinedTheCall, userName);
                notification.Type = @event?.ToLower();
                Messenger.Default.Send(notification);
            }
        }

        /// <summary>
        /// The call ends only when all three hold: a direct call with at most one participant, an
        /// event that is busy, decline, or drop, and the active-user check.
        /// </summary>
        private void CheckCanEndCall(string @event)
        {
            if (CheckParticipantCount() && CheckEvent(@event) && CheckActiveUser())
            {
                Logger.Instance.Info(_entityIdentification, "Call cut/disconnected hence we are ending call", true);
                Messenger.Default.Send(new CallNotification("end", "endcall", 3000));
            }
        }

        /// <summary>
        /// With more than one active name, every one must be on the disconnected list by count. For
        /// example, 3 active and 2 disconnected keeps the call, while 3 and 3 ends it. One or no
        /// active name always passes.
        /// </summary>
        private bool CheckActiveUser()
        {
            return DorriVoConstant.UserActiveNamelst.Count > 1 ? (DorriVoConstant.UserActiveNamelst.Count == DorriVoConstant.DisconnectedUserlst?.Count) : true;
        }

        private bool CheckEvent(string @event)
        {
            return @event == "InAnotherCallNotification" || @event.ToLower() == "callcutnotification" || @event.ToLower() == "calldroptoastnotification";
        }

        /// <summary>
        /// True for a direct call whose participant count is 1 or less, which includes 0.
        /// </summary>
        private bool CheckParticipantCount()
        {
            return GlobalVariables.Instance.DirectCall && (DorriVoConstant.ParticipantCount == 0 || DorriVoConstant.ParticipantCount <= 1);
        }

        private void HistoryRefresh()
        {
            Messenger.Default.Send(new HistoryRefresh(true));
            Messenger.Default.Send(new MeetingMessage("call"));
        }

        /// <summary>
        /// Answers an incoming call with a "generic" event telling the caller this user is in
        /// another call. The target is the call's owner_id, or userId when that is null.
        /// </summary>
        private async Task SendOnAnotherCall(string json)
        {
            try
            {
                var callData = JsonConvert.DeserializeObject<PostRoomDetailsModel>(json);
                if (callData != null && callData.data != null)
                {
                    var generic = new CutCallDetails()
                    {
                        @event = "generic",
                        data = new CutCall()
                        {
                            userId = callData.data.owner_id ?? callData.data.userId,
                            eventType = "InAnotherCallNotification",
                            name = GlobalVariables.Instance.UserProfile?.FullName,
                            phoneNo = GlobalVariables.Instance.UserProfile?.phoneNo,
                            ownId = GlobalVariables.Instance.UserProfile?._id,
                            roomKey = callData.data.room
                        }
                    };
                    // Null fields are left out of the JSON, so a missing profile or room produces
                    // no keys for them.
                    var result = JObject.FromObject(generic, new Newtonsoft.Json.JsonSerializer() { NullValueHandling = NullValueHandling.Ignore });
                    await _callingService.GenericDisconnectEvent(result.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// The transfer or add notice appears only on devices whose id is in deviceIds, carrying
        /// the payload's dorrivoId.
        /// </summary>
        private void AddTransferNotify(string message, bool isTransfer)
        {
            try
            {
                var ttt = JsonConvert.DeserializeObject<DropExistingCallSocketModel>(message);
                if (ttt?.data?.deviceIds?.Any(x => x == GlobalVariables.Instance.DeviceUUid) == true)
                {
                    Logger.Instance.Info(_entityIdentification, $"dorrivoId {ttt?.data?.dorrivoId},Current Dorrivoid {GlobalVariables.Instance.DorrivoId} isTransfer {isTransfer}", true);
                    Messenger.Default.Send(new ShowTransferCallMessageModel(isTransfer, ttt?.data?.dorrivoId));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        /// <summary>
        /// The voucher data is stored globally before it is broadcast, so receivers can also read
        /// it from BaseGlobalVariables.
        /// </summary>
        private void HandleSignUpVoucherEvent(string message)
        {
            try
            {
                var transferCallDetails = JsonConvert.DeserializeObject<VoucherEventResponseModel>(message);
                BaseGlobalVariables.Instance.VoucherDetails = transferCallDetails.data;
                Messenger.Default.Send(transferCallDetails.data);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }
    }
}
