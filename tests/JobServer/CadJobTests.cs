/*
 * Runs modeling and drafting jobs on a JobServerFixture whose configuration points the Modeling
 * and Drafting resources at the product's ModelingApplication.exe and DraftingApplication.exe.
 * Each job is an archive from JobClient.JobArchive holding an index XML and files given as name
 * and content pairs. It is submitted with its job type and waited on until it ends. The tests then
 * check its status, error code and message, and the output they download.
 */
using System.Collections.Generic;
using System.IO;
using GalbeRel.AutomationCore.Utilities.Zip;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.Standalone;
using Xunit;

namespace GalbeRel.Tests.JobServer
{
	/// <summary>
	/// Modeling and drafting jobs, run by the job server through the stand-ins of the CAD
	/// applications that its configuration names.
	/// </summary>
	public class CadJobTests
	{
		private static JobServerFixture Server()
		{
			return new JobServerFixture(configuration =>
			{
				configuration.GetResourceConfiguration("Modeling").Executable = TestSupport.ProductFile("ModelingApplication.exe");
				configuration.GetResourceConfiguration("Drafting").Executable = TestSupport.ProductFile("DraftingApplication.exe");
			});
		}

		private static Job Run(JobServerFixture fixture, string type, string indexXml, params string[] files)
		{
			// The files come in pairs, so "start.lsp", "(load \"part.pkg\")", "part.pkg", "solid"
			// makes two files; the job is found again by the Guid that Submit returned.
			return fixture.Jobs.WaitForEnd(fixture.Jobs.Submit(JobClient.JobArchive(indexXml, files), null, type).Guid);
		}

		[Fact]
		public void ModelingJobsReportWhatTheApplicationDid()
		{
			using (var fixture = Server())
			{
				const string index = "<job type=\"modeling\"><startscript>start.lsp</startscript></job>";
				var done = Run(fixture, "modeling", index, "start.lsp", "(load \"part.pkg\")", "part.pkg", "solid");
				Assert.Equal(JobStatus.Finished, done.Status);
				Assert.Equal("loaded part.pkg", File.ReadAllText(Path.Combine(fixture.Jobs.Download(done).FullName, "result.txt")).Trim());

				var failed = Run(fixture, "modeling", index, "start.lsp", "(error \"part.pkg is damaged\")");
				Assert.Equal(JobStatus.Failed, failed.Status);
				Assert.Equal(ErrorCode.ApplicationError, failed.ErrorCode);
				Assert.Contains("part.pkg is damaged", failed.Message);

				// A job type that neither resource handles is expected to end Killed with
				// ProcessKilled rather than Failed.
				var gone = Run(fixture, "clashanalysis", index, "start.lsp", "(exit)");
				Assert.Equal(JobStatus.Killed, gone.Status);
				Assert.Equal(ErrorCode.ProcessKilled, gone.ErrorCode);
			}
		}

		[Fact]
		public void DraftingJobsRunTheirMacro()
		{
			using (var fixture = Server())
			{
				const string drafting = "<job type=\"drafting\"><startscript>job.m</startscript></job>";
				var done = Run(fixture, "drafting", drafting, "job.m", "LOAD 'plan.mi'", "plan.mi", "lines", "desc.csl", "description");
				Assert.Equal(JobStatus.Finished, done.Status);
				Assert.Equal("description", File.ReadAllText(Path.Combine(fixture.Jobs.Download(done).FullName, "desc.csl")));

				const string conversion = "<job type=\"drafting.conversion\"><startscript>job.m</startscript></job>";
				// The newline separates two macro lines; the export is expected to yield plan.pdf
				// with plan.mi's content, mention it in param.csl and index.xml, and pass part.csl
				// through.
				var converted = Run(fixture, "drafting.conversion", conversion, "job.m", "LOAD 'plan.mi'\nEXPORT 'plan.pdf' 'pdf' 'application/pdf'", "plan.mi", "lines", "part.csl", "part");
				Assert.Equal(JobStatus.Finished, converted.Status);
				var output = fixture.Jobs.Download(converted);
				Assert.Equal("lines", File.ReadAllText(Path.Combine(output.FullName, "plan.pdf")));
				Assert.Contains("plan.pdf", File.ReadAllText(Path.Combine(output.FullName, "param.csl")));
				Assert.Equal("part", File.ReadAllText(Path.Combine(output.FullName, "part.csl")));
				Assert.Contains("application/pdf", File.ReadAllText(Path.Combine(output.FullName, "index.xml")));

				// Only the macro is sent, so loading missing.mi is expected to fail with that file
				// named in the message.
				var failed = Run(fixture, "drafting", drafting, "job.m", "LOAD 'missing.mi'");
				Assert.Equal(JobStatus.Failed, failed.Status);
				Assert.Contains("Cannot load missing.mi", failed.Message);

				const string plot = "<job type=\"drafting.plot\"><startscript>job.m</startscript><parameters><parameter key=\"PrinterName\">Plotter A0</parameter></parameters></job>";
				// The job names a printer through its PrinterName parameter and is expected to be
				// refused with PrinterNotConfigured.
				var refused = Run(fixture, "drafting.plot", plot, "job.m", "LOAD 'plan.mi'", "plan.mi", "lines");
				Assert.Equal(JobStatus.Failed, refused.Status);
				Assert.Equal(ErrorCode.PrinterNotConfigured, refused.ErrorCode);
			}
		}
	}
}
