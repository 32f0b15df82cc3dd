/*
 * A request that, when executed against an IApplicationInfoProvider, copies that provider's
 * application info into the matching response.
 */
using System;
using System.Xml.Serialization;

namespace GalbeRel.AutomationCore.Messaging {
    // Request for version AND configuration information. 
    [Serializable]
    public class GetApplicationInfoRequest : AbstractExecutableXmlRequest<IApplicationInfoProvider, GetApplicationInfoResponse> {
        public GetApplicationInfoRequest()
        { }

        /// <summary>
        /// Receives the response object instead of returning one. It only sets ApplicationInfo,
        /// which stays null if the provider returns null.
        /// </summary>
        protected override void DoExecute(IApplicationInfoProvider applicationInfoProvider, GetApplicationInfoResponse response) {
            response.ApplicationInfo = applicationInfoProvider.GetApplicationInfo();
        }
    }

    // Version AND configuration information.
    [Serializable]
    public class GetApplicationInfoResponse : XmlResponse {
		/// <summary>
		/// Get/set ApplicationInfo.
		/// </summary>
        public ApplicationInfo ApplicationInfo {
            get;
            set;
        }
    }
}
