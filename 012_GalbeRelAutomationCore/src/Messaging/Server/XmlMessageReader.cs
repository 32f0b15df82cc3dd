/*
 * Handles one server-side exchange. It buffers the incoming bytes up to an end-of-transmission
 * character or end of stream and deserializes them. Content that cannot be parsed is wrapped in an
 * UnrecognizedRequest. The request goes to the handler, and any reply is written back on the same
 * channel. EotCharacter defaults to '\0' and is set by XmlMessageServer before the reader is used.
 */
using System;
using System.Text;
using System.IO;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging.Server {
    class XmlMessageReader : GalbeRel.AutomationCore.Communication.IChannelReader {
        private IXmlMessageHandler handler;
        /// <summary>
        /// Character that ends a request on the wire; it is never copied into the buffer.
        /// </summary>
        private char eotChar;
        private IXmlMessageLogger logger;

        internal XmlMessageReader(IXmlMessageHandler handler, IXmlMessageLogger logger) {
            this.handler = handler;
            this.eotChar = '\0';
            this.logger = logger;
        }

        internal char EotCharacter {
            get {
                return this.eotChar;
            }
            set {
                this.eotChar = value;
            }
        }

        /// <summary>
        /// Buffering into a MemoryStream lets GetResponse rewind and reread the raw text when
        /// parsing fails. A null response means nothing is written back. The method returns true
        /// either way.
        /// </summary>
        public bool Read(IChannel channel) {
            XmlMessage response = null;
            using (MemoryStream stream = CreateBufferedStream(channel.InputStream, this.eotChar)) {
                response = GetResponse(stream, channel.LocalEndPointName, channel.RemoteEndPointName);
            }
            if ((response != null)) {
                response.Serialize(channel.OutputStream);
                channel.Flush();
                // The handler is told about the reply only after it has been serialized and
                // flushed.
                this.handler.MessageSent(response);
                if ((this.logger != null)) {
                    this.logger.LogSent(response, channel.LocalEndPointName, channel.RemoteEndPointName);
                }
            }
            return true;
        }

        /// <summary>
        /// A Deserialize exception is logged, and either that or a null result leads to rereading
        /// the whole buffer from position 0 as text. The MemoryStream is seekable, so the rewind
        /// works. When the handler's CanHandle rejects the request, null is returned and no reply
        /// is sent.
        /// </summary>
        private XmlMessage GetResponse(Stream stream, String localEndpointName, String remoteEndPointName) {
            XmlMessage request = null;
            try {
                request = XmlMessage.Deserialize(stream);
            } catch (Exception ex) {
                Logger.Error(ex);
            }

            if ((request == null)) {
                String contents = StreamUtilities.ReadText(stream, true);
                request = new UnrecognizedRequest(contents);
            }
            if ((this.logger != null)) {
                this.logger.LogReceived(request, localEndpointName, remoteEndPointName);
            }
            if (!(this.handler.CanHandle(request))) {
                Logger.Warning("No handler found for " + request.GetType().FullName);
                return null;
            }
            return this.handler.MessageReceived(request);
        }

        /// <summary>
        /// Decodes UTF-8 one char at a time and stops at the first endOfTransmission char or at end
        /// of stream, then re-encodes to UTF-8. For example, "&lt;a/&gt;\0&lt;b/&gt;" with '\0'
        /// yields a buffer holding "&lt;a/&gt;". new UTF8Encoding() writes no byte order mark, and
        /// Position is reset to 0 so readers start at the message.
        /// </summary>
        public static MemoryStream CreateBufferedStream(Stream stream, char endOfTransmission) {
            Encoding utf8Enc = new UTF8Encoding();
            StreamReader sr = new StreamReader(stream, utf8Enc);
            MemoryStream ms = new MemoryStream();
            StreamWriter sw = new StreamWriter(ms, utf8Enc);
            int c = -1;
            while ((0 <= (c = sr.Read()))) {
                char ch = ((char)(c));
                if ((ch == endOfTransmission)) {
                    break;
                } else {
                    sw.Write(ch);
                }
            }
            sw.Flush();
            ms.Position = 0;
            return ms;
        }
    }
}
