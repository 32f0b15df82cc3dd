/*
 * Asks the server for its spooler status: executing the request stores the IJobServer's
 * JobSpoolerStatus in a GetStatusResponse, which carries it back.
 */
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.States.Legacy;
using System;

namespace GalbeRel.JobServer.Messaging
{

    [Serializable]
    public class GetStatusRequest : AbstractExecutableXmlRequest<IJobServer, GetStatusResponse>
    {
        public GetStatusRequest()
            : base()
        {
        }

        protected override void DoExecute(IJobServer jobServer,
                                      GetStatusResponse response)
        {
            // Status stays null until this runs, since GetStatusResponse does not create one
            // itself.
            response.Status = jobServer.GetJobSpoolerStatus();
        }
    }

    [Serializable]
    public class GetStatusResponse : XmlResponse
    {
        private JobSpoolerStatus status;
        public GetStatusResponse()
            : base()
        {
        }
        public JobSpoolerStatus Status { get => status; set => status = value; }
    }
}
