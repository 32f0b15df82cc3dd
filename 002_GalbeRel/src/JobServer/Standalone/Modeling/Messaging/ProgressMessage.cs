using System;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
	[Serializable]
	public class ProgressMessage : XmlMessage
	{
		private string text;
		private int percentage;

		/// <summary>
		/// Starts at -1 so that a message whose percentage was never set can be told apart from
		/// real progress of 0.
		/// </summary>
		public ProgressMessage()
		{
			// CO-5665: Error values are sent due to exceptions caused by trying to deserialize
			// and incomplete ProgressMessage.
			this.percentage = -1;
		}

		public string Text
		{
			get { return this.text; }
			set { this.text = value; }
		}

		public int Percentage
		{
			get { return this.percentage; }
			set { this.percentage = value; }
		}
	}
}
