/*
 * Runs a job as an external process managed through an application manager. DoExecuteJob builds
 * the environment and calls the BeforeApplicationStart hook. It then asks the manager for an
 * application, passing itself as the factory whose CreateApplication builds the process start
 * info. Next it subscribes to DisposedEvent, runs the job and calls AfterApplicationStart.
 * Completion is reported later: when the application is disposed, OnApplicationDisposed logs the
 * runtime and calls AfterApplicationFinish, which by default packs the output via JobFinished. The
 * application field is shared by the worker thread, Kill, DoDispose and the disposed callback, and
 * its updates in Kill, DoDispose and the callback are guarded by lock(this).
 */
using System;
using System.Diagnostics;
using System.IO;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;

using GalbeRel.JobServer.Standalone.ApplicationManager;

namespace GalbeRel.JobServer.Standalone
{
	/// <summary>
	/// Base class for job workers that execute a job in a separate external application.
	/// It uses an ApplicationManager for lifetime management and process control, especially
	/// for killing processes after some predefined timeout.
	/// </summary>
	public abstract class AbstractApplicationJobWorker : AbstractStandaloneJobWorker, IApplicationFactory, IApplicationStatusChanged
	{
		#region Factory interface

		/// <summary>
		/// Must be set before DoExecuteJob runs, which calls it without a null check.
		/// </summary>
		private IApplicationManager applicationManager;
		internal IApplicationManager ApplicationManager
		{
			get { return this.applicationManager; }
			set { this.applicationManager = value; }
		}
		#endregion

		/// <summary>
		/// The running application; null before start, after a kill or disposal, and once its
		/// disposed callback has arrived.
		/// </summary>
		private IApplication application;

		protected AbstractApplicationJobWorker()
		{ }
		
		protected override void DoDispose()
		{
			if (this.Job != null)
			{
				// NOTE: KillProcess must not be done for successful jobs !
				// Those are processes shut down nicely by themselves in order to save their state.
				if (this.Job.Status != JobStatus.Finished)
				{
					// True only when a live application was still present and was killed, which is
					// logged as unexpected.
					if (KillProcessIfNecessary())
					{
						Logger.Warning("Unexpected running process when disposing job " + this.Job.Name);
					}
				}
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
					// Unsubscribing first keeps OnApplicationDisposed from running for an
					// application that this worker killed itself.
					this.application.DisposedEvent -= this.OnApplicationDisposed;
					killed = this.application.Kill();
					this.application = null;
				}
			}

			return killed;
		}

		public override bool Kill()
		{
			// Holding the lock across both steps keeps OnApplicationDisposed from running between
			// the kill and the failure report.
			lock (this)
			{
				this.KillProcessIfNecessary();
				return base.Kill();
			}
		}

		protected virtual ResourceConfiguration GetMainResourceConfiguration()
		{
			// The main resource is taken as the first entry of RequiredResources.
			return this.RequiredResources[0];
		}

		protected string GetProductVersion()
		{
			ResourceConfiguration resourceConfiguration = GetMainResourceConfiguration();
			return Lists.Get(resourceConfiguration != null ? resourceConfiguration.SupportedVersions : null, 0);
		}

		protected override void AddVariables(ApplicationEnvironment environment)
		{
			base.AddVariables(environment);

			// Adds the main resource's configured environment variables after the base ones;
			// nothing is added if there is no resource or no variables.
			ResourceConfiguration resourceConfiguration = GetMainResourceConfiguration();
			EnvironmentVariables envVars = resourceConfiguration != null ? resourceConfiguration.EnvironmentVariables : null;
			if (envVars != null)
			{
				foreach (EnvironmentVariable envVar in envVars)
				{
					environment.AddVariable(envVar.Key, envVar.Value);
				}
			}
		}

		protected virtual FileInfo GetProcessExecutable(ResourceConfiguration resourceConfiguration)
		{
			ExecutableInfo executableInfo = resourceConfiguration != null ? resourceConfiguration.ExecutableInfo : null;
			if (executableInfo == null)
			{
				return null;
			}
			return executableInfo.Executable;
		}

		protected virtual DirectoryInfo GetProcessWorkingDirectory(ResourceConfiguration resourceConfiguration)
		{
			// Uses the configured working directory, otherwise the executable's directory,
			// otherwise null, in which case CreateApplication leaves the start info's default.
			DirectoryInfo workingDirectory = resourceConfiguration != null ? resourceConfiguration.WorkingDirectoryInfo : null;
			if (workingDirectory != null)
			{
				return workingDirectory;
			}

			FileInfo executable = GetProcessExecutable(resourceConfiguration);
			if (executable == null)
			{
				return null;
			}
			return executable.Directory;
		}

