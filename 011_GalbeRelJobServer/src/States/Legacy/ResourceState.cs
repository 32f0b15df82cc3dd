/*
 * Describes one resource type for the legacy state: how many jobs it may run, how many are running
 * and which job types it supports.
 */
using System;
using System.Collections.Generic;

namespace GalbeRel.JobServer.States.Legacy
{
    [Serializable]
    public class ResourceState
    {
        private String resourceType;
        private List<String> supportedJobTypes;
        private int maxJobCount;
        private int activeJobCount;

        /// <summary>
        /// The shorter constructors chain to the full one with a null type and zero counts, and
        /// every constructor starts SupportedJobTypes as an empty list.
        /// </summary>
        public ResourceState()
            : this(null)
        {
        }

        public ResourceState(String type)
            : this(type, 0, 0)
        {
        }

        public ResourceState(String type, int maxJobCount, int activeJobCount)
        {
            this.resourceType = type;
            this.supportedJobTypes = new List<string>();
            this.maxJobCount = maxJobCount;
            this.activeJobCount = activeJobCount;
        }

        public String ResourceType { get => resourceType; set => resourceType = value; }
        public List<string> SupportedJobTypes { get => supportedJobTypes; set => supportedJobTypes = value; }
        public int MaxJobCount { get => maxJobCount; set => maxJobCount = value; }
        public int ActiveJobCount { get => activeJobCount; set => activeJobCount = value; }
    }
}
