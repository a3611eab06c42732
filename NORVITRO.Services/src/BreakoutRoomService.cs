/*
 * Wraps a REST backend for breakout rooms in a conference identified by historyId: creating,
 * listing, renaming, deleting, assigning, leaving, moving, starting, ending and unassigning, plus
 * a participant lookup by dorrivoId. Each public method follows the same shape: log Start, build a
 * URL from Constants.BaseEndPoint plus a format template, serialize the request to JSON, send it
 * through the injected IRestClient, fill a ServiceResult, then log End. Typed results are filled
 * by ParseGenriceResponseAsync, while bool results check the status inline. Exceptions raised
 * inside the try blocks, including deserialization failures in the parser, go to GenricException,
 * so these methods report failure through HasError and Message.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Socket;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    /// <summary>
    /// Holds no per-call state besides the injected client, so one instance can serve every
    /// request; each method builds its own ServiceResult and returns it.
    /// </summary>
    public class BreakoutRoomService : IBreakoutRoomService
    {
        /// <summary>
        /// Every HTTP call goes through this client; it is protected so a subclass can reuse it.
        /// </summary>
        protected readonly IRestClient client;
        /// <summary>
        /// Static and shared by all instances, it tags every Start, End and error log entry with
        /// this class name.
        /// </summary>
        private static readonly IEntityIdentification entityIdentification = new EntityIdentification { EntityName = nameof(BreakoutRoomService) };
        public BreakoutRoomService(IRestClient restClient)
        {
            client = restClient;
        }
        /// <summary>
        /// Create BreakoutRooms for conference
        /// </summary>
        /// <param name="breakoutroom"></param>
        /// <returns></returns>
        public async Task<ServiceResult<BreakOurRoomResponse>> CreateBreakoutRooms(BreakOutRoomModel breakoutroom, string historyId)
        {
            // Starts with HasError unset and Data empty; only the parser or the catch block
            // changes it.
            var result = new ServiceResult<BreakOurRoomResponse>();
            Logger.Instance.Info(entityIdentification, "Start", methodName: nameof(CreateBreakoutRooms));
            try
            {
                // NullValueHandling.Ignore leaves out properties whose value is null, so the
                // posted JSON carries only fields that were set rather than explicit nulls.
                var requestJson = JObject.FromObject(breakoutroom, new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                // The template is filled with historyId as its {0} argument and appended to the
                // base endpoint; a null historyId is formatted as an empty segment.
                var url = Constants.BaseEndPoint + string.Format(Constants.CREATEBREAKOUTROOM, historyId);
                var content = new StringContent(requestJson.ToString(), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(url, content, requestJson.ToString(), nameof(CreateBreakoutRooms), nameof(CreateBreakoutRooms), false, false);
                // Reads the body and either deserializes it into Data or records an error message;
                // a malformed body throws here and lands in the catch below.
                await ParseGenriceResponseAsync<BreakOurRoomResponse>(response, result);
            }
            catch (Exception ex)
            {
                // Overwrites any message the parser may already have set with the general error
                // text.
                GenricException(result, ex, nameof(CreateBreakoutRooms));
            }
            Logger.Instance.Info(entityIdentification, "End", methodName: nameof(CreateBreakoutRooms));
            return result;
        }

        /// <summary>
        /// Get BreakoutRooms for conference
        /// </summary>
        /// <param name="historyId"></param>
        /// <returns></returns>
        public async Task<ServiceResult<BreakOurRoomResponse>> GetBreakoutRooms(string historyId)
        {
            var result = new ServiceResult<BreakOurRoomResponse>();
            Logger.Instance.Info(entityIdentification, "Start", methodName: nameof(GetBreakoutRooms));
            try
            {
                // Builds the same URL as CreateBreakoutRooms, so the two calls differ only in HTTP
                // verb (GET here, POST there).
                var url = Constants.BaseEndPoint + string.Format(Constants.CREATEBREAKOUTROOM, historyId);
                HttpResponseMessage response = await client.GetAsync(url, nameof(GetBreakoutRooms), nameof(GetBreakoutRooms), false);
                await ParseGenriceResponseAsync<BreakOurRoomResponse>(response, result);
            }
            catch (Exception ex)
            {
                GenricException(result, ex, nameof(GetBreakoutRooms));
            }
            Logger.Instance.Info(entityIdentification, "End", methodName: nameof(GetBreakoutRooms));
            return result;
        }

        /// <summary>
        /// Edit Single BreakoutRoom
        /// </summary>
        /// <param name="historyId"></param>
        /// <param name="breakroomID"></param>
        /// <param name="roomName"></param>
        /// <returns></returns>
        public async Task<ServiceResult<BreakoutRooms>> EditSingleBreakoutRoom(string historyId, string breakroomID, string roomName)
        {
            var result = new ServiceResult<BreakoutRooms>();
            Logger.Instance.Info(entityIdentification, "Start", methodName: nameof(EditSingleBreakoutRoom));
            try
            {
                var url = Constants.BaseEndPoint + string.Format(Constants.GET_EDIT_DELETE_BREAKOUTROOM, historyId, breakroomID);
                // Starts from an empty object so that a null or empty roomName sends the body "{}"
                // instead of a "name" field.
                JObject requestJson = new JObject();
                if (!string.IsNullOrEmpty(roomName))
                {
                    requestJson.Add("name", roomName);
                }
                // The JSON text is passed twice: once as the request content and once as a plain
                // string argument to the client.
                var content = new StringContent(requestJson.ToString(), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PutAsync(url, content, requestJson.ToString(), nameof(EditSingleBreakoutRoom), nameof(EditSingleBreakoutRoom));
                await ParseGenriceResponseAsync<BreakoutRooms>(response, result);

            }
            catch (Exception ex)
            {
                GenricException(result, ex, nameof(EditSingleBreakoutRoom));
            }
            Logger.Instance.Info(entityIdentification, "End", methodName: nameof(EditSingleBreakoutRoom));
            return result;
        }

        /// <summary>
        /// Delete single breakoutroom
        /// </summary>
        /// <param name="historyId"></param>
        /// <param name="breakroomID"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> DeleteSingleBreakoutRoom(string historyId, string breakroomID)
        {
            // Data is set to true up front and never cleared, so on failure the result still
            // carries true; callers must check HasError.
            var result = new ServiceResult<bool>() { Data = true };
            Logger.Instance.Info(entityIdentification, "Start", methodName: nameof(DeleteSingleBreakoutRoom));
            try
            {
                var url = Constants.BaseEndPoint + string.Format(Constants.GET_EDIT_DELETE_BREAKOUTROOM, historyId, breakroomID);
                // The operation label passed here is a literal string rather than this method's
                // name.
                HttpResponseMessage response = await client.DeleteAsync(url, "DeleteBreakoutRoom", "DeleteBreakoutRoom");
                // Only status 200 counts as success; a 204 or any other code, as well as a null
                // response, is treated as a failure.
                if (response == null || response?.StatusCode != HttpStatusCode.OK)
                {
                    result.HasError = true;
                    // When there is no content, an empty string is handed to GetErrorMessage
                    // instead of null.
                    string errorResponse = response?.Content == null ? string.Empty : await response?.Content.ReadAsStringAsync();
                    result.Message = CommonUtility.GetErrorMessage(errorResponse, false);
                }
            }
            catch (Exception ex)
            {
                GenricException(result, ex, nameof(DeleteSingleBreakoutRoom));
            }
            Logger.Instance.Info(entityIdentification, "End", methodName: nameof(DeleteSingleBreakoutRoom));
            return result;
        }

        /// <summary>
        /// Assign Participants To Room
        /// </summary>
        /// <param name="participants"></param>
        /// <returns></returns>
        public async Task<ServiceResult<BreakoutRooms>> AssignParticipantsRoom(Participants participants, string historyId, string breakroomID)
        {
            var result = new ServiceResult<BreakoutRooms>();
            Logger.Instance.Info(entityIdentification, "Start", methodName: nameof(AssignParticipantsRoom));
            try
            {
                // Null members of participants are dropped from the body, as in
                // CreateBreakoutRooms.
                var requestJson = JObject.FromObject(participants, new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                var url = Constants.BaseEndPoint + string.Format(Constants.ASSIGNPARTICIPANT, historyId, breakroomID);
                var content = new StringContent(requestJson.ToString(), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(url, content, requestJson.ToString(), nameof(AssignParticipantsRoom), nameof(AssignParticipantsRoom), false, false);
                await ParseGenriceResponseAsync<BreakoutRooms>(response, result);
            }
            catch (Exception ex)
            {
                GenricException(result, ex, nameof(AssignParticipantsRoom));
            }
            Logger.Instance.Info(entityIdentification, "End", methodName: nameof(AssignParticipantsRoom));
            return result;
        }

        /// <summary>
        /// Leave From BreakOut Room
        /// </summary>
        /// <param name="participant"></param>
        /// <param name="historyId"></param>
        /// <param name="breakroomID"></param>
        /// <returns></returns>
        public async Task<ServiceResult<RoomDetails>> LeaveBreakOutRoom(RoomParticipant participant, string historyId, string breakroomID)
        {
            var result = new ServiceResult<RoomDetails>();
            Logger.Instance.Info(entityIdentification, "Start", methodName: nameof(LeaveBreakOutRoom));
            try
            {
                // The participant is serialized first so that unwanted properties can be stripped
                // from the resulting tree below.
                var requestJson = JObject.FromObject(participant, new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                var url = Constants.BaseEndPoint + string.Format(Constants.LEAVEBREAKOUT, historyId, breakroomID);
                // Removes every property, at any depth, whose name begins with "isLegacy" (e.g.
                // "isLegacy" or "isLegacyClient"); ToList snapshots the matches first because
                // removing tokens while enumerating Descendants would change the tree being
                // walked.
                requestJson.Descendants()
                    .OfType<JProperty>()
                    .Where(attr => attr.Name.StartsWith("isLegacy"))
                    .ToList()
                    .ForEach(attr => attr.Remove());
                var content = new StringContent(requestJson.ToString(), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(url, content, requestJson.ToString(), nameof(LeaveBreakOutRoom), nameof(LeaveBreakOutRoom), false, false);
                await ParseGenriceResponseAsync<RoomDetails>(response, result);
            }
            catch (Exception ex)
            {
                GenricException(result, ex, nameof(LeaveBreakOutRoom));
            }
            Logger.Instance.Info(entityIdentification, "End", methodName: nameof(LeaveBreakOutRoom));
            return result;
        }


        /// <summary>
        /// Move Participant To other room
        /// </summary>
        /// <param name="participantMove"></param>
        /// <param name="historyId"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> MoveParticipant(ParticipantMove participantMove, string historyId)
        {
            // Same convention as the other bool methods: Data stays true and success or failure is
            // read from HasError.
            var result = new ServiceResult<bool>() { Data = true };
            Logger.Instance.Info(entityIdentification, "Start", methodName: nameof(MoveParticipant));
            try
            {
                var url = Constants.BaseEndPoint + string.Format(Constants.MOVEPARTICIPANT, historyId);
                var requestJson = JObject.FromObject(participantMove, new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                // Covers both a null participant and a null or empty participantId; in either case
                // the id is stripped from the body instead of being sent empty.
                if (string.IsNullOrEmpty(participantMove.participant?.participantId))
                {
                    // StartsWith matches any property beginning with "participantId" anywhere in
                    // the tree, not just the top-level one; the NullValueHandling above already
                    // omits a null id, so this mainly drops an empty-string id.
                    requestJson.Descendants()
                        .OfType<JProperty>()
                        .Where(attr => attr.Name.StartsWith("participantId"))
                        .ToList()
                        .ForEach(attr => attr.Remove());
                }
                var content = new StringContent(requestJson.ToString(), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(url, content, JObject.FromObject(participantMove).ToString(), nameof(MoveParticipant), nameof(MoveParticipant), false, false);
                // Like DeleteSingleBreakoutRoom, any status other than 200 is a failure and the
                // response body is turned into the message.
                if (response == null || response?.StatusCode != HttpStatusCode.OK)
                {
                    string errorResponse = response?.Content == null ? string.Empty : await response?.Content.ReadAsStringAsync();
                    var message = CommonUtility.GetErrorMessage(errorResponse, false);

                    result.HasError = true;
                    result.Message = message;
                }
            }
            catch (Exception ex)
            {
                GenricException(result, ex, nameof(MoveParticipant));
            }
            Logger.Instance.Info(entityIdentification, "End", methodName: nameof(MoveParticipant));
            return result;
        }

        /// <summary>
        /// Start Breakout
        /// </summary>
        /// <param name="historyId"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> StartBreakout(string historyId)
        {
            // No response body is parsed; the outcome is only the status code.
            var result = new ServiceResult<bool>() { Data = true };
            Logger.Instance.Info(entityIdentification, "Start", methodName: nameof(StartBreakout));
            try
            {
                var url = Constants.BaseEndPoint + string.Format(Constants.STARTBREAKOUTROOM, historyId);
                // Sends an empty body but still labels it application/json, since the endpoint
                // takes only the historyId from the URL.
                var content = new StringContent(string.Empty, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(url, content, string.Empty, nameof(StartBreakout), nameof(StartBreakout), false, false);
                // A null response or any status other than 200 sets HasError and builds the
                // message from whatever body came back.
                if (response == null || response?.StatusCode != HttpStatusCode.OK)
                {
                    result.HasError = true;
                    string errorResponse = response?.Content == null ? string.Empty : await response?.Content.ReadAsStringAsync();
                    result.Message = CommonUtility.GetErrorMessage(errorResponse, false);
                }
            }
            catch (Exception ex)
            {
                GenricException(result, ex, nameof(StartBreakout));
            }
            Logger.Instance.Info(entityIdentification, "End", methodName: nameof(StartBreakout));
            return result;
        }

        /// <summary>
        /// End Breakout
        /// </summary>
        /// <param name="historyId"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> EndBreakout(string historyId)
        {
            // Mirrors StartBreakout with the ENDBREAKOUTROOM template; the result shape and error
            // handling are the same.
            var result = new ServiceResult<bool>() { Data = true };
            Logger.Instance.Info(entityIdentification, "Start", methodName: nameof(EndBreakout));
            try
            {
                var url = Constants.BaseEndPoint + string.Format(Constants.ENDBREAKOUTROOM, historyId);
                var content = new StringContent(string.Empty, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(url, content, string.Empty, nameof(EndBreakout), nameof(EndBreakout), false, false);
                if (response == null || response?.StatusCode != HttpStatusCode.OK)
                {
                    result.HasError = true;
                    string errorResponse = response?.Content == null ? string.Empty : await response?.Content.ReadAsStringAsync();
                    result.Message = CommonUtility.GetErrorMessage(errorResponse, false);
                }
            }
            catch (Exception ex)
            {
                GenricException(result, ex, nameof(EndBreakout));
            }
            Logger.Instance.Info(entityIdentification, "End", methodName: nameof(EndBreakout));
            return result;
        }

        /// <summary>
        /// UnassignAll
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> UnassignAll(string historyId)
        {
            // Posts an empty JSON-typed body to the UNASSIGNALL template for this historyId and
            // reports only whether the status was 200.
            var result = new ServiceResult<bool>() { Data = true };
            Logger.Instance.Info(entityIdentification, "Start", methodName: nameof(UnassignAll));
            try
            {
                var url = Constants.BaseEndPoint + string.Format(Constants.UNASSIGNALL, historyId);
                var content = new StringContent(string.Empty, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(url, content, string.Empty, nameof(EndBreakout), nameof(EndBreakout), false, false);
                if (response == null || response?.StatusCode != HttpStatusCode.OK)
                {
                    result.HasError = true;
                    string errorResponse = response?.Content == null ? string.Empty : await response?.Content.ReadAsStringAsync();
                    result.Message = CommonUtility.GetErrorMessage(errorResponse, false);
                }
            }
            catch (Exception ex)
            {
                GenricException(result, ex, nameof(UnassignAll));
            }
            Logger.Instance.Info(entityIdentification, "End", methodName: nameof(UnassignAll));
            return result;
        }

        /// <summary>
        /// GetParticipants Details
        /// </summary>
        /// <param name="dorrivoId"></param>
        /// <returns></returns>
        public async Task<ServiceResult<Root>> GetParticipants(string dorrivoId)
        {
            // Unlike the other methods, this call is not scoped to a historyId; the lookup key
            // travels in the request body.
            var result = new ServiceResult<Root>();
            Logger.Instance.Info(entityIdentification, "Start", methodName: nameof(GetParticipants));
            try
            {
                // The body is a single property; a null dorrivoId is still sent, as "dorrivoId":
                // null, because this JObject is built by hand rather than with
                // NullValueHandling.Ignore.
                var requestJson = new JObject(
                            new JProperty("dorrivoId", dorrivoId));
                var url = Constants.BaseEndPoint + Constants.GetVCS;
                var content = new StringContent(requestJson.ToString(), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(url, content, requestJson.ToString(), nameof(LeaveBreakOutRoom), nameof(LeaveBreakOutRoom), false, false);
                await ParseGenriceResponseAsync<Root>(response, result);
            }
            catch (Exception ex)
            {
                GenricException(result, ex, nameof(GetParticipants));
            }
            Logger.Instance.Info(entityIdentification, "End", methodName: nameof(GetParticipants));
            return result;
        }
        /// <summary>
        /// Takes result as object so one helper can serve ServiceResult of any T; it reaches Data,
        /// HasError and Message by property name through reflection, so the object passed must
        /// expose those properties with a Data type that matches T.
        /// </summary>
        private async Task ParseGenriceResponseAsync<T>(HttpResponseMessage response, object result)
        {
            // The body is read before the status is checked so it is available both for
            // deserialization and for the error message.
            string getResponse = response?.Content == null ? null : await response?.Content.ReadAsStringAsync();
            // Success needs both a 2xx status and exactly 200; for example a 201 passes
            // IsSuccessStatusCode but still takes the error branch.
            if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
            {
                // Whitespace-only or empty bodies skip deserialization, which would otherwise give
                // null or throw.
                if (!string.IsNullOrWhiteSpace(getResponse))
                {
                    result.GetType().GetProperty(nameof(ServiceResult<T>.Data)).SetValue(result, JsonConvert.DeserializeObject<T>(getResponse));
                }
                else
                {
                    // A 200 with an empty body leaves Data null, so callers must null-check Data
                    // even when HasError is false.
                    result.GetType().GetProperty(nameof(ServiceResult<T>.Data)).SetValue(result, null);
                }
            }
            else
            {
                // getResponse may be null here when the response or its content was null;
                // GetErrorMessage receives it as is.
                var message = CommonUtility.GetErrorMessage(getResponse, false);
                result.GetType().GetProperty(nameof(ServiceResult<T>.HasError)).SetValue(result, true);
                result.GetType().GetProperty(nameof(ServiceResult<T>.Message)).SetValue(result, message);
            }
        }

        /// <summary>
        /// Shared catch handler: marks the result failed, replaces its message with a general one,
        /// and logs the full exception under the calling method's name.
        /// </summary>
        private void GenricException(object result, Exception ex, string methodName)
        {
            // Uses ServiceResult<bool> only to get the property names; the lookup is done on the
            // runtime type of result, so it works for any ServiceResult<T>.
            result.GetType().GetProperty(nameof(ServiceResult<bool>.HasError)).SetValue(result, true);
            // The caller sees this fixed resource text, not the exception's own message, which
            // appears only in the log below.
            result.GetType().GetProperty(nameof(ServiceResult<bool>.Message)).SetValue(result, DorriVo.Common.Properties.Resources.GeneralErrorMsg);
            // Interpolating ex writes its full ToString output, including type, message and stack
            // trace, to the error log.
            Logger.Instance.LogError(entityIdentification, $"Method Name :{methodName} \n Exception:{ex}");
        }
    }
}
