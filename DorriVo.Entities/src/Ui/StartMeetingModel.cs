/*
 * Declares plain carriers for starting or joining meetings. PreparationRoomModel takes its two
 * flags through its constructor, while StartMeeting and ShowMeetingModel hold meeting identity,
 * links and a selected BindableMeetingDto. The remaining classes hold mic, video, calendar and
 * transfer preferences.
 */
using DorriVo.Entities.Meetings;

namespace DorriVo.Entities.Ui 
{
  public class PreparationRoomModel
  {
    public bool isNewMeeting { get; set; }

    public bool isGuestUser { get; set; }

    /// <summary>
    /// There is no parameterless constructor, so creators must supply both flags.
    /// </summary>
    public PreparationRoomModel(bool isNewMeeting, bool isGuestUser)
    {
        // this. is needed because the parameters share the property names and would otherwise be
        // assigned to themselves.
        this.isNewMeeting = isNewMeeting;
        this.isGuestUser = isGuestUser;   
    }
  }

  public class StartMeeting
  {
    public bool isNewMeeting { get; set; }
    public bool isDeepLinking { get; set; }
    public string MeetingUrl { get; set; }
    public bool isGuestUser { get; set; }
    public string pin { get; set; }
    public bool joinMeetingviaCalendar { get; set; }
    public bool isJoinMeeting { get; set; }
    public string meetingName { get; set; }
    public bool isParticipant { get; set; }
    public string _id { get; set; }
    public BindableMeetingDto SelectedMeetingItem { get; set; }
  }

  public class ShowMeetingModel
  {
    public string topic { get; set; }
    public string dorrivoId { get; set; }
    public string roomPIN { get; set; }
    public string url { get; set; }
    public string header { get; set; }
    public bool isPMI { get; set; }
    public BindableMeetingDto SelectedMeetingItem { get; set; }
    /// <summary>
    /// startDate and time are plain strings, so any date or time formatting happens before they are
    /// assigned.
    /// </summary>
    public string startDate { get; set; }
    public string time { get; set; }
  }

  public class HidePreview
  {
    /// <summary>
    /// micMuteForPexip is the only member and starts false.
    /// </summary>
    public bool micMuteForPexip { get; set; }
  }

  public class AudioVideoPreferences
  {
    public bool isTurnOffMicroPhone { get; set; }
    public bool isTurnOffVideo { get; set; }
  }

  public class JoinMeetingCalendar
  {
    public string Id { get; set; }
    public bool IsTurnOffMicroPhone { get; set; }
    public bool IsTurnOffVideo { get; set; }
    public bool IsOnAddTransferScreen { get; set; }
    public bool TransferCall { get; set; }
  }
}
