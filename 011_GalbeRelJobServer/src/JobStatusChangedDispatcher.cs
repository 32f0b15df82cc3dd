using System.Collections.Generic;

namespace GalbeRel.JobServer
{
    /// <summary>
    /// JobStatusChanged handler that dispatches the event to a set of preconfigured handlers.
    /// </summary>
    internal class JobStatusChangedDispatcher : IJobStatusChangedHandler
    {
        /// <summary>
        /// Handlers are called in the order they were given to the constructor. Null handlers are
        /// never stored.
        /// </summary>
        private List<IJobStatusChangedHandler> handlers;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal JobStatusChangedDispatcher(IJobStatusChangedHandler firstHandler, IJobStatusChangedHandler secondHandler)
        {
            handlers = new List<IJobStatusChangedHandler>();
            if (firstHandler != null)
            {
                handlers.Add(firstHandler);
            }

            if (secondHandler != null)
            {
                handlers.Add(secondHandler);
            }
        }


        /// <summary>
        /// Dispatches the event to the handlers.
        /// </summary>
        /// <param name="jobStatusChangedEvent">The event object.</param>
        /// <returns>Always True.</returns>
        public bool JobStatusChanged(JobStatusChangedEvent jobStatusChangedEvent)
        {
            foreach (IJobStatusChangedHandler handler in handlers)
            {
                // An exception from one handler propagates, and the handlers after it are not
                // called.
                handler.JobStatusChanged(jobStatusChangedEvent);
            }

            // The result is true regardless of what the handlers return.
            return true;
        }
    }
}