		/// <summary>
		/// Joins the derived-class arguments and the configured arguments with one space. Example:
		/// "-batch" and "-v" give "-batch -v", only "-v" gives "-v", and neither gives null.
		/// Appending to a null string works because concatenation treats null as empty.
		/// </summary>
		private string GetAllProcessArguments(ResourceConfiguration resourceConfiguration)
		{
			string s = null;

			// GetProcessArguments is implemented in derived classes
			string args = GetProcessArguments(resourceConfiguration);
			if (!Strings.IsEmpty(args))
			{
				s += args;
			}

			string arguments2 = resourceConfiguration != null ? resourceConfiguration.Arguments : null;
			if (!Strings.IsEmpty(arguments2))
			{
				if (s != null)
				{
					s += " ";
				}
				s += arguments2;
			}

			return s;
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
			ResourceConfiguration mainResourceConfiguration = GetMainResourceConfiguration();
			FileInfo executable = GetProcessExecutable(mainResourceConfiguration);
			if (executable == null)
			{
				Logger.Error("No Executable for '" + this.Job.Name + "'");
				// No executable is configured for the main resource, so no application can be
				// created.
				return null;
			}

			ProcessStartInfo processStartInfo = new ProcessStartInfo();
			processStartInfo.FileName = executable.FullName;

			string arguments = GetAllProcessArguments(mainResourceConfiguration);
			if (arguments != null)
			{
				processStartInfo.Arguments = arguments;
			}

			DirectoryInfo workingDirectory = GetProcessWorkingDirectory(mainResourceConfiguration);
			if (workingDirectory != null)
			{
				processStartInfo.WorkingDirectory = workingDirectory.FullName;
			}

			processStartInfo.UseShellExecute = GetProcessUseShellExecute();

			// It seems that do only set start info environment variables, if we do not use a shell.
			// When using the ProcessStartInfo on a terminal server, it is not allowed to change the environment here.
			if (!processStartInfo.UseShellExecute)
			{
				// ProcessStartInfo.EnvironmentVariables only takes effect when UseShellExecute is
				// false, so shell-executed processes get the variables written globally instead.
				environment.WriteToLocalEnvironment(processStartInfo.EnvironmentVariables);
			}
			else
			{
				environment.WriteToGlobalEnvironment();
			}

			IApplication application = new SingleJobApplication(processStartInfo);
			return application;
		}

		private void OnApplicationDisposed(object disposedApplication)
		{
			lock (this)
			{
				// there might be a killed process for which this method is called later
				this.application = null;

				// The field is cleared first because this callback can come after a kill; a Killed
				// job gets no finish processing.
				if (this.Job.Status == JobStatus.Killed)
				{
					return;
				}
			}

			try
			{
				// The runtime is logged in whole seconds; for example, 90.7 seconds is cast to 90.
				TimeSpan processRuntime = DateTime.Now - this.Job.StartDate;
				Logger.Information("Process for " + this.Job.Name + " finished - Runtime (seconds) : " + (int)processRuntime.TotalSeconds);

				AfterApplicationFinish();
			}
			catch (Exception ex)
			{
				// Exceptions from AfterApplicationFinish are logged and swallowed here, not
				// reported as a job failure.
				Logger.Error(ex.ToString());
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
			// JobFinished packs the output and reports Finished or a failure. Overrides that skip
			// it must report completion themselves.
			JobFinished();
		}

		/// <summary>
		/// Success returns null while the process is still running. The job is not finished yet;
		/// completion arrives through OnApplicationDisposed.
		/// </summary>
		protected override JobServerError DoExecuteJob()
		{
			try
			{
				ApplicationEnvironment environment = GetApplicationEnvironment();

				JobServerError beforeError = BeforeApplicationStart(environment);
				if (beforeError != null)
				{
					return beforeError;
				}

				// Passes this worker as the IApplicationFactory, together with the prepared
				// environment.
				this.application = this.applicationManager.GetApplication(this, environment);
				if (application == null)
				{
					return JobServerError.Create(ErrorCode.RunProcessFailed, Singleton<LocalHost>.GetInstance().GetHostName());
				}

				// Subscribing before RunJob means the disposal of an application that ends during
				// RunJob is not missed.
				this.application.DisposedEvent += this.OnApplicationDisposed;
				if (!application.RunJob(this.Job))
				{
					return JobServerError.Create(ErrorCode.RunProcessFailed, Singleton<LocalHost>.GetInstance().GetHostName());
				}

				JobServerError afterError = AfterApplicationStart();
				if (afterError != null)
				{
					return afterError;
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.ToString());
				return JobServerError.InternalError;
			}

			return null;
		}

		#region IApplicationStatusChanged interface

		public void ApplicationProgressed(int progress)
		{
			// Progress values that are out of order are dropped by JobProgressChanged.
			JobProgressChanged(progress);
		}

		public void ApplicationRunning()
		{
			// A repeated Running notification is ignored because the status is unchanged.
			JobStatusChanged(JobStatus.Running);
		}
		#endregion
	}
}
