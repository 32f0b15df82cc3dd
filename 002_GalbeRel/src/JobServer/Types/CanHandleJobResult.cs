/*
 * Answer to whether a job server can handle a job, with an optional message. The constructors
 * chain so that the default is false with no message, and a flag given alone gets a null message.
 */
using System;

namespace GalbeRel.JobServer.Types
{
    [Serializable]
    public class CanHandleJobResult
    {
        public CanHandleJobResult():this(false)
        {
        }

        public CanHandleJobResult(bool canHandle):this(canHandle, null)
        {
        }

        public CanHandleJobResult(bool canHandle, string message)
        {
            this.canHandle = canHandle;
            this.message = message;
        }

        public bool CanHandle
        {
            get { return canHandle; }
            set { this.canHandle = value; }
        }

        public string Message
        {
            get { return message; }
            set { this.message = value; }
        }

        private bool canHandle;
        private string message;
    }
}
