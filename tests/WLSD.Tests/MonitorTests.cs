using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using WLSDMonitor.Common;
using WLSDMonitor.Forms.Model;
using WLSDProcessLib.IPC;
using Xunit;
using Key = WLSDProcessLib.IPC.Service.RECEIVING_INFO_KEY;

namespace WLSD.Tests
{
    public class MonitorTests
    {
        [Fact]
        public async Task StatusFromReceiverUpdatesCardView()
        {
            _ = TestDoc.Folder;
            int status = -1;
            string rssi = null, wifi = null, basic = null;
            var model = new MonitorModel(v => { }, v => { }, v => { }, (v, e) => { }, v => { }, v => { },
                v => rssi = v, v => basic = v, v => wifi = v, v => status = v);
            // The same keys and value types CardReceiver sends (WLSDMoniterInfo's fields).
            var info = new Dictionary<Key, object>
            {
                [Key.CAMERATYPE] = 2,
                [Key.MACADDRESS] = "00AABBCCDDEE",
                [Key.IPADDRESS] = "127.0.0.1",
                [Key.USEDPERCENT] = 0.25f,
                [Key.TOTALSIZE] = 8589934592L,
                [Key.CREATEDATETIME] = new DateTime(2024, 5, 6, 7, 8, 0),
                [Key.WIFI_MODE] = "STA",
                [Key.WIFI_SSID] = "CameraNet",
                [Key.WIFI_MACADDR] = "112233445566",
                [Key.WIFI_RSSI] = "60",
            };

            Assert.Equal("continue", await ((IProcess)model).StatusToMonitor(info));

            Assert.Equal(2, status);
            Assert.Equal("60", rssi);
            Assert.Contains("CameraNet", wifi);
            Assert.Contains("6GB/8GB", basic);
            Assert.Contains("2024/05/06 07:08", basic);
        }
    
        /// <summary>Feeds a downloaded version list (WLSDMonitor is 3.0.0) to the update check.</summary>
        private static (List<UpdateCheck.VersionInfo> found, string error) CheckVersionList(string text)
        {
            var check = new UpdateCheck();
            (List<UpdateCheck.VersionInfo> found, string error) result = (null, null);
            check.OnFoundUpdateInfo += (s, list) => result.found = list;
            check.OnNotFoundUpdateInfo += (s, message) => result.error = message;
            typeof(UpdateCheck).GetMethod("dl_OnDownloadDataComplete", BindingFlags.NonPublic | BindingFlags.Instance)
                               .Invoke(check, new object[] { null, Encoding.UTF8.GetBytes(text), false });
            return result;
        }

        [Fact]
        public void UpdateCheckListsOnlyNewerVersions()
        {
            var newer = CheckVersionList("\uFEFF3,0,0,WLSDMonitor,2024/01/01,http://localhost/a\r\n3,1,0,WLSDMonitor,2024/06/01,http://localhost/b\r\n2,9,9,WLSDMonitor,2023/01/01,http://localhost/c\r\nbad line\r\n").found;
            Assert.Equal("1", Assert.Single(newer).Minor);

            Assert.Empty(CheckVersionList("3,0,0,WLSDMonitor,2024/01/01,http://localhost/a\n").found);
            Assert.NotNull(CheckVersionList("3,x,0,WLSDMonitor,2024/01/01,http://localhost/a\n").error);
            Assert.NotNull(CheckVersionList("no line break").error);
        }
}
}
