/*
 * Response message carrying an EventLog. It adds only that settable property to XmlResponse and is
 * marked serializable.
 */
using System;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging {
    [Serializable]
    public class GetEventLogResponse : XmlResponse {
        private EventLog eventLog;

        public GetEventLogResponse()
            : base() {
        }

        public EventLog EventLog {
            get {
                return this.eventLog;
            }
            set {
                this.eventLog = value;
            }
        }

    }
}
