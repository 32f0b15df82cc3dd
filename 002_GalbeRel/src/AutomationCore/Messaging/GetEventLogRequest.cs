/*
 * Request that copies the event log from the given provider into its response.
 */
using System;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging
{
    [Serializable]
    public class GetEventLogRequest : AbstractExecutableXmlRequest<IEventLogProvider, GetEventLogResponse>
    {
        public GetEventLogRequest()
        {
        }

        protected override void DoExecute(IEventLogProvider eventLogProvider, GetEventLogResponse response)
        {
            response.EventLog = eventLogProvider.EventLog;
        }
    }
}
