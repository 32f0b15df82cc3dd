/*
 * Creates workers that run a job on a given remote endpoint. It returns null when no proxy to that
 * endpoint can be created, so callers must check for null before running the worker.
 */
namespace GalbeRel.JobServer.Distributed
{
  using GalbeRel.AutomationCore.Net;

  internal class DistributedJobWorkerFactory
  {
    internal DistributedJobWorkerFactory()
    {
    }

    internal DistributedJobWorker CreateJobWorker(DistributedJobServer localServer, Job job, MessageEndPoint remoteEndPoint)
    {
      IJobServer jobServerProxy = localServer.JobServerProxyFactory.CreateProxy(remoteEndPoint);
      if (jobServerProxy == null)
      {
        return null;
      }
      AutomationCore.Logging.Logger.Information("Starting " + job.Type + " on JobServer " + remoteEndPoint);
      return new DistributedJobWorker(job, localServer, jobServerProxy);
    }
  }
}
