using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
    }
}
