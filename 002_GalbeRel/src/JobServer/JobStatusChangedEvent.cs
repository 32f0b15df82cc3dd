using System;
using GalbeRel.JobServer.Localization;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer
{
    /// <summary>
    /// Carries one status change of a job between processes. The parameterless constructor and
    /// setters serve the XML serializer.
    /// </summary>
    [Serializable]
    public class JobStatusChangedEvent : ICloneable
    {
        private Guid jobGuid;
        private JobStatus newStatus;
        private string message;
        private int progress;
        private ErrorCode errorCode;

        public JobStatusChangedEvent()
        {
        }

        public JobStatusChangedEvent(Guid jobGuid, JobStatus newStatus)
        {
            this.jobGuid = jobGuid;
            this.newStatus = newStatus;
        }

        /// <summary>
        /// ProcessKilled maps to Killed and every other error code to Failed. The message is
        /// localized with the job's locale.
        /// </summary>
        public JobStatusChangedEvent(Job job, JobServerError error)
        {
            jobGuid = job.Guid;
            newStatus = (error.ErrorCode == ErrorCode.ProcessKilled) ? JobStatus.Killed : JobStatus.Failed;
            errorCode = error.ErrorCode;
            message = error.GetLocalizedMessage(job.Locale);
        }

        /// <summary>
        /// A progress report always implies the Running status.
        /// </summary>
        public JobStatusChangedEvent(Guid jobGuid, int progress)
        {
            this.jobGuid = jobGuid;
            newStatus = JobStatus.Running;
            this.progress = progress;
        }

        public JobStatusChangedEvent(Job job)
        {
            jobGuid = job.Guid;
            newStatus = job.Status;
            message = job.Message;
            progress = job.Progress;
            errorCode = job.ErrorCode;
        }

        public Guid JobGuid
        {
            get { return jobGuid; }
            set { jobGuid = value; }
        }

        /// <summary>
        /// The new status of the job.
        /// </summary>
        public JobStatus NewStatus
        {
            get { return newStatus; }
            set { newStatus = value; }
        }

        /// <summary>
        /// The message as it is should be sent to the user.
        /// </summary>
        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        /// <summary>
        /// Progress in percent. Only works when NewStatus is Running.
        /// </summary>
        public int Progress
        {
            get { return progress; }
            set { progress = value; }
        }

        /// <summary>
        /// The error code in case the status is Failed. May be used by the job server to decide what to do next 
        /// and to display to the user.
        /// </summary>
        public ErrorCode ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        /// <summary>
        /// Excluded from XML because it is derived from the status and progress. For example,
        /// Running at 40 gives the display string followed by " (40%)".
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string NewStatusString
        {
            get
            {
                string statusString = JobServerEnums.DisplayString(newStatus);
                if (newStatus.Equals(JobStatus.Running))
                {
                    statusString += " (" + progress + "%)";
                }
                return statusString;
            }
        }

        /// <summary>
        /// MemberwiseClone copies the fields shallowly. The Guid and enums are values, and the
        /// message string is immutable.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Progress counts only while Running, so a Running event with a different percentage is a
        /// change but other statuses ignore progress.
        /// </summary>
        public bool StatusEquals(Job job)
        {
            if (!newStatus.Equals(job.Status))
            {
                return false;
            }
            if (newStatus == JobStatus.Running && progress != job.Progress)
            {
                return false;
            }
            return true;
        }
    }
}
