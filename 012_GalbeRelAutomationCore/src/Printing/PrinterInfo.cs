/*
 * Serializable description of a printer: its name and the names of the paper sizes it offers, with
 * a parameterless constructor for serializers. IsSamePrinter compares names without regard to
 * case, so "Lab" and "LAB" match, and a null printer never matches.
 */
using System.Collections.Generic;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Printing
{
    [System.Serializable]
	public class PrinterInfo
	{
		private string name;
		private List<string> paperSizes;

		public PrinterInfo() : this( null )
		{
		}

		public PrinterInfo(string name)
		{
			this.name = name;
			paperSizes = new List<string>();
		}

		public string Name
		{
			get { return name;  }
			set { name = value; }
		}

		public List<string> PaperSizes
		{
			get { return paperSizes; }
			set { paperSizes = value; }
		}

		public bool IsSamePrinter( PrinterInfo otherPrinter )
		{
			if( otherPrinter == null )
			{
				return false;
			}

			return IsSamePrinter( otherPrinter.Name );
		}

		public bool IsSamePrinter( string printerName )
		{
			return Strings.EqualsIgnoreCase( Name, printerName );
		}
	}
}
