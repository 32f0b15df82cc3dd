using System.IO;
using System.Threading;

namespace GalbeRel.AutomationCore.FileShare
{
    /** Event delegates */
    public delegate void FileCreatedListener(object source, FileInfo file);
    public delegate void DirectoryCreatedListener(object source, DirectoryInfo directory);
    public delegate void DeletedListener(object source, string path);
    /// <summary>
    /// LockChangeType and IFileShareLock are defined elsewhere in this namespace.
    /// </summary>
    public delegate void FileShareLockListener(LockChangeType changeType);

    /// <summary>
    /// Implemented by objects representing a shared directory structure on the
    /// file system.
    /// </summary>
    public interface IFileShare : IFileSystemWatcher, IDisposable2
    {
        /// <summary>
        /// Members have no contract documented here; the CanBeLocked and IsLocked semantics belong
        /// to implementers.
        /// </summary>
        string Name {get;}
        DirectoryInfo Directory {get;}
        IFileShareLock Lock {get;}
    
        bool CanBeLocked {get;}
        bool IsLocked {get;}
    }
}
