namespace DorriVo.Entities.Enums
{
    /// <summary>
    /// Settings tabs by position in SettingView.xaml, as OpenSettingsPage.OpenedTab carries them.
    /// The WhatsApp subscription stands on the Notifications tab (6).
    /// </summary>
    public enum SettingsPages
    {
        Subscription = 6
    }
}
