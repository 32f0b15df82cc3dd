/*
 * Common XmlRequest base for modeling requests; it adds no members of its own.
 */
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Messaging.Serialization;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
	#region ModelingRequest
	public class ModelingRequest : XmlRequest
	{
		public ModelingRequest() : base()
		{}
		
	}// ModelingRequest
	#endregion // ModelingRequest

}//namespace
