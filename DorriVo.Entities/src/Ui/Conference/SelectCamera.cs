/*
 * Declares a member-less class, so its instances have no state.
 */
namespace DorriVo.Entities.Ui.Conference
{
    public class SelectCamera
    {
    }
}
