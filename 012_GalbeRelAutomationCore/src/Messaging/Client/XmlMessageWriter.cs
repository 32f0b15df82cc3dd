/*
 * Serializes one message onto a channel and flushes it. When asked, it then blocks to read a
 * single reply, and an optional logger records both directions. AbstractClient.Run drives it
 * through Write, after which Response holds the reply.
 */
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging.Client {
    public class XmlMessageWriter : GalbeRel.AutomationCore.Communication.IChannelWriter {
        private XmlMessage message;
        private bool readResponse;
        private XmlMessage response;
        private IXmlMessageLogger messageLogger;

        public XmlMessageWriter(XmlMessage message, bool readResponse)
            : this(message, readResponse, null) {
        }

        public XmlMessageWriter(XmlMessage message, bool readResponse, IXmlMessageLogger messageLogger) {
            this.message = message;
            this.readResponse = readResponse;
            this.messageLogger = messageLogger;
        }

        /// <summary>
        /// Stays null until Write runs with readResponse true.
        /// </summary>
        public XmlMessage Response {
            get {
                return this.response;
            }
        }

        /// <summary>
        /// Flushing before reading ensures the peer has the whole request before this side blocks
        /// on Deserialize. The method always returns true, so failures reach the caller only as
        /// exceptions, which AbstractClient.Run logs and turns into false.
        /// </summary>
        public bool Write(IChannel channel) {
            this.message.Serialize(channel.OutputStream);
            channel.Flush();
            if ((this.messageLogger != null)) {
                this.messageLogger.LogSent(this.message, channel.LocalEndPointName, channel.RemoteEndPointName);
            }
            if (this.readResponse) {
                this.response = XmlMessage.Deserialize(channel.InputStream);
                if ((this.messageLogger != null)) {
                    this.messageLogger.LogReceived(this.response, channel.LocalEndPointName, channel.RemoteEndPointName);
                }
            }
            return true;
        }
    }
}
