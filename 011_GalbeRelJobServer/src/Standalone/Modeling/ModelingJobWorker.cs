using System;
using System.Collections.Generic;
using System.IO ;
using System.Net;
using System.Runtime.InteropServices;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging ;
using GalbeRel.AutomationCore.Messaging ;
using GalbeRel.AutomationCore.Messaging.Client ;
using GalbeRel.AutomationCore.Messaging.Server ;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities ;
using GalbeRel.JobServer.Standalone.Modeling.Messaging ;
using GalbeRel.JobServer.Types;
using FileUtilities = GalbeRel.AutomationCore.Utilities.FileUtilities ;

namespace GalbeRel.JobServer.Standalone.Modeling
{
    /// <summary>
    /// Generic implementation of a longer runnning standalone jobs.
    /// Needed in order to handle CAD jobs.
    /// </summary>
    public class ModelingJobWorker : AbstractApplicationJobWorker
    {
        /// <summary>
        /// Message frame terminator for the local message server.
        /// </summary>
        const char EOT_CHARACTER = '\u0004';

        /// <summary>
        /// Message types are registered once per process, before any worker can receive messages.
        /// </summary>
        static ModelingJobWorker()
        {
            ModelingMessageInitializer.InitMessages();
        }

        private ModelingMessageHandler messageHandler = null;
        private XmlMessageServer messageServer = null;
        private IListenerFactory listenerFactory;

        public ModelingJobWorker()
        {
            // Empty
        }

        #region IDisposable overrides

        /// <summary>
        /// The actual disposal happens here and this method is called from
        /// the non overridable Dispose implemented in the Disposable base class.
        /// 
        /// The abstract method allows subclasses to also dispose their resources.
        /// </summary>
        protected override void DoDispose()
        {
            // The message server is disposed before the base resources and the field is cleared,
            // so disposing twice is harmless.
            if (this.messageServer != null)
            {
                this.messageServer.Dispose();
                this.messageServer = null;
            }
            base.DoDispose();
        }
        #endregion

        #region IStandaloneJobWorker

        /// <summary>
        /// Called from Initialize. 
        /// Returns the job types handled by default by this resource.
        /// </summary>
        protected override List<String> DefaultSupportedJobTypes
        {
            get
            {
                // "clashanalysis" is accepted alongside the current job type name.
                List<String> supportedJobTypes = Lists.Create(ModelingJobTypeConfiguration.JOB_TYPE);
                // Older OFM releases use 'clashanalysis'. This job type is added for
                // backwards compatibility reasons.
                supportedJobTypes.Add("clashanalysis") ;
                return supportedJobTypes ;
            }
        }

        /// <summary>
        /// Called from Initialize.
        /// Returns the resource types needed to handle these jobs.
        /// </summary>
        protected override List<String> DefaultRequiredResourceTypes
        {
            get 
            { 
                return Lists.Create(ModelingResourceConfiguration.RESOURCE_TYPE) ; 
            }
        }

        /// <summary>
        /// Returns true since Modeling jobs always has output to download.
        /// </summary>
        public override bool HasOutputData(Job job) 
        {
            return true;
        }

        /// <summary>
        /// Called from JobWorkerFactory to see if this resource can handle a job with the specified parameters.
        /// This implementation checks to see if the job parameters specify export formats that are not supported
        /// on the machine where the resource is running.
        /// </summary>
        public override CanHandleJobResult CanHandle(List<JobParameter> parameters, StandaloneJobServerConfiguration configuration) 
        {
            JobParameter exportFormatParameter = JobParameter.Find(parameters, "JobOutputFormats") ;
            if (exportFormatParameter != null)
            {
                // Unsupported export formats reject the job before the base checks run.
                CanHandleJobResult result = AllOutputFormatSupported(configuration, exportFormatParameter.Value) ;
                if (!result.CanHandle)
                {
                    if (result.Message != null)
                    {
                        Logger.Warning(result.Message) ;
                    }
                    return result;
                }
            }

            return base.CanHandle(parameters, configuration) ;
        }

