/*
 * Describes a resource type a job server offers, with its versions and how many instances it may
 * run at once.
 */
using System;

namespace GalbeRel.JobServer.States
{
    [Serializable]
    public class ResourceStatus
    {
        private String resourceType;
        private String productVersion;
        private String internalVersion;
        private int maxNumberInstances;

        public ResourceStatus()
        {
            // needed for serialisation
        }

        /// <summary>
        /// Starts MaxNumberInstances at 1, whereas the parameterless constructor leaves it at 0.
        /// </summary>
        public ResourceStatus(String resourceType)
        {
            this.resourceType = resourceType;
            this.maxNumberInstances = 1;
        }

        public String ResourceType { get => resourceType; set => resourceType = value; }
        public String ProductVersion { get => productVersion; set => productVersion = value; }
        public String InternalVersion { get => internalVersion; set => internalVersion = value; }
        public int MaxNumberInstances { get => maxNumberInstances; set => maxNumberInstances = value; }
    }
}
