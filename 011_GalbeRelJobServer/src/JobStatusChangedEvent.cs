using System;

namespace GalbeRel.JobServer
{
	[Serializable]
	public class JobStatusChangedEvent : ICloneable
	{
		private Guid jobGuid;
		private JobStatus newStatus;
		private string message;
		private int progress;
		private ErrorCode errorCode;

		// Serialization constructor, do not use
		public JobStatusChangedEvent()
		{
		}

		public JobStatusChangedEvent(Guid jobGuid, JobStatus newStatus)
		{
			this.jobGuid = jobGuid;
			this.newStatus = newStatus;
		}

		/// <summary>
		/// A killed process is reported as Killed; every other error is reported as Failed. The
		/// message is localized for the job's locale.
		/// </summary>
		public JobStatusChangedEvent(Job job, JobServerError error)
		{
			this.jobGuid = job.Guid;
			this.newStatus = (error.ErrorCode == ErrorCode.ProcessKilled) ? JobStatus.Killed : JobStatus.Failed;
			this.errorCode = error.ErrorCode;
			this.message = error.GetLocalizedMessage(job.Locale);
		}

		/// <summary>
		/// Progress reports always carry the Running status; the value is stored as given, with no
		/// range check.
		/// </summary>
		public JobStatusChangedEvent(Guid jobGuid, int progress)
		{
			this.jobGuid = jobGuid;
			this.newStatus = JobStatus.Running;
			this.progress = progress;
		}

		public JobStatusChangedEvent(Job job)
		{
			this.jobGuid = job.Guid;
			this.newStatus = job.Status;
			this.message = job.Message;
			this.progress = job.Progress;
			this.errorCode = job.ErrorCode;
		}

		public Guid JobGuid 			
		{ 
			get
			{
				return jobGuid;
			}
			set
			{
				jobGuid = value;
			}
		}

		public JobStatus NewStatus
		{ 
			get
			{
				return newStatus;
			}
			set
			{
				newStatus = value;
			}
		}

		public string Message 
		{ 
			get
			{
				return message;
			}
			set
			{
				message = value;
			}
		}

		public int Progress 
		{ 
			get
			{
				return progress;
			}
			set
			{
				progress = value;
			}
		}

		public ErrorCode ErrorCode 
		{ 
			get
			{
				return errorCode;
			}
			set
			{
				errorCode = value;
			}
		}

		/// <summary>
		/// Display-only, so it is left out of XML serialization; only Running adds the progress,
		/// for example "(40%)" when progress is 40.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string NewStatusString
		{
			get
			{
				string str = JobServerEnums.DisplayString(newStatus);
				if (newStatus.Equals(JobStatus.Running))
				{
					str += " (" + progress + "%)";
				}
				return str;
			}
		}
		/// <summary>
        /// Clones the event.
        /// </summary>
        public object Clone()
        {
            // A shallow copy; every field is a value type or an immutable string, so the clone
            // shares no changeable state.
            return MemberwiseClone();
        }

		/// <summary>
		/// Determines if the new status equals the status on the passed in job.
		/// </summary>
		/// <param name="job">the job to compare against</param>
		/// <returns>true if the statuses are equivalent, false otherwise</returns>
		public bool StatusEquals(Job job)
		{
			if (!newStatus.Equals(job.Status))
			{
				return false;
			}
			// For Running, progress is part of the status, so the same status with different
			// progress counts as a change; for other statuses progress is ignored.
			if (newStatus == JobStatus.Running && progress != job.Progress)
			{
				return false;
			}
			return true;
		}
	}
}
