/*
 * Runs jobs as external processes and chooses the settings that govern them. An application object
 * owns one configured process: it starts it, kills it, and disposes itself when the process exits.
 * A manager keeps a registry of these applications and looks them up by the Guid of their job. Job
 * type configurations are matched to a requested type string, first by exact name and then by the
 * most specific base type. The drafting and generic workers expand a start script from a template
 * and create a semaphore file before launch, then read the semaphore and error files after the run
 * to decide success, failure, kill or missing licence. Resource configurations find the executable
 * to launch, either from an explicit path or by trying supported versions in order.
 */
namespace GalbeRel.JobServer.Standalone.ApplicationManager {
    /// <summary>
    /// Wraps a single external process that is built from a ProcessStartInfo. Subclasses decide in
    /// RunJob how a job gets bound to the process and started.
    /// </summary>
    public abstract class AbstractApplication : GalbeRel.AutomationCore.AbstractDisposable2, IApplication {
        /// <summary>
        /// The job this process serves. Kill uses its Name when logging, so set it before killing.
        /// </summary>
        private Job job;
        /// <summary>
        /// Set to null after disposal or after a failed start. Kill checks for null under the same
        /// lock.
        /// </summary>
        private System.Diagnostics.Process process;
        public abstract bool RunJob(Job job);
        protected AbstractApplication(System.Diagnostics.ProcessStartInfo startInfo) {
            process = new System.Diagnostics.Process();
            process.StartInfo = startInfo;
            // Without EnableRaisingEvents the Exited event never fires, and the self-dispose on
            // exit would never happen.
            process.EnableRaisingEvents = true;
            process.Exited += new System.EventHandler(OnProcessExited);
        }
        /// <summary>
        /// Disposes the application through the base class as soon as the process ends, so callers
        /// don't have to watch the process themselves.
        /// </summary>
        private void OnProcessExited(object sender, System.EventArgs e) {
            base.Dispose();
        }
        protected override void DoDispose() {
            // Takes the same lock as Start's failure path and Kill, so the process can't be
            // disposed while another thread is checking or killing it.
            lock (this) {
                if (process != null) {
                    // Unhooks the handler before disposing. A late Exited event then can't dispose
                    // the object a second time.
                    process.Exited -= new System.EventHandler(OnProcessExited);
                    process.Dispose();
                    process = null;
                }
            }
        }
        public Job Job {
            get {
                return job;
            }
            set {
                job = value;
            }
        }
        public System.Diagnostics.Process Process {
            get {
                return process;
            }
        }
        /// <summary>
        /// Returns false when Process.Start throws, and also when Process.Start itself returns
        /// false. After an exception the process is disposed and set to null, so this object can't
        /// be started again.
        /// </summary>
        public bool Start() {
            bool started = false;
            try {
                GalbeRel.AutomationCore.Logging.Logger.Information("Starting " + process.StartInfo.FileName + " with arguments : " + process.StartInfo.Arguments);
                started = process.Start();
            } catch (System.Exception exception) {
                GalbeRel.AutomationCore.Logging.Logger.Error(exception.ToString());
                lock (this) {
                    process.Dispose();
                    process = null;
                }
            }
            return started;
        }
        /// <summary>
        /// Kills only when a process exists and hasn't exited yet. The result is true only when
        /// Kill was actually issued. Exceptions, such as the process exiting between the check and
        /// the kill, are logged, and the method returns false.
        /// </summary>
        public bool Kill() {
            bool killed = false;
            try {
                lock (this) {
                    if (process != null && !process.HasExited) {
                        GalbeRel.AutomationCore.Logging.Logger.Warning("Forcibly killing process  '" + job.Name + "'");
                        process.Kill();
                        killed = true;
                    }
                }
            } catch (System.Exception exception) {
                GalbeRel.AutomationCore.Logging.Logger.Error(exception);
            }
            return killed;
        }
    }
    /// <summary>
    /// Holds every application it creates or is given. Lookups and registration lock on the manager
    /// instance.
    /// </summary>
    public class ApplicationManager : IApplicationManager {
        private GalbeRel.AutomationCore.ObjectRegistry<IApplication> applicationRegistry;
        public ApplicationManager() {
            applicationRegistry = new GalbeRel.AutomationCore.ObjectRegistry<IApplication>();
        }
        /// <summary>
        /// Returns the registry's result, so a duplicate registration can come back as false
        /// instead of throwing.
        /// </summary>
        public bool Register(IApplication application) {
            lock (this) {
                return applicationRegistry.Register(application);
            }
        }
        public System.Collections.Generic.List<IApplication> GetApplications() {
            return ((GalbeRel.AutomationCore.ObjectRegistry<IApplication, IApplication>)applicationRegistry).Objects;
        }
        /// <summary>
        /// Searches the applications one by one for the one whose job Guid equals jobGuid. It
        /// returns null when none matches or when no job is bound yet. Applications whose Job is
        /// still null are skipped.
        /// </summary>
        public IApplication GetApplication(System.Guid jobGuid) {
            lock (this) {
                foreach (IApplication application in applicationRegistry) {
                    Job applicationJob = application.Job;
                    if (applicationJob != null && object.Equals(applicationJob.Guid, jobGuid)) {
                        return application;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Builds an application with the factory and registers it. If creation or registration
        /// throws, the error is logged and the method returns null, or an unregistered application
        /// if only Register failed. The nested Register call takes the same lock again, which is
        /// allowed because C# monitors are re-entrant.
        /// </summary>
        public IApplication GetApplication(IApplicationFactory applicationFactory, ApplicationEnvironment environment) {
            IApplication application = null;
            lock (this) {
                try {
                    application = applicationFactory.CreateApplication(environment);
                    Register(application);
                } catch (System.Exception exception) {
                    GalbeRel.AutomationCore.Logging.Logger.Error(exception);
                }
            }
            return application;
        }
    }
    /// <summary>
    /// One process per job. Calling RunJob binds the job and starts the process immediately.
    /// </summary>
    public class SingleJobApplication : AbstractApplication {
        internal SingleJobApplication(System.Diagnostics.ProcessStartInfo startInfo) : base(startInfo) {
        }
        public override bool RunJob(Job job) {
            // The job has to be assigned before Start, because Kill and the manager's Guid lookup
            // both read it.
            this.Job = job;
            return Start();
        }
    }
}
namespace GalbeRel.JobServer.Standalone {
    /// <summary>
    /// An ordered collection of job type configurations. Its order decides ties in FindBest.
    /// </summary>
    public class JobTypeConfigurationSet : GalbeRel.AutomationCore.Collections.OrderedSet<JobTypeConfiguration> {
        public JobTypeConfigurationSet() {
        }
        public JobTypeConfigurationSet(System.Collections.Generic.List<JobTypeConfiguration> configurations) : base(configurations) {
        }
        public JobTypeConfigurationSet(JobTypeConfigurationSet configurations) : base((GalbeRel.AutomationCore.Collections.OrderedSet<JobTypeConfiguration>)configurations) {
        }
        /// <summary>
        /// Finds the configuration for a requested type string, after first mapping legacy names. A
        /// case-insensitive exact match wins right away. Otherwise the method returns the
        /// configuration whose parsed type passes IsBaseType for the requested type and has the
        /// largest ComponentCount. For example, if two configurations qualify with component counts
        /// 1 and 2, the one with count 2 is chosen. Returns null when nothing qualifies.
        /// </summary>
        public JobTypeConfiguration FindBest(string jobTypeString) {
            string jobType = JobTypeConfiguration.MapLegacyJobType(jobTypeString);
            foreach (JobTypeConfiguration configuration in this) {
                if (configuration.TypeEquals(jobType)) {
                    return configuration;
                }
            }
            GalbeRel.JobServer.Types.JobType requestedType = GalbeRel.JobServer.Types.JobType.CreateInstance(jobType);
            JobTypeConfiguration bestConfiguration = null;
            // Starts at 0 and only a strictly larger count replaces the current best. A qualifying
            // type with zero components is therefore never chosen, and on equal counts the earlier
            // entry in the set wins.
            int bestComponentCount = 0;
            foreach (JobTypeConfiguration configuration in this) {
                GalbeRel.JobServer.Types.JobType configuredType = GalbeRel.JobServer.Types.JobType.CreateInstance(configuration.JobType);
                if (configuredType.IsBaseType(requestedType) && configuredType.ComponentCount > bestComponentCount) {
                    bestConfiguration = configuration;
                    bestComponentCount = configuredType.ComponentCount;
                }
            }
            return bestConfiguration;
        }
    }
    /// <summary>
    /// Per-type limits keyed by the job type string. Through the constructor chain the defaults are
    /// a runtime of 0 seconds and 5 concurrent instances.
    /// </summary>
    [System.Serializable]
    public class JobTypeConfiguration : GalbeRel.AutomationCore.Configuration.AbstractKeyedConfiguration {
        private int maxRuntimeInSeconds;
        private int maxNumberConcurrentInstances;
        public JobTypeConfiguration() : this((string)null) {
        }
        public JobTypeConfiguration(string jobType) : this(jobType, 0) {
        }
        public JobTypeConfiguration(string jobType, int maxRuntimeInSeconds) : this(jobType, maxRuntimeInSeconds, 5) {
        }
        public JobTypeConfiguration(string jobType, int maxRuntimeInSeconds, int maxNumberConcurrentInstances) : base(jobType) {
            this.maxRuntimeInSeconds = maxRuntimeInSeconds;
            this.maxNumberConcurrentInstances = maxNumberConcurrentInstances;
        }
        public string JobType {
            get {
                return base.Key;
            }
            set {
                base.Key = value;
            }
        }
        public int MaxRuntimeInSeconds {
            get {
                return maxRuntimeInSeconds;
            }
            set {
                maxRuntimeInSeconds = value;
            }
        }
        public int MaxNumberConcurrentInstances {
            get {
                return maxNumberConcurrentInstances;
            }
            set {
                maxNumberConcurrentInstances = value;
            }
        }
        /// <summary>
        /// This configuration has nothing to migrate, so it always reports that it was not updated.
        /// </summary>
        public override bool Update(System.Version fromVersion) {
            return false;
        }
        /// <summary>
        /// Rewrites legacy type prefixes into the current names, and returns null unchanged. For
        /// example, "plot" becomes the drafting plot type "drafting.plot". Replace substitutes
        /// every occurrence of the old word, not just the leading one. Strings without a known
        /// prefix pass through as they are.
        /// </summary>
        public static string MapLegacyJobType(string jobType) {
            if (jobType == null) {
                return null;
            }
            if (jobType.StartsWith("plot")) {
                return jobType.Replace("plot", GalbeRel.JobServer.Standalone.Drafting.DraftingPlotJobTypeConfiguration.JOB_TYPE);
            }
            if (jobType.StartsWith("viewablegeneration")) {
                return jobType.Replace("viewablegeneration", GalbeRel.JobServer.Standalone.Drafting.DraftingConversionJobTypeConfiguration.JOB_TYPE);
            }
            if (jobType.StartsWith("clashanalysis")) {
                return jobType.Replace("clashanalysis", GalbeRel.JobServer.Standalone.Modeling.ModelingJobTypeConfiguration.JOB_TYPE + ".clashanalysis");
            }
            return jobType;
        }
        public virtual bool IsValid {
            get {
                return true;
            }
        }
        /// <summary>
        /// The comparison ignores case, so "Drafting" and "drafting" count as the same type.
        /// </summary>
        public virtual bool TypeEquals(string otherJobType) {
            return GalbeRel.AutomationCore.Utilities.Strings.EqualsIgnoreCase(JobType, otherJobType);
        }
    }
}
namespace GalbeRel.JobServer.Standalone.Drafting {
    [System.Serializable]
    public class DraftingConversionJobTypeConfiguration : JobTypeConfiguration {
        /// <summary>
        /// Conversion jobs may run up to 3600 seconds, with one instance at a time.
        /// </summary>
        public DraftingConversionJobTypeConfiguration() : base(JOB_TYPE, 3600, 1) {
        }
        public static readonly string JOB_TYPE = "drafting.conversion";
    }
    [System.Serializable]
    public class DraftingPlotJobTypeConfiguration : JobTypeConfiguration {
        /// <summary>
        /// Plot jobs may run up to 300 seconds, with one instance at a time.
        /// </summary>
        public DraftingPlotJobTypeConfiguration() : base(JOB_TYPE, 300, 1) {
        }
        public static readonly string JOB_TYPE = "drafting.plot";
    }
    /// <summary>
    /// Shared behaviour for drafting jobs: build a startup script, watch a semaphore file, and turn
    /// the error file into a job error after the run.
    /// </summary>
    public abstract class AbstractDraftingJobWorker : AbstractApplicationJobWorker {
        public AbstractDraftingJobWorker() {
        }
        protected override System.Collections.Generic.List<string> DefaultRequiredResourceTypes {
            get {
                return GalbeRel.AutomationCore.Utilities.Lists.Create<string>(new string[]{DraftingResourceConfiguration.RESOURCE_TYPE});
            }
        }
        /// <summary>
        /// The order matters here. The dialog setting and the script must be in place before the
        /// process starts. If the script can't be created, the job fails as InputDataInvalid,
        /// before the semaphore file exists and before the base start logic runs.
        /// </summary>
        protected override JobServerError BeforeApplicationStart(ApplicationEnvironment environment) {
            DraftingUtilities.DisableNewsSubscriptionDialog(GetProductVersion());
            DraftingScriptGenerator scriptGenerator = new DraftingScriptGenerator(WorkInputDirectory, IndexXml);
            System.IO.FileInfo script = scriptGenerator.CreateScript(environment);
            if (script == null) {
                GalbeRel.AutomationCore.Logging.Logger.Error("Couldn't create Drafting start script");
                return JobServerError.Create(ErrorCode.InputDataInvalid, new object[]{this.Job.Name});
            }
            // The semaphore file is created here. After the run, AfterApplicationFinish treats a
            // semaphore file that still exists as a killed process.
            JobWorkerUtilities.CreateSemaphoreFile(SemaphoreFile);
            return base.BeforeApplicationStart(environment);
        }
        protected override JobServerError AfterApplicationStart() {
            ApplicationRunning();
            return base.AfterApplicationStart();
        }
        /// <summary>
        /// Builds an application error that carries the drafting message and the local host name.
        /// Subclasses can override this to map messages differently.
        /// </summary>
        protected virtual JobServerError CreateError(string me10Error) {
            return JobServerError.Create(ErrorCode.ApplicationError, new object[]{me10Error, GalbeRel.AutomationCore.Singleton<GalbeRel.AutomationCore.Net.LocalHost>.GetInstance().GetHostName()});
        }
        /// <summary>
        /// Checks run in a fixed order, and the first one that matches decides the outcome: a
        /// remaining semaphore file means killed, an error file means a licence or application
        /// failure, and otherwise the metadata is copied. Every failure returns early, so
        /// base.AfterApplicationFinish runs only on the success path. Any exception is reported as
        /// NoOutputFilesFound.
        /// </summary>
        protected override void AfterApplicationFinish() {
            try {
                if (GalbeRel.AutomationCore.Utilities.FileUtilities.Exists((System.IO.FileSystemInfo)SemaphoreFile)) {
                    GalbeRel.AutomationCore.Logging.Logger.Error("Drafting process for '" + this.Job.Name + "' killed");
                    JobFailed(JobServerError.Create(ErrorCode.ProcessKilled, new object[]{this.Job.Name}));
                    return;
                }
                if (GalbeRel.AutomationCore.Utilities.FileUtilities.Exists((System.IO.FileSystemInfo)ErrorFile)) {
                    string me10Error = GetMe10Error(ErrorFile);
                    // Licence failures are recognised by the NO_LICENSE substring anywhere in the
                    // extracted message.
                    if (me10Error != null && me10Error.Contains(NO_LICENSE_MESSAGE)) {
                        GalbeRel.AutomationCore.Logging.Logger.Error("No Drafting license");
                        JobFailed(JobServerError.Create(ErrorCode.NoLicense, new object[]{GalbeRel.AutomationCore.Singleton<GalbeRel.AutomationCore.Net.LocalHost>.GetInstance().GetHostName()}));
                        return;
                    }
                    // Falls back to "unknown reason" when the error file has no prefixed line.
                    // Invalid XML characters are then stripped before the text is logged and
                    // wrapped in the error.
                    string reason = me10Error != null ? me10Error : "unknown reason";
                    string cleanReason = GalbeRel.AutomationCore.Utilities.XmlUtilities.CleanInvalidXmlChars(reason);
                    GalbeRel.AutomationCore.Logging.Logger.Error("Job failed - " + cleanReason);
                    JobFailed(CreateError(cleanReason));
                    return;
                }
                // The three metadata files are copied from the data directory only when the job
                // produces output.
                if (HasOutputData(this.Job)) {
                    System.IO.DirectoryInfo dataDirectory = JobWorkerUtilities.GetDataDirectory(WorkInputDirectory, IndexXml);
                    CopyOSMMMetadata(dataDirectory, WorkOutputDirectory);
                }
            } catch (System.Exception exception) {
                GalbeRel.AutomationCore.Logging.Logger.Error(exception.ToString());
                JobFailed(JobServerError.Create(ErrorCode.NoOutputFilesFound));
                return;
            }
            base.AfterApplicationFinish();
        }
        /// <summary>
        /// A working directory configured on the resource takes precedence. Without one, the
        /// process runs in the job's script directory.
        /// </summary>
        protected override System.IO.DirectoryInfo GetProcessWorkingDirectory(ResourceConfiguration resourceConfiguration) {
            System.IO.DirectoryInfo workingDirectory = resourceConfiguration != null ? resourceConfiguration.WorkingDirectoryInfo : null;
            if (workingDirectory != null) {
                return workingDirectory;
            }
            return JobWorkerUtilities.GetScriptDirectory(WorkInputDirectory, IndexXml);
        }
        /// <summary>
        /// Always passes -nosplash. -headless is appended only when the resource is a drafting
        /// configuration with UseHeadless set and the product version isn't V17_0.
        /// </summary>
        protected override string GetProcessArguments(ResourceConfiguration resourceConfiguration) {
            string arguments = "-nosplash";
            DraftingResourceConfiguration draftingConfiguration = resourceConfiguration as DraftingResourceConfiguration;
            if (draftingConfiguration != null && draftingConfiguration.UseHeadless) {
                string productVersion = GetProductVersion();
                if (!object.Equals(productVersion, ResourceConfiguration.V17_0) && !object.Equals(productVersion, ResourceConfiguration.V17_0)) {
                    arguments += " -headless";
                }
            }
            return arguments;
        }
        /// <summary>
        /// Adds drafting-specific variables on top of the base ones: the macro directory, the trace
        /// file, and LANG, which is set only when the job's index names a non-empty drawing
        /// language.
        /// </summary>
        protected override void AddVariables(ApplicationEnvironment environment) {
            base.AddVariables(environment);
            AddPath(environment, "JOB_MACRO_DIRECTORY", JobWorkerUtilities.GetScriptDirectory(WorkInputDirectory, IndexXml));
            AddPath(environment, "JOB_TRACE_FILE", LogFile);
            string drawingLanguage = new DraftingIndexXmlReader(IndexXml).DrawingLanguage;
            if (!GalbeRel.AutomationCore.Utilities.Strings.IsEmpty(drawingLanguage)) {
                GalbeRel.AutomationCore.Logging.Logger.Information("Job '" + this.Job.Name + "' - setting LANG=" + drawingLanguage);
                environment.AddVariable("LANG", drawingLanguage);
            }
        }
        /// <summary>
        /// Returns the text after the prefix on the first line that starts with "Error message : ".
        /// For example, "Error message : NO_LICENSE" gives "NO_LICENSE". Returns null when no line
        /// matches.
        /// </summary>
        protected static string GetMe10Error(System.IO.FileInfo errorFile) {
            using (System.IO.StreamReader reader = new System.IO.StreamReader(errorFile.FullName)) {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    if (line.StartsWith(ERROR_MSG_PREFIX)) {
                        return line.Substring(ERROR_MSG_PREFIX.Length);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Copies desc.csl, part.csl and doc.csl from the data directory to the output directory
        /// under the same names.
        /// </summary>
        private static void CopyOSMMMetadata(System.IO.DirectoryInfo dataDirectory, System.IO.DirectoryInfo outputDirectory) {
            string[] fileNames = new string[]{"desc.csl", "part.csl", "doc.csl"};
            for (int i = 0; i < fileNames.Length; i++) {
                System.IO.FileInfo source = GalbeRel.AutomationCore.Utilities.FileUtilities.FileInfo(dataDirectory, fileNames[i]);
                System.IO.FileInfo target = GalbeRel.AutomationCore.Utilities.FileUtilities.FileInfo(outputDirectory, fileNames[i]);
                GalbeRel.AutomationCore.Utilities.FileUtilities.Copy(source, target);
            }
        }
        protected static readonly string ERROR_MSG_PREFIX = "Error message : ";
        protected static readonly string NO_LICENSE_MESSAGE = "NO_LICENSE";
    }
    public class DraftingJobWorker : AbstractDraftingJobWorker {
        public DraftingJobWorker() {
        }
        protected override System.Collections.Generic.List<string> DefaultSupportedJobTypes {
            get {
                return GalbeRel.AutomationCore.Utilities.Lists.Create<string>(new string[]{DraftingJobTypeConfiguration.JOB_TYPE});
            }
        }
    }
}
namespace GalbeRel.JobServer.Standalone {
    /// <summary>
    /// Expands a startup script template by passing each line through the environment's variable
    /// substitution. By default variables are delimited with '%'.
    /// </summary>
    public class ScriptGenerator {
        private System.IO.DirectoryInfo inputDirectory;
        private JobIndexXml indexXml;
        private char variableDelimiter;
        public ScriptGenerator(System.IO.DirectoryInfo inputDirectory, JobIndexXml indexXml) : this(inputDirectory, indexXml, '%') {
        }
        public ScriptGenerator(System.IO.DirectoryInfo inputDirectory, JobIndexXml indexXml, char variableDelimiter) {
            this.inputDirectory = inputDirectory;
            this.indexXml = indexXml;
            this.variableDelimiter = variableDelimiter;
        }
        protected System.IO.DirectoryInfo InputDirectory {
            get {
                return inputDirectory;
            }
        }
        protected JobIndexXml IndexXml {
            get {
                return indexXml;
            }
        }
        /// <summary>
        /// Returns null when there is no template, the template is empty, or any I/O step throws.
        /// Otherwise it returns the written script. When the template and the script share a path,
        /// the output goes to a temporary file first, because opening the writer would truncate the
        /// template before it had been read.
        /// </summary>
        public System.IO.FileInfo CreateScript(ApplicationEnvironment environment) {
            System.IO.FileInfo template = GetStartScriptTemplate();
            if (template == null) {
                return null;
            }
            System.IO.FileInfo script = GetStartScript();
            GalbeRel.AutomationCore.Logging.Logger.Information("Creating script '" + script.Name + "' from template '" + template.Name + "'");
            string targetPath = script.FullName;
            if (template.FullName.Equals(script.FullName)) {
                targetPath = System.IO.Path.GetTempFileName();
            }
            try {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(template.FullName, true)) {
                    // Peek serves two purposes. It detects an empty template, and it forces the
                    // reader to inspect the byte order mark, so CurrentEncoding below reflects the
                    // template's real encoding and the output is written the same way.
                    if (reader.Peek() < 0) {
                        return null;
                    }
                    System.Text.Encoding encoding = reader.CurrentEncoding;
                    using (System.IO.StreamWriter writer = new System.IO.StreamWriter(targetPath, false, encoding)) {
                        string line;
                        while ((line = reader.ReadLine()) != null) {
                            string appliedLine = environment.Apply(line, variableDelimiter);
                            writer.WriteLine(appliedLine);
                        }
                    }
                }
                // The temporary file is copied over the script with overwrite on, then deleted.
                // This happens only in the case where the template was rewritten in place.
                if (!targetPath.Equals(script.FullName)) {
                    System.IO.FileInfo tempFile = new System.IO.FileInfo(targetPath);
                    tempFile.CopyTo(script.FullName, true);
                    tempFile.Delete();
                }
            } catch (System.Exception exception) {
                GalbeRel.AutomationCore.Logging.Logger.Error(exception.ToString());
                return null;
            }
            return script;
        }
        /// <summary>
        /// Resolves the start script that the job index names inside the script directory. Returns
        /// null with a logged reason if the name is empty, if the path resolves outside the
        /// directory, for example "..\run.bat", or if the file doesn't exist.
        /// </summary>
        public virtual System.IO.FileInfo GetStartScriptTemplate() {
            string scriptName = indexXml.StartupScriptName;
            if (GalbeRel.AutomationCore.Utilities.Strings.IsEmpty(scriptName)) {
                GalbeRel.AutomationCore.Logging.Logger.Error("Start script not specified");
                return null;
            }
            System.IO.DirectoryInfo scriptDirectory = JobWorkerUtilities.GetScriptDirectory(inputDirectory, indexXml);
            System.IO.FileInfo template = GalbeRel.AutomationCore.Utilities.FileUtilities.FileInfo(scriptDirectory, scriptName);
            if (!IsInsideDirectory(scriptDirectory, template)) {
                GalbeRel.AutomationCore.Logging.Logger.Error("Startup script " + scriptName + " is not located in the script directory");
                return null;
            }
            if (!GalbeRel.AutomationCore.Utilities.FileUtilities.Exists((System.IO.FileSystemInfo)template)) {
                GalbeRel.AutomationCore.Logging.Logger.Error("Startup script " + scriptName + " not found in job archive");
                return null;
            }
            return template;
        }
        /// <summary>
        /// By default the script is written back over its own template. Subclasses can return a
        /// separate target.
        /// </summary>
        protected virtual System.IO.FileInfo GetStartScript() {
            return GetStartScriptTemplate();
        }
        /// <summary>
        /// Appending the separator keeps a sibling folder from passing the check. Without it,
        /// "C:\scripts2\a.m" would start with "C:\scripts". GetFullPath resolves ".." segments
        /// before the comparison, and the comparison ignores case.
        /// </summary>
        private static bool IsInsideDirectory(System.IO.DirectoryInfo directory, System.IO.FileInfo @file) {
            if (directory == null || @file == null) {
                return false;
            }
            string basePath = System.IO.Path.GetFullPath(directory.FullName);
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) {
                basePath += System.IO.Path.DirectorySeparatorChar;
            }
            return System.IO.Path.GetFullPath(@file.FullName).StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
namespace GalbeRel.JobServer.Standalone.Drafting {
    /// <summary>
    /// Writes the expanded drafting script to startup.m in the script directory, so the template
    /// itself stays untouched.
    /// </summary>
    internal class DraftingScriptGenerator : ScriptGenerator {
        public DraftingScriptGenerator(System.IO.DirectoryInfo inputDirectory, JobIndexXml indexXml) : base(inputDirectory, indexXml) {
        }
        protected override System.IO.FileInfo GetStartScript() {
            System.IO.DirectoryInfo scriptDirectory = JobWorkerUtilities.GetScriptDirectory(InputDirectory, IndexXml);
            return GalbeRel.AutomationCore.Utilities.FileUtilities.FileInfo(scriptDirectory, "startup.m");
        }
    }
    [System.Serializable]
    public class DraftingJobTypeConfiguration : JobTypeConfiguration {
        /// <summary>
        /// Plain drafting jobs may run up to 3600 seconds, with one instance at a time.
        /// </summary>
        public DraftingJobTypeConfiguration() : base(JOB_TYPE, 3600, 1) {
        }
        public static readonly string JOB_TYPE = "drafting";
    }
}
namespace GalbeRel.JobServer.Standalone.Generic {
    [System.Serializable]
    public class GenericJobTypeConfiguration : JobTypeConfiguration {
        /// <summary>
        /// With no arguments the type is "generic". The other constructor accepts any type with a
        /// 600-second runtime and the default concurrency of 5.
        /// </summary>
        public GenericJobTypeConfiguration() : this(JOB_TYPE) {
        }
        public GenericJobTypeConfiguration(string jobType) : base(jobType, 600) {
        }
        public static readonly string JOB_TYPE = "generic";
    }
    /// <summary>
    /// Runs the job's own startup script as the executable. Completion is signalled by deletion of
    /// the semaphore file, not by the process exiting.
    /// </summary>
    public class GenericJobWorker : AbstractApplicationJobWorker {
        private GalbeRel.AutomationCore.FileShare.FileSystemWatcher semaphoreFileWatcher;
        /// <summary>
        /// The watcher is disposed before the base disposal. That stops deletion callbacks from
        /// arriving after teardown starts.
        /// </summary>
        protected override void DoDispose() {
            if (semaphoreFileWatcher != null) {
                ((GalbeRel.AutomationCore.AbstractDisposable2)semaphoreFileWatcher).Dispose();
                semaphoreFileWatcher = null;
            }
            base.DoDispose();
        }
        protected override System.Collections.Generic.List<string> DefaultSupportedJobTypes {
            get {
                // Declares no job types of its own, so every supported type has to come from
                // configuration.
                return new System.Collections.Generic.List<string>();
            }
        }
        protected override System.Collections.Generic.List<string> DefaultRequiredResourceTypes {
            get {
                return GalbeRel.AutomationCore.Utilities.Lists.Create<string>(new string[]{GenericResourceConfiguration.RESOURCE_TYPE});
            }
        }
        /// <summary>
        /// The startup script itself becomes the executable. Returns null when the index names no
        /// script, when the name resolves outside the script directory, or when the file is
        /// missing.
        /// </summary>
        protected override System.IO.FileInfo GetProcessExecutable(ResourceConfiguration resourceConfiguration) {
            string scriptName = IndexXml.StartupScriptName;
            if (scriptName != null) {
                System.IO.DirectoryInfo scriptDirectory = JobWorkerUtilities.GetScriptDirectory(WorkInputDirectory, IndexXml);
                System.IO.FileInfo script = GalbeRel.AutomationCore.Utilities.FileUtilities.FileInfo(scriptDirectory, scriptName);
                if (!IsInsideDirectory(scriptDirectory, script)) {
                    GalbeRel.AutomationCore.Logging.Logger.Error("Startup script " + scriptName + " is not located in the script directory");
                    return null;
                }
                if (GalbeRel.AutomationCore.Utilities.FileUtilities.Exists((System.IO.FileSystemInfo)script)) {
                    return script;
                }
                GalbeRel.AutomationCore.Logging.Logger.Error("Startup script " + scriptName + " not found in job archive");
            }
            return null;
        }
        /// <summary>
        /// The semaphore file is created before the watcher is attached, so the watcher only sees a
        /// deletion that happens after the job has started.
        /// </summary>
        protected override JobServerError BeforeApplicationStart(ApplicationEnvironment environment) {
            System.IO.FileInfo semaphoreFile = SemaphoreFile;
            JobWorkerUtilities.CreateSemaphoreFile(semaphoreFile);
            semaphoreFileWatcher = GalbeRel.AutomationCore.FileShare.FileSystemWatcher.CreateInstance(semaphoreFile.Directory, semaphoreFile.Name);
            semaphoreFileWatcher.AddDeletedListener(new GalbeRel.AutomationCore.FileShare.DeletedListener(OnSemaphoreFileDeleted));
            return base.BeforeApplicationStart(environment);
        }
        /// <summary>
        /// Runs when the semaphore file is deleted. If an error file exists, its first line becomes
        /// the application error message, which may be null. Otherwise the base finish logic runs
        /// from here instead of on process exit.
        /// </summary>
        private void OnSemaphoreFileDeleted(object source, string path) {
            if (GalbeRel.AutomationCore.Utilities.FileUtilities.Exists((System.IO.FileSystemInfo)ErrorFile)) {
                string errorMessage = ReadFirstLine(ErrorFile);
                JobFailed(JobServerError.Create(ErrorCode.ApplicationError, new object[]{errorMessage}));
                return;
            }
            base.AfterApplicationFinish();
        }
        /// <summary>
        /// Left empty on purpose so that process exit doesn't finish the job. Completion goes
        /// through OnSemaphoreFileDeleted instead.
        /// </summary>
        protected override void AfterApplicationFinish() {
        }
        /// <summary>
        /// Returns the file's first line, or null when the file is empty or can't be read. Read
        /// errors are logged, not thrown.
        /// </summary>
        private static string ReadFirstLine(System.IO.FileInfo @file) {
            string line = null;
            try {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(@file.FullName, true)) {
                    line = reader.ReadLine();
                }
            } catch (System.Exception exception) {
                GalbeRel.AutomationCore.Logging.Logger.Error(exception);
            }
            if (line == null) {
                return null;
            }
            return line;
        }
        /// <summary>
        /// Uses the same containment test as the script generator. The trailing separator stops a
        /// sibling folder sharing the prefix from passing, and both paths are normalised with
        /// GetFullPath.
        /// </summary>
        private static bool IsInsideDirectory(System.IO.DirectoryInfo directory, System.IO.FileInfo @file) {
            if (directory == null || @file == null) {
                return false;
            }
            string basePath = System.IO.Path.GetFullPath(directory.FullName);
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) {
                basePath += System.IO.Path.DirectorySeparatorChar;
            }
            return System.IO.Path.GetFullPath(@file.FullName).StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase);
        }
        public GenericJobWorker() {
        }
    }
}
namespace GalbeRel.JobServer.Standalone {
    [System.Serializable]
    public class ResourceConfiguration : GalbeRel.AutomationCore.Configuration.AbstractKeyedConfiguration {
        private System.Collections.Generic.List<string> supportedVersions;
        private int maxNumberConcurrentInstances;
        private string executable;
        private string arguments;
        private string workingDirectory;
        private string customizationFile;
        private GalbeRel.AutomationCore.EnvironmentVariables environmentVariables;
        private bool verbose;
        private ExecutableInfo executableInfo;
        private System.IO.FileInfo customizationFileInfo;
        public ResourceConfiguration() : this((string)null) {
        }
        public ResourceConfiguration(string resourceType) : this(resourceType, 1) {
        }
        public ResourceConfiguration(string resourceType, int maxNumberConcurrentInstances) : base(resourceType) {
            this.maxNumberConcurrentInstances = maxNumberConcurrentInstances;
            environmentVariables = new GalbeRel.AutomationCore.EnvironmentVariables();
            verbose = true;
        }
        protected virtual System.Collections.Generic.List<string> DefaultSupportedVersions {
            get {
                return null;
            }
        }
        /// <summary>
        /// Fills SupportedVersions from the subclass default, which is null in this base class.
        /// </summary>
        public void InitializeDefaults() {
            supportedVersions = DefaultSupportedVersions;
        }
        public string ResourceType {
            get {
                return base.Key;
            }
            set {
                base.Key = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItem("Version")]
        public System.Collections.Generic.List<string> SupportedVersions {
            get {
                return supportedVersions;
            }
            set {
                supportedVersions = value;
            }
        }
        public int MaxNumberConcurrentInstances {
            get {
                return maxNumberConcurrentInstances;
            }
            set {
                maxNumberConcurrentInstances = value;
            }
        }
        public string Executable {
            get {
                return executable;
            }
            set {
                executable = value;
            }
        }
        public string Arguments {
            get {
                return arguments;
            }
            set {
                arguments = value;
            }
        }
        public string CustomizationFile {
            get {
                return customizationFile;
            }
            set {
                customizationFile = value;
            }
        }
        public string WorkingDirectory {
            get {
                return workingDirectory;
            }
            set {
                workingDirectory = value;
            }
        }
        [System.Xml.Serialization.XmlArrayItem("Variable")]
        public GalbeRel.AutomationCore.EnvironmentVariables EnvironmentVariables {
            get {
                return environmentVariables;
            }
            set {
                environmentVariables = value;
            }
        }
        public bool Verbose {
            get {
                return verbose;
            }
            set {
                verbose = value;
            }
        }
        /// <summary>
        /// On migration from any earlier version, replaces the stored version list with the current
        /// defaults when the two differ. It returns true only when that replacement happened. A
        /// null fromVersion leaves the list unchanged.
        /// </summary>
        public override bool Update(System.Version fromVersion) {
            bool updated = false;
            if (fromVersion != null) {
                System.Collections.Generic.List<string> defaultVersions = DefaultSupportedVersions;
                if (!GalbeRel.AutomationCore.Utilities.Lists.Equals<string>(supportedVersions, defaultVersions)) {
                    supportedVersions = defaultVersions;
                    updated = true;
                }
            }
            return updated;
        }
        public System.IO.DirectoryInfo WorkingDirectoryInfo {
            get {
                return GalbeRel.AutomationCore.Utilities.FileUtilities.DirectoryInfo(workingDirectory);
            }
        }
        /// <summary>
        /// An explicitly configured executable that exists wins. If the configured file is missing
        /// or no path is set, it falls back to searching the supported versions. Exceptions are
        /// logged and produce null.
        /// </summary>
        private ExecutableInfo CreateExecutableInfo() {
            try {
                System.IO.FileInfo executableFile = GalbeRel.AutomationCore.Utilities.FileUtilities.FileInfo(executable);
                if (executableFile != null) {
                    if (executableFile.Exists) {
                        return new ExecutableInfo(executableFile);
                    }
                    GalbeRel.AutomationCore.Logging.Logger.Warning("Configured executable '" + executableFile.FullName + "' doesn't exist");
                }
                return GetExecutableInfo();
            } catch (System.Exception exception) {
                GalbeRel.AutomationCore.Logging.Logger.Error(exception.ToString());
                return null;
            }
        }
        /// <summary>
        /// The result is computed on first access and cached under a lock. A null result isn't
        /// cached, so the lookup runs again on every later access until an executable is found.
        /// </summary>
        public ExecutableInfo ExecutableInfo {
            get {
                lock (this) {
                    if (executableInfo == null) {
                        executableInfo = CreateExecutableInfo();
                    }
                    return executableInfo;
                }
            }
        }
        public string UsedVersion {
            get {
                ExecutableInfo info = this.ExecutableInfo;
                if (info == null) {
                    return null;
                }
                return info.ProductVersion;
            }
        }
        /// <summary>
        /// Resolved once from the configured path and cached. It is retried while the resolution
        /// still yields null.
        /// </summary>
        public System.IO.FileInfo CustomizationFileInfo {
            get {
                lock (this) {
                    if (customizationFileInfo == null) {
                        customizationFileInfo = GalbeRel.AutomationCore.Utilities.FileUtilities.FileInfo(customizationFile);
                    }
                    return customizationFileInfo;
                }
            }
        }
        protected virtual string GetInternalVersion(string productVersion) {
            return null;
        }
        protected virtual System.IO.FileInfo GetExecutable(string version) {
            return null;
        }
        /// <summary>
        /// Tries the versions in list order and returns the first whose executable file exists. A
        /// missing internal version only logs a warning and still produces an ExecutableInfo.
        /// Returns null if the list is null or no candidate exists.
        /// </summary>
        private ExecutableInfo GetExecutableInfo() {
            if (supportedVersions != null) {
                foreach (string version in supportedVersions) {
                    System.IO.FileInfo executableFile = GetExecutable(version);
                    if (executableFile != null) {
                        if (executableFile.Exists) {
                            string internalVersion = GetInternalVersion(version);
                            if (internalVersion == null) {
                                GalbeRel.AutomationCore.Logging.Logger.Warning("Couldn't determine internal version for " + ResourceType + " - " + version);
                            }
                            return new ExecutableInfo(executableFile, version, internalVersion);
                        }
                        GalbeRel.AutomationCore.Logging.Logger.Warning("Executable '" + executableFile.FullName + "' doesn't exist");
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Available means an executable was found and its info reports itself valid.
        /// </summary>
        public virtual bool IsResourceAvailable() {
            ExecutableInfo info = this.ExecutableInfo;
            if (info == null) {
                return false;
            }
            return info.IsValid();
        }
        public static readonly string V17_0 = "17.0";
        public static readonly string V18_0 = "18.0";
        public static readonly string V18_1 = "18.1";
        public static readonly string V19_0 = "19.0";
        public static readonly string V20_0 = "20.0";
        public static readonly string V20_1 = "20.1";
        public static readonly string V20_2 = "20.2";
        public static readonly string V20_3 = "20.3";
        public static readonly string V20_4 = "20.4";
        public static readonly string V20_5 = "20.5";
        public static readonly string V20_6 = "20.6";
        public static readonly string V20_7 = "20.7";
    }
}
namespace GalbeRel.JobServer.Standalone.Generic {
    [System.Serializable]
    public class GenericResourceConfiguration : ResourceConfiguration {
        /// <summary>
        /// Allows five concurrent instances and always reports itself available. The generic
        /// worker's script needs no installed product.
        /// </summary>
        public GenericResourceConfiguration() : base(RESOURCE_TYPE, 5) {
        }
        public override bool IsResourceAvailable() {
            return true;
        }
        public static readonly string RESOURCE_TYPE = "Generic";
    }
}
namespace GalbeRel.JobServer.Standalone {
    /// <summary>
    /// An ordered collection of job worker configurations. It offers the same constructors as the
    /// job type set.
    /// </summary>
    public class JobWorkerConfigurationSet : GalbeRel.AutomationCore.Collections.OrderedSet<JobWorkerConfiguration> {
        public JobWorkerConfigurationSet() {
        }
        public JobWorkerConfigurationSet(System.Collections.Generic.List<JobWorkerConfiguration> configurations) : base(configurations) {
        }
        public JobWorkerConfigurationSet(JobWorkerConfigurationSet configurations) : base((GalbeRel.AutomationCore.Collections.OrderedSet<JobWorkerConfiguration>)configurations) {
        }
    }
}
