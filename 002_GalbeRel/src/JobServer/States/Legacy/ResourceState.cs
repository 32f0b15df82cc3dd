/*
 * Holds a resource type name, the job types it supports, and its maximum and active job counts as
 * a serializable record that can be changed through a public setter on every field. The
 * constructors chain so that ResourceState() gives a null type, an empty job type list and both
 * counts at 0. Nothing here keeps ActiveJobCount within MaxJobCount or rejects negative values.
 */
using System;
using System.Collections.Generic;
using GalbeRel.JobServer.Standalone;


namespace GalbeRel.JobServer.States.Legacy
{
    [Serializable]
    public class ResourceState
    {
        private string        resourceType;
        private List<string>  supportedJobTypes;
        private int           maxJobCount;
        private int           activeJobCount;


        public ResourceState() : this(null)
        {
        }

        public ResourceState(string type) : this(type, 0, 0)
        {
        }

        public ResourceState(string type, int maxJobCount, int activeJobCount)
        {
            this.resourceType       = type;
            // Each instance starts with its own empty list, which the setter can replace,
            // including with null.
            this.supportedJobTypes  = new List<string>();
            this.maxJobCount        = maxJobCount;
            this.activeJobCount     = activeJobCount;
        }

        public string ResourceType
        {
            get { return resourceType; }
            set { resourceType = value; }
        }

        public List<string> SupportedJobTypes
        {
            get { return supportedJobTypes; }
            set { supportedJobTypes = value; }
        }

        public int MaxJobCount
        {
            get { return maxJobCount; }
            set { maxJobCount = value; }
        }

        public int ActiveJobCount
        {
            get { return activeJobCount; }
            set { activeJobCount = value; }
        }
    }
}
