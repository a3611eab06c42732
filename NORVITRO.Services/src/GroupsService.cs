/*
 * Calls the group REST endpoints through the injected IRestClient to create or update a group, to
 * delete or leave one, and to page through the group list. Each method wraps its outcome in a
 * ServiceResult. A 200 response fills Data, while any other status or a null response sets
 * HasError, with a message that CommonUtility.GetErrorMessage extracts from the response body. An
 * exception is logged and replaced with the general error message, and the start and end of each
 * call are logged under this class's identity.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    public class GroupsService : IGroupsService
    {
        /// <summary>
        /// Shared client used for every request; its methods take the event category and action
        /// that label each call.
        /// </summary>
        private readonly IRestClient _client;

        static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(GroupsService) };

        #region Constructor
        public GroupsService(IRestClient restClient)
        {
            _client = restClient;
        }
        #endregion

        #region create
        public async Task<ServiceResult<UserGroupModel>> CreateGroupNodeAPI(string content,
            string selectedGroupId, string eventCategory, string eventAction)
        {
            // Data starts as an empty model, so error results still carry a non-null object unless
            // a 200 body deserializes to null.
            var responModel = new UserGroupModel();

            var result = new ServiceResult<UserGroupModel>
            {
                Data = responModel
            };

            try
            {
                Logger.Instance.Info(_entityIdentification, "Start", false, $"{nameof(CreateGroupNodeAPI)}");

                var apiEndPointUrl = Constants.BaseEndPoint + Constants.CreateGroupsEndPoint;

                HttpResponseMessage response = null;

                var stringContent = new StringContent(content, Encoding.UTF8, "application/json");
                // A non-blank selectedGroupId switches the same endpoint from POST to PUT. The id
                // only picks the verb and is not added to the URL.
                if (!string.IsNullOrWhiteSpace(selectedGroupId))
                {
                    response = await _client.PutAsync(apiEndPointUrl, stringContent, content.ToString(), eventCategory, eventAction);
                }
                else
                {
                    response = await _client.PostAsync(apiEndPointUrl, stringContent, content.ToString(), eventCategory, eventAction);
                }

                // Only 200 counts as success, so a 201 or 204 would take the error branch.
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    var data = JsonConvert.DeserializeObject<UserGroupModel>(await response.Content.ReadAsStringAsync());
                    result.Data = data;
                }
                else
                {
                    // A null response passes an empty error body to GetErrorMessage.
                    var errorResponse = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = CommonUtility.GetErrorMessage(errorResponse);
                }
            }
            catch (Exception exp)
            {
                Logger.Instance.Info(_entityIdentification, "Error", false, $"{nameof(CreateGroupNodeAPI)}");
                // The caller-supplied category and action label the error log.
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, exp, methodName: nameof(CreateGroupNodeAPI));
                result.HasError = true;
                result.Message = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
            }

            Logger.Instance.Info(_entityIdentification, "End", false, $"{nameof(CreateGroupNodeAPI)}");

            return result;
        }
        #endregion

        #region Delete
        /// <summary>
        /// url is a path appended to BaseEndPoint, and it also decides the HTTP verb.
        /// </summary>
        public async Task<ServiceResult<bool>> DeleteGroupNodeAPI(string content, string url,
            string eventCategory, string eventAction)
        {
            var result = new ServiceResult<bool>
            {
                Data = false
            };

            try
            {
                Logger.Instance.Info(_entityIdentification, "Start", false,
                    $"{nameof(DeleteGroupNodeAPI)}");
                var apiEndPointUrl = Constants.BaseEndPoint + url;

                HttpResponseMessage response = null;

                var stringContent = new StringContent(content, Encoding.UTF8, "application/json");

                // Case-sensitive substring match: any path containing "leave" is sent as PUT, and
                // every other path as POST.
                if (url.Contains("leave"))
                {
                    response = await _client.PutAsync(apiEndPointUrl, stringContent, content.ToString(), eventCategory, eventAction);
                }
                else
                {
                    response = await _client.PostAsync(apiEndPointUrl, stringContent, content.ToString(), eventCategory, eventAction);
                }

                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    // Data becomes true only on a 200 and stays false on every error path.
                    result.Data = true;
                }
                else
                {
                    var errorResponse = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = CommonUtility.GetErrorMessage(errorResponse);
                }
            }
            catch (Exception exp)
            {
                Logger.Instance.Info(_entityIdentification, "Error", false, $"{nameof(DeleteGroupNodeAPI)}");
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, exp, methodName: nameof(DeleteGroupNodeAPI));
                result.HasError = true;
                result.Message = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
            }

            Logger.Instance.Info(_entityIdentification, "End", false, $"{nameof(DeleteGroupNodeAPI)}");

            return result;
        }
        #endregion

        #region List Groups

        public async Task<ServiceResult<AvailableGroupsResponseModel>> GetGroupsDetailsFromNodeAPI(string searchText = null,
            int page = 0, string eventCategory = null, string eventAction = null)
        {
            var result = new ServiceResult<AvailableGroupsResponseModel>();
            Logger.Instance.Info(_entityIdentification, "Started", false, $"{nameof(GetGroupsDetailsFromNodeAPI)}");

            string uri = string.Empty;

            try
            {
                // Without an access token no request is sent, and the result comes back with Data
                // null and HasError unset. The return also leaves before the "Ended" log line.
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                    return result;

                // The offset counts items, not pages: if GroupsSize were 20, page 3 would give
                // limit=20&offset=60.
                uri = Constants.BaseEndPoint + Constants.GetGroupsDetailsEndPoint + "?limit="
                    + Constants.GroupsSize + "&offset=" + (Constants.GroupsSize * page);

                // Blank text and the placeholder "Search ..." add no keyword. Any other text is
                // trimmed and escaped before it goes into the query.
                if (!string.IsNullOrWhiteSpace(searchText) && searchText != "Search ...")
                    uri += "&keyword=" + CommonUtility.EscapeQueryValue(searchText.Trim());

                // The method name is passed as both category and action for the request. The
                // caller's eventCategory and eventAction are used only in the exception log.
                var response = await _client.GetAsync(uri, nameof(GetGroupsDetailsFromNodeAPI), nameof(GetGroupsDetailsFromNodeAPI));

                // IsSuccessStatusCode combined with the 200 check means only exactly 200 is
                // accepted.
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    var AvailableGroupResults = await response.Content.ReadAsStringAsync();
                    result.Data = JsonConvert.DeserializeObject<AvailableGroupsResponseModel>(AvailableGroupResults);
                }
                else
                {
                    var errorResponse = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    var msg = CommonUtility.GetErrorMessage(errorResponse);
                    result.HasError = true;
                    result.Message = msg;
                }
            }
            catch (Exception exp)
            {
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, exp, methodName: nameof(GetGroupsDetailsFromNodeAPI));
                result.HasError = true;
                result.Message = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
            }

            Logger.Instance.Info(_entityIdentification, "Ended", false, $"{nameof(GetGroupsDetailsFromNodeAPI)}");

            return result;
        }

        #endregion
    }
}
