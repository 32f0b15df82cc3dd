/*
 * Coordinates exclusive use of a shared directory through a marker file: whoever creates the file
 * with FileMode.CreateNew holds the lock, and IsLocked reports whether the file exists on disk,
 * not what this object did. A watcher on the lock's directory turns creation and deletion of that
 * file into LockAcquired and LockReleased callbacks for listeners, such as FileShareWatcher, which
 * rescans its share when a lock goes away. When a positive force-release age is given, a
 * background loop calls Check to delete a lock file older than that age. The watcher can only be
 * made once the directory exists, so Acquire and Check try again to create it.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Threading;


namespace GalbeRel.AutomationCore.FileShare
{
    /// <summary>
    /// Lock state lives in the file system, so every instance or process pointing at the same file
    /// sees the same lock.
    /// </summary>
    public class FileShareLock : IFileShareLock, IDisposable
    {
        private event FileShareLockListener LockAcquiredEvent;
        private event FileShareLockListener LockReleasedEvent;

        private FileInfo lockFile;
        /// <summary>
        /// Age limit in seconds before Check deletes a lock file; zero or less turns off forced
        /// release and no monitoring loop is started.
        /// </summary>
        private int forceReleaseAfterSeconds;

        private LockMonitoringThread lockMonitoringThread;
        private FileSystemWatcher lockFileWatcher;
        /// <summary>
        /// Set only when this instance created the file in Acquire and cleared by Release; Dispose
        /// uses it, while IsLocked ignores it.
        /// </summary>
        private bool lockHeld;


        private FileShareLock(FileInfo lockFile, int forceReleaseAfterSeconds)
        {
            this.lockFile = lockFile;
            this.forceReleaseAfterSeconds = forceReleaseAfterSeconds;

            // Stays null while the directory does not exist; Acquire and Check create it later.
            this.lockFileWatcher = this.CreateLockFileWatcher();

            if (forceReleaseAfterSeconds > 0)
            {
                this.lockMonitoringThread = new LockMonitoringThread(this);
                this.lockMonitoringThread.Start();
            }
        }


        /// <summary>
        /// Returns null for an empty file name or when FileUtilities.FileInfo yields no file; a
        /// positive forceReleaseAfterSeconds starts the monitoring loop inside the constructor.
        /// </summary>
        public static FileShareLock CreateInstance(DirectoryInfo baseDirectory, string lockFileName, int forceReleaseAfterSeconds)
        {
            FileShareLock fileShareLock = null;
            if (!Strings.IsEmpty(lockFileName))
            {
                FileInfo lockFile = FileUtilities.FileInfo(baseDirectory, lockFileName);
                if (lockFile != null)
                {
                    Logger.Information("Creating new file share lock using file " + lockFile.FullName);
                    fileShareLock = new FileShareLock(lockFile, forceReleaseAfterSeconds);
                }
            }
            return fileShareLock;
        }


        public static FileShareLock CreateInstance(DirectoryInfo baseDirectory, string lockFileName)
        {
            return FileShareLock.CreateInstance(baseDirectory, lockFileName, 0);
        }


        [XmlIgnore]
        public FileInfo LockFile
        {
            get
            {
                return this.lockFile;
            }
        }


        [XmlIgnore]
        public BackgroundLoop MonitoringThread
        {
            get
            {
                return this.lockMonitoringThread;
            }
        }


        /// <summary>
        /// The loop, the watcher and both listener lists are cleared before Release runs, so
        /// deleting a lock still held here triggers no callbacks.
        /// </summary>
        public void Dispose()
        {
            if (this.lockMonitoringThread != null)
            {
                this.lockMonitoringThread.Dispose();
                this.lockMonitoringThread = null;
            }
            if (this.lockFileWatcher != null)
            {
                this.lockFileWatcher.Dispose();
                this.lockFileWatcher = null;
            }
            this.LockAcquiredEvent = null;
            this.LockReleasedEvent = null;
            if (this.lockHeld)
            {
                this.Release();
            }
        }


        public bool Acquire()
        {
            lock (this)
            {
                // An existing lock file counts, whether this or another process created it.
                if (this.IsLocked)
                {
                    return false;
                }

                bool lockAcquired = false;
                try
                {
                    // A missing directory is created first, and because the watcher could not be
                    // made without it, the watcher is created now too.
                    if (!this.lockFile.Directory.Exists)
                    {
                        this.lockFile.Directory.Create();

                        if (this.lockFileWatcher == null)
                        {
                            this.lockFileWatcher = this.CreateLockFileWatcher();
                        }
                    }

                    // CreateNew throws if the file already exists, so only one creator wins even
                    // when another process creates it between the IsLocked check and this call;
                    // the stream closes at once and leaves an empty file as the marker.
                    using (FileStream lockStream = this.lockFile.Open(FileMode.CreateNew))
                    {
                        lockAcquired = true;
                        this.lockHeld = true;
                    }                    
                }
                catch (System.Exception e)
                {
                    // Any failure, including losing that race, is logged and reported as false.
                    Logger.Error(e);
                }
                return lockAcquired;
            }
        }


        public bool Release()
        {
            lock (this)
            {
                // The file is deleted whoever created it; lockHeld is not consulted.
                if (this.IsLocked)
                {
                    try
                    {
                        this.lockFile.Delete();
                        this.lockHeld = false;
                    }
                    catch (System.Exception e)
                    {
                        Logger.Error(e);
                    }
                }
                // True whenever no lock file remains afterwards, including when there was none to
                // begin with.
                return !this.IsLocked;
            }
        }


        public bool IsLocked
        {
            get
            {
                lock (this)
                {
                    // Refresh is needed because FileInfo caches Exists from its first read.
                    this.lockFile.Refresh();
                    return (this.lockFile.Exists);
                }
            }
        }


        public bool Check()
        {
            lock (this)
            {
                // Creates the watcher once the directory has appeared.
                if (this.lockFileWatcher == null && this.lockFile.Directory.Exists)
                {
                    this.lockFileWatcher = this.CreateLockFileWatcher();
                }

                if (this.forceReleaseAfterSeconds <= 0 || !this.IsLocked)
                {
                    return false;
                }

                // Age is measured from the last access time: with a 300 second limit, a file last
                // accessed 400 seconds ago is deleted and one accessed 200 seconds ago is kept.
                DateTime lockFileLastChange = this.lockFile.LastAccessTime;
                TimeSpan lockFileAge = DateTime.Now - lockFileLastChange;
                if (lockFileAge.TotalSeconds < this.forceReleaseAfterSeconds)
                {
                    return (false);
                }

                Logger.Warning("Lock file '" + this.lockFile.FullName + "' exists for more than " + this.forceReleaseAfterSeconds +
                                " seconds - removing");

                // Returns true when the stale file is gone.
                return this.Release();
            }
        }


        public void AddLockAcquiredListener(FileShareLockListener listener)
        {
            this.LockAcquiredEvent += listener;
        }


        public void RemoveLockAcquiredListener(FileShareLockListener listener)
        {
            this.LockAcquiredEvent -= listener;
        }


        public void AddLockReleasedListener(FileShareLockListener listener)
        {
            this.LockReleasedEvent += listener;
        }


        public void RemoveLockReleasedListener(FileShareLockListener listener)
        {
            this.LockReleasedEvent -= listener;
        }


        private FileSystemWatcher CreateLockFileWatcher()
        {
            if (this.lockFile.Directory.Exists)
            {
                try
                {
                    // Watches only entries with the lock file's name in its directory.
                    FileSystemWatcher lockWatcher = FileSystemWatcher.CreateInstance(this.lockFile.Directory, this.lockFile.Name);
                    if (lockWatcher != null)
                    {
                        lockWatcher.AddFileCreatedListener(new FileCreatedListener(this.OnLockFileCreated));
                        lockWatcher.AddDeletedListener(new DeletedListener(this.OnLockFileDeleted));
                    }
                    return lockWatcher;
                }
                catch (System.Exception e)
                {
                    Logger.Error(e);
                }
            }
            else
            {
                Logger.Warning("Directory " + this.lockFile.DirectoryName + " doesn't exist - cannot watch");
            }
            return null;
        }


        /// <summary>
        /// Fires on any creation of the lock file, by this or another process, so listeners also
        /// hear of locks they did not take.
        /// </summary>
        private void OnLockFileCreated(object source, FileInfo lockFile)
        {
            Logger.Information("File share lock file created : " + lockFile.FullName);

            if (this.LockAcquiredEvent != null)
            {
                this.LockAcquiredEvent(LockChangeType.ACQUIRED);
            }
        }


        private void OnLockFileDeleted(object source, string path)
        {
            Logger.Information("File share lock file deleted : " + path);

            if (this.LockReleasedEvent != null)
            {
                this.LockReleasedEvent(LockChangeType.RELEASED);
            }
        }

    }


    /// <summary>
    /// Periodic loop that carries out forced release by calling Check.
    /// </summary>
    internal class LockMonitoringThread : BackgroundLoop
    {

        private FileShareLock fileShareLock;


        internal LockMonitoringThread(FileShareLock fileShareLock)
            : base(60)
        {
            this.fileShareLock = fileShareLock;
        }


        protected override bool Action()
        {
            this.fileShareLock.Check();
            return (true);
        }
    }

}
