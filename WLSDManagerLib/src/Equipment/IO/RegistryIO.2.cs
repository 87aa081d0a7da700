/*
 * Reads and writes values under the current user's registry hive and manages the per-user Run key
 * that starts programs at logon. SetValue and GetValue build their key path from three public
 * static prefixes plus a subkey, and turn any failure into false or the default value. The Run-key
 * methods open the key for writing, delete matching values, optionally add one, and close it. The
 * remaining methods delete matching subkeys or compare a stored update URL.
 */
using System;
using Microsoft.Win32;

namespace WLSDManagerLib.Equipment.IO
{
	public static class RegistryIO
	{
		/// <summary>
		/// The three prefixes are joined as-is, so each must end with a backslash; because they are
		/// public and mutable, reassigning one redirects every later SetValue and GetValue call.
		/// </summary>
		public static string BaseKey = @"HKEY_CURRENT_USER\Software\";
		public static string CompanyNameKey = @"Company\";
		public static string AppNameKey = @"App\";
		public static bool SetValue(string subKey, string valueName, string value)
		{
			try
			{
				// Registry.SetValue creates any missing keys along the path and stores the value
				// as a string; any exception, such as denied access, becomes a false return.
				Microsoft.Win32.Registry.SetValue(BaseKey + CompanyNameKey + AppNameKey + subKey, valueName, value);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static string GetValue(string subKey, string valueName, string defValue)
		{
			try
			{
				// Registry.GetValue returns null when the key itself is missing, so ToString
				// throws and the catch hands back defValue; a missing value in an existing key
				// returns defValue directly.
				return Microsoft.Win32.Registry.GetValue(BaseKey + CompanyNameKey + AppNameKey + subKey, valueName, defValue).ToString();
			}
			catch (Exception)
			{
				return defValue;
			}
		}

		public static void RegistCurrentVersionRun(string appProductName, string applicationExecPath)
		{
			RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
			// Every Run value whose name contains appProductName as a substring is removed first,
			// so only the newly written entry remains under that name.
			foreach (var valueName in rk.GetValueNames())
			{
				if (valueName.Contains(appProductName))
					rk.DeleteValue(valueName, false);
			}

			//レジストリに登録する
			rk.SetValue(appProductName, applicationExecPath);
			rk.Close();
		}

		public static void UnregistCurrentVersionRun(string appProductName)
		{
			RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
			foreach (var valueName in rk.GetValueNames())
			{
				if (valueName.Contains(appProductName))
					rk.DeleteValue(valueName, false);
			}
			rk.Close();
		}

		public static void UnregistAnotherAppRun(string appProductName)
		{
			RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
			foreach (var valueName in rk.GetValueNames())
			{
				// Entries containing "GARRELIX" are matched case-sensitively and only the exact
				// appProductName name survives.
				if (valueName.Contains("GARRELIX") && valueName != appProductName)
					rk.DeleteValue(valueName, false);
			}
			rk.Close();
		}

		public static bool UnregistAnotherAppSubKeyRun()
		{
			bool isDeleted = false;

			RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Garrelix", true);
			if (rk == null)
				return true;

			// Matching subkeys are deleted with their whole trees; the result is true if at least
			// one was deleted, or if the parent key does not exist.
			foreach (var valueName in rk.GetSubKeyNames())
			{
				if (valueName.Contains("SureFile for"))
				{
					rk.DeleteSubKeyTree(valueName);
					isDeleted = true;
				}
			}
			rk.Close();

			return isDeleted;
		}

		public static bool RegistOrganize(string updateUrl)
		{
			// Returns true when the key is missing or its stored UpdateUrl differs from updateUrl,
			// including when no URL is stored; returns false when they match or when any exception
			// occurs.
			bool isForce = true;

			try
			{
				RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Garrelix\SureFile\App", true);
				if (rk == null)
					return isForce;

				if (updateUrl == (string)rk.GetValue("UpdateUrl"))
					isForce = false;
				rk.Close();
				return isForce;
			}
			catch
			{
				return false;
			}
		}
	}
}
