using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Messaging {
    // This class is an XmlMessageHandler. It contains a set of XmlMessageHandlers that it will
    // chain through to find the first XmlMessageHandler in the set that says it can handle
    // a certain message. Basically, it's a lazy XML message dispatcher.
    public class XmlMessageDispatcher : IXmlMessageHandler {
        private List<IXmlMessageHandler> messageHandlers;

        public XmlMessageDispatcher() {
            messageHandlers = new List<IXmlMessageHandler>();
        }

        /// <summary>
        /// The order in which handlers are added decides priority, because the first one that can
        /// handle a message is the one used.
        /// </summary>
        public void Add(IXmlMessageHandler messageProcessor) {
            messageHandlers.Add(messageProcessor);
        }

        public bool CanHandle(XmlMessage message) {
            IXmlMessageHandler handler = GetHandler(message);
            return handler != null;
        }

        // Forward this message to the handler that indicated it could handle this message.
        public XmlMessage MessageReceived(XmlMessage message) {
            // Returns null when no handler accepts the message.
            IXmlMessageHandler handler = GetHandler(message);
            if (handler == null) {
                return null;
            }

            return handler.MessageReceived(message);
        }

        /// <summary>
        /// Every handler is told about every sent message, whether or not it handled the request.
        /// </summary>
        public void MessageSent(XmlMessage message) {
            foreach (IXmlMessageHandler handler in messageHandlers) {
                handler.MessageSent(message);
            }
        }

        private IXmlMessageHandler GetHandler(XmlMessage message) {
            foreach (IXmlMessageHandler handler in messageHandlers) {
                if (handler.CanHandle(message)) {
                    return handler;
                }
            }

            return null;
        }
    }
}
