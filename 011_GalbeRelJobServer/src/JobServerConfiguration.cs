/*
 * Base configuration shared by job server kinds, adding service name, data directory, class
 * settings and staging settings to the plain values it inherits, and saving itself as XML.
 * Subclasses supply the default message and discovery ports and the config file base name. Update
 * uses those defaults to fill in ports that a loaded file leaves empty. Notification addresses are
 * parsed from the stored notification strings on each read and are not written to the file.
 */
namespace GalbeRel.JobServer
{
  using System;
  using System.IO;
  using System.Xml.Serialization;
  using GalbeRel.AutomationCore.Configuration;
  using GalbeRel.AutomationCore.Logging;
  using GalbeRel.AutomationCore.Net;
  using GalbeRel.AutomationCore.Utilities;
  using GalbeRel.JobServer.Notification;
  using GalbeRel.JobServer.Staging;

  public abstract class JobServerConfiguration : JobServerConfigurationValues, IConfiguration
  {
    private String serviceName;
    private String dataDirectory;
    private ClassConfiguration classes;
    private JobStagingConfiguration jobStagingConfiguration;

    public JobServerConfiguration(String serviceName, DirectoryInfo dataDirectory)
    {
      this.serviceName = serviceName;
      // Only the full path string is kept, so the value serializes as text; a null directory stays
      // null, and DataDirectoryInfo then falls back to the temp directory.
      this.dataDirectory = dataDirectory == null ? null : dataDirectory.FullName;
      this.classes = new ClassConfiguration();
    }

    /// <summary>
    /// JobServerConfigurationValues
    /// See base class
    /// </summary>
    public virtual Boolean Update(Version fromVersion)
    {
      // Returns true if any setting was filled in or upgraded, so a caller can tell whether the
      // configuration changed.
      Boolean updated = false;
      if (MessagePort == null)
      {
        MessagePort = DefaultMessagePort;
        updated = true;
      }
      if (FileTransferPort == null)
      {
        FileTransferPort = DefaultFileTransferPort;
        updated = true;
      }
      // Discovery is left unset when the subclass has no default discovery port.
      if (DiscoveryPort == null && DefaultDiscoveryPort != null)
      {
        DiscoveryPort = DefaultDiscoveryPort;
        updated = true;
      }
      if (jobStagingConfiguration != null)
      {
        updated |= jobStagingConfiguration.Update(fromVersion);
      }
      return updated;
    }

    public String ServiceName
    {
      get { return serviceName; }
      set { this.serviceName = value; }
    }

    public String DataDirectory
    {
      get { return dataDirectory; }
      set { dataDirectory = value; }
    }

    public ClassConfiguration Classes
    {
      get { return classes; }
      set { classes = value; }
    }

    [XmlElement("JobStaging")]  // rename in the interest of backwards-compatibility
    public JobStagingConfiguration JobStagingConfiguration
    {
      get { return jobStagingConfiguration; }
      set { jobStagingConfiguration = value; }
    }

    [XmlIgnore]
    public MailNotificationURL OnSuccessNotification
    {
      get
      {
        MailNotificationURL uri = (Notifications == null ? null : MailNotificationURL.Parse(Notifications.OnSuccess));
        if (uri != null)
        {
          uri.AttachResults = true;
          uri.SendOnSuccess = true;
        }
        return uri;
      }
    }

    [XmlIgnore]
    public MailNotificationURL OnFailureNotification
    {
      get
      {
        MailNotificationURL uri = (Notifications == null ? null : MailNotificationURL.Parse(Notifications.OnFailure));
        if (uri != null)
        {
          uri.AttachLogFile = true;
        }
        return uri;
      }
    }

    [XmlIgnore]
    public MessagePort DefaultFileTransferPort
    {
      get { return MessagePort.CreateSocketInstance(0); }
    }

    /// <summary>
    /// A null or invalid path makes the DirectoryInfo constructor throw; the error is logged and
    /// the system temp directory is used instead.
    /// </summary>
    public DirectoryInfo DataDirectoryInfo
    {
      get
      {
        try
        {
          return new DirectoryInfo(dataDirectory);
        }
        catch (Exception exc)
        {
          Logger.Error(exc.ToString());
          return FileUtilities.SystemTempDirectory;
        }
      }
    }

    /// <summary>
    /// JobServerConfigurationValues
    /// See base class.
    /// </summary>
    public virtual XmlSerializer CreateXmlSerializer()
    {
      // Uses the runtime type, so a subclass's own fields are written and read too.
      return new XmlSerializer(GetType());
    }

    /// <summary>
    /// JobServerConfigurationValues
    /// See base class.
    /// </summary>
    public Boolean Serialize(FileInfo file)
    {
      try
      {
        XmlSerializer serializer = CreateXmlSerializer();
        XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
        // An empty prefix and namespace keep the serializer from adding its default xsi and xsd
        // declarations to the root element.
        namespaces.Add("", "");
        Logger.Information("Writing configuration file " + file.FullName);
        // FileMode.Create replaces any existing file; any failure, including a bad path, is logged
        // and reported as false.
        using (FileStream outputXmlFile = new FileStream(file.FullName, FileMode.Create))
        {
          serializer.Serialize(outputXmlFile, this, namespaces);
          return true;
        }
      }
      catch (Exception exc)
      {
        Logger.Error(exc.ToString());
        return false;
      }
    }

    [XmlIgnore]
    public abstract MessagePort DefaultMessagePort { get; }

    [XmlIgnore]
    public abstract MessagePort DefaultDiscoveryPort { get; }

    public abstract string ConfigFileBasename { get;  }
  }
}
