/*
 * Client-side IJobServerManager: each call builds the matching request message, sends it through
 * the base class's Send over the supplied IXmlMessageSender, and unpacks the reply. Every reply is
 * cast with 'as', so a missing reply or one of another type turns into a fallback value: null for
 * result objects and the configuration, false for flags, and a new empty list for status lists.
 * Uri arguments travel as strings, so they must be non-null for ToString.
 */
using System;
using System.Collections.Generic;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Messaging.Proxies;
using GalbeRel.AutomationCore.Net;

using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.ServerManager;
using GalbeRel.JobServer.ServerManager.Messaging;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.States.Legacy;

namespace GalbeRel.JobServer.Proxies
{
// ------------------------------- Public Classes --------------------------------
// -------------------------------------------------------------------------------

	public class JobServerManagerMessagingProxy
		: AbstractAutomationServiceMessagingProxy, IJobServerManager
	{
		/// <summary>
		/// Runs the same message initialization that JobServerManagerMessageHandler runs, once when
		/// this type is first used, before any request is sent.
		/// </summary>
		static JobServerManagerMessagingProxy()
		{
			JobServerManagerMessageInitializer.InitMessages();
		}

		public JobServerManagerMessagingProxy(IXmlMessageSender sender) : base(sender)
		{
		}

		public AddJobServerResult AddJobServer(Uri jobServerUri, bool persist)
		{
			// The server side turns the string back into a Uri in AddJobServer2Request.DoExecute.
			AddJobServer2Request request = new AddJobServer2Request(jobServerUri.ToString(), persist);
			AddJobServerResponse response = Send(request) as AddJobServerResponse;
			return (response != null) ? response.AddJobServerResult : null;
		}

		public bool RemoveJobServer(Uri jobServerUri)
		{
			RemoveJobServer2Request request = new RemoveJobServer2Request(jobServerUri.ToString());
			RemoveJobServerResponse response = Send(request) as RemoveJobServerResponse;
			return (response != null) ? response.Removed : false;
		}

		public List<JobServerStatus> GetRegisteredJobServers()
		{
			GetRegisteredJobServersRequest request = new GetRegisteredJobServersRequest();
			GetRegisteredJobServersResponse response = Send(request) as GetRegisteredJobServersResponse;
			// An empty list instead of null lets callers iterate the result without a null check.
			return response != null ? response.JobServerStates : new List<JobServerStatus>();
		}

		public List<JobServerStatus> GetAvailableJobServers()
		{
			GetAvailableJobServersRequest request = new GetAvailableJobServersRequest();
			GetAvailableJobServersResponse response = Send(request) as GetAvailableJobServersResponse;
			return response != null ? response.JobServerStates : new List<JobServerStatus>();
		}

		public List<JobServerState> GetJobServerStatesLegacy()
		{
			GetJobServerStatesRequest request = new GetJobServerStatesRequest();
			GetJobServerStatesResponse response = Send(request) as GetJobServerStatesResponse;
			// Returns the older JobServerState type from the Legacy namespace rather than
			// JobServerStatus.
			return response != null ? response.JobServerStates : new List<JobServerState>();
		}

		public List<JobServerStatus> RefreshJobServerStates(int waitInSeconds)
		{
			// The wait time is only carried in the request; the proxy itself does not wait.
			RefreshServerStatesRequest request = new RefreshServerStatesRequest(waitInSeconds);
			RefreshServerStatesResponse response = Send(request) as RefreshServerStatesResponse;
			return response != null ? response.JobServerStates : new List<JobServerStatus>();
		}

		public JobServerManagerConfiguration Configuration
		{
			get
			{
				// Every read of this property is a round trip to the server; nothing is cached.
				GetServerManagerConfigurationRequest request = new GetServerManagerConfigurationRequest();
				GetServerManagerConfigurationResponse response = Send(request) as GetServerManagerConfigurationResponse;
				return response != null ? response.Configuration : null;
			}
		}

		public bool Reconfigure(JobServerManagerConfiguration configuration)
		{
			ReconfigureServerManagerRequest request = new ReconfigureServerManagerRequest(configuration);
			ReconfigureServerManagerResponse response = Send(request) as ReconfigureServerManagerResponse;
			return (response != null) ? response.Reconfigured : false;
		}

        public bool SetJobServerEnabled(Uri jobServerUri, bool enabled)
        {
            SetJobServerEnabledRequest request = new SetJobServerEnabledRequest(jobServerUri.ToString(), enabled);
            SetJobServerEnabledResponse response = Send(request) as SetJobServerEnabledResponse;
            // Returns the state the server reports back, which need not equal the requested value.
            return response != null ? response.IsEnabled : false;
        }
	}
}
