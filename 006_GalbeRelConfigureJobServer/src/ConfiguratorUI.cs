/*
 * Shows the current job server or job spooler configuration in a dialog and applies the edited
 * values on OK. On construction the form is built, labelled from localized resources and filled
 * from the Configurator's configuration; the UI mode and the spooler flag then choose which panels
 * appear. OK parses the fields into a ConfigurationParameters and lets the Configurator merge
 * them. It stores the configuration only when something changed, optionally runs a desktop heap
 * check, restarts the service and exits the application. Cancel exits without changing anything.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Win32;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer;
using GalbeRel.JobServer.Standalone;
using GalbeRel.AutomationCore.Services;
using GalbeRel.JobServer.Distributed;
using GalbeRel.JobServer.Localization;

namespace GalbeRel.ConfigureJobServer
{
	internal partial class ConfiguratorUI : Form
    {
        private bool isJobSpooler; // false -> JobServer, true -> JobSpooler
        private Configurator configurator;
        /// <summary>
        /// Only UIMode.TUI shows the advanced panels; the mode is also passed to the desktop heap
        /// check.
        /// </summary>
        private UIMode uiMode;

        internal ConfiguratorUI( bool isJobSpooler, Configurator configurator, UIMode uiMode )
        {
            this.isJobSpooler = isJobSpooler;
            this.configurator = configurator;
            this.uiMode = uiMode;
            Initialize();
        }

        private void Initialize()
        {
            // Must run first, because the labelling and reading steps below set properties on
            // controls that InitializeComponent creates.
            InitializeComponent();
            SetLocalizedLabels( isJobSpooler );
            ReadCurrentSettings( configurator.Configuration );

            // Hidden panels still hold the values read above, so on OK their fields are submitted
            // as they were read.
            bool advancedSettings = ( uiMode == UIMode.TUI );
            fileTransferPortPanel.Visible = advancedSettings;
            dataDirectoryPanel.Visible = advancedSettings;
            smtpPanel.Visible = advancedSettings;
            // Generic job types apply only to the standalone server and the integrated job server
            // option only to the spooler, matching the as-casts in
            // Configurator.UpdateConfiguration.
            genericJobTypesPanel.Visible = !isJobSpooler;
            integratedJobServerPanel.Visible = isJobSpooler;
        }

        public static void DisplayError( Exception e )
        {
            // Exception.ToString includes the type, message and stack trace, shown on standard
            // error and in a message box.
            Console.Error.WriteLine( e.ToString() );
            MessageBox.Show( e.ToString() );
        }

        private void SetLocalizedLabels( bool isJobSpooler )
        {
            if ( isJobSpooler )
            {
                Text = LocalizedResources.GetString( "ConfigureJobSpooler" );
            }
            else
            {
                Text = LocalizedResources.GetString( "ConfigureJobServer" );
            }
            xmlCommandPortLabel.Text = LocalizedResources.GetString( "CommandPortLabel" );
            fileTransferPortLabel.Text = LocalizedResources.GetString( "FileTransferPortLabel" );
            dataDirectoryLabel.Text = LocalizedResources.GetString( "DataDirectoryLabel" );
            smtpHostLabel.Text = LocalizedResources.GetString( "SmtpHostLabel" );
            smtpPortLabel.Text = LocalizedResources.GetString( "SmtpPortLabel" );
            btnOK.Text = LocalizedResources.GetString( "OkLabel" );
            btnCancel.Text = LocalizedResources.GetString( "CancelLabel" );
            integratedJobServerLabel.Text = LocalizedResources.GetString( "IntegratedJobServer" );
            genericJobTypesLabel.Text = LocalizedResources.GetString( "GenericJobTypes" );
        }

        private void ReadCurrentSettings(JobServerConfiguration configuration)
        {
            try
            {
                if (configuration is DistributedJobServerConfiguration)
                {
                    integratedJobServerCheckBox.Checked = ((DistributedJobServerConfiguration)configuration).RunInternalJobServer;
                }
                // A missing port is displayed as 0, so the box holds a number that btnOK_Click can
                // parse.
                int port = ( configuration.MessagePort != null ) ? configuration.MessagePort.Port : 0;
                xmlCommandPortTextBox.Text = port.ToString();
                port = ( configuration.FileTransferPort != null ) ? configuration.FileTransferPort.Port : 0;
                fileTransferPortTextBox.Text = port.ToString();
                dataDirectoryTextBox.Text = configuration.DataDirectory;
                smtpHostTextBox.Text = configuration.SmtpHost;
                smtpPortTextBox.Text = configuration.SmtpPort.ToString();
                xmlCommandPortTextBox.Select();
                xmlCommandPortTextBox.SelectionStart = xmlCommandPortLabel.Text.Length;
                if (configuration is StandaloneJobServerConfiguration)
                {
                    genericJobTypesTextBox.Text = GetGenericJobTypes( configuration as StandaloneJobServerConfiguration );
                }
            }
            catch (Exception e)
            {
                // If filling the controls fails, the error is shown and the dialog still opens
                // with the fields set before the failure.
                DisplayError( e );
            }
        }

		private void btnOK_Click( object sender, System.EventArgs e )
		{
            // Both buttons stay disabled while the work runs and are re-enabled only on failure,
            // since success ends in Application.Exit.
            btnOK.Enabled = false;
            btnCancel.Enabled = false;
            try
            {
                ConfigurationParameters parameters = new ConfigurationParameters();
                // Int32.Parse throws on empty or non-numeric text, e.g. "80a", which jumps to the
                // outer catch before UpdateConfiguration is reached.
                parameters.CommandPort = Int32.Parse( xmlCommandPortTextBox.Text );
                parameters.FileTransferPort = Int32.Parse( fileTransferPortTextBox.Text );
                parameters.WorkingDirectory = dataDirectoryTextBox.Text;
                parameters.SmtpHost = smtpHostTextBox.Text;
                parameters.SmtpPort = Int32.Parse( smtpPortTextBox.Text );
                parameters.IntegratedJobServer = integratedJobServerCheckBox.Checked;
                parameters.GenericJobTypes = genericJobTypesTextBox.Text;

                bool modified = configurator.UpdateConfiguration( parameters );
                if ( modified )
                {
		            configurator.StoreConfiguration();
                }

                if (checkSystemCheckBox.Checked)
                {
                    try
                    {
                        DesktopHeapChecker heapChecker = new DesktopHeapChecker(uiMode, DesktopHeapManager.RECOMMENDED_DESKTOP_HEAP_VALUE, "Creo Elements/Direct Modeling CAD Worker");
                        heapChecker.RunCheck( false );
                    }
                    catch (Exception ex)
                    {
                        // A failed heap check is only logged, so it does not block the restart
                        // that follows.
                        Logger.Error( ex );
                    }
                }
		        // The restart happens even when nothing was modified.
		        configurator.RestartService();
		        Application.Exit();
            }
            catch( Exception ex )
            {
                // Errors from parsing, updating, storing or restarting end up here; the dialog
                // stays open with both buttons usable again so the input can be corrected.
                DisplayError( ex );
                btnOK.Enabled = true;
                btnCancel.Enabled = true;
            }
		}
		
		private void btnCancel_Click( object sender, System.EventArgs e )
		{
			Application.Exit();
		}

        private static string GetGenericJobTypes( StandaloneJobServerConfiguration configuration )
        {
            // Joined with ',', the separator that UpdateConfiguration later splits the edited text
            // on.
            List<string> genericJobTypes = configuration.GetGenericJobTypes();
            return Strings.Create( genericJobTypes, ',' );
        }
    }
}
