/*
 * Holds stream settings: an enabled flag, server URL, key, page URL and type; IsChecked is a
 * string, not a bool.
 */
namespace DorriVo.Entities.Ui.Webinar
{
    public class LiveStreamingModel
    {
        public bool enabled { get; set; }
        public string serverUrl { get; set; }
        public string streamKey { get; set; }
        public string streamPageUrl { get; set; }
        public string Streamingtype { get; set; }
        public string IsChecked { get; set; }
    }
}
