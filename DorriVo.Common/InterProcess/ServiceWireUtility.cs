using Microsoft.Win32;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace DorriVo.Common.InterProcess
{
    /// <summary>
    /// Ports of the local wires. Each key (DorriVoPortsKey, SutraPortsKey) names a comma-separated
    /// list under HKCU\Software\DorriVo that every process reads; the first process to ask picks
    /// free ports and stores them, so host and client agree on the port at each index.
    /// </summary>
    public static class ServiceWireUtility
    {
        private const string RegistryPath = @"Software\DorriVo";
        private static readonly object _sync = new object();

        public static int GetServiceWirePort(string portsKey, int index)
        {
            lock (_sync)
            {
                using (var key = Registry.CurrentUser.CreateSubKey(RegistryPath))
                {
                    var ports = (key.GetValue(portsKey) as string ?? string.Empty)
                        .Split(',').Select(p => int.TryParse(p, out var port) ? port : 0).Where(p => p > 0).ToList();
                    if (ports.Count > index)
                    {
                        return ports[index];
                    }
                    while (ports.Count <= index)
                    {
                        ports.Add(GetFreePort());
                    }
                    key.SetValue(portsKey, string.Join(",", ports));
                    return ports[index];
                }
            }
        }

        private static int GetFreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
