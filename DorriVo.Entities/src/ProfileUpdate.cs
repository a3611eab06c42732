/*
 * Carries one flag, PicRefreshRequired, which starts false until set.
 */
using GalaSoft.MvvmLight;

namespace DorriVo.Entities {
  public class ProfileUpdate {
    public bool PicRefreshRequired { get; set; }
  }
}
