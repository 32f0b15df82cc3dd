/*
 * Sends one XML message over a channel and flushes it. When asked to, it then reads one XML
 * message back as the response, and it reports both messages to an optional message logger.
 * Response stays null until Write has read a reply.
 */
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging.Client
{
  /// <summary>
  /// Implementation of IChannelWriter that
  /// writes a message to a channel and
  /// optionally waits for a response
  /// </summary>
  public class XmlMessageWriter : IChannelWriter
  {
    private XmlMessage message;
    private bool readResponse;
    private XmlMessage response;
    private IXmlMessageLogger messageLogger;

    public XmlMessageWriter(XmlMessage message, bool readResponse)
      : this(message, readResponse, null)
    {      
    }

    public XmlMessageWriter(XmlMessage message, bool readResponse, IXmlMessageLogger messageLogger)
    {      
      this.message = message;
      this.readResponse = readResponse;
      this.messageLogger = messageLogger;
    }

    #region IChannelWriter members
    public XmlMessage Response
    {
      get
      {
        return response;
      }
    }

    public bool Write(IChannel channel)
    {
      message.Serialize(channel.OutputStream);
      // For a memory channel, Flush is what hands the message to its listener, so it must come
      // before any attempt to read the response.
      channel.Flush();
      if (messageLogger != null) messageLogger.LogSent(message, channel.LocalEndPointName, channel.RemoteEndPointName);
      
      if (readResponse)
      {
        // response may take a while
        response = XmlMessage.Deserialize(channel.InputStream);
        if (messageLogger != null) messageLogger.LogReceived(response, channel.LocalEndPointName, channel.RemoteEndPointName);
      }

      // Every path that does not throw returns true; serialization and read failures propagate as
      // exceptions.
      return true;
    }
    #endregion
  }
}
