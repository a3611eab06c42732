/*
 * Models a meeting's main room and its breakout rooms. BreakOurRoomResponse holds the list of
 * breakout rooms plus the main room. Each room carries its participants and a RoomInfo with
 * identifiers, PIN data, advanced options and status. MainRoomDetails carries only the RoomInfo.
 */
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Meetings;
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    public class RoomInfo
    {
        public string roomID { get; set; }
        public string roomKey { get; set; }
        public string roomUrl { get; set; }
        public string extension { get; set; }
        public string dorrivoId { get; set; }
        public string vpin { get; set; }

        public bool isPinEnabled { get; set; }

        public string roomPIN { get; set; }

        /// <summary>
        /// roomid, roomkey and roomurl are separate properties from roomID, roomKey and roomUrl
        /// that differ only in case, so each pair holds two independent values.
        /// </summary>
        public string roomid { get; set; }
        public string roomkey { get; set; }
        public string roomurl { get; set; }

        public AdvancedOptions advancedOptions { get; set; }

        public string roomStatus { get; set; }
    }
    public class BreakoutRooms
    {
        public string _id { get; set; }
        public string name { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Breakout rooms list Participant objects, while MainRoom uses DorriVoGetParticipant, so
        /// code that handles both must work with two types.
        /// </summary>
        public List<Participant> participants { get; set; }
        public RoomInfo roomInfo { get; set; }
    }

    public class BreakOurRoomResponse
    {
        public List<BreakoutRooms> breakoutRooms { get; set; }
        public MainRoom mainRoom { get; set; }
    }
    public class MainRoom
    {
        public List<DorriVoGetParticipant> participants { get; set; }
        public RoomInfo roomInfo { get; set; }
    }
    public class MainRoomDetails
    {
        public RoomInfo roomInfo { get; set; }
    }
    public class AdvancedOptions
    {
        /// <summary>
        /// isPinEnabled and roomPIN appear both here and on RoomInfo, and nothing here links the
        /// two copies.
        /// </summary>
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
        public bool isClassroomMode { get; set; }
        public bool isRestrictedMeeting { get; set; }

        public string roomPIN { get; set; }
    }
}
