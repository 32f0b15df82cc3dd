/*
 * Implements IPrinterManager on the client by sending printer requests through the sender and
 * returning what the replies hold.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Communication;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Messaging;
using GalbeRel.AutomationCore.Messaging.Client;
using GalbeRel.AutomationCore.Printing;

namespace GalbeRel.AutomationCore.Messaging.Proxies {
	public class PrinterManagerMessagingProxy : AbstractMessagingProxy, IPrinterManager {
		public PrinterManagerMessagingProxy(IXmlMessageSender sender) : base(sender) { }

		public List<PrinterInfo> GetInstalledPrinters() {
			GetInstalledPrintersRequest request = new GetInstalledPrintersRequest();
			GetInstalledPrintersResponse response = Send(request) as GetInstalledPrintersResponse;
			// A missing or unexpected reply gives an empty list rather than null, whereas
			// GetPrinterInfo returns null in that case.
			if (response == null) {
				return new List<PrinterInfo>();
			}

			return response.InstalledPrinters;
		}

		public PrinterInfo GetPrinterInfo(string printerName) {
			GetPrinterInfoRequest request = new GetPrinterInfoRequest(printerName);
			GetPrinterInfoResponse response = Send(request) as GetPrinterInfoResponse;
			if (response == null) {
				return null;
			}

			return response.PrinterInfo;
		}
	}
}
