/*
 * Fetches call history through the injected IRestClient: a paged, optionally filtered list, and
 * the details of a single history entry. Both methods build a URL from BaseEndPoint and
 * CallHistoryEndPoint and add resolveottname=true when the global OTTLogin flag is set. Each
 * returns a ServiceResult whose Data holds the deserialized body on a 200 response. Other statuses
 * set HasError with a message taken from the response body, and exceptions are logged under the
 * GA_Chat category with the general error message.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Polly;
using Polly.Timeout;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    /// <summary>
    /// HistoryService
    /// </summary>
    public class HistoryService : IHistoryService
    {
        static readonly IEntityIdentification entityIdentification = new EntityIdentification { EntityName = nameof(HistoryService) };

        /// <summary>
        /// client
        /// </summary>
        protected readonly IRestClient client;
        #region Constructor
        /// <summary>
        /// HistoryService
        /// </summary>
        public HistoryService(IRestClient restClient)
        {
            client = restClient;
        }
        #endregion
        #region Call History API

        /// <summary>
        /// searchText filters by keyword, and page selects the offset.
        /// </summary>
        public async Task<ServiceResult<AvailableCallHistoryResponseModel>> GetCallHistoryDetails(string searchText = null, int page = 0)
        {
            var result = new ServiceResult<AvailableCallHistoryResponseModel>();
            Logger.Instance.Info(entityIdentification, "Started", false, $"{nameof(GetCallHistoryDetails)}");
            try
            {
                // The limit is fixed at 100 while the offset is PageSize times page. With PageSize
                // 100 and page 2 the query is limit=100&offset=200&type=active, and a null global
                // instance makes the offset 0.
                var uri = Constants.BaseEndPoint + Constants.CallHistoryEndPoint + "?limit=100&offset="
                   + (BaseGlobalVariables.Instance?.PageSize ?? 0) * page + "&type=active";
                // ?? binds tighter than ?:, so this reads as (OTTLogin ?? false) ? ..., and a null
                // instance counts as not OTT. The parameter is appended with & because the query
                // string already exists.
                uri = BaseGlobalVariables.Instance?.OTTLogin ?? false ? uri + $"&resolveottname=true" : uri;
                // The placeholder text "Search ..." is treated as no search, as in the group list
                // call.
                if (!string.IsNullOrWhiteSpace(searchText) && searchText != "Search ...")
                    uri += "&keyword=" + CommonUtility.EscapeQueryValue(searchText.Trim());

                var postResponse = await client.GetAsync(uri, eventCategory: nameof(GetCallHistoryDetails), eventAction: nameof(GetCallHistoryDetails));

                if (postResponse != null && postResponse.IsSuccessStatusCode && postResponse.StatusCode == HttpStatusCode.OK)
                {
                    var resultString = await postResponse.Content.ReadAsStringAsync();
                    result.Data = JsonConvert.DeserializeObject<AvailableCallHistoryResponseModel>(resultString);
                    // Reads callHistory.Count, so the deserialized body must contain callHistory;
                    // otherwise the catch path below runs.
                    Logger.Instance.Info(entityIdentification, uri + " records : " + result.Data.callHistory.Count, false, $"{nameof(GetCallHistoryDetails)}");
                }
                else
                {
                    result.HasError = true;
                    var errorResponse = postResponse != null ? await postResponse?.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(errorResponse);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_Chat, nameof(GetCallHistoryDetails), ex, methodName: nameof(GetCallHistoryDetails));
                result.HasError = true;
                result.Message = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
            }
            Logger.Instance.Info(entityIdentification, "Ended", false, $"{nameof(GetCallHistoryDetails)}");
            return result;
        }

        public async Task<ServiceResult<CallHistoryDetails>> GetHistoryRoomDetails(string historyID)
        {
            var result = new ServiceResult<CallHistoryDetails>();

            Logger.Instance.Info(entityIdentification, "Started", false, $"{nameof(GetHistoryRoomDetails)}");

            try
            {
                // historyID is appended as a path segment after Slash.
                var url = Constants.BaseEndPoint + Constants.CallHistoryEndPoint + Constants.Slash + historyID;
                // Uses ? rather than & because this URL has no query string yet.
                url = BaseGlobalVariables.Instance?.OTTLogin ?? false ? url + $"?resolveottname=true" : url;
                // The request and the error log reuse the GetCallHistoryDetails name as category
                // and action, so telemetry for this call carries that name.
                var postResponse = await client.GetAsync(url, eventCategory: nameof(GetCallHistoryDetails), eventAction: nameof(GetCallHistoryDetails));

                if (postResponse != null && postResponse.IsSuccessStatusCode && postResponse.StatusCode == HttpStatusCode.OK)
                {
                    var resultString = await postResponse.Content.ReadAsStringAsync();
                    result.Data = (JsonConvert.DeserializeObject<CallHistoryDetails>(resultString));
                }
                else
                {
                    result.HasError = true;
                    var errorResponse = postResponse != null ? await postResponse?.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(errorResponse);
                }
            }
            catch (Exception ex)
            {
                result.HasError = true;
                result.Message = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
                Logger.Instance.Error(entityIdentification, GAConstants.GA_Chat, nameof(GetCallHistoryDetails), ex, methodName: nameof(GetHistoryRoomDetails));
            }
            Logger.Instance.Info(entityIdentification, "Ended", false, $"{nameof(GetHistoryRoomDetails)}");
            return result;
        }

        #endregion

    }
}
