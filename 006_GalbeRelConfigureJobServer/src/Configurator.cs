/*
 * Loads a job server configuration, the distributed or the standalone kind chosen at construction,
 * and keeps it as the one object every other member works on. UpdateConfiguration copies into it
 * only the supplied values that differ from the current ones and reports whether anything changed,
 * so the caller knows whether StoreConfiguration has to write it back. RestartService then uses
 * the configured service name to stop the service if it is running and start it again.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Services;
using GalbeRel.AutomationCore.Win32;
using GalbeRel.JobServer;

namespace GalbeRel.ConfigureJobServer
{
    /// <summary>
    /// Configurator for Job Server and Job Spooler
    /// </summary>
	internal class Configurator
	{
        private JobServerConfigurationManager configurationMgr = null;            // configuration provider
        /// <summary>
        /// Set once in the constructor; UpdateConfiguration changes this object in place, and
        /// StoreConfiguration hands the same object to the manager.
        /// </summary>
        private JobServerConfiguration configuration = null;

        /// <summary>
		/// Initializes a new instance of the Configurator class.
        /// </summary>
        /// <param name="isJobSpooler">configure jobspooler when true, default is jobserver</param>
        internal Configurator( bool isJobSpooler )
        {
            configurationMgr = new JobServerConfigurationManager();
            // The flag picks the concrete configuration type, and that type decides which of the
            // spooler-only or server-only parameters UpdateConfiguration can apply.
            if ( isJobSpooler )
            {
                configuration = configurationMgr.GetDistributedServerConfiguration();
            }
            else
            {
                configuration = configurationMgr.GetStandaloneServerConfiguration();
            }
        }

        internal JobServerConfiguration Configuration
        {
            get { return configuration; }
        }

        internal bool UpdateConfiguration( ConfigurationParameters parameters )
        {
            // A null parameter set counts as no change, so the caller skips storing.
            if ( parameters == null )
            {
                return false;
            }

            bool modified = false;
            // The static String.Equals accepts null on either side, so a null current name
            // replaced by a value counts as a change, while two nulls do not.
            if ( ( parameters.IsServiceNameSet ) && 
                 ( !String.Equals( configuration.ServiceName, parameters.ServiceName ) ) )
            {
                configuration.ServiceName = parameters.ServiceName;
                modified = true;
            }

            if ( ( parameters.IsWorkingDirectorySet ) &&
                 ( !String.Equals( configuration.DataDirectory, parameters.WorkingDirectory ) ) )
            {
                configuration.DataDirectory = parameters.WorkingDirectory;
                modified = true;
            }

            if ( parameters.IsCommandPortSet )
            {
                GalbeRel.AutomationCore.Net.MessagePort messagePort = configuration.MessagePort;
                // A missing port is replaced whenever the port is set; an existing one only when
                // its number differs, e.g. current 8080 and requested 8080 leaves it untouched and
                // modified false.
                if ( ( messagePort == null ) || ( messagePort.Port != parameters.CommandPort ) )
                {
                    configuration.MessagePort = GalbeRel.AutomationCore.Net.MessagePort.CreateSocketInstance( parameters.CommandPort );
                    modified = true;
                }
            }

            if ( parameters.IsFileTransferPortSet )
            {
                GalbeRel.AutomationCore.Net.MessagePort filePort = configuration.FileTransferPort;
                if ( ( filePort == null ) || ( filePort.Port != parameters.FileTransferPort ) )
                {
                    configuration.FileTransferPort = GalbeRel.AutomationCore.Net.MessagePort.CreateSocketInstance( parameters.FileTransferPort );
                    modified = true;
                }
            }

            if ( ( parameters.IsSmtpHostSet ) && 
                 ( !String.Equals( configuration.SmtpHost, parameters.SmtpHost ) ) )
            {
                configuration.SmtpHost = parameters.SmtpHost;
                modified = true;
            }
            if ( ( parameters.IsSmtpPortSet ) && ( configuration.SmtpPort != parameters.SmtpPort ) )
            {
                configuration.SmtpPort = parameters.SmtpPort;
                modified = true;
            }
            if ( parameters.IsIntegratedJobServerSet )
            {
                // The as-cast yields null for a standalone configuration, so this setting has no
                // effect there.
                GalbeRel.JobServer.Distributed.DistributedJobServerConfiguration distConfiguration = configuration as GalbeRel.JobServer.Distributed.DistributedJobServerConfiguration;
                if ( ( distConfiguration != null ) && 
                     ( distConfiguration.RunInternalJobServer != parameters.IntegratedJobServer ) )
                {
                    distConfiguration.RunInternalJobServer = parameters.IntegratedJobServer;
                    modified = true;
                }
            }
            if ( parameters.IsGenericJobTypesSet )
            {
                GalbeRel.JobServer.Standalone.StandaloneJobServerConfiguration standAloneConfiguration = configuration as GalbeRel.JobServer.Standalone.StandaloneJobServerConfiguration;
                if ( standAloneConfiguration != null )
                {
                    // Split does not trim, so "a, b" gives "a" and " b", and an empty string gives
                    // a list with one empty entry.
                    List<string> genericJobTypes = new List<string>( parameters.GenericJobTypes.Split( ',' ) );
                    // OR-ing keeps an earlier change flagged even when the job type update itself
                    // returns false.
                    modified |= standAloneConfiguration.UpdateGenericJobTypes( genericJobTypes );
                }
            }
            return modified;
        }

        /// <summary>
        /// Persists the current setting to the configuration file.
        /// </summary>
        internal void StoreConfiguration()
        {
            configurationMgr.Store( configuration );
        }

        internal void RestartService()
        {
            // The using block disposes the manager afterwards; when CreateInstance returns null,
            // nothing is stopped or started.
            using ( ServiceManager serviceManager = ServiceManager.CreateInstance( configuration.ServiceName ) )
            {
                if ( serviceManager == null )
                {
                    return;
                }
                // restart service
                if ( serviceManager.IsServiceRunning )
                {
                    serviceManager.StopService();
                }
                serviceManager.StartService();
            }
        }
    }
}
