using System;
using System.ServiceProcess;

using GalbeRel.AutomationCore.Logging;
using System.Diagnostics;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Services
{
	/// <summary>
	/// This abstract base class handles the start and stop
	/// routines for your automation service. Make sure to implement
	/// <see cref="InitializeComponents"/>, <see cref="StartComponents"/> and
	/// <see cref="DisposeComponents"/>.
	/// </summary>
	public abstract class AbstractAutomationServiceServer<C> : AbstractDisposable2, IAutomationServiceServer
	{
		// server instance
		private C configuration;

		private string serviceName;
		private string displayName;
		/// <summary>
		/// Changed only under lock(this) in Start and Stop. IsRunning reads it without the lock.
		/// </summary>
		private bool isRunning;

		#region Constructor

		/// <summary>
		/// Creates an instance with the specified name.
		/// </summary>
		/// <param name="serviceName">name of the service</param>
		/// <param name="displayName">display name used in configuration tools</param>
		/// <param name="configuration">configuration service uses</param>
		protected AbstractAutomationServiceServer(string serviceName, string displayName, C configuration)
		{
			this.serviceName = serviceName;
			this.displayName = displayName;
			this.configuration = configuration;
		}
		#endregion Constructor

		#region Methods

		/// <summary>
		/// Implement this method in your automation service to initialize the
		/// needed server instances with the given configuration.
		/// </summary>
		/// <param name="configuration">configuration</param>
		protected abstract bool InitializeComponents(C configuration);

		/// <summary>
		/// Implement this method in your automation service to start the services
		/// needed server instances.
		/// </summary>
		protected abstract bool StartComponents();

		/// <summary>
		/// Implement this method in your automation service to dispose the services
		/// needed server instances.
		/// </summary>
		protected abstract void DisposeComponents();

		/// <summary>
		/// Starts the application
		/// </summary>
		public bool Start()
		{
			lock(this) {
				if(isRunning) {
					Logger.Warning("Trying to start '" + serviceName + "' although it's already running");
					// A repeated Start is logged and reported as success without reinitializing.
					return true;
				}

				// start
				bool initialized = false;
				try {
					// log
					Logger.Information("Starting " + serviceName);

					// initialize
					if(InitializeComponents(configuration) == false) {
						Logger.Error("Couldn't initialize components of '" + serviceName + "'");
						// DisposeComponents is not called on this path, so anything
						// InitializeComponents allocated before failing is left to it.
						return false;
					}

					// From here on, components exist, and every failure path must dispose them.
					initialized = true;

					// start
					if(!StartComponents()) {
						// Cleared before disposing so the catch below does not dispose a second
						// time if DisposeComponents throws.
						initialized = false;
						DisposeComponents();
						return false;
					}
				}
				catch(Exception e) {
					Logger.Error(e.ToString());
					// Exceptions thrown after initialization dispose the components. Exceptions
					// thrown during InitializeComponents do not.
					if(initialized) {
						try {
							DisposeComponents();
						}
						catch(Exception disposeException) {
							Logger.Error(disposeException.ToString());
						}
					}
					return false;
				}
				// Set only after both steps succeed. Every failure leaves the server stopped.
				this.isRunning = true;
			}

			return true;
		}

		/// <summary>
		/// Stops the application gracefully.
		/// </summary>
		public void Stop()
		{
			lock(this) {
				if(!isRunning) {
					Logger.Warning("Trying to stop '" + serviceName + "' although it's not running");
					return;
				}

				// log
				Logger.Information("Stopping " + serviceName);

				// dispose
				try {
					DisposeComponents();
				}
				catch(Exception e) {
					Logger.Error(e.ToString());
				}
				// Cleared even when DisposeComponents throws, so a later Start initializes again.
				this.isRunning = false;
			}
		}
		#endregion Methods

		#region Properties

		/// <returns>the internal service name</returns>
		public string ServiceName
		{
			get { return serviceName; }
		}

		/// <returns>the formatted service name suitable for display</returns>
		public string DisplayName
		{
			get { return displayName; }
		}

		/// <returns>whether the service is running</returns>
		public bool IsRunning
		{
			get { return isRunning; }
		}

		/// <returns>the configuration</returns>
		public virtual C Configuration
		{
			get { return configuration; }
		}

		#endregion Properties

		#region ManagementService

		protected override void DoDispose()
		{
			// we want to make sure our application has been stopped before we actually destroy it
			if(isRunning) {
				// Stop takes the lock and checks isRunning again, so a concurrent Stop between
				// here and the call only logs a warning.
				Stop();
			}
		}

		public virtual Version GetVersion()
		{
			return VersionUtilities.GetCallingAssemblyVersion();
		}

		public virtual ApplicationInfo GetApplicationInfo()
		{
			return new ApplicationInfo(this.DisplayName, GetVersion());
		}

		public virtual Logging.EventLog EventLog
		{
			get { return Logger.GetInstance().EventLog; }
		}

		public virtual bool ClearEventLog()
		{
			return Logger.GetInstance().ClearEventLog();
		}

		public void SetTraceLevel(TraceLevel traceLevel)
		{
			Logger.GetInstance().SetTraceLevel(traceLevel);
		}

		#endregion
	}
}
