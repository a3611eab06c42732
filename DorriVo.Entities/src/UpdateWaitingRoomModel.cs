/*
 * Holds the result of a waiting-room update, with success, state and user ID, plus a pair of
 * member and meeting IDs.
 */
using System.Xml.Serialization;

namespace DorriVo.Entities
{
    public class UpdateWaitingRoomModel
    {
        public bool success { get; set; }
        public bool waitingRoom { get; set; }
        public string userId { get; set; }
    }

    public class WaitingRoomParticipentModel
    {
        public string memberId { get; set; }
        public string meetingId { get; set; }
    }
}
