namespace DorriVo.Common
{
    /// <summary>
    /// State of the network as seen by CheckingInternet.CheckForInternetConnection.
    /// </summary>
    public class NetworkAvailability
    {
        public bool IsAvailable { get; set; }
        public System.Net.IPAddress IPAddress { get; set; }
        public bool ProxyEnabled { get; set; }
        public string ProxyUrl { get; set; }
        public bool VpnConnected { get; set; }
    }
}
