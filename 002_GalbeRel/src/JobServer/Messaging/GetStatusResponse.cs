/*
 * Serializable response carrying a single JobSpoolerStatus value. The value keeps its default
 * until a caller assigns Status.
 */
using System;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer;
using GalbeRel.JobServer.States.Legacy;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class GetStatusResponse : XmlResponse
    {
        private JobSpoolerStatus status;

        public GetStatusResponse()
        {
        }

        public JobSpoolerStatus Status
        {
            get { return status; }
            set { status = value; }
        }
    }
}
