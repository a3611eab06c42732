/*
 * Forwards ELK log batches received through the messenger to a cloud logging endpoint as a single
 * Elasticsearch bulk request. Each message is processed on a background task, where every entry
 * becomes an index action line followed by its JSON document line. The body is posted through the
 * injected rest client with an ApiKey Authorization header. Outcomes are recorded only through
 * Logger, and nothing is returned to a caller.
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities;
using DorriVo.Entities.Messages;
using NORVITRO.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    public class ElkLoggingService : IElkLoggingService
    {
        private static IEntityIdentification entityIdentification = new EntityIdentification { EntityName = "ElkLoggingService" };
        private BaseGlobalVariables _globalInstance => BaseGlobalVariables.Instance;
        private UserProfileResponseNodeModel _userProfile => _globalInstance.UserProfile;

        /// <summary>
        ///  The IRestClient client instance to being used to make the outbound HTTP call
        /// </summary>
        protected readonly IRestClient client;

        public ElkLoggingService(IRestClient restClient)
        {
            client = restClient;
            // Every ElkLogs message sent through the default messenger after construction reaches
            // OnELKLogReceived.
            Messenger.Default.Register<ElkLogs>(this, OnELKLogReceived);
        }

        private void OnELKLogReceived(ElkLogs elkLogData)
        {
            // This is fire-and-forget: SendLoggingDataToServer is async void, so the task ends at
            // its first await and exceptions stay inside that method's catch.
            Task.Run(() =>
            {
                SendLoggingDataToServer(elkLogData);
            });
        }

        public async void SendLoggingDataToServer(ElkLogs elkLogData)
        {
            if (elkLogData == null)
            {
                return;
            }

            Logger.Instance.Info(entityIdentification, "Started", false);

            try
            {
                // The bulk format needs an action line before each document; here it names the
                // index taken from AppConfigSettings.CloudLoggingIndex.
                var indexString = "{\"index\" : {\"_index\" : \"" + AppConfigSettings.CloudLoggingIndex + "\"}}";
                StringBuilder ndContentBuilder = new StringBuilder();
                foreach (var ndContent in elkLogData.ElkLogData)
                {
                    ndContentBuilder.Append(indexString);
                    ndContentBuilder.Append(Environment.NewLine);
                    string data = JsonConvert.SerializeObject(ndContent.LogData).ToString();
                    ndContentBuilder.Append(data);
                    ndContentBuilder.Append(Environment.NewLine);
                    // The second newline leaves a blank line after each document, so the body
                    // always ends with the newline that the NDJSON bulk format requires.
                    ndContentBuilder.Append(Environment.NewLine);
                }

                StringContent content = new StringContent(ndContentBuilder.ToString(), Encoding.UTF8, "application/x-ndjson");
                var uri = AppConfigSettings.CloudLoggingEndUri;
                var request = new HttpRequestMessage
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri(uri),
                    Content = content
                };
                request.Headers.Add("Authorization", "ApiKey " + AppConfigSettings.CloudLoggingAPIKey);
                var response = await client.SendAsync(request, uri, null, null, null, false, true);
                // A null response or a non-success status falls through, and the response body, or
                // an empty string, is logged as the error.
                if (response != null && response.IsSuccessStatusCode)
                {
                    Logger.Instance.Info(entityIdentification, "IsSuccessStatusCode OK", false);
                    return;
                }

                var psResponse = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                Logger.Instance.Info(entityIdentification, $"Error: {psResponse}", false);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex, "SendLoggingDataToServer");
            }

            // Logged after a failed response or an exception, but not after success, because of
            // the early return above.
            Logger.Instance.Info(entityIdentification, "Completed", false);
        }
    }
}
