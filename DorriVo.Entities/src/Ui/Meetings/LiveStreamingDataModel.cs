/*
 * Holds a success flag and a streamPageUrl string.
 */
namespace DorriVo.Entities.Ui.Meetings
{
    public class LiveStreamingDataModel
    {
        public bool success { get; set; }
        public string streamPageUrl { get; set; }
    }
}
