/*
 * Tests two parts of the monitor: how the monitor model turns a receiver's status dictionary into
 * card-view text, and how the update check parses a version list. The status test calls the model
 * through IProcess and records what four of its callbacks receive. CheckVersionList frees a
 * loopback port and serves one HTTP response on it. It then points http_proxy at that port, so the
 * checker's request reaches the test's listener. It waits for whichever of the two result events
 * fires and restores the variable before returning.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WLSDMonitor.Common;
using WLSDMonitor.Forms.Model;
using WLSDProcessLib.IPC;
using Xunit;
using Key = WLSDProcessLib.IPC.Service.RECEIVING_INFO_KEY;

namespace WLSD.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection never run in parallel, which matters because these
    /// tests change the process-wide http_proxy variable and share TestDoc.Folder with
    /// ReceiverProgramTests.
    /// </summary>
    [Collection("Card")]
    public class MonitorTests
    {
        [Fact]
        public async Task StatusFromReceiverUpdatesCardView()
        {
            // The value is discarded; the property is read only so that its getter has run before
            // MonitorModel is constructed.
            _ = TestDoc.Folder;
            // Starting at -1 and null means the later assertions can only pass if the callbacks
            // actually ran.
            int status = -1;
            string rssi = null, wifi = null, basic = null;
            // The callbacks are positional: the seventh receives rssi, the eighth the basic info,
            // the ninth the Wi-Fi text and the tenth the status, so basic comes before wifi here.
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

            // The call goes through the IProcess interface, and "continue" is the reply the model
            // gives for a status it accepted.
            Assert.Equal("continue", await ((IProcess)model).StatusToMonitor(info));

            Assert.Equal(2, status);
            Assert.Equal("60", rssi);
            Assert.Contains("CameraNet", wifi);
            // 8589934592 bytes is 8 × 1024³, shown as 8GB; the 6 equals 8 × (1 − 0.25) from
            // USEDPERCENT.
            Assert.Contains("6GB/8GB", basic);
            // The creation time is shown with slash-separated date parts and no seconds.
            Assert.Contains("2024/05/06 07:08", basic);
        }
    
        /// <summary>
        /// Runs the update check (WLSDMonitor is 3.0.0) with the system proxy setting pointed at a
        /// listener of this test that answers the version list.
        /// </summary>
        private static (List<UpdateCheck.VersionInfo> found, string error) CheckVersionList(string text)
        {
            // Binding port 0 lets the system choose a free port, which is read and released so
            // HttpListener can claim it next.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var proxy = new HttpListener();
            // The wildcard host lets the listener accept a proxied request whatever host its
            // absolute URL names.
            proxy.Prefixes.Add($"http://*:{port}/");
            proxy.Start();
            string requested = null;
            // Serves exactly one request; GetContext blocks until one arrives or the listener is
            // closed in the finally block.
            Task.Run(() =>
            {
                var context = proxy.GetContext();
                // A request sent to a proxy carries the absolute URL in its request line, so
                // RawUrl holds the full address checked below.
                requested = context.Request.RawUrl;
                byte[] body = Encoding.UTF8.GetBytes(text);
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            // The old value is kept so the finally block can put it back even when an assertion
            // throws.
            string oldProxy = Environment.GetEnvironmentVariable("http_proxy");
            Environment.SetEnvironmentVariable("http_proxy", $"http://127.0.0.1:{port}/");
            try
            {
                var check = new UpdateCheck();
                var done = new ManualResetEventSlim();
                (List<UpdateCheck.VersionInfo> found, string error) result = (null, null);
                // The tuple is a captured local, so the fields the handlers set are the ones
                // returned below.
                check.OnFoundUpdateInfo += (s, list) => { result.found = list; done.Set(); };
                check.OnNotFoundUpdateInfo += (s, message) => { result.error = message; done.Set(); };
                // The method returns null at once, and the outcome arrives only through one of the
                // two events.
                Assert.Null(check.GetHigherVersion());
                // Fails after 20 seconds if neither event fires.
                Assert.True(done.Wait(20000));
                Assert.Equal("http://updates.example/eyespecial/WLSDWversion.lst", requested);
                return result;
            }
            finally
            {
                // Restoring the variable and closing the listener keeps later tests from sending
                // requests through a dead proxy.
                Environment.SetEnvironmentVariable("http_proxy", oldProxy);
                proxy.Close();
            }
        }

        [Fact]
        public void UpdateCheckListsOnlyNewerVersions()
        {
            // Of 3.1.0, 3.0.0 and 2.9.9, only 3.1.0 is above the running version, and the
            // malformed fourth line is skipped rather than failing the list, so one entry with
            // Minor "1" remains.
            var newer = CheckVersionList("3,1,0,WLSDMonitor,2026/01/01,http://dl/a\r\n3,0,0,WLSDMonitor,2024/01/01,http://dl/b\r\n2,9,9,WLSDMonitor,2023/01/01,http://dl/c\r\nbad line\r\n").found;
            Assert.Equal("1", Assert.Single(newer).Minor);

            // A list whose only entry equals the running version still fires the found event with
            // an empty list, even with a leading BOM.
            Assert.Empty(CheckVersionList("\uFEFF3,0,0,WLSDMonitor,2024/01/01,http://dl/a\n").found);
            // A non-numeric version field makes the whole check report an error, unlike the short
            // "bad line" above.
            Assert.NotNull(CheckVersionList("3,x,0,WLSDMonitor,2024/01/01,http://dl/a\n").error);
            Assert.NotNull(CheckVersionList("no line break").error);
        }
}
}
