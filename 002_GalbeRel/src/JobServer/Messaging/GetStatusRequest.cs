/*
 * Request that, when executed against a job server, copies its job spooler status into the
 * response.
 */
using System;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class GetStatusRequest : AbstractExecutableXmlRequest<IJobServer, GetStatusResponse>
    {
        public GetStatusRequest()
        {
        }

        protected override void DoExecute(IJobServer jobServer, GetStatusResponse response)
        {
            response.Status = jobServer.GetJobSpoolerStatus();
        }
    }
}
