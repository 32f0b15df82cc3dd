/*
 * Base for proxies that implement the automation service by sending request messages through the
 * IXmlMessageSender passed to the base class. GetApplicationInfo sends a request and returns the
 * info from the reply.
 */
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Messaging.Proxies {
    public abstract class AbstractAutomationServiceMessagingProxy : AbstractMessagingProxy, IAutomationService {
        //
        // Constructor
        //   
        public AbstractAutomationServiceMessagingProxy(IXmlMessageSender sender)
            : base(sender) {
        }

        #region IApplicationInfoProvider Members

        public ApplicationInfo GetApplicationInfo() {
          GetApplicationInfoRequest request = new GetApplicationInfoRequest();
          GetApplicationInfoResponse response = Send(request) as GetApplicationInfoResponse;
          // The result is null when no reply arrives or when the reply has another type, because
          // the as cast then yields null.
          if (response == null)
            return null;
          return response.ApplicationInfo;
        }
        #endregion
    }
}
