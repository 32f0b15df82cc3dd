/*
 * Serializable printer settings that hold an optional regular-expression filter deciding which
 * printer names are allowed, plus a static list of default patterns for printers to suppress. With
 * no filter set, every printer is allowed.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Printing
{
	[Serializable]
	public class PrinterConfiguration
	{
		// Static members /////////////////////////////////////////////////////
		
		private static List<string> defaultSuppressedPrinters;

		public static List<string> DefaultSuppressedPrinters
		{
			get
			{
				// Built on first read and then shared, so every caller gets the same list and
				// changes made through one are seen by all.
				if (defaultSuppressedPrinters == null)
				{
					defaultSuppressedPrinters = new List<string>();
					// The entries are regular expressions; ".*PDF.*", for example, matches any
					// name that contains PDF.
					defaultSuppressedPrinters.Add("Microsoft Office .*Document.*");
					defaultSuppressedPrinters.Add("Microsoft XPS.*");
					defaultSuppressedPrinters.Add("Send To OneNote.*");
					defaultSuppressedPrinters.Add("Generic / Text Only");
					defaultSuppressedPrinters.Add("SnagIt");
					defaultSuppressedPrinters.Add("TIFF Image Printer.*");
					defaultSuppressedPrinters.Add(".*Fax.*");
					defaultSuppressedPrinters.Add(".*PDF.*");
				}
				return defaultSuppressedPrinters;
			}
		}

		// Constructor ////////////////////////////////////////////////////////

		public PrinterConfiguration()
		{

		}

		// Public interface ///////////////////////////////////////////////////

		public RegExFilter PrinterFilter
		{
			get { return printerFilter; }
			set { printerFilter = value; }
		}

		public bool IsPrinterAllowed(string printerName)
		{
			if (printerFilter == null)
			{
				return true;
			}
			// The result depends only on the filter that was set; the default list takes effect
			// only if it was used to build that filter.
			return printerFilter.Accept(printerName);
		}

		// Member variables ///////////////////////////////////////////////////

		private RegExFilter printerFilter;
	}
}
