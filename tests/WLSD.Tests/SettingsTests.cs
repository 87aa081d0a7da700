/*
 * Checks that card settings and spec files persist under TestDoc.Folder. A card added through
 * WLSDCardSettings is read back by Load with its department. A saved spec keeps the network key
 * out of plain text but still returns it on Load.
 */
using System.IO;
using WLSDManagerLib.WLSDCard;
using Xunit;

namespace WLSD.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void AddedCardComesBackFromWLSDMonitorXml()
        {
            string folder = TestDoc.Folder;
            var settings = new WLSDCardSettings();
            var spec = TestDoc.NewSpec("A0B1C2D3E4F5");
            spec.WLSDMonitorSetting.DepartmentCode = 7;
            spec.WLSDMonitorSetting.DepartmentDescription = "Ward 7";

            // AddCard writes WLSDMonitor.xml under CardSpecFolder, which Load then reads.
            Assert.True(settings.AddCard(spec));

            Assert.True(File.Exists(Path.Combine(folder, "CardSpecFolder", "WLSDMonitor.xml")));
            var loaded = WLSDCardSettings.Load();
            // A card that has just been added is listed but not yet marked as written.
            Assert.Contains(loaded.CardList, c => c.MacAddress == "A0B1C2D3E4F5" && !c.IsWritten);
            Assert.Equal("Ward 7", loaded.ExistDepartment(7));
            // A receiver that ends after its card was removed switches a card that is no longer listed.
            ConnectingState.ConnectingStateOff("FFEEDDCCBBAA");
            Assert.False(ConnectingState.IsConnecting("FFEEDDCCBBAA"));
        }

        [Fact]
        public void SpecKeepsNetworkKeyEncryptedOnDisk()
        {
            string path = Path.Combine(TestDoc.Folder, "spec-enc.xml");
            var spec = TestDoc.NewSpec("00AABBCCDDEE");

            Assert.True(spec.Save(path));

            string text = File.ReadAllText(path);
            // The key must not appear in the file's text, yet Load has to return it unchanged.
            Assert.DoesNotContain("secret-key-1", text);
            Assert.Equal("secret-key-1", WLSDCardSpec.Load(path).WLSDCardSetting.CONFIG.APPNETWORKKEY);
        }
    }
}
