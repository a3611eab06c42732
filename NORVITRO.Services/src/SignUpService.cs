/*
 * Handles sign-up calls to the backend: email sign-up, resending the verification email, phone
 * sign-up and invite-code checks, each returning a ServiceResult rather than throwing. Every
 * method builds a request, sends it through the injected rest client, counts only an HTTP 200 as a
 * normal response, and turns any other response into HasError with a message parsed from the body
 * or a resource fallback. Exceptions are caught in each method and replaced by the general error
 * message. The three POST methods pass preLogin: true, and on a 200 they report an analytics event
 * through the service utility, passing the email or phone number.
 */
using DorriVo.Constant;
using DorriVo.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Entities.Enums;

namespace NORVITRO.Services
{
    /// <summary>
    /// Service to handle user signup functionality
    /// </summary>
    public class SignUpService : ISignUpService
    {
        #region variables
        /// <summary>
        /// GetAsync is used only by IsValidInviteCode; the other three methods use PostAsync.
        /// </summary>
        private readonly IRestClient client;
        private readonly IServiceUtility _serviceUtility;
        #endregion

        #region constructor

        public SignUpService(IRestClient restClient, IServiceUtility serviceUtility)
        {
            client = restClient;
            _serviceUtility = serviceUtility;
        }

        #endregion

        #region Sign up with Email
        /// <summary>
        /// Email Signup service
        /// </summary>
        /// <param name="signupModel">SignupModel</param>
        /// <returns>ServiceResult bool</returns>
        public async Task<ServiceResult<bool>> EmailSignup(SignupModel signupModel, string eventCategory, string eventAction)
        {
            // Data stays false unless the server accepts the sign-up, so a refusal reads as one.
            ServiceResult<bool> result = new ServiceResult<bool>();
            Logger.Instance.Info(entityIdentification, "Log Email Sign up Start", false, "EmailSignup");
            try
            {
                // Null fields of signupModel are left out of the body.
                var payLoad = JObject.FromObject(signupModel, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
                var uri = Constants.BaseEndPoint + Constants.SingUpFromEmail;
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                // Unlike the invite calls, signup requests pass preLogin: true to the
                // rest client.
                var response = await client.PostAsync(uri, content, payLoad.ToString(), eventCategory, eventAction, preLogin: true);
                // Anything other than exactly 200, including a null response, goes to the error
                // branch.
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    result.Data = true;
                    // Analytics receives the email address rather than the payload.
                    _serviceUtility.GoogleAnalytics(HitType.Event, eventCategory, eventAction, signupModel.emailId, uri, 
                        eventCategory);
                }
                else
                {
                    // A null response is parsed from an empty string, and StatusCode then keeps
                    // its default value.
                    ErrorResponseModel errorResponseModel = CommonUtility.ParseError(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty);
                    result.HasError = true;
                    result.StatusCode = response != null ? response.StatusCode : result.StatusCode;
                    result.Message = errorResponseModel.errors ?? Resources.GeneralErrorMsg;
                }
            }
            catch (Exception ex)
            {
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
                Logger.Instance.Info(entityIdentification, "Log Email Sign up error", false, "EmailSignup");
                // Logged under the fixed email sign-up constants rather than the caller's category
                // and action.
                Logger.Instance.Error(entityIdentification, GAConstants.GA_SignupEmail, GAConstants.GA_SignUp, ex, null, "EmailSignup");
            }
            Logger.Instance.Info(entityIdentification, "Log Email Sign up End", false, "EmailSignup");
            return result;
        }
        #endregion

