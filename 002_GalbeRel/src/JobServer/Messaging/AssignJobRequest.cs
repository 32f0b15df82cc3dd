/*
 * Serializable request that carries one job to a job server. When it runs against an IJobServer,
 * it copies the job's Guid into the response and stores the result of AssignJob there. The
 * parameterless constructor lets the serializer create it before Job is set.
 */
using System;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class AssignJobRequest : AbstractExecutableXmlRequest<IJobServer, AssignJobResponse>
    {
        private Job job;

        public AssignJobRequest()
            :base()
        {
        }

        public AssignJobRequest(Job job)
            :base()
        {
            this.job = job;
        }

        public Job Job
        {
            get { return job; }
            set { job = value; }
        }

        protected override void DoExecute(IJobServer jobServer, AssignJobResponse response)
        {
            response.JobGuid = job.Guid;
            response.AssignJobResult = jobServer.AssignJob(job);
        }
    }
}
