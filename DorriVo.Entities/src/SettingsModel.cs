/*
 * Carries two settings, BackGroundOpaque and SoftwareVersion, which can be set one by one or
 * together through the second constructor.
 */
using GalaSoft.MvvmLight;


namespace DorriVo.Entities {
  public class SettingsModel {
    public SettingsModel() { }
    public SettingsModel(bool backGroundOpaque, string softwareVersion) =>
      (BackGroundOpaque, SoftwareVersion) =
        (backGroundOpaque, softwareVersion);

    public bool BackGroundOpaque { get; set; }
    public string SoftwareVersion { get; set; }
  }


}
