using System;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;


namespace GalbeRel.AutomationCore.Messaging {
	// Request for an unrecognized message. So we're actually dealing with unrecognized XML.
	// This class represents a request that can't be deserialized into a known XmlRequest.
	[Serializable]
	public class UnrecognizedRequest : XmlRequest {
        private string text;

        public UnrecognizedRequest() 
		{ }

        /// <summary>
        /// Holds the raw XML text as it was received, so it can be logged and echoed back.
        /// </summary>
        public UnrecognizedRequest(string text)
        {
            this.text = text;
        }

        public string Text {
            get {
                return text;
            }
			set {
				text = value;
			}
        }
    }
}
