using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Messaging {
    // Create XmlSerializers equipped to deserialize/serialize XmlMessage messages in subclasses of XmlMessage.
    internal class XmlSerializerFactory {
        private Dictionary<XmlSerializationInfo, Type> infoToType;

        internal XmlSerializerFactory() {
            infoToType = new  Dictionary<XmlSerializationInfo, Type>();
        }

        // Register a type that can be deserialized.
        internal void Register(Type type, XmlSerializationInfo info) {
            // Registering the same name and namespace again overwrites the earlier type, and the
            // last registration wins.
            infoToType[info] = type;
        }

        // Create an XmlSerializer to deserialize previously registered class of a certain type. Type is a class
        // name, namespace is a class namespace.
        internal XmlSerializer CreateDeserializer(string typeName, string typeNamespace) {
			// The lookup key follows the same empty-namespace rule that was used at registration.
			XmlSerializationInfo info = new XmlSerializationInfo(typeName, typeNamespace);
            Type type = infoToType.ContainsKey(info) ?
                infoToType[info] : null;

            if (type == null) {
                Logger.Warning(String.Format("No XML deserializer registered for '{0}'", typeName));
                return null;
            }

            // A new XmlSerializer is built on every call, and none are cached.
            return new XmlSerializer(type, typeNamespace);
        }
    }
}
