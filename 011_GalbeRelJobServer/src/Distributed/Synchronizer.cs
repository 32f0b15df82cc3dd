/*
 * Brings local job records into line with remote job servers when a remote job has ended while the
 * local record still says Starting or Running. Synchronize scans the remote statuses under a lock
 * on the local database. If any job qualifies, it hands clones of those jobs to a new thread. Run
 * re-checks each job against the database, logs the mismatch and reports it to the status changed
 * handler. IsRunning is true from the start of such a pass until Run finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.States;


namespace GalbeRel.JobServer.Distributed
{
internal class Synchronizer : IDisposable
{
    internal Synchronizer (IJobDatabase localJobDatabase, IJobStatusChangedHandler statusChangedHandler)  
    {
        this.localJobDatabase = localJobDatabase;
        this.statusChangedHandler = statusChangedHandler;
        this.isRunning = false;
        this.callCount = 0;
    }
    
    public void Dispose()
    {
    }
    
    public bool IsRunning
    {
        get { return this.isRunning; }
    }

    internal bool Synchronize (List<JobServerStatus> remoteStates)
    {
        // Locking the database object serializes this scan with the re-check in Run.
        lock (this.localJobDatabase)
        {
            List<Job> remoteJobs = new List<Job> ();
            foreach (JobServerStatus serverState in remoteStates)
            {
                foreach (Job job in serverState.Jobs)
                {
                    Job localJob = GetLocalJobToBeSynchronized (job);
                    if (localJob == null)
                    {
                        continue;
                    }
                    // The thread receives the results of Clone, not the Job objects held in
                    // serverState.Jobs.
                    remoteJobs.Add ((Job) job.Clone());
                }
            }
            if (remoteJobs.Count == 0)
            {
                return false;
            }
            isRunning = true;
            Thread t = ThreadFactory.GetInstance().CreateSafeThread ("Job Status Synchronizer", Run);
            t.Start (remoteJobs);
        }
        return true;
    }
    
    private void Run (object jobList)
    {
        try
        {
            this.callCount += 1;
            List<Job> remoteJobs = (List<Job>) jobList;
            // Every pass after the first on this instance waits 5000 ms before the re-check below,
            // which drops jobs whose local record no longer qualifies.
            if (this.callCount > 1)
            {
                Thread.Sleep (5000);
            }
            List<Job> editedJobs = new List<Job>();
            lock (this.localJobDatabase)
            {
                foreach (Job remoteJob in remoteJobs)
                {
                    Job notEditableJob = GetLocalJobToBeSynchronized (remoteJob);
                    if (notEditableJob == null)
                    {
                        continue;
                    }
                    LogSynchronization (notEditableJob, remoteJob);
                    editedJobs.Add (remoteJob);
                }
            }
            // Handlers are called outside the database lock, and each event is built from the
            // remote job.
            foreach (Job editedJob in editedJobs)
            {
                statusChangedHandler.JobStatusChanged (new JobStatusChangedEvent (editedJob));
            }            
        }
        catch (Exception ex)
        {
            Logger.Error (ex.ToString());
        }
        finally
        {
            this.isRunning = false;
        }
    }
    
    /// <summary>
    /// Returns the local record only when it exists, its status differs from the remote one, the
    /// remote job has ended, and the local status is Starting or Running. A remote job that has not
    /// ended never qualifies, and neither does a local record already in a final state.
    /// </summary>
    private Job GetLocalJobToBeSynchronized (Job remoteJob)
    {
        Job localJob = this.localJobDatabase.GetJob (remoteJob.Guid);
        if (localJob == null)
        {
            return null;
        }
        if (localJob.Status == remoteJob.Status)
        {
            return null;
        }
        if (!remoteJob.HasEnded)
        {
            return null;
        }
        if (localJob.Status != JobStatus.Starting && localJob.Status != JobStatus.Running)
        {
            return null;
        }
        return localJob;
    }
    
    private void LogSynchronization (Job localJob, Job remoteJob)
    {
        string msg = "Inconsistent state of '" + localJob.Name + "' : ";
        msg +=  "local = " + JobServerEnums.DisplayString (localJob.Status) + " ";
        msg +=  "remote = " + JobServerEnums.DisplayString (remoteJob.Status) + " ";
        msg +=  "--> synchronizing";
        Logger.Warning (msg);
    }
    // +----------------------------------------------------------------+
    // | Data                                                           |
    // +----------------------------------------------------------------+

    private IJobDatabase localJobDatabase;

    private IJobStatusChangedHandler statusChangedHandler;
    
    private bool isRunning;

    private long callCount;
}
}
