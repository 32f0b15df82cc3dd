/*
 * Request and response for looking up one printer by name. Executing the request asks the
 * IPrinterManager and stores the PrinterInfo it returns in the response.
 */
using System;

using GalbeRel.AutomationCore.Printing;

namespace GalbeRel.AutomationCore.Messaging {
	[Serializable]
	public class GetPrinterInfoRequest : AbstractExecutableXmlRequest<IPrinterManager, GetPrinterInfoResponse> {
		private string printerName;

		/// <summary>
		/// Leaves printerName null, so the request is sent with a null name unless the property is
		/// set.
		/// </summary>
		public GetPrinterInfoRequest() {
		}

		public GetPrinterInfoRequest(string printerName) {
			this.printerName = printerName;
		}

		public string PrinterName {
			get {
				return printerName;
			}
			set {
				printerName = value;
			}
		}

		protected override void DoExecute(IPrinterManager printerManager, GetPrinterInfoResponse response) {
			response.PrinterInfo = printerManager.GetPrinterInfo(printerName);
		}
	}

	[Serializable]
	public class GetPrinterInfoResponse : XmlResponse {
		private PrinterInfo printerInfo;

		public GetPrinterInfoResponse() {
		}

		public PrinterInfo PrinterInfo {
			get {
				return printerInfo;
			}
			set { 
				printerInfo = value;
			}
		}
	}
}
