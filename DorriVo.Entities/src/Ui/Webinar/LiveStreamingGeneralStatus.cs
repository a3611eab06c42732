/*
 * Wraps a LiveStreamingModel with an IsSuccess flag, which is false by default.
 */
namespace DorriVo.Entities.Ui.Webinar
{
    public class LiveStreamingGeneralStatus
    {
        public LiveStreamingModel LiveStreamingModel { get; set; }
        public bool IsSuccess { get; set; }
    }
}
