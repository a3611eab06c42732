/*
 * Declares a class with no members, so instances hold no state.
 */
namespace DorriVo.Entities.Ui.Conference
{
    public class CancelUploadFiles
    {
    }
}
