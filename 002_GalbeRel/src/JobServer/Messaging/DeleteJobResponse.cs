/*
 * Reply to a delete-job request carrying a DeleteJobResult.
 */
using System; 

using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Serialization;

using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class DeleteJobResponse : XmlResponse 
	{
		#region Construction

		public DeleteJobResponse() : base()
		{
			// A fresh, empty result means the property is never null unless a caller explicitly
			// assigns null.
			this.result = new DeleteJobResult();
		}//DeleteJobResponse()

		#endregion

		#region Properties

		public DeleteJobResult DeleteJobResult
		{
			get { return this.result; }
			set { this.result = value; }
		}//DeleteJobResult

		#endregion

		#region Member variables

		private DeleteJobResult result;

		#endregion // Member variables

	}//class DeleteJobResponse
	
}//namespace
