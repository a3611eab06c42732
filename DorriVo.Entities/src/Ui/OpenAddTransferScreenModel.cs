/*
 * Describes how a meeting screen is opened: flags for calendar, join, personal room, active call,
 * audio and video, plus a link, pin, meeting id and the selected BindableMeetingDto.
 */
namespace DorriVo.Entities.Ui {
  public class OpenAddTransferScreenModel {

    public bool JoinMeetingviaCalendar { get; set; }

    public bool IsJoinMeeting { get; set; }

    public bool IsPersonalRoom { get; set; }

    public bool IsJoinActiveCall { get; set; }

    public bool IsAudio { get; set; }

    public bool IsVideo { get; set; }

    public string Link { get; set; }

    public string Pin { get; set; }
    public string MeetingID { get; set; }
    public Entities.Meetings.BindableMeetingDto SelectedMeetingItem { get; set; }
  }
}
