/*
 * Runs a StandaloneJobServer as a Windows service. OnStart sets up logging first, then loads the
 * standalone configuration, writes the service's own name into it when they differ, and builds and
 * starts the job server from it. OnStop and OnShutdown both go through Cleanup, which disposes the
 * server and clears the shared field.
 */
using System;
using System.IO;
using System.ServiceProcess;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.JobServer.Standalone;

namespace GalbeRel.JobServer.JobServerService {
    partial class JobServerService : ServiceBase {
        #region Private Members
        private StandaloneJobServer jobServer;
        #endregion

        #region Public Methods
        public JobServerService() {
            this.InitializeComponent();
        }
        #endregion

        #region Service Methods

        protected override void OnStart(string[] args) {
            try {
                // The logger is initialized with the job server's event log name before any other
                // call, so the log calls that follow have somewhere to write.
                Singleton<Logger>.GetInstance().Initialize(StandaloneJobServer.EVENT_LOG_NAME);
                Logger.Information($"Calling {GetType().Name}::OnStart()");

                // Update configuration
                JobServerConfigurationManager jobServerConfigurationManager = Singleton<JobServerConfigurationManager>.GetInstance();
                StandaloneJobServerConfiguration configuration = jobServerConfigurationManager.GetStandaloneServerConfiguration();
                // Object.Equals also copes with a null stored name: a null name differs from
                // "GalbeRel Job Server", so it is replaced.
                if (!Object.Equals(configuration.ServiceName, ServiceName)) {
                    Logger.Information($"Updating service name to '{ServiceName}'");
                    configuration.ServiceName = ServiceName;
                    // An unreadable file (read again, it gives no configuration) is kept as it is.
                    if (jobServerConfigurationManager.GetStandaloneServerConfiguration(false, false) != null)
                        jobServerConfigurationManager.Store(configuration);
                }

                // The server gets the in-memory configuration, which holds the updated name even
                // when the file was not rewritten.
                this.jobServer = new StandaloneJobServer(configuration);
                this.jobServer.Start();
            }
            catch (Exception ex) {
                Logger.Error($"Failed to start JobServer Component : {ex.ToString()}");
                throw ex; // Abort
            }
        }

        protected override void OnStop() {
            Logger.Information($"Calling {GetType().Name}::OnStop()");
            Cleanup();
        }

        protected override void OnShutdown() {
            Logger.Information($"Calling {GetType().Name}::OnShutdown()");
            Cleanup();
        }

        /// <summary>
        /// Setting the field to null makes a second call, say OnStop followed by OnShutdown, do
        /// nothing. Errors are logged instead of thrown, so stopping still completes.
        /// </summary>
        private void Cleanup() {
            try {
                if (this.jobServer != null) {
                    this.jobServer.Dispose();
                    this.jobServer = null;
                }
            }
            catch (Exception ex) {
                Logger.Error(ex.ToString());
            }
        }

        private static FileInfo ReadFile(string fileName) {
            if (fileName == null) {
                return null;
            }
            if (fileName.Trim().Length == 0) {
                return null;
            }
            try {
                return new FileInfo(fileName);
            }
            catch (Exception ex) {
                Logger.Error(ex.ToString());
            }
            return null;
        }
        #endregion
    }
}
