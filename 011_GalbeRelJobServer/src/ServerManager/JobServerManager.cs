/*
 * Runs the job server manager service, which tracks registered job servers through a watcher, can
 * broadcast discovery messages, and answers status queries. The constructor creates the database
 * and the pool. InitializeComponents builds the watcher, plus a broadcaster when discovery is
 * enabled with a positive port; StartComponents starts them, and DisposeComponents tears them down
 * under the instance lock. Queries merge the watcher's registered states with the pool's
 * discovered states. RefreshJobServerStates wakes both background components and blocks through
 * WaiterThread until the watcher raises an update or the wait runs out.
 */
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.JobServer.Distributed;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.ServerManager.Discovery;
using GalbeRel.JobServer.ServerManager.Messaging;
using GalbeRel.JobServer.ServerManager.Persistence;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.States.Legacy;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace GalbeRel.JobServer.ServerManager
{
	public class JobServerManager : AbstractAutomationServiceServer<JobServerManagerConfiguration>, IJobServerManagerServer, IAutomationServiceServer,
		GalbeRel.AutomationCore.IDisposable2, IDisposable, IJobServerManager
	{
		public event StatesUpdatedHandler StatesUpdated;

		private DistributedJobServer masterServer;
		private IProxyFactory<IJobServer> proxyFactory;
		private IJobServerDatabase jobServerDatabase;
		private JobServerWatcher jobServerWatcher;
		private JobServerPool jobServerPool;
		private MessageBroadcaster messageBroadcaster;

		public JobServerManager(JobServerManagerConfiguration configuration, DirectoryInfo metadataDirectory, DistributedJobServer masterServer, IProxyFactory<IJobServer> proxyFactory) : 
			base("JobServerManager", "GalbeRel Job Server Manager", configuration)
		{
			this.masterServer = masterServer;
			this.proxyFactory = proxyFactory;
			// The database is created once per instance and handed to each watcher that
			// InitializeComponents builds.
			this.jobServerDatabase = GalbeRel.JobServer.ServerManager.Persistence.JobServerDatabase.CreateInstance(metadataDirectory, GetVersion());
			this.jobServerPool = new JobServerPool(proxyFactory);
		}

		#region IAutomationService2 implementation

		/// <summary>
		/// One dispatcher carries both the manager's own handler and the pool, so incoming messages
		/// can reach either.
		/// </summary>
		public IXmlMessageHandler CreateMessageHandler()
		{
			XmlMessageDispatcher dispatcher = new XmlMessageDispatcher();
			
			dispatcher.Add(new JobServerManagerMessageHandler(this));
			dispatcher.Add(this.jobServerPool);
			
			return dispatcher;
		}
	
		protected override bool InitializeComponents(JobServerManagerConfiguration configuration)
		{
			// The watcher's update event is re-raised through OnStatesUpdated as this class's
			// StatesUpdated.
			this.jobServerWatcher = 
				new JobServerWatcher(this.jobServerDatabase, this.proxyFactory, this.masterServer, configuration);
			this.jobServerWatcher.StatesUpdated += OnStatesUpdated;

			// No broadcaster is created unless discovery is enabled on the master server and a
			// port is configured. A port of 0 or less, such as 0, also leaves it null.
			if ((this.masterServer.Configuration.EnableDiscovery) && (configuration.WorkerDiscoveryPort != null))
			{
				int port = (configuration.WorkerDiscoveryPort != null) ? configuration.WorkerDiscoveryPort.Port : -1;
				
				if (port > 0)
				{
					this.messageBroadcaster = 
						new MessageBroadcaster(this.masterServer, configuration.DiscoveryBroadcastIntervalInSeconds, System.Net.IPAddress.Parse(configuration.DiscoveryBroadcastAddress), port);
				}
			}
			
			return true;
		}
	
		protected override bool StartComponents()
		{
			if (this.jobServerWatcher != null)
			{
				this.jobServerWatcher.Start();
			}
					
			if (this.messageBroadcaster != null)
			{
				this.messageBroadcaster.Start();
			}
			
			return true;
		}
	
		protected override void DisposeComponents()
		{
			// This lock is shared with RefreshJobServerStates, so teardown cannot interleave with
			// a refresh in progress. Once the fields are null, a later refresh returns an empty
			// list.
			lock (this)
			{
				if (this.messageBroadcaster != null)
				{
					this.messageBroadcaster.Dispose();
					this.messageBroadcaster = null;
				}
				if (this.jobServerWatcher != null)
				{
					this.jobServerWatcher.Dispose();
					this.jobServerWatcher = null;
				}
			}
		}	
		
		#endregion IAutomationService2 implementation
		
		#region IJobServerManager implementation
		
		public virtual IJobServerDatabase JobServerDatabase 
		{ 
			get { return this.jobServerDatabase;}
		}
		
		/// <summary>
		/// Relies on the watcher created in InitializeComponents. A URI that yields no endpoint
		/// gives a default AddJobServerResult.
		/// </summary>
		public virtual AddJobServerResult AddJobServer(Uri jobServerUri, bool persist)
		{
			MessageEndPoint jobServerEndPoint = MessageEndPoint.CreateInstance(jobServerUri);
			if (jobServerEndPoint == null)
			{
				Logger.Error("JobServer end point = null");
				return new AddJobServerResult();
			}

			Logger.Information("Adding Job Server " + jobServerEndPoint.Uri);
			return this.jobServerWatcher.Add(jobServerEndPoint, persist);
		}
		
		public virtual bool RemoveJobServer(Uri jobServerUri)
		{
			// A null endpoint from CreateInstance is logged and rejected by the overload below.
			return RemoveJobServer(MessageEndPoint.CreateInstance(jobServerUri));
		}
		
		public virtual bool RemoveJobServer(MessageEndPoint jobServerEndPoint)
		{
			if (jobServerEndPoint == null)
			{
				Logger.Error("JobServer end point = null");
				return false;
			}

			Logger.Information("Removing Job Server " + jobServerEndPoint.Uri);
			return this.jobServerWatcher.Remove(jobServerEndPoint);
		}

		public virtual List<JobServerStatus> GetRegisteredJobServers()
		{
			if (this.jobServerWatcher == null)
			{
				return new List<JobServerStatus>();
			}
            
			return this.jobServerWatcher.GetJobServerStates();
		}

		public virtual List<JobServerStatus> GetAvailableJobServers()
		{
			// The copy keeps the added discovered entries out of the watcher's list. A discovered
			// server is appended only when no registered entry matches its endpoint, so registered
			// entries take precedence.
			List<JobServerStatus> registeredJobServers = new List<JobServerStatus>(GetRegisteredJobServers());
			List<JobServerStatus> discoveredJobServers = this.jobServerPool.GetJobServerStates();

			foreach (JobServerStatus server in discoveredJobServers)
			{
				if (JobServerManagerUtilities.FindJobServers(registeredJobServers, server.MessageEndPoint, true).Count == 0)
				{
					registeredJobServers.Add(server);
				}
			}

			return registeredJobServers;
		}

		public virtual bool Reconfigure(JobServerManagerConfiguration configuration)
		{
			if (configuration == null)
			{
				return false;
			}

			// An equal configuration returns false without a restart.
			if (this.Configuration.Equals(configuration))
			{
				// Configuration is unchanged - do nothing
				return false;
			}

			// The service is stopped, the settings are updated in place on the existing
			// configuration object, and it is restarted; the result is Start's.
			Stop();
			this.Configuration.Update(configuration);
			
			return Start();
		}

		public virtual bool SetJobServerEnabled(Uri jobServerUri, bool enabled)
		{
			return this.jobServerWatcher.SetJobServerEnabled(MessageEndPoint.CreateInstance(jobServerUri), enabled);
		}

		public virtual bool SetJobServerEnabled(MessageEndPoint jobServerEndPoint, bool enabled)
		{
			if (jobServerEndPoint == null)
			{
				Logger.Error("JobServer end point = null");
				return false;
			}
			Logger.Information((enabled ? "Enabling" : "Disabling") + " job server " + jobServerEndPoint.Uri);
			return this.jobServerWatcher.SetJobServerEnabled(jobServerEndPoint, enabled);
		}
		
		public virtual List<JobServerState> GetJobServerStatesLegacy()
		{
			List<JobServerStatus> jobServerList = GetRegisteredJobServers();
			List<JobServerState> oldJobServerList = new List<JobServerState>();

			foreach (JobServerStatus jobServerStatus in jobServerList)
			{
				// The legacy list holds only enabled servers.
				if (jobServerStatus.IsEnabled)
				{
					oldJobServerList.Add(new JobServerState(jobServerStatus));
				}
			}

			return oldJobServerList;
		}

		public virtual List<JobServerStatus> RefreshJobServerStates(int waitInSeconds)
		{
			// The instance lock serializes refreshes with each other and with DisposeComponents.
			lock (this)
			{
				// wake up the broadcaster to immediately discover all listening jobservers
				if (this.messageBroadcaster != null)
				{
					this.messageBroadcaster.WakeUp();
				}

				if (this.jobServerWatcher == null)
				{
					return new List<JobServerStatus>();
				}

				// The waiter takes its snapshot and subscribes before the watcher is woken, so an
				// update raised by that wake-up is not missed.
				WaiterThread waiterThread = new WaiterThread(this.jobServerWatcher, waitInSeconds);

				try
				{
					waiterThread.Start();
				
					// wake up the watcher, so it will check the next jobserver(s)
					this.jobServerWatcher.WakeUp();
				
					waiterThread.Join();

					if (!waiterThread.StatesUpdated)
					{
						Logger.Information("Didn't receive an update event - using current job server list");
					}

					// With waitInSeconds 0, this is the snapshot taken in Start.
					return waiterThread.JobServerStates;
				}
				finally
				{
					waiterThread.Dispose();
				}
			}
		}

		#endregion IJobServerManager implementation

		private void OnStatesUpdated(List<JobServerStatus> jobServerStates)
		{
			if (StatesUpdated != null)
			{
				StatesUpdated(jobServerStates);
			}
		}

		/// <summary>
		/// Sleeps on a separate thread for the wait period. An update event copies the new states
		/// and interrupts the sleep, so Join returns early. With a wait of 5, an update at 1s ends
		/// the wait at about 1s with the new list; with no update, it returns after 5s with the
		/// snapshot.
		/// </summary>
		private class WaiterThread : IDisposable
		{
			private JobServerWatcher serverWatcher;
			private int waitInSeconds;
			private Thread thread;
			private bool statesUpdated;

			private List<JobServerStatus> jobServerStates;
			public List<JobServerStatus> JobServerStates
			{ 
				get { return jobServerStates; }
			}
	
			public bool StatesUpdated
			{
				get { return this.statesUpdated; }
			}

			internal WaiterThread(JobServerWatcher serverWatcher, int waitInSeconds)
			{
				this.serverWatcher = serverWatcher;
				this.waitInSeconds = waitInSeconds;
				this.statesUpdated = false;
			}
	
			public void Dispose()
			{
				// With a wait of zero, Start never subscribed, so there is nothing to unsubscribe.
				if (this.waitInSeconds == 0)
				{
					return;
				}

				this.serverWatcher.StatesUpdated -= OnStatesUpdated;
			}
	
			internal void Start()
			{
				this.jobServerStates = serverWatcher.GetJobServerStates();

				if (this.waitInSeconds == 0)
				{
					return;
				}
	
				this.serverWatcher.StatesUpdated += OnStatesUpdated;
				
				this.thread = 
					Singleton<ThreadFactory>.GetInstance().CreateSafeThread("JobServerManagerWaiter", WaitAWhile);

				this.thread.Start();
			}
	
			internal void Join()
			{
				if (this.waitInSeconds == 0)
				{
					return;
				}

				this.thread.Join();
			}
	
			private void WaitAWhile()
			{
				// With a wait of 5, this sleeps 5000 ms unless it is interrupted by
				// OnStatesUpdated.
				Thread.Sleep(this.waitInSeconds * 1000);
			}
			
			private void OnStatesUpdated(List<JobServerStatus> jobServerStates)
			{
				// The states are copied so that later changes to the watcher's list do not alter
				// the result.
				this.jobServerStates = new List<JobServerStatus>(jobServerStates);

				this.statesUpdated = true;
				
				// The interrupt ends the sleep, letting Join in RefreshJobServerStates return.
				this.thread.Interrupt();
			}
		}
	}
}
