/*
 * Implements a cross-process lock whose state is simply whether a lock file exists in a directory.
 * Acquire creates the file with FileMode.CreateNew, so if the file already exists the creation
 * fails. Release deletes the file, and IsLocked re-reads its existence from disk. A project
 * FileSystemWatcher on the lock file's directory turns create and delete callbacks into acquired
 * and released notifications for the registered listeners. With a positive force-release timeout,
 * a LockMonitoringThread calls Check periodically; Check deletes a lock file whose last access
 * time is older than the timeout. Acquire, Release, IsLocked and Check all synchronize on the
 * instance.
 */
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Utilities;
using System;
using System.IO;
using System.Xml.Serialization;

namespace GalbeRel.AutomationCore.FileShare
{
    public class FileShareLock : IFileShareLock, IDisposable
    {
        /// <summary>
        /// Backing delegate for LockAcquiredEvent; invoked from OnLockFileCreated.
        /// </summary>
        private FileShareLockListener lockAcquiredListener;
        private FileShareLockListener lockReleasedListener;
        private FileInfo lockFile;
        /// <summary>
        /// Zero or less disables both the monitoring thread and Check's stale-lock removal.
        /// </summary>
        private int forceReleaseAfterSeconds;
        private LockMonitoringThread lockMonitoringThread;
        private FileSystemWatcher lockFileWatcher;
        /// <summary>
        /// Set only when this instance created the lock file; Dispose uses it to decide whether to
        /// delete the file.
        /// </summary>
        private bool lockHeld;

