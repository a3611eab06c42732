/*
 * Carries a meeting id and password, mic and camera states, and two display flags as plain
 * properties.
 */
namespace DorriVo.Entities.Ui
{
    public class MeetingWebSupportMessage
    {
        public string meetingId { get; set; }
        public string password { get; set; }
        public bool micState { get; set; }
        public bool cameraState { get; set; }
        public bool displayBtn { get; set; }
        public bool selectedFromGlobalSearch { get; set; }
    }

}
