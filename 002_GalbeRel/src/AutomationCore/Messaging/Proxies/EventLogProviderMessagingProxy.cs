/*
 * Serves IEventLogProvider remotely: each call sends a request through the IXmlMessageSender and
 * unwraps the reply. A missing or wrongly typed reply becomes null for EventLog and false for
 * ClearEventLog.
 */
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging.Proxies {
    using Client;

    public class EventLogProviderMessagingProxy : AbstractMessagingProxy, IEventLogProvider {
        public EventLogProviderMessagingProxy(IXmlMessageSender sender) : base(sender) {

        }

        public EventLog EventLog {
            // Every read of this property makes a new round trip to the server.
            get { 
                GetEventLogRequest request = new GetEventLogRequest();
                GetEventLogResponse response = Send(request) as GetEventLogResponse;
                if (response == null) {
                    return null;
                }
                return response.EventLog;
            }
        }

        public bool ClearEventLog() {
            ClearEventLogRequest request = new ClearEventLogRequest();
            ClearEventLogResponse response = Send(request) as ClearEventLogResponse;
            if (response == null) {
                return false;
            }
            return response.Cleared;
        }
    }
}
