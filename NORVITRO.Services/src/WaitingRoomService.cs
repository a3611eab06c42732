/*
 * Accepts or rejects people waiting to enter a meeting with one POST carrying member ids, the
 * dorrivo id and the waiting-room ids. The outcome comes back as a ServiceResult<bool> whose Data
 * starts true and is cleared only when the HTTP response fails.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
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
    public class WaitingRoomService : IWaitingRoomService
    {
        private static IEntityIdentification entityIdentification = new EntityIdentification
        {
            EntityName = "WaitingRoomService"
        };

        protected readonly IRestClient client;

        public WaitingRoomService(IRestClient restClient)
        {
            this.client = restClient;
        }

        /// <summary>
        /// isAccept only chooses the endpoint; the body is the same either way. Check HasError
        /// rather than Data, because a caught exception leaves Data true.
        /// </summary>
        public async Task<ServiceResult<bool>> AcceptOrRejectRequest(string dorriVoId, string[] memberIds, bool isAccept, string eventCategory, string eventAction, string[] waitingRoomIds)
        {
            ServiceResult<bool> result = new ServiceResult<bool>() { Data = true };

            HttpResponseMessage response = null;
            Logger.Instance.Info(entityIdentification, "Meeting  room accept Start");

            try
            {              
                string url = string.Empty;

                // Body shape: {"memberIds":[...],"dorrivoId":"...","waitingRoomIds":[...]}.
                string resultContext = new JObject(new JProperty("memberIds", memberIds))
                { { "dorrivoId", dorriVoId }, new JProperty("waitingRoomIds", waitingRoomIds) }.ToString();

                url = Constants.BaseEndPoint + (isAccept ? Constants.AcceptMeetingRoom : Constants.RejectMeetingRoom);
                // Sent as UTF-8 JSON; the same text also goes to PostAsync as its third argument.
                StringContent content = new StringContent(resultContext.ToString(), Encoding.UTF8, "application/json");

                response = await this.client.PostAsync(url, content, resultContext.ToString(), eventCategory, eventAction);

                // A null response, a non-2xx status, or a 2xx other than 200 all count as failure.
                if (response == null || !response.IsSuccessStatusCode || response.StatusCode != HttpStatusCode.OK)
                {
                    result.Data = false;
                    result.HasError = true;
                    string errorMessage = CommonUtility.GetErrorMessage(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty, false);
                    result.Message = errorMessage;
                }
            }
            catch (Exception ex)
            {
                result.HasError = true;
                result.Message = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
                Logger.Instance.Info(entityIdentification, "Meeting  room accept error");
                Logger.Instance.Error(entityIdentification, eventCategory, eventAction, ex);
            }
            // ServiceResult has no ToString override, so this logs the type name, not the field
            // values.
            Logger.Instance.Info(entityIdentification, "Response Result :" + result);

            Logger.Instance.Info(entityIdentification, "Meeting  room accept End");
            return result;
        }

    }
}
