/*
 * Runs the built WLSDReceiver.exe under mono as a separate process and checks what it saves and
 * logs. Start quotes each argument and gives the process its own XDG_DATA_HOME, so its General log
 * lands where GeneralLog reads it. One test serves a two-image card folder and polls the dated
 * destination folder. The other starts the receiver with no spec and with a missing spec, and
 * expects it to exit on its own.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CardStub;
using Xunit;

namespace WLSD.Tests
{
    /// <summary>
    /// WLSDReceiver.exe run as the monitor starts it, with its own document folder
    /// (LocalApplicationData is $XDG_DATA_HOME under Mono).
    /// </summary>
    [Collection("Card")]
    public class ReceiverProgramTests
    {
        private static Process Start(string data, params string[] args)
        {
            // The executable is expected next to the test assembly.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WLSDReceiver.exe");
            // Each argument is wrapped in double quotes so a path with spaces stays one argument.
            var info = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args.Select(a => "\"" + a + "\""))))
            {
                // Must be false for EnvironmentVariables to be applied to the child process.
                UseShellExecute = false,
            };
            info.EnvironmentVariables["XDG_DATA_HOME"] = data;
            // Makes Mono match paths regardless of case and backslash separators.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        private static string GeneralLog(string data)
        {
            // Joins every General*.log in data/WLSD; GetFiles throws if the receiver never created
            // that folder.
            return string.Concat(Directory.GetFiles(Path.Combine(data, "WLSD"), "General*.log").Select(File.ReadAllText));
        }

        [Fact]
        public void ReceiverProcessSavesTheCardImages()
        {
            // The same MAC and app info go into both the spec and the served card folder.
            const string mac = "1A2B3C4D5E6F", appInfo = "fedcba9876543210";
            string data = Path.Combine(TestDoc.Folder, "data-" + Path.GetRandomFileName());
            string dest = Path.Combine(TestDoc.Folder, "dest-" + Path.GetRandomFileName());
            string specPath = Path.Combine(TestDoc.Folder, "spec-" + Path.GetRandomFileName() + ".xml");
            Assert.True(TestCard.MakeSpec(mac, appInfo, dest).Save(specPath));
            // Images are expected under destination, then MAC, then the current day as yyyyMMdd.
            string day = Path.Combine(dest, mac, DateTime.Now.ToString("yyyyMMdd"));
            using (var server = new CardServer(TestCard.MakeFolder(mac, appInfo, 2)))
            {
                server.Start();
                using (var receiver = Start(data, specPath))
                {
                    // Polls every 200 ms for up to 60 seconds until exactly two files appear, then
                    // kills the receiver, which does not stop by itself.
                    DateTime limit = DateTime.Now.AddSeconds(60);
                    while (!(Directory.Exists(day) && Directory.GetFiles(day).Length == 2) && DateTime.Now < limit)
                    {
                        Thread.Sleep(200);
                    }
                    receiver.Kill();
                }
            }
            // Checked again after the loop because the loop also ends on timeout.
            Assert.Equal(2, Directory.GetFiles(day).Length);
            Assert.Contains("WLSDReceiverが開始されました", GeneralLog(data));
        }

        [Fact]
        public void ReceiverRefusesAStartWithoutAReadableSpec()
        {
            string data = Path.Combine(TestDoc.Folder, "data-" + Path.GetRandomFileName());
            // Two starts share one data folder: one with no arguments and one naming a spec file
            // that was never created.
            foreach (var args in new[] { new string[0], new[] { Path.Combine(data, "missing.xml") } })
            {
                using (var receiver = Start(data, args))
                {
                    // Each refused start must end by itself within 60 seconds.
                    Assert.True(receiver.WaitForExit(60000));
                }
            }
            // One log is read for both runs, so each of the two messages below comes from a
            // different refused start.
            string log = GeneralLog(data);
            Assert.Contains("起動引数による設定ファイルの指定がないため受信処理が実行できません。", log);
            Assert.Contains("起動引数により指定された設定ファイルが存在しません", log);
        }
    }
}
