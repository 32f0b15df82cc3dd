/*
 * Keeps job records, their parameters and callback URIs in a typed DataSet that is written to a
 * file after each change. The directory-based CreateInstance picks a file named for the current
 * version. When that file doesn't exist yet, it may be seeded by copying the file returned by
 * VersionedFile.FindLatest. Public operations lock on the instance. Reads go through FindJobs,
 * which attaches parameters to every job it returns, and writes end with Save. Without force, and
 * with job data kept by configuration, Delete only prefixes the job's ClientRefId, which hides it
 * from the default job list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Persistence;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Persistence {
	public class JobDatabase : IJobDatabase {
		public static readonly string FILE_BASENAME = "JobList";
		/// <summary>
		/// Jobs whose ClientRefId starts with this are left out of GetJobList(false).
		/// </summary>
		public static readonly string DELETED_PREFIX = "#DELETED#";

		private JobList_15_50 jobDataSet;
		private IDataSetStorage storage;

		private JobTable jobTable;
		private JobParameterTable jobParameterTable;
		private JobCallbackUriTable jobCallbackUriTable;

		private IJobFileManager fileManager;
		/// <summary>
		/// When true, Delete without force keeps the job and its files and only marks the
		/// ClientRefId.
		/// </summary>
		private bool keepJobData;

		/// <summary>
		/// The storage file is loaded into the dataset here, before the table wrappers are built
		/// over its tables.
		/// </summary>
		private JobDatabase(JobList_15_50 jobDataSet, FileInfo storageFile, IJobFileManager fileManager, bool keepJobData) {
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
		/// Fallback order: use the current-version file if it exists. Otherwise copy the latest
		/// file found into the current-version name. If nothing usable is found, return the
		/// current-version file even though it doesn't exist.
		/// </summary>
		private static VersionedFile GetDatabaseFile(DirectoryInfo metadataDir, Version currentVersion) {
			VersionedFile destFile = VersionedFile.CreateInstance(metadataDir, FILE_BASENAME, currentVersion);
			if (destFile.Exists) {
				return destFile;
			}

			VersionedFile latestFile = VersionedFile.FindLatest(metadataDir, FILE_BASENAME, currentVersion);
			if (latestFile == null) {
				return destFile;
			}

			if (!latestFile.Exists) {
				return destFile;
			}

			// The copy happens only when the versions differ. destFile is known not to exist at
			// this point, so CopyTo without overwrite does not collide.
			if (latestFile.CompareVersion(currentVersion) != 0) {
				Logger.Information("Copying " + latestFile.FileInfo.FullName + " to " + destFile.FileInfo.FullName);
				latestFile.FileInfo.CopyTo(destFile.FileInfo.FullName);
			}

			return destFile;
		}

		public static IJobDatabase CreateInstance(JobList_15_50 jobDataSet, FileInfo storageFile, IJobFileManager fileManager, bool keepFilesOnJobDeletion) {
			return new JobDatabase(jobDataSet, storageFile, fileManager, keepFilesOnJobDeletion);
		}

		public static IJobDatabase CreateInstance(DirectoryInfo metadataDir, Version currentVersion, IJobFileManager fileManager, bool keepFilesOnJobDeletion) {
			VersionedFile file = GetDatabaseFile(metadataDir, currentVersion);
			return CreateInstance(new JobList_15_50(), file.FileInfo, fileManager, keepFilesOnJobDeletion);
		}

		#region IJobDatabase Members
		public IJobFileManager FileManager {
			get {return fileManager;}
		}

		/// <summary>
		/// Save takes no lock itself. Every caller here calls it from inside lock(this).
		/// </summary>
		void Save() {
			// we must lock other threads from updating the dataset while we store it
			storage.Save(this.jobDataSet);
		}

		public bool Add(Job job) {
			lock (this) {
				// A duplicate GUID is rejected and nothing is saved.
				if (GetJob(job.Guid) != null) {
					Logger.Error("Job '" + job.Name + "' already in JobDatabase - ignoring");
					return false;
				}

				jobTable.Add(job);
				// With null Parameters, only the job row is written.
				if (job.Parameters != null) {
					jobParameterTable.StoreJobParameters(job.Guid, job.Parameters);
				}
				Save();
				return true;
			}
		}

		public bool SetCallbackUri(Guid jobGuid, string callbackUri) {
			lock (this) {
				// A null or empty uri unsets the callback.
				if (GetJob(jobGuid) != null) {	// exists
					jobCallbackUriTable.StoreJobCallbackUri(jobGuid, string.IsNullOrEmpty(callbackUri) ? null : callbackUri);
					Save();
					return true;
				}
				Logger.Error("Job '" + jobGuid + "' doesn't exist");
				return false;
			}
		}

		public bool Delete(Guid jobGuid, bool force) {
			// This branch runs outside the lock and returns false even though the job gets marked.
			// ChangeClientRefId takes the lock through Update.
			if (keepJobData && !force) {
				Logger.Information("Ignoring delete request for job " + jobGuid + " because configuration said so");
				ChangeClientRefId(jobGuid);
				return false;
			}

			Logger.Information("Deleting job " + jobGuid);
			lock (this) {
				if (fileManager != null) {
					DirectoryInfo jobDir = fileManager.GetDirectory(jobGuid);
					if (jobDir != null) {
						Logger.Information("Deleting directory " + jobDir.FullName);
						FileUtilities.DeleteDirectory(jobDir);
					}
				}

				jobTable.Delete(jobGuid);
				Save();
				return true;
			}
		}

		private void ChangeClientRefId(Guid jobGuid) {
			try {
				Job job = GetJob(jobGuid);
				string clientRefId = job != null ? job.ClientRefId : null;
				// For example, "abc" becomes "#DELETED#-abc". An already prefixed or null
				// ClientRefId is left alone, and any exception is only logged.
				if (clientRefId != null && !clientRefId.StartsWith(DELETED_PREFIX)) {
					job.ClientRefId = DELETED_PREFIX + "-" + clientRefId;
					Update(job);
				}
			}
			catch (Exception e) {
				Logger.Error(e.ToString());
			}
		}

		public Job GetJob(Guid jobId) {
			// The GUID is put into a DataTable filter expression. More than one match is logged,
			// and the first match is returned.
			List<Job> jobs = FindJobs("Guid = '" + jobId + "'");
			switch (jobs.Count) {
				case 0:
					return null;
				case 1:
					return jobs[0];
				default:
					Logger.Error(jobs.Count + " jobs with same Guid '" + jobId + "' found.");
					return jobs[0];
			}
		}

		public List<Job> GetJobList() {
			return GetJobList(false);
		}

		public List<Job> GetJobList(bool includeBackupJobs) {
			// An empty filter returns all jobs, marked ones included. Either way the results are
			// ordered by CreateDate ascending.
			string filterExpression = includeBackupJobs ? "" : "ClientRefId NOT LIKE '"+DELETED_PREFIX+"%'";
			return FindJobs(filterExpression, "CreateDate ASC");
		}

		public List<Job> FindJobs(string filterExpression) {
			return FindJobs(filterExpression, "");
		}

		public List<Job> FindJobs(string filterExpression, string sortOrderExpression) {
			lock (this) {
				List<Job> jobList = jobTable.GetJobs(filterExpression, sortOrderExpression);
				foreach (Job job in jobList) {
					// Parameters are read separately for each job, so each returned job carries
					// its own parameter list.
					job.Parameters = jobParameterTable.ReadJobParameters(job.Guid);
				}
				return jobList;
			}
		}

		public string GetCallbackUri(Guid jobGuid) {
			lock (this) {
				return jobCallbackUriTable.GetJobCallbackUri(jobGuid);
			}
		}

		public void Purge() {
			lock (this) {
				// Clears every table in the dataset and saves the empty result to the file.
				jobDataSet.Clear();
				Save();
			}
		}

		public bool UpdateJobServer(Guid jobGuid, string jobServer) {
			lock (this) {
				Job job = GetJob(jobGuid);
				if (job == null)
					return false;

				job.Server = jobServer;
				return Update(job);
			}
		}

		/// <summary>
		/// Applies the status change and then resyncs the job's InputData, OutputData and LogFile
		/// identifiers with the files that exist on disk. The output and log files are deleted
		/// first when the job returns to ReadyForExecution.
		/// </summary>
		public bool UpdateJobStatus(JobStatusChangedEvent jobStatusChangedEvent) {
			lock (this) {
			Job job = GetJob(jobStatusChangedEvent.JobGuid);
			if (job == null) {
				Logger.Warning("Job " + jobStatusChangedEvent.JobGuid + " not found - couldn't update to " + JobServerEnums.DisplayString(jobStatusChangedEvent.NewStatus));
				return false;
			}
			Logger.Information("Status change for job '" + job.Name + "' : " + jobStatusChangedEvent.NewStatusString);

			// If the job rejects the status change, nothing is saved.
			if (!job.UpdateStatus(jobStatusChangedEvent))
				return false;

			if (JobStatus.ReadyForExecution.Equals(jobStatusChangedEvent.NewStatus)) {
				// made available again - clear outputdata & logfile
				FileInfo outputFile = fileManager.GetOutputFile(job.Guid);
				FileUtilities.DeleteFile(outputFile);

				FileInfo logFile = fileManager.GetLogFile(job.Guid);
				FileUtilities.DeleteFile(logFile);
			}

			// Each identifier is set only when its file exists, and is cleared otherwise.
			if (fileManager.GetInputFile(job.Guid).Exists) {
				job.InputData = fileManager.GetInputFileIdentifier(job.Guid);
			}
			else {
				job.InputData = null;
			}

			if (fileManager.GetOutputFile(job.Guid).Exists) {
				job.OutputData = fileManager.GetOutputFileIdentifier(job.Guid);
			}
			else {
				job.OutputData = null;
			}

			if (fileManager.GetLogFile(job.Guid).Exists) {
				job.LogFile = fileManager.GetLogFileIdentifier(job.Guid);
			}
			else {
				job.LogFile = null;
			}

			return Update(job);
			}
		}

		/// <summary>
		/// An unknown job is added instead of updated. Add is called while this lock is held, and
		/// C# locks are reentrant for the same thread.
		/// </summary>
		public bool Update(Job job) {
			lock (this) {
				Job currentJob = GetJob(job.Guid);
				if (currentJob == null) {
					Logger.Warning("No Job with Guid '" + job.Guid + "' found - adding");
					return Add(job);
				}

				jobTable.Update(job);
				if (job.Parameters != null) {
					jobParameterTable.StoreJobParameters(job.Guid, job.Parameters);
				}
				Save();
				return true;
			}
		}
		#endregion
	}
}
