/*
 * The two screen share check actions: start (0) and stop (1).
 */
namespace DorriVo.Entities.Enums
{
    public enum ScreenShareCheckAction
    {
        Start,
        Stop
    }
}
