/*
 * Runs as a polling background loop that, on each pass, hands ready jobs to the worker manager in
 * priority order and then deletes ended jobs whose retention time has run out. The base loop is
 * built with the polling interval in seconds and calls Action on each tick, and Action always
 * returns true. Both steps share one try block. An exception in the ready-job step therefore skips
 * cleanup for that pass and is only logged.
 */
using System;
using System.Collections.Generic;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.JobServer.Persistence;

namespace GalbeRel.JobServer
{
    /// <summary>
    /// This class is responsible for starting ready jobs and deleting ended
    /// jobs whose persistence has expired.
    /// </summary>
    class JobQueueProcessor : BackgroundLoop
    {
        private IJobDatabase jobDatabase;
        private IJobWorkerManager jobWorkerManager;
        
        internal JobQueueProcessor(IJobDatabase jobDatabase, IJobWorkerManager jobWorkerManager, int jobQueuePollingIntervalInSeconds) :
            base(jobQueuePollingIntervalInSeconds)
        {
            this.jobDatabase = jobDatabase;
            this.jobWorkerManager = jobWorkerManager;
        }

        protected override bool Action()
        {
            ProcessJobQueue();

            return true;
        }
        
        private void ProcessReadyJobs()
        {
            // Builds a filter on the Status column from the enum name of ReadyForExecution, and
            // FindJobs receives it as a query clause.
            string clause = String.Format("Status = '{0}'", JobStatus.ReadyForExecution.ToString());

            List<Job> readyJobs = jobDatabase.FindJobs(clause);

            if (readyJobs.Count == 0) return;

            // Put jobs with higher priority first - jobs will no longer be queued in
            // order of input.  Documentation indicates that the sort is stable.
            readyJobs.Sort(delegate(Job x, Job y)
                {
                    // Comparing y to x puts higher priority first. Equal priorities fall back to
                    // the oldest CreateDate. For example, two priority 5 jobs created at 10:00 and
                    // 10:05 come in that order, and both come before any priority 3 job.
                    if (x.Priority != y.Priority) return y.Priority.CompareTo(x.Priority);

                    return x.CreateDate.CompareTo(y.CreateDate);
                }
            );

            jobWorkerManager.ProcessJobs(readyJobs);
        }
        
        private void CleanupEndedJobs()
        {
            List<Job> endedJobs = jobDatabase.GetJobList(); 

            foreach (Job job in endedJobs)
            {
                // Jobs still running are skipped here and never purged. So are jobs whose
                // retention is zero or negative.
                if (!job.HasEnded || job.PurgeResultAfterMinutes <= 0) continue;

                DateTime difference = job.FinishDate;

                if (difference.Ticks == DateTime.MinValue.Ticks)
                {
                    Logger.Warning("Can't find finished date for job " + job.Name);

                    continue;
                }

                // Failed jobs are kept for a fixed 1440 minutes (one day), whatever their own
                // setting. Other jobs use PurgeResultAfterMinutes.
                double maxLifetimeMinutes = job.HasFailed? TimeSpan.FromDays(1).TotalMinutes : 
                    job.PurgeResultAfterMinutes;
                
                if ((DateTime.Now - job.FinishDate).TotalMinutes >= maxLifetimeMinutes)
                {
                    Logger.Information("Purging job '" + job.Name + "' after " +
                        job.PurgeResultAfterMinutes + " mins");
            
                    jobDatabase.Delete(job.Guid, true);
                }
            }
        }

        private void ProcessJobQueue()
        {        
            try
            {
                ProcessReadyJobs();

                CleanupEndedJobs();    
            }
            catch (Exception exc)
            {
                Logger.Error(exc.ToString());
            }
        }
    }
}
