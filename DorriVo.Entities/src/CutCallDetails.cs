/*
 * Event envelope for cutting a call: an event name in @event, prefixed because event is a C#
 * keyword, and a CutCall payload naming the users, room and history entry involved.
 */
using System.Collections.Generic;

namespace DorriVo.Entities
{
    public class CutCallDetails
    {
        public string @event { get; set; }

        public CutCall data { get; set; }
    }
    
    public class CutCall
    {
        public List<string> userIds { get; set; }
        public string userId { get; set; }
        public string eventType { get; set; }
        public string name { get; set; }
        public string phoneNo { get; set; }
        public string ownId { get; set; }
        public string roomKey { get; set; }
        public string historyId { get; set; }
        public string roomID { get; set; }
    }
}
