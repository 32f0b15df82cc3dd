/*
 * Response message that carries a list of jobs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Persistence;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class GetJobListResponse : XmlResponse
    {
        private List<Job> jobList;

        public GetJobListResponse()
        {
            // Starts empty, so the property is non-null unless a caller assigns null.
            jobList = new List<Job>();
        }

        public List<Job> JobList
        {
            get { return jobList; }
            set { jobList = value; }
        }
    }
}
