/*
 * Holds an executable file together with optional product and internal version strings, and checks
 * whether that file currently exists on disk.
 */
using System;
using System.IO;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.Standalone
{
    public class ExecutableInfo
    {
        private FileInfo executable;
        private string productVersion;
        private string internalVersion;

        /// <summary>
        /// Leaves both version strings null.
        /// </summary>
        public ExecutableInfo(FileInfo executable)
            : this(executable, null, null)
        {
        }

        /// <summary>
        /// Any argument may be null; nothing is checked here.
        /// </summary>
        public ExecutableInfo(FileInfo executable, string productVersion, string internalVersion)
        {
            this.executable = executable;
            this.productVersion = productVersion;
            this.internalVersion = internalVersion;
        }

        public FileInfo Executable
        {
            get
            {
                return executable;
            }
        }

        public String ProductVersion
        {
            get
            {
                return productVersion;
            }
        }

        public String InternalVersion
        {
            get
            {
                return internalVersion;
            }
        }

        /// <summary>
        /// Gets whether this executable info refers to an existing executable.
        /// </summary>
        /// <returns>True if the referenced executable exists, false otherwise.</returns>
        public bool IsValid()
        {
            // A null executable counts as invalid rather than throwing.
            if (executable == null)
                return false;
            // FileInfo caches its state, so Refresh makes Exists reflect the file system now
            // rather than when the object was created or last refreshed.
            executable.Refresh();
            return executable.Exists;
        }
    }
}
