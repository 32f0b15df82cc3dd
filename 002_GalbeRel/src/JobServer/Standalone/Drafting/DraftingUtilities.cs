using System;
using System.IO;
using Microsoft.Win32;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Standalone.Drafting
{
	public static class DraftingUtilities
	{
		public static readonly string SUBSCRIPTION_KEY = "Subscription";
		
		/// <summary>
		/// Each key ends with a backslash so the version string can be appended as the last path
		/// segment.
		/// </summary>
		private static readonly string DRAFTING_GALBEREL_32BIT_KEY = @"SOFTWARE\GalbeRel\Drafting\";
		private static readonly string DRAFTING_GALBEREL_64BIT_KEY = @"SOFTWARE\WOW6432Node\GalbeRel\Drafting\";
		private static readonly string DRAFTING_VALBEZA_32BIT_KEY = @"SOFTWARE\VALBEZA\Drafting\";
		private static readonly string DRAFTING_VALBEZA_64BIT_KEY  = @"SOFTWARE\WOW6432Node\VALBEZA\Drafting\";
		private static readonly string MEDIR = @"MEDIR";
		private static readonly string WMDT_PROFILE = @"WMDT_PROFILE";

		/// <summary>
		/// Tries the plain path first and falls back to the WOW6432Node path. Returns null if
		/// neither exists. The caller owns the returned key and must Close it.
		/// </summary>
		private static RegistryKey GetDraftingGalbeRelRegistryKey(RegistryKey hive, string version, bool writable)
		{
			RegistryKey drafting = hive.OpenSubKey(DRAFTING_GALBEREL_32BIT_KEY + version, writable);
			if (drafting == null) {
				drafting = hive.OpenSubKey(DRAFTING_GALBEREL_64BIT_KEY + version, writable);
			}
			return drafting;
		}
		
		private static RegistryKey GetDraftingVALBEZARegistryKey(RegistryKey hive, string version, bool writable)
		{
			RegistryKey drafting = hive.OpenSubKey(DRAFTING_VALBEZA_32BIT_KEY + version, writable);
			if (drafting == null) {
				drafting = hive.OpenSubKey(DRAFTING_VALBEZA_64BIT_KEY + version, writable);
			}
			return drafting;
		}
		
		private static RegistryKey GetHKLMDraftingGalbeRelRegistryKey(string productVersion, bool writable)
		{
			return GetDraftingGalbeRelRegistryKey(Registry.LocalMachine, productVersion, writable);
		}
		
		private static RegistryKey GetHKLMDraftingVALBEZARegistryKey(string productVersion, bool writable)
		{
			return GetDraftingVALBEZARegistryKey(Registry.LocalMachine, productVersion, writable);
		}
		
		/// <summary>
		/// The key is closed after reading. Returns null if either the key or the entry is missing.
		/// </summary>
		private static object GetHKLMDraftingGalbeRelRegistryValue(string productVersion, string entry)
		{
			object value = null;
			RegistryKey drafting = GetHKLMDraftingGalbeRelRegistryKey(productVersion, false);
			if (drafting != null) {
				value = drafting.GetValue(entry);
				drafting.Close();
			}
			return value;
		}
		
		private static RegistryKey GetHKCUDraftingGalbeRelRegistryKey(string productVersion, bool writable)
		{
			RegistryKey drafting = null;
			// A null version gives null without touching the registry. Only this HKCU lookup maps
			// "2008"; the HKLM and VALBEZA lookups use the version as given.
			if (productVersion != null) {
				// We use the version "16.00" (internal version number of Drafting 2008)
				// instead of "2008" since there are little inconsistencies between the different
				// Drafting releases.
				string version = productVersion.Equals("2008") ? "16.00" : productVersion;
				drafting = GetDraftingGalbeRelRegistryKey(Registry.CurrentUser, version, writable);
			}
			return drafting;
		}
		
		private static RegistryKey GetHKCUDraftingVALBEZARegistryKey(string productVersion, bool writable)
		{
			return GetDraftingVALBEZARegistryKey(Registry.CurrentUser, productVersion, writable);
		}

		internal static string GetInternalVersion(string productVersion)
		{
			return GetHKLMDraftingGalbeRelRegistryValue(productVersion, "Version") as string;
		}
		
		/// <summary>
		/// Finds the Drafting installation directory by analyzing the windows registry.
		/// </summary>
		/// <param name="productVersion">The Drafting product version. Available values are "16.0" (to be removed), "10.2" or "2008"</param>
		/// <returns>The drafting installation directory, or null if it can't be found.</returns>
		public static DirectoryInfo FindPathViaRegistry(string productVersion)
		{
			// "as" turns a Path value that is not a string into null, so it is handled like a
			// missing entry.
			string installPath = GetHKLMDraftingGalbeRelRegistryValue(productVersion, "Path") as string;
			DirectoryInfo installDirectory = (installPath != null) ? new DirectoryInfo(installPath) : null;
			// A registered path that no longer exists on disk counts as not found, so the caller's
			// search fallback still runs.
			return FileUtilities.Exists(installDirectory) ? installDirectory : null;
		}
		
		/// <summary>
		/// Finds the Drafting installation directory by searching. We only check for the classic
		/// install directory and the drives C:, D:, and E:.
		/// </summary>
		/// <param name="productVersion">The Drafting product version. Available values are "16.0" (to be removed), "10.2" or "2008"</param>
		/// <returns>The drafting installation directory, or null if it can't be found.</returns>
		public static DirectoryInfo FindPathViaSearching(string productVersion)
		{
			string[] drives = new string[] { "C", "D", "E" };
			foreach (string drive in drives) {
				// For example, version "10.2" on drive D gives "D:\Program
				// Files\VALBEZA\...\Direct Drafting 10.2".
				string installPath = drive + @":\Program Files\VALBEZA\Creo Elements\Direct Drafting " + productVersion;
				DirectoryInfo installDirectory = new DirectoryInfo(installPath);
				if (installDirectory.Exists) {
					// A directory only counts if both startup.m and me10.exe are present. Drives
					// are checked in the order C, D, E, and the first match wins.
					if (FileUtilities.FileInfo(installDirectory, "startup.m").Exists) {
						if (FileUtilities.FileInfo(installDirectory, "me10.exe").Exists) {
				            Logger.Warning("Found drafting installation via searching : " + installDirectory.FullName);
							return installDirectory;
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Get the Drafting installation directory.
		/// First looks at the windows registry. Then searches. Then it checks for the expected files.
		/// </summary>
		/// <param name="productVersion">The Drafting product version. Available values are "16.0" (to be removed), "10.2" or "2008"</param>
		/// <returns>The drafting installation directory, or null if it can't be found.</returns>
		public static DirectoryInfo GetInstallationDirectory(string productVersion)
		{
	          	DirectoryInfo installDirectory = FindPathViaRegistry(productVersion);
	            if (installDirectory == null) {
		            installDirectory = FindPathViaSearching(productVersion);
	            }
	            if (installDirectory == null) {
	                return null;
	            }
	            
	            // Variables are set only when absent, and only for the current process. A
	            // differing existing value is kept and just logged as a warning.
	            CheckEnvironmentVariable(MEDIR, installDirectory.FullName);
	            CheckEnvironmentVariable(WMDT_PROFILE, "EXPERT");
	            
	            return installDirectory;
		}

		public static RegistryKey GetDraftingNewsRegistryKey(string productVersion, bool writable)
		{
			RegistryKey news = null;
			
			// The VALBEZA key is tried before the GalbeRel key; the GalbeRel key is used only
			// when the first gives no News key.
			if (news == null) {
				RegistryKey hkcuDraftingValbezaKey = GetHKCUDraftingVALBEZARegistryKey(productVersion, false);
				if (hkcuDraftingValbezaKey != null) {
					// News is always opened writable, whatever the writable argument says. The
					// parent key is closed here, and the caller must Close the returned News key.
					news = hkcuDraftingValbezaKey.OpenSubKey("News", true);
					hkcuDraftingValbezaKey.Close();
				}
			}
			if (news == null) {
				RegistryKey hkcuDraftingGalberelKey = GetHKCUDraftingGalbeRelRegistryKey(productVersion, false);
				if (hkcuDraftingGalberelKey != null) {
					news = hkcuDraftingGalberelKey.OpenSubKey("News", true);
					hkcuDraftingGalberelKey.Close();
				}
			}
			return news;
		}

		public static bool SetNewsSubscriptionValue(string productVersion, int newValue)
		{
			bool changed = false;
			try
			{
				RegistryKey news = GetDraftingNewsRegistryKey(productVersion, true);
				if (news != null)
				{
					object oldValueOb = news.GetValue(SUBSCRIPTION_KEY);
					// Only an existing Subscription value is changed. If it is absent, nothing is
					// written and false is returned.
					if (oldValueOb != null)
					{
						// The cast expects an integer value. Any other type throws, and the catch
						// below logs it and returns false.
						int oldValue = (int)oldValueOb;
						if (oldValue != newValue)
						{
							Logger.Information("Disabling the Drafting news subscription dialog by setting the registry key " + news);
							news.SetValue(SUBSCRIPTION_KEY, newValue);
							changed = true;
						}
					}
					news.Close();
				}
			}
			catch (Exception ex)
			{
			    // Any registry error, such as denied access, is logged and reported as "not
			    // changed" instead of being thrown.
			    Logger.Error(ex);
			}
			return changed;
		}
		
		/// <summary>
		/// Disable the news subscription dialog. The dialog is shown when you're window user
		/// is member of the windows administrator group and the job server is starting up a
		/// Drafting session for the first time.
		/// </summary>
		/// <param name="productVersion">The Drafting product version. Available values are "16.0" (to be removed), "10.2" or "2008"</param>
		/// <returns>True if the option has been actually changed, false otherwise.</returns>
		public static bool DisableNewsSubscriptionDialog(string productVersion)
		{
			// Writes 1 only where a Subscription value already exists and differs from it.
			return SetNewsSubscriptionValue(productVersion, 1);
		}
		
		private static void CheckEnvironmentVariable(string key, string value)
		{
			string currentValue = Environment.GetEnvironmentVariable(key);
			if (currentValue == null) {
				Logger.Information("Setting environment variable '" + key + "=" + value + "'"); 
				Environment.SetEnvironmentVariable(key, value);
			} else {
				// Case is ignored, so "expert" counts as matching "EXPERT".
				if (!Strings.EqualsIgnoreCase(currentValue, value)) {
					Logger.Warning("Inconsistent environment setting " + key + " : found '" + currentValue + "', expected '" + value + "'"); 
				}
			}
		}
	}
}
