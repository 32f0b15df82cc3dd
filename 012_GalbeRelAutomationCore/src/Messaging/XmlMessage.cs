/*
 * Base for XML messages. Each concrete type calls Register so the static serializer factory shared
 * by all messages knows it under its class name and XmlNamespace. Deserialize later picks the type
 * from the root element's name and namespace. Serialize writes the object with its namespace as
 * the default one.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Messaging
{
    [Serializable]
    public abstract class XmlMessage
    {
        private static XmlSerializerFactory serializerFactory = new XmlSerializerFactory();        

        public void Register()
        {
            var type = GetType();
            serializerFactory.Register(type, new XmlSerializationInfo(type.Name, XmlNamespace));
        }

        public static XmlMessage Deserialize(XmlDocument document)
        {
            var root = document.DocumentElement;
            if (root == null)
            {
                Logger.Warning("XmlDocument without root element");
                return null;
            }

            // Returns null for a root whose name and namespace were never registered, so Register
            // has to run for a type before its messages can be read.
            var serializer = serializerFactory.CreateDeserializer(root.LocalName, root.NamespaceURI);
            if (serializer == null)
                return null;

            var reader = new XmlNodeReader(document);
            var deserializedMessage = serializer.Deserialize(reader);
            // A deserialized object that is not an XmlMessage comes back as null.
            return deserializedMessage as XmlMessage;
        }

        public static XmlMessage Deserialize(System.IO.Stream stream)
        {
            var reader = XmlReader.Create(stream);
            var document = new XmlDocument();
            document.Load(reader);
            return Deserialize(document);
        }

        public virtual string XmlNamespace
        {
            get { return null; }
        }

        public void Serialize(System.IO.Stream stream)
        {
            using (var writer = XmlUtilities.CreateDefaultWriter(stream))
            {
                Serialize(writer);
            }
        }

        public void Serialize(XmlWriter writer)
        {
            var ns = XmlNamespace;
            var serializer = new XmlSerializer(GetType(), ns);
            // Mapping the empty prefix to the namespace, or to "" when there is none, keeps
            // prefixes out of the output.
            var emptyNamepsace = ns != null ? ns : "";
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", emptyNamepsace);
            serializer.Serialize(writer, this, namespaces);
            writer.Flush();
        }
    }
}
