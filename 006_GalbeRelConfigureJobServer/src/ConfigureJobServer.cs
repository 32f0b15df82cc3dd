/*
 * Serves as the configurator's entry point. It decides from the executable path whether to
 * configure the distributed or the standalone job server, sets up logging for that server and
 * parses the arguments. A Configurator applies the parameters, and the resulting UIMode then
 * splits the run. NONE and CONSOLE store and apply the configuration at once and return a
 * CheckResult as the exit code. GUI and TUI hand the Configurator to a Windows Forms
 * ConfiguratorUI.
 */
using System;
using System.Windows.Forms;

using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Win32;

using GalbeRel.JobServer;
using GalbeRel.JobServer.Distributed;
using GalbeRel.JobServer.Standalone;

namespace GalbeRel.ConfigureJobServer {
  #region ConfigureJobServer

  internal static class ConfigureJobServer {

    #region Interface

    /// <summary>
    /// Windows Forms needs a single-threaded apartment on the UI thread for the window branch
    /// below.
    /// </summary>
    [STAThread]
    private static int Main(string[] args) {
      bool forDistributedJobServer = IsJobSpoolerConfiguration();

      // Logging is bound to the chosen server's event log before the first Logger call.
      Logger.GetInstance().Initialize(forDistributedJobServer ?
        DistributedJobServer.EVENT_LOG_NAME : StandaloneJobServer.EVENT_LOG_NAME);

      string displayName = forDistributedJobServer ?
        DistributedJobServer.DISPLAY_NAME : StandaloneJobServer.DISPLAY_NAME;

      Logger.Information(displayName + " Configuration");

      ConfigurationParameters parameters = null;
      try {
        parameters = new ConfigurationParameters(args);
      } catch(Exception ex) {
        Logger.Error(ex);
        ConfiguratorUI.DisplayError(ex);
        // Bad arguments end the run with WARNING before any configuration is touched.
        return (int) CheckResult.WARNING;
      }

      Configurator e = new Configurator(forDistributedJobServer);
      bool isUpdated = e.UpdateConfiguration(parameters);

      UIMode uiMode = parameters == null ? UIMode.GUI : parameters.UIMode;
      if (uiMode == UIMode.NONE || uiMode == UIMode.CONSOLE) {
        try {
          // store configuration
          if (isUpdated) e.StoreConfiguration();

          // apply configuration:

          // restart service
          Logger.Information(displayName + " Configuration : restarting service");
          // The restart runs whether or not isUpdated was true.
          e.RestartService();

          CheckResult result = CheckResult.OK;
          if (parameters.CheckSystem) {
            try {
              DesktopHeapChecker checker =
                new DesktopHeapChecker(uiMode,
                                       DesktopHeapManager.RECOMMENDED_DESKTOP_HEAP_VALUE,
                                       forDistributedJobServer ?
                                         DistributedJobServer.SERVICE_NAME :
                                         StandaloneJobServer.SERVICE_NAME);
              result = checker.RunCheck(false);
            } catch (Exception ex) {
              Logger.Error(ex);
              // if something fails with the check, returning with "UNKNOWN" for Nagios checks
              result = CheckResult.UNKNOWN;
            }
          }

          Logger.Information(displayName + " Configuration - done");
          return (int) result;

        } catch(Exception ex) {
          Logger.Error(ex);
          ConfiguratorUI.DisplayError(ex);
          return (int) CheckResult.UNKNOWN;
        }
      } else {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new ConfiguratorUI(forDistributedJobServer, e, uiMode));
        // The window branch exits with 0 regardless of what happens in the window.
        return 0;
      }
    }

    private static bool IsJobSpoolerConfiguration() {
      // Contains is case-sensitive and matches anywhere in the full path, so a directory with that
      // name also selects the distributed server.
      return Application.ExecutablePath.Contains("ConfigureJobSpooler");
    }

    #endregion // Interface
  }

  #endregion // ConfigureJobServer
}
