/*
 * Ordered set of job worker configurations. Each constructor only forwards to OrderedSet, starting
 * empty, from a list or from another set.
 */
using System.Collections.Generic;


using GalbeRel.AutomationCore.Collections;

namespace GalbeRel.JobServer.Standalone
{
	public class JobWorkerConfigurationSet : OrderedSet<JobWorkerConfiguration>
	{
        public JobWorkerConfigurationSet()
            : base()
		{
		}

        public JobWorkerConfigurationSet(List<JobWorkerConfiguration> configurations)
            : base(configurations)
		{
		}

        public JobWorkerConfigurationSet(JobWorkerConfigurationSet configurations)
            : base(configurations)
		{
		}
	}
}
