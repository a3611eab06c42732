/*
 * Builds livestream endpoint URLs and JSON bodies and sends them through the shared rest client,
 * tagging each call with the conference analytics category and the method name. Start/stop,
 * update, initial setup and delete return the raw HttpResponseMessage, so callers check the status
 * themselves. GetLiveStreams and CreateUpdateLiveStream read the reply here. They turn a failure
 * into an empty list or a ServiceResult error. Every body built by Json leaves out null
 * properties, so an update sends only the fields that are set.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Webinar;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    /// <summary>
    /// Saved live-stream targets of the user (livestream, livestream/{id}) and starting, stopping
    /// or changing the stream of a running meeting (livestream/{dorrivoId}/{type}).
    /// </summary>
    public class LiveStreamingService : ILiveStreamingService
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(LiveStreamingService) };
        private readonly IRestClient _client;

        public LiveStreamingService(IRestClient restClient)
        {
            _client = restClient;
        }

        /// <summary>
        /// Joins the parts with slashes after the livestream path. With no parts the result is
        /// BaseEndPoint + LiveStream. With ("id1", "custom") it is BaseEndPoint + LiveStream +
        /// Slash + "id1" + Slash + "custom". A single empty part, such as CreateUpdateLiveStream's
        /// default id, still adds a trailing slash.
        /// </summary>
        private static string LiveStreamUri(params string[] parts)
        {
            return Constants.BaseEndPoint + Constants.LiveStream + (parts.Length > 0 ? Constants.Slash + string.Join(Constants.Slash, parts) : string.Empty);
        }

        /// <summary>
        /// Serializes the model with nulls left out and returns it as UTF-8 JSON content. The same
        /// text comes back through payLoad because the rest client calls also take the body text as
        /// a separate argument.
        /// </summary>
        private static StringContent Json(object model, out string payLoad)
        {
            payLoad = JObject.FromObject(model, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore }).ToString();
            return new StringContent(payLoad, Encoding.UTF8, "application/json");
        }

        public async Task<HttpResponseMessage> StartStopLiveStream(string dorrivoId, string liveStreamType, bool stop = false)
        {
            // The last segment picks start or stop, and the body is an empty JSON object, {}.
            var uri = LiveStreamUri(dorrivoId, liveStreamType, stop ? Constants.LiveStreamStop : Constants.LiveStreamStart);
            return await _client.PostAsync(uri, Json(new { }, out var payLoad), payLoad, GAConstants.GA_Conference, nameof(StartStopLiveStream));
        }

        public async Task<HttpResponseMessage> UpdateLiveStream(string dorrivoId, LiveStreamingModel model, string liveStreamType)
        {
            // PUT to livestream/{dorrivoId}/{type} with no start or stop segment, sending the
            // model's non-null fields.
            var uri = LiveStreamUri(dorrivoId, liveStreamType);
            return await _client.PutAsync(uri, Json(model, out var payLoad), payLoad, GAConstants.GA_Conference, nameof(UpdateLiveStream));
        }

        public async Task<HttpResponseMessage> InitialLiveStreamingSetup(string meetingId, bool isEnabled = false, string liveStreamType = "custom")
        {
            // This endpoint sits under the scheduled-meeting path rather than under livestream.
            // The body carries only enabled and type, with type defaulting to "custom".
            var uri = Constants.BaseEndPoint + Constants.ScheduleMeetingEndPoint + Constants.Slash + meetingId + Constants.Slash + Constants.LiveStream;
            return await _client.PutAsync(uri, Json(new { enabled = isEnabled, type = liveStreamType }, out var payLoad), payLoad, GAConstants.GA_Conference, nameof(InitialLiveStreamingSetup));
        }

        /// <summary>
        /// Returns an empty list when the request fails.
        /// </summary>
        public async Task<IList<LiveStreamingDataModel>> GetLiveStreams()
        {
            try
            {
                var response = await _client.GetAsync(LiveStreamUri(), GAConstants.GA_Conference, nameof(GetLiveStreams));
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    // A body of JSON null deserializes to null, which is replaced by an empty
                    // list. Every path of this method returns a list, never null.
                    return JsonConvert.DeserializeObject<List<LiveStreamingDataModel>>(await response.Content.ReadAsStringAsync()) ?? new List<LiveStreamingDataModel>();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetLiveStreams));
            }
            return new List<LiveStreamingDataModel>();
        }

        /// <summary>
        /// Creates a target (POST livestream) or, with isUpdate, replaces the one with the given id.
        /// </summary>
        public async Task<ServiceResult<LiveStreamingDataModel>> CreateUpdateLiveStream(LiveStreamingDataModel liveStreamingDataModel, bool isUpdate = false, string id = "")
        {
            var result = new ServiceResult<LiveStreamingDataModel>();
            try
            {
                var content = Json(liveStreamingDataModel, out var payLoad);
                var response = isUpdate
                    ? await _client.PutAsync(LiveStreamUri(id), content, payLoad, GAConstants.GA_Conference, nameof(CreateUpdateLiveStream))
                    : await _client.PostAsync(LiveStreamUri(), content, payLoad, GAConstants.GA_Conference, nameof(CreateUpdateLiveStream));
                // The body is read before the status check so that the error branch can parse it.
                var responseString = response != null ? await response.Content.ReadAsStringAsync() : string.Empty;
                // Any 2xx status counts as success here, unlike the 200-only checks in the other
                // services.
                if (response != null && response.IsSuccessStatusCode)
                {
                    result.Data = JsonConvert.DeserializeObject<LiveStreamingDataModel>(responseString);
                }
                else
                {
                    result.HasError = true;
                    // With no response, StatusCode keeps its default value.
                    result.StatusCode = response != null ? response.StatusCode : result.StatusCode;
                    result.Message = CommonUtility.GetErrorMessage(responseString);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(CreateUpdateLiveStream));
                result.HasError = true;
                result.Message = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
            }
            return result;
        }

        public async Task<HttpResponseMessage> DeleteLiveStream(string liveStreamId)
        {
            // DELETE with no body; the response is returned unchecked.
            return await _client.DeleteAsync(LiveStreamUri(liveStreamId), null, GAConstants.GA_Conference, nameof(DeleteLiveStream));
        }
    }
}
