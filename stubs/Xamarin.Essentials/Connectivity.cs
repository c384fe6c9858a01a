// Stand-in for the Xamarin.Essentials package (whose device APIs throw on this platform): the
// device's network state. RISKAPP_NETWORK_ACCESS, when set, names the NetworkAccess value;
// otherwise this machine's network interfaces decide. Both are read each time.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var setting = Environment.GetEnvironmentVariable("RISKAPP_NETWORK_ACCESS");
                if (!string.IsNullOrEmpty(setting))
                    return (NetworkAccess)Enum.Parse(typeof(NetworkAccess), setting, true);

                var up = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up)
                    .ToList();
                if (up.Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetIPProperties().UnicastAddresses.Count > 0))
                    return NetworkAccess.Internet;
                if (up.Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback))
                    return NetworkAccess.Local;
                return NetworkAccess.None;
            }
        }
    }
}
