/*
 * Tests the messaging layer from end to end, plus the file transfer and zip utilities built on it.
 * RoundTrip starts an XML message server whose BasicMessageHandler answers from this class's
 * application info, then sends it one known and one unknown request over either TCP or the memory
 * channel. The file transfer test uploads a file to a server folder and downloads it back, and the
 * zip test packs and unpacks a folder tree. Each test takes its own port from TestSupport.FreePort
 * and its own directories from TestSupport.NewDirectory.
 */
using System;
using System.IO;
using System.Threading;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.FileTransfer.Client;
using GalbeRel.AutomationCore.FileTransfer.Server;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Messaging.Server;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Persistence;
using GalbeRel.AutomationCore.Utilities.Zip;
using Xunit;

namespace GalbeRel.Tests.AutomationCore
{
	/// <summary>
	/// Declared only in the test assembly, so the server is expected to answer it with an
	/// UnrecognizedResponse whose RequestText names this class.
	/// </summary>
	public class UnknownToTheServerRequest : XmlRequest
	{
		public string Payload { get; set; }
	}

	public class MessagingTests : IApplicationInfoProvider
	{
		/// <summary>
		/// BasicMessageHandler is given this object, so the name and version returned here are what
		/// the GetApplicationInfoResponse must carry.
		/// </summary>
		public ApplicationInfo GetApplicationInfo()
		{
			return new ApplicationInfo("Messaging test", new Version(1, 2, 3, 4));
		}

		/// <summary>
		/// The port and endPoint must use the same number, or the sender cannot reach the server
		/// started here.
		/// </summary>
		private void RoundTrip(MessagePort port, MessageEndPoint endPoint)
		{
			var server = XmlMessageServer.CreateInstance(DefaultListenerFactory.GetInstance(), port);
			Assert.True(server.Start(new BasicMessageHandler(this)));
			try
			{
				// Waits up to five seconds for IsListening before the first Send, and fails the
				// test if the server never listens.
				Assert.True(SpinWait.SpinUntil(() => server.IsListening, 5000));
				var sender = DefaultXmlMessageSender.CreateInstance(DefaultChannelFactory.GetInstance(), endPoint, null);
				var info = sender.Send(new GetApplicationInfoRequest()) as GetApplicationInfoResponse;
				Assert.Equal("Messaging test", info.ApplicationInfo.Name);
				Assert.Equal(new Version(1, 2, 3, 4), info.ApplicationInfo.Version);

				var unknown = sender.Send(new UnknownToTheServerRequest { Payload = "x" });
				Assert.IsType<UnrecognizedResponse>(unknown);
				Assert.Contains("UnknownToTheServerRequest", ((UnrecognizedResponse)unknown).RequestText);
			}
			finally
			{
				// Disposing in finally shuts the server down even when an assertion above throws.
				server.Dispose();
			}
		}

		[Fact]
		public void RequestsAreAnsweredOverTcp()
		{
			int port = TestSupport.FreePort();
			RoundTrip(MessagePort.CreateSocketInstance(port), MessageEndPoint.CreateSocketInstance("127.0.0.1", port));
		}

		[Fact]
		public void RequestsAreAnsweredOverMemoryChannel()
		{
			int port = TestSupport.FreePort();
			// The memory channel is addressed like the socket one, by host name and a port number,
			// and both sides are built with the same number.
			RoundTrip(MessagePort.CreateMemoryInstance(port), MessageEndPoint.CreateMemoryInstance("localhost", port));
		}

		[Fact]
		public void FileUploadsAndDownloads()
		{
			var serverDir = TestSupport.NewDirectory("ft-server");
			var clientDir = TestSupport.NewDirectory("ft-client");
			int port = TestSupport.FreePort();
			using (var factory = new FileTransferServerFactory("ft", DefaultListenerFactory.GetInstance(), MessagePort.CreateSocketInstance(port), new FileManager(serverDir), false))
			{
				Assert.NotNull(factory.Server);
				var local = new FileInfo(Path.Combine(clientDir.FullName, "up.txt"));
				File.WriteAllText(local.FullName, "payload to the server");

				var client = FileTransferClient.CreateInstance("socket://127.0.0.1:" + port);
				// The remote path is relative to the server folder, and its forward slash is
				// expected to become the job1 subfolder there.
				Assert.True(client.UploadFile("job1/up.txt", local));
				Assert.Equal("payload to the server", File.ReadAllText(Path.Combine(serverDir.FullName, "job1", "up.txt")));

				var back = new FileInfo(Path.Combine(clientDir.FullName, "down.txt"));
				// The same remote path is downloaded into a different local file, so equal text
				// shows the content made the whole round trip.
				Assert.True(client.DownloadFile("job1/up.txt", back));
				Assert.Equal("payload to the server", File.ReadAllText(back.FullName));
			}
		}

		[Fact]
		public void ZipRoundTripKeepsFilesAndFolders()
		{
			var source = TestSupport.NewDirectory("zip-src");
			Directory.CreateDirectory(Path.Combine(source.FullName, "sub"));
			File.WriteAllText(Path.Combine(source.FullName, "a.txt"), "alpha");
			File.WriteAllText(Path.Combine(source.FullName, "sub", "b.txt"), "beta");
			var zip = new FileInfo(Path.Combine(TestSupport.NewDirectory("zip").FullName, "out.zip"));

			Assert.True(ZipUtilities.Zip(zip, source, false));
			Assert.True(ZipUtilities.IsZipFile(zip));
			var target = TestSupport.NewDirectory("zip-dst");
			// The expected files are a.txt at the top of the target and b.txt in sub, so entries
			// are stored relative to the source folder, without its own name.
			Assert.True(ZipUtilities.Unzip(zip, target));
			Assert.Equal("alpha", File.ReadAllText(Path.Combine(target.FullName, "a.txt")));
			Assert.Equal("beta", File.ReadAllText(Path.Combine(target.FullName, "sub", "b.txt")));
		}
	}
}
