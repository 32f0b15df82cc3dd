/*
 * Response message that carries a KillJobResult.
 */
using System;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class KillJobResponse : XmlResponse
    {
        private KillJobResult result;

        public KillJobResponse()
        {
            // Pre-filled with a default result, so the property is non-null until it is assigned.
            result = new KillJobResult();
        }

        public KillJobResult KillJobResult
        {
            get { return result; }
            set { result = value; }
        }
    }
}
