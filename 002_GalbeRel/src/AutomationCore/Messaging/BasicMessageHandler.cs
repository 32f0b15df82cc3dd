/*
 * Dispatches incoming XmlMessage requests to the provider interfaces that one wrapped object
 * implements. The object-taking constructor probes that object for IApplicationInfoProvider,
 * IEventLogProvider and IPrinterManager, and leaves the field null for each interface it lacks.
 * CanHandle accepts a request type only when its provider is present, and always accepts
 * UnrecognizedRequest. MessageReceived then calls the matching request's Execute with that
 * provider. The static constructor runs BasicMessageInitializer.InitMessages before the first
 * instance is created or any static member is used. Both dispatch methods are virtual, so a
 * subclass can extend them.
 */
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Printing;

namespace GalbeRel.AutomationCore.Messaging {
    public class BasicMessageHandler : IXmlMessageHandler {
        private IApplicationInfoProvider applicationInfoProvider;
        private IEventLogProvider eventLogProvider;
        private IPrinterManager printerManager;

        #region Constructors

        static BasicMessageHandler() {
            BasicMessageInitializer.InitMessages();
        }

        /// <summary>
        /// With no providers set, CanHandle accepts only UnrecognizedRequest.
        /// </summary>
        public BasicMessageHandler() {
        }

        public BasicMessageHandler(object obj) {
            applicationInfoProvider = obj as IApplicationInfoProvider;
            eventLogProvider = obj as IEventLogProvider;
            printerManager = obj as IPrinterManager;
        }

        #endregion

        #region IXmlMessageHandler members

        public virtual bool CanHandle(XmlMessage message) {
            if (message is GetApplicationInfoRequest) {
                return applicationInfoProvider != null;
            }
            if (message is GetEventLogRequest) {
                return eventLogProvider != null;
            }
            if (message is ClearEventLogRequest) {
                return eventLogProvider != null;
            }
            if (message is GetInstalledPrintersRequest) {
                return printerManager != null;
            }
            if (message is GetPrinterInfoRequest) {
                return printerManager != null;
            }
            if (message is UnrecognizedRequest) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passes each provider field to Execute as is, so callers are expected to have checked
        /// CanHandle first.
        /// </summary>
        public virtual XmlMessage MessageReceived(XmlMessage message) {
            GetApplicationInfoRequest applicationInfoRequest = message as GetApplicationInfoRequest;
            if (applicationInfoRequest != null) {
                return applicationInfoRequest.Execute(applicationInfoProvider);
            }
            GetEventLogRequest eventLogRequest = message as GetEventLogRequest;
            if (eventLogRequest != null) {
                return eventLogRequest.Execute(eventLogProvider);
            }
            ClearEventLogRequest clearEventLogRequest = message as ClearEventLogRequest;
            if (clearEventLogRequest != null) {
                return clearEventLogRequest.Execute(eventLogProvider);
            }
            GetInstalledPrintersRequest installedPrintersRequest = message as GetInstalledPrintersRequest;
            if (installedPrintersRequest != null) {
                return installedPrintersRequest.Execute(printerManager);
            }
            GetPrinterInfoRequest printerInfoRequest = message as GetPrinterInfoRequest;
            if (printerInfoRequest != null) {
                return printerInfoRequest.Execute(printerManager);
            }
            UnrecognizedRequest unrecognizedRequest = message as UnrecognizedRequest;
            if (unrecognizedRequest != null) {
                // The reply echoes the original text, and DefaultXmlMessageSender recognises this
                // response type and logs that the server did not understand the request.
                Logger.Information("Don't understand : " + unrecognizedRequest.Text);
                return new UnrecognizedResponse(unrecognizedRequest.Text);
            }
            // Any other message type gets no reply.
            return null;
        }

        public virtual void MessageSent(XmlMessage message) {
        }

        #endregion
    }
}
