/*
 * Wraps a set of conference-room REST calls (guest login, own status, participant list, co-host
 * and hand-raise changes, screen share, audio and video mute, removal, participant type, audio
 * level) behind one injected client. Nearly every public method follows the same path: build a
 * JSON payload, POST it through the client, turn the HTTP response into a ServiceResult, and
 * convert any exception into HasError plus the exception message rather than letting it escape.
 * Guest callers are routed to separate guest endpoints when no user profile is present in the
 * global variables. Screen sharing keeps a per-instance started or stopped state that each start
 * or stop call checks before posting and updates from the outcome.
 */
namespace NORVITRO.Services
{
    #region namespaces

    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;

    using DorriVo.Common;
    using DorriVo.Constant;
    using DorriVo.Entities.Enums;
    using DorriVo.Entities.RequestModels.Conference;
    using DorriVo.Entities.Ui;

    using NORVITRO.Services.Interfaces;
    using NORVITRO.Services.Models;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    #endregion


    /// <summary>
    /// Room Connect Status Class
    /// </summary>
    public class RoomConnectStatus : IRoomConnectStatus
    {
        #region private fields     
        /// <summary>
        /// Static, so every instance tags its log lines with the same entity name.
        /// </summary>
        private static IEntityIdentification entityIdentification = new EntityIdentification { EntityName = "RoomConnectStatus" };
        #endregion

        #region variables

        /// <summary>
        /// Injected once through the constructor and used for every POST in this class; its
        /// PostAsync takes the URI, the HTTP content, the raw payload text and two name labels.
        /// </summary>
        protected readonly IRestClient client;
        /// <summary>
        /// Per-instance screen share state, starting as Stopped. Only ShareScreenCheck changes it,
        /// and GetActionState reads it to warn about a start while already started or a stop while
        /// already stopped.
        /// </summary>
        private ScreenShareStatus _currentScreenShareState = ScreenShareStatus.Stopped;

        #endregion

        #region Ctor
        /// <summary>
        /// Initialize the Room Connect Status
        /// </summary>
        public RoomConnectStatus(IRestClient restClient)
        {
            // The client is stored without a null check, so a null client only shows up later, as
            // an exception that the per-call catch blocks turn into an error result.
            client = restClient;
        }
        #endregion

        #region public methods
        /// <summary>
        /// This method is used to set jwt and userid of the guest
        /// </summary>
        /// <param name="guestLogin"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> Guestlogin(GuestLogin guestLogin)
        {
            // return data
            ServiceResult<bool> result = new ServiceResult<bool>
            {
                Data = false
            };
            // Data starts false and only becomes true once the generic parser sees an HTTP 200, so
            // any earlier failure returns false.
            Logger.Instance.Info(entityIdentification, "Started");
            string uri = Constants.BaseEndPoint + Constants.GuestLogin;
            try
            {
                // With NullValueHandling.Ignore, properties of guestLogin that are null are left
                // out of the JSON entirely instead of being sent as null.
                JObject payload = JObject.FromObject(guestLogin, new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                var jsonPayload = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, jsonPayload, payload.ToString(), "Guestlogin", "Guestlogin");
                await ParseGenricResponseAsync(response, result);

                // The token and guest user id are stored only when the generic parser saw HTTP
                // 200, so a failed login leaves any earlier values in these shared static fields
                // untouched.
                if (result.Data)
                {
                    string responseString = await response.Content.ReadAsStringAsync();
                    // The body is parsed twice, once per key; both values go into static fields on
                    // DorriVoConstant rather than into the returned result.
                    DorriVoConstant.Accesstoken = JObject.Parse(responseString)["jwt"].ToString();
                    DorriVoConstant.GuestUserId = JObject.Parse(responseString)["guestUserId"].ToString();
                }
            }
            catch (Exception ex)
            {
                // The URI is passed along so the error log records which endpoint was being
                // called.
                GenricException(result, ex, GAConstants.GA_InsideCall, "Guestlogin", uri);
            }
            Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }

