/*
 * Fetches over REST the journal entries after a given journal id and wraps the outcome in a
 * ServiceResult. GetSocketEvents builds a query-string URL and sends a GET through the shared rest
 * client. A 200 reply is deserialized into Data, and any other reply or an exception becomes
 * HasError with a message.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    /// <summary>
    /// Reads the journal of socket events missed while the socket was down.
    /// </summary>
    public class JournalService : IJournalService
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(JournalService) };
        private readonly IRestClient _client;

        public JournalService(IRestClient restClient)
        {
            _client = restClient;
        }

        public async Task<ServiceResult<JournalResponceModel>> GetSocketEvents(string lastJId)
        {
            var result = new ServiceResult<JournalResponceModel>();
            // A null lastJId is sent as an empty value. The id is escaped so characters such as &
            // or = stay inside the parameter.
            var uri = Constants.BaseEndPoint + Constants.Journal + "lastJId=" + Uri.EscapeDataString(lastJId ?? string.Empty);
            try
            {
                var response = await _client.GetAsync(uri, nameof(JournalService), nameof(GetSocketEvents));
                // Only 200 counts as success here; any other status, 2xx included, takes the error
                // branch.
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    result.Data = JsonConvert.DeserializeObject<JournalResponceModel>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    result.HasError = true;
                    // With no response at all, GetErrorMessage is given an empty string.
                    result.Message = CommonUtility.GetErrorMessage(response != null ? await response.Content.ReadAsStringAsync() : string.Empty);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, nameof(JournalService), nameof(GetSocketEvents), ex, uri, nameof(GetSocketEvents));
                result.HasError = true;
                // On an exception the caller sees only the general message; the details go to the
                // log.
                result.Message = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
            }
            return result;
        }
    }
}
