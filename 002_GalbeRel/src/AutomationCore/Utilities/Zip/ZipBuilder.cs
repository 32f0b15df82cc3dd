/*
 * Writes a zip archive with SharpZipLib's ZipOutputStream. CreateInstance opens the target file,
 * the Add overloads append single files or whole directory trees as entries, and Close finishes
 * the archive. Entry names are relative paths separated by '/'. Directories get their own entry
 * whenever their path is not empty. The public Add methods log exceptions and return false. The
 * list variants stop at the first failure, and entries already written stay in the archive. Close
 * must come after the last Add.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;

namespace GalbeRel.AutomationCore.Utilities.Zip {
    public class ZipBuilder {
        /// <summary>
        /// Read size in bytes for copying each file into the archive.
        /// </summary>
        static int DEFAULT_BLOCK_SIZE = 4096;
        private ZipOutputStream ostream;
        private bool useUnicode;

        private ZipBuilder(ZipOutputStream ostream, bool useUnicode) {
            this.ostream = ostream;
            this.useUnicode = useUnicode;
        }

        /// <summary>
        /// Returns null when the file is null or cannot be created; the error is logged.
        /// </summary>
        public static ZipBuilder CreateInstance(FileInfo file, bool useUnicode) {
            ZipBuilder zip = null;
            try {
                if (file != null) {
                    // Create truncates any existing file, so no trailing bytes remain after the
                    // new archive.
                    ZipOutputStream ostream = new ZipOutputStream(File.Create(file.FullName));
                    zip = new ZipBuilder(ostream, useUnicode);
                }
            } catch (Exception x) {
                Logging.Logger.Error(x);
            }
            return zip;
        }

        public void Close() {
            if (ostream != null) {
                ostream.Close();
                // Clearing the field makes a second Close do nothing.
                ostream = null;
            }
        }

        public bool Add(FileInfo file) {
            bool result = false;
            try {
                // The entry is named by the file name alone, so it lands at the archive root.
                result = Add(file, file.Name);
            } catch (Exception x) {
                Logging.Logger.Error(x);
            }
            return result;
        }
        public bool Add(List<FileInfo> files) {
            if (files != null) {
                foreach (FileInfo file in files) {
                    if (!Add(file)) {
                        return false;
                    }
                }
            }
            return true;
        }
        public bool Add(DirectoryInfo directory, bool includeDirectoryName) {
            bool result = false;
            try {
                // For a folder "logs" holding a.txt and sub/b.txt, true gives "logs/",
                // "logs/a.txt", "logs/sub/", "logs/sub/b.txt"; false gives "a.txt", "sub/",
                // "sub/b.txt", with no root entry.
                string subPath = includeDirectoryName ? directory.Name + "/" : "";
                result = Add(directory, subPath);
            } catch (Exception x) {
                Logging.Logger.Error(x);
            }
            return result;
        }
        public bool Add(List<DirectoryInfo> directories, bool includeDirectoryName) {
            if (directories != null) {
                foreach (DirectoryInfo directory in directories) {
                    if (!Add(directory, includeDirectoryName)) {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool Add(FileInfo file, string path) {
            AddZipEntry(path);
            // An empty file still gets an entry, but no data is copied.
            if (file.Length > 0) {
                FileStream istream = File.OpenRead(file.FullName);
                byte[] buffer = new byte[DEFAULT_BLOCK_SIZE];
                int count = 0;
                while ((count = istream.Read(buffer, 0, buffer.Length)) > 0) {
                    ostream.Write(buffer, 0, count);
                }
                istream.Close();
            }
            return true;
        }
        /// <summary>
        /// Recurses once per nesting level, building each child's path by appending its name, plus
        /// "/" for folders.
        /// </summary>
        private bool Add(DirectoryInfo directory, string path) {
            AddZipEntry(path);
            foreach (FileSystemInfo fsi in directory.GetFileSystemInfos()) {
                string subPath = path + fsi.Name;
                if (fsi is DirectoryInfo) {
                    subPath += "/";
                    Add(fsi as DirectoryInfo, subPath);
                } else {
                    Add(fsi as FileInfo, subPath);
                }
            }
            return true;
        }

        private void AddZipEntry(string path) {
            // An empty or whitespace path writes no entry, which is how a directory added without
            // its name gets no entry of its own.
            if (Strings.IsEmpty(path)) {
                return;
            }
            ZipEntry ze = new ZipEntry(path);
            // Sets the entry's Unicode flag so names with non-ASCII characters are stored as
            // UTF-8.
            ze.IsUnicodeText = useUnicode;
            ostream.PutNextEntry(ze);
        }
    }
}
