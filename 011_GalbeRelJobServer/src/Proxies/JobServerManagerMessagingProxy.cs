/*
 * Forwards each call of the job server manager interface to a remote service as an XML message,
 * using the sender passed to the constructor. Every member follows one pattern: build the request,
 * call Send from the base proxy, cast the reply with 'as' to the expected response type, and
 * unwrap one field. A missing reply, or one of another type, becomes a fallback value instead of
 * an exception. The fallback is null for objects, false for flags and a new empty list for status
 * queries. The static constructor registers the manager's message types before any instance is
 * used.
 */
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Messaging.Proxies;
using GalbeRel.JobServer.ServerManager;
using GalbeRel.JobServer.ServerManager.Messaging;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.States.Legacy;
using System;
using System.Collections.Generic;

namespace GalbeRel.JobServer.Proxies
{    
    
    public class JobServerManagerMessagingProxy : AbstractAutomationServiceMessagingProxy, IJobServerManager
    {
        /// <summary>
        /// Runs once, before the first instance is created or any static member is used, so the
        /// request and response types are registered before any Send.
        /// </summary>
        static JobServerManagerMessagingProxy()
        {
            JobServerManagerMessageInitializer.InitMessages();
        }

        public JobServerManagerMessagingProxy(IXmlMessageSender sender)
            : base(sender)
        {
        }

        public AddJobServerResult AddJobServer(Uri jobServerUri, bool persist)
        {
            // The URI travels as its ToString form, so a null jobServerUri throws here before
            // anything is sent.
            AddJobServer2Request request = new AddJobServer2Request(jobServerUri.ToString(), persist);
            AddJobServerResponse response = Send(request) as AddJobServerResponse;
            if (response == null)
                return null;
            return response.AddJobServerResult;
        }

        public bool RemoveJobServer(Uri jobServerUri)
        {
            RemoveJobServer2Request request = new RemoveJobServer2Request(jobServerUri.ToString());
            RemoveJobServerResponse response = Send(request) as RemoveJobServerResponse;
            if (response == null)
                return false;
            return response.Removed;
        }

        public List<JobServerStatus> GetRegisteredJobServers()
        {
            GetRegisteredJobServersRequest request = new GetRegisteredJobServersRequest();
            GetRegisteredJobServersResponse response = Send(request) as GetRegisteredJobServersResponse;
            // A failed call and a manager with no registered servers both yield an empty list, so
            // callers can iterate without a null check.
            if (response == null)
                return new List<JobServerStatus>();
            return response.JobServerStates;
        }

        public List<JobServerStatus> GetAvailableJobServers()
        {
            GetAvailableJobServersRequest request = new GetAvailableJobServersRequest();
            GetAvailableJobServersResponse response = Send(request) as GetAvailableJobServersResponse;
            if (response == null)
                return new List<JobServerStatus>();
            return response.JobServerStates;
        }

        public List<JobServerState> GetJobServerStatesLegacy()
        {
            GetJobServerStatesRequest request = new GetJobServerStatesRequest();
            GetJobServerStatesResponse response = Send(request) as GetJobServerStatesResponse;
            if (response == null)
                return new List<JobServerState>();
            return response.JobServerStates;
        }

        /// <summary>
        /// waitInSeconds is only placed in the request; this proxy does nothing with it locally.
        /// </summary>
        public List<JobServerStatus> RefreshJobServerStates(int waitInSeconds)
        {
            RefreshServerStatesRequest request = new RefreshServerStatesRequest(waitInSeconds);
            RefreshServerStatesResponse response = Send(request) as RefreshServerStatesResponse;
            if (response == null)
                return new List<JobServerStatus>();
            return response.JobServerStates;
        }

        public JobServerManagerConfiguration Configuration
        {
            // Each read sends a fresh request and caches nothing, so two reads cost two round
            // trips, and a read returns null when no reply arrives.
            get 
            {
                GetServerManagerConfigurationRequest request = new GetServerManagerConfigurationRequest();
                GetServerManagerConfigurationResponse response = Send(request) as GetServerManagerConfigurationResponse;
                if (response == null)
                    return null;
                return response.Configuration; 
            }
        }

        public bool Reconfigure(JobServerManagerConfiguration configuration)
        {
            ReconfigureServerManagerRequest request = new ReconfigureServerManagerRequest(configuration);
            ReconfigureServerManagerResponse response = Send(request) as ReconfigureServerManagerResponse;
            if (response == null)
                return false;
            return response.Reconfigured;
        }

        public bool SetJobServerEnabled(Uri jobServerUri, bool enabled)
        {
            // Returns the enabled state the reply reports, so false means either that no reply
            // arrived or that the server is now disabled.
            SetJobServerEnabledRequest request = new SetJobServerEnabledRequest(jobServerUri.ToString(), enabled);
            SetJobServerEnabledResponse response = Send(request) as SetJobServerEnabledResponse;
            if (response == null)
                return false;
            return response.IsEnabled;
        }
    }
}
