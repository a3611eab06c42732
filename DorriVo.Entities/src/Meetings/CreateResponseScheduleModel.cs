using System;
using DorriVo.Entities.Ui.Meetings;
using System.Collections.Generic;

namespace DorriVo.Entities.Meetings
{
    /// <summary>
    /// Data Contract response model for Create schedule/instant meeting API from Outlook
    /// </summary>
    public class CreateResponseScheduleModelByOutlookDto
    {
        /// <summary>
        /// Property names are lowercase to match the JSON keys; changing their spelling stops those
        /// fields from being filled.
        /// </summary>
        public string status { get; set; }
        public OutlookMeetingModelDto payload { get; set; }
        public MeetingDetailsDto meetingDetails { get; set; }
    }

    /// <summary>
    /// Data Contract model for Meeting Details
    /// Use for Create schedule/instant meeting from Outlook
    /// </summary>
    public class MeetingDetailsDto
    {
        /// <summary>
        /// Uses the same key names as MeetingDetailDto but is a separate type, so a change in one
        /// is not carried over to the other.
        /// </summary>
        public string addToJmtUrl { get; set; }
        public string meetingUrl { get; set; }
        public string dorrivoId { get; set; }
        public AdvancedOptions advancedOptions { get; set; }
        public bool isPinEnabled { get; set; }
        public string pin { get; set; }
        public bool recur { get; set; }
        /// <summary>
        /// Null when the payload has no participants; callers must check before iterating.
        /// </summary>
        public IList<Participant> participants { get; set; }

    }

    /// <summary>
    /// Data Contract model for meeting details
    /// Use for Create schedule/instant meeting from Outlook
    /// </summary>
    public class OutlookMeetingModelDto
    {
        public string host { get; set; }

        public string email { get; set; }

        public string topic { get; set; }

        /// <summary>
        /// Deserialized into DateTime; how the time zone is handled depends on the serializer
        /// settings used by the caller.
        /// </summary>
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }

        public string shortUrl { get; set; }
        public string addToJmtUrl { get; set; }

        public string gatewayIp { get; set; }
        public string privateIp { get; set; }

        public string meetingId { get; set; }
        public string dorrivoId { get; set; }
    }
    /// <summary>
    /// Lowercase names match the JSON keys; isScheduledMeeting is false when the key is absent.
    /// </summary>
    public class MeetingDetails
    {
        public string roomTitle { get; set; }
        public string participantURI { get; set; }

        public bool isClassRoomMode { get; set; }
        public string hostName { get; set; }
        public string scheduleMeetingId { get; set; }

        public bool isScheduledMeeting { get; set; }
    }
}
