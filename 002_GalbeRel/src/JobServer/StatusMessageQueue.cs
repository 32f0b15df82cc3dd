/*
 * Queues job status changes and delivers each one, on a background loop, to the callback URI
 * stored for its job. JobStatusChanged only enqueues under a lock and wakes the loop, so callers
 * return at once. Each Action pass drains the whole queue under the lock and then sends outside
 * it, so slow receivers do not block new events. Events go out in arrival order and only once:
 * when there is no callback URI, no proxy, or a send throws, the event is skipped or logged and
 * then dropped.
 */
using System;
using System.Collections.Generic;

using GalbeRel.AutomationCore.Collections;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Types;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.Proxies;

namespace GalbeRel.JobServer
{
	public class StatusMessageQueue : BackgroundLoop, IJobStatusChangedHandler
	{
		private IJobDatabase jobDatabase;
        private IProxyFactory<IJobStatusChangedHandler> proxyFactory;
        private Queue<JobStatusChangedEvent> messages;

		public StatusMessageQueue(IJobDatabase jobDatabase, IProxyFactory<IJobStatusChangedHandler> proxyFactory)
			: base(10)
		{
			this.jobDatabase = jobDatabase;
            this.proxyFactory = proxyFactory;
            this.messages = new Queue<JobStatusChangedEvent>();
		}


		#region IJobStatusChangedHandler Members

		public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
		{
            lock (messages)
            {
                messages.Enqueue(jobStatusChangedEvent);
            }
            // Called outside the lock, after the event is queued, to have the loop run its Action.
            this.WakeUp();
			// Always true; it signals acceptance into the queue, not delivery.
			return true;
		}

		#endregion
        protected override bool Action()
		{
            // Collect messages
            List<JobStatusChangedEvent> msgList = new List<JobStatusChangedEvent>();
            lock (messages)
            {
                while (messages.Count > 0)
                {
                    // Remove the entry from queue
                    JobStatusChangedEvent jobStatusChangedEvent = messages.Dequeue();
                    msgList.Add(jobStatusChangedEvent);
                }
            }

            // Launch callbacks...
            foreach (JobStatusChangedEvent jobStatusChangedEvent in msgList)
            {
                // Jobs without a stored callback URI are skipped without logging.
                string statusCallbackUri = jobDatabase.GetCallbackUri(jobStatusChangedEvent.JobGuid);
                if (statusCallbackUri != null)
                {
                    // Create a proxy for the requested service
                    IJobStatusChangedHandler proxy = this.proxyFactory.CreateProxy(statusCallbackUri);
                    if (proxy != null)
                    {
                        Logger.Information("Sending new status '" + jobStatusChangedEvent.NewStatusString + "' to " + statusCallbackUri);
                        try
                        {
                            proxy.JobStatusChanged(jobStatusChangedEvent);
                        }
                        catch (System.Exception e)
                        {
                            Logger.Error(e.ToString());
                        }
                    }
                    else
                    {
                        Logger.Warning("Can't contact " + statusCallbackUri);
                    }
                }
            }

            return true;
		}
	}
}
