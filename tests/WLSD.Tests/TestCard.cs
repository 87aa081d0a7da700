/*
 * Builds a card folder for the CardServer to serve and a spec that sends the receiver to it.
 * MakeFolder writes SD_WLAN/MAC.TXT and a minimal CONFIG, then adds small JPEGs under DCIM.
 * MakeSpec puts the same MAC and app info into a spec with one-second intervals and a fixed
 * loopback address.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using WLSDManagerLib.WLSDCard;

namespace WLSD.Tests
{
    /// <summary>
    /// A card folder for the card stand-in, and a spec that points the receiver at it.
    /// </summary>
    internal static class TestCard
    {
        /// <summary>
        /// Each call gets a new random folder, so tests never share card contents.
        /// </summary>
        public static string MakeFolder(string mac, string appInfo, int images)
        {
            string root = Path.Combine(TestDoc.Folder, "card-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "SD_WLAN"));
            Directory.CreateDirectory(Path.Combine(root, "DCIM"));
            File.WriteAllText(Path.Combine(root, "SD_WLAN", "MAC.TXT"), "000" + mac);
            File.WriteAllLines(Path.Combine(root, "SD_WLAN", "CONFIG"), new[] { "[Vendor]", "APPINFO=" + appInfo, "APPSSID=ward-ap" });
            for (int i = 1; i <= images; i++)
            {
                // D4 pads the number to four digits, so two images are IMG0001.JPG and
                // IMG0002.JPG.
                AddImage(root, string.Format("IMG{0:D4}.JPG", i));
            }
            return root;
        }

        public static void AddImage(string root, string name)
        {
            // A blank 64×48 bitmap saved as JPEG is enough to count as an image file, and the
            // bitmap is disposed after saving.
            using (var bmp = new Bitmap(64, 48))
            {
                bmp.Save(Path.Combine(root, "DCIM", name), ImageFormat.Jpeg);
            }
        }

        public static WLSDCardSpec MakeSpec(string mac, string appInfo, string destination)
        {
            var spec = new WLSDCardSpec();
            var monitor = spec.WLSDMonitorSetting;
            monitor.MacAddress = mac;
            monitor.DestinationFolderPath = destination;
            // The one-second intervals and single retry keep the receiver polling fast, so two
            // images arrive well within the test's 60-second wait.
            monitor.IntervalSeconds = 1;
            monitor.NameResolutionInterval = 0;
            monitor.PollingInterval = 1;
            monitor.WaitTimeUntilDisconnect = 1;
            monitor.MaxRequestRetry = 1;
            var config = spec.WLSDCardSetting.CONFIG;
            config.APPINFO = appInfo;
            // With DHCP off, the card's address is given as four string octets, here 127.0.0.1.
            config.DHCP_Enabled = "NO";
            config.IP_Address = new[] { "127", "0", "0", "1" };
            return spec;
        }
    }
}
