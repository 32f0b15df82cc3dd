/*
 * Base for a job server service. InitializeComponents builds the job file manager and the job
 * database under the data directory, then the file transfer server factory and the subclass's
 * worker manager. It also builds the status message queue, the queue processor, optional staging,
 * and the TCP and UDP XML message servers. StartComponents starts these in order and
 * DisposeComponents tears them down. Jobs enter through CreateJob or AssignJob, and ExecuteJob
 * marks them ReadyForExecution and wakes the queue processor. Status changes go through
 * JobStatusChanged, which runs the Before and Process hooks, writes the database, and then
 * dispatches to the status handler and mail notifications.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Server;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Persistence;

using GalbeRel.JobServer.Localization;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.Notification;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.Staging;
using GalbeRel.JobServer.States.Legacy;
using GalbeRel.AutomationCore.FileTransfer.Server;
using GalbeRel.JobServer.Staging.Messaging;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer
{
	#region AbstractJobServer

	/// <summary>
	/// Subclasses supply the worker manager, the XML message handler, and the job-type, kill,
	/// availability and printer operations. The type parameter C fixes which JobServerConfiguration
	/// subclass the server reads.
	/// </summary>
	public abstract class AbstractJobServer<C> : AbstractAutomationServiceServer<C>, IJobServer
		where C : JobServerConfiguration
	{
		/// <summary>
		/// Created in InitializeComponents over the "&lt;ServiceName&gt; Files" folder and also
		/// handed to the job database. It stays null until then, which is why several members check
		/// it before use.
		/// </summary>
		private IJobFileManager fileManager = null;
		/// <summary>
		/// Also serves as the monitor for the lock statements in AssignJob, ExecuteJob and
		/// JobStatusChanged, so lookups and status writes made there are serialised on this one
		/// object.
		/// </summary>
		private IJobDatabase jobDatabase = null;

		/// <summary>
		/// Created only when the configured message port passes ValidMessagePort. While it is null,
		/// MessageEndPoint is null and GetJobServerStatus reports Disconnected.
		/// </summary>
		private XmlMessageServer xmlMessageServer = null;
		/// <summary>
		/// Created only when discovery is enabled and the discovery port is valid. It is started
		/// with the same handler as the TCP server but without a message logger.
		/// </summary>
		private XmlMessageServer udpXmlMessageServer = null;

		/// <summary>
		/// Created in StartMessaging only when the TCP server exists, and disposed in StopMessaging
		/// after both servers.
		/// </summary>
		private IXmlMessageLogger xmlMessageLogger = null;

		/// <summary>
		/// Its Server property is read under lock(this) in GetFileTransferConnections.
		/// </summary>
		private FileTransferServerFactory fileTransferServerFactory = null;

		/// <summary>
		/// Comes from the subclass's CreateJobWorkerManager. A null result makes
		/// InitializeComponents return false before the queue, dispatcher and processor are built.
		/// </summary>
		private IJobWorkerManager workerManager = null;
		/// <summary>
		/// Built from the worker manager and the message queue, and called from
		/// AfterJobStatusChanged with every stored status change.
		/// </summary>
		private IJobStatusChangedHandler jobStatusChangedHandler = null;
		/// <summary>
		/// Built from the job database, the worker manager and the configured polling interval in
		/// seconds. WakeUpJobQueue calls its WakeUp.
		/// </summary>
		private JobQueueProcessor jobQueueProcessor = null;
		/// <summary>
		/// Built from the job database and the status-changed proxy factory. It is started in
		/// StartComponents and disposed last in DisposeComponents.
		/// </summary>
		private StatusMessageQueue messageQueue = null;
		/// <summary>
		/// Stays null unless the configuration carries a JobStagingConfiguration.
		/// </summary>
		private JobStagingManager jobStagingManager = null;

		#region GetCreateXXX

		/// <summary>
		/// Called once during InitializeComponents; returning null aborts initialisation.
		/// </summary>
		protected abstract IJobWorkerManager CreateJobWorkerManager();

		/// <summary>
		/// Called each time StartMessaging runs. The one handler instance returned serves both the
		/// TCP and the UDP server.
		/// </summary>
		protected abstract IXmlMessageHandler CreateMessageHandler();

		#endregion GetCreateXXX

		#region Constructor and Accessors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="serviceName"></param>
		/// <param name="displayName"></param>
		/// <param name="configuration"></param>
		public AbstractJobServer(string serviceName, string displayName, C configuration)
			: base(serviceName, displayName, configuration)
		{
			// LocalHost is a process-wide singleton, so setting a preferred address here affects
			// every other user of it. The address is only set for a non-empty configured value,
			// but the IP configuration and environment are logged either way.
			LocalHost localHost = Singleton<LocalHost>.GetInstance();
			String preferredIPAddress = configuration.PreferredIPAddress;
			if (!Strings.IsEmpty(preferredIPAddress))
			{
				localHost.SetPreferredIPAddress(configuration.PreferredIPAddress);
			}
			localHost.LogIPConfiguration();
			Logger.LogEnvironment();
		}

		public IJobFileManager FileManager
		{
			get
			{
				return fileManager;
			}
		}

		public IJobDatabase JobDatabase
		{
			get
			{
				return jobDatabase;
			}
		}

		public IJobWorkerManager WorkerManager
		{
			get
			{
				return workerManager;
			}
		}

		public IJobStagingManager JobStagingManager
		{
			get
			{
				return jobStagingManager;
			}
		}

		/// <summary>
		/// Read from the configuration's Classes on every access instead of being cached in a
		/// field, so it follows the configuration after Reconfigure updates it.
		/// </summary>
		public IProxyFactory<IJobStatusChangedHandler> JobStatusChangedHandlerProxyFactory
		{
			get
			{
				C config = Configuration;
				return config.Classes.JobStatusChangedHandlerProxyFactory;
			}
		}

		public XmlMessageServer XmlMessageServer
		{
			get { return xmlMessageServer; }
		}

		public XmlMessageServer UdpXmlMessageServer
		{
			get { return udpXmlMessageServer; }
		}

		#endregion Constructor and Accessors

		#region Services.AbstractAutomationServiceServer Implementation

		/// <summary>
		/// <see cref="AbstractAutomationServiceServer<C>.InitializeComponents(C)"/>
		/// </summary>
		/// <param name="configuration"></param>
		/// <returns></returns>
		protected override bool InitializeComponents(C configuration)
		{

			// The order of these steps matters. The file manager must exist before the job
			// database and the transfer factory that take it, and the worker manager before the
			// dispatcher and queue processor. A false return leaves every later field null.
			SetTraceLevel(configuration.TraceLevel);

			// setup data directory
			DirectoryInfo baseDir = configuration.DataDirectoryInfo;
			Logger.Information("Using data directory " + baseDir.FullName);

			// setup managers
			DirectoryInfo jobFilesDir = FileUtilities.DirectoryInfo(baseDir, ServiceName + " Files");
			// Job files and metadata live in two sibling folders named after the service. For
			// example, a service named "Spooler" gets "Spooler Files" and "Spooler MetaData" under
			// the data directory.
			fileManager = new JobFileManager(jobFilesDir);

			DirectoryInfo jobMtdltDir = FileUtilities.DirectoryInfo(baseDir, ServiceName + " MetaData");
			// The server's version and the KeepJobData flag are passed through to the database,
			// which is given the metadata folder and the same file manager.
			jobDatabase = Persistence.JobDatabase.CreateInstance(jobMtdltDir, GetVersion(), fileManager, configuration.KeepJobData);

			// create the file transfer server factory (internal IP only). 
			fileTransferServerFactory = new FileTransferServerFactory(DisplayName + " File Transfer", configuration.Classes.ListenerFactory, configuration.DefaultFileTransferPort, fileManager, configuration.OpenFirewall);

			workerManager = CreateJobWorkerManager();
			if (workerManager == null)
			{
				return false;
			}
			// The queue, the dispatcher and the processor are created only after a worker manager
			// exists, because the dispatcher and the processor take it as an argument.
			messageQueue = new StatusMessageQueue(jobDatabase, JobStatusChangedHandlerProxyFactory);
			jobStatusChangedHandler = new JobStatusChangedDispatcher(workerManager, messageQueue);
			jobQueueProcessor = new JobQueueProcessor(jobDatabase, workerManager, configuration.JobQueuePollingIntervalInSeconds);

			if (configuration.JobStagingConfiguration != null)
			{
				// The staging manager receives this server instance, so staging works against the
				// same database and workers.
				jobStagingManager = Staging.JobStagingManager.CreateInstance(configuration.JobStagingConfiguration, DisplayName + " Staging", this, false);
			}

			// A port counts as usable when it is non-null and not negative, so port 0 still
			// creates a server. A missing or negative port just skips TCP messaging without
			// failing initialisation.
			if (ValidMessagePort(configuration.MessagePort))
			{
				xmlMessageServer = XmlMessageServer.CreateInstance(DisplayName + " XML Messaging", configuration.Classes.ListenerFactory, configuration.MessagePort, configuration.OpenFirewall);
				// A null TCP server aborts initialisation. A null UDP server below is not checked
				// and only leaves discovery off.
				if (xmlMessageServer == null)
				{
					return false;
				}
			}
			if (configuration.EnableDiscovery && ValidMessagePort(configuration.DiscoveryPort))
			{
				udpXmlMessageServer = XmlMessageServer.CreateInstance(DisplayName + " XML Messaging (UDP)", configuration.Classes.ListenerFactory, configuration.DiscoveryPort, configuration.OpenFirewall);
			}
			return true;
		}

		/// <summary>
		/// <see cref="AbstractAutomationServiceServer<C>.StartComponents()"/>
		/// </summary>
		/// <returns></returns>
		protected override bool StartComponents()
		{
			// Components start in this order: workers, queue processor, status message queue,
			// staging, and messaging last. As a result, no XML request is served before the job
			// side has been started.
			if (workerManager == null)
			{
				Logger.Error("No JobWorkerManager");
				return false;
			}
			// If the worker manager fails to start, startup ends here and the queue processor is
			// never started.
			if (!workerManager.Start())
			{
				return false;
			}

			if (jobQueueProcessor == null)
			{
				Logger.Error("No JobQueueProcessor");
				return false;
			}
			jobQueueProcessor.Start();

			if (messageQueue != null)
			{
				messageQueue.Start();
			}

			if (jobStagingManager != null)
			{
				jobStagingManager.Start();
				// Registers the staging manager with the status-changed proxy factory under its
				// callback address, so that address maps to this in-process instance.
				JobStatusChangedHandlerProxyFactory.RegisterProxy<JobStagingManager>(jobStagingManager.CallbackAddress, jobStagingManager);
			}

			if (!StartMessaging())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// <see cref="AbstractAutomationServiceServer<C>.DisposeComponents()"/>
		/// </summary>
		protected override void DisposeComponents()
		{
			// Messaging is stopped first, so no new requests reach components while they are being
			// disposed. Each field is set to null after disposal, so a repeated call skips what is
			// already gone.
			StopMessaging();

			if (fileTransferServerFactory != null)
			{
				fileTransferServerFactory.Dispose();
				fileTransferServerFactory = null;
			}

			if (jobStagingManager != null)
			{
				jobStagingManager.Dispose();
				jobStagingManager = null;
			}
			if (jobQueueProcessor != null)
			{
				jobQueueProcessor.Dispose();
				jobQueueProcessor = null;
			}
			if (workerManager != null)
			{
				workerManager.Dispose();
				workerManager = null;
			}
			// The status message queue is disposed after the queue processor and the worker
			// manager.
			if (messageQueue != null)
			{
				messageQueue.Dispose();
				messageQueue = null;
			}
		}

		private bool StartMessaging()
		{
			// One handler from the subclass is shared by both servers.
			IXmlMessageHandler xmlMessageHandler = CreateMessageHandler();
			if (xmlMessageServer != null)
			{
				// The logger writes to the configured message log file and is attached only to the
				// TCP server.
				xmlMessageLogger = FileXmlMessageLogger.CreateInstance(Configuration.MessageLogFile);
				if (!xmlMessageServer.Start(xmlMessageHandler, xmlMessageLogger))
				{
					return false;
				}
			}

			// The UDP server is started only after the TCP server has started. A UDP start failure
			// makes StartMessaging, and therefore StartComponents, return false.
			if ((udpXmlMessageServer != null) && !udpXmlMessageServer.Start(xmlMessageHandler))
			{
				return false;
			}

			return true;
		}

		private void StopMessaging()
		{
			// Stops UDP first, then TCP, and only then disposes the logger the TCP server was
			// writing to.
			if (udpXmlMessageServer != null)
			{
				udpXmlMessageServer.Dispose();
				udpXmlMessageServer = null;
			}
			if (xmlMessageServer != null)
			{
				xmlMessageServer.Dispose();
				xmlMessageServer = null;
			}
			if (xmlMessageLogger != null)
			{
				xmlMessageLogger.Dispose();
				xmlMessageLogger = null;
			}
		}

		#endregion Services.AbstractAutomationServiceServer Implementation

		#region IJobServer Implementation

		/// <summary>
		/// Null whenever TCP messaging is not configured or has been stopped. The two Uri
		/// properties below return null in the same cases.
		/// </summary>
		public MessageEndPoint MessageEndPoint
		{
			get
			{
				if (xmlMessageServer == null)
				{
					return null;
				}
				return xmlMessageServer.EndPoint;
			}
		}

		public Uri MessageEndPointUri
		{
			get
			{
				if (MessageEndPoint == null)
				{
					return null;
				}
				return MessageEndPoint.Uri;
			}
		}

		public Uri MessageEndPointIpUri
		{
			get
			{
				if (MessageEndPoint == null)
				{
					return null;
				}
				return MessageEndPoint.IpUri;
			}
		}

		/// <summary>
		/// <see cref="IJobServer#CanHandleJob(String)"/>
		/// </summary>
		/// <param name="jobType"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public abstract CanHandleJobResult CanHandleJob(string jobType, List<JobParameter> parameters);

		/// <summary>
		/// <see cref="IJobServer#CreateJob(JobDescriptor, JobParameter[], String)"/>
		/// </summary>
		/// <param name="descriptor"></param>
		/// <param name="parameters"></param>
		/// <param name="clientRefId"></param>
		/// <returns></returns>
		public virtual Job CreateJob(JobDescriptor descriptor, List<JobParameter> parameters, String clientRefId)
		{
			// The Guid read from the new job keys both the input file identifier and the database
			// entry.
			Job job = new Job(descriptor);
			Logger.Information("Creating job " + job.Name + " (" + job.Guid + ")");

			job.ClientRefId = clientRefId;
			// A null parameter list leaves whatever parameters the Job constructor set.
			if (parameters != null)
			{
				job.Parameters = parameters;
			}
			if (fileManager != null)
			{
				job.InputData = fileManager.GetInputFileIdentifier(job.Guid);
			}

			jobDatabase.Add(job);
			return job;
		}

		/// <summary>
		/// <see cref="IJobServer#AssignJob(Job)"/>
		/// </summary>
		/// <param name="job"></param>
		/// <returns></returns>
		public virtual AssignJobResult AssignJob(Job job)
		{
			// When a file manager exists, an incoming job gets an input file identifier on this
			// server, and any output or log path it carried is cleared.
			if (fileManager != null)
			{
				job.InputData = fileManager.GetInputFileIdentifier(job.Guid);
				job.OutputData = null;
				job.LogFile = null;
			}

			bool success = false;
			// Delete-then-add under the database lock makes re-assigning the same Guid replace the
			// old entry. The delete passes true as its force flag.
			lock (jobDatabase)
			{
				if (jobDatabase.GetJob(job.Guid) != null)
				{
					Logger.Warning("Job '" + job.Name + "' already assigned - updating");
					jobDatabase.Delete(job.Guid, true);
				}
				success = jobDatabase.Add(job);
			}

			// If the job was added successfully to the database, then the server is ready to get the input file, 
			// and to actually start the job (however not, if it is called from a staging machine). 
			if (success)
			{
				// A successful result carries the current file transfer connection URIs, which is
				// an empty list when no transfer server is running.
				return new AssignJobResult(true, job, GetFileTransferConnections());
			}
			return new AssignJobResult(false, null, null);
		}

		/// <summary>
		/// <see cref="IJobServer#ExecuteJob(Guid)"/>
		/// </summary>
		/// <param name="jobGuid"></param>
		/// <returns></returns>
		public bool ExecuteJob(Guid jobGuid)
		{
			// Passing null leaves the callback URI stored with the job unchanged.
			return ExecuteJob(jobGuid, null);
		}

		/// <summary>
		/// <see cref="IJobServer#ExecuteJob(Guid, String)"/>
		/// </summary>
		/// <param name="jobGuid"></param>
		/// <param name="callbackUri"></param>
		/// <returns></returns>
		public virtual bool ExecuteJob(Guid jobGuid, String callbackUri)
		{
			// A missing job, or a missing or empty input file, is reported as a Failed status
			// change before returning false. JobStatusChanged takes the same lock again, which
			// works because C# monitors are re-entrant on the owning thread.
			lock (jobDatabase)
			{
				Job job = jobDatabase.GetJob(jobGuid);
				if (job == null)
				{
					JobStatusChanged(new JobStatusChangedEvent(jobGuid, JobStatus.Failed));
					return false;
				}

				if (!IsJobDataAvailable(job))
				{
					JobStatusChanged(new JobStatusChangedEvent(jobGuid, JobStatus.Failed));
					return false;
				}

				if (callbackUri != null)
				{
					jobDatabase.SetCallbackUri(jobGuid, callbackUri);
				}

				// The status is written straight to the database, so the Before, Process and After
				// hooks of JobStatusChanged do not run for ReadyForExecution. Only a successful
				// write wakes the queue processor.
				bool success = jobDatabase.UpdateJobStatus(new JobStatusChangedEvent(jobGuid, JobStatus.ReadyForExecution));
				if (success)
				{
					WakeUpJobQueue();
				}
				return success;
			}
		}

		/// <summary>
		/// <see cref="IJobServer#DeleteJob(Guid, bool)"/>
		/// </summary>
		/// <param name="jobGuid"></param>
		/// <param name="force"></param>
		/// <returns></returns>
		public virtual DeleteJobResult DeleteJob(Guid jobGuid, bool force)
		{
			// The second DeleteJobResult argument is always false here.
			bool success = jobDatabase.Delete(jobGuid, force);
			return new DeleteJobResult(success, false);
		}

		/// <summary>
		/// <see cref="IJobServer#KillJob(Guid)"/>
		/// </summary>
		/// <param name="jobGuid"></param>
		/// <returns></returns>
		public abstract KillJobResult KillJob(Guid jobGuid);

		/// <summary>
		/// <see cref="IJobServer#GetJob(Guid)"/>
		/// </summary>
		/// <param name="jobGuid"></param>
		/// <returns></returns>
		public virtual Job GetJob(Guid jobGuid)
		{
			// Returns null before InitializeComponents has created the database.
			if (jobDatabase == null)
			{
				return null;
			}
			return jobDatabase.GetJob(jobGuid);
		}

		/// <summary>
		/// <see cref="IJobServer#GetJobList()"/>
		/// </summary>
		/// <returns></returns>
		public List<Job> GetJobList()
		{
			return GetJobList(false);
		}

		/// <summary>
		/// <see cref="IJobServer#GetJobList(bool)"/>
		/// </summary>
		/// <returns></returns>
		public virtual List<Job> GetJobList(bool includeBackupJobs)
		{
			// A null database yields null rather than an empty list. Above 1000 jobs only a
			// warning is logged, and the full list is still returned.
			List<Job> jobList = (jobDatabase != null) ? jobDatabase.GetJobList(includeBackupJobs) : null;
			if (jobList != null && jobList.Count > 1000)
			{
				Logger.Warning("More than 1000 jobs in the " + ServiceName + " directory.");
			}
			return jobList;
		}

		/// <summary>
		/// <see cref="IJobServer#FindJobs(String)"/>
		/// </summary>
		/// <param name="filterExpression"></param>
		/// <returns></returns>
		public virtual List<Job> FindJobs(String filterExpression)
		{
			if (jobDatabase == null)
			{
				return null;
			}
			return jobDatabase.FindJobs(filterExpression);
		}

		/// <summary>
		/// <see cref="IJobServer#GetFileTransferConnections()"/>
		/// </summary>
		/// <returns></returns>
		public virtual List<String> GetFileTransferConnections()
		{
			List<String> uris = new List<String>();

			// Locks on the server instance, the same lock GetJobServerStatus holds. At most one
			// URI is added: the IP form of the current transfer server's endpoint. The list is
			// empty when there is no server or no endpoint.
			lock (this)
			{
				FileTransferServer fileTransferServer = fileTransferServerFactory.Server;
				if (fileTransferServer != null)
				{
					Uri uri = (fileTransferServer.EndPoint != null) ? fileTransferServer.EndPoint.IpUri : null;
					if (uri != null)
					{
						uris.Add(uri.ToString());
					}
				}
			}
			return uris;
		}

		/// <summary>
		/// <see cref="IJobServer#GetJobFileInfo(List(Guid))"/>
		/// </summary>
		/// <param name="jobGuids"></param>
		/// <returns></returns>
		public virtual List<JobFileInfo> GetJobFileInfo(List<Guid> jobGuids)
		{
			List<JobFileInfo> jobFileInfos = new List<JobFileInfo>();
			// Uses the database's own file manager. Unknown Guids are skipped silently, so three
			// requested Guids with one unknown give two entries.
			IJobFileManager fileManager = (jobDatabase != null) ? jobDatabase.FileManager : null;
			if (fileManager != null)
			{
				foreach (Guid jobGuid in jobGuids)
				{
					Job job = GetJob(jobGuid);
					if (job != null)
					{
						JobFileInfo jobFileInfo = new JobFileInfo(jobGuid);
						// Each entry gets its own newly built connection list.
						jobFileInfo.FileTransferConnections = GetFileTransferConnections();
						jobFileInfo.InputFileInfo = CreateManagedFileInfo(fileManager, job.InputData);
						jobFileInfo.OutputFileInfo = CreateManagedFileInfo(fileManager, job.OutputData);
						jobFileInfo.LogFileInfo = CreateManagedFileInfo(fileManager, job.LogFile);
						jobFileInfos.Add(jobFileInfo);
					}
				}
			}
			else
			{
				Logger.Warning("No FileManager configured");
			}
			return jobFileInfos;
		}

		/// <summary>
		/// <see cref="IJobServer#GetJobServerStatus()"/>
		/// </summary>
		/// <returns></returns>
		public JobServerStatus GetJobServerStatus()
		{
			return GetJobServerStatus(false);
		}

		/// <summary>
		/// <see cref="IJobServer#GetJobServerStatus(bool)"/>
		/// </summary>
		/// <returns></returns>
		public virtual JobServerStatus GetJobServerStatus(bool includeBackupJobs)
		{
			JobServerStatus status = new JobServerStatus();
			lock (this)
			{
				// The connection state only reflects whether a TCP message server object exists.
				status.MessageEndPoint = (xmlMessageServer != null) ? xmlMessageServer.EndPoint : null;
				status.ConnectionState = (xmlMessageServer != null) ? ConnectionState.Connected : ConnectionState.Disconnected;
				status.Version = GetVersion();
				status.InstalledPrinters = GetInstalledPrinters();
				// The version, printers and job list are all gathered while holding the instance
				// lock.
				status.Jobs = GetJobList(includeBackupJobs);
			}
			return status;
		}

		/// <summary>
		/// <see cref="IJobServer#GetJobSpoolerStatus()"/>
		/// </summary>
		public virtual JobSpoolerStatus GetJobSpoolerStatus()
		{
			JobSpoolerStatus status = new JobSpoolerStatus();

			// Counts the list returned by the database's parameterless GetJobList.
			status.JobsInQueue = JobDatabase.GetJobList().Count;

			JobServerStatus jobServerStatus = GetJobServerStatus();
			// Each supported type is added, and it is also added as accepted when the subclass's
			// IsServerAvailable returns true for it.
			foreach (JobTypeStatus jobType in jobServerStatus.SupportedJobTypes)
			{
				status.AddSupportedJobType(jobType.JobType);
				if (IsServerAvailable(jobServerStatus, jobType.JobType))
				{
					status.AddAcceptedJobType(jobType.JobType);
				}
			}

			// retrieve disk space for drive
			string drive = jobDatabase.FileManager.BaseDirectory.FullName.Substring(0, 1);

			// The first character of the file manager's base directory path is taken as the drive
			// letter. For example, "D:\Data" produces the WMI path
			// win32_logicaldisk.deviceid="D:".
			System.Management.ManagementObject disk = new System.Management.ManagementObject(
				string.Format("win32_logicaldisk.deviceid=\"{0}:\"", drive));

			// Get loads the WMI object's properties. FreeSpace and Size come back boxed as
			// unsigned 64-bit byte counts, hence the UInt64 casts.
			disk.Get();
			status.FreeDiskSpace = (UInt64)disk["FreeSpace"];
			status.TotalDiskSpace = (UInt64)disk["Size"];

			return status;
		}

		/// <summary>
		/// <see cref="IJobServer#IsServerAvailable(JobServerStatus, string)"/>
		/// </summary>
		protected abstract bool IsServerAvailable(JobServerStatus jobServerState, String jobType);

		/// <summary>
		/// <see cref="IJobServer#PurgeDatabase()"/>
		/// </summary>
		public virtual void PurgeDatabase()
		{
			// Managed files are purged before the database entries, and each step is skipped if
			// its component is null.
			if (fileManager != null)
			{
				fileManager.Purge();
			}
			if (jobDatabase != null)
			{
				jobDatabase.Purge();
			}
		}

		/// <summary>
		/// <see cref="IJobServer#WakeUpJobQueue()"/>
		/// </summary>
		public void WakeUpJobQueue()
		{
			// Does nothing while no queue processor exists, that is, before initialisation or
			// after disposal.
			if (jobQueueProcessor != null)
			{
				jobQueueProcessor.WakeUp();
			}
		}

		/// <summary>
		/// <see cref="IJobServer#ConfigurationValues"/>
		/// </summary>
		public virtual JobServerConfigurationValues ConfigurationValues
		{
			get
			{
				// Builds a new values object from the current configuration on each read.
				return new JobServerConfigurationValues(Configuration);
			}
		}

		/// <summary>
		/// <see cref="IJobServer#Reconfigure(JobServerConfigurationValues)"/>
		/// </summary>
		public virtual bool Reconfigure(JobServerConfigurationValues configurationValues)
		{
			// Returns false both for null input and for values equal to the current configuration,
			// so false alone does not mean failure.
			if (configurationValues == null)
			{
				Logger.Warning("No configuration values");
				return false;
			}
			if (Configuration.Equals(configurationValues))
			{
				Logger.Information("Configuration values identical - no restart necessary");
				return false;
			}

			Logger.Information("Received new configuration values - restarting server");
			// Stopping before Update means Start rebuilds all components from the new values. The
			// updated configuration is also stored through the configuration manager singleton,
			// and the result is that of Start.
			Stop();
			Configuration.Update(configurationValues);
			Singleton<JobServerConfigurationManager>.GetInstance().Store(Configuration);
			return Start();
		}

		/// <summary>
		/// <see cref="IJobServer#GetInstalledPrinters()"/>
		/// </summary>
		/// <returns></returns>
		public abstract List<PrinterInfo> GetInstalledPrinters();

		/// <summary>
		/// <see cref="IJobServer#GetPrinterInfo()"/>
		/// </summary>
		/// <returns></returns>
		public virtual PrinterInfo GetPrinterInfo(String printerName)
		{
			 // Returns the first printer whose IsSamePrinter matches the name, or null when none
			 // matches.
			 List<PrinterInfo> printers = GetInstalledPrinters();
			 foreach (PrinterInfo printer in printers)
			 {
				 if (printer.IsSamePrinter(printerName))
				 {
					 return printer;
				 }
			 }
			 return null;
		}


		/// <summary>
		/// UploadFile
		/// </summary>
		/// <param name="sourceFile"></param>
		/// <param name="targetFileId"></param>
		/// <returns></returns>
		public JobServerError UploadFile(FileInfo sourceFile, String targetFileId)
		{
			// Resolves the identifier to a managed file and copies the local file into it. A null
			// return means success and InternalError means the copy failed.
			FileInfo targetFile = FileManager.GetFile(targetFileId);
			if (!FileUtilities.Copy(sourceFile, targetFile))
			{
				return JobServerError.InternalError;
			}
			return null;
		}


		/// <summary>
		/// DownloadFile
		/// </summary>
		/// <param name="sourceFileId"></param>
		/// <param name="targetFile"></param>
		/// <returns></returns>
		public JobServerError DownloadFile(String sourceFileId, FileInfo targetFile)
		{
			// Same as UploadFile in the other direction: the managed file identified by
			// sourceFileId is copied to the local target.
			FileInfo sourceFile = FileManager.GetFile(sourceFileId);
			if (!FileUtilities.Copy(sourceFile, targetFile))
			{
				return JobServerError.InternalError;
			}
			return null;
		}

		#endregion IJobServer Implementation

		#region IJobStatusChangedHandler Implementation

		/// <summary>
		/// Handles the BeforeJobStatusChanged event. May be overridden by subclass implementations.
		/// 
		/// <see cref="IJobStatusChangedHandler#ProcessJobStatusChanged(Job, JobStatus)"/>
		/// </summary>
		/// <param name="job"></param>
		/// <param name="newStatus"></param>
		/// <returns></returns>
		protected virtual JobServerError BeforeJobStatusChanged(Job job, JobStatus newStatus)
		{
			// Runs inside the first database lock. A non-null error turns the change into Failed,
			// with the error's message localised for the job's locale.
			return null;
		}

		/// <summary>
		/// Handles the ProcessJobStatusChanged event. May be overridden by subclass implementations.
		/// 
		/// <see cref="IJobStatusChangedHandler#ProcessJobStatusChanged(Job, JobStatus)"/>
		/// </summary>
		/// <param name="job"></param>
		/// <param name="newStatus"></param>
		/// <returns></returns>
		protected virtual JobServerError ProcessJobStatusChanged(Job job, JobStatus newStatus)
		{
			// Runs between the two locked sections, so work here does not hold the database lock.
			// A non-null error also turns the change into Failed.
			return null;
		}

		/// <summary>
		/// Handles the AfterJobStatusChanged event. May be overridden by subclass implementations.
		/// 
		/// <see cref="IJobStatusChangedHandler#ProcessJobStatusChanged(Job, JobStatus)"/>
		/// </summary>
		/// <param name="job"></param>
		protected virtual void AfterJobStatusChanged(Job job)
		{
			// Receives the job as re-read from the database after the update. Only jobs that have
			// ended also wake the queue and go through mail notification.
			if (jobStatusChangedHandler != null)
			{
				jobStatusChangedHandler.JobStatusChanged(new JobStatusChangedEvent(job));
			}
			if (job.HasEnded)
			{
				// WakeUp job queue processor, in case the job has been executed
				WakeUpJobQueue();
				HandleNotification(job);
			}
		}

		/// <summary>
		/// <see cref="IJobStatusChangedHandler#JobStatusChanged(JobStatusChangedEvent)"/>
		/// </summary>
		/// <param name="jobStatusChangedEvent"></param>
		/// <returns></returns>
		public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
		{
			Job job = null;
			// Works on a clone, so the caller's event is not altered when a hook switches it to
			// Failed or a message is filled in.
			JobStatusChangedEvent statusChange = (JobStatusChangedEvent)jobStatusChangedEvent.Clone();

			lock (jobDatabase)
			{
				job = GetJob(statusChange.JobGuid);
				if (job == null)
				{
					Logger.Warning("Job '" + statusChange.JobGuid + "' not found - cannot update status");
					return false;
				}
				// A change that leaves the status as it is returns false without running any hook
				// or touching the database.
				if (statusChange.StatusEquals(job))
				{
					// nothing to change
					return false;
				}

				JobServerError error = null;
				error = BeforeJobStatusChanged(job, statusChange.NewStatus);
				if (error != null)
				{
					statusChange.NewStatus = JobStatus.Failed;
					statusChange.Message = error.GetLocalizedMessage(job.Locale);
				}
			}

			JobServerError processError = ProcessJobStatusChanged(job, statusChange.NewStatus);
			if (processError != null)
			{
				statusChange.NewStatus = JobStatus.Failed;
				statusChange.Message = processError.GetLocalizedMessage(job.Locale);
			}

			// Only a Killed change without a message gets a default text. For example, killing job
			// "Report" stores the localised "BodyJobKilled" string formatted with "Report".
			if (statusChange.Message == null)
			{
				statusChange.Message = GetKilledMessage(statusChange.JobGuid, statusChange.NewStatus);
			}

			lock (jobDatabase)
			{
				// A failed database update is only logged. The job is then re-read so
				// AfterJobStatusChanged sees the stored state, and false is returned only if the
				// job is gone by now.
				bool success = jobDatabase.UpdateJobStatus(statusChange);
				if (!success)
				{
					Logger.Warning("Job database not updated");
				}
				job = GetJob(statusChange.JobGuid);
			}

			if (job == null)
			{
				return false;
			}

			AfterJobStatusChanged(job);
			return true;
		}

		private String GetKilledMessage(Guid jobGuid, JobStatus newStatus)
		{
			if (newStatus != JobStatus.Killed)
			{
				return null;
			}
			Job job = GetJob(jobGuid);
			if (job == null)
			{
				return null;
			}
			return LocalizedResources.GetFormattedString("BodyJobKilled", job.Locale, job.Name);
		}

		/// <summary>
		/// Check if a mail notification has to be sent. 
		/// </summary>
		/// <param name="job"></param>
		private void HandleNotification(Job job)
		{
			// Use notification in job parameters
			try
			{
				// The job's own notification URL is always handled. The configured on-success one
				// is added when the status is Finished, and the on-failure one when HasFailed is
				// true. Any exception, including a parse error, is logged and swallowed here.
				MailNotificationURL notification = MailNotificationURL.Parse(job.Notification);
				MailNotifier.SendNotification(notification, job, jobDatabase, Configuration);

				// Use parameters onSuccess/onFailure, if job has ended
				if (job.Status == JobStatus.Finished)
				{
					MailNotificationURL onSuccess = Configuration.OnSuccessNotification;
					MailNotifier.SendNotification(onSuccess, job, jobDatabase, Configuration);
				}
				if (job.HasFailed)
				{
					MailNotificationURL onFailure = Configuration.OnFailureNotification;
					MailNotifier.SendNotification(onFailure, job, jobDatabase, Configuration);
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.ToString());
			}
		}

		#endregion IJobStatusChangedHandler Implementation

		#region Helper methods

		/// <summary>
		/// Test, if the message port exists and is valid.
		/// </summary>
		/// <param name="messagePort"></param>
		/// <returns></returns>
		private static bool ValidMessagePort(MessagePort messagePort)
		{
			// Only a null port or a negative port number is rejected; 0 and above pass.
			if (messagePort == null)
			{
				return false;
			}
			if (messagePort.Port < 0)
			{
				return false;
			}
			return true;
		}

		private bool IsJobDataAvailable(Job job)
		{
			// A job counts as executable only when its input file exists and holds at least one
			// byte.
			FileInfo input = jobDatabase.FileManager.GetInputFile(job.Guid);
			if (input == null || !input.Exists)
			{
				Logger.Error("No input file for job " + job.Name);
				return false;
			}
			if (input.Length == 0)
			{
				Logger.Error("Input file " + input.FullName + " is empty. Job: " + job.Name);
				return false;
			}
			return true;
		}

		private static ManagedFileInfo CreateManagedFileInfo(IFileManager fileManager, String relativePath)
		{
			// A null path gives null. Otherwise an info object is returned even for a missing
			// file, with Exists and Size set only when the file is present.
			if (relativePath == null)
			{
				return null;
			}
			ManagedFileInfo file = new ManagedFileInfo(relativePath);
			FileInfo fileInfo = fileManager.GetFile(relativePath);
			if ((fileInfo != null) && fileInfo.Exists)
			{
				file.Exists = true;
				file.Size = fileInfo.Length;
			}
			return file;
		}

		#endregion Helper methods
	}
	#endregion AbstractJobServer
}
