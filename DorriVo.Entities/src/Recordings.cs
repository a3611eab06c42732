using System;
using System.Collections.Generic;

namespace DorriVo.Entities
{
    /// <summary>
    /// Recording object
    /// </summary>
    public class Recording
    {
        /// <summary>
        /// Recording ID
        /// </summary>
        public string recorderId { get; set; }
        /// <summary>
        /// URL
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// Custom name
        /// </summary>
        public string customName { get; set; }
        /// <summary>
        /// Date created
        /// </summary>
        public DateTime dateCreated { get; set; }
        /// <summary>
        /// File size
        /// </summary>
        public int? fileSize { get; set; }
        /// <summary>
        /// Filesize in MB
        /// </summary>
        public string fileSizeMB { get; set; }
        /// <summary>
        /// Streaming URL
        /// </summary>
        public string streamingURL { get; set; }

        /// <summary>
        /// Whether the recording is still processing.
        /// </summary>
        public bool FlagProcessing { get; set; }
    }

    /// <summary>
    /// Recording meetings
    /// </summary>
    public class RecordingMeetings
    {
        /// <summary>
        /// List of recordings
        /// </summary>
        public List<Recording> recordings { get; set; }
    }

    /// <summary>
    /// Browser Redirection to EventLinks
    /// </summary>
    public class BrowserRedirectionToEventLinks
    {
        /// <summary>
        /// isWebinar
        /// </summary>
        public bool isWebinar { get; set; }
        /// <summary>
        /// RedirectUrl
        /// </summary>
        public string redirectUrl { get; set; }
    }

    /// <summary>
    /// WebinarStatsModel
    /// </summary>
    public class WebinarStatsModel
    {
        /// <summary>
        /// StatAttendees
        /// </summary>
        public StatAttendees attendees { get; set; }
    }

    /// <summary>
    /// Webinar attendee statistics
    /// </summary>
    public class StatAttendees
    {
        /// <summary>
        /// Registered
        /// </summary>
        public int registered { get; set; }
        /// <summary>
        /// Participated
        /// </summary>
        public int participated { get; set; }
        /// <summary>
        /// Inactive
        /// </summary>
        public int inactive { get; set; }
        /// <summary>
        /// Notparticipated
        /// </summary>
        public int notparticipated { get; set; }
        /// <summary>
        /// Approved
        /// </summary>
        public int approved { get; set; }
        /// <summary>
        /// Rejected
        /// </summary>
        public int rejected { get; set; }
        /// <summary>
        /// Pending
        /// </summary>
        public int pending { get; set; }
    }
}
