using System;

namespace GalbeRel.AutomationCore
{
    /// <summary>
    /// Called when an object has been disposed.
    /// </summary>
    /// <param name="o">The disposed object.</param>
    public delegate void DisposedHandler(object o);

    /// <summary>
    /// Disposable objects that notify listeners when they are disposed.
    /// </summary>
    public interface IDisposable2 : IDisposable
    {
        /// <summary>
        /// Raised when the object is disposed.
        /// </summary>
        event DisposedHandler DisposedEvent;

        /// <summary>
        /// Indicates whether the object is disposed.
        /// </summary>
        bool IsDisposed { get; }
    }
}
