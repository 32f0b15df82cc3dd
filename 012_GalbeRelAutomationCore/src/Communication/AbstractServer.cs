/*
 * Wraps an IListener so that a named server can run on its own background thread and be shut down
 * once. Start passes the reader to a thread made by ThreadFactory. That thread's body, Run, blocks
 * inside listener.Listen until the listener stops. SendTo and EndPoint forward to the same
 * listener. Dispose releases the listener and clears it, after which EndPoint returns null and
 * IsListening is false.
 */
using System;
using System.Net;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Threading;

namespace GalbeRel.AutomationCore.Communication
{
	public class AbstractServer : IDisposable
	{
		private string name;
		private IListener listener;
		
		public AbstractServer( string name, IListener listener )
		{
			this.name = name;
			this.listener = listener;
		}

		public void Dispose()
		{
			try
			{
				if( listener != null )
				{
					listener.Dispose();
					listener = null;
				}
			}
			catch( Exception ex )
			{
				Logger.Error( "Error when shutting down " + name + " : " + ex.ToString() );
			}
		}

		public IListener Listener
		{
			get { return listener; }
		}

		public MessageEndPoint EndPoint
		{
			get
			{
				if( listener == null )
				{
					return null;
				}
				return listener.EndPoint;
			}
		}

		public bool IsListening
		{
			get { return listener != null && listener.IsListening; }
		}

		public bool Start( IChannelReader reader )
		{
			// Returns true as soon as the thread is launched, without waiting for Listen to begin.
			System.Threading.Thread thread = ThreadFactory.GetInstance().CreateSafeThread(name, new System.Threading.ParameterizedThreadStart(Run));
			thread.Start( reader );
			return true;
		}

		public void Run( object reader )
		{
			listener.Listen( (IChannelReader)reader );
		}

		public int SendTo( byte[] message, int length, IPEndPoint remoteEndPoint )
		{
			return listener.SendTo( message, length, remoteEndPoint );
		}
	}
}
