/*
 * Decides which worker class runs a job on this machine and enforces run limits. For each job,
 * CreateAvailableWorker picks the factory candidate with the longest supported job type and checks
 * the job's parameters. It then refuses the job if the job type's concurrency limit, or that of
 * any required resource, is already reached; the base class registers and starts whatever it
 * returns. Each cleanup pass first kills active jobs that have exceeded their maximum runtime,
 * then lets the base class dispose workers whose jobs ended. Counts and kills scan the shared
 * worker registry under its lock.
 */
using System;
using System.Collections.Generic;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Collections;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.JobServer.Standalone.ApplicationManager;
using GalbeRel.JobServer.States;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Standalone
{
    public class StandaloneJobWorkerManager : AbstractJobWorkerManager<StandaloneJobServerConfiguration, StandaloneJobServer>
    {
        private StandaloneJobWorkerFactory workerFactory;
        /// <summary>
        /// One application manager, shared with every application-based worker this manager hands
        /// out.
        /// </summary>
        private IApplicationManager applicationManager;

        internal StandaloneJobWorkerManager(StandaloneJobServer jobServer)
            : base(jobServer)
        {
            this.workerFactory = Singleton<StandaloneJobWorkerFactory>.GetInstance();
            this.applicationManager = new ApplicationManager.ApplicationManager();
        }

        /// <summary>
        /// Active workers are killed before the base disposal, which then stops the cleanup thread
        /// and disposes every worker.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                lock (WorkerRegistry)
                {
                    List<IJobWorker> workers = this.WorkerRegistry.Objects;
                    foreach (IJobWorker worker in workers)
                    {
                        if (worker.Job.IsActive)
                        {
                            // Worker should clean up - make sure it does
                            worker.Kill();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.Error(e.ToString());
            }
            base.Dispose();
        }

        public IApplicationManager ApplicationManager
        {
            get { return applicationManager; }
        }

        /// <summary>
        /// Find best suited worker
        /// </summary>
        public IStandaloneJobWorker FindBestWorker(Job job, StandaloneJobServerConfiguration configuration)
        {
            // Candidates are new instances from the factory for this job and configuration; an
            // empty list means no worker class supports the job.
            List<IStandaloneJobWorker> workers = this.workerFactory.CreateInstances(job, configuration);
            if (workers.Count == 0)
            {
                return null;
            }

            IStandaloneJobWorker bestWorker = null;

            // Strict greater-than keeps the first worker among equal lengths. Example: candidates
            // supporting "abc" and "abcdef" give lengths 3 and 6, so the second wins. A candidate
            // whose type is empty never wins, because 0 is not greater than 0.
            int bestJobTypeLength = 0;
			foreach (IStandaloneJobWorker jobWorker in workers)
            {
                // Find the worker with the job type that is most specific (longest)
                string supportedJobType = jobWorker.SupportingJobType;
                int jobTypeLength = supportedJobType.Length;
                if (jobTypeLength > bestJobTypeLength)
                {
                    bestWorker = jobWorker;
                    bestJobTypeLength = jobTypeLength;
                }
            }

            // Reached when every candidate has an empty supporting job type.
            if (bestWorker == null)
            {
                return null;
            }

            // Check job parameters for unsupported flags
            if (job != null)
            {
                // A null job skips the parameter check. Otherwise a rejected parameter set makes
                // the whole lookup fail instead of falling back to a shorter match.
                CanHandleJobResult result = bestWorker.CanHandle(job.Parameters, configuration);
                if (!result.CanHandle)
                {
                    return null;
                }
            }

			return bestWorker;
        }

        protected override IJobWorker CreateAvailableWorker(Job job)
        {
            // Locks the manager so two jobs are not checked against the limits at the same moment;
            // the counts only see workers already in the registry.
            lock (this)
            {
                // Find best suited worker...
                IStandaloneJobWorker jobWorker = FindBestWorker(job, this.JobServerConfiguration);
                if (jobWorker == null)
                {
                    // Not suitable for us
                    return null;
                }

                // Found one. Enough running jobs? No more than one job of a certain job type should
                // be running simultaneously...
                string supportedJobType = jobWorker.SupportingJobType;
                JobTypeConfiguration jobTypeConfiguration = this.JobServerConfiguration.GetJobTypeConfiguration(supportedJobType);
                if (jobTypeConfiguration != null)
                {
                    int numberOfRunningJobs = CountActiveWorkersForSupportedJobType(supportedJobType);
                    // Example: with MaxNumberConcurrentInstances 2 and two active workers of this
                    // type, 2 >= 2, so null is returned and the job is not started in this round.
                    if (numberOfRunningJobs >= jobTypeConfiguration.MaxNumberConcurrentInstances)
                    {
                        // Already running enough of this job type - wait for a bit
                        Logger.Information("Already running " + numberOfRunningJobs + " jobs of type " + supportedJobType + " - waiting");
                        return null;
                    }
                }
                else
                {
                    // Without a job type entry no type limit applies, but the resource limits
                    // below still do.
                    Logger.Warning("No configuration found for job type '" + supportedJobType + "'");
                }

                // See if resources are available
                foreach (ResourceConfiguration resource in jobWorker.RequiredResources)
                {
                    // Every required resource must have a free slot; a single full resource is
                    // enough to return null.
                    int numberOfActiveWorkers = CountActiveWorkersForResource(resource.ResourceType);
                    if (numberOfActiveWorkers >= resource.MaxNumberConcurrentInstances)
                    {
                        // No resource available at the moment
                        return null;
                    }
                }

                if (jobWorker is AbstractApplicationJobWorker)
                {
                    ((AbstractApplicationJobWorker)jobWorker).ApplicationManager = applicationManager;
                }
                // Startup a worker
                Logger.Information("Using worker '" + jobWorker.GetType() + "' for job type '" + job.Type + "'");
                // The worker is not registered yet; the base StartWorker registers and starts it.
                return jobWorker;
            }
        }
        
        /// <summary>
        /// Kills active jobs that have run past their limit; the scan finishes before any Kill is
        /// called.
        /// </summary>
        private void KillOverdueJobs()
        {
            lock (this.WorkerRegistry)
            {
                List<IJobWorker> workersToKill = new List<IJobWorker>();

                foreach (IJobWorker jobWorker in this.WorkerRegistry.Objects)
                {
                    Job job = jobWorker.Job;
                    if (job.IsActive)
                    {
                        int maxRuntimeInSeconds = job.MaxRuntimeInSeconds;
                        // Zero on the job means it has no limit of its own, so the job type's
                        // limit is used instead. If that is also zero, the job is never killed for
                        // runtime.
                        if (maxRuntimeInSeconds == 0)
                        {
                            IStandaloneJobWorker standaloneJobWorker = jobWorker as IStandaloneJobWorker;
                            if (standaloneJobWorker != null)
                            {
                                // Check job type
                                JobTypeConfiguration jobTypeConfiguration = this.JobServerConfiguration.GetJobTypeConfiguration(standaloneJobWorker.SupportingJobType);
                                if (jobTypeConfiguration != null)
                                {
                                    maxRuntimeInSeconds = jobTypeConfiguration.MaxRuntimeInSeconds;
                                }
                            }
                        }

                        if (maxRuntimeInSeconds != 0)
                        {
                            // Example: with a 600-second limit, a job started 11 minutes ago has
                            // 660 seconds elapsed, which is more than 600, so it is killed.
                            // StartDate is compared with local time.
                            TimeSpan timeElapsed = System.DateTime.Now - job.StartDate;
                            if (timeElapsed.TotalSeconds > maxRuntimeInSeconds)
                            {
                                Logger.Error("Job '" + job.Name + "' running for more than " + maxRuntimeInSeconds + " seconds - killing");
                                workersToKill.Add(jobWorker);
                            }
                        }
                    }
                }

                // Kill overdue jobs...
                foreach (IJobWorker jobWorker in workersToKill)
                {
                    jobWorker.Kill();
                }
            }
        }

        /// <summary>
        /// Runs on each pass of the base cleanup thread. Exceptions are logged and 0 is returned,
        /// so a failing pass does not propagate out of CleanupWorkers.
        /// </summary>
        public override int CleanupWorkers()
        {
            try
            {
                // Killing comes first, so a killed job that has already ended can be disposed in
                // the same pass.
                KillOverdueJobs();

                return base.CleanupWorkers();
            }
            catch (System.Exception e)
            {
                Logger.Error(e.ToString());
            }
            return 0;
        }

        public KillJobResult KillJob(Guid jobGuid)
        {
            lock (this.WorkerRegistry)
            {
                IJobWorker jobWorker = this.GetWorker(jobGuid);
                if (jobWorker != null)
                {
                    // Every registered worker is cast to IStandaloneJobWorker here. The kill
                    // outcome is returned with true as the second flag; a guid with no worker gets
                    // the default result.
                    bool killed = ((IStandaloneJobWorker)jobWorker).Kill();
                    return new KillJobResult(killed, true);
                }
            }
            return new KillJobResult();
        }

        internal int CountActiveWorkersForSupportedJobType(string supportedJobType)
        {
            int activeWorkers = 0;
            lock (this.WorkerRegistry)
            {
                foreach (IJobWorker jobWorker in this.WorkerRegistry.Objects)
                {
                    if (jobWorker.Job.IsActive)
                    {
                        IStandaloneJobWorker standaloneWorker = jobWorker as IStandaloneJobWorker;
                        // Only active jobs count, and job types are compared ignoring case.
                        if (standaloneWorker != null && Strings.EqualsIgnoreCase(standaloneWorker.SupportingJobType, supportedJobType))
                        {
                            activeWorkers++;
                        }
                    }
                }
            }
            return activeWorkers;
        }

        private int CountActiveWorkersForResource(string resourceType)
        {
            int activeWorkers = 0;
            lock (this.WorkerRegistry)
            {
                foreach (IJobWorker jobWorker in this.WorkerRegistry.Objects)
                {
                    if (jobWorker.Job.IsActive)
                    {
                        IStandaloneJobWorker standaloneWorker = jobWorker as IStandaloneJobWorker;
                        // A worker counts once for each resource type it requires, and only while
                        // its job is active.
                        if (standaloneWorker != null && standaloneWorker.RequiredResources.ContainsKey(resourceType))
                        {
                            activeWorkers++;
                        }
                    }
                }
            }
            return activeWorkers;
        }
    }
}
