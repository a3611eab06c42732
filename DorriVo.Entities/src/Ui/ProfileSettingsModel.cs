/*
 * Carries an IsClose flag that the constructor sets, defaulting to true when no argument is given.
 */
namespace DorriVo.Entities.Ui {
  public class ProfileSettingsModel {
    // Region : Constructor
    public ProfileSettingsModel(bool close = true) {
      IsClose = close;
    }
    #region Public Properties
    public bool IsClose { get; set; }
    #endregion
  }
}
