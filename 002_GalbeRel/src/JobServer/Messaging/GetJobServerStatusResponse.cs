/*
 * Serializable XML response that carries one job server status through a get/set property.
 */
using System;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class GetJobServerStatusResponse : GalbeRel.AutomationCore.Messaging.XmlResponse
    {
        private GalbeRel.JobServer.States.JobServerStatus status;
        
        public GetJobServerStatusResponse()
        {
        }

        public GalbeRel.JobServer.States.JobServerStatus Status
        {
            get { return status; }
            set { status = value; }
        }
    }
}
