using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace GalbeRel.Tests
{
	/// <summary>
	/// Free loopback ports and scratch folders for the tests.
	/// </summary>
	public static class TestSupport
	{
		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// A file of the product's bin/, where the build puts the programs and stand-ins.
		/// </summary>
		public static string ProductFile(string name)
		{
			return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "bin", name));
		}

		/// <summary>
		/// Runs a program of an installed copy under Mono, in that folder, and hands back its exit
		/// code and what it printed.
		/// </summary>
		public static int RunProgram(DirectoryInfo folder, string program, out string output, params string[] args)
		{
			var info = new ProcessStartInfo("mono", program + " " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
			info.WorkingDirectory = folder.FullName;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (var process = Process.Start(info))
			{
				output = process.StandardOutput.ReadToEnd();
				Xunit.Assert.True(process.WaitForExit(120000), program + " did not end");
				return process.ExitCode;
			}
		}

		public static DirectoryInfo NewDirectory(string name)
		{
			var dir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "galberel-tests", name + "-" + Guid.NewGuid().ToString("N")));
			dir.Create();
			return dir;
		}
	}
}
