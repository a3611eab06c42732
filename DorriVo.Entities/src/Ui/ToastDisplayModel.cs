/*
 * Carries a toast's Name, Mesage and Title strings, all null until set.
 */
namespace DorriVo.Entities.Ui {
  public class ToastDisplayModel {
    // Region : Constructor
    public ToastDisplayModel() {

    }
    #region Public Properties
    public string Name { get; set; }
    public string Mesage { get; set; }
    public string Title { get; set; }

    #endregion
  }
}
