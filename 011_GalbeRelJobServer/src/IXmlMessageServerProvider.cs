/*
 * Gives callers access to two XmlMessageServer instances through one interface.
 */
using System.Xml.Schema;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Server;
using GalbeRel.JobServer.Messaging;

namespace GalbeRel.JobServer
{
    public interface IXmlMessageServerProvider
    {
        XmlMessageServer XmlMessageServer { get; }
        /// <summary>
        /// Same type as the property above; only its name ties it to UDP.
        /// </summary>
        XmlMessageServer UdpXmlMessageServer { get; }
    }
}
