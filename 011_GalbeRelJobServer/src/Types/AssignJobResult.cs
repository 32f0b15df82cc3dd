/*
 * Serializable result of assigning a job. It holds whether the job was assigned, the job itself
 * and a list of file transfer connections, all readable and writable through public properties.
 */
using System;
using System.Collections.Generic;

namespace GalbeRel.JobServer.Types
{
    [Serializable]
    public class AssignJobResult
    {
        private bool assigned;
        private Job job;
        private List<String> fileTransferConnections;

        public AssignJobResult()
        {
            // The parameterless constructor starts with an empty list. The other constructor
            // stores whatever list it is given, including null.
            this.fileTransferConnections = new List<string>();
        }

        public AssignJobResult(bool assigned, Job job, List<String> fileTransferConnections)
        {
            this.assigned = assigned;
            this.job = job;
            this.fileTransferConnections = fileTransferConnections;
        }

        public bool Assigned
        {
            get { return this.assigned; }
            set { this.assigned = value; }
        }

        public Job Job
        {
            get { return this.job; }
            set { this.job = value; }
        }

        public List<String> FileTransferConnections
        {
            get { return this.fileTransferConnections; }
            set { this.fileTransferConnections = value; }
        }
    }
}
