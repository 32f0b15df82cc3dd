/*
 * Wraps System.IO.FileSystemWatcher and turns its Created and Deleted notifications into three
 * events: file created, directory created and path deleted. The OS watcher is built already
 * enabled and then subscribed to OnChanged. OnChanged sorts each notification by whether a
 * directory or a file exists at the path, applies the subclass exclusion hooks, and raises the
 * matching event under a lock on this instance. Disposal drops all listeners and disposes the OS
 * watcher.
 */
using System;
using System.IO;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.FileShare
{
    public class FileSystemWatcher : AbstractDisposable2, IFileSystemWatcher
    {
        private event FileCreatedListener fileCreatedEvent;
        private event DirectoryCreatedListener directoryCreatedEvent;
        private event DeletedListener deletedEvent;

        private System.IO.FileSystemWatcher realWatcher;

        /// <summary>
        /// Accepts a null watcher, in which case nothing is subscribed and the instance never
        /// raises events on its own.
        /// </summary>
        private FileSystemWatcher(System.IO.FileSystemWatcher realWatcher)
        {
            this.realWatcher = realWatcher;
            if (this.realWatcher != null)
            {
                this.realWatcher.Created += new FileSystemEventHandler(OnChanged);
                this.realWatcher.Deleted += new FileSystemEventHandler(OnChanged);
            }
        }

        /// <summary>
        /// Unlike CreateInstance, which returns null for a directory that can't be watched, this
        /// constructor still produces an object, though an inert one.
        /// </summary>
        protected FileSystemWatcher(DirectoryInfo directory, String filter) : this(CreateFileShareWatcher(directory, filter))
        {
        }
        
        public static FileSystemWatcher CreateInstance(DirectoryInfo directory, String filter)
        {
            FileSystemWatcher result = null;

            System.IO.FileSystemWatcher realWatcher = CreateFileShareWatcher(directory, filter);
            if (realWatcher != null)
            {
                result = new FileSystemWatcher(realWatcher);
            }

            return result;
        }

        protected override void DoDispose()
        {
            // Listeners are cleared first, so any later notification finds none.
            fileCreatedEvent = null;
            directoryCreatedEvent = null;
            deletedEvent = null;

            if (realWatcher != null)
            {
                realWatcher.Dispose();
                realWatcher = null;
            }
        }

        public void AddFileCreatedListener(FileCreatedListener listener)
        {
            fileCreatedEvent += listener;
        }

        public void RemoveFileCreatedListener(FileCreatedListener listener)
        {
            fileCreatedEvent -= listener;
        }

        public void AddDirectoryCreatedListener(DirectoryCreatedListener listener)
        {
            directoryCreatedEvent += listener;
        }

        public void RemoveDirectoryCreatedListener(DirectoryCreatedListener listener)
        {
            directoryCreatedEvent -= listener;
        }

        public void AddDeletedListener(DeletedListener listener)
        {
            deletedEvent += listener;
        }

        public void RemoveDeletedListener(DeletedListener listener)
        {
            deletedEvent -= listener;
        }

        /// <summary>
        /// Listeners run synchronously on the caller's thread; when called from OnChanged, any
        /// exception they throw is caught and logged there.
        /// </summary>
        public void FileCreated(Object source, FileInfo file)
        {
            if (fileCreatedEvent != null)
            {
                fileCreatedEvent(source, file);
            }
        }

        public void DirectoryCreated(Object source, DirectoryInfo directory)
        {
            if (directoryCreatedEvent != null)
            {
                directoryCreatedEvent(source, directory);
            }
        }

        public void Deleted(Object source, String path)
        {
            if (deletedEvent != null)
            {
                deletedEvent(source, path);
            }
        }

        private static System.IO.FileSystemWatcher CreateFileShareWatcher(DirectoryInfo directory, String filter)
        {
            if (Utilities.FileUtilities.Exists(directory))
            {
                try
                {
                    System.IO.FileSystemWatcher watcher = new System.IO.FileSystemWatcher();
                    watcher.Path = directory.FullName;
                    if (filter != null)
                    {
                        watcher.Filter = filter;
                    }

                    // Watching starts here, before the wrapper's constructor subscribes OnChanged.
                    watcher.EnableRaisingEvents = true;

                    return watcher;
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }
            else
            {
                Logger.Warning("Directory " + directory.FullName + " doesn't exist - cannot watch");
            }

            return null;
        }

        /// <summary>
        /// System.IO raises these on thread-pool threads unless a SynchronizingObject is set, and
        /// none is set here.
        /// </summary>
        private void OnChanged(Object source, FileSystemEventArgs eventArgs)
        {
            try
            {
                string fullPath = eventArgs.FullPath;

                // The lock keeps two notifications from running listeners for this watcher at the
                // same time.
                lock (this)
                {
                    if (eventArgs.ChangeType == WatcherChangeTypes.Created)
                    {
                        // The item is classified by what exists at the path when the handler runs;
                        // if it is already gone, neither branch matches and the notification is
                        // dropped.
                        if (Directory.Exists(fullPath))
                        {
                            DirectoryInfo dirInfo = new DirectoryInfo(fullPath);
                            if (DirectoryExcluded(dirInfo) == false)
                            {
                                Logger.Information("Directory created : " + dirInfo.FullName);
                                DirectoryCreated(this, dirInfo);
                            }
                        }
                        else 
                        if (File.Exists(fullPath))
                        {
                            FileInfo fileInfo = new FileInfo(fullPath);
                            if (FileExcluded(fileInfo) == false)
                            {
                                if (eventArgs.ChangeType == WatcherChangeTypes.Created)
                                {
                                    Logger.Information("File created : " + fileInfo.FullName);
                                    FileCreated(this, fileInfo);
                                }
                            }
                        }
                    }
                    else if (eventArgs.ChangeType == WatcherChangeTypes.Deleted)
                    {
                        // A deleted item can no longer be classified, so only its path is passed
                        // on, and no exclusion hook applies.
                        Logger.Information("Deleted : " + fullPath);
                        Deleted(this, fullPath);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Hooks for subclasses: returning true suppresses the created event for that item, and
        /// both default to excluding nothing.
        /// </summary>
        protected virtual bool DirectoryExcluded(DirectoryInfo directory)
        {
            return false;
        }

        protected virtual bool FileExcluded(FileInfo file)
        {
            return false;
        }
    }
}
