/*
 * Data types exchanged with the room controller. The three empty models carry no data, and only
 * their type tells the receiver what to do. SutraToDorriVo brings a command type, text input and a
 * contact. The reply types go back with an ErrorCode. Only the wire types carry [Serializable].
 */
using DorriVo.Entities.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DorriVo.Common.InterProcess.DTO
{
    // Commands from the room controller (Sutra), relayed as Messenger messages, and the replies
    // sent back over SutraClientWire.

    public class TaltalixRoomRefreshModel { }

    /// <summary>
    /// Like the refresh model, this has no members; the message type itself is the command.
    /// </summary>
    public class TaltalixRoomEndCallCommandModel { }

    public class TaltalixRoomGetMeetingModelModel { }

    [Serializable]
    public class SearchResult
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Profile { get; set; }
        public string Email { get; set; }
        public string PhoneNumer { get; set; }
        public bool IsContact { get; set; }
        public bool IsGroup { get; set; }
        public bool IsVcs { get; set; }
        public string IPAddress { get; set; }
        public string TenantId { get; set; }
    }

    [Serializable]
    public class SutraToDorriVo
    {
        public DorriVoCommandType CommandType { get; set; }
        public string Input { get; set; }
        public SearchResult calluser { get; set; }
    }

    [Serializable]
    public class DorriVoToSutra
    {
        public ErrorCode StatusCode { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// The lowercase names calluser and searchResult are the member names as sent, so renaming
        /// them alters what each side serializes and reads.
        /// </summary>
        public ObservableCollection<SearchResult> searchResult { get; set; }
    }

    [Serializable]
    public class GenericResponse
    {
        public ErrorCode StatusCode { get; set; }
        public string Message { get; set; }
    }

    [Serializable]
    public class MeetingDetail
    {
        public string MeetingID { get; set; }
        public string MeetingTitle { get; set; }
    }

    [Serializable]
    public class MeetingCommandResponse
    {
        public bool IsRefresh { get; set; }
        public List<MeetingDetail> MeetingDetail { get; set; }
    }
}
