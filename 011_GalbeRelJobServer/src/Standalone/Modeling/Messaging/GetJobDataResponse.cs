using System;
using System.Xml.Serialization;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
    /// <summary>
    /// Response to the <see cref="GetJobDataRequest">GetJobDataRequest</see>.
    /// </summary>
    [Serializable]
    public class GetJobDataResponse : XmlResponse
    {
        /// <summary>
        /// Fields stay unset (empty Guid, null strings, zero size) when the parameterless
        /// constructor is used, which the serializer needs.
        /// </summary>
        private Guid jobGuid;   // The identifier of the job.
        private String inputUrl;   // The URL of the input data area.
        private String outputUrl;  // The URL of the output data area.
        private String startupFile; // The job's start up file.
        /// <summary>
        /// Size of the job's input data. The unit is not shown, and zero is both the default and a
        /// possible real value.
        /// </summary>
        private long inputSize; // The size of the job's input data.

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public GetJobDataResponse()
        {
            // do nothing
        }

        /// <summary>
        /// Creates a new response instance for the given job.
        /// </summary>
        /// <param name="jobGuid">The identifier of the job.</param>
        public GetJobDataResponse(Guid jobGuid)
            : base()
        {
            this.jobGuid = jobGuid;
        }

        /// <summary>
        /// Gets or sets the job GUID.
        /// </summary>
        /// <value>The job GUID.</value>
        public Guid JobGuid
        {
            get { return jobGuid; }
            set { jobGuid = value; }
        }

        /// <summary>
        /// Gets or sets the inputurl.
        /// </summary>
        /// <value>The inputurl.</value>
        public String InputUrl
        {
            get { return inputUrl; }
            set { inputUrl = value; }

        }

        /// <summary>
        /// Gets or sets the outputurl.
        /// </summary>
        /// <value>The outputurl.</value>
        public String OutputUrl
        {
            get { return outputUrl; }
            set { outputUrl = value; }
        }

        /// <summary>
        /// Gets or sets the startup file.
        /// </summary>
        /// <value>The startup file.</value>
        public String StartupFile
        {
            get { return startupFile; }
            set { startupFile = value; }

        }

        /// <summary>
        /// Gets or sets the size of the input.
        /// </summary>
        /// <value>The size of the input.</value>
        public long InputSize
        {
            get { return inputSize; }
            set { inputSize = value; }
        }
    }
}
