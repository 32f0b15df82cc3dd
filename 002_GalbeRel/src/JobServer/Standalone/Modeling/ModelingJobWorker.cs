/*
 * Runs a modeling application as an external process for a job and talks to it over a local XML
 * message server. Before the application starts, BeforeApplicationStart writes a start script and
 * opens the message server. GetProcessArguments then builds a command line that gives the
 * application the server's address, the port and the job Guid, so it can connect back. The message
 * handler collects the application's job-finished request, and AfterApplicationFinish turns a
 * missing or failed request into a job failure. CanHandle can reject a job by its requested output
 * formats before any of this happens.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Communication.Listening;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Messaging.Server;
using GalbeRel.AutomationCore.Resources;
using GalbeRel.AutomationCore.Utilities;

using GalbeRel.JobServer.Logging;
using GalbeRel.JobServer.Standalone.Messaging;
using GalbeRel.JobServer.Standalone.ApplicationManager;
using GalbeRel.JobServer.Standalone.Modeling.Messaging;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Standalone.Modeling
{
	public class ModelingJobWorker : AbstractApplicationJobWorker
	{
        /// <summary>
        /// ASCII end-of-transmission control character, handed to the message server when it
        /// starts.
        /// </summary>
        private const char EOT_CHARACTER = (char)0x04;
        private ModelingMessageHandler messageHandler;
        private XmlMessageServer messageServer;
        private IListenerFactory listenerFactory;

        /// <summary>
        /// Runs once before the type is first used, so the modeling message types are set up before
        /// any message server for this worker exists.
        /// </summary>
        static ModelingJobWorker()
        {
            ModelingMessageInitializer.InitMessages();
        }

		public ModelingJobWorker()
		{
		}

        /// <summary>
        /// The message server is disposed before the base disposal runs; it exists only if
        /// BeforeApplicationStart created it.
        /// </summary>
        protected override void DoDispose()
        {
            if (messageServer != null)
            {
                messageServer.Dispose();
                messageServer = null;
            }

            base.DoDispose();
        }

        /// <summary>
        /// A new list is built on every read, holding the modeling job type constant plus
        /// "clashanalysis".
        /// </summary>
        protected override List<string> DefaultSupportedJobTypes
        {
            get
            {
                List<string> defaultSupportedJobTypes = Lists.Create<string>(ModelingJobTypeConfiguration.JOB_TYPE);
                defaultSupportedJobTypes.Add("clashanalysis");
                return defaultSupportedJobTypes;
            }
        }

        protected override List<string> DefaultRequiredResourceTypes
        {
            get
            {
                return Lists.Create<string>(ModelingResourceConfiguration.RESOURCE_TYPE);
            }
        }

        public override bool HasOutputData(Job job)
        {
            return true;
        }

        /// <summary>
        /// Only jobs that carry a JobOutputFormats parameter get the format check. A rejection is
        /// logged when it has a message and is returned without consulting the base class.
        /// </summary>
        public override CanHandleJobResult CanHandle(List<JobParameter> parameters, StandaloneJobServerConfiguration configuration)
        {
            JobParameter param = JobParameter.Find(parameters, "JobOutputFormats");
            if (param != null)
            {
                CanHandleJobResult result = AllOutputFormatSupported(configuration, param.Value);
                if (!result.CanHandle)
                {
                    if (result.Message != null)
                    {
                        Logger.Warning(result.Message);
                    }
                    return result;
                }
            }

            return base.CanHandle(parameters, configuration);
        }

        private CanHandleJobResult AllOutputFormatSupported(StandaloneJobServerConfiguration configuration, string outputFormats)
        {
            ResourceConfiguration resourceConfiguration = configuration.GetResourceConfiguration(ModelingResourceConfiguration.RESOURCE_TYPE);
            ModelingResourceConfiguration modelingResourceConfiguration = resourceConfiguration as ModelingResourceConfiguration;
            if (modelingResourceConfiguration == null)
            {
                return new CanHandleJobResult(false, "No ModelingResourceConfiguration found");
            }
            // The format restriction applies only when the product version equals V17_0 and the
            // modeling resource is 64-bit. Formats are lowercased and matched as substrings, so
            // "PDF3D,STEP" is rejected with the PDF 3D message. Because pdf3d is tested before
            // u3d, a list that contains both reports only PDF 3D.
            if (ResourceConfiguration.V17_0.Equals(GetProductVersion()) && modelingResourceConfiguration.Is64Bit())
            {
                string formats = outputFormats.ToLower();
                if (formats.Contains("pdf3d"))
                {
                    return new CanHandleJobResult(false, "PDF 3D conversion not supported on 64 bit system");
                }
                else if (formats.Contains("u3d"))
                {
                    return new CanHandleJobResult(false, "U3D conversion not supported on 64 bit system");
                }
            }
            return new CanHandleJobResult(true);
        }

        public override void Initialize(Job job, StandaloneJobServerConfiguration jobServerConfiguration)
        {
            base.Initialize(job, jobServerConfiguration);

            if (jobServerConfiguration != null)
            {
                // Stays null when the configuration has no Classes; the value is passed to
                // XmlMessageServer.CreateInstance later.
                listenerFactory = jobServerConfiguration.Classes != null ? jobServerConfiguration.Classes.ListenerFactory : null;
            }
        }

        protected override void AddPath(ApplicationEnvironment environment, string key, FileSystemInfo fileOrDirectory)
        {
            // Paths handed to the application through the environment use forward slashes, as
            // produced by EscapedPath.
            string path = EscapedPath(fileOrDirectory);
            environment.AddVariable(key, path);
        }

        protected override void AddVariables(ApplicationEnvironment environment)
        {
            base.AddVariables(environment);

            // Add language
            if (!Strings.IsEmpty(this.Job.Locale))
            {
                // Set only when the job has a non-empty locale, together with LANG carrying that
                // locale.
                environment.AddVariable("SDSHORTLOCALE", "1");
                environment.AddVariable("LANG", this.Job.Locale);
            }

            // Disallow external conversion jobs like ForwardAnnotations etc.
            environment.AddVariable("NOACTIONROUTINES", "server");

            ResourceConfiguration resourceConfiguration = GetMainResourceConfiguration();
            ExecutableInfo execInfo = resourceConfiguration != null ? resourceConfiguration.ExecutableInfo : null;
            FileInfo exe = execInfo != null ? execInfo.Executable : null;
            // The match is case-sensitive and runs on the full executable path; when it matches,
            // SDREGRESSIONTEST=1 is added to the environment.
            if (exe != null && exe.FullName.Contains("playpens"))
            {
                environment.AddVariable("SDREGRESSIONTEST", "1");
            }
        }

		protected override JobServerError BeforeApplicationStart(ApplicationEnvironment environment)
		{
			// Create start script
			ModelingScriptGenerator scriptGenerator = new ModelingScriptGenerator(WorkInputDirectory, IndexXml);
			// A null script is reported as InputDataInvalid with the job name, and in that case no
			// message server is opened.
			FileInfo startScript = scriptGenerator.CreateScript(environment);
			if (startScript == null)
            {
                Logger.Error("Couldn't create Modeling start script");
                return JobServerError.Create(ErrorCode.InputDataInvalid, this.Job.Name);
            }

			// The startup script path given to the message handler is built from the script
			// directory, which is derived from the same input directory and index.
			DirectoryInfo scriptDir = JobWorkerUtilities.GetScriptDirectory(WorkInputDirectory, IndexXml);
			FileInfo startupScript = FileUtilities.FileInfo(scriptDir, IndexXml.StartupScriptName);

			// start the messaging
			this.messageHandler = new ModelingMessageHandler(this.Job.Guid, WorkInputDirectory, WorkOutputDirectory, startupScript.FullName, this);
            // Port 0 is passed here; GetProcessArguments reads the actual address and port back
            // from the server's EndPoint.
            this.messageServer = XmlMessageServer.CreateInstance(listenerFactory, MessagePort.CreateSocketInstance(0));
			if (this.messageServer != null)
			{
				// If CreateInstance returned null, no server runs, but the base start still
				// proceeds.
				messageServer.Start(this.messageHandler, EOT_CHARACTER);
			}

			return base.BeforeApplicationStart(environment);
		}

		protected override void AfterApplicationFinish()
		{
			// messageHandler is set in BeforeApplicationStart, so this method must only run after
			// that one.
			JobFinishedRequest jobFinishedRequest = this.messageHandler.JobFinishedRequest;
			// if we didn't get a job finished request the machine has been killed 
			if (this.messageHandler.JobFinishedRequest == null)
			{
				JobServerError error;

				// A missing finish request while the job is still in Starting is reported as
				// NoLicense with this host's name. Later in the run it is reported as
				// ProcessKilled with the job name. Both cases mark the job failed and skip the
				// base completion.
				if (this.Job.Status == JobStatus.Starting)
				{
					// Empty job file - no license?
					Logger.Error("Modeling process for '" + this.Job.Name + "' killed during startup - assuming missing license");
					error = JobServerError.Create(ErrorCode.NoLicense, Singleton<LocalHost>.GetInstance().GetHostName());
				}
				else
				{
					error = JobServerError.Create(ErrorCode.ProcessKilled, this.Job.Name);
				}
				JobFailed(error);
                return;
			}
			else if (!jobFinishedRequest.Success)
			{
                // The application's own error message is logged and carried as the
                // ApplicationError text, and the base completion is skipped.
                string applicationErrorMessage = jobFinishedRequest != null ? jobFinishedRequest.ErrorMessage : JobServerError.InternalError.GetLocalizedMessage(this.Job.Locale);
                Logger.Error("Modeling failed with message : " + applicationErrorMessage);
                JobFailed(JobServerError.Create(ErrorCode.ApplicationError, applicationErrorMessage));
                return;
			}

            base.AfterApplicationFinish();
        }

		/// <summary>
		/// Relies on BeforeApplicationStart having created messageServer. With report progress on
		/// and Verbose set, the result reads: -v -scrt 0 -headless -custform
		/// "(frame2::automation-execute :form '(frame2::connect-to-server \"A\" P :id \"G\"
		/// :report-progress t) :server-mode :full :log-file  \"L\" )". Here A, P, G and L stand for
		/// the address, port, job Guid and log path.
		/// </summary>
		protected override string GetProcessArguments(ResourceConfiguration resourceConfiguration)
		{
            IPAddress serverAddress = this.messageServer.EndPoint.IPAddress;
			string quotedServerAddress = Quoted(serverAddress.ToString());
            Guid id = this.Job.Guid;
            string quotedId = Quoted(id.ToString());
            int serverPort = this.messageServer.EndPoint.Port;
            string quotedCustomizationFilename = GetQuotedCustomizationFilename(resourceConfiguration);
            string quotedLogFilename = Quoted(EscapedPath(LogFile));

            // "t" and "nil" are the two values written after :report-progress.
            string reportProgress = "nil";
            if (Configuration != null && Configuration.ReportProgress)
            {
                reportProgress = "t";
            }

            // Starting from null works because C# string concatenation treats null as empty.
            string form = null;
            form += "(frame2::automation-execute ";
            form += ":form '(frame2::connect-to-server"; form += quotedServerAddress; form += serverPort; form += " :id"; form += quotedId; form += " :report-progress "; form += reportProgress; form += ") ";
            form += ":server-mode :full ";
            if (quotedCustomizationFilename != null)
            {
                form += ":customization-file " + quotedCustomizationFilename;
            }
            if (quotedLogFilename != null)
            {
                form += ":log-file " + quotedLogFilename;
            }
            form += ")";

            string processArgs = null;
            if (resourceConfiguration.Verbose)
            {
                processArgs += "-v ";
            }
            // Set number scientific translations to 0
            processArgs += "-scrt 0 -headless -custform \"" + form + "\"";

			return processArgs;
		}

        /// <summary>
        /// Wraps the value in backslash-escaped quotes with a space on each side, so it survives
        /// inside the double-quoted -custform argument; abc becomes  \"abc\" .
        /// </summary>
        private static string Quoted(string s)
        {
            return " \\\"" + s + "\\\" ";
        }

        /// <summary>
        /// Returns null when given null.
        /// </summary>
        private static string EscapedPath(FileSystemInfo fileOrDirectory)
        {
            string path = fileOrDirectory != null ? fileOrDirectory.FullName : null;

            // Modeling does not handle backslashes properly
            return path != null ? path.Replace('\\', '/') : null;
        }

        /// <summary>
        /// Returns null when there is no resource configuration or its customization file does not
        /// exist, which leaves :customization-file out of the form.
        /// </summary>
        private string GetQuotedCustomizationFilename(ResourceConfiguration resourceConfiguration)
        {
            FileInfo customizationFile = resourceConfiguration != null ? resourceConfiguration.CustomizationFileInfo : null;
            if (FileUtilities.Exists(customizationFile))
            {
                return Quoted(EscapedPath(customizationFile));
            }
            return null;
        }
    }
}
