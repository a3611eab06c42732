/*
 * Wraps a list of room participants. Each entry identifies one person by user, participant and
 * device IDs, a URI and a name, with an isLegacy flag and a picture string.
 */
using System.Collections.Generic;

namespace DorriVo.Entities.RequestModels
{
    public class Participants
    {
        public List<RoomParticipant> participants { get; set; }
    }

    public class RoomParticipant
    {
        public string userId { get; set; }
        public string participantUri { get; set; }
        public string participantName { get; set; }
        public string deviceId { get; set; }
        public bool isLegacy { get; set; }
        public string participantId { get; set; }
        public string ProfilePicture { get; set; }
    }
}
