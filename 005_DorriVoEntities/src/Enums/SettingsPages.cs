namespace DorriVo.Entities.Enums
{
    /// <summary>
    /// Settings tabs by position, as OpenSettingsPage.OpenedTab carries them. The settings view
    /// model tracks 0-3 as general, audio, video and profile and loads live streams on 8; the
    /// subscription tab is taken to follow it.
    /// </summary>
    public enum SettingsPages
    {
        Subscription = 9
    }
}
