/*
 * Collects the values for a meeting mail: link, PIN, gateway and private IPs, topic, times, ids,
 * several flags, participant names, host name, ICS link and legacy connection details.
 */
using System;

namespace DorriVo.Entities.Ui.Meetings
{
    public class MailBody
    {
        public string Extension { get; set; }
        public string Url { get; set; }
        public string Pin { get; set; }
        public string GatewayIp { get; set; }
        public string PrivateIp { get; set; }
        public string Topic { get; set; }
        /// <summary>
        /// Start and end times are strings while Date is a DateTime; no code here keeps them
        /// consistent.
        /// </summary>
        public string StartTime { get; set; }
        public string MeetingId { get; set; }
        public bool IsPmi { get; set; }
        public string EndTime { get; set; }
        public bool Attendee { get; set; }
        public string AddToJmtUrl { get; set; }
        public bool IsDefaultIcs { get; set; }
        public bool IsWebinar { get; set; }
        public string ParticipantNames { get; set; }
        /// <summary>
        /// The only property with an initializer; it starts as an empty string, while the other
        /// strings start null.
        /// </summary>
        public string WebinarUrl { get; set; } = string.Empty;
        public LegacyConnect LegacyConnectDetail { get; set; }
        public string CallDuration { get; set; }
        public bool IsRestrictedMeeting { get; set; }
        public string HostName { get; set; }
        public string DownloadIcsUrl { get; set; }
        public string Id { get; set; }
        public DateTime Date { get; set; }
    }
}
