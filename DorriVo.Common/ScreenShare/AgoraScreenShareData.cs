using DorriVo.Entities.Enums;
using System;

namespace DorriVo.Common.ScreenShare
{
    /// <summary>
    /// What the screen-share process needs to join the channel and capture: sent by the client
    /// over the wire and on to the process's own handlers as JSON.
    /// </summary>
    [Serializable]
    public class AgoraScreenShareData
    {
        public string AppId { get; set; }
        public string AgoraToken { get; set; }
        public string Channel { get; set; }
        public int UserId { get; set; }
        public ShareType Type { get; set; }
        public bool IsScreenShare { get; set; }
        public int MonitorIndex { get; set; }
        public uint WindowId { get; set; }
        public int SkipProcessId { get; set; }
        public ulong[] ExcludeWindowIDs { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Fps { get; set; }
        public int Bitrate { get; set; }
        public int Orientation { get; set; }
        public int HdChannelProfile { get; set; }
        public int HdWidth { get; set; }
        public int HdHeight { get; set; }
        public int Hdfps { get; set; }
        public bool IsComputerAudioShared { get; set; }
        public bool ProxyEnabled { get; set; }
    }

    /// <summary>
    /// A request handed from the wire receiver to the screen-share window: the request name, its
    /// data as JSON, and for health checks whether the client is in a call.
    /// </summary>
    public class AgoraScreenShareMessage
    {
        public string Message { get; set; }
        public string JsonData { get; set; }
        public bool CallIsOn { get; set; }
    }

    public delegate void OnMessageReceived(AgoraScreenShareMessage agoraScreenShareMessage);

    /// <summary>
    /// Error types the screen-share process reports through ScreenShareStateChangedNotification;
    /// 0 means no error and -1 a share that did not start.
    /// </summary>
    public enum ScreenShareNetworkState
    {
        ShareRecoveryStarted = 1
    }

    public static class AgoraMessageConstants
    {
        /// <summary>
        /// Seconds, as text, before a connection attempt counts as timed out.
        /// </summary>
        public static string VidyoConnectorTimeOut => Constant.Constants.VidyoConnectorTimeOut;
    }

    public static class AgoraEventHandleFeatureManager
    {
        /// <summary>
        /// True when the engine reports the connection came back by rejoining the channel.
        /// </summary>
        public static bool IsConnectionReestablished(Enum reason) => reason?.ToString() == "CONNECTION_CHANGED_REJOIN_SUCCESS";
    }
}
