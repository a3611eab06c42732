/*
 * Carries everything needed to join a room: the room URL, key and PIN, the display name, the Agora
 * channel, tokens and uid, the host and speaker flags, and the view model that receives connection
 * events.
 */
using DorriVo.MediaEngine.Interfaces;

namespace DorriVo.MediaEngine.Models
{
    public class ConnectToRoomDto
    {
        public string RoomUrl {get; set; }
        public string DisplayName {get; set; }
        public string RoomKey {get; set; }
        public string RoomPin {get; set; }
        public IConferenceViewModel ConnectionEventReceiver {get; set; }
        public string ChannelName {get; set; }
        public string AgoraToken {get; set; }
        public string AgoraRtmToken {get; set; }
        public int AgoraUid {get; set; }
        public bool IsHost {get; set; }
        public bool IsSpeaker { get; set; }
    }
}
