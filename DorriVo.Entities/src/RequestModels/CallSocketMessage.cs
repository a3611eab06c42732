using DorriVo.Entities.ResponseModels;
using System.Collections.Generic;

namespace DorriVo.Entities.RequestModels
{
    /// <summary>
    /// Socket payload for a call invite, carrying the room, the owner and manual endpoint
    /// addresses.
    /// </summary>
    public class CallSocketMessage
    {
        /// <summary>
        /// CallRoomDetailsModel.
        /// </summary>
        public CallRoomDetailsModel rmDetails { get; set; }
        /// <summary>
        /// UserProfileResponseNodeModel.
        /// </summary>
        public UserProfileResponseNodeModel owner { get; set; }
        /// <summary>
        /// Manuals Ip's.
        /// </summary>
        public List<ManualIps> manualIps { get; set; }
        /// <summary>
        /// Gets or sets DorrivoId.
        /// </summary>
        public string dorrivoId { get; set; }
        /// <summary>
        /// Gets or sets Topic.
        /// </summary>
        public string topic { get; set; }
    }

    /// <summary>
    /// VCInviteDtl.
    /// </summary>
    [System.Serializable]
    public class VCInviteDtl
    {
        /// <summary>
        /// Gets or sets RoomID.
        /// </summary>
        public string roomID { get; set; }
        /// <summary>
        /// Gets or sets Type.
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// Gets or sets IpAddress.
        /// </summary>
        public string ipaddress { get; set; }
        /// <summary>
        /// Gets or sets VCId's
        /// </summary>
        public List<string> vcIds { get; set; }
        /// <summary>
        /// Gets or sets ManualIps.
        /// </summary>
        public List<ManualIps> manualIps { get; set; }
    }

    /// <summary>
    /// ManualIps.
    /// </summary>
    [System.Serializable]
    public class ManualIps
    {
        /// <summary>
        /// Gets or sets Type.
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// Gets or sets ipAddress.
        /// </summary>
        public string ipaddress { get; set; }
    }
    /// <summary>
    /// seek is a string, so its format is chosen by the caller.
    /// </summary>
    public class MediaActionRequestModel
    {
        public string mediaId { get; set; }
        public string dorrivoId { get; set; }
        public bool paused { get; set; }
        public string seek { get; set; }
    }
}
