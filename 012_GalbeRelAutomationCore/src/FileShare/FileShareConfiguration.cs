/*
 * Adds a display name, an optional lock file name and a forced lock release timeout in seconds to
 * DirectoryConfiguration, all as read/write properties that XmlSerializer can fill.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.FileShare
{
    public class FileShareConfiguration : DirectoryConfiguration
    {
        private String name;
        private String lockFileName;
        private int forceReleaseLockAfterSeconds;

        public FileShareConfiguration() : this(null, null)
        {
        }

        /// <summary>
        /// An empty lock file name means FileShare creates no lock.
        /// </summary>
        public FileShareConfiguration(String name, DirectoryInfo directoryInfo) : this(name, directoryInfo, "")
        {
        }

        public FileShareConfiguration(String name, DirectoryInfo directoryInfo, String lockFileName) : base(directoryInfo)
        {
            this.name = name;
            this.lockFileName = lockFileName;
            // Every constructor chains here, so the timeout is 300 seconds, five minutes, until a
            // setter or the XML changes it.
            this.forceReleaseLockAfterSeconds = 300;
        }

        public String Name
        {
            get
            {
                return name;
            }

            set
            {
                this.name = value;
            }
        }

        public String LockFileName
        {
            get
            {
                return this.lockFileName;
            }

            set
            {
                this.lockFileName = value;
            }
        }

        public int ForceReleaseLockAfterSeconds
        {
            get
            {
                return this.forceReleaseLockAfterSeconds;
            }

            set
            {
                this.forceReleaseLockAfterSeconds = value;
            }
        }

        /// <summary>
        /// Validity depends only on the directory; name and lock settings are not checked.
        /// </summary>
        public static bool IsValid(FileShareConfiguration configuration)
        {
            return DirectoryConfiguration.IsValid(configuration);
        }
    }
}
