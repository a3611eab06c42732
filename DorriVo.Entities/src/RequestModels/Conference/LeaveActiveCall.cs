/*
 * Pairs an event name, held in @event because event is a C# keyword, with data naming the
 * participant and the room being left.
 */
namespace DorriVo.Entities.RequestModels.Conference
{
    public class LeaveActiveCall
    {
        public string @event   { get; set; }
        public LeaveActiveData data { get; set; }
    }

    public class LeaveActiveData
    {
        public string participantId { get; set; }
        public string roomPin { get; set; }
        public string roomID { get; set; }
        public string dorrivoId { get; set; }
    }
}
