/*
 * Sends XmlMessage objects to one remote end point over channels created per call. Both public
 * Send overloads go through the private Send. It builds an XmlMessageWriter, runs it via
 * AbstractClient.Run on a channel named "XML message client", and hands back the writer only on
 * success. One-way messages report a bool. Requests also read one reply and return it as an
 * XmlResponse.
 */
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.AutomationCore.Messaging.Client {
    public class DefaultXmlMessageSender : GalbeRel.AutomationCore.Communication.AbstractClient, IXmlMessageSender {
        private IXmlMessageLogger messageLogger;

        protected DefaultXmlMessageSender(IChannelFactory channelFactory, MessageEndPoint remoteEndPoint)
            : this(channelFactory, remoteEndPoint, null) {
        }

        protected DefaultXmlMessageSender(IChannelFactory channelFactory, MessageEndPoint remoteEndPoint, IXmlMessageLogger messageLogger)
            : base(channelFactory, remoteEndPoint) {
            this.messageLogger = messageLogger;
        }
        
        /// <summary>
        /// Rejects a missing end point, or one whose IPAddress is null (host not resolved), by
        /// logging an error and returning null instead of building an unusable sender.
        /// </summary>
        public static DefaultXmlMessageSender CreateInstance(IChannelFactory channelFactory, MessageEndPoint remoteEndPoint, IXmlMessageLogger messageLogger) {
            if ((remoteEndPoint == null)) {
                Logger.Error("MessageEndPoint not specified");
                return null;
            }
            if ((remoteEndPoint.IPAddress == null)) {
                Logger.Error("Host cannot be resolved " + remoteEndPoint.Hostname);
                return null;
            }
            return new DefaultXmlMessageSender(channelFactory, remoteEndPoint, messageLogger);
        }

        /// <summary>
        /// No reply is read; true means only that the writer ran and reported success.
        /// </summary>
        public bool Send(XmlMessage message) {
            XmlMessageWriter writer = Send(message, false);
            return (writer != null);
        }

        /// <summary>
        /// Returns null when the run failed. An UnrecognizedResponse is logged as a warning, and
        /// the as cast yields null whenever the received message is not an XmlResponse.
        /// </summary>
        public XmlResponse Send(XmlRequest request) {
            XmlMessageWriter writer = Send(request, true);
            if ((writer == null)) {
                return null;
            }
            if ((writer.Response is UnrecognizedResponse)) {
                Logger.Warning("Server " + RemoteEndPoint.Hostname + " didn't understand \'" + request.GetType().Name + "\'");
            }
            return (writer.Response as XmlResponse);
        }

        /// <summary>
        /// A null message logs the current stack trace and returns null. On success the writer is
        /// returned so callers can read its Response.
        /// </summary>
        private XmlMessageWriter Send(XmlMessage message, bool readResponse) {
            if ((message == null)) {
                Logger.Error("Empty message in " + new System.Diagnostics.StackTrace().ToString());
                return null;
            }
            XmlMessageWriter writer = new XmlMessageWriter(message, readResponse, this.messageLogger);
            bool succeeded = Run("XML message client", writer);
            if ((succeeded == false)) {
                return null;
            }
            return writer;
        }
    }
}
