/*
 * Sends video-call signalling requests to a backend over REST and turns the replies into simple
 * results. Each public method builds an endpoint from Constants.BaseEndPoint plus a route constant
 * and, except for the generic event, wraps its payload in an envelope object serialized with null
 * properties left out. It then posts the payload through the injected IRestClient and treats only
 * HTTP 200 as success. Failures and exceptions become null or false rather than propagating.
 * Placing and joining calls also write device details into the caller's CallDataModel and read and
 * update the shared BaseGlobalVariables singleton, which supplies login, profile, IP and device
 * values and receives the call's history id.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Socket;
using NORVITRO.Services.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    public class CallingService : ICallingService
    {
        /// <summary>
        /// Injected REST client that every request in this class goes through; protected, so
        /// derived classes share the same instance.
        /// </summary>
        protected readonly IRestClient client;

        /// <summary>
        /// Constructor to initialize the REST client
        /// </summary>
        public CallingService(IRestClient restClient)
        {
            client = restClient;
        }

        /// <summary>
        /// Places an outgoing call and returns the parsed reply, or null when callData is null, the
        /// status is not 200 or anything throws; isCallOn picks between the Call and Callv1 routes.
        /// </summary>
        public async Task<DirectCallResponseModel> DirectCall(CallDataModel callData, bool isCallOn = false)
        {
            Logger.Instance.Info(entityIdentification, "Start", isLogInRelease: false, nameof(DirectCall));
            DirectCallResponseModel result = null;
            string uri = string.Empty;
            try
            {
                if (callData == null)
                {
                    return result;
                }

                uri = Constants.BaseEndPoint + (isCallOn ? Constants.Call : Constants.Callv1);

                // The value is milliseconds since 1970-01-01 UTC, not seconds. For
                // example, 1.5 days after the epoch gives 129600000.
                TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                long secs = (long)t.TotalMilliseconds;
                // Clamps to zero, so a system clock set before the epoch cannot produce a negative
                // timestamp.
                secs = Math.Max(0, secs);
                callData.time = secs;


                // GetDirectCallDataModel changes callData in place and returns the same object, so
                // model.data and callData are one instance from here on.
                var model = new PostRoomDetailsModel()
                {
                    data = GetDirectCallDataModel(callData),
                    @event = "call"
                };
                // Clearing token and vcs after the model is built still removes them from the
                // request, because model.data is the same object and serialization happens only
                // below; moving this block after the JObject.FromObject call would send them.
                if (BaseGlobalVariables.Instance?.OTTLogin ?? false)
                {
                    callData.token = null;
                    callData.vcs = null;
                }

                // NullValueHandling.Ignore drops null properties, so the fields nulled in the
                // helper methods and above are omitted from the JSON instead of being sent as
                // null.
                var json = JObject.FromObject(model, new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                StringContent content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                // The JSON text is passed a second time as a string alongside the content,
                // together with the category and action strings.
                HttpResponseMessage callDetails = await client.PostAsync(uri, content, json.ToString(), GAConstants.GA_Chat, GAConstants.GA_VideoCall );
                Logger.Instance.Info(entityIdentification, "CallingService  DirectCall End", isLogInRelease: false, nameof(DirectCall));

                // Only 200 counts; any other status, including other 2xx codes, falls through to
                // return null.
                if (callDetails != null && callDetails?.StatusCode == HttpStatusCode.OK)
                {
                    result = JsonConvert.DeserializeObject<DirectCallResponseModel>(await callDetails.Content.ReadAsStringAsync());
                    // Uses the default isNullChecked of true, so a direct call always overwrites
                    // the global history id, even with an empty value.
                    UpdateBaseGlobalVariablesHistoryId(result.historyId);
                    return result;
                }
               
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_VideoCall, GAConstants.GA_VideoCall, ex, uri, nameof(DirectCall));
                return result;
            }

            return result;
        }

        /// <summary>
        /// Joins an existing call as a registered user or a guest and returns the parsed reply or
        /// null; eventCategory and eventAction go to the client and to error logging. A null
        /// callData fails inside GetJoinCallDataModel, lands in the catch block and yields null.
        /// </summary>
        public async Task<DirectCallResponseModel> JoinCall(CallDataModel callData, string eventCategory, string eventAction, bool transferCall = false)
        {
            Logger.Instance.Info(entityIdentification, "Start", isLogInRelease: false, nameof(JoinCall));
            string uri = string.Empty;
            DirectCallResponseModel result = null;
            try
            {
                uri = GetJoinCallUri();

                var joinDataModel = GetJoinCallDataModel(transferCall, callData);

                // Unlike DirectCall, no event name is set here, so with nulls ignored the envelope
                // carries only data.
                var model = new PostRoomDetailsModel() { data = joinDataModel };
                var json = JObject.FromObject(model, new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                StringContent content = new StringContent(json.ToString(), Encoding.UTF8, "application/json" );
                HttpResponseMessage joinCallResponse =await client.PostAsync(uri, content, json.ToString(), eventCategory, eventAction);
                Logger.Instance.Info(entityIdentification, "End", isLogInRelease: false, nameof(JoinCall));

                if (joinCallResponse != null && joinCallResponse.StatusCode == HttpStatusCode.OK)
                {
                    result = JsonConvert.DeserializeObject<DirectCallResponseModel>(await joinCallResponse.Content.ReadAsStringAsync());
                    // Overwrites the global history id only when none is stored yet. For example,
                    // stored "A" and reply "B" leaves "A", while stored empty and reply "B" stores
                    // "B".
                    UpdateBaseGlobalVariablesHistoryId(result.historyId, string.IsNullOrEmpty(BaseGlobalVariables.Instance?.HistoryId));
                    return result;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, eventCategory, eventAction, ex, uri, nameof(JoinCall));
                return result;
            }

            return result;
        }

        /// <summary>
        /// Posts a call acceptance wrapped in a CallAccept envelope and returns true only on HTTP
        /// 200; any other status or exception gives false.
        /// </summary>
        public async Task<bool> CallAccept(CallAcceptData callAccept, string eventCategory, string eventAction)
        {
            Logger.Instance.Info(entityIdentification, "Start", isLogInRelease: false, nameof(CallAccept));

            try
            {
                string uri = Constants.BaseEndPoint + Constants.CallAccept;

                var model = new CallAccept()
                {
                    data = callAccept
                };

                var json = JObject.FromObject(model, new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                StringContent content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                HttpResponseMessage callAcceptResponse = await client.PostAsync(uri, content, json.ToString(), eventCategory, eventAction);
                Logger.Instance.Info(entityIdentification, "End", isLogInRelease: false, nameof(CallAccept));

                if (callAcceptResponse != null && callAcceptResponse.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, eventCategory, eventAction, ex, methodName: nameof(CallAccept));
                return false;
            }

            return false;
        }

        /// <summary>
        /// Posts a disconnect for the active call in a DisconnectActiveCall envelope; true only on
        /// HTTP 200, false otherwise or on exception.
        /// </summary>
        public async Task<bool> DisconnectActiveCall(DisconnectData disconnectData)
        {
            Logger.Instance.Info(entityIdentification, "Start", isLogInRelease: false, nameof(DisconnectActiveCall));

            try
            {
                string uri = Constants.BaseEndPoint + Constants.DisconnectActiveCall;

                var model = new DisconnectActiveCall()
                {
                    data = disconnectData
                };

                var json = JObject.FromObject(model, new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                StringContent content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                HttpResponseMessage disconnectActiveCallResponse = await client.PostAsync(uri, content, json.ToString(), GAConstants.GA_Chat, GAConstants.GA_VideoCall);
                Logger.Instance.Info(entityIdentification, "End", isLogInRelease: false, nameof(DisconnectActiveCall));

                if (disconnectActiveCallResponse != null && disconnectActiveCallResponse.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_GroupVideoCall, GAConstants.GA_VideoCallCompleted, ex, methodName: nameof(DisconnectActiveCall));
                return false;
            }

            return false;
        }

        /// <summary>
        /// Reports that the user is engaged in a call via a UserEngagedInCall envelope; true only
        /// on HTTP 200, false otherwise or on exception.
        /// </summary>
        public async Task<bool> UserEngagedInCall(UserEngagedData userEngagedData)
        {
            Logger.Instance.Info(entityIdentification, "Start", isLogInRelease: false, nameof(UserEngagedInCall));

            try
            {
                string uri = Constants.BaseEndPoint + Constants.UserEngagedInCall;

                var model = new UserEngagedInCall()
                {
                    data = userEngagedData
                };

                var json = JObject.FromObject(model, new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                StringContent content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                HttpResponseMessage userEngagedInCallResponse = await client.PostAsync(uri, content, json.ToString(), GAConstants.GA_Chat, GAConstants.GA_VideoCall);
                Logger.Instance.Info(entityIdentification, "End", isLogInRelease: false, nameof(UserEngagedInCall));

                if (userEngagedInCallResponse != null && userEngagedInCallResponse.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_Home, GAConstants.GA_NewMeetingStarted, ex, methodName: nameof(UserEngagedInCall));
                return false;
            }

            return false;
        }

        /// <summary>
        /// Sends a caller-built JSON string unchanged to the generic route, with no envelope and no
        /// null filtering. A null payLoad throws inside the try block and yields false.
        /// </summary>
        public async Task<bool> GenericDisconnectEvent(string payLoad)
        {
            Logger.Instance.Info(entityIdentification, "Start", isLogInRelease: false, nameof(GenericDisconnectEvent));

            try
            {
                string uri = Constants.BaseEndPoint + Constants.Generic;

                StringContent content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json" );
                HttpResponseMessage response = await client.PostAsync(uri, content, payLoad.ToString(), GAConstants.GA_Chat, GAConstants.GA_VideoCall);
                Logger.Instance.Info(entityIdentification, "End", isLogInRelease: false, nameof(GenericDisconnectEvent));

                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_EndMeeting, ex, methodName: nameof(GenericDisconnectEvent));
                return false;
            }

            return false;
        }

        #region PRIVATE METHODS
        /// <summary>
        /// A present UserProfile selects the registered-user join route; otherwise the guest join
        /// route is used.
        /// </summary>
        private string GetJoinCallUri()
        {
            return Constants.BaseEndPoint + (BaseGlobalVariables.Instance?.UserProfile != null ? Constants.JoinCall : Constants.GuestJoincall);
        }

        /// <summary>
        /// Mutates and returns the caller's own object, so after JoinCall the caller's callData
        /// holds these values. The room fields and room_pin are nulled so that, with nulls ignored,
        /// they are left out of the join payload.
        /// </summary>
        private CallDataModel GetJoinCallDataModel(bool transferCall, CallDataModel callData)
        {
            callData.machineIp = BaseGlobalVariables.Instance?.IpAddress ?? string.Empty;
            callData.participantEndPointType = "Windows";
            callData.participantEndPointName = BaseGlobalVariables.Instance?.DeviceType ?? string.Empty;
            callData.room_id = null;
            callData.room = null;
            callData.callurl = null;
            callData.extension = null;
            callData.room_pin = null;
            // transferCall is set here only; the direct-call model never sets it.
            callData.transferCall = transferCall;

            return callData;
        }
        /// <summary>
        /// Same device stamping as the join model, but it clears owner_id instead of room_pin and
        /// leaves transferCall unchanged.
        /// </summary>
        private CallDataModel GetDirectCallDataModel(CallDataModel callData)
        {
            callData.machineIp = BaseGlobalVariables.Instance?.IpAddress ?? string.Empty;
            callData.participantEndPointType = "Windows";
            callData.participantEndPointName = BaseGlobalVariables.Instance?.DeviceType ?? string.Empty;
            callData.room_id = null;
            callData.room = null;
            callData.callurl = null;
            callData.extension = null;
            callData.owner_id = null;

            return callData;
        }

        /// <summary>
        /// isNullChecked acts as a permission flag: when false the stored id is kept. An empty
        /// historyId is still logged, with isLogInRelease true, whether or not it was stored.
        /// </summary>
        private void UpdateBaseGlobalVariablesHistoryId(string historyId, bool isNullChecked = true)
        {
            if (BaseGlobalVariables.Instance != null && isNullChecked)
            {
                BaseGlobalVariables.Instance.HistoryId = historyId;
            }

            if (string.IsNullOrEmpty(historyId))
            {
                Logger.Instance.Info(entityIdentification, "historyId is empty", isLogInRelease: true, nameof(UpdateBaseGlobalVariablesHistoryId));
            }
        }

        #endregion

        #region GET INVITEDPARTICIPANTS

        /// <summary>
        /// Fetches the participants invited to a call by appending historyid directly to the
        /// endpoint path. It returns null on a non-200 reply, a blank body or an exception.
        /// </summary>
        public async Task<InvitedParticipantList> GetJoinInvitedParticipants(string historyid)
        {
            InvitedParticipantList invitedParticipants = null;
            // The URI is built before the try block so the catch block can log it.
            string uri = Constants.BaseEndPoint + Constants.InvitedParticipantsEndPoint + historyid;
            try
            {
                HttpResponseMessage response = await client.GetAsync(uri, "GetInvitedParticipants", "InvitedParticipants", false);

                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    // A blank or whitespace-only body yields null rather than being handed to the
                    // deserializer.
                    invitedParticipants = !string.IsNullOrWhiteSpace(result) ? JsonConvert.DeserializeObject<InvitedParticipantList>(result) : null;
                    return invitedParticipants;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, "GetInvitedParticipants", "InvitedParticipants", ex, uri, nameof(GetJoinInvitedParticipants));
            }

            return invitedParticipants;
        }

        #endregion

        /// <summary>
        /// Static, so every instance logs under the same entity name.
        /// </summary>
        private static IEntityIdentification entityIdentification = new EntityIdentification { EntityName = nameof(CallingService) };
    }
}
