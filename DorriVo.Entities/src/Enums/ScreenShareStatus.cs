/*
 * Whether screen sharing has started (0) or stopped (1).
 */
namespace DorriVo.Entities.Enums
{
    public enum ScreenShareStatus
    {
        Started,
        Stopped
    }
}
