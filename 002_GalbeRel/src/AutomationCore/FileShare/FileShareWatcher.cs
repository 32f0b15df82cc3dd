/*
 * Scans a shared directory and hands each readable file and each non-empty subdirectory to a
 * consumer whenever the share is not locked. A scan runs on every tick of the background loop and
 * also at once when the share reports a new file or directory or when its lock is released, so
 * entries placed while locked are picked up as soon as the lock goes. Scans are serialized by
 * locking on the watcher, and Start registers the event handlers before the loop begins.
 */
using System;
using System.IO;
using System.Threading;

using GalbeRel.AutomationCore.Logging;


namespace GalbeRel.AutomationCore.FileShare
{
    public class FileShareWatcher : GalbeRel.AutomationCore.Threading.BackgroundLoop
    {
        private IFileShare fileShare;
        private IFileShareConsumer consumer;

        protected FileShareWatcher(IFileShare fileShare, IFileShareConsumer consumer, int pollingIntervalInSeconds)
            : base(pollingIntervalInSeconds)
        {
            this.fileShare = fileShare;
            this.consumer = consumer;
        }

        public IFileShare FileShare
        {
            get
            {
                return this.fileShare;
            }
        }


        public override void Start()
        {
            lock (this)
            {
                IFileShareLock fileShareLock = this.fileShare.Lock;
                if (fileShareLock != null)
                {
                    // Only shares with a lock get the release trigger; without one, polling and
                    // creation events drive the scans.
                    fileShareLock.AddLockReleasedListener(new FileShareLockListener(this.LockReleasedHandler));
                }
                this.fileShare.AddFileCreatedListener(new FileCreatedListener(this.FileCreatedHandler));
                this.fileShare.AddDirectoryCreatedListener(new DirectoryCreatedListener(this.DirectoryCreatedHandler));
            }

            base.Start();
        }


        public override void Dispose()
        {
            if (this.fileShare != null)
            {
                IFileShareLock fileShareLock = this.fileShare.Lock;
                if (fileShareLock != null)
                {
                    fileShareLock.RemoveLockReleasedListener(new FileShareLockListener(this.LockReleasedHandler));
                }

                this.fileShare.RemoveFileCreatedListener(new FileCreatedListener(this.FileCreatedHandler));
                this.fileShare.RemoveDirectoryCreatedListener(new DirectoryCreatedListener(this.DirectoryCreatedHandler));
            }

            this.fileShare = null;
            this.consumer = null;

            base.Dispose();
        }


        /// <summary>
        /// Returns null if the share or the consumer is null.
        /// </summary>
        public static FileShareWatcher CreateInstance(IFileShare fileShare, IFileShareConsumer consumer, int pollingIntervalInSeconds)
        {
            FileShareWatcher watcher = null;
            if (fileShare != null && consumer != null)
            {
                Logger.Information("Creating watcher for file share '" + fileShare.Name + "'");

                watcher = new FileShareWatcher(fileShare, consumer, pollingIntervalInSeconds);
            }
            return watcher;
        }


        private void FileCreatedHandler(object source, FileInfo file)
        {
            this.ProcessFileShare();
        }


        private void DirectoryCreatedHandler(object source, DirectoryInfo directory)
        {
            this.ProcessFileShare();
        }


        private void LockReleasedHandler(LockChangeType changeType)
        {
            this.ProcessFileShare();
        }


        private void ProcessFileShare()
        {
            lock (this)
            {
                try
                {
                    // A locked share is skipped entirely; the next tick or the lock-release event
                    // tries again.
                    if (this.fileShare == null || this.fileShare.IsLocked)
                    {
                        return;
                    }

                    if (this.fileShare.Directory.Exists)
                    {
                        // Only top-level files are listed; each file gets FileCreated and then
                        // FileProcessed, in that order.
                        foreach (FileInfo file in this.fileShare.Directory.GetFiles())
                        {
                            // A file that does not become readable in time is skipped and retried
                            // on a later scan.
                            if (this.WaitUntilFileIsReadable(file))
                            {
                                this.consumer.FileCreated(this.fileShare, file);
                                this.consumer.FileProcessed(this.fileShare, file);
                            }
                            else
                            {
                                Logger.Warning("FileShareWatcher : file " + file.Name + " not yet readable - delaying processing");
                            }
                        }

                        foreach (DirectoryInfo directory in this.fileShare.Directory.GetDirectories())
                        {
                            // Only files directly inside the subdirectory count, so a directory
                            // holding only subfolders is treated as empty.
                            if (directory.GetFiles().Length > 0)
                            {
                                this.consumer.DirectoryCreated(this.fileShare, directory);
                                this.consumer.DirectoryProcessed(this.fileShare, directory);
                            }
                            else
                            {
                                Logger.Warning("FileShareWatcher : Directory " + directory.Name + " is empty - ignoring");
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // Any exception ends this scan after logging; entries not yet reached wait for
                    // the next scan.
                    Logger.Error(e);
                }
            }
        }


        private bool WaitUntilFileIsReadable(FileInfo file)
        {
            // The wait passed to Waiter.Wait is the smaller of 5 and the loop interval: an
            // interval of 60 gives 5, an interval of 2 gives 2.
            int intervalInSeconds = Math.Min(5, this.SleepIntervalInSeconds);

            bool isAccessible = false;
            // The lambda stores its latest readability result in isAccessible, which is what the
            // method returns.
            GalbeRel.AutomationCore.Threading.Waiter.Wait(intervalInSeconds, () =>
            {
                isAccessible = GalbeRel.AutomationCore.Utilities.FileUtilities.IsFileReadable(file);
                return (isAccessible);
            });
            return isAccessible;
        }


        /// <summary>
        /// The timed tick runs the same scan as the event handlers, so entries whose events were
        /// missed are still found.
        /// </summary>
        protected override bool Action()
        {
            this.ProcessFileShare();
            return (true);
        }


    }
}
