/*
 * Request and response shapes for meeting and webinar scheduling, with lower-case property names.
 * Under Json.NET's default settings, these names are written as declared and matched
 * case-insensitively when read. The two update types share the base schedule fields and add a
 * participant list, plus webinar data in the webinar case.
 */
using System;
using System.Collections.Generic;
using DorriVo.Entities.Ui.Meetings;
using Newtonsoft.Json;

namespace DorriVo.Entities.Meetings
{
    /// <summary>
    /// UpdateMeetingDetailDto
    /// </summary>
    public class UpdateMeetingDetailDto : UpdateMeetingDetailBaseDto
    {
        public IList<Participant> participants { get; set; }
    }

    /// <summary>
    /// UpdateMeetingDetailBaseDto
    /// </summary>
    public class UpdateMeetingDetailBaseDto
    {
        public string addToJmtUrl { get; set; }
        public string dorrivoId { get; set; }
        public string pin { get; set; }
        public string topic { get; set; }
        /// <summary>
        /// startTime and endTime are non-nullable, so an unset value is DateTime.MinValue, not
        /// null.
        /// </summary>
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }
        public string gatewayIp { get; set; }
        public string meetingUrl { get; set; }
        public double scheduledDuration { get; set; }       
    }

    /// <summary>
    /// UpdateWebinarScheduleDto
    /// </summary>
    public class UpdateWebinarScheduleDto : UpdateMeetingDetailBaseDto
    {
        public Webinar webinar { get; set; }

        public IList<Participant> participants { get; set; }
    }

    public class UserMeetingsDto
    {
        public bool moreAvailable { get; set; }
        public IList<MeetingDetailDto> meetingDetails { get; set; }
    }
}
