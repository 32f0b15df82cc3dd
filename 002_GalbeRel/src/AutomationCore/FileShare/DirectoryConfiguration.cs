/*
 * Keeps a directory as a DirectoryInfo but exposes it to XML serialization only as the path string
 * in Directory; the DirectoryInfo property is marked to be skipped. IsValid reports whether a
 * configuration exists and has a directory set.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.FileShare {
    public class DirectoryConfiguration {

        private DirectoryInfo directoryInfo;

		//
        // Constructor
        //   
        public DirectoryConfiguration() : this(null)
        {
        }

        public DirectoryConfiguration(DirectoryInfo directoryInfo)
        {
            this.directoryInfo = directoryInfo;
        }

        //
        // Public methods and properties
        //              
        public string Directory {
            get {
                // An unset directory reads as an empty string.
                if (null == directoryInfo) {
                    return "";
                }
                return directoryInfo.FullName;
            }
            set {
                try {
                    // Setting an empty value leaves the previous directory unchanged. A path that
                    // DirectoryInfo rejects is logged, and the old directory is also kept.
                    if (!Strings.IsEmpty(value)) {
                        directoryInfo = new DirectoryInfo(value);
                    }
                } catch (Exception e) {
                    Logger.Error(e);
                }
            }
        }

        [XmlIgnore]
        public DirectoryInfo DirectoryInfo {
            get {
                return directoryInfo;
            }
        }

        public static bool IsValid(DirectoryConfiguration configuration) {
            return configuration != null && configuration.DirectoryInfo != null;
        }
    }
}
