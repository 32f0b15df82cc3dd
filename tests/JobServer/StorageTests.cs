/*
 * Checks the job server's persistence: the job database and the job server database are written
 * through one instance, then re-created from the same directory to see what their files kept, and
 * error messages are checked after localization. The database tests each work in a fresh scratch
 * folder from TestSupport.NewDirectory, so they share no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.ServerManager.Persistence;
using GalbeRel.JobServer.Types;
using Xunit;

namespace GalbeRel.Tests.JobServer
{
	public class StorageTests
	{
		private static readonly Version version = new Version(1, 0, 0, 0);

		[Fact]
		public void JobDatabaseFindsJobsAndReadsThemBackFromItsFile()
		{
			var dir = TestSupport.NewDirectory("jobdb");
			var files = new JobFileManager(new DirectoryInfo(Path.Combine(dir.FullName, "files")));
			// The last argument false makes Delete remove the job outright;
			// KeptJobsAreOnlyMarkedDeleted passes true to check the other mode.
			var db = JobDatabase.CreateInstance(dir, version, files, false);

			var job = new Job { Type = "generic", Name = "first", ClientRefId = "client-1", Locale = "en-US" };
			job.Parameters = new List<JobParameter> { new JobParameter("Color", "red"), new JobParameter("Size", "3") };
			Assert.True(db.Add(job));
			Assert.True(db.SetCallbackUri(job.Guid, "socket://127.0.0.1:9999"));
			var other = new Job { Type = "generic", Name = "second", ClientRefId = "client-2" };
			Assert.True(db.Add(other));
			// A second Add of the same job object is refused and returns false.
			Assert.False(db.Add(job));

			other.Status = JobStatus.Running;
			Assert.True(db.Update(other));

			// A new instance over the same directory reads back what the first wrote, so the
			// asserts below test the file, not memory.
			var reopened = JobDatabase.CreateInstance(dir, version, files, false);
			var found = reopened.GetJob(job.Guid);
			Assert.Equal("first", found.Name);
			Assert.Equal("red", JobParameter.Find(found.Parameters, "Color").Value);
			Assert.Equal("3", JobParameter.Find(found.Parameters, "Size").Value);
			Assert.Equal("socket://127.0.0.1:9999", reopened.GetCallbackUri(job.Guid));
			Assert.Equal(job.CreateDate, found.CreateDate);

			// FindJobs takes a filter string over job fields; the status is spliced in by its
			// ToString text.
			var running = reopened.FindJobs("Status = '" + JobStatus.Running + "'");
			Assert.Equal(other.Guid, Assert.Single(running).Guid);
			var byRef = reopened.FindJobs("ClientRefId = 'client-1'");
			Assert.Equal(job.Guid, Assert.Single(byRef).Guid);
			// GetJobList returns the two jobs here in the order they were added.
			Assert.Equal(new[] { "first", "second" }, reopened.GetJobList().Select(j => j.Name).ToArray());

			// A null or empty uri unsets the callback.
			Assert.True(reopened.SetCallbackUri(job.Guid, ""));
			Assert.Null(reopened.GetCallbackUri(job.Guid));
			Assert.True(reopened.SetCallbackUri(job.Guid, "socket://127.0.0.1:9998"));
			Assert.True(reopened.SetCallbackUri(job.Guid, null));
			// A fresh instance shows that unsetting with null reached the file.
			Assert.Null(JobDatabase.CreateInstance(dir, version, files, false).GetCallbackUri(job.Guid));

			Assert.True(reopened.Delete(other.Guid, false));
			Assert.Null(JobDatabase.CreateInstance(dir, version, files, false).GetJob(other.Guid));
		}

		[Fact]
		public void KeptJobsAreOnlyMarkedDeleted()
		{
			var dir = TestSupport.NewDirectory("jobdb-keep");
			var db = JobDatabase.CreateInstance(dir, version, new JobFileManager(dir), true);
			var job = new Job { Type = "generic", Name = "kept", ClientRefId = "ref" };
			db.Add(job);

			// In keep mode Delete returns false even on the first call, yet the job drops out of
			// GetJobList and shows up in GetJobList(true) with DELETED_PREFIX plus a dash before
			// its ClientRefId.
			Assert.False(db.Delete(job.Guid, false));
			Assert.False(db.Delete(job.Guid, false));
			Assert.Empty(db.GetJobList());
			Assert.Equal(JobDatabase.DELETED_PREFIX + "-ref", Assert.Single(db.GetJobList(true)).ClientRefId);
		}

		[Fact]
		public void JobServerDatabaseKeepsPersistedServersOnly()
		{
			var dir = TestSupport.NewDirectory("serverdb");
			var db = JobServerDatabase.CreateInstance(dir, version);
			var a = MessageEndPoint.CreateSocketInstance("127.0.0.1", 7001);
			var b = MessageEndPoint.CreateSocketInstance("127.0.0.1", 7002);
			var session = MessageEndPoint.CreateSocketInstance("127.0.0.1", 7003);
			Assert.True(db.Add(new JobServerRecord(a, true), true));
			Assert.True(db.Add(new JobServerRecord(b, true), true));
			// With false as second argument the server is listed by this instance but not written,
			// so after a is removed the live list holds two while the reread holds only b.
			Assert.True(db.Add(new JobServerRecord(session, true), false));
			Assert.False(db.Add(new JobServerRecord(a, true), true));

			Assert.True(db.UpdateEnabled(b, false));
			// Setting the enabled flag to the value it already has returns false.
			Assert.False(db.UpdateEnabled(b, false));
			Assert.True(db.Remove(a));
			Assert.Equal(2, db.GetJobServerList().Count);

			var reread = JobServerDatabase.CreateInstance(dir, version).GetJobServerList();
			var record = Assert.Single(reread);
			Assert.Equal(7002, record.MessageEndPoint.Port);
			Assert.Equal("127.0.0.1", record.MessageEndPoint.IPAddressString);
			Assert.False(record.IsEnabled);
		}

		[Fact]
		public void ErrorsAreLocalizedWithTheirArguments()
		{
			Assert.Equal("Printer 'Plotter' is not configured on host1.",
				JobServerError.Create(ErrorCode.PrinterNotConfigured, "Plotter", "host1").GetLocalizedMessage("en-US"));
			// The assert expects the English text for "de_DE", as it does below for a null locale.
			Assert.Equal("Job 'J' was killed.", JobServerError.Create(ErrorCode.ProcessKilled, "J").GetLocalizedMessage("de_DE"));
			Assert.Equal("Internal error.", JobServerError.InternalError.GetLocalizedMessage(null));
		}
	}
}
