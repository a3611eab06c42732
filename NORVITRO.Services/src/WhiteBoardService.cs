/*
 * Calls the backend's whiteboard endpoints through the injected rest client: Start asks the server
 * to start a whiteboard for the current room, and GetDetails fetches that room's whiteboard
 * details. Both build the URI from Constants and the room's dorrivoId held in BaseGlobalVariables,
 * count only a 200 OK response as success, and deserialize its body into WhiteBoardResponse.
 * Failures and exceptions do not propagate; they are reported through HasError and Message on the
 * returned ServiceResult, with Data left unset.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    public class WhiteBoardService: IWhiteBoardService
    {
        protected readonly IRestClient _client;
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "WhiteBoardService" };

        public WhiteBoardService(IRestClient restClient)
        {
            _client = restClient;
        }

        public async Task<ServiceResult<WhiteBoardResponse>> Start(string participantUri)
        {
            var result = new ServiceResult<WhiteBoardResponse>();

            try
            {
                Logger.Instance.Info(_entityIdentification, "Started", false);
                string uri = Constants.BaseEndPoint + Constants.StartWhiteBoard;
                // string.Format puts the room's dorrivoId into the endpoint template, or an empty
                // string when the global instance is null.
                uri = string.Format(uri, BaseGlobalVariables.Instance?.RoomDetails.dorrivoId ?? string.Empty);
                // Without a signed-in user profile the call goes to the guest variant of the
                // route.
                if (BaseGlobalVariables.Instance?.UserProfile == null)
                {
                    uri = uri + "/guest";
                }
                // The body is {"participantUri": ..., "historyId": ...}, and historyId is sent as
                // an empty string when it is missing.
                JObject data = new JObject(
                    new JProperty("participantUri", participantUri),
                    new JProperty("historyId", BaseGlobalVariables.Instance?.HistoryId ?? string.Empty)
                    );
                var content = new StringContent(data.ToString(), Encoding.UTF8, "application/json");
                // The same JSON text goes both as the request content and as a separate string
                // argument.
                var response = await _client.PostAsync(uri, content, data.ToString(), "WhiteBoardStart", "WhiteBoardStart", false, false);
                // Exactly 200 is required: a 201 or 204 passes IsSuccessStatusCode but still takes
                // the error branch with HasError set.
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    result.Data = JsonConvert.DeserializeObject<WhiteBoardResponse>(responseString);
                }
                else
                {
                    // With a null response an empty string is passed to GetErrorMessage.
                    var psResponse = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = CommonUtility.GetErrorMessage(psResponse);

                    var message = $"Failed to start whiteBoard. HistoryId {BaseGlobalVariables.Instance?.HistoryId}, DorrivoId {BaseGlobalVariables.Instance?.RoomDetails.dorrivoId}, Uri {uri}, and error response {psResponse}";
                    Logger.Instance.LogWarningMessage(_entityIdentification, message);
                }
            }
            catch(Exception ex)
            {
                // Any exception, including one from deserializing the body, is caught here, and
                // its text becomes the result's Message.
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, "WhiteBoardStart", ex);
                result.HasError = true;
                result.Message = ex.Message;
            }
            
            Logger.Instance.Info(_entityIdentification, "Completed", false);
            return result;
        }

        public async Task<ServiceResult<WhiteBoardResponse>> GetDetails()
        {
            var result = new ServiceResult<WhiteBoardResponse>();
            try
            {
                Logger.Instance.Info(_entityIdentification, "Started", false);
                string uri = Constants.BaseEndPoint + Constants.GetWhiteBoardDetails;
                // Without a room id the method returns an empty result with HasError false and
                // Data null, skips the request, and does not log "Completed".
                if(string.IsNullOrEmpty(BaseGlobalVariables.Instance?.RoomDetails.dorrivoId))
                {
                    Logger.Instance.Info(_entityIdentification, "roomDetails is null", false);
                    return result;
                }
                uri = string.Format(uri, BaseGlobalVariables.Instance?.RoomDetails.dorrivoId ?? string.Empty);
                var response = await _client.GetAsync(uri, "WhiteBoard GetDetails", "WhiteBoard GetDetails", false);
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    result.Data = JsonConvert.DeserializeObject<WhiteBoardResponse>(responseString);
                }
                else
                {
                    var psResponse = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    // The raw error body and the URI are logged before the body is turned into the
                    // user-facing message.
                    Logger.Instance.Error(_entityIdentification, psResponse, uri, "WhiteBoard GetDetails", "WhiteBoard GetDetails", "WhiteBoard GetDetails");
                    result.HasError = true;
                    result.Message = CommonUtility.GetErrorMessage(psResponse);
                }
            }
            catch(Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, "WhiteBoard GetDetails", ex);
                result.HasError = true;
                result.Message = ex.Message;
            }
            
            Logger.Instance.Info(_entityIdentification, "Completed", false);
            // Reached after both success and failure; the caller tells them apart by HasError, not
            // by Data alone.
            return result;
        }
    }
} 
