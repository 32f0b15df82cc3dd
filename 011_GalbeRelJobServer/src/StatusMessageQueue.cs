/*
 * Forwards job status changes to each job's registered callback on a background loop.
 * JobStatusChanged only queues the event and wakes the loop, so the caller never waits on the
 * remote side. Action later drains the queue, looks up the callback URI in the job database and
 * sends the event through a proxy.
 */
using System;
using System.Collections.Generic;

using GalbeRel.AutomationCore.Threading;
using GalbeRel.AutomationCore.Logging;

using GalbeRel.JobServer.Persistence;
using GalbeRel.JobServer.Types;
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

		public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
		{
			lock (this.messages)
			{
				this.messages.Enqueue(jobStatusChangedEvent);
			}

			// Wakes the loop after the lock is released, so Action can take the lock straight
			// away.
			WakeUp();

			return true;
		}

		protected override bool Action()
		{
			// we cannot send the messages as soon as they get here,
			// because that could lead to deadlocks, if the other
			// process needs to communicate with the job server in order
			// to handle this call
			List<JobStatusChangedEvent> stagedMessages = new List<JobStatusChangedEvent>();

			lock (this.messages)
			{
				while (this.messages.Count > 0)
				{
					JobStatusChangedEvent message = this.messages.Dequeue();

					stagedMessages.Add(message);
				}
			}

			// Delivery runs outside the lock, so new events can be queued during slow remote
			// calls. Every event has already been dequeued, so one whose send throws is logged and
			// not requeued.
			foreach (JobStatusChangedEvent message in stagedMessages)
			{
				String callbackUri = this.jobDatabase.GetCallbackUri(message.JobGuid);

				// Events for jobs that have no callback URI are dropped without any log entry.
				if (callbackUri != null)
				{
					IJobStatusChangedHandler jobStatusChangedHandler = this.proxyFactory.CreateProxy(callbackUri);

					if (jobStatusChangedHandler != null)
					{
						Logger.Information("Sending new status '" + message.NewStatusString + "' to " + callbackUri);

						try
						{
							jobStatusChangedHandler.JobStatusChanged(message);
						}
						catch (Exception exception)
						{
							Logger.Error(exception.ToString());
						}
					}
					else
					{
						Logger.Warning("Can't contact " + callbackUri);
					}
				}
			}

			return true;
		}
	}
}
