/*
 * Registry of file shares keyed by share name, with every operation taken under a lock on the
 * manager. Register returns false for a null name or a name already registered. Dispose disposes
 * each registered share, and lookups return null for shares that are already disposed.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Printing;

namespace GalbeRel.AutomationCore.FileShare
{
	public class FileShareManager : ObjectRegistry<string, IFileShare>, IFileShareManager, IDisposable
	{
		// Constructor ////////////////////////////////////////////////////////

		public FileShareManager()
		{
		}

		// IFileShareManager //////////////////////////////////////////////////

		public void Dispose()
		{
			lock(this)
			{
				List<IFileShare> fileShares = Objects;
				foreach(IFileShare fileShare in fileShares)
				{
					fileShare.Dispose();
				}
			}
		}

		public bool Register(IFileShare fileShare)
		{
			lock(this)
			{
				// A share whose Name is null is refused and logged as a warning by the registry.
				return Register(fileShare.Name, fileShare);
			}
		}

		public IFileShare GetFileShare(string shareName)
		{
			lock(this)
			{
				return GetObject(shareName);
			}
		}

		public List<IFileShare> GetFileShares()
		{
			lock(this)
			{
				// The lock covers only fetching the list; iterating it afterwards happens outside
				// the lock.
				return Objects;
			}
		}
	}
}
