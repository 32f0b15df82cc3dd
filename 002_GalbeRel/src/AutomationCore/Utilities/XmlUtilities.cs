/*
 * Helpers for XML output: writer settings that default to UTF-8 without indentation, a writer over
 * a stream, pretty-printing of a document or string, and removal of characters that XML 1.0 does
 * not allow.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Utilities {
    public class XmlUtilities {
        /// <summary>
        /// The parameterless UTF8Encoding emits no byte-order mark, so streams written with these
        /// settings begin directly with the XML.
        /// </summary>
        private static Encoding utf8Encoding = new UTF8Encoding();

        public static XmlWriterSettings CreateWriterSettings(Encoding encoding, bool indent) {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = encoding;
            settings.Indent = indent;
            return settings;
        }
        public static XmlWriterSettings CreateWriterSettings(bool indent) {
            return CreateWriterSettings(utf8Encoding, indent);
        }
        public static XmlWriterSettings CreateWriterSettings() {
            return CreateWriterSettings(false);
        }

        public static XmlWriter CreateDefaultWriter(Stream stream) {
            return XmlWriter.Create(stream, CreateWriterSettings());
        }

        public static string PrettyPrint(XmlDocument document) {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = CreateWriterSettings(true);
            // Writing to a StringBuilder ignores the Encoding setting, and the declaration is
            // omitted so it does not claim an encoding the string does not have.
            settings.OmitXmlDeclaration = true;
            // Disposing the writer flushes it into the builder; without that step, ToString could
            // return incomplete output.
            using (XmlWriter writer = XmlWriter.Create(sb, settings)) {
                document.WriteTo(writer);
            }
            return sb.ToString();
        }

        public static string PrettyPrint(string xmlString) {
            XmlDocument doc = new XmlDocument();
            // Malformed input makes LoadXml throw an XmlException, which is not caught here.
            doc.LoadXml(xmlString);
            return PrettyPrint(doc);
        }

        //Many characters are invalid
        public static string CleanInvalidXmlChars(string text) {
            // From xml spec valid chars: 
            // #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]     
            // any Unicode character, excluding the surrogate blocks, FFFE, and FFFF.
            string re = @"(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]";
            return System.Text.RegularExpressions.Regex.Replace(text, re, "");
        }
    }
}
