/*
 * Maps Job objects to and from rows of a typed job DataTable that is handed in at construction, so
 * callers can add, replace, remove and query jobs by Guid. Add and Update both go through
 * StoreJobData, which writes every Job property into a row. GetJobs selects rows with a filter and
 * sort expression and turns each one back into a Job through ReadJobData. Rows are keyed by the
 * string form of the Guid, so Delete and Update look a row up by job.Guid.ToString(). Nullable
 * columns are copied back only when set; otherwise the Job keeps its own defaults.
 */
using System;
using System.Collections.Generic;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.Persistence
{
	internal class JobTable
	{
		/// <summary>
		/// The table is held by reference, so every change made here lands directly in the caller's
		/// table.
		/// </summary>
		internal JobTable(JobList_15_50.JobDataTable dataTable)
		{
			this.dataTable = dataTable;
		}

		internal bool Add(Job job)
		{
			// NewJobRow gives a detached row with the table's schema. It joins the table only on
			// Rows.Add, after all columns are filled. Because the Guid is the primary key, adding
			// a second job with the same Guid makes Rows.Add throw, and that exception reaches the
			// caller.
			JobList_15_50.JobRow newRow = this.dataTable.NewJobRow();
			StoreJobData(job, newRow);

			this.dataTable.Rows.Add(newRow);
			
			return true;
		}

		internal bool Delete(Guid jobGuid)
		{
			// The primary key holds the Guid as a string, in the same form that StoreJobData
			// writes.
			JobList_15_50.JobRow row = this.dataTable.FindByGuid(jobGuid.ToString());
			if (row == null) 
			{
				Logger.Error(String.Format("No job with Guid '{0}' found", jobGuid));
				return false;
			}

			// The name is read before removal because a removed, detached row no longer gives
			// access to its field values.
			string jobName = row.Name;
			this.dataTable.Rows.Remove(row);

			Logger.Information(String.Format("Job '{0}' removed. Total number of jobs: {1}", jobName, this.dataTable.Rows.Count));

			return true;
		}

		internal List<Job> GetJobs(string filterExpression, string sortOrderExpression)
		{
			List<Job> jobs = new List<Job>();
			// Select takes a DataView-style filter and sort expression, and a null filter returns
			// all rows. The result is an array snapshot, so table changes made during the loop do
			// not affect it.
			System.Data.DataRow[] rows = dataTable.Select(filterExpression, sortOrderExpression);
			foreach (System.Data.DataRow row in rows)
			{
				Job job = ReadJobData(row);
				jobs.Add(job);
			}
			return jobs;
		}

		internal bool Update(Job job)
		{
			JobList_15_50.JobRow row = dataTable.FindByGuid(job.Guid.ToString());
			if (row == null)
			{
				return false;
			}
			// The existing row is overwritten in place. The Guid is rewritten to the same value it
			// was found by, so the key does not change.
			StoreJobData(job, row);
			return true;
		}
		
		/// <summary>
		/// Enums are stored as their ToString names, so ReadJobData must parse them back with the
		/// matching JobServerEnums helpers.
		/// </summary>
		private static void StoreJobData(Job job, JobList_15_50.JobRow row)
		{
			row.Guid = job.Guid.ToString();
			row.Type = job.Type;
			row.Name = job.Name;
			row.Description = job.Description;
			row.Owner = job.Owner;
			row.Priority = job.Priority;
			row.HasResultData = job.HasResultData;
			row.Notification = job.Notification;
			row.Locale = job.Locale;
			row.ClientRefId = job.ClientRefId;
			row.MaxRuntimeInSeconds = job.MaxRuntimeInSeconds;
			row.PurgeResultAfterMinutes = job.PurgeResultAfterMinutes;
			row.Status = job.Status.ToString();
			row.Progress = job.Progress;
			row.Message = job.Message;
			row.ErrorCode = job.ErrorCode.ToString();
			row.Server = job.Server;
			row.InputData = job.InputData;
			row.OutputData = job.OutputData;
			row.LogFile = job.LogFile;
			row.CreateDate = job.CreateDate;
			row.StartDate = job.StartDate;
			row.FinishDate = job.FinishDate;
			row.IsZipUnicode = job.IsZipUnicode;			
		}

		private Job ReadJobData(System.Data.DataRow row)
		{
			// Select returns base DataRow references, so the cast checks that each one is the
			// typed JobRow.
			JobList_15_50.JobRow jobRow = row as JobList_15_50.JobRow;
			if (jobRow == null)
			{
				return null;
			}

			Job job = new Job();
			job.Guid = new Guid(jobRow.Guid);
			job.Type = jobRow.Type;
			job.Name = jobRow.Name;
			job.Description = jobRow.Description;
			job.Owner = jobRow.Owner;
			// The Is...Null checks guard nullable columns, because reading DBNull through a typed
			// row accessor throws. When a column is null, the Job keeps the value its constructor
			// gave it.
			if (!jobRow.IsPriorityNull()) job.Priority = jobRow.Priority;
			if (!jobRow.IsHasResultDataNull()) job.HasResultData = jobRow.HasResultData;
			job.Notification = jobRow.Notification;
			job.Locale = jobRow.Locale;
			job.ClientRefId = jobRow.ClientRefId;
			job.MaxRuntimeInSeconds = jobRow.MaxRuntimeInSeconds;
			job.PurgeResultAfterMinutes = jobRow.PurgeResultAfterMinutes;
			job.Status = JobServerEnums.JobStatusFromString(jobRow.Status);
			job.Progress = jobRow.Progress;
			job.Message = jobRow.Message;
			if (!jobRow.IsErrorCodeNull()) job.ErrorCode = JobServerEnums.ErrorCodeFromString(jobRow.ErrorCode);
			job.Server = jobRow.Server;
			job.InputData = jobRow.InputData;
			job.OutputData = jobRow.OutputData;
			job.LogFile = jobRow.LogFile;
			if (!jobRow.IsCreateDateNull()) job.CreateDate = jobRow.CreateDate;
			if (!jobRow.IsStartDateNull()) job.StartDate = jobRow.StartDate;
			if (!jobRow.IsFinishDateNull()) job.FinishDate = jobRow.FinishDate;
			if (!jobRow.IsIsZipUnicodeNull()) job.IsZipUnicode = jobRow.IsZipUnicode;
			
			return job;
		}



		// Private data
		JobList_15_50.JobDataTable	dataTable;
	}
}
