/*
 * Stores a job server's message endpoint and enabled flag as a read-only pair for persistence,
 * built either from explicit values or from a JobServerStatus.
 */
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.States;


namespace GalbeRel.JobServer.ServerManager.Persistence
{
    public class JobServerRecord
    {
        private MessageEndPoint messageEndPoint;
        private bool            isEnabled;


        public JobServerRecord(MessageEndPoint messageEndPoint, bool isEnabled)
        {
            this.messageEndPoint  = messageEndPoint;
            this.isEnabled        = isEnabled;
        }

        public JobServerRecord(JobServerStatus jobServerStatus)
        {
            // The flag is copied by value, so later changes to the status's IsEnabled do not reach
            // this record.
            this.messageEndPoint  = jobServerStatus.MessageEndPoint;
            this.isEnabled        = jobServerStatus.IsEnabled;
        }

        public MessageEndPoint MessageEndPoint
        {
            get { return messageEndPoint; }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
        }
    }
}
