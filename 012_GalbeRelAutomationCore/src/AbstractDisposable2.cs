/*
 * Provides a dispose-once base class. Dispose marks the object disposed, runs the subclass's
 * DoDispose, and then notifies DisposedEvent subscribers with the disposed object. Subscriptions
 * are updated without locks. Any exception from cleanup or from a handler is logged and does not
 * reach the caller.
 */
using System;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore
{
    public abstract class AbstractDisposable2 : IDisposable2
    {
        #region Private members

        private bool isDisposed;

        private DisposedHandler disposedHandler;

        #endregion

        #region Public methods

        public event DisposedHandler DisposedEvent
        {
            // Retries with CompareExchange until the combined delegate replaces exactly the one
            // that was read, so concurrent add calls never drop a subscriber.
            add
            {
                DisposedHandler original;
                DisposedHandler changed;
                do
                {
                    original = disposedHandler;
                    changed = original + value;
                }
                while (System.Threading.Interlocked.CompareExchange(ref disposedHandler, changed, original) != original);
            }
            remove
            {
                DisposedHandler original;
                DisposedHandler changed;
                do
                {
                    original = disposedHandler;
                    changed = original - value;
                }
                while (System.Threading.Interlocked.CompareExchange(ref disposedHandler, changed, original) != original);
            }
        }

        public AbstractDisposable2()
        {
            isDisposed = false;
        }

        public bool IsDisposed
        {
            get
            {
                return isDisposed;
            }
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                Logger.Warning(this.GetType().Name + " already disposed");
                return;
            }
            // The flag is set before DoDispose runs, so a second call only logs a warning even
            // when the first cleanup threw.
            isDisposed = true;
            try
            {
                // Handlers run only after DoDispose returns; if it throws, the catch below logs
                // the error and subscribers are not notified.
                DoDispose();
                if (disposedHandler != null)
                {
                    disposedHandler(this);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        protected abstract void DoDispose();

        #endregion
    }
}
