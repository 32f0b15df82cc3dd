/*
 * Holds one output-file entry parsed from a line of param.csl and turns it into a "result-file"
 * XML element for the job's output index. Filename is the only value readable from outside, and
 * DraftingConversionJobWorker uses it to drop repeated entries before building the results
 * element.
 */
using System;
using System.Xml ;
using GalbeRel.AutomationCore.Utilities ;

namespace GalbeRel.JobServer.Standalone.Drafting
{
    /// <summary>
    /// Represents an output file from a drafting viewable generation process
    /// as specified in the 'param.csl' file.
    /// </summary>
    class ViewableFile
    {
        string filename = null;
        string format = null;
        string mimetype = null;
        String name = null ;
        String error = null ;

        public ViewableFile(string filename, string format, string mimetype, string name, string error)
        {
            this.filename = filename;
            this.format = format;
            this.mimetype = mimetype;
            this.name = name ;
            this.error = error ;
        }

        public string Filename
        {
            get { return this.filename; }
        }

        /// <summary>
        /// Creates XmlElement that represents this 'viewable file'.
        /// </summary>
        public XmlElement CreateXmlElement(XmlDocument document) 
        {
            // The format attribute is set unconditionally. The other four are added only when they
            // hold text, so a line with just path, format and mimetype produces neither a name nor
            // an error attribute.
            XmlElement element = document.CreateElement("result-file") ;
            element.SetAttribute("format", this.format) ;
            // Holds the bare file name, since the caller keeps only FileInfo.Name of the path.
            SetNonEmptyAttribute(element, "zipname", this.filename) ;
            SetNonEmptyAttribute(element, "mimetype", this.mimetype) ;
            SetNonEmptyAttribute(element, "name", this.name) ;
            SetNonEmptyAttribute(element, "error", this.error) ;
            return element ;
        }

        private static void SetNonEmptyAttribute(XmlElement xmlElement, string key, string value) 
        {
            // An empty value adds no attribute at all rather than an empty one.
            if (!Strings.IsEmpty(value))
            {
                xmlElement.SetAttribute(key, value) ;
            }
        }
    }
}
