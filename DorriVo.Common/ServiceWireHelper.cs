using DorriVo.Common.InterProcess;
using DorriVo.Common.ScreenShare;
using DorriVo.Constant;
using GalaSoft.MvvmLight.Ioc;
using ServiceWire.TcpIp;
using System.Net;
using System.Threading.Tasks;

namespace DorriVo.Common
{
    /// <summary>
    /// Screen sharing for the media engine and the conference view, through the client messaging
    /// registered for IDorriVoClientMessaging. StartScreenShareProcess also opens the host on
    /// 127.0.0.1 that the screen-share process calls back on.
    /// </summary>
    public static class ServiceWireHelper
    {
        private static TcpHost _clientHost;

        private static IDorriVoClientMessaging Messaging => SimpleIoc.Default.GetInstance<IDorriVoClientMessaging>();

        public static Task StartScreenShareProcess(string appId, string channelName)
        {
            if (_clientHost == null)
            {
                var port = ServiceWireUtility.GetServiceWirePort(Constants.DorriVoPortsKey, 0);
                _clientHost = new TcpHost(new IPEndPoint(IPAddress.Loopback, port), null, null, new DemoZkRepository());
                _clientHost.AddService(Messaging);
                _clientHost.Open();
            }
            return Messaging.StartScreenShareProcess(appId, channelName);
        }

        public static Task<bool> StartScreenShare(AgoraScreenShareData agoraScreenShareData) => Messaging.StartScreenShare(agoraScreenShareData);

        public static void StopSceenShare() => Messaging.StopSceenShare();

        public static bool ShareOrStopComputerAudio(AgoraScreenShareData agoraScreenShareData) => Messaging.ShareOrStopComputerAudio(agoraScreenShareData);

        public static Task UpdateScreenShareParams(AgoraScreenShareData agoraScreenShareData) => Messaging.UpdateScreenShareParams(agoraScreenShareData);

        public static Task ReInitialiseScreenShareProcessIfClosed() => Messaging.ReInitialiseScreenShareProcessIfClosed();

        public static void DisconnectShareClient() => Messaging.Disconnect();
    }
}