        /// <summary>
        /// Realtime status update for roomconnect
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> UpdateMyStatus(DorriVoUpdateParticipant participant, bool isGuest = false, bool isRefresh = false, bool reConnect = false)
        {
            ServiceResult<bool> result = new ServiceResult<bool>
            {
                Data = false
            };
            Logger.Instance.Info(entityIdentification, "Started");
            // The URI starts as the bare base endpoint so that, if building the full URI throws,
            // the catch still has something to log.
            string uri = Constants.BaseEndPoint;
            try
            {
                // Picks the member or guest status endpoint and may add a reconnect query string.
                uri = GetUpdateMyStatusUri(isGuest, reConnect, uri);

                JObject payload = JObject.FromObject(participant, new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                //On refresh, camera, mic and hand raise status are left out to avoid flipping them
                if (isRefresh)
                {
                    // Descendants walks the whole payload tree, so matching properties are removed
                    // at any depth, and StartsWith also matches longer names that begin with these
                    // prefixes. ToList collects the matches before any are removed, so the tree is
                    // not changed while it is being walked.
                    payload.Descendants().OfType<JProperty>()
                        .Where(attr => attr.Name.StartsWith("cameraStatus") || attr.Name.StartsWith("isHandRaise")
                        || attr.Name.StartsWith("micStatus")).ToList()
                        .ForEach(attr => attr.Remove());
                }


                var jsonPayload = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, jsonPayload, payload.ToString(), "UpdateMyStatus", "UpdateMyStatus");

                // Only an exact HTTP 200 counts as success here; the body must then also carry a
                // true "success" flag before Data becomes true.
                if (GetParticipantsSuccessStatusCode(response))
                {
                    result = await ParseUpdateMyStatusResponseAsync(response, result);
                }
                else
                {
                    string responseString = await response?.Content?.ReadAsStringAsync();
                    result.HasError = true;
                    result.Message = CommonUtility.GetErrorMessage(responseString);

                    // ErrorCode carries the numeric HTTP status, for example 404 for Not Found,
                    // and falls back to 0 when there is no response.
                    int statusCodeValue = (int?)response?.StatusCode ?? 0;
                    result.ErrorCode = statusCodeValue;

                    Logger.Instance.LogError(entityIdentification, $"UpdateMyStatus Failed {responseString}");
                }
            }
            catch (Exception ex)
            {
                GenricException(result, ex, GAConstants.GA_InsideCall, "UpdateMyStatus", uri);
            }
            Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }

        /// <summary>
        /// To get list of participants status
        /// </summary>
        /// <param name="dorrivoId"></param>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public async Task<ServiceResult<DorriVoParticipants>> GetParticipantsList(string dorrivoId, string roomId, string roomPin, string sortkey = "atoz", string participantId = null)
        {
            // Data is pre-filled with an empty participants object so that callers get a non-null
            // value even on error or an empty reply.
            var dorriVoParticipants = new DorriVoParticipants();
            ServiceResult<DorriVoParticipants> result = new ServiceResult<DorriVoParticipants>
            {
                Data = dorriVoParticipants
            };
            Logger.Instance.Info(entityIdentification, "Started");
            string uri = string.Empty;
            try
            {
                uri = Constants.BaseEndPoint + Constants.GetParticipantStatus;
                // Without a logged-in user profile the call goes to the guest variant, for example
                // BaseEndPoint + GetParticipantStatus + "/guest".
                uri = BaseGlobalVariables.Instance?.UserProfile == null ? uri + "/guest" : uri;

                // A JObject built from JProperty values keeps nulls, so participantId is sent as
                // JSON null when it is not given, unlike the FromObject payloads that drop nulls.
                // sortkey defaults to "atoz".
                JObject payload = new JObject(
                       new JProperty("roomID", roomId),
                       new JProperty("roomPin", roomPin),
                       new JProperty("dorrivoId", dorrivoId),
                       new JProperty("sortkey", sortkey),
                       new JProperty("participantId", participantId)
                       );

                var jsonPayload = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, jsonPayload, payload.ToString(), "GetParticipantsList", "GetParticipantsList");

                if (GetParticipantsSuccessStatusCode(response))
                {
                    var responceString = await response.Content?.ReadAsStringAsync();
                    // An empty body or "[]" leaves Data as the empty DorriVoParticipants created
                    // above, never null, so callers can read it without a null check.
                    if (!string.IsNullOrEmpty(responceString) && responceString != "[]")
                    {
                        // Any non-empty body other than "[]" replaces the pre-filled object;
                        // malformed JSON throws here and ends up as an error result through the
                        // catch.
                        result.Data = JsonConvert.DeserializeObject<DorriVoParticipants>(responceString);
                    }
                }
                else
                {
                    // When there is no response at all, the message is built from an empty string.
                    string responseString = (response != null) ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = CommonUtility.GetErrorMessage(responseString);
                }
            }
            catch (Exception ex)
            {
                GenricException(result, ex, GAConstants.GA_InsideCall, "GetParticipantsList", uri);
            }
            Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }

