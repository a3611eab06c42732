/*
 * Describes a room's state in RoomDetails, which covers breakout fields, RoomInfo, the
 * RoomParticipant, Agora tokens and a DorriVoParticipants status block. RoomDetailRefresh and
 * EndBreakOutSession wrap their payloads under an @event name.
 */
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;

namespace DorriVo.Entities.Socket
{
    public class RoomDetails
    {

        public string breakoutRoomId { get; set; }
        public string name { get; set; }
        public string historyId { get; set; }
        public RoomInfo roomInfo { get; set; }
        public bool breakoutRoomStart { get; set; }
        public RoomParticipant participant { get; set; }
        public string agoraToken { get; set; }
        public int agoraUid { get; set; }
        public string agoraRtmToken { get; set; }
        /// <summary>
        /// agoraMaxParticipants reads 30 when never set, while agoraUid defaults to 0.
        /// </summary>
        public int agoraMaxParticipants { get; set; } = 30;
        public bool forBetaTesting { get; set; }

        public DorriVoParticipants roomConnectionStatusInfo { get; set; }

    }
    /// <summary>
    /// This member-less AgoraScreenShareInfo is separate from the one in DorriVo.Entities.Ui.
    /// Inside this namespace, the name resolves to this class before the imported one.
    /// </summary>
    public class AgoraScreenShareInfo
    {
      
        public AgoraScreenShareInfo() { }
       
    }
    public class RoomDetailRefresh
    {
        public string @event { get; set; }
        public RoomDetails data { get; set; }
    }

    public class EndBreakOutSession
    {
        public string @event { get; set; }
        public EndBRSession data { get; set; }
    }

    public class EndBRSession
    {
        public string dorrivoId { get; set; }
        /// <summary>
        /// eventTime is kept as a string, so no date parsing happens here.
        /// </summary>
        public string eventTime { get; set; }
    }
}
