/*
 * Pairs a Success flag with the LiveStreamOption it refers to.
 */
using DorriVo.Entities.Enums;

namespace DorriVo.Entities.Ui.Webinar
{
    public class LiveStreamingStatus
    {
        public bool Success { get; set; }
        public LiveStreamOption Option { get; set; }
    }
}
