/*
 * Ordered set of resource configurations, with constructors for an empty set, a list, or a copy of
 * another set. Ordering and duplicate handling come from OrderedSet.
 */
using System.Collections.Generic;

using GalbeRel.AutomationCore.Collections;

namespace GalbeRel.JobServer.Standalone
{
    public class ResourceConfigurationSet : OrderedSet<ResourceConfiguration>
    {
        #region Constructors

        public ResourceConfigurationSet()
            :base()
        {
        }

        public ResourceConfigurationSet(List<ResourceConfiguration> configurations)
            :base(configurations)
        {
        }

        public ResourceConfigurationSet(ResourceConfigurationSet configurations)
            :base(configurations)
        {
        }
        #endregion
    }
}
