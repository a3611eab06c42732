/*
 * Drives LoginModel over real AuthService, ConfigService and OttService sharing one RestClient,
 * with the dialog service and service utility mocked so their calls can be set up or verified.
 * Each test queues TestServer replies in request order, then checks the request paths, the token
 * left in DorriVoConstant, and the LoginDto, EmailLoginModel, SamlViewDto or PreLoginModel caught
 * through Messenger. The model methods return an empty string on success and otherwise the message
 * to show. The last tests build a real ServiceUtility over the shared client to check that
 * sign-out clears the profile and that the client refreshes an expired token.
 */
using NORVITRO.Services.Tests;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Login;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Newtonsoft.Json.Linq;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using Xunit;

// The models share static settings (API address, tokens, global variables): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// Sign-in as the login views drive it (phone OTP, email and password, the account check, sign-in
    /// after a forced sign-out), sign-out and the token refresh, over the real services and
    /// RestClient against the test backend set as the API address.
    /// </summary>
    public class LoginModelTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        private readonly Mock<IServiceUtility> _serviceUtility = new Mock<IServiceUtility>();
        private readonly Mock<IDialogService> _dialogService = new Mock<IDialogService>();
        private readonly LoginModel _model;

        public LoginModelTests()
        {
            // The main, cloud and API addresses all point at /api/, and the config API at /cfg/,
            // which is why the email flow's check goes to /cfg/utils/wtc.
            Constants.BaseEndPoint = AppConfigSettings.CloudApiAddress = AppConfigSettings.ApiAddress = _server.Url + "api/";
            AppConfigSettings.ConfigApi = _server.Url + "cfg/";
            // Every test starts with no tokens.
            BaseGlobalVariables.Instance.ResetToken();
            DorriVoConstant.Accesstoken = null;
            // AuthService and OttService share the mocked service utility whose GetUserProfile the
            // tests verify or set up.
            _model = new LoginModel(new AuthService(_client, _serviceUtility.Object), new ConfigService(_client),
                new OttService(_client, _serviceUtility.Object), _dialogService.Object, _serviceUtility.Object);
        }

        public void Dispose()
        {
            Messenger.Reset();
            SimpleIoc.Default.Reset();
            // Clears the tokens, profile, sign-out flag and config that the sign-ins leave behind.
            BaseGlobalVariables.Instance.ResetToken();
            BaseGlobalVariables.Instance.UserProfile = null;
            BaseGlobalVariables.Instance.UserLogOut = false;
            BaseGlobalVariables.Instance.AppConfig = null;
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task PhoneSignInRequestsCodeThenStoresTokensAndAnnouncesTheLogin()
        {
            LoginDto announced = null;
            Messenger.Default.Register<LoginDto>(this, dto => announced = dto);
            // An empty reply answers getotp; the second, with jwt and refToken, answers verifyotp.
            _server.Reply(200, "{}").Reply(200, "{\"jwt\":\"access-1\",\"refToken\":\"refresh-1\"}");

            Assert.Equal(string.Empty, await _model.GetOTPMethod("9000000001", true));
            Assert.Equal(string.Empty, await _model.MobileLogin("9000000001", "123456"));

            Assert.Equal(new[] { "/api/getotp", "/api/verifyotp" }, _server.Requests.Select(r => r.Path));
            Assert.Equal("123456", (string)JObject.Parse(_server.Requests.Last().Body)["otp"]);
            Assert.Equal("access-1", DorriVoConstant.Accesstoken);
            Assert.True(BaseGlobalVariables.Instance.OTTLogin);
            Assert.True(announced.LoginFlow);
            // After the code is verified, the profile is fetched exactly once through the service
            // utility.
            _serviceUtility.Verify(s => s.GetUserProfile(null, false), Times.Once());
        }

        [Fact]
        public async Task ShortCodeIsRefusedWithoutCallingTheBackend()
        {
            // A three-digit code is refused before any request is sent, while the six-digit code
            // above is sent.
            var error = await _model.MobileLogin("9000000001", "123");

            Assert.False(string.IsNullOrEmpty(error));
            Assert.Empty(_server.Requests);
        }

        [Fact]
        public async Task SignInHeldByAnotherDeviceMovesHereWhenTheUserAgrees()
        {
            LoginDto announced = null;
            Messenger.Default.Register<LoginDto>(this, dto => announced = dto);
            // A 429 reply carrying a switch token: the model shows the errors text in a yes/no
            // dialog, and on Yes it posts that token to /login/switch and keeps the third reply's
            // tokens.
            _server.Reply(200, "{}")
                .Reply(429, "{\"errors\":\"Signed in on another device\",\"token\":\"switch-1\"}")
                .Reply(200, "{\"jwt\":\"access-2\",\"refToken\":\"refresh-2\"}");
            // The setup matches only the server's exact errors text with these default arguments.
            _dialogService.Setup(d => d.ShowDialogYesNo("Signed in on another device", It.IsAny<string>(), It.IsAny<string>(),
                It.IsAny<string>(), false, false, "")).ReturnsAsync(DialogResult.Yes);

            await _model.GetOTPMethod("9000000001", true);
            Assert.Equal(string.Empty, await _model.MobileLogin("9000000001", "123456"));

            var switchRequest = _server.Requests.Last();
            Assert.Equal("/api/login/switch", switchRequest.Path);
            Assert.Equal("switch-1", (string)JObject.Parse(switchRequest.Body)["token"]);
            Assert.Equal("access-2", DorriVoConstant.Accesstoken);
            Assert.True(announced.LoginFlow);
        }

        /// <summary>
        /// Request paths in arrival order.
        /// </summary>
        private string[] Paths => _server.Requests.Select(r => r.Path).ToArray();

        [Fact]
        public async Task EmailSignInFindsTheAccountThenSignsInAndAnnouncesTheLogin()
        {
            EmailLoginModel passwordPage = null;
            LoginDto announced = null;
            Messenger.Default.Register<EmailLoginModel>(this, m => passwordPage = m);
            Messenger.Default.Register<LoginDto>(this, dto => announced = dto);
            // The profile fetch after sign-in is faked so that it sets a profile with
            // hasPasswordChangedAfterLogin true.
            _serviceUtility.Setup(s => s.GetUserProfile(null, false)).Callback(() =>
                BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { hasPasswordChangedAfterLogin = true });
            // No company sign-on for the domain, then the account check finds the account.
            _server.Reply(404, "{}").Reply(200, "{\"isOTT\":false}").Reply(200, "{}").Reply(200, "{\"jwt\":\"access-1\",\"refToken\":\"refresh-1\"}");

            // The email's domain goes to authorize first; the account check then opens the
            // password page, which receives the email as userName.
            Assert.Equal(string.Empty, await _model.Login("ann@corp.test"));
            Assert.Equal("ann@corp.test", passwordPage.userName);
            Assert.Equal(string.Empty, await _model.EmailLogin("ann@corp.test", "Secret-1"));

            Assert.Equal(new[] { "/api/authorize/corp.test", "/api/isottuser", "/cfg/utils/wtc", "/api/user/login" }, Paths);
            Assert.Equal("access-1", DorriVoConstant.Accesstoken);
            Assert.True(announced.LoginFlow);
        }

        [Fact]
        public async Task EmailTypedAfterSpacesAsksForItsOwnDomainsSignOn()
        {
            _server.Reply(404, "{}").Reply(404, "{}");

            // The leading spaces are dropped before the domain is taken from the email.
            await _model.Login("  ann@corp.test");

            Assert.Equal("/api/authorize/corp.test", Paths[0]);
        }

        [Fact]
        public async Task CompanyEmailOnTheSamlListOpensTheSamlPageTheBackendNames()
        {
            SamlViewDto samlPage = null;
            Messenger.Default.Register<SamlViewDto>(this, dto => samlPage = dto);
            BaseGlobalVariables.Instance.AppConfig = new AppConfig();
            _server.Reply(200, "{\"authUrl\":\"http://127.0.0.1/idp/login\"}");

            Assert.Equal(string.Empty, await _model.Login("Ann@Group-Corp.example"));

            // The mixed-case email is lowercased and escaped (@ as %40) in the saml query, and no
            // account check follows.
            Assert.Equal(new[] { "/api/authorize/saml?email=ann%40group-corp.example" }, Paths);
            Assert.Equal("http://127.0.0.1/idp/login", samlPage.SourceURL);
        }

        [Fact]
        public async Task UnknownNumberGetsTheServersMessageAndNoCode()
        {
            _server.Reply(404, "{\"errors\":\"No account for this number\"}");

            // A 404 from the account check returns its errors text, and no code is requested.
            Assert.Equal("No account for this number", await _model.Login("9000000002"));
            Assert.Equal(new[] { "/api/isottuser" }, Paths);
        }

        [Fact]
        public async Task SignInAfterAForcedSignOutReachesTheBackend()
        {
            // A forced sign-out leaves the flag set; the first screen's sign-in resets the token.
            BaseGlobalVariables.Instance.ForceLogOut = true;
            // ResetToken runs while the forced sign-out flag is still set, as the first screen's
            // sign-in does.
            BaseGlobalVariables.Instance.ResetToken();
            _server.Reply(200, "{\"isOTT\":true}");

            // isOTT true leads straight to getotp.
            Assert.Equal(string.Empty, await _model.Login("9000000001"));
            Assert.Equal(new[] { "/api/isottuser", "/api/getotp" }, Paths);
        }

        [Fact]
        public async Task SignOutTellsTheBackendResetsTheSessionAndReturnsToTheFirstScreen()
        {
            PreLoginModel firstScreen = null;
            Messenger.Default.Register<PreLoginModel>(this, m => firstScreen = m);
            DorriVoConstant.Accesstoken = "access-1";

            await _model.LogOutAsync();

            var request = _server.Requests.Single();
            // Logout is posted with the current access token as its Authorization value.
            Assert.Equal("POST /api/logout access-1", $"{request.Method} {request.Path} {request.Authorization}");
            _serviceUtility.Verify(s => s.ResetValues(), Times.Once());
            _dialogService.Verify(d => d.ShowOkWithSuccessImgDialog(It.IsAny<string>(), It.IsAny<string>(), true, ""), Times.Once());
            Assert.True(firstScreen.IsReset);
        }

        [Fact]
        public async Task SignOutForgetsTheUsersProfile()
        {
            // Registers a pubnub mock in the container before the ServiceUtility is built.
            SimpleIoc.Default.Register(() => Mock.Of<IGenericPubnubService>());
            var serviceUtility = new ServiceUtility(_dialogService.Object, Mock.Of<IConferenceService>(), Mock.Of<IConfigService>(), Mock.Of<ISocketService>(),
                Mock.Of<IReportProblemService>(), Mock.Of<IStorageService>(), _client);
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { _id = "me" };

            // As LoginModel.LogOutAsync and the other sign-outs run it.
            await serviceUtility.ResetValues();

            Assert.Null(BaseGlobalVariables.Instance.UserProfile);
        }

        [Fact]
        public async Task ExpiredTokenIsRefreshedOnceAndTheCallSentWithTheNewToken()
        {
            SimpleIoc.Default.Register(() => Mock.Of<IGenericPubnubService>());
            // Built but not kept: the refresh below is expected only once a ServiceUtility has
            // been built over _client.
            new ServiceUtility(_dialogService.Object, Mock.Of<IConferenceService>(), Mock.Of<IConfigService>(), Mock.Of<ISocketService>(),
                Mock.Of<IReportProblemService>(), Mock.Of<IStorageService>(), _client);
            DorriVoConstant.Accesstoken = "access-old";
            DorriVoConstant.Refreshtoken = "refresh-old";
            // An expiry one minute in the past makes the token stale before the call.
            DorriVoConstant.AccesstokenExpiry = DateTime.UtcNow.AddMinutes(-1);
            _server.Reply(200, "{\"jwt\":\"access-new\",\"refToken\":\"refresh-new\"}");

            var call = _client.GetAsync(Constants.BaseEndPoint + "meetings");
            // The call must finish within ten seconds, so a refresh that hangs fails the test
            // instead of blocking it.
            Assert.Same(call, await Task.WhenAny(call, Task.Delay(10000)));

            // One refresh sent with the old token, then the original GET carrying the new token.
            Assert.Equal(new[] { "POST /api/refreshtoken access-old", "GET /api/meetings access-new" },
                _server.Requests.Select(r => $"{r.Method} {r.Path} {r.Authorization}"));
        }
    }
}
