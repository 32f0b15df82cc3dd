/*
 * Describes a configured job type by its key, a maximum runtime in seconds and a limit on
 * concurrent instances. It also matches names without regard to case and translates older job type
 * names. The constructor chain fills in defaults: JobTypeConfiguration("x") becomes ("x", 0) and
 * then ("x", 0, 5). Subclasses set their own name and limits and may override IsValid and
 * TypeEquals.
 */
using System;
using GalbeRel.JobServer.Standalone.Drafting;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Configuration;


namespace GalbeRel.JobServer.Standalone
{
    [Serializable]
    public class JobTypeConfiguration : AbstractKeyedConfiguration
    {
        private int maxRuntimeInSeconds;
        private int maxNumberConcurrentInstances;


        public JobTypeConfiguration() : this(null)
        {
        }

        public JobTypeConfiguration(string jobType) : this(jobType, 0)
        {
        }

        public JobTypeConfiguration(string jobType, int maxRuntimeInSeconds) : this(jobType, maxRuntimeInSeconds, 5)
        {
        }

        public JobTypeConfiguration(string jobType, int maxRuntimeInSeconds, int maxNumberConcurrentInstances) : base(jobType)
        {
            this.maxRuntimeInSeconds          = maxRuntimeInSeconds; 
            this.maxNumberConcurrentInstances = maxNumberConcurrentInstances; 
        }
        

        /// <summary>
        /// The job type name is the inherited Key; there is no separate field behind it.
        /// </summary>
        public string JobType
        {
            get { return this.Key; }
            set { this.Key = value; }
        }

        public int MaxRuntimeInSeconds
        {
            get { return maxRuntimeInSeconds; }
            set { maxRuntimeInSeconds = value; }
        }

        public int MaxNumberConcurrentInstances
        {
            get { return maxNumberConcurrentInstances; }
            set { maxNumberConcurrentInstances = value; }
        }


        public override bool Update(Version fromVersion)
        {
            // This class has no version-dependent migration, so Update reports no change.
            return false;
        }

        public virtual bool IsValid
        {
            get { return true; }
        }

        public virtual bool TypeEquals(string otherJobType)
        {
            return Strings.EqualsIgnoreCase(this.JobType, otherJobType);
        }

        public static string MapLegacyJobType(string jobType)
        {
            // A null name stays null.
            if (jobType == null) return null;

            // Because only the prefix is tested, "plot.a3" becomes "drafting.plot.a3", while an
            // already mapped "drafting.plot" does not start with "plot" and passes through;
            // string.Replace swaps every occurrence of the word, not only the leading one.
            if (jobType.StartsWith("plot"))
                return jobType.Replace("plot", DraftingPlotJobTypeConfiguration.JOB_TYPE);

            if (jobType.StartsWith("viewablegeneration"))
                return jobType.Replace("viewablegeneration", DraftingConversionJobTypeConfiguration.JOB_TYPE);

            // Clash analysis becomes a subtype of the modeling job type, formed by appending
            // ".clashanalysis" to that type's name.
            if (jobType.StartsWith("clashanalysis"))
                return jobType.Replace("clashanalysis", Modeling.ModelingJobTypeConfiguration.JOB_TYPE + ".clashanalysis");

            // A name that matches none of the three prefixes is returned as given.
            return jobType;
        }

    }
}
