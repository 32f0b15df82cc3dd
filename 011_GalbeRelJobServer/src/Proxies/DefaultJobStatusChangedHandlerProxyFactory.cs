namespace GalbeRel.JobServer.Proxies
{
/// <summary>
/// <c>JobStatusChangedHandlerProxyFactory</c> offers the capability to create job status changed handler proxies for different <c>MessageEndPoint</c>s.
/// </summary>
public class DefaultJobStatusChangedHandlerProxyFactory : DefaultProxyFactory <IJobStatusChangedHandler, JobStatusChangedHandlerMessagingProxy>
{
}
}
