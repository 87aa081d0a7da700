using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using WLSDManagerLib.WLSDCard;
using Xunit;

namespace WLSD.Tests
{
    public class InstallCustomActionTests
    {
        [Fact]
        public void InstallSavesDefaultOptionAndUninstallRemovesStateFile()
        {
            string root = Path.Combine(Path.GetTempPath(), "wlsd-install-" + Path.GetRandomFileName());
            string app = Path.Combine(root, "app");
            string data = Path.Combine(root, "data");
            Directory.CreateDirectory(app);
            foreach (string dll in new[] { "InstallCustomAction.dll", "WLSDManagerLib.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll), Path.Combine(app, dll));

            // Install through Mono's installutil in its own process, with LocalApplicationData redirected.
            // (installutil reads an argument starting with '/' as an option, so the DLL is given relative.)
            var psi = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe InstallCustomAction.dll")
            {
                WorkingDirectory = app,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            psi.EnvironmentVariables["XDG_DATA_HOME"] = data;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
            string optionFile = Path.Combine(data, "WLSD", "WLSDOption.xml");
            using (var stream = File.OpenRead(optionFile))
            {
                var option = (WLSDOption)new XmlSerializer(typeof(WLSDOption)).Deserialize(stream);
                Assert.False(option.OptionD || option.OptionP || option.OptionS || option.OptionH);
            }

            // Mono's installutil runs Install for /u and writes no state file, so the host's uninstall
            // step is played here: the [RunInstaller(true)] class from the copied DLL gets Uninstall.
            string stateFile = Path.Combine(app, "InstallCustomAction.InstallState");
            File.WriteAllText(stateFile, "");
            Type type = Assembly.LoadFrom(Path.Combine(app, "InstallCustomAction.dll")).GetTypes()
                .Single(t => t.GetCustomAttribute<RunInstallerAttribute>()?.RunInstaller == true);
            type.GetMethod("Uninstall").Invoke(Activator.CreateInstance(type), new object[] { new Hashtable() });

            Assert.False(File.Exists(stateFile));
        }
    }
}
