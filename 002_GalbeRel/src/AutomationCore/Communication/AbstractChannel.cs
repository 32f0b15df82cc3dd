/*
 * Base for named channels that expose input and output streams, endpoint names and a flush,
 * leaving all of these to subclasses while it keeps a disposed flag. Overrides of Dispose call
 * this base first, as SocketChannel does, so the flag is set before their own cleanup.
 */
using System;
using System.IO;

namespace GalbeRel.AutomationCore.Communication
{
	public abstract class AbstractChannel : IChannel, IDisposable
	{
		// Constructor ////////////////////////////////////////////////////////

		public AbstractChannel(string name)
		{
			this.name     = name;
			this.disposed = false;
		}

		// Properties /////////////////////////////////////////////////////////

		public string Name
		{
			get { return name; }
		}

		public bool Disposed
		{
			get { return disposed; }
		}

		// IChannel ///////////////////////////////////////////////////////////

		public abstract string LocalEndPointName
		{
			get;
		}

		public abstract string RemoteEndPointName
		{
			get;
		}
		
		public abstract Stream InputStream
		{
			get;
		}
		
		public abstract Stream OutputStream
		{
			get;
		}
		
		public abstract void Flush();

		// IDisposable ////////////////////////////////////////////////////////

		public virtual void Dispose()
		{
			// A repeated Dispose only logs a warning here; an override that calls base still runs
			// its own cleanup afterwards, so that cleanup must tolerate running twice.
			if (Disposed)
			{
				Logging.Logger.Warning("Channel '" + Name + "' already disposed.");
				return;
			}

			disposed = true;
		}

		// Member variables ///////////////////////////////////////////////////

		private string name;

		private bool disposed;
	}
}
