/*
 * Posts notification settings as JSON through the injected IRestClient and turns each reply into a
 * ServiceResult. Every public method builds a JObject, wraps it in UTF-8 application/json content,
 * posts it to Constants.BaseEndPoint plus a per-operation path, and hands the reply to one of two
 * parsers. The on/off calls use ParseResponseAsync, which only needs a 200 status; the WhatsApp
 * number and OTP calls use ParseGenricResponseAsync, which deserializes the body into
 * SubscribeWhatsapp. Exceptions from the request or the parsing are logged and turned into
 * HasError with the general error message.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using DorriVo.Entities;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using NORVITRO.Services;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NORVITRO.Services.Interfaces;
using DorriVo.Services.Login.Interfaces;

namespace DorriVo.Services.Login
{
    public class NotificationsService : INotificationsService
    {
        /// <summary>
        /// REST client supplied by the caller; every request in this class goes through its
        /// PostAsync.
        /// </summary>
        protected readonly IRestClient _client;
        private static Common.IEntityIdentification entityIdentification =
            new EntityIdentification() { EntityName = nameof(NotificationsService) };
        public NotificationsService(IRestClient restClient)
        {
            _client = restClient;
        }

        public async Task<ServiceResult<bool>> SubscribeToWhatsappNotifications(bool enable)
        {
            ServiceResult<bool> response = new ServiceResult<bool>();

            try
            {
                Logger.Instance.Info(entityIdentification, $"EnableWhatsappNotification Started",false,nameof(SubscribeToWhatsappNotifications));
                JObject jsonResult = null;

                // Sends a body with a single enabled property; Data becomes true only when the
                // reply is HTTP 200.
                jsonResult = new JObject(new JProperty("enabled", enable));
                StringContent content = new StringContent(jsonResult.ToString(), Encoding.UTF8, "application/json");
                var url = Constants.BaseEndPoint + Constants.EnableWhatsappNotification;

                // The serialized JSON is passed both as the content and as a separate string
                // argument; the remaining arguments are null, null, false, false in every call in
                // this class.
                var result = await _client.PostAsync(url, content, jsonResult.ToString(), null, null, false, false);

                await ParseResponseAsync(result, response);
            }
            catch (Exception e)
            {
                // Any exception, including one from the post or the parser, leaves HasError true
                // with the general error message, and the Completed log line still runs.
                Logger.Instance.Error(entityIdentification, GAConstants.GA_Login, "SubscribeWhatsapp", e, methodName: nameof(SubscribeToWhatsappNotifications));
                response.HasError = true;
                response.Message = Resources.GeneralErrorMsg;
            }
            Logger.Instance.Info(entityIdentification, $"EnableWhatsappNotification Completed", false, nameof(SubscribeToWhatsappNotifications));
            return response;
        }

        public async Task<ServiceResult<SubscribeWhatsapp>> AddOrUpdateWhatsappNumber(string number)
        {
            ServiceResult<SubscribeWhatsapp> response = new ServiceResult<SubscribeWhatsapp>();

            try
            {
                Logger.Instance.Info(entityIdentification, $"SubscribeWhatsapp Started",false, nameof(AddOrUpdateWhatsappNumber));
                // Constants.STDCODE is put in front of the number as given, so callers pass the
                // number without that code; the reply body is parsed as a SubscribeWhatsapp.
                JObject jsonResult = new JObject(new JProperty("phoneNo", Constants.STDCODE +number));
                StringContent content = new StringContent(jsonResult.ToString(), Encoding.UTF8, "application/json");

                var url = Constants.BaseEndPoint + Constants.AddWhatsappNumber;
                var result = await _client.PostAsync(url, content, jsonResult.ToString(), null, null, false, false);

                await ParseGenricResponseAsync<SubscribeWhatsapp>(result, response);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_Login, "SubscribeWhatsapp", e, methodName: nameof(AddOrUpdateWhatsappNumber));
                response.HasError = true;
                response.Message = Resources.GeneralErrorMsg;
            }

            Logger.Instance.Info(entityIdentification, $"SubscribeWhatsapp Completed", false, nameof(AddOrUpdateWhatsappNumber));
            return response;
        }

        public async Task<ServiceResult<SubscribeWhatsapp>> VerifyWhatsappOTP(string number, string otp)
        {
            ServiceResult<SubscribeWhatsapp> response = new ServiceResult<SubscribeWhatsapp>();

            try
            {
                Logger.Instance.Info(entityIdentification, $"VerifyWhatsappOTP Started",false, nameof(VerifyWhatsappOTP));
                // Sends the same prefixed number as AddOrUpdateWhatsappNumber together with the
                // OTP, and parses the reply the same way.
                JObject jsonResult = new JObject(new JProperty("phoneNo", Constants.STDCODE + number), new JProperty("otp", otp));
                StringContent content = new StringContent(jsonResult.ToString(), Encoding.UTF8, "application/json");

                var url = Constants.BaseEndPoint + Constants.VerifyWhatsappNumber;
                var result = await _client.PostAsync(url, content, jsonResult.ToString(), null, null, false, false);

                await ParseGenricResponseAsync<SubscribeWhatsapp>(result, response);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_Login, "SubscribeWhatsapp", e, methodName: nameof(VerifyWhatsappOTP));
                response.HasError = true;
                response.Message = Resources.GeneralErrorMsg;
            }
            Logger.Instance.Info(entityIdentification, $"VerifyWhatsappOTP Completed", false, nameof(VerifyWhatsappOTP));
            return response;
        }

        public async Task<ServiceResult<bool>> EnableNotifications(string type, bool enable)
        {
            ServiceResult<bool> response = new ServiceResult<bool>();

            try
            {
                Logger.Instance.Info(entityIdentification, $"EnableNotifications Started", false, nameof(EnableNotifications));
                // The property name here is enable, while SubscribeToWhatsappNotifications sends
                // enabled.
                JObject jsonResult = new JObject(new JProperty("notificationType", type), new JProperty("enable", enable));
                StringContent content = new StringContent(jsonResult.ToString(), Encoding.UTF8, "application/json");
                var url = Constants.BaseEndPoint + Constants.NotificationsEnabled;

                var result = await _client.PostAsync(url, content, jsonResult.ToString(), null, null, false, false);

                await ParseResponseAsync(result, response);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_Login, "SubscribeWhatsapp", e, methodName: nameof(EnableNotifications));
                response.HasError = true;
                response.Message = Resources.GeneralErrorMsg;
            }
            Logger.Instance.Info(entityIdentification, $"EnableNotifications Completed", false, nameof(EnableNotifications));
            return response;
        }

        #region Common Methods

        /// <summary>
        /// The result parameter is dynamic so one parser serves any ServiceResult; it sets Data to
        /// true, which fits the ServiceResult of bool callers here.
        /// </summary>
        private async Task ParseResponseAsync(HttpResponseMessage response, dynamic result)
        {
            if (response?.StatusCode == HttpStatusCode.OK)
            {
                result.Data = true;
            }
            else
            {
                // For any status other than 200 the body is read (an empty string when there is no
                // response at all) and passed to CommonUtility.GetErrorMessage.
                var error = response == null ? string.Empty : await response?.Content?.ReadAsStringAsync();
                result.HasError = true;
                result.Message = CommonUtility.GetErrorMessage(error);
            }
        }

        private async Task ParseGenricResponseAsync<T>(HttpResponseMessage response, dynamic result)
        {
            // The body is read first because both branches need it: it is deserialized as T on
            // success and used for the error message otherwise.
            var error = response == null ? string.Empty : await response.Content?.ReadAsStringAsync();
            if (IsValidResponse(response))
            {
                result.Data = JsonConvert.DeserializeObject<T>(error);
            }
            else
            {
                result.HasError = true;
                // HTTP 412 PreconditionFailed maps to the WhatsApp-specific message; any other
                // failure, e.g. a 400, goes through GetErrorMessage with the body text.
                result.Message = response?.StatusCode == HttpStatusCode.PreconditionFailed ? Resources.SubscribeWhatsappErrorMsg : CommonUtility.GetErrorMessage(error);
            }
        }

        private bool IsValidResponse(HttpResponseMessage response)
        {
            // Only exactly 200 counts; other success codes such as 201 or 204 pass
            // IsSuccessStatusCode but fail the second test.
            return response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK;
        }

        #endregion

    }
}
