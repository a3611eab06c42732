/*
 * Supplies call statistics: per-user stats looked up by string uid, Agora RTC and local video
 * stats, and two network quality events.
 */
using DorriVo.MediaEngine.Models;

namespace DorriVo.MediaEngine.Conference
{
    public interface ITaltalixCallStatsObjectProvider
    {
        UserCallStats GetUserStats(string uid);

        agora.rtc.RtcStats GetRtcStats();

        agora.rtc.LocalVideoStats GetLocalVideoStats();

        event TaltalixConnectorEvents.OnNetworkQualityChange NetworkInfoQualityChange;

        event TaltalixConnectorEvents.OnNetworkQualityDetected NetworkBarQualityChange;
    }
}
