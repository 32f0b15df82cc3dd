/*
 * Service that watches an input file share, submits jobs for the files that appear there and
 * processes the results of finished jobs it owns. CreateInstance returns null for an invalid
 * configuration; otherwise the constructor stores its collaborators and derives a staging-area ID
 * from the host name and input directory. InitializeComponents builds the result processor, the
 * JobSubmitter, the file share and a FileShareWatcher that feeds the submitter. StartComponents
 * starts the watcher, and DisposeComponents tears it all down under the same lock that
 * ProcessFinishedJob takes. The ID is handed to the submitter and later compared with a job's
 * ClientRefId, so only jobs from this area reach the result processor.
 */
using System; 
using System.IO;
using System.Xml.Serialization;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.FileShare;

using GalbeRel.JobServer.Types;


namespace GalbeRel.JobServer.Staging
{
	/// <summary>
	/// The JobStagingAreaManager watches a staging area. New jobs will be started 
	/// as soon as new files appear. 
	/// </summary>
	/// 
	public class JobStagingAreaManager : AbstractAutomationServiceServer<JobStagingAreaConfiguration>, 
										 IJobStagingAreaManager
	{
		#region JobStagingAreaManager

		private JobStagingAreaManager( JobStagingAreaConfiguration configuration,
									   IJobServer jobServer, 
									   string callbackAddress,
									   int pollingIntervalInSeconds, 
									   JobSubmittedHandler jobSubmittedCallback )
			: base( "JobStagingAreaManager", "GalbeRel Job Staging Area Manager", configuration )
		{
			this.jobServer					= jobServer;
			this.callbackAddress 			= callbackAddress;
			this.pollingIntervalInSeconds 	= pollingIntervalInSeconds;
			this.jobSubmittedCallback 		= jobSubmittedCallback;
			// Example: host "build01" and input directory C:\Stage give
			// "jobstaging:build01?area=C:\Stage". A finished job must carry exactly this string as
			// its ClientRefId for IsOwner to accept it.
			this.stagingAreaID 				= CreateID(configuration);
		}//JobStagingAreaManager()


		#endregion // JobStagingAreaManager
		
		#region Creation
		//-------------------------------------------------------------
		// Creation
		//-------------------------------------------------------------

		public static JobStagingAreaManager CreateInstance( JobStagingAreaConfiguration configuration,
															IJobServer jobServer )
		{
			// Uses the defaults: no callback address, a 30-second polling interval and no
			// submission callback.
			return CreateInstance( configuration, jobServer, null, 30, null );
		}

		public static JobStagingAreaManager CreateInstance( JobStagingAreaConfiguration configuration, 
															IJobServer jobServer, 
															string callbackAddress,
															int pollingIntervalInSeconds, 
															JobSubmittedHandler jobSubmittedCallback )
		{
			JobStagingAreaManager result = null;
			// An invalid configuration yields null rather than an exception, so callers must check
			// the result.
			if ( JobStagingAreaConfiguration.IsValid(configuration) )
			{
				Logger.Information( "Creating JobStagingAreaManager for directory " + configuration.Input.Directory );
				result = new JobStagingAreaManager( configuration, 
					                                jobServer, 
					                                callbackAddress,
					                                pollingIntervalInSeconds, 
					                                jobSubmittedCallback );
			}
			return result;
		}//CreateInstance()

		#endregion

		#region IAutomationService

		protected override bool InitializeComponents( JobStagingAreaConfiguration configuration )
		{
			FileShareConfiguration inputConfiguration = configuration.Input;
			
			this.jobResultProcessor = JobResultProcessor.CreateInstance(configuration, this.jobServer);

			// The submitter receives the staging-area ID, which ties the jobs it submits to this
			// manager.
			this.jobSubmitter = new JobSubmitter( this.stagingAreaID,
												  this.jobServer,
												  configuration,
												  this.callbackAddress,
												  this.jobSubmittedCallback );
													   
			this.fileShare = GalbeRel.AutomationCore.FileShare.FileShare.CreateInstance( inputConfiguration );
			
			// The watcher needs both the file share and the submitter, so it is created last.
			this.fileShareWatcher = FileShareWatcher.CreateInstance( this.fileShare, this.jobSubmitter, this.pollingIntervalInSeconds );

			return true;
		}//InitializeComponents()

		protected override bool StartComponents()
		{
			// The watcher is null before InitializeComponents and after DisposeComponents, in
			// which case starting does nothing.
			if ( fileShareWatcher != null )
				fileShareWatcher.Start();

			return true;
		}//StartComponents()

		protected override void DisposeComponents() 
		{
			// Shares the lock with ProcessFinishedJob, so the result processor is not disposed
			// while OnJobFinished runs; afterwards ProcessFinishedJob finds it null and returns
			// false.
			lock ( this )
			{
				//start by disposing the watcher
				if ( fileShareWatcher != null )
				{
					// The watcher was built on the file share, so it is disposed before the share
					// it reads from.
					fileShareWatcher.Dispose();
					fileShareWatcher = null;
				}

				if ( fileShare != null )
				{
					fileShare.Dispose();
					fileShare = null;
				}

				if ( jobResultProcessor != null )
				{
					jobResultProcessor.Dispose();
					jobResultProcessor = null;
				}
			}
		}//DisposeComponents()

		#endregion // IAutomationService

		#region Properties
		//-------------------------------------------------------------
		// Properties
		//-------------------------------------------------------------
		

		public IFileShare InputDataShare
		{
			get 
			{
				return this.fileShare;
			}
		}//InputDataShare()


		public DirectoryInfo InputDataBackupDirectory
		{
			get 
			{
				// Returns null while no configuration is set; the same guard applies to the two
				// directory properties below.
				if ( Configuration == null )
					return null;

				return Configuration.InputBackupDirectory;
			}
		}//InputDataBackupDirectory()


		public DirectoryInfo JobConfigurationDirectory
		{
			get 
			{
				if ( Configuration == null )
					return null;

				return Configuration.JobConfigurationDirectory;
			}
		}//JobConfigurationDirectory()


		public DirectoryInfo JobOutputDirectory
		{
			get 
			{
				if ( Configuration == null )
					return null;

				return Configuration.OutputDirectory;
			}
		}//JobOutputDirectory()


		public bool IsOwner( Job job )
		{
			if ( job == null )
				return false;

			// The static string.Equals tolerates a null ClientRefId and compares exactly,
			// including case.
			return string.Equals(stagingAreaID, job.ClientRefId);
		}//IsOwner()


		public bool ProcessFinishedJob( Job job )
		{
			bool result = false;

			// A job from another area is not processed; a warning is logged and false is returned.
			if ( IsOwner(job) )
			{
				lock ( this )
				{
					if ( jobResultProcessor != null )
					{
						result = jobResultProcessor.OnJobFinished( job );
					}
				}
			}else
			{
				Logger.Warning("Cannot process job result - call 'IsOwner' before");
			}

			return result;
		}//ProcessFinishedJob()

		#endregion //Properties

	
		#region Internals

		// ------------------------------------------------------------
		// Internals
		// ------------------------------------------------------------

		private static string CreateID( JobStagingAreaConfiguration configuration )
		{
			return "jobstaging:" + Singleton<LocalHost>.GetInstance().GetHostName() + "?area=" + configuration.Input.Directory;
		}//CreateID()


		private IJobServer					jobServer;

		private IFileShare					fileShare;
		private FileShareWatcher			fileShareWatcher;
		
		private JobResultProcessor			jobResultProcessor;
		private JobSubmitter 			  	jobSubmitter;

		private string						stagingAreaID;
		private string						callbackAddress;
		private int							pollingIntervalInSeconds;
		private JobSubmittedHandler			jobSubmittedCallback;

		#endregion

	}//class JobStagingAreaManager


}// namespace
