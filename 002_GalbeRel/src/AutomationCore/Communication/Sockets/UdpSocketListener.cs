/*
 * UDP listener that receives one datagram per DoListen call into a fresh buffer owned by a new
 * worker, then starts that worker on its own thread so the listen loop can go straight back to
 * receiving. The worker wraps the buffer in a memory channel and lets the reader process it. If
 * the reader produced output, the worker sends it back to the datagram's sender through the
 * listener's socket. A connection reset during receive is ignored; other socket errors go up to
 * the base loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GalbeRel.AutomationCore.Communication.Memory;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Threading;

namespace GalbeRel.AutomationCore.Communication.Sockets
{
	public class UdpSocketListener : AbstractSocketListener
	{
		// Constructor ////////////////////////////////////////////////////////

		public UdpSocketListener(string name, Socket socket, bool openFirewall) : 
			base(name, socket, openFirewall)
		{
			// Allows replies sent through SendTo to go to broadcast addresses.
			socket.EnableBroadcast = true;
		}
		
		// Protected helpers //////////////////////////////////////////////////

		protected override void DoListen(IChannelReader reader)
		{
			// A new worker, and so a new buffer, for each datagram, which keeps concurrent workers
			// from sharing data.
			UdpWorkerThread workerThread = new UdpWorkerThread(this, reader);
			
			// Placeholder that ReceiveFrom overwrites with the sender's address and port.
			IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
			EndPoint endPoint = remoteEndPoint;
			try
			{
				// The byte count is discarded, so the channel gets the whole 65536-byte buffer,
				// with the bytes past the datagram left at zero.
				Socket.ReceiveFrom(workerThread.Buffer, ref endPoint);
			}
			catch (SocketException socketException)
			{
				// On Windows a UDP receive can report ConnectionReset after an earlier send hit an
				// unreachable port; that case is treated as no datagram, and the base loop calls
				// DoListen again.
				if (socketException.SocketErrorCode == SocketError.ConnectionReset)
				{
					return;
				}

				throw socketException;
			}

			IPEndPoint actualRemoteEndPoint = (IPEndPoint) endPoint;
			Logger.Verbose("Received UDP request from " + NetUtilities.GetHostName(actualRemoteEndPoint.Address));
			// Start records the sender before the thread runs, so the reply goes back to it.
			workerThread.Start(actualRemoteEndPoint);
		}		
	}

   	/// <summary>
	/// This worker class creates channel objects based on the data stream
	/// that was received on the socket listener.
	/// </summary>
	internal class UdpWorkerThread
	{
		// Static members /////////////////////////////////////////////////////		
		
		private static readonly int BUFFER_SIZE = 65536;
		
		// Constructor ////////////////////////////////////////////////////////
		
		internal UdpWorkerThread(UdpSocketListener listener, IChannelReader reader)
		{
			this.listener = listener;
			this.reader = reader;

			// 65536 bytes is enough for the largest possible UDP payload, so a datagram is never
			// cut short.
			incoming = new byte[BUFFER_SIZE];
		}	
    
		// Internal helpers ///////////////////////////////////////////////////

		internal byte[] Buffer
		{
			get { return incoming; }
		}	
		
		private void Run()
		{
			try
			{
				using (MemoryChannel channel = new MemoryChannel("UDP memory channel", incoming))
				{
					reader.Read(channel);
					// A reply is sent only when the reader wrote something; zero output means no
					// datagram back.
					long outputLength = channel.OutputStream.Length;
					if (outputLength > 0)
					{
						// Sent to the sender captured by Start, through the listener's locked
						// SendTo, which returns 0 if the listener has since been disposed.
						listener.SendTo(channel.OutputBuffer, (int) outputLength, remoteEndPoint);
					}
				}
			}
			catch (Exception exception)
			{
				// A failure here ends only this worker's thread; the listen loop is not affected.
				Logger.Error(exception.ToString());
			}
		}

		internal void Start(IPEndPoint remoteEndPoint)
		{
			// Must be set before the thread starts, because Run reads it.
			this.remoteEndPoint = remoteEndPoint;	
			Thread thread = Singleton<ThreadFactory>.GetInstance().CreateSafeThread("UDP Listener Worker Thread", new ThreadStart(Run));
			thread.Start();
		}

		// Member variables ///////////////////////////////////////////////////

		private UdpSocketListener listener;
		
		private IChannelReader reader;

		private byte[] incoming;
		
		private IPEndPoint remoteEndPoint;
	}
}
