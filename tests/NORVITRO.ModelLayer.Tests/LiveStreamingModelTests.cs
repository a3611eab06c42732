/*
 * Drives LiveStreamingModel over a real LiveStreamingService and RestClient against a local
 * TestServer, checking each request's method, path and JSON body. GetStreamType turns the chosen
 * option into the platform segment of the URLs, which is "yt" for Youtube in the asserted paths.
 * Going live is an update of the channel on the room followed by start, and later stop, all under
 * the same room id and type. Apart from the static API address, no shared state is touched, so
 * Dispose only releases the client and server.
 */
using NORVITRO.Services.Tests;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DorriVo.Constant;
using DorriVo.ModelLayer.Meetings;
using Newtonsoft.Json.Linq;
using NORVITRO.Services;
using Xunit;
using StreamTarget = DorriVo.Entities.Ui.Webinar.LiveStreamingModel;

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// Going live from a call and stopping, as the in-call live streaming view does it: the saved
    /// channels are listed, the chosen one is set on the meeting, then the stream is started, later
    /// stopped.
    /// </summary>
    public class LiveStreamingModelTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        private readonly LiveStreamingModel _model;

        public LiveStreamingModelTests()
        {
            // Shared static address, rewritten by each test class; the test classes run one at a
            // time.
            Constants.BaseEndPoint = _server.Url + "api/";
            _model = new LiveStreamingModel(new LiveStreamingService(_client));
        }

        public void Dispose()
        {
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task GoingLiveSetsTheChannelThenStartsAndStopEndsTheStream()
        {
            // Starts empty and is filled through the ref parameter by GetStreamType.
            var type = string.Empty;
            _model.GetStreamType(DorriVo.Entities.Enums.LiveStreamOption.Youtube, ref type);

            // No reply is queued in this test, yet all three calls are expected to come back as
            // 200.
            var update = await _model.UpdateLiveStream("room-1", new StreamTarget { enabled = true, serverUrl = "rtmp://127.0.0.1/live", streamKey = "key-1" }, type);
            var start = await _model.StartStopLiveStream("room-1", type);
            // The trailing true turns the same call into a stop.
            var stop = await _model.StartStopLiveStream("room-1", type, true);

            Assert.All(new[] { update, start, stop }, r => Assert.Equal(HttpStatusCode.OK, r.StatusCode));
            Assert.Equal(new[] { "PUT /api/livestream/room-1/yt", "POST /api/livestream/room-1/yt/start", "POST /api/livestream/room-1/yt/stop" },
                _server.Requests.Select(r => r.Method + " " + r.Path));
            // The channel's stream key travels in the PUT body.
            Assert.Equal("key-1", (string)JObject.Parse(_server.Requests.First().Body)["streamKey"]);
        }

        [Fact]
        public async Task SavedStreamsAreListedForTheChannelPicker()
        {
            _server.Reply(200, "[{\"_id\":\"ls-1\",\"streamName\":\"Town hall\",\"streamPlatform\":\"yt\",\"streamingUrl\":\"rtmp://127.0.0.1/live\",\"streamKey\":\"key-1\"}]");

            var streams = await _model.GetLiveStreams();

            Assert.Equal("GET /api/livestream", _server.Requests.Single().Method + " " + _server.Requests.Single().Path);
            var stream = streams.Single();
            Assert.Equal(new[] { "ls-1", "Town hall", "yt", "key-1" }, new[] { stream._id, stream.streamName, stream.streamPlatform, stream.streamKey });
        }

        [Fact]
        public async Task StreamAddedInSettingsPostsTheFormAndIsDeletedById()
        {
            // Option, name, URL and key together make the model dirty and its input valid, both of
            // which are asserted before saving.
            _model.SelectedLiveStreamingOption = new DorriVo.Entities.Ui.Webinar.LiveStreamingOptions { Description = "YouTube", LiveStreamOption = DorriVo.Entities.Enums.LiveStreamOption.Youtube };
            _model.ChannelName = "Town hall";
            _model.StreamingUrl = "rtmp://a.rtmp.youtube.com/live2";
            _model.StreamingKey = "key-1";
            _server.Reply(200, "{\"_id\":\"ls-2\"}");

            Assert.True(_model.IsDirty && _model.ValidateLiveStreamInput());
            // The platform "yt" is passed directly, and the _id in the reply addresses the delete.
            var added = await _model.CreateUpdateLiveStream("yt");
            var deleted = await _model.DeleteLiveStream(added.Data._id);

            // Create is a POST to the collection; delete goes to the item by id.
            Assert.Equal(new[] { "POST /api/livestream", "DELETE /api/livestream/ls-2" }, _server.Requests.Select(r => r.Method + " " + r.Path));
            Assert.Equal("Town hall", (string)JObject.Parse(_server.Requests.First().Body)["streamName"]);
            Assert.True(deleted.IsSuccessStatusCode);
        }
    }
}
