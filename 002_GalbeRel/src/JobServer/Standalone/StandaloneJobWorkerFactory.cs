/*
 * Builds job workers, resource configurations and job type configurations from types registered in
 * three ObjectFactory instances. The constructor registers from the executing assembly and from a
 * "custom" folder under the application startup path if it exists, then logs what each factory
 * holds. More types can be added through the Register methods; every Create call returns new
 * instances. Resource configurations get InitializeDefaults; workers are built with a job and
 * server configuration and then Initialize is called with the same pair.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Factory;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Standalone
{
    public class StandaloneJobWorkerFactory : Singleton<StandaloneJobWorkerFactory>
    {
        ObjectFactory<IStandaloneJobWorker> jobWorkerFactory;
        ObjectFactory<ResourceConfiguration> resourceConfigFactory;
        ObjectFactory<JobTypeConfiguration> jobTypeConfigFactory;

        public StandaloneJobWorkerFactory()
        {
            this.jobWorkerFactory =
                new ObjectFactory<IStandaloneJobWorker>(
                    Assembly.GetExecutingAssembly(), typeof(ITypeProperties));

            this.resourceConfigFactory =
                new ObjectFactory<ResourceConfiguration>(Assembly.GetExecutingAssembly());

            this.jobTypeConfigFactory =
                new ObjectFactory<JobTypeConfiguration>(Assembly.GetExecutingAssembly());

            // The folder is resolved against Application.StartupPath, the directory of the running
            // executable, not the current working directory.
            DirectoryInfo customizationDirectory =
                FileUtilities.DirectoryInfo(
                new DirectoryInfo(Application.StartupPath), "custom");
            // Custom types are loaded before the logging below, so the logs include them.
            LoadCustomTypes(customizationDirectory);

            jobWorkerFactory.LogRegisteredTypes();
            resourceConfigFactory.LogRegisteredTypes();
            jobTypeConfigFactory.LogRegisteredTypes();
        }

        #region Methods
        public void LoadCustomTypes(DirectoryInfo customizationDirectory)
        {
            try
            {
                // A missing folder is skipped without a message.
                if (customizationDirectory.Exists)
                {
                    jobWorkerFactory.RegisterTypes(customizationDirectory);
                    resourceConfigFactory.RegisterTypes(customizationDirectory);
                    jobTypeConfigFactory.RegisterTypes(customizationDirectory);
                }
            }
            catch (Exception exception)
            {
                // Registration errors are logged and swallowed; since the three calls run in
                // order, an exception in an earlier one skips the later factories.
                Logger.Error(exception.ToString());
            }
        }

        public List<ResourceConfiguration> CreateDefaultResourceConfigurations()
        {
            // Every call creates new objects, and each one is given its default values before
            // being returned.
            List<ResourceConfiguration> resourceConfigurations = resourceConfigFactory.CreateInstances();
            foreach (ResourceConfiguration resourceConfiguration in resourceConfigurations)
            {
                resourceConfiguration.InitializeDefaults();
            }

            return resourceConfigurations;
        }

        public List<JobTypeConfiguration> CreateDefaultJobTypeConfigurations()
        {
            // Unlike resource configurations, these instances get no default initialization here.
            return jobTypeConfigFactory.CreateInstances();
        }

        public bool RegisterResourceConfigurationType(Type resourceConfigurationType)
        {
            return resourceConfigFactory.RegisterType(resourceConfigurationType);
        }

        public bool RegisterJobTypeConfigurationType(Type jobTypeConfigurationType)
        {
            return jobTypeConfigFactory.RegisterType(jobTypeConfigurationType);
        }

        public bool RegisterJobWorkerType(Type jobWorkerType)
        {
            return jobWorkerFactory.RegisterType(jobWorkerType);
        }

        public List<IStandaloneJobWorker> CreateInstances()
        {
            // Both the job and the server configuration are null on this path.
            return CreateInstances(null);
        }

        public List<IStandaloneJobWorker> CreateInstances(StandaloneJobServerConfiguration jobServerConfiguration)
        {
            return CreateInstances(null, jobServerConfiguration);
        }

        public List<IStandaloneJobWorker> CreateInstances(Job job, StandaloneJobServerConfiguration jobServerConfiguration)
        {
            // The job and configuration are handed to the factory for construction, with an empty
            // explicit argument list.
            object[] args = new object[] { job, jobServerConfiguration };
            object[] explicitArgs = new object[] { };
            List<IStandaloneJobWorker> jobWorkerList = jobWorkerFactory.CreateInstances(args, explicitArgs);

            foreach (IStandaloneJobWorker jobWorker in jobWorkerList)
            {
                // Initialize gets the same job and configuration after construction, including
                // nulls from the shorter overloads.
                jobWorker.Initialize(job, jobServerConfiguration);
            }
            return jobWorkerList;
        }
        #endregion Methods
    }
}
