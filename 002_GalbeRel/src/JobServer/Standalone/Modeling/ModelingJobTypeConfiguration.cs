/*
 * Configuration for the "modeling" job type, which passes fixed values to the base constructor.
 */
using System;
using GalbeRel.AutomationCore.Collections;

namespace GalbeRel.JobServer.Standalone.Modeling
{
    [Serializable]
    public class ModelingJobTypeConfiguration : JobTypeConfiguration
    {
        public static readonly string JOB_TYPE = "modeling";

        public ModelingJobTypeConfiguration()
            : base(JOB_TYPE, 7200, 1)
        {
        }
    }
}
