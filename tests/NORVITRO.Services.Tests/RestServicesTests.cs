using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DorriVo.Constant;
using DorriVo.Entities.ResponseModels;
using Moq;
using Newtonsoft.Json.Linq;
using NORVITRO.Services.Interfaces;
using Xunit;

// The services share static settings (Constants.BaseEndPoint, the access token): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORVITRO.Services.Tests
{
    /// <summary>
    /// The REST services over RestClient, against the test backend set as the API address.
    /// </summary>
    public class RestServicesTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();

        public RestServicesTests()
        {
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = null;
        }

        public void Dispose()
        {
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task PhoneSignInSendsNumberAndCodeAndReturnsTheTokens()
        {
            _server.Reply(200, "{\"jwt\":\"access-1\",\"refToken\":\"refresh-1\"}");
            var service = new OttService(_client, new Mock<IServiceUtility>().Object);

            var result = await service.VerifyOTP("9000000001", "123456", false, null, "Sign", "VerifyOTP");

            Assert.False(result.HasError);
            Assert.Equal("access-1", result.Data.jwt);
            Assert.Equal("refresh-1", result.Data.refToken);
            var request = _server.Requests.Single();
            Assert.Equal("POST /api/verifyotp", request.Method + " " + request.Path);
            var body = JObject.Parse(request.Body);
            Assert.Equal("9000000001", (string)body["phoneNo"]);
            Assert.Equal("123456", (string)body["otp"]);
        }

        [Fact]
        public async Task SignInRefusedForAnotherDeviceCarriesStatusMessageAndSwitchToken()
        {
            _server.Reply(429, "{\"errors\":\"Signed in on another device\",\"token\":\"switch-1\"}");
            var service = new OttService(_client, new Mock<IServiceUtility>().Object);

            var result = await service.VerifyOTP("9000000001", "123456", false, null, "Sign", "VerifyOTP");

            Assert.True(result.HasError);
            Assert.Equal((HttpStatusCode)429, result.StatusCode);
            Assert.Equal("Signed in on another device", result.Message);
            Assert.Equal("switch-1", result.Token);
        }

        [Fact]
        public async Task JournalReadsTheEventsAfterTheLastId()
        {
            _server.Reply(200, "{\"journals\":[{\"_id\":\"j-8\",\"journalData\":{\"metaData\":{\"event\":\"callEnd\"}}}]}");

            var result = await new JournalService(_client).GetSocketEvents("j-7");

            Assert.Equal("j-8", result.Data.journals.Single()._id);
            Assert.Equal("/api/journals?lastJId=j-7", _server.Requests.Single().Path);
        }

        [Fact]
        public async Task SavedLiveStreamIsReplacedByIdAndTheReplyRead()
        {
            _server.Reply(200, "{\"_id\":\"ls-1\",\"streamName\":\"Town hall\",\"streamPlatform\":\"yt\"}");
            var model = new LiveStreamingDataModel { streamName = "Town hall", streamPlatform = "yt", streamKey = "key-1", streamingUrl = "rtmp://127.0.0.1/live" };

            var result = await new LiveStreamingService(_client).CreateUpdateLiveStream(model, true, "ls-1");

            Assert.False(result.HasError);
            Assert.Equal("ls-1", result.Data._id);
            var request = _server.Requests.Single();
            Assert.Equal("PUT /api/livestream/ls-1", request.Method + " " + request.Path);
            Assert.Equal("key-1", (string)JObject.Parse(request.Body)["streamKey"]);
        }

        [Fact]
        public async Task ServerErrorIsRetriedAndTheNextReplyReturned()
        {
            _server.Reply(503, "{}").Reply(200, "{\"ok\":true}");

            var response = await _client.GetAsync(Constants.BaseEndPoint + "config", preLogin: true);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(2, _server.Requests.Count);
        }

        [Fact]
        public async Task FailedSendBecomesAnErrorReplyWithTheCodeInItsBody()
        {
            var response = await _client.GetAsync($"http://127.0.0.1:{TestServer.FreePort()}/api/config", preLogin: true);

            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
            Assert.Equal(417, (int)JObject.Parse(await response.Content.ReadAsStringAsync())["customCode"]);
        }
    }
}
