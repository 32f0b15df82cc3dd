/*
 * Declares the "drafting.plot" job type with a 300-second maximum runtime and at most 1 concurrent
 * instance.
 */
using System;

namespace GalbeRel.JobServer.Standalone.Drafting
{
    [Serializable]
    public class DraftingPlotJobTypeConfiguration : JobTypeConfiguration
    {
        public static readonly string JOB_TYPE = "drafting.plot";

        public DraftingPlotJobTypeConfiguration() : base(JOB_TYPE, 300, 1)
        {
        }
    }
}
