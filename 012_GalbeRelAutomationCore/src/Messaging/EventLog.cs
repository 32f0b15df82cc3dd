/*
 * Request and response for reading an event log across the connection. Executing the request
 * copies the provider's EventLog into the response, and EventLogProviderMessagingProxy returns
 * that value to its caller.
 */
using System;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging {
	[Serializable]
	public class GetEventLogRequest : AbstractExecutableXmlRequest<IEventLogProvider, GetEventLogResponse> {
		public GetEventLogRequest() {
		}

		protected override void DoExecute(IEventLogProvider eventLogProvider, GetEventLogResponse response) {
			response.EventLog = eventLogProvider.EventLog;
		}
	}

	[Serializable]
	public class GetEventLogResponse : XmlResponse {
		private GalbeRel.AutomationCore.Logging.EventLog eventLog;

		public GetEventLogResponse() {
		}

		public GalbeRel.AutomationCore.Logging.EventLog EventLog {
			get {
				return eventLog;
			}
			set {
				eventLog = value;
			}
		}
	}
}
