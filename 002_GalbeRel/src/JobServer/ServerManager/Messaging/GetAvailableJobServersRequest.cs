/*
 * Three message classes for the job server manager. GetAvailableJobServersRequest is executed
 * against an IJobServerManager and fills its response with the manager's available servers.
 * AddJobServerResponse carries an AddJobServerResult.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.States;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
    [Serializable]
    public class GetAvailableJobServersResponse : XmlResponse
    {
        /// <summary>
        /// Not initialized, so it is null until set.
        /// </summary>
        private List<JobServerStatus> jobServerStates;

        public GetAvailableJobServersResponse() { }

        public List<JobServerStatus> JobServerStates
        {
            get { return jobServerStates; }
            set { jobServerStates = value; }
        }
    }

    [Serializable]
    public class GetAvailableJobServersRequest : AbstractExecutableXmlRequest<IJobServerManager, GetAvailableJobServersResponse>
    {
        public GetAvailableJobServersRequest() { }

        protected override void DoExecute(IJobServerManager jobServerManager, GetAvailableJobServersResponse response)
        {
            // The response holds exactly what the manager returns, null included.
            response.JobServerStates = jobServerManager.GetAvailableJobServers();
        }
    }

    [Serializable]
    public class AddJobServerResponse : XmlResponse
    {
        /// <summary>
        /// Null unless assigned, because the constructor does not create a default result.
        /// </summary>
        private AddJobServerResult result;

        public AddJobServerResponse()
        {
        }

        public AddJobServerResult AddJobServerResult
        {
            get { return result; }
            set { result = value; }
        }
    }
}
