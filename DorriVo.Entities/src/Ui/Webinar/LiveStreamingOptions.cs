/*
 * Pairs a description text with its LiveStreamOption value.
 */
using DorriVo.Entities.Enums;

namespace DorriVo.Entities.Ui.Webinar
{
    public class LiveStreamingOptions
    {
        public string Description { get; set; }
        public LiveStreamOption LiveStreamOption { get; set; }
    }
}
