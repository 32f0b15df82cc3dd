/*
 * Runs a DistributedJobServer as a Windows service. OnStart sets up logging and loads the
 * distributed server configuration. It writes the service's own name into that configuration when
 * they differ, then builds and starts the server kept in jobSpooler. OnStop and OnShutdown both go
 * through Cleanup, which disposes that server and clears the field.
 */
using System;
using System.ServiceProcess;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Services;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Distributed;

namespace GalbeRel.JobSpooler.JobSpoolerService
{
  public class JobSpoolerService : ServiceBase
  {
    private DistributedJobServer jobSpooler;

    private System.ComponentModel.IContainer components = null;

    public JobSpoolerService()
    {
      InitializeComponent();
    }

    protected override void OnStart(string[] args)
    {
      try
      {
        // Logging is set up first so that a failure anywhere later in OnStart can still be written
        // out by the catch block.
        Singleton<Logger>.GetInstance().Initialize(DistributedJobServer.EVENT_LOG_NAME);
        Logger.Information("Calling " + this.GetType().Name + "::OnStart()");

        JobServerConfigurationManager jobServerConfigurationManager = Singleton<JobServerConfigurationManager>.GetInstance();
        DistributedJobServerConfiguration jobSpoolerConfiguration = jobServerConfigurationManager.GetDistributedServerConfiguration();

        // Object.Equals also covers a null configured name: null against the fixed name counts as
        // different, so the name is filled in.
        if (!Object.Equals(jobSpoolerConfiguration.ServiceName, ServiceName))
        {
          Logger.Information("Updating service name to '" + ServiceName + "'");
          jobSpoolerConfiguration.ServiceName = ServiceName;
          // An unreadable file (read again, it gives no configuration) is kept as it is.
          if (jobServerConfigurationManager.GetDistributedServerConfiguration(false, false) != null)
            jobServerConfigurationManager.Store(jobSpoolerConfiguration);
        }

        jobSpooler = new DistributedJobServer(jobSpoolerConfiguration);
        jobSpooler.Start();
      }
      catch (Exception ex)
      {
        Logger.Error("Failed to instantiate JobSpooler component : " + ex.ToString());
        // Rethrowing makes the start fail, so the service does not appear running without a job
        // server.
        throw ex;
      }
    }

    protected override void OnStop()
    {
      Logger.Information("Calling " + this.GetType().Name + "::OnStop()");

      Cleanup();
    }

    protected override void OnShutdown()
    {
      Logger.Information("Calling " + this.GetType().Name + "::OnShutdown()");
      Cleanup();
    }

    private void Cleanup()
    {
      try
      {
        // The null check plus the reset below mean a second call does nothing. This covers
        // OnShutdown after OnStop, or a stop after a failed start.
        if (jobSpooler != null)
        {
            jobSpooler.Dispose();
          jobSpooler = null;
        }
      }
      catch (Exception ex)
      {
        // Errors are logged and not rethrown, so stopping or shutting down always completes.
        Logger.Error("Error when shutting down JobSpoolerService : " + ex.ToString());
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }


    /// <summary>
    /// CanShutdown makes the system call OnShutdown at machine shutdown. The ServiceName matches
    /// the one ProjectInstaller registers, and OnStart compares against it.
    /// </summary>
    private void InitializeComponent()
    {
      CanShutdown = true;
      ServiceName = "GalbeRel JobSpooler Server";
    }
  }
}
