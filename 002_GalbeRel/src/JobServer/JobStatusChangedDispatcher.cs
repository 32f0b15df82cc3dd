/*
 * Forwards each job status change to up to two handlers, in the order given; null handlers are
 * dropped at construction, so with none the event is simply accepted.
 */
using System.Collections.Generic;

namespace GalbeRel.JobServer
{
    class JobStatusChangedDispatcher : IJobStatusChangedHandler
    {
        private List<IJobStatusChangedHandler> handlers;

        internal JobStatusChangedDispatcher(IJobStatusChangedHandler firstHandler, IJobStatusChangedHandler secondHandler)
        {
            this.handlers = new List<IJobStatusChangedHandler>();
            if (firstHandler != null)
            {
                this.handlers.Add(firstHandler);
            }
            if (secondHandler != null)
            {
                this.handlers.Add(secondHandler);
            }
        }

        public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
        {
            foreach (IJobStatusChangedHandler handler in this.handlers)
            {
                handler.JobStatusChanged(jobStatusChangedEvent);                    
            }
            // Handler results are ignored and true is always returned; an exception from a handler
            // stops the handlers after it.
            return true;
        }
    }
}
