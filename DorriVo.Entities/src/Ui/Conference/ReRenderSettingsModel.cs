/*
 * Declares a class with no members; its instances hold no data.
 */
namespace DorriVo.Entities.Ui.Conference
{
    public class ReRenderSettingsModel
    {
    }
}
