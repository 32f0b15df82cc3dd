/*
 * Serializable XML response that carries a job Guid and the result of assigning that job. The
 * constructor fills AssignJobResult with a fresh object, so it is non-null unless a caller sets it
 * to null. JobGuid stays Guid.Empty until it is set.
 */
using System;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class AssignJobResponse : XmlResponse
    {
        Guid jobGuid;
        AssignJobResult assignJobResult;

        public AssignJobResponse()
        {
            this.assignJobResult = new AssignJobResult();
        }

        public Guid JobGuid
        {
            get
            {
                return jobGuid;
            }
            set
            {
                jobGuid = value;
            }
        }

        public AssignJobResult AssignJobResult
        {
            get
            {
                return assignJobResult;
            }
            set
            {
                assignJobResult = value;
            }
        }
    }
}
