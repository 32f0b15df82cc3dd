/*
 * Factory contract creating IXmlMessageSender instances from a URI string, a Uri or a
 * MessageEndPoint, exposing a settable IChannelFactory.
 */
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Net;
using System;

namespace GalbeRel.AutomationCore.Messaging.Client
{
    public interface IXmlMessageSenderFactory
    {
        IChannelFactory ChannelFactory { get; set; }
        IXmlMessageSender CreateMessageSender(string uriString);
        IXmlMessageSender CreateMessageSender(Uri Uri);
        IXmlMessageSender CreateMessageSender(MessageEndPoint messageEndPoint);
    }
}
