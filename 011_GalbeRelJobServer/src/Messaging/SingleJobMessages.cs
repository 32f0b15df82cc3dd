/*
 * Defines request and response message pairs for single-job operations on a job server. Each
 * request carries its arguments as serializable properties and has a parameterless constructor for
 * XML deserialization. On execution, DoExecute receives the IJobServer and a fresh response, calls
 * the matching server method and stores the result on the response. Most responses start with an
 * empty default result. CreateJobResponse leaves its Job null until execution sets it.
 */
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.Types;

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class CanHandleJobRequest : AbstractExecutableXmlRequest<IJobServer, CanHandleJobResponse>
    {
        private string jobType;
        private List<JobParameter> jobParameters;

        public CanHandleJobRequest() : base()
        {
        }
       
        public CanHandleJobRequest(string jobType, List<JobParameter> jobParameters) : base()
        {
            this.jobType = jobType;
            this.jobParameters = jobParameters;
        }
        
        public string JobType
        {
            get { return jobType; }
            set { jobType = value; }
        }

        public List<JobParameter> JobParameters
        {
            get { return jobParameters; }
            set { jobParameters = value; }
        }

        /// <summary>
        /// The job type and parameters are passed on as received, and the server's result replaces
        /// the default result object.
        /// </summary>
        protected override void DoExecute(IJobServer jobServer, CanHandleJobResponse response)
        {                                    
            response.CanHandleJobResult = jobServer.CanHandleJob(jobType, jobParameters);
        }
    }

    [Serializable]
    public class CanHandleJobResponse : XmlResponse
    {
        private CanHandleJobResult canHandleJobResult;

        public CanHandleJobResponse() : base()
        {
            // Default result object, so the response never carries a null result before execution.
            canHandleJobResult = new CanHandleJobResult();
        }
        
        public CanHandleJobResult CanHandleJobResult
        {
            get { return canHandleJobResult; }
            set { canHandleJobResult = value; }
        }
    }

    [Serializable]
    public class AssignJobRequest : AbstractExecutableXmlRequest<IJobServer, AssignJobResponse>
    {
        private Job job;

        public AssignJobRequest() : base()
        {
        }

        public AssignJobRequest(Job job) : base()
        {
            this.job      = job;
        }

        public Job Job
        {
            get { return job; }
            set { job = value; }
        }

        protected override void DoExecute(IJobServer jobServer, AssignJobResponse response)
        {
            // The GUID is copied from the submitted job before AssignJob is called, so the
            // response names the job the result belongs to.
            response.JobGuid        = job.Guid;
            response.AssignJobResult = jobServer.AssignJob(job);                            
        }
    }

    [Serializable]
    public class AssignJobResponse : XmlResponse
    {
        private Guid jobGuid;
        private AssignJobResult assignJobResult;

        public AssignJobResponse() : base()
        {
            // Default result object, so a response that was never executed still carries one.
            assignJobResult = new AssignJobResult();
        }
        
        public Guid JobGuid
        {
            get { return jobGuid; }
            set { jobGuid = value; }
        }

        public AssignJobResult AssignJobResult
        {
            get { return assignJobResult; }
            set { assignJobResult = value; }
        }
    }

    [Serializable]
    public class CreateJobRequest : AbstractExecutableXmlRequest<IJobServer, CreateJobResponse>
    {
        private JobDescriptor            descriptor;
        private List<JobParameter>       parameters;
        private string                   clientRefId;

        public CreateJobRequest() : base()
        {
        }
       
        public CreateJobRequest(JobDescriptor descriptor, List<JobParameter> parameters, string clientRefId) : base()
        {
            this.descriptor  = descriptor;
            this.parameters  = parameters;
            this.clientRefId = clientRefId;
        }
        
        public JobDescriptor Descriptor
        {
            get { return descriptor; }
            set { descriptor = value; }
        }

        public List<JobParameter> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        public string ClientRefId
        {
            get { return clientRefId; }
            set { clientRefId = value; }
        }

        protected override void DoExecute(IJobServer jobServer, CreateJobResponse response)
        {
            // The server builds the job from the descriptor, the parameters and the client
            // reference; the response returns the whole created Job.
            response.Job = jobServer.CreateJob(descriptor, parameters, clientRefId);
        }
    }

    [Serializable]
    public class CreateJobResponse : XmlResponse
    {
        private Job job;
        
        public CreateJobResponse() : base()
        {
        }

        public Job Job
        {
            get { return job; }
            set { job = value; }
        }
    }

    [Serializable]
    public class DeleteJobRequest : AbstractExecutableXmlRequest<IJobServer, DeleteJobResponse>
    {
        private Guid guid;
        private bool force;

        public DeleteJobRequest() : base()
        {
            // Deletion is not forced by default; only the two-argument constructor can set it.
            force = false;
        }
        
        public DeleteJobRequest(Guid guid, bool force) : base()
        {            
            this.guid        = guid;
            this.force       = force;
        }

        public Guid Guid
        {
            get { return guid; }
            set { guid = value; }
        }

        public bool Force
        {
            get { return force; }
            set { force = value; }
        }

        protected override void DoExecute(IJobServer jobServer, DeleteJobResponse response)
        {                                      
            // The force flag is passed through unchanged to the server's DeleteJob.
            response.DeleteJobResult = jobServer.DeleteJob(guid, force);
        }
    }

    [Serializable]
    public class DeleteJobResponse : XmlResponse
    {        
        private DeleteJobResult result;

        public DeleteJobResponse() : base()
        {
            result = new DeleteJobResult();
        }
        
        public DeleteJobResult DeleteJobResult
        {
            get { return result; }
            set { result = value; }
        }
    }

    [Serializable]
    public class FindJobsRequest : AbstractExecutableXmlRequest<IJobServer, FindJobsResponse>
    {        
        private string filterExpression;

        public FindJobsRequest() : base()
        {
        }
            
        public FindJobsRequest(string filterExpression) : base()
        {
            this.filterExpression = filterExpression;
        }
            
        public string FilterExpression
        {
            get { return filterExpression; }
            set { filterExpression = value; }
        }
        
        
        protected override void DoExecute(IJobServer jobServer, FindJobsResponse response)
        {
            // The filter string is passed to the server as received; JobQueueProcessor builds
            // filters in the same form, such as "Status = 'ReadyForExecution'".
            response.JobList = jobServer.FindJobs(filterExpression);
        }
    }
    
    [Serializable]
    public class FindJobsResponse : XmlResponse
    {        
        private List<Job> jobList;

        public FindJobsResponse() : base()
        {
            // Starts as an empty list, so no result means zero jobs rather than null.
            jobList = new List<Job>();
        }
        
        public List<Job> JobList
        {
            get { return jobList; }
            set { jobList = value; }
        }
    }

    [Serializable]
    public class GetFileTransferConnectionsRequest : AbstractExecutableXmlRequest<IJobServer, GetFileTransferConnectionsResponse>
    {        
        public GetFileTransferConnectionsRequest() : base()
        {
        }
      
        protected override void DoExecute(IJobServer jobServer, GetFileTransferConnectionsResponse response)
        {
            // Takes no arguments; the server supplies the whole connection list.
            response.ConnectionList = jobServer.GetFileTransferConnections();
        }
    }

    [Serializable]
    public class GetFileTransferConnectionsResponse : XmlResponse
    {
        private List<string> connectionList;

        public GetFileTransferConnectionsResponse() : base()
        {
            connectionList = new List<string>();
        }

        /// <summary>
        /// XmlArrayItem writes each string as a "Connection" element inside the list.
        /// </summary>
        [XmlArrayItem(typeof(string), ElementName="Connection")]
        public List<string> ConnectionList
        {
            get { return connectionList; }
            set { connectionList = value; }
        }        
    }

    [Serializable]
    public class GetJobFileInfoRequest : AbstractExecutableXmlRequest<IJobServer, GetJobFileInfoResponse>
    {
        private List<Guid> jobGuids;

        public GetJobFileInfoRequest() : base()
        {
        }
       
        public GetJobFileInfoRequest(List<Guid> jobGuids) : base()
        {
            this.jobGuids = jobGuids;
        }
        
        public List<Guid> JobGuids
        {
            get { return jobGuids; }
            set { jobGuids = value; }
        }

        protected override void DoExecute(IJobServer jobServer, GetJobFileInfoResponse response)
        {
            // The GUID list is forwarded as received; the response carries whatever JobFileInfo
            // list the server returns.
            response.JobFileInfoList = jobServer.GetJobFileInfo(jobGuids);
        }
    }

    [Serializable]
    public class GetJobFileInfoResponse : XmlResponse
    {        
        private List<JobFileInfo> jobFileInfoList;

        public GetJobFileInfoResponse() : base()
        {
           jobFileInfoList = new List<JobFileInfo>();
        }
       
        public List<JobFileInfo> JobFileInfoList
        {
            get { return jobFileInfoList; }
            set { jobFileInfoList = value; }
        }
    }

    [Serializable]
    public class GetJobListRequest : AbstractExecutableXmlRequest<IJobServer, GetJobListResponse>
    {
        private bool includeBackupJobs;

        /// <summary>
        /// The parameterless form excludes backup jobs.
        /// </summary>
        public GetJobListRequest() : this(false)
        {
        }
  
        public GetJobListRequest(bool includeBackupJobs) : base()
        {
            this.includeBackupJobs = includeBackupJobs;
        }
    
        public bool IncludeBackupJobs
        {
            get { return includeBackupJobs; }
            set { includeBackupJobs = value; }
        }

        protected override void DoExecute(IJobServer jobServer, GetJobListResponse response)
        {
            // The result is stored in JobList on the response.
            response.JobList = jobServer.GetJobList(includeBackupJobs);
        }
    }
}
