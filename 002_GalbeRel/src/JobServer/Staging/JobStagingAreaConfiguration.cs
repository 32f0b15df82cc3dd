/*
 * Holds the settings of one job staging area: a job locale, an input file share, and directories
 * for input backup, output and job configuration. Every part starts as an empty configuration
 * object. IsValid checks the input and where the other directories sit relative to it, and the
 * directory properties unwrap the parts to DirectoryInfo objects.
 */
using System.IO;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.FileShare;
using GalbeRel.AutomationCore.FileShare.Xml;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Utilities.Xml;

namespace GalbeRel.JobServer.Staging
{
    public class JobStagingAreaConfiguration
    {
        // attributes
        private string jobLocale;

        /// <summary>
        /// The input share is the only part IsValid always requires.
        /// </summary>
        private FileShareConfiguration input;
        private DirectoryConfiguration inputBackup;
        private DirectoryConfiguration output;
        private DirectoryConfiguration jobConfiguration;

        /// <summary>
        /// Fresh instances hold empty sub-configurations rather than nulls, but the setters accept
        /// null, which the directory properties tolerate.
        /// </summary>
        public JobStagingAreaConfiguration()
        {
            jobLocale = "";

            input = new FileShareConfiguration();
            inputBackup = new DirectoryConfiguration();
            output = new DirectoryConfiguration();
            jobConfiguration = new DirectoryConfiguration();
        }

        public string JobLocale
        {
            get
            {
                return jobLocale;
            }
            set
            {
                jobLocale = value;
            }
        }

        public FileShareConfiguration Input
        {
            get
            {
                return input;
            }
            set
            {
                input = value;
            }
        }

        public DirectoryConfiguration InputBackup
        {
            get
            {
                return inputBackup;
            }
            set
            {
                inputBackup = value;
            }
        }

        public DirectoryConfiguration Output
        {
            get
            {
                return output;
            }
            set
            {
                output = value;
            }
        }

        public DirectoryConfiguration JobConfiguration
        {
            get
            {
                return jobConfiguration;
            }
            set
            {
                jobConfiguration = value;
            }
        }

        /// <summary>
        /// Requires a non-null configuration with a valid input share. JobConfiguration and Output
        /// are only checked when they are themselves valid, and then they must not lie inside the
        /// input directory; an output directory placed inside the input directory fails with a
        /// logged error. Each later check runs only while the result is still true, so only the
        /// first problem found is logged.
        /// </summary>
        public static bool IsValid(JobStagingAreaConfiguration configuration)
        {
            bool isValid = configuration != null;

            if (isValid)
            {
                isValid &= FileShareConfiguration.IsValid(configuration.Input);
            }

            if (isValid && DirectoryConfiguration.IsValid(configuration.JobConfiguration))
            {
                bool isChild = FileUtilities.IsChild(configuration.Input.DirectoryInfo, configuration.JobConfiguration.DirectoryInfo, true);
                if (isChild)
                {
                    Logger.Error("The 'JobConfiguration' directory must not be a subdirectory of the input directory in a JobStagingArea");
                    isValid = false;
                }
            }

            if (isValid && DirectoryConfiguration.IsValid(configuration.Output))
            {
                bool isChild = FileUtilities.IsChild(configuration.Input.DirectoryInfo, configuration.Output.DirectoryInfo, true);
                if (isChild)
                {
                    Logger.Error("The output directory must not be a subdirectory of the input directory in a JobStagingArea");
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Each directory property returns null when its part has been set to null.
        /// </summary>
        public DirectoryInfo InputDirectory
        {
            get
            {
                return input == null ? null : input.DirectoryInfo;
            }
        }

        public DirectoryInfo InputBackupDirectory
        {
            get
            {
                return inputBackup == null ? null : inputBackup.DirectoryInfo;
            }
        }

        public DirectoryInfo OutputDirectory
        {
            get
            {
                return output == null ? null : output.DirectoryInfo;
            }
        }

        public DirectoryInfo JobConfigurationDirectory
        {
            get
            {
                return jobConfiguration == null ? null : jobConfiguration.DirectoryInfo;
            }
        }


    }
}
