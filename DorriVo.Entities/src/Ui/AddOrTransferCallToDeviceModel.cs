/*
 * Carries a MeetingID that the constructor sets, defaulting to an empty string rather than null.
 */
namespace DorriVo.Entities.Ui {
  public class AddOrTransferCallToDeviceModel {
    // Region : Constructor
    public AddOrTransferCallToDeviceModel(string meetingID="") {

        MeetingID = meetingID;
    }
    #region Public Properties
    public string MeetingID { get; set; }
    #endregion
  }
}