        private bool GetParticipantsSuccessStatusCode(HttpResponseMessage response)
        {
            // IsSuccessStatusCode accepts any 2xx code, but the extra equality check narrows
            // success to exactly 200, so a 201 or 204 reply is treated as a failure by every
            // caller.
            return (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK);
        }

        /// <summary>
        /// Update status of the host or handraise
        /// </summary>
        /// <param name="dorrivoId"></param>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> UpdateCoHostOrHandRaise(string dorrivoId, string roomID, string roomPin, string[] coHosts = null, string[] handsDownParticipantIds = null, bool hostAdd = false, bool allHandsDown = false)
        {
            ServiceResult<bool> result = new ServiceResult<bool>
            {
                Data = false
            };
            Logger.Instance.Info(entityIdentification, "Started");
            try
            {
                string uri = Constants.BaseEndPoint + Constants.UpdateCoHostOrHandRaise;
                // The payload always holds the room id, pin and dorrivoId; the co-host, hands-down
                // and all-hands-down parts are added only when they are supplied.
                JObject payload = AddPayloadToCoHostOrHandRaiseRequest(roomID, roomPin, dorrivoId, coHosts, hostAdd, handsDownParticipantIds, allHandsDown);

                var jsonPayload = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");

                var response = await client.PostAsync(uri, jsonPayload, payload.ToString(), "UpdateCoHostOrHandRaise", "UpdateCoHostOrHandRaise");

                if (GetParticipantsSuccessStatusCode(response))
                {
                    // The response parser replaces Data with the server's "success" flag and may
                    // copy a server message into the result, but it never sets HasError.
                    result = await ParseCoHostOrHandRaiseResponceAsync(response, result);
                }
                else
                {
                    string responseString = (response != null) ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = CommonUtility.GetErrorMessage(responseString);
                }
            }
            catch (Exception ex)
            {
                // Unlike most other catch blocks, this one does not pass the URI, so it is not
                // included in the error log.
                GenricException(result, ex, GAConstants.GA_InsideCall, "UpdateCoHostOrHandRaise");
            }
            Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }

