/*
 * Carries what is needed to join a meeting: the decoded URL response, display name, PIN, room key,
 * dorrivoId, and call and transfer options.
 */
using DorriVo.Entities.ResponseModels;

namespace DorriVo.Entities.RequestModels
{
    public class RequestJoinMeeting
    {
        public UrlDecodeResponse response { get; set; }
        public string displayName { get; set; }
        public string pin { get; set; }
        public string roomKey { get; set; }
        /// <summary>
        /// video and audio are nullable, so "not given" stays distinct from an explicit false.
        /// </summary>
        public bool? video { get; set; }
        public bool? audio { get; set; }
        public string dorrivoId { get; set; }
        public bool shareScreen { get; set; }
        public string endTime { get; set; }
        public string sourcePage { get; set; } = "Meetings";
        public bool isScheduledMeeting { get; set; } = true;
        public bool transferCall { get; set; }
        public string callDuration { get; set; }
    }
}
