/*
 * Base for job workers that run the Drafting application by filling in the lifecycle hooks of
 * AbstractApplicationJobWorker. Before start, it generates the startup script from its template
 * using the job environment and creates the semaphore file. After the process finishes, it judges
 * the outcome from what is left on disk. A remaining semaphore file means the process was killed,
 * and an error file means failure, with a separate no-license case. Otherwise, metadata files are
 * copied to the output when HasOutputData is true. Only the no-license case and an exception skip
 * the base AfterApplicationFinish.
 */
using System;
using System.IO;
using System.Collections.Generic;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.FileShare;
using GalbeRel.IPlace.Syndicate.Utilities;

namespace GalbeRel.JobServer.Standalone.Drafting
{
    public abstract class AbstractDraftingJobWorker : AbstractApplicationJobWorker
    {
        /// <summary>
        /// Marker that GetMe10Error looks for at the start of an error-file line. The text after it
        /// is the error.
        /// </summary>
        protected static readonly string ERROR_MSG_PREFIX = "Error message : ";
        /// <summary>
        /// When this text is found in the extracted error, the failure becomes a NoLicense error
        /// naming this host.
        /// </summary>
        protected static readonly string NO_LICENSE_MESSAGE = "NO_LICENSE";

        #region Constructors

        public AbstractDraftingJobWorker() : base()
        {
        }

        #endregion

        #region AbstractApplicationJobWorker

        protected override List<string> DefaultRequiredResourceTypes
        {
            // By default, workers of this kind need one resource of the Drafting resource type.
            get { return Lists.Create(DraftingResourceConfiguration.RESOURCE_TYPE); }
        }

        protected override JobServerError BeforeApplicationStart(ApplicationEnvironment environment)
        {
            // Disable the News subscription dialog which appears in versions earlier than GalbeRel Modeling 2008
            DraftingUtilities.DisableNewsSubscriptionDialog(GetProductVersion());
            
            // Script generation comes first. If it fails, the job gets InputDataInvalid, and both
            // the semaphore file and the base start logic are skipped.
            DraftingScriptGenerator scriptGenerator = new DraftingScriptGenerator(WorkInputDirectory, IndexXml);

            FileInfo script = scriptGenerator.CreateScript(environment);

            if (script == null)
            {
                Logger.Error("Couldn't create Drafting start script");

                return JobServerError.Create(ErrorCode.InputDataInvalid, Job.Name);
            }

            // Create the semaphore file now so that the configurator doesn't mistake
            // an idle process (i.e. a Drafting process that has not yet passed the splash
            // screen) for one that has been killed.
            JobWorkerUtilities.CreateSemaphoreFile(SemaphoreFile);

            return base.BeforeApplicationStart(environment);
        }

        protected override JobServerError AfterApplicationStart()
        {
            ApplicationRunning();

            return base.AfterApplicationStart();
        }

        /// <summary>
        /// Overridable hook that turns the extracted error text into an ApplicationError naming
        /// this host.
        /// </summary>
        protected virtual JobServerError CreateError(string me10Error)
        {
            return JobServerError.Create(ErrorCode.ApplicationError, me10Error, LocalHost.GetInstance().GetHostName());
        }

        protected override void AfterApplicationFinish()
        {
            try
            {
                // Order matters here: a semaphore file that still exists is reported as a kill
                // even when an error file also exists. In that case the base finish still runs
                // after JobFailed.
                if (FileUtilities.Exists(SemaphoreFile))
                {
                    Logger.Error("Drafting process for '" + Job.Name + "' killed");

                    JobFailed(JobServerError.Create(ErrorCode.ProcessKilled, Job.Name));
                }
                else if (FileUtilities.Exists(ErrorFile))
                {
                    string me10Error = GetMe10Error(ErrorFile);

                    // For example, the line "Error message : NO_LICENSE on seat" yields
                    // "NO_LICENSE on seat". That contains the marker, so the method returns early
                    // without running the base finish.
                    if (me10Error != null && me10Error.Contains(NO_LICENSE_MESSAGE))
                    {
                        Logger.Error("No Drafting license");

                        JobFailed(JobServerError.Create(ErrorCode.NoLicense, LocalHost.GetInstance().GetHostName()));
                        return;
                    }

                    string error = (me10Error != null) ? me10Error : ("unknown reason");

                    // Characters that XML cannot carry are removed before the text is logged and
                    // reported.
                    string checkedError = XmlUtilities.CleanInvalidXmlChars(error);

                    Logger.Error("Job failed - " + checkedError);

                    JobFailed(CreateError(checkedError));
                }
                // Some parts do not produce geometry - e.g. those used only for foundries
                // in which case we just want to copy OSMM data for external Partserver addition
                else if (HasOutputData(Job))
                {
                    DirectoryInfo workDataDirectory = JobWorkerUtilities.GetDataDirectory(WorkInputDirectory, IndexXml);

                    CopyOSMMMetadata(workDataDirectory, WorkOutputDirectory);
                }
            }
            catch (Exception e)
            {
                // Any exception while checking results is reported as NoOutputFilesFound and skips
                // the base finish.
                Logger.Error(e.ToString());

                JobFailed(JobServerError.Create(ErrorCode.NoOutputFilesFound));
                
                return;
            }

            base.AfterApplicationFinish();
        }

