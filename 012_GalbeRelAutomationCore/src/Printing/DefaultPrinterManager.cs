/*
 * Lists installed printers through System.Drawing.Printing and describes each allowed one by its
 * name and paper sizes. The singleton factory gives each configuration a new
 * DefaultPrinterManager. CreatePrinterInfo checks the configuration's filter first, then builds
 * PrinterSettings for that printer. It returns null if the settings are invalid or report no paper
 * sizes, so callers get a PrinterInfo only for usable printers.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Printing
{
	public class DefaultPrinterManagerFactory : Singleton<DefaultPrinterManagerFactory>, IPrinterManagerFactory
	{
		public IPrinterManager GetPrinterManager( PrinterConfiguration configuration )
		{
			return new DefaultPrinterManager( configuration );
		}
	}

	internal class DefaultPrinterManager : AbstractPrinterManager
	{
		public DefaultPrinterManager(PrinterConfiguration configuration )
			: base( configuration )
		{
		}

		protected override List<string> GetPrinterNames()
		{
			List<string> printerNames = new List<string>();
			// Copies the installed names into a new list on every call, so the result reflects the
			// printers installed at that moment.
			foreach (string printerName in PrinterSettings.InstalledPrinters)
			{
				printerNames.Add(printerName);
			}
			return printerNames;
		}

		protected override PrinterInfo CreatePrinterInfo(string printerName)
		{
			PrinterInfo printerInfo = null;
			if (Configuration.IsPrinterAllowed(printerName))
			{
				PrinterSettings printerSettings = CreatePrinterSettings(printerName);
				if (printerSettings != null)
				{
					PrinterSettings.PaperSizeCollection paperSizes = printerSettings.PaperSizes;
					if (paperSizes.Count > 0)
					{
						printerInfo = new PrinterInfo(printerName);
						foreach (PaperSize paperSize in paperSizes)
						{
							printerInfo.PaperSizes.Add(paperSize.PaperName);
						}
					}
				}
			}
			return printerInfo;
		}

		private static PrinterSettings CreatePrinterSettings( string printerName )
		{
			PrinterSettings printerSettings = new PrinterSettings();
			printerSettings.PrinterName = printerName;
			// A name the system does not know as a printer leaves IsValid false.
			if( !printerSettings.IsValid )
			{
				Logger.Verbose( "Printer '" + printerName + "' not valid" );
				return null;
			}

			Logger.Verbose( "Printer '" + printerName + "' valid" );
			return printerSettings;
		}
	}
}
