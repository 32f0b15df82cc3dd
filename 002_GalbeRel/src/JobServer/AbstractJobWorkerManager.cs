/*
 * Tracks one worker per job, keyed by the job's Guid, and tears workers down when their jobs end.
 * ProcessJobs asks the subclass for a worker through CreateAvailableWorker, then registers it
 * under its job Guid and starts it with the server's file manager. A worker leaves the registry
 * through its own Dispose, which is triggered from two sides: JobStatusChanged, when the new
 * status allows disposal, and a background CleanupThread that sweeps for workers whose job has
 * ended. Start must be called for the sweep to run, and Dispose stops the sweep before disposing
 * the remaining workers.
 */
using System;
using System.Collections.Generic;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.States;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Collections;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer
{
	/// <summary>
	/// Worker management
	/// </summary>
	public abstract class AbstractJobWorkerManager<C, J> : IJobWorkerManager, IDisposable, IJobStatusChangedHandler
        where J : AbstractJobServer<C>
        where C : JobServerConfiguration            
	{
        private J jobServer;
        /// <summary>
        /// Shared by the status handler, the cleanup sweep and subclasses; code that scans or
        /// disposes workers locks on this object.
        /// </summary>
        private ObjectRegistry<System.Guid, IJobWorker> workerRegistry;
        private CleanupThread cleanupThread;

        /// <summary>
        /// Returns null when the job cannot or should not run now; ProcessJobs then skips the job
        /// in this round.
        /// </summary>
        protected abstract IJobWorker CreateAvailableWorker(Job job);

		internal AbstractJobWorkerManager(J jobServer)
		{
            this.jobServer = jobServer;
            this.workerRegistry = new ObjectRegistry<System.Guid, IJobWorker>();
            // Created here, but it does not run until Start is called.
            this.cleanupThread = new CleanupThread(this);
		}

		public virtual void Dispose()
        {
            try
            {
                if (cleanupThread != null)
                {
                    // The sweep is stopped first so that it cannot call CleanupWorkers while the
                    // remaining workers are being disposed.
                    cleanupThread.Dispose();
                    cleanupThread = null;
                }

                if (this.workerRegistry != null)
                {
                    List<IJobWorker> workers = this.workerRegistry.Objects;
                    foreach (IJobWorker worker in workers)
                    {
                        worker.Dispose();
                    }
                }
            }
            catch (System.Exception e)
            {
                // An exception from any worker ends the loop; it is logged and not rethrown to the
                // caller.
                Logger.Error(e.ToString());
            }
		}

        public virtual bool Start()
        {
            if (this.cleanupThread != null)
            {
                this.cleanupThread.Start();
            }

            // Returns true whether or not a cleanup thread exists.
            return true;
        }

        public virtual void ProcessJobs(List<Job> jobs)
        {
            foreach (Job job in jobs)
            {
                // Get a new worker for the job
                IJobWorker jobWorker = CreateAvailableWorker(job);
                if (jobWorker != null)
                {
                    // StartWorker registers the worker under job.Guid before calling its Start, so
                    // GetWorker can already find the worker while it starts. It returns whatever
                    // Start returns, and that result is not used here.
                    StartWorker(jobWorker);
                }
            }
        }

        public ObjectRegistry<System.Guid, IJobWorker> WorkerRegistry
        {
            get { return this.workerRegistry; }
        }

		public IJobWorker GetWorker(Guid jobGuid)
		{
			return this.workerRegistry.GetObject(jobGuid);
		}

        protected C JobServerConfiguration
        {
            // default(C) is null for the class-constrained configuration type when no server is
            // set.
            get { return jobServer != null ? jobServer.Configuration : default(C); }
        }

        protected IJobServer JobServer
        {
            get { return this.jobServer; }
        }

        /// <summary>
		/// Start worker, if the worker needs management
		/// </summary>
		protected virtual bool StartWorker(IJobWorker jobWorker)
		{
            // add to registry
            this.workerRegistry.Register(jobWorker.Job.Guid, jobWorker);

            // and start the worker thread
            return jobWorker.Start(FileManager, jobServer);
		}

        protected IJobFileManager FileManager
        {
            get { return this.jobServer.FileManager; }
        }

        /// <summary>
        /// Remove worker
        /// </summary>
        private bool DisposeWorker(Guid jobGuid)
        {
            // Returns false only when no worker is registered for the guid. It returns true after
            // a dispose, and also when disposing threw and the exception was logged.
            try
            {
                lock (this.workerRegistry)
                {
                    IJobWorker jobWorker = GetWorker(jobGuid);
                    if (jobWorker == null)
                    {
                        // Already removed
                        return false;
                    }

                    // Dispose takes care of worker registration
                    jobWorker.Dispose();
                }
            }
            catch (System.Exception e)
            {
                Logger.Error(e.ToString());
            }
            return true;
        }

        /// <summary>
        /// Subclasses can override this to decide which statuses end a worker's life.
        /// </summary>
        protected virtual bool WorkerCanBeDisposed(JobStatus newStatus)
        {
            // Abstract class just assumes the job can be removed if the job is finalized
            return JobServerEnums.IsFinalizedState(newStatus);
        }
		#region IJobStatusChangedHandler Members

        public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
		{
			// Short-circuits: when the status does not allow disposal, the call returns true
			// without touching the registry. Otherwise it returns DisposeWorker's result, for
			// example false for a finalized status whose worker was already removed.
			return
                !WorkerCanBeDisposed(jobStatusChangedEvent.NewStatus) ||
                this.DisposeWorker(jobStatusChangedEvent.JobGuid);
		}

		#endregion

        /// <summary>
        /// Returns how many workers were disposed; it is 0 when every registered job is still
        /// running.
        /// </summary>
        public virtual int CleanupWorkers()
		{
            // Make sure no jobs have disappeared. Do some cleanup if they have
            List<IJobWorker> deadWorkers = new List<IJobWorker>();
            lock (this.workerRegistry)
            {
                foreach (IJobWorker jobWorker in this.workerRegistry.Objects)
                {
                    // Ended workers are gathered first and disposed in a second loop, so no worker
                    // deregisters itself while Objects is still being enumerated.
                    if (jobWorker.Job.HasEnded)
                    {
                        // Job has disappeared - clean up
                        deadWorkers.Add(jobWorker);
                    }
                }

                foreach (IJobWorker jobWorker in deadWorkers)
                {
                    jobWorker.Dispose();
                }
            }
			return deadWorkers.Count;
		}

        /// <summary>
        /// Clean up workers
        /// </summary>
        internal class CleanupThread : BackgroundLoop
        {
            /// <summary>
            /// The manager whose CleanupWorkers runs on each pass of the loop.
            /// </summary>
            private AbstractJobWorkerManager<C, J> workerMgr;

            internal CleanupThread(AbstractJobWorkerManager<C, J> workerMgr)
                : base(30)
            {
                this.workerMgr = workerMgr;
            }

            protected override bool Action()
            {
                // A nonzero count means some workers whose jobs had ended were still registered,
                // because they had not been removed through JobStatusChanged.
                int count = workerMgr.CleanupWorkers();
                if (count > 0)
                {
                    Logger.Warning("Found orphaned job workers - cleaned up");
                }
                return true;
            }
        }
	}
}
