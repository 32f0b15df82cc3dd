/*
 * Runs a receive loop over a socket supplied by the caller and leaves the per-connection or
 * per-datagram work to subclasses through DoListen. Listen can open a firewall port for the
 * socket's local port, marks the listener as listening, and calls DoListen repeatedly until the
 * listener is disposed. DoDispose removes that port again and closes the socket under the same
 * lock that SendTo and EndPoint take, so a send never uses a socket that is being closed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using GalbeRel.AutomationCore.Firewall;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Communication.Sockets
{
	public abstract class AbstractSocketListener : AbstractListener
	{
		private Socket socket;
		private bool openFirewall;

		private MessageEndPoint endPoint;

		protected abstract void DoListen( IChannelReader reader );

		protected AbstractSocketListener( string name, Socket socket, bool openFirewall ) : base( name )
		{
			this.socket = socket;
			this.openFirewall = openFirewall;
		}

		protected override void DoDispose()
		{
			if( openFirewall )
			{
				// Runs before the socket is closed below, so EndPoint can still resolve the port
				// if it was never cached.
				FirewallManager.GetInstance().RemoveOpenPort( socket.ProtocolType, EndPoint.Port );
			}
			lock( this )
			{
				if( socket != null )
				{
					try
					{
						socket.Close();
					}
					finally
					{
						socket = null;
					}
				}
			}
			base.DoDispose();
		}

		protected Socket Socket
		{
			get { return socket; }
		}

		public override MessageEndPoint EndPoint
		{
			get
			{
				lock(this)
				{
					if( endPoint == null )
					{
						// Cached on first access, so later reads return this endpoint even after
						// the socket is closed.
						endPoint = SocketUtilities.GetLocalEndPoint( socket );
					}
				}
				return endPoint;
			}
		}

		public override void Listen( IChannelReader reader )
		{
			if( openFirewall )
			{
				FirewallManager.GetInstance().SafeAddOpenPort( socket.ProtocolType, EndPoint.Port, Name, true, 30, 10 );
			}

			Logger.Information( "Starting '" + Name + "' listening on " + EndPoint.Uri.ToString() );
			IsListening = true;
			while( !IsDisposed )
			{
				try
				{
					DoListen( reader );
				}
				catch( SocketException ex )
				{
					// A SocketException keeps the loop going; once the listener is disposed, the
					// exception is not logged and the loop condition ends it.
					if( !IsDisposed )
					{
						Logger.Error( ex.ToString() );
					}
				}
				catch( Exception ex )
				{
					// Any other exception ends the loop, and thread aborts are the only ones not
					// logged.
					if( !(ex is System.Threading.ThreadAbortException) )
					{
						Logger.Error( ex.ToString() );
					}
					break;
				}
			}
			IsListening = false;
		}

		#region IListener Members

		public override int SendTo( byte[] buffer, int length, IPEndPoint remoteEndPoint )
		{
			lock(this)
			{
				if( socket == null )
				{
					return 0;
				}
				return socket.SendTo( buffer, length, SocketFlags.None, remoteEndPoint );
			}
		}

		#endregion
	}
}
