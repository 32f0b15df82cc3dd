/*
 * Keeps a registry of IApplication objects, with registration, lookup by job GUID and factory
 * creation done under a lock on the manager. GetApplication with a factory creates an application,
 * registers it and logs any exception. If the factory throws, it returns null; if only
 * registration throws, it still returns the created application.
 */
using System; 
using System.Collections.Generic;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.Standalone.ApplicationManager
{
	public class ApplicationManager : IApplicationManager 
	{
		#region Construction/Destruction

		public ApplicationManager()
		{
			this.applicationRegistry = new ObjectRegistry<IApplication>();
		}//ApplicationManager()

		#endregion // Construction/Destruction

		#region IApplicationManager
		
		public bool Register( IApplication application )
		{
			lock (this) 
			{
				// Returns the registry's own answer on whether the application was registered.
				return applicationRegistry.Register( application );
			}
		}//Register()


		public List<IApplication> GetApplications()
		{
			// Returns the registry's Objects list without taking the manager's lock.
			return applicationRegistry.Objects;
		}//GetApplications()	


		public IApplication GetApplication( Guid jobGuid )
		{
			lock (this) 
			{
				foreach ( IApplication application in applicationRegistry )
				{
					Job job = application.Job;
					// Applications without a job are skipped, and the first one whose job GUID
					// matches is returned; null means no match.
					if ( job != null && object.Equals(job.Guid, jobGuid) )
						return application;
				}
			}

			return null;
		}//GetApplication()


		public IApplication GetApplication(IApplicationFactory applicationFactory, ApplicationEnvironment environment)
		{
			IApplication result = null;
			
			lock (this)
			{
				try {

					result = applicationFactory.CreateApplication( environment );
					// Register locks this again, which is allowed because a C# lock is reentrant
					// for the thread that already holds it.
					Register( result );

				}catch (Exception ex)
				{
					Logger.Error( ex );
				}
			}

			return result;
		}//GetApplication()

		#endregion // IApplicationManager

		#region Member variables

		private ObjectRegistry<IApplication> applicationRegistry;

		#endregion // Member variables

	}//class ApplicationManager

}//namespace
