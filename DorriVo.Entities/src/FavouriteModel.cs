/*
 * Holds refresh and RTC-check flags, both false unless the constructor is given other values.
 */
namespace DorriVo.Entities
{
    public class FavouriteModel
    {
        public bool RefreshRequired { get; set; }

        public bool RTCCheck { get; set; }

        public FavouriteModel(bool refresh = false, bool rtcCheck = false)
        {
            RefreshRequired = refresh;
            RTCCheck = rtcCheck;
        }
    }
}
