/*
 * Message that carries a server's CanHandleJobResult back to the caller.
 */
using System;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class CanHandleJobResponse : XmlResponse
    {
        private CanHandleJobResult canHandleJobResult;

        public CanHandleJobResponse()
        {
            // Pre-filled with a default result, so the property is non-null until it is assigned.
            canHandleJobResult = new CanHandleJobResult();
        }

        public CanHandleJobResult CanHandleJobResult
        {
            get { return canHandleJobResult; }
            set { canHandleJobResult = value; }
        }
    }
}
