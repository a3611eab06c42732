/*
 * Lets callers outside the assembly create an AgoraConnector, whose constructor is internal, and
 * defines the app id value passed to Initialise.
 */
using DorriVo.Common;
using DorriVo.Common.ScreenShare;

namespace ObreNex
{
    public static class AgoraConstructor
    {
        public static IAgoraConnector CreateAgoraConnector(IAgoraEventReceiver agoraEventHandler, IScreenShareLog screenShareLog)
        {
            return new AgoraConnector(agoraEventHandler, screenShareLog);
        }
    }

    public struct AgoraConnectorInit
    {
        public AgoraConnectorInit(string appId)
        {
            AppId = appId;
        }

        public string AppId { get; set; }
    }
}
