/*
 * Carries a job-creation call to a job server: a descriptor, the job's parameters and a client
 * reference id. When the receiving server executes it, DoExecute calls IJobServer.CreateJob with
 * these three values and returns the created job in the response.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class CreateJobRequest : AbstractExecutableXmlRequest<IJobServer, CreateJobResponse>
    {
        /// <summary>
        /// Used by XML serialization; every field stays null until its property is set.
        /// </summary>
        public CreateJobRequest()
        {
        }

        public CreateJobRequest(JobDescriptor descriptor, List<JobParameter> parameters, string clientRefId)
        {
            this.descriptor = descriptor;
            this.parameters = parameters;
            this.clientRefId = clientRefId;
        }

        public JobDescriptor Descriptor
        {
            get { return descriptor; }
            set { descriptor = value; }
        }

        public List<JobParameter> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        public string ClientRefId
        {
            get { return clientRefId; }
            set { clientRefId = value; }
        }

        protected override void DoExecute(IJobServer jobServer, CreateJobResponse response)
        {
            // The fields are passed as they are, so null values reach CreateJob unchanged.
            response.Job = jobServer.CreateJob(descriptor, parameters, clientRefId);
        }

        private JobDescriptor descriptor;
        private List<JobParameter> parameters;
        private string clientRefId;
    }
}
