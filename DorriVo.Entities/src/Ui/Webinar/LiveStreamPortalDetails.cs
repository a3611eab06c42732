/*
 * Holds live-stream settings: the chosen LiveStreamOption, server URL, key and page URL, plus
 * call-page and streaming flags.
 */
using DorriVo.Entities.Enums;

namespace DorriVo.Entities.Ui.Webinar
{
    public class LiveStreamPortalDetails
    {
        public LiveStreamOption StreamingOption { get; set; }
        public bool FromCallPage { get; set; }
        public string StreamingUrl { get; set; }
        public string StreamingKey { get; set; }
        public string StreamingPageUrl { get; set; }
        public bool IsStreaming { get; set; }
    }
}
