/*
 * Printer queries that list installed printers or fetch one by name, plus a factory supplying a
 * manager for a given PrinterConfiguration.
 */
using System.Collections.Generic;

namespace GalbeRel.AutomationCore.Printing
{
    public interface IPrinterManager
    {
        List<PrinterInfo> GetInstalledPrinters();
        PrinterInfo GetPrinterInfo(string printerName);
    }

    public interface IPrinterManagerFactory
    {
        IPrinterManager GetPrinterManager(PrinterConfiguration configuration);
    }
}
