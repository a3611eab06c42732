/*
 * Bundles meeting-related flags, an optional meeting detail, a selected index and an optional
 * calendar date into one object, built through a constructor whose parameters all have defaults.
 */
using System;

namespace DorriVo.Entities.Meetings
{
    public class MeetingsModel
    {
        public bool GotoMeeting { get; set; }

        public bool Refresh { get; set; }

        public bool RTCCheck { get; set; }

        public bool AddToDorriVo { get; set; }

        public MeetingDetailDto MeetingModel { get; set; }

        public bool IsWebinar { get; set; }

        public int SelectedIndex { get; set; }

        public bool IsMeetingPlannedFromHomePage { get; set; }

        public DateTime? SelectedCalendarDate { get; set; }

        /// <summary>
        /// Every parameter is optional, so new MeetingsModel() gives all flags false, SelectedIndex
        /// 0, and null for both MeetingModel and SelectedCalendarDate. The parameter order
        /// (refresh, rtcCheck, meetingModel, gotoMeeting, isWebinar, addToDorriVo, ...) differs
        /// from the property order, so named arguments keep a call readable and prevent values from
        /// landing in the wrong flag.
        /// </summary>
        public MeetingsModel(bool refresh = false, bool rtcCheck = false, MeetingDetailDto meetingModel = null,
            bool gotoMeeting = false, bool isWebinar = false, bool addToDorriVo = false, int selectedIndex = 0, bool isMeetingPlannedFromHomePage = false, DateTime? selectedCalendarDate = default )
        {
            Refresh = refresh;
            RTCCheck = rtcCheck;
            MeetingModel = meetingModel;
            GotoMeeting = gotoMeeting;
            AddToDorriVo = addToDorriVo;
            IsWebinar = isWebinar;
            SelectedIndex = selectedIndex;
            SelectedCalendarDate = selectedCalendarDate;
            IsMeetingPlannedFromHomePage = isMeetingPlannedFromHomePage;
        }
    }
}
