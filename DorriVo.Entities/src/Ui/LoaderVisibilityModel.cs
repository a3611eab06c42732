/*
 * Carries one LoaderVisibility flag, which stays false until it is set.
 */
namespace DorriVo.Entities.Ui {
  public class LoaderVisibilityModel {
    // Region : Constructor
    public LoaderVisibilityModel() {

    }
    #region Public Properties
    public bool LoaderVisibility { get; set; }
    #endregion
   
  }
}
