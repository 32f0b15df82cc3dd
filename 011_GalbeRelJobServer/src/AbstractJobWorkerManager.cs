/*
 * Keeps one worker per job, keyed by the job's Guid, and manages each worker's lifetime.
 * ProcessJobs asks the subclass for a worker for each job, and StartWorker registers it and starts
 * it with the server's file manager. JobStatusChanged disposes the worker once the subclass treats
 * the new status as disposable. A CleanupThread, built in the constructor and started by Start,
 * periodically disposes workers whose job has ended. Dispose disposes that loop first and then
 * every registered worker, while DisposeWorker and CleanupWorkers lock on the shared registry.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.JobServer.Persistence;

namespace GalbeRel.JobServer {

/// <summary>
/// C is the configuration type exposed by the job server J, which also supplies the file manager
/// handed to each started worker.
/// </summary>
public abstract class AbstractJobWorkerManager<C, J> : IJobWorkerManager, IJobStatusChangedHandler
where C : JobServerConfiguration
where J : AbstractJobServer<C>
{
    private J jobServer;
    
    /// <summary>
    /// Maps a job's Guid to its worker; it is filled by StartWorker and read by GetWorker,
    /// CleanupWorkers and Dispose.
    /// </summary>
    private ObjectRegistry<Guid, IJobWorker> workerRegistry;
    
    internal AbstractJobWorkerManager(J jobServer)
    {
        this.jobServer = jobServer;
        this.workerRegistry = new ObjectRegistry<Guid, IJobWorker> ();
        // The cleanup loop is only created here and does not run until Start is called.
        this.cleanupThread = new CleanupThread (this);
    }

    public virtual void Dispose ()
    {
        try
        {
            // The loop is disposed and cleared first, so a later Dispose or Start finds null and
            // skips it.
            if (cleanupThread != null)
            {
                cleanupThread.Dispose();
                cleanupThread = null;
            }
            if (workerRegistry != null)
            {
                List<IJobWorker> workers = workerRegistry.Objects;
                // If any worker's Dispose throws, this loop ends there, and the exception is
                // caught and logged below.
                foreach (IJobWorker worker in workers)
                {
                    worker.Dispose ();
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error (ex.ToString());
        }
    }

    public virtual bool Start ()
    {
        if (cleanupThread != null)
        {
            cleanupThread.Start();
        }
        // Always reports success, whether or not a cleanup loop exists.
        return true;
    }
    
    public virtual void ProcessJobs (List<Job> jobs)
    {
        foreach (Job job in jobs)
        {
            // A null worker means the subclass could not place the job now, so the job is skipped
            // and nothing is registered for it.
            IJobWorker jobWorker = CreateAvailableWorker (job);
            if (jobWorker != null)
            {
                StartWorker (jobWorker);
            }
        }
    }
    
    protected abstract IJobWorker CreateAvailableWorker (Job job);
    
    public ObjectRegistry<Guid, IJobWorker> WorkerRegistry
    {
        get { return this.workerRegistry; }
    }
    
    public IJobWorker GetWorker (Guid jobGuid)
    {
        return this.workerRegistry.GetObject (jobGuid);
    }
    
    protected C JobServerConfiguration
    {
        get 
        {
            if (this.jobServer == null)
            {
                // Without a job server the result is default(C), which is null because C is
                // constrained to a class.
                return default (C);
            }
            return this.jobServer.Configuration; 
        }
    }

    protected IJobServer JobServer
    {
        get { return this.jobServer; }
    }
    
    protected virtual bool StartWorker (IJobWorker jobWorker)
    {
        // Registration comes before Start, so GetWorker, and with it JobStatusChanged, can already
        // find the worker while it starts.
        this.workerRegistry.Register (jobWorker.Job.Guid, jobWorker);
        return jobWorker.Start (this.FileManager, jobServer);
    }

    protected IJobFileManager FileManager
    {
        get 
        { 
            return this.jobServer.FileManager; 
        }
    }
    
    /// <summary>
    /// Returns false only when no worker is registered for the Guid; a Dispose that throws is
    /// logged and still yields true.
    /// </summary>
    private bool DisposeWorker (Guid jobGuid)
    {
        try
        {
            lock (workerRegistry)
            {
                IJobWorker worker = GetWorker (jobGuid);
                if (worker == null)
                {
                    return false;
                }
                worker.Dispose();
            }
        }
        catch (Exception ex)
        {
            Logger.Error (ex.ToString());
        }
        return true;
    }
    
    protected virtual bool WorkerCanBeDisposed (JobStatus newStatus)
    {
        return JobServerEnums.IsFinalizedState (newStatus);
    }
    
    public bool JobStatusChanged (JobStatusChangedEvent jobStatusChangedEvent)
    {
        // Returns true for a status that does not free the worker, and otherwise the result of
        // DisposeWorker, so false means a disposable status arrived for a job with no registered
        // worker.
        return !WorkerCanBeDisposed (jobStatusChangedEvent.NewStatus) || DisposeWorker (jobStatusChangedEvent.JobGuid);
    }
    
    // +----------------------------------------------------------------+
    // | Cleanup                                                        |
    // +----------------------------------------------------------------+
    
    internal class CleanupThread : BackgroundLoop
    {
        private AbstractJobWorkerManager<C, J> workerMgr;
        
        internal CleanupThread (AbstractJobWorkerManager<C, J> workerMgr) : base (30) 
        {
            this.workerMgr = workerMgr;
        }
        
        protected override bool Action ()
        {
            // A nonzero count means workers for already ended jobs were still registered, and this
            // is logged as orphaned workers.
            if (workerMgr.CleanupWorkers() != 0)
            {
                Logger.Warning ("Found orphaned job workers - cleaned up");
            }
            return true;
        }
    }
    
    public virtual int CleanupWorkers ()
    {
        // Ended workers are gathered first and disposed in a second pass, so the registry's
        // Objects list is not walked while workers are being disposed; both passes hold the same
        // registry lock as DisposeWorker.
        List<IJobWorker> disposedWorkers = new List<IJobWorker>();
        lock (workerRegistry)
        {
            foreach (IJobWorker worker in workerRegistry.Objects)
            {
                if (worker.Job.HasEnded)
                {
                    disposedWorkers.Add(worker);
                }
            }
            foreach (IJobWorker worker in disposedWorkers)
            {
                worker.Dispose();
            }
        }
        return disposedWorkers.Count;
    }

    // +----------------------------------------------------------------+
    // | Data                                                           |
    // +----------------------------------------------------------------+

    private CleanupThread cleanupThread;
}
}
