/*
 * Talks to a cloud storage and session backend over HTTP. It logs in and refreshes a session,
 * encrypts and decrypts tokens through a backend endpoint, and uploads files whole or in chunks,
 * then shares, downloads, streams and deletes them. Login writes the access, refresh and session
 * tokens into the BaseGlobalVariables.Instance singleton, and the file requests read their
 * Authorization, X-User-Id and X-Device-Key values back from there, so login has to succeed before
 * file calls can authenticate. Request hashes built here combine "JcId#thread id#epoch
 * milliseconds" with the session token through ServiceUtility.GetStringSha256Hash, and the
 * milliseconds come from the server clock via GetUtcDateTime. Most file operations answer a 401 by
 * clearing DorriVoConstant.JiocloudTokenRefreshed, running TaltalixCloudRefreshToken and calling
 * themselves again. A chunked upload runs ChunkedInitiate once, then ChunkedUpload, which calls
 * itself once per chunk while the instance field _isFinalCall is false.
 */
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using IRestClient = NORVITRO.Services.Interfaces.IRestClient;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    /// <summary>
    /// Keeps no session data of its own apart from _isFinalCall. Tokens and identifiers live in
    /// BaseGlobalVariables.Instance, and endpoints and keys in AppConfigSettings and Constants, so
    /// separate instances all act on the same session.
    /// </summary>
    public class TaltalixCloudService : ITaltalixCloudService
    {
        /// <summary>
        /// Static and shared by all instances. Every Logger call passes it, so each log entry
        /// carries the class name as its EntityName.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification =
            new EntityIdentification()
            {
                EntityName = nameof(TaltalixCloudService),
            };

        /// <summary>
        /// Cleared by ChunkedInitiate and set by ParseChunkedUploadSuccessResponseAsync when a
        /// success response has no transactionId. While it is true, later successful chunk
        /// responses end the chain instead of sending another chunk. Being an instance field, it is
        /// shared by every chunked upload run on the same instance.
        /// </summary>
        private bool _isFinalCall;
        /// <summary>
        /// Injected wrapper used for provisioning, token encryption, the clock request and login.
        /// Upload, share, download and playback each build a new RestSharp client per call, and
        /// attachment deletion uses the HttpClient from RestClientHelper.GetInstance.
        /// </summary>
        protected readonly IRestClient _restClient;

        /// <summary>
        /// Used here only for analytics events through TrackGAEvent and GoogleAnalytics. The
        /// hashing and device-info helpers are static calls on ServiceUtility instead.
        /// </summary>
        private readonly IServiceUtility _serviceUtility;

        /// <summary>
        /// Stores both dependencies as given, with no null check. A null client fails at the first
        /// request through it, and a null utility fails at the first analytics call.
        /// </summary>
        public TaltalixCloudService(IRestClient restClient, IServiceUtility serviceUtility)
        {
            _restClient = restClient;
            _serviceUtility = serviceUtility;
        }

        #region User Provisioning
        /// <summary>
        /// Fetches provisioning data with a GET. Success needs a non-null response with status
        /// exactly 200, so a 201 or 204 goes to the error branch. A null response matches neither
        /// branch and returns a result with no error and null Data. In the error branch the body
        /// has to be JSON: its errors field becomes Message. A body that is not JSON throws into
        /// the catch, which replaces Message with the general error text.
        /// </summary>
        public async Task<ServiceResult<UserProvisioningResponseModel>> UserProvisioning(string eventCategory, string eventAction)
        {
            var result = new ServiceResult<UserProvisioningResponseModel>();
            Logger.Instance.Info(_entityIdentification, "Start", false, nameof(UserProvisioning));

            try
            {
                string uri = Constants.BaseEndPoint + Constants.UserProvisioningToTaltalixCloud;
                // The method name is passed as both the event category and the event action
                // argument of GetAsync.
                HttpResponseMessage response = await _restClient.GetAsync(uri, nameof(UserProvisioning), nameof(UserProvisioning), false);

                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    // An empty body deserializes to null, which leaves Data null with no error
                    // flag.
                    var responseData = JsonConvert.DeserializeObject<UserProvisioningResponseModel>(await response.Content.ReadAsStringAsync());

                    result.Data = responseData;
                }
                else if (response != null)
                {
                    dynamic failedResponse = JObject.Parse(await response.Content.ReadAsStringAsync());
                    Logger.Instance.Info(_entityIdentification, "error", false, nameof(UserProvisioning));
                    result.HasError = true;
                    result.Message = failedResponse.errors;
                }
            }
            catch (Exception ex)
            {
                LogGenericException(result, _entityIdentification, eventCategory, eventAction, ex);
            }
            Logger.Instance.Info(_entityIdentification, "End", false, nameof(UserProvisioning));
            return result;
        }

        #endregion

        #region TaltalixCloud Encryption-Decryption
        /// <summary>
        /// Posts a mode and a text to the token endpoint and returns the server's result field as
        /// Data. The model is serialized with null properties left out, so an unset mode or text is
        /// absent from the JSON rather than sent as null. GetEncyptedToken is the wrapper the
        /// session code uses: mode "enc" builds the login token and "dec" reads the session token.
        /// </summary>
        public async Task<ServiceResult<string>> EncryptDecryptToken(ConverationEncyDecryResponseModel conversationModel, string eventCategory, string eventAction)
        {
            var result = new ServiceResult<string>();
            Logger.Instance.Info(_entityIdentification, "Start", false, nameof(EncryptDecryptToken));

            try
            {
                string uri = Constants.BaseEndPoint + Constants.TaltalixCloudTokenEncDecEndPoint;

                JObject payLoad = JObject.FromObject(conversationModel, new JsonSerializer()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });

                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                // The same JSON text goes both into the request content and, as a separate string
                // argument, into PostAsync.
                var response = await _restClient.PostAsync(uri, content, payLoad.ToString(), eventCategory, eventAction);

                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    dynamic conversationResponse = JObject.Parse(await response.Content.ReadAsStringAsync());
                    // Read through dynamic member access. A body with no result field gives null
                    // Data with no error flag.
                    result.Data = conversationResponse.result;
                }
                else
                {
                    // A null response parses an empty string, which JObject.Parse rejects by
                    // throwing. That case therefore ends in the catch with the general error
                    // message, not the server's errors field.
                    dynamic failedResponse = JObject.Parse(response != null ? await response.Content.ReadAsStringAsync() : string.Empty);
                    Logger.Instance.Info(_entityIdentification, "error", false, nameof(EncryptDecryptToken));
                    result.HasError = true;
                    result.Message = failedResponse.errors;
                }
            }
            catch (Exception ex)
            { 
                LogGenericException(result, _entityIdentification, eventCategory, eventAction, ex);
            }
            Logger.Instance.Info(_entityIdentification, "End", false, nameof(EncryptDecryptToken));
            return result;
        }
        #endregion

        /// <summary>
        /// Reads the server's time from the health-check endpoint, whose body is a JSON array of
        /// strings, and converts the first element to UTC. Any exception is logged and returns the
        /// local DateTime.UtcNow; this covers a network failure, a body that is not an array and an
        /// unparsable date. Callers subtract the Unix epoch to get milliseconds, so this clock sets
        /// the timestamps that go into request hashes and headers.
        /// </summary>
        public async Task<DateTime> GetUtcDateTime()
        {
            string uri = Constants.BaseEndPoint + Constants.HealthCheck;
            try
            {
                // Passes null event category and action. Unlike the other calls, it writes no
                // Start or End log lines.
                HttpResponseMessage response = await _restClient.GetAsync(uri, null, null, false);
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    var responseBody = JsonConvert.DeserializeObject<string[]>(await response.Content.ReadAsStringAsync());
                    DateTime utcDateTime;
                    // An empty array gives null here. Convert.ToDateTime returns DateTime.MinValue
                    // for a null string instead of throwing, so that case does not fall back to
                    // UtcNow.
                    string serverTimestamp = responseBody.FirstOrDefault();

                    // Convert.ToDateTime parses with the current culture. ToUniversalTime treats a
                    // value with no zone marker as local time and shifts it by the local offset. A
                    // string with Z or an explicit offset is first parsed to local time and comes
                    // back as the same instant in UTC.
                    utcDateTime = Convert.ToDateTime(serverTimestamp);
                    return utcDateTime.ToUniversalTime();
                }
                // A server that answers with any status other than 200 falls back to the local
                // clock without a log line.
                return DateTime.UtcNow;
            }
            catch
            {
                Logger.Instance.Info(_entityIdentification, "Internet not working", false, nameof(GetUtcDateTime));
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Logs in by posting the login model as JSON, with null properties left out. The target is
        /// the login endpoint under TaltalixCloudBaseEndPoint, not the BaseEndPoint used by
        /// provisioning and encryption. The X-Enc-Token header is read from
        /// BaseGlobalVariables.Instance.EncryptDecryptToken, which TaltalixCloudRefreshToken sets
        /// before it calls here. On success, ParseTaltalixCloudLoginResponseAsync stores the
        /// session tokens globally. An exception from any step, the parsers included, ends in the
        /// generic error result.
        /// </summary>
        public async Task<ServiceResult<TaltalixCloudLoginResponseModel>> TaltalixCloudLogin(TaltalixCloudLoginModel taltalixCloudLogin, string eventCategory, string eventAction)
        {
            var result = new ServiceResult<TaltalixCloudLoginResponseModel>();
            Logger.Instance.Info(_entityIdentification, "Start", false, nameof(TaltalixCloudLogin));
            try
            {
                JObject payLoad = JObject.FromObject(taltalixCloudLogin, new JsonSerializer()
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                var uri = Constants.TaltalixCloudBaseEndPoint + Constants.TaltalixCloudLoginEndPoint;
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");

                var postRequest = new HttpRequestMessage
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri(uri),
                    Content = content,
                };

                // Built from the scheme alone, so the header value is the
                // DorriVoConstant.Accesstoken text with no parameter after it.
                postRequest.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(DorriVoConstant.Accesstoken);
                postRequest = AddHeadersToTaltalixCloudLoginRequest(postRequest);
                // Sent through SendAsync on the injected client, so no event category or action
                // reaches the client for this request.
                HttpResponseMessage response = await _restClient.SendAsync(postRequest);

                result = await ParseTaltalixCloudLoginResponseAsync(response, uri, eventCategory, eventAction, payLoad);
            }
            catch (Exception ex)
            {
                LogGenericException(result, _entityIdentification, eventCategory, eventAction, ex);
            }

            Logger.Instance.Info(_entityIdentification, "End", false, nameof(TaltalixCloudLogin));

            return result;
        }

        /// <summary>
        /// Builds a fresh encrypted login token and logs in again. The plain token joins BpUserId
        /// and epoch milliseconds with '#'. A profile that is not OTT adds a third part, "Y" or "N"
        /// from isDomainSystem. For BpUserId "u1" at 1500 ms, a non-OTT, non-domain profile gives
        /// "u1#1500#N" and an OTT profile gives "u1#1500". Every 401 branch in the class calls this
        /// before going on, so each one costs a clock request, an encryption request and a login.
        /// </summary>
        public async Task<ServiceResult<TaltalixCloudLoginResponseModel>> TaltalixCloudRefreshToken()
        {
            TimeSpan ts = (await GetUtcDateTime()) - new DateTime(1970, 1, 1);
            long currentEpochMilliseconds = Convert.ToInt64(ts.TotalMilliseconds);
            // Only Instance is null-checked here, so an Instance with a null UserProfile throws.
            // The ?? operator binds before ?:, so the test is (isDomainSystem ?? false).
            var isAdmin = BaseGlobalVariables.Instance?.UserProfile.isDomainSystem ?? false ? "Y" : "N";
            var tempPatern = BaseGlobalVariables.Instance?.UserProfile.isOTT ?? false ? (BaseGlobalVariables.Instance?.BpUserId ?? string.Empty) + "#" + currentEpochMilliseconds : (BaseGlobalVariables.Instance?.BpUserId ?? string.Empty) + "#" + currentEpochMilliseconds + "#" + isAdmin;

            // If encryption fails, GetEncyptedToken returns null and null is stored here, so the
            // login header becomes an empty string.
            if (BaseGlobalVariables.Instance != null)
            {
                BaseGlobalVariables.Instance.EncryptDecryptToken = await GetEncyptedToken(tempPatern, "enc");
            }

            // ServiceUtility.DeviceInfo supplies the login model. The analytics category and
            // action are always the sign-up constants, whatever led to the refresh.
            var responseData = ServiceUtility.DeviceInfo();
            return await TaltalixCloudLogin(responseData, GAConstants.GA_SignUp, GAConstants.GA_SignupEmail);
        }

        /// <summary>
        /// Uploads a whole file in one POST. One epoch timestamp from GetUtcDateTime goes into the
        /// JSON fileCreatedDate, the X-Current-Timestamp header and the request hash, so all three
        /// carry the same value. AddHeadersToSingleFileUploadRequest attaches the file, and the
        /// JSON body is added after it. Only a 201 counts as success. A 401 refreshes the session
        /// and calls this method again, which takes a new timestamp and hash. A null response
        /// returns an empty model with no error flag.
        /// </summary>
        public async Task<FileUploadResponseModel> SingleFileUpload(ChunkedFileRequestModel singleFileShare, bool isMeetingNull, string requestHash, string eventCategory, string eventAction, CancellationToken token)
        {
            FileUploadResponseModel result = new FileUploadResponseModel();

            Logger.Instance.Info(_entityIdentification, "Log Single File Share Start", false, nameof(SingleFileUpload));
            try
            {
                TimeSpan ts = (await GetUtcDateTime()) - new DateTime(1970, 1, 1);
                long currentEpochMilliseconds = Convert.ToInt64(ts.TotalMilliseconds);

                // Size is sent as a string here, while ChunkedInitiate sends the size property as
                // it is.
                var payLoad = new RestSharp.JsonObject
                {
                    { "name", singleFileShare.name },
                    { "hash", singleFileShare.hash},
                    { "size", singleFileShare.size.ToString()},
                    { "description", singleFileShare.description },
                    { "fileCreatedDate",currentEpochMilliseconds.ToString()},
                };

                var uri = Constants.UploadTejDriveCloudApiBaseUrl + Constants.TaltalixCloudFileUploadEndPoint;

                AppConfigSettingsInfoLogging(_entityIdentification, "URI : " + uri);
                AppConfigSettingsInfoLogging(_entityIdentification, "PayLoad : " + payLoad);

                var client = new RestSharp.RestClient(uri);
                var request = new RestRequest(Method.POST);

                // The value is "clientType:Windows; appVersion:" followed by the current app
                // version, or nothing after the colon when Instance is null.
                var clientType = "clientType:Windows; appVersion:" + (BaseGlobalVariables.Instance?.CurrentAppVersion ?? string.Empty);
                // Joins JcId, thread id and timestamp with '#': JcId "A", thread "T" and 1500 ms
                // give "A#T#1500". When Instance is null the empty strings give "#T#1500", and the
                // hash key is also an empty string.
                var requestHashTemp = (BaseGlobalVariables.Instance?.JcId ?? string.Empty) + "#" + singleFileShare.ChatThreadId + "#" + currentEpochMilliseconds;
                requestHash = ServiceUtility.GetStringSha256Hash(requestHashTemp, BaseGlobalVariables.Instance?.SessoinToken ?? string.Empty);

                request = AddHeadersToSingleFileUploadRequest(request, clientType, currentEpochMilliseconds, singleFileShare, requestHash);
                request.AddJsonBody(payLoad);

                Logger.Instance.Info(_entityIdentification, "file uploading process started ", true, nameof(SingleFileUpload));
                // The same constant user agent is set on every RestSharp client in this class.
                client.UserAgent = "DorriVoWindows";
                // The cancellation token reaches this request and the retry made after a 401, but
                // not the clock request made earlier.
                IRestResponse response = await client.ExecuteTaskAsync(request, token);
                Logger.Instance.Info(_entityIdentification, "file uploading process end ", true, nameof(SingleFileUpload));

                var fileSharingParametersModel = new FileSharingParametersModel
                {
                    EventCategory = eventCategory,
                    EventAction = eventAction,
                    RequestHash = requestHash,
                    Uri = uri,
                    PayLoad = payLoad.ToString()
                };
                // Carries what the response parser needs for a 401 retry and for error logging.
                if (response != null)
                {
                    result = await ParseSingleFileUploadResponse(response, singleFileShare, isMeetingNull, token, fileSharingParametersModel);
                }
            }
            catch (Exception ex)
            {
                LogGenericException(result, _entityIdentification, eventCategory, eventAction, ex);
                // The analytics event is still sent after the generic error is recorded.
                _serviceUtility.TrackGAEvent(eventCategory, eventAction);
            }

            Logger.Instance.Info(_entityIdentification, "Log File upload End", false, nameof(SingleFileUpload));

            return await Task.FromResult(result);
        }

        /// <summary>
        /// Shares an already uploaded object by posting its key. Unlike the upload methods, it
        /// takes the request hash and timestamp from the caller and sends them unchanged through
        /// AddCommonHeadersToRequest. Only a 201 counts as success. On a 401,
        /// ParseShareUploadedFileResponse refreshes the session and calls this method again with a
        /// new hash and timestamp.
        /// </summary>
        public async Task<FileSharingResponseModel> shareUploadedFile(string objectKey, string requestHash, string dorrivoId, string timeStamp, string eventCategory, string eventAction)
        {
            FileSharingResponseModel result = new FileSharingResponseModel();
            Logger.Instance.Info(_entityIdentification, "Log Share uploaded file Start", false, nameof(shareUploadedFile));
            try
            {
                var payLoad = new RestSharp.JsonObject
                {
                    { "objectKey", objectKey },
                };
                var uri = Constants.TaltalixCloudBaseEndPoint + Constants.TaltalixCloudFileSharingEndPoint;
                AppConfigSettingsInfoLogging(_entityIdentification, "URI : " + uri);
                AppConfigSettingsInfoLogging(_entityIdentification, "PayLoad : " + payLoad);

                var client = new RestSharp.RestClient(uri);
                var request = new RestRequest(Method.POST);

                request = AddCommonHeadersToRequest(requestHash, dorrivoId, timeStamp, request);
                request.AddJsonBody(payLoad);
                client.UserAgent = "DorriVoWindows";
                // Runs synchronously through client.Execute. The calling thread waits for the
                // response, and no cancellation token applies.
                IRestResponse response = client.Execute(request);

                // Keeps the object key, thread id and event names so the 401 branch can rebuild
                // the same share request.
                var fileSharingParametersModel = new FileSharingParametersModel
                {
                    ObjectKey = objectKey,
                    RequestHash = requestHash,
                    DorrivoId = dorrivoId,
                    TimeStamp = timeStamp,
                    PayLoad = payLoad.ToString(),
                    Uri = uri,
                    EventAction = eventAction,
                    EventCategory = eventCategory
                };
                if (response != null)
                {                
                    result =await ParseShareUploadedFileResponse(response, fileSharingParametersModel);
                }
                else
                {
                    // A null response sets the error flag and the general message. The log entries
                    // are written only when logging is enabled.
                    result.HasError = true;
                    result.Message = Resources.GeneralErrorMsg;
                    AppConfigSettingsInfoLogging(_entityIdentification, "Log Share uploaded file error");
                    AppConfigSettingsErrorLogging(_entityIdentification, "response is null", uri, string.Empty, string.Empty, payLoad.ToString());
                }
            }
            catch (Exception ex)
            {
                LogGenericException(result, _entityIdentification, eventCategory, eventAction, ex);
            }

            Logger.Instance.Info(_entityIdentification, "Log File share End", false, nameof(shareUploadedFile));

            return await Task.FromResult(result);
        }

        /// <summary>
        /// Downloads the file bytes. When a response arrives, the parsed result is returned.
        /// Otherwise, including after an exception, the result is returned with its error fields
        /// set.
        /// </summary>
        public async Task<FileSharingResponseModel> downloadFile(string downloadFileUrl, string requestHash, string timeStamp, string dorrivoId, string eventCategory, string eventAction, CancellationToken token)
        {
            Logger.Instance.Info(_entityIdentification, "Log File downloading Start", false, nameof(downloadFile));

            // The URL is logged only when logging is enabled, while the Start and End lines are
            // always written.
            if (AppConfigSettings.Logging)
            {
                Logger.Instance.Info(_entityIdentification, "URI : " + downloadFileUrl, false, nameof(downloadFile));
            }
            FileSharingResponseModel result = new FileSharingResponseModel();
            try
            {
                var uri = downloadFileUrl;
                var client = new RestSharp.RestClient(uri);
                var request = new RestRequest(Method.GET);
                // Hash, thread id and timestamp come from the caller. After a 401,
                // ParseDownloadFileResponceAsync calls this method again with a hash and timestamp
                // it computes itself.
                request = AddCommonHeadersToRequest(requestHash, dorrivoId, timeStamp, request);
                client.UserAgent = "DorriVoWindows";
                // Awaited with the caller's cancellation token. Anything thrown here goes to the
                // catch and returns the generic error.
                IRestResponse response = await client.ExecuteTaskAsync(request, token);
                var fileSharingParametersModel = new FileSharingParametersModel
                {
                    DorrivoId = dorrivoId,
                    EventAction = eventAction,
                    EventCategory = eventCategory,
                    Uri = uri,
                };
                if (response != null)
                {
                    // Passes this same result instance to the parser. The parser fills
                    // downloadedFile or the error fields and returns it, or returns a new result
                    // from a retry.
                    return await ParseDownloadFileResponceAsync(response, result, token, downloadFileUrl, fileSharingParametersModel);
                }
                else
                {
                    result.HasError = true;
                    result.Message = Resources.GeneralErrorMsg;
                    Logger.Instance.Info(_entityIdentification, "Log file downloading error", false, nameof(downloadFile));
                    Logger.Instance.Error(_entityIdentification, "response is null", uri, string.Empty, string.Empty, string.Empty, nameof(downloadFile));
                }
            }
            catch (Exception ex)
            {
                LogGenericException(result, _entityIdentification, eventCategory, eventAction, ex);
            }

            Logger.Instance.Info(_entityIdentification, "Log file downloading End", false, nameof(downloadFile));

            return result;
        }

        /// <summary>
        /// Opens a chunked upload session. It clears _isFinalCall so that a later ChunkedUpload
        /// chain can run. It takes one epoch timestamp from the server clock and uses it in the
        /// JSON fileCreatedDate, the X-Current-Timestamp header and the request hash. On success
        /// the parsed response comes back with NewRequestHash and NewTime set to that hash and
        /// timestamp. Each chunk ChunkedUpload sends carries that pair as its requestHash and
        /// fileCreatedDate.
        /// </summary>
        public async Task<FileUploadResponseModel> ChunkedInitiate(ChunkedFileRequestModel chunkedFileShare, string requestHash, string eventCategory, string eventAction, CancellationToken token)
        {
            _isFinalCall = false;
            FileUploadResponseModel result = new FileUploadResponseModel();

            // Taken outside the try. GetUtcDateTime handles its own failures, so a network error
            // here does not throw.
            TimeSpan ts = (await GetUtcDateTime()) - new DateTime(1970, 1, 1);
            long currentEpochMilliseconds = Convert.ToInt64(ts.TotalMilliseconds);
            Logger.Instance.Info(_entityIdentification, "Log Chunk File Initiate Start", false, nameof(ChunkedInitiate));

            try
            {
                var payLoad = new RestSharp.JsonObject
                {
                    { "name", chunkedFileShare.name },
                    { "hash", chunkedFileShare.hash },
                    { "size", chunkedFileShare.size },
                    { "description", chunkedFileShare.description },
                    { "fileCreatedDate",currentEpochMilliseconds.ToString()},
                };

                var uri = Constants.UploadTejDriveCloudApiBaseUrl + Constants.TaltalixCloudChunkedInitiateEndPoint;

                AppConfigSettingsInfoLogging(_entityIdentification, "URI : " + uri);
                AppConfigSettingsInfoLogging(_entityIdentification, "PayLoad : " + payLoad);

                var client = new RestSharp.RestClient(uri);
                var request = new RestRequest(Method.POST);

                // Unlike SingleFileUpload, this uses BaseGlobalVariables.Instance with no null
                // check. A null Instance throws here, and the catch returns the general error.
                var requestHashTemp = BaseGlobalVariables.Instance.JcId + "#" + chunkedFileShare.ChatThreadId + "#" + currentEpochMilliseconds;
                requestHash = ServiceUtility.GetStringSha256Hash(requestHashTemp, BaseGlobalVariables.Instance.SessoinToken);

                var clientType = "clientType:Windows; appVersion:" + BaseGlobalVariables.Instance.CurrentAppVersion;

                request.AddHeader("Authorization", "Basic " + BaseGlobalVariables.Instance.AuthorizationToken);
                request.AddHeader("X-User-Id", BaseGlobalVariables.Instance.JcId);
                request.AddHeader("X-Api-Key", AppConfigSettings.JiocloudApiKey);
                request.AddHeader("X-App-Secret", AppConfigSettings.TaltalixCloudApiSecret);
                request.AddHeader("X-Device-Key", BaseGlobalVariables.Instance.DeviceUUid);
                request.AddHeader("X-Client-Details", clientType);
                request.AddHeader("X-Current-Timestamp", currentEpochMilliseconds.ToString());
                request.AddHeader("X-Request-Hash", requestHash);
                request.AddHeader("X-Meeting-Id", chunkedFileShare.ChatThreadId);

                request.AddJsonBody(payLoad);
                client.UserAgent = "DorriVoWindows";
                IRestResponse response = await client.ExecuteTaskAsync(request, token);

                // ParseChunkedInitiateResponseAsync reads this list by position: index 0 is the
                // hash, 1 the event category, 2 the event action and 3 the URI. Changing the order
                // of these adds breaks both the success stamping and the retry call.
                var lstArguments = new List<string>();
                lstArguments.Add(requestHash);
                lstArguments.Add(eventCategory);
                lstArguments.Add(eventAction);
                lstArguments.Add(uri);

                if (response != null)
                {
                    // On a 401 the parser refreshes the session and calls ChunkedInitiate again.
                    // That call takes a new timestamp and hash, so a retried initiate returns a
                    // new NewTime and NewRequestHash.
                    return await ParseChunkedInitiateResponseAsync(response, result, currentEpochMilliseconds, chunkedFileShare, token, lstArguments);
                }
                else
                {
                    result.HasError = true;
                    result.Message = Resources.GeneralErrorMsg;
                    AppConfigSettingsInfoLogging(_entityIdentification, "Log file Initiate error");
                    AppConfigSettingsErrorLogging(_entityIdentification, "response is null", uri, string.Empty, string.Empty, string.Empty);
                }
            }
            catch (Exception ex)
            {
                LogGenericException(result, _entityIdentification, eventCategory, eventAction, ex);
            }

            Logger.Instance.Info(_entityIdentification, "Log File upload End", false, nameof(ChunkedInitiate));

            return await Task.FromResult(result);
        }

        /// <summary>
        /// Sends one chunk as a PUT to the chunked endpoint followed by the transaction id, then
        /// follows the response. A 200 or 201 goes to ParseChunkedUploadSuccessResponseAsync, which
        /// works out the next offset and size and calls this method again. A whole file is
        /// therefore uploaded as a chain of nested calls, one per chunk, and the last response is
        /// handed back up through all of them. Other statuses go to ParseDefaultResponse. A null
        /// response returns an empty model with no error flag.
        /// </summary>
        public async Task<FileUploadResponseModel> ChunkedUpload(ChunkedFileRequestModel chunkedFileShare, string eventCategory, string eventAction, CancellationToken token)
        {
            var responseDetails = new FileUploadResponseModel();
            Logger.Instance.Info(_entityIdentification, "Log Chunked File upload Start", false, nameof(ChunkedUpload));
            try
            {
                // The transaction id is appended directly to the endpoint path, so a null id
                // leaves the bare endpoint.
                var uri = Constants.UploadTejDriveCloudApiBaseUrl + Constants.TaltalixCloudChunkedUploadEndPoint + chunkedFileShare.transactionId;
                var client = new RestSharp.RestClient(uri);
                var request = new RestRequest(Method.PUT);

                var clientType = "clientType:Windows; appVersion:" + BaseGlobalVariables.Instance.CurrentAppVersion;

                request = AddHeadersToChunkedUploadRequest(clientType, chunkedFileShare, request);

                // Reads the whole file from disk again for every chunk, then Skip and Take copy
                // out chunkSize bytes starting at offSet. With offSet 1048576 and chunkSize
                // 1048576, bytes 1048576 to 2097151 are sent. An offset past the end yields an
                // empty array.
                var bytes = File.ReadAllBytes(chunkedFileShare.filePath);

                var chunkFile = bytes.Skip(chunkedFileShare.offSet).Take(chunkedFileShare.chunkSize).ToArray();

                // The slice is the raw request body, sent as octet-stream with no JSON around it.
                request.AddParameter("application/octet-stream", chunkFile, ParameterType.RequestBody);
                client.UserAgent = "DorriVoWindows";
                IRestResponse response = await client.ExecuteTaskAsync(request, token);

                if (response != null)
                {
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.OK:
                        case HttpStatusCode.Created:
                            // Together with the call at the top of
                            // ParseChunkedUploadSuccessResponseAsync, each successful chunk sends
                            // the analytics event twice.
                            _serviceUtility.TrackGAEvent(eventCategory, eventAction);
                            return await ParseChunkedUploadSuccessResponseAsync(response, chunkedFileShare, eventCategory, eventAction, token);

                        // On 401 the session is refreshed and the same chunk is sent again, its
                        // request hash keyed again with the refreshed session token over the same
                        // initiate timestamp. There is no limit on retries, so a server that
                        // keeps answering 401 keeps this loop going.
                        case HttpStatusCode.Unauthorized:
                            DorriVoConstant.JiocloudTokenRefreshed = false;
                            await TaltalixCloudRefreshToken();
                            chunkedFileShare.requestHash = ServiceUtility.GetStringSha256Hash(BaseGlobalVariables.Instance.JcId + "#" + chunkedFileShare.ChatThreadId + "#" + chunkedFileShare.fileCreatedDate, BaseGlobalVariables.Instance.SessoinToken);
                            _serviceUtility.TrackGAEvent(eventCategory, eventAction);
                            return await ChunkedUpload(chunkedFileShare, eventCategory, eventAction, token);

                        default:
                            _serviceUtility.TrackGAEvent(eventCategory, eventAction);
                            // ParseDefaultResponse always sets HasError and keeps any fields the
                            // server body supplied.
                            responseDetails = ParseDefaultResponse(response, uri);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike LogGenericException, this catch leaves Message unset and only raises the
                // error flag.
                Logger.Instance.Info(_entityIdentification, "Log Chunked File upload error", false, nameof(ChunkedUpload));
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, ex, null, nameof(ChunkedUpload));
                _serviceUtility.TrackGAEvent(eventCategory, eventAction);
                responseDetails.HasError = true;
            }

            Logger.Instance.Info(_entityIdentification, "Log Chunked File upload End", false, nameof(ChunkedUpload));

            return await Task.FromResult(responseDetails);
        }

        /// <summary>
        /// Fetches media from the given URL and returns the response body as text. The caller's
        /// hash and timestamp are sent as X-Request-Hash and X-Current-Timestamp. A 200 or 201
        /// returns the body. A 401 refreshes the session and calls this method again with a new
        /// hash. Any other status is logged and the body is still returned, so the return value
        /// alone does not tell content from an error body. A null response or an exception returns
        /// an empty string.
        /// </summary>
        public async Task<string> PlayVideoAudio(string downloadFileUrl, string requestHash, string timeStamp, string dorrivoId, string eventCategory, string eventAction)
        {
            Logger.Instance.Info(_entityIdentification, "Log play video Start", false, nameof(PlayVideoAudio));

            try
            {
                var uri = downloadFileUrl;
                var client = new RestSharp.RestClient(uri);
                var request = new RestRequest(Method.GET);

                var clientType = "clientType:Windows; appVersion:" + BaseGlobalVariables.Instance.CurrentAppVersion;

                request.AddHeader("X-User-Id", BaseGlobalVariables.Instance.JcId);
                request.AddHeader("X-Meeting-Id", dorrivoId);
                request.AddHeader("X-Device-Key", BaseGlobalVariables.Instance.DeviceUUid);
                request.AddHeader("Authorization", "Basic " + BaseGlobalVariables.Instance.AuthorizationToken);
                request.AddHeader("X-Api-Key", AppConfigSettings.JiocloudApiKey);
                request.AddHeader("X-App-Secret", AppConfigSettings.TaltalixCloudApiSecret);
                request.AddHeader("X-Client-Details", clientType);
                request.AddHeader("X-Current-Timestamp", timeStamp);
                request.AddHeader("X-Request-Hash", requestHash);
                client.UserAgent = "DorriVoWindows";
                // Synchronous with no cancellation token, so the call blocks until RestSharp
                // returns.
                IRestResponse response = client.Execute(request);

                if (response != null)
                {
                    return await ParsePlayVideoAudioResponseAsync(response, downloadFileUrl, dorrivoId,
                        eventCategory, eventAction, uri);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(_entityIdentification, "Log play video error", false, nameof(PlayVideoAudio));
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, ex, null, nameof(PlayVideoAudio));
            }

            Logger.Instance.Info(_entityIdentification, "Log play video End", false, nameof(PlayVideoAudio));

            return string.Empty;
        }

        /// <summary>
        /// Returns the MD5 of part of a file as upper-case hex with no separators. BitConverter
        /// gives "0A-1B-..." and removing the dashes leaves 32 characters. The third argument goes
        /// to Take, so it is a byte count, not an end position: (path, 100, 50) hashes bytes 100 to
        /// 149. SetChunkedFileShare uses it to compute the Content-MD5 for the next chunk.
        /// </summary>
        private static string CalculateMd5FromByte(string filename, int fromByte, int toByte)
        {
            using (var md5 = MD5.Create())
            {
                // Reads the whole file, as ChunkedUpload does. The hash and the sent slice
                // therefore each come from the file as it is on disk at the moment of reading.
                var bytes = File.ReadAllBytes(filename);

                var temp = bytes.Skip(fromByte).Take(toByte).ToArray();

                var hash = md5.ComputeHash(temp);

                return BitConverter.ToString(hash).Replace("-", "");
            }
        }

        #region Private Methods

        /// <summary>
        /// Wraps EncryptDecryptToken for the session code: "enc" builds the login token and "dec"
        /// reads the session token after login. Returns the server's text, or null when the call
        /// reports an error or throws. Callers in this class either store null as it is or guard it
        /// with ?.
        /// </summary>
        public async Task<string> GetEncyptedToken(string strForConverstion, string mode)
        {
            try
            {
                var conversationModelData = new ConverationEncyDecryResponseModel()
                {
                    mode = mode,
                    text = strForConverstion
                };
                var encDecryToken = await EncryptDecryptToken(conversationModelData, GAConstants.GA_TaltalixCloud, GAConstants.GA_TaltalixCloudSessionToken_Home_EncDcry);
                if (encDecryToken.HasError)
                {
                    Logger.Instance.LogError(_entityIdentification, "Not able to enc/decypte the token", nameof(GetEncyptedToken));
                    return null;
                }
                return encDecryToken.Data;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_EncryptionTokenErr, GAConstants.GA_EncryptionTokenMessage, ex, null, nameof(GetEncyptedToken));
                return null;
            }
        }

        /// <summary>
        /// Deletes a chat attachment by object key, using the HttpClient from
        /// RestClientHelper.GetInstance rather than the injected client. The request hash,
        /// timestamp and thread id come from the model; the other headers come from the globals and
        /// settings. Data becomes true only after a 200 or a 204. A 401 refreshes the session but
        /// does not resend, so that result comes back with Data false and no error flag.
        /// </summary>
        public async Task<ServiceResult<bool>> DeleteChatAttachment(FileDeleteModel fileDeleteModel, string eventCategory, string eventAction)
        {
            var result = new ServiceResult<bool>() { Data = false };
            Logger.Instance.Info(_entityIdentification, "Log Chat Attachment Deletion Start", false, nameof(DeleteChatAttachment));
            try
            {
                var httpClient = DorriVo.Services.RestClientHelper.GetInstance();
                var jsonPayLoad = new RestSharp.JsonObject
                   {
                       { "objectKey", fileDeleteModel.ObjectKey },
                   };
                // Both names refer to the same object. Its text is used for the content, the log
                // lines and the analytics call.
                var payLoad = jsonPayLoad;
                var uri = Constants.TaltalixCloudBaseEndPoint + Constants.TaltalixCloudDeleteChatEndPoint;

                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");

                AppConfigSettingsInfoLogging(_entityIdentification, "URI : " + uri);
                AppConfigSettingsInfoLogging(_entityIdentification, "PayLoad : " + payLoad);

                var postRequest = new HttpRequestMessage
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri(uri),
                    Content = content,
                };

                var clientType = "clientType:Windows; appVersion:" + BaseGlobalVariables.Instance.CurrentAppVersion;

                postRequest.Headers.Add("X-User-Id", BaseGlobalVariables.Instance.JcId);
                postRequest.Headers.Add("X-Device-Key", BaseGlobalVariables.Instance.DeviceUUid);
                postRequest.Headers.Add("X-Request-Hash", fileDeleteModel.RequestHash);
                postRequest.Headers.Add("X-Current-Timestamp", fileDeleteModel.CurrentTime.ToString());
                postRequest.Headers.Add("Authorization", "Basic " + BaseGlobalVariables.Instance.AuthorizationToken);
                postRequest.Headers.Add("X-Api-Key", AppConfigSettings.JiocloudApiKey);
                postRequest.Headers.Add("X-App-Secret", AppConfigSettings.TaltalixCloudApiSecret);
                postRequest.Headers.Add("X-Client-Details", clientType);
                postRequest.Headers.Add("X-Meeting-Id", fileDeleteModel.DorriVoId);
                postRequest.Headers.Add("Accept-Language", "en");

                // Sent on the shared client with no cancellation token.
                HttpResponseMessage response = await httpClient.SendAsync(postRequest);

                // A 200 sets Data to true here. Any other status goes to the status switch below.
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    var responseBody = await response.Content.ReadAsStringAsync();
                    AppConfigSettingsInfoLogging(_entityIdentification, "Log Chat Attachment Deletion Response: "+ responseBody);
                    result.Data = true;
                    _serviceUtility.GoogleAnalytics(HitType.Event, eventCategory, eventAction, payLoad.ToString(), uri, eventCategory);
                }
                else
                {
                    // A null response also arrives here. The parser reads StatusCode at once,
                    // which throws, and the catch leaves Data false.
                    result = await ParseDeleteChatAttachmentResponseAsync(response, result, uri, eventCategory, eventAction, payLoad.ToString());
                }
                // A successful delete returns here without writing the End log line. Every other
                // outcome, including the catch, reaches it.
                if (result.Data)
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(_entityIdentification, "Log Chat Attachment Deletion error", false, nameof(DeleteChatAttachment));
                Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, ex, null, nameof(DeleteChatAttachment));
            }
            Logger.Instance.Info(_entityIdentification, "Log Jio cloud Logout End", false, nameof(DeleteChatAttachment));
            return await Task.FromResult(result);
        }

        /// <summary>
        /// Moves the upload state to the next chunk. The new offset is the one the server reported.
        /// The size is a full chunk when more than a chunk remains, otherwise the remainder. With
        /// 1048576-byte chunks, a 2500000-byte file and server offset 1048576, 1451424 bytes
        /// remain, so chunkSize is 1048576. At offset 2097152 only 402848 remain, and that becomes
        /// chunkSize. The hash is then recomputed over exactly that slice, so Content-MD5 matches
        /// the body ChunkedUpload sends.
        /// </summary>
        private ChunkedFileRequestModel SetChunkedFileShare(ChunkedFileRequestModel chunkedFileShare, FileUploadResponseModel chunkResponse, float chunkedSizeInByte)
        {
            chunkedFileShare.offSet = chunkResponse.offset;
            // Measured against the file's current length on disk. An offset at the end gives 0,
            // and 0 then becomes the next chunk size.
            int remainingFileLength = (int)(new FileInfo(chunkedFileShare.filePath).Length - chunkedFileShare.offSet);
            chunkedFileShare.chunkSize = chunkResponse.transactionId != null && remainingFileLength > chunkedSizeInByte ? Convert.ToInt32(chunkedSizeInByte) : remainingFileLength;
            chunkedFileShare.hash = CalculateMd5FromByte(chunkedFileShare.filePath, chunkResponse.offset, chunkedFileShare.chunkSize);
            return chunkedFileShare;
        }

        /// <summary>
        /// Turns an unexpected chunk status into an error model. If the body deserializes to an
        /// object, its fields are kept, but HasError is forced true and Message is replaced by the
        /// general error text. If the result is null, it is rebuilt with the transport ErrorMessage
        /// as Message and the numeric status as ErrorCode, such as 500.
        /// </summary>
        private FileUploadResponseModel ParseDefaultResponse(IRestResponse response, string uri)
        {
            // An empty or non-JSON body either gives null here or throws. A throw is caught in
            // ChunkedUpload, which then returns an empty result with the error flag set.
            var result = JsonConvert.DeserializeObject<FileUploadResponseModel>(response.Content);

            if (result == null)
            {
                result = new FileUploadResponseModel();
                result.HasError = true;
                result.Message = response.ErrorMessage;
                result.ErrorCode = (int)response.StatusCode;
                Logger.Instance.Info(_entityIdentification, "Log TaltalixCloud Login error", false, nameof(ParseDefaultResponse));
                Logger.Instance.Error(_entityIdentification, response.ErrorMessage, uri, string.Empty, string.Empty, string.Empty, nameof(ParseDefaultResponse));
            }
            else
            {
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
                Logger.Instance.Info(_entityIdentification, "Log TaltalixCloud Login error", false, nameof(ParseDefaultResponse));
                Logger.Instance.Error(_entityIdentification, response.Content, uri, string.Empty, string.Empty, string.Empty, nameof(ParseDefaultResponse));
            }

            return result;
        }

        /// <summary>
        /// Each chunk repeats the hash and timestamp from initiate through requestHash and
        /// fileCreatedDate; after a 401 the hash is keyed again with the refreshed session.
        /// X-Offset, X-Chunk-Size and Content-MD5 must all describe the same slice that is sent.
        /// </summary>
        private RestRequest AddHeadersToChunkedUploadRequest(string clientType, ChunkedFileRequestModel chunkedFileShare, RestRequest request)
        {
            request.AddHeader("content-type", "application/octet-stream");
            request.AddHeader("Authorization", "Basic " + BaseGlobalVariables.Instance.AuthorizationToken);
            request.AddHeader("X-Client-Details", clientType);
            request.AddHeader("X-User-Id", BaseGlobalVariables.Instance.JcId);
            request.AddHeader("X-App-Secret", AppConfigSettings.TaltalixCloudApiSecret);
            request.AddHeader("X-Current-Timestamp", chunkedFileShare.fileCreatedDate.ToString());
            request.AddHeader("X-Api-Key", AppConfigSettings.JiocloudApiKey);
            request.AddHeader("X-Request-Hash", chunkedFileShare.requestHash);
            request.AddHeader("X-Meeting-Id", chunkedFileShare.ChatThreadId);
            request.AddHeader("X-Device-Key", BaseGlobalVariables.Instance.DeviceUUid);
            request.AddHeader("X-Offset", chunkedFileShare.offSet.ToString());
            request.AddHeader("Content-MD5", chunkedFileShare.hash);
            request.AddHeader("X-Chunk-Size", chunkedFileShare.chunkSize.ToString());
            request.AddHeader("Accept-Encoding", "gzip");
            request.AddHeader("Content-Length", chunkedFileShare.chunkSize.ToString());
            return request;
        }

        /// <summary>
        /// Routes the single-upload response. Only a 201 is success, so a 200 goes to the error
        /// branch. A 401 refreshes the session and calls SingleFileUpload again, which computes its
        /// own timestamp and hash. Every branch sends the analytics event, and error details are
        /// logged only when logging is enabled.
        /// </summary>
        private async Task<FileUploadResponseModel> ParseSingleFileUploadResponse(IRestResponse response, ChunkedFileRequestModel singleFileShare, bool isMeetingNull, CancellationToken token, FileSharingParametersModel parameters)
        {
            FileUploadResponseModel result = new FileUploadResponseModel();
            switch (response.StatusCode)
            {
                case HttpStatusCode.Created:
                    // A body that deserializes to null makes the returned result null.
                    result = JsonConvert.DeserializeObject<FileUploadResponseModel>(response.Content);
                    _serviceUtility.TrackGAEvent(parameters.EventCategory, parameters.EventAction);
                    return await Task.FromResult(result);

                case HttpStatusCode.Unauthorized:
                    DorriVoConstant.JiocloudTokenRefreshed = false;
                    await TaltalixCloudRefreshToken();
                    result = await SingleFileUpload(singleFileShare, isMeetingNull, parameters.RequestHash, parameters.EventCategory, parameters.EventAction, token);
                    _serviceUtility.TrackGAEvent(parameters.EventCategory, parameters.EventAction);
                    return await Task.FromResult(result);

                default:
                    result.HasError = true;
                    result.Message = response.ErrorMessage;
                    _serviceUtility.TrackGAEvent(parameters.EventCategory, parameters.EventAction);
                    if (AppConfigSettings.Logging)
                    {
                        Logger.Instance.Info(_entityIdentification, "Log Single File Share error", false, nameof(ParseSingleFileUploadResponse));
                        Logger.Instance.Error(_entityIdentification, response.ErrorMessage, parameters.Uri, string.Empty, string.Empty, parameters.PayLoad, nameof(ParseSingleFileUploadResponse));
                    }
                    return result;
            }
        }

        /// <summary>
        /// Adds the identity headers and attaches the file from filePath, using the file name as
        /// the parameter name. The multipart/related content type and its boundary are a literal
        /// written by hand, not generated per request. When Instance is null, those header values
        /// become empty strings, so the request is still sent and gets a status back instead of
        /// throwing.
        /// </summary>
        private RestRequest AddHeadersToSingleFileUploadRequest(RestRequest request, string clientType, long milliseconds, ChunkedFileRequestModel singleFileShare, string requestHash)
        {
            request.AddHeader("Authorization", "Basic " + (BaseGlobalVariables.Instance?.AuthorizationToken ?? string.Empty));
            request.AddHeader("X-User-Id", BaseGlobalVariables.Instance?.JcId ?? string.Empty);
            request.AddHeader("X-Api-Key", AppConfigSettings.JiocloudApiKey);
            request.AddHeader("X-App-Secret", AppConfigSettings.TaltalixCloudApiSecret);
            request.AddHeader("X-Device-Key", BaseGlobalVariables.Instance?.DeviceUUid??string.Empty);
            request.AddHeader("X-Client-Details", clientType);
            request.AddHeader("X-Current-Timestamp", milliseconds.ToString());
            request.AddHeader("X-Request-Hash", requestHash);
            request.AddHeader("X-Meeting-Id", singleFileShare.ChatThreadId);
            request.AddHeader("content-type", "multipart/related; boundary=----WebKitFormBoundary7MA4YWxkTrZu0gW");
            request.AddFile(singleFileShare.name, singleFileShare.filePath);
            return request;
        }

        /// <summary>
        /// Header set shared by share and download, whose callers supply the hash, thread id and
        /// timestamp. It has no X-Client-Details header, unlike the upload, delete and playback
        /// requests.
        /// </summary>
        private RestRequest AddCommonHeadersToRequest(string requestHash, string dorrivoId, string timeStamp, RestRequest request)
        {
            request.AddHeader("Authorization", "Basic " + (BaseGlobalVariables.Instance?.AuthorizationToken ?? string.Empty));
            request.AddHeader("X-Api-Key", AppConfigSettings.JiocloudApiKey);
            request.AddHeader("X-App-Secret", AppConfigSettings.TaltalixCloudApiSecret);
            request.AddHeader("X-Request-Hash", requestHash);
            request.AddHeader("X-Meeting-Id", dorrivoId);
            request.AddHeader("X-User-Id", BaseGlobalVariables.Instance?.JcId ?? string.Empty);
            request.AddHeader("X-Device-Key", BaseGlobalVariables.Instance?.DeviceUUid ?? string.Empty);
            request.AddHeader("X-Current-Timestamp", timeStamp);

            return request;
        }

        /// <summary>
        /// Only a 201 is success. A 200 falls to the error branch, with the transport ErrorMessage
        /// as the message.
        /// </summary>
        private async Task<FileSharingResponseModel> ParseShareUploadedFileResponse(IRestResponse response, FileSharingParametersModel fileSharingParametersModel)
        {
            FileSharingResponseModel result = new FileSharingResponseModel();
            switch (response.StatusCode)
            {
                case HttpStatusCode.Created:
                    result = JsonConvert.DeserializeObject<FileSharingResponseModel>(response.Content);
                    // A body that deserializes to null makes the returned result null.
                    return result;

                case HttpStatusCode.Unauthorized:
                    DorriVoConstant.JiocloudTokenRefreshed = false;
                    await TaltalixCloudRefreshToken();
                    // After a refresh the hash is computed again from a fresh server timestamp and
                    // the new session token before the share is sent again, as in the download
                    // retry. The caller's hash was keyed with the stale session.
                    TimeSpan timeSpan = (await GetUtcDateTime()) - new DateTime(1970, 1, 1);
                    var currentEpochMilliseconds = Convert.ToInt64(timeSpan.TotalMilliseconds).ToString();
                    var requestHash = ServiceUtility.GetStringSha256Hash(BaseGlobalVariables.Instance.JcId + "#" + fileSharingParametersModel.DorrivoId + "#" + currentEpochMilliseconds, BaseGlobalVariables.Instance.SessoinToken);
                    return await shareUploadedFile(fileSharingParametersModel.ObjectKey, requestHash, fileSharingParametersModel.DorrivoId,
                        currentEpochMilliseconds, fileSharingParametersModel.EventCategory, fileSharingParametersModel.EventAction);

                default:
                    result.HasError = true;
                    result.Message = response.ErrorMessage;
                    if (AppConfigSettings.Logging)
                    {
                        Logger.Instance.Info(_entityIdentification, "Log Share uploaded file error", false, nameof(ParseShareUploadedFileResponse));
                        Logger.Instance.Error(_entityIdentification, response.ErrorMessage, fileSharingParametersModel.Uri, string.Empty, string.Empty, fileSharingParametersModel.PayLoad, nameof(ParseShareUploadedFileResponse));
                    }

                    return result;
            }
        }

        /// <summary>
        /// X-Enc-Token is the encrypted token built by TaltalixCloudRefreshToken, and values are
        /// empty strings when Instance is null. HTTP header names are case-insensitive, so the
        /// lower-case api key and secret names match the capitalised ones used elsewhere.
        /// </summary>
        private HttpRequestMessage AddHeadersToTaltalixCloudLoginRequest(HttpRequestMessage postRequest)
        {
            postRequest.Headers.Add("X-Enc-Token", BaseGlobalVariables.Instance?.EncryptDecryptToken ?? string.Empty);
            postRequest.Headers.Add("X-User-Id", BaseGlobalVariables.Instance?.JcId ?? string.Empty);
            postRequest.Headers.Add("x-api-key", AppConfigSettings.JiocloudApiKey);
            postRequest.Headers.Add("x-app-secret", AppConfigSettings.TaltalixCloudApiSecret);
            postRequest.Headers.Add("X-Device-Key", BaseGlobalVariables.Instance?.DeviceUUid ?? string.Empty);
            return postRequest;
        }

        /// <summary>
        /// Stores the session from a successful login in the globals. AuthorizationToken is the
        /// Base64 of the access token's ASCII bytes: "abc" becomes "YWJj". It is later sent as
        /// "Basic " followed by that value. The encrypted session token is decrypted with a second
        /// request. The second '#'-separated part becomes SessoinToken, the key given to
        /// GetStringSha256Hash for every hash built in this class: "p#s#q" gives "s".
        /// </summary>
        private async Task<ServiceResult<TaltalixCloudLoginResponseModel>> HandleSuccessTaltalixCloudLoginResponse(HttpResponseMessage response)
        {
            var result = new ServiceResult<TaltalixCloudLoginResponseModel>();
            var responseData = JsonConvert.DeserializeObject<TaltalixCloudLoginResponseModel>(await response.Content.ReadAsStringAsync());
            result.Data = responseData;

            // Only Data itself is checked. A null authToken inside it throws on the next line.
            if (result.Data != null && BaseGlobalVariables.Instance != null)
            {
                BaseGlobalVariables.Instance.TaltalixCloudRefreshToken = result.Data.authToken.refreshToken;
                BaseGlobalVariables.Instance.TaltalixCloudAccessToken = result.Data.authToken.accessToken;
                BaseGlobalVariables.Instance.EncSessionToken = result.Data.authToken.encSessionToken;

                // Encoding.ASCII replaces any non-ASCII character with '?' before encoding.
                var plainTextBytes = Encoding.ASCII.GetBytes(result.Data.authToken.accessToken);
                BaseGlobalVariables.Instance.AuthorizationToken = Convert.ToBase64String(plainTextBytes);
                var token = await GetEncyptedToken(result.Data.authToken.encSessionToken, "dec");
                // A null decryption result gives a null SessoinToken. Text with no '#' throws
                // IndexOutOfRangeException. The login then ends in the generic error with the
                // other tokens already stored and IsTaltalixCloudLoggedIn not yet set.
                BaseGlobalVariables.Instance.SessoinToken = token?.Split('#')[1];
                BaseGlobalVariables.Instance.IsTaltalixCloudLoggedIn = true;
            }

            return result;
        }

        /// <summary>
        /// A failed login with a body keeps the logged-in flag unchanged and reports the server's
        /// errors field. Only a missing response or a missing body clears IsTaltalixCloudLoggedIn. A
        /// body that is not JSON throws out of JObject.Parse.
        /// </summary>
        private async Task<ServiceResult<TaltalixCloudLoginResponseModel>> HandleFailedTaltalixCloudLoginResponse(HttpResponseMessage response, string uri,
            string eventCategory, string eventAction, JObject payLoad)
        {
            var result = new ServiceResult<TaltalixCloudLoginResponseModel>();
            if (response?.Content != null)
            {
                string responseBody = await response.Content.ReadAsStringAsync();

                dynamic loginResponse = JObject.Parse(responseBody);
                Logger.Instance.Info(_entityIdentification, "error", false, nameof(HandleFailedTaltalixCloudLoginResponse));
                Logger.Instance.Error(_entityIdentification, responseBody, uri, eventCategory, eventAction, payLoad.ToString(), nameof(HandleFailedTaltalixCloudLoginResponse));
                result.HasError = true;
                result.Message = loginResponse.errors;
            }
            else
            {
                if (BaseGlobalVariables.Instance != null)
                {
                    BaseGlobalVariables.Instance.IsTaltalixCloudLoggedIn = false;
                }

                Logger.Instance.Info(_entityIdentification, "error", false, nameof(HandleFailedTaltalixCloudLoginResponse));
                Logger.Instance.Error(_entityIdentification, Resources.TaltalixCloudLogInFaliure, uri, eventCategory, eventAction, payLoad.ToString(), nameof(HandleFailedTaltalixCloudLoginResponse));
                result.HasError = true;
                result.Message = Resources.TaltalixCloudLogInFaliure;
            }

            return result;
        }

        /// <summary>
        /// Handles a download response. On a 200 or 201 the raw bytes go into downloadedFile. A
        /// null byte array is only logged, so the result can come back with neither bytes nor an
        /// error flag. A 401 refreshes the session, builds a new timestamp and hash from JcId,
        /// thread id and the refreshed session token, and calls downloadFile again. Other statuses
        /// set the error flag with the transport ErrorMessage.
        /// </summary>
        private async Task<FileSharingResponseModel> ParseDownloadFileResponceAsync(IRestResponse response, FileSharingResponseModel result,
            CancellationToken token, string downloadFileUrl, FileSharingParametersModel parameters)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.Created:
                    {
                        result.downloadedFile = response.RawBytes;
                        if (result.downloadedFile != null)
                        {
                            return result;
                        }
                        Logger.Instance.Info(_entityIdentification, "downloaded Byte is null", false, nameof(ParseDownloadFileResponceAsync));
                        return result;
                    }
                case HttpStatusCode.Unauthorized:
                    {
                        DorriVoConstant.JiocloudTokenRefreshed = false;
                        await TaltalixCloudRefreshToken();

                        // Built after the refresh, so the hash is keyed with the new SessoinToken
                        // rather than the caller's.
                        TimeSpan timeSpan = (await GetUtcDateTime()) - new DateTime(1970, 1, 1);
                        var currentEpochMilliseconds = Convert.ToInt64(timeSpan.TotalMilliseconds).ToString();
                        var requestHash = ServiceUtility.GetStringSha256Hash(BaseGlobalVariables.Instance.JcId + "#" + parameters.DorrivoId + "#" + currentEpochMilliseconds, BaseGlobalVariables.Instance.SessoinToken);
                        return await downloadFile(downloadFileUrl, requestHash, currentEpochMilliseconds, parameters.DorrivoId,
                            parameters.EventCategory, parameters.EventAction, token);
                    }
                default:
                    {
                        result.HasError = true;
                        result.Message = response.ErrorMessage;
                        Logger.Instance.Info(_entityIdentification, "Log File downloading error", false, nameof(ParseDownloadFileResponceAsync));
                        Logger.Instance.Error(_entityIdentification, response.ErrorMessage, parameters.Uri, string.Empty, string.Empty, string.Empty, nameof(ParseDownloadFileResponceAsync));

                        return result;
                    }
            }
        }

        /// <summary>
        /// Writes the info entry only when AppConfigSettings.Logging is on.
        /// </summary>
        private void AppConfigSettingsInfoLogging(IEntityIdentification entityIdentification, string message)
        {
            if (AppConfigSettings.Logging)
            {
                Logger.Instance.Info(entityIdentification, message, false, nameof(AppConfigSettingsInfoLogging));
            }
        }

        /// <summary>
        /// Same gate for error entries. ToString is called on payLoad, so callers pass string.Empty
        /// when there is no payload.
        /// </summary>
        private void AppConfigSettingsErrorLogging(IEntityIdentification entityIdentification, string message, string endPoint,
            string eventCategory, string eventAction, string payLoad)
        {
            if (AppConfigSettings.Logging)
            {
                Logger.Instance.Error(entityIdentification, message, endPoint, eventCategory, eventAction, payLoad.ToString(), nameof(AppConfigSettingsErrorLogging));
            }
        }

        /// <summary>
        /// Handles the initiate response. A 200 or 201 counts as success: the body is deserialized
        /// and stamped with the hash from lstArguments[0] and the timestamp, the pair later chunks
        /// reuse. A body that deserializes to null throws on the stamping line, and the catch in
        /// ChunkedInitiate returns the generic error. A 401 refreshes the session and starts the
        /// initiate over. Other statuses set the error flag with the transport error message.
        /// </summary>
        private async Task<FileUploadResponseModel> ParseChunkedInitiateResponseAsync(IRestResponse response, FileUploadResponseModel result, long milliseconds,
            ChunkedFileRequestModel chunkFileShare, CancellationToken token, List<string> lstArguments)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.Created:
                    {
                        result = JsonConvert.DeserializeObject<FileUploadResponseModel>(response.Content);
                        result.NewRequestHash = lstArguments[0].ToString();
                        result.NewTime = milliseconds;
                        return result;
                    }
                case HttpStatusCode.Unauthorized:
                    {
                        DorriVoConstant.JiocloudTokenRefreshed = false;
                        await TaltalixCloudRefreshToken();
                        return await ChunkedInitiate(chunkFileShare, lstArguments[0].ToString(), lstArguments[1].ToString(), lstArguments[2].ToString(), token);
                    }
                default:
                    {
                        result.HasError = true;
                        result.Message = response.ErrorMessage;
                        if (AppConfigSettings.Logging)
                        {
                            Logger.Instance.Info(_entityIdentification, "Log file Initiate error", false, nameof(ParseChunkedInitiateResponseAsync));
                            Logger.Instance.Error(_entityIdentification, response.ErrorMessage, lstArguments[3].ToString(), lstArguments[1].ToString(), lstArguments[2].ToString(), string.Empty, nameof(ParseChunkedInitiateResponseAsync));
                        }
                        return result;
                    }
            }
        }

        /// <summary>
        /// Only a non-null response with status exactly 200 counts as a successful login.
        /// Everything else, a null response included, goes to the failure handler.
        /// </summary>
        private async Task<ServiceResult<TaltalixCloudLoginResponseModel>> ParseTaltalixCloudLoginResponseAsync(HttpResponseMessage response, string uri,
              string eventCategory, string eventAction, JObject payLoad)
        {
            if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
            {
                return await HandleSuccessTaltalixCloudLoginResponse(response);
            }
            else
            {
                return await HandleFailedTaltalixCloudLoginResponse(response, uri, eventCategory, eventAction, payLoad);
            }
        }

        private async Task<string> ParsePlayVideoAudioResponseAsync(IRestResponse response, string downloadFileUrl,
            string dorrivoId, string eventCategory, string eventAction, string uri)
        {
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                return response.Content;
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                DorriVoConstant.JiocloudTokenRefreshed = false;
                await TaltalixCloudRefreshToken();

                // As in the download retry, the timestamp and hash are built after the refresh, so
                // they use the new session token.
                TimeSpan timeSpan = (await GetUtcDateTime()) - new DateTime(1970, 1, 1);
                var currentEpochMilliseconds = Convert.ToInt64(timeSpan.TotalMilliseconds).ToString();
                var requestHash = ServiceUtility.GetStringSha256Hash(BaseGlobalVariables.Instance.JcId + "#" + dorrivoId + "#" + currentEpochMilliseconds, BaseGlobalVariables.Instance.SessoinToken);

                return await PlayVideoAudio(downloadFileUrl, requestHash, currentEpochMilliseconds, dorrivoId, eventCategory, eventAction);
            }
            else
            {
                Logger.Instance.Info(_entityIdentification, "Log play video error", false, nameof(ParsePlayVideoAudioResponseAsync));
                Logger.Instance.Error(_entityIdentification, response.Content, uri, eventCategory, eventAction, string.Empty, nameof(ParsePlayVideoAudioResponseAsync));
            }
            // Reached for statuses other than success and 401, after logging. The body is returned
            // as if it were content.
            return response.Content;
        }

        /// <summary>
        /// Marks any result model as failed with the general error message and logs the exception.
        /// result is dynamic so that ServiceResult&lt;T&gt; and the file response models can all
        /// use this method. Each must expose writable HasError and Message, or the assignment
        /// throws at run time from inside the caller's catch block. The parameter shadows the field
        /// of the same name, and callers pass that field.
        /// </summary>
        private void LogGenericException(dynamic result, IEntityIdentification _entityIdentification, string eventCategory, string eventAction, Exception ex)
        {
            result.HasError = true;
            result.Message = Resources.GeneralErrorMsg;
            Logger.Instance.Info(_entityIdentification, "error", false, nameof(LogGenericException));
            Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, ex, null, nameof(LogGenericException));
        }

        /// <summary>
        /// Interprets a delete response other than a plain 200. A 204 also counts as deleted. A 401
        /// refreshes the session and returns the result unchanged with Data false. Any other status
        /// expects a JSON body whose errors field becomes Message. A non-JSON error body throws
        /// from JObject.Parse, and the catch in DeleteChatAttachment logs it without setting an
        /// error flag.
        /// </summary>
        private async Task<ServiceResult<bool>> ParseDeleteChatAttachmentResponseAsync(HttpResponseMessage response, ServiceResult<bool> result, string uri,
             string eventCategory, string eventAction, string payLoad)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.NoContent:
                    var responseBody = await response?.Content?.ReadAsStringAsync();
                    AppConfigSettingsInfoLogging(_entityIdentification, "Log Chat Attachment Deletion Response:" + responseBody);
                    result.Data = true;
                    return result;

                case HttpStatusCode.Unauthorized:
                    DorriVoConstant.JiocloudTokenRefreshed = false;
                    await TaltalixCloudRefreshToken();
                    return result;

                default:
                    var errorBody = await response?.Content?.ReadAsStringAsync();
                    dynamic loginResponse = JObject.Parse(errorBody);
                    Logger.Instance.Info(_entityIdentification, "Log Chat Attachment Deletion error", false, nameof(ParseDeleteChatAttachmentResponseAsync));
                    Logger.Instance.Error(_entityIdentification, errorBody, uri, eventCategory, eventAction, payLoad.ToString(), nameof(ParseDeleteChatAttachmentResponseAsync));

                    result.HasError = true;
                    result.Message = loginResponse.errors;

                    return result;
            }
        }

        /// <summary>
        /// Decides whether the chunk chain goes on. A success body with a transactionId continues:
        /// SetChunkedFileShare sets the next offset, size and MD5, and ChunkedUpload is called for
        /// that chunk. A body with no transactionId sets _isFinalCall, and the body is deserialized
        /// a second time into the returned model. Reaching the end of the file does not stop the
        /// chain by itself; only a response with no transactionId does. After that, further success
        /// answers on this instance also end at once until ChunkedInitiate clears the flag.
        /// </summary>
        private async Task<FileUploadResponseModel> ParseChunkedUploadSuccessResponseAsync(IRestResponse response, ChunkedFileRequestModel chunkedFileShare,
            string eventCategory, string eventAction, CancellationToken token)
        {
            _serviceUtility.TrackGAEvent(eventCategory, eventAction);
            // A null result throws on the transactionId check below, and the catch in
            // ChunkedUpload then sets HasError.
            var result = JsonConvert.DeserializeObject<FileUploadResponseModel>(response.Content);

            // Chunk size in bytes as a float: a ChunkSizeInMB of 2 gives 2097152. A value that
            // Convert.ToInt32 cannot convert throws, and the catch in ChunkedUpload turns that
            // into HasError.
            var ChunkedSizeInByte = Convert.ToInt32(Constants.ChunkSizeInMB) * 1024f * 1024f;
            if (result.transactionId != null && !_isFinalCall)
            {
                chunkedFileShare = SetChunkedFileShare(chunkedFileShare, result, ChunkedSizeInByte);
                return await ChunkedUpload(chunkedFileShare, eventCategory, eventAction, token);
            }
            else
            {
                _isFinalCall = true;
                return JsonConvert.DeserializeObject<FileUploadResponseModel>(response.Content);
            }
        }
        #endregion
    }
}
