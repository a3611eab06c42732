/*
 * Fetches contact lists and recent call history from the backend through the injected REST client
 * and deserializes the JSON bodies with Newtonsoft. GetContactsFromNodeAPI builds a paged query on
 * either the contacts or the phone-contacts endpoint, optionally filtered by keyword. It reports
 * the outcome in a ServiceResult through HasError and Message. GetRecentCallHistory returns the
 * model directly and signals failure only by null. Both write start and end entries to the shared
 * logger under this service's entity identification.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CommonResources = DorriVo.Common.Properties.Resources;

namespace NORVITRO.Services
{
    public class ContactService : IContactService
    {
        private readonly IRestClient client;
        /// <summary>
        /// Static, so every instance tags its log entries with the same entity name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(ContactService) };

        public ContactService(IRestClient restClient)
        {
            client = restClient;
        }

        #region Method Implemenatations
        /// <summary>
        /// Pages are 100 records: page 0 gives offset 0, page 2 gives offset 200. Without an access
        /// token an empty result with no error is returned.
        /// </summary>
        public async Task<ServiceResult<AvailableActiveUsersListNodeResponse>> GetContactsFromNodeAPI(string searchText = null, int page = 0, bool isPhoneContacts = false, string eventCategory = null, string eventAction = null)
        {
            ServiceResult<AvailableActiveUsersListNodeResponse> result = new ServiceResult<AvailableActiveUsersListNodeResponse>();

            Logger.Instance.Info(_entityIdentification, "Started", false, nameof(GetContactsFromNodeAPI));

            // Declared outside the try so the catch can log the path that failed. It is still
            // empty if the exception came before the path was built.
            string path = string.Empty;
            try
            {
                // This early return skips the closing "Ended" log, and the result has HasError
                // false and Data null.
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                return result;

                // The flag only chooses the endpoint. Paging and keyword filtering apply the same
                // way to both lists.
                if (!isPhoneContacts)
                {
                    path = Constants.BaseEndPoint + Constants.ContactsEndPoint;
                }
                else
                {
                    path = Constants.BaseEndPoint + Constants.PhoneContactsEndPoint;
                }
                // The offset is the page size multiplied by page, with no range check. A negative
                // page gives a negative offset, which is sent unchanged.
                path = $"{path}?limit={Constants.ContactsSize}&offset={Constants.ContactsSize * page}";

                // The placeholder text "Search ..." counts as no search. The keyword is appended
                // trimmed and escaped as a query value.
                if (!string.IsNullOrWhiteSpace(searchText) && searchText != "Search ...")
                {
                    path = path + "&keyword=" + CommonUtility.EscapeQueryValue(searchText.Trim());
                }

                // The event category and action parameters are not passed here. The method's own
                // name is used for both.
                HttpResponseMessage response = await client.GetAsync(path, nameof(GetContactsFromNodeAPI), nameof(GetContactsFromNodeAPI));

                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    string jsonString = await response.Content.ReadAsStringAsync();
                    var contactUsers = response != null ? JsonConvert.DeserializeObject<AvailableActiveUsersListNodeResponse>(jsonString) : new AvailableActiveUsersListNodeResponse();
                    result.Data = contactUsers;
                    // Logs the record count; a body without a contacts list throws here and is
                    // reported as a general error.
                    Logger.Instance.Info(_entityIdentification, $"{path} records : {contactUsers.contacts.Count}", false, nameof(GetContactsFromNodeAPI));

                }
                else
                {
                    // The server's error body is turned into a user-facing message. With no
                    // response, an empty string is passed instead.
                    string GAMessage = CommonUtility.GetErrorMessage(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty);
                    result.HasError = true;
                    result.Message = GAMessage;
                }
            }
            catch (Exception ex)
            {
                // Logs with the caller's event category and action, which are null when the
                // defaults are used, along with the path built so far.
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, ex, path, nameof(GetContactsFromNodeAPI));
                result.HasError = true;
                result.Message = CommonResources.GeneralErrorMsg;
            }
            // Reached after both success and failure, but not after the early return for a missing
            // token.
            Logger.Instance.Info(_entityIdentification, "Ended", false, nameof(GetContactsFromNodeAPI));
            return result;
        }

        /// <summary>
        /// Returns null on any non-200 response or exception; callers cannot tell a failure from an
        /// empty history. Offset and limit are inserted into the query string as given.
        /// </summary>
        public async Task<RecentCallHistoryDataModel> GetRecentCallHistory(string offset, string limit)
        {
            RecentCallHistoryDataModel CallHistoryDataModel = null;
            Logger.Instance.Info(_entityIdentification, $"{nameof(GetRecentCallHistory)} Start", false, nameof(GetRecentCallHistory));
            try
            {
                // "%2C" is an encoded comma, so both one-to-one and group calls are requested.
                string path = Constants.BaseEndPoint + "calls?callCategory=one_to_one_call%2Cgroup_call&offset=" + offset + "&limit=" + limit;
                var response = await client.GetAsync(path, nameof(ContactService), nameof(GetRecentCallHistory));
                // Unlike the contacts method, only the status code is checked. Any status other
                // than 200 leaves the model null.
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    CallHistoryDataModel = JsonConvert.DeserializeObject<RecentCallHistoryDataModel>(result);
                }
                Logger.Instance.Info(_entityIdentification, $"{nameof(GetRecentCallHistory)} End", false, nameof(GetRecentCallHistory));
                return CallHistoryDataModel;
            }
            catch (Exception ex)
            {
                // The model is still null here unless the exception came from the closing log
                // call, after deserialization had already succeeded.
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetRecentCallHistory));
                return CallHistoryDataModel;
            }
        }
        #endregion Method Implemenatations
    }
}
