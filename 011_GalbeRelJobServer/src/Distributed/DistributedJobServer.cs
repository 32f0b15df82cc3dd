namespace GalbeRel.JobServer.Distributed
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using GalbeRel.AutomationCore.Messaging;
  using GalbeRel.AutomationCore.Net;
  using GalbeRel.AutomationCore.Printing;
  using GalbeRel.AutomationCore.Services;
  using GalbeRel.AutomationCore.Utilities;
  using GalbeRel.JobServer.Messaging;
  using GalbeRel.JobServer.Proxies;
  using GalbeRel.JobServer.ServerManager;
  using GalbeRel.JobServer.Standalone;
  using GalbeRel.JobServer.States;
  using GalbeRel.JobServer.Types;
  using GalbeRel.AutomationCore.Logging;

  /// <summary>
  /// Spooler that owns no workers of its own: it forwards each job to a registered job server and
  /// pulls results back, keeping its own job database in step with the remote servers.
  /// </summary>
  public class DistributedJobServer : AbstractJobServer<DistributedJobServerConfiguration>
  {
    public static readonly String SERVICE_NAME = "JobSpooler";
    public static readonly String DISPLAY_NAME = "Modeling Suite Job Spooler";
    public static readonly String EVENT_LOG_NAME = "Job Spooler";

    private IJobServerManagerServer serverManager;
    private Synchronizer synchronizer;
    private InternalJobServer internalJobServer;

    /// <summary>
    /// JobServer
    /// Constructor
    /// </summary>
    public DistributedJobServer(DistributedJobServerConfiguration configuration)
      : base(SERVICE_NAME, DISPLAY_NAME, configuration)
    {
    }

    #region AbstractJobServer

    /// <summary>
    /// JobServer
    /// See base class.
    /// </summary>
    protected override IJobWorkerManager CreateJobWorkerManager()
    {
      return new DistributedJobWorkerManager(this);
    }

    /// <summary>
    /// JobServer
    /// See base class.
    /// </summary>
    protected override IXmlMessageHandler CreateMessageHandler()
    {
      XmlMessageDispatcher dispatcher = new XmlMessageDispatcher();
      dispatcher.Add(new JobServerMessageHandler(this));
      // The server manager's handler is created here, so InitializeComponents must have set
      // serverManager before the base class asks for a message handler.
      dispatcher.Add(serverManager.CreateMessageHandler());
      return dispatcher;
    }

    #endregion AbstractJobServer

    #region JobServer implementation

    /// <summary>
    /// JobServer
    /// proxy factory
    /// </summary>
    public IProxyFactory<IJobServer> JobServerProxyFactory
    {
      get { return Configuration.Classes.JobServerProxyFactory; }
    }

    /// <summary>
    /// JobServer
    /// server manager
    /// </summary>
    public IJobServerManagerServer ServerManager
    {
      get { return serverManager; }
    }

    /// <summary>
    /// JobServer
    /// internal job server
    /// </summary>
    public StandaloneJobServer InternalJobServer
    {
      // Null until the internal server is configured, and null again if it fails to start or
      // register.
      get { return internalJobServer == null ? null : internalJobServer.JobServer; }
    }

    /// <summary>
    /// JobServer
    /// Init
    /// </summary>
    protected override bool InitializeComponents(DistributedJobServerConfiguration configuration)
    {
      if (!base.InitializeComponents(configuration))
      {
        return false;
      }
      DirectoryInfo dataDirectory = configuration.DataDirectoryInfo;
      // Server manager metadata lives in its own folder under the data directory, named after the
      // service.
      DirectoryInfo jobServerManagerMetaData = FileUtilities.DirectoryInfo(dataDirectory, ServiceName + " MetaData");
      IJobServerManagerFactory factory = configuration.Classes.JobServerManagerFactory;
      serverManager = factory.CreateJobServerManager(configuration.ServerManagerConfiguration, jobServerManagerMetaData, this, JobServerProxyFactory);
      // Every state refresh from the server manager drives the synchronizer and wakes the job
      // queue.
      serverManager.StatesUpdated += new StatesUpdatedHandler(OnStatesUpdated);

      synchronizer = new Synchronizer(JobDatabase, this);
      if (Configuration.RunInternalJobServer)
      {
        // Only created here; it is started later in StartComponents, once the server manager runs,
        // because starting it registers it with that manager.
        internalJobServer = GalbeRel.JobServer.Distributed.InternalJobServer.CreateInstance(configuration.DataDirectoryInfo);
      }
      return true;
    }

    /// <summary>
    /// JobServer
    /// Start implementation
    /// </summary>
    protected override bool StartComponents()
    {
      if (!base.StartComponents())
      {
        return false;
      }
      // A failed server manager start aborts startup before the internal server is started.
      if (serverManager != null)
      {
        if (!serverManager.Start())
        {
          return false;
        }
      }
      if (internalJobServer != null)
      {
        // The result is not checked: a failing internal server is disposed and logged but does not
        // stop the spooler from starting.
        StartInternalServer();
      }
      return true;
    }

    /// <summary>
    /// JobServer
    /// See base class.
    /// </summary>
    protected override void DisposeComponents()
    {
      // The base components are disposed first, then the server manager, internal server and
      // synchronizer.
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

    /// <summary>
    /// JobServer
    /// check if that the type of the job can be handled by this job server. See JobServer.
    /// </summary>
    public override CanHandleJobResult CanHandleJob(String jobType, List<JobParameter> parameters)
    {
      // Returns the first candidate server that can handle the job; a null result from a server
      // counts as "cannot handle".
      List<JobServerStatus> jobServers = JobAssigner.GetCandidateJobServers(jobType, serverManager.GetRegisteredJobServers());
      foreach (JobServerStatus jobServerStatus in jobServers)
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
    /// JobServer
    /// kill the job with the specified guid. See JobServer.
    /// </summary>
    public override KillJobResult KillJob(Guid jobGuid)
    {
      Job job = JobDatabase.GetJob(jobGuid);
      if (job == null)
      {
        Logger.Warning("Cannot find job " + jobGuid.ToString());
        return new KillJobResult(false, false);
      }
      // The kill goes to the server that runs the job; the local database entry is left to the
      // status change that follows.
      IJobServer proxy = JobServerProxyFactory.CreateProxy(job.Server);
      if (proxy == null)
      {
        Logger.Warning("Cannot contact Job Server for job " + jobGuid.ToString());
        return new KillJobResult(false, false);
      }
      return proxy.KillJob(jobGuid);
    }

    /// <summary>
    /// JobServer
    /// get the current status of the job server. See JobServer.
    /// </summary>
    public override JobServerStatus GetJobServerStatus(Boolean includeBackupJobs)
    {
      lock (this)
      {
        JobServerStatus status = base.GetJobServerStatus(includeBackupJobs);
        // Supported job types are the union over all registered servers, so the spooler reports
        // whatever any of them can run.
        status.IsDistributed = true;
        List<JobServerStatus> jobServerStates = serverManager.GetRegisteredJobServers();
        foreach (JobServerStatus jobServerStatus in jobServerStates)
        {
          foreach (JobTypeStatus jobTypeStatus in jobServerStatus.SupportedJobTypes)
          {
            status.AddSupportedJobType(jobTypeStatus);
          }
        }
        return status;
      }
    }

    /// <summary>
    /// JobServer
    /// checks if it is acceptable to dispatch a job of the specified type
    /// to a job server with the specified status.
    /// </summary>
    protected override Boolean IsServerAvailable(JobServerStatus jobServerStatus, String jobType)
    {
      // The passed status is not looked at: the spooler counts as available when any registered
      // server has resources for the job type.
      List<JobServerStatus> jobServerStatusList = serverManager.GetRegisteredJobServers();
      foreach (JobServerStatus status in jobServerStatusList)
      {
        if (status.ResourcesAvailable(jobType))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// JobServer
    /// See JobServer.
    /// </summary>
    public override List<PrinterInfo> GetInstalledPrinters()
    {
      List<PrinterInfo> printerInfos = new List<PrinterInfo>();
      List<JobServerStatus> jobServerStatusList = serverManager.GetRegisteredJobServers();
      foreach (JobServerStatus jobServerStatus in jobServerStatusList)
      {
        // Printers are only collected from servers that are currently reachable.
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

    #endregion JobServer implementation

    #region Internal job status changed handling

    /// <summary>
    /// JobServer
    /// called by the job worker manager when the status of a job is about
    /// to change.
    /// </summary>
    protected override JobServerError BeforeJobStatusChanged(Job job, JobStatus newStatus)
    {
      JobServerError error = base.BeforeJobStatusChanged(job, newStatus);
      if (error != null)
      {
        // Errors from the base class are passed on, so a base failure blocks the status change.
        return error;
      }
      /*
       * To avoid race conditions with the synchronization process
       * do not depend on the job server manager knowing that the
       * job has finished. This is why the the job is put into the state
       * TransferringResult.
       */
      if (JobServerEnums.IsFinalizedState(newStatus))
      {
        // The job is parked in TransferringResult before the final state is stored, so a
        // synchronizer pass that sees the job finished on the remote side finds it already being
        // handled rather than acting on it a second time.
        JobDatabase.UpdateJobStatus(new JobStatusChangedEvent(
          job.Guid, JobStatus.TransferringResult));
      }
      return null;
    }

    /// <summary>
    /// JobServer
    /// called by the job worker manager when the status of a job is about
    /// to change. This message allows the job server to handle errors.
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
      // A job already in TransferringResult is being downloaded by an earlier notification; a
      // second final-state event would download it twice.
      if (job.Status == JobStatus.TransferringResult)
      {
        Logger.Warning("Finished job '" + job.Name + "' currently processed - ignoring this state change");
        return null;
      }
      return DownloadResultData(job, newStatus);
    }

    /// <summary>
    /// JobServer
    /// called by the job worker manager when the status of a job has changed.
    /// </summary>
    protected override void AfterJobStatusChanged(Job job)
    {
      if (job.HasEnded)
      {
        IJobServer jobServer = JobServerProxyFactory.CreateProxy(job.Server);
        if (jobServer != null)
        {
          // Remote job data is removed once the job has ended locally; the false argument is
          // passed on as given.
          jobServer.DeleteJob(job.Guid, false);
        }
        // The refresh is skipped while a synchronizer pass runs, since that pass already works
        // from fresh states.
        if (serverManager != null && !IsSynchronizerRunning())
        {
          serverManager.RefreshJobServerStates(5);
        }
      }
      base.AfterJobStatusChanged(job);
    }

    /// <summary>
    /// JobServer
    /// checks if the synchronizer is running.
    /// </summary>
    private Boolean IsSynchronizerRunning()
    {
      return synchronizer != null && synchronizer.IsRunning;
    }

    /// <summary>
    /// JobServer
    /// gets called by the server manager if the states of job servers
    /// have changed.
    /// </summary>
    private void OnStatesUpdated(List<JobServerStatus> jobServerStatusList)
    {
      /*
       * Every time the server manager got job server states the synchronizer
       * is started to synchronize the job server intrinsic job state with the
       * job database of the job spooler. However, if the synchronizer is
       * still running the actual update request is ignored.
       */
      if (synchronizer != null)
      {
        // Updates that arrive during a running pass are dropped rather than queued; the next state
        // update starts a new pass.
        if (!synchronizer.IsRunning)
        {
          synchronizer.Synchronize(jobServerStatusList);
        }
      }
      // Runs on every update, so newly free servers pick up queued jobs even when synchronization
      // was skipped.
      WakeUpJobQueue();
    }

    /// <summary>
    /// JobServer
    /// </summary>
    private Boolean StartInternalServer()
    {
      Boolean result = internalJobServer.Start();
      if (result && serverManager != null)
      {
        AddJobServerResult addResult = serverManager.AddJobServer(InternalJobServer.MessageEndPointUri, false);
        // A null result from AddJobServer counts as not added.
        Boolean wasAdded = addResult != null ? addResult.WasAdded : false;
        if (!wasAdded)
        {
          Logger.Warning("Internal job server can't be registered");
          result = false;
        }
      }
      // If the internal server started but could not be registered, it is shut down too; one that
      // is not registered is never used.
      if (!result)
      {
        Logger.Warning("Shutting down internal job server");
        internalJobServer.Dispose();
        internalJobServer = null;
      }
      else
      {
        Logger.Information("Running internal job server on port " + InternalJobServer.MessageEndPointUri.Port);
        // Registering in-process proxies lets spooler and internal server call each other directly
        // instead of through the network endpoint.
        JobServerProxyFactory.RegisterProxy<StandaloneJobServer>(InternalJobServer.MessageEndPoint, InternalJobServer);
        InternalJobServer.JobStatusChangedHandlerProxyFactory.RegisterProxy<DistributedJobServer>(MessageEndPoint, this);
      }
      return result;
    }

    /// <summary>
    /// JobServer
    /// called by the job worker manager when the status of a job has changed
    /// to a final state.
    /// </summary>
    private JobServerError DownloadResultData(Job job, JobStatus newStatus)
    {
      IJobServer jobServer = JobServerProxyFactory.CreateProxy(job.Server);
      if (jobServer == null)
      {
        Logger.Error("Couldn't establish connection to job server " + job.Server);
        return JobServerError.Create(ErrorCode.ConnectionToJobServerFailed, job.Server);
      }

      List<Guid> jobGuids = new List<Guid>();
      jobGuids.Add(job.Guid);
      List<JobFileInfo> jobFileInfoList = jobServer.GetJobFileInfo(jobGuids);
      // Anything other than exactly one entry for the single requested job counts as no file info.
      JobFileInfo jobFileInfo = jobFileInfoList != null && jobFileInfoList.Count == 1 ? jobFileInfoList[0] : null;

      // Output is only fetched for Finished jobs; for other final states the missing output is not
      // an error.
      if (newStatus == JobStatus.Finished)
      {
        if (jobFileInfo == null)
        {
          Logger.Error("Couldn't obtain job file info for " + job.Name);
          return JobServerError.Create(ErrorCode.DownloadFailed, job.Server);
        }
        FileInfo outputfile = FileManager.GetOutputFile(job.Guid);
        JobServerError error = DownloadFile(jobServer, jobFileInfo.OutputFileInfo, outputfile);
        if (error != null)
        {
          return error;
        }
      }

      FileInfo logFile = FileManager.GetLogFile(job.Guid);
      // Log download failures are only warned about and never fail the job, unlike output download
      // failures.
      if (Configuration.DownloadLogFiles)
      {
        ManagedFileInfo managedFileInfo = jobFileInfo == null ? null : jobFileInfo.LogFileInfo;
        JobServerError error = DownloadFile(jobServer, managedFileInfo, logFile);
        if (error != null)
        {
          Logger.Warning("Couldn't download log file");
        }
      }
      return null;
    }

    /// <summary>
    /// JobServer
    /// </summary>
    private JobServerError DownloadFile(IJobServer jobServer, ManagedFileInfo sourceFile, FileInfo targetFile)
    {
      // A missing or absent remote file is not an error; the target file is simply not written.
      if (sourceFile == null || !sourceFile.Exists)
      {
        return null;
      }

      return jobServer.DownloadFile(sourceFile.Identifier, targetFile);
    }

    private static void AddPrinterInfo(List<PrinterInfo> printerInfos, PrinterInfo printerInfo)
    {
      // Linear scan with IsSamePrinter, so a printer seen on several servers is listed once,
      // taking the first server's entry.
      foreach (PrinterInfo pi in printerInfos)
      {
        if (pi.IsSamePrinter(printerInfo))
        {
          return; // printerInfo already contained
        }
      }
      printerInfos.Add(printerInfo);
    }
    #endregion Internal job status changed handling
  }
}
