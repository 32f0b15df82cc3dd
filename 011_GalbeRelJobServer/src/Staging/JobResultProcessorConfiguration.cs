/*
 * Holds the output directory configuration that JobResultProcessor unzips job results into, and
 * the property can be replaced after construction.
 */
using GalbeRel.AutomationCore.FileShare;

namespace GalbeRel.JobServer.Staging {
    public class JobResultProcessorConfiguration {
        private DirectoryConfiguration outputDirectory;

        public JobResultProcessorConfiguration(DirectoryConfiguration outputDirectory) {
			OutputDirectory = outputDirectory;
        }

        public DirectoryConfiguration OutputDirectory {
            get {
                return outputDirectory;
            }

            set {
                outputDirectory = value;
            }
        }
    }
}
