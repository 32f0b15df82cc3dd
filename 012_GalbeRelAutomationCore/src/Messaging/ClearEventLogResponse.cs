/*
 * Response telling whether the event log was cleared, plus the inherited ErrorMessage.
 */
using System;

namespace GalbeRel.AutomationCore.Messaging
{
	[Serializable]
	public class ClearEventLogResponse : XmlResponse
	{
		private bool cleared;

		public ClearEventLogResponse()
		{
		} 

		public bool Cleared
		{
            get { return cleared; }
            set { cleared = value; }
		}
	}
}
