/*
 * Delivers a JobStatusChangedEvent to an IJobStatusChangedHandler on a newly created thread.
 * DoExecute therefore returns, and the response goes back, without waiting for the handler, and
 * the handler's boolean result never reaches the response.
 */
using System;
using GalbeRel.AutomationCore.Messaging;
using System.Threading;

namespace GalbeRel.JobServer.Messaging
{
    [Serializable]
    public class JobStatusChangedRequest : AbstractExecutableXmlRequest<IJobStatusChangedHandler, JobStatusChangedResponse>
    {
        private JobStatusChangedEvent jobStatusChangedEvent;
        /// <summary>
        /// Assigned in DoExecute just before the thread starts and read by Run on that thread.
        /// </summary>
        private IJobStatusChangedHandler jobStatusChangedHandler;

        public JobStatusChangedRequest()
        {
        }

        public JobStatusChangedRequest(JobStatusChangedEvent jobStatusChangedEvent)
        {
            this.jobStatusChangedEvent = jobStatusChangedEvent;
        }
        /// <summary>
        /// The <see cref="JobStatusChangedEvent"/>sent by the server.
        /// </summary>
        public JobStatusChangedEvent JobStatusChangedEvent
        {
            get { return jobStatusChangedEvent; }
            set { jobStatusChangedEvent = value; }
        }

        protected override void DoExecute(IJobStatusChangedHandler jobStatusChangedHandler, JobStatusChangedResponse response)
        {
            // With a null handler no thread is started and the event is dropped.
            if (jobStatusChangedHandler != null)
            {
                this.jobStatusChangedHandler = jobStatusChangedHandler;
                Thread thread = AutomationCore.Singleton<AutomationCore.Threading.ThreadFactory>.GetInstance().CreateSafeThread("JobStatusChanged", new ThreadStart(Run));
                thread.Start();
            }
        }

        private void Run()
        {
            // The handler's return value is discarded.
            jobStatusChangedHandler.JobStatusChanged(jobStatusChangedEvent);
        }
    }
}
