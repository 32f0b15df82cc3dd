/*
 * Maps an XML type name and namespace to a registered .NET type and builds an XmlSerializer for it
 * when asked. When no type is registered, it logs a warning and returns null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Messaging
{
    internal class XmlSerializerFactory
    {
        private Dictionary<XmlSerializationInfo, Type> infoToType;

        internal XmlSerializerFactory()
        {
            infoToType = new Dictionary<XmlSerializationInfo,Type>();
        }

        internal void Register(Type type, XmlSerializationInfo info)
        {
            // Assignment through the indexer means registering the same info again replaces the
            // earlier type instead of throwing.
            infoToType[info] = type;
        }

        internal XmlSerializer CreateDeserializer(string typeName, string typeNamespace)
        {
            XmlSerializationInfo xmlSerializationInfo = new XmlSerializationInfo(typeName, typeNamespace);
            // A new key is built for each lookup, so a match needs XmlSerializationInfo equality
            // to treat it as equal to a registered key.
            Type type = infoToType.ContainsKey(xmlSerializationInfo) ? infoToType[xmlSerializationInfo] : null;
            if (type == null)
            {
                Logger.Warning(String.Format("No XML deserializer registered for '{0}'", typeName));
                return null;
            }
            // A new serializer is built on every call; nothing is cached.
            return new XmlSerializer(type, typeNamespace);
        }
    }
}
