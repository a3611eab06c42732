/*
 * Actions a button bar can offer, with None at 0 as the default.
 */
namespace DorriVo.Entities.Enums
{
    public enum ButtonBarAction
    {
        None,
        TryAgain,
        Rejoin,
        TurnOnDevicePermission,
        LeaveMeeting
    }
}
