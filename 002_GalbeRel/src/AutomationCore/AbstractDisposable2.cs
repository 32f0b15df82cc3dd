/*
 * Implements Dispose as a one-shot operation. The object is marked disposed before DoDispose runs,
 * so a second call only logs a warning. Exceptions from DoDispose or from DisposedEvent handlers
 * are logged and not rethrown.
 */
using System;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore
{
	public abstract class AbstractDisposable2 : IDisposable2
	{
		private bool isDisposed;
		
		public event DisposedHandler DisposedEvent;

		public AbstractDisposable2()
		{
			this.isDisposed = false;
		}

		public bool IsDisposed
		{
			get { return isDisposed; }
		}

		public void Dispose()
		{
			if ( isDisposed )
			{
				Logger.Warning( this.GetType().Name + " already disposed" );
				return;
			}
			this.isDisposed = true;
			try
			{
				DoDispose();
				if ( DisposedEvent != null ) 
				{
					// Handlers run only if DoDispose returned normally.
					DisposedEvent( this );
				}
			}
			catch ( Exception e )
			{
				Logger.Error( e );
			}
		}

		protected abstract void DoDispose();
	}
}
