/*
 * Records one participant moving from the room with id fromId to the room with id toId.
 */
namespace DorriVo.Entities.RequestModels
{
    public class ParticipantMove
    {
        public RoomParticipant participant { get; set; }
        public string fromId { get; set; }
        public string toId { get; set; }
    }
}
