/*
 * Extracts a zip file through SharpZipLib's ZipInputStream. Entries are written in stream order
 * beneath an output directory. Entries whose resolved path falls outside that directory are
 * skipped with a warning. The reader holds the open input stream until Close is called.
 */
using System;
using GalbeRel.AutomationCore.Logging;
using ICSharpCode.SharpZipLib.Zip;

namespace GalbeRel.AutomationCore.Utilities.Zip {
    public class ZipReader {
        private static readonly int DEFAULT_BLOCK_SIZE = 4096;

        private ZipInputStream istream;

        private ZipReader(ZipInputStream istream) {
            this.istream = istream;
        }

        /// <summary>
        /// An empty file only draws a warning, and a reader is still created. When
        /// FileUtilities.Exists rejects the file, or it is null, an error is logged and null
        /// returned; any exception while opening also gives null.
        /// </summary>
        public static ZipReader CreateInstance(System.IO.FileInfo file) {
            ZipReader reader = null;
            try {
                if ((FileUtilities.Exists(file))) {
                    if ((file.Length == 0)) {
                        Logger.Warning(("Trying to unzip empty file " + file.Name));
                    }
                    ZipInputStream istream = new ZipInputStream(System.IO.File.OpenRead(file.FullName));
                    reader = new ZipReader(istream);
                } else {
                    Logger.Error(("Trying to unzip non-existing file " + (((file != null) ? file.Name : "<null>"))));
                }
            } catch (Exception ex) {
                Logger.Error(ex);
            }
            return reader;
        }

        /// <summary>
        /// Setting the field to null makes repeated calls harmless.
        /// </summary>
        public void Close() {
            if ((this.istream != null)) {
                this.istream.Close();
                this.istream = null;
            }
        }

        /// <summary>
        /// If reading the first entry throws, GetFirstEntry returns null, so the loop runs zero
        /// times and the method reports true. Later failures are logged and give false, and files
        /// already extracted are left in place.
        /// </summary>
        public bool Unzip(System.IO.DirectoryInfo outputDirectory) {
            bool succeeded = false;
            try {
                ZipEntry entry = GetFirstEntry(this.istream);
                while ((entry != null)) {
                    if (entry.IsDirectory) {
                        System.IO.DirectoryInfo dir = FileUtilities.DirectoryInfo(outputDirectory, entry.ToString());
                        // Each target path is checked before anything is created, so a name such
                        // as "../x" cannot write outside outputDirectory. Skipped entries call
                        // GetNextEntry themselves because continue bypasses the advance at the
                        // bottom of the loop.
                        if (!(IsWithin(outputDirectory, dir.FullName))) {
                            Logger.Warning(("Skipping zip entry outside output directory " + entry.ToString()));
                            entry = this.istream.GetNextEntry();
                            continue;
                        }
                        dir.Create();
                    } else {
                        System.IO.FileInfo file = FileUtilities.FileInfo(outputDirectory, entry.ToString());
                        if (!(IsWithin(outputDirectory, file.FullName))) {
                            Logger.Warning(("Skipping zip entry outside output directory " + entry.ToString()));
                            entry = this.istream.GetNextEntry();
                            continue;
                        }
                        // The parent is created here because a file entry may come before its
                        // directory entry, or have none.
                        System.IO.DirectoryInfo parent = file.Directory;
                        if (!(parent.Exists)) {
                            parent.Create();
                        }
                        // FileMode.Create overwrites existing files. Read returns the current
                        // entry's decompressed bytes and 0 at its end, and the finally closes the
                        // output file even when reading fails.
                        System.IO.FileStream ostream = new System.IO.FileStream(file.FullName, System.IO.FileMode.Create);
                        try {
                            byte[] bbuf = new byte[DEFAULT_BLOCK_SIZE];
                            int count = 0;
                            while ((0 < ((count = this.istream.Read(bbuf, 0, bbuf.Length))))) {
                                ostream.Write(bbuf, 0, count);
                            }
                        } finally {
                            ostream.Close();
                        }
                    }
                    entry = this.istream.GetNextEntry();
                }
                succeeded = true;
            } catch (Exception ex) {
                Logger.Error(ex);
            }
            return succeeded;
        }

        /// <summary>
        /// Both paths are normalized and given exactly one trailing separator, so the base "C:\out"
        /// becomes "C:\out\". "C:\out2\x" then does not match it, while the base directory itself
        /// does. The comparison ignores case.
        /// </summary>
        private static bool IsWithin(System.IO.DirectoryInfo baseDirectory, String fullName) {
            char sep = System.IO.Path.DirectorySeparatorChar;
            String basePath = System.IO.Path.GetFullPath(baseDirectory.FullName).TrimEnd(sep, System.IO.Path.AltDirectorySeparatorChar) + sep;
            String candidate = System.IO.Path.GetFullPath(fullName).TrimEnd(sep, System.IO.Path.AltDirectorySeparatorChar) + sep;
            return candidate.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Converts any exception while reading the first entry into null, which Unzip treats as an
        /// archive with no entries.
        /// </summary>
        private static ZipEntry GetFirstEntry(ZipInputStream istream) {
            try {
                return istream.GetNextEntry();
            } catch (Exception) {
                return null;
            }
        }
    }
}
