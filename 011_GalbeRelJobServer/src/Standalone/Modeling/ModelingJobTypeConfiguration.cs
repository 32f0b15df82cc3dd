using System;
using System.Xml.Serialization;

namespace GalbeRel.JobServer.Standalone.Modeling
{
	/// <summary>
	/// Configuration-dependent part of the Modeling Worker.
	/// Can be serialized and sent to the JobServer.
	/// </summary>
	[Serializable]
	public class ModelingJobTypeConfiguration : JobTypeConfiguration
    {
        /// <summary>
        /// Job type key under which this configuration is registered and looked up.
        /// </summary>
        public static readonly string JOB_TYPE = "modeling";

        /// <summary>
        /// Passes 2 * 60 * 60 = 7200 seconds (two hours) and 1 to the base constructor; their
        /// meaning is defined by JobTypeConfiguration.
        /// </summary>
        public ModelingJobTypeConfiguration()
			: base(JOB_TYPE, 2 * 60 * 60, 1)
        {
        }
    }
}