        /// <summary>
        /// Share screen
        /// </summary>
        /// <param name="dorrivoId"></param>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public async Task<ServiceResult<ScreenShareInfo>> ShareScreenCheck(string dorrivoId, string participantUri, ScreenShareCheckAction action, bool isForWhiteboard = false)
        {
            // Data is pre-filled with an empty ScreenShareInfo and replaced by the deserialized
            // reply when the server answers with HTTP 200.
            ScreenShareInfo screenShareObj = new ScreenShareInfo();
            ServiceResult<ScreenShareInfo> result = new ServiceResult<ScreenShareInfo>
            {
                Data = screenShareObj
            };
            string logMessage = $"Started for {action}";
            Logger.Instance.Info(entityIdentification, logMessage, true);
            try
            {
                string actionStr = string.Empty;
                // Any warning recorded here (already started, already stopped, unknown action)
                // sets HasError and a message but does not stop the request. A later successful
                // reply resets HasError to false, and the state-warning message stays on the
                // result.
                GetActionState(action, result, isForWhiteboard, out actionStr);
                string uri = Constants.BaseEndPoint + Constants.ShareScreenCheck;
                // Same guest routing as the participant list: no user profile means the "/guest"
                // suffix.
                uri = BaseGlobalVariables.Instance?.UserProfile == null ? uri + "/guest" : uri;

                JObject payload = new JObject(
                    new JProperty("participantUri", participantUri),
                    new JProperty("action", actionStr),
                    new JProperty("dorrivoId", dorrivoId));

                var jsonPayload = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                var httpresponse = await client.PostAsync(uri, jsonPayload, payload.ToString(), "ShareScreenCheck", "ShareScreenCheck");

                if (GetParticipantsSuccessStatusCode(httpresponse))
                {
                    var responseString = await httpresponse.Content.ReadAsStringAsync();
                    result.Data = JsonConvert.DeserializeObject<ScreenShareInfo>(responseString);

                    // A 200 reply is still treated as a failure unless its body deserializes with
                    // success exactly true, so a missing or false flag leaves the stored state
                    // unchanged.
                    if (result?.Data?.success != true)
                    {
                        result.HasError = true;
                        result.Message = CommonUtility.GetErrorMessage(responseString);
                        logMessage = $"Failed to {action} screen share. DorriVoID {dorrivoId}, ParticipantURI {participantUri} and error message is {responseString}";
                        Logger.Instance.LogWarningMessage(entityIdentification, logMessage);
                    }
                    else
                    {
                        result.HasError = false;
                        // The stored state follows only a confirmed outcome: a successful Start
                        // sets Started, and a successful Stop sets Stopped.
                        _currentScreenShareState = (action == ScreenShareCheckAction.Start) ? ScreenShareStatus.Started : ScreenShareStatus.Stopped;
                    }
                }
                else
                {
                    string errorMessage = (httpresponse != null) ? await httpresponse?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = CommonUtility.GetErrorMessage(errorMessage, true);
                    // Any non-200 reply forces the state back to Stopped, whatever the action was,
                    // so the next Start call is not reported as already running.
                    _currentScreenShareState = ScreenShareStatus.Stopped;
                    logMessage = $"Failed to {action} screen share. DorriVoID {dorrivoId}, ParticipantURI {participantUri} and error message is {errorMessage}";
                    Logger.Instance.LogWarningMessage(entityIdentification, logMessage);
                }
            }
            catch (Exception ex)
            {
                GenricException(result, ex, GAConstants.GA_InsideCall, "ShareScreenCheck");
                // An exception also resets the state to Stopped, for the same reason as an HTTP
                // failure.
                _currentScreenShareState = ScreenShareStatus.Stopped;
            }
            logMessage = $"Completed for {action}";
            Logger.Instance.Info(entityIdentification, logMessage ,true);
            return result;
        }

