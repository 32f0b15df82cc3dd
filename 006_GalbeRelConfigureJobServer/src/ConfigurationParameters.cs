/*
 * Turns the configurator's command-line arguments into a set of optional settings. The constructor
 * hands the arguments to ParseOptions, which walks them left to right, matches option names
 * case-insensitively, takes the next argument as the value where needed, and stores it through the
 * property setters. Each setting records whether it was given: string settings use null and
 * numeric or flag settings use the NOT_SET sentinel, exposed by the Is...Set properties. UIMode
 * combines those flags to choose between a non-interactive run and a user interface. Malformed
 * arguments surface as exceptions from the constructor.
 */
using System;

using GalbeRel.AutomationCore.Utilities;

using GalbeRel.JobServer;

namespace GalbeRel.ConfigureJobServer {
  #region ConfigurationParameters

  internal class ConfigurationParameters {

    #region Private Members

    /// <summary>
    /// Sentinel for int-backed settings that were never given; storing -1 through a setter makes
    /// the setting read as unset again.
    /// </summary>
    private static readonly int    NOT_SET                          = -1;

    private static readonly string SERVICE_NAME_OPTION              = "-ServiceName";
    private static readonly string COMMAND_PORT_OPTION              = "-XmlPort";
    private static readonly string FILE_TRANSFER_PORT_OPTION        = "-FileTransferPort";
    private static readonly string WORK_DIR_OPTION                  = "-WorkDir";
    private static readonly string SMTP_HOST_OPTION                 = "-SmtpHost";
    private static readonly string SMTP_PORT_OPTION                 = "-SmtpPort";
    private static readonly string UI_OPTION                        = "-ui";
    private static readonly string SYSTEM_CHECK_OPTION              = "-check";
    private static readonly string INTEGRATED_JOB_SERVER_OPTION     = "-jobserver";
    private static readonly string GENERIC_JOB_TYPES_OPTION         = "-generic";
  
    private string                 serviceName = null;
    private int                    commandPort = NOT_SET;
    private int                    fileTransferPort = NOT_SET;
    private string                 workingDirectory = null;
    private string                 smtpHost = null;
    private int                    smtpPort = NOT_SET;
    /// <summary>
    /// Tri-state flag: NOT_SET when absent, then 0 or 1 once assigned through CheckSystem;
    /// integratedJobServer uses the same encoding.
    /// </summary>
    private int                    checkSystem = NOT_SET;
    private int                    integratedJobServer = NOT_SET;
    private string                 genericJobTypes = null;
    private UIMode                 uiMode = UIMode.NONE;

    #endregion // Private Members

    #region Lifecycle

    internal ConfigurationParameters() : this(new string[0]) {}

    internal ConfigurationParameters(string[] args) {
      this.ParseOptions(args);
    }

    #endregion // Lifecycle

    #region Public Methods

    public bool IsServiceNameSet {
      get {
        return this.serviceName != null;
      }
    }

    public string ServiceName {
      get {
        return this.serviceName;
      }
      set {
        this.serviceName = value;
      }
    }

    public bool IsCommandPortSet {
      get {
        return this.commandPort != NOT_SET;
      }
    }

    public int CommandPort {
      get {
        // An unset command port reads as 0, so callers must check IsCommandPortSet to tell an
        // absent port from a real 0.
        return IsCommandPortSet ? this.commandPort : 0;
      }
      set {
        this.commandPort = value;
      }
    }

    public bool IsFileTransferPortSet {
      get {
        return this.fileTransferPort != NOT_SET;
      }
    }

    public int FileTransferPort {
      get {
        return IsFileTransferPortSet ? this.fileTransferPort : 0;
      }
      set {
        this.fileTransferPort = value;
      }
    }

    public bool IsWorkingDirectorySet {
      get {
        return this.workingDirectory != null;
      }
    }

    public string WorkingDirectory {
      get {
        return this.workingDirectory;
      }
      set {
        this.workingDirectory = value;
      }
    }

    public bool IsSmtpHostSet {
      get {
        return this.smtpHost != null;
      }
    }

    public string SmtpHost {
      get {
        return this.smtpHost;
      }
      set {
        this.smtpHost = value;
      }
    }

    public bool IsSmtpPortSet {
      get {
        return this.smtpPort != NOT_SET;
      }
    }

    public int SmtpPort {
      get {
        // An unset SMTP port falls back to 25, the standard SMTP port, while IsSmtpPortSet still
        // returns false.
        return IsSmtpPortSet ? this.smtpPort : 25;
      }
      set {
        this.smtpPort = value;
      }
    }

    public bool IsCheckSystemSet {
      get {
        return this.checkSystem != NOT_SET;
      }
    }

    public bool CheckSystem {
      get {
        // Both unset (-1) and false (0) read as false; only a stored 1 reads as true.
        return this.checkSystem > 0;
      }
      set {
        // Assigning false still counts as set, because 0 differs from NOT_SET.
        this.checkSystem = value ? 1 : 0;
      }
    }

    public bool IsIntegratedJobServerSet {
      get {
        return this.integratedJobServer != NOT_SET;
      }
    }

