/*
 * Holds a single StreamName string, which is null until assigned.
 */
namespace DorriVo.Entities.Ui.Webinar
{
    public class CheckedStopLiveStreams
    {
        public string StreamName { get; set; }
    }
}
