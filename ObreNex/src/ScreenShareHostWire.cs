/*
 * Hosts the share receiver as a ServiceWire TCP service so the main DorriVo process can call into
 * it. The constructor opens the host and CloseConnection shuts it.
 */
using DorriVo.Common;
using DorriVo.Common.InterProcess;
using DorriVo.Constant;
using ServiceWire;
using ServiceWire.TcpIp;
using System;
using System.Net;

namespace ObreNex
{
    public class ScreenShareHostWire
    {
        private TcpHost _tcpHost;
        private readonly IScreenShareLog _screenShareLog;
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "ScreenShareHostWire"
        };

        public ScreenShareHostWire(AgoraScreenShareRecevier agoraScreenShareRecevier, IScreenShareLog screenShareLog,
            string ipAddress = "127.0.0.1")
        {
            _screenShareLog = screenShareLog;
            OpenConnection(agoraScreenShareRecevier, ipAddress);
        }

        private void OpenConnection(AgoraScreenShareRecevier agoraScreenShareRecevier, string ipAddress)
        {
            try
            {
                // The port comes from the shared DorriVo port setting through ServiceWireUtility.
                // Any failure while opening is logged rather than thrown, so the constructor still
                // returns.
                var port = ServiceWireUtility.GetServiceWirePort(Constants.DorriVoPortsKey, 1);
                var endPoint = new IPEndPoint(IPAddress.Parse(ipAddress), port);
                _tcpHost = new TcpHost(endPoint, null, null, new DemoZkRepository());
                // Compression is turned off; the threshold is set to 128 * 1024 = 131072 bytes.
                _tcpHost.UseCompression = false;
                _tcpHost.CompressionThreshold = 128 * 1024;
                // Registers the receiver under its interface, so calls on
                // IAgoraScreenShareRecevier run on this receiver instance.
                _tcpHost.AddService<IAgoraScreenShareRecevier>(agoraScreenShareRecevier);
                _tcpHost.Open();
                _screenShareLog.MediaInfo(_entityIdentification, $"ScreenShareHostWire connection opened at IPAddress {ipAddress} and Port {port}");
            }
            catch (Exception ex)
            {
                _screenShareLog.MediaError(_entityIdentification, ex.Message);
            }
        }

        /// <summary>
        /// Null-safe, so it can be called after a failed open or a second time; the endpoint is
        /// logged before the host is released.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                _screenShareLog.MediaInfo(_entityIdentification, $"ScreenShareHostWire connection closed for IPAddress {_tcpHost?.EndPoint?.Address} and Port {_tcpHost?.EndPoint?.Port}");
                _tcpHost?.Close();
                _tcpHost = null;
            }
            catch (Exception ex)
            {
                _screenShareLog.MediaError(_entityIdentification, ex.Message);
            }
        }
    }
}
