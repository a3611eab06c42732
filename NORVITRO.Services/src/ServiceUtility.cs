using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Meetings;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Microsoft.AppCenter;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Polly;
using Polly.Timeout;
using Polly.Wrap;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DorriVo.Services;
using DorriVo.Services.SocketLayer;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Enums;
using System.Globalization;
using MahApps.Metro.Controls;
using System.Windows.Media.Effects;
using BugSplat;

namespace NORVITRO.Services
{
    /// <summary>
    /// Apart from the window-state properties and the event, members are static or read static
    /// fields, so every instance shares the same token, socket and service state. Constructing an
    /// instance is what wires the injected services and event subscriptions that the static methods
    /// rely on.
    /// </summary>
    public class ServiceUtility : IServiceUtility
    {
        /// <summary>
        /// This identity is passed to every Logger call in the class so log lines can be attributed
        /// to it.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "ServiceUtility" };
        /// <summary>
        /// A count of one lets only one token refresh talk to the server at a time. Callers that
        /// queue behind it find the token already replaced when they get in, and ValidateToken lets
        /// them return without a second request.
        /// </summary>
        private static SemaphoreSlim _semaphoreRefresh = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Serializes ForceLogOut so that concurrent 403 responses produce a single logout, dialog
        /// and redirect.
        /// </summary>
        private static SemaphoreSlim _semaphoreForceLogout = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Shared source for RandomString, created once so that rapid calls do not reuse the same
        /// time-based seed.
        /// </summary>
        private static Random _random = new Random();
        /// <summary>
        /// The access token a refreshing caller saw before it waited for the lock. ValidateToken
        /// compares it with the current token to tell whether another caller refreshed in the
        /// meantime.
        /// </summary>
        private static string _oldToken = null;
        /// <summary>
        /// A pointer size of 8 bytes means the process itself runs as 64-bit. When it does, the OS
        /// must be 64-bit too, and Is64BitOS skips the WOW64 query.
        /// </summary>
        private static readonly bool _is64BitProcess = IntPtr.Size == 8;
        /// <summary>
        /// The proxy URL last recorded by the network handler. It starts empty, and while it is
        /// empty a proxy change is not treated as a reason to reconnect.
        /// </summary>
        private static string _proxyUrl = string.Empty;
        /// <summary>
        /// The latest network availability reported by NetworkEventsObserver. It starts true, so
        /// refresh and share-link calls are allowed before the first event arrives. When false,
        /// refreshing is skipped and no forced login follows a refresh failure.
        /// </summary>
        private static bool _networkState = true;
        /// <summary>
        /// Adds random jitter to the retry delays computed in GetDelayTime.
        /// </summary>
        private static Random _jitterer = new Random();
        /// <summary>
        /// Key code passed to the keybd_event wrapper in SetWindowFocus during deep linking.
        /// </summary>
        private const byte VkLeftMenu = 0xA4;
        /// <summary>
        /// Flag for the synthesized key events. It is used for both the press and the release.
        /// </summary>
        private const uint KeyEventExtendedKey = 0x0001;
        /// <summary>
        /// OR-ed with the extended-key flag to turn the second synthesized event into a key
        /// release.
        /// </summary>
        private const uint KeyEventKeyUp = 0x0002;

        #region Public and assign Readonly variables

        // The window states are kept as ints (0 is WindowState.Normal) so the class loads where WPF
        // is absent (the tests under Mono); the properties read and write them as WindowState.
        private static int _stateBeforeMinimized, _stateBeforeFullScreen, _stateBeforeMinimizedMainWindow;
        /// <summary>
        /// Saved before the conference window is minimized. SetWindowState restores it when
        /// BringAppToForeGround is asked to restore that window.
        /// </summary>
        public static WindowState StateBeforeMinimized { get => (WindowState)_stateBeforeMinimized; set => _stateBeforeMinimized = (int)value; }

        /// <summary>
        /// Same int-backed storage as the other window states, keeping the state before full
        /// screen.
        /// </summary>
        public static WindowState StateBeforeFullScreen { get => (WindowState)_stateBeforeFullScreen; set => _stateBeforeFullScreen = (int)value; }
        /// <summary>
        /// Static initializers run in textual order, so _is64BitProcess and _entityIdentification,
        /// which Is64Bit logs with, are already set here. A 32-bit process asks Is64Bit whether it
        /// runs under WOW64 on a 64-bit OS.
        /// </summary>
        public static readonly bool Is64BitOS = _is64BitProcess || Is64Bit();

        /// <summary>
        /// The static helper is used by static code such as ReLaunchAppAfterUpgrade to find the
        /// generic shortcut. Instance methods use the _clickOnceHelper field, which is built with
        /// the same publisher and product names.
        /// </summary>
        public static readonly ClickOnceHelper ClickOnceHelper = new ClickOnceHelper(Globals.PublisherName, Globals.ProductName);

        /// <summary>
        /// Main-window counterpart of StateBeforeMinimized. It is kept separately because the main
        /// window and the conference window can be minimized from different states.
        /// </summary>
        public static WindowState StateBeforeMinimizedMainWindow { get => (WindowState)_stateBeforeMinimizedMainWindow; set => _stateBeforeMinimizedMainWindow = (int)value; }
        #endregion Public and assign Readonly variables

        #region Public methods

        /// <summary>
        /// Raised by ResetValues after the shared session state has been cleared, so subscribers
        /// can reset their own UI.
        /// </summary>
        public event OnLogout OnLogout;

        /// <summary>
        /// These service references are static but assigned in the constructor, so the most
        /// recently built instance supplies the services used by every static method.
        /// </summary>
        private static IDialogService _dialogService;
        private static IConferenceService _conferenceService;
        private static IConfigService _configService;
        /// <summary>
        /// Replaced in three ways: by the constructor, by ToggleSocketConnection when the
        /// environment changes, and by ResetSocketConnection when a ResetSocketConnectionModel
        /// message arrives.
        /// </summary>
        private static ISocketService _socketService;
        private static IGenericPubnubService _genericPubnubService;
        private static IReportProblemService _reportProblemService;
        private static IStorageService _storageService;
        private static IRestClient _restClient;
        /// <summary>
        /// The VPN state last acted on. The network handler compares each event with it to decide
        /// whether the socket must be reconnected.
        /// </summary>
        private bool _vpnConnected;

        private readonly ClickOnceHelper _clickOnceHelper;

        /// <summary>
        /// Order matters only in that the fields must be set before any event fires. The
        /// environment-change handlers and the network handler all read _socketService and the
        /// other statics assigned here.
        /// </summary>
        public ServiceUtility(IDialogService dialogService, IConferenceService conferenceService,
            IConfigService configService,
            ISocketService socketService, IReportProblemService reportProblemService, IStorageService storageService,
            IRestClient restClient)
        {
            // Lets any component that swaps the socket implementation update this class's static
            // reference through the messenger.
            Messenger.Default.Register<ResetSocketConnectionModel>(this, ResetSocketConnection);
            _dialogService = dialogService;
            _conferenceService = conferenceService;
            _configService = configService;
            _socketService = socketService;
            _reportProblemService = reportProblemService;
            _storageService = storageService;
            _restClient = restClient;
            // The generic Pubnub service is not injected but resolved from the SimpleIoc
            // container, so it must already be registered when this constructor runs.
            _genericPubnubService = SimpleIoc.Default.GetInstance<IGenericPubnubService>();
            // When the environment changes, the crash reporter is set up again and the socket
            // implementation is chosen again for the new environment's config.
            BaseGlobalVariables.OnEnvironmentChangeEvent += InitializeBugSplat;
            BaseGlobalVariables.OnEnvironmentChangeEvent += ToggleSocketConnection;
            // Power-mode changes can restart the app (see NetworkEventsObserver_DeviceOnChanged).
            // Network changes can reconnect the socket.
            NetworkEventsObserver.PowerModeOnChanged += NetworkEventsObserver_DeviceOnChanged;
            NetworkEventsObserver.NetworkAvailabilityChanged += NetworkEventsObserver_NetworkAvailabilityChanged;
            _clickOnceHelper = new ClickOnceHelper(Globals.PublisherName, Globals.ProductName);
            // Seeds the VPN baseline, so the first network event counts as a VPN change only if
            // the state differs from the one at construction.
            _vpnConnected = NetworkUtility.IsVPNConnected();
        }

        /// <summary>
        /// Stores the tokens and expiry times from a login response into DorriVoConstant. The token
        /// fields are assigned before the dates are parsed. If an expiry string is missing or
        /// malformed, the parse throws and the exception is logged, but the new tokens stay in
        /// place while the expiries keep their old values.
        /// </summary>
        public static void FetchLoginDetails(string serverResponseContent)
        {
            try
            {
                var responseDetails = JsonConvert.DeserializeObject<LoginResponseNodeModel>(serverResponseContent);
                // Only the presence of the token is logged, as true or false, not its value.
                Logger.Instance.Info(_entityIdentification, $"jwt received : {!string.IsNullOrEmpty(responseDetails.jwt)}",
                    methodName: nameof(FetchLoginDetails));
                DorriVoConstant.Accesstoken = responseDetails.jwt ?? string.Empty;
                DorriVoConstant.Refreshtoken = responseDetails.refToken ?? string.Empty;
                // RoundtripKind keeps the kind written in the string, so a value ending in "Z" is
                // parsed as UTC. That matches the comparisons against DateTime.UtcNow in
                // ValidateRefreshTokenAsync and ValidateToken.
                DorriVoConstant.AccesstokenExpiry = DateTime.Parse(responseDetails.jwt_expires_on, null, DateTimeStyles.RoundtripKind);
                DorriVoConstant.RefreshtokenExpiry = DateTime.Parse(responseDetails.refToken_expires_on, null, DateTimeStyles.RoundtripKind);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(FetchLoginDetails), ex,
                    methodName: nameof(FetchLoginDetails));
            }
        }

        /// <summary>
        /// Repeats the 36-symbol alphabet once per wanted character and picks one random symbol
        /// from each copy. For length 3 that gives three independent picks, such as "Q7B". A length
        /// of 0 gives an empty string, and a negative length makes Enumerable.Repeat throw.
        /// </summary>
        public static string RandomString(int length)
        {
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
                .Select(s => s[_random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// Refreshes only when an access-token expiry is recorded and has passed. For example, with
        /// expiry 10:00 UTC, a call at 10:01 refreshes, while a call at 09:59 returns at once.
        /// Without a refresh, the result is true only when the network is up and an expiry is
        /// recorded.
        /// </summary>
        public static async Task<bool> ValidateRefreshTokenAsync(string source, bool initialize = false)
        {
            if (DorriVoConstant.AccesstokenExpiry != null && DorriVoConstant.AccesstokenExpiry <= DateTime.UtcNow)
            {
                Logger.Instance.Info(_entityIdentification,
                $"About to refresh token as current one expired!! source {source}", isLogInRelease: true, methodName: nameof(ValidateRefreshTokenAsync));
                // The initialize flag travels down to ValidateRefreshTokenApiResponse. There, true
                // suppresses the background profile save and socket reconnection after a
                // successful refresh.
                return await RefreshToken(initialize);
            }

            return _networkState && DorriVoConstant.AccesstokenExpiry != null;
        }

        /// <summary>
        /// Returns true when this call refreshed the token or found it already refreshed, and false
        /// otherwise. A false result while online also starts the redirect to login in the finally
        /// block.
        /// </summary>
        private static async Task<bool> RefreshToken(bool initialize)
        {
            bool result = false;
            try
            {
                // Captured before waiting on the lock. A caller that queued behind another refresh
                // therefore holds the old token, and ValidateToken sees that the token has
                // changed.
                _oldToken = DorriVoConstant.Accesstoken;

                await _semaphoreRefresh.WaitAsync();

                Logger.Instance.Info(_entityIdentification, "Lock Acquired!!", isLogInRelease: true, methodName: nameof(RefreshToken));

                // Offline failures return false. Because _networkState is false, the finally block
                // does not log the user out for them.
                if (!_networkState)
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification, "No Internet Hence Returned", nameof(RefreshToken));
                    return false;
                }

                // Three retries follow the first attempt, so RefreshTokenRequest runs at most four
                // times.
                int repeatCount = 3;

                // Every exception is retried, including the one ValidateRefreshTokenApiResponse
                // throws for a non-200 response. The delays come from GetDelayTime.
                var retryPolicy = Policy.Handle<Exception>()
                    .WaitAndRetryAsync(
                        retryCount: repeatCount,
                        sleepDurationProvider: retryAttempt => GetDelayTime(retryAttempt),
                        onRetry: (exception, timeSpan, retryCount, context) =>
                        {
                            ManageRetryException(exception, timeSpan, retryCount, context);
                        });

                // Pessimistic timeout abandons an attempt after 45 seconds even if the request
                // ignores cancellation, and throws TimeoutRejectedException.
                AsyncTimeoutPolicy timeoutPolicy = Policy.TimeoutAsync(TimeSpan.FromSeconds(45), TimeoutStrategy.Pessimistic);
                // The retry policy is the outer one, so the 45-second limit applies to each
                // attempt separately. A timed-out attempt is then retried like any other failure.
                AsyncPolicyWrap wrap = Policy.WrapAsync(retryPolicy, timeoutPolicy);
                // A ValidateToken result inside RefreshTokenRequest ends the policy run without an
                // exception, so a true or false from it is not retried.
                result = await wrap.ExecuteAsync(async () =>
                {
                    return await RefreshTokenRequest(initialize);
                });
            }
            catch (Exception ex)
            {
                // Reached when the last retry also fails. The result stays false, which leads to
                // the login redirect below when the network is up.
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_RefreshToken, GAConstants.GA_RefreshToken, ex, methodName: nameof(RefreshToken));
            }
            finally
            {
                // Runs on every path, including the offline early return. It logs the user out
                // only for failures that happened while online.
                if (!result && _networkState)
                {
                    RedirectToLogin("");
                }

                // Released on every path, so a failed or offline refresh does not block the
                // callers queued behind it.
                _semaphoreRefresh.Release();
                Logger.Instance.Info(_entityIdentification, "Lock Released!!", isLogInRelease: true, methodName: nameof(RefreshToken));
            }

            return result;
        }

        /// <summary>
        /// Exponential backoff with jitter: 2 to the power of the attempt number, in seconds, plus
        /// 0 to 999 ms. Attempts 1, 2 and 3 wait about 2, 4 and 8 seconds, so the retries add
        /// roughly 14 to 17 seconds in total.
        /// </summary>
        private static TimeSpan GetDelayTime(int retryAttempt)
        {
            Logger.Instance.LogWarningMessage(_entityIdentification, $"Request failed and Retry attempt {retryAttempt}", methodName: nameof(GetDelayTime));
            return TimeSpan.FromSeconds(Math.Pow(2, retryAttempt))
                                    + TimeSpan.FromMilliseconds(_jitterer.Next(0, 1000));
        }

