/*
 * Disposable logger contract for XML messages received and sent, each logged with local and remote
 * endpoint names.
 */
using GalbeRel.AutomationCore.Messaging;
using System;

namespace GalbeRel.AutomationCore.Logging
{
    public interface IXmlMessageLogger : IDisposable
    {
        void LogReceived(XmlMessage message, string localEndpointName, string remoteEndPointName);
        void LogSent(XmlMessage message, string localEndpointName, string remoteEndPointName);
    }
}
