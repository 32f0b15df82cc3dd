/*
 * Default handling of share events: the created callbacks only log, while the processed callbacks
 * log and then delete the file or directory through FileUtilities. All four are virtual so
 * subclasses can replace them.
 */
using System.IO;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.FileShare
{
    public class DefaultFileShareConsumer : IFileShareConsumer
    {
        public virtual void FileCreated(IFileShare fileShare, FileInfo file)
        {
            Logger.Information("Found file " + file.FullName + " on share " + fileShare.Name);
        }

        /// <summary>
        /// A subclass that overrides this without calling base leaves processed files on the share.
        /// </summary>
        public virtual void FileProcessed(IFileShare fileShare, FileInfo file)
        {
            Logger.Information("Deleting file " + file.Name + " from share " + fileShare.Name);
            FileUtilities.DeleteFile(file);
        }

        public virtual void DirectoryCreated(IFileShare fileShare, DirectoryInfo directory)
        {
            Logger.Information("Found directory " + directory.FullName + " on share " + fileShare.Name);
        }

        public virtual void DirectoryProcessed(IFileShare fileShare, DirectoryInfo directory)
        {
            Logger.Information("Deleting directory " + directory.Name + " from share " + fileShare.Name);
            FileUtilities.DeleteDirectory(directory);
        }
    }
}
