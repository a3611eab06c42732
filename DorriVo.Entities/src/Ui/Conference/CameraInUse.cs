/*
 * Declares an empty class with no members, so instances carry no data.
 */
namespace DorriVo.Entities.Ui.Conference
{
    public class CameraInUse
    {
    }
}