        /// <summary>
        /// Polly's Context acts as a dictionary. The refresh runs without a context entry, so the
        /// fixed default labels are logged. Any exception raised while logging is swallowed so that
        /// it cannot stop the retry.
        /// </summary>
        private static void ManageRetryException(Exception exception, TimeSpan timeSpan, int retryCount, Context context)
        {
            try
            {
                var msg = (context != null && context.Any()) ? context.First().Key : $"RefreshTokenRequest Method";
                var description = (context != null && context.Any()) ? context.First().Value : $"RefreshTokenRequest Description";
                string exceptionDetails = $"Retry n°{retryCount} of {msg} ({description}) : {exception.Message} {timeSpan}";
                Logger.Instance.LogWarningMessage(_entityIdentification, exceptionDetails, methodName: nameof(ManageRetryException));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Asks ValidateToken first. Only a null answer leads to an HTTP call, which posts both
        /// tokens to the refresh endpoint.
        /// </summary>
        private static async Task<bool> RefreshTokenRequest(bool initialize)
        {
            Logger.Instance.Info(_entityIdentification, "Started", isLogInRelease: true, methodName: nameof(RefreshTokenRequest));

            // Checked again on every retry, so a token replaced by another path between attempts
            // also ends the loop early.
            bool? validateToken = ValidateToken();
            if (validateToken != null)
            {
                return validateToken.GetValueOrDefault();
            }

            // The server receives the expiring access token together with the refresh token in a
            // JSON body built from the login response model.
            var inputData = new LoginResponseNodeModel
            {
                jwt = DorriVoConstant.Accesstoken,
                refToken = DorriVoConstant.Refreshtoken
            };

            var data = new StringContent(JsonConvert.SerializeObject(inputData), Encoding.UTF8, "application/json");
            string uri = Constants.BaseEndPoint + Constants.LoginRefreshEndPoint;

            if (AppConfigSettings.Logging)
            {
                Logger.Instance.Info(_entityIdentification, "URI : " + uri, methodName: nameof(RefreshTokenRequest));
            }

            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(uri),
                Content = data
            };

            // The single-argument constructor puts the raw access token into the Authorization
            // header as its scheme, with no separate parameter.
            request.Headers.Authorization = new AuthenticationHeaderValue(DorriVoConstant.Accesstoken);
            // Sent as a refresh, so the client does not start another refresh for the expired token
            // while this one holds the lock.
            bool isSuccess = await ValidateRefreshTokenApiResponse(await _restClient.SendAsync(request, uri, refresh: true), uri, initialize);

            Logger.Instance.Info(_entityIdentification, "Ended", isLogInRelease: true, methodName: nameof(RefreshTokenRequest));
            return isSuccess;
        }

        /// <summary>
        /// Three-way answer: true when the token already differs from the one captured by
        /// RefreshToken, false when a forced logout is pending or the refresh token has expired,
        /// and null to go ahead with the request. The changed-token test comes first, so a token
        /// refreshed by another caller wins even after a logout flag is set.
        /// </summary>
        private static bool? ValidateToken()
        {
            if (_oldToken != DorriVoConstant.Accesstoken)
            {
                Logger.Instance.Info(_entityIdentification, "RefreshToken Already Refreshed", isLogInRelease: true, methodName: nameof(ValidateToken));
                return true;
            }
            else if (BaseGlobalVariables.Instance?.ForceLogOut == true)
            {
                Logger.Instance.Info(_entityIdentification, "RefreshToken ForceLogout", isLogInRelease: true, methodName: nameof(ValidateToken));
                return false;
            }
            else if (DorriVoConstant.RefreshtokenExpiry != null && DorriVoConstant.RefreshtokenExpiry <= DateTime.UtcNow)
            {
                Logger.Instance.Info(_entityIdentification, "Refreshtoken Expired hence ForceLogOut Started", isLogInRelease: true, methodName: nameof(ValidateToken));
                return false;
            }
            // default for bool? is null, which tells RefreshTokenRequest to send the request.
            return default;
        }

        /// <summary>
        /// Only a 200 status counts as success. Any other status, including other 2xx codes, and a
        /// null response fall through to the exception, which makes the retry policy try again.
        /// </summary>
        private static async Task<bool> ValidateRefreshTokenApiResponse(HttpResponseMessage response, string uri, bool initialize)
        {
            if (response?.IsSuccessStatusCode == true)
            {
                if (response?.StatusCode == HttpStatusCode.OK)
                {
                    // Body fields that are null become empty strings in UpdateTokenInfo, and a
                    // null body leaves the stored tokens unchanged.
                    UpdateTokenInfo(JsonConvert.DeserializeObject<LoginResponseNodeModel>(await response.Content.ReadAsStringAsync()));
                    if (!initialize)
                    {
                        // Started without awaiting, so RefreshToken can release its lock while the
                        // profile file and socket are still being updated.
                        Task.Run(async () =>
                        {
                            await RefreshLocalFileAndSocketConnection();
                        });
                    }

                    Logger.Instance.Info(_entityIdentification, "succeeded", isLogInRelease: true, methodName:nameof(ValidateRefreshTokenApiResponse));
                    return true;
                }
            }

            // Prefers the server's error body. A null response, for example when the rest client
            // got no reply, falls back to the generic resource message.
            string failureReason = response != null ? await response?.Content?.ReadAsStringAsync() : Resources.GeneralErrorMsg;
            Logger.Instance.Error(_entityIdentification, failureReason ?? "no internet", uri, GAConstants.GA_RefreshToken, GAConstants.GA_RefreshToken, GAConstants.GA_RefreshToken, methodName:nameof(ValidateRefreshTokenApiResponse));
            // Throwing instead of returning false is what makes the surrounding Polly policy
            // retry.
            throw new Exception(failureReason);
        }

        /// <summary>
        /// The profile is saved first, so the file holds the new tokens before the socket
        /// reconnects using DorriVoConstant.Accesstoken.
        /// </summary>
        private static async Task RefreshLocalFileAndSocketConnection()
        {
            await SaveProfileToLocalFile();
            await ConnectWebSocket();
        }

        /// <summary>
        /// Copies the refreshed tokens into DorriVoConstant. Both expiries are parsed only when the
        /// access-token expiry string is present. If it is absent, the tokens change but the old
        /// expiry times remain.
        /// </summary>
        private static void UpdateTokenInfo(LoginResponseNodeModel responseDetails)
        {
            if (responseDetails == null)
            {
                return;
            }

            DorriVoConstant.Accesstoken = responseDetails.jwt ?? string.Empty;
            DorriVoConstant.Refreshtoken = responseDetails.refToken ?? string.Empty;
            if (!string.IsNullOrEmpty(responseDetails.jwt_expires_on))
            {
                DorriVoConstant.AccesstokenExpiry = DateTime.Parse(responseDetails.jwt_expires_on, null, DateTimeStyles.RoundtripKind);
                DorriVoConstant.RefreshtokenExpiry = DateTime.Parse(responseDetails.refToken_expires_on, null, DateTimeStyles.RoundtripKind);
            }
        }
        /// <summary>
        /// Bring app top most, Set giving as top most on deeplinking case
        /// </summary>
        /// <param name="state"></param>
        /// <param name="window"></param>
        /// <param name="isDeeplinking"></param>
        public static void BringAppToForeGround(bool state = true, Window window = null, bool isDeeplinking = false)
        {
            try
            {
                window = window ?? Application.Current?.MainWindow;

                // FromVisual returns null for a window that has no HwndSource, which is the case
                // before it is first shown or after it closes. Calling Show or Activate on such a
                // window is skipped this way.
                if (window == null || PresentationSource.FromVisual(window) == null)
                {
                    return;
                }

                // Show is needed for windows that were hidden rather than minimized, because the
                // minimize restore below does not make a hidden window visible.
                if (!window.IsVisible)
                {
                    window.Show();
                }

                SetWindowState(state, window);
                SetWindowFocus(window, isDeeplinking);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Feedback, GAConstants.GA_SubmitFeedback, ex, methodName: nameof(BringAppToForeGround));
            }
        }

        /// <summary>
        /// Restores a minimized window to the state it had before minimizing. The conference window
        /// and the main window each use their own saved state. Any other window stays minimized.
        /// </summary>
        private static void SetWindowState(bool state, Window window)
        {
            if (state && window.WindowState == WindowState.Minimized && window == BaseGlobalVariables.Instance.ConferenceWindow)
            {
                window.WindowState = StateBeforeMinimized;
            }

            if (state && window.WindowState == WindowState.Minimized && window == Application.Current.MainWindow)
            {
                window.WindowState = StateBeforeMinimizedMainWindow;
            }
        }

        /// <summary>
        /// Activates and focuses only a window that is not focused and not minimized.
        /// </summary>
        public static void SetWindowFocus(Window window, bool isDeeplinking = false)
        {
            if (!window.IsFocused && window.WindowState != WindowState.Minimized)
            {
                window.Activate();
                window.Focus();
            }

            // For deep links, the wrapper sends a key press followed by its release, using the
            // same key codes and the key-up flag added on the second call.
            if (isDeeplinking)
            {
                WindowsPreviewHelper.Keybd_eventWrapper(VkLeftMenu, (byte)'E', KeyEventExtendedKey, 0);
                WindowsPreviewHelper.Keybd_eventWrapper(VkLeftMenu, (byte)'E', KeyEventExtendedKey | KeyEventKeyUp, 0);
            }

        }

        /// <summary>
        /// Looks up the contact whose UserId matches and returns its name. It returns an empty
        /// string when the list is null, has no match, or the lookup throws.
        /// </summary>
        public string GetOttUserName(string id)
        {
            try
            {
                if (BaseGlobalVariables.Instance.AllPhoneContactList?.Any(x => x.UserId == id) == true)
                {
                    return BaseGlobalVariables.Instance.AllPhoneContactList.FirstOrDefault(x => x.UserId == id).Name;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, "DownloadICS", ex, methodName: nameof(GetOttUserName));
            }

            return string.Empty;
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. The lambda is asynchronous, so Invoke does not
        /// wait for the steps after the first await, and the caller continues while reset, dialog
        /// and redirect are still pending. Without a WPF application nothing happens.
        /// </summary>
        public static void RedirectToLogin(string message = "")
        {
            Application.Current?.Dispatcher.Invoke(async () =>
            {
                try
                {
                    // Both flags are read before the reset runs, and these captured values decide
                    // the path taken in RedirectToLoginCheck.
                    var sso = BaseGlobalVariables.Instance?.SSOLogin ?? false;
                    var fresh = BaseGlobalVariables.Instance?.FreshLogin ?? false;
                    await ResetAllValues();
                    // Set after the reset, so later refresh attempts see a pending forced logout
                    // in ValidateToken and return false, and ParseResult stops showing error
                    // dialogs.
                    BaseGlobalVariables.Instance.ForceLogOut = true;
                    if (BaseGlobalVariables.Instance?.CallIsOn == true)
                    {
                        // An ongoing call is told to leave through the messenger before the
                        // session-expired dialog appears.
                        Messenger.Default.Send(new NotificationMessageForConference("LeaveMeeting"));
                    }
                    // The change-password flow skips the dialog. Elsewhere, an empty message is
                    // replaced by the session-timeout text.
                    if (!BaseGlobalVariables.Instance.ChangePasswordFlow)
                    {
                        message = !string.IsNullOrEmpty(message) ? message : Resources.SessionTimeout;
                        await _dialogService.ShowOkDialog(message, Resources.GeneralErrorMessage);
                    }
                    RedirectToLoginCheck(sso, fresh);
                }
                catch (Exception ex)
                {
                    // Any failure during the redirect shuts the application down instead of
                    // leaving a half-reset session.
                    Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(RedirectToLogin));
                    Application.Current?.Shutdown();
                }
            });
        }

        /// <summary>
        /// A user who logged in fresh through SSO gets a full relaunch. Everyone else sees the main
        /// window restored, resized and centred, and a PreLoginModel message that returns the UI to
        /// login.
        /// </summary>
        private static void RedirectToLoginCheck(bool ssoLogin, bool freshLogin)
        {
            if (freshLogin && ssoLogin)
            {
                ReLaunchAppAfterUpgrade();
                return;
            }
            Application.Current.MainWindow.WindowState = WindowState.Normal;
            CenterAlignMainWindow();
            Messenger.Default.Send(new PreLoginModel());
        }

