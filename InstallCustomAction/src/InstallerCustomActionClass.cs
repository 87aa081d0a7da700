/*
 * Hooks setup steps into the framework's Installer base class: install calls Save on a new
 * WLSDOption, and uninstall deletes the InstallState file next to this assembly before the base
 * uninstall runs.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using WLSDManagerLib.WLSDCard;

namespace InstallCustomAction
{
    [RunInstaller(true)]
    public class InstallerCustomActionClass : Installer
    {
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // Runs only after base.Install returns without throwing.
            new WLSDOption().Save();
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);            
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);            
        }

        public override void Uninstall(IDictionary savedState)
        {
            DeleteInstallStateFile();
            base.Uninstall(savedState);
        }

        private void DeleteInstallStateFile()
        {
            // Any exception from locating or deleting the file is swallowed, so uninstall still
            // reaches base.Uninstall.
            try
            {
                string resourceName = "InstallCustomAction.InstallState";
                var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // For example, folder C:\App gives C:\App\InstallCustomAction.InstallState.
                string filePath = dir + "\\" + resourceName;
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
