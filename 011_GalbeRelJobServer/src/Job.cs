/*
 * Holds one job's identity, descriptor settings, runtime status, timestamps and named parameters,
 * and is serialized as XML inside job messages. Every constructor chains to the (Guid,
 * JobDescriptor) one, which copies the descriptor's fields and puts the job in its initial state.
 * Status changes arrive through UpdateStatus, which stamps the start and finish dates and adjusts
 * progress from the new status. Parameter access, the Status property and UpdateStatus all lock on
 * the instance, so these run one at a time per job. Dates are kept as tick counts and exposed as
 * DateTime values.
 */
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Types;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GalbeRel.JobServer
{    
    [Serializable]
    public class Job: ICloneable
    {
        /// <summary>
        /// Parameter name read by IsZipUnicode; PackOutputData passes the resulting flag on to the
        /// zip call.
        /// </summary>
        public static readonly string ZIP_UNICODE = "ZipUnicode";

        /// <summary>
        /// Identification and Description fields
        /// </summary>
        private Guid guid;
        private string type;
        private string name;
        private string description;
        private string owner;
        private int priority;
        private bool hasResultData;

        /// <summary>
        /// Client notification MessageEndPoint
        /// </summary>
        private string notification;
        private string locale;
        private string clientRefId;

        /// <summary>
        /// Max runtime timeout and Result Delete timeout
        /// </summary>
        private int maxRuntimeInSeconds;
        private int purgeResultAfterMinutes;

        private string server;


        /// <summary>
        /// Input-/Output data and log files
        /// </summary>
        private string inputData;
        private string outputData;
        private string logFile;

        /// <summary>
        /// Job Status
        /// </summary>
        private JobStatus status;
        private int progress;
        private string message;
        private ErrorCode errorCode;

        /// <summary>
        /// request, start and end times
        /// </summary>
        private long createDate;
        private long startDate;
        private long finishDate;

        /// <summary>
        /// Job paramater list
        /// </summary>
        private List<JobParameter> parameters;

        /// <summary>
        /// Derived from the parameter list, so XmlIgnore keeps it out of the serialized form; the
        /// parameter itself still travels in Parameters.
        /// </summary>
        [XmlIgnore]
        public bool IsZipUnicode
        {
            get
            {
                // A missing parameter gives false; otherwise only a value that
                // Strings.EqualsIgnoreCase matches with "true" turns the flag on, so "yes" or "1"
                // stay false.
                var param = GetParameterValue(ZIP_UNICODE);
                if (param == null)
                    return false;
                return Strings.EqualsIgnoreCase(param, "true");
            }
        }

        /// <summary>
        /// The job guid is initialized with a new GUID by default
        /// </summary>
        public Job() : this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// Creates a new job with the given GUID
        /// </summary>
        /// <param name="guid">The job guid</param>
        public Job(Guid guid) : this(guid, new JobDescriptor())
        {
        }

        /// <summary>
        /// Creates a new job with the given description
        /// </summary>
        /// <param name="descriptor">The job descriptor</param>
        public Job(JobDescriptor descriptor) : this(Guid.NewGuid(), descriptor)
        {
        }

        /// <summary>
        /// Creates a new job with the given GUID and the given description
        /// </summary>
        /// <param name="guid">The job GUID</param>
        /// <param name="descriptor">The job descriptor</param>
        public Job(Guid guid, JobDescriptor descriptor)
        {
            // ClientRefId, Server, InputData, OutputData, LogFile and Message are not set here and
            // stay null until assigned.
            this.guid               = guid;
            type                    = descriptor.Type;
            name                    = descriptor.Name;
            description             = descriptor.Description;
            owner                   = descriptor.Owner;
            priority                = descriptor.Priority;
            hasResultData           = descriptor.HasResultData;

            notification            = descriptor.Notification;
            locale                  = descriptor.Locale;

            maxRuntimeInSeconds     = descriptor.MaxRuntimeInSeconds;
            purgeResultAfterMinutes = descriptor.PurgeResultAfterMinutes;

            // A new job starts as Initializing with progress 0 and no error, which already counts
            // as active for IsActive.
            status                  = JobStatus.Initializing;
            progress                = 0;
            errorCode               = ErrorCode.NoError;

            // Tick 0 (DateTime.MinValue) marks a start or finish date that was never set;
            // CleanupEndedJobs relies on this to skip jobs without a finish date.
            createDate              = DateTime.Now.Ticks;
            startDate               = DateTime.MinValue.Ticks;
            finishDate              = DateTime.MinValue.Ticks;

            // Starts empty; AddParameter fills it and GetParameterValue searches it.
            parameters              = new List<JobParameter>();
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
            set { priority = value; }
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
            get { return clientRefId; }
            set { clientRefId = value; }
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
            get { return this.logFile; }
            set { this.logFile = value; }
        }      

        public JobStatus Status
        {
            get
            {
                // Locks on the instance; UpdateStatus reads and writes Status while already
                // holding the same lock, and Monitor locks are reentrant, so this does not
                // deadlock.
                lock (this)
                {
                    return status;
                }
            }
            set
            {
                lock (this)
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
            set { errorCode = value; }
        }

        public DateTime CreateDate
        {
            // Rebuilt from ticks alone, so the DateTimeKind of the value that was set is not kept
            // and the result has Kind Unspecified.
            get { return new DateTime(createDate); }
            set { createDate = value.Ticks; }
        }

        public DateTime StartDate
        {
            get { return new DateTime(startDate); }
            set { startDate = value.Ticks; }
        }

        public DateTime FinishDate
        {
            get { return new DateTime(finishDate); }
            set { finishDate = value.Ticks; }
        }

        /// <summary>
        /// Replacing the list changes what GetParameterValue and AddParameter work on from then on.
        /// </summary>
        public List<JobParameter> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        [XmlIgnore]
        public bool IsActive
        {
            // Initializing, Starting and Running are the only active states.
            get { return status == JobStatus.Initializing || status == JobStatus.Starting || status == JobStatus.Running; }
        }

        [XmlIgnore]
        public bool HasEnded
        {
            // Which states count as ended is decided by JobServerEnums.IsFinalizedState.
            get { return JobServerEnums.IsFinalizedState(status); }
        }

        [XmlIgnore]
        public bool HasFailed
        {
            // FailedToStart, Killed and Failed count as failed; CleanupEndedJobs uses this to
            // apply a fixed one-day retention.
            get { return status == JobStatus.FailedToStart || status == JobStatus.Killed || status == JobStatus.Failed; }
        }

        public override bool Equals(object obj)
        {
            // Two jobs are equal when their GUIDs match, whatever their status or other fields;
            // GetHashCode hashes the same GUID so this holds in hash collections.
            if (obj == this)
                return true;
            
            Job job = obj as Job;
            if (job == null)
                return false;

            if (!job.Guid.Equals(guid))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return guid.GetHashCode();
        }

        /// <summary>
        /// Create duplicate
        /// </summary>
        /// <returns>The clone of the job</returns>
        public object Clone()
        {
            // MemberwiseClone copies fields only, so the clone and the original share the same
            // parameters list and JobParameter objects; a parameter change through either is seen
            // by both.
            return MemberwiseClone();
        }

        public string GetParameterValue(string parameterName)
        {
            lock (this)
            {
                // Returns null when no parameter with that name exists.
                JobParameter jobParameter = JobParameter.Find(parameters, parameterName);
                return jobParameter != null ? jobParameter.Value : null;
            }
        }

        public void AddParameter(string name, string value)
        {
            lock (this)
            {
                // Works as an upsert: an existing name gets its value overwritten, so this method
                // never adds a second entry with the same name.
                JobParameter jobParameter = JobParameter.Find(parameters, name);
                if (jobParameter != null) 
                {
                    jobParameter.Value = value;
                } else 
                {
                    parameters.Add(new JobParameter(name, value));
                }
            }
        }        

        /// <summary>
        /// Synchronize this instance with a JobStatusChangedEvent
        /// if the status of this job is changed
        /// set timestamp and store it persistently
        /// </summary>
        /// <param name="jobStatusChangedEvent">The event with the new status data</param>
        /// <returns>true if the status was changed</returns>
        public bool UpdateStatus(JobStatusChangedEvent jobStatusChangedEvent)
        {
            lock (this)
            {

                // Returns false and changes nothing when status, progress and message all match; a
                // differing ErrorCode alone does not count as a change. The static string.Equals
                // treats two null messages as equal.
                if (Status == jobStatusChangedEvent.NewStatus && Progress == jobStatusChangedEvent.Progress && string.Equals(Message, jobStatusChangedEvent.Message))
                    return false;

                Status    = jobStatusChangedEvent.NewStatus;
                Progress  = jobStatusChangedEvent.Progress;
                Message   = jobStatusChangedEvent.Message;
                ErrorCode = jobStatusChangedEvent.ErrorCode;

                // A Starting event sets a fresh start date and clears any earlier finish date and
                // progress, so a restarted job does not keep data from its previous run.
                if (Status == JobStatus.Starting)
                {
                    StartDate = DateTime.Now;
                    FinishDate = DateTime.MinValue;
                    Progress = 0;
                }
                else if (JobServerEnums.IsFinalizedState(Status))
                {
                    // A final state gets a finish date; only Finished forces progress to 100, so
                    // an event with Finished and progress 80 is stored as 100, while Failed keeps
                    // the progress from the event.
                    FinishDate = DateTime.Now;
                    if (Status == JobStatus.Finished)
                        Progress = 100;
                }
                return true;
            }
        }
    }
}
