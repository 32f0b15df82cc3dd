// Stand-in for the CAD modeling application, a host program these machines lack. The job
// server's ModelingJobWorker starts it with "-custform (... connect-to-server "ADDRESS" PORT :id
// "JOB" ... :log-file "LOG")"; like the real application it connects to that address, asks for the
// job data, reads the job's input and startup file, reports progress, writes its result into the
// output directory and reports the end of the job. Messages are XML ending with \u0004.
// Of the startup file (a Lisp script) it understands two forms: (error "text") makes the job fail
// with that text, (exit) ends the application without reporting the end of the job.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace GalbeRel.Stubs.ModelingApplication
{
	internal static class Program
	{
		private static string host;
		private static int port;
		private static string logFile;

		private static int Main(string[] args)
		{
			string form = args[Array.IndexOf(args, "-custform") + 1];
			Match server = Regex.Match(form, "connect-to-server\\s*\"([^\"]+)\"\\s*(\\d+)\\s*:id\\s*\"([^\"]+)\"");
			host = server.Groups[1].Value;
			port = int.Parse(server.Groups[2].Value);
			string jobId = server.Groups[3].Value;
			Match log = Regex.Match(form, ":log-file\\s*\"([^\"]+)\"");
			logFile = log.Success ? log.Groups[1].Value : null;

			XmlDocument jobData = Send("<GetJobDataRequest><Guid>" + jobId + "</Guid></GetJobDataRequest>", true);
			string input = new Uri(Text(jobData, "InputUrl")).LocalPath;
			string output = new Uri(Text(jobData, "OutputUrl")).LocalPath;
			string startupFile = Text(jobData, "StartupFile");
			string script = File.ReadAllText(startupFile);
			Log("Running " + startupFile);

			Send("<ProgressMessage><Text>loading</Text><Percentage>50</Percentage></ProgressMessage>", false);
			if (script.Contains("(exit)"))
			{
				Log("Exit requested");
				return 0;
			}

			Match error = Regex.Match(script, "\\(error\\s+\"([^\"]*)\"\\)");
			long outputSize = 0;
			if (!error.Success)
			{
				var loaded = Directory.GetFiles(input).Select(Path.GetFileName)
					.Where(name => name != "index.xml" && name != Path.GetFileName(startupFile)).OrderBy(name => name);
				string result = Path.Combine(output, "result.txt");
				File.WriteAllText(result, "loaded " + string.Join(", ", loaded) + Environment.NewLine);
				outputSize = new FileInfo(result).Length;
			}
			Log(error.Success ? "Failed: " + error.Groups[1].Value : "Done");
			Send("<JobFinishedRequest><JobGuid>" + jobId + "</JobGuid><Success>" + (error.Success ? "false" : "true") + "</Success>"
				+ (error.Success ? "<ErrorMessage>" + SecurityElement.Escape(error.Groups[1].Value) + "</ErrorMessage>" : "")
				+ "<OutputSize>" + outputSize + "</OutputSize></JobFinishedRequest>", true);
			return 0;
		}

		/// <summary>
		/// One message a connection: the message and \u0004 out, the answer (if any) back until the
		/// server closes.
		/// </summary>
		private static XmlDocument Send(string message, bool answered)
		{
			using (var client = new TcpClient(host, port))
			{
				var stream = client.GetStream();
				byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + message + "\u0004");
				stream.Write(bytes, 0, bytes.Length);
				stream.Flush();
				string answer = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
				if (!answered)
				{
					return null;
				}
				var document = new XmlDocument();
				document.LoadXml(answer);
				return document;
			}
		}

		private static string Text(XmlDocument document, string element)
		{
			return document.DocumentElement[element].InnerText;
		}

		private static void Log(string line)
		{
			if (logFile != null)
			{
				File.AppendAllText(logFile, line + Environment.NewLine);
			}
		}
	}
}
