using System;
using System.IO;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.FileShare;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Utilities;


namespace GalbeRel.JobServer.Staging
{
    /// <summary>
    ///   Manages the job staging areas.
    /// </summary>
	public class JobStagingAreaManager : AbstractAutomationServiceServer<JobStagingAreaConfiguration>, IJobStagingAreaManager
    {
        private IJobServer jobServer;
        private string callbackAddress;
        private int pollingIntervalInSeconds;
        private JobSubmittedHandler jobSubmittedCallback;

        private IFileShare fileShare;
        private FileShareWatcher fileShareWatcher;
        private JobResultProcessor jobResultProcessor;
        private JobSubmitter jobSubmitter;

        private string stagingAreaID;


        /// <summary>
        ///   Constructor.
        /// </summary>
        /// <param name="configuration">The used configuration.</param>
        /// <param name="jobServer">The job server to call.</param>
        /// <param name="callbackAddress">The address to be called back by the job server when the job has been finished.</param>
        /// <param name="pollingIntervalInSeconds">The polling interval in seconds.</param>
        /// <param name="jobSubmittedCallback">
        ///   A callback to be called when a job has been submitted successfully.
        /// </param>
        private JobStagingAreaManager(JobStagingAreaConfiguration configuration, IJobServer jobServer, 
            string callbackAddress, int pollingIntervalInSeconds, JobSubmittedHandler jobSubmittedCallback)
            : base("JobStagingAreaManager", "GalbeRel Job Staging Area Manager", configuration)
        {
            this.jobServer = jobServer;
            this.callbackAddress = callbackAddress;
            this.pollingIntervalInSeconds = pollingIntervalInSeconds;
            this.jobSubmittedCallback = jobSubmittedCallback;

            // The ID is computed once, at construction, from the input directory. Later changes to
            // the configuration do not change the ID used for ownership.
            stagingAreaID = CreateID(configuration);
        }

        /// <summary>
        ///   Creates a JobStagingAreaManager.
        /// </summary>
        /// <param name="configuration">The used configuration.</param>
        /// <param name="jobServer">The job server to call.</param>
        /// <returns>The JobStagingAreaManager instance or null, if the configuration is not valid</returns>
        public static JobStagingAreaManager CreateInstance(JobStagingAreaConfiguration configuration, IJobServer jobServer)
        {
            // The defaults are no callback address, a 30 second polling interval and no submission
            // callback.
            return CreateInstance(configuration, jobServer, null, 30, null);
        }

        /// <summary>
        ///   Creates a JobStagingAreaManager.
        /// </summary>
        /// <param name="configuration">The used configuration.</param>
        /// <param name="jobServer">The job server to call.</param>
        /// <param name="callbackAddress">The address to be called back by the job server when the job has been finished.</param>
        /// <param name="pollingIntervalInSeconds">The polling interval in seconds.</param>
        /// <param name="jobSubmittedCallback">
        ///   A callback to be called when a job has been submitted successfully.
        /// </param>
        /// <returns>The JobStagingAreaManager instance or null, if the configuration is not valid</returns>
        public static JobStagingAreaManager CreateInstance(JobStagingAreaConfiguration configuration, IJobServer jobServer,
            string callbackAddress, int pollingIntervalInSeconds, JobSubmittedHandler jobSubmittedCallback)
        {
            var instance = default(JobStagingAreaManager);

            // An invalid configuration yields null rather than an exception, so callers must check
            // the result.
            if (JobStagingAreaConfiguration.IsValid(configuration))
            {
                Logger.Information("Creating JobStagingAreaManager for directory " + configuration.Input.Directory);

                instance = new JobStagingAreaManager(configuration, jobServer, 
                    callbackAddress, pollingIntervalInSeconds, jobSubmittedCallback);
            }

            return instance;
        }

