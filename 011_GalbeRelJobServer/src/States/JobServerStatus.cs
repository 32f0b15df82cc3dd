/*
 * Snapshot of one job server: endpoint, connection state, version, supported job types, resources,
 * printers, jobs and master servers. It also derives capacity. Each JobTypeStatus keeps an active
 * job count, which AddJob raises for active jobs. Resource usage sums those counts over the job
 * types that need a resource, and load divides usage by that resource's maximum instances. Several
 * members lock on the instance; Monitor locks are reentrant, so the nested locking calls inside
 * AddJob and GetResourceLoad do not block.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Printing;

namespace GalbeRel.JobServer.States
{
	/// <summary>
	/// Summarizes all attributes of the JobServer, i.e. its connection state,
	/// supported job types, available resources and the jobs being processed.
	/// </summary>
	/// <seealso cref="IJobServer"/>
	[Serializable]
	public class JobServerStatus
	{
		private System.Version version;
		private MessageEndPoint messageEndPoint;
		private ConnectionState connectionState;
        private List<JobTypeStatus> supportedJobTypes;
		private List<ResourceStatus> availableResources;
        private List<PrinterInfo> installedPrinters;
		private List<Job> jobs;
        private bool isDistributed;
        private bool isEnabled;
        private List<String> masterServers;

		/// <summary>
		/// Both shorter constructors funnel into the three-argument one, so the lists start empty,
		/// IsEnabled starts true and the state defaults to ConnectionState.Unknown.
		/// </summary>
		public JobServerStatus() : this(null) {}

		public JobServerStatus(MessageEndPoint messageEndPoint) : this(messageEndPoint, ConnectionState.Unknown) {}

		public JobServerStatus(MessageEndPoint messageEndPoint, ConnectionState connectionState)
		{
			this.messageEndPoint = messageEndPoint;
			this.connectionState = connectionState;
			supportedJobTypes = new List<JobTypeStatus>();
			availableResources = new List<ResourceStatus>();
            installedPrinters = new List<PrinterInfo>();
			jobs = new List<Job>();
            isEnabled = true;
            masterServers = new List<String>();
		}

		public MessageEndPoint MessageEndPoint
		{
			get { return messageEndPoint; }
			set { messageEndPoint = value; }
		}

		/// <summary>
		/// Denotes the connection state of a job server registration
		/// from the perspective of the job server registry.
		/// </summary>
		public ConnectionState ConnectionState
		{
			get { return connectionState; }
			set { connectionState = value; }
		}
		public List<JobTypeStatus> SupportedJobTypes
		{
			get
			{
				lock(this)
				{
					return supportedJobTypes;
				}
			}
			set { supportedJobTypes = value; }
		}

		public List<ResourceStatus> AvailableResources
		{
			get
			{
				lock(this)
				{
					return availableResources;
				}
			}
			set { availableResources = value; }
		}


        public List<PrinterInfo> InstalledPrinters
		{
			get { return installedPrinters; }
			set { installedPrinters = value; }
		}

		public List<Job> Jobs
		{
			get
			{ 
				lock(this)
				{
					return jobs;
				}
			}
			set { jobs = value; }
		}

        public bool IsDistributed
        {
            get { return isDistributed; }
            set { isDistributed = value; }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        /// <summary>
        /// XML serialization names each list element MessageEndPoint, although the items are URI
        /// strings.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem("MessageEndPoint")]
        public List<String> MasterServers
        {
            get { return masterServers; }
            set { masterServers = value; }
        }

		public string VersionString
		{
			get 
			{
				// Returns null while no version has been set.
				if (Version == null) return null;
				return version.ToString();
			}
			set
			{
				try
				{
					version = new System.Version(value);
    			}
				catch
				{
					Logger.Error("Can't create Version object from " + value);
					version = new Version("1.0.0.0");
				}
			}
		}

		/// <summary>
		/// Kept out of XML, where the version travels as VersionString.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public System.Version Version
		{
			get { return version; }
			set { version = value; }
		}
		/// <summary>
		/// A status whose JobType equals, case-sensitively, one already listed is ignored; the list
		/// is returned either way.
		/// </summary>
		public List<JobTypeStatus> AddSupportedJobType(JobTypeStatus jobTypeStatus)
		{
			bool alreadyAdded = false;
			foreach(JobTypeStatus current in supportedJobTypes)
			{
				if (current.JobType.Equals(jobTypeStatus.JobType))
				{
					alreadyAdded = true;
					break;
				}
			}
			if (!alreadyAdded)
			{
				supportedJobTypes.Add(jobTypeStatus);
			}
			return supportedJobTypes;
		}

		public List<JobTypeStatus> AddAvailableResource(ResourceStatus resourceStatus)
		{
			bool alreadyAdded = false;
			foreach(ResourceStatus current in availableResources)
			{
				if (current.ResourceType.Equals(resourceStatus.ResourceType))
				{
					alreadyAdded = true;
					break;
				}
			}
			if (!alreadyAdded)
			{
				availableResources.Add(resourceStatus);
			}
			return supportedJobTypes;
		}

		/// <summary>
		/// Returns the first resource whose type matches exactly, or null.
		/// </summary>
		public ResourceStatus GetResourceStatus(string resourceType)
		{
			lock(this)
			{
				foreach(ResourceStatus rs in availableResources)
				{
					if (rs.ResourceType.Equals(resourceType))
						return rs;
				}
				return null;
			}
		}

		/// <summary>
		/// Tries an exact case-insensitive match first, then the most specific base type via
		/// JobTypeStatus.FindBest; returns null if neither is found.
		/// </summary>
		public JobTypeStatus GetJobTypeStatus(string jobTypeString)
		{
			lock(this)
			{
				return JobTypeStatus.FindBest(supportedJobTypes, jobTypeString);
			}
		}

		/// <summary>
		/// Adds a <see cref="Job"/> and increments the active job count
		/// of its job type if the job is active.
		/// </summary>
		public void AddJob(Job job)
		{
			lock(this)
			{
				jobs.Add(job);
				JobTypeStatus jobTypeStatus = GetJobTypeStatus(job.Type);
				if (jobTypeStatus != null)
				{
					// Inactive jobs are stored but leave the count unchanged, and a job whose type
					// has no match is stored and only logged.
					if (job.IsActive)
					{
						jobTypeStatus.ActiveJobCount++;
					}
				}
				else
				{
					Logger.Warning ("Couldn't find appropriate JobTypeStatus");
				}
			}
			return;
		}
		/// <summary>
		/// Example: type A requires "printer" with 2 active jobs and type B requires "printer" and
		/// "scanner" with 1, so the usage of "printer" is 3 and of "scanner" is 1.
		/// </summary>
		public int GetResourceUsage(string resourceType)
		{
			lock(this)
			{
				int usage = 0;
				foreach(JobTypeStatus jobTypeStatus in SupportedJobTypes)
				{
					if (jobTypeStatus.RequiredResources.Contains(resourceType))
					{
						usage += jobTypeStatus.ActiveJobCount;
					}
				}
				return usage;
			}
		}
		public double GetResourceLoad(string resourceType)
		{
			lock(this)
			{
				ResourceStatus resourceStatus = GetResourceStatus(resourceType);
				// An unknown resource counts as fully loaded, so ResourcesAvailable refuses jobs
				// that need it.
				if (resourceStatus == null) return 1.0;
				int usage = GetResourceUsage(resourceType);
				// Example: usage 3 with MaxNumberInstances 4 gives 0.75, and 4 of 4 gives 1.0.
				return ((double)usage) / ((double)resourceStatus.MaxNumberInstances);
			}
		}
		/// <summary>
		/// A matched job type with no required resources is always available. The result is false
		/// when no job type matches or when any required resource has a load of 1.0 or above.
		/// </summary>
		public bool ResourcesAvailable(string jobType)
		{
			JobTypeStatus jobTypeStatus = GetJobTypeStatus(jobType);
			if (jobTypeStatus == null) return false;
			List<string> required = jobTypeStatus.RequiredResources;
			foreach(string type in required)
			{
				double load = GetResourceLoad(type);
				if (load >= 1.0) return false;
			}
			return true;
		}

        /// <summary>
        /// Compares the host part of each master server URI with hostname. Strings that are not
        /// valid absolute URIs are logged and skipped rather than ending the search.
        /// </summary>
        public bool IsRegisteredFor(String hostname)
        {
            if (hostname == null)
                return false;

            foreach (String masterUriString in masterServers)
            {
                try
                {
                    Uri masterUri = new Uri(masterUriString);
                    if (NetUtilities.IsHostIdentical(masterUri.Host, hostname, true))
                        return true;
                }
                catch (Exception e)
                {
                    Logger.Error(e.ToString());
                }
            }

            return false;
        }
	}
}
