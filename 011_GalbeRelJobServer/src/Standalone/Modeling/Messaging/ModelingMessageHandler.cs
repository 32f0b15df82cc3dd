/*
 * Answers the messages a running Modeling process sends to the job's message server. A
 * GetJobDataRequest marks the application as running and is answered with the job Guid, URLs of
 * the input and output directories, and the startup script name. A JobFinishedRequest is stored
 * for the job worker to read after the process exits and is acknowledged. Progress messages are
 * logged and forwarded, and any other message is logged with no reply. All state comes from the
 * constructor except the stored finished request, which each new JobFinishedRequest overwrites.
 */
using System;
using System.IO ;
using GalbeRel.AutomationCore.Logging ;
using GalbeRel.AutomationCore.Messaging ;
using GalbeRel.AutomationCore.Utilities ;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
    /// <summary>
    /// Messages from the modeling jballoc and sd_headless processes are handled here.
    /// </summary>
    public class ModelingMessageHandler : BasicMessageHandler
    {
        private Guid jobGuid;
        private DirectoryInfo inputDataDirectory;
        private DirectoryInfo outputDataDirectory;
        private String startupFileName;

        private IApplicationStatusChanged applicationStatusChangedHandler = null;
        /// <summary>
        /// Stays null until Modeling reports completion. ModelingJobWorker.AfterApplicationFinish
        /// treats null as a killed process and reports a missing license if the job was still
        /// starting.
        /// </summary>
        private JobFinishedRequest jobFinishedRequest = null;
        
        public ModelingMessageHandler(Guid jobGuid, DirectoryInfo inputDataDirectory, DirectoryInfo outputDataDirectory, string startupFileName, IApplicationStatusChanged applicationStatusChangedHandler) 
        {
            this.jobGuid = jobGuid;
            this.inputDataDirectory = inputDataDirectory;
            this.outputDataDirectory = outputDataDirectory;
            this.startupFileName = startupFileName;
            this.applicationStatusChangedHandler = applicationStatusChangedHandler;
        }

        internal JobFinishedRequest JobFinishedRequest
        {
            get { return this.jobFinishedRequest; }
        }

        #region BasicMessageHandler Overrides

        /// <summary>
        /// All messages from Modeling can be handled. This is because Modeling (in standard Workgroup mode)
        /// always closes the TCP port where the server is supposed to listen.
        /// </summary>
        public override bool CanHandle(XmlMessage request) 
        {
            // Accepting every message routes all traffic here, so unknown types reach the warning
            // at the end of MessageReceived instead of being refused.
            return true ;
        }

        /// <summary>
        /// Handles request from Modeling.
        /// </summary>
        public override XmlMessage MessageReceived(XmlMessage messageFromOSDM)
        {
            if (messageFromOSDM is GetJobDataRequest)
            {
                if (this.applicationStatusChangedHandler != null)
                {
                    // The status callback is optional; when present it learns the application is
                    // running at the moment the process asks for its job data.
                    this.applicationStatusChangedHandler.ApplicationRunning() ;
                }
                return new GetJobDataResponse(this.jobGuid)
                           {
                               InputUrl = FileUtilities.MakeURL(this.inputDataDirectory),
                               OutputUrl = FileUtilities.MakeURL(this.outputDataDirectory),
                               StartupFile = this.startupFileName
                           };
            }

            if (messageFromOSDM is JobFinishedRequest)
            {
                this.jobFinishedRequest = messageFromOSDM as JobFinishedRequest ;
                return new JobFinishedResponse();	
            }

            if (messageFromOSDM is ProgressMessage)
            {
                ProgressMessage progressMessage = messageFromOSDM as ProgressMessage ;
                Logger.Verbose("Received Modeling progress : " + progressMessage.Percentage) ;
                if (this.applicationStatusChangedHandler != null)
                {
                    this.applicationStatusChangedHandler.ApplicationProgressed(progressMessage.Percentage) ;
                }
                // Progress needs no answer, so null is returned, just as for unexpected messages.
                return null ;
            }

            Logger.Warning("Received unexpected message from OSDM : " + messageFromOSDM.GetType().Name) ;
            return null;
        }
        #endregion
    }
}