        private CanHandleJobResult AllOutputFormatSupported(StandaloneJobServerConfiguration configuration, string outputFormats)
        {
            // A null configuration throws here when JobOutputFormats is present.
            ResourceConfiguration resourceConfiguration = configuration.GetResourceConfiguration(ModelingResourceConfiguration.RESOURCE_TYPE);
            ModelingResourceConfiguration modelingResourceConfiguration = resourceConfiguration as ModelingResourceConfiguration;
            if (modelingResourceConfiguration == null)
            {
                return new CanHandleJobResult(false, "No ModelingResourceConfiguration found") ;
            }

            // #48618 Don't run PDF3D export for Modeling 17.0 when Oss1Setup is used
            // -the msvc80.dll is missing in this installation
            if (Equals(GetProductVersion(), ResourceConfiguration.V17_0))
            {
                if (modelingResourceConfiguration.Is64Bit())
                {
                    string lowerCaseOutputFormats = outputFormats.ToLower() ;
                    if (lowerCaseOutputFormats.Contains("pdf3d")) 
                    {
                        return new CanHandleJobResult(false, "PDF 3D conversion not supported on 64 bit system") ;
                    }
                    else if (lowerCaseOutputFormats.Contains("u3d")) 
                    {
                        return new CanHandleJobResult(false, "U3D conversion not supported on 64 bit system") ;
                    }
                }
            }

            return new CanHandleJobResult(true) ;
        }
        #endregion
        #region AbstractApplicationJobWorker Overrides

        /// <summary>
        /// Initializes this resource with a job to be handled and the job server related configuration.
        /// </summary>
        /// <param name="job">The job to be handled.</param>
        /// <param name="jobServerConfiguration">The job server related configuration.</param>
        public override void Initialize(Job job, StandaloneJobServerConfiguration jobServerConfiguration)
        {
            base.Initialize(job, jobServerConfiguration) ;

            if (jobServerConfiguration != null)
            {
                this.listenerFactory = jobServerConfiguration.Classes != null ? jobServerConfiguration.Classes.ListenerFactory : null ;
            }
        }

        /// <summary>
        /// Normalizes the file name in order to make it usable in the Modeling script (.wlc) file.
        /// </summary>
        protected override void AddPath(ApplicationEnvironment environment, String key, FileSystemInfo fileOrDirectory) 
        {
            // Paths use forward slashes for the script file; a null path is stored as a null
            // variable.
            String filename = EscapedPath(fileOrDirectory) ;
            environment.AddVariable(key, filename) ;
        }

        /// <summary>
        /// Called just before the application is started for a last call to set environment variables.
        /// Variables and paths that are common for all return types may generably be set here.
        /// </summary>
        protected override void AddVariables(ApplicationEnvironment environment)
        {
            base.AddVariables(environment) ;

            // LANG and SDSHORTLOCALE are set only when the job carries a locale.
            if (!Strings.IsEmpty(this.Job.Locale))
            {
                environment.AddVariable("SDSHORTLOCALE", "1");
                environment.AddVariable("LANG", this.Job.Locale);
            }
            environment.AddVariable("NOACTIONROUTINES", "server") ;

            // See #46256: Use SDREGRESSIONTEST for playpens
            ResourceConfiguration resourceConfiguration = GetMainResourceConfiguration() ;
            ExecutableInfo executableInfo = resourceConfiguration != null ? resourceConfiguration.ExecutableInfo : null ;
            FileInfo executable = executableInfo != null ? executableInfo.Executable : null ;
            // The regression flag is set only when the executable path contains "playpens".
            if (executable != null && executable.FullName.Contains("playpens"))
            {
                environment.AddVariable("SDREGRESSIONTEST", "1");
            }
        }

        /// <summary>
        /// Creates the script. Sets up the message server.
        /// </summary>
        protected override JobServerError BeforeApplicationStart(ApplicationEnvironment environment)
        {
            ModelingScriptGenerator scriptGenerator = new ModelingScriptGenerator(WorkInputDirectory, IndexXml) ;
            // Without a script the job fails as invalid input and no message server is started.
            FileInfo scriptFileInfo = scriptGenerator.CreateScript(environment) ;
            
            if (scriptFileInfo == null)
            {
                Logger.Error("Couldn't create Modeling start script") ;
                return JobServerError.Create(ErrorCode.InputDataInvalid, Job.Name);
            }

            DirectoryInfo scriptDirectory = JobWorkerUtilities.GetScriptDirectory(WorkInputDirectory, IndexXml) ;
            FileInfo startupScript = FileUtilities.FileInfo(scriptDirectory, IndexXml.StartupScriptName) ;

            this.messageHandler = new ModelingMessageHandler(Job.Guid, WorkInputDirectory, WorkOutputDirectory, startupScript.FullName, this) ;
            // Port 0 lets the system choose a free port, which is read back later for the command
            // line.
            this.messageServer = XmlMessageServer.CreateInstance(this.listenerFactory, MessagePort.CreateSocketInstance(0)) ;
            if (this.messageServer != null)
            {
                // The server must be running before base start launches the process, so the
                // process can connect at once.
                this.messageServer.Start(this.messageHandler, EOT_CHARACTER);
            }

            return base.BeforeApplicationStart(environment) ;
        }

