/*
 * Decides which printers are allowed through an optional regular-expression filter. With no filter
 * every name is allowed; otherwise RegExFilter.Accept decides. The static list of default name
 * patterns is built on first read. The same list object is returned on every later read, so
 * changes to it are seen by all callers.
 */
using System.Collections.Generic;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Printing
{
    [System.Serializable]
	public class PrinterConfiguration
	{
		private static List<string> defaultSuppressedPrinters;
		public static List<string> DefaultSuppressedPrinters
		{
			get
			{
				if( defaultSuppressedPrinters == null )
				{
					defaultSuppressedPrinters = new List<string>();
					defaultSuppressedPrinters.Add( "Microsoft Office .*Document.*" );
					defaultSuppressedPrinters.Add( "Microsoft XPS.*" );
					defaultSuppressedPrinters.Add( "Send To OneNote.*" );
					defaultSuppressedPrinters.Add( "Generic / Text Only" );
					defaultSuppressedPrinters.Add( "SnagIt" );
					defaultSuppressedPrinters.Add( "TIFF Image Printer.*" );
    				defaultSuppressedPrinters.Add( ".*Fax.*" );
    				defaultSuppressedPrinters.Add( ".*PDF.*" );
				}
				return defaultSuppressedPrinters;
			}
		}

		public PrinterConfiguration()
		{
		}

		private RegExFilter printerFilter;
		public RegExFilter PrinterFilter
		{
			get { return printerFilter; }
			set { printerFilter = value; }
		}

		public bool IsPrinterAllowed( string printerName )
		{
			if( printerFilter == null )
			{
				return true;
			}

			return printerFilter.Accept( printerName );
		}
	}
}