    public bool IntegratedJobServer {
      get {
        return this.integratedJobServer > 0;
      }
      set {
        this.integratedJobServer = value ? 1 : 0;
      }
    }

    public bool IsGenericJobTypesSet {
      get {
        return this.genericJobTypes != null;
      }
    }

    public string GenericJobTypes {
      get {
        return this.genericJobTypes;
      }
      set {
        this.genericJobTypes = value;
      }
    }

    public UIMode UIMode {
      get {
        // An explicitly chosen mode wins. Otherwise any setting being present means the run is
        // driven by arguments and needs no UI, while an empty command line opens the GUI: no
        // arguments gives GUI, "-XmlPort 8080" gives NONE.
        if (this.uiMode != UIMode.NONE) {
          return this.uiMode;
        }
        bool isSet =
          this.IsServiceNameSet          || this.IsCommandPortSet      ||
          this.IsFileTransferPortSet     || this.IsWorkingDirectorySet ||
          this.IsSmtpHostSet             || this.IsSmtpPortSet         ||
          this.IsCheckSystemSet          || this.IsIntegratedJobServerSet       ||
          this.IsGenericJobTypesSet;
        return isSet ? UIMode.NONE : UIMode.GUI;
      }
      set {
        this.uiMode = value;
      }
    }
    
    #endregion // Public Methods

    #region Private Methods

    private static string ParseString(string s) {
      // Removes every double quote, not only surrounding ones, so a value that still carries its
      // quotes, such as "C:\Jobs", becomes C:\Jobs.
      return s.Replace("\"", "");
    }

    private static int ParseInt(string s) {
      // int.Parse throws FormatException or OverflowException for non-numeric or out-of-range
      // text, and nothing here catches it.
      return int.Parse(ParseString(s));
    }

    private static bool ParseBool(string s) {
      return bool.Parse(ParseString(s));
    }

    private static UIMode ParseUIMode(string s) {
      // The name is compared case-insensitively with the enum member names, so console, Console
      // and CONSOLE all match; any other text throws.
      if (ParseString(s).EqualsIgnoreCase(UIMode.CONSOLE.ToString())) {
        return UIMode.CONSOLE;
      } else if (ParseString(s).EqualsIgnoreCase(UIMode.GUI.ToString())) {
        return UIMode.GUI;
      } else if (ParseString(s).EqualsIgnoreCase(UIMode.TUI.ToString())) {
        return UIMode.TUI;
      } else {
        throw new System.ApplicationException("Unexpected UI mode '" + s +
                                              "' - must be '" + UIMode.GUI.ToString().ToLower() +
                                              "' or '"        + UIMode.TUI.ToString().ToLower() + "'");
      }
    }

    /// <summary>
    /// A repeated option overwrites the earlier value because options are applied in order. Options
    /// that take a value skip past it with ++i, while the -check and -jobserver flags consume
    /// nothing. The method either returns true or throws.
    /// </summary>
    private bool ParseOptions(string[] options) {
      int i;
      for (i = 0; i < options.Length; i++) {
        string option = options[i];
        if (option.EqualsIgnoreCase(UI_OPTION)) {
          // A bare "-ui" (last argument or followed by another option) means GUI.
          if (i == options.Length - 1 || options[i + 1].StartsWith("-")) {
            this.UIMode = UIMode.GUI;
          } else {
            // The following argument is consumed as the mode name, so "-ui tui" sets TUI and
            // parsing continues after "tui".
            this.UIMode = ParseUIMode(options[++i]);
          }
        } else if (option.EqualsIgnoreCase(SERVICE_NAME_OPTION)) {
          this.ServiceName = ParseString(options[++i]);
        } else if (option.EqualsIgnoreCase(COMMAND_PORT_OPTION)) {
          this.CommandPort = ParseInt(options[++i]);
        } else if (option.EqualsIgnoreCase(FILE_TRANSFER_PORT_OPTION)) {
          this.FileTransferPort = ParseInt(options[++i]);
        } else if (option.EqualsIgnoreCase(WORK_DIR_OPTION)) {
          this.WorkingDirectory = ParseString(options[++i]);
        } else if (option.EqualsIgnoreCase(SMTP_HOST_OPTION)) {
          this.SmtpHost = ParseString(options[++i]);
        } else if (option.EqualsIgnoreCase(SMTP_PORT_OPTION)) {
          this.SmtpPort = ParseInt(options[++i]);
        } else if(option.EqualsIgnoreCase(SYSTEM_CHECK_OPTION)) {
          this.CheckSystem = true;
        } else if(option.EqualsIgnoreCase(INTEGRATED_JOB_SERVER_OPTION)) {
          this.IntegratedJobServer = true;
        } else if(option.EqualsIgnoreCase(GENERIC_JOB_TYPES_OPTION)) {
          this.GenericJobTypes = ParseString(options[++i]);
        } else {
          // Values never reach this branch because each value-taking option has already skipped
          // its value, so a stray extra value ends up here.
          throw new System.ApplicationException("Invalid command line parameter " + option);
        }
      }
      return true;
    }

    #endregion // Private Methods
  }

  #endregion // ConfigurationParameters
}
