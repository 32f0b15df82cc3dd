/*
 * Result of assigning a job: whether it was assigned, the job itself and a list of file transfer
 * connection strings. The parameterless constructor starts with an empty list, while the full
 * constructor stores whatever list reference it is given, including null.
 */
using System;
using System.Collections.Generic;

using GalbeRel.JobServer;

namespace GalbeRel.JobServer.Types
{
    [Serializable]
    public class AssignJobResult
    {
        public AssignJobResult()
        {
            fileTransferConnections = new List<string>();
        }

        public AssignJobResult(bool assigned, Job job, List<string> fileTransferConnections)
        {
            this.assigned = assigned;
            this.job = job;
            this.fileTransferConnections = fileTransferConnections;
        }

        public bool Assigned
        {
            get { return assigned; }
            set { assigned = value; }
        }

        public Job Job
        {
            get { return job; }
            set { job = value; }
        }

        public List<string> FileTransferConnections
        {
            get { return fileTransferConnections; }
            set { fileTransferConnections = value; }
        }

        private bool assigned;
        private Job job;
        private List<string> fileTransferConnections;
    }
}
