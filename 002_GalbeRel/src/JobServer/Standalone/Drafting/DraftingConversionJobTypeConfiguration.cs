/*
 * Job type configuration for "drafting.conversion", which passes 3600 and 1 to the base
 * constructor.
 */
using System;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Standalone;

namespace GalbeRel.JobServer.Standalone.Drafting {
	[Serializable]
	public class DraftingConversionJobTypeConfiguration : JobTypeConfiguration {
		public static readonly string JOB_TYPE = "drafting.conversion";

		public DraftingConversionJobTypeConfiguration() : base(JOB_TYPE, 3600, 1) {
		}
	}
}
