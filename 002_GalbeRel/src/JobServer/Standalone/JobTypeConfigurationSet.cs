using System.Collections.Generic;
using GalbeRel.AutomationCore.Collections;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.CSV;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Standalone
{
    public class JobTypeConfigurationSet : OrderedSet<JobTypeConfiguration>
    {
        public JobTypeConfigurationSet()
        {
        }

        public JobTypeConfigurationSet(List<JobTypeConfiguration> configurations)
            : base(configurations)
        {
        }

        public JobTypeConfigurationSet(JobTypeConfigurationSet configurations)
            : base(configurations)
        {
        }

        /// <summary>
        /// Finds an engine that is most suitable for the given job type.
        /// If there is a direct match, this one is returned. Otherwise, this method checks the given job type
        /// for compatibility with all types. The most specific one is returned.
        /// </summary>
        public JobTypeConfiguration FindBest(string jobTypeString)
        {
            // Legacy names are mapped first, so both the direct and the prefix match see the
            // current name.
            jobTypeString = JobTypeConfiguration.MapLegacyJobType(jobTypeString);
            // check for direct match
            foreach (JobTypeConfiguration config in this)
            {
                // An exact match wins even over a longer prefix match, and the first such match in
                // set order is returned.
                if (config.TypeEquals(jobTypeString))
                {
                    return config;
                }
            }

            JobType givenType = JobType.CreateInstance(jobTypeString);
            JobTypeConfiguration bestConfiguration = null;
            int bestMatchLength = 0;

            // find the most specific engine config that supports the job type
            foreach (JobTypeConfiguration config in this)
            {
                JobType configType = JobType.CreateInstance(config.JobType);
                if (!configType.IsBaseType(givenType))
                {
                    continue;
                }
                // Strictly greater keeps the first config in set order on equal lengths. For
                // example, for "Modeling:HCG:unigraphics", "Modeling:HCG" (2) beats "Modeling"
                // (1).
                if (configType.ComponentCount <= bestMatchLength)
                {
                    continue;
                }

                bestConfiguration = config;
                bestMatchLength = configType.ComponentCount;
            }
            // Null when no configuration is a base of the given type.
            return bestConfiguration;
        }
    }
}