        /// <summary>
        ///   Initializes all components of the staging area.
        /// </summary>
        /// <param name="configuration">The used configuration.</param>
        /// <returns>True, if the components were initialized successfully, else False.</returns>
        protected override bool InitializeComponents(JobStagingAreaConfiguration configuration)
        {
            var fileShareConfiguration = configuration.Input;

            this.jobResultProcessor = JobResultProcessor.CreateInstance(configuration, jobServer);
            // The submitter receives the same ID as IsOwner uses, which is what links submitted
            // jobs back to this area.
            this.jobSubmitter = new JobSubmitter(stagingAreaID, jobServer, configuration, callbackAddress, jobSubmittedCallback);
            this.fileShare = GalbeRel.AutomationCore.FileShare.FileShare.CreateInstance(fileShareConfiguration);
            // The watcher hands new files and directories to the submitter and is created last,
            // after everything it calls into exists.
            this.fileShareWatcher = FileShareWatcher.CreateInstance(fileShare, jobSubmitter, pollingIntervalInSeconds);

            return true;
        }

        /// <summary>
        ///   Starts all sub components.
        /// </summary>
        protected override bool StartComponents()
        {
            // The watcher is the only component that is started; the others react to calls from it
            // or from ProcessFinishedJob.
            if (fileShareWatcher != null)
            {
                fileShareWatcher.Start();
            }
            return true;
        }

        /// <summary>
        ///   Disposes all sub components.
        /// </summary>
        protected override void DisposeComponents()
        {
            // Each component is nulled after disposal, so a second call skips it and concurrent
            // result processing sees null instead of a disposed object.
            lock (this)
            {
                if (fileShareWatcher != null)
                {
                    fileShareWatcher.Dispose();
                    fileShareWatcher = null;
                }
                if (fileShare != null)
                {
                    fileShare.Dispose();
                    fileShare = null;
                }
                if (jobResultProcessor != null)
                {
                    jobResultProcessor.Dispose();
                    jobResultProcessor = null;
                }
            }
        }

        /// <summary>
        ///   Returns the file share instance.
        /// </summary>
        public IFileShare InputDataShare
        {
            get { return fileShare; }
        }

        /// <summary>
        ///   Returns the input backup directory.
        /// </summary>
        public DirectoryInfo InputDataBackupDirectory
        {
            get
            {
                // Each directory property returns null when there is no configuration yet, so
                // callers must handle null.
                if (Configuration == null)
                {
                    return null;
                }
                return Configuration.InputBackupDirectory;
            }
        }

        /// <summary>
        ///   Returns the job configuration directory.
        /// </summary>
        public DirectoryInfo JobConfigurationDirectory
        {
            get
            {
                if (Configuration == null)
                {
                    return null;
                }
                return Configuration.JobConfigurationDirectory;
            }
        }

        /// <summary>
        ///   Returns the job output directory.
        /// </summary>
        public DirectoryInfo JobOutputDirectory
        {
            get
            {
                if (Configuration == null)
                {
                    return null;
                }
                return Configuration.OutputDirectory;
            }
        }

        /// <summary>
        ///   Returns true, if the job was submitted by the staging area.
        /// </summary>
        public bool IsOwner(Job job)
        {
            // Ownership is an exact, case-sensitive string match between this area's ID and the
            // job's client reference; a null job is never owned.
            return job != null && string.Equals(stagingAreaID, job.ClientRefId);
        }

        /// <summary>
        ///   Processes a finished job.
        /// </summary>
        /// <param name="job">The finished job.</param>
        /// <returns>True, if the job was processed successfully, else False.</returns>
        public bool ProcessFinishedJob(Job job)
        {
            var result = false;

            // Results are processed only for jobs this area submitted; a job from another area or
            // client is logged and reported as not processed.
            if (IsOwner(job))
            {
                // This takes the same lock as DisposeComponents, so a result cannot be handed to a
                // processor that is being disposed. Once disposed, the field is null and the
                // method returns false.
                lock (this)
                {
                    if (jobResultProcessor != null)
                    {
                        result = jobResultProcessor.OnJobFinished(job);
                    }
                }
            }
            else
            {
                Logger.Warning("Cannot process job result - call 'IsOwner' before");
            }

            return result;
        }

        /// <summary>
        ///   Builds a unique ID.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>The unique ID.</returns>
        private static string CreateID(JobStagingAreaConfiguration configuration)
        {
            // The ID combines the host name with the input directory, so two managers on one host
            // watching different directories get different IDs. It is passed as the client
            // reference when jobs are created, and IsOwner compares against it, so any change here
            // breaks ownership of jobs already submitted under the old format.
            return "jobstaging:" + LocalHost.GetInstance().GetHostName() + "?area=" + configuration.Input.Directory; 
        }
    }
}
