/*
 * Wraps one HttpClient that the app's GET, POST, PUT and DELETE calls all go through. Each verb
 * builds an HttpRequestMessage, puts the access token in the Authorization header and hands the
 * message to SendAsync. SendAsync checks the network flag, refreshes an expired token, retries
 * transient failures with backoff, and passes the result to ResponseErrorLogging, which logs
 * errors, starts a forced logout or swaps in a synthetic response. The client reference is shared
 * state guarded by _lock. When NetworkEventsObserver reports a changed IP, VPN or proxy, the old
 * client is disposed and a new one is built with fresh headers, optionally bound to the reported
 * local IP through reflection.
 */
using GalaSoft.MvvmLight.Ioc;
using DorriVo.Common;
using DorriVo.Common.Properties;
using NORVITRO.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using System.Reflection;
using System.Text;
using DorriVo.Constant;
using System.Windows;
using DorriVo.Entities;

namespace NORVITRO.Services
{
    public class RestClient : IRestClient, IDisposable
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = nameof(RestClient)
        };

        #region Private variables

        /// <summary>
        /// Replaced as a whole by ReConstructHttpClient on network changes and briefly null while
        /// that runs, so readers take a snapshot under _lock instead of using the field directly.
        /// </summary>
        private HttpClient _client;
        /// <summary>
        /// Request URIs whose service point already has a connection lease timeout; keyed by the
        /// full RequestUri, so each distinct path or query string is stored once.
        /// </summary>
        private HashSet<Uri> _endpoints;
        /// <summary>
        /// Taken from the ConnectionCloseTimeoutPeriod app setting in seconds, for example "45"
        /// gives 45 seconds and a 45000 ms lease; a missing or non-integer setting gives 30
        /// seconds.
        /// </summary>
        private TimeSpan _connectionCloseTimeoutPeriod;
        /// <summary>
        /// Local address reported by the last network event; when set and not defaulted, outgoing
        /// sockets are bound to it by BindIPEndPointCallback.
        /// </summary>
        private IPAddress _ipAddress;
        private bool _vpnConnected;
        private readonly string _connectionCloseTimeoutPeriodAppSetting = ConfigurationManager.AppSettings["ConnectionCloseTimeoutPeriod"];
        private HttpStatusCode[] _httpStatusCodesWorthRetrying;
        /// <summary>
        /// Set on every network event and starts as true, so InternetCheck only blocks calls after
        /// an event has reported the network as unavailable.
        /// </summary>
        private bool _networkState = true;
        /// <summary>
        /// Written by IsProxyRequired each time a client is built and compared against incoming
        /// events to detect a proxy change.
        /// </summary>
        private bool _proxyEnabled = true;
        private string _proxyUrl = string.Empty;
        /// <summary>
        /// Shared source of the 0–999 ms jitter added to retry delays.
        /// </summary>
        private readonly Random _jitterer = new Random();

        #endregion

        #region Properties
        /// <summary>
        /// Reads the current client, so after a rebuild it reflects the new client's 30 second
        /// timeout.
        /// </summary>
        public TimeSpan Timeout => _client.Timeout;

        public uint MaxResponseContentBufferSize => (uint)_client.MaxResponseContentBufferSize;

        #endregion Properties

        #region Constructors
        /// <summary>
        /// Guards only the _client reference: SendAsync and CancelPendingRequests read it under
        /// this lock, and ReConstructHttpClient clears and recreates it under it.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Uses the given client as it is; unlike the parameterless constructor, no default headers
        /// are added here, though a later network change replaces this client with an internally
        /// built one.
        /// </summary>
        public RestClient(HttpClient httpClient)
        {
            _client = httpClient;
            Initialize();
        }

        /// <summary>
        /// Marks the constructor that the MvvmLight SimpleIoc container calls when it creates the
        /// service.
        /// </summary>
        [PreferredConstructor]
        public RestClient()
        {
            InitializeHttpClient();
            Initialize();
        }
        #endregion

        #region public methods
        /// <summary>
        /// Shared setup for both constructors. It sets the retryable status codes, reads the lease
        /// period and applies process-wide ServicePointManager settings: DNS entries cached without
        /// expiry, up to 100 connections per endpoint, no Expect 100-Continue handshake and TLS 1.2
        /// only. It then subscribes to network changes.
        /// </summary>
        void Initialize()
        {
            _httpStatusCodesWorthRetrying = new[] { HttpStatusCode.RequestTimeout, HttpStatusCode.InternalServerError,
                HttpStatusCode.BadGateway, HttpStatusCode.ServiceUnavailable, HttpStatusCode.GatewayTimeout };
            _endpoints = new HashSet<Uri>();

            if (string.IsNullOrWhiteSpace(_connectionCloseTimeoutPeriodAppSetting) ||
                !int.TryParse(_connectionCloseTimeoutPeriodAppSetting, out int connectionCloseTimeoutPeriod))
            {
                _connectionCloseTimeoutPeriod = TimeSpan.FromSeconds(30);
            }
            else
            {
                _connectionCloseTimeoutPeriod = TimeSpan.FromSeconds(connectionCloseTimeoutPeriod);
            }

            ServicePointManager.DnsRefreshTimeout = -1;
            ServicePointManager.DefaultConnectionLimit = 100;
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            NetworkEventsObserver.NetworkAvailabilityChanged += NetworkEventsObserver_NetworkAvailabilityChanged;
            // Seeds the VPN state so the first network event can tell whether the VPN state
            // changed.
            _vpnConnected = NetworkUtility.IsVPNConnected();
        }

        /// <summary>
        /// Returns a snapshot array taken under the same lock that AddConnectionLeaseTimeout and
        /// ClearEndpoints use; GetEndPoint takes no lock itself.
        /// </summary>
        public Uri[] Endpoints
        {
            get
            {
                lock (_endpoints)
                {
                    return GetEndPoint();
                }
            }
        }

        public Uri[] GetEndPoint()
        {
            return _endpoints.ToArray();
        }

        /// <summary>
        /// GET with no body; preLogin leaves out the Authorization header and also disables the
        /// token expiry check and the forced logout handling in SendAsync.
        /// </summary>
        public async Task<HttpResponseMessage> GetAsync(string uri, string eventCategory = null, string eventAction = null, bool preLogin = false)
        {
            HttpRequestMessage message = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(uri),
            };

            if (AppConfigSettings.Logging)
            {
                Logger.Instance.Info(_entityIdentification, $"URI : {uri}", false);
            }
            if (!string.IsNullOrEmpty(DorriVoConstant.Accesstoken) && !preLogin)
            {
                // The raw token is used as the header's scheme, so the header value is the token
                // with no prefix.
                message.Headers.Authorization =
                 new AuthenticationHeaderValue(DorriVoConstant.Accesstoken);
            }

            return await SendAsync(message, uri, string.Empty, eventCategory, eventAction, preLogin: preLogin);
        }
        /// <summary>
        /// Unlike GetAsync, the token header is added even when preLogin is true; preLogin is only
        /// forwarded to SendAsync. MediaType adds an Accept of application/json, and payLoad is
        /// only used for logging.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync(string uri, HttpContent httpContent, string payLoad, string eventCategory = null, string eventAction = null, bool MediaType = false, bool preLogin = false)
        {
            HttpRequestMessage message = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(uri),
                Content = httpContent
            };
            if (AppConfigSettings.Logging)
            {
                Logger.Instance.Info(_entityIdentification, $"URI : {uri}", false);
                Logger.Instance.Info(_entityIdentification, $"PayLoad :{payLoad.ToString()}", false);
            }
            if (MediaType)
            {
                message.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            }
            if (!string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
            {
                message.Headers.Authorization =
                    new AuthenticationHeaderValue(DorriVoConstant.Accesstoken);
            }
            return await SendAsync(message, uri, payLoad, eventCategory, eventAction, preLogin: preLogin);
        }

        /// <summary>
        /// PUT has no preLogin option, so an expired token always goes through the refresh check in
        /// SendAsync.
        /// </summary>
        public async Task<HttpResponseMessage> PutAsync(string uri, HttpContent httpContent, string payLoad, string eventCategory = null, string eventAction = null)
        {
            if (AppConfigSettings.Logging)
            {
                Logger.Instance.Info(_entityIdentification, $"URI : {uri}", false);
                Logger.Instance.Info(_entityIdentification, $"PayLoad :{payLoad.ToString()}", false);
            }

            HttpRequestMessage message = new HttpRequestMessage
            {
                Method = HttpMethod.Put,
                RequestUri = new Uri(uri),
                Content = httpContent
            };
            if (!string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
            {
                message.Headers.Authorization =
                    new AuthenticationHeaderValue(DorriVoConstant.Accesstoken);
            }
            return await SendAsync(message, uri, payLoad, eventCategory, eventAction);
        }

        /// <summary>
        /// Exceptions thrown while building or sending, such as an invalid URI string, are logged
        /// and turned into a null result here rather than thrown to the caller.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteAsync(
            string uri, string payLoad = null, string eventCategory = null,
            string eventAction = null, HttpContent httpContent = null)
        {
            try
            {
                HttpRequestMessage message = new HttpRequestMessage
                {
                    Method = HttpMethod.Delete,
                    RequestUri = new Uri(uri),
                    Content = httpContent
                };

                if (AppConfigSettings.Logging)
                {
                    Logger.Instance.Info(_entityIdentification, $"URI : {uri}", false);
                }
                if (!string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    message.Headers.Authorization =
                        new AuthenticationHeaderValue(DorriVoConstant.Accesstoken);
                }
                return await SendAsync(message, uri, payLoad, eventCategory, eventAction);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(DeleteAsync));
                return null;
            }
        }

        /// <summary>
        /// Central send path for every verb. A non-null result from InternetCheck or a captured
        /// exception comes back as a synthetic response; a null result is possible while the client
        /// is being rebuilt.
        /// </summary>
        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage message, string uri = null, string payLoad = null,
            string eventCategory = null, string eventAction = null, bool refresh = false, bool preLogin = false)
        {
            HttpResponseMessage httpResponseMessage = null;

            httpResponseMessage = InternetCheck(uri);
            if (httpResponseMessage != null)
            {
                return httpResponseMessage;
            }

            HttpClient clientTemp = null;
            // Snapshot under the lock so a concurrent ReConstructHttpClient cannot swap the client
            // between the null check and the send.
            lock (_lock)
            {
                clientTemp = _client;
            }

            if (clientTemp == null)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, $"object is disposed/restructing state - api {uri}");
                // httpResponseMessage is still null here, so callers receive null during a client
                // rebuild or after disposal.
                return httpResponseMessage;
            }
            try
            {
                // May replace the message's Authorization header with a refreshed token, or set
                // ForceLogOut when the refresh fails, which the next check acts on.
                await ValidateTokenExpiry(message, refresh, preLogin, uri);
                
                if (BaseGlobalVariables.Instance?.ForceLogOut != true)
                {
                    UpdateDeviceId(clientTemp);
                    AddConnectionLeaseTimeout(message.RequestUri);
                    // Retries up to 3 times, so up to 4 attempts in all, only for 408, 500, 502,
                    // 503 and 504; after the last attempt the final response is returned as is.
                    // HttpClient will not send the same HttpRequestMessage instance twice, so each
                    // attempt sends the result of Clone.
                    httpResponseMessage = await Policy
                                                    .HandleResult<HttpResponseMessage>(r => r != null
                                                                                        && _httpStatusCodesWorthRetrying.Contains(r.StatusCode))
                                                    .WaitAndRetryAsync(3, retryAttempt => GetDelayTime(retryAttempt))
                                                    .ExecuteAsync(async () => await clientTemp.SendAsync(message.Clone()))
                                                    .ConfigureAwait(false);

                    // Must run after the retries so that forced logout and the server-down
                    // substitution see only the final response.
                    httpResponseMessage = await ResponseErrorLogging(httpResponseMessage, uri, payLoad, eventCategory, eventAction, preLogin);
                }
                else
                {
                    httpResponseMessage = GetCustomResponse(HttpStatusCode.Forbidden, "App level tokens check failed: Force Log - Out");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a cancellation from a client rebuild or a timeout,
                // becomes a synthetic response carrying ExpectationFailed as its customCode.
                httpResponseMessage = GetCustomResponse(HttpStatusCode.ExpectationFailed, Resources.GeneralErrorMsg);
                Logger.Instance.LogWarningMessage(_entityIdentification, ex.ToString());
            }
            return httpResponseMessage;
        }

        /// <summary>
        /// Adds the deviceId header only when it is missing or empty, falling back to
        /// ServiceUtility.GetDeviceUUid when no global device id is set; an existing non-empty
        /// value is left alone.
        /// </summary>
        private void UpdateDeviceId(HttpClient clientTemp)
        {
            if (string.IsNullOrEmpty(clientTemp.DefaultRequestHeaders.TryGetValues("deviceId", out var values) ? values.FirstOrDefault() : null))
            {
                clientTemp.DefaultRequestHeaders.Remove("deviceId");
                clientTemp.DefaultRequestHeaders.Add("deviceId", BaseGlobalVariables.Instance?.DeviceUUid ?? ServiceUtility.GetDeviceUUid());
            }
        }

        /// <summary>
        /// Exponential backoff plus jitter: attempt 1 waits 2 s, attempt 2 waits 4 s and attempt 3
        /// waits 8 s, each plus 0–999 ms. Each retry is also logged as a warning.
        /// </summary>
        private TimeSpan GetDelayTime(int retryAttempt)
        {
            Logger.Instance.LogWarningMessage(_entityIdentification, $"Request failed and Retry attempt {retryAttempt}");
            return TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)) + TimeSpan.FromMilliseconds(_jitterer.Next(0, 1000));
        }

        public void ClearEndpoints()
        {
            lock (_endpoints) _endpoints.Clear();
        }

        /// <summary>
        /// Acts only when neither refresh nor preLogin is set and the stored expiry is at or before
        /// the current UTC time; a missing expiry skips the check entirely.
        /// </summary>
        private async Task ValidateTokenExpiry(HttpRequestMessage message, bool refresh = false, bool preLogin = false, string uri = null)
        {
            if (!refresh && !preLogin && (DorriVoConstant.AccesstokenExpiry.HasValue && DorriVoConstant.AccesstokenExpiry <= DateTime.UtcNow))
            {
                if (await ServiceUtility.ValidateRefreshTokenAsync("RestClient=>ValidateTokenExpiry " + uri) && !string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    message.Headers.Authorization =
                         new AuthenticationHeaderValue(DorriVoConstant.Accesstoken);
                }
                else
                {
                    // The flag is read back in SendAsync right after this call, so the current
                    // request is answered with a Forbidden custom response instead of being sent.
                    BaseGlobalVariables.Instance.ForceLogOut = true;
                }
            }
        }

        /// <summary>
        /// Returns null to let the request continue; it blocks only when the NoInternetCheckEnabled
        /// config flag is on and the last network event reported no connectivity.
        /// </summary>
        private HttpResponseMessage InternetCheck(string url)
        {
            if (BaseGlobalVariables.Instance?.AppConfig?.NoInternetCheckEnabled == true && !_networkState)
            {
                Logger.Instance.LogError(_entityIdentification, $"API call {url} failed with no internet");
                return GetCustomResponse(HttpStatusCode.ServiceUnavailable, Resources.LoginCheckInternetConnectionMsg);
            }
            return null;
        }
        /// <summary>
        /// Fills the headers of a newly built client. Add throws if a header already exists or a
        /// value is rejected; the exception is logged and any headers after the failing one are
        /// skipped.
        /// </summary>
        private void AddDefaultHeaders()
        {
            try
            {
                // Identity falls back from email to phone number, and to a guest name when no
                // profile is loaded.
                string email = BaseGlobalVariables.Instance.UserProfile == null ? "WindowsGuestUser" : BaseGlobalVariables.Instance.UserProfile.email ?? BaseGlobalVariables.Instance.UserProfile.phoneNo;
                _client.DefaultRequestHeaders.Add("X-Identity", email);
                _client.DefaultRequestHeaders.Add("user-agent", BaseGlobalVariables.Instance.UserAgent);
                _client.DefaultRequestHeaders.Add("platform", AppConfigSettings.Platform);
                _client.DefaultRequestHeaders.Add("version", BaseGlobalVariables.Instance.CurrentAppVersion);
                _client.DefaultRequestHeaders.Add("deviceId", BaseGlobalVariables.Instance.DeviceUUid);
                _client.DefaultRequestHeaders.Add("x-platform", AppConfigSettings.Platform);
                _client.DefaultRequestHeaders.Add("x-version", BaseGlobalVariables.Instance.CurrentAppVersion);
                _client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
                _client.DefaultRequestHeaders.Add("X-client-hostname", Environment.MachineName ?? System.Net.Dns.GetHostName());
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(AddDefaultHeaders));
            }
        }

        /// <summary>
        /// Refreshes the per-user headers after a client rebuild. Each header is removed before it
        /// is added so that calling this repeatedly replaces values instead of throwing on
        /// duplicates.
        /// </summary>
        public void SetDefaultHeaders()
        {
            if (_client.DefaultRequestHeaders == null) { return; }
            var email = BaseGlobalVariables.Instance?.UserProfile == null
                ? "WindowsGuestUser" : BaseGlobalVariables.Instance.UserProfile.email ?? BaseGlobalVariables.Instance?.UserProfile.phoneNo ?? string.Empty;
            // Sends only the two-letter language part of the UI culture, for example "fr-FR"
            // becomes "fr", and falls back to "en".
            var lang = (BaseGlobalVariables.Instance?.UiCulture ?? "en-US").Substring(0, 2);
            _client.DefaultRequestHeaders.Remove("accept-language");
            _client.DefaultRequestHeaders.Add("accept-language", lang);
            _client.DefaultRequestHeaders.Remove("X-Identity"); 
            _client.DefaultRequestHeaders.Add("X-Identity", email);
        }

        /// <summary>
        /// Sets the ServicePoint connection lease once per request URI, so pooled connections are
        /// closed and reopened after _connectionCloseTimeoutPeriod. A failure is logged and does
        /// not stop the request.
        /// </summary>
        private void AddConnectionLeaseTimeout(Uri endpoint)
        {
            try
            {
                lock (_endpoints)
                {
                    if (endpoint != null && _endpoints.Contains(endpoint))
                    {
                        return;
                    }

                    ServicePointManager.FindServicePoint(endpoint).ConnectionLeaseTimeout = (int)_connectionCloseTimeoutPeriod.TotalMilliseconds;
                    _endpoints.Add(endpoint);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(AddConnectionLeaseTimeout));
            }
        }

        private void LogEmptyResponseWarning(string uri, string result)
        {
            if (string.IsNullOrWhiteSpace(result))
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, $"API response is empty for {uri}");
            }
        }
        /// <summary>
        /// Reads the body as a string, or uses the general error text when the response is null. It
        /// then picks one branch: 401 and 403 start a forced logout, 502 and 503 are swapped for a
        /// server-down response, any other code from 400 to 599 is logged with its payload, and
        /// everything else is logged only when logging is on. It returns the replacement if one was
        /// made, otherwise the original response.
        /// </summary>
        private async Task<HttpResponseMessage> ResponseErrorLogging(HttpResponseMessage response, string uri = null, string payLoad = null,
                                                                                                            string eventCategory = null, string eventAction = null,
                                                                                                            bool preLogin = false)
        {
            HttpResponseMessage httpResponseMessage = null;
            string responseString = response != null ? await response?.Content?.ReadAsStringAsync() : Resources.GeneralErrorMsg;
            try
            {
                HttpStatusCode? statusCode = response?.StatusCode;

                if (IsForeLoggedOut(statusCode, preLogin))
                {
                    Logger.Instance.Info(_entityIdentification, $"{statusCode} recevied for {uri ?? string.Empty}", true);
                    // The flag is cleared before ServiceUtility.ForceLogOut runs, so later
                    // requests are not blocked by a stale flag from ValidateTokenExpiry.
                    BaseGlobalVariables.Instance.ForceLogOut = false;
                    await ServiceUtility.ForceLogOut(response);
                }
                else if (statusCode.HasValue && IsServiceUnavailable(statusCode))
                {
                    // Only 502 and 503 are replaced; these codes have already been retried in
                    // SendAsync before reaching this point.
                    httpResponseMessage = GetCustomResponse(statusCode.Value, Resources.ServerDownMessage);
                    Logger.Instance.Info(_entityIdentification, $"{statusCode} recevied for {uri ?? string.Empty}", true);
                }
                else if (statusCode.HasValue && IsValidstatusCode(statusCode))
                {
                    Logger.Instance.Error(_entityIdentification, responseString, uri, eventCategory, eventAction, payLoad);
                    Logger.Instance.LogWarningMessage(_entityIdentification, $"HTTP Response {statusCode} with response header {response.Headers.ToString()} and body {responseString}");
                }
                else if (AppConfigSettings.Logging)
                {
                    Logger.Instance.Info(_entityIdentification, "Response:" + responseString, false);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ResponseErrorLogging));
            }
            finally
            {
                // Runs even when a branch throws, so an empty or whitespace body is always
                // reported.
                LogEmptyResponseWarning(uri, responseString);
            }
            return httpResponseMessage ?? response;
        }

        /// <summary>
        /// True for 400 through 599 inclusive; a null code compares false.
        /// </summary>
        private bool IsValidstatusCode(HttpStatusCode? statusCode)
        {
            return statusCode >= HttpStatusCode.BadRequest && statusCode < (HttpStatusCode)600;
        }
        /// <summary>
        /// A 401 or 403 counts as a logout signal only outside the pre-login flow.
        /// </summary>
        private bool IsForeLoggedOut(HttpStatusCode? statusCode, bool preLogin = false)
        {
            return !preLogin && (statusCode == HttpStatusCode.Forbidden || statusCode == HttpStatusCode.Unauthorized);
        }
        private bool IsServiceUnavailable(HttpStatusCode? statusCode)
        {
            return statusCode == HttpStatusCode.BadGateway || statusCode == HttpStatusCode.ServiceUnavailable;
        }

        /// <summary>
        /// Rebuilds the client only when a tracked value changed and the network is available. The
        /// new IP, VPN state and proxy URL are stored first, because InitializeHttpClient and
        /// BindIPEndPointCallback read them.
        /// </summary>
        private void NetworkEventsObserver_NetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            if (!ValidateNetworkAvailabilityChange(networkAvailability))
            {
                return;
            }

            if (networkAvailability.IsAvailable)
            {
                try
                {
                    _ipAddress = networkAvailability.IPAddress;
                    _vpnConnected = networkAvailability.VpnConnected;
                    _proxyUrl = networkAvailability.ProxyUrl;

                    // A null IP means the default route, so the new client is not bound to any
                    // local address.
                    ReConstructHttpClient(networkAvailability.IPAddress == null, networkAvailability.ProxyUrl);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(NetworkEventsObserver_NetworkAvailabilityChanged));
                }
            }
        }

        private bool ValidateNetworkAvailabilityChange(NetworkAvailability networkAvailability)
        {
            bool proxyEnableChanged = _proxyEnabled != networkAvailability.ProxyEnabled && !NetworkUtility.IsVPNConnected();

            bool proxyUrlChanged = !string.IsNullOrEmpty(_proxyUrl) && _proxyUrl != networkAvailability.ProxyUrl;

            bool defaulted = networkAvailability?.IPAddress == null;

            bool ipAddressChanged = !Equals(_ipAddress, networkAvailability?.IPAddress);

            bool vpnConnectedChanged = !Equals(_vpnConnected, networkAvailability.VpnConnected);
            _networkState = networkAvailability.IsAvailable;
            if ((proxyEnableChanged || ipAddressChanged || vpnConnectedChanged || proxyUrlChanged))
            {
                Logger.Instance.Info(_entityIdentification,
                    $"Defaulted {defaulted} IpAddress {networkAvailability.IPAddress} ProxyEnabled {proxyEnableChanged} VpnConnectedChanged {vpnConnectedChanged} ProxyUrl {networkAvailability.ProxyUrl}", true);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Cancels requests on the current snapshot; the next request still goes through normally.
        /// </summary>
        public void CancelPendingRequests()
        {
            HttpClient clientTemp = null;
            lock (_lock)
            {
                clientTemp = _client;
            }
            clientTemp?.CancelPendingRequests();
        }
        /// <summary>
        /// Clears _client first so concurrent SendAsync calls return null instead of using a client
        /// about to be disposed. The old client is then cancelled and disposed outside the lock, so
        /// its in-flight requests fail and surface as synthetic responses. The new client is built
        /// and given its per-user headers under the lock.
        /// </summary>
        private void ReConstructHttpClient(bool defaulted = true, string proxyUrl = null)
        {
            HttpClient clientTemp = null;
            lock (_lock)
            {
                clientTemp = _client;
                _client = null;
            }

            clientTemp.CancelPendingRequests();
            clientTemp.Dispose();

            lock (_lock)
            {
                InitializeHttpClient(defaulted, proxyUrl);
                SetDefaultHeaders();
            }
        }

        /// <summary>
        /// Creates the handler and client and applies default headers; the 30 second timeout
        /// applies to each attempt, not to the whole retry sequence.
        /// </summary>
        private void InitializeHttpClient(bool defaulted = true, string proxyUrl = null)
        {
            var handler = new HttpClientHandler()
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                UseProxy = IsProxyRequired()
            };
            // With a proxy enabled but no URL given, the handler uses the system default proxy.
            if (handler.UseProxy && !string.IsNullOrEmpty(proxyUrl))
            {
                handler.Proxy = new WebProxy(proxyUrl);
            }

            // Local address binding happens only for a non-default route with a known IP.
            if (!defaulted && _ipAddress != null)
            {
                handler = SetServicePointOptions(handler);
            }
            _client = new HttpClient(handler);
            AddDefaultHeaders();
            _client.Timeout = TimeSpan.FromSeconds(30);
        }
        /// <summary>
        /// The proxy is turned off only when the disableProxyForHttpClient config value is
        /// explicitly false and a VPN is connected; a missing config keeps it on. The result is
        /// also stored for later change detection.
        /// </summary>
        private bool IsProxyRequired()
        {
            if (BaseGlobalVariables.Instance?.AppConfig?.disableProxyForHttpClient == false && NetworkUtility.IsVPNConnected())
            {
                _proxyEnabled = false;
            }
            else
            {
                _proxyEnabled = true;
            }
            Logger.Instance.Info(_entityIdentification, $"Proxy Enable Status {_proxyEnabled}", true);
            return _proxyEnabled;
        }

        /// <summary>
        /// The HTTP status is always Forbidden; the requested code travels only in the JSON body as
        /// customCode, next to the message in errors.
        /// </summary>
        private HttpResponseMessage GetCustomResponse(HttpStatusCode httpStatusCode, string message)
        {

            ErrorResponseModel errorResponseModel = new ErrorResponseModel()
            {
                errors = message,
                customCode = (int)httpStatusCode
            };
            return new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.Forbidden,
                Content = new StringContent(JsonConvert.SerializeObject(errorResponseModel), Encoding.UTF8, "application/json"),
            };
        }

        private HttpClientHandler SetServicePointOptions(HttpClientHandler handler)
        {
            //This method is used to customize IP address to redirect http request over Lan interface / VPN / network reset policies, etc.,
            var fi = handler.GetType().GetField("_startRequest", BindingFlags.Instance | BindingFlags.NonPublic);
            // Depends on the HttpClientHandler implementation having a private _startRequest
            // delegate and a private webRequest field on the state object; if they are absent,
            // GetField returns null and this method throws.
            var startRequest = (Action<object>)fi.GetValue(handler);

            // Runs in place of the handler's own start routine. It hooks the request's
            // ServicePoint so its sockets bind through BindIPEndPointCallback, then calls the
            // saved routine so the request proceeds as before.
            Action<object> myTestAction = (obj) =>
            {
                var f = obj.GetType().GetField("webRequest", BindingFlags.Instance | BindingFlags.NonPublic);
                var wr = f.GetValue(obj) as HttpWebRequest;
                wr.ServicePoint.BindIPEndPointDelegate = BindIPEndPointCallback;
                startRequest(obj);
            };
            fi.SetValue(handler, myTestAction);
            return handler;
        }

        /// <summary>
        /// Binds each new connection to the stored local IP with port 0, letting the OS choose the
        /// port; _ipAddress is read at connect time, so a later network event changes the address
        /// used.
        /// </summary>
        public IPEndPoint BindIPEndPointCallback(ServicePoint servicePoint, IPEndPoint remoteEndPoint, int retryCount)
        {
            Logger.Instance.Info(_entityIdentification, $"Attempting with ipaddress {_ipAddress}", true);
            return new IPEndPoint(_ipAddress, 0);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Runs once: later calls, and calls with dispose false, return at once. Failures are
        /// logged rather than thrown.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            try
            {
                if (_disposed || !dispose)
                    return;

                _client.Dispose();

                lock (_endpoints) _endpoints.Clear();

                _disposed = true;
            }
            catch(Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        private bool _disposed;

        /// <summary>
        /// Suppresses finalization after disposal, following the standard dispose pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
