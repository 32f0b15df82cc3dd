/*
 * Tests the configuration manager's defaults and then runs the two service programs as real
 * processes. A missing configuration file must be created with default ports, and an unreadable
 * one must yield defaults while staying unchanged on disk. The test then copies the product's
 * files into a new folder, stores a configuration there with free loopback ports, and starts the
 * program under mono-service. It talks to the program through a job server proxy to check file
 * transfer connections, the event log and reconfiguration written back to the file, then stops it
 * and expects exit code zero.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Distributed;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.Standalone;
using Xunit;

namespace GalbeRel.Tests.JobServer
{
	public class ServiceProgramTests
	{
		/// <summary>
		/// Copies the product's bin/ to a folder of the test's own, as an installation.
		/// </summary>
		public static DirectoryInfo Install(string name)
		{
			// An empty name gives the product's program folder. Only its top-level files are
			// copied, not its subfolders.
			var source = TestSupport.ProductFile("");
			var target = TestSupport.NewDirectory(name);
			foreach (var file in Directory.GetFiles(source))
			{
				File.Copy(file, Path.Combine(target.FullName, Path.GetFileName(file)));
			}
			return target;
		}

		/// <summary>
		/// Runs a service program under mono-service; disposing the result stops it as the service
		/// control manager would and waits for it to end.
		/// </summary>
		public sealed class RunningService : IDisposable
		{
			private readonly Process process;
			private readonly string lockFile;

			public RunningService(DirectoryInfo folder, string program)
			{
				lockFile = Path.Combine(folder.FullName, program + ".lock");
				// --no-daemon keeps the service inside the started process so that it can be
				// waited on. -l names the lock file that holds the process id, and -d sets the
				// working folder to the installation.
				var info = new ProcessStartInfo("mono-service", "--no-daemon -l:\"" + lockFile + "\" -d:\"" + folder.FullName + "\" " + program);
				info.UseShellExecute = false;
				info.EnvironmentVariables["MONO_IOMAP"] = "all";
				process = Process.Start(info);
			}

			public int Stop()
			{
				// The process id is read from the lock file and passed to kill, so Stop only works
				// once the service has written that file.
				Process.Start("kill", File.ReadAllText(lockFile).Trim()).WaitForExit();
				// The service gets 30 s to shut down, and its exit code is returned for the caller
				// to check.
				Assert.True(process.WaitForExit(30000), "service did not stop");
				return process.ExitCode;
			}

			public void Dispose()
			{
				// Only a process that is still running is killed, so Dispose does nothing after a
				// successful Stop and ends the service if an assertion failed first.
				if (!process.HasExited)
				{
					process.Kill();
				}
			}
		}

		[Theory]
		[InlineData("JobServerService.exe", false)]
		[InlineData("JobSpoolerService.exe", true)]
		public void ServiceStartsFromItsConfigurationAndIsReconfigured(string program, bool spooler)
		{
			var defaults = new JobServerConfigurationManager(TestSupport.NewDirectory("defaults"));
			string basename = spooler ? DistributedJobServerConfiguration.CONFIG_FILE_BASENAME : StandaloneJobServerConfiguration.CONFIG_FILE_BASENAME;
			// A fresh folder has no file until the first Get call, which writes the defaults.
			Assert.False(defaults.GetConfigurationFile(basename).Exists);
			JobServerConfiguration created = spooler ? (JobServerConfiguration)defaults.GetDistributedServerConfiguration() : defaults.GetStandaloneServerConfiguration();
			Assert.Equal(spooler ? 8899 : 8897, created.DefaultMessagePort.Port);
			Assert.True(defaults.GetConfigurationFile(basename).Exists);
			// An unreadable file gives the defaults too, and is kept as it is.
			string file = defaults.GetConfigurationFile(basename).FullName;
			File.WriteAllText(file, "<unfinished");
			Assert.NotNull(spooler ? (JobServerConfiguration)defaults.GetDistributedServerConfiguration() : defaults.GetStandaloneServerConfiguration());
			Assert.Equal("<unfinished", File.ReadAllText(file));

			var folder = Install(program + "-installed");
			var manager = new JobServerConfigurationManager(folder);
			JobServerConfiguration configuration = spooler ? (JobServerConfiguration)manager.GetDistributedServerConfiguration() : manager.GetStandaloneServerConfiguration();
			int port = TestSupport.FreePort();
			configuration.MessagePort = MessagePort.CreateSocketInstance(port);
			int fileTransferPort = TestSupport.FreePort();
			configuration.FileTransferPort = MessagePort.CreateSocketInstance(fileTransferPort);
			configuration.EnableDiscovery = false;
			configuration.PreferredIPAddress = "127.0.0.1";
			configuration.OpenFirewall = false;
			configuration.DataDirectory = Path.Combine(folder.FullName, "data");
			// The program reads this file when it starts, so the file must be stored before the
			// process starts.
			manager.Store(configuration);

			using (var service = new RunningService(folder, program))
			{
				var client = DefaultJobServerProxyFactory.GetInstance().CreateProxy(MessageEndPoint.CreateSocketInstance("127.0.0.1", port));
				// The first successful answer to GetApplicationInfo marks the service as ready;
				// startup may take up to 30 s.
				Assert.True(SpinWait.SpinUntil(() => client.GetApplicationInfo() != null, 30000));
				// Every advertised file transfer URI must carry the configured port. The next line
				// checks that there is at least one, since Assert.All passes on an empty list.
				Assert.All(client.GetFileTransferConnections(), connection => Assert.Equal(fileTransferPort, new Uri(connection).Port));
				Assert.NotEmpty(client.GetFileTransferConnections());
				Assert.Contains(client.EventLog.Entries, entry => entry.Message.Contains("OnStart()"));
				Assert.True(client.ClearEventLog());
				// Clearing the log removes the startup entry.
				Assert.DoesNotContain(client.EventLog.Entries, entry => entry.Message.Contains("OnStart()"));

				var values = client.ConfigurationValues;
				// 30 is the stored default, not a value set by this test.
				Assert.Equal(30, values.JobQueuePollingIntervalInSeconds);
				values.JobQueuePollingIntervalInSeconds = 7;
				Assert.True(client.Reconfigure(values));
				var stored = new JobServerConfigurationManager(folder);
				// A new manager reads the file again, which shows that Reconfigure wrote 7 to
				// disk.
				Assert.Equal(7, (spooler ? (JobServerConfiguration)stored.GetDistributedServerConfiguration() : stored.GetStandaloneServerConfiguration()).JobQueuePollingIntervalInSeconds);
				// The running service may report the new value only later, so the value is polled.
				// The null-conditional keeps the poll going while ConfigurationValues is null.
				Assert.True(SpinWait.SpinUntil(() => client.ConfigurationValues?.JobQueuePollingIntervalInSeconds == 7, 30000));

				// Stopping the service as the host would must end it with exit code 0.
				Assert.Equal(0, service.Stop());
			}
		}
	}
}
