using System;
using System.Collections.Generic ;
using System.IO ;
using GalbeRel.AutomationCore.Factory ;
using GalbeRel.AutomationCore.Logging ;
using GalbeRel.AutomationCore.Utilities ;

// The methods and types in 'FileUtilities' moved to 'AutomationCore'
using FileUtilities = GalbeRel.AutomationCore.Utilities.FileUtilities ;
using Application = System.Windows.Forms.Application;

namespace GalbeRel.JobServer.Standalone
{
    /// <summary>
    /// Factory class for generating resource configuration objects.
    /// </summary>
    public class StandaloneJobWorkerFactory : GalbeRel.AutomationCore.Singleton<StandaloneJobWorkerFactory>
    {
        /// <summary>
        /// One factory per kind of pluggable type; each is filled from this assembly and then from
        /// the "custom" directory.
        /// </summary>
        private ObjectFactory<IStandaloneJobWorker> jobWorkerFactory;
        private ObjectFactory<ResourceConfiguration> resourceConfigFactory;
        private ObjectFactory<JobTypeConfiguration> jobTypeConfigFactory;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StandaloneJobWorkerFactory()
        {
            // Worker types are registered against ITypeProperties as well, so only implementations
            // carrying that extra contract are picked up.
            this.jobWorkerFactory = new ObjectFactory<IStandaloneJobWorker>(System.Reflection.Assembly.GetExecutingAssembly(), typeof(ITypeProperties)) ;
            this.resourceConfigFactory = new ObjectFactory<ResourceConfiguration>(System.Reflection.Assembly.GetExecutingAssembly()) ;
            this.jobTypeConfigFactory = new ObjectFactory<JobTypeConfiguration>(System.Reflection.Assembly.GetExecutingAssembly()) ;

            // The customization directory sits next to the executable; it may not exist, which
            // LoadCustomTypes tolerates.
            DirectoryInfo customizationDirectory = FileUtilities.DirectoryInfo(new DirectoryInfo(Application.StartupPath), "custom") ;
            LoadCustomTypes(customizationDirectory) ;

            // Logging happens after custom types are loaded so the log shows the full set actually
            // in use.
            this.jobWorkerFactory.LogRegisteredTypes() ;
            this.resourceConfigFactory.LogRegisteredTypes() ;
            this.jobTypeConfigFactory.LogRegisteredTypes() ;
        }

        /// <summary>
        /// Loads customizations with
        /// * callback implementation
        /// * resource configuration for new application
        /// * job type configuration for new application
        /// * job worker for new application
        /// </summary>
        public void LoadCustomTypes(DirectoryInfo customizationDirectory)
        {
            // A failing custom assembly is logged and swallowed, so the server still starts with
            // the built-in types.
            try
            {
                if (customizationDirectory.Exists)
                {
                    // The order matters only for logging; if one registration throws, the later
                    // factories do not see the custom directory.
                    this.jobWorkerFactory.RegisterTypes(customizationDirectory) ;
                    this.resourceConfigFactory.RegisterTypes(customizationDirectory) ;
                    this.jobTypeConfigFactory.RegisterTypes(customizationDirectory) ;
                }
            }
            catch (Exception exception)
            { 
                Logger.Error(exception.ToString()) ;
            }
        }

        /// <summary>
        /// Returns a list of default ResourceConfiguration instances.
        /// </summary>
        public List<ResourceConfiguration> CreateDefaultResourceConfigurations()
        {
            // Every registered ResourceConfiguration type yields one instance, each reset to its
            // defaults before being returned.
            List<ResourceConfiguration> configurations = this.resourceConfigFactory.CreateInstances() ;

            foreach (ResourceConfiguration configuration in configurations)
            {
                configuration.InitializeDefaults() ;
            }

            return configurations ;
        }

        /// <summary>
        /// Returns a list of default JobTypeConfiguration instances.
        /// </summary>
        public List<JobTypeConfiguration> CreateDefaultJobTypeConfigurations()
        {
            // Job type configurations are returned as created, without any defaults step.
            List<JobTypeConfiguration> configurations = this.jobTypeConfigFactory.CreateInstances() ;
            return configurations ;
        }

        /// <summary>
        /// Returns true if the ResourceConfiguration subclass is registered.
        /// </summary>
        public bool RegisterResourceConfigurationType(Type resourceConfigurationType)
        {
            bool status = this.resourceConfigFactory.RegisterType(resourceConfigurationType) ;
            return status ;
        }

        /// <summary>
        /// Returns true if the JobTypeConfiguration subclass is registered.
        /// </summary>
        public bool RegisterJobTypeConfigurationType(Type jobTypeConfigurationType)
        {
            bool status = this.jobTypeConfigFactory.RegisterType(jobTypeConfigurationType) ;
            return status ;
        }

        /// <summary>
        /// Returns true if the IStandaloneJobWorker implementation is registered.
        /// </summary>
        public bool RegisterJobWorkerType(Type jobWorkerType)
        {
            bool status = this.jobWorkerFactory.RegisterType(jobWorkerType) ;
            return status ;
        }

        /// <summary>
        /// Returns a list of new IStandaloneJobWorker instances.
        /// </summary>
        public List<IStandaloneJobWorker> CreateInstances()
        {
            return CreateInstances(null) ;
        }

        /// <summary>
        /// Returns a list of new IStandaloneJobWorker instances.
        /// </summary>
        public List<IStandaloneJobWorker> CreateInstances(StandaloneJobServerConfiguration jobServerConfiguration)
        {
            return CreateInstances(null, jobServerConfiguration) ;
        }

        /// <summary>
        /// Returns a list of new IStandaloneJobWorker instances.
        /// </summary>
        public List<IStandaloneJobWorker> CreateInstances(Job job, StandaloneJobServerConfiguration jobServerConfiguration) 
        {
            // These arguments are passed to each worker constructor, so a job of null is allowed
            // and produces workers only used for capability checks.
            object[] constructorArgs = { job, jobServerConfiguration } ;
            object[] initArgs = { } ;
            List<IStandaloneJobWorker> jobWorkers = this.jobWorkerFactory.CreateInstances(constructorArgs, initArgs) ;

            foreach (IStandaloneJobWorker jobWorker in jobWorkers)
            {
                // Initialize is called after construction with the same values, so workers with a
                // parameterless constructor still receive the job and configuration.
                jobWorker.Initialize(job, jobServerConfiguration) ;
            }

            return jobWorkers ;
        }

    }
}
