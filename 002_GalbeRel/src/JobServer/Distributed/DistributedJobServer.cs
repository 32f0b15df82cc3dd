/*
 * Runs a job server that fronts a set of job servers registered with a server manager, and reaches
 * the remote servers through proxies from JobServerProxyFactory. Job capability questions, kill
 * requests, printer lists and supported job types are answered by asking those registered servers
 * or merging their answers. When a job reaches a finalized state, it is first marked
 * TransferringResult in the job database. Its output and, if configured, its log file are then
 * downloaded from the executing server, and the remote copy is deleted afterwards. State updates
 * from the server manager drive a Synchronizer and wake the job queue, and an optional in-process
 * StandaloneJobServer is started and registered like any other server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.ServerManager;
using GalbeRel.JobServer.Standalone;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.SystemResources;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Distributed
{
	public class DistributedJobServer : AbstractJobServer<DistributedJobServerConfiguration>
	{
		/// <summary>
		/// Used as the service name passed to the base class and in the metadata directory name,
		/// which becomes "JobSpooler MetaData".
		/// </summary>
		public static readonly string SERVICE_NAME = "JobSpooler";
		public static readonly string DISPLAY_NAME = "Creo Elements Direct Job Spooler";
        public static readonly string EVENT_LOG_NAME = "Job Spooler";

        public DistributedJobServer(DistributedJobServerConfiguration configuration) :
            base(SERVICE_NAME, DISPLAY_NAME, configuration)
        {
        }

        /// <summary>
        /// Job assignment to workers is handled by a DistributedJobWorkerManager bound to this
        /// server.
        /// </summary>
        protected override IJobWorkerManager CreateJobWorkerManager()
        {
            return new DistributedJobWorkerManager(this);
        }

        /// <summary>
        /// Incoming XML messages are dispatched to the job server handler and to the server
        /// manager's handler; serverManager is only set in InitializeComponents, so this can only
        /// run after that.
        /// </summary>
        protected override IXmlMessageHandler CreateMessageHandler()
        {
            XmlMessageDispatcher messageDispatcher = new XmlMessageDispatcher();
            messageDispatcher.Add(new JobServerMessageHandler(this));
            messageDispatcher.Add(serverManager.CreateMessageHandler());

            return messageDispatcher;
        }

        #region Properties - Public

        public IProxyFactory<IJobServer> JobServerProxyFactory
        {
            get
            {
                return Configuration.Classes.JobServerProxyFactory;
            }
        }

        public IJobServerManagerServer ServerManager
        {
            get { return serverManager; }
        }

        /// <summary>
        /// Null when RunInternalJobServer is off, or when the internal server failed to start and
        /// was discarded in StartInternalServer.
        /// </summary>
        public StandaloneJobServer InternalJobServer
        {
            get
            {
                return internalJobServer == null ? null : internalJobServer.JobServer;
            }
        }
        #endregion
  
        /// <summary>
        /// Base initialization must succeed first. Then the server manager is built with a
        /// persistent metadata directory inside the data directory, and its StatesUpdated event is
        /// hooked to OnStatesUpdated. The Synchronizer is bound to the job database, and the
        /// internal server is only created here, not started.
        /// </summary>
        protected override bool InitializeComponents(DistributedJobServerConfiguration configuration)
        {
            if (!base.InitializeComponents(configuration))
            {
                return false;
            }

            // Meta Data for the server manager (persistent)
            DirectoryInfo dataDirectory = configuration.DataDirectoryInfo;
            DirectoryInfo metaDataDir = FileUtilities.DirectoryInfo(dataDirectory, ServiceName + " MetaData");

            IJobServerManagerFactory managerFactory = configuration.Classes.JobServerManagerFactory;

			serverManager = managerFactory.CreateJobServerManager(configuration.ServerManagerConfiguration, metaDataDir, this, JobServerProxyFactory);
			serverManager.StatesUpdated += new StatesUpdatedHandler(OnStatesUpdated);

            synchronizer = new Synchronizer(JobDatabase, this);

            if (Configuration.RunInternalJobServer)
            {
                internalJobServer = GalbeRel.JobServer.Distributed.InternalJobServer.CreateInstance(configuration.DataDirectoryInfo);
            }

            return true;
        }

        /// <summary>
        /// The server manager must start for the server to start. The internal server is started
        /// after it because StartInternalServer registers the internal endpoint with the manager;
        /// if that step fails it is only logged, and this method still returns true.
        /// </summary>
        protected override bool StartComponents()
        {
            if (!base.StartComponents())
            {
                return false;
            }

            if (serverManager != null && !serverManager.Start())
            {
                return false;
            }

            if (internalJobServer != null)
            {
                StartInternalServer();
            }

            return true;
        }

        /// <summary>
        /// Base components are released first, then each owned component; the fields are nulled so
        /// a repeated call skips them.
        /// </summary>
        protected override void DisposeComponents()
        {
            base.DisposeComponents();

            if (serverManager != null)
            {
                serverManager.Dispose();
                serverManager = null;
            }

            if (internalJobServer != null)
            {
                internalJobServer.Dispose();
                internalJobServer = null;
            }

            if (synchronizer != null)
            {
                synchronizer.Dispose();
                synchronizer = null;
            }
        }

        // include the available resources for all job servers
        public override CanHandleJobResult CanHandleJob(string jobType, List<JobParameter> parameters)
        {
			// Servers are asked one by one, in the order JobAssigner returns them, and the first
			// positive result wins. If none can handle the job, for example because no registered
			// server supports jobType, the answer is false.
			List<JobServerStatus> jobServerStatusList = JobAssigner.GetCandidateJobServers(jobType, serverManager.GetRegisteredJobServers());

			foreach (JobServerStatus jobServerStatus in jobServerStatusList)
			{
				CanHandleJobResult result = JobAssigner.CanHandleJob(JobServerProxyFactory, jobServerStatus, jobType, parameters);
				if (result != null && result.CanHandle)
				{
					return result;                        
				}
			}

            return new CanHandleJobResult(false);
        }

        /// <summary>
        /// The kill is forwarded to the server recorded in job.Server. An unknown job or an
        /// unreachable server yields KillJobResult(false, false) with a warning.
        /// </summary>
        public override KillJobResult KillJob(Guid jobGuid)
        {
            Job job = JobDatabase.GetJob(jobGuid);
            if (job == null)
            {
                Logger.Warning("Cannot find job " + jobGuid.ToString());
                return new KillJobResult(false, false);
            }

            IJobServer jobServer = JobServerProxyFactory.CreateProxy(job.Server);
            if (jobServer == null)
            {
                Logger.Warning("Cannot contact Job Server for job " + jobGuid.ToString());
                return new KillJobResult(false, false);
            }

            return jobServer.KillJob(jobGuid);
        }

        /// <summary>
        /// The lock serializes status builds on this instance. The base status is marked
        /// distributed and gains the supported job types of every registered server, whatever that
        /// server's connection state.
        /// </summary>
        public override JobServerStatus GetJobServerStatus(bool includeBackupJobs)
        {
            lock (this)
            {
                JobServerStatus jobServerStatus = base.GetJobServerStatus(includeBackupJobs);
                jobServerStatus.IsDistributed = true;

                // distributed job manager takes care of job types of the job servers it knows about
                List<JobServerStatus> jobServerStatusList = serverManager.GetRegisteredJobServers();
                foreach (JobServerStatus currentJobServerStatus in jobServerStatusList)
                {
                    foreach (JobTypeStatus jobType in currentJobServerStatus.SupportedJobTypes)
                    {
                        jobServerStatus.AddSupportedJobType(jobType);
                    }
                }

                return jobServerStatus;
            }
        }

        /// <summary>
        /// True as soon as any registered server reports free resources for jobType; with no
        /// registered servers the answer is false.
        /// </summary>
        protected override bool IsServerAvailable(JobServerStatus jobServerStatus, string jobType)
        {
            List<JobServerStatus> jobServerStatusList = serverManager.GetRegisteredJobServers();
            foreach (JobServerStatus currentJobServerStatus in jobServerStatusList)
            {
                if (currentJobServerStatus.ResourcesAvailable(jobType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only servers in the Available state contribute. A printer reported by two servers
        /// appears once, as the entry from the first server listed.
        /// </summary>
        public override List<PrinterInfo> GetInstalledPrinters()
        {
            List<PrinterInfo> printerInfos = new List<PrinterInfo>();

            List<JobServerStatus> jobServerStatusList = serverManager.GetRegisteredJobServers();

            foreach (JobServerStatus jobServerStatus in jobServerStatusList)
            {
                if (jobServerStatus.ConnectionState == ConnectionState.Available)
                {
                    foreach (PrinterInfo printerInfo in jobServerStatus.InstalledPrinters)
                    {
                        AddPrinterInfo(printerInfos, printerInfo);
                    }
                }
            }

            return printerInfos;
        }

	    protected override JobServerError BeforeJobStatusChanged(Job job, JobStatus newStatus)
		{
			JobServerError error = base.BeforeJobStatusChanged(job, newStatus);
			if (error != null)
			{
				// A base error is returned as is, so the status change does not go
				// ahead.
				return error;
			}

			// Non-final transitions pass through without touching the database.
			if (!JobServerEnums.IsFinalizedState(newStatus))
			{
				return null;
			}

            // change this so that no other job server will try to start processing this job
            JobDatabase.UpdateJobStatus(new JobStatusChangedEvent(job.Guid, JobStatus.TransferringResult));

            // Returning null lets the finalized change go ahead, with the database already showing
            // TransferringResult.
            return null;
		}

		/// <summary>
		/// Result files are pulled from the executing server only for finalized states; base errors
		/// and non-final states return before any download.
		/// </summary>
		protected override JobServerError ProcessJobStatusChanged(Job job, JobStatus newStatus)
		{
			JobServerError error = base.ProcessJobStatusChanged(job, newStatus);
			if (error != null)
			{
				return error;
			}

			if (!JobServerEnums.IsFinalizedState(newStatus))
			{
				return null;
			}

            if (job.Status == JobStatus.TransferringResult)
            {
                // this means we didn't change the internal status (succesful)
                // so we ignore this state update
                Logger.Warning("Finished job '" + job.Name + "' currently processed - ignoring this state change");

                return null;
            }

            // Any error from the download becomes the result of the status change.
            return DownloadResultData(job, newStatus);
		}

		/// <summary>
		/// For ended jobs, the job is deleted on its executing server when a proxy can be made.
		/// Server states are then refreshed with the argument 5 unless the Synchronizer is busy.
		/// Base handling runs last in every case.
		/// </summary>
		protected override void AfterJobStatusChanged(Job job)
		{
			if (job.HasEnded)
			{
                IJobServer jobServer = JobServerProxyFactory.CreateProxy(job.Server);
				if (jobServer != null)
				{
                    jobServer.DeleteJob(job.Guid, false);
				}

                if (serverManager != null && !IsSynchronizerRunning())
                {
                    serverManager.RefreshJobServerStates(5);
                }
			}

			base.AfterJobStatusChanged(job);
		}

        #region Attributes

        /// <summary>
        /// Registry of job servers; created in InitializeComponents and disposed in
        /// DisposeComponents.
        /// </summary>
        private IJobServerManagerServer serverManager;
        private Synchronizer synchronizer;
        /// <summary>
        /// Wrapper that owns the optional in-process job server; null when it is not configured or
        /// not running.
        /// </summary>
        private InternalJobServer internalJobServer;

        #endregion

        #region Implementation


		#region Statuses updated handler

        private bool IsSynchronizerRunning()
        {
            return synchronizer != null && synchronizer.IsRunning;
        }

        /// <summary>
        /// Called by the server manager with the latest states. A synchronization pass starts only
        /// when none is running, so overlapping updates are skipped, but the job queue is woken on
        /// every update.
        /// </summary>
        private void OnStatesUpdated(List<JobServerStatus> jobServerStatusList)
        {
            if (synchronizer != null && !synchronizer.IsRunning)
            {
				synchronizer.Synchronize(jobServerStatusList);
            }

            WakeUpJobQueue();
        }

        /// <summary>
        /// The steps run in order: start, register with the manager, then wire the proxies. If
        /// starting or registering fails (a null AddJobServerResult counts as not added), the
        /// internal server is disposed and the field nulled. On success, the internal server and
        /// this server are each registered with a proxy factory under their own endpoints.
        /// </summary>
        private bool StartInternalServer()
        {
            bool started = internalJobServer.Start();
            if (started && serverManager != null)
            {
                AddJobServerResult addJobServerResult = serverManager.AddJobServer(InternalJobServer.MessageEndPointUri, false);
                bool wasAdded = addJobServerResult != null ? addJobServerResult.WasAdded : false;
                if (!wasAdded)
                {
                    Logger.Warning("Internal job server can't be registered");
                    started = false;
                }
            }

            if (!started)
            {
                Logger.Warning("Shutting down internal job server");
                internalJobServer.Dispose();
                internalJobServer = null;
            }
            else
            {
                Logger.Information("Running internal job server on port " + InternalJobServer.MessageEndPointUri.Port);
                JobServerProxyFactory.RegisterProxy<StandaloneJobServer>(InternalJobServer.MessageEndPoint, InternalJobServer);
                InternalJobServer.JobStatusChangedHandlerProxyFactory.RegisterProxy<DistributedJobServer>(MessageEndPoint, this);
            }

            return started;
        }

		#endregion

		#region JobServer Management

		/// <summary>
		/// A Finished job must deliver an output file: missing file info gives DownloadFailed, and
		/// a failed output download is returned as is, while other finalized states skip the
		/// output. The log download runs only when DownloadLogFiles is set, and its failure is only
		/// a warning, so the method still returns null.
		/// </summary>
		private JobServerError DownloadResultData(Job job, JobStatus newStatus)
        {
            IJobServer jobServer = JobServerProxyFactory.CreateProxy(job.Server);
			if (jobServer == null)
			{
				Logger.Error("Couldn't establish connection to job server " + job.Server);
				return JobServerError.Create(ErrorCode.ConnectionToJobServerFailed, job.Server);
			}

            List<Guid> guids = new List<Guid>();
            guids.Add(job.Guid);

            List<JobFileInfo> jobFileInfos = jobServer.GetJobFileInfo(guids);
            // Exactly one entry is expected for the single requested guid; any other count, or a
            // null list, is treated as no info.
            JobFileInfo jobFileInfo = jobFileInfos != null && jobFileInfos.Count == 1 ? jobFileInfos[0] : null;

			if (newStatus == JobStatus.Finished)
			{
                if (jobFileInfo == null)
                {
                    Logger.Error("Couldn't obtain job file info for " + job.Name);
                    return JobServerError.Create(ErrorCode.DownloadFailed, job.Server);
                }
                
                FileInfo targetFile = FileManager.GetOutputFile(job.Guid);
                JobServerError resultVal = DownloadFile(jobServer, jobFileInfo.OutputFileInfo, targetFile);
				if (resultVal != null)
				{
					return resultVal;
				}
			}

			// always copy log files on error from job
            FileInfo targetLogFile = FileManager.GetLogFile(job.Guid);
            if (Configuration.DownloadLogFiles)
            {
                ManagedFileInfo logFileInfo = jobFileInfo != null ? jobFileInfo.LogFileInfo : null;

                JobServerError logResultError = DownloadFile(jobServer, logFileInfo, targetLogFile);
                if (logResultError != null)
                {
                    Logger.Warning("Couldn't download log file");
                }
            }

			return null;
        }


        /// <summary>
        /// A null or non-existent source is not an error and returns null, so an absent log file is
        /// skipped without a warning.
        /// </summary>
        private JobServerError DownloadFile(IJobServer jobServer, ManagedFileInfo sourceFile, FileInfo targetFile)
        {
            if (sourceFile == null || !sourceFile.Exists)
            {
                return null;
            }

            return jobServer.DownloadFile(sourceFile.Identifier, targetFile);
        }

        #endregion

        /// <summary>
        /// Linear scan with IsSamePrinter; the printer is appended only if no equal entry exists,
        /// so the list keeps the order in which printers were first seen.
        /// </summary>
        private static void AddPrinterInfo(List<PrinterInfo> printerInfos, PrinterInfo printerInfo)
        {
            foreach (PrinterInfo info in printerInfos)
            {
                if (info.IsSamePrinter(printerInfo))
                {
                    return;
                }
            }

            printerInfos.Add(printerInfo);
        }

		#endregion
    }
}
