/*
 * Response type with no fields of its own beyond what XmlResponse carries.
 */
using System;

using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
	#region PurgeDatabaseResponse

	[Serializable()]
	public class PurgeDatabaseResponse : XmlResponse
	{
		public PurgeDatabaseResponse()
		{
		}
	}
	#endregion PurgeDatabaseResponse
}
