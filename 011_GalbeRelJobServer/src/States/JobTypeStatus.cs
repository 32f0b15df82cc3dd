using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.States
{
	/// <summary>
	/// Describes the capabilities of a Job Server (i.e. which
	/// types of jobs can be executed on a <see cref="IJobServer"/>).
	/// </summary>
	/// <seealso cref="ResourceStatus"/>
	[Serializable]
	public class JobTypeStatus
	{
		private string jobType;
		private List<String> requiredResources;
		private int activeJobCount;

		public JobTypeStatus() : this(null) {}

		public JobTypeStatus(string jobType)
		{
			this.jobType = jobType;
			requiredResources = new List<string>();
		}

		public string JobType
		{
			get { return jobType; }
			set { jobType = value; }
		}

		[System.Xml.Serialization.XmlArrayItem("ResourceType")]
		public List<string> RequiredResources
		{
			get { return requiredResources; }
			set { requiredResources = value; }
		}

		public int ActiveJobCount
		{
			get { return activeJobCount; }
			set { activeJobCount = value; }
		}

		/// <summary>
		/// Find a <see cref="JobTypeStatus"/> object within a
		/// list of these objects which is best applicable for
		/// a job with a given type. The algorithm first tries to find
		/// an object with an identical type which leads to an exact
		/// match. If this doesn't work, it tries to the find
		/// an object whose type is a base type of the specified job type.
		/// </summary>
		/// <param name="statusList"></param>
		/// <param name="jobTypeString"></param>
		/// <returns>null if no appropriate object could be found</returns>
		public static JobTypeStatus FindBest(List<JobTypeStatus> statusList, string jobTypeString)
		{
			// first try to get exact match
			foreach(JobTypeStatus status in statusList)
			{
				// Case is ignored, so a type differing only in case matches here before any base
				// type is considered.
				if(Strings.EqualsIgnoreCase(status.JobType, jobTypeString))
					return status;
			}
			Types.JobType jobType = Types.JobType.CreateInstance(jobTypeString);
			JobTypeStatus bestSupportedTypeSoFar = null;
			// Starting at 0 with a strict greater-than means the base type with the most
			// components wins. Ties keep the earlier list entry, and a type with zero components
			// is never chosen.
			int bestMatchSoFar = 0;
			foreach(JobTypeStatus status in statusList)
			{
				Types.JobType supportedJobType = Types.JobType.CreateInstance(status.JobType);
				if (supportedJobType.IsBaseType(jobType))
				{
					if (supportedJobType.ComponentCount > bestMatchSoFar)
					{
						bestSupportedTypeSoFar = status;
						bestMatchSoFar = supportedJobType.ComponentCount;
					}
				}
			}
			return bestSupportedTypeSoFar;
		}
	}
}
