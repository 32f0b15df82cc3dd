using System;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Messaging {
	// Responses to all Unrecognized Request, because there is no way to determine the expected response.
	// This class should only be used by a MessageHandler to respond to a UnrecognizedRequest message.
	[Serializable]
	public class UnrecognizedResponse : XmlResponse {
        private string requestText;

		public UnrecognizedResponse() 
		{ }

        /// <summary>
        /// Echoes the request text back, so the client can see which input was not understood.
        /// </summary>
        public UnrecognizedResponse(string requestText)
        {
            this.requestText = requestText;
        }

        public string RequestText {
            get { 
				return requestText;   
			}
			set {
				requestText = value; 
			}
        }
    }
}
