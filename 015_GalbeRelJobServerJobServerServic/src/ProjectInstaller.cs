/*
 * Registers the job server as an automatic-start LocalSystem service. It starts the service right
 * after installing it, and stops it before uninstalling.
 */
using System;
using System.Configuration.Install;
using System.ServiceProcess;
using System.ComponentModel;

namespace GalbeRel.JobServer.JobServerService {
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer {
        public ProjectInstaller() {
            InitializeComponent();
        }

        private void jobServerInstaller_AfterInstall(object sender, InstallEventArgs e) {
            ServiceController serviceController = new ServiceController(this.jobServerInstaller.ServiceName);
            serviceController.Start();
        }

        private void jobServerInstaller_BeforeUninstall(object sender, InstallEventArgs e) {
            ServiceController serviceController = new ServiceController(this.jobServerInstaller.ServiceName);
            // Stop is requested only when the service is running and accepts stop requests.
            if(serviceController.Status.Equals(ServiceControllerStatus.Running) && serviceController.CanStop) {
                serviceController.Stop();
            }
        }
    }
}
