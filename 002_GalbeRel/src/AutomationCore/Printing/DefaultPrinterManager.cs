/*
 * Fills the printer hooks from the system's installed printer list in System.Drawing.Printing. A
 * printer yields a PrinterInfo only if the configuration allows it, its settings are valid, and it
 * reports at least one paper size. The info then lists those paper size names. Otherwise null is
 * returned and the printer is left out of listings.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Printing
{
  class DefaultPrinterManager : AbstractPrinterManager
  {
    public DefaultPrinterManager (PrinterConfiguration configuration) : base(configuration)
    {
    }

    protected override List<string> GetPrinterNames()
    {
      List<string> result = new List<string>();
      foreach (String printerName in PrinterSettings.InstalledPrinters)
      {
        result.Add(printerName);
      }
      return result;
    }

    protected override PrinterInfo CreatePrinterInfo(string printerName)
    {
      PrinterInfo result = null;
      if (this.Configuration.IsPrinterAllowed(printerName))
      {
        PrinterSettings settings = CreatePrinterSettings(printerName);
        if (settings != null)
        {
          PrinterSettings.PaperSizeCollection paperSizeCollection = settings.PaperSizes;
          // A printer that reports no paper sizes is treated as unusable and returns null.
          if (paperSizeCollection.Count > 0)
          {
            result = new PrinterInfo(printerName);
            foreach (PaperSize paperSize in paperSizeCollection)
            {
              result.PaperSizes.Add(paperSize.PaperName);
            }
          }
        }
      }
      return result;
    }

    private static PrinterSettings CreatePrinterSettings(string printerName)
    {
      PrinterSettings settings = new PrinterSettings();
      settings.PrinterName = printerName;

      // IsValid is false when the assigned name does not refer to a valid printer.
      if (!settings.IsValid)
      {
        Logger.Verbose("Printer '" + printerName + "' not valid");
        return null;
      }
      Logger.Verbose("Printer '" + printerName + "' valid");
      return settings;
    }
  }
}
