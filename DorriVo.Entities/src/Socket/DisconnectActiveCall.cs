/*
 * Models a disconnect message as an @event name plus DisconnectData naming the user and device,
 * with flags for the disconnect and the feedback popup.
 */
namespace DorriVo.Entities.Socket {
  public class DisconnectActiveCall {
    public string @event { get; set; }
    public DisconnectData data { get; set; }
  }

  public class DisconnectData {
    public string userId { get; set; }
    public string deviceId { get; set; }
    public bool isDisconnect { get; set; }
    public bool showFeedbackPopup { get; set; }
  }

}
