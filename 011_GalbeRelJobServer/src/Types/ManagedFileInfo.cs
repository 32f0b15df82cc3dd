using System;

namespace GalbeRel.JobServer.Types
{
    /// <summary>
    /// Describes a file by identifier on the server. Exists defaults to false and Size to 0 until
    /// set, so an unset instance reads as missing.
    /// </summary>
    [Serializable]
    public class ManagedFileInfo
    {
        private string identifier;
        private bool exists;
        private long size;

        /// <summary>
        /// Creates a new instance
        /// </summary>
        public ManagedFileInfo()
        {
            identifier = null;
            exists = false;
            size = 0;
        }

        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="identifier">The file's identifier</param>
        public ManagedFileInfo(string identifier)
        {
            this.identifier = identifier;
            exists = false;
            size = 0;
        }

        /// <summary>
        /// Gets or sets the identifier
        /// </summary>
        public string Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        /// <summary>
        /// Gets or sets whether the file exists
        /// </summary>
        public bool Exists
        {
            get { return exists; }
            set { exists = value; }
        }

        /// <summary>
        /// Gets or sets the file's size
        /// </summary>
        public long Size
        {
            get { return size; }
            set { size = value; }
        }
    }
}
