/*
 * Holds a snapshot of a job server for the legacy state model: its address, connection state,
 * per-resource usage, jobs and printers. The third constructor converts a JobServerStatus into
 * this form, turning each available resource into a ResourceState with its current usage.
 */
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.JobServer.States;
using System;
using System.Collections.Generic;

namespace GalbeRel.JobServer.States.Legacy
{
    [Serializable]
    public class JobServerState
    {
        private Version version;
        private SocketEndPoint endpoint;
        private ConnectionState connectionState;
        private List<ResourceState> resourceStates;
        private List<Job> jobs;
        private List<PrinterInfo> installedPrinters;

        public JobServerState()
            : this(null, ConnectionState.Unknown)
        {
        }

        public JobServerState(SocketEndPoint endpoint, ConnectionState connectionState)
        {
            this.endpoint = endpoint;
            this.connectionState = connectionState;
            this.resourceStates = new List<ResourceState>();
            this.jobs = new List<Job>();
            this.installedPrinters = new List<PrinterInfo>();
        }

        /// <summary>
        /// Jobs and InstalledPrinters keep the status object's lists rather than new ones, so
        /// changes to either show in both. Version is only set here; the other constructors leave
        /// it null.
        /// </summary>
        public JobServerState(JobServerStatus jobServerStatus)
        {
            this.version = jobServerStatus.Version;
            // The message endpoint's text is parsed as host:port; a form CreateInstance rejects
            // leaves JobServerEndPoint null.
            this.endpoint = SocketEndPoint.CreateInstance(jobServerStatus.MessageEndPoint.ToString());
            this.connectionState = jobServerStatus.ConnectionState;
            this.jobs = jobServerStatus.Jobs;
            this.installedPrinters = jobServerStatus.InstalledPrinters;

            resourceStates = new List<ResourceState>();
            foreach (ResourceStatus resourceStatus in jobServerStatus.AvailableResources)
            {
                // Example: a resource with MaxNumberInstances 2 and usage 1 becomes
                // ResourceState(type, 2, 1); its SupportedJobTypes list stays empty.
                String resourceName = resourceStatus.ResourceType;
                int maxInstances = resourceStatus.MaxNumberInstances;
                int usage = jobServerStatus.GetResourceUsage(resourceName);
                resourceStates.Add(new ResourceState(resourceName, maxInstances, usage));
            }
        }

        public SocketEndPoint JobServerEndPoint { get => endpoint; set => endpoint = value; }
        public ConnectionState ConnectionState { get => connectionState; set => connectionState = value; }
        public List<ResourceState> ResourceStates { get => resourceStates; set => resourceStates = value; }
        public List<Job> Jobs { get => jobs; set => jobs = value; }
        public List<PrinterInfo> InstalledPrinters { get => installedPrinters; set => installedPrinters = value; }
        public String VersionString
        {
            get => version == null ? null : version.ToString();
            set
            {
                try
                {
                    version = new Version(value);
                }
                catch
                {
                    Logger.Error("Can't create Version object from " + value);
                    version = new Version("1.0.0.0");
                }
            }
        }
    }
}
