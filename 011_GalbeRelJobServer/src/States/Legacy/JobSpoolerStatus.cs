/*
 * Reports a job spooler's queue length, total and free disk space, and the job types it supports
 * and accepts; GetStatusRequest returns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalbeRel.JobServer.States.Legacy
{
    [Serializable]
    public class JobSpoolerStatus
    {
        private List<string> supportedJobTypes;
        private List<string> acceptedJobTypes;
        private UInt64 totalDiskSpace;
        private UInt64 freeDiskSpace;
        private Int32 jobsInQueue;

        /// <summary>
        /// Both type lists start empty; the disk figures and the queue count start at zero.
        /// </summary>
        public JobSpoolerStatus()
        {
            this.supportedJobTypes = new List<string>();
            this.acceptedJobTypes = new List<string>();
        }

        public Int32 JobsInQueue { get => jobsInQueue; set => jobsInQueue = value; }
        public List<String> SupportedJobTypes { get => supportedJobTypes; set => supportedJobTypes = value; }
        public List<String> AcceptedJobTypes { get => acceptedJobTypes; set => acceptedJobTypes = value; }
        public UInt64 TotalDiskSpace { get => totalDiskSpace; set => totalDiskSpace = value; }
        public UInt64 FreeDiskSpace { get => freeDiskSpace; set => freeDiskSpace = value; }

        /// <summary>
        /// Adds a type only once, compared with case-sensitive string equality, so "PDF" and "pdf"
        /// are stored as two entries. The setters replace the list without this check.
        /// </summary>
        public void AddSupportedJobType(String jobType)
        {
            if (!supportedJobTypes.Contains(jobType))
            {
                supportedJobTypes.Add(jobType);
            }
        }
        public void AddAcceptedJobType(String jobType)
        {
            if (!acceptedJobTypes.Contains(jobType))
            {
                acceptedJobTypes.Add(jobType);
            }
        }
    }
}
