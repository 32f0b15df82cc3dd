using System;
using System.IO;
using System.Threading;

namespace GalbeRel.Tests.JobScript
{
	/// <summary>
	/// The start script of the tests' generic jobs: reads input/data.txt, writes it upper-cased to
	/// output/result.txt and a line to the job log, then deletes the semaphore file. A fail.txt in
	/// the input makes it write the error file instead; a wait.txt makes it wait that many seconds.
	/// </summary>
	internal static class Program
	{
		private static int Main()
		{
			string input = Environment.GetEnvironmentVariable("JOB_INPUT_DIRECTORY");
			string output = Environment.GetEnvironmentVariable("JOB_OUTPUT_DIRECTORY");
			File.AppendAllText(Environment.GetEnvironmentVariable("JOB_LOG_FILE"), "script ran for " + Environment.GetEnvironmentVariable("JOB_ID") + Environment.NewLine);

			string wait = Path.Combine(input, "wait.txt");
			if (File.Exists(wait))
			{
				Thread.Sleep(int.Parse(File.ReadAllText(wait).Trim()) * 1000);
			}

			string fail = Path.Combine(input, "fail.txt");
			if (File.Exists(fail))
			{
				File.WriteAllText(Environment.GetEnvironmentVariable("JOB_ERROR_FILE"), File.ReadAllText(fail));
			}
			else
			{
				File.WriteAllText(Path.Combine(output, "result.txt"), File.ReadAllText(Path.Combine(input, "data.txt")).ToUpperInvariant());
			}
			File.Delete(Environment.GetEnvironmentVariable("JOB_SEMAPHORE_FILE"));
			return 0;
		}
	}
}
