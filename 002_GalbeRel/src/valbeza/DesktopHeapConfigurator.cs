/*
 * Command-line entry point that checks the desktop heap and can reconfigure it. It parses the
 * arguments, then runs DesktopHeapChecker with the requested UI mode and heap size. The
 * CheckResult becomes the process exit code, and any failure yields INTERNAL_ERROR. In silent
 * mode, results and errors go to the console; otherwise errors are shown in a message box.
 */
using System;
using System.Windows.Forms;

using GalbeRel.AutomationCore.Win32;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Localization;
using GalbeRel.AutomationCore.Logging;

namespace valbeza
{
    static class DesktopHeapConfigurator
    {
        public static readonly String APP_NAME = "Creo Elements/Direct Modeling CAD Worker";

        /// <summary>
        /// Windows Forms message boxes need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main(String[] args)
        {
            // Enable console output (silent mode)
            ConsoleLogger.EnableConsoleLoggingForWindowsApplication();

            // Parse command line
            ConfigurationParameters config = null;
            try
            {
                config = new ConfigurationParameters(args);
            }
            catch (Exception e)
            {
                ConsoleLogger.Error(e);
                // A bad argument ends the run before any check, so config is never null below.
                return (int)CheckResult.INTERNAL_ERROR;
            }

            // Configure the Desktop Heap
            try
            {
                UIMode uiMode = config.Silent ? UIMode.QUIET : UIMode.INTERACTIVE;
                DesktopHeapChecker checker = new DesktopHeapChecker(uiMode, config.HeapSize, APP_NAME);
                // When CheckOnly is set, the checker is asked only to check, not to change the
                // heap.
                CheckResult result = checker.RunCheck(config.CheckOnly);
                if (config.Silent)
                {
                    // Results other than the three handled below log an empty line.
                    String s = "";
                    if (result == CheckResult.HEAP_RECONFIGURED)
                    {
                        s = LocalizedResources.GetFormattedString("DesktopHeapReconfiguredMessage",
                            System.Globalization.CultureInfo.CurrentUICulture.Name, config.HeapSize);
                    }
                    else if (result == CheckResult.HEAP_SIZE_RECOMMENDED)
                    {
                        s = "Desktop Heap satifies recommended size of " + config.HeapSize + " KB or more.";
                    }
                    else if (result == CheckResult.HEAP_SIZE_TOO_SMALL)
                    {
                        s = "Desktop Heap too small.";
                    }
                    
                    ConsoleLogger.Information(s);
                }
                // The numeric value of the result is returned, so scripts can act on it.
                return (int)result;
            }
            catch (Exception ex)
            {
                // Failures here are reported with advice to rerun with administrator rights.
                String s = ex.Message + "\nPlease run this tools with admistrator's right.";
                if (config.Silent)
                {
                    ConsoleLogger.Error(s);
                }
                else
                {
                    MessageBox.Show(s, "Desktop Heap Configuration Failed",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                return (int)CheckResult.INTERNAL_ERROR;
            }
        }
    }
}
