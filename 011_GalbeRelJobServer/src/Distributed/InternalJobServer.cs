/*
 * Wraps a StandaloneJobServer set up to run inside the host process. Creation rewrites the shared
 * standalone configuration before building the server; the wrapper then forwards Start and owns
 * disposal.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Security.Permissions;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Messaging.Server;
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

		/// <summary>
		/// Forces the data directory to the given path, the message port to zero and discovery off.
		/// It stores the configuration only when one of these differed, so repeated calls with the
		/// same directory leave it untouched.
		/// </summary>
		public static InternalJobServer CreateInstance(DirectoryInfo dataDirectory)
		{
			JobServerConfigurationManager configManager = Singleton<JobServerConfigurationManager>.GetInstance();

			StandaloneJobServerConfiguration config = configManager.GetStandaloneServerConfiguration();
			bool changed = false;

			// The comparison ignores case, so C:\Data and c:\data count as equal and trigger no
			// store.
			if (!Strings.EqualsIgnoreCase(config.DataDirectory, dataDirectory.FullName))
			{
				config.DataDirectory = dataDirectory.FullName;
				changed = true;
			}
			if (config.MessagePort.Port != 0)
			{
				config.MessagePort.Port = 0;
				changed = true;
			}
			if (config.EnableDiscovery)
			{
				config.EnableDiscovery = false;
				changed = true;
			}
			if (changed)
			{
				configManager.Store(config);
			}

			StandaloneJobServer jobServer = new StandaloneJobServer(config);
			return new InternalJobServer(jobServer);
		}

		public bool Start()
		{
			return jobServer.Start();
		}

		public void Dispose()
		{
			// Setting the field to null makes a second Dispose do nothing; JobServer then returns
			// null.
			if (jobServer != null)
			{
				jobServer.Dispose();
				jobServer = null;
			}
		}

		public StandaloneJobServer JobServer
		{
			get
			{
				return jobServer;
			}
		}
	}
}
