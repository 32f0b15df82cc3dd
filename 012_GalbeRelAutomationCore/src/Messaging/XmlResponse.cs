/*
 * Base for response messages, adding an error text that is null unless set.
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
			get {	return errorMessage; }
			set { errorMessage = value; }
		}
	}
}
