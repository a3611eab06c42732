/*
 * Wraps the contact-invitation and external-contact endpoints of a remote API behind IRestClient
 * and turns each HTTP exchange into a ServiceResult. Every method builds its URI from
 * Constants.BaseEndPoint plus an endpoint constant and sends JSON or query data along with the
 * caller's eventCategory and eventAction. Only a non-null response whose status is exactly 200 OK
 * counts as success. Any other response is reduced to a message through
 * CommonUtility.GetErrorMessage, and thrown exceptions are caught, logged and replaced by the
 * general error text, so callers read HasError and Message instead of handling exceptions.
 */
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.RequestModels;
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
    public class ExternalContactsService : IExternalContactsService
    {
        /// <summary>
        /// Shared by all request methods; its PostAsync and GetAsync also receive the event
        /// category and action passed into each call.
        /// </summary>
        private readonly IRestClient _client;

        /// <summary>
        /// Entity Identification
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = nameof(ExternalContactsService)
        };

        /// <summary>
        /// The client is stored as given and used by every request method below.
        /// </summary>
        public ExternalContactsService(IRestClient restClient)
        {
            _client = restClient;
        }

        /// <summary>
        /// This invitation come when a user is inviting their contacts
        /// </summary>
        public async Task<ServiceResult<bool>> InviteViaEmail(InviteByEmailRequest request, string eventCategory, string eventAction)
        {
            // Data starts true and is set false only in the non-OK branch; HasError marks failure
            // in both that branch and the catch block.
            ServiceResult<bool> result = new ServiceResult<bool>
            {
                Data = true
            };
            try
            {
                Logger.Instance.Info(_entityIdentification, "Started", false, nameof(InviteViaEmail));
                string uri = Constants.BaseEndPoint + Constants.EmailInvite;
                // Serialising with NullValueHandling.Ignore drops null properties of the request,
                // so an unset field is left out of the JSON body rather than sent as null.
                JObject requestObject = JObject.FromObject(request, new JsonSerializer()
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                // The same JSON text goes out twice: as the UTF-8 request body here and as
                // requestData in the call below.
                StringContent inviteByEmailContent = new StringContent(requestObject.ToString(), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(uri: uri, stringContent: inviteByEmailContent, requestData: requestObject.ToString(), eventCategory: eventCategory, eventAction: eventAction);
                // Success needs both IsSuccessStatusCode and a status of exactly 200. For example,
                // a 204 No Content passes the first test but fails the second, so it is reported
                // as an error.
                if (response == null || !(response?.IsSuccessStatusCode ?? false) || response?.StatusCode != HttpStatusCode.OK)
                {
                    // With no response at all, GetErrorMessage is given an empty string instead of
                    // a body.
                    var errorMessage = CommonUtility.GetErrorMessage(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty);
                    result.Data = false;
                    result.HasError = true;
                    // A null parsed message falls back to the general error text, so Message is
                    // set on every failure path of this method.
                    result.Message = (errorMessage == null ? Resources.GeneralErrorMsg : errorMessage);
                }
            }
            catch (Exception aex)
            {
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
                // eventCategory and eventAction are forwarded so the error is logged against the
                // same event the request was sent with.
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, aex, null, nameof(InviteViaEmail));
            }
            Logger.Instance.Info(_entityIdentification, "Completed", false, nameof(InviteViaEmail));
            return result;
        }

        /// <summary>
        /// This Reject an Invite
        /// </summary>
        public async Task<ServiceResult<bool>> RejectInvite(string userId, string eventCategory, string eventAction)
        {
            ServiceResult<bool> result = new ServiceResult<bool>
            {
                Data = true
            };
            try
            {
                Logger.Instance.Info(_entityIdentification, "Started", false, nameof(RejectInvite));
                string uri = Constants.BaseEndPoint + Constants.RejectInvite;
                // The body is a single-property JSON object holding userId; no other request data
                // is sent.
                JObject requestObject = new JObject(new JProperty("userId", userId));
                StringContent RejectInvitationContent = new StringContent(requestObject.ToString(), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(uri: uri, stringContent: RejectInvitationContent, requestData: requestObject.ToString(), eventCategory: eventCategory, eventAction: eventAction);
                if (response == null || !(response?.IsSuccessStatusCode ?? false) || response?.StatusCode != HttpStatusCode.OK)
                {
                    result.Data = false;
                    result.HasError = true;
                    var errorMessage = CommonUtility.GetErrorMessage(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty);
                    // Here the parsed message is stored as returned, without the general-error
                    // fallback that InviteViaEmail applies.
                    result.Message = errorMessage;
                }
            }
            catch (Exception aex)
            {
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, aex, null, nameof(RejectInvite));
            }
            Logger.Instance.Info(_entityIdentification, "Completed", false, nameof(RejectInvite));
            return result;
        }

        /// <summary>
        /// This Accept an Invite
        /// </summary>
        public async Task<ServiceResult<bool>> AcceptInvite(string userId,string eventCategory,string eventAction)
        {
            ServiceResult<bool> result = new ServiceResult<bool>
            {
                Data = true
            };
            try
            {
                Logger.Instance.Info(_entityIdentification, "Started", false, nameof(AcceptInvite));
                string uri = Constants.BaseEndPoint + Constants.AcceptInvite;
                // Same body shape and flow as RejectInvite; only the endpoint constant differs.
                JObject requestObject = new JObject(new JProperty("userId", userId));
                StringContent AcceptInvitationContent = new StringContent(requestObject.ToString(), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(uri: uri, stringContent: AcceptInvitationContent, requestData: requestObject.ToString(), eventCategory: eventCategory, eventAction: eventAction);
                if (response == null || !(response?.IsSuccessStatusCode ?? false) || response?.StatusCode != HttpStatusCode.OK)
                {
                    result.Data = false;
                    result.HasError = true;
                    var errorMessage = CommonUtility.GetErrorMessage(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty);
                    result.Message = errorMessage;
                }
            }
            catch (Exception aex)
            {
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, aex, null, nameof(AcceptInvite));
            }
            Logger.Instance.Info(_entityIdentification, "Completed", false, nameof(AcceptInvite));
            return result;
        }

        /// <summary>
        /// Get external contacts of authenticated user
        /// </summary>
        public async Task<ServiceResult<ExternalContactsResponse>> ExternalContacts(string searchText = null, int page = 0,string eventCategory = null,string eventAction = null)
        {
            ServiceResult<ExternalContactsResponse> result = new ServiceResult<ExternalContactsResponse>
            {
                Data = new ExternalContactsResponse()
            };
            // Declared outside the try block so that the catch block can include the request URI
            // in the error log.
            string uri = string.Empty;
            try
            {
                // Without an access token the method returns at once with an empty
                // ExternalContactsResponse, no error flag and no start or completion log entries.
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return result;
                }

                Logger.Instance.Info(_entityIdentification, "Started", false, nameof(ExternalContacts));
                // limit is the page size, and offset is the page size times the zero-based page.
                // With PageSize 20 and page 2 this gives limit=20&offset=40. If
                // BaseGlobalVariables.Instance is null, both values become 0.
                uri = string.Concat(Constants.BaseEndPoint, Constants.ExternalContacts, "?limit=", BaseGlobalVariables.Instance?.PageSize ?? 0, "&offset=", (BaseGlobalVariables.Instance?.PageSize ?? 0) * page);
                // The literal placeholder text "Search ..." is treated the same as an empty
                // search, so no keyword is sent for it.
                if (!string.IsNullOrWhiteSpace(searchText) && searchText != "Search ...")
                {
                    // The trimmed keyword is escaped as a query value before it is appended.
                    uri = uri + "&keyword=" + CommonUtility.EscapeQueryValue(searchText.Trim());
                }
                // The GET carries no body; every parameter travels in the query string built
                // above.
                var response = await _client.GetAsync(uri: uri, eventCategory: eventCategory, eventAction: eventAction);
                // The same exact-200 rule as the invitation calls decides success here.
                if (response != null && (response?.IsSuccessStatusCode ?? false) && response?.StatusCode == HttpStatusCode.OK)
                {
                    var responesBody = await response.Content.ReadAsStringAsync();
                    var contacts = response != null ? JsonConvert.DeserializeObject<ExternalContactsResponse>(responesBody) : new ExternalContactsResponse();
                    result.Data = contacts;
                    // Logs the full URI, including any keyword, together with the number of
                    // contacts received.
                    Logger.Instance.Info(_entityIdentification, $"{uri} records : {contacts.contacts.Count}", false, nameof(ExternalContacts));
                }
                else
                {
                    result.HasError = true;
                    var errorMessage = CommonUtility.GetErrorMessage(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty);
                    result.Message = errorMessage;
                }
            }
            catch (Exception ex)
            {
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, ex, uri, nameof(ExternalContacts));
            }
            Logger.Instance.Info(_entityIdentification, "Completed", false, nameof(ExternalContacts));
            return result;
        }

        /// <summary>
        /// Get search by email of authenticated user
        /// </summary>
        public async Task<ServiceResult<ExternalEmailSearchResponseModel>> GetSearchByEmail(string email, string eventCategory, string eventAction)
        {
            // Stays null unless an OK response is deserialized, so Data is null on every failure
            // path.
            ExternalEmailSearchResponseModel result = null;
            ServiceResult<ExternalEmailSearchResponseModel> objectResult = new ServiceResult<ExternalEmailSearchResponseModel>
            {
                Data = result
            };
            Logger.Instance.Info(_entityIdentification, "Start", false, nameof(GetSearchByEmail));
            try
            {
                string uri = string.Empty;
                // The email goes in a POST body rather than the URI, as a single-property JSON
                // object.
                var requestObject = new JObject(new JProperty("email", email));

                uri = Constants.BaseEndPoint + Constants.searchbyemail;
                var emailSearchJsonContent = new StringContent(requestObject.ToString(), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(uri: uri, stringContent: emailSearchJsonContent, requestData: requestObject.ToString(), eventCategory: eventCategory, eventAction: eventAction);
                if (response != null && (response?.IsSuccessStatusCode ?? false) && response?.StatusCode == HttpStatusCode.OK)
                {
                    result = JsonConvert.DeserializeObject<ExternalEmailSearchResponseModel>(await response.Content.ReadAsStringAsync());
                    // The HTTP status is copied onto the deserialized model so that the model
                    // itself carries it.
                    result.StatusCode = response.StatusCode;
                    objectResult.Data = result;
                }
                else
                {
                    var errorMessage = CommonUtility.GetErrorMessage(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty);
                    objectResult.HasError = true;
                    objectResult.Message = errorMessage==null?Resources.GeneralErrorMsg:errorMessage;
                    // On a failed response the ServiceResult takes that response's status code;
                    // with no response, the existing StatusCode is kept.
                    objectResult.StatusCode =(response != null ? (response?.StatusCode ?? objectResult.StatusCode) : objectResult.StatusCode);
                }
            }
            catch (Exception ex)
            {
                objectResult.HasError = true;
                objectResult.Message = Resources.GeneralErrorMsg;
                // An extra Info entry marks the failure in the plain log before the detailed Error
                // entry is written.
                Logger.Instance.Info(_entityIdentification, "error", false, nameof(GetSearchByEmail));
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, ex, null, nameof(GetSearchByEmail));
            }
            Logger.Instance.Info(_entityIdentification, "End", false, nameof(GetSearchByEmail));
            return objectResult;
        }


    }
}
