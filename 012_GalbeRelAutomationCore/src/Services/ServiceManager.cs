/*
 * Controls one Windows service on the local machine through ServiceController. CreateInstance
 * probes the status once, so a missing service or an access failure yields null rather than an
 * unusable instance. Each status property refreshes the controller before reading. StartService
 * and StopService issue the command, poll through Waiter for up to 10 seconds until the target
 * state appears, and return true only when it is reached. Any exception makes them return false.
 */
using System;
using System.ServiceProcess;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;

namespace GalbeRel.AutomationCore.Services
{
	public class ServiceManager : IDisposable
	{
		private ServiceController sc;

		private ServiceManager( string serviceName )
		{
			// "." names the local computer.
			sc = new ServiceController( serviceName, "." );
		}
		
		public static ServiceManager CreateInstance( string serviceName )
		{
			try
			{
				ServiceManager serviceManager = new ServiceManager( serviceName );
				// Reading the status queries the service control manager; the hash call only
				// discards the value, and the read is there for the exception it may throw.
				serviceManager.ServiceStatus.GetHashCode();
				return serviceManager;
			}
			catch(Exception)
			{
				return null;
			}
		}

		public void Dispose()
		{
			if( sc != null )
			{
				sc.Dispose();
				sc = null;
			}
		}
		
		public string ServiceName
		{
			get { return sc.ServiceName; }
		}

		public bool IsServiceRunning
		{
			get { return ServiceStatus.Equals( ServiceControllerStatus.Running ); }
		}
		
		public bool IsServiceStopped
		{
			get { return ServiceStatus.Equals( ServiceControllerStatus.Stopped ); }
		}
		
		private ServiceControllerStatus ServiceStatus
		{
			get
			{
				sc.Refresh();
				return sc.Status;
			}
		}

		public bool StopService()
		{
			bool result = false;
			try
			{
				// A service that is not running, or that does not accept stop requests, is left
				// alone and the method returns false.
				if( IsServiceRunning && sc.CanStop )
				{
					Logger.Information( "Stopping service " + ServiceName );
					sc.Stop();

					int secondsToWait = 10;

					Waiter.Wait( secondsToWait, new StopWaitingDelegate( delegate
					{
						return IsServiceStopped;
					} ) );

					if( IsServiceStopped )
					{
						Logger.Information( "Stopped service " + ServiceName );
						result = true;
					}
				}
			}
			catch( Exception )
			{
			}
			return result;
		}
		
		public bool StartService()
		{
			bool result = false;
            try
            {
                // An already running service makes this method return false, not true.
                if (!IsServiceRunning)
                {
                    Logger.Information("Starting service " + ServiceName);
                    sc.Start();
                    
                    int secondsToWait = 10;

                    Waiter.Wait(secondsToWait, new StopWaitingDelegate(delegate
                                                                          {
                                                                              return IsServiceRunning;
                                                                          }));

                    if (IsServiceRunning)
                    {
                        Logger.Information("Started service " + ServiceName);
                        result = true;
                    }
                }
            }
            catch( Exception )
            {
            }
			return result;
		}
	}
}
