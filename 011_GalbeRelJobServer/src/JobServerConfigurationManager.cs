/*
 * Gives the process one shared access point for loading and storing job server configurations.
 * Each constructor ends in the three-argument one, which builds a ConfigurationManager for a
 * directory and version. The getters ask it for a standalone or distributed configuration by that
 * type's CONFIG_FILE_BASENAME, and Store and GetConfigurationFile pass straight through to it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.JobServer.Distributed;
using GalbeRel.JobServer.Standalone;


namespace GalbeRel.JobServer
{
public class JobServerConfigurationManager : Singleton <JobServerConfigurationManager>
{ 
    // +----------------------------------------------------------------+
    // | Constructors                                                   |
    // +----------------------------------------------------------------+

    public JobServerConfigurationManager () : this (new FileInfo (typeof (JobServerConfigurationManager).Assembly.Location).Directory)
    {
    }

    /// <summary>
    /// Uses the version returned by VersionUtilities.GetCallingAssemblyVersion; the parameterless
    /// constructor reaches here with the directory that holds this class's assembly file.
    /// </summary>
    public JobServerConfigurationManager (DirectoryInfo configDirectory) : this (configDirectory, VersionUtilities.GetCallingAssemblyVersion())
    {
    }

    public JobServerConfigurationManager (DirectoryInfo configDirectory, Version currentVersion)
    {
        // All loading and storing goes through this one instance, so every getter works with the
        // same directory and version.
        this.configurationMgr = new ConfigurationManager (configDirectory, currentVersion);
    }

    // +----------------------------------------------------------------+
    // | StandaloneJobServerConfiguration                                             |
    // +----------------------------------------------------------------+

    public StandaloneJobServerConfiguration GetStandaloneServerConfiguration (bool createDefault, bool store)
    {
        // createDefault and store are passed through unchanged, and
        // ConfigurationManager.GetConfiguration decides what they do.
        return this.configurationMgr.GetConfiguration <StandaloneJobServerConfiguration> (StandaloneJobServerConfiguration.CONFIG_FILE_BASENAME, createDefault, store);
    }
    
    public StandaloneJobServerConfiguration GetStandaloneServerConfiguration ()
    {
        // This shorthand passes true for both flags.
        return GetStandaloneServerConfiguration (true, true);
    }
    
    // +----------------------------------------------------------------+
    // | DistributedJobServerConfiguration                                            |
    // +----------------------------------------------------------------+

    public DistributedJobServerConfiguration GetDistributedServerConfiguration (bool createDefault, bool store)
    {
        // This is the same lookup as the standalone getter, keyed by the distributed type's own
        // CONFIG_FILE_BASENAME.
        return this.configurationMgr.GetConfiguration <DistributedJobServerConfiguration> (DistributedJobServerConfiguration.CONFIG_FILE_BASENAME, createDefault, store);
    }
    
    public DistributedJobServerConfiguration GetDistributedServerConfiguration ()
    {
        return GetDistributedServerConfiguration (true, true);
    }
    
    // +----------------------------------------------------------------+
    // | Misc                                                           |
    // +----------------------------------------------------------------+
    
    public FileInfo GetConfigurationFile (string configFileBasename)
    {
        // The base name is passed on as given, for example one of the CONFIG_FILE_BASENAME
        // constants used above.
        return this.configurationMgr.GetConfigurationFile (configFileBasename);
    }
    
    public void Store (IConfiguration configuration)
    {
        this.configurationMgr.Store (configuration);
    }

    // +----------------------------------------------------------------+
    // | Data                                                           |
    // +----------------------------------------------------------------+
    
    private ConfigurationManager configurationMgr;
}
}
