/*
 * Holds one job server's state in a form that can be serialized to XML: its endpoint, connection
 * state, supported job types, resources, printers, jobs and master servers. Load is derived rather
 * than stored. GetResourceUsage sums ActiveJobCount over the job types that require a resource,
 * and GetResourceLoad divides that sum by the resource's MaxNumberInstances. ResourcesAvailable
 * accepts a job type only while every resource it requires is below full load, and AddJob keeps
 * the active counts in step with the job list. Several members take lock(this); list getters hold
 * it only while reading the reference.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.JobServer.States
{
	[Serializable]
	public class JobServerStatus
	{
		/// <summary>
		/// XmlSerializer needs a parameterless constructor. This one leaves the endpoint null and
		/// the connection state Unknown.
		/// </summary>
		public JobServerStatus() : this(null)
		{
		}

		public JobServerStatus(MessageEndPoint messageEndPoint) : this(messageEndPoint, ConnectionState.Unknown)
		{
		}

		public JobServerStatus(MessageEndPoint messageEndPoint, ConnectionState connectionState)
		{
			this.messageEndPoint = messageEndPoint;
			this.connectionState = connectionState;
			this.supportedJobTypes = new List<JobTypeStatus>();
			this.availableResources = new List<ResourceStatus>();
			this.installedPrinters = new List<PrinterInfo>();
			this.jobs = new List<Job>();
			// A new status starts enabled, while isDistributed stays false.
			this.isEnabled = true;
			this.masterServers = new List<string>();
		}
		public MessageEndPoint MessageEndPoint
		{
			get { return messageEndPoint; }
			set { messageEndPoint = value; }
		}
		
		public ConnectionState ConnectionState
		{
			get { return connectionState; }
			set { connectionState = value; }
		}

		public List<JobTypeStatus> SupportedJobTypes
		{
			get 
			{
				lock (this)
				{
					// The lock covers only reading the reference; callers then use the list
					// without holding it.
					return supportedJobTypes;
				}
			}
			set { supportedJobTypes = value; }
		}

		public List<ResourceStatus> AvailableResources
		{
			get
			{
				lock (this)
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
				lock (this)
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
		/// Items are serialized under the name MessageEndPoint, but each entry is a URI string that
		/// IsRegisteredFor parses.
		/// </summary>
		[XmlArrayItem("MessageEndPoint")]
		public List<string> MasterServers
		{
			get { return masterServers; }
			set { masterServers = value; }
		}

		public List<JobTypeStatus> AddSupportedJobType(JobTypeStatus jobTypeStatus)
		{
			bool found = false;
			// Job types are matched with exact, case-sensitive Equals. If an entry already exists,
			// it is kept and the new one is dropped.
			foreach (JobTypeStatus jobTypeStatusEntry in supportedJobTypes)
			{
				if (jobTypeStatusEntry.JobType.Equals(jobTypeStatus.JobType))
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				supportedJobTypes.Add(jobTypeStatus);
			}
			return supportedJobTypes;
		}

		public List<JobTypeStatus> AddAvailableResource(ResourceStatus resourceStatus)
		{
			bool found = false;
			foreach (ResourceStatus resourceStatusEntry in availableResources)
			{
				// Resources are matched by ResourceType in the same way, and the first entry added
				// for a type is kept.
				if (resourceStatusEntry.ResourceType.Equals(resourceStatus.ResourceType))
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				availableResources.Add(resourceStatus);
			}
			return supportedJobTypes;
		}

		public ResourceStatus GetResourceStatus(string resourceType)
		{
			lock (this)
			{
				foreach (ResourceStatus resourceStatusEntry in availableResources)
				{
					if (resourceStatusEntry.ResourceType.Equals(resourceType))
					{
						return resourceStatusEntry;
					}
				}
				return null;
			}
		}

		public JobTypeStatus GetJobTypeStatus(string jobTypeString)
		{
			lock (this)
			{
				return JobTypeStatus.FindBest(supportedJobTypes, jobTypeString);
			}
		}

		public void AddJob(Job job)
		{
			lock (this)
			{
				jobs.Add(job);
				// This call nests lock(this). Monitor locks are re-entrant, so the same thread
				// does not block itself.
				JobTypeStatus jobTypeStatus = GetJobTypeStatus(job.Type);
				if (jobTypeStatus != null)
				{
					// Only jobs that are active when added raise their job type's count.
					if (job.IsActive)
					{
						jobTypeStatus.ActiveJobCount++;
					}
				}
				else
				{
					Logger.Warning("Couldn't find appropriate JobTypeStatus");
				}
			}
		}

		public int GetResourceUsage(string resourceType)
		{
			lock (this)
			{
				int usageCount = 0;
				foreach (JobTypeStatus jobTypeStatus in this.SupportedJobTypes)
				{
					// For example, job types A with 2 active jobs and B with 1 active job, both
					// requiring Drafting, give a usage of 3.
					if (jobTypeStatus.RequiredResources.Contains(resourceType))
					{
						usageCount += jobTypeStatus.ActiveJobCount;
					}
				}
				return usageCount;
			}
		}

		public double GetResourceLoad(string resourceType)
		{
			lock (this)
			{
				ResourceStatus resourceStatus = GetResourceStatus(resourceType);
				if (resourceStatus == null)
				{
					// An unknown resource counts as fully loaded, so any job that needs it is
					// refused.
					return 1.0;
				}
				else
				{
					int usageCount = GetResourceUsage(resourceType);
					// For example, a usage of 3 with MaxNumberInstances 4 gives 0.75. A usage of 4
					// gives 1.0, which ResourcesAvailable treats as full.
					return ((double) usageCount / (double) resourceStatus.MaxNumberInstances);
				}
			}
		}

		public bool ResourcesAvailable(string jobType)
		{
			JobTypeStatus jobTypeStatus = GetJobTypeStatus(jobType);
			if (jobTypeStatus == null)
			{
				// An unknown job type never has resources available.
				return false;
			}
			List<string> requiredResources = jobTypeStatus.RequiredResources;
			foreach (string requiredResource in requiredResources)
			{
				double load = GetResourceLoad(requiredResource);
				if (load >= 1.0)
				{
					return false;
				}
			}
			return true;
		}

		public bool IsRegisteredFor(string hostname)
		{
			if (hostname == null) return false;

			foreach (string masterServerUri in masterServers)
			{
				try 
				{
					// An entry that is not a valid absolute URI makes the Uri constructor throw.
					// It is logged and skipped rather than counted as a match.
					Uri uri = new Uri(masterServerUri);
					if (NetUtilities.IsHostIdentical(uri.Host, hostname, true))
					{
						return true;
					}
				}
				catch (Exception e)
				{
					Logger.Error(e.ToString());
				}
			}
			return false;			
		}

		public string VersionString
		{
			get
			{
				// Version itself is marked XmlIgnore, so this string is the form that is
				// serialized and later parsed back.
				if (Version == null) return null;
				return version.ToString();
			}
			set
			{
				try
				{
					// Version needs two to four numeric parts. Anything else, including null, is
					// logged and falls back to 1.0.0.0.
					version = new Version(value);
				}
				catch
				{
					Logger.Error("Can't create Version object from " + value);
					version = new Version("1.0.0.0");
				}
			}
		}

		[XmlIgnore]
		public Version Version
		{
			get { return version; }
			set { version = value; }
		}
		
		// Private data
		private Version				version;
		private MessageEndPoint		messageEndPoint;
		private ConnectionState		connectionState;
		private List<JobTypeStatus>	supportedJobTypes;
		private List<ResourceStatus>	availableResources;
		private List<PrinterInfo>	installedPrinters;
		private List<Job>			jobs;
		private bool				isDistributed;
		private bool				isEnabled;
		private List<string>		masterServers;
	}
}
