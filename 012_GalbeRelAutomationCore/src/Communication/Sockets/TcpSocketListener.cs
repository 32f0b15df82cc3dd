/*
 * Accepts TCP connections on a listening socket and serves each one on its own background thread.
 * DoListen blocks in Accept and wraps the accepted socket in a SocketChannel. If a channel is
 * created, it starts a SocketListenerWorkerThread, which passes the channel to the reader and
 * disposes it in a finally block. This keeps one slow client from holding up the accept loop.
 */
using System;
using GalbeRel.AutomationCore.Logging;
using System.Net.Sockets;
using GalbeRel.AutomationCore.Threading;

namespace GalbeRel.AutomationCore.Communication.Sockets
{
	public class TcpSocketListener : AbstractSocketListener
	{
		public TcpSocketListener( string name, Socket socket, bool openFirewall )
				: base( name, socket, openFirewall )
		{
			// Puts the socket into the listening state with a backlog of 100 pending connections,
			// so Accept in DoListen needs no further setup.
			socket.Listen( 100 );
		}

		protected override void DoListen( IChannelReader reader )
		{
			Socket acceptedSocket = Socket.Accept();
            SocketChannel channel = 
                SocketChannel.CreateInstance("TCP listener channel", acceptedSocket);
			if( channel != null )
			{
				SocketListenerWorkerThread socketListenerWorkerThread = 
					new SocketListenerWorkerThread(channel, reader);
				socketListenerWorkerThread.Start();
			}
		}
	}

	internal class SocketListenerWorkerThread
	{
		private SocketChannel channel;
		private IChannelReader reader;

		internal SocketListenerWorkerThread( SocketChannel channel, IChannelReader reader )
		{
			this.channel = channel;
			this.reader = reader;
		}

		internal void Run()
		{
			try
			{
				reader.Read( channel );
			}
			catch( SocketException )
			{
				// Errors are logged only while the channel is still open; a channel that is
				// already disposed produces no message.
				if( channel != null && !channel.Disposed )
				{
					Logger.Verbose( "Couldn't connect to " + channel.RemoteEndPointName );
				}
			}
			catch( Exception ex )
			{
				if( channel != null && !channel.Disposed )
				{
					Logger.Error( "Error when reading message from " + channel.RemoteEndPointName + ":\n" + ex.ToString() );
				}
			}
			finally
			{
				if( channel != null )
				{
					channel.Dispose();
				}
	}
		}
		
		/// <summary>
		/// Runs a thread, asynchronously performing communication operations with <see cref="IChannelReader.Read"/>
		/// </summary>
		internal void Start()
		{
			System.Threading.Thread thread = ThreadFactory.GetInstance().CreateSafeThread("TCP Listener Worker Thread", new System.Threading.ThreadStart(Run));
			thread.Start();
		}
	}
}
