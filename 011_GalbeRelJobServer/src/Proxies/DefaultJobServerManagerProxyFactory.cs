namespace GalbeRel.JobServer.Proxies
{
/// <summary>
/// <c>JobServerManagerProxyFactory</c> offers the capability to create job server manager proxies for different <c>MessageEndPoint</c>s.
/// </summary>
public class DefaultJobServerManagerProxyFactory : DefaultProxyFactory <GalbeRel.JobServer.ServerManager.IJobServerManager, JobServerManagerMessagingProxy>
{
}
}
