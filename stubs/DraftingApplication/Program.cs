// Stand-in for the CAD drafting application, a host program these machines lack. The job server's
// drafting workers start it in the job's script directory with the startup.m they write and the
// JOB_* variables they set; like the real application it runs the macro, writes its trace, deletes
// the semaphore file when done and reports a failure in the error file as "Error message : <text>".
// Of the macro language it understands three commands, one a line:
//   LOAD 'drawing'                        loads a drawing of the data directory
//   EXPORT 'file' 'format' 'mimetype'     writes the loaded drawing into the output directory, lists
//                                         it in output/param.csl and writes the success file
//   ERROR 'text'                          fails with the text
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace GalbeRel.Stubs.DraftingApplication
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			string trace = Environment.GetEnvironmentVariable("JOB_TRACE_FILE");
			string output = Environment.GetEnvironmentVariable("JOB_OUTPUT_DIRECTORY");
			string data = Environment.GetEnvironmentVariable("JOB_DATA_DIRECTORY");
			string drawing = null;
			string error = null;
			foreach (string line in File.ReadAllLines("startup.m"))
			{
				File.AppendAllText(trace, "> " + line + Environment.NewLine);
				var words = Regex.Matches(line, "'([^']*)'");
				string command = line.Trim().Split(' ')[0].ToUpperInvariant();
				if (command == "LOAD")
				{
					string file = Path.Combine(data, words[0].Groups[1].Value);
					if (!File.Exists(file))
					{
						error = "Cannot load " + words[0].Groups[1].Value;
						break;
					}
					drawing = File.ReadAllText(file);
				}
				else if (command == "EXPORT")
				{
					string file = Path.Combine(output, words[0].Groups[1].Value);
					File.WriteAllText(file, drawing ?? "");
					File.AppendAllText(Path.Combine(output, "param.csl"), "\"" + file + "\",\"" + words[1].Groups[1].Value + "\",\"" + words[2].Groups[1].Value + "\"" + Environment.NewLine);
					File.WriteAllText(Environment.GetEnvironmentVariable("JOB_SUCCESS_FILE"), "");
				}
				else if (command == "ERROR")
				{
					error = words[0].Groups[1].Value;
					break;
				}
			}
			if (error != null)
			{
				File.WriteAllText(Environment.GetEnvironmentVariable("JOB_ERROR_FILE"), "Error message : " + error + Environment.NewLine);
			}
			File.Delete(Environment.GetEnvironmentVariable("JOB_SEMAPHORE_FILE"));
			return 0;
		}
	}
}
