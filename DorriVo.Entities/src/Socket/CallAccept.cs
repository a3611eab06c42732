/*
 * Models a call-accept message as an @event name plus a CallAcceptData payload with user, device
 * and history ids and a status flag.
 */
namespace DorriVo.Entities.Socket
{
    public class CallAccept
    {
        public string @event { get; set; }
        public CallAcceptData data { get; set; }
    }

    public class CallAcceptData
    {
        public string userId { get; set; }
        public string deviceId { get; set; }
        public string historyId { get; set; }
        public bool status { get; set; }
    }
}
