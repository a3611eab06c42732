/*
 * Defines meeting holders. Two invite classes have identical fields but distinct types.
 * MeetingMessage holds a type and three flags, and two scroll holders are keyed by a date string.
 */
namespace DorriVo.Entities.Messages
{
    public class MeetingInvite
    {
        public bool InviteFromMeetings { get; set; }
        public string RoomTitle { get; set; }

        public bool IsWebinar { get; set; }

        public object DialogService { get; set; }
    }

    public class InSideMeetingInvite
    {
        public bool InviteFromMeetings { get; set; }
        public string RoomTitle { get; set; }
        public bool IsWebinar { get; set; }
        public object DialogService { get; set; }
    }

    public class MeetingMessage
    {
        public string Type { get; set; }
        public bool IsWebinar { get; set; } = false;
        /// <summary>
        /// This property and ResetSelectedMeetingItem are get-only, so only the constructor can set
        /// them, unlike IsWebinar.
        /// </summary>
        public bool IsLiveStreamRefresh { get; } = false;
        public bool ResetSelectedMeetingItem { get; } = false;
        public MeetingMessage(string type, bool isWebinar = false, bool isLiveStreamRefresh = false, bool resetSelectedMeetingItem = false)
        {
            Type = type;
            IsWebinar = isWebinar;
            IsLiveStreamRefresh = isLiveStreamRefresh;
            ResetSelectedMeetingItem = resetSelectedMeetingItem;
        }
    }
    public class RefreshMeetingScroll
    {
        public string date { get; set; }
    }
    public class RefreshMeetingPageScroll
    {
        public string date { get; set; }
        /// <summary>
        /// Defaults to "meeting" when a caller does not assign it.
        /// </summary>
        public string source { get; set; } = "meeting";
    }
}
