/*
 * Runs CardReceiver and the card API commands against a CardServer that serves a folder built by
 * TestCard.MakeFolder. Each receive test writes its own spec file into TestDoc.Folder, starts
 * Receive on a worker thread through RunUntil, and waits for an observable condition. It then
 * checks the saved files and the receiver's state. The last test parses a file-list reply
 * directly, with no server.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using CardStub;
using WLSDManagerLib.WLSDCard;
using WLSDManagerLib.WLSDCard.API;
using WLSDManagerLib.WLSDCard.API.Command;
using Xunit;

namespace WLSD.Tests
{
    /// <summary>
    /// xUnit runs classes in the same named collection one after another, never in parallel.
    /// </summary>
    [Collection("Card")]
    public class CardReceiverTests
    {
        /// <summary>
        /// Matches the MAC given to TestCard.MakeFolder in most tests, so the receiver's MAC check
        /// passes; the mismatch test uses a different one.
        /// </summary>
        private const string Mac = "0A1B2C3D4E5F";
        private const string AppInfo = "1234567890abcdef";

        /// <summary>Runs the receiver until the condition holds (or 60 s pass), then quits it.</summary>
        private static void RunUntil(CardReceiver receiver, Func<bool> done)
        {
            // Receive runs on a worker thread while this thread polls the condition, then calls
            // Quit and Join.
            var thread = new Thread(() => receiver.Receive(receiver.CardSpec.WLSDMonitorSetting.WaitTimeUntilDisconnect));
            thread.Start();
            // A condition still false after 60 s does not fail here; the caller's asserts catch
            // it.
            DateTime limit = DateTime.Now.AddSeconds(60);
            while (!done() && DateTime.Now < limit)
            {
                Thread.Sleep(200);
            }
            receiver.Quit();
            // Fails the test if Receive has not returned within 30 s of Quit.
            Assert.True(thread.Join(30000));
        }

        private static CardReceiver MakeReceiver(string mac, string destination)
        {
            // The random name gives each receiver its own spec file inside the shared test folder.
            string specPath = Path.Combine(TestDoc.Folder, "spec-" + Path.GetRandomFileName() + ".xml");
            Assert.True(TestCard.MakeSpec(mac, AppInfo, destination).Save(specPath));
            // The spec is loaded back from disk, so the receiver uses what Save wrote rather than
            // the object in memory.
            return new CardReceiver(WLSDCardSpec.Load(specPath), new WLSDCardSettings());
        }

        [Fact]
        public void ReceiveCycleSavesEachImageOnceByDate()
        {
            string card = TestCard.MakeFolder(Mac, AppInfo, 2);
            // Only the card's DCIM folder becomes the date, not a DCIM in the chosen destination.
            string dest = Path.Combine(TestDoc.Folder, "DCIM-" + Path.GetRandomFileName());
            // Images are expected under destination, MAC, then today's date, e.g.
            // dest\0A1B2C3D4E5F\20240101 on that day.
            string day = Path.Combine(dest, Mac, DateTime.Now.ToString("yyyyMMdd"));
            using (var server = new CardServer(card))
            {
                server.Start();
                var receiver = MakeReceiver(Mac, dest);
                int inquiries = 0;
                receiver.OnInquiryComplete += r => inquiries++;

                // Waiting for a second inquiry with nothing left to download shows that a later
                // pass did not fetch the saved images again.
                RunUntil(receiver, () => inquiries >= 2 && receiver.DownloadTargets == 0);

                Assert.True(inquiries >= 2);
                Assert.Equal(0, receiver.DownloadTargets);
                Assert.Equal(new[] { "IMG0001.JPG", "IMG0002.JPG" },
                             Directory.GetFiles(day).Select(Path.GetFileName).OrderBy(n => n).ToArray());
                // The saved copy must match the card's file byte for byte.
                Assert.Equal(File.ReadAllBytes(Path.Combine(card, "DCIM", "IMG0001.JPG")), File.ReadAllBytes(Path.Combine(day, "IMG0001.JPG")));
                // The card's status replies begin with the operation number.
                Assert.Equal("0", receiver.CameraStatus.ActionFlg);
                Assert.Equal("ward-ap", receiver.APConnectionStatus.SSID);
            }
        }

        [Fact]
        public void ImageThatCannotBeSavedStillEndsTheCycle()
        {
            string card = TestCard.MakeFolder(Mac, AppInfo, 1);
            string dest = Path.Combine(TestDoc.Folder, "dest-" + Path.GetRandomFileName());
            // A file sits where the destination folder would be created, so the image cannot be
            // saved.
            File.WriteAllText(dest, "a file where the folder should be");
            using (var server = new CardServer(card))
            {
                server.Start();
                var receiver = MakeReceiver(Mac, dest);
                bool disconnected = false, endedBeforeQuit = false;
                receiver.OnDisconnectLANResult += (r, result) => disconnected = true;
                string tempPath = null;
                receiver.OnFileRequested += (r, path) => tempPath = path;

                // Quit disconnects too, so whether the cycle ended by itself is read before it.
                RunUntil(receiver, () => endedBeforeQuit = disconnected);

                Assert.True(endedBeforeQuit);
                // The image stays counted as a download target because it was never saved.
                Assert.Equal(1, receiver.DownloadTargets);
                // The temporary file named in OnFileRequested must not be left behind.
                Assert.False(File.Exists(tempPath));
            }
        }

        [Fact]
        public void MacThatDoesNotMatchStopsTheReceive()
        {
            // This card folder carries a different MAC from the spec's, so the pre-check rejects
            // it.
            string card = TestCard.MakeFolder("FFEEDDCCBBAA", AppInfo, 1);
            string dest = Path.Combine(TestDoc.Folder, "dest-" + Path.GetRandomFileName());
            using (var server = new CardServer(card))
            {
                server.Start();
                var receiver = MakeReceiver(Mac, dest);
                string message = null;
                receiver.OnConnectionStatChanged += (r, m) => message = m;

                RunUntil(receiver, () => message != null);

                Assert.Equal(CardReceiver.EnumReceivingStat.PreCheckNG, receiver.ReceivingStat);
                Assert.Contains("Macアドレスが一致しません", message);
                // The destination is never created, so nothing was downloaded.
                Assert.False(Directory.Exists(dest));
            }
        }

        [Fact]
        public void HttpErrorRaisesRequestFailedWithStatus()
        {
            string card = TestCard.MakeFolder(Mac, string.Empty, 0);
            using (var server = new CardServer(card))
            {
                server.Start();
                var connection = new WLSDConnection();
                connection.Init("127.0.0.1", 5000, 1);
                var dispatcher = new APIDispatcher<ApiCommand117>(connection, null, new WLSDCardSpec());

                var e = Assert.Throws<ExceptionWLSDApiRequestFailed>(() => dispatcher.Request());
                // The server's 400 reply has to surface as the exception's StatusCode.
                Assert.Equal(HttpStatusCode.BadRequest, e.StatusCode);
            }
        }

        [Fact]
        public void FileListRowsParseDirectoriesAndFatDates()
        {
            var list = new ApiCommand100();
            // The attribute 16 in the first row is the FAT directory bit. In the second row, the
            // extra comma stays in the file name "A,B.JPG".
            Assert.True(list.SetResponse("WLANSD_FILELIST\r\nDCIM,100CANON,0,16,20581,32968\r\nDCIM,A,B.JPG,2048,32,20581,32968\r\n"));

            Assert.True(list.Files[0].Attributes.IsDirectory);
            Assert.Equal("DCIM/100CANON", list.Files[0].FullPath);
            Assert.Equal("A,B.JPG", list.Files[1].FileNm);
            // FAT date 20581 gives year 40+1980=2020, month 3, day 5. Time 32968 gives hour 16,
            // minute 6, seconds 8×2=16.
            Assert.Equal(new DateTime(2020, 3, 5, 16, 6, 16), list.Files[1].CreateDttm);
            // A reply without the WLANSD_FILELIST header is rejected.
            Assert.False(new ApiCommand100().SetResponse("<html>not a list</html>"));
        }
    }
}
