/*
 * Extends IDisposable with an IsDisposed flag and a DisposedEvent taking an object.
 */
using System;
namespace GalbeRel.AutomationCore
{
    public interface IDisposable2 : IDisposable
    {
        bool IsDisposed { get; }
        event DisposedHandler DisposedEvent;
    }

    public delegate void DisposedHandler(object o);
}
