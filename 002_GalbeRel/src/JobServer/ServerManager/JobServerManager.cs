/*
 * Service that manages the job servers a master DistributedJobServer can use. Registered servers
 * are kept in a versioned database and monitored by a JobServerWatcher created in
 * InitializeComponents. If discovery is enabled, a MessageBroadcaster is also created, using the
 * master server, the broadcast interval and a positive discovery port. Incoming XML messages go to
 * a dispatcher that holds a JobServerManagerMessageHandler and the JobServerPool. Servers known
 * only to the pool are added to the available list. Watcher state events are passed on through
 * StatesUpdated, and RefreshJobServerStates wakes the watcher and waits a bounded time for such an
 * event.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Services;
using GalbeRel.JobServer.ServerManager.Persistence;
using GalbeRel.JobServer.ServerManager.Messaging;
using GalbeRel.JobServer.ServerManager.Discovery;
using GalbeRel.JobServer.Distributed;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.States.Legacy;

namespace GalbeRel.JobServer.ServerManager {
	public class JobServerManager : AbstractAutomationServiceServer<JobServerManagerConfiguration>, IJobServerManagerServer {
		private DistributedJobServer masterServer;
		private IProxyFactory<IJobServer> proxyFactory;
		private IJobServerDatabase jobServerDatabase;
		private JobServerWatcher jobServerWatcher;
		private JobServerPool jobServerPool;
		private MessageBroadcaster messageBroadcaster;

		#region event StatesUpdated
		/// <summary>
		/// Raised with the watcher's list each time the watcher reports new states.
		/// </summary>
		public event StatesUpdatedHandler StatesUpdated;
		#endregion

		/// <param name="configuration">JobServerManager configuration</param>
		public JobServerManager(JobServerManagerConfiguration configuration, DirectoryInfo metadataDirectory, DistributedJobServer masterServer, IProxyFactory<IJobServer> proxyFactory) : base("JobServerManager", "GalbeRel Job Server Manager", configuration) {
			this.masterServer = masterServer;
			this.proxyFactory = proxyFactory;
			// The database is opened at construction. The watcher doesn't exist until
			// InitializeComponents runs, which is why several members check it for null.
			jobServerDatabase = Persistence.JobServerDatabase.CreateInstance(metadataDirectory, GetVersion());
			jobServerPool = new JobServerPool(proxyFactory);
		}

		#region IXmlMessageHandler Members
		/// <summary>
		/// Both the manager's own handler and the pool are registered on one dispatcher.
		/// </summary>
		public IXmlMessageHandler CreateMessageHandler() {
			XmlMessageDispatcher dispatcher = new XmlMessageDispatcher();
			dispatcher.Add(new JobServerManagerMessageHandler(this));
			dispatcher.Add(jobServerPool);
			return dispatcher;
		}
		#endregion

		#region AbstractAutomationService
		protected override bool InitializeComponents(JobServerManagerConfiguration configuration) {
			jobServerWatcher = new JobServerWatcher(jobServerDatabase, proxyFactory, masterServer, configuration);
			jobServerWatcher.StatesUpdated += new StatesUpdatedHandler(OnStatesUpdated);

			if (masterServer.Configuration.EnableDiscovery) {
				// A missing WorkerDiscoveryPort gives -1, so no broadcaster is created. Port 0 is
				// also skipped.
				int broadcastPort = configuration.WorkerDiscoveryPort != null ? configuration.WorkerDiscoveryPort.Port : -1;
				if (broadcastPort > 0) {
					messageBroadcaster = new MessageBroadcaster(masterServer, configuration.DiscoveryBroadcastIntervalInSeconds, broadcastPort);
				}
			}

			return true;
		}

		protected override bool StartComponents() {
			if (jobServerWatcher != null)
				jobServerWatcher.Start();

			if (messageBroadcaster != null)
				messageBroadcaster.Start();

			return true;
		}

		/// <summary>
		/// Components are disposed and nulled under the same lock that RefreshJobServerStates
		/// holds, so a refresh never sees a half-disposed watcher.
		/// </summary>
		protected override void DisposeComponents() {
			lock (this) {
				if (messageBroadcaster != null) {
					messageBroadcaster.Dispose();
					messageBroadcaster = null;
				}

				if (jobServerWatcher != null) {
					jobServerWatcher.Dispose();
					jobServerWatcher = null;
				}
			}
		}
		#endregion

		#region IJobServerManager Members
		public virtual IJobServerDatabase JobServerDatabase {
			get {return jobServerDatabase;}
		}

		public virtual AddJobServerResult AddJobServer(Uri jobServerUri, bool persist) {
			MessageEndPoint ep = MessageEndPoint.CreateInstance(jobServerUri);
			if (ep == null) {
				Logger.Error("JobServer end point = null");
				return new AddJobServerResult(false, null);
			}
			Logger.Information("Adding Job Server "+ep.Uri);
			return jobServerWatcher.Add(ep, persist);
		}

		public virtual bool RemoveJobServer(Uri jobServerUri) {
			return RemoveJobServer(MessageEndPoint.CreateInstance(jobServerUri));
		}

		public virtual bool RemoveJobServer(MessageEndPoint jobServerEndPoint) {
			if (jobServerEndPoint == null) {
				Logger.Error("JobServer end point = null");
				return false;
			}
			Logger.Information("Removing Job Server "+jobServerEndPoint.Uri);
			return jobServerWatcher.Remove(jobServerEndPoint);
		}

		public virtual List<JobServerStatus> GetRegisteredJobServers() {
			if (jobServerWatcher == null) {
				return new List<JobServerStatus>();
			}
			return jobServerWatcher.GetJobServerStates();
		}

		/// <summary>
		/// Registered servers come first. A pool entry is appended only if no registered entry
		/// matches it by port and host, with DNS lookup allowed. The registered list is copied
		/// before entries are appended to it.
		/// </summary>
		public virtual List<JobServerStatus> GetAvailableJobServers() {
			List<JobServerStatus> registeredServers = new List<JobServerStatus>(GetRegisteredJobServers());
			List<JobServerStatus> availableServers = jobServerPool.GetJobServerStates();
			foreach (JobServerStatus availableStatus in availableServers) {
				if (JobServerManagerUtilities.FindJobServers(registeredServers, availableStatus.MessageEndPoint, true).Count == 0) {
					registeredServers.Add(availableStatus);
				}
			}
			return registeredServers;
		}

		/// <summary>
		/// Returns false without restarting for a null or equal configuration. Otherwise the
		/// service is stopped, the configuration is updated in place, and the result of Start is
		/// returned.
		/// </summary>
		public virtual bool Reconfigure(JobServerManagerConfiguration configuration) {
			if (configuration == null)
				return false;

			if (this.Configuration.Equals(configuration))
				return false;

			Stop();
			this.Configuration.Update(configuration);
			return Start();
		}

		public virtual bool SetJobServerEnabled(Uri jobServerUri, bool enabled) {
			return jobServerWatcher.SetJobServerEnabled(MessageEndPoint.CreateInstance(jobServerUri), enabled);
		}

		public virtual bool SetJobServerEnabled(MessageEndPoint jobServerEndPoint, bool enabled) {
			if (jobServerEndPoint == null) {
				Logger.Error("JobServer end point = null");
				return false;
			}
			Logger.Information((enabled ? "Enabling" : "Disabling")+ " job server "+jobServerEndPoint.Uri);
			return jobServerWatcher.SetJobServerEnabled(jobServerEndPoint, enabled);
		}

		/// <summary>
		/// Disabled servers are left out of the legacy state list.
		/// </summary>
		public virtual List<JobServerState> GetJobServerStatesLegacy() {
			List<JobServerStatus> registeredServer = this.GetRegisteredJobServers();
			List<JobServerState> results = new List<JobServerState>();
			foreach (JobServerStatus jobServer in registeredServer) {
				if (jobServer.IsEnabled) {
					results.Add(new JobServerState(jobServer));
				}
			}
			return results;
		}

		/// <summary>
		/// waitInSeconds bounds how long the call blocks waiting for a watcher event. The states
		/// read before waking are returned if no event arrives. With 0, the watcher is still woken,
		/// but the states read before the wake are returned at once.
		/// </summary>
		public virtual List<JobServerStatus> RefreshJobServerStates(int waitInSeconds) {
			lock (this) {
				if (messageBroadcaster != null) {
					messageBroadcaster.WakeUp();
				}
				if (jobServerWatcher == null) {
					return new List<JobServerStatus>();
				}

				// The waiter subscribes before the watcher is woken, so an event raised by that
				// wake-up is not missed.
				using (WaiterThread waiter = new WaiterThread(jobServerWatcher, waitInSeconds)) {
					waiter.Start();
					jobServerWatcher.WakeUp();
					waiter.Join();
					if (!waiter.StatesUpdated) {
						Logger.Information("Didn't receive an update event - using current job server list");
					}

					return waiter.JobServerStates;	// will be updated list if we received an event; if not, it is the same as before
				}
			}
		}
		#endregion

		#region StatusUpdatedHandler
		private void OnStatesUpdated(List<JobServerStatus> jobServerStates) {
			if (this.StatesUpdated != null) {
				StatesUpdated(jobServerStates);
			}
		}
		#endregion

		#region Waiter Thread
		/// <summary>
		/// Snapshots the watcher's states, then sleeps on a separate thread until a StatesUpdated
		/// event arrives or the wait elapses. Disposing it unsubscribes from the watcher.
		/// </summary>
		private class WaiterThread : IDisposable {
			private JobServerWatcher serverWatcher;
			private int waitInSeconds;

			private Thread thread;

			private bool statesUpdated;
			private List<JobServerStatus> jobServerStates;

			internal WaiterThread(JobServerWatcher serverWatcher, int waitInSeconds) {
				this.serverWatcher = serverWatcher;
				this.waitInSeconds = waitInSeconds;
				this.statesUpdated = false;
			}

			public List<JobServerStatus> JobServerStates {
				get {return jobServerStates;}
			}

			public bool StatesUpdated {
				get {return statesUpdated;}
			}

			/// <summary>
			/// Unsubscribes only in the case where Start subscribed. A newly built delegate removes
			/// the earlier one because delegates compare equal by target and method.
			/// </summary>
			public void Dispose() {
				if (waitInSeconds == 0)
					return;

				serverWatcher.StatesUpdated -= new StatesUpdatedHandler(OnStatesUpdated);
			}

			internal void Start() {
				jobServerStates = serverWatcher.GetJobServerStates();
				if (waitInSeconds == 0)
					return;

				serverWatcher.StatesUpdated +=new StatesUpdatedHandler(OnStatesUpdated);

				// The thread only sleeps. OnStatesUpdated interrupts it so that Join returns as
				// soon as an update arrives.
				thread = ThreadFactory.GetInstance().CreateSafeThread("JobServerManagerWaiter", new ThreadStart(WaitAWhile));
				thread.Start();
			}

			internal void Join() {
				if (waitInSeconds == 0)
					return;

				thread.Join();
			}

			private void WaitAWhile() {
				Thread.Sleep(waitInSeconds * 1000);
			}

			/// <summary>
			/// The incoming list is copied before being stored.
			/// </summary>
			private void OnStatesUpdated(List<JobServerStatus> jobServerStates) {
				this.jobServerStates = new List<JobServerStatus>(jobServerStates);
				this.statesUpdated = true;
				thread.Interrupt();
			}
		}
		#endregion


	}
}
