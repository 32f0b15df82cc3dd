/*
 * Helpers for standalone job workers. One writes a timestamped marker file and reports success as
 * a bool instead of throwing. The others find a job's script and data directories under a base
 * directory, using names taken from the job's index XML. Both directory lookups share
 * GetSubDirectory, which returns the base directory when the name is empty and null when the named
 * subdirectory does not exist.
 */
using System;

using System.IO;
using System.Security;
using System.Threading;

using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Win32;

using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Standalone
{
    //============================================================
    // JobWorkerUtilities
    //============================================================

    public static class JobWorkerUtilities
    {
        #region Semaphore stuff

        //--------------------------------------------------------

        public static bool CreateSemaphoreFile(FileInfo semaphoreFile)
        {
			bool result = false;

			try
			{
				// Append is set to false, so an existing file is overwritten rather than extended.
				using (StreamWriter writer = new StreamWriter(semaphoreFile.FullName, false))
				{
					writer.WriteLine("Created at " + DateTime.Now.ToString());
				}

				result = true;
			}
			catch (Exception exception)
			{
				// Any failure, such as a missing directory or denied access, is logged and leaves
				// result false.
				Logger.Error(exception.ToString());
			}

			return result;
        }

        #endregion Semaphore stuff

        #region Directories

        //--------------------------------------------------------

        public static DirectoryInfo GetScriptDirectory(DirectoryInfo baseDirectory, JobIndexXml indexXml)
        {
            String subdirectory = (indexXml != null)
				? indexXml.ScriptDirectoryName
				: null;

            return GetSubDirectory(baseDirectory, subdirectory);
        }

        //--------------------------------------------------------

        public static DirectoryInfo GetDataDirectory(DirectoryInfo baseDirectory, JobIndexXml indexXml)
        {
            String subdirectory = (indexXml != null)
                ? indexXml.DataDirectoryName
                : null;

            return GetSubDirectory(baseDirectory, subdirectory);
        }

        //--------------------------------------------------------

        private static DirectoryInfo GetSubDirectory(DirectoryInfo baseDirectory, String subdirectory)
        {
            if (Strings.IsEmpty(subdirectory))
            {
                return baseDirectory;
            }
            else
            {
                DirectoryInfo result = FileUtilities.DirectoryInfo(baseDirectory, subdirectory);
                // Callers must handle a null result: a named subdirectory that does not exist is
                // not created here.
                return FileUtilities.Exists(result)
                    ? result
                    : null;
            }
        }

        #endregion Directories
    }
}
