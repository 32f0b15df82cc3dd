/*
 * Base class for printer managers. Subclasses supply the installed printer names and build a
 * PrinterInfo for one name. This class turns those into a full list, a single-printer lookup and a
 * log entry, and logs lookup errors rather than throwing them.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Printing
{
	public abstract class AbstractPrinterManager : IPrinterManager
    {
		private PrinterConfiguration configuration;

		protected AbstractPrinterManager(PrinterConfiguration configuration)
		{
			this.configuration = configuration;
		}

		protected PrinterConfiguration Configuration
		{
			get { return configuration; }
		}

		protected abstract List<string> GetPrinterNames();

		protected abstract PrinterInfo CreatePrinterInfo(string printerName);

		public List<PrinterInfo> GetInstalledPrinters()
		{
			List<PrinterInfo> printerInfos = new List<PrinterInfo>();

			// An exception stops the loop and returns the printers collected so far; the result is
			// never null.
			try
			{
				List<string> printerNames = GetPrinterNames();

				PrinterInfo printerInfo;
				foreach (string printerName in printerNames)
				{
					printerInfo = CreatePrinterInfo(printerName);
					if (printerInfo != null) { printerInfos.Add(printerInfo);}
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.ToString());
			}

			return printerInfos;
		}
		
		public PrinterInfo GetPrinterInfo(string printerName)
		{
			PrinterInfo pInfo = null;

			try
			{
				// Re-reads the full name list on every call and builds info only for an installed
				// name; otherwise, or on error, returns null.
				if (Strings.Contains (GetPrinterNames(), printerName))
				{
					pInfo = CreatePrinterInfo(printerName);
				}
				else
				{
					Logger.Information("Printer '" + printerName + "' not installed");
				}
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}

			return pInfo;
		}

		public void LogInstalledPrinters()
		{
			LoggerEntry entry = Logger.CreateEntry("Installed Printers");
			List<PrinterInfo> printerInfos = GetInstalledPrinters();

			// A failure inside GetInstalledPrinters also shows up here, as "None" or a shortened
			// list.
			if (printerInfos.Count == 0) {
				entry.AppendLine("None");
			}
			else
			{
				foreach (PrinterInfo printerInfo in printerInfos) {
					entry.AppendLine(printerInfo.Name);
				}
			}
			entry.Close();
		}
	}
}