        #region Resend Verification Email
        /// <summary>
        /// Resend verification Email
        /// </summary>
        /// <param name="email">String</param>
        /// <param name="eventCategory">string</param>
        /// <param name="eventAction">string</param>
        /// <returns>ServiceResult bool</returns>
        public async Task<ServiceResult<bool>> ReSendEmail(string email, string eventCategory, string eventAction)
        {
            ServiceResult<bool> result = new ServiceResult<bool>();
            Logger.Instance.Info(entityIdentification, @"Start", false, "ReSendEmail");
            try
            {
                string uri = string.Empty;
                // The body holds only the emailId field, built from email.
                var payLoad = new JObject(new JProperty("emailId", email));
                uri = Constants.BaseEndPoint + Constants.ResendEmail;
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, content, payLoad.ToString(), eventCategory, eventAction, preLogin: true);
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    result.Data = true;
                    _serviceUtility.GoogleAnalytics(HitType.Event, eventCategory, eventAction, email, uri, 
                        eventCategory);
                }
                else
                {
                    // Same handling as EmailSignup: the parsed errors text becomes the message,
                    // with the general message as fallback.
                    ErrorResponseModel errorResponseModel = CommonUtility.ParseError(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty);
                    result.HasError = true;
                    result.StatusCode = response != null ? response.StatusCode : result.StatusCode;
                    result.Message = errorResponseModel.errors ?? Resources.GeneralErrorMsg;
                }
            }
            catch (Exception ex)
            {
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
                Logger.Instance.Info(entityIdentification, "error", false, "ReSendEmail");
                // Uses the same email sign-up constants as EmailSignup.
                Logger.Instance.Error(entityIdentification, GAConstants.GA_SignupEmail, GAConstants.GA_SignUp, ex, null, "ReSendEmail");
            }
            Logger.Instance.Info(entityIdentification, "End",false,"ReSendEmail");
            return result;
        }

        #endregion

        #region Sign up with MObile Number
        /// <summary>
        /// Mobile signup service
        /// </summary>
        public async Task<ServiceResult<LoginResponseNodeModel>> MobileSignup(OttSignUpModel model, string eventCategory, string eventAction)
        {

            ServiceResult<LoginResponseNodeModel> result = new ServiceResult<LoginResponseNodeModel>();
            Logger.Instance.Info(entityIdentification, "Log Phone Signup Start", false, "MobileSignup");
            try
            {
                string uri = string.Empty;
                var payLoad = JObject.FromObject(model, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
                uri = Constants.BaseEndPoint + Constants.SingUpFromPhone;
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                // The post is tagged with the fixed mobile sign-up constants, while the analytics
                // hit and the error log below use the caller's eventCategory and eventAction.
                var response = await client.PostAsync(uri, content, payLoad.ToString(), GAConstants.GA_SignupMobile, GAConstants.GA_SignUp, preLogin: true);
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();
                    // A 200 alone is not success here: the body must contain a jwt key to be read
                    // as a LoginResponseNodeModel, and a body that is not a JSON object makes
                    // JObject.Parse throw, which ends in the catch block.
                    if (JObject.Parse(jsonString)["jwt"] != null)
                    {
                        result.Data = JsonConvert.DeserializeObject<LoginResponseNodeModel>(jsonString);
                    }
                    else
                    {
                        // A 200 without a jwt is treated as a failed sign-up: the raw body is
                        // logged, the errors text becomes the message with OTPError as fallback,
                        // StatusCode records the 200, and any token in the error body is passed
                        // back.
                        Logger.Instance.Error(entityIdentification, jsonString, uri, eventCategory, eventAction, payLoad.ToString(), "MobileSignup");
                        var error = CommonUtility.ParseError(jsonString);
                        result.HasError = true;
                        result.StatusCode = response.StatusCode;
                        result.Message = error.errors ?? Resources.OTPError;
                        result.Token = error?.token;
                    }
                    // Runs after any 200, whether or not a jwt came back, and passes the phone
                    // number.
                    _serviceUtility.GoogleAnalytics(HitType.Event, eventCategory, eventAction, model.phoneNo, uri, 
                        eventCategory);
                }
                else
                {
                    // Non-200 responses get the same treatment as the jwt-less case, including
                    // Token, but with the real status code.
                    ErrorResponseModel error = CommonUtility.ParseError(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty);
                    result.HasError = true;
                    result.StatusCode = response != null ? response.StatusCode : result.StatusCode;
                    result.Message = error?.errors ?? Resources.OTPError;
                    result.Token = error?.token;
                }
            }
            catch (Exception ex)
            {
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
                Logger.Instance.Info(entityIdentification, "Log Phone Signup error", false, "MobileSignup");
                Logger.Instance.Error(entityIdentification, GAConstants.GA_SignupMobile, GAConstants.GA_SignUp, ex, null, "MobileSignup");
            }
            Logger.Instance.Info(entityIdentification, "Log Phone Signup End", false, "MobileSignup");
            return result;
        }

        /// <summary>
        /// IsValidInviteCode
        /// </summary>
        public async Task<ServiceResult<bool>> IsValidInviteCode(string inviteCode)
        {
            ServiceResult<bool> result = new ServiceResult<bool>();
            // Only a success field in a 200 body can change Data; every error path leaves it true,
            // so HasError is what marks a failure.
            result.Data = true;
            Logger.Instance.Info(entityIdentification, "Started", false, "IsValidInviteCode");
            try
            {
                // Uri.EscapeDataString throws on a null inviteCode, which the catch turns into the
                // general error; a code such as ab/12 is sent as ab%2F12, so it stays one segment.
                string endPoint = Constants.BaseEndPoint + Constants.IsValidInviteCode + Constants.Slash + Uri.EscapeDataString(inviteCode);
                // inviteCode is escaped and appended to the IsValidInviteCode endpoint as its last path segment.
                var response = await client.GetAsync(endPoint, GAConstants.GA_SignUp, GAConstants.GA_CodeEntered, false);
                if(response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    var apiResponse = await response.Content.ReadAsStringAsync();
                    // A missing success field keeps Data true; otherwise Convert.ToBoolean reads
                    // it, so {"success": false} gives Data false with HasError unset.
                    if (JObject.Parse(apiResponse)["success"] != null)
                        result.Data = Convert.ToBoolean(JObject.Parse(apiResponse)["success"]);
                }
                else
                {
                    var errorResult = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    // A null result from GetErrorMessage falls back to the general message.
                    result.Message = CommonUtility.GetErrorMessage(errorResult,isSignUp: false) ?? Resources.GeneralErrorMsg;
                    // A profile-not-found message clears HasError while Data is still true and
                    // Message keeps that text, so the result reads like a valid code apart from
                    // Message.
                    if (result.Message.Equals(Resources.OTTProfileNotFound))
                    {
                        result.HasError = false;
                    }
                }
            }
            catch (Exception exception)
            {
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
                // Logged under the sign-up constant with a literal action text rather than
                // GA_CodeEntered, and no Info error entry is written here.
                Logger.Instance.Error(entityIdentification, GAConstants.GA_SignUp, "Invite Code Entered", exception, null, "IsValidInviteCode");
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
            }
            Logger.Instance.Info(entityIdentification, "Ended", false, "IsValidInviteCode");
            return result;
        }
        #endregion

        #region private variables

        /// <summary>
        /// Static tag passed to every log call in this class so entries carry the entity name.
        /// </summary>
        private static IEntityIdentification entityIdentification = new EntityIdentification
        {
            EntityName = "SignUpService"
        };
        #endregion
    }
}
