/*
 * Describes one kind of job worker by its key, the job type names it can run, the resource types
 * it needs and whether it reports progress. GetSupportingJobType first translates an older job
 * type name. It then picks, among the worker's listed types, one that JobType treats as a base of
 * the request and that has the most components. Supports is true when such a type exists.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.JobServer.Types;
using System.Xml.Serialization;


namespace GalbeRel.JobServer.Standalone
{
    public class JobWorkerConfiguration : AbstractKeyedConfiguration
    {
        private List<string>    supportedJobTypes;
        private List<string>    requiredResources;
        private bool            reportProgress;


        public JobWorkerConfiguration() : this(null)
        {
        }

        public JobWorkerConfiguration(string workerType) : base(workerType)
        {
            this.supportedJobTypes  = new List<string>();
            this.requiredResources  = new List<string>();
            this.reportProgress     = false;
        }
        
        public string WorkerType
        {
            get { return this.Key; }
            set { this.Key = value; }
        }

        /// <summary>
        /// Each list entry is written as a JobType element inside the list's element.
        /// </summary>
        [XmlArrayItem("JobType")]
        public List<string> SupportedJobTypes 
        {
            get { return supportedJobTypes; }
            set { supportedJobTypes = value; }
        }

        [XmlArrayItem("ResourceType")]
        public List<string> RequiredResources 
        { 
            get { return requiredResources; }
            set { requiredResources = value; }
        }

        public bool ReportProgress
        {
            get { return reportProgress; }
            set { reportProgress = value; }
        }

        public bool Supports(string jobTypeString)
        {
            string supportingJobType = GetSupportingJobType(jobTypeString);
            return (supportingJobType != null);
        }

        public string GetSupportingJobType(string jobTypeString)
        {
            // Mapping first lets a request that uses an older name match the current names listed
            // here.
            string legacy           = JobTypeConfiguration.MapLegacyJobType(jobTypeString);
            JobType jobType         = JobType.CreateInstance(legacy);

            JobType supporting      = null;
            // Because the count starts at zero and the test is strictly greater-than, a candidate
            // with ComponentCount 0 is never chosen, and among candidates with equal counts the
            // first listed wins.
            int maxComponentCount   = 0;
            foreach (string type in supportedJobTypes)
            {
                JobType other = JobType.CreateInstance(type);
                // If two listed types both qualify, with component counts 1 and 2, the one with 2
                // is kept whatever their order in the list.
                if (other.IsBaseType(jobType) && (other.ComponentCount > maxComponentCount))
                {
                    supporting = other;
                    maxComponentCount = other.ComponentCount;
                }
            }

            // Returns the worker's own matching entry, not the requested name; the result is null
            // when the list is empty or no entry qualifies.
            return (supporting != null) ? supporting.ToString() : null;
        }

        public override bool Update(Version fromVersion)
        {
            return false;
        }
    }
}
