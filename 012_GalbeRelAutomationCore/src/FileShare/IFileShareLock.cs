/*
 * Defines a disposable lock contract with acquire, release and check operations, plus separate
 * listener registration for acquisition and release; LockChangeType enumerates those two changes.
 */
using System;

namespace GalbeRel.AutomationCore.FileShare
{
    public enum LockChangeType
    {
        ACQUIRED,
        RELEASED
    }

    public interface IFileShareLock : IDisposable
    {
        bool Acquire();
        bool Release();
        bool IsLocked { get; }
        bool Check();
        void AddLockAcquiredListener(FileShareLockListener listener);
        void RemoveLockAcquiredListener(FileShareLockListener listener);
        void AddLockReleasedListener(FileShareLockListener listener);
        void RemoveLockReleasedListener(FileShareLockListener listener);
    }
}
