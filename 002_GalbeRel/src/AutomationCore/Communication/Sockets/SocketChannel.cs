/*
 * Channel over a connected TCP socket, built only through CreateInstance. It either wraps an
 * existing socket (a null socket gives null) or connects a new IPv4 stream socket to a remote
 * endpoint; any connection failure is logged as information and returns null. Input and output
 * share one NetworkStream, created on first access. Flush half-closes the sending side, so the
 * peer sees end of data while reads can go on. Dispose first runs the base bookkeeping, then
 * closes the stream, then shuts down and closes the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Communication.Sockets
{
	public class SocketChannel : AbstractChannel
	{
		// Constructor ////////////////////////////////////////////////////////
		
		protected SocketChannel(string name, Socket socket) : base(name)
		{
			this.socket = socket;
		}

		// Public methods /////////////////////////////////////////////////////

		internal static SocketChannel CreateInstance(string name, Socket socket)
		{
			if (socket == null)
			{
				return null;
			}
			return new SocketChannel(name, socket);
		}

		internal static SocketChannel CreateInstance(string name, MessageEndPoint remoteEndPoint)
		{		
			Socket socket = null;

			try
			{
				// The address family is InterNetwork, so the endpoint's IPAddress must be IPv4 for
				// Connect to succeed.
				socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

				IPEndPoint endPoint = new IPEndPoint(remoteEndPoint.IPAddress, remoteEndPoint.Port);
				socket.Connect(endPoint);
			}
			catch (Exception exception)
			{
				Logger.Information("Couldn't connect to " + remoteEndPoint.Uri.ToString() +
								   " - Reason : " + exception.Message);
				return null;
			}

			return CreateInstance(name, socket);
		}

		// IDisposable ////////////////////////////////////////////////////////

		public override void Dispose()
		{
			// On a repeated Dispose the base only warns; the null checks below then make the rest
			// do nothing.
			base.Dispose();

			if (stream != null)
			{
				stream.Close();
				stream = null;
			}

			if (socket != null)
			{
				try
				{
					// Shutdown throws a SocketException when the socket is not connected or the
					// peer has already gone; that is ignored so Close in the finally still runs.
					socket.Shutdown(SocketShutdown.Both);
				}
				catch (SocketException)
				{
				}
				finally
				{
					socket.Close();
					socket = null;
				}
			}
		}

		// IChannel ///////////////////////////////////////////////////////////

		private System.IO.Stream GetStream()
		{
			if (stream == null && socket != null)
			{
				// A NetworkStream built from a bare socket does not own it, so closing the stream
				// in Dispose leaves the socket to be closed explicitly.
				stream = new NetworkStream(socket);
			}

			// Returns null after Dispose, when the stream and the socket are both cleared.
			return stream;
		}
		
		private static string GetEndPointName(MessageEndPoint endPoint)
		{
			if (endPoint == null)
			{
				return null;
			}
			return endPoint.ToString();
		}

		public override string LocalEndPointName
		{
			get
			{
				// Worked out again on each read, unlike the listener's cached endpoint.
				return GetEndPointName(SocketUtilities.GetLocalEndPoint(socket));
			}
		}

		public override string RemoteEndPointName
		{
			get
			{
				return GetEndPointName(SocketUtilities.GetRemoteEndPoint(socket));
			}
		}
		public override System.IO.Stream InputStream
		{
			get
			{
				// Both properties return this same stream instance.
				return GetStream();
			}
		}
		
		public override System.IO.Stream OutputStream
		{
			get
			{
				return GetStream();
			}
		}

		public override void Flush()
		{
			if (socket != null)
			{
				// After this, writes to OutputStream fail, while InputStream keeps reading until
				// the peer closes.
				socket.Shutdown(SocketShutdown.Send);
			}
		}

		// Member variables ///////////////////////////////////////////////////

		private Socket socket;
		
		private NetworkStream stream;
	}
}
