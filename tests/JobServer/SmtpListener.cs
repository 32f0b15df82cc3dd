/*
 * Binds to a free loopback port, then takes one SMTP connection on a background task, replies to
 * each command line, and collects every line the client sent, each followed by CRLF, as the
 * Conversation result.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GalbeRel.Tests.JobServer
{
	/// <summary>
	/// A one-mail SMTP server on loopback: it accepts one connection, answers every command, and
	/// hands back the whole conversation the client wrote.
	/// </summary>
	public sealed class SmtpListener
	{
		/// <summary>
		/// Port 0 lets the system choose a free port, which Port reads back after Start.
		/// </summary>
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		public readonly Task<string> Conversation;

		public SmtpListener()
		{
			listener.Start();
			Conversation = Task.Run(() => Receive());
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		private string Receive()
		{
			var text = new StringBuilder();
			using (var client = listener.AcceptTcpClient())
			{
				var stream = client.GetStream();
				var reader = new StreamReader(stream, Encoding.ASCII);
				var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
				writer.WriteLine("220 localhost");
				bool inData = false;
				string line;
				// The loop ends on QUIT or when the client closes the connection.
				while ((line = reader.ReadLine()) != null)
				{
					text.Append(line).Append("\r\n");
					if (inData)
					{
						// Only a line holding a single dot ends the mail text; the other lines
						// inside it get no reply.
						if (line == ".")
						{
							inData = false;
							writer.WriteLine("250 queued");
						}
					}
					else if (line.StartsWith("DATA", StringComparison.OrdinalIgnoreCase))
					{
						inData = true;
						writer.WriteLine("354 go ahead");
					}
					else if (line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase))
					{
						writer.WriteLine("221 bye");
						break;
					}
					else
					{
						writer.WriteLine("250 OK");
					}
				}
			}
			// The listener stops after one conversation, so it serves a single mail.
			listener.Stop();
			return text.ToString();
		}
	}
}
