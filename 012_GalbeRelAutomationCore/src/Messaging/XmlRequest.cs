/*
 * Empty base for request messages; serialization comes from XmlMessage.
 */
using System;

namespace GalbeRel.AutomationCore.Messaging
{
    [Serializable]
    public class XmlRequest : XmlMessage
    {
    }
}
