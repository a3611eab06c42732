/*
 * Declares notification holders for several targets, plus a context-menu refresh and an info-popup
 * payload. Most carry a type string set by their constructor. NotificationMessageForWaitingRoom
 * carries nothing.
 */
namespace DorriVo.Entities.Messages
{
    public class NotificationMessageForChat
    {
        public string Type { get; set; }
        public NotificationMessageForChat(string type)
        {
            Type = type;
        }
    }

    public class NotificationMessageForHome
    {
        public string Type { get; set; }
        public string Sender { get; set; }
        public NotificationMessageForHome(string type)
        {
            Type = type;
        }

        /// <summary>
        /// The sender comes first, so a one-argument call binds to the type-only overload and
        /// leaves Sender null.
        /// </summary>
        public NotificationMessageForHome(string sender, string type)
        {
            Sender = sender;
            Type = type;
        }
    }

    public class NotificationMessageForConference
    {
        public string Type { get; set; }
        public NotificationMessageForConference(string type)
        {
            Type = type;
        }
    }

    public class NotificationMessageForMainwindow
    {
        public string Type { get; set; }
        public bool IsInfo { get; set; }
        /// <summary>
        /// Both arguments are required, so every caller must choose IsInfo explicitly.
        /// </summary>
        public NotificationMessageForMainwindow(string type, bool isInfo)
        {
            this.Type = type;
            this.IsInfo = isInfo;
        }
    }

    public class RefreshContextMenu
    {
        public bool IsClose { get; set; }
        public string Type { get; set; }
        public bool MicStatus { get; set; }

        /// <summary>
        /// Every argument is optional: new RefreshContextMenu() gives IsClose false, an empty Type
        /// and MicStatus false.
        /// </summary>
        public RefreshContextMenu(bool isClose = false, string type = "", bool micStatus = false)
        {
            IsClose = isClose;
            Type = type;
            MicStatus = micStatus;
        }
    }

    public class NotificationMessageForWaitingRoom
    {
    }

    public class NotificationMessageForInfoPopUp
    {
        public bool IsInfoImageSelected { get; set; }
        public string StreamingURL { get; set; }

        public string RoomTitle { get; set; }

        public bool NetworkState { get; set; }

    }
}
