/*
 * Base for listeners built on an existing socket. Listen can open a firewall port for the socket's
 * protocol and port, marks the listener as listening, then calls the subclass's DoListen again and
 * again until the listener is disposed. Socket errors are logged only while the listener is not
 * disposed, and the loop carries on after them; any other exception ends it. DoDispose removes the
 * firewall rule and then closes the socket under a lock on the instance, the same lock SendTo
 * takes, so SendTo returns 0 once the socket is gone. The local endpoint is resolved lazily and
 * cached.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GalbeRel.AutomationCore.Firewall;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Communication.Sockets
{
	public abstract class AbstractSocketListener : AbstractListener
	{			
		// Constructor ////////////////////////////////////////////////////////

		protected AbstractSocketListener(string name, Socket socket, bool openFirewall) : base(name)
		{
			this.socket = socket;
			this.openFirewall = openFirewall;
		}

		// IDisposable ////////////////////////////////////////////////////////

		protected override void DoDispose()
		{
			if (openFirewall)
			{
				// The rule is removed before the socket is closed because EndPoint may still need
				// the socket to find the port if it was never cached.
				Singleton<FirewallManager>.GetInstance().RemoveOpenPort(socket.ProtocolType, EndPoint.Port);
			}

			// This lock is shared with SendTo and EndPoint, so a send never runs against a socket
			// that is being closed.
			lock(this)
			{
				if (socket != null)
				{
					try
					{
						socket.Close();
					}
					finally
					{
						// The finally clears the field even when Close throws, so SendTo then
						// returns 0.
						socket = null;
					}
				}
			}

			base.DoDispose();
		}

		// Properties /////////////////////////////////////////////////////////
		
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
					if (endPoint == null)
					{
						// Once this yields a non-null value, later reads return the cached
						// endpoint without touching the socket.
						endPoint = SocketUtilities.GetLocalEndPoint(socket);
					}
				}

				return endPoint;
			}
		}
		
		// Public interface ///////////////////////////////////////////////////

		public override void Listen(IChannelReader reader)
		{
			if (openFirewall)
			{
				Singleton<FirewallManager>.GetInstance().SafeAddOpenPort(socket.ProtocolType, EndPoint.Port, Name, true, 30, 10);
			}

			Logger.Information("Starting '" + Name + "' listening on " + EndPoint.Uri.ToString());
			
			IsListening = true;
			// Each DoListen call handles one receive. If disposal makes a pending receive throw a
			// SocketException, IsDisposed is already true, so nothing is logged and the loop
			// exits.
			while(!IsDisposed)
			{	
				try
				{								  
					DoListen(reader);
				}
				catch (SocketException socketException)
				{
					if (!IsDisposed)
					{
						Logger.Error(socketException.ToString());
					}
				}
				catch (Exception exception)
				{
					// A thread abort is not logged but still ends the loop through the break
					// below.
					if (!(exception is ThreadAbortException))
					{
						Logger.Error(exception.ToString());
					}
					break;
				}
			}
			// Reset on every way out of the loop, whether disposal or a non-socket exception.
			IsListening = false;
		}

		public override int SendTo(byte[] buffer, int length, IPEndPoint remoteEndPoint)
		{
			lock(this)
			{
				if (socket == null)
				{
					// After disposal, sends report 0 bytes instead of throwing.
					return 0;
				}

				return socket.SendTo(buffer, length, SocketFlags.None, remoteEndPoint);
			}
		}

		// Protected helpers //////////////////////////////////////////////////

		protected abstract void DoListen(IChannelReader reader);

		// Member variables ///////////////////////////////////////////////////

		private Socket socket = null;
		
		private bool openFirewall = false;

		private MessageEndPoint endPoint = null;
	}
}
