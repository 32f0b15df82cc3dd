/*
 * Asks a job server, over the XML messaging layer, whether it can take a job of a given type with
 * given parameters. The sender fills in the type and parameters. On the receiving side, DoExecute
 * passes them to IJobServer.CanHandleJob and stores the answer in the response.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class CanHandleJobRequest : AbstractExecutableXmlRequest<IJobServer, CanHandleJobResponse>
    {
        /// <summary>
        /// The parameterless constructor leaves both fields null and is what XML serialization uses
        /// to rebuild the request.
        /// </summary>
        public CanHandleJobRequest()
        {
        }

        public CanHandleJobRequest(string jobType, List<JobParameter> jobParameters)
        {
            this.jobType = jobType;
            this.jobParameters = jobParameters;
        }

        public string JobType
        {
            get { return jobType; }
            set { jobType = value; }
        }

        public List<JobParameter> JobParameters
        {
            get { return jobParameters; }
            set { jobParameters = value; }
        }

        protected override void DoExecute(IJobServer jobServer, CanHandleJobResponse response)
        {
            response.CanHandleJobResult = jobServer.CanHandleJob(jobType, jobParameters);
        }

        private string jobType;
        private List<JobParameter> jobParameters;
    }
}
