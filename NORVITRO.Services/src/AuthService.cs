/*
 * Handles sign-in, sign-out, SAML lookup and token switch over HTTP, and reports each outcome as a
 * ServiceResult<bool> using Data, HasError and Message. Every request goes through the injected
 * IRestClient, with endpoints built from Constants.BaseEndPoint. Successful sign-in and switch
 * response bodies go to ServiceUtility.FetchLoginDetails, and a successful SAML response is stored
 * in BaseGlobalVariables.Instance.Saml. SignInAsync hands its response to one of two private
 * parsers, which read a shared list of values by position. Each public method catches exceptions,
 * logs them, and returns the general error message.
 */
using NORVITRO.Services.Models;
using NORVITRO.Services.Interfaces;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.ResponseModels;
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
    public class AuthService : IAuthService
    {
        private readonly IRestClient _client;
        private readonly IServiceUtility _serviceUtility;
        /// <summary>
        /// One static identity is shared by every instance and tags all log entries from this
        /// service.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(AuthService) };

        public AuthService(IRestClient restClient, IServiceUtility serviceUtility)
        {
            _client = restClient;
            _serviceUtility = serviceUtility;
        }

        /// <summary>
        /// Data keeps its default of false unless the success parser confirms the login and sets it
        /// to true.
        /// </summary>
        public async Task<ServiceResult<bool>> SignInAsync(LoginDto loginModel, string eventCategory, string eventAction)
        {
            var result = new ServiceResult<bool>();
            try
            {
                Logger.Instance.Info(_entityIdentification, $"Started", false, nameof(SignInAsync));

                // The JSON text is passed twice, once as the request body and once as a separate
                // string argument to PostAsync.
                JObject payLoad = new JObject(new JProperty("email", loginModel.UserName), new JProperty("password", loginModel.Password));
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                string endpoint = Constants.BaseEndPoint + Constants.LoginEndPoint;
                var response = await _client.PostAsync(endpoint, content, payLoad.ToString(), eventCategory,
                    eventAction, false, true);
                // This list is read by position, so the order must stay as it is: 0 is the
                // category, 1 the action, 2 the user name, 3 the endpoint and 4 a JSON object
                // holding only the email. The password is left out of item 4, which the fail
                // parser logs.
                var lstParameter = new List<string>();
                lstParameter.Add(eventCategory);
                lstParameter.Add(eventAction);
                lstParameter.Add(loginModel.UserName);
                lstParameter.Add(endpoint);
                lstParameter.Add(new JObject(new JProperty("email", loginModel.UserName)).ToString());
                // The response must have a success status and must also be exactly 200. A 201 or
                // 204 is therefore handled by the fail parser.
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    await ParseSuccessSignInResponseAsync(response, result, lstParameter);
                }
                else
                {
                    await ParseFailSignInResponseAsync(response, result, lstParameter);
                }
            }
            catch (Exception e)
            {
                // The error is logged under GAConstants.GA_Home and the method name, not under the
                // caller's event category and action.
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(SignInAsync), e, null, nameof(SignInAsync));
                Logger.Instance.Info(_entityIdentification, $"Completed in Error", false, nameof(SignInAsync));
                result.Data = false;
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
            }

            Logger.Instance.Info(_entityIdentification, $"Completed", false, nameof(SignInAsync));
            return result;
        }

        public async Task<ServiceResult<bool>> SignOutAsync(string eventCategory, string eventAction)
        {
            // Data starts as true, and only the non-200 branch sets it to false.
            var result = new ServiceResult<bool>() { Data = true };
            Logger.Instance.Info(_entityIdentification, $"Started", false, nameof(SignOutAsync));

            try
            {
                String endpoint = Constants.BaseEndPoint + Constants.LogoutEndPoint;

                // Pending requests on the shared client are cancelled before the logout request is
                // sent.
                _client.CancelPendingRequests();
                // The logout POST has no body and passes an empty string where SignInAsync passes
                // the JSON text.
                var response = await _client.PostAsync(endpoint, null, string.Empty, eventCategory,
                    eventAction, false, false);

                if (response == null || !response.IsSuccessStatusCode || response.StatusCode != HttpStatusCode.OK)
                {
                    result.Data = false;
                    result.HasError = true;
                    // When there is no response, an empty string is passed to GetErrorMessage.
                    var responseContent = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(responseContent);

                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification,
                    eventCategory,
                    eventAction,
                    e, null,
                    nameof(SignOutAsync));

                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
            }

            Logger.Instance.Info(_entityIdentification, $"Completed", false, nameof(SignOutAsync));
            return result;
        }

        public async Task<ServiceResult<bool>> SamlLoginAsync(string endPoint, string eventCategory, string eventAction, string email = null)
        {
            var result = new ServiceResult<bool>() { Data = true };
            Logger.Instance.Info(_entityIdentification, $"Started", false, nameof(SamlLoginAsync));
            try
            {
                var endpoint = Constants.BaseEndPoint + endPoint;
                if (!string.IsNullOrEmpty(email))
                    endpoint = endpoint + "?email=" + Uri.EscapeDataString(email);

                var response = await _client.GetAsync(endpoint, eventCategory, eventAction, true);
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // The deserialized SAML response replaces whatever the shared global held
                    // before. The screen-view hit is recorded only after the value is stored.
                    BaseGlobalVariables.Instance.Saml = JsonConvert.DeserializeObject<SamlResponse>(content);
                    _serviceUtility.GoogleAnalytics(HitType.Screenview, eventCategory, eventAction, string.Empty, endpoint, eventCategory);
                }
                else
                {
                    result.Data = false;
                    result.HasError = true;
                    // Despite its name, email_emp holds the error response body, and that body is
                    // what gets logged as the attempted email.
                    var email_emp = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(email_emp);
                    Logger.Instance.LogInfoMessage(_entityIdentification, "email attempted:" + email_emp, nameof(SamlLoginAsync));
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification,
                eventCategory,
                eventAction,
                e, null,
                nameof(SamlLoginAsync));

                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
            }
            Logger.Instance.Info(_entityIdentification, $"Completed", false, nameof(SamlLoginAsync));
            return result;
        }

        /// <summary>
        /// The token is posted as {"token": ...}. On a 200 response, the body is processed the same
        /// way as a successful sign-in.
        /// </summary>
        public async Task<ServiceResult<bool>> Switch(string token, string eventCategory, string eventAction)
        {
            var result = new ServiceResult<bool>();
            try
            {
                Logger.Instance.Info(_entityIdentification, $"Started", false, nameof(Switch));

                JObject payLoad = new JObject(new JProperty("token", token));
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                string endpoint = Constants.BaseEndPoint + Constants.LoginSwitch;
                var response = await _client.PostAsync(endpoint, content, payLoad.ToString(), eventCategory,
                    eventAction, false, false);

                if (response != null && response.IsSuccessStatusCode)
                {
                    // This compares the status enum's name text with Constants.StrOK. Any other
                    // 2xx code falls through to the login-failed message.
                    if (response.StatusCode.ToString() == Constants.StrOK)
                    {
                        ServiceUtility.FetchLoginDetails(await response.Content.ReadAsStringAsync());
                        result.Data = true;

                        _serviceUtility.GoogleAnalytics(HitType.Screenview, eventCategory, eventAction, string.Empty, endpoint, eventCategory);
                    }
                    else
                    {
                        result.HasError = true;
                        result.Message = Resources.LoginFailedUserLoginMsg;
                        result.Data = false;
                    }
                }
                else
                {
                    result.HasError = true;
                    result.Message = Resources.LoginFailedUserLoginMsg;
                    result.Data = false;
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification,
                    eventCategory,
                    eventAction,
                    e, null,
                    nameof(Switch));

                Logger.Instance.Info(_entityIdentification, $"Completed in Error", false, nameof(Switch));
                result.Data = false;
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
            }

            Logger.Instance.Info(_entityIdentification, $"Completed", false, nameof(Switch));
            return result;
        }

        /// <summary>
        /// The body is parsed into an error object and mapped to a message. A customCode of 400
        /// shows the invalid-password text, any other non-blank errors text is shown as sent, and
        /// blank errors use the generic login-failed message.
        /// </summary>
        private async Task ParseFailSignInResponseAsync(HttpResponseMessage response, ServiceResult<bool> result, List<string> lstParameter)
        {
            var cresponse = await response?.Content?.ReadAsStringAsync();
            // The log entry gets the raw body, the endpoint (item 3), the category and action
            // (items 0 and 1), and the email-only JSON (item 4).
            Logger.Instance.Error(_entityIdentification,cresponse, lstParameter[3],lstParameter[0],
                lstParameter[1],lstParameter[4],  nameof(ParseFailSignInResponseAsync));
            var errorResponse = CommonUtility.ParseError(cresponse);
            result.HasError = true;
            if(!string.IsNullOrWhiteSpace(errorResponse.errors))
            {
                if (errorResponse.customCode == 400)
                {
                    result.Message = Resources.Invalidpassword;
                }
                else
                {
                    result.Message = errorResponse.errors;
                }
            }
            else
            {
                result.Message = Resources.LoginFailedUserLoginMsg;
            }
            // The HTTP status is copied only when a response exists. Otherwise the result keeps
            // its existing StatusCode.
            result.StatusCode = response != null ? response.StatusCode : result.StatusCode;
            // Any token in the error body is passed back on the result, even though the call
            // failed.
            result.Token = errorResponse?.token;
        }

        private async Task ParseSuccessSignInResponseAsync(HttpResponseMessage response, ServiceResult<bool> result, List<string> lstParameter)
        {
            var cresponse = await response.Content.ReadAsStringAsync();
            var success = true;
            // A missing "success" field counts as success, so a 200 body without the flag is
            // accepted as a login. The body is parsed once for the check and again to read the
            // value.
            if (JObject.Parse(cresponse)["success"] != null)
            {
                // For example, {"success": false} sets success to false and sends the body to the
                // error branch.
                success = Convert.ToBoolean(JObject.Parse(cresponse)["success"]);
            }

            if (success)
            {
                ServiceUtility.FetchLoginDetails(cresponse);
                result.Data = true;
                // The screen-view hit uses the category, action, user name and endpoint from the
                // parameter list.
                _serviceUtility.GoogleAnalytics(HitType.Screenview, lstParameter[0], lstParameter[1], lstParameter[2], lstParameter[3], lstParameter[0]);
            }
            else
            {
                var error = CommonUtility.GetErrorMessage(cresponse);
                result.HasError = true;
                // If GetErrorMessage returns null, the generic login-failed resource text is used
                // instead.
                result.Message = error == null ? Resources.LoginFailedUserLoginMsg : error;
                result.StatusCode = response.StatusCode;
            }
        }
    }
}
