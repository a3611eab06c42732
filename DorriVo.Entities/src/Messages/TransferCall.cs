/*
 * Models a nested transfer payload. TransferCall holds an event name and TransferData, which links
 * a Room to history, device and journal ids. Room combines RoomInformation with OwnerDetails and
 * an untyped device id list. RoomInformation gathers room identity, PIN, status, start and end
 * times, three livestream state objects and AdvancedOptions. Ticker and ThankYouMsg are standalone
 * single-flag holders.
 */
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.Messages
{
    public class TransferCall
    {
        /// <summary>
        /// The @ prefix permits the keyword event as the property name.
        /// </summary>
        public string @event { get; set; }
        public TransferData data { get; set; }
    }

    public class Ticker
    {
        public bool enabled { get; set; }
    }

    public class ThankYouMsg
    {
        public bool enabled { get; set; }
    }

    /// <summary>
    /// The three livestream classes share the same two flags but remain distinct types.
    /// </summary>
    public class Fblivestream
    {
        public bool streaming { get; set; }
        public bool enabled { get; set; }
    }

    public class Ytlivestream
    {
        public bool streaming { get; set; }
        public bool enabled { get; set; }
    }

    public class Customlivestream
    {
        public bool streaming { get; set; }
        public bool enabled { get; set; }
    }

    public class AdvancedOptions
    {
        public bool isPinEnabled { get; set; }
        public bool hostAudio { get; set; }
        public bool participantAudio { get; set; }
        public bool hostVideo { get; set; }
        public bool participantVideo { get; set; }
        public bool joinBeforeHost { get; set; }
        public bool waitingRoom { get; set; }
        public bool loggedInOnly { get; set; }
        public bool colleagueOnly { get; set; }
        public bool participantHardAudioMute { get; set; }
        public bool isRestrictedMeeting { get; set; }
        /// <summary>
        /// The PIN and isPinEnabled also appear on RoomInformation, and nothing in these classes
        /// keeps the copies in step.
        /// </summary>
        public string roomPIN { get; set; }
    }

    public class RoomInformation
    {
        public string topic { get; set; }
        public string meetingUrl { get; set; }
        public string roomID { get; set; }
        public bool isWebinar { get; set; }
        public string room_key { get; set; }
        public string room_url { get; set; }
        public string extension { get; set; }
        public string meetingId { get; set; }
        public int qnaTimeLimit { get; set; }
        public Fblivestream fblivestream { get; set; }
        public Ytlivestream ytlivestream { get; set; }
        public Customlivestream customlivestream { get; set; }
        public bool isPinEnabled { get; set; }
        public AdvancedOptions advancedOptions { get; set; }
        public string roomPIN { get; set; }
        public bool isDynamicRoom { get; set; }
        public string dorrivoId { get; set; }
        public string vpin { get; set; }
        public string roomStatus { get; set; }
        /// <summary>
        /// Both times are DateTime values, which are DateTime.MinValue when never set.
        /// </summary>
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }
        public string mediaEngine { get; set; }
    }

    public class OwnerDetails
    {
        public string userId { get; set; }
        public string name { get; set; }
        public string lname { get; set; }
        public string phoneNo { get; set; }
        public string email { get; set; }
        public bool isHostRight { get; set; }
        public string tenantId { get; set; }
    }

    public class Room
    {
        public RoomInformation roomDetails { get; set; }
        public OwnerDetails ownerDetails { get; set; }
        /// <summary>
        /// Elements are typed object, so device ids of any kind can be stored.
        /// </summary>
        public List<object> deviceIds { get; set; }
    }

    public class TransferData
    {
        public Room roomInfo { get; set; }
        public string historyId { get; set; }
        public string deviceId { get; set; }
        public string journalId { get; set; }
    }
}
