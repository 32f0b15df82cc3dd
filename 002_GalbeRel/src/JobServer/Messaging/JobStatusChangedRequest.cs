/*
 * Message that delivers a JobStatusChangedEvent to an IJobStatusChangedHandler. DoExecute returns
 * at once and leaves the response empty, while the handler runs on a separate thread created
 * through ThreadFactory.
 */
using System;
using System.Threading;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class JobStatusChangedRequest : AbstractExecutableXmlRequest<IJobStatusChangedHandler, JobStatusChangedResponse>
    {
        private JobStatusChangedEvent jobStatusChangedEvent;

        /// <summary>
        /// Kept in a field so that Run, which takes no parameters as a ThreadStart, can reach the
        /// handler.
        /// </summary>
        private IJobStatusChangedHandler jobStatusChangedHandler;

        public JobStatusChangedRequest()
        {
        }

        public JobStatusChangedRequest(JobStatusChangedEvent jobStatusChangedEvent)
        {
            this.jobStatusChangedEvent = jobStatusChangedEvent;
        }

        public JobStatusChangedEvent JobStatusChangedEvent
        {
            get { return jobStatusChangedEvent; }
            set { jobStatusChangedEvent = value; }
        }

        protected override void DoExecute(IJobStatusChangedHandler jobStatusChangedHandler, JobStatusChangedResponse response)
        {
            // A null handler means nothing is delivered and no thread is started.
            if (jobStatusChangedHandler != null)
            {
                this.jobStatusChangedHandler = jobStatusChangedHandler;
                // Because the handler runs asynchronously, its boolean result is discarded and
                // cannot reach the response.
                Thread thread = ThreadFactory.GetInstance().CreateSafeThread("JobStatusChanged", new ThreadStart(Run));
                thread.Start();
            }
        }

        private void Run()
        {
            jobStatusChangedHandler.JobStatusChanged(jobStatusChangedEvent);
        }
    }
}
