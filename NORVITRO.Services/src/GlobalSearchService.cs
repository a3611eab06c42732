/*
 * Runs two kinds of search against the remote API through IRestClient and returns the matches as a
 * GlobalSearchResponseModel inside a ServiceResult. GetGlobalSearchDataFromNodeAPI queries the
 * global search endpoint for a fixed first page of 50 results, with optional keyword and type
 * filters. GetDorriVoContactSearch queries a separate contact endpoint for a fixed first page of
 * 20 results. Both hand their response to ProcessResponseAsynchAsync, which fills the caller's
 * result or marks it as an error.
 */
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    /// <summary>
    /// Global Search Service class
    /// </summary>
    public class GlobalSearchService : IGlobalSearchService
    {
        /// <summary>
        /// Rest client
        /// </summary>
        private readonly IRestClient client;

        /// <summary>
        /// Entity Identification
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = nameof(GlobalSearchService)
        };

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="restClient"></param>
        public GlobalSearchService(IRestClient restClient)
        {
            // The client is stored as given and shared by both search methods.
            this.client = restClient;
        }

        /// <summary>
        /// Search service to get search data from search feature
        /// </summary>
        /// <returns>status as success or error with the data</returns>
        public async Task<ServiceResult<GlobalSearchResponseModel>> GetGlobalSearchDataFromNodeAPI(string searchText, string type = null, int page = 0, string eventCategory = null, string eventAction = null)
        {
            var result = new ServiceResult<GlobalSearchResponseModel>();
            Logger.Instance.Info(_entityIdentification, "Started", false, nameof(GetGlobalSearchDataFromNodeAPI));
            try
            {
                // The limit and offset are fixed at the first 50 results, whatever page value is
                // passed in.
                string uri = Constants.BaseEndPoint + Constants.GlobalSearchEndPoint + "?limit=50&offset=0";
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    // The keyword is escaped as a query value; the type is appended as it is, so
                    // reserved characters in it change the query.
                    uri = uri + "&keyword=" + CommonUtility.EscapeQueryValue(searchText.Trim());
                }

                if (!string.IsNullOrWhiteSpace(type))
                {
                    // The type filter is trimmed and, when present, always follows any keyword in
                    // the query.
                    uri = uri + "&type=" + type.Trim();
                }

                var response = await this.client.GetAsync(uri,eventCategory,eventAction);
                await ProcessResponseAsynchAsync(response, result);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification,eventCategory,eventAction, ex, null, nameof(GetGlobalSearchDataFromNodeAPI));
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
            }
            Logger.Instance.Info(_entityIdentification, "Ended", false, nameof(GetGlobalSearchDataFromNodeAPI));
            return result;
        }



        /// <summary>
        /// Search service to get contact search data from search feature
        /// </summary>
        /// <returns>status as success or error with the data</returns>
        public async Task<ServiceResult<GlobalSearchResponseModel>> GetDorriVoContactSearch(string searchText)
        {
            var result = new ServiceResult<GlobalSearchResponseModel>();
            Logger.Instance.Info(_entityIdentification, "Started", false, nameof(GetDorriVoContactSearch));
            try
            {
                string uri = Constants.BaseEndPoint + Constants.GlobalSearchNonSOLLERAEndPoint;
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    uri = uri + "?keyword=" + CommonUtility.EscapeQueryValue(searchText.Trim());
                }
                // The separator depends on whether a keyword was added. For example, "ann" gives
                // ?keyword=ann&offset=0&limit=20, while a blank search gives ?offset=0&limit=20.
                uri += (string.IsNullOrWhiteSpace(searchText) ? "?" : "&") + "offset=0&limit=20";
                var response = await this.client.GetAsync(uri, null, null, false);
                await ProcessResponseAsynchAsync(response, result);
            }
            catch (Exception ex)
            {
                // Uses the logging overload without an event category or action, since this method
                // receives neither.
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetDorriVoContactSearch));
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
            }
            Logger.Instance.Info(_entityIdentification, "Ended", false, nameof(GetDorriVoContactSearch));
            return result;
        }

        /// <summary>
        /// Writes into the caller's result rather than returning one; success again requires a
        /// non-null response with a status of exactly 200.
        /// </summary>
        private async Task ProcessResponseAsynchAsync(HttpResponseMessage response, ServiceResult<GlobalSearchResponseModel> result)
        {
            if (response != null && (response?.IsSuccessStatusCode ?? false) && response?.StatusCode == HttpStatusCode.OK)
            {
                var responseBody = await response.Content.ReadAsStringAsync();
                // A body of exactly "[]" is treated as no results, so Data stays null and HasError
                // stays false.
                if (responseBody != "[]")
                {
                    var searchResponse = JsonConvert.DeserializeObject<GlobalSearchResponseModel>(responseBody);
                    result.Data = searchResponse;
                }
            }
            else
            {
                var errorMessage = CommonUtility.GetErrorMessage(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty);
                result.HasError = true;
                result.Message = errorMessage;
            }
        }
    }
}
