using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Messaging.Server
{
	/// <summary>
	/// Stream handler that handles <see cref="XmlMessage"/>s.
	/// </summary>
	internal class XmlMessageReader : IChannelReader
	{
		private IXmlMessageHandler handler;
		private char eotChar;
		private IXmlMessageLogger logger;

		internal XmlMessageReader(IXmlMessageHandler handler, IXmlMessageLogger logger)
		{
			this.handler = handler;
			// NUL is the default terminator. Reading stops at the first NUL character or at end of
			// stream.
			this.eotChar = '\0';
			this.logger = logger;
		}

		internal char EotCharacter
		{
			get { return eotChar; }
			set { eotChar = value; }
		}

		#region IChannelReader

		public bool Read(IChannel channel)
		{
			// create a buffered stream. this allows to close the communication stream while the process is running
			XmlMessage response = null;
			// The whole request is copied before handling, so the handler works on memory, not on
			// the channel stream.
			using(MemoryStream bufferedStream = CreateBufferedStream(channel.InputStream, eotChar)) {
				response = GetResponse(bufferedStream, channel.LocalEndPointName, channel.RemoteEndPointName);
			}

			// respond synchronously
			if(response != null) {
				response.Serialize(channel.OutputStream);
				channel.Flush();

				handler.MessageSent(response);
				if(logger != null)
					logger.LogSent(response, channel.LocalEndPointName, channel.RemoteEndPointName);
			}

			// Always true, even when no reply was sent.
			return true;
		}

		#endregion IChannelReader

		#region Message

		// get XML response
		private XmlMessage GetResponse(Stream stream, string localEndpointName, string remoteEndPointName)
		{
			// create from XML
			XmlMessage xmlMessage = null;
			try {
				xmlMessage = XmlMessage.Deserialize(stream);
			}
			catch(Exception e) {
				Logger.Error(e);
			}

			// create unrecognized request
			if(xmlMessage == null) {
				// Unparseable input still reaches the handler, as an UnrecognizedRequest carrying
				// the stream text.
				string requestText = StreamUtilities.ReadText(stream, true);
				xmlMessage = new UnrecognizedRequest(requestText);
			}

			// log
			if(logger != null)
				logger.LogReceived(xmlMessage, localEndpointName, remoteEndPointName);

			// delegate
			if(!handler.CanHandle(xmlMessage)) {
				// A rejected message gets no reply at all, not an UnrecognizedResponse.
				Logger.Warning("No handler found for " + xmlMessage.GetType().FullName);
				return null;
			}
			return handler.MessageReceived(xmlMessage);
		}

		#endregion Message

		#region Util

		// create buffered stream that can handle end-of-transmission character
		public static MemoryStream CreateBufferedStream(Stream stream, char endOfTransmission)
		{
			// the writers
			System.Text.Encoding encoding = new System.Text.UTF8Encoding();
			StreamReader reader = new StreamReader(stream, encoding);
			MemoryStream memoryStream = new MemoryStream();
			// UTF8Encoding() emits no byte order mark, so the buffer holds only the copied
			// characters.
			StreamWriter writer = new StreamWriter(memoryStream, encoding);

			// copy data from communication stream to memory stream
			int test = 0;
			while((test = reader.Read()) != -1) {

				char c = (char)test;
				// The terminator is not copied. Without one, copying runs to end of stream.
				if(c == endOfTransmission) {
					break;
				}
				writer.Write(c);
			}
			// Flush before rewinding, otherwise buffered characters would not yet be in
			// memoryStream.
			writer.Flush();

			// rewind
			memoryStream.Position = 0;

			// return
			return memoryStream;
		}

		#endregion Util

	}
}
