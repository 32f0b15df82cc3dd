/*
 * A serializable request/response pair for listing installed printers: executing the request hands
 * it an IPrinterManager and a response, and it copies the manager's list onto that response.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging
{
	[Serializable]
	public class GetInstalledPrintersResponse : XmlResponse
	{	
		private List<PrinterInfo> installedPrinters;
			
		public GetInstalledPrintersResponse()
		{}

		public List<PrinterInfo> InstalledPrinters
		{
			get { return installedPrinters; }
			set { installedPrinters = value; }
		}
	}
	
	[Serializable]
	public class GetInstalledPrintersRequest : AbstractExecutableXmlRequest<IPrinterManager, GetInstalledPrintersResponse>
    {
		public GetInstalledPrintersRequest()
		{}

		protected override void DoExecute(IPrinterManager printerManager, GetInstalledPrintersResponse response)
		{
			// AbstractPrinterManager implementations return an empty list, not null, when the
			// lookup fails.
			response.InstalledPrinters = printerManager.GetInstalledPrinters();
		}
	}
}
