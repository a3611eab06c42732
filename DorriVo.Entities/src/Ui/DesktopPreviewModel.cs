/*
 * Holds a DisplayName, an Icon and an Id as plain strings.
 */
namespace DorriVo.Entities.Ui
{
    public class DesktopPreviewModel
    {
        public string DisplayName { get; set; }
        public string Icon { get; set; }
        public string Id { get; set; }
    }
}
