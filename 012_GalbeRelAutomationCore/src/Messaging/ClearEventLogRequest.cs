/*
 * Asks an IEventLogProvider to clear its event log and reports the outcome in the response's
 * Cleared flag.
 */
using System;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging
{
	[Serializable]
	public class ClearEventLogRequest : AbstractExecutableXmlRequest<IEventLogProvider, ClearEventLogResponse>
	{				
		protected override void DoExecute(IEventLogProvider eventLogProvider, ClearEventLogResponse response)
		{
			response.Cleared = eventLogProvider.ClearEventLog();
		}
	}
}
