/*
 * Registry of file shares keyed by each share's Name. Dispose disposes every registered share, and
 * each access locks on the manager instance.
 */
using System;
using System.Collections.Generic;

namespace GalbeRel.AutomationCore.FileShare
{
    public class FileShareManager : ObjectRegistry<String, IFileShare>, IFileShareManager, IDisposable
    {
        public FileShareManager()
        {
        }

        public void Dispose()
        {
            List<IFileShare> fileShares;
            lock (this)
            {
                fileShares = Objects;

                foreach (IFileShare fileShare in fileShares)
                {
                    // Disposing a share raises its DisposedEvent, and ObjectRegistry's handler
                    // then removes the share from the map.
                    fileShare.Dispose();
                }
            }
        }

        public bool Register(IFileShare fileShare)
        {
            // Returns false for a null name or a name already taken; a null fileShare throws when
            // Name is read.
            lock(this) { return Register(fileShare.Name, fileShare); }
        }

        public IFileShare GetFileShare(String shareName)
        {
            lock(this) { return GetObject(shareName); }
        }

        public List<IFileShare> GetFileShares()
        {
            lock(this) { return Objects; }
        }
    }
}
