namespace GalbeRel.AutomationCore.Messaging
{
    /// <summary>
    /// Dispatcher for incoming messages; messages are routed
    /// to the first IXmlMessageHandler which returns true on CanHandle()
    /// </summary>
    public class XmlMessageDispatcher : IXmlMessageHandler
    {

        private System.Collections.Generic.List<IXmlMessageHandler> messageHandlers;


        public XmlMessageDispatcher()
        {
            this.messageHandlers = new System.Collections.Generic.List<IXmlMessageHandler>();
        }


        /// <summary>
        /// Add a message handler
        /// </summary>
        public void Add(IXmlMessageHandler messageProcessor)
        {
            this.messageHandlers.Add(messageProcessor);
        }


        /// <summary>
        /// determine, if the message can be handled
        /// </summary>
        public bool CanHandle(XmlMessage message)
        {
            IXmlMessageHandler messageHandler = GetHandler(message);
            return (messageHandler != null);
        }


        /// <summary>
        /// process a received message
        /// </summary>
        public XmlMessage MessageReceived(XmlMessage message)
        {
            // Only the first handler that accepts the message processes it, so the order of Add
            // calls sets the priority.
            IXmlMessageHandler messageHandler = GetHandler(message);
            if (messageHandler == null)
            {
                return (null);
            }
            return (messageHandler.MessageReceived(message));
        }


        /// <summary>
        /// tell message handlers about sent message
        /// (e.g. to wait for response)
        /// </summary>
        public void MessageSent(XmlMessage message)
        {
            // Unlike receiving, every handler is told about a sent message, not just the first
            // match.
            foreach (IXmlMessageHandler messageProcessor in this.messageHandlers)
            {
                messageProcessor.MessageSent(message);
            }
        }


        /// <summary>
        /// retrieve a message handler for a given message
        /// </summary>
        private IXmlMessageHandler GetHandler(XmlMessage message)
        {
            foreach (IXmlMessageHandler messageProcessor in this.messageHandlers)
            {
                if (messageProcessor.CanHandle(message))
                {
                    return (messageProcessor);
                }
            }
            return null;
        }
    }
}
