/*
 * Carries waiting participant IDs and room IDs as arrays, together with an event action string and
 * waiting and accept flags.
 */
namespace DorriVo.Entities.RequestModels
{
    public class WaitingRoomModel
    {
        public string[] waitingParticipentIds { get; set; }
        public string[] waitingRoomIds { get; set; }
        public string eventAction { get; set; }
        public bool isWaiting { get; set; }
        public bool isAccept { get; set; }
    }
}
