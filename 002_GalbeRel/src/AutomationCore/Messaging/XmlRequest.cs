/*
 * Base type for requests, carrying no data of its own.
 */
using System;

namespace GalbeRel.AutomationCore.Messaging
{
    [Serializable]
    public class XmlRequest : XmlMessage
    {
        public XmlRequest()
        {
        }
    }
}
