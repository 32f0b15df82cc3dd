/*
 * Locates an installed modeling application through the local machine registry. A product version
 * is first mapped to an internal version through the CurrentVersion value of its key. The key for
 * that internal version then gives the install path in PathName, and GetExecutable probes known
 * subdirectories of that path for the executable. Each lookup returns null when a key, value or
 * file is missing.
 */
using System.IO;
using Microsoft.Win32;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Standalone.Modeling
{
    public static class ModelingUtilities
    {
        private static readonly string MODELING_32BIT_KEY = @"SOFTWARE\GalbeRel\SolidDesigner\";
        /// <summary>
        /// This second path lies under WOW6432Node, where 64-bit Windows keeps the 32-bit registry
        /// view.
        /// </summary>
        private static readonly string MODELING_64BIT_KEY = @"SOFTWARE\WOW6432Node\GalbeRel\SolidDesigner\";

        private static RegistryKey GetModelingRegistryKey(RegistryKey hive, string version, bool writable)
        {
            RegistryKey registryKey = hive.OpenSubKey(MODELING_32BIT_KEY + version, writable);
            
            // The plain path is tried first and the WOW6432Node path second; null comes back only
            // when neither exists.
            if (registryKey == null)
            {
                registryKey = hive.OpenSubKey(MODELING_64BIT_KEY + version, writable);
            }

            return registryKey;
        }

        private static RegistryKey GetHKLMModelingRegistryKey(string version, bool writable)
        {
            return GetModelingRegistryKey(Registry.LocalMachine, version, writable);
        }

        public static string GetInternalVersion(string productVersion)
        {
            string internalVersion = null;

            RegistryKey registryKey = GetHKLMModelingRegistryKey(productVersion, false);
            if (registryKey != null)
            {
                // "as string" gives null when the value is missing or is not a string.
                internalVersion = registryKey.GetValue("CurrentVersion") as string;
                registryKey.Close();
            }

            return internalVersion;
        }

        /// <summary>
        /// Example: product version "A" opens key "A", which reads CurrentVersion "B", and the
        /// opened key "B" is returned. The caller owns the returned key and has to close it.
        /// </summary>
        public static RegistryKey OpenInternalRegistryKey(string productVersion, bool writable)
        {
            string internalVersion = GetInternalVersion(productVersion);

            if (internalVersion == null)
            {
                return null;
            }

            return GetHKLMModelingRegistryKey(internalVersion, writable);
        }

        public static DirectoryInfo GetInstallationDirectory(string productVersion)
        {
            string pathName = null;

            RegistryKey registryKey = OpenInternalRegistryKey(productVersion, false);
            if (registryKey != null)
            {
                pathName = registryKey.GetValue("PathName") as string;
                // Closed here because only the path is needed.
                registryKey.Close();
            }

            if (pathName == null)
            {
                return null;
            }

            return new DirectoryInfo(pathName);
        }

        /// <summary>
        /// Probes binNT, then binx64, then IntNT; the first subdirectory that contains the
        /// executable wins, and null comes back if none does.
        /// </summary>
        public static FileInfo GetExecutable(DirectoryInfo installationDirectory)
        {
            FileInfo executable = GetExecutable(installationDirectory, "binNT");
            
            if (executable == null)
            {
                executable = GetExecutable(installationDirectory, "binx64");
            }

            if (executable == null)
            {
                executable = GetExecutable(installationDirectory, "IntNT");
            }

            return executable;
        }


        private static FileInfo GetExecutable(DirectoryInfo installationDirectory, string subdirectory)
        {
            DirectoryInfo dir = FileUtilities.DirectoryInfo(installationDirectory, subdirectory);
            FileInfo executable = FileUtilities.FileInfo(dir, "SolidDesigner.exe");
            if (!executable.Exists)
            {
                return null;
            }
            return executable;
        }
    }
}
