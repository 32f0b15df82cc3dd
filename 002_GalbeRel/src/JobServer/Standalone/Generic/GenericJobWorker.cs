/*
 * Job worker that runs a startup script named in the job index directly as the process executable,
 * without waiting for it to exit. It creates and watches a semaphore file instead, and the
 * deletion of that file marks the end of the job. At that point an error file means failure;
 * otherwise the base result collection runs. The overridden AfterApplicationFinish is empty, so
 * the usual post-exit handling does nothing.
 */
using System;
using System.IO;
using System.Security;
using System.Collections.Generic;

using GalbeRel.AutomationCore.Exceptions;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.FileShare;

namespace GalbeRel.JobServer.Standalone.Generic
{
    public class GenericJobWorker : AbstractApplicationJobWorker
    {
        /// <summary>
        /// Created in BeforeApplicationStart and disposed in DoDispose. Its deletion event is what
        /// completes the job.
        /// </summary>
        private FileSystemWatcher semaphoreFileWatcher;
        
        #region AbstractApplicationJobWorker
        protected override void DoDispose()
        {
            if (semaphoreFileWatcher != null)
            {
                semaphoreFileWatcher.Dispose();
                semaphoreFileWatcher = null;
            }

            base.DoDispose();
        }

        protected override List<string> DefaultSupportedJobTypes
        {
            // Returns a new empty list on each call, so there are no default job types.
            get { return new List<string>(); }
        }

        protected override List<string> DefaultRequiredResourceTypes
        {
            get { return Lists.Create(GenericResourceConfiguration.RESOURCE_TYPE); }
        }

        /// <summary>
        /// Returns null when the index names no script or the script is missing from the script
        /// directory. A missing script is also logged.
        /// </summary>
        protected override FileInfo GetProcessExecutable(ResourceConfiguration resourceConfiguration)
        {
            string scriptName = IndexXml.StartupScriptName;

            if (scriptName != null)
            {
                DirectoryInfo scriptDirectory = JobWorkerUtilities.GetScriptDirectory(WorkInputDirectory, IndexXml);

                FileInfo scriptFile = FileUtilities.FileInfo(scriptDirectory, scriptName);

                if (FileUtilities.Exists(scriptFile))
                {
                    return scriptFile;
                }
                else
                {
                    Logger.Error("Startup script " + scriptName + " not found in job archive");
                }
            }

            return null;
        }

        protected override JobServerError BeforeApplicationStart(ApplicationEnvironment environment)
        {
            FileInfo semaphoreFile = SemaphoreFile;

            // The semaphore file exists before the watcher starts, so only a later deletion
            // triggers OnSemaphoreFileDeleted.
            JobWorkerUtilities.CreateSemaphoreFile(semaphoreFile);

            // Watch the semaphore file for deletion

            semaphoreFileWatcher = FileSystemWatcher.CreateInstance(semaphoreFile.Directory, semaphoreFile.Name);
            semaphoreFileWatcher.AddDeletedListener(new DeletedListener(OnSemaphoreFileDeleted));

            return base.BeforeApplicationStart(environment);
        }
        
        /// <summary>
        /// If an error file exists, its first line becomes an ApplicationError. Otherwise the base
        /// AfterApplicationFinish collects the results.
        /// </summary>
        private void OnSemaphoreFileDeleted(object source, string path)
        {
            if (FileUtilities.Exists(ErrorFile))
            {
                string error = ReadFirstLine(ErrorFile);

                JobFailed(JobServerError.Create(ErrorCode.ApplicationError, error));
            }
            else
            {
                base.AfterApplicationFinish();
            }
        }

        protected override void AfterApplicationFinish()
        {
            /// This version of AfterApplicationFinish() is not called after stopping the application (i.e.
            /// when the job is aborted), because we do not wait for the process to finish executing.  It
            /// is however, called after the semaphore file is deleted, so that the results can be collected.
        }

        /// <summary>
        /// Returns the first line, or null when the file is empty or cannot be read. Read failures
        /// are logged rather than thrown. The true argument lets the reader detect the encoding
        /// from a byte order mark.
        /// </summary>
        private static string ReadFirstLine(FileInfo file)
        {
            string firstLine = null;

            try
            {
                using (StreamReader sr = new StreamReader(file.FullName, true))
                {
                    firstLine = sr.ReadLine();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            if (firstLine == null) return null;

            return firstLine;
        }
        #endregion
    }
}
