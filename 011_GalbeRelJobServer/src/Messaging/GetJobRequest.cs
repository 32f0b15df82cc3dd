/*
 * Requests one job by Guid: the request is executed against an IJobServer and puts the server's
 * GetJob result into a GetJobResponse, which carries it back.
 */
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Utilities;
using System;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class GetJobRequest : AbstractExecutableXmlRequest<IJobServer, GetJobResponse>
    {
        private Guid guid;
        public GetJobRequest()
            : base()
        {
        }
        public GetJobRequest(Guid guid)
            : this()
        {
            this.guid = guid;
        }

        public Guid Guid { get => guid; set => guid = value; }

        protected override void DoExecute(IJobServer jobServer,
                                      GetJobResponse response)
        {
            // The response's Job is whatever GetJob returns, including null, so callers must check
            // it before use.
            response.Job = jobServer.GetJob(guid);
        }
    }

    [Serializable]
    public class GetJobResponse : XmlResponse
    {
        private Job job;
        public GetJobResponse()
            : base()
        {
        }
        public Job Job { get => job; set => job = value; }
    }
}
