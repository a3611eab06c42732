/*
 * Holds one integer duration; this code defines no unit for it.
 */
namespace DorriVo.Entities.Messages
{
    public class ReRenderingTimerMessage
    {
        public int Duration { get; set; }
    }
}
