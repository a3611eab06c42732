/*
 * Carries a UserNodeModel with flags for single call, recent-profile origin and favourite, plus
 * fab and chat thread ids and a ScreenName. The two-argument constructor sets only IsSingleCall
 * and UserNodeModel, leaving the rest at their defaults.
 */
using GalaSoft.MvvmLight;

namespace DorriVo.Entities.Ui {
  public class RecentProfileModel {
    // Region : Constructor
    public RecentProfileModel() {

    }
    #region Public Properties
    public RecentProfileModel(UserNodeModel userNodeModel, bool isSingleCall) {
      IsSingleCall = isSingleCall;
      UserNodeModel = userNodeModel;
    }
    public bool IsSingleCall { get; set; }
    public bool IsFromRecentProfile { get; set; }
    public bool IsFavourite { get; set; }
    public UserNodeModel UserNodeModel { get; set; }

    public string FabId { get; set; }

    public string ChatThreadId { get; set; }

    public ScreenNames ScreenName { get; set; }
    #endregion
  }
}
