/*
 * Holds where settings were opened from, a tab index defaulting to 0, and a flag defaulting to
 * true.
 */
namespace DorriVo.Entities.Messages
{
    public class OpenSettingsPage
    {
        public int OpenedTab { get; set; }
        public string SettingsOpenLocation { get; set; }

        public bool IsVBVisible { get; set; }

        public OpenSettingsPage(string openedFrom, int openedTab = 0 , bool isVBVisible = true)
        {
            SettingsOpenLocation = openedFrom;
            OpenedTab = openedTab;
            IsVBVisible = isVBVisible;
        }
    }
}
