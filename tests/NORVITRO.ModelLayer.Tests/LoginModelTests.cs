using NORVITRO.Services.Tests;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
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
    /// Phone sign-in as the login views drive it: OTP request, then verification, over the real
    /// services against the test backend set as the API address.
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
            AppConfigSettings.CloudApiAddress = AppConfigSettings.ApiAddress = _server.Url + "api/";
            DorriVoConstant.Accesstoken = null;
            _model = new LoginModel(new AuthService(_client, _serviceUtility.Object), new ConfigService(_client),
                new OttService(_client, _serviceUtility.Object), _dialogService.Object, _serviceUtility.Object);
        }

        public void Dispose()
        {
            Messenger.Reset();
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task PhoneSignInRequestsCodeThenStoresTokensAndAnnouncesTheLogin()
        {
            LoginDto announced = null;
            Messenger.Default.Register<LoginDto>(this, dto => announced = dto);
            _server.Reply(200, "{}").Reply(200, "{\"jwt\":\"access-1\",\"refToken\":\"refresh-1\"}");

            Assert.Equal(string.Empty, await _model.GetOTPMethod("9000000001", true));
            Assert.Equal(string.Empty, await _model.MobileLogin("9000000001", "123456"));

            Assert.Equal(new[] { "/api/getotp", "/api/verifyotp" }, _server.Requests.Select(r => r.Path));
            Assert.Equal("123456", (string)JObject.Parse(_server.Requests.Last().Body)["otp"]);
            Assert.Equal("access-1", DorriVoConstant.Accesstoken);
            Assert.True(BaseGlobalVariables.Instance.OTTLogin);
            Assert.True(announced.LoginFlow);
            _serviceUtility.Verify(s => s.GetUserProfile(null, false), Times.Once());
        }

        [Fact]
        public async Task ShortCodeIsRefusedWithoutCallingTheBackend()
        {
            var error = await _model.MobileLogin("9000000001", "123");

            Assert.False(string.IsNullOrEmpty(error));
            Assert.Empty(_server.Requests);
        }

        [Fact]
        public async Task SignInHeldByAnotherDeviceMovesHereWhenTheUserAgrees()
        {
            LoginDto announced = null;
            Messenger.Default.Register<LoginDto>(this, dto => announced = dto);
            _server.Reply(200, "{}")
                .Reply(429, "{\"errors\":\"Signed in on another device\",\"token\":\"switch-1\"}")
                .Reply(200, "{\"jwt\":\"access-2\",\"refToken\":\"refresh-2\"}");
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
    }
}
