/*
 * Declares a class with only an empty constructor and no data, so an instance carries only its
 * type.
 */
namespace DorriVo.Entities.Ui {
  public class ResetConferenceViewsModels {
    // Region : Constructor
    public ResetConferenceViewsModels() {

    }
  }
}
