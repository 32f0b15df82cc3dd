/*
 * Sender bound to one remote endpoint: plain messages return a bool, while requests return an
 * XmlResponse.
 */
using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.AutomationCore.Messaging.Client
{
    public interface IXmlMessageSender
    {
        MessageEndPoint RemoteEndPoint { get; }
        bool Send(XmlMessage message);
        XmlResponse Send(XmlRequest request);
    }
}
