/*
 * Response shapes for paged lists of active contacts, call history, groups and video-conference
 * rooms. Each carries a moreAvailable flag that tells the caller whether another page can be
 * requested, and most carry a count. CallHistoryDetails describes one history entry with its room,
 * owner and meeting times, and nests a CallMember for each participant. A name-based serializer
 * binds to these exact property names, including _id and __v, so renaming one changes which key it
 * reads.
 */
using System;
using System.Collections.Generic;

namespace DorriVo.Entities
{
    public class AvailableActiveUsersListNodeResponse
    {
        /// <summary>
        /// total and totalCount are separate values; nothing here derives one from the other.
        /// </summary>
        public bool moreAvailable { get; set; }
        public int total { get; set; }
        public int totalCount { get; set; }
        public List<UserNodeModel> contacts { get; set; }
    }

    public class AvailableCallHistoryResponseModel
    {
        public bool moreAvailable { get; set; }
        public int totalCount { get; set; }
        public List<CallHistoryModel> callHistory { get; set; }
    }

    /// <summary>
    /// One participant of a history entry: role, direction, joining and ending times, missed-call
    /// and active-call flags, and the endpoint details recorded for that member.
    /// </summary>
    public class CallMember
    {
        public string _id { get; set; }
        public string callType { get; set; }
        public bool inAnActiveCall { get; set; }
        public string status { get; set; }
        public bool recent { get; set; }
        public bool isMissedCall { get; set; }
        public string userId { get; set; }
        public string historyId { get; set; }
        public string callRole { get; set; }
        public string callDirection { get; set; }
        public DateTime cOn { get; set; }
        public DateTime mOn { get; set; }
        public DateTime callJoiningTime { get; set; }
        public int __v { get; set; }
        public string machineIp { get; set; }
        public string participantEndPointName { get; set; }
        public string tokenId { get; set; }
        public string userAgent { get; set; }
        public DateTime callEndingTime { get; set; }
        public string phoneNo { get; set; }
        public string name { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// One call-history entry: the room with its URL, extension and PINs, the owner's name and
    /// phone, meeting start and end times, and the member list.
    /// </summary>
    public class CallHistoryDetails
    {
        public string _id { get; set; }
        public bool groupModified { get; set; }
        public string title { get; set; }
        public string roomId { get; set; }
        public string userId { get; set; }
        public string groupId { get; set; }
        public bool isActive { get; set; }
        public DateTime startMeeting { get; set; }
        /// <summary>
        /// Untyped list, so each element stays as whatever object the deserializer produces for it.
        /// </summary>
        public List<object> manualIps { get; set; }
        public DateTime endMeeting { get; set; }
        public DateTime cOn { get; set; }
        public DateTime mOn { get; set; }
        public int __v { get; set; }
        public string room { get; set; }
        public string roomUrl { get; set; }
        public string extension { get; set; }
        public string dorrivoId { get; set; }
        public string roomPIN { get; set; }
        public string vpin { get; set; }
        public string ownerName { get; set; }
        public string ownerPhoneNo { get; set; }
        public List<CallMember> members { get; set; }
    }
    /// <summary>
    /// Page of groups; unlike the other page shapes it has no count, only moreAvailable.
    /// </summary>
    public class AvailableGroupsResponseModel
    {
        public bool moreAvailable { get; set; }
        public List<UserGroupModel> groups { get; set; }
    }
    public class AvailableVCListResponseModel
    {
        public bool moreAvailable { get; set; }
        public int totalCount { get; set; }
        public List<VCRoomNodesModel> vc { get; set; }
    }
}
