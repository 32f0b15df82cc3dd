/*
 * Builds the default job server manager by passing the configuration, metadata directory, master
 * server and job server proxy factory straight to a new JobServerManager.
 */
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.JobServer.Distributed;
using GalbeRel.JobServer.Proxies;
using System.IO;


namespace GalbeRel.JobServer.ServerManager
{
public class DefaultJobServerManagerFactory : IJobServerManagerFactory
{   
    public IJobServerManagerServer CreateJobServerManager (JobServerManagerConfiguration configuration, DirectoryInfo metadataDirectory, DistributedJobServer masterServer, IProxyFactory <IJobServer> proxyFactory)
    {
        return new JobServerManager (configuration, metadataDirectory, masterServer, proxyFactory);
    }
}
}
