/*
 * Registers the job spooler as an automatically started service running as LocalSystem. Installer
 * tooling finds it through RunInstaller(true). After installation the service is started at once.
 * Before uninstall it is stopped, but only if running and stoppable.
 */
using System;
using System.Configuration.Install;
using System.ServiceProcess;
using System.ComponentModel;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.JobServer.Distributed;

namespace GalbeRel.JobSpooler.JobSpoolerService
{
  [RunInstaller(true)]
  public class ProjectInstaller : System.Configuration.Install.Installer
  {
    public ProjectInstaller()
    {
      InitializeComponent();
    }

    private void jobSpoolerServiceInstaller_AfterInstall(object sender, InstallEventArgs e)
    {
      ServiceController jobSpoolerServiceController = new ServiceController(jobSpoolerServiceInstaller.ServiceName);
      // The service name is passed as the only start argument, which OnStart does not read.
      jobSpoolerServiceController.Start(new string[] { jobSpoolerServiceInstaller.ServiceName });
    }

    private void jobSpoolerServiceInstaller_BeforeUninstall(object sender, InstallEventArgs e)
    {
      ServiceController jobSpoolerServiceController = new ServiceController(jobSpoolerServiceInstaller.ServiceName);
      // Stop is requested without waiting for the service to reach Stopped. In any other state the
      // uninstall goes ahead untouched.
      if (jobSpoolerServiceController.Status.Equals(ServiceControllerStatus.Running) && jobSpoolerServiceController.CanStop)
      {
        jobSpoolerServiceController.Stop();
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
    /// Both install handlers look the service up by the ServiceName set here, so it must stay equal
    /// to the name the service sets for itself.
    /// </summary>
    private void InitializeComponent()
    {
      this.jobServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
      this.jobSpoolerServiceInstaller = new System.ServiceProcess.ServiceInstaller();

      this.jobServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
      this.jobServiceProcessInstaller.Password = null;
      this.jobServiceProcessInstaller.Username = null;
      this.jobSpoolerServiceInstaller.Description = "Distributes Task Agent jobs to background servers";
      this.jobSpoolerServiceInstaller.DisplayName = "GalbeRel JobSpooler Server";
      this.jobSpoolerServiceInstaller.ServiceName = "GalbeRel JobSpooler Server";
      this.jobSpoolerServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

      this.jobSpoolerServiceInstaller.BeforeUninstall += new InstallEventHandler(jobSpoolerServiceInstaller_BeforeUninstall);
      this.jobSpoolerServiceInstaller.AfterInstall += new InstallEventHandler(jobSpoolerServiceInstaller_AfterInstall);

      this.Installers.AddRange(new System.Configuration.Install.Installer[] {
                    this.jobServiceProcessInstaller,
                    this.jobSpoolerServiceInstaller
                  });

    }

    private ServiceProcessInstaller jobServiceProcessInstaller;
    private ServiceInstaller jobSpoolerServiceInstaller;
    private System.ComponentModel.IContainer components;
  }
}
