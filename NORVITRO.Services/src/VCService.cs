/*
 * Fetches one page of active VC rooms from the node API and returns the parsed list, or an error
 * message, in a ServiceResult. The access-token check, paging and keyword filter are all settled
 * before the single GET through the injected IRestClient.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    public class VCService : IVCService
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "VCService"
        };

        private readonly IRestClient _client;

        public VCService(IRestClient restClient)
        {
            _client = restClient;
        }

        /// <summary>
        /// With no access token it returns at once, with Data null and HasError false. Any
        /// exception becomes HasError with the general error text.
        /// </summary>
        public async Task<ServiceResult<AvailableVCListResponseModel>> GetVCRoomsFromNodeAPI(string searchText = null, int page = 0, string eventCategory = null, string eventAction = null)
        {
            var result = new ServiceResult<AvailableVCListResponseModel>();
            Logger.Instance.Info(_entityIdentification, "Started", false, "GetVCRoomsFromNodeAPI");
            string uri = null;
            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                    return result;
                uri = Constants.BaseEndPoint + Constants.ActiveVCRoomsEndPoint;
                // Offset counts whole pages: with a page size of 20, page 2 gives
                // limit=20&offset=40.
                uri = uri + "?limit=" + Constants.VcsSize + "&offset=" + Constants.VcsSize * page;
                // Blank text and the literal "Search ..." add no keyword; other text is trimmed
                // and escaped.
                if (!string.IsNullOrWhiteSpace(searchText) && searchText != "Search ...")
                    uri += "&keyword=" + CommonUtility.EscapeQueryValue(searchText.Trim());
                HttpResponseMessage response = await _client.GetAsync(uri, "GetVCRoomsFromNodeAPI", "GetVCRoomsFromNodeAPI");
                // Only status 200 counts as success; any other 2xx code falls into the error
                // branch.
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    string responseString = await response.Content.ReadAsStringAsync();
                    result.Data = JsonConvert.DeserializeObject<AvailableVCListResponseModel>(responseString);
                    // If the body yields a null Data or no vc list, Count throws and the catch
                    // turns it into the general error.
                    Logger.Instance.Info(_entityIdentification, uri + " records : " + result.Data.vc.Count, false, "GetVCRoomsFromNodeAPI");
                }
                else
                {
                    // When there is no response at all, GetErrorMessage receives an empty string.
                    string errorMessage = CommonUtility.GetErrorMessage(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty, false);
                    result.HasError = true;
                    result.Message = errorMessage;
                }
            }
            catch (Exception e)
            {
                // uri is still null if the failure happened before it was built.
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, e, uri, "GetVCRoomsFromNodeAPI");
                result.HasError = true;
                result.Message = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
            }
            Logger.Instance.Info(_entityIdentification, "Completed", false, "GetVCRoomsFromNodeAPI");
            return result;
        }


    }
}
