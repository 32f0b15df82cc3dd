using System;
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

		public static DirectoryInfo NewDirectory(string name)
		{
			var dir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "galberel-tests", name + "-" + Guid.NewGuid().ToString("N")));
			dir.Create();
			return dir;
		}
	}
}
