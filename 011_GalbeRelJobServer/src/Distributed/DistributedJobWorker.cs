/*
 * Runs one job on a remote job server on behalf of the spooler. A copy of the job is assigned
 * remotely, the local input file is uploaded to the location the remote server returns, and
 * execution is started with the spooler as status listener. Each step runs only if the one before
 * succeeded, and the first failure becomes the returned error.
 */
namespace GalbeRel.JobServer.Distributed
{
  using System;
  using GalbeRel.AutomationCore.Logging;
  using GalbeRel.AutomationCore.Net;
  using GalbeRel.JobServer.Messaging;
  using GalbeRel.JobServer.Proxies;
  using GalbeRel.JobServer.Types;

  public class DistributedJobWorker : AbstractJobWorker
  {
    DistributedJobServer localServer;
    IJobServer remoteServer;

    public DistributedJobWorker(Job job, DistributedJobServer localServer, IJobServer remoteServer)
      : base(job)
    {
      this.localServer = localServer;
      this.remoteServer = remoteServer;
    }

    /// <summary>
    /// DistributedJobWorker
    /// See base class.
    /// </summary>
    protected override JobServerError ExecuteJob()
    {
      JobServerError error = null;
      // A clone is sent, so resetting its status and clearing its notification leave the spooler's
      // own job record untouched.
      Job job = (Job)Job.Clone();
      job.Status = JobStatus.Initializing;
      job.Notification = null;
      AssignJobResult result = remoteServer.AssignJob(job);
      Boolean assigned = result != null ? result.Assigned : false;
      if (!assigned)
      {
        Logger.Error("Couldn't assign job to job server");
        error = JobServerError.InternalError;
      }
      if (error == null)
      {
        error = remoteServer.UploadFile(FileManager.GetInputFile(Job.Guid), result.Job.InputData);
      }
      if (error == null)
      {
        String jobStateListenerUri = localServer.MessageEndPointIpUri.ToString();
        // The spooler's own endpoint is given as listener so remote status changes come back here;
        // a refused call is returned as an error.
        if (!remoteServer.ExecuteJob(Job.Guid, jobStateListenerUri))
        {
          Logger.Error("Couldn't execute job on job server");
          error = JobServerError.InternalError;
        }
      }
      return error;
    }
  }
}
