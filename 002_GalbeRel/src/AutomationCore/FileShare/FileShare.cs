/*
 * Combines a directory watcher with an optional lock file to form a named share. CreateInstance
 * makes sure the directory exists before the watcher base is built, because the base watches only
 * existing directories. A lock is created only when the configuration names a lock file. That lock
 * file is excluded from the created-file notifications, and it is released before the watcher on
 * dispose.
 */
using System;
using System.IO;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.FileShare
{
	public class FileShare : FileSystemWatcher, IFileShare
	{
		private FileShareConfiguration configuration;
		private IFileShareLock fileShareLock;

		/// <summary>
		/// A null filter keeps the system watcher's default filter.
		/// </summary>
		private FileShare( FileShareConfiguration configuration )
			: base( configuration.DirectoryInfo, null )
		{
			this.configuration = configuration;
			if ( !Strings.IsEmpty( configuration.LockFileName ) )
			{
				this.fileShareLock = FileShareLock.CreateInstance( 
					configuration.DirectoryInfo, configuration.LockFileName, configuration.ForceReleaseLockAfterSeconds );
			}
		}

		/// <summary>
		/// Returns null when the configuration or its directory is null, or when creating the
		/// directory or the share throws; the exception is logged.
		/// </summary>
		public static FileShare CreateInstance( FileShareConfiguration configuration )
		{
			DirectoryInfo directory = configuration != null ? configuration.DirectoryInfo : null;
			if ( directory == null )
			{
				return null;
			}

			FileShare fileShare = null;
			try
			{
				if ( !directory.Exists )
				{
					Logger.Information( "Creating directory " + directory.FullName );
					directory.Create();
					// DirectoryInfo caches its state, so Refresh is needed for Exists to become
					// true before the watcher checks it.
					directory.Refresh();
				}

				Logger.Information( "Creating new file share '" + ReadName( configuration ) 
					+ "' in directory " + directory.FullName );
				fileShare = new FileShare( configuration );
			}
			catch ( Exception e )
			{
				Logger.Error( e );
			}

			return fileShare;
		}

		protected override void DoDispose()
		{
			if ( fileShareLock != null )
			{
				fileShareLock.Dispose();
				fileShareLock = null;
			}
			base.DoDispose();
		}

		private static string ReadName( FileShareConfiguration configuration )
		{
			// An empty name falls back to the configured directory string.
			if ( Strings.IsEmpty( configuration.Name ) )
			{
				return configuration.Directory;
			}
			return configuration.Name;
		}

		public String Name
		{
			get { return ReadName( configuration ); }
		}

		public DirectoryInfo Directory
		{
			get
			{
				DirectoryInfo directory = configuration.DirectoryInfo;
				if ( directory != null )
				{
					// Refreshes so that callers see the directory's current state, not the state
					// cached when the configuration was read.
					directory.Refresh();
				}
				return directory;
			}
		}

		public IFileShareLock Lock
		{
			get { return fileShareLock; }
		}

		public bool CanBeLocked
		{
			get { return this.fileShareLock != null; }
		}

		public bool IsLocked
		{
			get { return CanBeLocked && this.fileShareLock.IsLocked; }
		}

		/// <summary>
		/// Compares ignoring case, so writing the lock file never reaches file-created listeners.
		/// </summary>
		protected override bool FileExcluded( FileInfo file )
		{
			return Strings.EqualsIgnoreCase( file.Name, configuration.LockFileName );
		}
	}
}
