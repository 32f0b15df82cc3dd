/*
 * Declares a watcher contract, disposable through IDisposable2, with separately registered
 * listeners for file creation, directory creation and deletion; each listener kind has a matching
 * removal method.
 */
namespace GalbeRel.AutomationCore.FileShare
{
    public interface IFileSystemWatcher : IDisposable2
    {
        void AddFileCreatedListener(FileCreatedListener listener);
        void RemoveFileCreatedListener(FileCreatedListener listener);
        void AddDirectoryCreatedListener(DirectoryCreatedListener listener);
        void RemoveDirectoryCreatedListener(DirectoryCreatedListener listener);
        void AddDeletedListener(DeletedListener listener); 
        void RemoveDeletedListener(DeletedListener listener); 
    }
}
