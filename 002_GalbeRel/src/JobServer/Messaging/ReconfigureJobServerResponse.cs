/*
 * Serializable response holding a single Reconfigured flag, which reads false until a caller sets
 * it, for example from a reconfiguration request's result.
 */
using System;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.Messaging
{
	/// <summary>
	/// Summary description for ReconfigureJobServerResponse.
	/// </summary>
	[Serializable()]
	public class ReconfigureJobServerResponse : XmlResponse
	{
		bool reconfigured;

		public ReconfigureJobServerResponse()
		{
		}

		public bool Reconfigured
		{
			get
			{
				return this.reconfigured;
			}
			set
			{
				this.reconfigured = value;
			}
		}
	}
}
