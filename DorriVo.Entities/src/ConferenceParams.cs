/*
 * Groups the values passed when entering a conference or a scheduled meeting. Each class pairs a
 * UrlDecodeResponse with media, screen-sharing and end-time settings.
 */
using DorriVo.Entities.ResponseModels;
using System;

namespace DorriVo.Entities
{
    public class ConferenceParams
    {
        public UrlDecodeResponse Response { get; set; }
        /// <summary>
        /// Mixes Boolean? and bool. MuteMicroPhone, MuteCamera and SoftMute can be null, while
        /// Caller, ShareScreen and ForceMute are plain flags that default to false.
        /// </summary>
        public Boolean? MuteMicroPhone { get; set; }
        public bool Caller { get; set; }
        public Boolean? MuteCamera { get; set; }
        public bool ShareScreen { get; set; }
        public string SourcePage { get; set; }
        public bool ForceMute { get; set; }
        public Boolean? SoftMute { get; set; }
        public CallRoomDetailsModel RoomDetails { get; set; }
        public string EndTime { get; set; }
    }

    public class ScheduledMeetingParams
    {
        public UrlDecodeResponse Response { get; set; }
        public string DisplayName { get; set; }
        public string Pin { get; set; }
        public string RoomKey { get; set; }

        public bool? Video { get; set; }
        public bool? Audio { get; set; }

        public string DorrivoId { get; set; }
        /// <summary>
        /// Unless overridden, a new ScheduledMeetingParams has SourcePage "Meetings", screen
        /// sharing and call transfer off, and IsScheduledMeeting true.
        /// </summary>
        public string SourcePage { get; set; } = "Meetings";
        public bool ShareScreen { get; set; } = false;
        public string EndTime { get; set; }

        public bool TransferCall { get; set; } = false;
        public string CallDuration { get; set; }

        public bool IsScheduledMeeting { get; set; } = true;
    }
}
