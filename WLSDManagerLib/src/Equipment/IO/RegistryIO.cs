/*
 * Reads and writes string values under a per-application path in HKEY_CURRENT_USER, and maintains
 * the current user's Windows Run (startup) entries and a vendor subkey tree. SetValue and GetValue
 * join BaseKey, CompanyNameKey, AppNameKey and the caller's subKey into one full key path, and
 * turn any failure into a boolean or a default. The Run helpers open the Run key writable, delete
 * value names that match by substring, and close the key. Registration deletes matching names
 * before writing, so one entry remains.
 */
using Microsoft.Win32;

namespace WLSDManagerLib.Equipment.IO
{

    public static class RegistryIO
    {
        /// <summary>
        /// Returns false instead of throwing when the write fails, for example when access is
        /// denied. Registry.SetValue itself creates any missing keys along the path.
        /// </summary>
        public static bool SetValue(string subKey, string valueName, string value)
        {
            try
            {
                // With the default fields and subKey "Settings" the full path is
                // HKEY_CURRENT_USER\Software\Company\App\Settings; subKey is appended exactly as
                // given.
                Registry.SetValue(BaseKey + CompanyNameKey + AppNameKey + subKey, valueName, value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// When the key path does not exist, Registry.GetValue returns null, ToString throws, and
        /// the catch returns defValue. When only the value is missing, GetValue returns defValue
        /// directly. A non-string value comes back as its ToString text.
        /// </summary>
        public static string GetValue(string subKey, string valueName, string defValue)
        {
            try
            {
                return Registry.GetValue(BaseKey + CompanyNameKey + AppNameKey + subKey, valueName, defValue).ToString();
            }
            catch
            {
                return defValue;
            }
        }

        /// <summary>
        /// Every existing Run value whose name contains appProductName is deleted first. Variants
        /// of the name, such as one with a suffix, are therefore replaced by the single entry named
        /// exactly appProductName.
        /// </summary>
        public static void RegistCurrentVersionRun(string appProductName, string applicationExecPath)
        {
            RegistryKey CurrentVersionRunKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            string[] theRunValues = CurrentVersionRunKey.GetValueNames();
            foreach (string runValue in theRunValues)
            {
                if (runValue.Contains(appProductName) == true)
                {
                    CurrentVersionRunKey.DeleteValue(runValue, false);
                }
            }
            CurrentVersionRunKey.SetValue(appProductName, applicationExecPath);
            CurrentVersionRunKey.Close();
        }

        public static void UnregistCurrentVersionRun(string appProductName)
        {
            RegistryKey CurrentVersionRunKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            string[] theRunValues = CurrentVersionRunKey.GetValueNames();
            foreach (string runValue in theRunValues)
            {
                if (runValue.Contains(appProductName) == true)
                {
                    CurrentVersionRunKey.DeleteValue(runValue, false);
                }
            }
            CurrentVersionRunKey.Close();
        }

        /// <summary>
        /// Deletes Run values whose names contain the fixed uppercase marker, except the one named
        /// exactly appProductName. The marker match is case-sensitive, and the exclusion needs an
        /// exact name.
        /// </summary>
        public static void UnregistAnotherAppRun(string appProductName)
        {
            RegistryKey CurrentVersionRunKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            string[] theRunValues = CurrentVersionRunKey.GetValueNames();
            foreach (string runValue in theRunValues)
            {
                if (runValue.Contains("GARRELIX") == true && runValue != appProductName)
                {
                    CurrentVersionRunKey.DeleteValue(runValue, false);
                }
            }
            CurrentVersionRunKey.Close();
        }

        /// <summary>
        /// Returns true when the vendor key is absent, or when at least one subkey containing the
        /// fixed text was deleted with its whole tree. Returns false when the key exists but
        /// nothing matched.
        /// </summary>
        public static bool UnregistAnotherAppSubKeyRun()
        {
            bool result = false;

            RegistryKey GarrelixSubKey = Registry.CurrentUser.OpenSubKey("Software\\Garrelix", true);
            if (GarrelixSubKey == null)
            {
                return true;
            }
            string[] theGarrelixSubKeys = GarrelixSubKey.GetSubKeyNames();
            foreach (string subKey in theGarrelixSubKeys)
            {
                if (subKey.Contains("SureFile for") == true)
                {
                    GarrelixSubKey.DeleteSubKeyTree(subKey);
                    result = true;
                }
            }
            GarrelixSubKey.Close();
            return result;
        }

        /// <summary>
        /// Returns false only when the stored UpdateUrl equals updateUrl or an exception occurs. A
        /// missing App key or a different stored value gives true.
        /// </summary>
        public static bool RegistOrganize(string updateUrl)
        {
            bool result = true;

            try
            {
                RegistryKey theOrganizeKey = Registry.CurrentUser.OpenSubKey("Software\\Garrelix\\SureFile\\App", true);
                if (theOrganizeKey == null)
                {
                    return result;
                }
                // アップデートアドレスが同じかどうかチェック
                if (updateUrl == (string)theOrganizeKey.GetValue("UpdateUrl"))
                {
                    result = false;
                }
                theOrganizeKey.Close();
                return result;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// SetValue and GetValue concatenate these in this order, and each ends in a backslash so
        /// the parts join into one path. Because they are public and writable, changing them
        /// redirects all later reads and writes.
        /// </summary>
        public static string BaseKey = @"HKEY_CURRENT_USER\Software\";
        public static string CompanyNameKey = @"Company\";
        public static string AppNameKey = @"App\";
    }

}
