using System;
using System.IO;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Standalone
{
    /// <summary>
    /// Static helpers shared by the worker for marker files and per-job folder lookup.
    /// </summary>
    public static class JobWorkerUtilities
    {
        /// <summary>
        /// Returns true only if the file was written; any exception is logged and reported as false
        /// rather than thrown.
        /// </summary>
        public static bool CreateSemaphoreFile(FileInfo semaphoreFile)
        {
            bool success = false;
            try
            {
                // Passing false overwrites an existing marker instead of appending to it.
                using (var stream = new StreamWriter(semaphoreFile.FullName, false))
                {
                    // We have to write something in order to make the file, but 
                    //  the contents do not matter (exists == true, not empty == true).
                    stream.WriteLine("Created at " + DateTime.Now.ToString());
                }
                success = true;
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
            return success;
        }
        /// <summary>
        /// Returns the script directory info for <paramref name="indexXml"/>.
        /// </summary>           
        public static DirectoryInfo GetScriptDirectory(DirectoryInfo baseDirectory, JobIndexXml indexXml)
        {
            // A null index yields a null name, which falls back to the base directory.
            var scriptDirectoryName = indexXml != null ? indexXml.ScriptDirectoryName : null;
            return GetSubDirectory(baseDirectory, scriptDirectoryName);
        }

        /// <summary>
        /// Returns the data directory info for <paramref name="indexXml"/>.
        /// </summary>           
        public static DirectoryInfo GetDataDirectory(DirectoryInfo baseDirectory, JobIndexXml indexXml)
        {
            var dataDirectoryName = indexXml != null ? indexXml.DataDirectoryName : null;
            return GetSubDirectory(baseDirectory, dataDirectoryName);
        }

        private static DirectoryInfo GetSubDirectory(DirectoryInfo baseDirectory, string subdirectory)
        {
            // An empty name means the job keeps its files directly in the base directory.
            if (Strings.IsEmpty(subdirectory))
                return baseDirectory;
            var directory = FileUtilities.DirectoryInfo(baseDirectory, subdirectory);
            // Returns null, not the base directory, when a named subfolder is absent, so callers
            // can tell a missing folder from an unnamed one.
            if (!FileUtilities.Exists(directory))
                return null;
            return directory;
        }
    }
}
