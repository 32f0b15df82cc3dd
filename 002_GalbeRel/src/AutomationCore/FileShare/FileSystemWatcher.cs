/*
 * Wraps a system file watcher and turns its Created and Deleted events into typed notifications. A
 * created path is sorted into a directory or a file and passed through the overridable exclusion
 * hooks. It is then sent to the matching listener event, while a deletion reports only the path
 * string. Handling is serialized on this object and all exceptions are logged, so listener
 * failures never escape the system watcher's callback thread. Dispose drops every listener before
 * releasing the system watcher.
 */
using System;
using System.Threading;
using System.IO;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.FileShare
{
	public class FileSystemWatcher : AbstractDisposable2, IFileSystemWatcher
	{
		private event FileCreatedListener fileCreatedEvent;
		private event DirectoryCreatedListener directoryCreatedEvent;
        private event DeletedListener deletedEvent;

        private System.IO.FileSystemWatcher realWatcher;

        /// <summary>
        /// A null system watcher leaves an instance that exists but never raises events; Changed
        /// and Renamed are not subscribed.
        /// </summary>
        private FileSystemWatcher( System.IO.FileSystemWatcher realWatcher)
        {
            this.realWatcher = realWatcher;
            if (this.realWatcher != null)
            {
                this.realWatcher.Created += new System.IO.FileSystemEventHandler(OnChanged);
                this.realWatcher.Deleted += new System.IO.FileSystemEventHandler(OnChanged);               
            }
        }

        /// <summary>
        /// Unlike CreateInstance, this constructor still produces an object when the watcher could
        /// not be created, so subclasses get a silent instance rather than null.
        /// </summary>
        protected FileSystemWatcher(DirectoryInfo directory, String filter) 
			: this ( CreateFileShareWatcher(directory, filter))
		{
        }

        /// <summary>
        /// Returns null when the directory does not exist or the system watcher cannot be set up.
        /// </summary>
        public static FileSystemWatcher CreateInstance(DirectoryInfo directory, String filter)
        {
            FileSystemWatcher fileSystemWatcher = null;

            System.IO.FileSystemWatcher realWatcher = CreateFileShareWatcher(directory, filter);
            if( realWatcher != null )
            {
               fileSystemWatcher = new FileSystemWatcher( realWatcher );
            }          

            return fileSystemWatcher;
        }


		/// <summary>
		/// Listeners are cleared first so that no notification is raised while the system watcher
		/// is being released.
		/// </summary>
		protected override void DoDispose()
		{
			fileCreatedEvent = null;
			directoryCreatedEvent = null;
			deletedEvent = null;
            if (realWatcher != null)
            {
                realWatcher.Dispose();
                realWatcher = null;
            }
		}

		public void AddFileCreatedListener( FileCreatedListener listener )
		{
			fileCreatedEvent += listener;
		}

		public void RemoveFileCreatedListener( FileCreatedListener listener )
		{
			fileCreatedEvent -= listener;
		}

		public void AddDirectoryCreatedListener( DirectoryCreatedListener listener )
		{
			directoryCreatedEvent += listener;
		}

		public void RemoveDirectoryCreatedListener( DirectoryCreatedListener listener )
		{
			directoryCreatedEvent -= listener;
		}

        public void AddDeletedListener( DeletedListener listener )
        {
            deletedEvent += listener;
        }

        public void RemoveDeletedListener( DeletedListener listener )
        {
            deletedEvent -= listener;
        }

		/// <summary>
		/// These raisers are public, so callers can also fire notifications themselves, not only
		/// through OnChanged.
		/// </summary>
		public void FileCreated( Object source, FileInfo file )
		{
			if ( fileCreatedEvent != null )
			{
				fileCreatedEvent( source, file );
			}
		}
		public void DirectoryCreated( Object source, DirectoryInfo directory )
		{
			if ( directoryCreatedEvent != null )
			{
				directoryCreatedEvent( source, directory);
			}
		}
        public void Deleted( Object source, String path )
        {
            if ( deletedEvent != null )
            {
                deletedEvent( source, path );
            }
        }

        /// <summary>
        /// Events start flowing as soon as EnableRaisingEvents is set, before any listener has been
        /// added.
        /// </summary>
        private static System.IO.FileSystemWatcher CreateFileShareWatcher(DirectoryInfo directory, String filter)
        {
            if (FileUtilities.Exists(directory))
            {
                try
                {
                    System.IO.FileSystemWatcher watcher = new System.IO.FileSystemWatcher();
                    watcher.Path = directory.FullName;
                    // Without a filter, the system watcher keeps its default, which matches all
                    // files.
                    if (filter != null)
                    {
                        watcher.Filter = filter;
                    }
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

		private void OnChanged(Object source, FileSystemEventArgs eventArgs)
        {
			try
			{
                // A created item that no longer exists as a directory or file when this runs is
                // ignored without notice.
                string path = eventArgs.FullPath;
				// Lock all sinks, so that the sinks don't see the watched object as modified
				// while we're updating it
				lock ( this )
				{
				    if (eventArgs.ChangeType == WatcherChangeTypes.Created)
				    {    
						// The directory test comes first because File.Exists is false for
						// directories.
						if ( Directory.Exists( path ) )
						{
							DirectoryInfo newDirectory = new DirectoryInfo( path );
                            if (!DirectoryExcluded(newDirectory))
                            {
								Logger.Information("Directory created : " + newDirectory.FullName);
                                DirectoryCreated(this, newDirectory);
                            }
						}
						else if ( File.Exists( path ) )
						{
							FileInfo newFile = new FileInfo( path );
                            if (!FileExcluded(newFile) && eventArgs.ChangeType == WatcherChangeTypes.Created )
                            {
								Logger.Information("File created : " + newFile.FullName);
                                FileCreated(this, newFile);
                            }
						}
				    }
				    else if (eventArgs.ChangeType == WatcherChangeTypes.Deleted)
                        {
						    // The item is already gone, so only its path can be passed on.
						    Logger.Information("Deleted : " + path);
						    Deleted(this, path);
                        }
				}
			}
			catch ( Exception e )
			{
				Logger.Error( e );
            }
        }

		/// <summary>
		/// Both hooks exclude nothing by default; overriding them filters notifications.
		/// </summary>
		protected virtual bool DirectoryExcluded( DirectoryInfo directory )
		{
			return false;
		}

		protected virtual bool FileExcluded( FileInfo file )
		{
			return false;
		}
	}
}
