/*
 * Groups small records used around meetings: an appointment with series and recurrence flags,
 * topic and times; a delete request; and expected attendee counts held as code/text pairs inside a
 * list wrapper.
 */
using System;
using GalaSoft.MvvmLight;
using DorriVo.Constant;
using DorriVo.Entities.Ui.Login;
using DorriVo.Entities.Ui.Meetings;

namespace DorriVo.Entities.Meetings
{
    public class AppointmentData
    {
        public bool Series { get; set; }
        public string EntryId { get; set; }
        public string Topic { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool Recurring { get; set; }

    }

    public class DeleteMeeting
    {
        public string Id { get; set; }
        public string RecurDeleteOption { get; set; }
        /// <summary>
        /// Holds a reference rather than a copy, so later changes to that MeetingDetailDto are
        /// visible through this field. The field may be null when only Id is set.
        /// </summary>
        public MeetingDetailDto MeetingDetail { get; set; }
        public bool MeetingPage { get; set; }
    }

    public class ExpectedAttendeeCount
    {
        public int code { get; set; }
        public string expectedCount { get; set; }
    }

    public class ExpectedAttendeeCountTypes
    {
        public System.Collections.Generic.List<ExpectedAttendeeCount> expectedAttendeeCount { get; set; }
    }
}
