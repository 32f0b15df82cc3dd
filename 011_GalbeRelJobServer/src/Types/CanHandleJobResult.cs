/*
 * Serializable result objects for two job-server queries: whether a job can be handled, with an
 * optional message, and whether a job was deleted and killed. Each parameterless constructor sets
 * its flags to false, and the message defaults to null.
 */
using System;

namespace GalbeRel.JobServer.Types
{
    [Serializable]
    public class CanHandleJobResult
    {
        private bool canHandle;
        private String message;

        public CanHandleJobResult()
            : this(false)
        {
            // nop
        }

        public CanHandleJobResult(bool canHandle)
            : this(canHandle, null)
        {
            // nop
        }

        /// <summary>
        /// All constructors end here, so a result built without a message keeps a null Message.
        /// </summary>
        public CanHandleJobResult(bool canHandle, String message)
        {
            this.canHandle = canHandle;
            this.message = message;
        }

        public bool CanHandle
        {
            get { return this.canHandle; }
            set { this.canHandle = value; }
        }

        public String Message
        {
            get { return this.message; }
            set { this.message = value; }
        }
    }

    [Serializable]
    public class DeleteJobResult
    {
        private bool deleted;
        private bool killed;

        public DeleteJobResult()
            : this(false, false)
        {
            // nop
        }

        /// <summary>
        /// Deleted and Killed are set separately, so a result can report a deletion without a kill
        /// or the other way round.
        /// </summary>
        public DeleteJobResult(bool deleted, bool killed)
        {
            this.deleted = deleted;
            this.killed = killed;
        }

        public bool Deleted
        {
            get { return this.deleted; }
            set { this.deleted = value; }
        }

        public bool Killed
        {
            get { return this.killed; }
            set { this.killed = value; }
        }
    }
}
