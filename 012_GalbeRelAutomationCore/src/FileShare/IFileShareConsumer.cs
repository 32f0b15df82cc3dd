/*
 * Declares callbacks a consumer implements to receive file and directory created or processed
 * notifications, each carrying the IFileShare concerned.
 */
using System.IO;

namespace GalbeRel.AutomationCore.FileShare
{
    public interface IFileShareConsumer
    {
        void FileCreated(IFileShare fileShare, FileInfo file);
        void FileProcessed(IFileShare fileShare, FileInfo file);
        void DirectoryCreated(IFileShare fileShare, DirectoryInfo directory);
        void DirectoryProcessed(IFileShare fileShare, DirectoryInfo directory);
    }
}
