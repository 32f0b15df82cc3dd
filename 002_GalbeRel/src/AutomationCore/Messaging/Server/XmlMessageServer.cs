/*
 * Server that gets its listener from a factory and hands incoming data to an XmlMessageReader,
 * which passes messages to a handler on the base server's listener thread. CreateInstance returns
 * null when the factory supplies no listener. All Start overloads lead into one that sets the
 * reader's end-of-transmission character and an optional message logger. SendMessage serializes a
 * message into memory and sends the bytes to the given endpoint through the listener.
 */
using System.Net;
using System.IO;
using System.Net.Sockets;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Messaging.Server
{
	public class XmlMessageServer : AbstractServer
	{
		// Constructor ////////////////////////////////////////////////////////

		private XmlMessageServer(string name, IListener listener) : base(name, listener)
		{
		}

		// Public interface ///////////////////////////////////////////////////

		public static XmlMessageServer CreateInstance(IListenerFactory listenerFactory,
													  MessagePort messagePort)
		{
			// Uses a fixed server name and never opens a firewall port.
			return CreateInstance("GalbeRel XML Message Server", listenerFactory, messagePort, false);
		}

		public static XmlMessageServer CreateInstance(string name,
													  IListenerFactory listenerFactory,
													  MessagePort messagePort, bool openFirewall)
		{
			IListener listener = listenerFactory.CreateListener(name, messagePort, openFirewall);
			if (listener == null)
			{
				return null;
			}

			return new XmlMessageServer(name, listener);
		}

		public bool Start(IXmlMessageHandler handler)
		{
			return Start(handler, null);
		}

		public bool Start(IXmlMessageHandler handler, IXmlMessageLogger messageLogger)
		{
			// Passes character 0 as the end-of-transmission character when none is given.
			return Start(handler, (char) 0, messageLogger);
		}

		public bool Start(IXmlMessageHandler handler, char eotChar)
		{
			return Start(handler, eotChar, null);
		}		 

		public bool Start(IXmlMessageHandler handler, char eotChar, IXmlMessageLogger messageLogger)
		{
			XmlMessageReader reader = new XmlMessageReader(handler, messageLogger);
			// Must be set before Start, because the reader goes to the listener thread right away.
			reader.EotCharacter = eotChar;
			return Start(reader);
		}
    
		public void SendMessage(XmlMessage message, IPEndPoint remoteEndPoint)
		{
			MemoryStream memoryOutputStream = new MemoryStream();
			message.Serialize(memoryOutputStream);
			
			// GetBuffer returns the stream's whole internal array, which can be larger than the
			// data, so Length limits the send; for example 300 serialized bytes in a 512-byte
			// array sends only 300. The byte count returned by SendTo is ignored.
			SendTo(memoryOutputStream.GetBuffer(), (int) memoryOutputStream.Length, remoteEndPoint);
		}
	}
}
