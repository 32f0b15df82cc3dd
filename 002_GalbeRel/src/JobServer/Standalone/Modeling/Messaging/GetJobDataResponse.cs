/*
 * Serializable XML response carrying the data of one job: its GUID, input and output URLs, startup
 * file and input size, each exposed by a plain get/set property.
 */
using System;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Exceptions;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
    [Serializable]
    public class GetJobDataResponse : XmlResponse
    {
        private Guid jobGuid;
        private string inputUrl;
        private string outputUrl;
        private string startupFile;
        private long inputSize;

        /// <summary>
        /// Leaves the GUID as Guid.Empty, the strings null and the size zero until they are set.
        /// </summary>
        public GetJobDataResponse()
        {
        }

        /// <summary>
        /// Sets only the GUID; the other values keep their defaults.
        /// </summary>
        public GetJobDataResponse(Guid jobGuid)
        {
            this.jobGuid = jobGuid;
        }
        
        public Guid JobGuid
        {
            get { return jobGuid; }
            set { jobGuid = value; }
        }
        
        public string InputUrl
        {
            get { return inputUrl; }
            set { inputUrl = value; }
        }
        
        public string OutputUrl
        {
            get { return outputUrl; }
            set { outputUrl = value; }
        }
        
        public string StartupFile
        {
            get { return startupFile; }
            set { startupFile = value; }
        }
        
        public long InputSize
        {
            get { return inputSize; }
            set { inputSize = value; }
        }
    }
}
