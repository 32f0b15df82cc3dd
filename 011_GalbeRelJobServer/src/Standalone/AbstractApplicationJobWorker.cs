/*
 * Runs a standalone job as an external process described by the worker's main resource
 * configuration. DoExecuteJob builds the environment and lets the application manager obtain an
 * application. It then subscribes to that application's disposal and starts it, so a null result
 * only means the start succeeded. Completion is reported later: when the application is disposed,
 * OnApplicationDisposed calls AfterApplicationFinish, which by default runs JobFinished. Kill,
 * dispose and the disposal callback all touch the shared application field, and lock(this) keeps
 * them from racing.
 */
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Standalone.ApplicationManager;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace GalbeRel.JobServer.Standalone
{
    public abstract class AbstractApplicationJobWorker : AbstractStandaloneJobWorker, IApplicationFactory, IApplicationStatusChanged
    {
        private IApplicationManager applicationManager;
        /// <summary>
        /// Holds the application started by DoExecuteJob; it is set to null when that application
        /// is disposed or killed, or when the worker is disposed.
        /// </summary>
        private IApplication application;

        #region Constructor

        protected AbstractApplicationJobWorker()
        { }

        internal IApplicationManager ApplicationManager
        {
            get
            {
                return this.applicationManager;
            }
            set
            {
                this.applicationManager = value;
            }
        }

        #endregion 

        #region Dispose

        protected override void DoDispose()
        {
            // An application still attached to an unfinished job is killed, and the warning is
            // logged only when Kill reports that it stopped something.
            if ((Job != null) && (Job.Status != JobStatus.Finished))
            {
                if (KillProcessIfNecessary())
                    Logger.Warning("Unexpected running process when disposing job " + Job.Name);
            }

            this.application = null;

            base.DoDispose();
        }

        private bool KillProcessIfNecessary()
        {
            bool killed = false;
            lock (this)
            {
                if (this.application != null)
                {
                    // Unsubscribing before Kill means a disposal raised by the kill does not reach
                    // OnApplicationDisposed, so the job is not reported as finished.
                    application.DisposedEvent -= OnApplicationDisposed;
                    killed = application.Kill();
                    application = null;
                }
            }
            return killed;
        }

        #endregion 

        #region Controlling

        public override bool Kill()
        {
            bool killed;
            // KillProcessIfNecessary takes the same lock again, which works because Monitor locks
            // are re-entrant for the owning thread. Holding the lock across both calls keeps the
            // disposal callback from running in between.
            lock (this)
            {
                KillProcessIfNecessary();
                killed = base.Kill();
            }
            return killed;
        }

        #endregion 

        #region Execution environment

        protected virtual ResourceConfiguration GetMainResourceConfiguration()
        {
            // for now, simply select first required configuration as main configuration
            return this.RequiredResources[0];
        }

        protected string GetProductVersion()
        {
            ResourceConfiguration resourceConfiguration = GetMainResourceConfiguration();
            List<string> supportedVersions = resourceConfiguration?.SupportedVersions;
            // Returns the first supported version listed for the main resource; a null resource
            // configuration is passed on as a null list.
            return Lists.Get(supportedVersions, 0);
        }

        protected override void AddVariables(ApplicationEnvironment environment)
        {
            base.AddVariables(environment);

            ResourceConfiguration resourceConfiguration = this.GetMainResourceConfiguration();
            EnvironmentVariables environmentVariables = resourceConfiguration?.EnvironmentVariables;
            // Configured variables are added after the base worker's variables.
            if (environmentVariables != null)
            {
                foreach(EnvironmentVariable variable in environmentVariables)
                    environment.AddVariable(variable.Key, variable.Value);
            }
        }

        #endregion

        #region Job running 

        protected virtual FileInfo GetProcessExecutable(ResourceConfiguration resourceConfiguration)
        {
            ExecutableInfo executable = resourceConfiguration?.ExecutableInfo;
            if (executable == null)
                return null;

            return executable.Executable;
        }

        /// <summary>
        /// An explicitly configured working directory wins; otherwise the executable's folder is
        /// used. For example, an executable at tools\app.exe with no configured directory runs in
        /// tools. A null result leaves WorkingDirectory unset.
        /// </summary>
        protected virtual DirectoryInfo GetProcessWorkingDirectory(ResourceConfiguration resourceConfiguration)
        {
            DirectoryInfo workDirectory = resourceConfiguration?.WorkingDirectoryInfo;
            if (workDirectory != null)
                return workDirectory;

            FileInfo executable = GetProcessExecutable(resourceConfiguration);
            if (executable == null)
                return null;

            return executable.Directory;
        }

        /// <summary>
        /// Joins subclass arguments and configured arguments with one space, relying on C# treating
        /// a null string as empty in +=. With "-batch" and "-v" the result is "-batch -v", and with
        /// only "-v" it is "-v". With neither it stays null, and CreateApplication then leaves
        /// Arguments unset.
        /// </summary>
        private string GetAllProcessArguments(ResourceConfiguration resourceConfiguration)
        {
            string args = null;

            string additionalArgs = GetProcessArguments(resourceConfiguration);
            if (!Strings.IsEmpty(additionalArgs))
                args += additionalArgs;

            string configuredArgs = resourceConfiguration?.Arguments;
            if (!Strings.IsEmpty(configuredArgs))
            {
                if (args != null)
                    args += " ";
                args += configuredArgs;
            }

            return args;
        }

        protected virtual string GetProcessArguments(ResourceConfiguration resourceConfiguration)
        {
            return null;
        }

        protected virtual bool GetProcessUseShellExecute()
        {
            return false;
        }

        public virtual IApplication CreateApplication(ApplicationEnvironment environment)
        {
            ResourceConfiguration resourceConfiguration = this.GetMainResourceConfiguration();
            FileInfo executable = GetProcessExecutable(resourceConfiguration);
            // A missing executable is logged and yields null instead of an application.
            if (executable == null)
            {
                Logger.Error("No Executable for '" + this.Job.Name + "'");
                return null;
            }

            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = executable.FullName;

            string args = GetAllProcessArguments(resourceConfiguration);
            if (args != null)
                info.Arguments = args;

            DirectoryInfo workDirectory = GetProcessWorkingDirectory(resourceConfiguration);
            if (workDirectory != null)
                info.WorkingDirectory = workDirectory.FullName;

            info.UseShellExecute = GetProcessUseShellExecute();

            if (!info.UseShellExecute)
            {
                // Modifying environment variables only happens if UseShellExecute == false (http://msdn.microsoft.com/en-us/library/system.diagnostics.processstartinfo.environmentvariables.aspx)
                environment.WriteToLocalEnvironment(info.EnvironmentVariables);
            }
            else // legacy behavior, try to write them into System!
            {
                environment.WriteToGlobalEnvironment();
            }

            return new SingleJobApplication(info);
        }

        private void OnApplicationDisposed(object disposedApplication)
        {
            // Clearing the field under the lock stops Kill from acting on an application that is
            // already gone, and a job marked Killed returns here so it is not reported as
            // finished.
            lock(this)
            {
                this.application = null;
                if (Job.Status == JobStatus.Killed)
                    return;
            }
            try
            {
                // Runtime is measured from the job's start date to now and truncated to whole
                // seconds, so 95.7 s is logged as 95.
                TimeSpan runtime = DateTime.Now - Job.StartDate;

                Logger.Information("Process for " + Job.Name + " finished - Runtime (seconds) : " + (int)runtime.TotalSeconds);
                AfterApplicationFinish();
                
            }
            catch (Exception e)
            {
                // Exceptions from the finish handling are only logged, because this event handler
                // has no caller to return an error to.
                Logger.Error(e.ToString());
            }
        }

        protected virtual JobServerError BeforeApplicationStart(ApplicationEnvironment environment)
        {
            return null;
        }

        protected virtual JobServerError AfterApplicationStart()
        {
            return null;
        }

        protected virtual void AfterApplicationFinish()
        {
            // By default this packs the output and sets the job to Finished, or to Failed when
            // packing fails.
            JobFinished();
        }

        protected override JobServerError DoExecuteJob()
        {
            JobServerError error = null;

            try
            {
                ApplicationEnvironment environment = GetApplicationEnvironment();

                // A non-null error from this hook stops the start before any application is
                // obtained.
                error = BeforeApplicationStart(environment);
                if (error != null)
                    return error;

                this.application = applicationManager.GetApplication(this, environment); // Calls CreateApplication Internal
                if (this.application == null)
                    return JobServerError.Create(ErrorCode.RunProcessFailed, Singleton<LocalHost>.GetInstance().GetHostName());

                // Subscribing before RunJob means a disposal during or right after the start still
                // reaches OnApplicationDisposed.
                this.application.DisposedEvent += OnApplicationDisposed;
                if (!this.application.RunJob(this.Job))
                    return JobServerError.Create(ErrorCode.RunProcessFailed, Singleton<LocalHost>.GetInstance().GetHostName());

                error = AfterApplicationStart();
                if (error != null)
                    return error;
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                return JobServerError.InternalError;
            }

            // Null here means the process was started, not that the job is done; completion
            // arrives through OnApplicationDisposed.
            return null;
        }
        #endregion

        #region IApplicationStatusChanged implementation

        /// <summary>
        /// Progress and running notices from the application are passed on to the base worker's
        /// reporting.
        /// </summary>
        public void ApplicationProgressed(int progress)
        {
            JobProgressChanged(progress);
        }

        public void ApplicationRunning()
        {
            JobStatusChanged(JobStatus.Running);
        }

        #endregion
    }
}
