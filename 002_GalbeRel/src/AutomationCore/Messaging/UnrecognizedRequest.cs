/*
 * Carries the text of a request that could not be interpreted; BasicMessageHandler answers it with
 * an UnrecognizedResponse that echoes Text.
 */
using System;

namespace GalbeRel.AutomationCore.Messaging {
	[Serializable]
	public class UnrecognizedRequest : XmlRequest {
		private string text;

		public UnrecognizedRequest() {
		}

		public UnrecognizedRequest(string text) {
			this.text = text;
		}

		public string Text {
			get { return text; }
			set { this.text = value; }
		}
	}
}
