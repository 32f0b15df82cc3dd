/*
 * Sets up a standalone job server on loopback for tests and drives jobs against it from the client
 * side. JobServerFixture writes a configuration with free ports, a one-second queue poll and a
 * data folder under its own directory, stores it, and then starts the server from the stored file.
 * JobClient builds job archives, submits them through a proxy, polls until they end and downloads
 * their output. Status callbacks reach JobClient through a listener it starts the first time
 * CallbackUri is read, and they are kept in a list that readers must lock. Disposing the fixture
 * stops the server before the callback listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Messaging.Server;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities.Zip;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.Standalone;
using GalbeRel.JobServer.Types;
using Xunit;

namespace GalbeRel.Tests.JobServer
{
	/// <summary>
	/// A job server on loopback as 015 creates it, from a configuration file in a folder of the
	/// test's own.
	/// </summary>
	public sealed class JobServerFixture : IDisposable
	{
		/// <summary>
		/// Folder created for this fixture; the configuration file and the server's data folder
		/// both live under it.
		/// </summary>
		public readonly DirectoryInfo Directory;
		public readonly JobServerConfigurationManager ConfigurationManager;
		public readonly int Port;
		/// <summary>
		/// Writable so that a test can dispose the server and set the field to null, which Dispose
		/// then skips, or replace the server through Start.
		/// </summary>
		public StandaloneJobServer Server;
		public readonly JobClient Jobs;

		public JobServerFixture(Action<StandaloneJobServerConfiguration> configure = null)
		{
			Directory = TestSupport.NewDirectory("jobserver");
			ConfigurationManager = new JobServerConfigurationManager(Directory);
			var configuration = ConfigurationManager.GetStandaloneServerConfiguration();
			Port = TestSupport.FreePort();
			configuration.MessagePort = MessagePort.CreateSocketInstance(Port);
			configuration.FileTransferPort = MessagePort.CreateSocketInstance(TestSupport.FreePort());
			// The datagram discovery port reuses the message port number, since UDP and TCP can
			// share one. A status request sent by UDP to Port therefore reaches the server.
			configuration.DiscoveryPort = MessagePort.CreateDatagramInstance(Port);
			configuration.PreferredIPAddress = "127.0.0.1";
			configuration.OpenFirewall = false;
			configuration.JobQueuePollingIntervalInSeconds = 1;
			configuration.DataDirectory = Path.Combine(Directory.FullName, "data");
			// Only the type "generic" is registered, which matches the type that JobInput writes
			// into index.xml.
			configuration.UpdateGenericJobTypes(new List<string> { "generic" });
			// The caller's changes run after the defaults above, so they can override any of them,
			// and before Store, so the server starts with them.
			configure?.Invoke(configuration);
			ConfigurationManager.Store(configuration);
			// Start reads the configuration back from the stored file instead of using the object
			// above, so the server sees what the file holds.
			Start();
			Jobs = new JobClient(Port);
		}

		public void Start()
		{
			// Because the server is rebuilt from the stored file, a test can call Start again
			// after disposing Server and get a server on the same ports.
			Server = new StandaloneJobServer(ConfigurationManager.GetStandaloneServerConfiguration());
			Assert.True(Server.Start());
			// A true result from Start is not treated as enough: the test also waits up to 5 s
			// until the message listener accepts connections.
			Assert.True(SpinWait.SpinUntil(() => Server.XmlMessageServer.IsListening, 5000));
		}

		public IJobServer Client
		{
			get { return Jobs.Client; }
		}

		public void Dispose()
		{
			// The server is stopped first, then the client's callback listener.
			Server?.Dispose();
			Jobs.Dispose();
		}
	}

	/// <summary>
	/// The client side of a job server or spooler: its proxy, a callback listener and job input.
	/// </summary>
	public sealed class JobClient : IDisposable, IJobStatusChangedHandler
	{
		private readonly int port;
		/// <summary>
		/// Filled from the callback listener's thread; every access, here and in the tests, locks
		/// the list itself.
		/// </summary>
		public readonly List<JobStatusChangedEvent> Callbacks = new List<JobStatusChangedEvent>();
		private XmlMessageServer callbackServer;

		public JobClient(int port)
		{
			this.port = port;
		}

		public IJobServer Client
		{
			// Builds a fresh proxy on each access, always to loopback at the port given to the
			// constructor.
			get { return DefaultJobServerProxyFactory.GetInstance().CreateProxy(MessageEndPoint.CreateSocketInstance("127.0.0.1", port)); }
		}

		public string CallbackUri
		{
			get
			{
				// The listener starts on the first request for the URI and is reused by later
				// submissions. It gets a free port of its own, separate from the server port held
				// in the field.
				if (callbackServer == null)
				{
					int port = TestSupport.FreePort();
					callbackServer = XmlMessageServer.CreateInstance(DefaultListenerFactory.GetInstance(), MessagePort.CreateSocketInstance(port));
					callbackServer.Start(new JobStatusChangedMessageHandler(this));
					Assert.True(SpinWait.SpinUntil(() => callbackServer.IsListening, 5000));
				}
				return "socket://127.0.0.1:" + callbackServer.EndPoint.Port;
			}
		}

		public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
		{
			lock (Callbacks)
			{
				Callbacks.Add(jobStatusChangedEvent);
			}
			// Returning true acknowledges the event to the sender.
			return true;
		}

		/// <summary>
		/// Writes jobin.zip: index.xml naming JobScript.exe as the start script, the script, and the
		/// given input files.
		/// </summary>
		public FileInfo JobInput(params string[] nameAndContent)
		{
			return JobArchive("<job type=\"generic\"><startscript>JobScript.exe</startscript></job>", nameAndContent);
		}

		/// <summary>
		/// Writes jobin.zip: the given index.xml and input files.
		/// </summary>
		public static FileInfo JobArchive(string indexXml, params string[] nameAndContent)
		{
			var dir = TestSupport.NewDirectory("jobin");
			File.WriteAllText(Path.Combine(dir.FullName, "index.xml"), indexXml);
			// The script is copied only when the index names it, so JobArchive can also build
			// archives without a start script.
			if (indexXml.Contains("JobScript.exe"))
			{
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JobScript.exe"), Path.Combine(dir.FullName, "JobScript.exe"));
			}
			// Arguments are read as name and content pairs: ("data.txt", "x", "wait.txt", "60")
			// writes two files. A trailing name without content is skipped.
			for (int i = 0; i + 1 < nameAndContent.Length; i += 2)
			{
				File.WriteAllText(Path.Combine(dir.FullName, nameAndContent[i]), nameAndContent[i + 1]);
			}
			// The zip goes into a separate new folder so that it is not packed into itself.
			var zip = new FileInfo(Path.Combine(TestSupport.NewDirectory("zip").FullName, "jobin.zip"));
			Assert.True(ZipUtilities.Zip(zip, dir, false));
			return zip;
		}

		/// <summary>
		/// Creates a generic job, uploads its input and executes it with the callback URI.
		/// </summary>
		public Job Submit(FileInfo input, string notification = null, string type = "generic")
		{
			// The name is "job-" plus the first six hex digits of a new Guid, for example
			// "job-3f9a1c", with the reference "ref-job-3f9a1c" and an empty parameter list.
			var descriptor = new JobDescriptor(type, "job-" + Guid.NewGuid().ToString("N").Substring(0, 6));
			descriptor.Notification = notification;
			var job = Client.CreateJob(descriptor, new List<JobParameter>(), "ref-" + descriptor.Name);
			Assert.NotNull(job);
			// File upload is only available on the messaging proxy, so the interface is cast. A
			// null return is asserted as success.
			var proxy = (JobServerMessagingProxy)Client;
			Assert.Null(proxy.UploadFile(input, job.InputData));
			// Execution is requested only after the input is uploaded, and with the callback URI,
			// so status changes come back to Callbacks.
			Assert.True(Client.ExecuteJob(job.Guid, CallbackUri));
			return job;
		}

		/// <summary>
		/// Downloads the job's jobout.zip, unzipped, and its job.log (when it has one) into a new folder.
		/// </summary>
		public DirectoryInfo Download(Job job)
		{
			var proxy = (JobServerMessagingProxy)Client;
			var folder = TestSupport.NewDirectory("jobout");
			var zip = new FileInfo(Path.Combine(folder.FullName, "jobout.zip"));
			// The archive is unzipped into the folder it was downloaded to, so the result files
			// sit next to jobout.zip.
			Assert.Null(proxy.DownloadFile(job.OutputData, zip));
			Assert.True(ZipUtilities.Unzip(zip, folder));
			if (job.LogFile != null)
			{
				Assert.Null(proxy.DownloadFile(job.LogFile, new FileInfo(Path.Combine(folder.FullName, "job.log"))));
			}
			return folder;
		}

		public Job WaitForEnd(Guid jobGuid, int seconds = 60)
		{
			Job job = null;
			// Polls until the job exists and has ended. The captured job lets the failure message
			// show the last status seen, or nothing if the job was never found. The limit is
			// seconds times 1000 ms, which is 60000 ms by default.
			Assert.True(SpinWait.SpinUntil(() => (job = Client.GetJob(jobGuid)) != null && job.HasEnded, seconds * 1000), "job did not end: " + job?.Status);
			return job;
		}

		public void Dispose()
		{
			// Only the callback listener needs stopping, because proxies are made on each use.
			callbackServer?.Dispose();
		}
	}
}
