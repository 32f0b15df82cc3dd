using System.IO;
using Microsoft.Win32;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Standalone.Modeling
{
    /// <summary>
    /// Locates an installed SolidDesigner product through HKLM and finds its command line
    /// executable. Every lookup returns null rather than throwing when a key, value or file is
    /// absent.
    /// </summary>
    public static class ModelingUtilities
    {
        private static readonly string MODELING_32BIT_KEY = @"SOFTWARE\GalbeRel\SolidDesigner\";
        private static readonly string MODELING_64BIT_KEY = @"SOFTWARE\WOW6432Node\GalbeRel\SolidDesigner\";

        /// <summary>
        /// Tries the native path first, then the WOW6432Node path, so a 32-bit install is still
        /// found from a 64-bit process. Returns null if neither subkey exists, and the caller must
        /// close a non-null key.
        /// </summary>
        private static RegistryKey GetModelingRegistryKey(RegistryKey hive, string version, bool writable)
        {
            RegistryKey registryKey = hive.OpenSubKey(MODELING_32BIT_KEY + version, writable);
            if (registryKey == null)
                registryKey = hive.OpenSubKey(MODELING_64BIT_KEY + version, writable);
            return registryKey;
        }

        private static RegistryKey GetHKLMModelingRegistryKey(string version, bool writable)
        {
            return GetModelingRegistryKey(Registry.LocalMachine, version, writable);
        }

        /// <summary>
        /// Gets the internal version number of a SD product.
        /// </summary>
        /// <param name="productVersion">The product version.</param>
        /// <returns>The internal version number fo the product.</returns>
        public static string GetInternalVersion(string productVersion)
        {
            string internalVersion = null;
            // The product version names the first-level subkey, whose CurrentVersion value holds
            // the internal version.
            RegistryKey registryKey = GetHKLMModelingRegistryKey(productVersion, false);
            if (registryKey != null)
            {
                // The "as string" cast yields null when the value is missing or is not a string,
                // so a non-string value reads as not installed.
                internalVersion = registryKey.GetValue("CurrentVersion") as string;
                registryKey.Close();
            }
            return internalVersion;
        }

        /// <summary>
        /// Opens the internal version specific registry key of a SD product that contains all SD
        /// program settings influencing the command line executable.
        /// </summary>
        /// <param name="productVersion">The product version.</param>
        /// <param name="writable">Whether to open the key for writing or not.</param>
        /// <returns>The version specific registry key or null if it doesn't exist.</returns>
        public static RegistryKey OpenInternalRegistryKey(string productVersion, bool writable)
        {
            // Two-step lookup: product version, then internal version, then a second subkey under
            // the same root that holds the program settings.
            string internalVersion = GetInternalVersion(productVersion);
            if (internalVersion == null)
                return null;

            // The caller owns the returned key and must close it.
            RegistryKey hkxuKey = GetHKLMModelingRegistryKey(internalVersion, writable);
            return hkxuKey;
        }

        /// <summary>
        /// Gets the installation directory of a given SD product.
        /// </summary>
        /// <param name="productVersion">The product version.</param>
        /// <returns>The installation directory of the product or null if not installed.</returns>
        public static DirectoryInfo GetInstallationDirectory(string productVersion)
        {
            string installationDirectory = null;
            RegistryKey registryKey = OpenInternalRegistryKey(productVersion, false);
            if (registryKey != null)
            {
                installationDirectory = registryKey.GetValue("PathName") as string;
                registryKey.Close();
            }
            // A missing PathName value means not installed. This check also keeps a null path out
            // of the DirectoryInfo constructor.
            if (installationDirectory == null)
                return null;

            return new DirectoryInfo(installationDirectory);
        }

        /// <summary>
        /// Gets the command line executable from a SD installation directory.
        /// </summary>
        /// <param name="installationDirectory">The SD installation directory.</param>
        /// <returns>The SolidDesigner.exe executable or null if not found.</returns>
        public static FileInfo GetExecutable(DirectoryInfo installationDirectory)
        {
            // Probes the subdirectories in a fixed order, binNT, binx64, IntNT, and the first hit
            // wins. Reordering changes which executable is picked when several exist.
            FileInfo executable = GetExecutable(installationDirectory, "binNT");
            if (executable == null)
                executable = GetExecutable(installationDirectory, "binx64");
            if (executable == null)
                executable = GetExecutable(installationDirectory, "IntNT");
            return executable;
        }

        private static FileInfo GetExecutable(DirectoryInfo installationDirectory, string subdirectory)
        {
            DirectoryInfo binDirectory = FileUtilities.DirectoryInfo(installationDirectory, subdirectory);
            FileInfo executable = FileUtilities.FileInfo(binDirectory, "SolidDesigner.exe");
            // Returns null rather than a FileInfo for a file that does not exist, so callers can
            // test for null alone.
            if (!executable.Exists)
                return null;
            return executable;
        }
    }
}
