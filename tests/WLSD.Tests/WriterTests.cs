/*
 * Saves a Configuration for a fully filled spec into a temporary SD_WLAN folder. It then reads
 * back every file it writes as Shift-JIS and compares them line by line, and checks that saving
 * into a missing folder throws.
 */
using System.IO;
using System.Text;
using WLSDManagerLib.WLSDCard;
using Xunit;

namespace WLSD.Tests
{
    public class WriterTests
    {
        [Fact]
        public void ConfigurationSaveWritesTheCardFilesInShiftJis()
        {
            // ESP_SD is expected in this root, one level above the SD_WLAN folder passed to Save.
            string root = Path.Combine(Path.GetTempPath(), "wlsd-writer-" + Path.GetRandomFileName());
            string dir = Path.Combine(root, "SD_WLAN");
            Directory.CreateDirectory(dir);
            var spec = new WLSDCardSpec();
            spec.WLSDMonitorSetting.MacAddress = "AABBCCDDEEFF";
            spec.WLSDMonitorSetting.CardName = "wlaabbccddeeff";
            spec.WLSDMonitorSetting.DepartmentCode = 12;
            spec.WLSDMonitorSetting.DepartmentDescription = "外来";
            spec.WLSDMonitorSetting.DepartmentFolder = "gairai";
            var config = spec.WLSDCardSetting.CONFIG;
            config.DHCP_Enabled = "NO";
            config.IP_Address = new[] { "127", "0", "0", "1" };
            config.Subnet_Mask = new[] { "0", "0", "0", "0" };
            config.APPINFO = "0123456789ABCDEF";
            config.APPNAME = "wlaabbccddeeff";
            config.APPNETWORKKEY = "key-1";
            config.APPSSID = "ssid-1";

            new WLSDWriter.Text.Configuration(spec).Save(dir);

            // Reading with the same encoding the files use lets the Japanese department
            // description compare equal.
            Encoding sjis = Encoding.GetEncoding("shift_jis");
            // The trailing empty element means CONFIG ends with a blank line after its last line
            // break; COMMANDCGI, DELCGI, LOCK, NOISE_CANCEL and the other vendor values not set on
            // the spec appear with fixed contents.
            Assert.Equal(new[] {
                "[WLANSD]", "", "DHCP_Enabled=NO", "IP_Address=127.0.0.1", "Subnet_Mask=", "Default_Gateway=",
                "Preferred_DNS_Server=", "Alternate_DNS_Server=", "", "[Vendor]", "",
                "APPCH=0", "APPINFO=0123456789ABCDEF", "APPMODE=0", "APPNAME=wlaabbccddeeff", "APPNETWORKKEY=key-1",
                "APPSSID=ssid-1", "COMMANDCGI=100 - 117", "DELCGI=/config.cgi,/upload.cgi", "DNSMODE=0",
                "EAPCERT=", "EAPPASSWORD=", "EAPTYPE=", "EAPUSER=", "IFMODE=0", "LOCK=1", "NOISE_CANCEL=2",
                "UPLOAD=0", "COMMAND=userpg", "" }, File.ReadAllLines(Path.Combine(dir, "CONFIG"), sjis));
            // The key is followed by six empty comma-separated fields, and the SSID below by one.
            Assert.Equal(new[] { "key-1,,,,,,", "" }, File.ReadAllLines(Path.Combine(dir, "NETKEY.INI"), sjis));
            Assert.Equal(new[] { "ssid-1,", "" }, File.ReadAllLines(Path.Combine(dir, "SSID.INI"), sjis));
            // USCONFIG.TXT combines SSID and key on one line with a fixed Limit_RSSI of 50, and
            // unlike the INI files it has no trailing blank line.
            Assert.Equal(new[] { "/STA_MODE", "SSID=ssid-1,key-1,", "APPNAME=wlaabbccddeeff", "Limit_RSSI=50" },
                File.ReadAllLines(Path.Combine(dir, "USCONFIG.TXT"), sjis));
            // ESP_SD is one fully quoted CSV line: department code, description, folder, MAC
            // address and card name.
            Assert.Equal(new[] { "\"12\",\"外来\",\"gairai\",\"AABBCCDDEEFF\",\"wlaabbccddeeff\"" },
                File.ReadAllLines(Path.Combine(root, "ESP_SD"), sjis));
            // A card folder that can't be written is reported, not taken as written.
            Assert.ThrowsAny<IOException>(() => new WLSDWriter.Text.Configuration(spec).Save(Path.Combine(root, "missing")));
        }
    }
}
