using System.Xml.Serialization;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer;
using GalbeRel.JobServer.ServerManager;

namespace GalbeRel.JobServer.Distributed
{
    /// <summary>
    /// Configuration of the distributed job server.
    /// </summary>
    [System.Serializable]
    public class DistributedJobServerConfiguration : JobServerConfiguration
    {
    	private bool downloadLogFiles;
        private bool runInternalJobServer;
        private JobServerManagerConfiguration serverManagerConfiguration;

        /// <summary>
        /// Job data goes to a "JobServerData" folder under the system temp directory. Logs are
        /// downloaded by default, and no internal job server is started. A new server manager
        /// configuration is created so it is not null unless a caller sets it to null.
        /// </summary>
        public DistributedJobServerConfiguration() : base(DistributedJobServer.DISPLAY_NAME, FileUtilities.DirectoryInfo(FileUtilities.SystemTempDirectory, "JobServerData"))
        {
        	downloadLogFiles = true;
        	runInternalJobServer = false;
        	serverManagerConfiguration = new JobServerManagerConfiguration();
        }
        
        /// <summary>
        /// Should log files be downloaded at job completion.
        /// </summary>
        public bool DownloadLogFiles
        {
            get { return downloadLogFiles; }
            set { downloadLogFiles = value; }
        }

        /// <summary>
        /// Should or should not the configurator start a internal part job server and connect to it.
        /// </summary>
        public bool RunInternalJobServer
        {
        	get { return runInternalJobServer; }
        	set { runInternalJobServer = value; }
        }
        
        public JobServerManagerConfiguration ServerManagerConfiguration
        {
            get { return serverManagerConfiguration; }
            set { serverManagerConfiguration = value; }
        }
        
		public override bool Update(System.Version upgradeFromVersion)
		{
			bool updated = base.Update(upgradeFromVersion);
			// The setter accepts null, so Update skips the nested configuration in that case.
			if (serverManagerConfiguration != null)
            {
				// |= does not short-circuit, so the nested Update always runs, and the result is
				// true if either level changed.
				updated |= serverManagerConfiguration.Update();
            }
			return updated;
		}

		/// <summary>
        /// Basename of the configuration file.
        /// </summary>
        public override string ConfigFileBasename
        {
        	get { return CONFIG_FILE_BASENAME; }
        }

        /// <summary>
        /// Default message port for a distributed job server.
        /// </summary>
        public override MessagePort DefaultMessagePort
        {
            // Message and discovery ports share the number 8899 but are created as socket and
            // datagram ports.
            get { return MessagePort.CreateSocketInstance(8899); }
        }
        
        /// <summary>
        /// Default discovery port for a distributed job server.
        /// </summary>
        public override MessagePort DefaultDiscoveryPort
        {
            get { return MessagePort.CreateDatagramInstance(8899); }
        }

        /// <summary>
        /// Basename of the configuration file.
        /// </summary>
        public static readonly string CONFIG_FILE_BASENAME = DistributedJobServer.SERVICE_NAME + "Configuration";
    }
}
