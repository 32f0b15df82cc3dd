/*
 * Client-side IAutomationService that turns calls into request messages through the base class's
 * Send. GetApplicationInfo returns null whenever the reply is missing or is not a
 * GetApplicationInfoResponse.
 */
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Services;

namespace GalbeRel.AutomationCore.Messaging.Proxies
{
	public abstract class AbstractAutomationServiceMessagingProxy : AbstractMessagingProxy, IAutomationService
	{
		public AbstractAutomationServiceMessagingProxy( IXmlMessageSender sender ) : base( sender )
		{
		}

		#region IAutomationService Members

		public ApplicationInfo GetApplicationInfo()
		{
			GetApplicationInfoRequest request = new GetApplicationInfoRequest();
			GetApplicationInfoResponse response = Send( request ) as GetApplicationInfoResponse;
			if( response == null )
			{
				return null;
			}

			return response.ApplicationInfo;
		}

		#endregion
	}
}
