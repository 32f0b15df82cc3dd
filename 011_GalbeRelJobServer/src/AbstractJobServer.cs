/*
 * Hosts a job server service on top of the automation service base. InitializeComponents builds
 * the file manager, job database, file transfer factory, worker manager, status message queue,
 * status dispatcher, queue processor, optional staging manager and XML message servers from the
 * configuration. StartComponents starts them and opens messaging last, and DisposeComponents tears
 * them down again. Jobs arrive through CreateJob or AssignJob, ExecuteJob marks them
 * ReadyForExecution and wakes the queue processor, and every status change passes through
 * JobStatusChanged, which runs the subclass hooks around the database update. The job database
 * object doubles as the lock that serialises job lookups and status writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.FileTransfer.Server;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Server;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Persistence;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Localization;
using GalbeRel.JobServer.Notification;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.States.Legacy;
using GalbeRel.JobServer.Staging;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer
{
  /// <summary>
  /// Subclasses supply the worker manager, the message handler, the job capability and kill logic,
  /// availability checks and the installed printer list; everything else is wired here.
  /// </summary>
  public abstract class AbstractJobServer<C> : AbstractAutomationServiceServer<C>, IJobServer, IXmlMessageServerProvider
      where C : JobServerConfiguration
  {
    private IJobFileManager fileManager;
    private IJobDatabase jobDatabase;

    private XmlMessageServer xmlMessageServer;
    private XmlMessageServer udpXmlMessageServer;
    private IXmlMessageLogger xmlMessageLogger;
    private FileTransferServerFactory fileTransferServerFactory;

    private IJobWorkerManager workerManager;
    private IJobStatusChangedHandler jobStatusChangedHandler;
    private JobQueueProcessor jobQueueProcessor;
    /// <summary>
    /// Created before the dispatcher that forwards status changes into it, and started after the
    /// worker manager and queue processor.
    /// </summary>
    private StatusMessageQueue messageQueue;
    private JobStagingManager jobStagingManager;

    protected abstract IJobWorkerManager CreateJobWorkerManager();

    protected abstract IXmlMessageHandler CreateMessageHandler();

    public abstract CanHandleJobResult CanHandleJob(string jobType, List<JobParameter> parameters);

    public abstract KillJobResult KillJob(Guid jobGuid);

    protected abstract bool IsServerAvailable(JobServerStatus jobServerState, string jobType);

    public abstract List<PrinterInfo> GetInstalledPrinters();

    /// <summary>
    /// The preferred address is applied before the IP configuration is logged, so the logged
    /// configuration already reflects it; an empty setting leaves the local host choice untouched.
    /// </summary>
    public AbstractJobServer(string serviceName, string displayName, C configuration)
        : base(serviceName, displayName, configuration)
    {
      // Set preferred IP Address if one is defined
      LocalHost localHost = Singleton<LocalHost>.GetInstance();
      string preferedIPAddress = configuration.PreferredIPAddress;
      if (!Strings.IsEmpty(preferedIPAddress))
      {
        localHost.SetPreferredIPAddress(configuration.PreferredIPAddress);
      }

      // Show IP Configuration
      localHost.LogIPConfiguration();

      // Show environment info
      Logger.LogEnvironment();
    }

    public IJobFileManager FileManager
    {
      get { return fileManager; }
    }

    public IJobDatabase JobDatabase
    {
      get { return jobDatabase; }
    }

    public IJobWorkerManager WorkerManager
    {
      get { return workerManager; }
    }

    public IJobStagingManager JobStagingManager
    {
      get { return jobStagingManager; }
    }

    public IProxyFactory<IJobStatusChangedHandler> JobStatusChangedHandlerProxyFactory
    {
      get { return Configuration.Classes.JobStatusChangedHandlerProxyFactory; }
    }

    public XmlMessageServer XmlMessageServer
    {
      get { return xmlMessageServer; }
    }

    public XmlMessageServer UdpXmlMessageServer
    {
      get { return udpXmlMessageServer; }
    }

    /// <summary>
    /// Returns false when no worker manager can be created or when a configured TCP message server
    /// cannot be created; a missing UDP discovery server does not fail initialisation.
    /// </summary>
    protected override bool InitializeComponents(C configuration)
    {
      SetTraceLevel(configuration.TraceLevel);

      DirectoryInfo dataDirectory = configuration.DataDirectoryInfo;
      Logger.Information("Using data directory " + dataDirectory.FullName);

      // The files and metadata directories are named after the service, e.g. service "Spool" under
      // data directory D gives "D/Spool Files" and "D/Spool MetaData".
      DirectoryInfo filesDirectory = FileUtilities.DirectoryInfo(dataDirectory, ServiceName + " Files");
      fileManager = new JobFileManager(filesDirectory);

      DirectoryInfo database = FileUtilities.DirectoryInfo(dataDirectory, ServiceName + " MetaData");
      // The database receives the same file manager, so job files and job records stay in step
      // when jobs are deleted or purged.
      jobDatabase = Persistence.JobDatabase.CreateInstance(database, GetVersion(), fileManager, configuration.KeepJobData);

      fileTransferServerFactory = new FileTransferServerFactory(DisplayName + " File Transfer", configuration.Classes.ListenerFactory, 
          configuration.FileTransferPort, fileManager, configuration.OpenFirewall);

      // Job worker manager must exist before starting the status message queue
      workerManager = CreateJobWorkerManager();
      if (workerManager == null)
      {
        return false;
      }

      // Must be instantiated before JobStatusChangeDispatcher
      messageQueue = new StatusMessageQueue(jobDatabase, JobStatusChangedHandlerProxyFactory);

      jobStatusChangedHandler = new JobStatusChangedDispatcher(workerManager, messageQueue);

      jobQueueProcessor = new JobQueueProcessor(jobDatabase, workerManager, configuration.JobQueuePollingIntervalInSeconds);

      // Staging stays null when no staging configuration exists; Start and Dispose check for that.
      if (configuration.JobStagingConfiguration != null)
      {
        jobStagingManager = Staging.JobStagingManager.CreateInstance(configuration.JobStagingConfiguration, DisplayName + " Staging", this, false);
      }

      // Message Port may be undefined (Port = -1), e.g. for Aggregation (in a server farm)
      if (ValidMessagePort(configuration.MessagePort))
      {
        xmlMessageServer = XmlMessageServer.CreateInstance(DisplayName + " XML Messaging", configuration.Classes.ListenerFactory,
                                                           configuration.MessagePort, configuration.OpenFirewall);
        if (xmlMessageServer == null)
        {
          return false;
        }      
      }

      // Discovery needs both the flag and a usable port; if creation returns null the field stays
      // null and StartMessaging simply skips it.
      if (configuration.EnableDiscovery == true && ValidMessagePort(configuration.DiscoveryPort))
      {
        udpXmlMessageServer = XmlMessageServer.CreateInstance(DisplayName + " XML Messaging (UDP)", configuration.Classes.ListenerFactory,
                                                           configuration.DiscoveryPort, configuration.OpenFirewall);
      }

      return true;
    }

    /// <summary>
    /// Back-end components start first and messaging last, so messages only arrive once the worker
    /// manager and queue processor are running; any false return aborts the remaining steps.
    /// </summary>
    protected override bool StartComponents()
    {
      if (workerManager == null)
      {
        Logger.Error("No JobWorkerManager");
        return false;
      }

      if (workerManager.Start() == false)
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
        // The staging manager is registered with the status-handler proxy factory under its own
        // callback address, so that address resolves to this in-process instance.
        JobStatusChangedHandlerProxyFactory.RegisterProxy(jobStagingManager.CallbackAddress, jobStagingManager);
      }

      if (StartMessaging() == false)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Messaging is shut first so no new requests reach components being disposed; each field is
    /// set to null afterwards, so a second call does nothing.
    /// </summary>
    protected override void DisposeComponents()
    {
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

      if (messageQueue != null)
      {
        messageQueue.Dispose();
        messageQueue = null;
      }
    }

    /// <summary>
    /// One handler instance serves both the TCP and UDP servers; only the TCP server gets a file
    /// message logger.
    /// </summary>
    private bool StartMessaging()
    {
      IXmlMessageHandler messageHandler = CreateMessageHandler();

      if (xmlMessageServer != null)
      {
        xmlMessageLogger = FileXmlMessageLogger.CreateInstance(Configuration.MessageLogFile);
        if (xmlMessageServer.Start(messageHandler, xmlMessageLogger) == false)
        {
          return false;
        }
      }

      if (udpXmlMessageServer != null)
      {
        if (udpXmlMessageServer.Start(messageHandler) == false)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// The logger is disposed after the TCP server that writes to it.
    /// </summary>
    private void StopMessaging()
    {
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

    /// <summary>
    /// Null whenever no TCP message server exists, e.g. a message port of -1 or after
    /// DisposeComponents.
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
    /// The input data identifier is derived from the new job's Guid, so a client can upload input
    /// right after creation; the job is stored before it is returned.
    /// </summary>
    public virtual Job CreateJob(JobDescriptor descriptor, List<JobParameter> parameters, string clientRefId)
    {
      Job job = new Job(descriptor);

      Logger.Information("Creating job " + job.Name + " (" + job.Guid + ")");

      job.ClientRefId = clientRefId;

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
    /// When a file manager exists, the incoming job's file references are reset: input points to
    /// this server's own input location, output and log are cleared.
    /// </summary>
    public virtual AssignJobResult AssignJob(Job job)
    {
      if (fileManager != null)
      {
        job.InputData = fileManager.GetInputFileIdentifier(job.Guid);
        job.OutputData = null;
        job.LogFile = null;
      }

      // This complicated looking dance with jobDatabase locking is here to support
      // Redundant Dispatching: If the same job is assigned due to a re-configuration
      // the database is updated but startup of the job is not repeated
      bool jobAdded = false;
      lock (jobDatabase)
      {
        if (jobDatabase.GetJob(job.Guid) != null)
        {
          Logger.Warning("Job '" + job.Name + "' already assigned - updating");
          jobDatabase.Delete(job.Guid, true);
        }
        jobAdded = jobDatabase.Add(job);
      }

      // A successful assignment carries the file transfer connections, telling the caller where to
      // send the job's input.
      if (jobAdded == true)
      {
        return new AssignJobResult(true, job, GetFileTransferConnections());
      }

      return new AssignJobResult(false, null, null);
    }

    public bool ExecuteJob(Guid jobGuid)
    {
      return ExecuteJob(jobGuid, null);
    }

    /// <summary>
    /// A nested JobStatusChanged call reports Failed while this lock is held; that method locks the
    /// same object again, which works because monitors are re-entrant on the same thread.
    /// </summary>
    public virtual bool ExecuteJob(Guid jobGuid, string callbackUri)
    {
      lock (jobDatabase)
      {
        Job job = jobDatabase.GetJob(jobGuid);
        if (job == null)
        {
          JobStatusChanged(new JobStatusChangedEvent(jobGuid, JobStatus.Failed));
          return false;
        }

        if (IsJobDataAvailable(job) == false)
        {
          JobStatusChanged(new JobStatusChangedEvent(jobGuid, JobStatus.Failed));
          return false;
        }

        if (callbackUri != null)
        {
          jobDatabase.SetCallbackUri(jobGuid, callbackUri);
        }

        // Only a successful switch to ReadyForExecution wakes the queue processor, which then
        // picks the job up.
        bool result = jobDatabase.UpdateJobStatus(new JobStatusChangedEvent(jobGuid, JobStatus.ReadyForExecution));
        if (result == true)
        {
          WakeUpJobQueue();
        }

        return result;
      }
    }

    /// <summary>
    /// The second result flag is always false here.
    /// </summary>
    public virtual DeleteJobResult DeleteJob(Guid jobGuid, bool force)
    {
      bool result = jobDatabase.Delete(jobGuid, force);
      return new DeleteJobResult(result, false);
    }

    public virtual Job GetJob(Guid jobGuid)
    {
      if (jobDatabase == null)
      {
        return null;
      }

      return jobDatabase.GetJob(jobGuid);
    }

    public List<Job> GetJobList()
    {
      return GetJobList(false);
    }

    /// <summary>
    /// Returns null when no database exists; the warning fires only above 1000 jobs, e.g. 1001 logs
    /// it and 1000 does not.
    /// </summary>
    public virtual List<Job> GetJobList(bool includeBackupJobs)
    {
      List<Job> jobList = jobDatabase != null ? jobDatabase.GetJobList(includeBackupJobs) : null;
      if (jobList != null && jobList.Count > 1000)
      {
        Logger.Warning("More than 1000 jobs in the " + ServiceName + " directory.");
      }

      return jobList;
    }

    public virtual List<Job> FindJobs(string filterExpression)
    {
      if (jobDatabase == null)
      {
        return null;
      }

      return jobDatabase.FindJobs(filterExpression);
    }

    /// <summary>
    /// Yields at most one entry, the IP URI of the file transfer server; the list is empty when the
    /// factory has no server or the endpoint has no IP URI.
    /// </summary>
    public virtual List<string> GetFileTransferConnections()
    {
      List<string> data = new List<string>();

      // Get JobData URL
      lock (this)
      {
        FileTransferServer fileTransferServer = fileTransferServerFactory.Server;
        if (fileTransferServer != null)
        {
          MessageEndPoint endPoint = fileTransferServer.EndPoint;
          Uri uri = endPoint?.IpUri;
          if (uri != null)
          {
            data.Add(uri.ToString());
          }
        }
      }

      return data;
    }

    /// <summary>
    /// Guids of unknown jobs are skipped, so the result can be shorter than the input list; null
    /// file paths give null file info entries.
    /// </summary>
    public virtual List<JobFileInfo> GetJobFileInfo(List<Guid> jobGuids)
    {
      List<JobFileInfo> jobFileInfo = new List<JobFileInfo>();

      IJobFileManager fileManager = jobDatabase != null ? jobDatabase.FileManager : null;
      if (fileManager != null)
      {
        foreach (Guid jobGuid in jobGuids)
        {
          Job job = GetJob(jobGuid);
          if (job != null)
          {
            JobFileInfo data = new JobFileInfo(jobGuid);
            data.FileTransferConnections = GetFileTransferConnections();
            data.InputFileInfo = CreateManagedFileInfo(fileManager, job.InputData);
            data.OutputFileInfo = CreateManagedFileInfo(fileManager, job.OutputData);
            data.LogFileInfo = CreateManagedFileInfo(fileManager, job.LogFile);

            jobFileInfo.Add(data);
          }
        }
      }
      else
      {
        Logger.Warning("No FileManager configured");
      }

      return jobFileInfo;
    }

    public JobServerStatus GetJobServerStatus()
    {
      return GetJobServerStatus(false);
    }

    /// <summary>
    /// The lock on this keeps the endpoint, state, printers and job list consistent with each other
    /// for one snapshot.
    /// </summary>
    public virtual JobServerStatus GetJobServerStatus(bool includeBackupJobs)
    {
      JobServerStatus status = new JobServerStatus();

      lock (this)
      {
        status.MessageEndPoint = (xmlMessageServer != null) ? xmlMessageServer.EndPoint : null;
        // Available is reported when a message server exists, and Unknown when none does.
        status.ConnectionState = (xmlMessageServer != null) ? ConnectionState.Available : ConnectionState.Unknown;
        status.Version = GetVersion();

        status.InstalledPrinters = GetInstalledPrinters();

        status.Jobs = GetJobList(includeBackupJobs);
      }

      return status;
    }

    /// <summary>
    /// Every supported job type is listed, but it is listed as accepted only when the subclass
    /// reports the server available for it.
    /// </summary>
    public virtual JobSpoolerStatus GetJobSpoolerStatus()
    {
      JobSpoolerStatus status = new JobSpoolerStatus();

      status.JobsInQueue = JobDatabase.GetJobList().Count;

      JobServerStatus jobServerStatus = GetJobServerStatus();
      foreach (JobTypeStatus supportedJob in jobServerStatus.SupportedJobTypes)
      {
        status.AddSupportedJobType(supportedJob.JobType);
        if (IsServerAvailable(jobServerStatus, supportedJob.JobType))
        {
          status.AddAcceptedJobType(supportedJob.JobType);
        }
      }

      // Only the first character of the data path is used as the drive: a drive letter such as
      // C on Windows, the root / elsewhere. A UNC path would not yield a valid drive.
      string driveLetter = jobDatabase.FileManager.BaseDirectory.FullName.Substring(0, 1);

      // E.g. a data path starting with "C:\" gives drive "C", whose free and total bytes are cast
      // to unsigned values.
      System.IO.DriveInfo disk = new System.IO.DriveInfo(driveLetter);
      status.FreeDiskSpace = (ulong)disk.TotalFreeSpace;
      status.TotalDiskSpace = (ulong)disk.TotalSize;

      return status;
    }

    /// <summary>
    /// Files are purged before the database records that reference them.
    /// </summary>
    public virtual void PurgeDatabase()
    {
      if (fileManager != null)
      {
        fileManager.Purge();
      }

      if (jobDatabase != null)
      {
        jobDatabase.Purge();
      }
    }

    public void WakeUpJobQueue()
    {
      if (jobQueueProcessor != null)
      {
        jobQueueProcessor.WakeUp();
      }
    }

    public virtual JobServerConfigurationValues ConfigurationValues
    {
      get
      {
        return new JobServerConfigurationValues(Configuration);
      }
    }

    /// <summary>
    /// Returns false without restarting when no values are given or they equal the current
    /// configuration; otherwise the result is that of the restart.
    /// </summary>
    public virtual bool Reconfigure(JobServerConfigurationValues configurationValues)
    {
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

      // Stop the server
      Stop();

      // Update configuration values
      Configuration.Update(configurationValues);
      JobServerConfigurationManager configurationManager = Singleton<JobServerConfigurationManager>.GetInstance();
      configurationManager.Store(Configuration);

      // Restart the server from the new configuration values
      return Start();
    }

    /// <summary>
    /// Returns the first installed printer that IsSamePrinter matches, or null if none does.
    /// </summary>
    public virtual PrinterInfo GetPrinterInfo(string printerName)
    {
      List<PrinterInfo> printerInfos = GetInstalledPrinters();
      foreach (PrinterInfo printerInfo in printerInfos)
      {
        if (printerInfo.IsSamePrinter(printerName) == true)
        {
          return printerInfo;
        }
      }

      return null;
    }

    /// <summary>
    /// Uploads the specified source file to the local file server.
    /// </summary>
    /// <param name="sourceFile">Source file.</param>
    /// <param name="targetFileId">The file identifier of the target file.</param>
    public JobServerError UploadFile(FileInfo sourceFile, String targetFileId)
    {
      // Copy source file to file server
      FileInfo targetFile = FileManager.GetFile(targetFileId);
      // A null return means success; a failed copy into the file identified by the target id maps
      // to InternalError.
      if (!FileUtilities.Copy(sourceFile, targetFile))
      {
        return JobServerError.InternalError;
      }
      return null;
    }

    /// <summary>
    /// Downloads the specified source file to the specified target file.
    /// </summary>
    /// <param name="sourceFileId">The file identifier of the source file.</param>
    /// <param name="targetFile">The target file.</param>
    public JobServerError DownloadFile(String sourceFileId, FileInfo targetFile)
    {
      // Copy file from file server to executable's working directory
      FileInfo sourceFile = FileManager.GetFile(sourceFileId);
      // Same contract as UploadFile, with the source resolved from its file identifier.
      if (!FileUtilities.Copy(sourceFile, targetFile))
      {
        return JobServerError.InternalError;
      }
      return null;
    }


    /// <summary>
    /// Called before the job status is updated.
    /// 
    /// Specializations may override this method to execute logic that updates the specified job.
    /// </summary>
    protected virtual JobServerError BeforeJobStatusChanged(Job job, JobStatus newStatus)
    {
      return null;    // No error
    }

    /// <summary>
    /// Called after the job status has been updated.
    /// 
    /// Specializations may override this method to process the specified job.
    /// </summary>
    protected virtual JobServerError ProcessJobStatusChanged(Job job, JobStatus newStatus)
    {
      return null;    // No error
    }

    /// <summary>
    /// Called after the job status has been updated.
    /// 
    /// Specializations may override this method to perform extra tasks for the specified job.
    /// </summary>
    protected virtual void AfterJobStatusChanged(Job job)
    {
      // The dispatcher gets an event built from the job as stored after the update.
      if (jobStatusChangedHandler != null)
      {
        jobStatusChangedHandler.JobStatusChanged(new JobStatusChangedEvent(job));
      }

      // An ended job lets the queue processor look for further work, and it is the only case that
      // sends notifications.
      if (job.HasEnded)
      {
        WakeUpJobQueue();
        HandleNotification(job);
      }
    }

    /// <summary>
    /// Returns true only when a stored job exists and was processed; unknown jobs and unchanged
    /// statuses return false. The update runs in three phases: a locked check with the before-hook,
    /// unlocked processing, then a locked write and re-read.
    /// </summary>
    public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
    {
      // Take a copy of the passed object to prevent the original object from being altered.
      // Make sure that the copy is of the exact same type as the original object (deep cloning)
      JobStatusChangedEvent statusChange = jobStatusChangedEvent.Clone() as JobStatusChangedEvent;

      Job job = null;

      // Interlock job database access from state change until the end of the status update.
      lock (jobDatabase)
      {
        // Search for the job
        job = GetJob(statusChange.JobGuid);
        if (job == null)
        {
          Logger.Warning("Job '" + statusChange.JobGuid + "' not found - cannot update status");
          return false;
        }

        // ========== No change, no update ==========
        if (statusChange.StatusEquals(job))
        {
          return false;
        }

        JobServerError error = BeforeJobStatusChanged(job, statusChange.NewStatus);
        if (error != null)
        {
          // A hook error replaces the requested status with Failed and a message localised to the
          // job's locale.
          statusChange.NewStatus = JobStatus.Failed;
          statusChange.Message = error.GetLocalizedMessage(job.Locale);
        }
      }  // lock (jobDatabase)

      // Process change offline...
      {
        // Runs outside the database lock, so lengthy processing does not block other job lookups
        // or status writes.
        JobServerError error = ProcessJobStatusChanged(job, statusChange.NewStatus);
        if (error != null)
        {
          statusChange.NewStatus = JobStatus.Failed;
          statusChange.Message = error.GetLocalizedMessage(job.Locale);
        }

        // Only filled when neither the caller nor a hook error set a message; e.g. a Killed change
        // without a message gets the localised "job killed" text.
        if (statusChange.Message == null)
        {
          statusChange.Message = GetKilledMessage(statusChange.JobGuid, statusChange.NewStatus);
        }
      }

      // Interlock job database access from state change until the end of the status update.
      lock (jobDatabase)
      {
        // A failed write is only logged; the job is read back so the after-hook sees what the
        // database actually holds.
        bool updated = jobDatabase.UpdateJobStatus(statusChange);
        if (updated == false)
        {
          Logger.Warning("Job database not updated");   // Don't exit
        }

        // Search for updated job
        job = GetJob(statusChange.JobGuid);
        // The job can disappear between the two locked sections, in which case no after-hook runs.
        if (job == null)
        {
          return false;
        }
      }

      // Process change online...
      AfterJobStatusChanged(job);
      return true;

    }

    /// <summary>
    /// Returns null for every status but Killed, and for jobs that are no longer found.
    /// </summary>
    private string GetKilledMessage(Guid jobGuid, JobStatus newStatus)
    {
      if (newStatus != JobStatus.Killed)
      {
        // Message only for Killed jobs
        return null;
      }

      // Find job to get name and locale
      Job job = GetJob(jobGuid);
      if (job == null)
      {
        return null;
      }

      return LocalizedResources.GetFormattedString("BodyJobKilled", job.Locale, job.Name);
    }

    /// <summary>
    /// Sends the job's own notification, then the configured success notice for Finished jobs or
    /// the failure notice for failed ones; any exception is logged so a notification problem never
    /// aborts the status update.
    /// </summary>
    private void HandleNotification(Job job)
    {
      try
      {

        MailNotificationURL notificationUrl = MailNotificationURL.Parse(job.Notification);
        MailNotifier.SendNotification(notificationUrl, job, jobDatabase, Configuration);

        // Handle JobServerConfiguration OnSuccessNotification
        if (job.Status == JobStatus.Finished)
        {
          MailNotifier.SendNotification(Configuration.OnSuccessNotification, job, jobDatabase, Configuration);
        }

        // Handle JobServerConfiguration OnFailureNotification
        if (job.HasFailed)
        {
          MailNotifier.SendNotification(Configuration.OnFailureNotification, job, jobDatabase, Configuration);
        }
      }
      catch (Exception exception)
      {
        Logger.Error(exception.ToString());
      }
    }

    /// <summary>
    /// A null port or a negative number is invalid, e.g. -1; zero and positive numbers pass.
    /// </summary>
    private static bool ValidMessagePort(MessagePort messagePort)
    {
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

    /// <summary>
    /// Rejects a job whose input file is missing or zero bytes long, logging which case applied.
    /// </summary>
    private bool IsJobDataAvailable(Job job)
    {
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

    /// <summary>
    /// Returns null for a null path; for a file that does not exist, the info only carries the path
    /// and Exists and Size keep their defaults.
    /// </summary>
    private static ManagedFileInfo CreateManagedFileInfo(IFileManager fileManager, string relativePath)
    {
      if (relativePath == null)
      {
        return null;
      }

      ManagedFileInfo managedFileInfo = new ManagedFileInfo(relativePath);

      FileInfo file = fileManager.GetFile(relativePath);
      if (file != null && file.Exists)
      {
        managedFileInfo.Exists = true;
        managedFileInfo.Size = file.Length;
      }

      return managedFileInfo;
    }
  }
}
