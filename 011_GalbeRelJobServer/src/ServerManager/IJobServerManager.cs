using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging.Server;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.States.Legacy;

namespace GalbeRel.JobServer.ServerManager
{
    public interface IJobServerManager : IAutomationService, IApplicationInfoProvider
    {
        /// <summary>
        /// persist decides whether the registration is stored in the database or kept only for the
        /// current run.
        /// </summary>
        AddJobServerResult AddJobServer(Uri jobServerUri, bool persist);
        bool RemoveJobServer(Uri jobServerUri);
        List<JobServerStatus> GetRegisteredJobServers();
        List<JobServerStatus> GetAvailableJobServers();
        /// <summary>
        /// Returns the states after waiting up to the given number of seconds for replies.
        /// </summary>
        List<JobServerStatus> RefreshJobServerStates(int waitInSeconds);

        JobServerManagerConfiguration Configuration { get; }
        bool Reconfigure(JobServerManagerConfiguration configuration);

        /// <summary>
        /// Returns whether the job server was found and updated.
        /// </summary>
        bool SetJobServerEnabled(Uri jobServerUri, bool enabled);

        // Obsoleted API methods that are still here to keep JobManager operational. Will be removed as soon as JobManager uses new API methods only.

        /// <summary>
        /// Gets a list of the states of all connected JobServer(s).
        /// </summary>
        /// <returns>A list of the states</returns>
        /// @deprecated This API will be removed. Use <see cref="GetAvailableJobServers()">GetAlivableJobServers</see> instead.
        List<JobServerState> GetJobServerStatesLegacy();
    }
}
