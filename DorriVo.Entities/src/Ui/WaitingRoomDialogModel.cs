/*
 * Carries the values for a waiting-room dialog: flags for waiting, video, audio, screen share and
 * transfer, plus user, hash, pin, extension, topic, display name and room id strings. The empty
 * constructor sets none of them.
 */
namespace DorriVo.Entities.Ui {
  public class WaitingRoomDialogModel {
    // Region : Constructor
    public WaitingRoomDialogModel() {

    }
    #region Public Properties
    public bool IsWaitingEnabled { get; set; }
    public string UserId { get; set; }
    public string Hash { get; set; }
    public string Pin { get; set; }
    public string Extension { get; set; }
    public string Topic { get; set; }
    public string DisplayName { get; set; }
    public bool Video { get; set; }
    public bool Audio { get; set; }
    public bool ShareScreen { get; set; }
    public string WaitingRoomId { get; set; }
    public bool TransferCall { get; set; }
    #endregion
    
  }
}
