/*
 * Posts invitation requests to the backend through the injected rest client and wraps each outcome
 * in a ServiceResult instead of letting exceptions escape. SendInvite serializes a SentInvites
 * object, posts it and returns the server's copy, while GlobalSearchInvite posts only a user id
 * and reports success or failure. Both methods follow the same flow: log a start entry, build a
 * JSON body, post it with the caller's event category and action, treat only an HTTP 200 as
 * success, and log an end entry on every path.
 */
using System;
using System.Threading.Tasks;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Text;
using NORVITRO.Services.Interfaces;
using DorriVo.Constant;
using NORVITRO.Services.Models;
using System.Net;
using DorriVo.Common;
using DorriVo.Common.Properties;

namespace NORVITRO.Services
{
    public class SendInviteService : ISendInviteService
    {
        #region variables
        /// <summary>
        /// Used by both methods; PostAsync takes the URI, the HTTP content and the same payload
        /// again as a raw string, plus the event category and action.
        /// </summary>
        protected readonly IRestClient client;
        private readonly IServiceUtility _serviceUtility;
        #endregion

        public SendInviteService(IRestClient restClient, IServiceUtility serviceUtility)
        {
            client = restClient;
            _serviceUtility = serviceUtility;
        }

        #region Public methods
        /// <summary>
        /// SendInvite
        /// </summary>
        public async Task<ServiceResult<SentInvites>> SendInvite(SentInvites sendInvite, string eventCategory, string eventAction)
        {
            // Data stays null unless a 200 response is deserialized.
            ServiceResult<SentInvites> result = new ServiceResult<SentInvites>();
            HttpResponseMessage response = null;
            Logger.Instance.Info(entityIdentification, @"Start", false, "SendInvite");
            try
            {

                string uri = string.Empty;
                // Null properties of sendInvite are left out of the JSON instead of being sent as
                // null.
                var payLoad = JObject.FromObject(sendInvite, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
                uri = Constants.BaseEndPoint + Constants.SentInvite + "?responsetype=object";
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                response = await client.PostAsync(uri, content, payLoad.ToString(), eventCategory, eventAction);
                // Exactly 200 is required: a 201 or 204 passes IsSuccessStatusCode but fails the
                // second check and goes to the error branch.
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();
                    result.Data = JsonConvert.DeserializeObject<SentInvites>(jsonString);
                    // The analytics hit carries the whole JSON payload and is only sent after a
                    // 200.
                    _serviceUtility.GoogleAnalytics(HitType.Event, eventCategory, eventAction, payLoad.ToString(), uri, 
                        eventCategory);
                }
                else
                {
                    result.HasError = true;
                    // With no response, an empty string is handed to GetErrorMessage.
                    var message = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(message);
                }
            }
            catch (Exception ex)
            {
                // Serialization, network or parsing exceptions end here with the general message,
                // and the details go only to the error log.
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
                Logger.Instance.Info(entityIdentification, @"Error", false, "SendInvite");
                Logger.Instance.Error(entityIdentification, eventCategory, eventAction, ex, null, "SendInvite");
            }
            Logger.Instance.Info(entityIdentification, @"End",false,"SendInvite");
            return result;
        }

        /// <summary>
        /// GlobalSearchInvite
        /// </summary>
        public async Task<ServiceResult<bool>> GlobalSearchInvite(string userId, string eventCategory, string eventAction)
        {
            ServiceResult<bool> result = new ServiceResult<bool>();
            // Data is set false only for a non-200 response, so a caught exception still returns
            // Data true with HasError set.
            result.Data = true;
            Logger.Instance.Info(entityIdentification, "Started", false, "GlobalSearchInvite");
            try
            {
                JObject payload = new JObject();
                // With a null userId the posted body is the empty object {}.
                if (userId != null)
                    payload.Add("userId", userId);
                
                var uri = Constants.BaseEndPoint + Constants.UserInvite;
                var content = new StringContent(payload.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, content, payload.ToString(), eventCategory, eventAction);
                if (!(response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK))
                {
                    // No Message is set here, so HasError and a false Data are the only signs of
                    // the failure.
                    result.Data = false;
                    result.HasError = true;
                }
            }
            catch (Exception exception)
            {
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
                Logger.Instance.Info(entityIdentification, "Error", false, "GlobalSearchInvite");
                Logger.Instance.Error(entityIdentification, eventCategory, eventAction, exception, null, "GlobalSearchInvite");
            }
            Logger.Instance.Info(entityIdentification, "Completed", false, "GlobalSearchInvite");
            return result;
        }

        #endregion

        #region private Members
        /// <summary>
        /// Static, shared by all instances, and passed to each log call so entries carry the entity
        /// name.
        /// </summary>
        private static IEntityIdentification entityIdentification = new EntityIdentification
        {
            EntityName = "SendInviteService"
        };
        #endregion
    }
}
