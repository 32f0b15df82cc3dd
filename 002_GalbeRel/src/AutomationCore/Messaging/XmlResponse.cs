/*
 * Base type for responses. Execute sets ErrorMessage to the exception message when a request
 * fails.
 */
using System;

namespace GalbeRel.AutomationCore.Messaging
{
    [Serializable]
    public class XmlResponse : XmlMessage
    {
        private string errorMessage;

        public XmlResponse()
        {
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }
    }
}
