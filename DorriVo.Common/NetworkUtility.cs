using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace DorriVo.Common
{
    public static class NetworkUtility
    {
        private static bool IsVpn(NetworkInterface nic) =>
            nic.NetworkInterfaceType == NetworkInterfaceType.Ppp ||
            nic.Description.IndexOf("vpn", StringComparison.OrdinalIgnoreCase) >= 0;

        public static bool IsVPNConnected() =>
            NetworkInterface.GetAllNetworkInterfaces().Any(nic => nic.OperationalStatus == OperationalStatus.Up && IsVpn(nic));

        /// <summary>
        /// Name of the interface that is up and has a default gateway, the one the traffic leaves
        /// by; VPN adapters count only when asked for.
        /// </summary>
        public static string GetPrimaryNic(bool includeVpn)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Where(nic => includeVpn || !IsVpn(nic))
                .FirstOrDefault(nic => nic.GetIPProperties().GatewayAddresses.Any(g => !g.Address.Equals(IPAddress.Any)))?.Name ?? string.Empty;
        }

        public static string GetLocalIpAddress()
        {
            var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.Name == GetPrimaryNic(true));
            return nic?.GetIPProperties().UnicastAddresses
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString() ?? string.Empty;
        }

        /// <summary>
        /// True when the machine's address lies in one of the PrivateIPRange networks
        /// ("10.0.0.0/8,172.16.0.0/12").
        /// </summary>
        public static bool IsUserInSOLLERAIntranet()
        {
            if (string.IsNullOrWhiteSpace(AppConfigSettings.PrivateIPRange) || !IPAddress.TryParse(GetLocalIpAddress(), out var local))
            {
                return false;
            }
            var address = ToUInt(local);
            foreach (var range in AppConfigSettings.PrivateIPRange.Split(','))
            {
                var parts = range.Trim().Split('/');
                if (IPAddress.TryParse(parts[0], out var network) && int.TryParse(parts.ElementAtOrDefault(1) ?? "32", out var bits))
                {
                    var mask = bits == 0 ? 0u : uint.MaxValue << (32 - bits);
                    if ((address & mask) == (ToUInt(network) & mask))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static uint ToUInt(IPAddress address)
        {
            var bytes = address.GetAddressBytes();
            return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
        }
    }
}
