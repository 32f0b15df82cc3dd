/*
 * Runs the staging service. It creates one staging area manager per configured area, each given
 * the job server, the callback address and a submission callback, and it routes jobs that reach a
 * final state back to the area manager that owns them. Finished jobs arrive along two paths,
 * status-change messages through an optional listener and a polling loop over the server's job
 * list. Both paths meet in ProcessJob, which serializes work with a lock on this instance.
 * Components are built in InitializeComponents, started in StartComponents and torn down in
 * DisposeComponents.
 */
using System;
using System.Collections.Generic;
using System.IO;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Staging {
    public class JobStagingManager : AbstractAutomationServiceServer<JobStagingConfiguration>, IJobStagingManager, IJobStatusChangedHandler {
        private JobSubmittedHandler jobSubmitted;
        private JobFinishedHandler jobFinished;
        
        private JobStatusChangedListener statusChangedListener;

		private IJobServer jobServer;

		private bool enableMessaging;
		
		private List<IJobStagingAreaManager> jobStagingAreaManagers;

		private string callbackAddress;

		private JobResultSynchronizer synchronizer;

		private JobStagingManager(
                    JobStagingConfiguration configuration,
                    string displayName,
                    IJobServer jobServer,
                    bool enableMessaging) :
			base(
				"JobStagingManager",
				displayName,
				configuration) {

            this.jobServer = jobServer;
            this.enableMessaging = enableMessaging;
			this.jobStagingAreaManagers = new List<IJobStagingAreaManager>();
		}

        public static JobStagingManager CreateInstance(
				JobStagingConfiguration configuration) {
					
            // The default factory talks to the job server through a messaging proxy and always
            // enables the status listener.
            IJobServer jobServer = Singleton<DefaultProxyFactory<IJobServer, JobServerMessagingProxy>>.GetInstance().CreateProxy(
                configuration.JobServerEndPoint);

            return CreateInstance(
				configuration,
				"GalbeRel Job Staging",
				jobServer,
                true);
        }

        public static JobStagingManager CreateInstance(
				JobStagingConfiguration configuration,
				string displayName,
				IJobServer jobServer,
				bool enableMessaging) {
				
            JobStagingManager instance = null;
            
			// Returns null for an invalid configuration or when no job server proxy is available.
			if (JobStagingConfiguration.IsValid(configuration) &&
                jobServer != null) {

                instance = new JobStagingManager(
                    configuration,
                    displayName,
                    jobServer,
                    enableMessaging);
            }

            return instance;
        }

        protected override bool InitializeComponents(
                JobStagingConfiguration configuration) {

			// The listener must exist before the loop below reads CallbackAddress, because that
			// property caches its first value and would otherwise settle on a generated address.
			if (enableMessaging) {
                // special communication handler & server
                // to listen to the job server
	            statusChangedListener = JobStatusChangedListener.CreateInstance(
	                DisplayName,
	                this,
	                Singleton<DefaultListenerFactory>.GetInstance());
			}
            
            foreach (JobStagingAreaConfiguration jobStagingAreaConfiguration in
					configuration.JobStagingAreaConfigurations) {
					
				JobStagingAreaManager jobStagingAreaManager =
					JobStagingAreaManager.CreateInstance(
					    jobStagingAreaConfiguration,
					    jobServer,
						CallbackAddress,
						configuration.PollingIntervalInSeconds,
						new JobSubmittedHandler(OnJobSubmitted));
					
				// Areas whose manager cannot be created are skipped rather than failing
				// initialization.
				if (jobStagingAreaManager != null) {
					jobStagingAreaManagers.Add(jobStagingAreaManager);
				}
			}

			// The synchronizer polls at the same interval as the staging areas.
			synchronizer = new JobResultSynchronizer(
				jobServer,
				this,
				configuration.PollingIntervalInSeconds);
			
			return true;
        }
		
        protected override bool StartComponents() {
			if (statusChangedListener != null) {
				statusChangedListener.Start();
			}
			
			foreach (JobStagingAreaManager jobStagingAreaManager in jobStagingAreaManagers) {
				bool jobStagingAreaManagerResult =
					jobStagingAreaManager.Start();
					
                // The first area manager that fails to start aborts startup. The remaining
                // managers and the synchronizer are then not started, while the listener already
                // is.
                if (!jobStagingAreaManagerResult) {
                    return false;
                }
			}
			
			if (synchronizer != null) {
				synchronizer.Start();
			}
			
			return true;
        }
		
        protected override void DisposeComponents() {
			// Taking the same lock as ProcessJob makes disposal wait for a job that is being
			// processed. The synchronizer is disposed first, so it passes no more jobs to managers
			// being stopped.
			lock (this) {
				if (synchronizer != null) {
					synchronizer.Dispose();
					synchronizer = null;
				}
					
				foreach (JobStagingAreaManager jobStagingAreaManager in jobStagingAreaManagers) {
					jobStagingAreaManager.Stop();
				}

				jobStagingAreaManagers.Clear();

				if (statusChangedListener != null) {
	                statusChangedListener.Dispose();
	                statusChangedListener = null;
	            }
			}
        }
        
        #region GalbeRel.JobServer.IJobStagingManager Members
        
        public event JobSubmittedHandler JobSubmittedEvent {
            // Handlers are stored in the plain delegate fields that OnJobSubmitted and ProcessJob
            // invoke.
            add { jobSubmitted = (JobSubmittedHandler) Delegate.Combine(jobSubmitted, value); }
            remove { jobSubmitted = (JobSubmittedHandler) Delegate.Remove(jobSubmitted, value); }
        }

        public event JobFinishedHandler JobFinishedEvent {
            add { jobFinished = (JobFinishedHandler) Delegate.Combine(jobFinished, value); }
            remove { jobFinished = (JobFinishedHandler) Delegate.Remove(jobFinished, value); }
        }
        
		public List<IJobStagingAreaManager> JobStagingAreaManagers {
			get {
				return jobStagingAreaManagers;
			}
		}

        public string CallbackAddress {
            get {
                if (callbackAddress == null) {
                    if (statusChangedListener != null) {
                        // With messaging, the address is the listener's endpoint.
                        callbackAddress = statusChangedListener.MessageEndPoint.ToString();
                    } else {
                        // Without a listener, a unique value of the form jobstagingmanager:
                        // followed by a new GUID is used. Either value is cached for the manager's
                        // lifetime.
                        callbackAddress = "jobstagingmanager:" + Guid.NewGuid();
                    }
                }
                return callbackAddress;
            }
		}


		public IJobStagingAreaManager GetJobStagingManager(
				Job job) {

			IJobStagingAreaManager result = null;

			// Returns the first area manager whose IsOwner accepts the job, or null for a null job
			// or when no manager claims it.
			if (job != null) {
				// iterate over all child executors
				foreach (IJobStagingAreaManager jobStagingAreaManager in jobStagingAreaManagers) {
					
					// and find the corresponding one
					if (jobStagingAreaManager.IsOwner(job)) {
						result = jobStagingAreaManager;
						break;
					}
				}
			}

			return result;
		}
        #endregion

        #region GalbeRel.JobServer.IJobStatusChangedHandler Members

        public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent) {
			return ProcessJob(jobStatusChangedEvent.JobGuid, jobStatusChangedEvent.NewStatus);
        }

		internal bool ProcessJob(Guid jobGuid, JobStatus jobStatus) {
			// Only finalized statuses are acted on, and any other status returns false without a
			// server call.
			if (!JobServerEnums.IsFinalizedState(jobStatus)) {
				return false;
			}

			lock(this) {
				// The job is fetched from the server because the event carries only its GUID and
				// status.
				Job job = jobServer != null ?
						jobServer.GetJob(jobGuid) :
						null;

				IJobStagingAreaManager jobStagingManager =
					GetJobStagingManager(job);
					
				if (jobStagingManager != null) {
					jobStagingManager.ProcessFinishedJob(job);

                    if (jobFinished != null) {
                        jobFinished(job);
                    }
					
					// True only when an owning area manager processed the job, and the JobFinished
					// event fires after that processing.
					return true;
				}
				
				return false;
			}
		}
		
        #endregion
        
		public void OnJobSubmitted(
                FileSystemInfo jobData,
				Job job) {
				
            if (jobSubmitted != null) {
                jobSubmitted(jobData, job);
            }
		}
        
		internal class JobResultSynchronizer : BackgroundLoop	{
			private IJobServer jobServer;
			private JobStagingManager jobStagingManager;
			
			internal JobResultSynchronizer(
					IJobServer jobServer,
					JobStagingManager jobStagingManager,
					int sleepIntervalInSeconds) :
				base(sleepIntervalInSeconds) {


				this.jobServer = jobServer;
				this.jobStagingManager = jobStagingManager;
			}
			
			protected override bool Action() {
				// Each pass feeds every job on the server through ProcessJob, so finished jobs are
				// handled even when no status message reaches the listener, including when
				// messaging is disabled.
				List<Job> allJobs = jobServer.GetJobList();


				foreach (Job job in allJobs) {
					if (jobStagingManager.ProcessJob(job.Guid, job.Status)) {
						Logger.Information(
							"Staged job '" + job.Name + "' processed in synchronization thread");
					}
				}
				
				return true;
			}
		}
	}
}
