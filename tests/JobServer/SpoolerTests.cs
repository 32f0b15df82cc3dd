/*
 * Starts a job spooler on loopback and tests it against job server fixtures. The tests cover the
 * server manager registering, enabling and removing workers, jobs passed from the spooler to a
 * worker with their results fetched back, an internal job server, discovery of workers, and
 * catching up with a worker that restarted. SpoolerFixture stores a configuration with free ports,
 * discovery off and one-second intervals, then starts the spooler from the stored file, and Start
 * can be called again after Spooler is disposed. Jobs are submitted to the spooler's port through
 * JobClient, so results and callbacks come from the spooler, not from the worker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities.Zip;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Distributed;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.ServerManager;
using GalbeRel.JobServer.ServerManager.Messaging;
using GalbeRel.JobServer.Types;
using Xunit;

namespace GalbeRel.Tests.JobServer
{
	/// <summary>
	/// A job spooler on loopback as 014 creates it, from a configuration file in a folder of its own.
	/// </summary>
	public sealed class SpoolerFixture : IDisposable
	{
		public readonly JobServerConfigurationManager ConfigurationManager;
		public readonly int Port;
		/// <summary>
		/// Writable so that a test can dispose the spooler and start it again through Start.
		/// </summary>
		public DistributedJobServer Spooler;

		public SpoolerFixture(Action<DistributedJobServerConfiguration> configure = null)
		{
			var directory = TestSupport.NewDirectory("spooler");
			ConfigurationManager = new JobServerConfigurationManager(directory);
			var configuration = ConfigurationManager.GetDistributedServerConfiguration();
			Port = TestSupport.FreePort();
			configuration.MessagePort = MessagePort.CreateSocketInstance(Port);
			configuration.FileTransferPort = MessagePort.CreateSocketInstance(TestSupport.FreePort());
			// The datagram port reuses the message port number, but discovery stays off unless a
			// test's configure callback turns it on.
			configuration.DiscoveryPort = MessagePort.CreateDatagramInstance(Port);
			configuration.EnableDiscovery = false;
			configuration.PreferredIPAddress = "127.0.0.1";
			configuration.OpenFirewall = false;
			configuration.JobQueuePollingIntervalInSeconds = 1;
			configuration.DataDirectory = Path.Combine(directory.FullName, "data");
			// A one-second check interval lets state changes of registered servers show up within
			// the tests' waits.
			configuration.ServerManagerConfiguration.RegisteredServerCheckIntervalInSeconds = 1;
			configure?.Invoke(configuration);
			ConfigurationManager.Store(configuration);
			Start();
		}

		public void Start()
		{
			// The configuration is re-read from the file on every start, so the flag below must be
			// set again each time.
			var configuration = ConfigurationManager.GetDistributedServerConfiguration();
			// The job servers of the tests share one host; this setting is not stored in the file.
			configuration.ServerManagerConfiguration.AllowMultipleJobServersOnSameMachine = true;
			Spooler = new DistributedJobServer(configuration);
			Assert.True(Spooler.Start());
			Assert.True(SpinWait.SpinUntil(() => Spooler.XmlMessageServer.IsListening, 5000));
		}

		/// <summary>
		/// A new endpoint, proxy or manager proxy is made on each access of these properties.
		/// </summary>
		public MessageEndPoint EndPoint
		{
			get { return MessageEndPoint.CreateSocketInstance("127.0.0.1", Port); }
		}

		public IJobServer Client
		{
			get { return DefaultJobServerProxyFactory.GetInstance().CreateProxy(EndPoint); }
		}

		public IJobServerManager Manager
		{
			get { return DefaultJobServerManagerProxyFactory.GetInstance().CreateProxy(EndPoint); }
		}

		public void Dispose()
		{
			Spooler?.Dispose();
		}
	}

	/// <summary>
	/// Tests in one xUnit collection do not run in parallel with one another. The internal server
	/// test below rewrites the configuration beside the program.
	/// </summary>
	[Collection("program folder")]
	public class SpoolerTests
	{
		private static Uri UriOf(JobServerFixture server)
		{
			return new Uri("socket://127.0.0.1:" + server.Port);
		}

		[Fact]
		public void ServerManagerRegistersEnablesAndRemovesJobServers()
		{
			using (var server = new JobServerFixture())
			using (var stopped = new JobServerFixture())
			using (var spooler = new SpoolerFixture())
			{
				var manager = spooler.Manager;
				Assert.True(manager.AddJobServer(UriOf(server), true).WasAdded);
				// The second server is added with false, yet the next wait still expects both
				// servers to become available.
				Assert.True(manager.AddJobServer(UriOf(stopped), false).WasAdded);
				// A URI with no host or port is refused.
				Assert.False(manager.AddJobServer(new Uri("socket://"), false).WasAdded);
				Assert.True(SpinWait.SpinUntil(() => manager.GetRegisteredJobServers().Count(s => s.ConnectionState == ConnectionState.Available) == 2, 30000));
				// The worker is stopped and the field nulled, so the fixture's Dispose skips the
				// server and cleans up the rest.
				stopped.Server.Dispose();
				stopped.Server = null;

				// The manager notices the stop only on a later check pass, so the state is polled.
				Assert.True(SpinWait.SpinUntil(() => manager.GetRegisteredJobServers().Any(s => s.MessageEndPoint.Port == stopped.Port && s.ConnectionState != ConnectionState.Available), 30000));
				var available = manager.GetAvailableJobServers();
				Assert.Contains(available, s => s.MessageEndPoint.Port == server.Port);
				// Both registered servers are counted, the unreachable one included.
				Assert.Equal(2, manager.RefreshJobServerStates(5).Count);
				Assert.Equal(2, manager.GetJobServerStatesLegacy().Count);

				// The manager knows a server under the host name it reports.
				Uri registered = manager.GetRegisteredJobServers().Single(s => s.MessageEndPoint.Port == server.Port).MessageEndPoint.Uri;
				Assert.True(manager.SetJobServerEnabled(registered, false));
				// Disabling a server that is already disabled returns false, so the result tells
				// whether anything changed.
				Assert.False(manager.SetJobServerEnabled(registered, false));
				// The enabled flag shows in the registered list only once the manager applies it,
				// hence the poll.
				Assert.True(SpinWait.SpinUntil(() => !manager.GetRegisteredJobServers().Single(s => s.MessageEndPoint.Port == server.Port).IsEnabled, 10000));
				Assert.True(manager.RemoveJobServer(manager.GetRegisteredJobServers().Single(s => s.MessageEndPoint.Port == stopped.Port).MessageEndPoint.Uri));
				// Removing the stopped server leaves only the first one.
				Assert.Single(manager.GetRegisteredJobServers());
				// A server removed and added again before the next pass stays registered.
				Assert.True(manager.RemoveJobServer(registered));
				Assert.True(manager.AddJobServer(registered, true).WasAdded);
				Assert.True(SpinWait.SpinUntil(() => manager.GetRegisteredJobServers().Any(s => s.MessageEndPoint.Port == server.Port && s.ConnectionState == ConnectionState.Available), 10000));

				var sender = DefaultXmlMessageSender.CreateInstance(DefaultChannelFactory.GetInstance(), spooler.EndPoint, null);
				// The request takes a host and a port instead of a URI; answering it registers the
				// stopped server again, which gives two.
				var legacyAdd = sender.Send(new AddJobServerRequest("127.0.0.1", stopped.Port));
				Assert.IsType<AddJobServerResponse>(legacyAdd);
				Assert.Equal(2, manager.GetRegisteredJobServers().Count);
				// The legacy remove names only a host, and only the response type is checked.
				Assert.IsType<RemoveJobServerResponse>(sender.Send(new RemoveJobServerRequest("127.0.0.1")));

				var configuration = manager.Configuration;
				configuration.DiscoveryBroadcastIntervalInSeconds = 77;
				Assert.True(manager.Reconfigure(configuration));
				// The new interval is read back from the manager's configuration.
				Assert.Equal(77, manager.Configuration.DiscoveryBroadcastIntervalInSeconds);
			}
		}
	
		[Fact]
		public void JobIsAssignedToAJobServerAndItsResultFetchedBack()
		{
			using (var server = new JobServerFixture())
			using (var spooler = new SpoolerFixture())
			using (var jobs = new JobClient(spooler.Port))
			{
				Assert.True(spooler.Manager.AddJobServer(UriOf(server), true).WasAdded);
				// The job is submitted only once the spooler sees the worker as available.
				Assert.True(SpinWait.SpinUntil(() => spooler.Manager.GetRegisteredJobServers().Any(s => s.ConnectionState == ConnectionState.Available), 30000));

				var job = jobs.Submit(jobs.JobInput("data.txt", "spooled"));
				var ended = jobs.WaitForEnd(job.Guid);
				Assert.Equal(JobStatus.Finished, ended.Status);
				// ended.Server names the worker that ran the job, and its port must be the worker
				// fixture's.
				Assert.Equal(server.Port, MessageEndPoint.CreateInstance(ended.Server).Port);

				// The output is downloaded from the spooler, which has fetched it from the worker.
				var output = jobs.Download(ended);
				Assert.Equal("SPOOLED", File.ReadAllText(Path.Combine(output.FullName, "result.txt")));
				Assert.Contains(job.Guid.ToString(), File.ReadAllText(Path.Combine(output.FullName, "job.log")));
				var proxy = (JobServerMessagingProxy)jobs.Client;

				// Once the result is fetched, the worker drops the job within 10 s.
				Assert.True(SpinWait.SpinUntil(() => server.Client.GetJob(job.Guid) == null, 10000));
				Assert.True(SpinWait.SpinUntil(() => { lock (jobs.Callbacks) return jobs.Callbacks.Any(e => e.JobGuid == job.Guid && e.NewStatus == JobStatus.Finished); }, 10000));

				// No registered worker supports this type.
				var descriptor = new JobDescriptor("no.server.runs.this", "unsupported");
				var queued = jobs.Client.CreateJob(descriptor, new List<JobParameter>(), "ref");
				Assert.Null(proxy.UploadFile(jobs.JobInput("data.txt", "x"), queued.InputData));
				Assert.True(jobs.Client.ExecuteJob(queued.Guid, jobs.CallbackUri));
				// With a one-second queue poll, 3 s allows about three passes in which the job
				// could have been assigned, yet it stays ReadyForExecution.
				Thread.Sleep(3000);
				Assert.Equal(JobStatus.ReadyForExecution, jobs.Client.GetJob(queued.Guid).Status);
			}
		}
	
		[Fact]
		public void InternalJobServerRunsJobsWithNoOtherServer()
		{
			// The internal server reads the standalone configuration beside the program, as in 014.
			var programConfiguration = JobServerConfigurationManager.GetInstance();
			var standalone = programConfiguration.GetStandaloneServerConfiguration();
			standalone.PreferredIPAddress = "127.0.0.1";
			standalone.OpenFirewall = false;
			standalone.FileTransferPort = MessagePort.CreateSocketInstance(TestSupport.FreePort());
			standalone.JobQueuePollingIntervalInSeconds = 1;
			standalone.UpdateGenericJobTypes(new List<string> { "generic" });
			programConfiguration.Store(standalone);

			// RunInternalJobServer makes the spooler start its own job server from that standalone
			// configuration.
			using (var spooler = new SpoolerFixture(configuration => configuration.RunInternalJobServer = true))
			using (var jobs = new JobClient(spooler.Port))
			{
				Assert.NotNull(spooler.Spooler.InternalJobServer);
				// The internal server registers with the manager like an external one.
				Assert.True(SpinWait.SpinUntil(() => spooler.Manager.GetRegisteredJobServers().Any(s => s.ConnectionState == ConnectionState.Available), 30000));
				var job = jobs.Submit(jobs.JobInput("data.txt", "inside"));
				var ended = jobs.WaitForEnd(job.Guid);
				Assert.Equal(JobStatus.Finished, ended.Status);
				// The job ran on the internal server's message port.
				Assert.Equal(spooler.Spooler.InternalJobServer.XmlMessageServer.EndPoint.Port, MessageEndPoint.CreateInstance(ended.Server).Port);
			}
		}
	
		[Fact]
		public void DiscoveryFindsJobServersAtTheConfiguredAddress()
		{
			using (var server = new JobServerFixture())
			using (var spooler = new SpoolerFixture(configuration =>
			{
				configuration.EnableDiscovery = true;
				// The spooler's own discovery listens on a free port of its own, apart from the
				// worker's.
				configuration.DiscoveryPort = MessagePort.CreateDatagramInstance(TestSupport.FreePort());
				// The worker's discovery listens on a datagram port with the same number as its
				// message port, so this points the manager's broadcasts at it.
				configuration.ServerManagerConfiguration.WorkerDiscoveryPort = MessagePort.CreateDatagramInstance(server.Port);
				configuration.ServerManagerConfiguration.DiscoveryBroadcastAddress = "127.0.0.1";
				configuration.ServerManagerConfiguration.DiscoveryBroadcastIntervalInSeconds = 1;
			}))
			{
				Assert.Equal("127.0.0.1", spooler.Manager.Configuration.DiscoveryBroadcastAddress);
				// Discovered servers show up in the available list but not among the registered
				// ones.
				Assert.Empty(spooler.Manager.GetRegisteredJobServers());
				Assert.True(SpinWait.SpinUntil(() => spooler.Manager.GetAvailableJobServers().Any(s => s.MessageEndPoint.Port == server.Port), 30000));
			}
		}
	
		[Fact]
		public void SynchronizerCatchesUpWithAJobServerThatRestarted()
		{
			using (var server = new JobServerFixture())
			using (var spooler = new SpoolerFixture())
			using (var jobs = new JobClient(spooler.Port))
			{
				Assert.True(spooler.Manager.AddJobServer(UriOf(server), true).WasAdded);
				Assert.True(SpinWait.SpinUntil(() => spooler.Manager.GetRegisteredJobServers().Any(s => s.ConnectionState == ConnectionState.Available), 30000));
				var job = jobs.Submit(jobs.JobInput("data.txt", "x", "wait.txt", "60"));
				// Starting is the worker's status once the job has been handed over, and the
				// wait.txt input keeps the job from finishing.
				Assert.True(SpinWait.SpinUntil(() => server.Client.GetJob(job.Guid)?.Status == JobStatus.Starting, 30000));

				// The job ends while the spooler is away, so its status callback is lost.
				spooler.Spooler.Dispose();
				server.Server.Dispose();
				// The worker restarts from its stored file on the same port and then reports the
				// job as ended.
				server.Start();
				var remote = server.Client.GetJob(job.Guid);
				Assert.True(remote.HasEnded);
				// The restarted spooler still holds the status it had before, Starting.
				spooler.Start();
				Assert.Equal(JobStatus.Starting, jobs.Client.GetJob(job.Guid).Status);

				// The spooler must learn of the end without a callback and reach the worker's
				// status.
				var local = jobs.WaitForEnd(job.Guid);
				Assert.Equal(remote.Status, local.Status);
			}
		}
	}
}
