/*
 * Groups a function name, a saved-document text, a breakout chat name and four flags for new
 * messages, red dots and toasts.
 */
namespace DorriVo.Entities.Messages
{
    public class ChatNotificationMessage
    {
        public string FunctionName { get; set; }
        public string DocumentSavedMessage { get; set; }
        public bool IsNewMessage { get; set; }
        public bool IsOnlyRedDot { get; set; }
        public bool ShowChatNotification { get; set; }
        public string BreakOutChatName { get; set; }
        public bool IsToastDisplay { get; set; }
    }
}
