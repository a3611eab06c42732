/*
 * Pairs an event name with a payload of host id, meeting id and roomPIN; @event lets the keyword
 * name a property.
 */
namespace DorriVo.Entities.Ui.Conference
{
    public class PwdUpdatePmiModel
    {
        public string @event { get; set; }
        public MeetingIDPwdModel data { get; set; }
    }

    public class MeetingIDPwdModel
    {
        public string hostId { get; set; }
        public string meetingId { get; set; }
        public string roomPIN { get; set; }
    }
}
