/*
 * Stores jobs, their parameters and callback URIs in a typed DataSet that is loaded from one file
 * at construction and written back in full after each change. Lookups go through FindJobs, which
 * attaches each job's parameters; Add, Update, SetCallbackUri and the status updates change rows
 * and then call Save. Table access happens inside lock(this), and since Monitor locks are
 * reentrant, Update can call GetJob and Add while already holding the lock. Deletion can be soft:
 * when job data is kept, the job's ClientRefId gets DELETED_PREFIX and GetJobList hides it.
 */
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Persistence;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Persistence;
using System;
using System.Collections.Generic;
using System.IO;

namespace GalbeRel.JobServer.Persistence
{

    public class JobDatabase : IJobDatabase
    {
        public static readonly string FILE_BASENAME = "JobList";
        /// <summary>
        /// Marker put in front of ClientRefId to soft-delete a job; GetJobList filters on it.
        /// </summary>
        public static readonly string DELETED_PREFIX = "#DELETED#";

        private JobList_15_50 jobDataSet;
        private IDataSetStorage storage;
        private JobTable jobTable;
        private JobParameterTable jobParameterTable;
        private JobCallbackUriTable jobCallbackUriTable;
        private IJobFileManager fileManager;
        private bool keepJobData;

        /// <summary>
        /// The DataSet is filled from the file before the table wrappers are made, so the wrappers
        /// see the stored rows. keepJobData turns Delete into a soft delete.
        /// </summary>
        private JobDatabase(JobList_15_50 jobDataSet,
                            FileInfo storageFile,
                            IJobFileManager fileManager,
                            bool keepJobData)
        {
            this.jobDataSet = jobDataSet;
            storage = new DataSetFileStorage(storageFile);
            storage.Load(jobDataSet);

            jobTable = new JobTable(jobDataSet.Job);
            jobParameterTable = new JobParameterTable(jobDataSet.JobParameter);
            jobCallbackUriTable = new JobCallbackUriTable(jobDataSet.JobCallbackUri);

            this.fileManager = fileManager;
            this.keepJobData = keepJobData;
        }

        /// <summary>
        /// Picks the database file for currentVersion: an existing file for this version is used as
        /// is; otherwise the latest file FindLatest returns is copied to this version's name when
        /// its version differs, so older data carries over and the older file stays untouched. If
        /// nothing is found, the returned file may not exist yet.
        /// </summary>
        private static VersionedFile GetDatabaseFile(DirectoryInfo metadataDir, Version currentVersion)
        {
            var db = VersionedFile.CreateInstance(metadataDir, FILE_BASENAME, currentVersion);

            if (db.Exists)
            {
                return db;
            }

            var oldDB = VersionedFile.FindLatest(metadataDir, FILE_BASENAME, currentVersion);
            if (oldDB == null)
            {
                return db;
            }
            else
            {
                if (oldDB.Exists)
                {
                    if (oldDB.CompareVersion(currentVersion) != 0)
                    {
                        Logger.Information("Copying " + oldDB.FileInfo.FullName + " to " + db.FileInfo.FullName);
                        oldDB.FileInfo.CopyTo(db.FileInfo.FullName);
                    }
                }

                return db;
            }
        }

        public static IJobDatabase CreateInstance(JobList_15_50 jobDataSet,
                                                  FileInfo storageFile,
                                                  IJobFileManager fileManager,
                                                  bool keepFilesOnJobDeletion)
        {
            return new JobDatabase(jobDataSet, storageFile, fileManager, keepFilesOnJobDeletion);
        }

        /// <summary>
        /// Builds an empty DataSet and opens it on the versioned file chosen by GetDatabaseFile.
        /// </summary>
        public static IJobDatabase CreateInstance(DirectoryInfo metadataDir,
                                                  Version currentVersion,
                                                  IJobFileManager fileManager,
                                                  bool keepFilesOnJobDeletion)
        {
            VersionedFile db = GetDatabaseFile(metadataDir, currentVersion);
            return CreateInstance(new JobList_15_50(), db.FileInfo, fileManager, keepFilesOnJobDeletion);
        }

        public IJobFileManager FileManager { get { return fileManager; } }

