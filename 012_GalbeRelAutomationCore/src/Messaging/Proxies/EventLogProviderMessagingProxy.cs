/*
 * Client-side classes that implement provider interfaces by sending XML requests through an
 * IXmlMessageSender and unpacking the replies. AbstractMessagingProxy holds the sender and makes
 * sure message types are registered before any proxy is used. EventLogProviderMessagingProxy turns
 * reading and clearing the event log into request/response round trips.
 */
using System.Diagnostics;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Printing;

namespace GalbeRel.AutomationCore.Messaging.Proxies {
	public abstract class AbstractMessagingProxy {
		private IXmlMessageSender sender;

		static AbstractMessagingProxy() {
			BasicMessageInitializer.InitMessages();
		}

		public AbstractMessagingProxy(IXmlMessageSender sender) {
			this.sender = sender;
		}

		public IXmlMessageSender Sender {
			get { 
				return sender;
			}
		}

		public MessageEndPoint RemoteEndPoint {
			get {
				return sender.RemoteEndPoint;
			}
		}

		public XmlResponse Send(XmlRequest request) {
			return sender.Send(request);
		}
	}

	public class EventLogProviderMessagingProxy : AbstractMessagingProxy, IEventLogProvider {
		public EventLogProviderMessagingProxy(IXmlMessageSender sender) : base(sender) { }

		public GalbeRel.AutomationCore.Logging.EventLog EventLog {
			// Each read sends a new request; nothing is cached.
			get {
				GetEventLogRequest request = new GetEventLogRequest();
				// A missing reply, or one of another type such as UnrecognizedResponse, yields
				// null here.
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
			 // Without a ClearEventLogResponse the result is false.
			 if (response == null) {
			 	return false;
			 }

			return response.Cleared;
		}
	}
}
