/*
 * Carries the KillJobResult of a KillJobRequest. The constructor creates an empty result so the
 * property is non-null before DoExecute replaces it.
 */
using System;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.JobServer.States;
using GalbeRel.JobServer.Types;

namespace GalbeRel.JobServer.Messaging
{
	[Serializable]
	public class KillJobResponse : XmlResponse
	{
		private KillJobResult result;

		public KillJobResponse()
		{
			result = new KillJobResult();
		}

		public KillJobResult KillJobResult
		{
			get { return result; }
			set { result = value; }
		}
	}
}
