using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Configuration;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Standalone
{
    /// <summary>
    /// Configuration of a job worker
    /// </summary>
	public class JobWorkerConfiguration : AbstractKeyedConfiguration
    {
        /// <summary>
        /// Both lists start empty rather than null, so Supports and the status report can iterate
        /// them without null checks.
        /// </summary>
        private List<string> supportedJobTypes; // list of job types this worker can process
        private List<string> requiredResources; // list of resources required by this job worker

        /// <summary>
        /// Defaults to false; a worker must opt in to progress reporting.
        /// </summary>
        private bool reportProgress; // whether this job worker reports its progress back to the job system

        /// <summary>
        /// Creates a new instance with an undefined job type
        /// </summary>
        public JobWorkerConfiguration()
            : this(null)
        {
            // nop
        }

        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="workerType">the worker type of the job worker</param>
        public JobWorkerConfiguration(string workerType)
            : base(workerType)
        {
            this.supportedJobTypes = new List<string>();
            this.requiredResources = new List<string>();

            this.reportProgress = false;
        }

        /// <summary>
        /// The worker type. This is the name of the job worker which can be uses
        /// to instantiate a specific object that implements the job worker.
        /// </summary>
        public String WorkerType
        {
            // The worker type is stored as the configuration key, so renaming a worker type
            // changes its identity in keyed lookups.
            get { return this.Key; }
            set { this.Key = value; }
        }

        /// <summary>
        /// A list of job types which can be processed by the job worker
        /// </summary>
        [XmlArrayItem("JobType")]
        public List<string> SupportedJobTypes
        {
            get { return this.supportedJobTypes; }
            set { this.supportedJobTypes = value; }
        }

        /// <summary>
        /// A list of resources required by this job worker
        /// </summary>
        [XmlArrayItem("ResourceType")]
        public List<string> RequiredResources
        {
            get { return this.requiredResources; }
            set { this.requiredResources = value; }
        }

        /// <summary>
        /// Whether the worker can report progress or not.
        /// </summary>
        public bool ReportProgress
        {
            get { return this.reportProgress; }
            set { this.reportProgress = value; }
        }

        /// <summary>
        /// Checks whether the job worker supports a job type
        /// </summary>
        /// <param name="jobTypeString">a job type</param>
        /// <returns>true if the job worker supports the job type, false otherwise</returns>
        public bool Supports(String jobTypeString)
        {
            string supportingString = this.GetSupportingJobType(jobTypeString);

            return (supportingString != null);
        }

        /// <summary>
        /// Returns the supporting job type for a given job type string.
        /// Returns null if no job type is supported.
        /// </summary>
        /// <param name="jobTypeString">a job type</param>
        /// <returns></returns>
        public string GetSupportingJobType(String jobTypeString)
        {
            // Legacy job type names are mapped first, so old and new names resolve to the same
            // supported entry.
            string mappedJobTypeString = JobTypeConfiguration.MapLegacyJobType(jobTypeString);

            JobType jobType = JobType.CreateInstance(mappedJobTypeString);

            JobType bestJobType = null; // the job type that matches best

            // Only a strictly greater component count replaces the current best, so on a tie the
            // first entry in supportedJobTypes wins.
            int componentCount = 0; // the number of components this job type has
                                    // is being used to select the best match
                                    // (i.e. the one that has the most components)

            foreach (string supportedJobTypeString in this.supportedJobTypes)
            {
                JobType supportedJobType = JobType.CreateInstance(supportedJobTypeString);

                // Among all supported types that are base types of the requested one, the most
                // specific (most components) is chosen.
                if (supportedJobType.IsBaseType(jobType)
                 && supportedJobType.ComponentCount > componentCount)
                {
                    bestJobType = supportedJobType;
                    componentCount = supportedJobType.ComponentCount;
                }
            }

            // Null means no supported type covers the request; Supports relies on this to return
            // false.
            return (bestJobType != null)
				? bestJobType.ToString()
				: null;
        }

		#region AbstractKeyedConfiguration members

        /// <summary>
        /// Updates the receiver for a version change.
        /// </summary>
        /// <param name="fromVersion">old version</param>
        /// <returns>true iff the receiver changed because of this update</returns>
        public override bool Update(Version fromVersion)
		{
			// No version-dependent changes exist yet, so this always reports that nothing changed.
			bool result = false;

			return result;
		}

		#endregion AbstractKeyedConfiguration members
	}
}
