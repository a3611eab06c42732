using Microsoft.Win32;
using System;
using System.Net.NetworkInformation;

namespace DorriVo.Common
{
    /// <summary>
    /// Tells subscribers when the network changes (with the new state) and when the machine
    /// suspends (false) or resumes (true).
    /// </summary>
    public static class NetworkEventsObserver
    {
        public static event Action<NetworkAvailability> NetworkAvailabilityChanged;
        public static event Action<bool> PowerModeOnChanged;

        static NetworkEventsObserver()
        {
            NetworkChange.NetworkAvailabilityChanged += (s, e) => RaiseNetworkChanged();
            NetworkChange.NetworkAddressChanged += (s, e) => RaiseNetworkChanged();
            SystemEvents.PowerModeChanged += (s, e) =>
            {
                if (e.Mode != PowerModes.StatusChange)
                {
                    PowerModeOnChanged?.Invoke(e.Mode == PowerModes.Resume);
                }
            };
        }

        private static void RaiseNetworkChanged() =>
            NetworkAvailabilityChanged?.Invoke(CheckingInternet.CheckForInternetConnection(true));
    }
}
