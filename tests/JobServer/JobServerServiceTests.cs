/*
 * Runs a standalone job server for each test and checks it end to end. The tests cover a generic
 * job finishing and its output downloading, a script error failing the job, query and datagram
 * status messages, killing, deleting and purging, plain automation messages, mail on job end, and
 * a staging folder feeding jobs in. Each test builds its own JobServerFixture and submits through
 * its JobClient, so the tests share no server state. Expected outputs follow from the input files
 * written into each archive; for example, data.txt comes back upper-cased in result.txt.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.Linq;
using System.Threading;
using GalbeRel.AutomationCore.Utilities.Zip;
using GalbeRel.JobServer;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.FileShare;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.Staging;
using GalbeRel.JobServer.Types;
using Xunit;

namespace GalbeRel.Tests.JobServer
{
	public class JobServerServiceTests
	{
		[Fact]
		public void GenericJobRunsAndItsResultDownloads()
		{
			using (var fixture = new JobServerFixture())
			{
				// JobInput adds data.txt to the archive, and the expected result.txt below holds
				// the same text upper-cased.
				var job = fixture.Jobs.Submit(fixture.Jobs.JobInput("data.txt", "hello job"));
				var ended = fixture.Jobs.WaitForEnd(job.Guid);
				Assert.Equal(JobStatus.Finished, ended.Status);

				var output = fixture.Jobs.Download(ended);
				Assert.Equal("HELLO JOB", File.ReadAllText(Path.Combine(output.FullName, "result.txt")));
				// job.log is present only because Download fetches it when the job has a log file.
				Assert.Contains("script ran for " + job.Guid, File.ReadAllText(Path.Combine(output.FullName, "job.log")));

				// The callback arrives on the listener's thread, separately from the status query,
				// so it is polled for up to 10 s under the same lock that JobClient takes.
				Assert.True(SpinWait.SpinUntil(() => { lock (fixture.Jobs.Callbacks) return fixture.Jobs.Callbacks.Any(e => e.JobGuid == job.Guid && e.NewStatus == JobStatus.Finished); }, 10000));
			}
		}
	
		[Fact]
		public void ScriptErrorFailsTheJobWithItsMessage()
		{
			using (var fixture = new JobServerFixture())
			{
				// A fail.txt input makes the job fail. Its content is expected to come back in the
				// job's message, together with ErrorCode.ApplicationError.
				var job = fixture.Jobs.Submit(fixture.Jobs.JobInput("fail.txt", "Error message : no geometry"));
				var ended = fixture.Jobs.WaitForEnd(job.Guid);
				Assert.Equal(JobStatus.Failed, ended.Status);
				Assert.Equal(ErrorCode.ApplicationError, ended.ErrorCode);
				Assert.Contains("Error message : no geometry", ended.Message);
			}
		}

		[Fact]
		public void QueriesReportJobsStatusAndJobTypes()
		{
			using (var fixture = new JobServerFixture())
			{
				var job = fixture.Jobs.Submit(fixture.Jobs.JobInput("data.txt", "x"));
				fixture.Jobs.WaitForEnd(job.Guid);
				var client = fixture.Client;

				Assert.Contains(client.GetJobList(), j => j.Guid == job.Guid);
				// FindJobs takes a filter expression. With one finished job and nothing running,
				// the first query yields exactly this job and the second yields none.
				Assert.Equal(job.Guid, Assert.Single(client.FindJobs("Status = 'Finished'")).Guid);
				Assert.Empty(client.FindJobs("Status = 'Running'"));
				var fileInfo = Assert.Single(client.GetJobFileInfo(new List<Guid> { job.Guid }));
				Assert.Equal(job.Guid, fileInfo.JobGuid);

				var status = client.GetJobServerStatus();
				Assert.Equal(ConnectionState.Available, status.ConnectionState);
				Assert.NotNull(status.GetJobTypeStatus("generic"));

				var spooler = client.GetJobSpoolerStatus();
				Assert.Contains("generic", spooler.SupportedJobTypes);
				// Disk space is checked only for consistency: the total is not below the free
				// space, and the free space is above zero.
				Assert.True(spooler.TotalDiskSpace >= spooler.FreeDiskSpace && spooler.FreeDiskSpace > 0);

				Assert.True(client.CanHandleJob("generic", new List<JobParameter>()).CanHandle);
				// An unknown type is refused, so CanHandle depends on the configured job types.
				Assert.False(client.CanHandleJob("no.such.type", new List<JobParameter>()).CanHandle);

				using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
				{
					// The request is serialized by hand and sent by UDP to fixture.Port, where the
					// fixture's datagram discovery port listens on the same number.
					var request = new MemoryStream();
					new GetJobServerStatusRequest().Serialize(request);
					udp.Send(request.ToArray(), (int)request.Length, new IPEndPoint(IPAddress.Loopback, fixture.Port));
					// Without a timeout, Receive would block for good if no answer came; the 10 s
					// limit turns that into a failure.
					udp.Client.ReceiveTimeout = 10000;
					IPEndPoint from = null;
					// from receives the sender's endpoint. Only the payload is deserialized, and a
					// reply of another type yields null.
					var answer = XmlMessage.Deserialize(new MemoryStream(udp.Receive(ref from))) as GetJobServerStatusResponse;
					Assert.NotNull(answer.Status.GetJobTypeStatus("generic"));
				}
			}
		}

		[Fact]
		public void JobsAreKilledDeletedAndPurged()
		{
			using (var fixture = new JobServerFixture())
			{
				var client = fixture.Client;
				// wait.txt with "60" keeps the script running long enough for it to be killed
				// while it runs.
				var slow = fixture.Jobs.Submit(fixture.Jobs.JobInput("data.txt", "x", "wait.txt", "60"));
				var data = Path.Combine(fixture.Directory.FullName, "data");
				// A job.log under the data folder, on a path containing the job's Guid, shows that
				// the job has started. The kill below therefore hits a running job, not a queued
				// one.
				Assert.True(SpinWait.SpinUntil(() => Directory.GetFiles(data, "job.log", SearchOption.AllDirectories).Any(f => f.Contains(slow.Guid.ToString())), 30000));
				Assert.True(client.KillJob(slow.Guid).Killed);
				Assert.Equal(JobStatus.Killed, fixture.Jobs.WaitForEnd(slow.Guid).Status);

				// Deleting the ended job removes it from the server, so GetJob returns null
				// afterwards.
				Assert.True(client.DeleteJob(slow.Guid, false).Deleted);
				Assert.Null(client.GetJob(slow.Guid));

				var done = fixture.Jobs.Submit(fixture.Jobs.JobInput("data.txt", "x"));
				fixture.Jobs.WaitForEnd(done.Guid);
				// With the killed job gone and the second job ended, purging leaves the job list
				// empty.
				client.PurgeDatabase();
				Assert.Empty(client.GetJobList());
			}
		}

		[Fact]
		public void AutomationMessagesAreAnswered()
		{
			using (var fixture = new JobServerFixture())
			{
				// Messages go straight to the server's message port without the job server proxy,
				// to check that the server answers generic automation requests.
				var sender = DefaultXmlMessageSender.CreateInstance(DefaultChannelFactory.GetInstance(), MessageEndPoint.CreateSocketInstance("127.0.0.1", fixture.Port), null);
				Assert.IsType<GetEventLogResponse>(sender.Send(new GetEventLogRequest()));
				Assert.IsType<ClearEventLogResponse>(sender.Send(new ClearEventLogRequest()));
				// No printers are reported on the test host.
				Assert.Empty(((JobServerMessagingProxy)fixture.Client).GetInstalledPrinters());
			}
		}
	
		[Fact]
		public async Task JobEndIsMailedToTheNotificationAddress()
		{
			// The listener starts before the fixture, so its port is known when the notification
			// URI is built.
			var smtp = new SmtpListener();
			using (var fixture = new JobServerFixture())
			{
				// The notification is a mailto URI whose smtpserver parameter points at the
				// listener's loopback port.
				var job = fixture.Jobs.Submit(fixture.Jobs.JobInput("fail.txt", "broken part"), "mailto:ops@example.com?smtpserver=127.0.0.1:" + smtp.Port);
				Assert.Equal(JobStatus.Failed, fixture.Jobs.WaitForEnd(job.Guid).Status);
				// Racing the conversation against a 30 s delay turns a mail that never comes into
				// a failed assertion instead of a hung test.
				Assert.Same(smtp.Conversation, await Task.WhenAny(smtp.Conversation, Task.Delay(30000)));
				string mail = await smtp.Conversation;
				Assert.Contains("RCPT TO:<ops@example.com>", mail);
				Assert.Contains("Subject: Job '" + job.Name + "' failed", mail);
				// The body starts after the first blank line that follows the DATA command, since
				// that line separates the headers from the body.
				string body = mail.Substring(mail.IndexOf("\r\n\r\n", mail.IndexOf("DATA")) + 4);
				// The body runs up to the line holding only a dot. It is base64 split over several
				// lines, so the line breaks are removed before it is decoded as UTF-8.
				body = Encoding.UTF8.GetString(Convert.FromBase64String(body.Substring(0, body.IndexOf("\r\n.\r\n")).Replace("\r\n", "")));
				Assert.Contains("Reason: The application returned an error: broken part", body);
			}
		}
	
		[Fact]
		public void StagedJobFolderIsSubmittedBackedUpAndItsResultUnpacked()
		{
			var area = TestSupport.NewDirectory("staging");
			string input = Path.Combine(area.FullName, "Input"), backup = Path.Combine(area.FullName, "InputBackup"), output = Path.Combine(area.FullName, "Output");
			// Only Input is created here; the test later waits for Output to appear.
			Directory.CreateDirectory(input);
			using (var fixture = new JobServerFixture(configuration =>
			{
				var staging = new JobStagingAreaConfiguration();
				staging.Input = new FileShareConfiguration("Input", new DirectoryInfo(input));
				staging.InputBackup = new DirectoryConfiguration(new DirectoryInfo(backup));
				staging.Output = new DirectoryConfiguration(new DirectoryInfo(output));
				// A one-second staging poll keeps the wait below short.
				configuration.JobStagingConfiguration = new JobStagingConfiguration { PollingIntervalInSeconds = 1 };
				configuration.JobStagingConfiguration.JobStagingAreaConfigurations.Add(staging);
			}))
			{
				var drop = TestSupport.NewDirectory("drop");
				fixture.Jobs.JobInput("data.txt", "staged").CopyTo(Path.Combine(drop.FullName, "jobin.zip"));
				// The job folder is filled elsewhere and moved into Input in one step, so it
				// appears there with jobin.zip already inside.
				Directory.Move(drop.FullName, Path.Combine(input, "order-17"));

				// The result may land in a subfolder of Output, so the whole tree is searched for
				// up to 60 s.
				Assert.True(SpinWait.SpinUntil(() => Directory.Exists(output) && Directory.GetFiles(output, "result.txt", SearchOption.AllDirectories).Length > 0, 60000));
				Assert.Equal("STAGED", File.ReadAllText(Directory.GetFiles(output, "result.txt", SearchOption.AllDirectories)[0]));
				// Once the job is submitted, its folder is expected to have moved from Input to
				// InputBackup.
				Assert.True(Directory.Exists(Path.Combine(backup, "order-17")));
				Assert.False(Directory.Exists(Path.Combine(input, "order-17")));
			}
		}
	}
}
