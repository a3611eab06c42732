/*
 * Plain data shapes for calls: a socket message wrapping a drop-existing-call payload, the result
 * of joining a call with its owner's details, the switches used when joining a room, a room's
 * connection details, and streaming settings for three targets that share one base type. Apart
 * from RoomDetail.ToString, none of these types has any logic.
 */
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Windows.Controls;

namespace DorriVo.Entities.Calling
{
    public class DropExistingCallSocketModel
    {
        /// <summary>
        /// The @ prefix lets the keyword event serve as the property name, so the member is named
        /// event.
        /// </summary>
        public string @event { get; set; }
        public DropExistingCall data { get; set; }
    }

    public class DropExistingCall
    {
        public string userId { get; set; }
        public List<string> deviceIds { get; set; }
        public string journalId { get; set; }
        public bool isVidyo { get; set; }
        public string dorrivoId { get; set; }

    }

    public class InCallDataModel
    {
        public bool status { get; set; }
        public CallRoomDetails2 roomDetails { get; set; }
        public string historyId { get; set; }
        public string meetingId { get; set; }
        public string pin { get; set; }
        public string link { get; set; }
        public string recorderId { get; set; }
        public OwnerDetailsModel ownerDetails { get; set; }
    }

    public class JoinPersonnelRoomModel
    {
        public bool CallSwitch { get; set; }
        /// <summary>
        /// Nullable, so it has a third state, null, that stays distinct from false.
        /// </summary>
        public bool? MicroPhoneMute { get; set; }
        public bool MicroCamera { get; set; }
        public bool SoftMute { get; set; }
        public bool HardMute { get; set; }
        public bool IsPMI { get; set; }
        /// <summary>
        /// New instances start with an empty end type and "Home" as the source page until a caller
        /// sets them.
        /// </summary>
        public string EndType { get; set; } = string.Empty;
        public string SourcePage { get; set; } = "Home";
    }

    public class OwnerDetailsModel
    {
        public string name { get; set; }
        public string phoneNo { get; set; }
        public string email { get; set; }
        public string ownerUserId { get; set; }
    }

    public class RoomDetail
    {
        public string RoomUrl { get; set; }
        public string DisplayName { get; set; }

        public string RoomKey { get; set; }
        public string RoomPin { get; set; }

        /// <summary>
        /// Joins all four values into one line, for example "RoomUrl: u DisplayName: d RoomKey: k
        /// RoomPin: p"; a null value prints as empty text.
        /// </summary>
        public override string ToString()
        {
            return $"RoomUrl: {this.RoomUrl} DisplayName: {this.DisplayName} RoomKey: {this.RoomKey} RoomPin: {this.RoomPin}";
        }
    }

    [System.Serializable]
    public class StreamingOptionsModel
    {
        public PortalStreamDetailsModel YoutubeSettings { get; set; }
        public PortalStreamDetailsModel FacebookSettings { get; set; }
        public PortalStreamDetailsModel CustomSettings { get; set; }
    }
    /// <summary>
    /// SerializableAttribute is not inherited, so this class and its base each carry it in order to
    /// be serializable together.
    /// </summary>
    [System.Serializable]
    public class PortalStreamDetailsModel : BaseStreamDetailsModel
    {
        public string ServerUrl { get; set; }
        public string StreamKey { get; set; }
        public string StreamPageUrl { get; set; }
    }

    [System.Serializable]
    public class BaseStreamDetailsModel
    {
        public bool Enabled { get; set; }
        public bool Streaming { get; set; }
        public string CallId { get; set; }
    }
}
