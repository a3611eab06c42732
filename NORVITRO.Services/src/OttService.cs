/*
 * Sends the phone sign-in requests. Each public method builds a small JSON body and hands it to
 * PostAsync. PostAsync sends it as a pre-login POST and records the status code. On 200 it reads
 * the reply and reports an analytics event; otherwise it fills HasError, Message and Token from
 * the server's error. GetOTP reports only whether the call succeeded, VerifyOTP returns the login
 * reply, and IsOTTValidUser always returns a non-null Data. Started and Completed log lines
 * bracket every call, failed ones included.
 */
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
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
    /// <summary>
    /// Sign-in by phone number: sends and verifies the one-time password, and checks whether a
    /// number or email belongs to a phone (OTT) user. All calls are made before sign-in.
    /// </summary>
    public class OttService : IOttService
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(OttService) };
        private readonly IRestClient _client;
        private readonly IServiceUtility _serviceUtility;

        public OttService(IRestClient restClient, IServiceUtility serviceUtility)
        {
            _client = restClient;
            _serviceUtility = serviceUtility;
        }

        public async Task<ServiceResult<bool>> GetOTP(string phoneNo, string code = null, string eventCategory = null, string eventAction = null)
        {
            var payLoad = new JObject(new JProperty("phoneNo", phoneNo));
            // The code key is present only when a non-empty code is given.
            if (!string.IsNullOrEmpty(code)) payLoad.Add("code", code);
            var result = await PostAsync<bool>(Constants.GetOtp, payLoad, eventCategory, eventAction, nameof(GetOTP));
            // Data is true exactly when HasError is false; PostAsync never fills Data for bool.
            result.Data = !result.HasError;
            return result;
        }

        public async Task<ServiceResult<LoginResponseNodeModel>> VerifyOTP(string phoneNo, string otp, bool dualLogin = false, string token = null, string eventCategory = null, string eventAction = null)
        {
            var payLoad = new JObject(new JProperty("phoneNo", phoneNo), new JProperty("otp", otp));
            // dualLogin is sent only when true, and token only when non-empty; otherwise those
            // keys are absent from the body.
            if (dualLogin) payLoad.Add("dualLogin", true);
            if (!string.IsNullOrEmpty(token)) payLoad.Add("token", token);
            return await PostAsync<LoginResponseNodeModel>(Constants.VerifyOtp, payLoad, eventCategory, eventAction, nameof(VerifyOTP));
        }

        public async Task<ServiceResult<OttUserCheckResponseModel>> IsOTTValidUser(UserValidationModel UserValidation)
        {
            // Null properties of the model are left out of the body.
            var payLoad = JObject.FromObject(UserValidation, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
            // The analytics category is GA_Sign and the action is the method name.
            var result = await PostAsync<OttUserCheckResponseModel>(Constants.IsOTTUser, payLoad, GAConstants.GA_Sign, nameof(IsOTTValidUser), nameof(IsOTTValidUser));
            // The callers read isOTT whatever the reply (an unknown account gets a 404).
            result.Data = result.Data ?? new OttUserCheckResponseModel();
            return result;
        }

        /// <summary>
        /// Every reply sets StatusCode. A 200 reply is read into Data; any other reply gives HasError
        /// with the server's error text and switch token (a 429 reply offers to sign out another device).
        /// </summary>
        private async Task<ServiceResult<T>> PostAsync<T>(string endPoint, JObject payLoad, string eventCategory, string eventAction, string methodName)
        {
            var result = new ServiceResult<T>();
            var uri = Constants.BaseEndPoint + endPoint;
            Logger.Instance.Info(_entityIdentification, "Started", false, methodName);
            try
            {
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                // The payload text is passed a second time beside the content, as the rest
                // client's signature requires.
                var response = await _client.PostAsync(uri, content, payLoad.ToString(), eventCategory, eventAction, preLogin: true);
                var responseString = response != null ? await response.Content.ReadAsStringAsync() : string.Empty;
                // StatusCode is set before the status check so error results carry it too. With no
                // response it keeps its default.
                result.StatusCode = response != null ? response.StatusCode : result.StatusCode;
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    // A bool call has no reply to read, so Data stays false here and GetOTP sets
                    // it from HasError.
                    if (typeof(T) != typeof(bool))
                    {
                        result.Data = JsonConvert.DeserializeObject<T>(responseString);
                    }
                    // The analytics event is sent only for a 200 reply.
                    _serviceUtility.GoogleAnalytics(HitType.Event, eventCategory, eventAction, string.Empty, uri, eventCategory);
                }
                else
                {
                    // When ParseError returns null, Message falls back to the general error text
                    // and Token stays null.
                    var error = CommonUtility.ParseError(responseString);
                    result.HasError = true;
                    result.Message = error?.errors ?? Resources.GeneralErrorMsg;
                    result.Token = error?.token;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, ex, uri, methodName);
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
            }
            Logger.Instance.Info(_entityIdentification, "Completed", false, methodName);
            return result;
        }
    }
}
