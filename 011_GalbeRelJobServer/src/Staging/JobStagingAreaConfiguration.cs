/*
 * Holds the settings of one staging area: a locale string, an input file share and three directory
 * settings for input backup, output and job configuration. Each setting is exposed as a property
 * and also, through a null-checked accessor, as a DirectoryInfo. The constructor fills every field
 * with an empty object, so a new instance has no null parts until a setter replaces one. IsValid
 * requires a valid input share and rejects an output or job configuration directory that lies
 * under the input directory. It skips, rather than rejects, either of those directories when that
 * directory's own check fails.
 */
using GalbeRel.AutomationCore.FileShare;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Staging
{
    public class JobStagingAreaConfiguration
    {
        private string jobLocale;
        private FileShareConfiguration input;
        private DirectoryConfiguration inputBackup;
        private DirectoryConfiguration output;
        private DirectoryConfiguration jobConfiguration;

        public JobStagingAreaConfiguration()
        {
            // Starts as an empty string, not null; JobSubmitter copies it to the job descriptor
            // only when Strings.IsEmpty says it is not empty.
            this.jobLocale = "";
            this.input = new FileShareConfiguration();
            this.inputBackup = new DirectoryConfiguration();
            this.output = new DirectoryConfiguration();
            this.jobConfiguration = new DirectoryConfiguration();
        }

        public string JobLocale
        {
            get { return this.jobLocale; }
            set { this.jobLocale = value; }
        }

        public FileShareConfiguration Input
        {
            get { return input; }
            set { input = value; }
        }

        public DirectoryConfiguration InputBackup
        {
            get { return inputBackup; }
            set { inputBackup = value; }
        }

        public DirectoryConfiguration Output
        {
            get { return output; }
            set { output = value; }
        }

        public DirectoryConfiguration JobConfiguration
        {
            get { return jobConfiguration; }
            set { jobConfiguration = value; }
        }

        /// <summary>
        /// Checks run in sequence and each later one runs only while result is still true, so the
        /// first failure decides the outcome. A null configuration returns false without logging
        /// anything. Example: input share on directory "staging" and output on "staging/out" gives
        /// a valid share, a valid output, IsChild true, an error log and false.
        /// </summary>
        public static bool IsValid(JobStagingAreaConfiguration configuration)
        {
            var result = configuration != null;
            if (result)
            {
                result &= FileShareConfiguration.IsValid(configuration.Input);
            }
            // Runs only after the input share has passed its check, so Input and its DirectoryInfo
            // are in use here.
            if (result && DirectoryConfiguration.IsValid(configuration.JobConfiguration))
            {
                var isChild = FileUtilities.IsChild(configuration.Input.DirectoryInfo, configuration.JobConfiguration.DirectoryInfo, true);
                if (isChild)
                {
                    Logger.Error("The 'JobConfiguration' directory must not be a subdirectory of the input directory in a JobStagingArea");
                    result = false;
                }
            }
            // Same containment rule as for the job configuration directory, applied independently.
            if (result && DirectoryConfiguration.IsValid(configuration.Output))
            {
                var isChild = FileUtilities.IsChild(configuration.Input.DirectoryInfo, configuration.Output.DirectoryInfo, true);
                if (isChild)
                {
                    Logger.Error("The output directory must not be a subdirectory of the input directory in a JobStagingArea");
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null when the input setting has been set to null; otherwise the setting object
        /// supplies the directory. The three accessors below follow the same pattern.
        /// </summary>
        public System.IO.DirectoryInfo InputDirectory
        {
            get
            {
                if (input == null)
                {
                    return null;
                }
                return input.DirectoryInfo;
            }
        }

        public System.IO.DirectoryInfo InputBackupDirectory
        {
            get
            {
                if (inputBackup == null)
                {
                    return null;
                }
                return inputBackup.DirectoryInfo;
            }
        }

        public System.IO.DirectoryInfo OutputDirectory
        {
            get
            {
                if (output == null)
                {
                    return null;
                }
                return output.DirectoryInfo;
            }
        }

        public System.IO.DirectoryInfo JobConfigurationDirectory
        {
            get
            {
                if (jobConfiguration == null)
                {
                    return null;
                }
                return jobConfiguration.DirectoryInfo;
            }
        }
    }
}
