/*
 * Carries the ApplicationInfo returned for an application-info request; the messaging proxy reads
 * it from this response. The class adds only that settable property to XmlResponse.
 */
using System;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Net;

namespace GalbeRel.AutomationCore.Messaging {
    [Serializable]
    public class GetApplicationInfoResponse : XmlResponse {
        private ApplicationInfo applicationInfo;

        //
        // Constructor
        //
        public GetApplicationInfoResponse() {
        }

        //
        // Public properties
        //
        public ApplicationInfo ApplicationInfo {
            get {
                return applicationInfo;
            }
            set {
                applicationInfo = value;
            }
        }
    }
}
