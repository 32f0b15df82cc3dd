/*
 * Carries a job list back as an XML reply; the constructor starts the list empty, so a reply
 * without jobs still has a non-null list.
 */
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using System;
using System.Collections.Generic;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class GetJobListResponse : XmlResponse
    {
        private List<Job> jobList;
        public GetJobListResponse()
            : base()
        {
            jobList = new List<Job>();
        }
        public List<Job> JobList { get => jobList; set => jobList = value; }
    }
}
