/*
 * Maps Job objects to and from rows of a typed job data table. Add and Update both copy every job
 * field into a row through one shared helper, and reads turn rows back into Job objects. Rows are
 * found by the string form of the job GUID. Status and error code are stored as strings and parsed
 * back on read. Columns that may be null are copied into the job only when the row holds a value;
 * otherwise the Job keeps its own default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.Persistence
{
   internal class JobTable
   {
      private JobList_15_50.JobDataTable dataTable;

      internal JobTable(JobList_15_50.JobDataTable dataTable)
      {
         this.dataTable = dataTable;
      }

      /// <summary>
      /// The row is fully filled before it is added, so the table never holds a half-written job.
      /// The method returns true whenever no exception is thrown.
      /// </summary>
      internal bool Add(Job job)
      {
         var row = dataTable.NewJobRow();

         StoreJobData(job, row);
         dataTable.Rows.Add(row);

         return true;
      }

      /// <summary>
      /// Returns false and logs an error when no row has the GUID. The name is read before removal
      /// so it can still be logged afterwards.
      /// </summary>
      internal bool Delete(Guid jobGuid)
      {
         var row = dataTable.FindByGuid(jobGuid.ToString());
         if (row == null)
         {
            Logger.Error("No job with Guid '" + jobGuid + "' found");
            return false;
         }
         var jobName = row.Name;
         dataTable.Rows.Remove(row);

         Logger.Information("Job '" + jobName + "' removed. Total number of jobs: " + dataTable.Rows.Count); 

         return true;
      }

      /// <summary>
      /// Both expressions use DataTable.Select syntax. For example, filter "Priority &gt; 2" with
      /// sort "CreateDate DESC" returns the matching jobs newest first.
      /// </summary>
      internal List<Job> GetJobs(string filterExpression, string sortOrderExpression)
      {
         var jobs = new List<Job>();

         var rows = dataTable.Select(filterExpression, sortOrderExpression);
         foreach (var row in rows)
         {
            var job = ReadJobData(row);
            jobs.Add(job);
         }

         return jobs;
      }

      /// <summary>
      /// Returns false when the GUID is unknown, so Update never inserts a row; new jobs go through
      /// Add.
      /// </summary>
      internal bool Update(Job job)
      {
         var row = dataTable.FindByGuid(job.Guid.ToString());
         if (row == null)
         {
            return false;
         }
         StoreJobData(job, row);
         return true;
      }

      /// <summary>
      /// Writes the Guid too, so the same helper serves both fresh rows and existing ones.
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
      }

      private Job ReadJobData(DataRow row)
      {
         var jobRow = row as JobList_15_50.JobRow;
         if (jobRow == null)
         {
            return null;
         }

         Job job = new Job();
         // The Guid constructor throws on a string that is not a GUID, so this column must hold
         // the form written by StoreJobData.
         job.Guid = new Guid(jobRow.Guid);
         job.Type = jobRow.Type;
         job.Name = jobRow.Name;
         job.Description = jobRow.Description;
         job.Owner = jobRow.Owner;
         // Only these columns are checked, because typed row accessors throw on DBNull. When a
         // column is null, the Job keeps its default value.
         if (!jobRow.IsPriorityNull())
         {
            job.Priority = jobRow.Priority;
         }
         if (!jobRow.IsHasResultDataNull())
         {
            job.HasResultData = jobRow.HasResultData;
         }
         job.Notification = jobRow.Notification;
         job.Locale = jobRow.Locale;
         job.ClientRefId = jobRow.ClientRefId;
         job.MaxRuntimeInSeconds = jobRow.MaxRuntimeInSeconds;
         job.PurgeResultAfterMinutes = jobRow.PurgeResultAfterMinutes;
         job.Status = JobServerEnums.JobStatusFromString(jobRow.Status);
         job.Progress = jobRow.Progress;
         job.Message = jobRow.Message;
         if (!jobRow.IsErrorCodeNull())
         {
            job.ErrorCode = JobServerEnums.ErrorCodeFromString(jobRow.ErrorCode);
         }
         job.Server = jobRow.Server;
         job.InputData = jobRow.InputData;
         job.OutputData = jobRow.OutputData;
         job.LogFile = jobRow.LogFile;
         if (!jobRow.IsCreateDateNull())
         {
            job.CreateDate = jobRow.CreateDate;
         }
         if (!jobRow.IsStartDateNull())
         {
            job.StartDate = jobRow.StartDate;
         }
         if (!jobRow.IsFinishDateNull())
         {
            job.FinishDate = jobRow.FinishDate;
         }

         return job;
      }
   }
}
