/*
 * Carries two flags, Refresh and RTCCheck, which the constructor sets and which default to false
 * when omitted.
 */
namespace DorriVo.Entities
{
    public class RecentsModel
    {
        public bool Refresh { get; set; }
        public bool RTCCheck { get; set; }
        public RecentsModel(bool refresh = false, bool rtcCheck = false)
        {
            Refresh = refresh;
            RTCCheck = rtcCheck;
        }
    }
}
