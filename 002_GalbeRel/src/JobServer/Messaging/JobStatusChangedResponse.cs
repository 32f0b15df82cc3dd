/*
 * Serializable XML response that adds no data to its XmlResponse base.
 */
using System;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class JobStatusChangedResponse : XmlResponse
    {
        public JobStatusChangedResponse()
            : base()
        {
        }
    }
}