        /// <summary>
        /// Writes the whole DataSet, not just the changed rows; callers invoke it while holding the
        /// lock.
        /// </summary>
        private void Save()
        {
            storage.Save(jobDataSet);
        }

        public bool Add(Job job)
        {
            lock (this)
            {
                // A Guid already present is refused with false, so Add does not create a second
                // row for the same job.
                if (GetJob(job.Guid) != null)
                {
                    Logger.Error("Job '" + job.Name + "' already in JobDatabase - ignoring");
                    return false;
                }

                jobTable.Add(job);

                // Null Parameters stores no parameter rows; stored parameters are read back by
                // FindJobs.
                if (job.Parameters != null)
                {
                    jobParameterTable.StoreJobParameters(job.Guid, job.Parameters);
                }

                Save();
                return true;
            }
        }

        public bool SetCallbackUri(Guid jobGuid, String callbackUri)
        {
            lock (this)
            {
                // A null or empty uri unsets the callback; a missing job is logged and returns false.
                Job job = GetJob(jobGuid);
                if (job == null)
                {
                    Logger.Error("Job '" + jobGuid + "' doesn't exist");
                }
                else
                {
                    jobCallbackUriTable.StoreJobCallbackUri(jobGuid, String.IsNullOrEmpty(callbackUri) ? null : callbackUri);
                    Save();
                    return true;
                }

                return false;
            }
        }

        public bool Delete(Guid jobGuid, bool force = false)
        {
            // Soft delete: with keepJobData and no force, only the ClientRefId is marked, files
            // and rows stay, and false is returned. force = true always does the real delete.
            if (keepJobData && !force)
            {
                Logger.Information("Ignoring delete request for job " + jobGuid + " because configuration said so");
                ChangeClientRefId(jobGuid);
                return false;
            }
            else
            {
                Logger.Information("Deleting job " + jobGuid);
            }
            lock (this)
            {
                // The job's directory is removed before its row, and only when a file manager was
                // supplied.
                if (fileManager != null)
                {
                    var jobDir = fileManager.GetDirectory(jobGuid);
                    if (jobDir != null)
                    {
                        Logger.Information("Deleting directory " + jobDir.FullName);
                        FileUtilities.DeleteDirectory(jobDir);
                    }
                }

                jobTable.Delete(jobGuid);
                Save();
                return true;
            }
        }

