/*
 * Serializable status record for one resource type: its type, product and internal version, and
 * how many instances may run at once. The parameterless constructor leaves every field null or 0.
 * The resource-type constructor sets the instance limit to 1 until it is set explicitly, as
 * GetJobServerStatus does from the resource configuration.
 */
using System;

using GalbeRel.AutomationCore.Collections;
using GalbeRel.JobServer.Standalone.Communication.Serialization;

namespace GalbeRel.JobServer.States
{
    /// <summary>
    /// ResourceStatus
    /// </summary>
    [Serializable]
    public class ResourceStatus
    {
        string resourceType;
        string productVersion;
        string internalVersion;
        int maxNumberInstances;

        public ResourceStatus()
        {
        }

        public ResourceStatus(string resourceType)
        {
            this.resourceType = resourceType;
            // Starts at 1; GetJobServerStatus overwrites it with the configured concurrency limit.
            this.maxNumberInstances = 1;
        }

        public string ResourceType
        {
            get
            {
                return resourceType;
            }
            set
            {
                resourceType = value;
            }
        }

        public string ProductVersion
        {
            get
            {
                return productVersion;
            }
            set
            {
                productVersion = value;
            }
        }

        public string InternalVersion
        {
            get
            {
                return internalVersion;
            }
            set
            {
                internalVersion = value;
            }
        }

        public int MaxNumberInstances
        {
            get
            {
                return maxNumberInstances;
            }
            set
            {
                maxNumberInstances = value;
            }
        }
    }
}