        /// <summary>
        /// Called right after the application has terminated.
        /// 
        /// This EXTENDS the base implementation by evaluating the job finished
        /// request received by the message server.
        /// </summary>
        protected override void AfterApplicationFinish()
        {
            JobFinishedRequest jobFinishedRequest = this.messageHandler.JobFinishedRequest ;
            // No finish request means the process ended without reporting; if it was still
            // starting, a missing license is assumed.
            if (this.messageHandler.JobFinishedRequest == null)
            {
                JobServerError jobError = null ;
                if (this.Job.Status == JobStatus.Starting)
                {
                    // #43812 - might be an error with frame2 licenses
                    Logger.Error("Modeling process for '" + this.Job.Name +"' killed during startup - assuming missing license") ;
                    jobError = JobServerError.Create(ErrorCode.NoLicense, LocalHost.GetInstance().GetHostName()) ;
                }
                else
                {
                    jobError = JobServerError.Create(ErrorCode.ProcessKilled, this.Job.Name) ;
                }
                
                JobFailed(jobError) ;
                return ;
            }

            if (!jobFinishedRequest.Success)
            {
                // At this point jobFinishedRequest is never null, so the message from the request
                // is used.
                string errorMessage = jobFinishedRequest != null ? jobFinishedRequest.ErrorMessage : JobServerError.InternalError.GetLocalizedMessage(Job.Locale) ;
                Logger.Error("Modeling failed with message : " + errorMessage) ;
                JobFailed(JobServerError.Create(ErrorCode.ApplicationError, errorMessage)) ;
                return ;
            }

            // Only a reported success runs the base output handling.
            base.AfterApplicationFinish() ;
        }
        
        /// <summary>
        /// Creates the command line arguments used when starting the Modeling process.
        /// The Modeling macro (sd_headless.cxl) will start by downloading a script
        /// with the remaining arguments (generated by ModelingScriptGenerator).
        /// </summary>
        protected override String GetProcessArguments(ResourceConfiguration resourceConfiguration) 
        {
            // IPAdressString as secondary customization file - passed from macro as string 
            IPAddress ipAddress = this.messageServer.EndPoint.IPAddress;
            // Depends on the message server created in BeforeApplicationStart; calling this first
            // would throw.
            string ipAdressString = Quoted(ipAddress.ToString()) ;
            
            // Job ID superguid as secondary customization file - also string  
            string idString = Quoted(this.Job.Guid.ToString()) ;
            
            // port number as secondary customization file - passed from macro as string
            int port = ((MessagePort)this.messageServer.EndPoint).Port;
            
            // primary customization file
            string qform = GetQuotedCustomizationFilename(resourceConfiguration) ;
            
            // log filename
            string logFileName = Quoted(EscapedPath(LogFile)) ;

            // Determine if progress should be reported.
            String queryConfigReportProgress = "nil";
            // Progress reporting is switched on only when the configuration asks for it.
            if (this.Configuration != null && this.Configuration.ReportProgress)
            {
                queryConfigReportProgress = "t";
            }
			
            // Create load custom form argument.
            String query = null;
			// Concatenating onto a null string starts from empty in C#.
			query += "(frame2::automation-execute ";
            // The quoted IP is followed directly by the port; Quoted adds the spaces that separate
            // the tokens.
            query += ":form '(frame2::connect-to-server" + ipAdressString + port + " :id" + idString + " :report-progress " + queryConfigReportProgress + ") ";
            query += ":server-mode :full ";
            // The customization file and log file are added only when present; a missing
            // customization file gives null.
            if (qform != null)
            {
                query += ":customization-file " + qform;
            }
            if (logFileName != null)
            {
                query += ":log-file " + logFileName;
            }
            query += ")";
            
            string jobDataString = null ;
            // Concatenating onto a null string works, so "-v " simply begins the arguments.
            if (resourceConfiguration.Verbose)
            {
                jobDataString += "-v ";
            }

            // -headless should always be below -customizationform now - see OFM-233.
            jobDataString = jobDataString + "-scrt 0 -headless -custform \"" + query + "\"";
            
            return jobDataString;
        }
        
        /// <summary>
        /// Returns the text quoted for the wlc file.
        /// </summary>
        private static String Quoted(String s)
        {
            // Produces escaped quotes with spaces on both sides. For example a gives  \"a\" .
            return " \\\"" + s + "\\\" " ;
        }

        private static String EscapedPath(FileSystemInfo fileOrDirectory)
        {
            string path = fileOrDirectory != null ? fileOrDirectory.FullName : null ;
            if (path == null)
            {
                return null;
            }

            return path.Replace('\\', '/');
        }

        private string GetQuotedCustomizationFilename(ResourceConfiguration resourceConfiguration) 
        {
            FileInfo customizationFile = resourceConfiguration != null ? resourceConfiguration.CustomizationFileInfo : null;
            if (FileUtilities.Exists(customizationFile))
            {
                return Quoted(EscapedPath(customizationFile));
            }
            return null ;
        }
        #endregion
    }
}
