/*
 * Finds a local Drafting installation and adjusts its settings through the Windows registry and
 * environment. GetInstallationDirectory reads the Path value under HKLM and, failing that, probes
 * a fixed folder on drives C, D and E; once a folder is found it sets MEDIR and WMDT_PROFILE when
 * they are unset. Each key lookup tries the plain SOFTWARE path first and then the WOW6432Node
 * path. The News helpers open a per-user News subkey and set its Subscription value.
 */
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using Microsoft.Win32;
using System;
using System.IO;

namespace GalbeRel.JobServer.Standalone.Drafting
{

    public static class DraftingUtilities
    {
        private readonly static String DRAFTING_GALBEREL_32BIT_KEY = @"SOFTWARE\GalbeRel\Drafting\";
        private readonly static String DRAFTING_GALBEREL_64BIT_KEY = @"SOFTWARE\WOW6432Node\GalbeRel\Drafting\";
        private readonly static String DRAFTING_VALBEZA_32BIT_KEY = @"SOFTWARE\VALBEZA\Drafting\";
        private readonly static String DRAFTING_VALBEZA_64BIT_KEY = @"SOFTWARE\WOW6432Node\VALBEZA\Drafting\";

        /// <summary>
        /// The version is appended to the base path as the last subkey. Returns null when neither
        /// path has the key; the caller must close a non-null key.
        /// </summary>
        private static RegistryKey GetDraftingGalbeRelRegistryKey(RegistryKey hive, String version, bool writable)
        {
            RegistryKey subKey = hive.OpenSubKey(DRAFTING_GALBEREL_32BIT_KEY + version, writable);
            if (subKey == null)
            {
                subKey = hive.OpenSubKey(DRAFTING_GALBEREL_64BIT_KEY + version, writable);
            }
            return subKey;
        }
        private static RegistryKey GetDraftingVALBEZARegistryKey(RegistryKey hive, String version, bool writable)
        {
            RegistryKey subKey = hive.OpenSubKey(DRAFTING_VALBEZA_32BIT_KEY + version, writable);
            if (subKey == null)
            {
                subKey = hive.OpenSubKey(DRAFTING_VALBEZA_64BIT_KEY + version, writable);
            }
            return subKey;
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
        /// Opens the HKLM key read-only, reads one value and closes the key; a missing key or value
        /// gives null.
        /// </summary>
        private static object GetHKLMDraftingGalbeRelRegistryValue(string productVersion, string entry)
        {
            object value = null;

            RegistryKey key = GetHKLMDraftingGalbeRelRegistryKey(productVersion, false);
            if (key != null)
            {
                value = key.GetValue(entry);
                key.Close();
            }
            return value;
        }
        private static Microsoft.Win32.RegistryKey GetHKCUDraftingGalbeRelRegistryKey(string productVersion, bool writable)
        {
            RegistryKey subKey = null;
            // A null productVersion returns null without touching the registry.
            if (productVersion != null)
            {
                //workarround for key beeing 16.00 on 2008
                String productVersion2 = (productVersion.Equals("2008")) ? "16.00" : productVersion;
                subKey = GetDraftingGalbeRelRegistryKey(Registry.CurrentUser, productVersion2, writable);
            }
            return subKey;
        }

        private static RegistryKey GetHKCUDraftingVALBEZARegistryKey(string productVersion, bool writable)
        {
            return GetDraftingVALBEZARegistryKey(Registry.CurrentUser, productVersion, writable);
        }

        internal static string GetInternalVersion(string productVersion)
        {
            // The as cast turns a missing or non-string Version value into null.
            return GetHKLMDraftingGalbeRelRegistryValue(productVersion, "Version") as String;
        }

        public static DirectoryInfo FindPathViaRegistry(string productVersion)
        {
            // Null when the Path value is missing, not a string, or names a folder that does not
            // exist.
            string s = GetHKLMDraftingGalbeRelRegistryValue(productVersion, "Path") as String;
            DirectoryInfo dir = s != null ? new DirectoryInfo(s) : null;
            if (!FileUtilities.Exists(dir))
            {
                return null;
            }

            return dir;
        }

        public static DirectoryInfo FindPathViaSearching(string productVersion)
        {
            //"C:\\Program Files\\VALBEZA\\Creo Elements\\Direct Drafting 17.2";
            string[] drives = new string[] { "C", "D", "E" };
            foreach (string drive in drives)
            {
                // A folder counts only if both startup.m and me10.exe are in it; the first drive
                // that matches wins, in the order C, D, E.
                String path = drive + ":\\Program Files\\VALBEZA\\Creo Elements\\Direct Drafting " + productVersion;
                DirectoryInfo dir = new DirectoryInfo(path);
                if (dir.Exists
                    && FileUtilities.FileInfo(dir, "startup.m").Exists
                    && FileUtilities.FileInfo(dir, "me10.exe").Exists)
                {
                    Logger.Warning("Found drafting installation via searching : " + dir.FullName);
                    return dir;
                }
            }
            return null;
        }

        public static DirectoryInfo GetInstallationDirectory(string productVersion)
        {
            DirectoryInfo path = FindPathViaRegistry(productVersion);

            if (path == null)
            {
                path = FindPathViaSearching(productVersion);
            }

            if (path == null)
            {
                return null;
            }

            // Runs only after a folder is found; existing values are kept, and one that differs
            // other than by case only logs a warning.
            CheckEnvironmentVariable(MEDIR, path.FullName);
            CheckEnvironmentVariable(WMDT_PROFILE, "EXPERT");

            return path;
        }
        /// <summary>
        /// Tries two per-user keys in order and returns the first News subkey found, opened for
        /// writing, or null; the caller must close it.
        /// </summary>
        public static RegistryKey GetDraftingNewsRegistryKey(string productVersion, bool writable)
        {
            RegistryKey newsSubKey = null;

            // single user installation
            if (newsSubKey == null)
            {
                // The parent key is opened read-only and closed once its News subkey has been
                // opened.
                RegistryKey subKey = GetHKCUDraftingVALBEZARegistryKey(productVersion, false);
                if (subKey != null)
                {
                    newsSubKey = subKey.OpenSubKey("News", true);

                    subKey.Close();
                }
            }

            // multi user installation
            if (newsSubKey == null)
            {
                RegistryKey subKey = GetHKCUDraftingGalbeRelRegistryKey(productVersion, false);
                if (subKey != null)
                {
                    newsSubKey = subKey.OpenSubKey("News", true);

                    subKey.Close();
                }
            }

            return newsSubKey;
        }

        
        /// <summary>
        /// Name of the registry value read and written under the News key.
        /// </summary>
        public static readonly String SUBSCRIPTION_KEY = "Subscription";

        /// <summary>
        /// Returns true only when an existing Subscription value differed and was overwritten.
        /// Example: stored 0 with newValue 1 writes 1 and returns true; stored 1, a missing value
        /// or a missing key returns false. Any exception, such as a non-integer value failing the
        /// cast or access being denied, is logged and gives false.
        /// </summary>
        public static Boolean SetNewsSubscriptionValue(string productVersion, int newValue)
        {
            Boolean success = false;

            try
            {
                RegistryKey subKey = DraftingUtilities.GetDraftingNewsRegistryKey(productVersion, true);
                if (subKey != null)
                {
                    Object value = subKey.GetValue(SUBSCRIPTION_KEY);
                    if (value != null)
                    {
                        if (((int)value) != newValue)
                        {
                            Logger.Information("Disabling the Drafting news subscription dialog by setting the registry key " + subKey);
                            subKey.SetValue(SUBSCRIPTION_KEY, newValue);

                            success = true;
                        }
                    }

                    subKey.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return success;
        }

        /// <summary>
        /// Writes 1 to Subscription; the result is false if it was already 1.
        /// </summary>
        public static Boolean DisableNewsSubscriptionDialog(string productVersion)
        {
            return SetNewsSubscriptionValue(productVersion, 1);
        }

        /// <summary>
        /// An unset variable is set for this process only; a set one is never overwritten.
        /// </summary>
        private static void CheckEnvironmentVariable(String key, String value)
        {
            String env = System.Environment.GetEnvironmentVariable(key);
            if (env == null)
            {
                Logger.Information("Setting environment variable '" + key + "=" + value + "'");
                System.Environment.SetEnvironmentVariable(key, value);
            }
            else if (!Strings.EqualsIgnoreCase(env, value))
            {
                Logger.Warning("Inconsistent environment setting " + key + " : found '" + env + "', expected '" + value + "'");
            }
        }

        /// <summary>
        /// Names of the environment variables set by GetInstallationDirectory.
        /// </summary>
        private static readonly String MEDIR = "MEDIR";
        private static readonly String WMDT_PROFILE = "WMDT_PROFILE";
    }
}
