/*
 * Answers the messages sent by a modeling application run for one job. A GetJobDataRequest is
 * answered with the job GUID, URLs for the input and output directories and the startup file name,
 * and it is reported to the status handler as the application running. Progress messages are
 * logged and passed on as whole percentages, and a JobFinishedRequest is stored for the caller to
 * read through JobFinishedRequest and acknowledged. The status handler may be null, and every call
 * to it is skipped in that case.
 */
using System;
using System.IO;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Utilities;


namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
    public class ModelingMessageHandler : BasicMessageHandler
    {
        public ModelingMessageHandler
            (Guid jobGuid,
            DirectoryInfo inputDataDirectory,
            DirectoryInfo outputDataDirectory,
            string startupFileName,
            IApplicationStatusChanged applicationStatusChangedHandler)
        {
            this.jobGuid = jobGuid;
            this.inputDataDirectory = inputDataDirectory;
            this.outputDataDirectory = outputDataDirectory;
            this.startupFileName = startupFileName;
            this.applicationStatusChangedHandler = applicationStatusChangedHandler;
        }

        /// <summary>
        /// Null until a JobFinishedRequest arrives; a later one replaces an earlier one.
        /// </summary>
        internal JobFinishedRequest JobFinishedRequest
        {
            get { return jobFinishedRequest; }
        }

        public override bool CanHandle(XmlMessage request)
        {
            // Every message type is accepted, so unexpected ones reach MessageReceived, where they
            // are logged.
            return true;
        }

        public override XmlMessage MessageReceived(XmlMessage messageFromOSDM)
        {
            if (messageFromOSDM is GetJobDataRequest)
            {
                if (applicationStatusChangedHandler != null)
                {
                    // Called on each data request, so a repeated request reports the application
                    // running again.
                    applicationStatusChangedHandler.ApplicationRunning();
                }

                return new GetJobDataResponse(jobGuid)
                {
                    InputUrl = FileUtilities.MakeURL(inputDataDirectory),
                    OutputUrl = FileUtilities.MakeURL(outputDataDirectory),
                    StartupFile = startupFileName
                };
            }
            else if (messageFromOSDM is JobFinishedRequest)
            {
                this.jobFinishedRequest = messageFromOSDM as JobFinishedRequest;

                return new JobFinishedResponse();
            }
            else if (messageFromOSDM is ProgressMessage)
            {
                ProgressMessage request = messageFromOSDM as ProgressMessage;

                Logger.Verbose("Received Modeling progress : " + request.Percentage);

                if (applicationStatusChangedHandler != null)
                {
                    applicationStatusChangedHandler.ApplicationProgressed((int)request.Percentage);
                }

                // Progress messages are one-way, so they get no reply.
                return null; // one way message
            }

            Logger.Warning("Received unexpected message from OSDM : "
                + messageFromOSDM.GetType().Name);

            // Unknown messages are answered with no reply after the warning.
            return null;
        }

        Guid jobGuid;
        DirectoryInfo inputDataDirectory;
        DirectoryInfo outputDataDirectory;
        string startupFileName;
        IApplicationStatusChanged applicationStatusChangedHandler;
        JobFinishedRequest jobFinishedRequest;
    }
}
