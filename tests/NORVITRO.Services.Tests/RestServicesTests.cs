/*
 * Drives the REST services and RestClient itself against a fresh local backend for each test. It
 * checks request paths, methods and bodies, and how replies, retries and failed sends come back.
 * The constructor points the static API address at the backend and clears the static access token.
 * The partial class's host-control tests share these fields and this setup.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DorriVo.Constant;
using DorriVo.Entities.ResponseModels;
using Newtonsoft.Json.Linq;
using Xunit;

// The services share static settings (Constants.BaseEndPoint, the access token): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORVITRO.Services.Tests
{
    /// <summary>
    /// The REST services over RestClient, against the test backend set as the API address.
    /// </summary>
    public partial class RestServicesTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();

        public RestServicesTests()
        {
            // Every service builds its URLs from this static, so each test's requests reach its
            // own backend.
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = null;
        }

        public void Dispose()
        {
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task JournalReadsTheEventsAfterTheLastId()
        {
            _server.Reply(200, "{\"journals\":[{\"_id\":\"j-8\",\"journalData\":{\"metaData\":{\"event\":\"callEnd\"}}}]}");

            var result = await new JournalService(_client).GetSocketEvents("j-7");

            Assert.Equal("j-8", result.Data.journals.Single()._id);
            // The last seen journal id goes out as the lastJId query value.
            Assert.Equal("/api/journals?lastJId=j-7", _server.Requests.Single().Path);
        }

        [Fact]
        public async Task SavedLiveStreamIsReplacedByIdAndTheReplyRead()
        {
            _server.Reply(200, "{\"_id\":\"ls-1\",\"streamName\":\"Town hall\",\"streamPlatform\":\"yt\"}");
            var model = new LiveStreamingDataModel { streamName = "Town hall", streamPlatform = "yt", streamKey = "key-1", streamingUrl = "rtmp://127.0.0.1/live" };

            // True with an id replaces the saved stream with a PUT to livestream/ls-1, rather than
            // creating a new one.
            var result = await new LiveStreamingService(_client).CreateUpdateLiveStream(model, true, "ls-1");

            Assert.False(result.HasError);
            Assert.Equal("ls-1", result.Data._id);
            var request = _server.Requests.Single();
            Assert.Equal("PUT /api/livestream/ls-1", request.Method + " " + request.Path);
            Assert.Equal("key-1", (string)JObject.Parse(request.Body)["streamKey"]);
        }

        [Fact]
        public async Task SearchTextIsSentWholeAsTheKeyword()
        {
            await new GlobalSearchService(_client).GetGlobalSearchDataFromNodeAPI("R&D team");

            // The keyword is escaped whole, with & as %26 and space as %20, so the ampersand
            // cannot split the query. Limit and offset are fixed at 50 and 0.
            Assert.Equal("/api/search/v1?limit=50&offset=0&keyword=R%26D%20team", _server.Requests.Single().Path);
        }

        [Fact]
        public async Task InviteCodeIsSentToBeChecked()
        {
            _server.Reply(200, "{\"success\":false}");

            // This check runs with no service utility at all.
            var result = await new SignUpService(_client, null).IsValidInviteCode("AB12");

            // A 200 reply with success false still reads as an invalid code.
            Assert.False(result.Data);
            Assert.Equal("/api/external/isvalid/AB12", _server.Requests.Single().Path);
        }

        [Fact]
        public async Task ServerErrorIsRetriedAndTheNextReplyReturned()
        {
            // A 503 is followed by a 200. The client sends again after the server error and
            // returns the second reply, so the backend records two requests.
            _server.Reply(503, "{}").Reply(200, "{\"ok\":true}");

            var response = await _client.GetAsync(Constants.BaseEndPoint + "config", preLogin: true);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(2, _server.Requests.Count);
        }

        [Fact]
        public async Task FailedSendBecomesAnErrorReplyWithTheCodeInItsBody()
        {
            // FreePort gives a port that nothing listens on, so the send itself fails. The client
            // then returns a 403 whose JSON body carries customCode 417, instead of throwing.
            var response = await _client.GetAsync($"http://127.0.0.1:{TestServer.FreePort()}/api/config", preLogin: true);

            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
            Assert.Equal(417, (int)JObject.Parse(await response.Content.ReadAsStringAsync())["customCode"]);
        }

        [Fact]
        public async Task HostAdmitsAWaitingGuestAndARefusedRemovalIsAnErrorWithTheServersMessage()
        {
            // The admit gets 200 and the removal gets 400.
            _server.Reply(200, "{}").Reply(400, "{\"message\":\"Not the host\"}");
            var service = new WaitingRoomService(_client);

            // True admits through the accept path and false removes through the reject path; the
            // two arrays go out as memberIds and waitingRoomIds.
            var admitted = await service.AcceptOrRejectRequest("1234567890", new[] { "g-1" }, true, "", "", new[] { "w-1" });
            var removed = await service.AcceptOrRejectRequest("1234567890", new[] { "g-2" }, false, "", "", new[] { "w-2" });

            Assert.True(admitted.Data && !admitted.HasError);
            Assert.True(removed.HasError && !removed.Data);
            Assert.Equal("Not the host", removed.Message);
            var requests = _server.Requests.ToArray();
            Assert.Equal(new[] { "/api/shorturl/waitingroom/accept", "/api/shorturl/waitingroom/reject" }, requests.Select(r => r.Path));
            var admit = JObject.Parse(requests[0].Body);
            Assert.Equal(new[] { "1234567890", "g-1", "w-1" }, new[] { (string)admit["dorrivoId"], (string)admit["memberIds"][0], (string)admit["waitingRoomIds"][0] });
        }
    }
}
