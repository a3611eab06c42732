/*
 * Shapes the reply to a webinar-create request: a status string, the created meeting's details
 * extended with webinar settings, and a payload of host, topic, times, PIN and links.
 * WebinarDetailModel inherits every MeetingDetailDto member and adds a lowercase webinar property.
 * Because member names are case-sensitive, this is a separate property from the inherited Webinar,
 * and the two can hold different objects.
 */
using System;

namespace DorriVo.Entities.Meetings
{
    public class CreateWebinarResponseScheduleDto
    {
        public string status { get; set; }

        public WebinarDetailModel meetingDetails { get; set; }

        public PayLoad payload { get; set; }
    }

    public class WebinarDetailModel : MeetingDetailDto
    {
        public Webinar webinar { get; set; }
    }

    public class PayLoad
    {
        public string host { get; set; }

        public string phoneNo { get; set; }

        public string topic { get; set; }

        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }

        public string description { get; set; }

        public string shortUrl { get; set; }

        public string pin { get; set; }

        public string gatewayIp { get; set; }
        public string privateIp { get; set; }

        public string dorrivoId { get; set; }

        public string meetingId { get; set; }
    }
}
