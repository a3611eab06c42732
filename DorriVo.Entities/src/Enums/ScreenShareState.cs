/*
 * Screen share outcomes and state events, twelve values numbered 0 to 11, including start and stop
 * success and failure results for the WB members.
 */
namespace DorriVo.Entities.Enums
{
    public enum ScreenShareState
    {
        ShareSuccess,
        ShareFailed,
        ShareStopped,
        ShareReStarted,
        ShareVideoError,
        ShareRejoin,
        WBStartShareSuccess,
        WBStopShareSuccess,
        WBStartShareFailed,
        WBStopShareFailed,
        START,
        WHITEBOARD_STOP
    }
}
