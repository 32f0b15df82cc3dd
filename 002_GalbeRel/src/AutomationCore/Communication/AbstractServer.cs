/*
 * Runs an IListener's blocking Listen loop on its own thread, created through the ThreadFactory
 * singleton, with the channel reader passed as the thread argument. Dispose releases the listener
 * and then clears it, after which EndPoint returns null, IsListening returns false and Listener
 * returns null. SendTo passes outgoing datagrams straight to the listener.
 */
using System;
using System.Net;
using System.Threading;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Communication
{
	public class AbstractServer : IDisposable
	{
		// Constructor ////////////////////////////////////////////////////////

		public AbstractServer(string name, IListener listener)
		{
			this.name = name;
			this.listener = listener;
		}

		// IDisposable ////////////////////////////////////////////////////////

		public void Dispose()
		{
			// Errors from the listener's Dispose are logged, not thrown; the field is only cleared
			// when Dispose returns normally, so after a failure the listener stays referenced.
			try
			{
				if (listener != null)
				{
					listener.Dispose();
					listener = null;
				}
			}
			catch (Exception exception)
			{
				Logger.Error("Error when shutting down " + name + " : " + exception.ToString());
			}
		}

		// Properties /////////////////////////////////////////////////////////

		public IListener Listener
		{
			get { return listener; }
		}

		public MessageEndPoint EndPoint
		{
			get
			{
				if (listener == null)
				{
					return null;
				}
				return listener.EndPoint;
			}
		}

		public bool IsListening
		{
			get
			{
				return (listener != null && listener.IsListening);
			}
		}

		// Public interface ///////////////////////////////////////////////////

		public bool Start(IChannelReader reader)
		{
			// Returns true once the thread has started, without waiting for the listener, so
			// IsListening can still be false right after Start.
			Thread thread = Singleton<ThreadFactory>.GetInstance().CreateSafeThread(name, new ParameterizedThreadStart(Run));
			thread.Start(reader);
			return true;
		}

		// Internal helpers ///////////////////////////////////////////////////

		public void Run(object reader)
		{
			// Thread entry point: the object argument is the reader given to thread.Start, so the
			// cast holds for threads started by Start.
			listener.Listen((IChannelReader) reader);
		}

		public int SendTo(byte[] message, int length, IPEndPoint remoteEndPoint)
		{
			return listener.SendTo(message, length, remoteEndPoint);
		}

		// Member variables ///////////////////////////////////////////////////

		private string name;

		private IListener listener;		
	}
}
