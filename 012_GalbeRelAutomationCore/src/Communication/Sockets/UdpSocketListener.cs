/*
 * Serves UDP requests one datagram at a time, handling each on its own background thread. DoListen
 * creates a fresh UdpWorkerThread for every datagram and receives directly into that worker's 64
 * KiB buffer, so no two datagrams share a buffer. The worker gives the buffer to the reader
 * through a MemoryChannel. It then sends whatever the reader wrote back to the sender's address
 * through the listener's SendTo.
 */
using System.Net;
using System.Net.Sockets;
using GalbeRel.AutomationCore.Communication.Memory;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;

namespace GalbeRel.AutomationCore.Communication.Sockets
{
	public class UdpSocketListener : AbstractSocketListener
	{
		public UdpSocketListener( string name, Socket socket, bool openFirewall )
				: base( name, socket, openFirewall )
		{
			socket.EnableBroadcast = true;
		}

		protected override void DoListen( IChannelReader reader )
		{
			UdpWorkerThread udpWorkerThread = new UdpWorkerThread( this, reader );

			// ReceiveFrom needs an endpoint variable to start with and overwrites it with the
			// sender's address.
			IPEndPoint ipEndPoint = new IPEndPoint( IPAddress.Any, 0 );
			EndPoint endPoint = ipEndPoint;
			try
			{
				Socket.ReceiveFrom( udpWorkerThread.Buffer, ref endPoint );
			}
			catch( SocketException ex )
			{
				// A connection reset makes this pass return without starting a worker, and Listen
				// loops to receive again while not disposed.
				if (ex.SocketErrorCode == SocketError.ConnectionReset)
				{
					// Eventually on server shutdown
					return;
				}
				throw ex;
			}
			IPEndPoint remoteEndPoint = (IPEndPoint)endPoint;

			Logger.Verbose( "Received UDP request from " + NetUtilities.GetHostName( remoteEndPoint.Address ) );

			udpWorkerThread.Start( remoteEndPoint );
		}
	}

	internal class UdpWorkerThread
	{
		private UdpSocketListener listener;
		private IChannelReader reader;
		private byte[] incoming;
		private IPEndPoint remoteEndPoint;
		private static readonly int BUFFER_SIZE = 65536;

		internal UdpWorkerThread( UdpSocketListener listener, IChannelReader reader )
		{
			this.listener = listener;
			this.reader = reader;
			this.incoming = new byte[BUFFER_SIZE];
		}

		internal byte[] Buffer
		{
			get { return incoming; }
		}

		private void Run()
		{
			try
			{
				using( MemoryChannel channel = new MemoryChannel( "UDP memory channel", incoming ) )
				{
					reader.Read( channel );

					// A zero-length output stream means the reader produced no reply, so nothing
					// is sent back.
					long length = channel.OutputStream.Length;
					if( length > 0 )
					{
						listener.SendTo( channel.OutputBuffer, (int)length, remoteEndPoint );
					}
				}
			}
			catch( System.Exception ex )
			{
				Logger.Error( ex.ToString() );
			}
		}
		
		internal void Start( IPEndPoint remoteEndPoint )
		{
			this.remoteEndPoint = remoteEndPoint;
			System.Threading.Thread thread = ThreadFactory.GetInstance().CreateSafeThread("UDP Listener Worker Thread", new System.Threading.ThreadStart(Run));
			thread.Start();
		}
	}
}
