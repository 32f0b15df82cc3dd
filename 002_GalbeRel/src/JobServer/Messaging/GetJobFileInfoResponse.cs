/*
 * Serializable response carrying a list of JobFileInfo entries. The constructor starts with an
 * empty list so callers can add to it at once, though the setter can still replace it.
 */
using System;
using System.Collections.Generic;

using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Types;
using GalbeRel.JobServer.ServerManager.Messaging;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class GetJobFileInfoResponse : XmlResponse
    {
        private List<JobFileInfo> jobFileInfoList;

        public GetJobFileInfoResponse()
        {
            jobFileInfoList = new List<JobFileInfo>();
        }

        public List<JobFileInfo> JobFileInfoList
        {
            get { return jobFileInfoList; }
            set { jobFileInfoList = value; }
        }
    }
}
