/*
 * Pairs a call's data with whether it is a video call.
 */
namespace DorriVo.Entities
{
    public class DirectCallDataModel
    {
        public bool isVideo { get; set; }
        public CallDataModel callDataModel { get; set; }
    }
}
