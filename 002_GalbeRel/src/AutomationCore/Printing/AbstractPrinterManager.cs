/*
 * Lists and looks up printers through two hooks that subclasses supply: one returns the installed
 * printer names and the other builds a PrinterInfo for a name. GetInstalledPrinters keeps only
 * names for which the hook returns non-null info. GetPrinterInfo builds info only for a name that
 * appears in the list. Both log exceptions instead of throwing. LogInstalledPrinters writes all
 * the names as one multi-line log entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Printing {
    public abstract class AbstractPrinterManager : IPrinterManager {
        private PrinterConfiguration configuration;

        protected abstract List<string> GetPrinterNames();
        protected abstract PrinterInfo CreatePrinterInfo(string printerName);

        protected AbstractPrinterManager(PrinterConfiguration configuration) {
            this.configuration = configuration;
        }

        //
        // Protected properties
        //
        protected PrinterConfiguration Configuration {
            get {
                return configuration;
            }
        }

        #region IPrinterManager Members
        public List<PrinterInfo> GetInstalledPrinters() {
            List<PrinterInfo> result = new List<PrinterInfo>();
            try {
                List<string> printerNames = GetPrinterNames();
                foreach (string printerName in printerNames) {
                    PrinterInfo printerInfo = CreatePrinterInfo(printerName);
                    if (printerInfo != null)
                        result.Add(printerInfo);
                }
            } catch (Exception e) {
                Logger.Error(e.ToString());
            }
            return result;
        }

        public PrinterInfo GetPrinterInfo(string printerName) {
            PrinterInfo result = null;
            try {
                // The name is checked against the current list first, so a printer that is not
                // installed yields null and an information log line.
                if (Strings.Contains(GetPrinterNames(), printerName)) {
                    result = CreatePrinterInfo(printerName);
                } else {
                    Logger.Information("Printer '" + printerName + "' not installed");
                }
            } catch (Exception e) {
                Logger.Error(e);
            }
            return result;
        }
        #endregion

        public void LogInstalledPrinters() {
            LoggerEntry entry = Logger.CreateEntry("Installed Printers");        
            List<PrinterInfo> printers = GetInstalledPrinters();
            // An empty list is logged as the single line "None".
            if (printers.Count == 0)
                entry.AppendLine("None");
            else
                foreach (PrinterInfo printer in printers) {
                    entry.AppendLine(printer.Name);
                }
            entry.Close();
        }
    }
}
