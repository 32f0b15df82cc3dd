/*
 * Answers the built-in requests (application info, event log read and clear, installed printers
 * and printer info) by executing each request against the provider object given to the
 * constructor. The constructor keeps that object once for each interface it implements. CanHandle
 * accepts a request only when the matching provider is present, so one object may serve some
 * requests and not others. UnrecognizedRequest is always accepted and is answered with an
 * UnrecognizedResponse that echoes its text.
 */
using System.Diagnostics.CodeAnalysis;

using System.Xml.Serialization;

using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Printing;

namespace GalbeRel.AutomationCore.Messaging {
	// An XmlMessageHandler that handles the basic Automation XmlMessages.
	public class BasicMessageHandler : IXmlMessageHandler {
        private IApplicationInfoProvider applicationInfoProvider;
        private GalbeRel.AutomationCore.Logging.IEventLogProvider eventLogProvider;
		private GalbeRel.AutomationCore.Printing.IPrinterManager printerManager;

		/// <summary>
		/// Message types are registered once, when the class is first used and before any instance
		/// can handle a message.
		/// </summary>
		static BasicMessageHandler() {
			BasicMessageInitializer.InitMessages();
		}

		/// <summary>
		/// With this constructor no provider is set, so CanHandle accepts only UnrecognizedRequest.
		/// </summary>
		public BasicMessageHandler() {
		}

		public BasicMessageHandler(object obj) {
			this.applicationInfoProvider = obj as IApplicationInfoProvider;
			this.eventLogProvider = obj as GalbeRel.AutomationCore.Logging.IEventLogProvider;
			this.printerManager = obj as GalbeRel.AutomationCore.Printing.IPrinterManager;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "")]
		public virtual bool CanHandle(XmlMessage message) {
			if (message is GetApplicationInfoRequest) {
				return applicationInfoProvider != null;
			}
			else if (message is GetEventLogRequest) {
				return eventLogProvider != null;
			}
			else if (message is ClearEventLogRequest) {
				return eventLogProvider != null;
			}
			else if (message is GetInstalledPrintersRequest) {
				return printerManager != null;
			}
			else if (message is GetPrinterInfoRequest) {
				return printerManager != null;
			}
			else if (message is UnrecognizedRequest) {
				return true;	// Yes, we can handle this.
			}

			return false;
		}


		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "")]
		public virtual XmlMessage MessageReceived(XmlMessage message) {
			// There is no CanHandle check here; XmlMessageDispatcher only calls this after
			// CanHandle returned true. Message types not listed below fall through to return null.
			GetApplicationInfoRequest getApplicationInfoRequest = message as GetApplicationInfoRequest;
			if (getApplicationInfoRequest != null) {
				return getApplicationInfoRequest.Execute(applicationInfoProvider);
			}

			GetEventLogRequest getEventLogRequest = message as GetEventLogRequest;
			if (getEventLogRequest != null) {
				return getEventLogRequest.Execute(eventLogProvider);
			}

			ClearEventLogRequest clearEventLogRequest = message as ClearEventLogRequest;
			if (clearEventLogRequest != null) {
				return clearEventLogRequest.Execute(eventLogProvider);
			}

			GetInstalledPrintersRequest getInstalledPrintersRequest = message as GetInstalledPrintersRequest;
			if (getInstalledPrintersRequest != null) {
				return getInstalledPrintersRequest.Execute(printerManager);
			}

			GetPrinterInfoRequest getPrinterInfoRequest = message as GetPrinterInfoRequest;
			if (getPrinterInfoRequest != null) {
				return getPrinterInfoRequest.Execute(printerManager);
			}

			UnrecognizedRequest unrecognizedRequest = message as UnrecognizedRequest;
			if (unrecognizedRequest != null) {
				Logger.Information("Don't understand : " + unrecognizedRequest.Text);
				return new UnrecognizedResponse(unrecognizedRequest.Text);
			}

			return null;
		}

		/// <summary>
		/// Does nothing here; subclasses may override it to react to outgoing messages.
		/// </summary>
		public virtual void MessageSent(XmlMessage message) {
		}
	}
}
