/*
 * Holds a meeting form's state: topic and default topic, chosen participants and co-hosts, start
 * and end values in several forms, recurrence flags and week days, a validation error and a
 * restricted flag.
 */
using System;
using System.Collections.Generic;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Enums;

namespace DorriVo.Entities.Ui.Meetings
{
    public class MeetingFormData
    {
        public string TopicText { get; set; }
        public string DefaultTopicText { get; set; }
        public List<SelectedParticipantDto> SelectedUsers { get; set; }
        public List<SelectedParticipantDto> SelectedUsersForCoHost { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public DateTime SelectedStartDateTime { get; set; }
        public DateTime SelectedEndDateTime { get; set; }
        /// <summary>
        /// Hour and minutes are strings held alongside the DateTime fields; nothing here combines
        /// them or checks them against SelectedStartDateTime.
        /// </summary>
        public string SelectedHour { get; set; }
        public string SelectedMinutes { get; set; }
        public bool IsRecuring { get; set; }
        public DateTime RecurringEnd { get; set; }
        public bool IsMonthly { get; set; }
        public bool IsWeekly { get; set; }
        public bool OnDayCheck { get; set; }
        public string OnDayMonthly { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public CommonValidationErrors ErrorMessage { get; set; }
        public bool IsRestrictedMeeting { get; set; }
        /// <summary>
        /// A DayOfWeek array that is null until set; it is not tied to IsWeekly here.
        /// </summary>
        public DayOfWeek[] weekDays { get; set; }
        public string SelectedDate { get; set; }
    }
}