        /// <summary>
        /// Returns false when the app config has not been loaded yet or the lookup throws.
        /// </summary>
        public static bool IsTaltalixCloudEnabled()
        {
            try
            {
                return BaseGlobalVariables.Instance.AppConfig?.isfileAttachmentEnabled ?? false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(IsTaltalixCloudEnabled));
                return false;
            }
        }

        public static string GenerateRandomNo(int length = 5)
        {
            Random rdm = new Random();
            return (new string(Enumerable.Repeat("ABCDEFGHJKLMNPQRSTUVWXYZ", 2)
                .Select(s => s[rdm.Next(s.Length)]).ToArray())) + (new string(Enumerable.Repeat("123456789", 1).Select(s => s[rdm.Next(s.Length)]).ToArray())) + (new string(Enumerable.Repeat("abcdefghijkmnpqrstuvwxyz", 2)
                .Select(s => s[rdm.Next(s.Length)]).ToArray()));
        }

        /// <summary>
        /// The first caller sets the ForceLogOut flag, reads the server message and starts the
        /// redirect. Callers waiting on the semaphore then find the flag set and return, and the
        /// finally block still releases the lock for them.
        /// </summary>
        public static async Task ForceLogOut(HttpResponseMessage response)
        {
            try
            {
                await _semaphoreForceLogout.WaitAsync();
                Logger.Instance.Info(_entityIdentification, "Server returned 403 hence ForceLogOut Started", isLogInRelease: true, methodName: nameof(ForceLogOut));
                if (BaseGlobalVariables.Instance.ForceLogOut)
                {
                    return;
                }
                BaseGlobalVariables.Instance.ForceLogOut = true;
                // The error body of the 403 response supplies the message shown in the logout
                // dialog. CommonUtility.GetErrorMessage extracts it.
                string responseString = await response.Content.ReadAsStringAsync();
                string errorMessage = CommonUtility.GetErrorMessage(responseString);
                Logger.Instance.LogError(_entityIdentification, responseString, methodName: nameof(ForceLogOut));
                RedirectToLogin(errorMessage);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(ForceLogOut), ex, methodName: nameof(ForceLogOut));
            }
            finally
            {
                _semaphoreForceLogout.Release();
            }

            Logger.Instance.Info(_entityIdentification, "ForceLogOut Ended", methodName: nameof(ForceLogOut));
        }

        /// <summary>
        /// Read User Profile From File
        /// </summary>
        /// <returns></returns>
        public DorriVoProfile ReadProfile(bool reLanuch = false)
        {
            return ReadUserProfile(reLanuch);
        }

        /// <summary>
        /// Tokens, endpoints and environment are loaded first. Settings, UI culture and the culture
        /// applied to resources follow, and UpdateCultureInfo writes the chosen culture back into
        /// the profile. Device details are gathered even when no profile file exists. An exception
        /// is logged and the profile read so far is still returned.
        /// </summary>
        public static DorriVoProfile ReadUserProfile(bool reLanuch = false)
        {
            DorriVoProfile responseDetails = null;
            try
            {
                Logger.Instance.Info(_entityIdentification, "Profile Read Started", isLogInRelease: true, methodName: nameof(ReadUserProfile));
                responseDetails = ReadProfileData();
                if (responseDetails != null)
                {
                    UpdateUserProfileInfo(responseDetails);

                    UpdateGloableVariables(responseDetails);

                    UpdateCultureInfo(responseDetails);

                    SetUICulture();
                }

                InitializeDeviceDetails();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(ReadProfile), ex, methodName: nameof(ReadUserProfile));
            }

            return responseDetails;
        }

        /// <summary>
        /// Lists the local application data folder newest first. The "Pro" default environment uses
        /// a fixed file name, matching the name SaveProfileToLocalFile builds for an environment
        /// prefix of "Pro". Other environments pick the most recently written file whose name
        /// contains "Profile13" and not "SCI". For example, with "QaProfile13" newer than
        /// "DevProfile13", the Qa file is read.
        /// </summary>
        private static DorriVoProfile ReadProfileData()
        {
            DorriVoProfile userProfile = null;
            try
            {
                DirectoryInfo hdDirectoryInWhichToSearch = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
                var allFiles = hdDirectoryInWhichToSearch.GetFiles().OrderByDescending(f => f.LastWriteTime).ToList();
                var fileName = BaseAppConfigSettings.DefaultEnv == "Pro" ? "ProProfile13" : allFiles?.FirstOrDefault(x => x.Name.Contains("Profile13") && !x.Name.Contains("SCI"))?.Name;
                if (!string.IsNullOrEmpty(fileName))
                {
                    userProfile = StorageService.ReadFileAsync<DorriVoProfile>(fileName);
                }
                Logger.Instance.Info(_entityIdentification, $"file name: {fileName}", isLogInRelease: true, methodName: nameof(ReadProfileData));
            }
            catch (Exception ex)
            {
                // A missing or unreadable file is logged at info level and gives a null profile,
                // which ReadUserProfile treats as a first launch.
                Logger.Instance.Info(_entityIdentification, "Profile File Read Failed" + ex.ToString(), methodName: nameof(ReadProfileData));
            }

            return userProfile;
        }

        /// <summary>
        /// An English OS culture of any region is first replaced with the app's default English
        /// code. The chosen culture then overwrites the profile's UiCulture, so the next save
        /// stores it.
        /// </summary>
        private static void UpdateCultureInfo(DorriVoProfile profile)
        {
            CultureInfo cultureInfo = CultureInfo.CurrentCulture;
            if (cultureInfo.Name.Contains("en-"))
            {
                cultureInfo = new CultureInfo(Constants.DefaultEnglishLangCode);
            }
            UpdateUiCulture(cultureInfo, profile);
            profile.UiCulture = BaseGlobalVariables.Instance.UiCulture;
        }

        /// <summary>
        /// An OS culture wins only when it appears exactly in the comma-separated supported list
        /// and its name has no "en-". For example, a listed "de-DE" is used over the saved choice.
        /// Otherwise the culture saved in the profile is used, and failing that the default English
        /// code.
        /// </summary>
        private static void UpdateUiCulture(CultureInfo cultureInfo, DorriVoProfile profile)
        {
            // Entries are compared with Equals after a plain Split, so a list written with spaces
            // after the commas does not match the entries that follow a space.
            if (BaseGlobalVariables.Instance.SupportedLanguages.Split(',').Any(x => x.Equals(cultureInfo.Name))
                && !cultureInfo.Name.Contains("en-"))
            {
                BaseGlobalVariables.Instance.UiCulture = cultureInfo.Name;
            }
            else if (!string.IsNullOrEmpty(profile.UiCulture))
            {
                BaseGlobalVariables.Instance.UiCulture = profile.UiCulture ?? Constants.DefaultEnglishLangCode;
            }
            else
            {
                BaseGlobalVariables.Instance.UiCulture = Constants.DefaultEnglishLangCode;
            }
        }
        /// <summary>
        /// Copies saved preferences into the globals. A saved volume of 0 is treated as unset and
        /// keeps the current global volume. A null noise-suppression value becomes true.
        /// MaxTilesPerPage is recomputed after the settings it may depend on have been copied.
        /// </summary>
        private static void UpdateGloableVariables(DorriVoProfile profile)
        {
            BaseGlobalVariables.Instance.AgoraSpeakerVolume = profile.AgoraSpeakerVolume == 0 ? BaseGlobalVariables.Instance.AgoraSpeakerVolume : profile.AgoraSpeakerVolume;
            BaseGlobalVariables.Instance.AgoraMicroPhoneVolume = profile.AgoraMicroPhoneVolume == 0 ? BaseGlobalVariables.Instance.AgoraMicroPhoneVolume : profile.AgoraMicroPhoneVolume;
            BaseGlobalVariables.Instance.MaximiseCallScreen = profile.IsFullScreen;
            BaseGlobalVariables.Instance.IsBadConnectionFeatureEnabled = profile.IsBadConnectionFeatureEnabled;
            BaseGlobalVariables.Instance.IsShowConnectedTime = profile.IsShowConnectedTime;
            BaseGlobalVariables.Instance.IsTurnOffVideoEnabled = profile.IsTurnOffVideoEnabled;
            BaseGlobalVariables.Instance.IsMuteMicrophoneEnabled = profile.IsMuteMicrophoneEnabled;
            BaseGlobalVariables.Instance.IsAddAppStartUp = profile.IsAddAppStartUp;
            BaseGlobalVariables.Instance.IsActiveSpeakerMode = profile.IsActiveSpeakerMode;
            BaseGlobalVariables.Instance.IsAudioProcessingDisabled = profile.IsAudioProcessingDisabled;
            DorriVoConstant.Email = profile.Email;
            BaseGlobalVariables.Instance.IsRememberMe = profile.IsRememberMe;
            BaseGlobalVariables.Instance.SSOLogin = profile.SSOLogin;
            BaseGlobalVariables.Instance.NORVITROLogin = profile.NORVITROLogin;
            BaseGlobalVariables.Instance.OTTLogin = profile.OTTLogin;
            BaseGlobalVariables.Instance.GuestName = profile.GuestName;
            BaseGlobalVariables.Instance.MaxTilesPerPage = BaseGlobalVariables.Instance.GetMaxTilesPerPage();
            DorriVoConstant.Vesrion = profile.Vesrion;
            DorriVoConstant.Vesrion = profile.Vesrion;
            BaseGlobalVariables.Instance.IsExclusiveAudioCaptureEnabled = profile.IsExclusiveAudioCaptureEnabled;
            BaseGlobalVariables.Instance.IsHideNonVideoParticipantsSelected = profile.IsHideNonVideoParticipantsSelected;
            BaseGlobalVariables.Instance.SelectedVBType = profile.SelectedVBType;
            BaseGlobalVariables.Instance.SelectedVBProperties = profile.SelectedVBProperties;
            BaseGlobalVariables.Instance.TourSkip = profile.TourSkip;
            BaseGlobalVariables.Instance.DorriVoTune = profile.DorriVoTune;
            BaseGlobalVariables.Instance.WhatupBannerShowCount = profile.WhatupBannerShowCount;
            BaseGlobalVariables.Instance.NoOfMeetingsAfterPopupDisplayed = profile.NoOfMeetingsAfterPopupDisplayed;
            BaseGlobalVariables.Instance.ListOfDisplayedPopupsFrequency = profile.ListOfDisplayedPopupsFrequency;
            BaseGlobalVariables.Instance.ListOfPopupsDisplayed = profile.ListOfPopupsDisplayed;
            BaseGlobalVariables.Instance.IsNoiseReductionChecked = profile.IsNoiseSuppressionSelected ?? true;
            BaseGlobalVariables.Instance.SelectedMicrophoneId = profile.SelectedMicrophoneId;
            BaseGlobalVariables.Instance.SelectedSpeakerId = profile.SelectedSpeakerId;
            BaseGlobalVariables.Instance.IsCoHostPopupDisplayed = profile.IsCoHostPopupDisplayed;
        }

        /// <summary>
        /// Returns early for files without a signed-in user, such as those written at sign-out, and
        /// leaves tokens and endpoints untouched. Endpoints saved as null fall back to the app
        /// settings. The environment is replaced only by a non-empty value.
        /// </summary>
        private static void UpdateUserProfileInfo(DorriVoProfile profile)
        {
            if (profile.Profile == null) return;

            DorriVoConstant.Refreshtoken = profile.Refreshtoken;
            DorriVoConstant.Accesstoken = profile.Accesstoken;
            DorriVoConstant.RefreshtokenExpiry = profile.RefreshtokenExpiry;
            DorriVoConstant.AccesstokenExpiry = profile.AccesstokenExpiry;

            BaseGlobalVariables.Instance.UserProfile = profile.Profile;
            BaseGlobalVariables.Instance.IsApex = profile.IsApex;
            DorriVoConstant.Uid = BaseGlobalVariables.Instance.UserProfile._id;

            Constants.BaseEndPoint = profile.BaseEndPoint ?? AppConfigSettings.ApiAddress;
            Constants.WSEndPoint = profile.WSEndPoint ?? AppConfigSettings.WsSocketAddress;

            if (!string.IsNullOrEmpty(profile.Environment))
            {
                BaseGlobalVariables.Instance.CurrentEnvironment = profile.Environment;
            }

            // Tells listeners that the profile changed and that the profile picture should be
            // reloaded.
            Messenger.Default.Send(new ProfileUpdate { PicRefreshRequired = true });
        }
        /// <summary>
        /// Builds the device fields sent to the server: the OS string with its bitness appended,
        /// the hardware UUID and its SHA-256 hash, the model name and the first IPv4 address.
        /// </summary>
        public static void InitializeDeviceDetails()
        {
            BaseGlobalVariables.Instance.OSVersion = Environment.OSVersion.VersionString.ToString() + " - " + Convert.ToString(Is64BitOS ? "64Bit" : "32Bit");
            BaseGlobalVariables.Instance.DeviceUUid = GetDeviceUUid();
            // Sha256Hash replaces a null or empty UUID with a new GUID, so the hash is always a
            // 64-character hex string even when the UUID is missing.
            BaseGlobalVariables.Instance.HashDeviceUid = Sha256Hash(BaseGlobalVariables.Instance.DeviceUUid);
            BaseGlobalVariables.Instance.DeviceType = GetDeviceType();
            BaseGlobalVariables.Instance.IpAddress = GetIpAddress();
            Logger.Instance.Info(_entityIdentification, $"Device Info IpAddress {BaseGlobalVariables.Instance.IpAddress} DeviceId {BaseGlobalVariables.Instance.DeviceUUid}", isLogInRelease: true, methodName: nameof(InitializeDeviceDetails));
        }

        /// <summary>
        /// Reads the Name property of the first Win32_ComputerSystemProduct instance through WMI.
        /// It returns "Windows" when there is no instance, when the property is null (the ToString
        /// call throws and is caught), or when WMI fails.
        /// </summary>
        public static string GetDeviceType()
        {
            var str = "Windows";
            try
            {
                var mbs = new ManagementClass("Win32_ComputerSystemProduct");
                var mbsList = mbs.GetInstances();
                var mboards = mbsList.Cast<ManagementObject>();
                var mboard = mboards.FirstOrDefault();
                if (mboard != null)
                {
                    return mboard.Properties["Name"].Value.ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(ReadProfile), ex, methodName: nameof(GetDeviceType));
            }

            return str;
        }

        /// <summary>
        /// Returns the first IPv4 address of the local host entry. When there is none, the ToString
        /// call on a null address throws and the method returns an empty string.
        /// </summary>
        public static string GetIpAddress()
        {
            var ipAddress = string.Empty;
            try
            {
                string hostName = Dns.GetHostName();
                IPHostEntry ipHostInfo = Dns.GetHostEntry(hostName);
                return ipHostInfo.AddressList.FirstOrDefault(x => x.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToString();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(GetIpAddress), ex, methodName: nameof(GetIpAddress));
            }

            return ipAddress;
        }

        /// <summary>
        /// Formats a meeting id
        /// </summary>
        /// <param name="inputMeetingId"></param>
        /// <returns>DorriVoID of form "000 000 0000"</returns>
        public static string NewGetFormattedMeetingId(string inputMeetingId)
        {
            try
            {
                if (string.IsNullOrEmpty(inputMeetingId))
                {
                    return inputMeetingId;
                }

                inputMeetingId = GetInputMeetingId(inputMeetingId);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(NewGetFormattedMeetingId));
            }

            return inputMeetingId;
        }

        /// <summary>
        /// Formats by length only. "1234" becomes "123 4" and "123 4567" becomes "123 456 7", while
        /// "1234567890" without spaces becomes "123 456 7890". Input ending in a space and every
        /// other length come back unchanged, such as the finished "123 456 7890" with its 12
        /// characters.
        /// </summary>
        private static string GetInputMeetingId(string inputMeetingId)
        {
            if (inputMeetingId.EndsWith(" "))
            {
                return inputMeetingId;
            }

            switch (inputMeetingId.Length)
            {
                case 4:
                    if (!inputMeetingId.EndsWith(" "))
                    {
                        inputMeetingId = $"{inputMeetingId.Substring(0, 3)} {inputMeetingId.Substring(3, 1)}";
                    }
                    break;

                case 8:
                    if (!inputMeetingId.EndsWith(" "))
                    {
                        inputMeetingId = $"{inputMeetingId.Substring(0, 7)} {inputMeetingId.Substring(7, 1)}";
                    }
                    break;

                case 10:
                    if (!inputMeetingId.Contains(" "))
                    {
                        inputMeetingId = $"{inputMeetingId.Substring(0, 3)} {inputMeetingId.Substring(3, 3)} {inputMeetingId.Substring(6, 4)}";
                    }
                    break;
            }

            return inputMeetingId;
        }

        /// <summary>
        /// IsWow64Process exists only from OS version 5.1 onward, so older systems return false
        /// without calling it. A true retVal means a 32-bit process running on a 64-bit OS. A
        /// failed API call, or any exception, gives false.
        /// </summary>
        public static bool Is64Bit()
        {
            try
            {
                if ((Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1) || Environment.OSVersion.Version.Major >= 6)
                {
                    using (var process = Process.GetCurrentProcess())
                    {
                        if (!WindowsPreviewHelper.IsWow64ProcessWrapper(process.Handle, out bool retVal)) return false;
                        return retVal;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), methodName: nameof(Is64Bit));
            }

            return false;
        }

        /// <summary>
        /// Fills the device UUID lazily before building the login model. A missing UUID or user id
        /// becomes an empty string, and the device type is the fixed code "D".
        /// </summary>
        public static TaltalixCloudLoginModel DeviceInfo()
        {
            if (BaseGlobalVariables.Instance?.DeviceUUid == null)
            {
                BaseGlobalVariables.Instance.DeviceUUid = GetDeviceUUid();
            }
            var deviceVal = new DeviceInfoModel
            {
                deviceKey = BaseGlobalVariables.Instance?.DeviceUUid ?? string.Empty,
            };
            var loginModel = new TaltalixCloudLoginModel
            {
                deviceType = "D",
                userId = BaseGlobalVariables.Instance?.JcId ?? string.Empty,
                deviceInfo = deviceVal,
            };
            return loginModel;
        }

        /// <summary>
        /// Returns the hardware UUID from WMI. When WMI fails or has no instance, it returns a new
        /// random GUID, so each such call gives a different value.
        /// </summary>
        public static string GetDeviceUUid()
        {
            string uuid = Guid.NewGuid().ToString();
            try
            {
                var mbs = new ManagementClass("Win32_ComputerSystemProduct");
                var mbsList = mbs.GetInstances();
                var mboards = mbsList.Cast<ManagementObject>();
                var mboard = mboards.FirstOrDefault();
                if (mboard != null)
                {
                    return mboard.Properties["UUID"].Value.ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(GetDeviceUUid), ex, methodName: nameof(GetDeviceUUid));
            }

            return uuid;
        }

        /// <summary>
        /// Computes an HMAC-SHA256 of the text, keyed with the UTF-8 bytes of decToken, and returns
        /// it as 64 lowercase hex characters. Empty text, an empty key or any failure gives an
        /// empty string.
        /// </summary>
        public static string GetStringSha256Hash(string text, string decToken)
        {
            try
            {
                if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(decToken))
                {
                    return string.Empty;
                }

                HMACSHA256 hashstring = new HMACSHA256(Encoding.UTF8.GetBytes(decToken));
                hashstring.Initialize();
                byte[] message = Encoding.UTF8.GetBytes(text);
                return BitConverter.ToString(hashstring.ComputeHash(message)).Replace("-", String.Empty).ToLowerInvariant();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, Resources.GeneralErrorMsg, "RecentViewProfileMethod", ex, methodName: nameof(GetStringSha256Hash));
                return string.Empty;
            }
        }

        /// <summary>
        /// Skipped without an access token or while offline. On success the returned JSON updates
        /// the PIN and share link. On failure an error dialog is shown.
        /// </summary>
        public async Task GetShareUrlAndPinMethod(string eventCategory, string eventAction)
        {
            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken) || !_networkState)
                {
                    return;
                }

                string responseString = string.Empty;
                ServiceResult<string> serviceResult = await _conferenceService
                    .GetShareRoomDetailsAPI(eventCategory, eventAction);

                if (serviceResult?.HasError == false)
                {
                    responseString = serviceResult.Data;
                    UpdatePinAndLink(responseString);
                }
                else
                {
                    Logger.Instance.LogError(_entityIdentification, responseString, methodName: nameof(GetShareUrlAndPinMethod));
                    var result = JsonConvert.DeserializeObject<ErrorResponseModel>(responseString);
                    await _dialogService.ShowOkDialog(result?.message ?? Resources.GeneralErrorMsg, Resources.GeneralErrorMessage);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_CopiedtoClipboard, ex, methodName: nameof(GetShareUrlAndPinMethod));
            }
        }

        /// <summary>
        /// Blank responses are ignored. The PIN changes only when the response has a non-blank PIN
        /// that differs from the stored one. The URL changes when no link is stored yet or the PIN
        /// changed. For example, stored PIN 1111 and a response with 2222 updates both, while a
        /// response with 1111 keeps an existing link.
        /// </summary>
        private void UpdatePinAndLink(string responseString)
        {
            if (string.IsNullOrWhiteSpace(responseString))
            {
                return;
            }

            JObject jObject = JObject.Parse(responseString);
            bool hasValidPin = IsValidPin(jObject, responseString);

            if (hasValidPin)
            {
                Sharelinkitem.PIN = JObject.Parse(responseString)["pin"].ToString();
            }

            if (string.IsNullOrWhiteSpace(DorriVoConstant.ShareLink) || hasValidPin)
            {
                DorriVoConstant.ShareLink = jObject["url"].ToString();
            }
        }

        /// <summary>
        /// A PIN counts as valid only when it is present, not blank, and different from
        /// Sharelinkitem.PIN. A repeated PIN therefore returns false, even though it is well
        /// formed.
        /// </summary>
        private bool IsValidPin(JObject json, string responseString)
        {
            if (json["pin"] == null)
            {
                return false;
            }

            var pin = JObject.Parse(responseString)["pin"].ToString();
            if (!string.IsNullOrWhiteSpace(pin) && pin != Sharelinkitem.PIN)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the DTO with user name and password trimmed, so stray spaces from input fields
        /// never reach the login request. A null name or password stays null.
        /// </summary>
        public static LoginDto CreateLoginDTOModel(LoginDto loginDto)
        {
            LoginDto loginData = new LoginDto(loginDto.UserName?.Trim(), loginDto.Password?.Trim())
            {
                LoginFlow = loginDto.LoginFlow,
                ForceLogout = loginDto.ForceLogout,
                RefreshRequired = loginDto.RefreshRequired
            };
            return loginData;
        }

        /// <summary>
        /// Publishes an event hit only when the app config enables analytics. With no config
        /// loaded, nothing is sent. The AnalyticsModel goes out through the messenger to whichever
        /// component registered for it, with Eventvalue fixed at 0.
        /// </summary>
        public void TrackGAEvent(string Eventcategory, string Eventaction, string eventlabel = null,
            bool isProfilePic = false, string participantCount="", string screenShareId="", string failureReason = "")
        {
            try
            {
                if (BaseGlobalVariables.Instance.AppConfig?.isGAEventsCaptureEnabled == true)
                {
                    var analyticsModel = new AnalyticsModel
                    {
                        Eventcategory = Eventcategory,
                        Eventaction = Eventaction,
                        HitType = GAConstants.GA_event,
                        Eventlabel = eventlabel,
                        Eventvalue = 0,
                        IsProfilePic = isProfilePic,
                        participantCount = participantCount,
                        ScreenShareId = screenShareId,
                        CallJoinFailureReason = failureReason
                    };
                    Messenger.Default.Send(analyticsModel);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(TrackGAEvent));
            }
        }

        /// <summary>
        /// Sends a timing hit. A missing duration is sent as zero.
        /// </summary>
        public void TrackGATiming(string eventcategory, string Eventaction, TimeSpan? userTime = null)
        {
            try
            {
                if (BaseGlobalVariables.Instance.AppConfig?.isGAEventsCaptureEnabled == true)
                {
                    var analyticsModel = new AnalyticsModel
                    {
                        UserTime = userTime ?? TimeSpan.Zero,
                        TimingVariable = Eventaction,
                        TimingCategory = eventcategory,
                        HitType = GAConstants.GA_timing
                    };
                    Messenger.Default.Send(analyticsModel);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(TrackGATiming));
            }
        }

        /// <summary>
        /// Sends a screen-view hit under the same config switch as the other tracking methods.
        /// </summary>
        public void TrackGAScreenView(string screenName)
        {
            try
            {
                if (BaseGlobalVariables.Instance.AppConfig?.isGAEventsCaptureEnabled == true)
                {
                    var analyticsModel = new AnalyticsModel
                    {
                        ScreenName = screenName,
                        HitType = GAConstants.GA_screenview
                    };
                    Messenger.Default.Send(analyticsModel);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(TrackGAScreenView));
            }
        }

        /// <summary>
        /// Fetches only when online and the caller reports no config, and returns null otherwise.
        /// It also returns null when GetAppConfiguration serves from cache.
        /// </summary>
        public async Task<AppConfig> GetAppConfig(bool noCache = false, bool isAppConfigNull = true, bool latest = false)
        {
            if (CheckingInternet.IsConnectedToInternet() && isAppConfigNull)
            {
                return await GetAppConfiguration(noCache, latest);
            }

            return null;
        }

        /// <summary>
        /// Calls the service when noCache is set or no config is cached. A call with latest set
        /// fetches without storing. Otherwise the global becomes the new data, else the old config,
        /// else an empty AppConfig, so it is non-null afterwards. The return value is this call's
        /// data only, and null when nothing was fetched.
        /// </summary>
        private static async Task<AppConfig> GetAppConfiguration(bool noCache = false, bool latest = false)
        {
            ServiceResult<AppConfig> serviceResult = null;

            try
            {
                if (noCache || BaseGlobalVariables.Instance.AppConfig == null)
                {
                    Logger.Instance.Info(_entityIdentification, "GetAppConfig >>", isLogInRelease: true, methodName: nameof(GetAppConfiguration));
                    serviceResult = await _configService.GetAppConfig(latest);
                    Logger.Instance.Info(_entityIdentification, $"serviceResult != null: {(serviceResult != null)}, " +
                        $"serviceResult.Data != null: {(serviceResult?.Data)}", isLogInRelease: true, methodName: nameof(GetAppConfiguration));

                    if (!latest) BaseGlobalVariables.Instance.AppConfig = serviceResult?.Data ?? BaseGlobalVariables.Instance.AppConfig ?? new AppConfig();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(GetAppConfig), ex, methodName: nameof(GetAppConfiguration));
            }

            return serviceResult?.Data;
        }

        /// <summary>
        /// Shows an error dialog, without awaiting it, when the result asks for one or has an
        /// error. Picture-in-picture mode and a pending forced logout suppress the dialog. The data
        /// comes back only for results without an error, and default(T) otherwise.
        /// </summary>
        public Task<T> ParseResult<T>(ServiceResult<T> result, IDialogService dialogService, bool isInPipMode = false)
        {
            if (!isInPipMode && !BaseGlobalVariables.Instance.ForceLogOut)
            {
                if (result.ShowDialog || result.HasError)
                {
                    dialogService.ShowOkDialog(result.Message, Resources.GeneralErrorMessage);
                }
            }

            if (!result.HasError)
            {
                return Task.FromResult(result.Data);
            }

            return Task.FromResult(default(T));
        }

        /// <summary>
        /// Skips everything when no WPF Application exists, as in tests. A hit type outside the
        /// three cases still sends a model that has only its default values.
        /// </summary>
        public void GoogleAnalytics(HitType hitType, string eventcategory, string eventaction, string data, string uri, string screenName = null,
            TimeSpan? userTime = null)
        {
            try
            {
                if(Application.Current == null)
                {
                    return;
                }
                if (BaseGlobalVariables.Instance?.AppConfig?.isGAEventsCaptureEnabled == true)
                {
                    var analyticsModel = new AnalyticsModel();

                    switch (hitType)
                    {
                        case HitType.Event:
                        {
                            analyticsModel.Eventcategory = eventcategory;
                            analyticsModel.Eventaction = eventaction;
                            analyticsModel.HitType = GAConstants.GA_event;
                            analyticsModel.Eventvalue = 0;
                            analyticsModel.Data = data;
                            analyticsModel.uri = uri;
                            break;
                        }
                        case HitType.Screenview:
                        {
                            analyticsModel.ScreenName = screenName;
                            analyticsModel.HitType = GAConstants.GA_screenview;
                            break;
                        }

                        case HitType.Timing:
                        {
                            analyticsModel.UserTime = userTime;
                            analyticsModel.TimingVariable = eventaction;
                            analyticsModel.TimingCategory = eventcategory;
                            analyticsModel.HitType = GAConstants.GA_timing;
                            break;
                        }
                    }

                    Messenger.Default.Send(analyticsModel);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(GoogleAnalytics));
            }
        }

        /// <summary>
        /// Launch order matters: a fresh app config is fetched first, because the SSO domain check,
        /// certificate pinning and Pubnub selection read it. The server profile is fetched only
        /// with a token and internet. The remaining steps run only at launch, and an exception
        /// stops the sequence where it occurs.
        /// </summary>
        public async Task GetUserProfile(DorriVoProfile profile = null, bool appLaunch = false)
        {
            try
            {
                if (appLaunch)
                {
                    await GetAppConfig(true, true);
                }

                if (!string.IsNullOrEmpty(DorriVoConstant.Accesstoken) && CheckingInternet.IsConnectedToInternet())
                {
                    await ReadAndUpdateUserProfileInfo(profile);
                }

                if (appLaunch)
                {
                    CheckAndEnableWindowShare();

                    EnableSSLPinning();

                    UpdateUninstallParams();

                    await SaveLocalFile(profile);
                    NORVITROFolderCleanup();
                    await ValidateApplicationPath();
                    await ConnectGenericPubnub();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(GetUserProfile), ex, methodName: nameof(GetUserProfile));
            }
        }

        /// <summary>
        /// Replaces the process-wide ServicePointManager callback, so the pin check applies to
        /// every connection that uses ServicePointManager, not only to this app's API. It is set
        /// only when the loaded config enables pinning.
        /// </summary>
        private void EnableSSLPinning()
        {
            if (BaseGlobalVariables.IsAppConfig() && BaseGlobalVariables.Instance.AppConfig.Pinning_Enabled)
            {
                ServicePointManager.ServerCertificateValidationCallback =
                    new RemoteCertificateValidationCallback(PinPublicKey);
            }
        }

        /// <summary>
        /// For MSI installs with start-up enabled, the start-up shortcut is rewritten. An older
        /// running copy may then be killed. An existing start-up shortcut on an MSI install turns
        /// the start-up flag on, so the saved profile reflects it.
        /// </summary>
        private void UpdateUninstallParams()
        {
            if (BaseGlobalVariables.Instance.IsAddAppStartUp && BaseGlobalVariables.Instance.MsiInstalled)
            {
                UpdateAddStartUp(true);
            }

            KillProcessIfOldVersionRunning();
            if (File.Exists(_clickOnceHelper.GetStartupShortcutPath()) && BaseGlobalVariables.Instance.MsiInstalled)
            {
                BaseGlobalVariables.Instance.IsAddAppStartUp = true;
            }
        }

        /// <summary>
        /// Deletes the older Run registry entries, both under the product name and under the
        /// product-version name. Passing false means a missing value does not throw. When no
        /// shortcut path is available, only this cleanup happens. Otherwise the start-up shortcut
        /// is added or removed to match the flag.
        /// </summary>
        public void UpdateAddStartUp(bool isAddAppStartUp)
        {
            try
            {
                //To remvoe old start up version :  SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run
                RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                rk?.DeleteValue(Globals.ProductName, false);
                rk?.DeleteValue($"{Globals.ProductName}-{BaseGlobalVariables.Instance.CurrentAppVersion}", false);
                if (string.IsNullOrEmpty(_clickOnceHelper.GetStartupShortcutPath()))
                {
                    return;
                }
                if (isAddAppStartUp)
                {
                    _clickOnceHelper.AddShortcutToStartup();
                }
                else
                {
                    _clickOnceHelper.RemoveShortcutFromStartup();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(_entityIdentification, "AddStartUpMethod: " + ex.Message, methodName: nameof(UpdateAddStartUp));
            }
        }

        /// <summary>
        /// Sets per-monitor DPI awareness. OS builds from 10.0.15063 use the V2 context, systems
        /// from 6.3 up to that build use the older per-monitor mode, and older systems are left
        /// unchanged.
        /// </summary>
        private void CheckAndEnableWindowShare()
        {
            if (Environment.OSVersion.Version >= new Version(6, 3, 0))
            {
                if (Environment.OSVersion.Version >= new Version(10, 0, 15063))
                {
                    NativeMethods.SetProcessDpiAwarenessContext(NativeMethods.DpiAwarenessContext.Context_Per_Monitor_Aware_V2);
                }
                else
                {
                    NativeMethods.SetProcessDpiAwareness(NativeMethods.ProcessDpiAwareness.Process_Per_Monitor_DPI_Aware);
                }
            }
        }
        /// <summary>
        /// Does nothing unless the server returns a profile with an id. NORVITROLogin is set before
        /// SetAppConfigDetails, because that method reads it to pick the participant limit. The
        /// socket reconnects before the profile is saved.
        /// </summary>
        private async Task ReadAndUpdateUserProfileInfo(DorriVoProfile profile)
        {
            Logger.Instance.Info(_entityIdentification, "get user profile started", isLogInRelease: true, methodName: nameof(ReadAndUpdateUserProfileInfo));
            var result = await SimpleIoc.Default.GetInstance<IProfileService>().GetUserProfileFromNodeAPI(true);
            if (!string.IsNullOrEmpty(result?.Data?._id))
            {
                BaseGlobalVariables.Instance.UserProfile = result.Data;
                BaseGlobalVariables.Instance.OTTLogin = result.Data.isOTT;
                // A user counts as a NORVITRO login exactly when the profile has a tenant id.
                BaseGlobalVariables.Instance.NORVITROLogin = BaseGlobalVariables.Instance.UserProfile?.tenantId != null;
                DorriVoConstant.Uid = BaseGlobalVariables.Instance.UserProfile._id;
                DorriVoConstant.DisplayName = BaseGlobalVariables.Instance.UserProfile.FullName;
                UpdateIsApex();

                var emailOrPhoneNumber = BaseGlobalVariables.Instance.UserProfile?.email ?? BaseGlobalVariables.Instance.UserProfile?.phoneNo ?? string.Empty;
                var domainName = emailOrPhoneNumber.Substring(emailOrPhoneNumber.IndexOf("@") + 1);
                SetAppConfigDetails(domainName);

                BaseGlobalVariables.Instance.RequirementClose = false;
                // A successful profile fetch clears a pending forced logout, so refreshes and
                // dialogs work again after logging back in.
                BaseGlobalVariables.Instance.ForceLogOut = false;
                // Without a hardware UUID, the user id serves as the device id.
                BaseGlobalVariables.Instance.DeviceUUid = string.IsNullOrEmpty(BaseGlobalVariables.Instance.DeviceUUid) ? BaseGlobalVariables.Instance.UserProfile?._id : BaseGlobalVariables.Instance.DeviceUUid;
                BaseGlobalVariables.Instance.HashDeviceUid = Sha256Hash(BaseGlobalVariables.Instance.DeviceUUid);
                BaseGlobalVariables.Instance.HashUserId = Sha256Hash(result.Data?._id);
                BaseGlobalVariables.Instance.IsExclusiveAudioCaptureEnabled = result.Data?.enableExclusiveCatpureFeature ?? false;
                BaseGlobalVariables.Instance.MaxTilesPerPage = BaseGlobalVariables.Instance.GetMaxTilesPerPage();

                await ConnectWebSocket();
                await SaveLocalFile(profile);
                Logger.Instance.Info(_entityIdentification, "get user profile completed", isLogInRelease: true, methodName: nameof(ReadAndUpdateUserProfileInfo));
                Logger.Instance.Info(_entityIdentification, "UserId :" + BaseGlobalVariables.Instance.UserProfile._id, isLogInRelease: true, methodName: nameof(ReadAndUpdateUserProfileInfo));
                Logger.Instance.Info(_entityIdentification, "First name :" + BaseGlobalVariables.Instance.UserProfile.name, isLogInRelease: true, methodName: nameof(ReadAndUpdateUserProfileInfo));
                Logger.Instance.Info(_entityIdentification, "Last name :" + BaseGlobalVariables.Instance.UserProfile.lname, isLogInRelease: true, methodName: nameof(ReadAndUpdateUserProfileInfo));
                BugSplat.CrashReporter.Email = BaseGlobalVariables.Instance.UserEmail;

                // A missing or non-boolean setting makes bool.Parse throw, and GetUserProfile's
                // handler catches it after the steps above have already run.
                if (bool.Parse(ConfigurationManager.AppSettings["AppAnalyticsEnabled"]))
                {
                    AppCenter.SetUserId(BaseGlobalVariables.Instance.UserProfile?._id);
                }
            }
        }

        /// <summary>
        /// True means crash reporting should not be set up. That is the case when no 4.6.2 or later
        /// framework is found, or when the OS version is below 6.2.
        /// </summary>
        private static bool CheckValidOS()
        {
            if (!Get462FromRegistry())
            {
                return true;
            }

            // Unmanifested, Windows 8 and later all report 6.2, so only Windows 7 and older
            // can be told apart.
            if (Environment.OSVersion.Version < new Version(6, 2))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Also runs on every environment change. The BugSplat part runs only when the config
        /// enables it. The unobserved-task logger is attached whenever the OS check passes, even if
        /// BugSplat is off. Failures are logged and do not stop the caller.
        /// </summary>
        public static void InitializeBugSplat()
        {
            try
            {
                if (CheckValidOS())
                {
                    return;
                }

                if (BaseGlobalVariables.Instance?.AppConfig?.BugsPlatEnabled == true)
                {
                    var envName = BaseGlobalVariables.Instance.CurrentEnvironment;
                    // The database name is fixed, and only the environment part of the joined name
                    // below varies.
                    var database = $"DorriVo";
                    // The crash reporter receives the database name joined to the environment name
                    // with an underscore, for example "DorriVo_" followed by the current
                    // environment.
                    var email = $"{database}_{envName}";
                    var appVersion = BaseGlobalVariables.Instance.CurrentAppVersion;

                    // Initialized before the handlers below are attached, because they report
                    // through the crash reporter.
                    CrashReporter.Init(email, database, appVersion);

                    // Hooks every unhandled-exception source: the AppDomain, unobserved tasks, the
                    // WPF dispatcher and WinForms threads.
                    AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CrashReporter.AppDomainUnhandledExceptionHandler);
                    System.Threading.Tasks.TaskScheduler.UnobservedTaskException += new EventHandler<UnobservedTaskExceptionEventArgs>(CrashReporter.TaskSchedulerUnobservedTaskExceptionHandler);

                    //WPF
                    System.Windows.Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(CrashReporter.DispatcherUnhandledExceptionHandler);

                    //WinForm
                    System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(CrashReporter.ApplicationThreadException);

                    //event for capturing bugsplat upload
                    CrashReporter.exceptionHandled += OnBugSplatEvent;

                    // optional settings
                    CrashReporter.QuietMode = true;
                    // Quiet mode and ExitOnError false mean crashes are uploaded without a prompt
                    // and the reporter does not end the process itself.
                    CrashReporter.ExitOnError = false;
                    // Set email
                    CrashReporter.Email = BaseGlobalVariables.Instance.UserEmail;

                    // Set optional user key
                    CrashReporter.User = BaseGlobalVariables.Instance.DeviceUUid;

                    // Full memory dumps are captured only when the config asks for them. Otherwise
                    // the reporter's default minidump type is kept.
                    if(BaseGlobalVariables.Instance.AppConfig.EnableFullDumpCapture) 
                    {
                        CrashReporter.MinidumpType = MinidumpType.FullMemory;
                    }
                    
                    // The hang monitor receives the same three names that were given to
                    // CrashReporter.Init.
                    StartAppHangCapture(email, database, appVersion);
                    Logger.Instance.Info(_entityIdentification, "Bugsplat initialization completed", true, nameof(InitializeBugSplat));
                }

                System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            }

            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(InitializeBugSplat));
            }
        }

        /// <summary>
        /// Marks the exception observed so the runtime does not escalate it, logs it, and flushes
        /// the log to file.
        /// </summary>
        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            e.SetObserved();
            Logger.Instance.Error(_entityIdentification, e.Exception, methodName:nameof(TaskScheduler_UnobservedTaskException));
            Logger.Instance.OnExitWriteLogDataToFile();
        }

        /// <summary>
        /// Logs each exception BugSplat handles and flushes the log to file so the entry survives
        /// an exit.
        /// </summary>
        private static void OnBugSplatEvent(Exception e)
        {
            Logger.Instance.Error(_entityIdentification, e, methodName: nameof(OnBugSplatEvent));
            Logger.Instance.OnExitWriteLogDataToFile();
        }
        public static void ReLaunchApp(bool appExit = true)
        {
            ReLaunchAppAfterUpgrade(appExit);
        }

        /// <summary>
        /// When the power mode reports the device is back, the app restarts, but only outside a
        /// call and only when the config enables the daily restart. The overlay is closed first.
        /// </summary>
        private void NetworkEventsObserver_DeviceOnChanged(bool available)
        {
            if (available && BaseGlobalVariables.Instance.CallIsOn == false && BaseGlobalVariables.Instance.AppConfig.isEnableDailyReStart)
            {
                Logger.Instance.Info(_entityIdentification, $"re-starting the app on power resumed", isLogInRelease: true, methodName: nameof(NetworkEventsObserver_DeviceOnChanged));
                BaseGlobalVariables.Instance.CloseOverlayView(false, true);
                ReLaunchApp(true);
            }
        }

        /// <summary>
        /// Runs on the UI thread. MSI installs relaunch through the generic shortcut. With appExit,
        /// the windows close before the new process starts. A missing shortcut shuts the app down
        /// without a relaunch. Other installs always close and start the entry assembly again,
        /// whatever appExit says.
        /// </summary>
        private static void ReLaunchAppAfterUpgrade(bool appExit = true)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    Logger.Instance.Info(_entityIdentification, "ReLaunchApp Started", isLogInRelease: true, methodName: nameof(ReLaunchAppAfterUpgrade));

                    if (BaseGlobalVariables.Instance.MsiInstalled)
                    {
                        var shortcut = ClickOnceHelper.GetGenericShortcutPath();

                        Logger.Instance.Info(_entityIdentification, "GenericShortcutPath" + shortcut, isLogInRelease: true, methodName: nameof(ReLaunchAppAfterUpgrade));

                        if (!string.IsNullOrWhiteSpace(shortcut) && File.Exists(shortcut))
                        {
                            Process proc = new Process();
                            proc.StartInfo.FileName = shortcut;
                            // UseShellExecute is needed to open a shortcut file, which cannot be
                            // started as an executable.
                            proc.StartInfo.UseShellExecute = true;

                            if (appExit)
                            {
                                Logger.Instance.Info(_entityIdentification, "Exit Current App Started", isLogInRelease: true, methodName: nameof(ReLaunchAppAfterUpgrade));

                                // AppExit is set before the windows close, so close handlers can
                                // tell a relaunch from an ordinary close.
                                BaseGlobalVariables.Instance.AppExit = true;
                                CloseAllWindows();

                                Logger.Instance.Info(_entityIdentification, "Exit Current App Completed", isLogInRelease: true, methodName: nameof(ReLaunchAppAfterUpgrade));
                            }

                            proc.Start();

                            Logger.Instance.Info(_entityIdentification, "New App Process Started With Shortcut", isLogInRelease: true, methodName: nameof(ReLaunchAppAfterUpgrade));
                        }
                        else
                        {
                            Logger.Instance.Info(_entityIdentification, "shortcut not found/re-named", isLogInRelease: true, methodName: nameof(ReLaunchAppAfterUpgrade));
                            Application.Current?.Shutdown();
                        }
                    }
                    else
                    {
                        BaseGlobalVariables.Instance.AppExit = true;
                        CloseAllWindows();
                        Process.Start(Application.ResourceAssembly.Location);
                        Logger.Instance.Info(_entityIdentification, "New App Process Started With Execution Path", isLogInRelease: true, methodName: nameof(ReLaunchAppAfterUpgrade));
                    }

                    Logger.Instance.Info(_entityIdentification, "ReLaunchApp Completed", isLogInRelease: true, methodName: nameof(ReLaunchAppAfterUpgrade));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Info(_entityIdentification, "window close failed" + ex.Message, isLogInRelease: true, methodName: nameof(ReLaunchAppAfterUpgrade));
                    Application.Current?.Shutdown();
                }
            });
        }

        /// <summary>
        /// Closes each window of the current application and then closes the main window
        /// explicitly. Without an application it returns at once.
        /// </summary>
        public static void CloseAllWindows()
        {
            if (Application.Current == null)
            {
                return;
            }

            foreach (Window window in Application.Current.Windows)
            {
                window.Close();
            }

            Application.Current?.MainWindow?.Close();
        }

        public void CenterMainWindow()
        {
            // Restored here rather than by the model layer, which stays free of WPF types.
            Application.Current.MainWindow.WindowState = WindowState.Normal;
            CenterAlignMainWindow();
        }

        /// <summary>
        /// Queued with BeginInvoke, so it runs after the current UI work. It resets the main window
        /// to the constant size, updates the view model so bindings agree, and centres the window
        /// in the work area. A main window that is not a MetroWindow gives a null reference, which
        /// is caught and logged.
        /// </summary>
        private static void CenterAlignMainWindow()
        {
            Application.Current?.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    try
                    {
                        FrameworkElement mainWindow = Application.Current.MainWindow as MahApps.Metro.Controls.MetroWindow;
                        mainWindow.Width = Constants.Width;
                        mainWindow.Height = Constants.Height;
                        if (mainWindow.DataContext is IMainViewModel viewModel)
                        {
                            viewModel.MainWindowHeight = Constants.Height;
                            viewModel.MainWindowWidth = Constants.Width;
                        }

                        System.Windows.Rect desktopWorkingArea = SystemParameters.WorkArea;
                        Window window = Application.Current.MainWindow;

                        // Centering example: a work area 1920 wide at left 0 and a window 1000
                        // wide gives Left (1920 - 1000) / 2 + 0 = 460. Adding the work-area offset
                        // keeps this correct on monitors that do not start at 0.
                        window.Left = ((desktopWorkingArea.Width - window.Width) / 2) + desktopWorkingArea.Left;
                        window.Top = ((desktopWorkingArea.Height - window.Height) / 2) + desktopWorkingArea.Top;
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.LogError(_entityIdentification, "CenterMainWindowError" + ex, methodName: nameof(CenterAlignMainWindow));
                    }
                }));
        }

        /// <summary>
        /// Reset UI as part of logout
        /// </summary>
        public async Task ResetValues()
        {
            await ResetAllValues();
            OnLogout?.Invoke();
        }

        /// <summary>
        /// Logout core logic
        /// </summary>
        /// <returns></returns>
        private static async Task ResetAllValues()
        {
            try
            {
                Logger.Instance.Info(_entityIdentification, MethodBase.GetCurrentMethod().Name + " before call SocketServiceInstance", isLogInRelease: false, methodName: nameof(ResetAllValues));
                BaseGlobalVariables.Instance.ResetToken();
                BaseGlobalVariables.Instance.UserProfile = null;

                // Must follow the clearing above. Sign-out mode writes a new empty profile, so the
                // tokens are left out of the file.
                await SaveProfileToLocalFile(isSignOut: true);
                await GetAppConfiguration();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), methodName: nameof(ResetAllValues));
            }
        }

        /// <summary>
        /// Returns 64 lowercase hex characters from the UTF-8 bytes. A null or empty input is
        /// replaced with a new GUID, so it hashes to a different value on each call.
        /// </summary>
        public static string Sha256Hash(string rawData)
        {
            rawData = string.IsNullOrEmpty(rawData) ? Guid.NewGuid().ToString() : rawData;
            if (string.IsNullOrEmpty(rawData))
            {
                return string.Empty;
            }

            // Create a SHA256
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // ComputeHash - returns byte array
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                // Convert byte array to a string
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Connects the generic Pubnub channel once, when Pubnub is in use and not yet connected.
        /// </summary>
        private static async Task ConnectGenericPubnub()
        {
            if (BaseGlobalVariables.Instance.UsePubnub() && !_genericPubnubService.Connected)
            {
                await _genericPubnubService.Connect();
            }
        }

        /// <summary>
        /// Reconnects only when an access token exists. The current connection is closed first, so
        /// the wire-up starts fresh with the current token and endpoint.
        /// </summary>
        public static async Task ConnectWebSocket()
        {
            if (!string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
            {
                _socketService.Close();
                await _socketService.Wireup(true);
            }
        }

        /// <summary>
        /// Uses Pubnub when the config says so and a domain name is known, and the WebSocket
        /// service otherwise. Either way, the old service is closed, the container registration
        /// replaced and a new instance resolved. The instance is broadcast so other holders switch
        /// to it. The new service is not connected here.
        /// </summary>
        private static void ToggleSocketConnection()
        {
            if (BaseGlobalVariables.Instance?.AppConfig?.UsePubnub == true && !string.IsNullOrEmpty(CommonUtility.DomainName))
            {
                _socketService?.Close();
                SimpleIoc.Default.Unregister<ISocketService>();
                SimpleIoc.Default.Register<ISocketService, PubnubService>();
                _socketService = SimpleIoc.Default.GetInstance<ISocketService>();
                Messenger.Default.Send(new ResetSocketConnectionModel(_socketService));
                Logger.Instance.Info(_entityIdentification, $"Socket connection reset to Pubnub based config", isLogInRelease: true, methodName: nameof(ToggleSocketConnection));
            }
            else
            {
                _socketService?.Close();
                SimpleIoc.Default.Unregister<ISocketService>();
                SimpleIoc.Default.Register<ISocketService, SocketService>();
                _socketService = SimpleIoc.Default.GetInstance<ISocketService>();
                Messenger.Default.Send(new ResetSocketConnectionModel(_socketService));
                Logger.Instance.Info(_entityIdentification, $"Socket connection reset to Socket based config", isLogInRelease: true, methodName: nameof(ToggleSocketConnection));
            }
        }

        /// <summary>
        /// Shuts the app down after a dialog and a five-second pause when the working directory is
        /// under a user's Desktop, Downloads or Documents folder. The lowercase comparison makes
        /// "C:\Users\x\Downloads\App" match as well.
        /// </summary>
        private static async Task ValidateApplicationPath()
        {
            string exePath = System.IO.Directory.GetCurrentDirectory();
            if (exePath.ToLower().Contains(@"c:\users"))
            {
                if (exePath.ToLower().Contains("desktop") || exePath.ToLower().Contains("downloads") || exePath.ToLower().Contains("documents"))
                {
                    await _dialogService.ShowOkDialog(Resources.strApplicationPathError, Resources.GeneralErrorMessage);
                    await Task.Delay(5000);
                    Application.Current?.Shutdown();
                    await Task.CompletedTask;
                }
            }
        }

        /// <summary>
        /// Prunes old files in the NORVITRO folder under the common application data folder. A
        /// silent log upload is started in the finally block whether cleanup succeeded or not, and
        /// it is not awaited.
        /// </summary>
        private static void NORVITROFolderCleanup()
        {
            try
            {
                DirectoryInfo jmbdirectoryInfo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\NORVITRO");
                DeleteAllFiles(jmbdirectoryInfo, "*.*", recursiveDelete: true);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), methodName: nameof(NORVITROFolderCleanup));
            }
            finally
            {
                Task.Run(async () =>
                {
                    await LogsUpload();
                }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The dateTime argument is always overwritten with a cutoff of 24 hours before now in the
        /// PRO environment, and 36 hours otherwise. Subfolders whose names contain "MediaFiles" are
        /// skipped. The recursive call does not pass recursiveDelete, so only one level of
        /// subfolders is pruned.
        /// </summary>
        public static void DeleteAllFiles(DirectoryInfo directory, string type, DateTime? dateTime = null, bool deleteFolder = false, bool recursiveDelete = false)
        {
            try
            {
                Logger.Instance.Info(_entityIdentification, $"DeleteAllFiles - {directory}", isLogInRelease: true, methodName: nameof(DeleteAllFiles));

                //Setting the 24 Hrs (PRO) or 36 Hrs logic to find all files which were modified before that
                dateTime = BaseGlobalVariables.Instance.CurrentEnvironment == Constants.PRO ? DateTime.Now.AddHours(-24) : DateTime.Now.AddHours(-36);

                //delete all files from the rootFolder
                DeleteFilesInDirectory(directory, type, dateTime);

                //Enumerate directories
                if (recursiveDelete)
                {
                    foreach (var subfolder in directory.GetDirectories())
                    {
                        if (!subfolder.Name.Contains("MediaFiles"))
                        {
                            DeleteAllFiles(subfolder, type, dateTime, deleteFolder);
                        }
                    }
                }

                // With deleteFolder, the whole directory tree is removed, including files newer
                // than the cutoff.
                if (deleteFolder)
                {
                    directory.Delete(true);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogInfoMessage(_entityIdentification, ex.ToString(), methodName: nameof(DeleteAllFiles));
            }
        }

        /// <summary>
        /// Deletes matching files that are empty or written before the cutoff. Outside PRO at 12:00
        /// the cutoff is 36 hours earlier, so a file last written 40 hours ago is deleted and one
        /// written 10 hours ago is kept unless it is empty. A file that cannot be deleted is logged
        /// and skipped.
        /// </summary>
        private static void DeleteFilesInDirectory(DirectoryInfo directory, string type, DateTime? dateTime = null)
        {
            foreach (var file in directory.GetFiles(type))
            {
                if ((file.Length == 0 || (dateTime.HasValue && file.LastWriteTime < dateTime.Value)))
                {
                    try
                    {
                        File.Delete(file.FullName);
                    }

                    catch (Exception ex)
                    {
                        Logger.Instance.LogWarningMessage(_entityIdentification, $"DeleteAllFiles - {ex.Message}", methodName: nameof(DeleteFilesInDirectory));
                        Console.WriteLine(ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Files a silent problem report that includes the log files, recording the time as UTC in
        /// ISO form. It does nothing offline, and failures are only logged.
        /// </summary>
        public static async Task LogsUpload(string problemType= "App Launch Upload", bool includeVidyoLog = true)
        {
            try
            {
                if (!CheckingInternet.IsConnectedToInternet())
                {
                    return;
                }

                var reportProblem = new ReportProblemModel
                {
                    feature = "Others",
                    problemType = problemType,
                    problemDescription = problemType,
                    problemOccurredOn = DateTime.Now.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss"),
                    ticketId = string.Empty,
                    fileId = string.Empty,
                    IsIncludeFile = true,
                    silent = true,
                };
                await _reportProblemService.SendReport(reportProblem, DateTime.Now, GAConstants.GA_ReportProblem, GAConstants.GA_ReportProblem, includeVidyoLog);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), methodName:nameof(LogsUpload));
            }
        }
        /// <summary>
        /// Certificates whose subject contains the configured host name are accepted only when
        /// their public key string equals the configured key, whatever the policy errors are. Any
        /// other host needs a chain with no policy errors. A missing certificate is rejected.
        /// </summary>
        private static bool PinPublicKey(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (certificate == null)
            {
                return false;
            }
            if (certificate.Subject.Contains(AppConfigSettings.HostName))
            {
                string dorrivoKey = Constants.dorrivoProKey;

                string certificateKey = certificate.GetPublicKeyString();
                if (certificateKey.Equals(dorrivoKey))
                {
                    return true;
                }

                return false;
            }
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Instance entry point that saves the profile file with the current session values.
        /// </summary>
        public async Task SaveLocalFile(DorriVoProfile profile = null)
        {
            await SaveProfileToLocalFile(profile);
        }

        /// <summary>
        /// Builds the saved profile from the current globals. In sign-out mode the token, profile
        /// and login fields are not copied, so a fresh empty profile leaves them out. Preferences,
        /// endpoints and environment are written in both modes.
        /// </summary>
        private static async Task SaveProfileToLocalFile(DorriVoProfile profile = null, bool isSignOut = false)
        {
            try
            {
                profile = profile ?? new DorriVoProfile();
                if (!isSignOut)
                {
                    profile.Refreshtoken = DorriVoConstant.Refreshtoken;
                    profile.Accesstoken = DorriVoConstant.Accesstoken;
                    profile.RefreshtokenExpiry = DorriVoConstant.RefreshtokenExpiry;
                    profile.AccesstokenExpiry = DorriVoConstant.AccesstokenExpiry;
                    profile.Profile = BaseGlobalVariables.Instance.UserProfile;
                    profile.IsApex = BaseGlobalVariables.Instance.IsApex;
                    profile.IsRememberMe = BaseGlobalVariables.Instance.IsRememberMe;
                    profile.Email = BaseGlobalVariables.Instance.UserProfile?.email;
                    profile.SSOLogin = BaseGlobalVariables.Instance.SSOLogin;
                    profile.NORVITROLogin = BaseGlobalVariables.Instance.NORVITROLogin;
                    profile.OTTLogin = BaseGlobalVariables.Instance.OTTLogin;
                }
                profile.BaseEndPoint = Constants.BaseEndPoint;
                profile.WSEndPoint = Constants.WSEndPoint;
                profile.AgoraSpeakerVolume = BaseGlobalVariables.Instance.AgoraSpeakerVolume;
                profile.AgoraMicroPhoneVolume = BaseGlobalVariables.Instance.AgoraMicroPhoneVolume;
                profile.IsFullScreen = BaseGlobalVariables.Instance.MaximiseCallScreen;
                profile.IsBadConnectionFeatureEnabled = BaseGlobalVariables.Instance.IsBadConnectionFeatureEnabled;
                profile.IsShowConnectedTime = BaseGlobalVariables.Instance.IsShowConnectedTime;
                profile.IsTurnOffVideoEnabled = BaseGlobalVariables.Instance.IsTurnOffVideoEnabled;
                profile.IsMuteMicrophoneEnabled = BaseGlobalVariables.Instance.IsMuteMicrophoneEnabled;
                profile.IsActiveSpeakerMode = BaseGlobalVariables.Instance.IsActiveSpeakerMode;
                profile.IsAddAppStartUp = BaseGlobalVariables.Instance.IsAddAppStartUp;
                // A guest name already on the passed profile takes priority over the global one.
                profile.GuestName = !string.IsNullOrWhiteSpace(profile.GuestName) ? profile.GuestName : BaseGlobalVariables.Instance.GuestName;
                profile.Environment = BaseGlobalVariables.Instance.CurrentEnvironment;
                profile.IsAudioProcessingDisabled = BaseGlobalVariables.Instance.IsAudioProcessingDisabled;
                profile.Vesrion = DorriVoConstant.Vesrion;
                profile.IsExclusiveAudioCaptureEnabled = BaseGlobalVariables.Instance.IsExclusiveAudioCaptureEnabled;
                profile.IsHideNonVideoParticipantsSelected = BaseGlobalVariables.Instance.IsHideNonVideoParticipantsSelected;
                profile.UiCulture = BaseGlobalVariables.Instance.UiCulture;
                profile.SelectedVBType = BaseGlobalVariables.Instance.SelectedVBType;
                profile.SelectedVBProperties = BaseGlobalVariables.Instance.SelectedVBProperties;
                profile.DorriVoTune = BaseGlobalVariables.Instance.DorriVoTune;
                // Signing out resets the banner count to 0, so the next user sees the banner
                // again.
                profile.WhatupBannerShowCount = isSignOut ? 0 : BaseGlobalVariables.Instance.WhatupBannerShowCount;
                // The popup-tracking fields are copied only when the meeting counter is non-zero.
                // Otherwise the values already on the passed profile are kept.
                if (BaseGlobalVariables.Instance.NoOfMeetingsAfterPopupDisplayed != 0)
                {
                    profile.NoOfMeetingsAfterPopupDisplayed = BaseGlobalVariables.Instance.NoOfMeetingsAfterPopupDisplayed;
                    profile.ListOfDisplayedPopupsFrequency = BaseGlobalVariables.Instance.ListOfDisplayedPopupsFrequency;
                    profile.ListOfPopupsDisplayed = BaseGlobalVariables.Instance.ListOfPopupsDisplayed;
                }
                profile.IsNoiseSuppressionSelected = BaseGlobalVariables.Instance.IsNoiseReductionChecked;
                profile.SelectedSpeakerId = BaseGlobalVariables.Instance.SelectedSpeakerId;
                profile.SelectedMicrophoneId = BaseGlobalVariables.Instance.SelectedMicrophoneId;
                profile.IsCoHostPopupDisplayed = BaseGlobalVariables.Instance.IsCoHostPopupDisplayed;
                profile.TourSkip = BaseGlobalVariables.Instance.TourSkip;
                // The file name is the environment prefix plus "Profile13", the pattern
                // ReadProfileData searches for.
                await _storageService.SaveToLocalFolderAsync(profile, AppConfigSettings.Env + "Profile13");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(SaveProfileToLocalFile));
            }
        }

        /// <summary>
        /// Order matters. The PMI removals match literal placeholder text, so they run before those
        /// placeholders are filled. The webinar swap needs the filled resource text. The AddtoJm
        /// and ICS removals match the "[NLINE]" token, so that token is replaced only afterwards.
        /// The Meeting ID rename runs last, so it also covers resource text.
        /// </summary>
        public static string GetMailBody(MailBody mailBody)
        {
            string emailBody = GetTemplateFileContent(mailBody);
            emailBody = ReplacePlaceHoldersForPMI(emailBody, mailBody);
            emailBody = ReplacePlaceHoldersInEmailBody(emailBody, mailBody.IsRestrictedMeeting);
            emailBody = emailBody.Replace("[Topic]", mailBody.Topic);
            emailBody = emailBody.Replace("[Time]", mailBody.StartTime);
            emailBody = emailBody.Replace("[Duration]", !string.IsNullOrEmpty(mailBody.CallDuration) ? mailBody.CallDuration : string.Empty);
            emailBody = GetUpdatedHostName(mailBody, emailBody);
            var zoneName = CommonUtility.GetLocalZoneName();
            emailBody = GetUpdatedParticipants(mailBody, emailBody);
            emailBody = emailBody.Replace("[EndTimeHeading]", !string.IsNullOrEmpty(mailBody.EndTime) ? "End Time:" : string.Empty);
            emailBody = emailBody.Replace("[EndTime]", !string.IsNullOrEmpty(mailBody.EndTime) ? mailBody.EndTime : string.Empty);
            emailBody = emailBody.Replace("[EndTimeZone]", !string.IsNullOrEmpty(mailBody.EndTime) ? zoneName : string.Empty);
            emailBody = emailBody.Replace("[MeetingID]", NewGetFormattedMeetingId(mailBody.MeetingId)); ;
            emailBody = emailBody.Replace("[Pin]", mailBody.Pin);
            emailBody = AddSipUrlLoginCheck(emailBody, mailBody);
            emailBody = GetWebinarString(emailBody, mailBody);
            emailBody = ReplacePlaceHoldersInEmailBody(mailBody, emailBody);
            emailBody = ReplacePlaceDownloadIcsInEmailBody(mailBody, emailBody);
            emailBody = emailBody.Replace("[Zone]", zoneName);
            emailBody = emailBody.Replace("[NLINE]", Environment.NewLine);
            emailBody = emailBody.Replace("[Space]", "      ");
            emailBody = ReplaceMeetingID(emailBody, mailBody);
            return emailBody;
        }

        /// <summary>
        /// Replaces the SIP placeholder with the URL, or with an empty string when the branch
        /// condition is false.
        /// </summary>
        private static string AddSipUrlLoginCheck(string emailBody, MailBody mailBody)
        {
            // The SIP URL is used when it is present. For NORVITRO users it is used even when it is
            // null.
            return emailBody.Replace("[AddToSipUrl]", (!string.IsNullOrEmpty(mailBody.LegacyConnectDetail?.SIP?.url) || BaseGlobalVariables.Instance.NORVITROLogin) ? mailBody.LegacyConnectDetail?.SIP?.url : string.Empty);
        }

        /// <summary>
        /// Renames "Meeting ID" to "Webinar ID" only in webinar mails for panelists, not for
        /// attendees.
        /// </summary>
        private static string ReplaceMeetingID(string emailBody, MailBody mailBody)
        {
            if (mailBody.IsWebinar && !mailBody.Attendee)
            {
                emailBody = emailBody.Replace("Meeting ID", "Webinar ID");
            }
            return emailBody;
        }

        /// <summary>
        /// Replaces the already-filled invite-sent text with the join-as-panelist text for
        /// webinars.
        /// </summary>
        private static string GetWebinarString(string emailBody, MailBody mailBody)
        {
            if (mailBody.IsWebinar)
            {
                emailBody = emailBody.Replace(Resources.strMeetingInviteSentTo, Resources.strJoinAsPanelist);
            }
            return emailBody;
        }

        /// <summary>
        /// The host name falls back from the mail's host, to the signed-in user's full name, to the
        /// display name.
        /// </summary>
        private static string GetUpdatedHostName(MailBody mailBody, string emailBody)
        {
            return emailBody.Replace("[HostName]", mailBody.HostName ?? BaseGlobalVariables.Instance.UserProfile?.FullName ?? DorriVoConstant.DisplayName);
        }

        /// <summary>
        /// Fills the URL, then either fills the add-to-space heading and link, or removes the
        /// block.
        /// </summary>
        private static string ReplacePlaceHoldersInEmailBody(MailBody mailBody, string emailBody)
        {
            emailBody = emailBody.Replace("[Url]", mailBody.Url);
            if (!string.IsNullOrEmpty(mailBody.AddToJmtUrl))
            {
                emailBody = emailBody.Replace("[AddtoJmHeading]", Resources.strAddToDorrivoSpaceWithColon);
                emailBody = emailBody.Replace("[AddtoJmUrl]", mailBody.AddToJmtUrl ?? "");
            }
            else
            {
                // First removes the whole block along with its surrounding line breaks, then
                // clears any leftover tokens one by one for templates laid out differently.
                emailBody = emailBody.Replace("\r\n[AddtoJmHeading][NLINE][AddtoJmUrl]\r\n", string.Empty);
                emailBody = emailBody.Replace("[AddtoJmHeading]", string.Empty);
                emailBody = emailBody.Replace("[AddtoJmUrl]", string.Empty);
            }
            return emailBody;
        }

        /// <summary>
        /// For PMI mails sent by users who are not NORVITRO users, the start-time and duration
        /// lines are removed before they can be filled.
        /// </summary>
        private static string ReplacePlaceHoldersForPMI(string emailBody, MailBody mailBody)
        {
            if (!BaseGlobalVariables.Instance.NORVITROLogin && mailBody.IsPmi)
            {
                emailBody = emailBody.Replace("[strStartTime] [Time] [Zone][NLINE]", string.Empty);
                emailBody = emailBody.Replace("[strDurationWithSpaceColon] [Duration]", string.Empty);
            }
            return emailBody;
        }

        /// <summary>
        /// Reads the template from the Templates folder beside the entry assembly. Lines are joined
        /// without separators, so line breaks come from the [NLINE] tokens. An empty line becomes
        /// newline, space, newline: the lines "A", "" and "B" give "A", a line break, a space,
        /// another line break and "B".
        /// </summary>
        private static string GetTemplateFileContent(MailBody mailBody)
        {
            string tempPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string[] lines = File.ReadAllLines(mailBody.IsWebinar ? GetWebinarTemplatePath(mailBody, tempPath) : GetMeetingTemplatePath(mailBody, tempPath));
            StringBuilder builder = new StringBuilder();
            foreach (string line in lines)
            {
                builder.Append(string.IsNullOrEmpty(line) ? $"{Environment.NewLine} {Environment.NewLine}" : line.ToString());
            }
            return builder.ToString();
        }

        /// <summary>
        /// An empty participant list is written as the localized "none" text.
        /// </summary>
        private static string GetUpdatedParticipants(MailBody mailBody, string emailBody)
        {
            if (string.IsNullOrEmpty(mailBody.ParticipantNames))
            {
                return emailBody.Replace("[Participants]", Resources.strNone);
            }

            return emailBody.Replace("[Participants]", mailBody.ParticipantNames);
        }
        /// <summary>
        /// Attendees get their own template, and other webinar roles get the panelist or PSTN
        /// template. An exception is logged and leaves an empty path.
        /// </summary>
        private static string GetWebinarTemplatePath(MailBody mailBody, string tempPath)
        {
            string tempFile = string.Empty;
            try
            {
                if (mailBody.Attendee)
                {
                    tempFile = tempPath + @"\Templates\AttendeesTemplate.txt";
                }
                else
                {
                    tempFile = GetFilePathForWebinar(mailBody, tempPath);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(GetWebinarTemplatePath));
            }
            return tempFile;
        }
        private static string GetFilePathForWebinar(MailBody mailBody, string tempPath)
        {
            // The PSTN panelist template is used only for NORVITRO users when connect details are
            // present. Attendees always get their own template.
            if (BaseGlobalVariables.Instance?.NORVITROLogin != true || mailBody?.LegacyConnectDetail == null)
            {
                return tempPath + @"\Templates\WebinarPanelistTemplate.txt";
            }
            else
            {
                return tempPath + @"\Templates\WebinarPSTNTemplate.txt";
            }
        }

        /// <summary>
        /// Picks the restricted-meeting template for restricted meetings, and the standard one
        /// otherwise.
        /// </summary>
        private static string GetMeetingTemplatePath(MailBody mailBody, string tempPath)
        {
            if (!mailBody.IsRestrictedMeeting)
            {
                return tempPath + @"\Templates\EmailTemplate.txt";
            }
            else
            {
                return tempPath + @"\Templates\RestrictedEmailTemplate.txt";
            }
        }

        /// <summary>
        /// Replaces each resource placeholder with its localized text. Three of them depend on the
        /// login type and the restriction flag, and the greeting gets " ," appended.
        /// </summary>
        private static string ReplacePlaceHoldersInEmailBody(string emailBody, bool isResticted = false)
        {
            emailBody = emailBody.Replace("[Owner]", BaseGlobalVariables.Instance.UserProfile?.FullName);
            emailBody = emailBody.Replace("[strTopicwithSpaceColon]", Resources.strTopicwithSpaceColon);
            emailBody = emailBody.Replace("[strDurationWithSpaceColon]", Resources.strDurationWithSpaceColon);
            emailBody = emailBody.Replace("[strInvitedYouToDorrivoWebinar]", Resources.strInvitedYouToDorrivoWebinar);
            emailBody = emailBody.Replace("[strFromwithSpaceColon]", Resources.strFromwithSpaceColon);
            emailBody = emailBody.Replace("[strConfigureTheWebinar]", Resources.strConfigureTheWebinar);
            emailBody = emailBody.Replace("[strMeetingIdWithSpaceColon]", Resources.strMeetingIdWithSpaceColon);
            emailBody = emailBody.Replace("[strHowToJoinTheMeeting]", Resources.strHowToJoinTheMeeting);
            emailBody = emailBody.Replace("[strDownloadDorriVoMobileOrDesktop]", Resources.strDownloadDorriVoMobileOrDesktop);
            emailBody = emailBody.Replace("[strMeetingURLOnTheBrowser]", Resources.strMeetingURLOnTheBrowser);
            emailBody = emailBody.Replace("[strMeetingInviteSentTo]", Resources.strMeetingInviteSentTo);
            emailBody = emailBody.Replace("[strDataTime]", Resources.strDataTime);
            emailBody = emailBody.Replace("[strMeetingDetailscolon]", Resources.strMeetingDetailscolon);
            emailBody = emailBody.Replace("[strMeetingPasswordWithColon]", Resources.strMeetingPasswordWithColon);
            emailBody = emailBody.Replace("[strMeetingURLWithSpaceColon]", Resources.strMeetingURLWithSpaceColon);
            // The three-way join instructions are used only for NORVITRO users in meetings that are
            // not restricted.
            emailBody = emailBody.Replace("[strJoinMeetingThreeWay]", BaseGlobalVariables.Instance.NORVITROLogin && !isResticted ? Resources.strJoinMeetingThreeWay : Resources.strJoinMeetingTwoWay);
            emailBody = emailBody.Replace("[strOption3Sip]", BaseGlobalVariables.Instance.NORVITROLogin ? Resources.strOption3Sip : string.Empty);
            emailBody = emailBody.Replace("[strRegards]", Resources.strRegards);
            emailBody = emailBody.Replace("[strTeamDorriVo]", Resources.strTeamDorriVo);
            emailBody = emailBody.Replace("[strJoinTheDorriVoMeeting]", Resources.strJoinTheDorriVoMeeting);
            emailBody = emailBody.Replace("[strInvitedToDorriVoMeeting]", Resources.strInvitedToDorriVoMeeting);
            emailBody = emailBody.Replace("[strInvitedToDorriVoWebinar]", Resources.strInvitedToDorriVoWebinar);
            emailBody = emailBody.Replace("[strJoinTheDorriVoWebinar]", Resources.strJoinTheDorriVoWebinar);
            emailBody = emailBody.Replace("[strWebinarPasswordWithColon]", Resources.strWebinarPasswordWithColon);
            emailBody = emailBody.Replace("[strHowToJoinTheWebinar]", Resources.strHowToJoinTheWebinar);
            emailBody = emailBody.Replace("[StrSubjectForAttendees]", Resources.StrSubjectForAttendees);
            emailBody = emailBody.Replace("[StrLocationForAttendees]", Resources.StrLocationForAttendees);
            emailBody = emailBody.Replace("[StrNoteForAttendees1]", Resources.StrNoteForAttendees1);
            emailBody = emailBody.Replace("[StrinvitedAttendee]", Resources.StrinvitedAttendee);
            emailBody = emailBody.Replace("[StrWebinarDetails]", Resources.StrWebinarDetails);
            emailBody = emailBody.Replace("[StrWebinarSubject]", Resources.StrWebinarSubject);
            emailBody = emailBody.Replace("[StrDurationWebinar]", Resources.StrDurationWebinar);
            emailBody = emailBody.Replace("[StrWebinarLink]", Resources.StrWebinarLink);
            emailBody = emailBody.Replace("[StrNoteForAttendees]", Resources.StrNoteForAttendees);
            emailBody = emailBody.Replace("[StrFromWebinar]", Resources.StrFromWebinar);
            emailBody = emailBody.Replace("[StrinvitedPanelist]", Resources.StrinvitedPanelist);
            emailBody = emailBody.Replace("[StrjoinPanelist]", Resources.StrjoinPanelist);
            emailBody = emailBody.Replace("[StrNoteForPanelist]", Resources.StrNoteForPanelist);
            emailBody = emailBody.Replace("[StrWebinarID]", Resources.StrWebinarID);
            emailBody = emailBody.Replace("[StrWebinarPassword]", Resources.StrWebinarPassword);
            emailBody = emailBody.Replace("[strHi]", Resources.strHi + " ,");
            emailBody = emailBody.Replace("[strClickEventTitle]", Resources.strClickEventTitle);
            emailBody = emailBody.Replace("[strWebniarJoiningInstructions]", Resources.strWebniarJoiningInstructions);
            emailBody = emailBody.Replace("[strWebinarBestExperience]", Resources.strWebinarBestExperience);
            emailBody = emailBody.Replace("[strSpeakerEventTitle]", Resources.strSpeakerEventTitle);
            emailBody = emailBody.Replace("[strWebinarOption2]", Resources.strWebinarOption2);
            emailBody = emailBody.Replace("[strWebinarOption3]", Resources.strWebinarOption3);
            emailBody = emailBody.Replace("[strTeamTaltalixEvents]", Resources.strTeamTaltalixEvents);
            return emailBody;
        }

        /// <summary>
        /// Joins the participants' names with ", " and skips the signed-in user. A null or empty
        /// list, or one holding only that user, gives null. For example, Ann, the user and Bob give
        /// "Ann, Bob". The signed-in profile must be loaded, because its id is read for each
        /// participant.
        /// </summary>
        public static string GetParticipantList(IList<Participant> participants = null)
        {
            string participantsList = null;
            if (participants == null)
            {
                return participantsList;
            }

            foreach (var participant in participants)
            {
                UpdateParticipantList(participant, ref participantsList);
            }
            return participantsList;
        }

        /// <summary>
        /// Removes the ClickOnce entry from Programs. It then looks for another process with the
        /// same name; the ".vshost" suffix is stripped so debug hosts match too. Only the first
        /// match is checked. A missing or unresponsive process is left alone. A responsive one is
        /// killed when its file version is below the fixed threshold, and unparsable versions are
        /// logged.
        /// </summary>
        private void KillProcessIfOldVersionRunning()
        {
            try
            {
                _clickOnceHelper.RemoveClickOnceDirectoryFromPrograms();
                var currentProc = Process.GetCurrentProcess();
                var processName = currentProc.ProcessName.Replace(".vshost", string.Empty);
                var existingProcess = Process.GetProcesses().Where(x => x.ProcessName == processName || x.ProcessName == currentProc.ProcessName).Where(x => x.Id != currentProc.Id)?.ToArray();
                var runningProcess = existingProcess?.FirstOrDefault();
                if (runningProcess == null || !runningProcess.Responding)
                {
                    Logger.Instance.Info(_entityIdentification, $"No other running process or process is not responding", methodName: nameof(KillProcessIfOldVersionRunning));
                    return;
                }

                var oldversion = new Version("4.21.0.32");
                var prccessVersion = new Version(runningProcess.MainModule.FileVersionInfo.FileVersion);
                var result = prccessVersion.CompareTo(oldversion);
                if (result < 0)
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification, $"Running process was very old hence killed.  {result} {prccessVersion}", methodName: nameof(KillProcessIfOldVersionRunning));
                    runningProcess.Kill();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, ex.Message.ToString(), methodName: nameof(KillProcessIfOldVersionRunning));
            }
        }

        /// <summary>
        /// Reads the Release value from the 32-bit view of the framework setup key. A missing
        /// Release value converts to 0 and gives false. A missing key throws, which is caught and
        /// also gives false.
        /// </summary>
        public static bool Get462FromRegistry()
        {
            try
            {
                using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                {
                    return CheckFor462DotVersion(Convert.ToInt32(ndpKey.GetValue("Release")));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "Get472FromRegistry", ex, methodName: nameof(Get462FromRegistry));
            }

            return false;
        }

        /// <summary>
        /// Thresholds are checked from highest to lowest, and any value of 394802 or more returns
        /// true. The branches differ only in the version named in the log message.
        /// </summary>
        private static bool CheckFor462DotVersion(int releaseKey)
        {
            if (releaseKey >= 461808)
            {
                Logger.Instance.Info(_entityIdentification, ".NET Framework 4.7.2 or later version detected", isLogInRelease: true, methodName: nameof(CheckFor462DotVersion));
                return true;
            }

            if (releaseKey >= 461308)
            {
                Logger.Instance.Info(_entityIdentification, ".NET Framework 4.7.1 or later version detected", isLogInRelease: true, methodName: nameof(CheckFor462DotVersion));
                return true;
            }

            if (releaseKey >= 460798)
            {
                Logger.Instance.Info(_entityIdentification, ".NET Framework 4.7 or later version detected", isLogInRelease: true, methodName: nameof(CheckFor462DotVersion));
                return true;
            }

            if (releaseKey >= 394802)
            {
                Logger.Instance.Info(_entityIdentification, ".NET Framework 4.6.2 or later version detected", isLogInRelease: true, methodName: nameof(CheckFor462DotVersion));
                return true;
            }

            Logger.Instance.LogError(_entityIdentification, "NO .NET Framework 4.6.2 or later version detected", methodName: nameof(CheckFor462DotVersion));
            return false;
        }

        /// <summary>
        /// Handles the messenger broadcast so this class always talks to the socket service
        /// currently registered.
        /// </summary>
        private static void ResetSocketConnection(ResetSocketConnectionModel socketConnectionModel)
        {
            _socketService = socketConnectionModel.NewSocketService;
        }

        /// <summary>
        /// Starts the hang-monitor executable from the assembly directory when the config enables
        /// it, passing the process id, the names, the version, a "Hang" label and a 10,000 ms
        /// timeout as arguments. Failures are only logged.
        /// </summary>
        private static void StartAppHangCapture(string database, string appName, string appVersion)
        {
            try
            {
                if (BaseGlobalVariables.Instance?.AppConfig?.AppHangCaptureEnabled == true)
                {
                    ProcessStartInfo bugsplatHangMonitorProcess = new ProcessStartInfo(BaseGlobalVariables.Instance.AssemblyDirectoryPath + "\\BugSplatHD64.exe");
                    var pid = GetAppProcessId();
                    var timeout = 10_000;
                    bugsplatHangMonitorProcess.Arguments = string.Format("/p {0} /c {1} /a {2} /v {3} /d {4} /t {5}", pid, database, appName, appVersion, "Hang", timeout);

                    Process.Start(bugsplatHangMonitorProcess);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(StartAppHangCapture));
            }
        }

        /// <summary>
        /// Returns the id of the first process that has this process's name. The list is not
        /// filtered by id, so the current process counts too. It returns 0 when nothing matches or
        /// the lookup fails.
        /// </summary>
        private static int GetAppProcessId()
        {
            try
            {
                var currentProc = Process.GetCurrentProcess();
                string processName = currentProc.ProcessName.Replace(".vshost", string.Empty);
                var existingProcess = Process.GetProcesses().Where(x => x.ProcessName == processName || x.ProcessName == currentProc.ProcessName).ToArray();
                Logger.Instance.Info(_entityIdentification, "Existing Processes Count :" + existingProcess.Count(), isLogInRelease: false, methodName: nameof(GetAppProcessId));
                var runningProcess = existingProcess != null ? existingProcess.FirstOrDefault() : null;
                if (runningProcess != null)
                {
                    return runningProcess.Id;
                }

                Logger.Instance.Info(_entityIdentification, "No running process", false, methodName: nameof(GetAppProcessId));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(GetAppProcessId));
            }

            return 0;
        }

        /// <summary>
        /// Records availability on every event. The socket reconnects only on a VPN change, or on a
        /// proxy change after a proxy value has been recorded, and only while the network is
        /// available. While offline, the new VPN and proxy values are not stored, so the change is
        /// detected again when the network returns.
        /// </summary>
        private async void NetworkEventsObserver_NetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            var proxyUrlChanged = !string.IsNullOrEmpty(_proxyUrl) && _proxyUrl != networkAvailability.ProxyUrl;
            var vpnConnectChanged = _vpnConnected != networkAvailability.VpnConnected;
            _networkState = networkAvailability.IsAvailable;

            if (!proxyUrlChanged && !vpnConnectChanged)
            {
                return;
            }

            if (networkAvailability.IsAvailable)
            {
                _vpnConnected = networkAvailability.VpnConnected;
                _proxyUrl = networkAvailability.ProxyUrl;
                Logger.Instance.Info(_entityIdentification, $"Proxy Url Changed {_proxyUrl} vpnConnectChanged {_vpnConnected}", isLogInRelease: true, methodName: nameof(NetworkEventsObserver_NetworkAvailabilityChanged));
                await ConnectWebSocket();
            }
        }

        /// <summary>
        /// Creates the culture without user overrides. It always sets the current UI culture and
        /// the defaults for new threads, and sets the resource culture only when canApply is true.
        /// An unknown culture name throws CultureNotFoundException, which reaches the caller.
        /// </summary>
        public static void SetUICulture(bool canApply = true)
        {
            var cultureInfo = new CultureInfo(BaseGlobalVariables.Instance.UiCulture, false);
            if (canApply)
            {
                Resources.Culture = cultureInfo;
            }
            CultureInfo.CurrentUICulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
        }

        /// <summary>
        /// Only the first role is checked. IsApex becomes true when that role allows the
        /// "one_to_many_call" action, compared without regard to case. Without roles, the previous
        /// value stays.
        /// </summary>
        private void UpdateIsApex()
        {
            if (BaseGlobalVariables.Instance.UserProfile?.roles?.Any() == true)
            {
                var profileRoles = BaseGlobalVariables.Instance.UserProfile.roles.First();
                BaseGlobalVariables.Instance.IsApex = profileRoles.actions.Any(x => x.Equals("one_to_many_call", StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Does nothing before an app config is loaded. SSO is set from the domain list or a "saml"
        /// profile source. A configured participant limit wins over the login-based default. A
        /// non-positive polling interval keeps the current interval.
        /// </summary>
        private void SetAppConfigDetails(string domainName)
        {
            var appConfig = BaseGlobalVariables.Instance.AppConfig;
            if (appConfig == null)
            {
                return;
            }

            BaseGlobalVariables.Instance.SSOLogin = appConfig.rilemails?.Contains(domainName) == true || BaseGlobalVariables.Instance.UserProfile?.source == "saml";

            if (appConfig.maxSOLLERAParticipantLimit > 0)
            {
                BaseGlobalVariables.Instance.MaxParticipants = appConfig.maxSOLLERAParticipantLimit;
            }
            else
            {
                // Without a configured limit, NORVITRO users get 250 participants and everyone else
                // gets 99.
                BaseGlobalVariables.Instance.MaxParticipants = BaseGlobalVariables.Instance.NORVITROLogin ? 250 : 99;
            }

            AppConfigSettings.PollingInterval = appConfig.pollingInterval > 0 ? appConfig.pollingInterval : AppConfigSettings.PollingInterval;
            AppConfigSettings.PollingEnabled = appConfig.pollingEnabled;
        }

        /// <summary>
        /// Skips the signed-in user. The first name starts the list, and each later name is
        /// appended after ", ".
        /// </summary>
        private static void UpdateParticipantList(Participant participant, ref string participantsList)
        {
            if (participant.userId == BaseGlobalVariables.Instance.UserProfile._id)
            {
                return;
            }

            participantsList = participantsList == null ? GetParticipantName(participant) : IsParticipantsListNotNull(participant, participantsList);
        }

        /// <summary>
        /// Picks the full name, then the phone number when there is no e-mail, and the e-mail
        /// otherwise.
        /// </summary>
        private static string GetParticipantName(Participant participant)
        {
            if (!string.IsNullOrEmpty(participant.FullName))
            {
                return participant.FullName;
            }
            else if (string.IsNullOrEmpty(participant.email))
            {
                return participant.phoneNo;
            }
            else
            {
                return participant.email;
            }
        }

        /// <summary>
        /// Appends the same choice of name as GetParticipantName, separated by ", ".
        /// </summary>
        private static string IsParticipantsListNotNull(Participant participant, string participantsList)
        {
            if (!string.IsNullOrEmpty(participant.FullName))
            {
                return participantsList + ", " + participant.FullName;
            }
            else if (string.IsNullOrEmpty(participant.email))
            {
                return participantsList + ", " + participant.phoneNo;
            }
            else
            {
                return participantsList + ", " + participant.email;
            }
        }

        /// <summary>
        /// To check file is used in another process
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool IsFileInUse(string filePath)
        {
            try
            {
                using (FileStream stream = File.OpenWrite(filePath))
                {
                    if (stream == null)
                        return true;
                }
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
            catch (IOException)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// To check whether the user's email domain is whitelisted
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static bool ValidateUserEmail(string userName)
        {
            string[] whitelistedEmailDomains = BaseGlobalVariables.Instance.AppConfig?.rilemails ?? BaseGlobalVariables.Instance.AppConfig?.rilemails;
            var domainName = userName.Trim().ToLower().Substring(userName.Trim().IndexOf("@") + 1); ;
            return (whitelistedEmailDomains?.Contains(domainName) == true);
        }

        /// <summary>
        /// Posts the feature name as JSON. Without an access token it returns a result with no data
        /// and no error. A failed response sets HasError and the server's message. Exceptions are
        /// logged, and the result is returned as far as it was filled.
        /// </summary>
        public static async Task<ServiceResult<bool>> UpdateFeatureDiscoverability(string featureName)
        {
            var result = new ServiceResult<bool>();
            Logger.Instance.Info(_entityIdentification, "Started", methodName: nameof(UpdateFeatureDiscoverability));
            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return result;
                }

                var requestContent = new StringContent(new JObject(new JProperty("featureName", featureName)).ToString(), Encoding.UTF8, "application/json");
                var url = Constants.BaseEndPoint + Constants.Updatefeaturediscoverability;
                var httpResponse = await _restClient.PostAsync(url, requestContent, await requestContent.ReadAsStringAsync());
                if (httpResponse != null && httpResponse.IsSuccessStatusCode)
                {
                    httpResponse.EnsureSuccessStatusCode();
                    result.Data = true;
                }
                else
                {
                    result.HasError = true;
                    string responseString = httpResponse != null ? await httpResponse?.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(responseString);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Conference, nameof(UpdateFeatureDiscoverability), ex, methodName: nameof(UpdateFeatureDiscoverability));
            }

            return result;
        }

        /// <summary>
        /// Sets the minimum size and the current size to the same values, so the window cannot be
        /// made smaller than the requested size.
        /// </summary>
        public static void WindowSize(double width, double height, Window window = null)
        {
            try
            {
                window = window ?? Application.Current?.MainWindow;

                if (window == null)
                {
                    return;
                }

                window.MinWidth = width;
                window.MinHeight = height;
                window.Width = width;
                window.Height = height;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(WindowSize));
            }
        }

        /// <summary>
        /// Joins the base URL and the path. When either part is missing, it returns the placeholder
        /// picture constant.
        /// </summary>
        public static string GetProfilePictureFromImageMeta(ImageMeta imageMeta)
        {
            if (imageMeta?.baseurl == null || imageMeta?.path == null)
            {
                return Constants.NoProfilePic;
            }

            return imageMeta.baseurl + imageMeta.path;
        }

        /// <summary>
        /// Fills the URL, then either fills the calendar-download heading and link, or removes the
        /// block the same way the add-to-space block is removed.
        /// </summary>
        private static string ReplacePlaceDownloadIcsInEmailBody(MailBody mailBody, string emailBody)
        {
            emailBody = emailBody.Replace("[Url]", mailBody.Url);
            if (!string.IsNullOrEmpty(mailBody.DownloadIcsUrl))
            {
                emailBody = emailBody.Replace("[AddtoIcsHeading]", Resources.StrAddMeetingToICSCalendarHeader);
                emailBody = emailBody.Replace("[DownloadIcsUrl]", mailBody.DownloadIcsUrl ?? "");
            }
            else
            {
                emailBody = emailBody.Replace("\r\n[AddtoIcsHeading][NLINE][DownloadIcsUrl]\r\n", string.Empty);
                emailBody = emailBody.Replace("[AddtoIcsHeading]", string.Empty);
                emailBody = emailBody.Replace("[DownloadIcsUrl]", string.Empty);
            }
            return emailBody;
        }

        /// <summary>
        /// The save call is not awaited, so this method returns before the search results are
        /// written.
        /// </summary>
        public void SaveSearchDataToFile(string data)
        {
            _storageService.SaveToLocalFolderAsync(data, "SearchResults");
        }

        /// <summary>
        /// Reads the named file through the storage service's static reader.
        /// </summary>
        public string ReadSearchData(string fileName)
        {
            return StorageService.ReadFileAsync<string>(fileName);
        }

        /// <summary>
        /// The delete call is not awaited, so the method returns before the search history file is
        /// removed.
        /// </summary>
        public void RemoveSearchHistoryFile()
        {
            _storageService.DeleteFileAsync("SearchResults");
        }

        /// <summary>
        /// Returns null for an empty path even when a stream is passed. A passed stream is disposed
        /// by the using block, so callers cannot reuse it. Load failures are logged and give null.
        /// </summary>
        public static BitmapImage GetBitmapImage(string path, FileStream fileStream = null)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            try
            {
                using (FileStream bitmapStream = fileStream ?? new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    BitmapImage bitmap = new BitmapImage();

                    bitmap.BeginInit();
                    bitmap.StreamSource = bitmapStream;
                    // OnLoad decodes the whole image during EndInit, which is why the stream can
                    // be closed right after and the file is not kept locked.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    bitmapStream.Close();
                    bitmapStream.Dispose();

                    return bitmap;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, methodName: nameof(GetBitmapImage));
            }

            return null;
        }

        /// <summary>
        /// Returns 15 entries in a fixed order: nine enterprise backgrounds numbered 1 to 9, then
        /// six common ones numbered 1 to 6, each with a full image URL and a preview URL.
        /// </summary>
        public static DynamicVBProperties[] GetDefaultVBProperties()
        {
            List<DynamicVBProperties> dynamicVBProperties = new List<DynamicVBProperties>();
            for (var i = 1; i < 10; i++)
            {
                dynamicVBProperties.Add(new DynamicVBProperties
                {
                    VBImageURL = $"https://images.meetapp.example/Desktop/VBImages/Enterprise/VBEnterprise{i.ToString()}.jpg",
                    VBImagePreviewURL = $"https://images.meetapp.example/Desktop/VBImages/Enterprise/VBEnterprise{i.ToString()}_Preview.jpg",
                    isEnterprise = true,
                });
            }

            for (var i = 1; i < 7; i++)
            {
                dynamicVBProperties.Add(new DynamicVBProperties
                {
                    VBImageURL = $"https://images.meetapp.example/Desktop/VBImages/Common/VBCommon{i.ToString()}.jpg",
                    VBImagePreviewURL = $"https://images.meetapp.example/Desktop/VBImages/Common/VBCommon{i.ToString()}_Preview.jpg",
                });
            }

            return dynamicVBProperties.ToArray();
        }
        #endregion Public methods
    }
}
