/*
 * Handler contract: CanHandle filters messages, MessageReceived returns a reply, MessageSent
 * observes outgoing ones; IExecutableXmlRequest executes against a typed doer.
 */
namespace GalbeRel.AutomationCore.Messaging
{
    public interface IExecutableXmlRequest<S>
    {
        XmlResponse Execute(S doer);
    }


    public interface IXmlMessageHandler
    {
        bool CanHandle(XmlMessage message);
        XmlMessage MessageReceived(XmlMessage message);
        void MessageSent(XmlMessage message);
    }
}
