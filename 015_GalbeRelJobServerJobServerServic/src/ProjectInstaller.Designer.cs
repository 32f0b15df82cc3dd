using System.ServiceProcess;

namespace GalbeRel.JobServer.JobServerService {
    partial class ProjectInstaller {
        #region Private Members

        private System.ComponentModel.IContainer components = null;
        private ServiceProcessInstaller jobServerProcessInstaller;
        private ServiceInstaller jobServerInstaller;
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.jobServerProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.jobServerInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // jobServerProcessInstaller
            // 
            this.jobServerProcessInstaller.Account = ServiceAccount.LocalSystem;
            this.jobServerProcessInstaller.Password = null;
            this.jobServerProcessInstaller.Username = null;
            // 
            // jobServerInstaller
            // 
            this.jobServerInstaller.Description = "Background processing of Task Agent jobs";
            this.jobServerInstaller.DisplayName = "GalbeRel Job Server";
            this.jobServerInstaller.ServiceName = "GalbeRel Job Server";
            this.jobServerInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            this.jobServerInstaller.BeforeUninstall += jobServerInstaller_BeforeUninstall;
            this.jobServerInstaller.AfterInstall += jobServerInstaller_AfterInstall;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.jobServerProcessInstaller,
            this.jobServerInstaller});

        }

        #endregion
    }
}
