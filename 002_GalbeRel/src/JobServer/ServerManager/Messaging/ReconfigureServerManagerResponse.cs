/*
 * Response reporting whether a server manager reconfiguration took place; Reconfigured stays false
 * unless set.
 */
using System;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	[Serializable]
	public class ReconfigureServerManagerResponse : XmlResponse
	{
		private bool reconfigured;



		public ReconfigureServerManagerResponse()
		{
		}



		public bool Reconfigured
		{
			get { return this.reconfigured; }
			set { this.reconfigured = value; }
		}
	}
}
