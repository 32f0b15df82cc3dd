/*
 * Reply to a remove-job-server request that reports through Removed whether the server was
 * removed.
 */
using System; 

using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Serialization;


namespace GalbeRel.JobServer.ServerManager.Messaging
{
	[Serializable]
	public class RemoveJobServerResponse : XmlResponse
	{
		#region Member variables

		private bool removed;

		#endregion // Member variables

		#region Construction

		public RemoveJobServerResponse() : base()
		{
			// A response starts out reporting that nothing was removed; the handler must set true
			// explicitly.
			Removed = false;
		}//RemoveJobServerResponse

		#endregion // Construction

		#region Properties

		public bool Removed		
		{ 
			get { return this.removed; }
			set { this.removed = value; }
		}//Removed

		#endregion // Properties

	}//class RemoveJobServerResponse
	
}//namespace
