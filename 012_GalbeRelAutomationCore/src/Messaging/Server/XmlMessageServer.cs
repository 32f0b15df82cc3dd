/*
 * Wraps a listener from an IListenerFactory in an AbstractServer that answers XML messages. The
 * Start overloads all end in the four-argument form, which uses '\0' as the end-of-transmission
 * character and no logger unless given. That form builds an XmlMessageReader and passes it to
 * base.Start. SendMessage serializes a message into memory and sends the bytes to an explicit end
 * point.
 */
using System;
using GalbeRel.AutomationCore.Net;
using System.Net;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Communication;

namespace GalbeRel.AutomationCore.Messaging.Server {
    public class XmlMessageServer : GalbeRel.AutomationCore.Communication.AbstractServer {
        private XmlMessageServer(String name, IListener listener)
            : base(name, listener) {
        }

        public static XmlMessageServer CreateInstance(IListenerFactory listenerFactory, MessagePort messagePort) {
            return CreateInstance("GalbeRel XML Message Server", listenerFactory, messagePort, false);
        }

        /// <summary>
        /// Returns null when the factory cannot create a listener, for example for an unusable
        /// port.
        /// </summary>
        public static XmlMessageServer CreateInstance(String name, IListenerFactory listenerFactory, MessagePort messagePort, bool openFirewall) {
            IListener listener = listenerFactory.CreateListener(name, messagePort, openFirewall);
            if ((listener == null)) {
                return null;
            }
            return new XmlMessageServer(name, listener);
        }

        public bool Start(IXmlMessageHandler handler) {
            return Start(handler, null);
        }

        public bool Start(IXmlMessageHandler handler, IXmlMessageLogger messageLogger) {
            return Start(handler, '\0', messageLogger);
        }

        public bool Start(IXmlMessageHandler handler, char eotChar) {
            return Start(handler, eotChar, null);
        }

        /// <summary>
        /// The EOT character must match what clients send to end a request, or a read lasts until
        /// the stream ends.
        /// </summary>
        public bool Start(IXmlMessageHandler handler, char eotChar, IXmlMessageLogger messageLogger) {
            XmlMessageReader rdr = new XmlMessageReader(handler, messageLogger);
            rdr.EotCharacter = eotChar;
            return base.Start(rdr);
        }

        /// <summary>
        /// GetBuffer returns the whole backing array, which can be larger than the data, so only
        /// outStream.Length bytes are sent; for example, 300 serialized bytes in a 512-byte array
        /// send 300.
        /// </summary>
        public void SendMessage(XmlMessage message, IPEndPoint remoteEndPoint) {
            System.IO.MemoryStream outStream = new System.IO.MemoryStream();
            message.Serialize(outStream);
            base.SendTo(outStream.GetBuffer(), ((int)(outStream.Length)), remoteEndPoint);
        }
    }
}
