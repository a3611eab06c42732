/*
 * VidyoMessage holds a message type with target, share and host identifiers, a user list, a sender
 * and a reaction type. WaitingRoomMessage wraps an event name and a WaitingRoomData entry
 * describing a member, who accepted them and image metadata.
 */
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Socket;
using System.Collections.Generic;

namespace DorriVo.Entities.Messages
{
    public class VidyoMessage
    {
        public string type { get; set; }
        public string message { get; set; }
        public string targetParticipantId { get; set; }
        public string targetParticipantGuestId { get; set; }
        public string targetParticipantName { get; set; }
        public string shareParticipantId { get; set; }
        public List<CallUser> users { get; set; }
        public bool newlyJoined { get; set; }
        public string targetHostUserId { get; set; }
        public SenderInfo sender { get; set; }
        /// <summary>
        /// This uid is a string, whereas ShareSuccess.ShareUserId and ScreenShareDto.agoraUid are
        /// ints.
        /// </summary>
        public string agoraShareUid { get; set; }
        public string reactionsType { get; set; }
    }

    public class SenderInfo
    {
        public string name { get; set; }
        public string participantId { get; set; }
        public string userId { get; set; }
    }

    public class WaitingRoomMessage
    {
        /// <summary>
        /// The @ prefix allows the keyword event as a property name.
        /// </summary>
        public string @event { get; set; }
        public WaitingRoomData data { get; set; }
    }

    public class WaitingRoomData
    {
        public string dorrivoId { get; set; }
        public string memberId { get; set; }
        public string memberName { get; set; }
        public string acceptedBy { get; set; }
        public bool accepted { get; set; }
        public string waitingRoomId { get; set; }
        public ImageMeta imageMeta { get; set; }
    }
}
