// A stand-in for the package ManagedWifi (namespace NativeWifi), not the package.
// It holds only the members WLSDMonitor's SSID_NetworkKey pages call, and it reports what a
// machine with no wireless interface reports: no interfaces, so the pages' SSID lists stay empty.
namespace NativeWifi
{
    public static class Wlan
    {
        public struct Dot11Ssid
        {
            public uint SSIDLength;
            public byte[] SSID;
        }

        public struct WlanAssociationAttributes
        {
            public Dot11Ssid dot11Ssid;
        }

        public struct WlanConnectionAttributes
        {
            public WlanAssociationAttributes wlanAssociationAttributes;
        }

        public struct WlanBssEntry
        {
            public Dot11Ssid dot11Ssid;
            public uint chCenterFrequency;
        }
    }

    public class WlanClient
    {
        public class WlanInterface
        {
            public Wlan.WlanConnectionAttributes CurrentConnection { get; } = new Wlan.WlanConnectionAttributes();

            public void Scan()
            {
            }

            public Wlan.WlanBssEntry[] GetNetworkBssList()
            {
                return new Wlan.WlanBssEntry[0];
            }
        }

        public WlanInterface[] Interfaces { get; } = new WlanInterface[0];
    }
}
