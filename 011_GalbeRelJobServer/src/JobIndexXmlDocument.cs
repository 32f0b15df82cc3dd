/*
 * Loads an XML file into an XmlDocument and offers lookups on it that return null when there is no
 * document, no root or no match.
 */
using System;
using System.IO;
using System.Xml;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer {
	public class JobIndexXmlDocument {
		private XmlDocument xmlDocument;

		private JobIndexXmlDocument(
				XmlDocument xmlDocument) {
	
			this.xmlDocument = xmlDocument;
		}
		
		public static JobIndexXmlDocument CreateInstance(FileInfo xmlFile) {
			JobIndexXmlDocument result = null;

			try {
                if (FileUtilities.Exists(xmlFile)) {
					XmlDocument xmlDocument = new XmlDocument();
					// With no resolver, Load does not fetch external resources such as DTDs or
					// entity files that the document references.
					xmlDocument.XmlResolver = null;
					xmlDocument.Load(xmlFile.FullName);
					
                    result = new JobIndexXmlDocument(xmlDocument);
                }
            } catch (Exception x) {
                // Any load or parse error is logged and yields null, the same result as a missing
                // file.
                Logger.Error(x.ToString());
            }
	
			return result;
		}

		public XmlElement GetRoot() {
			if (xmlDocument == null) {
				return null;
			}
			
			return xmlDocument.DocumentElement;
		}

        public XmlElement GetElement(string tag) {
            XmlElement root = GetRoot();

            // The tag is evaluated as an XPath relative to the root, so a plain name matches only
            // direct children of the root.
            XmlNode node = root != null ?
                root.SelectSingleNode(tag) :
                null;
            
            return node as XmlElement;
        }

        public string GetElementText(string tag) {
            XmlElement element = GetElement(tag);
            
            if (element == null) {
                return null;
            }
            return element.InnerText;
        }
		
		public XmlNode SelectSingleNode(string xpath) {
			if (xmlDocument == null) {
				return null;
			}
			return xmlDocument.SelectSingleNode(xpath);
		}

		public XmlNodeList SelectNodes(string xpath) {
			if (xmlDocument == null) {
				return null;
			}
			return xmlDocument.SelectNodes(xpath);
		}
					
	}
}
