/*
 * Wraps the conference REST calls: leaving, locking or unlocking a room, fetching and sharing room
 * details, invites, recording, feedback, captcha and joining a room by extension or PIN. Each
 * public method builds a JSON body, sends it through the injected client to Constants.BaseEndPoint
 * plus a path, and turns the reply into a ServiceResult carrying HasError and Message, or into a
 * plain bool. State is shared through BaseGlobalVariables.Instance. GetCallRoomDetails stores
 * RoomDetails, which GetShareRoomDetailsAPI reads afterwards. Room-details parsing stores
 * HistoryId, which InsideCallInviteVC sends, and join errors store captcha values for a later
 * retry. Calling those methods out of order sends default or null values instead of failing.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace NORVITRO.Services
{
    /// <summary>
    /// Every request method follows one pattern: log a start entry, post or send, check for exactly
    /// HTTP 200, read the error body otherwise, and route any exception to GenricException.
    /// </summary>
    public class ConferenceService : IConferenceService
    {
        /// <summary>
        /// This is the only transport used by every call here. It is assigned once in the
        /// constructor and never replaced.
        /// </summary>
        protected readonly IRestClient client;
        /// <summary>
        /// Static, so every instance tags its log entries with the same entity name. It is passed
        /// as the first argument of every Logger call in this class.
        /// </summary>
        private static readonly IEntityIdentification entityIdentification = new EntityIdentification() { EntityName = "ConferenceService" };

        /// <summary>
        /// Initializes a new instance of the <see cref="ConferenceService" /> class.
        /// </summary>
        /// <param name="restClient">The rest client.</param>
        public ConferenceService(IRestClient restClient)
        {
            // The client is stored as given, with no null check. A null client fails only when a
            // method first uses it.
            this.client = restClient;
        }

        /// <summary>
        /// Leaves the conference.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        public async Task<bool> LeaveConference(string content)
        {
            // The method reports success as a bool only: true for a 200 reply, false for anything
            // else, including exceptions.
            Logger.Instance.Info(entityIdentification, "Start", isLogInRelease: false, methodName: nameof(LeaveConference));
            try
            {
                // The endpoint depends on sign-in state. When Instance or its UserProfile is null,
                // the guest leave path is used; otherwise the room leave path is used. For
                // example, a guest with no profile posts to BaseEndPoint + GuestLeavecall.
                string url = Constants.BaseEndPoint + (BaseGlobalVariables.Instance?.UserProfile == null ? Constants.GuestLeavecall
                    : Constants.LeaveRoomEndPoint);
                // The caller must pass ready-made JSON text. It is wrapped as UTF-8 with the
                // application/json media type, without any parsing or validation here.
                StringContent stringContent = new StringContent(content, Encoding.UTF8, "application/json");
                // The raw string goes as the third argument next to the StringContent, followed by
                // the analytics category and action. Every PostAsync call in this class uses this
                // argument order.
                var response = await this.client.PostAsync(url, stringContent, content, GAConstants.GA_InsideCall, GAConstants.GA_EndMeeting);
                // Only status 200 counts as having left. A null response or any other code, even
                // another 2xx, falls through to return false.
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    Logger.Instance.Info(entityIdentification, "End", isLogInRelease: false, methodName: nameof(LeaveConference));
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so a thrown error and a non-200 reply
                // look the same to the caller: both return false.
                Logger.Instance.Info(entityIdentification, "Error", isLogInRelease: false, methodName: nameof(LeaveConference));
                Logger.Instance.Error(entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_EndMeeting, ex);
            }

            // This line is reached both after a non-200 reply and after an exception.
            Logger.Instance.Info(entityIdentification, "End", isLogInRelease: false, methodName: nameof(LeaveConference));
            return false;
        }

        /// <summary>
        /// Locks the unlock room.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> LockUnlockRoom(string content, string url, string eventCategory = null, string eventAction = null)
        {
            // The result starts with Data set to true and HasError false. Error paths below set
            // only HasError and Message, so Data stays true on failure and callers must check
            // HasError.
            ServiceResult<bool> result = this.StartServiceRequestGenric();
            try
            {
                // The url parameter is a relative path appended to the base endpoint, so the
                // caller chooses which lock or unlock route is hit.
                string postUrl = Constants.BaseEndPoint + url;
                StringContent stringContent = new StringContent(content, Encoding.UTF8, "application/json");

                // Calling ToString on a string returns the same text, so the logged request data
                // matches the body exactly.
                var response = await this.client.PostAsync(postUrl, stringContent, content.ToString(), eventCategory,
                    eventAction);
                // The End entry is logged before the status check, so it appears for both success
                // and error replies, but not when an exception is thrown.
                Logger.Instance.Info(entityIdentification, "End", isLogInRelease: false, methodName: nameof(LockUnlockRoom));
                // A null response or any status other than 200 marks the result as an error.
                if (response == null || response?.StatusCode != HttpStatusCode.OK)
                {
                    result.HasError = true;
                    // For a null response, an empty string goes to GetErrorMessage; otherwise the
                    // server's error body is read and passed on.
                    string errorResponse = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(errorResponse);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a network failure, sets the general error message in
                // place of a server message.
                this.GenricException(result, ex, eventCategory, eventAction);
            }

            return result;
        }

        /// <summary>
        /// Gets the call room details.
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<CallRoomDetailsModel>> GetCallRoomDetails(bool isPersonal = false)
        {
            // Data starts as an empty model, not null. It stays that empty model on a failed reply
            // or an exception, so callers see a non-null Data unless parsing itself yields null.
            CallRoomDetailsModel callRoomDetails = new CallRoomDetailsModel();
            ServiceResult<CallRoomDetailsModel> result = new ServiceResult<CallRoomDetailsModel>
            {
                Data = callRoomDetails
            };
            Logger.Instance.Info(entityIdentification, "Started", isLogInRelease: false, methodName: nameof(GetCallRoomDetails));
            // The uri is declared outside the try block so the catch can hand it to the error log.
            // If the exception comes before it is assigned, the log gets an empty string.
            string uri = string.Empty;
            try
            {
                uri = Constants.BaseEndPoint + Constants.GetRoomDetailsEndPoint;
                // The body is a single flag, for example {"usePersonal": false} for the default
                // call.
                JObject payLoad = new JObject(new JProperty("usePersonal", isPersonal));
                StringContent content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                var response = await this.client.PostAsync(uri: uri, stringContent: content, requestData: payLoad.ToString(),
                    eventCategory: GAConstants.GA_Home, eventAction: GAConstants.GA_NewMeetingStarted);
                // Both checks must hold, which in practice means status 200 only; other success
                // codes go to the error branch.
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    // A body that is not valid JSON for the model throws here and ends in the
                    // catch block with the general error message.
                    callRoomDetails = JsonConvert.DeserializeObject<CallRoomDetailsModel>(await response.Content.ReadAsStringAsync());
                    // The model is cached globally before it is returned. GetShareRoomDetailsAPI
                    // reads this cached copy, so the share call depends on this method having
                    // succeeded first.
                    BaseGlobalVariables.Instance.RoomDetails = callRoomDetails;
                    result.Data = callRoomDetails;
                }
                else
                {
                    // The error body is read only when a response exists; otherwise
                    // GetErrorMessage receives an empty string.
                    string errorResponse = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = CommonUtility.GetErrorMessage(errorResponse);
                }
            }
            catch (Exception ex)
            {
                // The exception log uses the inside-call and room-details analytics pair plus the
                // uri, which differs from the pair sent with the request.
                this.GenricException(result, ex, GAConstants.GA_InsideCall, GAConstants.GA_RoomDetails, uri);
            }

            Logger.Instance.Info(entityIdentification, "Completed", isLogInRelease: false, methodName: nameof(GetCallRoomDetails));
            return result;
        }

        /// <summary>
        /// Share meeting details
        /// </summary>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <returns></returns>
        public async Task<ServiceResult<string>> GetShareRoomDetailsAPI(string eventCategory, string eventAction)
        {
            // Data stays null on every failure path; on success it holds the raw reply text.
            ServiceResult<string> result = new ServiceResult<string>();
            Logger.Instance.Info(entityIdentification, "Started", isLogInRelease: false, methodName: nameof(GetShareRoomDetailsAPI));
            try
            {
                // With no cached room details, a new empty model is used, so the request is still
                // sent using that model's default field values instead of throwing.
                var roomDetails = BaseGlobalVariables.Instance?.RoomDetails ?? new CallRoomDetailsModel();
                // Each field is turned into a string and placed under the server's key names, for
                // example roomid under "roomID" and roomkey under "room_key".
                JObject json = new JObject(new JProperty("roomID", Convert.ToString(roomDetails.roomid)),
                                           new JProperty("room_key", Convert.ToString(roomDetails.roomkey)),
                                           new JProperty("room_url", Convert.ToString(roomDetails.roomurl)),
                                           new JProperty("dorrivoId", Convert.ToString(roomDetails.dorrivoId)),
                                           new JProperty("extension", Convert.ToString(roomDetails.extension)));
                // The gateway_ip key is added only when a gateway address is known. Otherwise the
                // key is left out entirely rather than sent empty.
                if (!string.IsNullOrEmpty(roomDetails.gatewayip))
                {
                    json.Add("gateway_ip", Convert.ToString(roomDetails.gatewayip));
                }
                string url = Constants.BaseEndPoint + Constants.ShareUrl;
                StringContent content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                var response = await this.client.PostAsync(url, content, json.ToString(), eventCategory, eventAction);
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    // The reply body is returned as raw text without being parsed.
                    result.Data = await response.Content.ReadAsStringAsync();
                }
                else
                {
                    string errorResponse = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = CommonUtility.GetErrorMessage(errorResponse);
                }
            }
            catch (Exception ex)
            {
                this.GenricException(result, ex, eventCategory, eventAction);
            }
            Logger.Instance.Info(entityIdentification, "Completed", isLogInRelease: false, methodName: nameof(GetShareRoomDetailsAPI));
            return result;
        }

        /// <summary>
        /// Invites the vc.
        /// </summary>
        /// <param name="content">The invite.</param>
        /// <returns></returns>
        public async Task<ServiceResult<HttpResponseMessage>> InviteVC(string content)
        {
            // Exceptions from the post are not caught in this method and reach the caller. The
            // other request methods here convert exceptions into an error result.
            Logger.Instance.Info(entityIdentification, "Started", isLogInRelease: false, methodName: nameof(InviteVC));
            HttpResponseMessage response = null;

            // Data is null at this point because response has not been assigned yet; it is
            // replaced below. HasError is never set here, so the caller must inspect the returned
            // HttpResponseMessage itself.
            ServiceResult<HttpResponseMessage> result = new ServiceResult<HttpResponseMessage>
            {
                Data = response
            };
            string postUrl = Constants.BaseEndPoint + Constants.VCInvite;
            StringContent stringContent = new StringContent(content, Encoding.UTF8, "application/json");
            response = await this.client.PostAsync(postUrl, stringContent, content.ToString(), GAConstants.GA_InsideCall,
                GAConstants.GA_InviteInsideCall);
            result.Data = response;
            Logger.Instance.Info(entityIdentification, "Completed", isLogInRelease: false, methodName: nameof(InviteVC));
            return result;
        }

        /// <summary>
        /// Recordings the specified history identifier.
        /// </summary>
        /// <param name="historyId">The history identifier.</param>
        /// <param name="isRecorded">if set to <c>true</c> [is recorded].</param>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> Recording(string historyId, bool isRecorded, string eventCategory, string eventAction)
        {
            // The result starts as Data true; ParseGenricErrorResponseAsync sets it to false when
            // the reply is not a 200.
            ServiceResult<bool> result = this.StartServiceRequestGenric();
            // The positional true makes these two entries log in release builds, unlike most
            // entries in this class.
            Logger.Instance.Info(entityIdentification, isRecorded ? "About to start recording" : "About to stop recording", true,
                nameof(Recording));
            try
            {
                // The flag picks the route: true starts recording and false stops it. Both routes
                // send the same body, {"historyId": historyId}.
                string url = Constants.BaseEndPoint + (isRecorded ? Constants.StartRecording : Constants.StopRecording);
                JObject payload = new JObject(new JProperty("historyId", historyId));
                StringContent content = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                var response = await this.client.PostAsync(url, content, payload.ToString(), eventCategory, eventAction);
                // The parser updates the same result instance and returns it, so this assignment
                // keeps the same object rather than replacing it.
                result = await this.ParseGenricErrorResponseAsync(response, result);
            }
            catch (Exception ex)
            {
                this.GenricException(result, ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, isRecorded ? "start recording Completed" : "stop recording Completed", true,
                nameof(Recording));
            return result;
        }

        /// <summary>
        /// Posts the feedback.
        /// </summary>
        /// <param name="feedBack">The feedback.</param>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> PostFeedback(Feedback feedBack, string eventCategory, string eventAction)
        {
            // Data starts true and is not cleared on error, so HasError is the only failure signal
            // here.
            ServiceResult<bool> result = this.StartServiceRequestGenric();
            try
            {
                string url = Constants.BaseEndPoint + Constants.PostFeedback;
                // The Feedback object is converted to JSON from its public properties through
                // Newtonsoft's default settings. If it does not convert to a JSON object, the
                // conversion throws and the catch handles it.
                JObject payload = JObject.FromObject(feedBack);
                StringContent stringContent = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                var response = await this.client.PostAsync(url, stringContent, payload.ToString(), eventCategory, eventAction);
                // End is logged before the status is checked, so it appears for both outcomes but
                // not after an exception.
                Logger.Instance.Info(entityIdentification, "End", isLogInRelease: false, methodName: nameof(PostFeedback));
                // A null response or any code other than 200 is treated as an error, with the
                // server body supplying the message when a response exists.
                if (response == null || response?.StatusCode != HttpStatusCode.OK)
                {
                    string errorResponse = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    string error = CommonUtility.GetErrorMessage(errorResponse);
                    result.HasError = true;
                    result.Message = error;
                }
            }
            catch (Exception ex)
            {
                this.GenricException(result, ex, eventCategory, eventAction);
            }
            return result;
        }

        /// <summary>
        /// Gets the feedback reasons.
        /// </summary>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <returns></returns>
        public async Task<ServiceResult<FeedbackResponse>> GetFeedbackReasons(string eventCategory, string eventAction)
        {
            // Data stays null unless a 200 reply is parsed.
            FeedbackResponse feedbackResponse = null;
            ServiceResult<FeedbackResponse> result = new ServiceResult<FeedbackResponse>
            {
                Data = feedbackResponse
            };
            Logger.Instance.Info(entityIdentification, "Started", isLogInRelease: false, methodName: nameof(GetFeedbackReasons));
            try
            {
                string url = Constants.BaseEndPoint + Constants.GetFeedback;
                // This is a GET request. The method's own name is passed as both the analytics
                // category and action; the caller's eventCategory and eventAction are used only in
                // the catch block.
                var response = await this.client.GetAsync(url, nameof(GetFeedbackReasons), nameof(GetFeedbackReasons));
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    // A body that is not valid JSON for the model throws and is reported through
                    // the catch with the general message.
                    feedbackResponse = JsonConvert.DeserializeObject<FeedbackResponse>(await response.Content.ReadAsStringAsync());
                    result.Data = feedbackResponse;
                }
                else
                {
                    string errorResponse = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = CommonUtility.GetErrorMessage(errorResponse);
                }
            }
            catch (Exception ex)
            {
                this.GenricException(result, ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "Ended", isLogInRelease: false, methodName: nameof(GetFeedbackReasons));
            return result;
        }

        /// <summary>
        /// Verifies or refreshes a captcha depending on IsVerify. The request body holds only the
        /// fields that were supplied, and Data holds the parsed Captcha on a 200 reply.
        /// </summary>
        public async Task<ServiceResult<Captcha>> CaptchaVerifyOrRefresh(string captchaId = null,
               string captchaText = null, bool IsVerify = false)
        {
            Captcha captchaResponse = null;
            ServiceResult<Captcha> result = new ServiceResult<Captcha>
            {
                Data = captchaResponse
            };
            Logger.Instance.Info(entityIdentification, "Started", isLogInRelease: false, methodName: nameof(CaptchaVerifyOrRefresh));
            try
            {
                // IsVerify true posts to the verify route; false, the default, posts to the
                // refresh route.
                string url = Constants.BaseEndPoint + (IsVerify ? Constants.CaptchaVerify : Constants.CaptchaRefresh);
                JObject payload = new JObject();
                // Empty or null values are left out. A refresh called with no arguments therefore
                // sends an empty object, {}.
                if (!string.IsNullOrEmpty(captchaId))
                {
                    payload.Add("captchaId", captchaId);
                }
                if (!string.IsNullOrEmpty(captchaText))
                {
                    payload.Add("captchaText", captchaText);
                }
                StringContent stringContent = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                var response = await this.client.PostAsync(url, stringContent, payload.ToString(),
                    nameof(CaptchaVerifyOrRefresh), nameof(CaptchaVerifyOrRefresh));
                // There is no else branch: a non-200 reply leaves HasError false and Data null, so
                // callers must test Data for null rather than rely on HasError.
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    captchaResponse = JsonConvert.DeserializeObject<Captcha>(await response.Content?.ReadAsStringAsync());
                    result.Data = captchaResponse;
                }
            }
            catch (Exception ex)
            {
                // No analytics pair is passed here, so the error log receives null category and
                // action.
                this.GenricException(result, ex);
            }

            Logger.Instance.Info(entityIdentification, "Completed", isLogInRelease: false, methodName: nameof(CaptchaVerifyOrRefresh));
            return result;
        }

        /// <summary>
        /// Gets the room details.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <param name="pin">The pin.</param>
        /// <param name="hash"></param>
        /// <returns></returns>
        public async Task<ServiceResult<UrlDecodeResponse>> GetRoomDetails(string extension, string pin, string hash = null,
            string captchaid = null, string captchatext = null, bool isHost = false, string userId = null,
            bool blockWaitingRoomSocket = true, bool transferCall = false, bool breakoutpoll = false, string roomId = null)
        {
            // Data starts null and stays null unless a 200 reply with a non-empty, non-"[]" body
            // is parsed.
            ServiceResult<UrlDecodeResponse> result = new ServiceResult<UrlDecodeResponse>() { Data = null };
            string uri = string.Empty;
            try
            {
                // This start entry is logged in release builds, unlike the Completed entry below.
                Logger.Instance.Info(entityIdentification, "Started", isLogInRelease: true,
                     methodName: nameof(GetRoomDetails));
                // Host or extension route plus query flags. See GetRoomDetailsUri for a traced
                // example.
                uri = GetRoomDetailsUri(isHost, blockWaitingRoomSocket, breakoutpoll);
                var payLoad = AddGetRoomDetailsPayload(extension, hash, pin, breakoutpoll, roomId, transferCall, userId);
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                // A full request message is built so the captcha, Accept and Authorization headers
                // can be set on this single request before it goes through client.SendAsync.
                HttpRequestMessage request = new HttpRequestMessage()
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri(uri),
                    Content = content
                };
                // Both captcha headers are added only when a captcha id is present. The captcha
                // text is added alongside it without a check of its own.
                if (!string.IsNullOrEmpty(captchaid))
                {
                    request.Headers.Add("captcha-id", captchaid);
                    request.Headers.Add("captcha-text", captchatext);
                }
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The token is passed as the scheme argument with no parameter, so the
                // Authorization header value is the raw token with no prefix. When the token is
                // empty, no Authorization header is added at all.
                if (!string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue(DorriVoConstant.Accesstoken);
                }
                var response = await client.SendAsync(request);
                // Parsing the reply also writes MeetingId, DorrivoId, HistoryId, ShareLink or the
                // captcha globals, depending on the outcome.
                result = await this.ParseRoomDetailsResponseAsync(response, result, uri, payLoad);
            }
            catch (Exception ex)
            {
                // The uri is empty in this log if the failure came before GetRoomDetailsUri
                // returned, for example when building the Uri itself throws.
                this.GenricException(result, ex, GAConstants.GA_Home, GAConstants.GA_Join, uri);
            }

            Logger.Instance.Info(entityIdentification, "Completed", isLogInRelease: false,
                 methodName: nameof(GetRoomDetails));
            return result;
        }

        /// <summary>
        /// Invites the vc.
        /// </summary>
        /// <param name="confId">The conf identifier.</param>
        /// <returns></returns>
        public async Task<ServiceResult<HttpResponseMessage>> InsideCallInviteVC(string confId)
        {
            // Data holds the raw HttpResponseMessage; HasError is set only when an exception is
            // caught.
            Logger.Instance.Info(entityIdentification, "Started", isLogInRelease: false, methodName: nameof(InsideCallInviteVC));
            HttpResponseMessage response = null;
            ServiceResult<HttpResponseMessage> result = new ServiceResult<HttpResponseMessage>
            {
                Data = response
            };

            try
            {
                string postUrl = Constants.BaseEndPoint + Constants.InsideCallInviteVC;
                // historyId comes from the global that room-details parsing fills in. If no join
                // has stored it yet, it is serialized as JSON null.
                JObject payload = new JObject()
                        {
                            {"historyId", BaseGlobalVariables.Instance?.HistoryId},
                            {"confId", confId}
                        };

                StringContent stringContent = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                // preLogin (a public call) is set only for this invite; the other calls use the
                // client's default.
                response = await this.client.PostAsync(postUrl, stringContent, payload.ToString(), GAConstants.GA_InsideCall,
                    GAConstants.GA_InviteInsideCall, preLogin: true);
                // Any response, including a non-200 one, is handed back as is for the caller to
                // inspect.
                result.Data = response;
            }
            catch (Exception ex)
            {
                this.GenricException(result, ex, GAConstants.GA_InsideCall, GAConstants.GA_InviteInsideCall);
            }
            Logger.Instance.Info(entityIdentification, "Completed", isLogInRelease: false, methodName: nameof(InsideCallInviteVC));
            return result;
        }

        /// <summary>
        /// Stop Waiting Room.
        /// </summary>
        /// <param name="waitingRoomId">The waiting room identifier.</param>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> StopWaitingRoom(string waitingRoomId, string eventCategory, string eventAction)
        {
            // Data starts true and is set to false by the parser on a failed reply.
            ServiceResult<bool> result = this.StartServiceRequestGenric();
            HttpResponseMessage response = null;
            try
            {
                var url = string.Empty;
                // The body is {"waitingRoomId": waitingRoomId}; a null id is serialized as JSON
                // null.
                JObject messages = new JObject(new JProperty("waitingRoomId", waitingRoomId));
                url = Constants.BaseEndPoint + Constants.StopMeetingRoom;
                StringContent stringContent = new StringContent(messages.ToString(), Encoding.UTF8, "application/json");
                response = await this.client.PostAsync(url, stringContent, messages.ToString(), eventCategory,
                    eventAction);
                // The parser marks errors and sets StatusCode to NotFound when the server's error
                // text reads notfound.
                result = await this.ParseGenricErrorResponseAsync(response, result);
            }
            catch (Exception ex)
            {
                this.GenricException(result, ex, eventCategory, eventAction);
            }
            // The result is logged through its string conversion, whatever that type's ToString
            // produces.
            Logger.Instance.Info(entityIdentification, "Response Result :" + result, isLogInRelease: false,
                nameof(StopWaitingRoom));
            Logger.Instance.Info(entityIdentification, "End", isLogInRelease: false,
                    methodName: nameof(StopWaitingRoom));
            return result;
        }

        /// <summary>
        /// Checks the null validation.
        /// </summary>
        /// <param name="dataName">Name of the data.</param>
        /// <param name="dataValue">The data value.</param>
        /// <param name="payload">The payload.</param>
        /// <returns></returns>
        private JObject CheckNullValidation(string dataName, string dataValue, JObject payload)
        {
            // The value is added, trimmed, only when it is non-empty. For example, " 1234 "
            // becomes "1234". A whitespace-only "  " is not empty, so it is added as "". The same
            // JObject is changed in place and returned.
            if (!string.IsNullOrEmpty(dataValue))
            {
                payload.Add(dataName, dataValue.Trim());
            }

            return payload;
        }
        #region Get Room Details Logic

        /// <summary>
        /// Turns a successful room-details body into a model and pushes its ids into the shared
        /// globals. An empty body or "[]" gives null and leaves the globals untouched.
        /// </summary>
        private UrlDecodeResponse ParseGetRoomDetailsData(string responseString)
        {
            UrlDecodeResponse urlDecodeResponse = null;
            // A body of "[]" is treated the same as an empty body, meaning there is no room data.
            if (!string.IsNullOrEmpty(responseString) && responseString != "[]")
            {
                urlDecodeResponse = JsonConvert.DeserializeObject<UrlDecodeResponse>(responseString);
                // The globals are updated only when a body was actually parsed.
                this.UpdateBaseGlobalVariablesInstance(urlDecodeResponse);
            }

            return urlDecodeResponse;
        }

        /// <summary>
        /// Gets the error message get room details.
        /// </summary>
        /// <param name="errorModel">The error model.</param>
        /// <returns></returns>
        private string GetErrorMessageGetRoomDetails(RoomDetailErrorResponseModel errorModel)
        {
            // The checks run in priority order. A 464 code is treated specially only for a
            // webinar. For example, customCode 464 with isWebinar false skips to the 412 check,
            // fails it, and gets the default message.
            if (errorModel.isWebinar && errorModel.customCode == 464)
            {
                return Get464CodeError(errorModel);
            }
            // A 412 code without an errorsArray falls through to the default message.
            if (errorModel.customCode == 412 && errorModel.errorsArray != null)
            {
                return Get412CodeError(errorModel);
            }
            return GetDefaultError(errorModel);
        }

        /// <summary>
        /// Update the base global variables instance getroomdetails API.
        /// </summary>
        /// <param name="urlDecodeResponse"></param>
        private void UpdateBaseGlobalVariablesInstance(UrlDecodeResponse urlDecodeResponse)
        {
            // Instance may be null, and then the meeting and history ids are skipped while
            // ShareLink is still updated.
            if (BaseGlobalVariables.Instance != null)
            {
                // MeetingId and DorrivoId are overwritten together, and only when the response
                // carries a non-empty meetingId; otherwise both keep their earlier values.
                if (!string.IsNullOrEmpty(urlDecodeResponse.roomDetails?.meetingId))
                {
                    BaseGlobalVariables.Instance.MeetingId = urlDecodeResponse.roomDetails.meetingId;
                    BaseGlobalVariables.Instance.DorrivoId = urlDecodeResponse.roomDetails.dorrivoId;
                }
            }
            // A blank or whitespace-only meeting URL leaves the previous ShareLink in place.
            if (!string.IsNullOrWhiteSpace(urlDecodeResponse?.meetingUrl))
            {
                DorriVoConstant.ShareLink = urlDecodeResponse?.meetingUrl;
            }

            if (BaseGlobalVariables.Instance != null)
            {
                // HistoryId is replaced only by a non-empty value, so an empty reply keeps the id
                // from an earlier join.
                if (!string.IsNullOrEmpty(urlDecodeResponse?.roomDetails?.historyId))
                {
                    BaseGlobalVariables.Instance.HistoryId = urlDecodeResponse.roomDetails.historyId;
                }
            }

            // This check runs independently of Instance. The missing-history case is logged in
            // release builds even when the globals are unavailable.
            if (string.IsNullOrEmpty(urlDecodeResponse?.roomDetails?.historyId))
            {
                Logger.Instance.Info(entityIdentification, "historyId is empty", isLogInRelease: true,
                    methodName: nameof(UpdateBaseGlobalVariablesInstance));
            }
        }

        /// <summary>
        /// Success hands the body to ParseGetRoomDetailsData. Failure logs the body with the uri
        /// and payload, sets HasError, and converts the error body into a message and a custom
        /// code.
        /// </summary>
        private async Task<ServiceResult<UrlDecodeResponse>> ParseRoomDetailsResponseAsync(HttpResponseMessage response,
            ServiceResult<UrlDecodeResponse> result, string uri, JObject payLoad)
        {
            if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
            {
                // The full body is logged next, but only outside release builds, because that
                // entry passes false.
                var resultString = await response.Content?.ReadAsStringAsync();
                Logger.Instance.Info(entityIdentification, "Response:" + resultString, false, nameof(ParseRoomDetailsResponseAsync));
                Logger.Instance.Info(entityIdentification, "Completed", isLogInRelease: true,
                    methodName: nameof(ParseRoomDetailsResponseAsync));
                result.Data = this.ParseGetRoomDetailsData(resultString);
            }
            else
            {
                // The error body is read for logging and then parsed as an error model below.
                string resultString = await response?.Content?.ReadAsStringAsync();
                // The error entry carries the request payload, so the failing join parameters can
                // be seen in the log.
                Logger.Instance.Error(entityIdentification, resultString, uri,
            GAConstants.GA_Home, GAConstants.GA_NewMeetingStarted, payLoad.ToString(), nameof(ParseRoomDetailsResponseAsync));
                result.HasError = true;
                RoomDetailErrorResponseModel errorModel = null;
                // An empty body or "[]" leaves errorModel null. The result then has HasError true
                // but no Message and no ErrorCode.
                if (!string.IsNullOrEmpty(resultString) && resultString != "[]")
                {
                    errorModel = JsonConvert.DeserializeObject<RoomDetailErrorResponseModel>(resultString);
                }
                // The same result instance comes back, filled with the error details when a model
                // was parsed.
                result = this.GetRoomDetailsErrorModel(errorModel, result);
            }

            return result;
        }
        private ServiceResult<UrlDecodeResponse> GetRoomDetailsErrorModel(RoomDetailErrorResponseModel errorModel,
            ServiceResult<UrlDecodeResponse> result)
        {
            // Only a parsed error model sets the captcha globals, the error code and the message.
            if (errorModel != null)
            {
                if (BaseGlobalVariables.Instance != null)
                {
                    // The captcha id and text from the server are stored for a retry, and they
                    // overwrite earlier values even when null.
                    BaseGlobalVariables.Instance.CaptchaId = errorModel?.captchaId;
                    BaseGlobalVariables.Instance.CaptchaText = errorModel?.captcha;
                }
                // The server's custom code, such as 412 or 464, is exposed to callers as
                // ErrorCode.
                result.ErrorCode = errorModel?.customCode;
                result.Message = this.GetErrorMessageGetRoomDetails(errorModel);
            }
            return result;
        }
        private async Task<ServiceResult<bool>> ParseGenricErrorResponseAsync(HttpResponseMessage response, ServiceResult<bool> result)
        {
            // Failure means any one of these: a null response, a non-success status, or a status
            // other than exactly 200.
            if (response == null || (response?.IsSuccessStatusCode != true || response?.StatusCode != HttpStatusCode.OK))
            {
                if (result != null)
                {
                    // Data is set to false here, so callers that go through this parser see false
                    // on failure, unlike LockUnlockRoom and PostFeedback.
                    result.Data = false;
                    result.HasError = true;
                    var errorResponse = await response?.Content?.ReadAsStringAsync();
                    result.Message = CommonUtility.GetErrorMessage(errorResponse);
                    // The comparison ignores case. For example, "NotFound" becomes "notfound" and
                    // matches, so StatusCode is set to NotFound; any other text leaves StatusCode
                    // unchanged.
                    if (CommonUtility.GetMessageError(errorResponse).ToLower() == "notfound")
                    {
                        result.StatusCode = HttpStatusCode.NotFound;
                    }
                }
            }
            return result;
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Shared start for bool operations: Data true and HasError at its default of false. The
        /// error paths then set HasError.
        /// </summary>
        private ServiceResult<bool> StartServiceRequestGenric()
        {
            ServiceResult<bool> result = new ServiceResult<bool>();
            result.Data = true;
            Logger.Instance.Info(entityIdentification, "Started", false, nameof(StartServiceRequestGenric));
            return result;
        }

        /// <summary>
        /// Builds the join body. Extension, hash and PIN are added only when non-empty;
        /// transferCall, deviceType and memberName are always present; roomID and userId are
        /// conditional.
        /// </summary>
        private JObject AddGetRoomDetailsPayload(string extension, string hash, string pin,
            bool breakoutpoll, string roomId, bool transferCall, string userId)
        {
            JObject payload = new JObject();
            payload = this.CheckNullValidation("extension", extension, payload);
            payload = this.CheckNullValidation("hash", hash, payload);
            payload = this.CheckNullValidation("pin", pin, payload);
            // roomID is sent only for a breakout poll, and then it is sent even when roomId is
            // null, as JSON null.
            if (breakoutpoll)
            {
                payload.Add("roomID", roomId);
            }
            payload.Add("transferCall", transferCall);
            payload.Add("deviceType", Constants.OSName);
            // An explicit DisplayName takes priority over the signed-in profile's FullName. With
            // neither, memberName is JSON null.
            payload.Add("memberName", DorriVoConstant.DisplayName ?? BaseGlobalVariables.Instance?.UserProfile?.FullName);
            // An explicit userId wins over the profile's id. For example, a guest passing "abc"
            // sends "abc", and a signed-in user passing null sends the profile _id. A guest
            // passing an empty string sends no userId at all.
            if (BaseGlobalVariables.Instance?.UserProfile != null || !string.IsNullOrEmpty(userId))
            {
                payload.Add("userId", userId ?? BaseGlobalVariables.Instance.UserProfile._id);
            }

            return payload;
        }

        /// <summary>
        /// Appends getroomdetails url
        /// </summary>
        /// <param name="isHost"></param>
        /// <param name="blockWaitingRoomSocket"></param>
        /// <param name="breakOutPoll"></param>
        /// <returns></returns>
        private string GetRoomDetailsUri(bool isHost, bool blockWaitingRoomSocket, bool breakOutPoll)
        {
            // For example, isHost false, blockWaitingRoomSocket true and breakOutPoll true give
            // BaseEndPoint + RoomDetailsByExtEndPoint +
            // "?blockWaitingRoomSocket=true&breakoutpoll=true".
            var uri = Constants.BaseEndPoint + (isHost ? Constants.RoomDetailsForHost : Constants.RoomDetailsByExtEndPoint);
            // bool.ToString yields "True" or "False", so ToLower is what makes the query read true
            // or false in lower case.
            uri += string.Format("?blockWaitingRoomSocket={0}", blockWaitingRoomSocket.ToString().ToLower());
            if (breakOutPoll)
            {
                return uri + "&breakoutpoll=true";
            }
            return uri;
        }

        /// <summary>
        /// Gets the error message when custom code returns 464
        /// </summary>
        /// <param name="errorModel"></param>
        /// <returns></returns>
        private string Get464CodeError(RoomDetailErrorResponseModel errorModel)
        {
            // The resource string is used as a format. It receives the start time, converted to
            // local time and written in the current short time format, and the result of
            // GetFormattedDates.
            string message = DorriVo.Common.Properties.Resources.WebinarRoomResponse;
            var scheduledTime = errorModel.scheduledStartTime;
            scheduledTime = scheduledTime.ToLocalTime();
            return string.Format(message, scheduledTime.ToString(CommonUtility.GetCurrentShortTimeFormat()),
                CommonUtility.GetFormattedDates(errorModel.scheduledStartTime));
        }

        /// <summary>
        /// Get default error
        /// </summary>
        /// <param name="errorModel"></param>
        /// <returns></returns>
        private string GetDefaultError(RoomDetailErrorResponseModel errorModel)
        {
            // The INCORRECTPIN check comes first, so it wins even when errors is set. Otherwise
            // errors is used, then message, then the general message. For example, message "X"
            // with errors null returns "X".
            return errorModel?.message == "INCORRECTPIN" ? DorriVo.Common.Properties.Resources.strInvalidPwd : errorModel?.errors
                            ?? errorModel?.message ?? DorriVo.Common.Properties.Resources.GeneralErrorMsg;
        }

        /// <summary>
        /// Gets the error message when custom code returns 412
        /// </summary>
        /// <param name="errorModel"></param>
        /// <returns></returns>
        private string Get412CodeError(RoomDetailErrorResponseModel errorModel)
        {
            // The messages are joined with commas and no spaces, so ["A","B"] gives "A,B". An
            // empty first message adds nothing to the length, so ["", "B"] gives "B". An empty
            // array gives "".
            StringBuilder builder = new StringBuilder();
            foreach (Error2 error in errorModel.errorsArray)
            {
                builder.Append(builder.Length > 0 ? "," + error.message : error.message);
            }
            return builder.ToString();
        }

        /// <summary>
        /// error response
        /// </summary>
        /// <param name="result"></param>
        /// <param name="ex"></param>
        /// <param name="eventCategory"></param>
        /// <param name="eventAction"></param>
        /// <param name="uri"></param>
        private void GenricException(dynamic result, Exception ex, string eventCategory = null, string eventAction = null, string uri = null)
        {
            // The result is dynamic, so any ServiceResult<T> can be passed and HasError and
            // Message are bound at run time. Data is left as it was, so a bool result that started
            // true stays true.
            result.HasError = true;
            result.Message = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
            Logger.Instance.Info(entityIdentification, "Error", false, nameof(GenricException));
            Logger.Instance.Error(entityIdentification, eventCategory, eventAction, ex, uri: uri, methodName: nameof(GenricException));
        }
        #endregion
    }
}
