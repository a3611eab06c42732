/*
 * Settings for one live stream target: name, platform, stream key, streaming and page URLs, and a
 * linked dorrivoId.
 */
namespace DorriVo.Entities.ResponseModels
{
    public class LiveStreamingDataModel
    {
        public string streamName { get; set; }
        public string streamPlatform { get; set; }
        public string streamKey { get; set; }
        public string streamingUrl { get; set; }
        public string streamPageUrl { get; set; }
        public string dorrivoId { get; set; }
        public string _id { get; set; }
    }
}
