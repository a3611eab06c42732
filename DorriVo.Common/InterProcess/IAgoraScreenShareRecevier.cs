/*
 * Service contract hosted by the screen-share process. ScreenShareClientWire calls each method
 * through its proxy, and the three data-bearing calls share one AgoraScreenShareData shape.
 */
using DorriVo.Common.ScreenShare;

namespace DorriVo.Common.InterProcess
{
    /// <summary>
    /// Requests the client sends to the screen-share process.
    /// </summary>
    public interface IAgoraScreenShareRecevier
    {
        void StartScreenShare(AgoraScreenShareData agoraScreenShareData);
        void StopSceenShare();
        void ShareOrStopComputerAudio(AgoraScreenShareData agoraScreenShareData);
        void UpdateScreenShareParams(AgoraScreenShareData agoraScreenShareData);
        void ReceivedHealthCheckedMessage(bool callIsOn);
        void QuitScreenShareProcess();
    }
}
