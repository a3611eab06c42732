/*
 * Carries one analytics hit: a hit type plus the event, screen, document and timing fields that go
 * with it, and a few call details such as participant count, screen-share id and join failure
 * reason. It has no behaviour, so callers fill only the fields their hit type needs.
 */
using System;

namespace DorriVo.Entities
{
    public class AnalyticsModel
    {
       
        public string HitType { get; set; }
        public string Eventcategory { get; set; }
        public string Eventaction { get; set; }
        public string Eventlabel { get; set; }
        public int? Eventvalue { get; set; }
        public string ScreenName { get; set; }
        public string DocumentName { get; set; }
        public string DocumentTitle { get; set; }
        public int PageLoadTime { get; set; }
        public string TimingVariable { get; set; }
        public string TimingCategory { get; set; }
        public TimeSpan? UserTime { get; set; }
        public string Data { get; set; }
        public string uri { get; set; }
        public bool? IsProfilePic { get; set; }
        public string participantCount { get; set; }

        public string ScreenShareId { get; set; }

        public string CallJoinFailureReason { get; set; }

    }
}
