/*
 * Holds one stream's call statistics: resolution, frame rate, audio-only state, packet loss and
 * freeze figures, and the requested StreamQuality alongside Sq.
 */
using DorriVo.Entities.Enums;

namespace DorriVo.Entities.ResponseModels
{
    public class UserCallStatsModel
    {
        public int Width { get; set; }
        public int Heigth { get; set; }
        public int FPS { get; set; }
        public bool IsAudioOnly { get; set; }
        public int PacketLossRate { get; set; }
        public int TotalFrozenTime { get; set; }
        public int FrozenRate { get; set; }
        public StreamQuality Requested { get; set; }
        public StreamQuality Sq { get; set; }
    }
}
