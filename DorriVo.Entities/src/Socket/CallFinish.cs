/*
 * Models a call-finish message as an @event name plus a CallFinishData payload of flags and ids.
 * The @ prefix lets the keyword event serve as a property name.
 */
namespace DorriVo.Entities.Socket
{
    public class CallFinish
    {
        public string @event { get; set; }
        public CallFinishData data { get; set; }
    }

    public class CallFinishData
    {
        public bool isFinished { get; set; }
        public string roomKey { get; set; }
        public string host { get; set; }
        public bool dropExisting { get; set; }
        public string meetingId { get; set; }
        public string journalId { get; set; }
    }

}
