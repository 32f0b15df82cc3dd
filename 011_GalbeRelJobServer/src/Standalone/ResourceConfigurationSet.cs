using System.Collections.Generic;

using GalbeRel.AutomationCore.Collections;

namespace GalbeRel.JobServer.Standalone
{
	/// <summary>
	/// Ordered set of ResourceConfigurations
	/// </summary>
	public class ResourceConfigurationSet : OrderedSet<ResourceConfiguration>
	{
        #region Construction

		/// <summary>
		/// Creates a new empty instance
		/// </summary>
		public ResourceConfigurationSet()
			: base()
		{
            // nop
		}

        //--------------------------------------------------------

		/// <summary>
		/// Creates a new instance containing the configurations
		/// </summary>
		public ResourceConfigurationSet(List<ResourceConfiguration> configurations)
			: base(configurations)
		{
            // nop
		}

        //--------------------------------------------------------

        /// <summary>
        /// Creates a new instance containing the configurations
        /// </summary>
        public ResourceConfigurationSet(ResourceConfigurationSet configurations)
            : base(configurations)
        {
            // nop
        }

		#endregion Construction
	}
}
