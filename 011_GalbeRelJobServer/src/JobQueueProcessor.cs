/*
 * Runs as a background loop at a fixed polling interval. On each pass it hands the jobs that are
 * ready for execution to the worker manager in priority order, then deletes ended jobs whose
 * retention time has run out. Both steps read from the job database, and any exception is logged
 * instead of escaping the loop. Action returns true on every pass.
 */
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.JobServer.Persistence;
using System;
using System.Collections.Generic;

namespace GalbeRel.JobServer
{
    class JobQueueProcessor : BackgroundLoop
    {
        /// <summary>
        /// The polling interval in seconds is passed to BackgroundLoop as its loop period.
        /// </summary>
        internal JobQueueProcessor(IJobDatabase jobDatabase, IJobWorkerManager jobWorkerManager, int jobQueuePollingIntervalInSeconds) : base(jobQueuePollingIntervalInSeconds)
        {
            this.jobDatabase = jobDatabase;
            this.jobWorkerManager = jobWorkerManager;
        }

        //================================================
        #region override BackgroundLoop
        protected override bool Action()
        {            
            ProcessJobQueue();
            return true;
        }
        #endregion

        private void ProcessReadyJobs()
        {
            // Filter expression in the job database's query syntax; it selects jobs whose status
            // is ReadyForExecution.
            String query = String.Format("Status = '{0}'", JobStatus.ReadyForExecution.ToString());

            List<Job> jobsInStatus = jobDatabase.FindJobs(query);

            if (jobsInStatus.Count == 0)
                return;

            // Higher priority first; at equal priority the older job goes first. For example,
            // priorities 5 and 2 give 5 first, and two jobs of priority 3 created at 10:00 and
            // 10:05 give 10:00 first.
            jobsInStatus.Sort(delegate(Job x, Job y)
            {
                if (x.Priority != y.Priority)
                    return y.Priority.CompareTo(x.Priority);
                return x.CreateDate.CompareTo(y.CreateDate);
            });

            jobWorkerManager.ProcessJobs(jobsInStatus);
        }

        private void CleanupEndedJobs()
        {            
            List<Job> jobsInStatus = jobDatabase.GetJobList();

            foreach (Job job in jobsInStatus)
            { 
                // A PurgeResultAfterMinutes of 0 or less means the job is never purged here.
                if (job.HasEnded && job.PurgeResultAfterMinutes > 0)
                {
                    // An ended job without a finish date has no reference time for its retention,
                    // so it is skipped with a warning.
                    if (job.FinishDate.Ticks == DateTime.MinValue.Ticks)
                    {
                        Logger.Warning("Can't find finished date for job " + job.Name);
                        continue;
                    }

                    // Failed jobs are kept for a fixed 1440 minutes whatever their setting. A
                    // finished job with a setting of 30 is purged 30 minutes after finishing,
                    // while a failed one with the same setting stays a day.
                    double purgeResultAfterMinutes = job.HasFailed ? TimeSpan.FromDays(1).TotalMinutes : job.PurgeResultAfterMinutes;

                    TimeSpan elapsedTime = DateTime.Now - job.FinishDate;
                    if (elapsedTime.TotalMinutes >= purgeResultAfterMinutes)
                    {
                        Logger.Information("Purging job '" + job.Name + "' after " + job.PurgeResultAfterMinutes + " mins");
                        jobDatabase.Delete(job.Guid, true);
                    }
                }
            }
        }

        private void ProcessJobQueue()
        {
            // Ready jobs are handled before cleanup; if ProcessReadyJobs throws, cleanup is
            // skipped for this pass and runs again on the next one.
            try
            {
                // process ready jobs
                ProcessReadyJobs();

                // cleanup ended jobs
                CleanupEndedJobs();
            }
            catch (Exception x)
            {
                Logger.Error(x.ToString());
            }
        }
        
        IJobDatabase jobDatabase;
        IJobWorkerManager jobWorkerManager;
    }
}
