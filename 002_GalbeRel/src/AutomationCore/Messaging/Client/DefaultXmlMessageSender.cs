/*
 * Sends XmlMessage objects to one remote endpoint, running an XmlMessageWriter through
 * AbstractClient.Run over channels from the channel factory. A plain message reports only success
 * or failure. A request asks the writer to read a reply and returns it cast to XmlResponse. A null
 * message, a failed run or an unresolved host at creation gives null or false, and the reason is
 * logged. The optional message logger is handed to every writer.
 */
using System.Diagnostics;
using System.Net.Sockets;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging.Client {
    public class DefaultXmlMessageSender : AbstractClient, IXmlMessageSender {
        private IXmlMessageLogger messageLogger;

        #region Constructors
        
        protected DefaultXmlMessageSender(IChannelFactory channelFactory, MessageEndPoint remoteEndPoint) : this(channelFactory, remoteEndPoint, null) {
        }

        protected DefaultXmlMessageSender(IChannelFactory channelFactory, MessageEndPoint remoteEndPoint, IXmlMessageLogger messageLogger) :
            base(channelFactory, remoteEndPoint) {
            this.messageLogger = messageLogger;
        }

        /// <summary>
        /// The constructors are protected, so this factory is the public way in; it refuses an
        /// endpoint that is missing or whose host name did not resolve to an address.
        /// </summary>
        public static DefaultXmlMessageSender CreateInstance(IChannelFactory channelFactory, MessageEndPoint remoteEndPoint, IXmlMessageLogger messageLogger) {
            if (remoteEndPoint == null) {
                Logger.Error("MessageEndPoint not specified");
                return null;
            }
            if (remoteEndPoint.IPAddress == null) {
                Logger.Error("Host cannot be resolved " + remoteEndPoint.Hostname);
                return null;
            }
            return new DefaultXmlMessageSender(channelFactory, remoteEndPoint, messageLogger);
        }

        #endregion

        #region IXmlMessageSender members

        public bool Send(XmlMessage message) {
            XmlMessageWriter writer = Send(message, false);
            return writer != null;
        }

        public XmlResponse Send(XmlRequest request) {
            XmlMessageWriter writer = Send(request, true);
            if (writer == null) {
                return null;
            }
            // An UnrecognizedResponse is only logged as a warning here; it still goes through the
            // cast to XmlResponse below.
            if (writer.Response is UnrecognizedResponse) {
                Logger.Warning("Server " + RemoteEndPoint.Hostname + " didn't understand '" + request.GetType().Name + "'");
            }
            return writer.Response as XmlResponse;
        }

        #endregion

        #region Private helpers

        /// <summary>
        /// readResponse tells the writer whether to wait for and keep a reply; when Run reports
        /// failure, the writer is discarded and null is returned.
        /// </summary>
        private XmlMessageWriter Send(XmlMessage message, bool readResponse) {
            if (message == null) {
                // The current stack trace is logged so the caller that passed the null message can
                // be found.
                Logger.Error("Empty message in " + new StackTrace().ToString());
                return null;
            }
            XmlMessageWriter writer = new XmlMessageWriter(message, readResponse, messageLogger);
            bool result = Run("XML message client", writer);
            if (!result) {
                return null;
            }
            return writer;
        }

        #endregion
    }
}
