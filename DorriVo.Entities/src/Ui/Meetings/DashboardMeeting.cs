/*
 * Declares the data shapes for dashboard meetings and recordings. These are meeting records with
 * host, webinar, participant and co-host lists, recording groups and items, legacy connection
 * details for H323, SIP and PSTN, and display items for recordings. Property names are mostly
 * lowercase, and H323 uses JsonProperty where its keys are C# keywords. Host and Participant add a
 * computed FullName; no other type holds logic.
 */
using System;
using System.Collections.Generic;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Meetings;
using Newtonsoft.Json;

namespace DorriVo.Entities.Ui.Meetings
{
    public class Host
    {
        public string _id { get; set; }
        public string name { get; set; }
        public string lname { get; set; }

        public string FullName
        {
            get
            {
                // Joins first and last name with one space only when lname is non-empty. Example:
                // name Sam and lname Reed give "Sam Reed", while a null or empty lname gives
                // "Sam". A null name with lname Reed gives " Reed", since name is not checked.
                return !string.IsNullOrEmpty(this.lname) ? name + " " + lname : name;
            }           
        }

    }
    public class Webinar
    {
        public bool enabled { get; set; }
        public WebinarPortal webinarPortal { get; set; }
    }
    public class WebinarPortal
    {
        public bool enabled { get; set; }
    }
    public class DashboardMeeting
    {
        public string _id { get; set; }
        public string type { get; set; }
        public string status { get; set; }
        public string title { get; set; }
        public string topic { get; set; }
        /// <summary>
        /// A plain DateTime with no Kind handling here; whether it is local or UTC depends on how
        /// it was filled.
        /// </summary>
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }
        public Host host { get; set; }
        public Webinar webinar { get; set; }
        public bool isActive { get; set; }
        public RepeatOptions repeatOptions { get; set; }
        public string groupId { get; set; }
        public string userId { get; set; }
        public string dorrivoId { get; set; }
        public string pin { get; set; }
        public bool isRestrictedMeeting { get; set; }
        /// <summary>
        /// participants and cohosts share the Participant type, and each entry has separate isHost
        /// and isCoHost flags.
        /// </summary>
        public List<Participant> participants { get; set; }
        public bool isRecorded { get; set; }
        public string description { get; set; }
        public List<string> historyIds { get; set; }
        public HostInfo hostInfo { get; set; }
        public List<Participant> cohosts { get; set; }
    }

    public class DashboardMeetings
    {
        public List<DashboardMeeting> dashboardMeetings { get; set; }
    }
    public partial class MeetingRecordings
    {
        public string roomName { get; set; }
        
        public System.DateTime startTime { get; set; }
        
        public System.DateTime endTime { get; set; }
        
        public string meetingLink { get; set; }
        
        public List<RecordingList> recordings { get; set; }

        /// <summary>
        /// Kept as a string separate from recordings, so it is not derived from recordings.Count
        /// and the two can disagree.
        /// </summary>
        public string numberOfRecordings { get; set; }
    }

    public partial class RecordingList
    {
        public string url { get; set; }
        public string customName { get; set; }
        public string duration { get; set; }
        public System.DateTime dateCreated { get; set; }
        public System.DateTime endTime { get; set; }
    }
    [Serializable]
    public partial class LegacyConnect
    {
        public H323 H323 { get; set; }

        public Sip SIP { get; set; }

        public Pstn PSTN { get; set; }
    }

    [Serializable]
    public partial class H323
    {
        /// <summary>
        /// Maps the JSON key "public" to publicIP because public is a C# keyword; "private" maps to
        /// privateIP the same way.
        /// </summary>
        [JsonProperty("public")]
        public string publicIP { get; set; }

        [JsonProperty("private")]
        public string privateIP { get; set; }

        public string extension { get; set; }
        
        public string pin { get; set; }
    }

    [Serializable]
    public partial class Sip
    {
        public string url { get; set; }
        public string pin { get; set; }
    }

    [Serializable]
    public partial class Pstn
    {
        public string number { get; set; }
        public string extension { get; set; }
        public string pin { get; set; }
    }

    public class Participant: ProfilePicInfo
    {
        public string _id { get; set; }

        public string userId { get; set; }

        public string name { get; set; }

        public string email { get; set; }

        public string phoneNo { get; set; }

        public string lname { get; set; }

        public string FullName
        {
            get
            {
                // Uses the same rule as Host.FullName: the space and lname are appended only when
                // lname is non-empty.
                return !string.IsNullOrEmpty(this.lname) ? name + " " + lname : name;
            }            
        }

        public string participantUri { get; set; }

        public string participantName { get; set; }

        public string participantId { get; set; }

        public string deviceId { get; set; }

        /// <summary>
        /// Nullable, so it is null when never set, which is distinct from false.
        /// </summary>
        public bool? isLegacy { get; set; }

        public string deviceType { get; set; }

        public string status { get; set; }

        public ResponseModels.ImageMeta imageMeta { get; set; }

        public bool isHost { get; set; }

        public bool isCoHost { get; set; }
    }

    /// <summary>
    /// Display-side list of recordings whose items hold strings, including TimeStamp, rather than
    /// dates.
    /// </summary>
    public class DisplayRecodingList
    {
        public List<DisplayRecodingItem> RecordingItems { get; set; }
    }

    public class DisplayRecodingItem
    {
        public string RecordingName { get; set; }

        public string TimeStamp { get; set; }

        public string Downloadurl { get; set; }

        public string DownloadLabel { get; set; }
        public string CustomName { get; set; }
    }
}
