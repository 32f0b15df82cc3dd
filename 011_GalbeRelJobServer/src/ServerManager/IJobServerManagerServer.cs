/*
 * Adds to the job server manager API an event carrying a list of JobServerStatus values and a
 * method creating an XML message handler.
 */
using System.Collections.Generic;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.States;

namespace GalbeRel.JobServer.ServerManager
{
    public delegate void StatesUpdatedHandler(List<JobServerStatus> jobServerStates);

    public interface IJobServerManagerServer : IAutomationServiceServer, IJobServerManager
    {
        event StatesUpdatedHandler StatesUpdated;
        IXmlMessageHandler CreateMessageHandler();
    }
}
