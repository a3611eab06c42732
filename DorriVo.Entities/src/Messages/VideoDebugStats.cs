/*
 * Holds an Enabled flag, set from the constructor and still settable afterwards.
 */
namespace DorriVo.Entities.Messages
{
    public class VideoDebugStats
    {
        public VideoDebugStats(bool enable)
        {
            Enabled = enable;
        }

        public bool Enabled { get; set; }
    }
}
