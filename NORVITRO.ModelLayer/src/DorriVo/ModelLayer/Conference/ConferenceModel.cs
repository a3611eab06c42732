/*
 * Sends the leave and call-drop notifications for a conference through the injected conference and
 * calling services. LeaveConference builds a JSON payload with GetPayLoad and posts it to the
 * conference service. It then uses the host role, the from value and autoDisconnect to decide
 * which generic "CallDropToastNotification" events go out to the room. Recipient lists come from
 * the shared GlobalInstance caller-room users, leaving out the current user and ids already
 * listed. CallJoined separately reports disconnect state to the calling service. Every public
 * method catches and logs its exceptions, so callers never see a failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Socket;
using DorriVo.ModelLayer.Conference.Interfaces;
using NORVITRO.ModelLayer;
using NORVITRO.Services.Interfaces;

namespace DorriVo.ModelLayer.Conference
{
    /// <summary>
    /// Keeps no call state of its own; user, room, meeting and history data are read from
    /// GlobalInstance each time a method runs.
    /// </summary>
    public class ConferenceModel : BaseModel, IConferenceModel
    {
        private readonly IConferenceService _conferenceService;
        private readonly ICallingService _callingService;
        /// <summary>
        /// Tags every log entry this class writes with its source name.
        /// </summary>
        private readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "ConferenceModel" };

        public ConferenceModel(IConferenceService conferenceService, ICallingService callingService, IDialogService dialogService, IServiceUtility serviceUtility)
        {
            _conferenceService = conferenceService;
            _callingService = callingService;
        }

        /// <summary>
        /// Does nothing when no access token is set; otherwise reports the disconnect, with isEnded
        /// sent as isDisconnect.
        /// </summary>
        public async Task CallJoined(bool isEnded = false, bool showFeedbackPopup = false)
        {
            try
            {
                if (!string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    // With no user profile loaded, the guest user id is sent instead of a real
                    // one.
                    DisconnectData data = new DisconnectData()
                    {
                        userId = GlobalInstance.UserProfile?._id ?? DorriVoConstant.GuestUserId,
                        deviceId = GlobalInstance.DeviceUUid,
                        isDisconnect = isEnded,
                        showFeedbackPopup = showFeedbackPopup,
                    };
                    await _callingService.DisconnectActiveCall(data);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, nameof(CallJoined), ex, methodName: nameof(CallJoined));
            }
        }

        public async Task LeaveConference(CallRoomDetailsModel roomDetails, string from, bool autoDisconnect = false, bool isCoHost = false, bool isBreakoutSessionProgress = false)
        {
            try
            {
                // When no history id is set, the literal "VCRoom" is sent as the history id.
                string historyId = GlobalInstance.HistoryId ?? "VCRoom";
                Logger.Instance.Info(_entityIdentification, "historyId : " + historyId, methodName: nameof(LeaveConference));

                var payload = GetPayLoad(historyId, from, isBreakoutSessionProgress, roomDetails, autoDisconnect, isCoHost);
                await _conferenceService.LeaveConference(payload.ToString());

                // An empty from value marks a host-initiated leave; only in that case does the
                // host notify participants before the generic leave handling below.
                if (string.IsNullOrEmpty(from) && GlobalInstance.IsHost == true)
                {
                    await SendMessageToParticipants(roomDetails, autoDisconnect);
                }
                //if not auto Disconnect and not in breakout -> Join 2 call case
                await SendLeaveMessage(roomDetails, autoDisconnect, from);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_EditMeeting, ex, methodName: nameof(LeaveConference));
            }
        }

        /// <summary>
        /// Always includes autoDisconnect and historyId, then identifies the call either by
        /// meetingId or by roomID plus roomKey, never both. For example, with MeetingId empty and
        /// roomDetails null, both roomID and roomKey are sent as empty strings.
        /// </summary>
        private JObject GetPayLoad(string historyId, string from, bool isBreakoutSessionProgress,
                                    CallRoomDetailsModel roomDetails, bool autoDisconnect, bool isCoHost)
        {
            JObject payload = new JObject(
                                new JProperty("autoDisconnect", autoDisconnect),
                                new JProperty("historyId", historyId)
                            );
            if (!string.IsNullOrEmpty(GlobalInstance.MeetingId))
            {
                payload.Add("meetingId", GlobalInstance.MeetingId);
            }
            else
            {
                payload.Add("roomID", roomDetails != null ? roomDetails.roomid.ToString() : string.Empty);
                payload.Add("roomKey", roomDetails != null ? roomDetails.roomkey?.ToString() : string.Empty);
            }

            // A co-host counts as host only here, in the payload flags; other code checks IsHost
            // alone.
            if (string.IsNullOrEmpty(from) && (GlobalInstance.IsHost == true || isCoHost == true))
            {
                payload.Add("flow", "host");
                // isBREndAll is added only with the host flow; a breakout flag from a non-host or
                // with a non-empty from value is dropped.
                if (isBreakoutSessionProgress == true)
                {
                    payload.Add("isBREndAll", "yes");
                }
            }
            return payload;
        }

        /// <summary>
        /// With autoDisconnect true nothing is sent. A host notifies all participants, and a
        /// non-host notifies the owner only when from is "self"; any other from value sends
        /// nothing.
        /// </summary>
        private async Task SendLeaveMessage(CallRoomDetailsModel roomDetails, bool autoDisconnect, string from)
        {
            if (!autoDisconnect)
            {
                if (GlobalInstance.IsHost == true)
                {
                    await SendMessageToParticipants(roomDetails, autoDisconnect);
                }
                //in join 2 follow scenario if participant leave we need to notify host
                else if (from == "self")
                {
                    // Falls back to the current user's own id when the caller-room owner is
                    // unknown.
                    string ownerId = GlobalInstance.CallerRoomDetails?.data?.owner_id ?? GlobalInstance.UserProfile?._id;
                    await SendCallDropMessageToHost(ownerId, roomDetails?.roomkey, roomDetails?.roomid, "CallDropToastNotification");
                }
            }
        }

        /// <summary>
        /// Starts the recipient list with ownerId, then lets UpdateUserIds extend it before the
        /// event is serialized and sent.
        /// </summary>
        public async Task SendCallDropMessageToHost(string ownerId, string roomKey, string roomID, string eventName, bool incomingCall = false)
        {
            try
            {
                CutCallDetails cutCallDetails = new CutCallDetails
                {
                    data = new CutCall()
                    {
                        userId = GlobalInstance.UserProfile?._id,
                        name = GlobalInstance.UserProfile != null ? GlobalInstance.UserProfile?.FullName : DorriVoConstant.DisplayName,
                        phoneNo = GlobalInstance.UserProfile?.phoneNo,
                        ownId = GlobalInstance.UserProfile?._id,
                        roomKey = roomKey,
                        eventType = eventName,
                        historyId = GlobalInstance.HistoryId,
                        roomID = roomID,
                    },
                    @event = "generic"
                };

                cutCallDetails.data.userIds = new List<string>() { ownerId };

                UpdateUserIds(cutCallDetails, incomingCall);

                // Ignoring null values keeps missing profile fields, such as userId for a guest,
                // out of the JSON.
                JObject payload = JObject.FromObject(cutCallDetails, new JsonSerializer()
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                await _callingService.GenericDisconnectEvent(payload.ToString());
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(this._entityIdentification, GAConstants.GA_InsideCall, nameof(SendCallDropMessageToHost), ex, methodName: nameof(SendCallDropMessageToHost));
            }
        }

        /// <summary>
        /// For an incoming call there is no room user list, so only the current user's id is added.
        /// Otherwise room users are added only when the whole CallerRoomDetails.data.users chain is
        /// non-null.
        /// </summary>
        private void UpdateUserIds(CutCallDetails cutCallDetails, bool incomingCall)
        {
            if (incomingCall)
            {
                //in case of incoming we are not having records hence below logic have to run
                cutCallDetails.data.userIds.Add(GlobalInstance.UserProfile?._id);
            }
            else if (GlobalInstance.CallerRoomDetails != null &&
                     GlobalInstance.CallerRoomDetails.data != null &&
                     GlobalInstance.CallerRoomDetails.data.users != null)
            {
                AddCallUserIds(cutCallDetails);
            }
        }

        /// <summary>
        /// Requires CallerRoomDetails.data.users to be non-null; both callers check this first. It
        /// skips the current user and ids already present. For example, list [A] with users A, B
        /// and self gives [A, B].
        /// </summary>
        private void AddCallUserIds(CutCallDetails cutCallDetails)
        {
            foreach (var user in GlobalInstance.CallerRoomDetails.data.users)
            {
                if (GlobalInstance.UserProfile?._id != user.userId && !cutCallDetails.data.userIds.Any((string x) => x == user.userId))
                {
                    cutCallDetails.data.userIds.Add(user.userId);
                }
            }
        }

        private async Task SendMessageToParticipants(CallRoomDetailsModel roomDetails, bool autoDisconnect)
        {
            try
            {
                // Because of this guard, nothing is sent on an automatic disconnect, including
                // when LeaveConference calls this method directly.
                if (autoDisconnect == false && GlobalInstance.CallerRoomDetails != null)
                {
                    if (GlobalInstance.CallerRoomDetails?.data?.users != null)
                    {
                        // A null roomDetails throws here on roomkey; the catch below logs it and
                        // no event is sent.
                        CutCallDetails cutCallDetails = new CutCallDetails
                        {
                            data = new CutCall
                            {
                                name = GlobalInstance.UserProfile?.FullName,
                                phoneNo = GlobalInstance.UserProfile?.phoneNo,
                                ownId = GlobalInstance.UserProfile?._id,
                                roomKey = roomDetails.roomkey,
                                historyId = GlobalInstance.HistoryId,
                                eventType = "CallDropToastNotification"
                            },
                            @event = "generic"
                        };
                        // Starts empty, so unlike SendCallDropMessageToHost no owner id is seeded;
                        // recipients are only the room users other than the current user.
                        cutCallDetails.data.userIds = new List<string>();
                        AddCallUserIds(cutCallDetails);
                        JObject payload = JObject.FromObject(cutCallDetails, new JsonSerializer()
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
                        await _callingService.GenericDisconnectEvent(payload.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, "SendMessageToParticipants", ex, methodName: "SendMessageToParticipants");
            }
        }
    }
}
