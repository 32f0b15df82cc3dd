/*
 * Configures the job type named "drafting", passing 3600 and 1 to the base JobTypeConfiguration
 * constructor.
 */
using System;

namespace GalbeRel.JobServer.Standalone.Drafting
{
    [Serializable]
    public class DraftingJobTypeConfiguration : JobTypeConfiguration
    {
        public static readonly string JOB_TYPE = "drafting";

        public DraftingJobTypeConfiguration()
            : base(JOB_TYPE, 3600, 1)
        {
        }
    }
}
