/*
 * Static helpers around System.IO file and directory objects, most of which log failures and
 * return null or false instead of throwing. Paths are joined by BuildPath, which feeds the factory
 * overloads, the unused-name search behind NewFile and NewDirectory, and the copy helpers.
 * Existence tests go through Exists, which refreshes cached state first, so later reads such as
 * Length see the disk as it is now. The only shared state is the BACKSLASH separator field.
 */
using System;
using System.IO;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Utilities
{
	public static class FileUtilities
	{
        /// <summary>
        /// Returns null when Strings.IsEmpty reports the name empty, or when the constructor throws
        /// (for example, on illegal path characters), logging the exception.
        /// </summary>
        public static DirectoryInfo DirectoryInfo(string directoryName)
        {
            try
            {
                if (Strings.IsEmpty(directoryName))
                    return null;

                return new DirectoryInfo(directoryName);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return null;
        }

        /// <summary>
        /// Like DirectoryInfo(string), but only the offending path is logged, not the exception.
        /// </summary>
        public static FileInfo FileInfo(string fileName)
        {
            try
            {
                if (Strings.IsEmpty(fileName))
                    return null;

                return new FileInfo(fileName);
            }
            catch
            {
                Logger.Error("Illegal file path '" + fileName + "'");
            }

            return null;
        }
        
        /// <summary>
        /// Joins with a backslash unless the parent's full name already ends in one: parent C:\data
        /// and child a.xml give C:\data\a.xml, and root C:\ gives C:\a.xml. A null parent leaves
        /// the child alone, so it resolves against the current directory.
        /// </summary>
        private static string BuildPath(DirectoryInfo parent, string child)
        {
            string directoryName = parent != null ? parent.FullName : "";

            if (!Strings.IsEmpty(directoryName) && !directoryName.EndsWith(BACKSLASH))
                directoryName += BACKSLASH;

            return directoryName + child;
        }

        public static DirectoryInfo DirectoryInfo(DirectoryInfo parent, string subDirectoryName)
        {
            // A null parent with an empty name builds an empty path, so this returns null.
            return DirectoryInfo(BuildPath(parent, subDirectoryName));
        }

        public static FileInfo FileInfo(DirectoryInfo parent, string filename)
        {
            return FileInfo(BuildPath(parent, filename));
        }

        public static string MakeURL(DirectoryInfo info)
        {
            // To determine the path in a URL this method needs to be used.
            string path = info.FullName;

            // Also important is that \\ have to be converted into forward //, because Windows is picky.
            return "file://" + path.Replace(BACKSLASH, "/");
        }

        /// <summary>
        /// FileSystemInfo caches Exists from its first query, so without Refresh a file created or
        /// deleted since then would be misreported. Null gives false.
        /// </summary>
        public static bool Exists(FileSystemInfo fileOrDirectory)
        {
            if (fileOrDirectory != null)
                fileOrDirectory.Refresh();

            return fileOrDirectory != null && fileOrDirectory.Exists;
        }

        public static DirectoryInfo SystemTempDirectory
        {
            // A new object is built on every access, so its state is never stale.
            get { return new DirectoryInfo(Path.GetTempPath()); }
        }

        /// <summary>
        /// Tries prefix.suffix, then prefix.1.suffix, prefix.2.suffix and so on, skipping names
        /// taken by either a file or a directory. For prefix report and suffix txt, if report.txt
        /// exists the result is report.1.txt. The bare name and the numbers up to 98 are checked;
        /// after that, null is returned. Nothing is created, so the name is only known to be free
        /// at the moment of the check.
        /// </summary>
        private static string FindNonExistingPath(DirectoryInfo directory, string prefix, string suffix)
        {
            string fullPath = BuildPath(directory, BuildName(prefix, suffix));

            for (int i = 1; i < 100; i++)
            {
                if (File.Exists(fullPath) || Directory.Exists(fullPath))
                    fullPath = BuildPath(directory, BuildName(prefix + "." + i, suffix));
                else
                    return fullPath;
            }

            Logger.Error("Couldn't find new path with prefix '" + prefix + "' under " + directory.FullName);
            return null;
        }

        private static string BuildName(string prefix, string suffix)
        {
            // NewDirectory passes an empty suffix, so directory names get no trailing dot.
            if (!Strings.IsEmpty(suffix))
                return prefix + "." + suffix;

            return prefix;
        }

        /// <summary>
        /// Only finds a free path; the directory is not created, so callers still need
        /// CreateDirectory.
        /// </summary>
        public static DirectoryInfo NewDirectory(DirectoryInfo parentDirectory, string preferredName)
        {
            string fullPath = FindNonExistingPath(parentDirectory, preferredName, "");

            return DirectoryInfo(fullPath);
        }

        public static FileInfo NewFile(DirectoryInfo parentDirectory, string preferredName)
        {
            return NewFile(parentDirectory, preferredName, null);
        }

        /// <summary>
        /// The returned file does not exist yet; callers must create it.
        /// </summary>
        public static FileInfo NewFile(DirectoryInfo parentDirectory, string prefix, string suffix)
        {
            string fullPath = FindNonExistingPath(parentDirectory, prefix, suffix);

            return FileInfo(fullPath);
        }

        public static FileInfo NewTempFile(string prefix, string suffix)
        {
            return NewFile(SystemTempDirectory, prefix, suffix);
        }

        public static FileInfo NewTempFile()
        {
            // A GUID as prefix makes the first candidate almost always free, so no numbered suffix
            // is needed.
            return NewTempFile(System.Guid.NewGuid().ToString(), null);
        }

        public static DirectoryInfo CreateDirectory(DirectoryInfo directory)
        {
            DirectoryInfo result = null;

            if (directory != null)
            {
                // Exists forces a refresh here, so an outdated cached answer cannot skip or repeat
                // the Create.
                if (!Exists(directory)) // More costly, but necessary to force refresh.
                {
                    try
                    {
                        directory.Create();
                    }
                    catch (IOException e)
                    {
                        // Only IOException is caught; other failures, such as missing permissions,
                        // reach the caller.
                        Logger.Error(e);
                    }
                }

                // Re-checked after the attempt, so null means the directory is still absent,
                // whatever the reason.
                result = Exists(directory) ? directory : null;
            }

            return result;
        }

        public static DirectoryInfo CreateTempDirectory()
        {
            DirectoryInfo directory = DirectoryInfo(SystemTempDirectory, System.Guid.NewGuid().ToString());

            return CreateDirectory(directory);
        }

        public static bool IsEmpty(FileInfo file)
        {
            // A missing or null file counts as empty, and the short circuit keeps Length from
            // being read on it.
            return !Exists(file) || file.Length == 0;
        }

        /// Deletes the given file if it's present. If the delete succeeds
        /// true is returned.
        public static bool DeleteFile(FileInfo file)
        {
            try
            {
                if (Exists(file))
                {
                    // FileInfo.Delete fails on read-only files, so the flag is cleared first. Its
                    // return value is ignored; if clearing fails, Delete throws and the catch
                    // turns that into false.
                    ClearReadOnlyFlag(file);
                    file.Delete();
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }

            return false;
        }

        /// <summary>
        /// Returns whether the file is still read-only, so false means it is now writable.
        /// </summary>
        public static bool ClearReadOnlyFlag(FileInfo file)
        {
            if (file.IsReadOnly)
            {
                try
                {
                    file.IsReadOnly = false;
                    Logger.Information("Made " + file.Name + " writable");
                }
                catch (Exception)
                {
                    Logger.Warning("Couldn't make " + file.Name + " writable.");
                }
            }

            return file.IsReadOnly;
        }

        public static bool IsFileReadable(FileInfo file)
        {
            if (Exists(file))
            {
                try
                {
                    // The stream is opened only to prove access and is closed at once by the using
                    // block. A lock or permission error lands in the catch and gives false.
                    using (FileStream fileStream = file.OpenRead())
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return false;
        }

        public static bool FileCompare(FileInfo file1, FileInfo file2)
        {
            if (!file1.Exists || !file2.Exists)
                return false;

            // Identical full paths count as equal without reading either file. The string
            // comparison is case-sensitive.
            if (file1.FullName.Equals(file2.FullName))
                return true;

            // Once lengths match, both streams reach -1 together, so the loop ends on the first
            // differing byte or at end of file.
            if (file1.Length != file2.Length)
                return false;

            FileStream fs1 = file1.Open(FileMode.Open, FileAccess.Read);
            FileStream fs2 = file2.Open(FileMode.Open, FileAccess.Read);

            int byte1, byte2;

            do
            {
                byte1 = fs1.ReadByte();
                byte2 = fs2.ReadByte();
            }
            while ((byte1 == byte2) && (byte1 != -1));

            fs1.Close();
            fs2.Close();

            // True only when both reads ended at -1. For abc versus abd, the loop stops at 99
            // versus 100, and the difference of -1 gives false.
            return (byte1 - byte2 == 0);
        }

        public static string GetFileExtension(string path)
        {
            // Path.GetExtension returns .gz for a.tar.gz, which becomes gz. A path without an
            // extension gives an empty string.
            string text = Path.GetExtension(path);

            if ((text != null) && text.StartsWith("."))
                text = text.Substring(1);

            return text;
        }

        public static bool DeleteDirectory(DirectoryInfo directory)
        {
            try
            {
                if (Exists(directory))
                {
                    // Recursive delete, so all contents go too. A missing directory gives false
                    // without an error.
                    directory.Delete(true);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }

            return false;
        }

        public static bool IsDirectChild(DirectoryInfo directory, FileSystemInfo fileOrDirectory)
        {
            return IsChild(directory, fileOrDirectory, false);
        }

        public static bool IsChild(DirectoryInfo directory, FileSystemInfo fileOrDirectory, bool recurse)
        {
            bool result = false;

            if (directory != null && fileOrDirectory != null)
            {
                DirectoryInfo parentDirectory = null;

                // Files start from their containing directory and directories from their parent,
                // so an item is never counted as its own child.
                if (fileOrDirectory is FileInfo)
                    parentDirectory = (fileOrDirectory as FileInfo).Directory;
                else
                    parentDirectory = (fileOrDirectory as DirectoryInfo).Parent;

                // With recurse false, only the immediate parent is compared. Directory C:\a and
                // file C:\a\b\c.txt give false that way, but true when recursing, because the walk
                // reaches C:\a.
                while (parentDirectory != null)
                {
                    if (Strings.EqualsIgnoreCase(directory.FullName, parentDirectory.FullName))
                    {
                        result = true;
                        break;
                    }

                    if (!recurse)
                        break;

                    parentDirectory = parentDirectory.Parent;
                }
            }

            return result;
        }

        public static bool Copy(FileInfo source, FileInfo target)
        {
            try
            {
                if (Exists(source))
                {
                    DirectoryInfo directory = target.Directory;

                    // A missing target directory is created first, because CopyTo does not create
                    // parents.
                    if (!directory.Exists)
                        Directory.CreateDirectory(directory.FullName);

                    // An existing target file is overwritten.
                    source.CopyTo(target.FullName, true);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Recursive copy that overwrites files and has no catch, so any IO error stops it partway
        /// and reaches the caller.
        /// </summary>
        public static void Copy(DirectoryInfo source, DirectoryInfo target)
        {
            if (!target.Exists)
                target.Create();

            FileInfo[] matchingFiles = source.GetFiles();
            foreach (FileInfo fileInfo in matchingFiles)
                fileInfo.CopyTo(BuildPath(target, fileInfo.Name), true);

            DirectoryInfo[] matchingDirectories = source.GetDirectories();
            foreach (DirectoryInfo directoryInfo in matchingDirectories)
            {
                // CreateSubdirectory also returns a directory that already exists, so copying into
                // an existing tree merges with it.
                DirectoryInfo childDirectoryInfo = target.CreateSubdirectory(directoryInfo.Name);
                Copy(directoryInfo, childDirectoryInfo);
            }
        }

        public static bool Move(FileInfo source, FileInfo target)
        {
            if (source == null || target == null)
            {
                Logger.Warning("Can't move '" + source + "' to '" + target + "'");
                return false;
            }

            try
            {
                // MoveTo updates the object it is called on, so a fresh copy keeps the caller's
                // source object pointing at the old path. An existing target makes MoveTo throw,
                // which gives false.
                FileInfo dest = new FileInfo(source.FullName);
                dest.MoveTo(target.FullName);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }

            return true;
        }

        public static bool Move(DirectoryInfo source, DirectoryInfo target)
        {
            if (source == null || target == null)
            {
                Logger.Warning("Can't move '" + source + "' to '" + target + "'");
                return false;
            }

            try
            {
                // Uses a fresh object for the same reason as the file move, so the caller's source
                // keeps its path.
                DirectoryInfo dest = new DirectoryInfo(source.FullName);
                dest.MoveTo(target.FullName);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used as the separator in BuildPath, and as the character MakeURL turns into a forward
        /// slash.
        /// </summary>
        private static string BACKSLASH = @"\";
    }
}