        /// <summary>
        /// Lock-free add/remove: read the current delegate, build the new one, and swap it in with
        /// CompareExchange, retrying if another thread changed the field in between.
        /// </summary>
        private event FileShareLockListener LockAcquiredEvent
        {
            add
            {
                FileShareLockListener originalValue;
                FileShareLockListener otherLocationValue = lockAcquiredListener;
                do
                {
                    originalValue = otherLocationValue;
                    FileShareLockListener combinedValue = (FileShareLockListener)Delegate.Combine(originalValue, value);
                    // CompareExchange returns the field's previous value; if that differs from
                    // originalValue, nothing was written and the loop retries with the newer
                    // value.
                    otherLocationValue = System.Threading.Interlocked.CompareExchange(ref lockAcquiredListener, combinedValue, originalValue);
                }
                while (otherLocationValue != originalValue);
            }

            remove
            {
                FileShareLockListener originalValue;
                FileShareLockListener otherLocationValue = lockAcquiredListener;
                do
                {
                    originalValue = otherLocationValue;
                    FileShareLockListener combinedValue = (FileShareLockListener) Delegate.Remove(originalValue, value);
                    otherLocationValue = System.Threading.Interlocked.CompareExchange(ref lockAcquiredListener, combinedValue, originalValue);
                }
                while (otherLocationValue != originalValue);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern as LockAcquiredEvent, applied to lockReleasedListener.
        /// </summary>
        private event FileShareLockListener LockReleasedEvent
        {
            add
            {
                FileShareLockListener originalValue;
                FileShareLockListener otherLocationValue = lockReleasedListener;
                do
                {
                    originalValue = otherLocationValue;
                    FileShareLockListener combinedValue = (FileShareLockListener)Delegate.Combine(originalValue, value);
                    otherLocationValue = System.Threading.Interlocked.CompareExchange(ref lockReleasedListener, combinedValue, originalValue);
                }
                while (otherLocationValue != originalValue);
            }

            remove
            {
                FileShareLockListener originalValue;
                FileShareLockListener otherLocationValue = lockReleasedListener;
                do
                {
                    originalValue = otherLocationValue;
                    FileShareLockListener combinedValue = (FileShareLockListener)Delegate.Remove(originalValue, value);
                    otherLocationValue = System.Threading.Interlocked.CompareExchange(ref lockReleasedListener, combinedValue, originalValue);
                }
                while (otherLocationValue != originalValue);
            }
        }

        private FileShareLock(FileInfo lockFile, int forceReleaseAfterSeconds)
        {
            this.lockFile = lockFile;
            this.forceReleaseAfterSeconds = forceReleaseAfterSeconds;
            // May be null if the directory does not exist yet; Acquire and Check create the
            // watcher later once the directory is there.
            this.lockFileWatcher = CreateLockFileWatcher();
            if (forceReleaseAfterSeconds > 0)
            {
                // Started only for a positive timeout; the loop calls Check every 60 seconds.
                this.lockMonitoringThread = new LockMonitoringThread(this);
                this.lockMonitoringThread.Start();
            }
        }

        /// <summary>
        /// Returns null for an empty lock file name or when FileUtilities.FileInfo yields null.
        /// </summary>
        public static FileShareLock CreateInstance(DirectoryInfo baseDirectory, string lockFileName, int forceReleaseAfterSeconds)
        {
            FileShareLock instance = null;
            if (!Strings.IsEmpty(lockFileName))
            {
                FileInfo file = FileUtilities.FileInfo(baseDirectory, lockFileName);
                if (file != null)
                {
                    Logger.Information("Creating new file share lock using file " + file.FullName);
                    instance = new FileShareLock(file, forceReleaseAfterSeconds);
                }
            }
            return instance;
        }

        public static FileShareLock CreateInstance(DirectoryInfo baseDirectory, string lockFileName)
        {
            // A timeout of 0 means no monitoring thread and no forced release.
            return CreateInstance(baseDirectory, lockFileName, 0);
        }

        [XmlIgnore]
        public FileInfo LockFile
        {
            get { return this.lockFile; }
        }

        [XmlIgnore]
        public BackgroundLoop MonitoringThread
        {
            get { return this.lockMonitoringThread; }
        }

        /// <summary>
        /// The monitor and watcher are shut down before the listeners are cleared, so no further
        /// notifications are raised; the file is then deleted only if this instance created it.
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
            this.lockAcquiredListener = null;
            this.lockReleasedListener = null;

            if (this.lockHeld)
            {
                Release();
            }
        }

        public bool Acquire()
        {
            lock (this)
            {

                // IsLocked checks the file on disk, so a lock held by any process, including this
                // one, makes Acquire return false without trying.
                if (IsLocked)
                {
                    return false;
                }
                bool acquired = false;
                try
                {
                    if (!lockFile.Directory.Exists)
                    {
                        lockFile.Directory.Create();
                        // No watcher could exist while the directory was missing, so one is
                        // created right after the directory is.
                        if (this.lockFileWatcher == null)
                        {
                            this.lockFileWatcher = CreateLockFileWatcher();
                        }
                    }
                    // CreateNew throws if the file already exists, for example if it was created
                    // after the IsLocked check; the exception is logged and false is returned. The
                    // stream is closed at once because only the file's existence matters.
                    using (FileStream fileStream = lockFile.Open(FileMode.CreateNew))
                    {
                        acquired = true;
                        this.lockHeld = true;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }

                return acquired;
            }
        }

        public bool Release()
        {
            lock (this)
            {
                // Deletes the file whenever it exists, regardless of lockHeld. Returns true when
                // the file is gone afterwards, including when it never existed.
                if (IsLocked)
                {
                    try
                    {
                        lockFile.Delete();
                        this.lockHeld = false;
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                    }
                }
                return !IsLocked;
            }
        }

        public bool IsLocked
        {
            get
            {
                lock (this)
                {
                    // FileInfo caches file state, so Refresh is needed to see creations or
                    // deletions made by others.
                    this.lockFile.Refresh();
                    return this.lockFile.Exists;
                }
            }
        }

        public bool Check()
        {
            lock(this)
            {

                // Runs on every call, before the timeout checks, so a watcher appears once the
                // directory exists.
                if (this.lockFileWatcher == null && this.lockFile.Directory.Exists)
                {
                    this.lockFileWatcher = CreateLockFileWatcher();
                }
                if (forceReleaseAfterSeconds <= 0)
                {
                    return false;
                }

                if (!IsLocked)
                {
                    return false;
                }

                // Local last-access time is compared with DateTime.Now. Example: with a timeout of
                // 300 and last access at 10:00:00, a check at 10:04:59 gives 299 s and keeps the
                // file, while a check at 10:05:00 removes it. With 60-second polling, removal can
                // lag the timeout by up to a minute.
                DateTime lastAccessTime = this.lockFile.LastAccessTime;
                TimeSpan span = DateTime.Now - lastAccessTime;
                if (span.TotalSeconds < forceReleaseAfterSeconds)
                {
                    return false;
                }

                Logger.Warning("Lock file '" + this.lockFile.FullName + "' exists for more than " + forceReleaseAfterSeconds + " seconds - removing");
                return Release();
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

        /// <summary>
        /// Returns null if the directory is missing or if watcher creation throws.
        /// </summary>
        private FileSystemWatcher CreateLockFileWatcher()
        {
            if (this.lockFile.Directory.Exists)
            {
                try
                {
                    FileSystemWatcher fileSystemWatcher = FileSystemWatcher.CreateInstance(lockFile.Directory, this.lockFile.Name);
                    if (fileSystemWatcher != null)
                    {
                        fileSystemWatcher.AddFileCreatedListener(new FileCreatedListener(OnLockFileCreated));
                        fileSystemWatcher.AddDeletedListener(new DeletedListener(OnLockFileDeleted));
                    }

                    return fileSystemWatcher;
                }
                catch (Exception e)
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
        /// Raised by the watcher's creation callback, so a lock file created by any process
        /// notifies the acquired listeners.
        /// </summary>
        private void OnLockFileCreated(object source, FileInfo lockFile)
        {
            Logger.Information("File share lock file created : " + lockFile.FullName);
            if (this.lockAcquiredListener != null)
            {
                this.lockAcquiredListener(LockChangeType.ACQUIRED);
            }
        }

        /// <summary>
        /// Raised by the watcher's deletion callback, including deletions by Check or by other
        /// processes.
        /// </summary>
        private void OnLockFileDeleted(object source, string path)
        {
            Logger.Information("File share lock file deleted : " + path);
            if (this.lockReleasedListener != null)
            {
                this.lockReleasedListener(LockChangeType.RELEASED);
            }
        }
    }
}