        /// <summary>
        /// instead of deleting the job from database
        /// we change its ClientRefId to mark it as deleted.
        /// </summary>
        private void ChangeClientRefId(Guid jobGuid)
        {
            // Example: ClientRefId "A17" becomes "#DELETED#-A17"; a second delete leaves it as is
            // because of the prefix check, and a missing job or one without ClientRefId is left
            // alone. Errors are only logged, so Delete still returns false.
            try
            {
                Job job = GetJob(jobGuid);
                string clientRefId = job?.ClientRefId;
                if (clientRefId != null)
                {
                    if (!clientRefId.StartsWith(DELETED_PREFIX))
                    {
                        job.ClientRefId = DELETED_PREFIX + "-" + clientRefId;
                        Update(job);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// Looks the job up with a filter on Guid. No match gives null; more than one is logged and
        /// the first is returned.
        /// </summary>
        public Job GetJob(Guid jobId)
        {
            List<Job> jobs = FindJobs(String.Format("Guid = '{0}'", jobId));

            switch (jobs.Count)
            {
                case 0: return null;
                case 1: return jobs[0];
                default:
                    {
                        Logger.Error(String.Format("{0} jobs with same Guid '{1}' found.", jobs.Count, jobId));
                        return jobs[0];
                    }
            }
        }

        public List<Job> GetJobList()
        {
            return GetJobList(false);
        }

        public List<Job> GetJobList(Boolean includeBackupJobs)
        {
            // By default soft-deleted jobs are hidden by the filter ClientRefId NOT LIKE
            // '#DELETED#%'; an empty filter returns all rows. Both variants sort oldest CreateDate
            // first.
            String clientRefIdExpr = includeBackupJobs ? "" : String.Format("ClientRefId NOT LIKE '{0}%'", DELETED_PREFIX);
            return FindJobs(clientRefIdExpr, "CreateDate ASC");
        }

        public List<Job> FindJobs(String filterExpression)
        {
            return FindJobs(filterExpression, "");
        }

        /// <summary>
        /// Each job returned by JobTable gets its Parameters replaced by what the parameter table
        /// holds for its Guid.
        /// </summary>
        public List<Job> FindJobs(String filterExpression, String sortOrderExpression)
        {
            lock (this)
            {
                List<Job> jobs = jobTable.GetJobs(filterExpression, sortOrderExpression);
                foreach (Job job in jobs)
                {
                    job.Parameters = jobParameterTable.ReadJobParameters(job.Guid);
                }

                return jobs;
            }
        }

        /// <summary>
        /// Reads straight from the callback table; FindJobs does not attach callback URIs to jobs.
        /// </summary>
        public String GetCallbackUri(Guid jobGuid)
        {
            lock (this)
            {
                return jobCallbackUriTable.GetJobCallbackUri(jobGuid);
            }
        }

        /// <summary>
        /// Clears every table in the DataSet at once and saves the empty result.
        /// </summary>
        public void Purge()
        {
            lock (this)
            {
                jobDataSet.Clear();   // HACK: Does not trigger the deletion of the output files!
                Save();
            }
        }

        public Boolean UpdateJobServer(Guid jobGuid, String jobServer)
        {
            // Read and update are under one lock, so a concurrent change cannot come in between.
            lock (this)
            {
                Job job = GetJob(jobGuid);
                if (job == null)
                {
                    return false;
                }
                // Update writes the changed Server value and saves it.
                job.Server = jobServer;
                return Update(job);
            }
        }

        public Boolean UpdateJobStatus(JobStatusChangedEvent jobStatusChangedEvent)
        {
            lock (this)
            {
                Job job = this.GetJob(jobStatusChangedEvent.JobGuid);
                if (job == null)
                {
                    Logger.Warning("Job " + jobStatusChangedEvent.JobGuid + " not found - couldn't update to " + JobServerEnums.DisplayString(jobStatusChangedEvent.NewStatus));
                    return false;
                }

                Logger.Information("Status change for job '" + job.Name + "' : " + jobStatusChangedEvent.NewStatusString);
                // When the job rejects the event, nothing is written and false is returned.
                if (!job.UpdateStatus(jobStatusChangedEvent))
                {
                    return false;
                }

                // Example: a reset to ReadyForExecution deletes the output and log files, so the
                // checks below then set OutputData and LogFile to null.
                if (JobStatus.ReadyForExecution.Equals(jobStatusChangedEvent.NewStatus))
                {
                    // on reset delete the existing output files
                    FileInfo outputFile = fileManager.GetOutputFile(job.Guid);
                    FileUtilities.DeleteFile(outputFile);

                    FileInfo logFile = fileManager.GetLogFile(job.Guid);
                    FileUtilities.DeleteFile(logFile);
                }

                // The three data fields are rebuilt from disk on each status change: each holds
                // the file manager's identifier when the file exists, otherwise null.
                if (fileManager.GetInputFile(job.Guid).Exists)
                {
                    job.InputData = fileManager.GetInputFileIdentifier(job.Guid);
                }
                else
                {
                    job.InputData = null;
                }

                if (fileManager.GetOutputFile(job.Guid).Exists)
                {
                    job.OutputData = fileManager.GetOutputFileIdentifier(job.Guid);
                }
                else
                {
                    job.OutputData = null;
                }

                if (fileManager.GetLogFile(job.Guid).Exists)
                {
                    job.LogFile = fileManager.GetLogFileIdentifier(job.Guid);
                }
                else
                {
                    job.LogFile = null;
                }

                return Update(job);
            }
        }

        /// <summary>
        /// Acts as an upsert: a Guid not yet stored is logged and handed to Add. As in Add, null
        /// Parameters leaves the stored parameter rows unchanged.
        /// </summary>
        public Boolean Update(Job job)
        {
            lock (this)
            {
                Job oldJob = GetJob(job.Guid);
                if (oldJob == null)
                {
                    Logger.Warning("No Job with Guid '" + job.Guid + "' found - adding");
                    return Add(job);
                }

                jobTable.Update(job);

                if (job.Parameters != null)
                {
                    jobParameterTable.StoreJobParameters(job.Guid, job.Parameters);
                }

                Save();
                return true;
            }
        }
    }
}
