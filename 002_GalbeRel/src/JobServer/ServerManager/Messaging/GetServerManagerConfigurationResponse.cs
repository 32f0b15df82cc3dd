/*
 * Serializable XmlResponse that carries a JobServerManagerConfiguration back to the sender through
 * its Configuration property.
 */
using System;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Types;
using GalbeRel.AutomationCore.Messaging.Attributes;
using GalbeRel.JobServer.ServerManager;
using System.Xml.Serialization;

namespace GalbeRel.JobServer.ServerManager.Messaging
{
	[System.Serializable]
	public class GetServerManagerConfigurationResponse : XmlResponse
	{
		private JobServerManagerConfiguration configuration;
		
		/// <summary>
		/// The configuration field is left unset here, so Configuration reads null until a value is
		/// assigned.
		/// </summary>
		public GetServerManagerConfigurationResponse() : base()
		{
		}

		public JobServerManagerConfiguration Configuration
        {
			get
            {
				return configuration;
			}
			set
            {
				configuration = value;
			}
		}
	}
}
