/*
 * Default factory that builds a JobServerManager from the configuration, metadata directory,
 * master server and proxy factory. It passes all four through unchanged and returns the result as
 * an IJobServerManagerServer.
 */
using System.IO;

using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Distributed;
using GalbeRel.JobServer.Proxies;

namespace GalbeRel.JobServer.ServerManager
{
    public class DefaultJobServerManagerFactory : IJobServerManagerFactory
    {
        public IJobServerManagerServer CreateJobServerManager(JobServerManagerConfiguration configuration, DirectoryInfo metadataDirectory, DistributedJobServer masterServer, IProxyFactory<IJobServer> proxyFactory)
        {
            return new JobServerManager(configuration, metadataDirectory, masterServer, proxyFactory);
        }
    }
}
