/*
 * Response carrying a single IsEnabled flag, which is false unless a caller sets it.
 */
using System;
using GalbeRel.AutomationCore.Messaging;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	#region SetJobServerEnabledResponse

	[Serializable()]
	public class SetJobServerEnabledResponse : XmlResponse
	{
		private bool isEnabled;

		public SetJobServerEnabledResponse()
		{
		}

		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				isEnabled = value;
			}
		}
	}
	#endregion SetJobServerEnabledResponse
}
