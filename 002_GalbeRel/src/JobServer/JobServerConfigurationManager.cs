/*
 * Loads and stores the job server configuration files through one ConfigurationManager bound to a
 * directory and a version. By default these are the application startup folder and the calling
 * assembly's version. The standalone and distributed getters each read their own file basename,
 * and their parameterless forms pass true for both createDefault and store.
 */
using System;
using System.IO;
using System.Windows.Forms;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Distributed;
using GalbeRel.JobServer.Persistence.Messaging;
using GalbeRel.JobServer.Standalone;

namespace GalbeRel.JobServer
{
	/// <summary>
	/// Used as a singleton. AbstractJobServer.Reconfigure reaches it through
	/// Singleton&lt;JobServerConfigurationManager&gt;.GetInstance() to persist new configuration
	/// values.
	/// </summary>
	public class JobServerConfigurationManager : Singleton<JobServerConfigurationManager>
	{
		#region Data

		private ConfigurationManager configurationMgr;

		#endregion Data


		#region Constructors

		public JobServerConfigurationManager()
			: this(new DirectoryInfo(Application.StartupPath))
		{
		}

		public JobServerConfigurationManager(DirectoryInfo configDirectory)
			: this(configDirectory, VersionUtilities.GetCallingAssemblyVersion())
		{
		}

		/// <summary>
		/// Every other constructor ends here, and the directory and version stay fixed for the
		/// lifetime of the manager.
		/// </summary>
		public JobServerConfigurationManager(DirectoryInfo configDirectory, Version currentVersion)
		{
			this.configurationMgr = new ConfigurationManager(configDirectory, currentVersion);
		}
		#endregion Constructors


		#region Get configurations

		public StandaloneJobServerConfiguration GetStandaloneServerConfiguration(bool createDefault, bool store)
		{
			return this.configurationMgr.GetConfiguration<StandaloneJobServerConfiguration>(StandaloneJobServerConfiguration.CONFIG_FILE_BASENAME, createDefault, store);
		}

		public StandaloneJobServerConfiguration GetStandaloneServerConfiguration()
		{
			return GetStandaloneServerConfiguration(true, true);
		}

		public DistributedJobServerConfiguration GetDistributedServerConfiguration(bool createDefault, bool store)
		{
			return this.configurationMgr.GetConfiguration<DistributedJobServerConfiguration>(DistributedJobServerConfiguration.CONFIG_FILE_BASENAME, createDefault, store);
		}

		public DistributedJobServerConfiguration GetDistributedServerConfiguration()
		{
			return GetDistributedServerConfiguration(true, true);
		}
		#endregion Get configurations


		#region Helper methods


		public FileInfo GetConfigurationFile(string configFileBasename)
		{
			return this.configurationMgr.GetConfigurationFile(configFileBasename);
		}


		/// <summary>
		/// Writes any IConfiguration through the same manager, for example the server configuration
		/// after Reconfigure has updated it.
		/// </summary>
		public void Store(IConfiguration configuration)
		{
			this.configurationMgr.Store(configuration);
		}

		#endregion Helper methods
	}
}
