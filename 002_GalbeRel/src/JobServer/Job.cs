/*
 * Holds one job's description, run state and parameters, built from a JobDescriptor and changed as
 * the job moves through its life. Status changes go through UpdateStatus, which drops repeats and
 * keeps the start date, finish date and progress consistent with the new status while holding a
 * lock on the job. Dates are stored as tick counts and rebuilt as DateTime on every read. For
 * Equals and GetHashCode, a job's identity is its Guid alone.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

using GalbeRel.AutomationCore;
using GalbeRel.JobServer.Messaging;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer
{
	[Serializable]
	public class Job : ICloneable
	{
		public Job() 
		    : this(Guid.NewGuid())
        {
		}
		
        public Job(Guid guid) 
            :this(guid, new JobDescriptor())
		{
		}
        
        public Job(JobDescriptor descriptor)
            : this(Guid.NewGuid(), descriptor)
		{
		}
        
        /// <summary>
        /// Copies the descriptor fields. Every job starts Initializing, with progress 0, no error
        /// and the current time as its creation date. Start and finish begin at DateTime.MinValue
        /// ticks, the same value UpdateStatus writes back to FinishDate when a job restarts.
        /// </summary>
        public Job(Guid guid, JobDescriptor descriptor)
		{
			this.guid = guid;
			
			type = descriptor.Type;
			name = descriptor.Name;
            description = descriptor.Description;
			owner = descriptor.Owner;
			priority = descriptor.Priority;
			hasResultData = descriptor.HasResultData;
			notification = descriptor.Notification;
            locale = descriptor.Locale;
            maxRuntimeInSeconds = descriptor.MaxRuntimeInSeconds;
			purgeResultAfterMinutes = descriptor.PurgeResultAfterMinutes;
			
			status = JobStatus.Initializing;
			progress = 0;
			errorCode = ErrorCode.NoError;
			
			createDate = DateTime.Now.Ticks;
			startDate = finishDate = DateTime.MinValue.Ticks;
			parameters = new List<JobParameter>();
			isZipUnicode = true;
		}

        public Guid Guid 
        {
			get { return guid; }
			set { guid = value; }
		}
		
        public string Type 
        {
			get { return type; }
			set { type = value; }
		}
		
        public string Name 
        {
			get { return name; }
			set { name = value; }
		}
		
        public string Description 
        {
			get { return description; }
			set { description = value; }
		}
		
        public string Owner 
        {
			get { return owner; }
			set { owner = value; }
		}
		
        public int Priority
        {
			get { return priority; }
			set { priority = value;	}
		}
		
        public bool HasResultData 
        {
			get { return hasResultData; }
			set { hasResultData = value; }
		}
		
        public string Notification 
        {
			get { return notification; }
			set { notification = value; }
		}
		
        public string Locale 
        {
            get { return locale; }
            set { locale = value; }
        }
		
        public string ClientRefId 
        {
			get	{ return clientRefId; }
			set	{ clientRefId = value; }
		}
		
        public int MaxRuntimeInSeconds 
        { 
			get { return maxRuntimeInSeconds; }
			set { maxRuntimeInSeconds = value; }
		}
		
        public int PurgeResultAfterMinutes 
        { 
			get { return purgeResultAfterMinutes; }
			set { purgeResultAfterMinutes = value; }
		}
		
        public string Server 
        {
			get { return server; }
			set { server = value; }
		}
		
        public string InputData 
        {
			get { return inputData; }
			set { inputData = value; }
		}
		
        public string OutputData 
        {
			get { return outputData; }
			set { outputData = value; }
		}
		
        public string LogFile 
        {
			get { return logFile; }
			set { logFile = value; }
		}
		
        public JobStatus Status 
        {
			get 
            {
                // Reads and writes lock on the job itself, the same monitor used by UpdateStatus
                // and the parameter methods; monitors are reentrant, so UpdateStatus can use this
                // property while it already holds the lock.
                lock(this)
                {
                    return status;
                }
            }
			set
            {
                lock(this)
                {
				    status = value;
                }
			}
		}
		
        public int Progress 
        {
			get { return progress; }
			set { progress = value; }
		}
		
        public string Message 
        {
			get { return message; }
			set { message = value; }
		}
		
        public ErrorCode ErrorCode 
        {
			get { return errorCode; }
			set { errorCode = value;}
		}
		
        public DateTime CreateDate 
        { 
			// Rebuilt from ticks, so the returned DateTime always has Kind Unspecified, whatever
			// Kind the value had when it was set.
			get { return new System.DateTime(createDate); } 
			set { createDate = value.Ticks; }	
		}
		
        public DateTime StartDate 
        {
			get {return new System.DateTime(startDate); }
			set { startDate = value.Ticks; }
		}
		
        public DateTime FinishDate 
        {
			get	{ return new System.DateTime(finishDate); }
			set	{ finishDate = value.Ticks; } 
		}

		public List<JobParameter> Parameters
        {
			get { return parameters; }
			set { parameters = value; }
		}

		public bool IsZipUnicode 
        {
			get { return isZipUnicode; }
			set { isZipUnicode = value; }
		}
		
        /// <summary>
        /// Derived from status rather than stored, and left out of XML serialization.
        /// </summary>
        [XmlIgnore]
		public bool IsActive 
        {
			get
            {
				// Only Initializing, Starting and Running count as active; every other status does
				// not.
				switch(status)
				{
					case JobStatus.Initializing:
					case JobStatus.Starting:
					case JobStatus.Running:
						return true;

					default:
						return false;
				}
			}
		}
		
        [XmlIgnore]
		public bool HasEnded
        {
			get
            {
                // Uses the same finalized-state test that UpdateStatus relies on to set the finish
                // date.
                return JobServerEnums.IsFinalizedState(status);
            }
		}

		[XmlIgnore]
		public bool HasFailed
        {
			get
            {
				// Only FailedToStart, Killed and Failed count as failures, so a Finished job has
				// ended without failing.
				switch(status)
				{
					case JobStatus.FailedToStart:
					case JobStatus.Killed:
					case JobStatus.Failed:
						return true;

					default:
						return false;
				}
			}
		}
		
		/// <summary>
		/// Two jobs are equal when their Guids match, whatever their other fields hold; GetHashCode
		/// uses the same Guid, so hashed collections agree with Equals.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj == (object) this)
            {
				return true;
			}
			
			Job rhs = obj as Job;
			
			if(rhs == null)
            {
				return false;
			}
			
			if(!rhs.Guid.Equals(guid))
            {
				return false;
            }
			
			return true;
		}
		
		public override int GetHashCode()
		{
			return guid.GetHashCode();
		}
		
		public object Clone()
		{
			// MemberwiseClone is shallow, so the clone shares the same parameters list and
			// JobParameter objects, and parameter changes made through either job show in both.
			return this.MemberwiseClone();
		}	
		
		public string GetParameterValue(string parameterName)
		{
            lock(this)
            {
			    JobParameter parameter = JobParameter.Find(parameters, parameterName);
			    // An unknown name gives null rather than an exception.
			    return parameter != null ? parameter.Value : null;
            }
		}
		
        public void AddParameter(string name, string value)
        {
            lock(this)
            {
			    // An existing name has its value overwritten instead of being added again, so a
			    // name appears at most once when it is always added through this method.
			    JobParameter parameter = JobParameter.Find(parameters, name);
			
			    if(parameter != null)
			    {
				    parameter.Value = value;
			    }
			    else
			    {
				    parameters.Add(new JobParameter(name, value));
			    }
            }
		}

        public bool UpdateStatus(JobStatusChangedEvent jobStatusChangedEvent)
        {
            lock(this)
            {
                // An event counts as a repeat when status, progress and message all match.
                // ErrorCode is not compared, so an event that differs only in its error code is
                // dropped as well.
                if(this.Status == jobStatusChangedEvent.NewStatus && this.Progress == jobStatusChangedEvent.Progress && String.Equals(this.Message, jobStatusChangedEvent.Message))
                {
                    // If the status have not changed return false. This will eliminate unecccarry events to be raised. 
                    // For example. If the WorkerLoop is calling this method very rappidly
                    return false;
                }

                this.Status = jobStatusChangedEvent.NewStatus;
                this.Progress = jobStatusChangedEvent.Progress;
                this.Message = jobStatusChangedEvent.Message;
                this.ErrorCode = jobStatusChangedEvent.ErrorCode;

                // Example: a job at Running 40% that gets a Starting event ends with StartDate set
                // to now, FinishDate at MinValue and progress 0, whatever progress the event
                // carried.
                if(this.Status == JobStatus.Starting)
                {
                    this.StartDate = DateTime.Now;
                    this.FinishDate = DateTime.MinValue;
                    this.Progress = 0;
                }
                else if(JobServerEnums.IsFinalizedState(this.Status))
                {
                    // Always set the FinishDate even if the job should fail
                    this.FinishDate = DateTime.Now;

                    // Example: a Running job at 80% that gets a Finished event with progress 80
                    // ends with FinishDate set to now and progress 100. Other finalized states
                    // keep the event's progress.
                    if(this.Status == JobStatus.Finished)
                    {
                        // It should be finished no mather what the caller tells
                        this.Progress = 100;
                    }
                }
            }
            // True means the event was applied and the job's fields now reflect it.
            return true;
        }

		private Guid guid;
		private string type;
		private string name;
		private string description;
		private string owner;
		private int priority;
		private bool hasResultData;
		private string notification;
		private string locale;
		private string clientRefId;
		private int maxRuntimeInSeconds;
		private int purgeResultAfterMinutes;
		private string server;
		private string inputData;
		private string outputData;
		private string logFile;
		private JobStatus status;
		private int progress;
		private string message;
		private ErrorCode errorCode;
		private long createDate;
		private long startDate;
		private long finishDate;
		private List<JobParameter> parameters;
		private bool isZipUnicode;
	}
}
