/*
 * Holds the settings specific to the distributed spooler on top of the shared job server
 * configuration: whether result log files are downloaded, whether an internal job server runs
 * alongside, and the nested server manager settings. The base constructor gets the spooler's
 * display name and a "JobServerData" folder under the system temp directory. Update chains the
 * base upgrade to the nested server manager configuration.
 */
namespace GalbeRel.JobServer.Distributed
{
  using System;
  using System.Xml.Serialization;
  using GalbeRel.AutomationCore.Net;
  using GalbeRel.AutomationCore.Utilities;
  using GalbeRel.JobServer.ServerManager;

  [Serializable]
  public class DistributedJobServerConfiguration : JobServerConfiguration
  {
    /// <summary>
    /// The config file base name follows the spooler's service name constant, with "Configuration"
    /// appended.
    /// </summary>
    public static readonly String CONFIG_FILE_BASENAME = DistributedJobServer.SERVICE_NAME + "Configuration";

    private bool downloadLogFiles;
    private bool runInternalJobServer;
    private JobServerManagerConfiguration serverManagerConfiguration;

    public DistributedJobServerConfiguration()
      : base(DistributedJobServer.DISPLAY_NAME, FileUtilities.DirectoryInfo(FileUtilities.SystemTempDirectory, "JobServerData"))
    {
      this.downloadLogFiles = true;
      this.runInternalJobServer = false;
      this.serverManagerConfiguration = new JobServerManagerConfiguration();
    }
    
    public bool DownloadLogFiles
    {
      get { return downloadLogFiles; }
      set { downloadLogFiles = value; }
    }

    public bool RunInternalJobServer
    {
      get { return runInternalJobServer; }
      set { runInternalJobServer = value; }
    }

    public JobServerManagerConfiguration ServerManagerConfiguration
    {
      get { return serverManagerConfiguration; }
      set { serverManagerConfiguration = value; }
    }

    /// <summary>
    /// DistributedJobServerConfiguration
    /// See base class.
    /// </summary>
    public override Boolean Update(Version upgradeFromVersion)
    {
      Boolean updated = base.Update(upgradeFromVersion);
      // The nested configuration can be set to null through its setter, hence the guard; the |=
      // operator still runs its Update even when the base has already reported a change.
      if (serverManagerConfiguration != null)
      {
        updated |= serverManagerConfiguration.Update();
      }
      return updated;
    }

    public override string ConfigFileBasename
    {
      get { return CONFIG_FILE_BASENAME; }
    }

    public override MessagePort DefaultMessagePort
    {
      get { return MessagePort.CreateSocketInstance(8899); }
    }

    public override MessagePort DefaultDiscoveryPort
    {
      get { return MessagePort.CreateDatagramInstance(8899); }
    }
  }
}