        /// <summary>
        /// Audio Mute
        /// </summary>
        /// <param name="dorrivoId"></param>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> AudioMute(string dorrivoId, string roomId, string participantId, bool mute)
        {
            ServiceResult<bool> result = new ServiceResult<bool>
            {
                Data = false
            };
            Logger.Instance.Info(entityIdentification, "Started");
            try
            {
                string uri = Constants.BaseEndPoint + Constants.AudioMute;

                JObject payload = new JObject(
                    new JProperty("participantId", participantId),
                     new JProperty("dorrivoId", dorrivoId),
                    new JProperty("roomID", roomId),
                    new JProperty("audio", mute)
                    );

                var jsonPayload = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, jsonPayload, payload.ToString(), "AudioMute", "AudioMute");
                // The generic parser sets Data to true only for HTTP 200. If the response or its
                // content is null, it leaves the result unchanged, so Data stays false and
                // HasError stays false.
                await ParseGenricResponseAsync(response, result);
            }
            catch (Exception ex)
            {
                GenricException(result, ex, GAConstants.GA_InsideCall, "AudioMute");
            }
            Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }

        /// <summary>
        /// Generic VideoMute
        /// </summary>
        /// <param name="dorrivoId"></param>
        /// <param name="roomId"></param>
        /// <param name="participantId"></param>
        /// <param name="mute"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> VideoMute(string dorrivoId, string roomId, string participantId, bool mute)
        {
            ServiceResult<bool> result = new ServiceResult<bool>
            {
                Data = false
            };
            Logger.Instance.Info(entityIdentification, "Started");
            try
            {
                string uri = Constants.BaseEndPoint + Constants.VideoMute;

                JObject payload = new JObject(
                    new JProperty("participantId", participantId),
                     new JProperty("dorrivoId", dorrivoId),
                    new JProperty("roomID", roomId),
                    new JProperty("video", mute)
                    );

                var jsonPayload = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, jsonPayload, payload.ToString(), "VideoMute", "VideoMute");
                await ParseGenricResponseAsync(response, result);
            }
            catch (Exception ex)
            {
                GenricException(result, ex, GAConstants.GA_InsideCall, "VideoMute");
            }
            Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }

        /// <summary>
        /// Host only mute for everyone
        /// </summary>
        /// <param name="dorrivoId"></param>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> AudioAll(string dorrivoId, string roomId, bool mute, bool hard)
        {
            ServiceResult<bool> result = new ServiceResult<bool>
            {
                Data = false
            };
            Logger.Instance.Info(entityIdentification, "Started");
            try
            {
                string uri = Constants.BaseEndPoint + Constants.AudioAll;

                // Room-wide call with no participant id; "hard" is forwarded as given next to the
                // audio flag.
                JObject payload = new JObject(
                     new JProperty("dorrivoId", dorrivoId),
                     new JProperty("roomID", roomId),
                     new JProperty("audio", mute),
                     new JProperty("hard", hard)
                    );

                var jsonPayload = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                // The log and analytics labels come from the MuteAll resource string rather than a
                // literal, unlike the other calls.
                var response = await client.PostAsync(uri, jsonPayload, payload.ToString(), DorriVo.Common.Properties.Resources.MuteAll, DorriVo.Common.Properties.Resources.MuteAll);
                await ParseGenricResponseAsync(response, result);
            }
            catch (Exception ex)
            {
                GenricException(result, ex, GAConstants.GA_InsideCall, DorriVo.Common.Properties.Resources.MuteAll);
            }
            Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }

        /// <summary>
        /// Host only mute for everyone
        /// </summary>
        /// <param name="dorrivoId"></param>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> VideoAll(string dorrivoId, string roomId, bool mute, bool hard)
        {
            ServiceResult<bool> result = new ServiceResult<bool>
            {
                Data = false
            };
            Logger.Instance.Info(entityIdentification, "Started");
            try
            {
                string uri = Constants.BaseEndPoint + Constants.VideoAll;

                // Video counterpart of AudioAll, built the same way with the same "hard" flag.
                JObject payload = new JObject(
                     new JProperty("dorrivoId", dorrivoId),
                     new JProperty("roomID", roomId),
                     new JProperty("video", mute),
                     new JProperty("hard", hard)
                    );

                var jsonPayload = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, jsonPayload, payload.ToString(), "VideoAll", "VideoAll");
                await ParseGenricResponseAsync(response, result);
            }
            catch (Exception ex)
            {
                GenricException(result, ex, GAConstants.GA_InsideCall, "VideoAll");
            }
            Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }

        /// <summary>
        /// Remove Participant
        /// </summary>
        /// <param name="dorrivoId"></param>
        /// <param name="participantId"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> RemoveParticipant(string dorrivoId, string participantId)
        {
            ServiceResult<bool> result = new ServiceResult<bool>
            {
                Data = false
            };
            Logger.Instance.Info(entityIdentification, "Started");
            try
            {
                string uri = Constants.BaseEndPoint + Constants.RemoveParticipant;

                JObject payload = new JObject(
                     new JProperty("participantID", participantId),
                     new JProperty("dorrivoId", dorrivoId)
                    );

                var jsonPayload = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, jsonPayload, payload.ToString(), "RemoveParticipant", "RemoveParticipant");
                await ParseGenricResponseAsync(response, result);
            }
            catch (Exception ex)
            {
                GenricException(result, ex, GAConstants.GA_InsideCall, "RemoveParticipant");
            }
            Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }


        private void GetActionState(ScreenShareCheckAction action, ServiceResult<ScreenShareInfo> result, bool isForWhiteboard, out string actionStr)
        {
            // actionStr is cleared first, so the default branch leaves it empty and an empty
            // "action" value is still sent in the payload.
            actionStr = string.Empty;
            switch (action)
            {
                case ScreenShareCheckAction.Start:
                    // A Start while the stored state is already Started adds a warning and an
                    // error flag, but still sets actionStr to "start".
                    if (_currentScreenShareState == ScreenShareStatus.Started)
                    {
                        Logger.Instance.LogWarningMessage(entityIdentification, "Share screen is already running, API called in invalid state");
                        result.HasError = true;
                        result.Message = "Screen share is already running";
                    }
                    actionStr = "start";
                    break;
                case ScreenShareCheckAction.Stop:
                    // A Stop while already Stopped is flagged only when the call is not for a
                    // whiteboard, so whiteboard stops never raise this warning.
                    if (_currentScreenShareState == ScreenShareStatus.Stopped && !isForWhiteboard)
                    {
                        Logger.Instance.LogWarningMessage(entityIdentification, "Share screen is already stopped, API called in invalid state");
                        result.HasError = true;
                        result.Message = "Screen share is already stopped";
                    }
                    actionStr = "stop";
                    break;
                default:
                    Logger.Instance.LogWarningMessage(entityIdentification, $"Share screen is in invalid state! {action}");
                    result.HasError = true;
                    result.Message = "Screen share is in invalid state";
                    break;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Generic ParseResponse
        /// </summary>
        /// <param name="response"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private async Task ParseGenricResponseAsync(HttpResponseMessage response, dynamic result)
        {
            if (response?.Content != null)
            {
                var responseString = await response.Content?.ReadAsStringAsync();
                // Success requires a 2xx status that is exactly 200; any other status copies an
                // error message taken from the body into the result.
                if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    result.Data = true;
                }
                else
                {
                    result.HasError = true;
                    result.Message = CommonUtility.GetErrorMessage(responseString);
                }
            }
        }

        /// <summary>
        /// To create body of CoHostOcHandRaise Request
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="hostAdd"></param>
        /// <param name="coHosts"></param>
        /// <param name="handsDownParticipantIds"></param>
        /// <returns></returns>
        private JObject AddPayloadToCoHostOrHandRaiseRequest(string roomId, string roomPin, string dorrivoId, string[] coHosts, bool hostAdd, string[] handsDownParticipantIds, bool allHandsDown)
        {
            // For example, coHosts ["a","b"] with hostAdd true adds "coHostsAdded": ["a","b"],
            // while hostAdd false would use "coHostsRemoved". A null or empty array adds no key at
            // all.
            JObject payload = new JObject(new JProperty("roomID", roomId), new JProperty("roomPin", roomPin), new JProperty("dorrivoId", dorrivoId));

            if (coHosts != null && coHosts.Any())
            {
                payload.Add(new JProperty((hostAdd) ? "coHostsAdded" : "coHostsRemoved", coHosts));
            }

            if (handsDownParticipantIds != null && handsDownParticipantIds.Any())
            {
                payload.Add(new JProperty("handsDownParticipantIds", handsDownParticipantIds));
            }

            // allHandsDown is added only when true, so a false value is never sent.
            if (allHandsDown)
            {
                payload.Add(new JProperty("allHandsDown", true));
            }


            return payload;
        }

        /// <summary>
        /// To parse the response CoHostOrHandRaise
        /// </summary>
        /// <param name="response"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private async Task<ServiceResult<bool>> ParseCoHostOrHandRaiseResponceAsync(HttpResponseMessage response, ServiceResult<bool> result)
        {
            var responceString = await response.Content.ReadAsStringAsync();
            // When "success" is absent, Data keeps its earlier value, which is false from the
            // caller.
            var res = JObject.Parse(responceString)["success"];
            if (res != null)
            {
                // The token text is "True" or "False" for a JSON boolean, and bool.Parse accepts
                // either casing.
                result.Data = bool.Parse(res.ToString());
            }
            // These are substring checks on the raw body, so they match the word anywhere in it,
            // not only as a key. "errors" takes priority over "message", and a message is copied
            // even when success is true.
            if (responceString.Contains("errors"))
            {
                result.Message = JObject.Parse(responceString)["errors"].ToString();
            }
            else if (responceString.Contains("message"))
            {
                result.Message = JObject.Parse(responceString)["message"].ToString();
            }

            return result;
        }

        /// <summary>
        /// Update the participant type of the user
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> UpdateParticipantType(ParticipantType participantType)
        {
            ServiceResult<bool> result = new ServiceResult<bool>
            {
                Data = false
            };
            Logger.Instance.Info(entityIdentification, "Started");
            string uri = Constants.BaseEndPoint;

            try
            {
                // The URI is extended inside the try so that the catch below logs the same URI
                // that was used for the request.
                uri += Constants.ParticipantType;

                JObject payload = JObject.FromObject(participantType, new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore
                });


                var jsonPayload = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                // The call is labelled "UpdateMyStatus" for the client, not with this method's own
                // name.
                var response = await client.PostAsync(uri, jsonPayload, payload.ToString(), "UpdateMyStatus", "UpdateMyStatus");

                // No status-code check is made first: the body's "success" flag alone decides the
                // outcome, whatever the HTTP status.
                result = await ParseUpdateMyStatusResponseAsync(response, result);
            }
            catch (Exception ex)
            {
                // Logs directly instead of through GenricException, adding this method's name as
                // an extra argument; the result fields are set the same way.
                Logger.Instance.Error(entityIdentification, GAConstants.GA_InsideCall, "UpdateMyStatus", ex, uri, "UpdateParticipantType");
                result.HasError = true;
                result.Message = ex.Message;
            }
            Logger.Instance.Info(entityIdentification, "Completed");

            return result;
        }

        private string GetUpdateMyStatusUri(bool isGuest, bool reConnect, string uri)
        {
            // The member endpoint is used only when the caller is not a guest and a user profile
            // exists; otherwise the guest room-connection endpoint is used. For example, a member
            // reconnecting gets BaseEndPoint + PostParticipantStatus + "?reConnect=true".
            uri = (!isGuest && BaseGlobalVariables.Instance?.UserProfile != null) ? uri + Constants.PostParticipantStatus : uri + Constants.TaltalixCloudGuestRoomConnctionEndPoint;
            return reConnect ? uri + "?reConnect=true" : uri;
        }

        private async Task<ServiceResult<bool>> ParseUpdateMyStatusResponseAsync(HttpResponseMessage response, ServiceResult<bool> result)
        {
            var responseString = await response.Content.ReadAsStringAsync();
            // Convert.ToBoolean of a missing "success" key gives false, so the call is reported as
            // a failure. A body that is not valid JSON throws here and is handled by the caller's
            // catch.
            if (responseString != null && Convert.ToBoolean(JObject.Parse(responseString)["success"]))
            {
                result.Data = true;
            }
            else
            {
                result.HasError = true;
                result.Message = CommonUtility.GetErrorMessage(responseString);
                Logger.Instance.LogError(entityIdentification, $"UpdateMyStatus Failed {responseString}");
            }
            return result;
        }
        #endregion






        #region private methods
        private void GenricException(dynamic result, Exception ex, string eventCategory = null, string eventAction = null, string uri = null)
        {
            // Data is left as it was, so a bool result stays false and a ScreenShareInfo result
            // keeps whatever it held when the exception happened.
            result.HasError = true;
            result.Message = ex.Message;
            // Writes a short "Error" info line, then the full error with category, action,
            // exception and URI.
            Logger.Instance.Info(entityIdentification, "Error", false);
            Logger.Instance.Error(entityIdentification, eventCategory, eventAction, ex, uri);
        }
        #endregion





        #region public methods
        /// <summary>
        /// update Audio level of the user
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> UpdateUserAudioLevel(DorriVoUpdateParticipant participantInfo)
        {
            ServiceResult<bool> result = new ServiceResult<bool>
            {
                Data = false
            };
            Logger.Instance.Info(entityIdentification, "Started");
            try
            {
                string uri = Constants.BaseEndPoint + Constants.AudioLevel;
                // Guests without a user profile post to the "/guest" variant of the audio-level
                // endpoint.
                uri = BaseGlobalVariables.Instance?.UserProfile == null ? uri + "/guest" : uri;
#pragma warning disable CC0028 // Avoid multiple blank lines
                // Only these five fields of participantInfo are sent; camera, mic and other status
                // fields are not included.
                JObject payload = new JObject(
                       new JProperty("dorrivoId", participantInfo.dorrivoId),
                       new JProperty("roomID", participantInfo.roomID),
                       new JProperty("roomPin", participantInfo.roomPin),
                       new JProperty("audioLevel", participantInfo.audioLevel),
                       new JProperty("participantId", participantInfo.participantId)
                       );
#pragma warning restore CC0028 // Avoid multiple blank lines

                var jsonPayload = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, jsonPayload, payload.ToString(), "UpdateAudioLevel", "UpdateAudioLevel");
                // Same generic parsing as the mute calls, so only an exact HTTP 200 sets Data to
                // true.
                await ParseGenricResponseAsync(response, result);
            }
            catch (Exception ex)
            {
                GenricException(result, ex, GAConstants.GA_InsideCall, "UpdateAudioLevel");
            }
            Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }
        #endregion
    }
}
