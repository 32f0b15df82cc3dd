using System;

namespace GalbeRel.AutomationCore.Messaging
{
	/// <summary>
	/// This response is returned if the sent message string could not be recognized.
	/// If this happens, it is usually a sign that the executed command is not yet implemented.
	/// </summary>
	[Serializable]
	public class UnrecognizedResponse : XmlResponse
	{
		private string requestText;

		public UnrecognizedResponse(string requestText)
		{
			this.requestText = requestText;
		}
		
		/// <summary>
		/// Parameterless form for serialization. RequestText stays null until set.
		/// </summary>
		public UnrecognizedResponse()
		{
		}
	
		public string RequestText
		{
			get { return this.requestText; }
			set { requestText = value; }
		}
	}
}
