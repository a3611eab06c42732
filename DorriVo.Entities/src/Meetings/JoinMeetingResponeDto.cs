/*
 * Carries the outcome of a join attempt as plain settable values: error flags and texts for the
 * meeting id, for the password and for the attempt in general, a pop-up message, and waiting-room
 * and webinar flags.
 */
namespace DorriVo.Entities.Meetings
{
    public class JoinMeetingResponeDto
    {
        public bool HasError { get; set; }

        public bool ErrorMeetingIDVisible { get; set; }

        public string ErrorMeetingID { get; set; }

        public bool IsShowPopUp { get; set; }

        public string MessageText { get; set; }

        public bool ErrorPasswordVisible { get; set; }

        public string ErrorPasswordID { get; set; }
        public bool IsErrorVisible { get; set; }
        public string ErrorMessageText { get; set; }

        public bool IsWaitingRoomEnabled { get; set; }

        public bool IsWebinar { get; set; }
    }
}
