/*
 * Wraps a standalone job server set up for private local use. CreateInstance loads the shared
 * standalone configuration and points its data directory at the given one. It also forces the
 * message port to 0 for dynamic allocation and turns discovery off, and stores the configuration
 * only when one of these values changed. The wrapper owns the inner server: Start starts it and
 * Dispose releases it.
 */
using System;
using System.IO;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Standalone;

namespace GalbeRel.JobServer.Distributed
{
	public class InternalJobServer : IDisposable
	{
		private StandaloneJobServer jobServer;

		private InternalJobServer(StandaloneJobServer jobServer)
		{
			this.jobServer = jobServer;
		}

		public static InternalJobServer CreateInstance(DirectoryInfo dataDirectory)
		{
			JobServerConfigurationManager configurationManager = Singleton<JobServerConfigurationManager>.GetInstance();
			StandaloneJobServerConfiguration configuration = configurationManager.GetStandaloneServerConfiguration();

			bool persistConfiguration = false;

			// The comparison ignores case, so a path that differs only in letter case is neither
			// rewritten nor stored.
			if (!Strings.EqualsIgnoreCase(configuration.DataDirectory, dataDirectory.FullName))
			{
				configuration.DataDirectory = dataDirectory.FullName;
				persistConfiguration = true;
			}

			// always use a dynamically-allocated port to avoid collision
			if (configuration.MessagePort.Port != 0)
			{
				configuration.MessagePort.Port = 0;
				persistConfiguration = true;
			}

			// never advertise the local job server
			if (configuration.EnableDiscovery)
			{
				configuration.EnableDiscovery = false;
				persistConfiguration = true;
			}

			// When the loaded configuration already matched, nothing is written, so creating the
			// wrapper again with the same directory leaves the stored configuration untouched.
			if (persistConfiguration)
			{
				configurationManager.Store(configuration);
			}

			StandaloneJobServer jobServer = new StandaloneJobServer(configuration);
			return new InternalJobServer(jobServer);
		}

		public bool Start()
		{
			return jobServer.Start();
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Clearing the field makes a second Dispose do nothing; after disposal JobServer
			// returns null and Start throws NullReferenceException.
			if (jobServer != null)
			{
				jobServer.Dispose();
				jobServer = null;
			}
		}

		#endregion

		public StandaloneJobServer JobServer
		{
			get
			{
				return jobServer;
			}
		}
	}
}
