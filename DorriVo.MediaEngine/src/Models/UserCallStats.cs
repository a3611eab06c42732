/*
 * Holds a user's call statistics: resolution, frame rate, requested and actual stream quality, an
 * audio-only flag, and packet loss and freeze figures. The values are either left at their
 * defaults or copied from a UserCallStatsModel.
 */
using DorriVo.Entities.Enums;
using DorriVo.Entities.ResponseModels;

namespace DorriVo.MediaEngine.Models
{
    public class UserCallStats
    {
        /// <summary>
        /// Leaves every number at 0, IsAudioOnly false and both qualities at the enum's default
        /// value.
        /// </summary>
        public UserCallStats()
        {

        }
        /// <summary>
        /// Copies field by field, with Requested mapped to RequestedStreamQuality and Sq mapped to
        /// StreamQuality. A null model throws NullReferenceException on the first read.
        /// </summary>
        public UserCallStats(UserCallStatsModel userCallStatsModel)
        {
            Width = userCallStatsModel.Width;
            Heigth = userCallStatsModel.Heigth;
            FPS = userCallStatsModel.FPS;
            RequestedStreamQuality = userCallStatsModel.Requested;
            StreamQuality = userCallStatsModel.Sq;
            IsAudioOnly = userCallStatsModel.IsAudioOnly;
            PacketLossRate = userCallStatsModel.PacketLossRate;
            TotalFrozenTime = userCallStatsModel.TotalFrozenTime;
            FrozenRate = userCallStatsModel.FrozenRate;
        }
        public int Width
        {
            get;
            set;
        }
        public int Heigth
        {
            get;
            set;
        }
        public int FPS
        {
            get;
            set;
        }
        public StreamQuality RequestedStreamQuality
        {
            get;
            set;
        }
        public StreamQuality StreamQuality
        {
            get;
            set;
        }
        public bool IsAudioOnly
        {
            get;
            set;
        }
        public int PacketLossRate
        {
            get;
            set;
        }
        public int TotalFrozenTime
        {
            get;
            set;
        }
        public int FrozenRate
        {
            get;
            set;
        }
    }
}
