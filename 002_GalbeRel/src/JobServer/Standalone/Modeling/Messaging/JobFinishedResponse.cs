/*
 * Reply to a job-finished notification; it adds nothing to what XmlResponse already carries.
 */
using System; 

using GalbeRel.AutomationCore.Data;
using GalbeRel.AutomationCore.Globalization;
using GalbeRel.AutomationCore.Text;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Serialization;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Standalone.Modeling.Messaging
{
	[Serializable]
	public class JobFinishedResponse : XmlResponse
	{
		#region Construction

		public JobFinishedResponse() : base()
		{
		}//JobFinishedResponse()

		#endregion

	}//class

}//namespace
