using System;
using System.Collections.Generic;
using GalbeRel.JobServer.Types;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Standalone.ApplicationManager;

namespace GalbeRel.JobServer.Standalone
{
    /// <summary>
    /// Job worker manager specialized for the Standalone service.
    /// </summary>
    public class StandaloneJobWorkerManager : AbstractJobWorkerManager<StandaloneJobServerConfiguration, StandaloneJobServer>
    {
        private StandaloneJobWorkerFactory workerFactory;
        private IApplicationManager applicationManager;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="jobServer">The job server.</param>
        internal StandaloneJobWorkerManager(StandaloneJobServer jobServer)
            : base(jobServer)
        {
            workerFactory = Singleton<StandaloneJobWorkerFactory>.GetInstance();
            applicationManager = new GalbeRel.JobServer.Standalone.ApplicationManager.ApplicationManager();
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                lock(WorkerRegistry)
                {
                    List<IJobWorker> workers = WorkerRegistry.Objects;
                    foreach (IJobWorker worker in workers)
                    {
                        // Only workers whose jobs are still active are killed. A failure stops
                        // killing the remaining workers, but base disposal still runs.
                        if (worker.Job.IsActive)
                        {
                            worker.Kill();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
            base.Dispose();
        }

        /// <summary>
        /// Gets the ApplicationManager instance for this worker manager.
        /// </summary>
        public IApplicationManager ApplicationManager
        {
            get { return applicationManager; }
        }

        /// <summary>
        /// Finds the best worker among the available job worker types
        /// of the factory, based on the job worker type, job type, and available resources.
        /// </summary>
        /// <param name="job">The Job for which to find a worker.</param>
        /// <param name="configuration">The StandaloneJobServer configuration.</param>
        /// <returns>The job worker, or null if not found.</returns>
        public IStandaloneJobWorker FindBestWorker(Job job, StandaloneJobServerConfiguration configuration)
        {
            List<IStandaloneJobWorker> workers = workerFactory.CreateInstances(job, configuration);
            if (workers.Count == 0)
            {
                return null;
            }

            IStandaloneJobWorker bestWorker = null;
            int bestWorkerScore = 0;

            // For each matching job worker, select the one with the best (longest) supporting job type
            foreach (IStandaloneJobWorker worker in workers)
            {
                string supportingJobType = worker.SupportingJobType;
                // The score is the length of the supporting job type, so the most specific
                // (longest) match wins. With ties, the first worker wins because the comparison is
                // strict. A worker with an empty supporting type scores 0 and is never chosen.
                int score = supportingJobType.Length;
                if (score > bestWorkerScore)
                {
                    bestWorker = worker;
                    bestWorkerScore = score;
                }
            }

            // Check that this worker can handle the job;
            // the worker can refuse a supported job depending on job parameters.
            if (bestWorker == null || (job != null && !bestWorker.CanHandle(job.Parameters, configuration).CanHandle))
            {
                return null;
            }

            return bestWorker;
        }

        /// <summary>
        /// Creates a job worker that can run the specified job, or null if none is available.
        /// </summary>
        /// <param name="job">The job to run.</param>
        /// <returns>A new job worker, or null if no worker is available.</returns>
        protected override IJobWorker CreateAvailableWorker(Job job)
        {
            // Holding the lock across the count and the return keeps two concurrent calls from
            // both passing the same limit check.
            lock (this)
            {
                IStandaloneJobWorker worker = FindBestWorker(job, JobServerConfiguration);
                if (worker == null)
                {
                    return null;
                }

                // Check the number of total instances of the worker's supporting job type
                string supportingJobType = worker.SupportingJobType;
                JobTypeConfiguration jobTypeConfig = JobServerConfiguration.GetJobTypeConfiguration(supportingJobType);
                if (jobTypeConfig != null)
                {
                    int concurrentInstances = CountActiveWorkersForSupportedJobType(supportingJobType);
                    // With a limit of 2 and two active workers of this type, the job waits. A
                    // limit of 0 always blocks the type.
                    if (concurrentInstances >= jobTypeConfig.MaxNumberConcurrentInstances)
                    {
                        Logger.Information("Already running " + concurrentInstances
                            + " jobs of type " + supportingJobType + " - waiting");
                        return null;
                    }
                }
                else
                {
                    // With no job type configuration there is no concurrency limit for the type,
                    // and the job is allowed through.
                    Logger.Warning("No configuration found for job type '" + supportingJobType + "'");
                }

                // Check availability of each required resource
                foreach (ResourceConfiguration resourceConfig in worker.RequiredResources)
                {
                    int concurrentInstances = CountActiveWorkersForResource(resourceConfig.ResourceType);
                    // Every active worker that lists the resource counts as one use, regardless of
                    // how much of it that worker takes.
                    if (concurrentInstances >= resourceConfig.MaxNumberConcurrentInstances)
                    {
                        return null;
                    }
                }

                // Application workers share this manager's single ApplicationManager instance.
                if (worker is AbstractApplicationJobWorker)
                {
                    ((AbstractApplicationJobWorker)worker).ApplicationManager = applicationManager;
                }

                Logger.Information("Using worker '" + worker.GetType() + "' for job type '" + job.Type + "'");
                return worker;
            }
        }

        private void KillOverdueJobs()
        {
            lock (WorkerRegistry)
            {
                List<IJobWorker> killWorkers = new List<IJobWorker>();

                // Find overdue jobs to kill
                foreach (IJobWorker worker in WorkerRegistry.Objects)
                {
                    Job job = worker.Job;
                    if (job.IsActive)
                    {
                        int maxRuntime = job.MaxRuntimeInSeconds;
                        // A maximum runtime of 0 on the job means unset, so the job type's limit
                        // is used instead. If that is also 0, the job is never killed for running
                        // too long.
                        if (maxRuntime == 0)
                        {
                            // The job is not configured with a Max Runtime - check job type configuration
                            IStandaloneJobWorker jobWorker = worker as IStandaloneJobWorker;
                            if (jobWorker != null)
                            {
                                JobTypeConfiguration jobTypeConfig = JobServerConfiguration
                                    .GetJobTypeConfiguration(jobWorker.SupportingJobType);
                                if (jobTypeConfig != null)
                                {
                                    maxRuntime = jobTypeConfig.MaxRuntimeInSeconds;
                                }
                            }
                        }

                        if (maxRuntime != 0)
                        {
                            TimeSpan runTime = DateTime.Now - job.StartDate;
                            // The runtime is measured against local time, using the job's start
                            // date.
                            if (runTime.TotalSeconds > maxRuntime)
                            {
                                Logger.Error("Job '" + job.Name + "' running for more than "
                                    + maxRuntime + " seconds - killing");
                                // Workers are collected first and killed after the loop, so the
                                // registry is not changed while it is being enumerated.
                                killWorkers.Add(worker);
                            }
                        }
                    }
                }
                
                // Kill the overdue jobs
                foreach (IJobWorker worker in killWorkers)
                {
                    worker.Kill();
                }
            }
        }

        /// <summary>
        /// Clean-up finished and aborted job workers and kills overdue jobs.
        /// </summary>
        /// <returns>The number of deleted job workers.</returns>
        public override int CleanupWorkers()
        {
            try
            {
                // Kill overdue jobs
                KillOverdueJobs();
                // Overdue jobs are killed before cleanup, so workers killed here can be removed in
                // the same pass.
                return base.CleanupWorkers();
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Kills the worker for the specified job, if it exists.
        /// </summary>
        /// <param name="jobGuid">The job guid.</param>
        /// <returns>KillJobResult indicating if the kill message could be dispatched.</returns>
        public KillJobResult KillJob(Guid jobGuid)
        {
            lock(WorkerRegistry)
            {
                IJobWorker worker = GetWorker(jobGuid);
                if (worker != null)
                {
                    bool result = worker.Kill();
                    // The first flag reports what Kill returned, and the second means a worker for
                    // the guid was found. With no matching worker, the default result is returned.
                    return new KillJobResult(result, true);
                }
            }

            return new KillJobResult();
        }

        // ========== Private methods

        internal int CountActiveWorkersForSupportedJobType(string supportedJobType)
        {
            int result = 0;
            lock(WorkerRegistry)
            {
                foreach (IJobWorker worker in WorkerRegistry.Objects)
                {
                    if (worker.Job.IsActive)
                    {
                        IStandaloneJobWorker defaultWorker = worker as IStandaloneJobWorker;
                        if (defaultWorker != null
                            && Strings.EqualsIgnoreCase(defaultWorker.SupportingJobType, supportedJobType))
                        {
                            result++;
                        }
                    }
                }
            }
            return result;
        }

        private int CountActiveWorkersForResource(string resourceType)
        {
            int result = 0;
            lock (WorkerRegistry)
            {
                foreach (IJobWorker worker in WorkerRegistry.Objects)
                {
                    if (worker.Job.IsActive)
                    {
                        IStandaloneJobWorker defaultWorker = worker as IStandaloneJobWorker;
                        if (defaultWorker != null
                            && defaultWorker.RequiredResources.ContainsKey(resourceType))
                        {
                            result++;
                        }
                    }
                }
            }
            return result;
        }
    }
}
