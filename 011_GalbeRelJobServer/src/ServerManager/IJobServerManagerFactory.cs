using System.IO;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Proxies;
using GalbeRel.JobServer.Distributed;

namespace GalbeRel.JobServer.ServerManager
{
    /// <summary>
    /// Interface of factories that create new <see cref="IJobServerManagerServer">IJobServerManagerServer</see> instances.
    /// </summary>
    public interface IJobServerManagerFactory
    {
        /// <summary>
        /// Creates a JobServerManagerServer instance.
        /// </summary>
        /// <param name="configuration">The JobServerManager's configuration.</param>
        /// <param name="metadataDirectory">The data directory.</param>
        /// <param name="masterServer">The master server instance.</param>
        /// <param name="proxyFactory">The proxy factory.</param>
        /// <returns>The newly created instance.</returns>
        IJobServerManagerServer CreateJobServerManager(JobServerManagerConfiguration configuration, DirectoryInfo metadataDirectory, DistributedJobServer masterServer, IProxyFactory<IJobServer> proxyFactory);
    }
}
