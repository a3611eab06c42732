/*
 * Describes a meeting: its topic, times, duration, room and link fields, host, participants and
 * co-hosts, plus nested objects for notifications, advanced and repeat options, webinar settings,
 * stream settings and event data. MeetingDetailDto can be copied through Clone, and HostInfo
 * builds a display name from its name parts. The other classes are option records with no
 * behaviour of their own.
 */
using System;
using System.Collections.Generic;
using DorriVo.Entities.Enums;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Meetings;


namespace DorriVo.Entities.Meetings
{
    public class MeetingDetailDto : ICloneable
    {
        public NotificationsSend notificationsSend { get; set; }

        public bool recur { get; set; }

        public bool isPinEnabled { get; set; }

        public IList<Participant> participants { get; set; }

        public IList<Participant> cohosts { get; set; }

        public string status { get; set; }

        public string _id { get; set; }

        public string topic { get; set; }

        public string calendarType { get; set; }
        public string externalCalendarEventId { get; set; }

        /// <summary>
        /// startTime and endTime are non-nullable, so an unset value is DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime startTime { get; set; }

        public DateTime endTime { get; set; }

        public double scheduledDuration { get; set; }

        public string roomId { get; set; }

        public string roomKey { get; set; }

        public string roomUrl { get; set; }

        public string extension { get; set; }

        public string gatewayIp { get; set; }
        public string privateIp { get; set; }

        public string description { get; set; }

        public string createdBy { get; set; }

        public string modifiedBy { get; set; }

        public string userId { get; set; }

        public string parentId { get; set; }

        public DateTime createdOn { get; set; }

        public DateTime modifiedOn { get; set; }

        public int __v { get; set; }

        public string pin { get; set; }

        public string url { get; set; }

        public string addToJmtUrl { get; set; }

        public string meetingUrl { get; set; }

        public HostInfo hostInfo { get; set; }

        public string dorrivoId { get; set; }

        public AdvancedOptions advancedOptions { get; set; }
        public bool isDynamicRoom { get; set; }
        public RepeatOptions repeatOptions { get; set; }
        public Webinar Webinar { get; set; }
        public PortalStream ytlivestream { get; set; }
        public PortalStream fblivestream { get; set; }
        public PortalStream customlivestream { get; set; }
        public PortalStream ytlivestreamByDorrivoId { get; set; }
        public PortalStream fblivestreamByDorrivoId { get; set; }
        public PortalStream customlivestreamByDorrivoId { get; set; }
        public DialogResult recurringMeetingEditType { get; set; }
        public LegacyConnect legacyConnect { get; set; }

        public MelriTo melriTo { get; set; }

        /// <summary>
        /// Nullable, so null is a third state separate from true and false, and readers have to
        /// decide how to treat it.
        /// </summary>
        public bool? isActive { get; set; }

        public bool ongoing { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Value members such as times, flags and the
        /// duration are copied. Reference members, such as participants, cohosts, hostInfo, the
        /// option objects and the stream settings, are shared with the original, so editing a
        /// nested object through the copy also changes it in the original. Reassigning a property
        /// on the copy leaves the original untouched.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

    }

    public class NotificationsSend
    {
        public bool invitationMail { get; set; }
        public bool reminderMail { get; set; }
        public bool cancellationMail { get; set; }
    }

    public class HostInfo
    {
        public string _id { get; set; }
        public string name { get; set; }
        public string lname { get; set; }
        public string email { get; set; }
        public string phoneNo { get; set; }

        /// <summary>
        /// Joins name and lname with one space only when lname is non-empty. For example, name "A"
        /// with lname "B" gives "A B", while lname null or "" returns name alone, which may itself
        /// be null.
        /// </summary>
        public string FullName
        {
            get
            {
                if (!string.IsNullOrEmpty(lname))
                {
                    return name + " " + lname;
                }
                return name;
            }
        }
    }

    public class Options
    {
        public Ticker ticker { get; set; }
        public bool quesAns { get; set; }
        public bool practiceSession { get; set; }
        public bool allowGuests { get; set; }
        public bool onDemand { get; set; }
        public bool record { get; set; }
        public bool comments { get; set; }
        public Ticker thankYouMsg { get; set; }
    }

    public class Registration
    {
        public bool enabled { get; set; }
        public bool autoApprove { get; set; }
        public string url { get; set; }
        /// <summary>
        /// An int here, unlike the string CloseBeforeDays on BindableMeetingDto; an unset value is
        /// 0.
        /// </summary>
        public int closeBeforeDays { get; set; }
    }

    public class Activation
    {
        public string hash { get; set; }
        public string url { get; set; }
    }


    public class Webinar
    {
        public Options options { get; set; }
        public Registration registration { get; set; }
        public Activation activation { get; set; }
        public bool enabled { get; set; }
        public bool broadcasting { get; set; }
        public string logoUrl { get; set; }
        public string bannerUrl { get; set; }

        public int qnaTimeLimit { get; set; }

        public WebinarPortal webinarPortal { get; set; }
    }

    public class CustomWebinarRedirectionData
    {
        public string redirectUri { get; set; }
    }
}
