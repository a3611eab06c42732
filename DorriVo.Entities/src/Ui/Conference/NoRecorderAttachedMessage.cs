/*
 * Pairs an event name with a payload of history id, dorrivoId and message; @event lets the keyword
 * serve as a name.
 */
namespace DorriVo.Entities.Ui.Conference
{
    public class NoRecorderAttachedMessage
    {
        public string @event { get; set; }
        public NoRecorderAttached data { get; set; }
    }

    public class NoRecorderAttached
    {
        public string historyId { get; set; }
        public string dorrivoId { get; set; }
        public string message { get; set; }
    }
}
