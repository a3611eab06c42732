/*
 * Holds a single waiting-room flag, false unless a caller sets it.
 */
namespace DorriVo.Entities.Messages
{
    public class MeetingInProgressModel
    {
        public bool IsWaitingRoom { get; set; }
    }
}
