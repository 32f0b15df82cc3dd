/*
 * Base class for XML messages. Register records each type under its type name and XmlNamespace.
 * Deserialize reads the document root's local name and namespace and uses that pair to choose the
 * type to build. Serialize writes the object with its namespace as the default one and no extra
 * prefixes.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Messaging
{
    [Serializable]
    public abstract class XmlMessage
    {
        /// <summary>
        /// Static, so every message type shares one registry.
        /// </summary>
        static private XmlSerializerFactory serializerFactory = new XmlSerializerFactory();

        /// <summary>
        /// Must be called on an instance of each message type before documents of that type can be
        /// looked up by Deserialize.
        /// </summary>
        public void Register()
        {
            Type type = GetType();
            XmlSerializationInfo info = new XmlSerializationInfo(type.Name, XmlNamespace);
            serializerFactory.Register(type, info);
        }

        /// <summary>
        /// Returns null for a document with no root, when no serializer is found, or when the
        /// result is not an XmlMessage.
        /// </summary>
        public static XmlMessage Deserialize(XmlDocument document)
        {
            XmlElement root = document.DocumentElement;
            if (root == null)
            {
                Logger.Warning("XmlDocument without root element");
                return null;
            }

            XmlSerializer serializer = serializerFactory.CreateDeserializer(
                root.LocalName, root.NamespaceURI);
            if (serializer == null)
            {
                return null;
            }

            XmlNodeReader nodeReader = new XmlNodeReader(document);
            Object deserialized = serializer.Deserialize(nodeReader);
            return deserialized as XmlMessage;
        }

        /// <summary>
        /// Loads the whole stream into a DOM first, because the root element is needed to choose
        /// the type.
        /// </summary>
        public static XmlMessage Deserialize(Stream stream)
        {
            XmlReader reader = XmlReader.Create(stream);
            XmlDocument document = new XmlDocument();
            document.Load(reader);
            return Deserialize(document);
        }

        /// <summary>
        /// Null means no namespace; subclasses override it to give their messages one.
        /// </summary>
        public virtual string XmlNamespace
        {
            get { return null; }
        }

        public void Serialize(Stream stream)
        {
            using (XmlWriter writer = XmlUtilities.CreateDefaultWriter(stream))
            {
                Serialize(writer);
            }
        }

        public void Serialize(XmlWriter writer)
        {
            string namespaceUri = XmlNamespace;
            XmlSerializer serializer = new XmlSerializer(GetType(), namespaceUri);
            string ns = namespaceUri != null ? namespaceUri : "";
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // An empty prefix makes the namespace the default one, so no xsi or xsd declarations
            // are written.
            namespaces.Add("", ns);
            serializer.Serialize(writer, this, namespaces);
            // Flushes so that the XML reaches the underlying stream even when the writer is not
            // disposed here.
            writer.Flush();
        }
    }
}
