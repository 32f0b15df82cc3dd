/*
 * Loads an XML file into memory and offers null-tolerant lookups on it: XPath queries over the
 * whole document, and element text read relative to the root.
 */
using System;
using System.IO;
using System.Xml;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer
{
    public class JobIndexXmlDocument
    {
        private JobIndexXmlDocument(XmlDocument xmlDocument)
        {
            this.xmlDocument = xmlDocument;
        }

        /// <summary>
        /// Returns null when the file does not exist or loading throws; the exception is logged,
        /// not rethrown. XmlResolver is set to null so external resources such as DTDs are not
        /// resolved while loading.
        /// </summary>
        public static JobIndexXmlDocument CreateInstance(FileInfo xmlFile)
        {
            JobIndexXmlDocument indexXmlDocument = null;

            try
            {
                if (FileUtilities.Exists(xmlFile))
                {
                    XmlDocument document = new XmlDocument();
                    document.XmlResolver = null;
                    document.Load(xmlFile.FullName);
                    indexXmlDocument = new JobIndexXmlDocument(document);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }

            return indexXmlDocument;
        }

        public XmlElement GetRoot()
        {
            return xmlDocument == null ? null : xmlDocument.DocumentElement;
        }

        /// <summary>
        /// The tag is an XPath relative to the root element; the first match is returned, or null
        /// when there is no match or the match is not an element.
        /// </summary>
        public XmlElement GetElement(string tag)
        {
            XmlElement root = GetRoot();
            XmlNode node = root != null ? root.SelectSingleNode(tag) : null;
            return node as XmlElement;
        }

        public string GetElementText(string tag)
        {
            XmlElement element = GetElement(tag);
            return element == null ? null : element.InnerText;
        }

        public XmlNode SelectSingleNode(string xpath)
        {
            return xmlDocument == null ? null : xmlDocument.SelectSingleNode(xpath);
        }

        public XmlNodeList SelectNodes(string xpath)
        {
            return xmlDocument == null ? null : xmlDocument.SelectNodes(xpath);
        }

        #region Attributes

        private XmlDocument xmlDocument;

        #endregion
    }
}
