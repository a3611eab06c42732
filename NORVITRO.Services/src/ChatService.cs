/*
 * Wraps the chat REST API: creating, editing, listing and refreshing chat threads, paging and
 * posting messages, marking messages read, deleting them, and listing attachments and
 * participants. Most public methods follow the same path. They log a start line and return an
 * empty result early when no access token is set. Otherwise they build a URI from Constants plus a
 * JSON body, send it through the injected IRestClient, and fold the HTTP reply into a
 * ServiceResult. Several replies go through the shared ParseGenricResponseAsync helper, while
 * others are parsed inline. Exceptions raised inside the try blocks become HasError plus a general
 * message via LogGenericException. The in-call payload and the participant URI also read room and
 * call state from BaseGlobalVariables.Instance.
 */
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    /// <summary>
    /// Holds no per-call state in fields; each call builds its own ServiceResult and returns it.
    /// </summary>
    public class ChatService : IChatService
    {

        /// <summary>
        /// Static, so every instance tags its log lines with the same entity name.
        /// </summary>
        private static readonly IEntityIdentification entityIdentification = new EntityIdentification
        {
            EntityName = "ChatService"
        };

        /// <summary>
        /// Protected, so subclasses can reuse the same client; every HTTP request in this class
        /// goes through it.
        /// </summary>
        protected readonly IRestClient client;

        public ChatService(IRestClient restClient)
        {
            // Stored without a null check; a null client fails only when a method first calls it,
            // inside that method's try, where the catch turns it into the general error message.
            client = restClient;
        }

        #region Public Method
        /// <summary>
        /// Creates the chat thread.
        /// </summary>
        /// <returns>The chat thread.</returns>
        public async Task<ServiceResult<ChatThread>> CreateChatThread(CreateChatThreadRequestModel createChatThreadRequestModel,
                                                                        string eventCategory,
                                                                        string eventAction)
        {
            ChatThread chatThread = null;
            // Data starts null, so a caller gets null data with HasError false if the early return
            // below is taken.
            var result = new ServiceResult<ChatThread>() { Data = chatThread };

            Logger.Instance.Info(entityIdentification, "Started", methodName: "CreateChatThread");

            try
            {
                // Without an access token no request is made and the method returns before the
                // Completed log line; the result then carries no error and no data.
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return result;
                }

                // NullValueHandling.Ignore leaves null properties out of the JSON rather than
                // sending them as null, so the body holds only values the caller set.
                var text = JObject.FromObject(createChatThreadRequestModel,
                                                new JsonSerializer()
                                                {
                                                    NullValueHandling = NullValueHandling.Ignore
                                                });
                var contentCreateChatThread = new StringContent(text.ToString(), System.Text.Encoding.UTF8, "application/json");
                var postMessageUri = Constants.BaseEndPoint + Constants.ChatThreadEndPoint;
                // The serialized text is passed a second time as a plain string next to the
                // content, together with the caller's event labels.
                HttpResponseMessage response = await client.PostAsync(postMessageUri, contentCreateChatThread, text.ToString(), eventCategory, eventAction);
                // Fills result in place: Data on a success status, HasError and Message otherwise.
                await ParseGenricResponseAsync<ChatThread>(response, result);
            }
            catch (Exception ex)
            {
                // Any exception in the block, whether from serialization or the request, ends here
                // and sets Message to the general error text.
                LogGenericException(result, ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "Completed", methodName: "CreateChatThread");
            return result;

        }

        /// <summary>
        /// Edits the chat thread.
        /// </summary>
        /// <returns>The chat thread.</returns>
        public async Task<ServiceResult<ChatThread>> EditChatThread(CreateChatThreadRequestModel editChatThreadRequestModel,
                                                                     string chatThreadId,
                                                                     string eventCategory,
                                                                     string eventAction)
        {
            ChatThread chatThread = null;
            var result = new ServiceResult<ChatThread>() { Data = chatThread };

            Logger.Instance.Info(entityIdentification, "Started", methodName: "EditChatThread");

            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return result;
                }

                // Uses the same request model as creation; with nulls dropped, only the fields set
                // on it are sent.
                var text = JObject.FromObject(editChatThreadRequestModel,
                                                new JsonSerializer()
                                                {
                                                    NullValueHandling = NullValueHandling.Ignore
                                                });
                var body = new StringContent(text.ToString(), System.Text.Encoding.UTF8, "application/json");
                // The thread id is appended as a path segment, so an edit is a POST to the
                // thread's own URI rather than to the thread collection used for creation.
                var uri = Constants.BaseEndPoint + Constants.ChatThreadEndPoint + Constants.Slash + chatThreadId;
                var response = await client.PostAsync(uri, body, text.ToString(), eventCategory, eventAction);
                await ParseGenricResponseAsync<ChatThread>(response, result);
            }
            catch (Exception ex)
            {
                LogGenericException(result, ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "Completed", methodName: "EditChatThread");
            return result;
        }

        /// <summary>
        /// Gets the chat threads asynchronous.
        /// </summary>
        /// <returns>The chat threads asynchronous.</returns>
        public async Task<ServiceResult<ChatThreadResponse>> GetChatThreads(int page = 0, string eventCategory = null, string eventAction = null)
        {
            ChatThreadResponse chatThreadResponse = null;
            var result = new ServiceResult<ChatThreadResponse> { Data = chatThreadResponse };

            Logger.Instance.Info(entityIdentification, "Started", methodName: "GetChatThreads");

            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return result;
                }
                var uri = Constants.BaseEndPoint + Constants.ChatThreadEndPoint;
                // Paging is zero-based and offset is page times ChatsSize: page 0 starts at offset
                // 0, and page 1 skips exactly one full page.
                uri = $"{uri}?limit={Constants.ChatsSize}&offset={Constants.ChatsSize * page}";
                // The request is labelled with this method's name rather than the eventCategory
                // and eventAction parameters, which are used here only when an exception is
                // logged.
                HttpResponseMessage response = await client.GetAsync(uri, "GetChatThreads", "GetChatThreads");

                if (response != null && response.IsSuccessStatusCode)
                {
                    var resultJson = await response.Content.ReadAsStringAsync();

                    // An empty or whitespace body on a success status gives null Data with
                    // HasError false, instead of a deserialization attempt.
                    chatThreadResponse = !string.IsNullOrWhiteSpace(resultJson)
                        ? JsonConvert.DeserializeObject<ChatThreadResponse>(resultJson) : null;

                    result.Data = chatThreadResponse;
                }
                else
                {
                    result.HasError = true;
                    // With no response there is no body, so the error message is built from an
                    // empty string.
                    var resultJson = response != null ? await response.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(resultJson);
                }
            }
            catch (Exception ex)
            {
                LogGenericException(result, ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "Completed", methodName: "GetChatThreads");
            return result;
        }

        /// <summary>
        /// Gets the chat messages by thread identifier.
        /// </summary>
        /// <returns>The chat messages by thread identifier.</returns>
        public async Task<ServiceResult<ChatThreadMessageResponse>> GetChatMessagesByThreadId(string chatThreadId, int page = 0, string eventCategory = null, string eventAction = null)
        {
            ServiceResult<ChatThreadMessageResponse> result = new ServiceResult<ChatThreadMessageResponse>();
            // The thread id is included in the start log line so calls for different threads can
            // be told apart.
            Logger.Instance.Info(entityIdentification, $"Started:{chatThreadId}", true, "GetChatMessagesByThreadId");


            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return result;
                }

                // Page size here is the literal 10, not Constants.ChatsSize; for example page 3
                // yields limit=10&offset=30.
                string URL = $"{Constants.BaseEndPoint}{Constants.ChatThreadEndPoint}{Constants.Slash}{chatThreadId}/messages?limit={10}&offset={10 * page}";

                // Logs the full request URL, including the thread id and paging values.
                Logger.Instance.Info(entityIdentification, $"Started API:{URL}", true, "GetChatMessagesByThreadId");

                HttpResponseMessage response = await client.GetAsync(URL, "GetChatMessagesByThreadId", "GetChatMessagesByThreadId");

                // The parser returns the same object it was given, so this reassignment keeps
                // result pointing at the filled-in instance.
                result = await ParseChatMessageByThreadIdResponseAsync(response, result);
            }
            catch (Exception ex)
            {
                LogGenericException(result, ex, eventCategory, eventAction);
            }
            Logger.Instance.Info(entityIdentification, "Completed", methodName: "GetChatMessagesByThreadId");
            return result;
        }

        /// <summary>
        /// Marks the thread as read asynchronous.
        /// </summary>
        /// <returns>The thread as read asynchronous.</returns>
        public async Task<ServiceResult<bool>> MarkAsRead(List<string> messageIds, string chatThreadId, string eventCategory, string eventAction)
        {
            // Data starts false and becomes true only on a success status; false together with
            // HasError false means the token check stopped the call.
            ServiceResult<bool> result = new ServiceResult<bool> { Data = false };

            Logger.Instance.Info(entityIdentification, "Started", methodName: "MarkAsRead");

            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return result;
                }

                JObject jsonObject = null;
                // The ids become a JSON array under messageIds; an empty list sends an empty
                // array.
                jsonObject = new JObject(new JProperty("messageIds", messageIds));

                var payload = new StringContent(jsonObject.ToString(), System.Text.Encoding.UTF8, "application/json");
                // The markread path sits under the thread's messages, with a query part appended
                // from Constants.Question and Constants.ChatPreviousRead.
                var postMessageUri = $"{Constants.BaseEndPoint}{Constants.ChatThreadEndPoint}{Constants.Slash}{chatThreadId}/messages/markread{Constants.Question}{Constants.ChatPreviousRead}";
                HttpResponseMessage response = await client.PostAsync(postMessageUri, payload, jsonObject.ToString(), eventCategory, eventAction);

                if (response != null && response.IsSuccessStatusCode)
                {
                    response.EnsureSuccessStatusCode();
                    result.Data = true;
                }
                else
                {
                    result.HasError = true;
                    // When a response exists, its body text is handed to
                    // CommonUtility.GetErrorMessage to build Message.
                    var resultJson = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(resultJson);
                }
            }
            catch (Exception ex)
            {
                LogGenericException(result, ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "Completed", methodName: "MarkAsRead");
            return result;
        }

        /// <summary>
        /// Posts the message.
        /// </summary>
        /// <returns>The message.</returns>
        public async Task<ServiceResult<Message>> PostMessage(ChatMessagePostModel chatPostModel, string chatThreadId, string eventCategory = null, string eventAction = null, bool isIncall = false,
                                                    bool isGroup = false)
        {
            // Data stays null unless the server answers with a success status.
            ServiceResult<Message> result = new ServiceResult<Message>();

            Logger.Instance.Info(entityIdentification, "Started", methodName: "PostMessage");

            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return result;
                }

                // As with thread creation, null properties of the post model are left out of the
                // body.
                var jsonObject = JObject.FromObject(chatPostModel,
                new JsonSerializer()
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                var payload = new StringContent(jsonObject.ToString(), System.Text.Encoding.UTF8, "application/json");

                // The endpoint depends on the in-call flag, the group flag and the model's
                // dorrivoId together; chatThreadId is used only for the thread path.
                var postMessageUri = GetPostMessageUri(isIncall, chatPostModel, isGroup, chatThreadId);
                HttpResponseMessage response = await client.PostAsync(postMessageUri, payload, jsonObject.ToString(), eventCategory, eventAction);

                // On success the reply body is read as the created Message.
                await ParseGenricResponseAsync<Message>(response, result);
            }
            catch (Exception ex)
            {
                LogGenericException(result, ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "Completed", methodName: "PostMessage");
            return result;
        }

        /// <summary>
        /// Gets all attachments.
        /// </summary>
        /// <returns>The all attachments.</returns>
        public async Task<ServiceResult<ChatThreadMessageResponse>> GetAllAttachments(string chatThreadId, string eventCategory = null, string eventAction = null)
        {
            ServiceResult<ChatThreadMessageResponse> result = new ServiceResult<ChatThreadMessageResponse>();

            Logger.Instance.Info(entityIdentification, "Started", methodName: "GetAllAttachments");

            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return result;
                }

                // hasAttachments=true is the only query value; unlike message paging, no limit or
                // offset is sent.
                var allAttachmentsURI = Constants.BaseEndPoint + Constants.ChatThreadEndPoint + Constants.Slash + chatThreadId + "/messages?hasAttachments=true";
                // Labelled with the GetChatMessagesByThreadId names, so these requests share
                // labels with message paging.
                HttpResponseMessage response = await client.GetAsync(allAttachmentsURI, "GetChatMessagesByThreadId", "GetChatMessagesByThreadId");
                // The reply uses the same response type as message paging but goes through the
                // generic parser, so empty results are not logged here.
                await ParseGenricResponseAsync<ChatThreadMessageResponse>(response, result);
            }
            catch (Exception ex)
            {
                LogGenericException(result, ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "Completed", methodName: "GetAllAttachments");
            return result;
        }

        /// <summary>
        /// Refreshs the thread by identifier.
        /// </summary>
        /// <returns>The thread by identifier.</returns>
        public async Task<ServiceResult<ChatThread>> RefreshThreadById(string threadId, string eventCategory, string eventAction)
        {
            ChatThread chatThread = null;
            var result = new ServiceResult<ChatThread> { Data = chatThread };

            Logger.Instance.Info(entityIdentification, "Started", methodName: "RefreshThreadById");

            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return result;
                }

                // Reads a single thread at the same URI that EditChatThread posts to.
                var uri = Constants.BaseEndPoint + Constants.ChatThreadEndPoint + Constants.Slash + threadId;
                HttpResponseMessage response = await client.GetAsync(uri, "RefreshThreadById", "RefreshThreadById");
                // On success Data is replaced by the thread from the reply; on failure it stays
                // null with HasError set.
                await ParseGenricResponseAsync<ChatThread>(response, result);
            }
            catch (Exception ex)
            {
                LogGenericException(result, ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "Completed", methodName: "RefreshThreadById");
            return result;
        }

        public async Task<ServiceResult<ChatThread>> CreateInCallChatThread(int page = 0, bool IsGuest = false, string eventCategory = null, string eventAction = null)
        {
            ChatThread chatThread = null;
            var result = new ServiceResult<ChatThread> { Data = chatThread };

            Logger.Instance.Info(entityIdentification, "Started", methodName: "CreateInCallChatThread");

            try
            {
                var strUri = Constants.BaseEndPoint;
                // IsGuest picks the guest in-call endpoint, otherwise the regular in-call one; no
                // thread id is part of either URI.
                strUri = IsGuest ? strUri + Constants.GuestInCallChatThreadEndPoint : strUri + Constants.InChatThreadEndPoint;

                // The body comes from global room and call state rather than from parameters, so
                // BaseGlobalVariables must be filled first for dorrivoId and groupId to carry
                // values.
                Newtonsoft.Json.Linq.JObject jsonObject = GetInCallChatMessagesPayload();

                var payload = new StringContent(jsonObject.ToString(), System.Text.Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(strUri, payload, jsonObject.ToString(), "GetChatThreads", "GetChatThreads");
                await ParseGenricResponseAsync<ChatThread>(response, result);
            }
            catch (Exception ex)
            {
                LogGenericException(result, ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "Completed", methodName: "CreateInCallChatThread");
            return result;
        }

        public async Task<ServiceResult<bool>> DeleteMessage(List<string> messageIds, string chatThreadId, string eventCategory, string eventAction)
        {
            ServiceResult<bool> result = new ServiceResult<bool> { Data = false };

            Logger.Instance.Info(entityIdentification, "Started", methodName: "DeleteMessage");

            try
            {
                JObject jsonObject = null;
                // Same messageIds array shape as MarkAsRead; an empty list sends an empty array.
                jsonObject = new JObject(new JProperty("messageIds", messageIds));

                var body = new StringContent(jsonObject.ToString(), System.Text.Encoding.UTF8, "application/json");

                // Deletion is a POST to a delete segment under the thread, not an HTTP DELETE; the
                // ids travel in the body.
                var deleteChatUri = Constants.BaseEndPoint + Constants.ChatThreadEndPoint + Constants.Slash + chatThreadId + Constants.Slash + Constants.ChatDeleteEndPoint;
                HttpResponseMessage response = await client.PostAsync(deleteChatUri, body, jsonObject.ToString(), "GetChatThreads", "GetChatThreads");

                if (response != null && response.IsSuccessStatusCode)
                {
                    response.EnsureSuccessStatusCode();
                    // True reports only that the server answered with a success status, not how
                    // many messages were removed.
                    result.Data = true;
                }
                else
                {
                    result.HasError = true;
                    var resultJson = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(resultJson);
                }
            }
            catch (Exception ex)
            {
                LogGenericException(result, ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "Completed", methodName: "DeleteMessage");
            return result;
        }

        public async Task<ServiceResult<List<MemberThreadInfo>>> GetAllChatParticipant(string chatThreadId, string eventCategory = null, string eventAction = null)
        {
            ServiceResult<List<MemberThreadInfo>> result = new ServiceResult<List<MemberThreadInfo>>();

            Logger.Instance.Info(entityIdentification, "Started", methodName: "GetAllChatParticipant");

            try
            {
                // An empty thread id also ends the call early, returning null Data with HasError
                // false.
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken)
                    || string.IsNullOrEmpty(chatThreadId))
                {
                    return result;
                }
                string uri = GetUriAllChatParticipant(chatThreadId);

                Logger.Instance.Info(entityIdentification, $"AllChatParticipant URL : {uri}", methodName: "GetAllChatParticipant");
                // Set before the request and cleared only after a success reply is deserialized,
                // so it stays true on every other path.
                result.HasError = true;
                HttpResponseMessage response = await client.GetAsync(uri, "GetChatThreads", "GetChatThreads");
                // The body is read before the status check, so the same text serves both as the
                // member list and as the error message source.
                var resultJson = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;

                if (response != null && response.IsSuccessStatusCode)
                {
                    // Expects a top-level JSON array; an object body makes deserialization throw,
                    // which the catch reports as the general error.
                    result.Data = JsonConvert.DeserializeObject<List<MemberThreadInfo>>(resultJson);
                    result.HasError = false;
                }
                else
                {
                    result.Message = CommonUtility.GetErrorMessage(resultJson);
                }
            }
            catch (Exception ex)
            {
                LogGenericException(result, ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "Completed", methodName: "GetAllChatParticipant");
            return result;
        }

        /// <summary>
        /// For example, thread id t1 with room dorrivoId abc yields the thread URI followed by
        /// /getsortedmembers?dorrivoId=abc.
        /// </summary>
        private string GetUriAllChatParticipant(string chatThreadId)
        {
            // If no room details are loaded, dorrivoId is sent as an empty query value rather
            // than being left out.
            return Constants.BaseEndPoint + Constants.ChatThreadEndPoint + Constants.Slash + chatThreadId + "/getsortedmembers?dorrivoId=" +
                $"{BaseGlobalVariables.Instance?.RoomDetails?.dorrivoId ?? string.Empty}";
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// For example, a direct call with caller group_id 42 gives dorrivoId plus groupId 42; a
        /// group_id of "0" or a non-direct call gives dorrivoId alone.
        /// </summary>
        private JObject GetInCallChatMessagesPayload()
        {
            // dorrivoId is added even when the room details are missing; the property is then
            // serialized as null, not left out.
            JObject jsonObject = new JObject(new JProperty("dorrivoId", BaseGlobalVariables.Instance?.RoomDetails?.dorrivoId));
            // A null Instance counts as not a direct call, so no groupId is considered.
            if (BaseGlobalVariables.Instance?.DirectCall ?? false)
            {
                // If CallerRoomDetails or its data is null, no caller group is known, so groupId
                // is left out.
                if (BaseGlobalVariables.Instance?.CallerRoomDetails?.data != null
                    && BaseGlobalVariables.Instance.CallerRoomDetails.data.group_id != "0")
                {
                    jsonObject.Add("groupId", BaseGlobalVariables.Instance.CallerRoomDetails.data.group_id);
                }
            }
            return jsonObject;
        }

        /// <summary>
        /// result is dynamic so one helper can fill a ServiceResult of any type; Data, HasError and
        /// Message are bound at run time, and T must match the result's data type or the assignment
        /// fails at run time. Every caller here passes a matching pair.
        /// </summary>
        private async Task ParseGenricResponseAsync<T>(HttpResponseMessage response, dynamic result)
        {
            // The body is read before the status check so the error branch can build Message from
            // it.
            string resultJson = await response?.Content?.ReadAsStringAsync();

            if (response != null && response.IsSuccessStatusCode)
            {
                // Only Data is set on success; HasError keeps its earlier value, which is false
                // for every caller here.
                result.Data = JsonConvert.DeserializeObject<T>(resultJson);
            }
            else
            {
                result.HasError = true;
                result.Message = CommonUtility.GetErrorMessage(resultJson);
            }
        }

        /// <summary>
        /// Overwrites any Message set earlier in the same call; the exception details go only to
        /// the log, while the caller sees just the general resource text. Callers here leave uri
        /// null.
        /// </summary>
        private void LogGenericException(dynamic result, Exception ex, string eventCategory = null, string eventAction = null, string uri = null)
        {
            result.HasError = true;
            result.Message = Resources.GeneralErrorMsg;
            Logger.Instance.Error(entityIdentification, eventCategory, eventAction, ex, uri, "LogGenericException");
            // Adds a matching Error entry to the info log stream.
            Logger.Instance.Info(entityIdentification, "Error", methodName: "LogGenericException");
        }

        /// <summary>
        /// Works like the generic parser but is typed to message pages. It also logs the raw body
        /// when a successful page looks empty, and logs every error body.
        /// </summary>
        private async Task<ServiceResult<ChatThreadMessageResponse>> ParseChatMessageByThreadIdResponseAsync(HttpResponseMessage response, ServiceResult<ChatThreadMessageResponse> result)
        {
            string resultJson = await response?.Content?.ReadAsStringAsync();

            if (response != null && response.IsSuccessStatusCode)
            {
                result.Data = JsonConvert.DeserializeObject<ChatThreadMessageResponse>(resultJson);
                // Either condition triggers the log: a totalCount of 0 with messages present, or a
                // null messages list with any count.
                if (result.Data.totalCount == 0 || result.Data.messages == null)
                    Logger.Instance.Info(entityIdentification, "Selected chat thread, response Result:" + resultJson, true, "ParseChatMessageByThreadIdResponseAsync");
            }
            else
            {
                result.HasError = true;
                result.Message = CommonUtility.GetErrorMessage(resultJson);
                Logger.Instance.Info(entityIdentification, $"Selected chat thread, response Error:{resultJson}", true, "ParseChatMessageByThreadIdResponseAsync");
            }

            // Returns the same instance it received, already filled in.
            return result;
        }

        /// <summary>
        /// Tracing the condition: with isIncall true, isGroup true and dorrivoId d1, the in-call
        /// post endpoint is used; with isIncall true but isGroup false, the post goes to the
        /// thread's messages path built from chatThreadId.
        /// </summary>
        private string GetPostMessageUri(bool isIncall, ChatMessagePostModel chatPostModel, bool isGroup, string chatThreadId)
        {
            // The in-call post endpoint is used only when all three hold: an in-call post, a
            // non-empty dorrivoId on the model, and a group chat. Any other mix posts to the
            // thread's own messages path, so chatThreadId matters only there.
            if (!(isIncall && !string.IsNullOrEmpty(chatPostModel.dorrivoId) && isGroup))

                return Constants.BaseEndPoint + Constants.ChatThreadEndPoint + $"{Constants.Slash}{chatThreadId}/messages";
            else

                return Constants.BaseEndPoint + Constants.InChatThreadPostEndPoint;
        }

        #endregion
    }
}
