/*
 * Base for a service host that moves between stopped and running through Start and Stop, with
 * subclasses supplying the initialize, start and dispose steps for their components. Start and
 * Stop run under a lock on the instance and change isRunning only after their steps finish, so a
 * repeated Start or Stop only logs a warning. Disposing a running server stops it first. The same
 * object answers application-info, event-log and trace-level requests by delegating to the Logger
 * singleton and to VersionUtilities.
 */
using System;
using System.Diagnostics;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Services
{
	public abstract class AbstractAutomationServiceServer<C> : AbstractDisposable2, IAutomationServiceServer
	{
		private C configuration;
		private string serviceName;
		private string displayName;
		private bool isRunning;

		protected abstract bool InitializeComponents(C configuration);
		protected abstract bool StartComponents();
		protected abstract void DisposeComponents();

		protected AbstractAutomationServiceServer(string serviceName, string displayName, C configuration )
		{
			this.serviceName = serviceName;
			this.displayName = displayName;
			this.configuration = configuration;
		}

		#region IAutomationServiceProvider Members

		public bool Start()
		{
			lock( this )
			{
				if( isRunning )
				{
					Logger.Warning( "Trying to start '" + serviceName + "' although it's already running" );
					// A second Start reports success without initializing again.
					return true;
				}

				bool initialized = false;
				try
				{
					Logger.Information( "Starting " + serviceName );

					if( !InitializeComponents(configuration) )
					{
						Logger.Error( "Couldn't initialize components of '" + serviceName + "'" );
						return false;
					}

					// Marks that the components need disposing if a later step throws; a failed
					// initialization is never followed by DisposeComponents.
					initialized = true;

					if( !StartComponents() )
					{
						// Clearing the flag before disposing means that if DisposeComponents
						// throws here, the catch below does not dispose the components a second
						// time.
						initialized = false;
						DisposeComponents();
						return false;
					}
				}
				catch( Exception ex )
				{
					Logger.Error( ex.ToString() );
					if( initialized )
					{
						try
						{
							DisposeComponents();
						}
						catch( Exception disposeEx )
						{
							Logger.Error( disposeEx.ToString() );
						}
					}
					return false;
				}
				this.isRunning = true;
			}
			return true;
		}

		public void Stop()
		{
			lock( this )
			{
				if( !isRunning )
				{
					Logger.Warning( "Trying to stop '" + serviceName + "' although it's not running" );
					return;
				}

				Logger.Information( "Stopping " + serviceName );

				try
				{
					// Errors while disposing are logged, and the server still counts as stopped.
					DisposeComponents();
				}
				catch( Exception ex )
				{
					Logger.Error( ex.ToString() );
				}
				this.isRunning = false;
			}
		}

		public string ServiceName
		{
			get { return serviceName; }
		}

		public string DisplayName
		{
			get { return displayName; }
		}

		public bool IsRunning
		{
			get { return isRunning; }
		}
		#endregion

		public virtual C Configuration
		{
			get { return configuration; }
		}

		protected override void DoDispose()
		{
			if( isRunning )
			{
				Stop();
			}
		}

		#region IApplicationInfoProvider Members

		public virtual Version GetVersion()
		{
			return VersionUtilities.GetCallingAssemblyVersion();
		}

		public virtual ApplicationInfo GetApplicationInfo()
		{
			return new ApplicationInfo( DisplayName, GetVersion() );
		}
		#endregion

		#region IAutomationService Members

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
			Logger.GetInstance().SetTraceLevel( traceLevel );
		}

		#endregion
	}
}
