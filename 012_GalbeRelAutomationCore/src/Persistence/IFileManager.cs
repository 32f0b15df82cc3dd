/*
 * Resolves string identifiers to FileInfo or DirectoryInfo objects, exposes a BaseDirectory, and
 * offers Purge.
 */
using System.IO;

namespace GalbeRel.AutomationCore.Persistence
{
    public interface IFileManager
    {
        DirectoryInfo BaseDirectory { get; }
        FileInfo GetFile(string identifier);
        DirectoryInfo GetDirectory(string identifier);
        void Purge();
    }
}
