namespace GalbeRel.JobServer.Proxies
{
/// <summary>
/// <c>JobServerProxyFactory</c> offers the capability to create job server proxies for different <c>MessageEndPoint</c>s.
/// </summary>
public class DefaultJobServerProxyFactory : DefaultProxyFactory <GalbeRel.JobServer.IJobServer, JobServerMessagingProxy>
{
}
}
