/*
 * Serializable status of one job type: its name, the resource types a machine must offer to run
 * it, and how many of its jobs are active. FindBest chooses, from a list of such entries, the one
 * that applies to a requested job type: an exact case-insensitive name match first, otherwise the
 * most specific entry whose type is a base of the requested one, or null when none qualifies.
 */
using System;
using System.Collections.Generic;

using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.States
{
    [Serializable]
    public class JobTypeStatus
    {
        public JobTypeStatus()
            : this(null)
        {
        }

        public JobTypeStatus(string jobType)
        {
            this.jobType = jobType;
            // The list starts empty rather than null; the setter can still replace it with null.
            this.requiredResources = new List<string>();
        }

        public string JobType
        {
            get { return jobType; }
            set { jobType = value; }
        }

        /// <summary>
        /// Each list element is written to XML as a ResourceType element.
        /// </summary>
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

        #region Static

        /// <summary>
        /// statusList must not be null; an empty list returns null.
        /// </summary>
        public static JobTypeStatus FindBest(List<JobTypeStatus> statusList, string jobTypeString)
        {
            // First, see if there's an exact match
            foreach (JobTypeStatus typeStatus in statusList)
            {
                // The first exact match wins, so with duplicate names later entries are never
                // returned.
                if (Strings.EqualsIgnoreCase(typeStatus.JobType, jobTypeString))
                {
                    return typeStatus;
                }
            }

            // No exact match - let's look for the most specific configuration

            JobType jobType = Types.JobType.CreateInstance(jobTypeString);

            JobTypeStatus bestMatch = null;
            // Starting at 0 with a strict comparison means an entry with zero components is never
            // chosen, and on a tie the earlier entry is kept.
            int maxMatch = 0;
            foreach (JobTypeStatus typeStatus in statusList)
            {
                JobType type = Types.JobType.CreateInstance(typeStatus.JobType);
                // Only entries whose type reports itself as a base of the requested type are
                // candidates.
                if (type.IsBaseType(jobType))
                {
                    // For example, two candidate base types with 1 and 2 components: the one with
                    // 2 is kept as the best match.
                    if (type.ComponentCount > maxMatch)
                    {
                        bestMatch = typeStatus;
                        maxMatch = type.ComponentCount;
                    }
                }
            }

            return bestMatch;
        }
        #endregion Static

        #region Data

        string jobType;

        // Job can be executed only on machine containing all of these resources 
        List<string> requiredResources;

        // Number of jobs that are currently running or waiting for resources 
        int activeJobCount;
        #endregion Data
    }
}
