/*
 * Wraps a ServiceController for a named service on the local machine (".") to report its status
 * and to start or stop it, then waits a bounded time for the change to take effect. Instances come
 * only from CreateInstance, which returns null when the service cannot be queried.
 */
using System;
using System.ServiceProcess;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;

namespace GalbeRel.AutomationCore.Services
{
    public class ServiceManager : IDisposable
    {
        private ServiceController sc = null;

        private ServiceManager(String serviceName)
        {
            sc = new ServiceController(serviceName, ".");
        }

        public static ServiceManager CreateInstance(String serviceName)
        {
            try
            {
                ServiceManager serviceManager = new ServiceManager(serviceName);
                // Reading the status makes the controller contact the service, so an unknown
                // service name throws here and the factory returns null instead of an unusable
                // object.
                ServiceControllerStatus status = serviceManager.ServiceStatus;
                return serviceManager;
            }
            catch(Exception)
            {
                return null;
            }
        }

        public void Dispose()
        {
            if (sc != null)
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
            get { return ServiceStatus.Equals(ServiceControllerStatus.Running); }
        }

        public bool IsServiceStopped
        {
            get { return ServiceStatus.Equals(ServiceControllerStatus.Stopped); }
        }

        private ServiceControllerStatus ServiceStatus
        {
            get
            {
                // Refresh drops the controller's cached status, so each read shows the service's
                // current state.
                sc.Refresh();
                return sc.Status;
            }
        }

        /// <summary>
        /// Returns true only when this call stopped a running service. It returns false if the
        /// service was already stopped, cannot stop, is still not stopped after Waiter.Wait gives
        /// up, or if an exception occurs, and exceptions are swallowed without logging.
        /// </summary>
        public bool StopService()
        {
            bool success = false;
            try
            {
                if (IsServiceRunning && sc.CanStop)
                {
                    Logger.Information("Stopping service " + ServiceName);
                    sc.Stop();
                    Waiter.Wait(10, () => { return IsServiceStopped; });
                    if (IsServiceStopped)
                    {
                        Logger.Information("Stopped service " + ServiceName);
                        success = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return success;
        }

        public bool StartService()
        {
            bool success = false;
            try
            {
                // Any state other than Running leads to a Start call; exceptions from Start or
                // from the status checks are swallowed, so failure shows up only as false.
                if (!IsServiceRunning)
                {
                    Logger.Information("Starting service " + ServiceName);
                    sc.Start();
                    Waiter.Wait(10, () => { return IsServiceRunning; });
                    if (IsServiceRunning)
                    {
                        Logger.Information("Started service " + ServiceName);
                        success = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return success;
        }
    }
}
