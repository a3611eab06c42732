using System;
using System.Net;
using System.Net.NetworkInformation;

namespace DorriVo.Common
{
    /// <summary>
    /// Internet reachability: a network interface must be up, and when asked to check, the
    /// backend host must answer a ping (unless the config turns the ping off).
    /// </summary>
    public static class CheckingInternet
    {
        public static bool IsConnectedToInternet() => NetworkInterface.GetIsNetworkAvailable();

        public static bool PingCheck()
        {
            try
            {
                using (var ping = new Ping())
                {
                    return ping.Send(AppConfigSettings.HostName, 3000)?.Status == IPStatus.Success;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static NetworkAvailability CheckForInternetConnection(bool check, bool includeVpn = true)
        {
            var available = IsConnectedToInternet();
            if (available && check && BaseGlobalVariables.Instance.AppConfig?.disablePingCheck != true)
            {
                available = PingCheck();
            }

            var probe = new Uri("https://" + AppConfigSettings.HostName);
            var proxy = WebRequest.GetSystemWebProxy()?.GetProxy(probe);
            var proxyEnabled = proxy != null && proxy != probe;
            return new NetworkAvailability
            {
                IsAvailable = available,
                IPAddress = IPAddress.TryParse(NetworkUtility.GetLocalIpAddress(), out var localIp) ? localIp : null,
                ProxyEnabled = proxyEnabled,
                ProxyUrl = proxyEnabled ? proxy.ToString() : string.Empty,
                VpnConnected = includeVpn && NetworkUtility.IsVPNConnected()
            };
        }
    }
}
