/*
 * Runs a service that watches one or more job staging areas, each handled by an area manager that
 * submits jobs to a job server, and routes finished jobs back to the area that owns them. Finished
 * jobs are detected in two ways, both ending in ProcessJob. One is status-change messages received
 * by a listener when messaging is enabled; the other is a background loop that polls the job
 * server's job list. Submission and completion are raised again as JobSubmittedEvent and
 * JobFinishedEvent. Components are built in InitializeComponents, started in StartComponents, and
 * torn down under the same lock that ProcessJob holds.
 */
using System;
using System.Collections.Generic;
using System.IO;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.JobServer.Proxies;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Staging
{
    public class JobStagingManager : AbstractAutomationServiceServer<JobStagingConfiguration>, IJobStagingManager, IJobStatusChangedHandler
    {
        /// <summary>
        /// Polling fallback: each pass fetches every job from the server and offers it to
        /// ProcessJob, which ignores unfinished jobs and jobs that no area owns.
        /// </summary>
        internal class JobResultSynchronizer : BackgroundLoop
        {
            // attributes
            private IJobServer jobServer;
            private JobStagingManager jobStagingManager;

            internal JobResultSynchronizer(IJobServer jobServer, JobStagingManager jobStagingManager, int sleepIntervalInSeconds)
                : base(sleepIntervalInSeconds)
            {
                this.jobServer = jobServer;
                this.jobStagingManager = jobStagingManager;
            }

            protected override bool Action()
            {
                List<Job> jobs = jobServer.GetJobList();

                foreach (Job job in jobs)
                {
                    // ask job staging manager if finished so it can download result data
                    if (jobStagingManager.ProcessJob(job.Guid, job.Status))
                    {
                        Logger.Information("Staged job '" + job.Name + "' processed in synchronization thread");
                    }
                }

                return true;
            }
        }

        public event JobSubmittedHandler JobSubmittedEvent;
        public event JobFinishedHandler JobFinishedEvent;

        /// <summary>
        /// Private, so construction goes through CreateInstance, which validates first.
        /// </summary>
        private JobStagingManager(JobStagingConfiguration configuration, string displayName, IJobServer jobServer, bool enableMessaging)
            : base("JobStagingManager", displayName, configuration)
        {
            this.jobServer = jobServer;
            this.enableMessaging = enableMessaging;
            jobStagingAreaManagers = new List<IJobStagingAreaManager>();
        }

        /// <summary>
        /// Builds a messaging proxy to the configured job server endpoint and turns messaging on.
        /// </summary>
        public static JobStagingManager CreateInstance(JobStagingConfiguration configuration)
        {
            IJobServer jobServer = Singleton<DefaultProxyFactory<IJobServer, JobServerMessagingProxy>>.GetInstance().CreateProxy(configuration.JobServerEndPoint);

            return CreateInstance(configuration, "GalbeRel Job Staging", jobServer, true);
        }

        /// <summary>
        /// Returns null instead of an instance when the configuration fails IsValid or no job
        /// server is given.
        /// </summary>
        public static JobStagingManager CreateInstance(JobStagingConfiguration configuration, string displayName, IJobServer jobServer, bool enableMessaging)
        {
            JobStagingManager jobStagingManager = null;

            if (JobStagingConfiguration.IsValid(configuration) && jobServer != null)
            {
                jobStagingManager = new JobStagingManager(configuration, displayName, jobServer, enableMessaging);
            }

            return jobStagingManager;
        }

        /// <summary>
        /// The listener must be created before the area managers. Each area manager receives
        /// CallbackAddress, which is cached on first read, so a listener created later would leave
        /// them with the generated jobstagingmanager: address instead of the listener's endpoint.
        /// Area configurations whose manager cannot be created are skipped.
        /// </summary>
        protected override bool InitializeComponents(JobStagingConfiguration configuration)
        {
            if (enableMessaging)
            {
                statusChangedListener = JobStatusChangedListener.CreateInstance(DisplayName, this, Singleton<DefaultListenerFactory>.GetInstance());
            }

            // Call the factory to create the real thing!
            foreach (JobStagingAreaConfiguration jobStagingAreaConfiguration in configuration.JobStagingAreaConfigurations)
            {
                JobStagingAreaManager jobStagingAreaManager = JobStagingAreaManager.CreateInstance(jobStagingAreaConfiguration,
                                                                                                   jobServer,
                                                                                                   CallbackAddress,
                                                                                                   configuration.PollingIntervalInSeconds,
                                                                                                   new JobSubmittedHandler(OnJobSubmitted));
                if (jobStagingAreaManager != null)
                {
                    jobStagingAreaManagers.Add(jobStagingAreaManager);
                }
            }

            synchronizer = new JobResultSynchronizer(jobServer, this, configuration.PollingIntervalInSeconds);

            return true;
        }

        /// <summary>
        /// The listener starts first, then each area manager in order. The first manager that fails
        /// to start makes the method return false, leaving the earlier managers running and the
        /// synchronizer not started.
        /// </summary>
        protected override bool StartComponents()
        {
            if (statusChangedListener != null)
            {
                statusChangedListener.Start();
            }

            foreach (JobStagingAreaManager jobStagingAreaManager in jobStagingAreaManagers)
            {
                if (!jobStagingAreaManager.Start())
                {
                    return false;
                }
            }

            if (synchronizer != null)
            {
                synchronizer.Start();
            }

            return true;
        }

        /// <summary>
        /// Runs under the same lock as ProcessJob, so no finished-job processing runs during
        /// teardown. The polling loop goes first, then the area managers are stopped and dropped,
        /// then the listener is disposed.
        /// </summary>
        protected override void DisposeComponents()
        {
            lock (this)
            {
                if (synchronizer != null)
                {
                    synchronizer.Dispose();
                    synchronizer = null;
                }

                foreach (JobStagingAreaManager jobStagingAreaManager in jobStagingAreaManagers)
                {
                    jobStagingAreaManager.Stop();
                }

                jobStagingAreaManagers.Clear();

                if (statusChangedListener != null)
                {
                    statusChangedListener.Dispose();
                    statusChangedListener = null;
                }
            }
        }

        public List<IJobStagingAreaManager> JobStagingAreaManagers
        {
            get
            {
                return jobStagingAreaManagers;
            }
        }

        /// <summary>
        /// This is the listener's endpoint when messaging is enabled; otherwise it is a unique
        /// jobstagingmanager: string built from a new Guid. The first value read is kept for the
        /// object's lifetime.
        /// </summary>
        public string CallbackAddress
        {
            get
            {
                if (callbackAddress == null)
                {
                    if (statusChangedListener != null)
                    {
                        callbackAddress = statusChangedListener.MessageEndPoint.ToString();
                    }
                    else
                    {
                        callbackAddress = "jobstagingmanager:" + Guid.NewGuid().ToString();
                    }
                }

                return callbackAddress;
            }
        }

        /// <summary>
        /// Returns the first area manager, in configuration order, whose IsOwner accepts the job;
        /// null for a null job or when no manager claims it.
        /// </summary>
        public IJobStagingAreaManager GetJobStagingManager(Job job)
        {
            IJobStagingAreaManager jobStagingAreaManager = null;

            if (job != null)
            {
                foreach (IJobStagingAreaManager jobStagingManager in jobStagingAreaManagers)
                {
                    if (jobStagingManager.IsOwner(job))
                    {
                        jobStagingAreaManager = jobStagingManager;
                        break;
                    }
                }
            }

            return jobStagingAreaManager;
        }

        /// <summary>
        /// Entry point for messages arriving through the status listener.
        /// </summary>
        public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
        {
            return ProcessJob(jobStatusChangedEvent.JobGuid, jobStatusChangedEvent.NewStatus);
        }

        // similar to JobStatusChanged(), but takes the job guid and status for parameters
        internal bool ProcessJob(Guid jobGuid, JobStatus jobStatus)
        {
            // Non-final states return false before the lock is taken. Otherwise the job is
            // reloaded from the server and handed to its owning area manager, and JobFinishedEvent
            // is raised, all inside the lock, which serializes the listener and the polling loop.
            // True means an area manager handled the job.
            if (!JobServerEnums.IsFinalizedState(jobStatus))
            {
                return false;
            }

            bool result = false;
            lock (this)
            {
                Job job = jobServer != null ? jobServer.GetJob(jobGuid) : null;
                IJobStagingAreaManager jobStagingAreaManager = GetJobStagingManager(job);
                if (jobStagingAreaManager != null)
                {
                    jobStagingAreaManager.ProcessFinishedJob(job);
                    if (JobFinishedEvent != null)
                    {
                        JobFinishedEvent(job);
                    }
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Passed to each area manager as its submit callback and forwarded to JobSubmittedEvent
        /// subscribers, if there are any.
        /// </summary>
        public void OnJobSubmitted(FileSystemInfo jobData, Job job)
        {
            if (JobSubmittedEvent != null)
            {
                JobSubmittedEvent(jobData, job);
            }
        }

        #region Attributes

        // arguments
        private IJobServer jobServer;
        private bool enableMessaging;

        // workers
        private JobStatusChangedListener statusChangedListener;
        /// <summary>
        /// Filled in InitializeComponents and cleared in DisposeComponents; the same list is
        /// exposed by JobStagingAreaManagers.
        /// </summary>
        private List<IJobStagingAreaManager> jobStagingAreaManagers;
        private JobResultSynchronizer synchronizer;

        // miscellaneous
        private string callbackAddress;


        #endregion
    }
}
