/*
 * Builds a zip file through SharpZipLib's ZipOutputStream, created with Zip64 off. Single files go
 * in at the archive root. Directories are added recursively, with entry names joined by '/' and a
 * trailing '/' marking folders. The public Add overloads log exceptions and return false, and the
 * list forms stop at the first failure. Close must be called once all entries are added, because
 * closing the output stream completes the archive and releases the file.
 */
using System;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Utilities.Zip {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using ICSharpCode.SharpZipLib.Zip;

    public class ZipBuilder {
        /// <summary>
        /// Size of the buffer used to copy file contents into the archive.
        /// </summary>
        private static readonly int DEFAULT_BLOCK_SIZE = 4096;

        private ICSharpCode.SharpZipLib.Zip.ZipOutputStream ostream;
        /// <summary>
        /// Copied onto every entry's IsUnicodeText flag.
        /// </summary>
        private bool useUnicode;

        private ZipBuilder(ICSharpCode.SharpZipLib.Zip.ZipOutputStream ostream, bool useUnicode) {
            this.ostream = ostream;
            this.useUnicode = useUnicode;
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file. A null file, or any exception while
        /// opening, gives null.
        /// </summary>
        public static ZipBuilder CreateInstance(System.IO.FileInfo file, bool useUnicode) {
            ZipBuilder builder = null;
            try {
                if ((file != null)) {
                    builder = new ZipBuilder(new ZipOutputStream(new System.IO.FileStream(file.FullName, System.IO.FileMode.Create)) { 
                                UseZip64 = UseZip64.Off
                            }, useUnicode);
                }
            } catch (Exception ex) {
                Logger.Error(ex);
            }
            return builder;
        }

        /// <summary>
        /// Setting the field to null makes a second Close do nothing. Any later Add throws
        /// internally, and the public overloads log that and return false.
        /// </summary>
        public void Close() {
            if ((this.ostream != null)) {
                this.ostream.Close();
                this.ostream = null;
            }
        }

        /// <summary>
        /// The entry is named with the file name alone, so it lands at the archive root. A null
        /// file throws inside and is reported as false.
        /// </summary>
        public bool Add(System.IO.FileInfo file) {
            bool succeeded = false;
            try {
                succeeded = Add(file, file.Name);
            } catch (Exception ex) {
                Logger.Error(ex);
            }
            return succeeded;
        }

        /// <summary>
        /// A null list counts as success. On a failure the loop stops, and entries already written
        /// stay in the archive.
        /// </summary>
        public bool Add(List<System.IO.FileInfo> files) {
            if ((files != null)) {
                foreach (System.IO.FileInfo file in files) {
                    if ((Add(file) == false)) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// With includeDirectoryName, everything goes under "Name/". Without it, the contents sit
        /// at the root and the directory itself gets no entry, because AddZipEntry skips the empty
        /// path.
        /// </summary>
        public bool Add(System.IO.DirectoryInfo directory, bool includeDirectoryName) {
            bool succeeded = false;
            try {
                String prefix = (includeDirectoryName ? (directory.Name + "/") : "");
                succeeded = Add(directory, prefix);
            } catch (Exception ex) {
                Logger.Error(ex);
            }
            return succeeded;
        }

        public bool Add(List<System.IO.DirectoryInfo> directories, bool includeDirectoryName) {
            if ((directories != null)) {
                foreach (System.IO.DirectoryInfo directory in directories) {
                    if ((Add(directory, includeDirectoryName) == false)) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// PutNextEntry comes first so the following writes form this entry's data. Empty files get
        /// an entry header but are never opened.
        /// </summary>
        private bool Add(System.IO.FileInfo file, string path) {
            AddZipEntry(path);
            if ((file.Length > 0)) {
                System.IO.FileStream istream = System.IO.File.OpenRead(file.FullName);
                byte[] bbuf = new byte[DEFAULT_BLOCK_SIZE];
                int count = 0;
                while ((0 < ((count = istream.Read(bbuf, 0, bbuf.Length))))) {
                    this.ostream.Write(bbuf, 0, count);
                }
                istream.Close();
            }
            return true;
        }

        /// <summary>
        /// Paths build up on each recursion: prefix "docs/" with subfolder "img" and file "a.png"
        /// gives the entries "docs/img/" and "docs/img/a.png".
        /// </summary>
        private bool Add(System.IO.DirectoryInfo directory, string path) {
            AddZipEntry(path);
            System.IO.FileSystemInfo[] contained = directory.GetFileSystemInfos();
            foreach (System.IO.FileSystemInfo info in contained) {
                String entriPath = (path + info.Name);
                if ((info is System.IO.DirectoryInfo)) {
                    entriPath += "/";
                    Add((info as System.IO.DirectoryInfo), entriPath);
                } else {
                    Add((info as System.IO.FileInfo), entriPath);
                }
            }
            return true;
        }

        /// <summary>
        /// An empty or whitespace path writes no entry. This is how root-level contents avoid an
        /// entry with no name.
        /// </summary>
        private void AddZipEntry(string path) {
            if ((Strings.IsEmpty(path))) {
                return;
            }
            ZipEntry entry = new ZipEntry(path);
            entry.IsUnicodeText = this.useUnicode;
            this.ostream.PutNextEntry(entry);
        }
    }
}
