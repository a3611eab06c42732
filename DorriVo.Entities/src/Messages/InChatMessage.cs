/*
 * Declares five small holders. InChatMessage carries chat visibility, text-enable, panel and
 * classroom flags with a meeting name; each of the others holds a single flag or type value.
 */
namespace DorriVo.Entities.Messages
{
    public class InChatMessage
    {
        public bool IsChatsVisible { get; set; }
        public bool IsChatTextEnable { get; set; }
        public string MeetingName { get; set; }
        public bool IsToPanel { get; set; }
        public bool IsClassRoom { get; set; }
    }

    public class RefreshChatBox
    {
        public bool IsChatTextEnable { get; set; }
    }

    public class PrivateChat
    {
        public string Type { get; set; }
    }

    public class ChatPanelEnable
    {
        public bool IsChatPanelEnable { get; set; }
    }

    public class ClosePreviewPanel
    {
        public bool IsClosePreview { get; set; }
    }
}