        protected override DirectoryInfo GetProcessWorkingDirectory(ResourceConfiguration resourceConfiguration)
        {
            // A working directory from the resource configuration wins. Otherwise, including when
            // no configuration is given, the job's script directory is used.
            DirectoryInfo me10WorkingDirectory = resourceConfiguration == null ? null :
                resourceConfiguration.WorkingDirectoryInfo;

            if (me10WorkingDirectory != null) return me10WorkingDirectory;

            return JobWorkerUtilities.GetScriptDirectory(WorkInputDirectory, IndexXml);
        }

        protected override string GetProcessArguments(ResourceConfiguration resourceConfiguration)
        {
            // -nosplash is always passed. -headless is added only for a Drafting configuration
            // with UseHeadless set and a product version other than V17_0.
            string arguments = "-nosplash";

            DraftingResourceConfiguration draftingConfiguration = resourceConfiguration as DraftingResourceConfiguration;

            if (draftingConfiguration != null && draftingConfiguration.UseHeadless)
            {
                string productVersion = GetProductVersion();

                if (!Object.Equals(productVersion, ResourceConfiguration.V17_0)
                    && !Object.Equals(productVersion, ResourceConfiguration.V17_0))
                {
                    arguments += " -headless";
                }
            }

            return arguments;
        }

        protected override void AddVariables(ApplicationEnvironment environment)
        {
            base.AddVariables(environment);

            // These two variables give the started process the script directory and the log file.
            AddPath(environment, "JOB_MACRO_DIRECTORY", JobWorkerUtilities.GetScriptDirectory(WorkInputDirectory, IndexXml));
            
            AddPath(environment, "JOB_TRACE_FILE", LogFile);

            // Some parts fail if the language of the operating system doesn't match
            // that of the part.  We specify the part language in the index.xml file
            // that goes along with it.

            string language = new DraftingIndexXmlReader(IndexXml).DrawingLanguage;

            if (!Strings.IsEmpty(language))
            {
                Logger.Information("Job '" + Job.Name + "' - setting LANG=" + language);

                environment.AddVariable("LANG", language);
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Returns the remainder of the first line that starts with the prefix, or null if no line
        /// does. The using block closes the reader even on an early return. A missing file throws
        /// to the caller.
        /// </summary>
        protected static string GetMe10Error(FileInfo errorFile)
        {
            using (StreamReader sr = new StreamReader(errorFile.FullName))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.StartsWith(ERROR_MSG_PREFIX))
                    {
                        return line.Substring(ERROR_MSG_PREFIX.Length);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Copies three fixed metadata files, under the same names, from the data directory to the
        /// output directory.
        /// </summary>
        private static void CopyOSMMMetadata(DirectoryInfo dataDirectory, DirectoryInfo outputDirectory)
        {
            string[] osmmFileNames = { "desc.csl", "part.csl", "doc.csl" };

            for (int i = 0; i < osmmFileNames.Length; i++)
            {
                FileInfo inputFile = FileUtilities.FileInfo(dataDirectory, osmmFileNames[i]);
                FileInfo outputFile = FileUtilities.FileInfo(outputDirectory, osmmFileNames[i]);

                FileUtilities.Copy(inputFile, outputFile);
            }
        }
        #endregion
    }
}
