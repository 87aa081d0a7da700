/*
 * Fills a WLSDCardSpec, saves it through Configuration as JSON, and reads the file back with the
 * framework's JSON-to-XML reader to check each top-level member's text.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Xml;
using System.Xml.Linq;
using WLSDEyeSpecialWriter.Text;
using WLSDManagerLib.WLSDCard;
using Xunit;

namespace WLSD.Tests
{
    public class EyeSpecialWriterTests
    {
        [Fact]
        public void ConfigurationWritesWlanC5JsnFromSpec()
        {
            var spec = new WLSDCardSpec();
            spec.WLSDMonitorSetting.MacAddress = "00AABBCCDDEE";
            var config = spec.WLSDCardSetting.CONFIG;
            config.DHCP_Enabled = "NO";
            config.IP_Address = new[] { "192", "168", "0", "20" };
            config.Subnet_Mask = new[] { "255", "255", "255", "0" };
            config.Default_Gateway = new[] { "0", "0", "0", "0" };
            config.APPINFO = "0123456789ABCDEF";
            config.APPNAME = "c500aabbccddee";
            config.APPNETWORKKEY = "secret-key-1";
            config.APPSSID = "CameraNet";
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + "_WLAN_C5.jsn");

            new Configuration(spec).Save(file);

            // The JSON reader maps the object to an XML root whose child elements are its members,
            // so each member becomes a name-to-text pair.
            var root = XElement.Load(JsonReaderWriterFactory.CreateJsonReader(File.ReadAllBytes(file), XmlDictionaryReaderQuotas.Max));
            // The bytes are already in memory, so the temp file is removed before any assertion
            // can fail and leave it behind.
            File.Delete(file);
            var json = root.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
            // Twelve is exactly the set of members checked below, so any extra or missing member
            // fails here.
            Assert.Equal(12, json.Count);
            // The test never sets Limit_RSSI, so 50 comes from Configuration or the spec's
            // defaults.
            Assert.Equal("50", json["Limit_RSSI"]);
            Assert.Equal("NO", json["DHCP_Enabled"]);
            // The four address parts are joined with dots.
            Assert.Equal("192.168.0.20", json["IP_Address"]);
            Assert.Equal("255.255.255.0", json["Subnet_Mask"]);
            // "0.0.0.0" is written as an empty value, as is an address never set.
            Assert.Equal("", json["Default_Gateway"]);
            Assert.Equal("", json["Preferred_DNS_Server"]);
            Assert.Equal("", json["Alternate_DNS_Server"]);
            Assert.Equal("0123456789ABCDEF", json["APPINFO"]);
            Assert.Equal("c500aabbccddee", json["APPNAME"]);
            Assert.Equal("secret-key-1", json["APPNETWORKKEY"]);
            Assert.Equal("CameraNet", json["APPSSID"]);
            // MacAddress comes from WLSDMonitorSetting, not from CONFIG.
            Assert.Equal("00AABBCCDDEE", json["MacAddress"]);
        }
    }
}
