/*
 * Modeling request that carries a job GUID as a string; it adds no execution logic of its own.
 */
using System; 

using GalbeRel.AutomationCore.Messaging;

using GalbeRel.JobServer;
using GalbeRel.JobServer.Messaging;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
	[Serializable]
	public class GetJobDataRequest : ModelingRequest
	{

		public GetJobDataRequest() : base()
		{
		}//GetJobDataRequest()

		public string Guid
		{
			get{ return this.guid; }
			set{ this.guid = value; }
		}//Guid

		private string guid;
	}//class

}//namespace
