/*
 * Views the bottom panel can show, with None last at value 7.
 */
namespace DorriVo.Entities.Enums
{
    public enum BottomPanleViews
    {
        Partcipant,
        HostControl,
        MoreOption,
        Chat,
        ChangeLayout,
        Settings,
        VB,
        None
    }
}
