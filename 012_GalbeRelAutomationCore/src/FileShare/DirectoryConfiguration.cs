/*
 * Holds a directory for XML configuration: the Directory path string is what gets serialized,
 * while DirectoryInfo is ignored by XmlSerializer and derived from that string.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.FileShare
{
    public class DirectoryConfiguration
    {
        private DirectoryInfo directoryInfo;

        public DirectoryConfiguration() : this(null)
        {
        }

        public DirectoryConfiguration(DirectoryInfo directoryInfo)
        {
            this.directoryInfo = directoryInfo;
        }

        public string Directory
        {
            get
            {
                return directoryInfo != null ? directoryInfo.FullName : "";
            }

            // An empty value, or a path DirectoryInfo rejects (its exception is logged), leaves
            // the previous directory in place, so a blank entry cannot clear it.
            set
            {
                try
                {
                    if (Strings.IsEmpty(value) == false)
                    {
                        directoryInfo = new DirectoryInfo(value);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }
        }

        [XmlIgnore]
        public DirectoryInfo DirectoryInfo
        {
            get
            {
                return directoryInfo;
            }
        }

        /// <summary>
        /// Checks only that a directory is set, not that it exists.
        /// </summary>
        public static bool IsValid(DirectoryConfiguration configuration)
        {
            return (configuration != null && configuration.DirectoryInfo != null);
        }
    }
}
