/*
 * Defines the generic job type with a base value of 600 seconds. The parameterless constructor
 * uses JOB_TYPE, while the other lets a caller give a different job type with the same value.
 */
using System;

namespace GalbeRel.JobServer.Standalone.Generic
{
	[Serializable]
	public class GenericJobTypeConfiguration : JobTypeConfiguration
	{
		public GenericJobTypeConfiguration() : this(JOB_TYPE)
		{
		}

		public GenericJobTypeConfiguration(string jobType) : base(jobType, 600 /* 10 minutes */)
		{
		}
		
		public static readonly string JOB_TYPE = "generic";
	}
}
