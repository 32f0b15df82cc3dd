/*
 * Wraps a job index XML and reads two named job parameters from it, PrinterName and
 * DrawingLanguage. Each property calls GetJobParameter again on every access; nothing is cached.
 */
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Standalone.Drafting
{
    /// <summary>
    /// Reads drafting related job information from the job index xml.
    /// </summary>
    public class DraftingIndexXmlReader
    {
        /// <summary>
        /// Kept exactly as passed to the constructor, so a null index XML makes either property
        /// throw on access.
        /// </summary>
        private JobIndexXml indexXml ;


        public DraftingIndexXmlReader(JobIndexXml indexXml)
        {
            this.indexXml = indexXml ;
        }


        internal string PrinterName
        {
            get { return this.indexXml.GetJobParameter("PrinterName") ; }
        }


        internal string DrawingLanguage
        {
            get { return indexXml.GetJobParameter("DrawingLanguage") ; }
        }
    }
}
