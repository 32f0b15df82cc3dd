/*
 * Holds the standalone job server's configuration: the worker, job type and resource sets, the
 * printer settings and fixed default ports. It also answers lookups that join these, such as which
 * worker supports a job type or which resources a worker needs. Update runs the base update first,
 * then brings each set up to date by migrating existing entries and adding the worker factory's
 * defaults for anything missing. Workers are handled before job types, because a new default job
 * type is kept only when some worker supports it. A generic job type lives both as a job type
 * entry and in the generic worker's supported list, and the generic-type methods change both.
 * CreateXmlSerializer registers the concrete configuration classes found among the defaults, so
 * the three lists can be written and read back with their subclasses.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.JobServer.Notification;
using GalbeRel.JobServer.Standalone.Generic;


namespace GalbeRel.JobServer.Standalone
{
    [Serializable]
    public class StandaloneJobServerConfiguration : JobServerConfiguration
    {
        /// <summary>
        /// The file basename is the service name followed by "Configuration".
        /// </summary>
        public static readonly string                       CONFIG_FILE_BASENAME    = StandaloneJobServer.SERVICE_NAME + "Configuration";

        private JobWorkerConfigurationSet                   jobWorkerConfigurations;
        private JobTypeConfigurationSet                     jobTypeConfigurations;
        private ResourceConfigurationSet                    resourceConfigurations;

        private PrinterConfiguration                        printerConfiguration;


        /// <summary>
        /// The display name serves as the service name, and the data directory defaults to a
        /// "JobServerData" folder under the system temp directory.
        /// </summary>
        public StandaloneJobServerConfiguration() : base(StandaloneJobServer.DISPLAY_NAME, FileUtilities.DirectoryInfo(FileUtilities.SystemTempDirectory, "JobServerData"))
        {
            this.jobWorkerConfigurations    = new JobWorkerConfigurationSet();
            this.jobTypeConfigurations      = new JobTypeConfigurationSet();
            this.resourceConfigurations     = new ResourceConfigurationSet();

            this.printerConfiguration       = new PrinterConfiguration();

            this.EnableDiscovery            = true;
        }

        public override bool Update(Version fromVersion)
        {
            // The compound |= runs every call, unlike ||, so each section is updated even after an
            // earlier one has reported a change.
            bool updated = base.Update(fromVersion);

            updated |= UpdateJobWorkerConfigurations(fromVersion);
            // Job types come after workers, so that workers added just above count when
            // UpdateJobTypeConfigurations checks for a supporting worker.
            updated |= UpdateJobTypeConfigurations(fromVersion);
            updated |= UpdateResourceConfigurations(fromVersion);
            updated |= UpdatePrinterConfiguration(fromVersion);

            return updated;
        }


        public override string ConfigFileBasename
        {
            get { return CONFIG_FILE_BASENAME; }
        }

        public override MessagePort DefaultMessagePort
        {
            // The message and discovery defaults share the number 8897, one as a socket port and
            // one as a datagram port.
            get { return MessagePort.CreateSocketInstance(8897); }
        }

        public override MessagePort DefaultDiscoveryPort
        {
            get { return MessagePort.CreateDatagramInstance(8897); }
        }

        public JobWorkerConfigurationSet JobWorkerConfigurations
        {
            get { return jobWorkerConfigurations; }
            set { jobWorkerConfigurations = value; }
        }

        public JobTypeConfigurationSet JobTypeConfigurations
        {
            get { return jobTypeConfigurations; }
            set { jobTypeConfigurations = value; }
        }

        public ResourceConfigurationSet ResourceConfigurations
        {
            get { return resourceConfigurations; }
            set { resourceConfigurations = value; }
        }

        public PrinterConfiguration PrinterConfiguration
        {
            get { return printerConfiguration; }
            set { printerConfiguration = value; }
        }

        
        public JobWorkerConfiguration GetJobWorkerConfiguration(string workerType)
        {
            // Exact lookup by worker type key; callers in this class treat a null result as not
            // configured.
            return jobWorkerConfigurations[workerType];
        }

        public JobTypeConfiguration GetJobTypeConfiguration(string jobType)
        {
            // Uses the set's FindBest rather than the exact-key indexer that RemoveGenericJobType
            // and UpdateJobTypeConfigurations use.
            return jobTypeConfigurations.FindBest(jobType);
        }

        public ResourceConfiguration GetResourceConfiguration(string resourceType)
        {
            return resourceConfigurations[resourceType];
        }

        public JobWorkerConfiguration GetSupportingJobWorkerConfiguration(string jobType)
        {
            // Walks the workers in set order and returns the first one whose Supports is true, not
            // the worker with the most specific match overall.
            foreach (JobWorkerConfiguration config in jobWorkerConfigurations)
            {
                if (config.Supports(jobType))
                    return config;
            }
            return null;
        }

        public bool IsResourceAvailable(string resourceType)
        {
            ResourceConfiguration resourceConfiguration = GetResourceConfiguration(resourceType);
            // A resource type with no configuration counts as unavailable.
            return (resourceConfiguration != null) && resourceConfiguration.IsResourceAvailable();
        }

        /// <summary>
        /// Gets the resources configurations required by a specified job worker type.
        /// </summary>
        public ResourceConfigurationSet GetResources(string jobWorkerType)
        {
            ResourceConfigurationSet configurations = new ResourceConfigurationSet();

            // An unknown worker type gives an empty set, not null.
            JobWorkerConfiguration jobWorkerConfiguration = GetJobWorkerConfiguration(jobWorkerType);
            if (jobWorkerConfiguration != null)
            {
                foreach (string resourceType in jobWorkerConfiguration.RequiredResources)
                {
                    ResourceConfiguration resourceConfiguration = GetResourceConfiguration(resourceType);
                    // A missing resource configuration is replaced by a new one in the returned
                    // set only; the stored resource set does not change.
                    if (resourceConfiguration == null)
                    {
                        Logger.Warning("No configuration found for resource " + resourceType);
                        resourceConfiguration = new ResourceConfiguration(resourceType);
                    }
                    configurations.Add(resourceConfiguration);
                }
            }

            return configurations;
        }

        /// <summary>
        /// Gets the job type configurations supported by a specified job worker type.
        /// </summary>
        public JobTypeConfigurationSet GetJobTypes(string jobWorkerType)
        {
            // Mirrors GetResources: an unknown worker gives an empty set, and each supported name
            // yields one entry.
            JobTypeConfigurationSet configurations = new JobTypeConfigurationSet();

            JobWorkerConfiguration jobWorkerConfiguration = GetJobWorkerConfiguration(jobWorkerType);
            if (jobWorkerConfiguration != null)
            {
                foreach (string jobType in jobWorkerConfiguration.SupportedJobTypes)
                {
                    JobTypeConfiguration jobTypeConfiguration = GetJobTypeConfiguration(jobType);
                    if (jobTypeConfiguration == null)
                    {
                        Logger.Warning("No configuration found for job type " + jobType);
                        // The configuration built here has the constructor chain's defaults of 0
                        // seconds runtime and 5 concurrent instances, and it is not added to the
                        // stored job types.
                        jobTypeConfiguration = new JobTypeConfiguration(jobType);
                    }
                    configurations.Add(jobTypeConfiguration);
                }
            }

            return configurations;
        }

        public bool AddGenericJobType(string genericJobType)
        {
            bool updated = false;

            string trimmed                  = Strings.Trim(genericJobType);
            // The generic worker is looked up by the class name of GenericJobWorker, so the
            // generic-type methods act only if its configuration is keyed by that name.
            JobWorkerConfiguration config   = GetJobWorkerConfiguration(typeof(GenericJobWorker).Name);

            // An empty trimmed name, or a missing generic worker configuration, changes nothing.
            if ((config != null) && !Strings.IsEmpty(trimmed))
            {
                // Add is called even when the type is already listed; the return value reports
                // only whether the worker's list grew.
                this.jobTypeConfigurations.Add(new GenericJobTypeConfiguration(trimmed));

                if (!Strings.Contains(config.SupportedJobTypes, trimmed))
                {
                    config.SupportedJobTypes.Add(trimmed);
                    updated = true;
                }
            }

            return updated;
        }

        public bool RemoveGenericJobType(string genericJobType)
        {
            bool updated = false;

            string trimmed = Strings.Trim(genericJobType);
            JobWorkerConfiguration config = GetJobWorkerConfiguration(typeof(GenericJobWorker).Name);

            // Without the generic worker configuration nothing is removed, even when a matching
            // job type entry exists.
            if (config != null)
            {
                // Uses the exact key, so only the configuration for this generic type is removed.
                JobTypeConfiguration type = this.jobTypeConfigurations[trimmed];
                if (type != null)
                    updated |= this.jobTypeConfigurations.Remove(type.Key);

                // Removes both the job type entry and the worker's list entry; true is returned if
                // either removal succeeded.
                if (Strings.Contains(config.SupportedJobTypes, trimmed))
                    updated |= Strings.Remove(config.SupportedJobTypes, trimmed);
            }

            return updated;
        }

        public List<string> GetGenericJobTypes()
        {
            // A new list is returned, so callers can change it without touching the worker's
            // configuration.
            List<string> genericJobTypes    = new List<string>();
            JobWorkerConfiguration config   = GetJobWorkerConfiguration(typeof(GenericJobWorker).Name);
            if (config != null)
                genericJobTypes.AddRange(config.SupportedJobTypes);
                
            return genericJobTypes;
        }

        public bool UpdateGenericJobTypes(List<string> newTypes)
        {
            bool updated            = false;
            // Looping over this copy lets RemoveGenericJobType shrink the worker's real list
            // without disturbing the loop.
            List<string> oldTypes   = GetGenericJobTypes();

            foreach (string oldType in oldTypes)
            {
                // Removals come first: every old type that Strings.Contains does not find in the
                // new list is removed.
                if (!Strings.Contains(newTypes, oldType))
                    updated |= RemoveGenericJobType(oldType);
            }

            // Example: old {A, B} and new {B, C} remove A, call Add for B without growing the
            // list, then add C, so true is returned.
            foreach (string newType in newTypes)
                updated |= AddGenericJobType(newType);

            return updated;        
        }


        private JobWorkerConfigurationSet GetDefaultJobWorkerConfigurations()
        {
            JobWorkerConfigurationSet configs   = new JobWorkerConfigurationSet();
            // Worker instances are created anew on every call just to read their defaults; a
            // worker without a default configuration is skipped.
            List<IStandaloneJobWorker> workers  = Singleton<StandaloneJobWorkerFactory>.GetInstance().CreateInstances();

            foreach (IStandaloneJobWorker worker in workers)
            {
                JobWorkerConfiguration config = worker.DefaultConfiguration;
                if (config != null) configs.Add(config);
            }
            configs.Sort();
            
            return configs;
        }

        private bool UpdateJobWorkerConfigurations(Version fromVersion)
        {
            bool updated = false;

            // update existing configurations
            foreach (JobWorkerConfiguration config in this.jobWorkerConfigurations)
            {
                // Each stored worker configuration migrates itself; the base
                // JobWorkerConfiguration.Update reports no change.
                if (config.Update(fromVersion))
                {
                    Logger.Information("Job worker configuration '" + config.WorkerType + "' updated");
                    updated = true;                    
                }
            }

            // get new configurations
            JobWorkerConfigurationSet defaultConfigurations = GetDefaultJobWorkerConfigurations();
            foreach (JobWorkerConfiguration defaultConfiguration in defaultConfigurations)
            {
                string type = defaultConfiguration.WorkerType;
                // Stored entries are never replaced: a default is added only for a worker type
                // that has no configuration yet, and a default with a null type is ignored.
                if ((type != null) && (GetJobWorkerConfiguration(type) == null))
                {
                    Logger.Information("Adding new default configuration for job worker '" + defaultConfiguration.WorkerType + "'");
                    this.jobWorkerConfigurations.Add(defaultConfiguration);
                    updated = true;
                }
            }

            return updated;
        }

        private JobTypeConfigurationSet GetDefaultJobTypeConfigurations()
        {
            // The factory's default job type configurations supply both the new entries for Update
            // and the item classes for CreateXmlSerializer.
            JobTypeConfigurationSet configurations = new JobTypeConfigurationSet(Singleton<StandaloneJobWorkerFactory>.GetInstance().CreateDefaultJobTypeConfigurations());
            configurations.Sort();
            return configurations;
        }

        private bool UpdateJobTypeConfigurations(Version fromVersion)
        {
            bool updated = false;

            // update existing configurations
            foreach (JobTypeConfiguration config in this.jobTypeConfigurations)
            {
                // Each stored job type migrates itself; the base JobTypeConfiguration.Update
                // reports no change.
                if (config.Update(fromVersion))
                {
                    Logger.Information("Job type configuration '" + config.JobType + "' updated");
                    updated = true;                    
                }
            }

            // get new configurations
            JobTypeConfigurationSet defaultConfigurations = GetDefaultJobTypeConfigurations();
            foreach (JobTypeConfiguration defaultConfiguration in defaultConfigurations)
            {
                string type = defaultConfiguration.JobType;
                // A default is added only when no entry has exactly that key and a configured
                // worker supports the type, so defaults that no worker can run are left out.
                if (   (type != null)
                    && (jobTypeConfigurations[type] == null) 
                    && (GetSupportingJobWorkerConfiguration(type) != null))
                {
                    Logger.Information("Adding new default configuration for job type '" + type + "'");
                    this.jobTypeConfigurations.Add(defaultConfiguration);
                    updated = true;
                }
            }

            return updated;
        }

        private ResourceConfigurationSet GetDefaultResourceConfigurations()
        {
            ResourceConfigurationSet configurations = new ResourceConfigurationSet(Singleton<StandaloneJobWorkerFactory>.GetInstance().CreateDefaultResourceConfigurations());
            configurations.Sort();
            return configurations;
        }

        private bool UpdateResourceConfigurations(Version fromVersion)
        {
            bool updated = false;

            // update existing configurations
            foreach (ResourceConfiguration config in this.resourceConfigurations)
            {
                // Resource configurations migrate themselves in the same way before defaults are
                // considered.
                if (config.Update(fromVersion))
                {
                    Logger.Information("Resource configuration '" + config.ResourceType + "' updated");
                    updated = true;                    
                }
            }

            // get new configurations
            ResourceConfigurationSet defaultConfigurations = GetDefaultResourceConfigurations();
            foreach (ResourceConfiguration defaultConfiguration in defaultConfigurations)
            {
                string type = defaultConfiguration.ResourceType;
                // Unlike job types, a resource needs no supporting worker: any default type not
                // yet configured is added.
                if ((type != null) && (GetResourceConfiguration(type) == null))
                {
                    Logger.Information("Adding new default configuration for resource type '" + type + "'");
                    this.resourceConfigurations.Add(defaultConfiguration);
                    updated = true;
                }
            }

            return updated;
        }

        private bool UpdatePrinterConfiguration(Version fromVersion)
        {
            bool updated = false;
            // Only a missing filter is filled in with the default deny list, so user patterns are
            // kept.
            if (printerConfiguration.PrinterFilter == null)
            {
                printerConfiguration.PrinterFilter = new RegExFilter();

                printerConfiguration.PrinterFilter.DenyPatterns = new PatternList();
                printerConfiguration.PrinterFilter.DenyPatterns.AddRange(PrinterConfiguration.DefaultSuppressedPrinters);

                updated = true;
            }
            return updated;
        }

        public override XmlSerializer CreateXmlSerializer()
        {
            // Build list of JobWorkerConfiguration types
            List<Type> jobWorkerConfigurationTypes       = Lists.Create<Type>();
            // Item classes are gathered from the defaults, so for this list the serializer knows
            // only the concrete classes that some worker supplies by default.
            JobWorkerConfigurationSet defaultConfigurations  = GetDefaultJobWorkerConfigurations();
            foreach (JobWorkerConfiguration defaultConfiguration in defaultConfigurations)
            {
                Type type = defaultConfiguration.GetType();
                // Each class is recorded once, because every item class gets its own element name.
                if (!jobWorkerConfigurationTypes.Contains(type))
                    jobWorkerConfigurationTypes.Add(type);
            }

            XmlAttributes jobWorkerConfigurationsAttributes = new XmlAttributes();
            jobWorkerConfigurationsAttributes.XmlArray      = new XmlArrayAttribute("JobWorkerConfigurations");
            foreach (Type type in jobWorkerConfigurationTypes)
            {
                // Each item is written as an element named after its class's short name.
                XmlArrayItemAttribute itemAttribute = new XmlArrayItemAttribute(type.Name, type);
                jobWorkerConfigurationsAttributes.XmlArrayItems.Add(itemAttribute);
            }
        
            // Build list of JobTypeConfiguration types
            List<Type> jobTypeConfigurationTypes         = Lists.Create<Type>();
            // The same collection is repeated for job type classes, again taken from the factory's
            // defaults.
            JobTypeConfigurationSet defaultTypeConfigurations = GetDefaultJobTypeConfigurations();
            foreach (JobTypeConfiguration defaultTypeConfiguration in defaultTypeConfigurations)
            {
                Type type = defaultTypeConfiguration.GetType();
                if (!jobTypeConfigurationTypes.Contains(type))
                    jobTypeConfigurationTypes.Add(type);
            }

            XmlAttributes jobTypeConfigurationsAttributes = new XmlAttributes();
            // The list element keeps the name of the property it overrides.
            jobTypeConfigurationsAttributes.XmlArray      = new XmlArrayAttribute("JobTypeConfigurations");
            foreach (Type type in jobTypeConfigurationTypes)
            {
                XmlArrayItemAttribute itemAttribute = new XmlArrayItemAttribute(type.Name, type);
                jobTypeConfigurationsAttributes.XmlArrayItems.Add(itemAttribute);
            }

            // Build list of ResourceConfiguration types
            List<Type> resourceConfigurationTypes         = Lists.Create<Type>();
            // And once more for resource configuration classes.
            ResourceConfigurationSet defaultResourceConfigurations = GetDefaultResourceConfigurations();
            foreach (ResourceConfiguration defaultResourceConfiguration in defaultResourceConfigurations)
            {
                Type type = defaultResourceConfiguration.GetType();
                if (!resourceConfigurationTypes.Contains(type))
                    resourceConfigurationTypes.Add(type);
            }
            
            XmlAttributes resourceConfigurationsAttributes = new XmlAttributes();
            resourceConfigurationsAttributes.XmlArray      = new XmlArrayAttribute("ResourceConfigurations");
            foreach (Type type in resourceConfigurationTypes)
            {
                XmlArrayItemAttribute itemAttribute = new XmlArrayItemAttribute(type.Name, type);
                resourceConfigurationsAttributes.XmlArrayItems.Add(itemAttribute);
            }


            // These strings must match the property names declared above; if a property is renamed
            // without updating them, its overrides no longer apply.
            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            overrides.Add(this.GetType(), "JobWorkerConfigurations", jobWorkerConfigurationsAttributes);
            overrides.Add(this.GetType(), "JobTypeConfigurations", jobTypeConfigurationsAttributes);
            overrides.Add(this.GetType(), "ResourceConfigurations", resourceConfigurationsAttributes);
        
            return new XmlSerializer(this.GetType(), overrides);
        }
    }
}
