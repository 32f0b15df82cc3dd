/*
 * A watched share directory: builds on the local FileSystemWatcher for the configured directory
 * and adds an optional lock file. CreateInstance returns null when no directory is configured or
 * construction fails, and it first creates a missing directory so the watcher can attach. The lock
 * file is excluded from file-created events, and disposal releases the lock before the underlying
 * watcher.
 */
using System;
using System.IO;
using System.Threading;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.FileShare
{
    public class FileShare : FileSystemWatcher, IFileShare
    {
        private FileShareConfiguration configuration;

        private IFileShareLock fileShareLock;

        /// <summary>
        /// A null filter leaves the watcher's default filter in place.
        /// </summary>
        private FileShare(FileShareConfiguration configuration) : base(configuration.DirectoryInfo, null)
        {
            this.configuration = configuration;

            // Without a lock file name, Lock stays null and CanBeLocked and IsLocked are false.
            if (Strings.IsEmpty(configuration.LockFileName) == false)
            {
                fileShareLock = FileShareLock.CreateInstance(configuration.DirectoryInfo, configuration.LockFileName, configuration.ForceReleaseLockAfterSeconds);
            }
        }

        public static FileShare CreateInstance(FileShareConfiguration configuration)
        {
            DirectoryInfo directory = (configuration != null) ? configuration.DirectoryInfo : null;
            if (directory == null)
            {
                return null;
            }

            FileShare result = null;

            try
            {
                if (directory.Exists == false)
                {
                    Logger.Information("Creating directory " + directory.FullName);
                    directory.Create();
                    // Refresh updates this DirectoryInfo's cached state, so later checks on the
                    // same object see the new directory.
                    directory.Refresh();
                }

                Logger.Information("Creating new file share '" + ReadName(configuration)+ "' in directory "+directory.FullName);
                result = new FileShare(configuration);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return result;
        }

        protected override void DoDispose()
        {
            if (fileShareLock != null)
            {
                fileShareLock.Dispose();
                fileShareLock = null;
            }
            base.DoDispose();
        }

        private static string ReadName(FileShareConfiguration configuration)
        {
            // A share with no name is identified by its directory path in logs and in Name.
            if (Strings.IsEmpty(configuration.Name))
            {
                return configuration.Directory;
            }
            else
            {
                return configuration.Name;
            }
        }

        public string Name
        {
            get
            {
                return ReadName(configuration);
            }
        }

        public DirectoryInfo Directory
        {
            get
            {
                DirectoryInfo directory = configuration.DirectoryInfo;
                if (directory != null)
                {
                    // Refreshed on each read so callers see current existence and attributes.
                    directory.Refresh();
                }
                return directory;
            }
        }

        public IFileShareLock Lock
        {
            get
            {
                return fileShareLock;
            }
        }

        public bool CanBeLocked
        {
            get
            {
                return (fileShareLock != null);
            }
        }

        public bool IsLocked
        {
            get
            {
                return (CanBeLocked && fileShareLock.IsLocked);
            }
        }

        /// <summary>
        /// Compared ignoring case, so creation of the lock file itself never reaches file-created
        /// listeners.
        /// </summary>
        protected override bool FileExcluded(FileInfo file)
        {
            return Strings.EqualsIgnoreCase(file.Name, configuration.LockFileName);
        }
    }
}
