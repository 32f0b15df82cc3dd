/*
 * Polls a file share on a background loop and also reacts to file-created, directory-created and
 * lock-released events. Every trigger runs ProcessFileShare, which hands each readable file and
 * each non-empty subdirectory to the consumer while the share is unlocked. Start attaches the
 * listeners before the polling thread begins. Dispose detaches them and clears the share and
 * consumer, after which triggers return early. Processing is serialized on the instance lock, so
 * overlapping events and polling passes run one at a time.
 */
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Utilities;
using System;
using System.IO;

namespace GalbeRel.AutomationCore.FileShare
{

    public class FileShareWatcher : BackgroundLoop
    {

        private IFileShare fileShare;
        private IFileShareConsumer consumer;

        /// <summary>
        /// Construction goes through CreateInstance. A polling interval of 0 or less means base
        /// Start creates no thread, so only events trigger processing.
        /// </summary>
        protected FileShareWatcher(IFileShare fileShare, IFileShareConsumer consumer, int pollingIntervalInSeconds) : base(pollingIntervalInSeconds)
        {
            this.fileShare = fileShare;
            this.consumer = consumer;
        }

        public IFileShare FileShare
        {
            get { return this.fileShare;  }
        }

        public override void Start()
        {
            lock (this)
            {
                IFileShareLock fileShareLock = fileShare.Lock;
                if(fileShareLock != null)            
                {
                    fileShareLock.AddLockReleasedListener(new FileShareLockListener(LockReleasedHandler));
                }

                fileShare.AddFileCreatedListener(new FileCreatedListener(FileCreatedHandler));
                fileShare.AddDirectoryCreatedListener(new DirectoryCreatedListener(DirectoryCreatedHandler));
            }

            base.Start();
        }

        public override void Dispose()
        {
            if (fileShare != null)
            {
                IFileShareLock fileShareLock = fileShare.Lock;
                if(fileShareLock != null)
                {
                    // Removing with fresh delegate instances works because delegates with the same
                    // target and method compare equal.
                    fileShareLock.RemoveLockReleasedListener(new FileShareLockListener(LockReleasedHandler));
                }
                fileShare.RemoveFileCreatedListener(new FileCreatedListener(FileCreatedHandler));
                fileShare.RemoveDirectoryCreatedListener(new DirectoryCreatedListener(DirectoryCreatedHandler));
            }

            this.fileShare = null;
            this.consumer = null;


            base.Dispose();
        }

        public static FileShareWatcher CreateInstance(IFileShare fileShare, IFileShareConsumer consumer, int pollingIntervalInSeconds)
        {
            FileShareWatcher instance = null;
            // Returns null when either the share or the consumer is null.
            if (fileShare != null && consumer != null)
            {
                Logger.Information("Creating watcher for file share '" + fileShare.Name + "'");
                instance = new FileShareWatcher(fileShare, consumer, pollingIntervalInSeconds);
            }

            return instance;
        }

        private void FileCreatedHandler(object source, FileInfo file)
        {
            ProcessFileShare();
        }

        private void DirectoryCreatedHandler(object source, DirectoryInfo directory)
        {
            ProcessFileShare();
        }

        private void LockReleasedHandler(LockChangeType changeType)
        {
            ProcessFileShare();
        }

        private void ProcessFileShare()
        {
            lock (this)
            {
                try
                {
                    // Nothing is processed while the share is locked; LockReleasedHandler runs the
                    // pass again once the lock file is deleted.
                    if (fileShare == null || fileShare.IsLocked)
                    {
                        return;
                    }
                    if (fileShare.Directory.Exists)
                    {
                        // The pass hands over every file currently in the directory, so a file the
                        // consumer leaves in place is delivered again on the next trigger.
                        FileInfo[] files = this.fileShare.Directory.GetFiles();
                        foreach (FileInfo file in files)
                        {
                            if (WaitUntilFileIsReadable(file))
                            {
                                consumer.FileCreated(fileShare, file);
                                consumer.FileProcessed(fileShare, file);
                            }
                            else
                            {
                                // The file is skipped only for this pass and is retried on the
                                // next event or poll.
                                Logger.Warning("FileShareWatcher : file " + file.Name + " not yet readable - delaying processing");
                            }
                        }

                        DirectoryInfo[] directories = this.fileShare.Directory.GetDirectories();
                        foreach (DirectoryInfo directory in directories)
                        {
                            // Only files directly inside the subdirectory count; a subdirectory
                            // that holds only nested folders is ignored.
                            if (directory.GetFiles().Length > 0)
                            {
                                consumer.DirectoryCreated(fileShare, directory);
                                consumer.DirectoryProcessed(fileShare, directory);
                            }
                            else
                            {
                                Logger.Warning("FileShareWatcher : Directory " + directory.Name + " is empty - ignoring");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception ends the rest of the current pass; remaining files and
                    // directories wait for the next trigger.
                    Logger.Error(e);
                }
            }
        }


        private bool WaitUntilFileIsReadable(FileInfo file)
        {
            // Waits at most 5 seconds or the polling interval, whichever is shorter: an interval
            // of 2 gives 2 s, and an interval of 60 gives 5 s.
            int maxWaitTimeInSeconds = Math.Min(5, SleepIntervalInSeconds);
            bool isAccessible = false;
            Waiter.Wait(maxWaitTimeInSeconds, delegate ()
            {
                isAccessible = FileUtilities.IsFileReadable(file);
                return isAccessible;
            });
            return isAccessible;
        }

        protected override bool Action()
        {
            ProcessFileShare();
            // Always true, so the polling loop never ends on its own.
            return true;
        }
    }
}
