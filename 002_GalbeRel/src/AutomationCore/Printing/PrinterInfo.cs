/*
 * Holds a printer name and its paper sizes. Printers are compared by name only, ignoring case, and
 * paper sizes play no part in the comparison.
 */
using System;
using System.Collections.Generic;

using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Printing
{
    [Serializable]
    public class PrinterInfo
    {
        private string name = null;
        private List<string> paperSizes;

        public PrinterInfo()
            : this(null)
        {
        }

        /// <summary>
        /// The paper size list starts out empty, but its setter can replace it with null.
        /// </summary>
        public PrinterInfo(string name)
        {
            this.name = name;
            this.paperSizes = new List<string>();
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public List<string> PaperSizes
        {
            get { return paperSizes; }
            set { paperSizes = value; }
        }

        public bool IsSamePrinter(PrinterInfo otherPrinter)
        {
            // A null printer never matches, even when this instance has a null name.
            if (otherPrinter == null)
            {
                return false;
            }
            return IsSamePrinter(otherPrinter.Name);
        }

        public bool IsSamePrinter(string printerName)
        {
            return Strings.EqualsIgnoreCase(this.Name, printerName);
        }
    }
}
