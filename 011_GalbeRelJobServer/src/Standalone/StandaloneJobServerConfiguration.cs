using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GalbeRel.JobServer.Standalone.Generic;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Collections;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Standalone
{
    /// <summary>
    /// Configuration for the standalone job server.
    /// </summary>
    [Serializable]
    public class StandaloneJobServerConfiguration : JobServerConfiguration
    {
        /// <summary>
        /// The file base name is tied to the service name, so renaming the service changes the file
        /// the configuration is loaded from.
        /// </summary>
        public static readonly string CONFIG_FILE_BASENAME = StandaloneJobServer.SERVICE_NAME + "Configuration";

        private JobWorkerConfigurationSet jobWorkerConfigurations;
        private JobTypeConfigurationSet jobTypeConfigurations;
        private ResourceConfigurationSet resourceConfigurations;
        private PrinterConfiguration printerConfiguration;

        /// <summary>
        /// Constructor.
        /// </summary>
        public StandaloneJobServerConfiguration() :
            base(StandaloneJobServer.DISPLAY_NAME, FileUtilities.DirectoryInfo(FileUtilities.SystemTempDirectory, "JobServerData"))
        {
            jobWorkerConfigurations = new JobWorkerConfigurationSet();
            jobTypeConfigurations = new JobTypeConfigurationSet();
            resourceConfigurations = new ResourceConfigurationSet();
            printerConfiguration = new PrinterConfiguration();

            // Discovery is on by default, and a loaded file can override it.
            EnableDiscovery = true;
        }

        /// <summary>
        /// Updates the configuration to the latest version.
        /// </summary>
        /// <param name="fromVersion">The version to update from.</param>
        /// <returns>True if any settings were updated; otherwise False.</returns>
        public override bool Update(Version fromVersion)
        {
            // Each step runs even when an earlier one reported a change. The compound |= evaluates
            // the right-hand call every time, so no merge is skipped.
            bool isUpdated = base.Update(fromVersion);
            isUpdated |= UpdateJobWorkerConfigurations(fromVersion);
            isUpdated |= UpdateJobTypeConfigurations(fromVersion);
            // Job types must be merged after workers, because adding a default job type depends on
            // a supporting worker already being present.
            isUpdated |= UpdateResourceConfigurations(fromVersion);
            isUpdated |= UpdatePrinterConfiguration(fromVersion);
            return isUpdated;
        }

        /// <summary>
        /// Gets the config file basename.
        /// </summary>
        public override string ConfigFileBasename
        {
            get { return CONFIG_FILE_BASENAME; }
        }

        /// <summary>
        /// Returns the default Socket message port.
        /// </summary>
        public override MessagePort DefaultMessagePort
        {
            get { return MessagePort.CreateSocketInstance(8897); }
        }

        /// <summary>
        /// Returns the default UDP message port.
        /// </summary>
        public override MessagePort DefaultDiscoveryPort
        {
            // Discovery uses the same number as the message port, but over datagrams instead of a
            // stream socket.
            get { return MessagePort.CreateDatagramInstance(8897); }
        }

        /// <summary>
        /// Gets or sets the job worker configurations.
        /// </summary>
        public JobWorkerConfigurationSet JobWorkerConfigurations
        {
            get { return jobWorkerConfigurations; }
            set { jobWorkerConfigurations = value; }
        }

        /// <summary>
        /// Gets or sets the job configurations.
        /// </summary>
        public JobTypeConfigurationSet JobTypeConfigurations
        {
            get { return jobTypeConfigurations; }
            set { jobTypeConfigurations = value; }
        }

        /// <summary>
        /// Gets or sets the resource configurations.
        /// </summary>
        public ResourceConfigurationSet ResourceConfigurations
        {
            get { return resourceConfigurations; }
            set { resourceConfigurations = value; }
        }

        /// <summary>
        /// Gets or sets the printer configuration.
        /// </summary>
        public PrinterConfiguration PrinterConfiguration
        {
            get { return printerConfiguration; }
            set { printerConfiguration = value; }
        }

        #region Service methods

        /// <summary>
        /// Gets the specified worker configuration.
        /// </summary>
        /// <param name="workerType">The worker type name.</param>
        /// <returns>The worker configuration, or null if not found.</returns>
        public JobWorkerConfiguration GetJobWorkerConfiguration(string workerType)
        {
            return jobWorkerConfigurations[workerType];
        }

        /// <summary>
        /// Gets the best matching job configuration for the specified job type.
        /// </summary>
        /// <param name="jobType">The job type.</param>
        /// <returns>The job type configuration, or null if not found.</returns>
        public JobTypeConfiguration GetJobTypeConfiguration(string jobType)
        {
            // The lookup is a best match rather than an exact key, so a job type without its own
            // entry can resolve to a broader configured one.
            return jobTypeConfigurations.FindBest(jobType);
        }
        
        /// <summary>
        /// Gets the specified resource configuration.
        /// </summary>
        /// <param name="resourceType">The resource type.</param>
        /// <returns>The resource configuration, or null if not found.</returns>
        public ResourceConfiguration GetResourceConfiguration(string resourceType)
        {
            return resourceConfigurations[resourceType];
        }

        /// <summary>
        /// Gets the worker configuration that supports the given job type.
        /// </summary>
        public JobWorkerConfiguration GetSupportingJobWorkerConfiguration(string jobType)
        {
            // The first worker in collection order that supports the type is returned, and any
            // later matches are ignored.
            foreach (JobWorkerConfiguration configuration in jobWorkerConfigurations)
            {
                if (configuration.Supports(jobType))
                    return configuration;
            }
            return null;
        }

        /// <summary>
        /// Returns true if the specified resource is configured and available (i.e. enabled).
        /// </summary>
        public bool IsResourceAvailable(string resourceType)
        {
            ResourceConfiguration resourceConfig = GetResourceConfiguration(resourceType);
            if (resourceConfig == null)
                return false;
            // A resource with no configuration counts as unavailable rather than unlimited.
            return resourceConfig.IsResourceAvailable();
        }

        /// <summary>
        /// Gets the resources required by the specified job worker.
        /// </summary>
        /// <param name="jobWorkerType">The job worker type name.</param>
        /// <returns>The resource configurations.</returns>
        public ResourceConfigurationSet GetResources(string jobWorkerType)
        {
            ResourceConfigurationSet result = new ResourceConfigurationSet();
            JobWorkerConfiguration jobWorkerConfig = GetJobWorkerConfiguration(jobWorkerType);
            if (jobWorkerConfig != null)
            {
                foreach (string resourceType in jobWorkerConfig.RequiredResources)
                {
                    ResourceConfiguration resourceConfig = GetResourceConfiguration(resourceType);
                    if (resourceConfig == null)
                    {
                        Logger.Warning("No configuration found for resource " + resourceType);
                        // A missing resource still appears in the result as a fresh configuration
                        // with that type, so callers see every required resource.
                        resourceConfig = new ResourceConfiguration(resourceType);
                    }
                    result.Add(resourceConfig);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the job types supported by the specified job worker.
        /// </summary>
        /// <param name="jobWorkerType">The job worker type name.</param>
        /// <returns>The job type configurations.</returns>
        public JobTypeConfigurationSet GetJobTypes(string jobWorkerType)
        {
            JobTypeConfigurationSet result = new JobTypeConfigurationSet();
            JobWorkerConfiguration jobWorkerConfig = GetJobWorkerConfiguration(jobWorkerType);
            if (jobWorkerConfig != null)
            {
                foreach (string jobType in jobWorkerConfig.SupportedJobTypes)
                {
                    JobTypeConfiguration jobTypeConfig = GetJobTypeConfiguration(jobType);
                    if (jobTypeConfig == null)
                    {
                        Logger.Warning("No configuration found for job type " + jobType);
                        // A missing job type is likewise filled in with a fresh configuration, so
                        // the result has one entry per supported type.
                        jobTypeConfig = new JobTypeConfiguration(jobType);
                    }
                    result.Add(jobTypeConfig);
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the specified job type to the list of job types supported
        /// by the GenericJobWorker, making it possible to run Generic jobs.
        /// </summary>
        /// <param name="genericJobType">The generic job type name.</param>
        /// <returns>True if the job type was added; False if it already exists.</returns>
        public bool AddGenericJobType(string genericJobType)
        {
            bool isUpdated = false;
            string jobType = Strings.Trim(genericJobType);
            JobWorkerConfiguration workerConfig = GetJobWorkerConfiguration(typeof(GenericJobWorker).Name);
            // Nothing happens if no generic worker is configured or the trimmed name is empty.
            if (workerConfig != null && !Strings.IsEmpty(jobType))
            {
                // The job type configuration is added even when the worker already lists the type.
                // The return value reflects only the change to the worker's list.
                jobTypeConfigurations.Add(new GenericJobTypeConfiguration(jobType));

                if (!Strings.Contains(workerConfig.SupportedJobTypes, jobType))
                {
                    workerConfig.SupportedJobTypes.Add(jobType);
                    isUpdated = true;
                }
            }
            return isUpdated;
        }

        /// <summary>
        /// Removes the specified job type from the list of job types supported
        /// by the GenericJobWorker.
        /// </summary>
        /// <param name="genericJobType">The generic job type name.</param>
        /// <returns>True if the job type was removed; False if it doesn't exist.</returns>
        public bool RemoveGenericJobType(string genericJobType)
        {
            bool isUpdated = false;
            string jobType = Strings.Trim(genericJobType);
            JobWorkerConfiguration workerConfig = GetJobWorkerConfiguration(typeof(GenericJobWorker).Name);
            if (workerConfig != null)
            {
                // The entry removed is the one whose key is exactly the name. It is only removed
                // when the set holds that key.
                JobTypeConfiguration jobTypeConfig = jobTypeConfigurations[jobType];
                if (jobTypeConfig != null)
                {
                    isUpdated |= jobTypeConfigurations.Remove(jobTypeConfig.Key);
                }

                if (Strings.Contains(workerConfig.SupportedJobTypes, jobType))
                {
                    isUpdated |= Strings.Remove(workerConfig.SupportedJobTypes, jobType);
                }
            }
            return isUpdated;
        }

        /// <summary>
        /// Gets the list of generic job types.
        /// </summary>
        /// <returns>The generic job types.</returns>
        public List<string> GetGenericJobTypes()
        {
            List<string> result = new List<string>();

            JobWorkerConfiguration workerConfig = GetJobWorkerConfiguration(typeof(GenericJobWorker).Name);
            if (workerConfig != null)
            {
                result.AddRange(workerConfig.SupportedJobTypes);
            }
            return result;
        }

        /// <summary>
        /// Updates the list of supported generic job types.
        /// </summary>
        public bool UpdateGenericJobTypes(List<string> newTypes)
        {
            bool isUpdated = false;

            // This is a copy of the supported types, so removing entries inside the loop does not
            // change the list being iterated.
            List<string> currentTypes = GetGenericJobTypes();

            foreach (string jobType in currentTypes)
            {
                // Removals run before additions, so a type present in both lists is kept and not
                // removed and then re-added.
                if (!Strings.Contains(newTypes, jobType))
                {
                    isUpdated |= RemoveGenericJobType(jobType);
                }
            }

            foreach (string jobType in newTypes)
            {
                isUpdated |= AddGenericJobType(jobType);
            }

            return isUpdated;
        }

        #endregion

        #region Private methods

        private JobWorkerConfigurationSet GetDefaultJobWorkerConfigurations()
        {
            JobWorkerConfigurationSet result = new JobWorkerConfigurationSet();
            List<IStandaloneJobWorker> workers = Singleton<StandaloneJobWorkerFactory>
                .GetInstance().CreateInstances();
            foreach (IStandaloneJobWorker worker in workers)
            {
                JobWorkerConfiguration configuration = worker.DefaultConfiguration;
                if (configuration != null)
                {
                    result.Add(configuration);
                }
            }
            // Defaults are sorted so that they are merged and serialized in a stable order.
            result.Sort();
            return result;
        }

        private bool UpdateJobWorkerConfigurations(Version fromVersion)
        {
            bool isUpdated = false;

            // Update existing configurations
            foreach (JobWorkerConfiguration configuration in jobWorkerConfigurations)
            {
                if (configuration.Update(fromVersion))
                {
                    Logger.Information("Job worker configuration '" + configuration.WorkerType + "' updated");
                    isUpdated = true;
                }
            }

            // Add new default configurations
            {
                JobWorkerConfigurationSet defaultConfigurations = GetDefaultJobWorkerConfigurations();
                foreach (JobWorkerConfiguration defaultConfiguration in defaultConfigurations)
                {
                    string jobWorkerType = defaultConfiguration.WorkerType;
                    // Existing configurations are matched by worker type and never overwritten.
                    // Only types missing from the set are added from the defaults.
                    if (jobWorkerType != null && GetJobWorkerConfiguration(jobWorkerType) == null)
                    {
                        Logger.Information("Adding new default configuration for job worker '"
                            + defaultConfiguration.WorkerType + "'");
                        jobWorkerConfigurations.Add(defaultConfiguration);
                        isUpdated = true;
                    }
                }
            }

            return isUpdated;
        }

        private JobTypeConfigurationSet GetDefaultJobTypeConfigurations()
        {
            JobTypeConfigurationSet result = new JobTypeConfigurationSet(Singleton<StandaloneJobWorkerFactory>
                .GetInstance().CreateDefaultJobTypeConfigurations());
            result.Sort();
            return result;
        }

        private bool UpdateJobTypeConfigurations(Version fromVersion)
        {
            bool isUpdated = false;

            // Update existing configurations
            foreach (JobTypeConfiguration configuration in jobTypeConfigurations)
            {
                if (configuration.Update(fromVersion))
                {
                    Logger.Information("Job type configuration '" + configuration.JobType + "' updated");
                    isUpdated = true;
                }
            }

            // Add new default configurations
            {
                JobTypeConfigurationSet defaultConfigurations = GetDefaultJobTypeConfigurations();
                foreach (JobTypeConfiguration defaultConfiguration in defaultConfigurations)
                {
                    string jobType = defaultConfiguration.JobType;
                    // A default job type is added only if no entry has exactly that key and some
                    // configured worker supports it. Job types for workers that are absent from
                    // the configuration are not added.
                    if (jobType != null 
                        && jobTypeConfigurations[jobType] == null
                        && GetSupportingJobWorkerConfiguration(jobType) != null)
                    {
                        Logger.Information("Adding new default configuration for job type '"
                            + jobType + "'");
                        jobTypeConfigurations.Add(defaultConfiguration);
                        isUpdated = true;
                    }
                }
            }

            return isUpdated;
        }

        private ResourceConfigurationSet GetDefaultResourceConfigurations()
        {
            ResourceConfigurationSet result = new ResourceConfigurationSet(Singleton<StandaloneJobWorkerFactory>
                .GetInstance().CreateDefaultResourceConfigurations());
            result.Sort();
            return result;
        }

        private bool UpdateResourceConfigurations(Version fromVersion)
        {
            bool isUpdated = false;

            // Update existing configurations
            foreach (ResourceConfiguration configuration in resourceConfigurations)
            {
                if (configuration.Update(fromVersion))
                {
                    Logger.Information("Resource configuration '" + configuration.ResourceType + "' updated");
                    isUpdated = true;
                }
            }

            // Add new default configurations
            {
                ResourceConfigurationSet defaultConfigurations = GetDefaultResourceConfigurations();
                foreach (ResourceConfiguration defaultConfiguration in defaultConfigurations)
                {
                    string resourceType = defaultConfiguration.ResourceType;
                    // Only resource types with no existing entry are added. Stored limits for
                    // known resources are kept.
                    if (resourceType != null && GetResourceConfiguration(resourceType) == null)
                    {
                        Logger.Information("Adding new default configuration for resource type '"
                            + resourceType + "'");
                        resourceConfigurations.Add(defaultConfiguration);
                        isUpdated = true;
                    }
                }
            }

            return isUpdated;
        }

        private bool UpdatePrinterConfiguration(Version fromVersion)
        {
            bool isUpdated = false;
            // The printer filter is built from the default suppressed printers only when it is
            // missing. Any deny patterns a user has edited are kept.
            if (printerConfiguration.PrinterFilter == null)
            {
                printerConfiguration.PrinterFilter = new RegExFilter();
                printerConfiguration.PrinterFilter.DenyPatterns = new PatternList();
                printerConfiguration.PrinterFilter.DenyPatterns.AddRange(PrinterConfiguration.DefaultSuppressedPrinters);
                isUpdated = true;
            }
            return isUpdated;
        }

        #endregion

        /// <summary>
        /// Creates an XmlSerializer instance for this class.
        /// </summary>
        /// <returns>The XmlSerializer.</returns>
        public override XmlSerializer CreateXmlSerializer()
        {
            // Include all types derived from JobWorkerConfiguration for the JobWorkerConfigurations collection
            List<Type> jobWorkerConfigTypes = Lists.Create<Type>();
            // The known derived types come from the factory's default configurations. A worker
            // type only becomes serializable if the factory returns a default configuration for
            // it.
            JobWorkerConfigurationSet jobWorkerConfigs = GetDefaultJobWorkerConfigurations();
            foreach (JobWorkerConfiguration configuration in jobWorkerConfigs)
            {
                Type type = configuration.GetType();
                // Several defaults can share one class. A type is listed once, so only one array
                // item is declared per element name.
                if (!jobWorkerConfigTypes.Contains(type))
                {
                    jobWorkerConfigTypes.Add(type);
                }
            }
            XmlAttributes jobWorkerConfigAttributes = new XmlAttributes();
            jobWorkerConfigAttributes.XmlArray = new XmlArrayAttribute("JobWorkerConfigurations");
            foreach (Type type in jobWorkerConfigTypes)
            {
                // The element name is the short class name. Renaming a configuration class changes
                // the XML element name that existing files must contain.
                XmlArrayItemAttribute item = new XmlArrayItemAttribute(type.Name, type);
                jobWorkerConfigAttributes.XmlArrayItems.Add(item);
            }

            // Include all types derived from JobTypeConfiguration for the JobTypeConfigurations collection
            List<Type> jobTypeConfigTypes = Lists.Create<Type>();
            JobTypeConfigurationSet jobTypeConfigs = GetDefaultJobTypeConfigurations();
            foreach (JobTypeConfiguration configuration in jobTypeConfigs)
            {
                Type type = configuration.GetType();
                if (!jobTypeConfigTypes.Contains(type))
                {
                    jobTypeConfigTypes.Add(type);
                }
            }
            XmlAttributes jobTypeConfigAttributes = new XmlAttributes();
            jobTypeConfigAttributes.XmlArray = new XmlArrayAttribute("JobTypeConfigurations");
            foreach (Type type in jobTypeConfigTypes)
            {
                XmlArrayItemAttribute item = new XmlArrayItemAttribute(type.Name, type);
                jobTypeConfigAttributes.XmlArrayItems.Add(item);
            }

            // Include all types derived from ResourceConfiguration for the ResourceConfigurations collection
            List<Type> resourceConfigTypes = Lists.Create<Type>();
            ResourceConfigurationSet resourceConfigs = GetDefaultResourceConfigurations();
            foreach (ResourceConfiguration configuration in resourceConfigs)
            {
                Type type = configuration.GetType();
                if (!resourceConfigTypes.Contains(type))
                {
                    resourceConfigTypes.Add(type);
                }
            }
            XmlAttributes resourceConfigAttributes = new XmlAttributes();
            resourceConfigAttributes.XmlArray = new XmlArrayAttribute("ResourceConfigurations");
            foreach (Type type in resourceConfigTypes)
            {
                XmlArrayItemAttribute item = new XmlArrayItemAttribute(type.Name, type);
                resourceConfigAttributes.XmlArrayItems.Add(item);
            }

            // Add the XmlAttributeOverrides for the collections to the XmlSerializer
            XmlAttributeOverrides xmlAttributeOverrides = new XmlAttributeOverrides();
            // These member names must match the public property names, or the override does not
            // apply to those collections.
            xmlAttributeOverrides.Add(GetType(), "JobWorkerConfigurations", jobWorkerConfigAttributes);
            xmlAttributeOverrides.Add(GetType(), "JobTypeConfigurations", jobTypeConfigAttributes);
            xmlAttributeOverrides.Add(GetType(), "ResourceConfigurations", resourceConfigAttributes);

            // The serializer is built from the override table, so each derived configuration type
            // listed above can be written and read back under its own element name. A stored
            // element whose type has no default instance has no entry here.
            return new XmlSerializer(GetType(), xmlAttributeOverrides);
        }
    }
}
