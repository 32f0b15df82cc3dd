/*
 * Holds the plain job server settings (ports, firewall and address preferences, SMTP, polling
 * interval, tracing, notifications, message log) and gives them value-style copy, clone and
 * equality. Update and the copy constructor copy every field, sharing the port and notification
 * objects with the source. Clone instead gives the copy its own clones of those objects. Equals
 * compares every field, with host and address text compared ignoring case.
 */
namespace GalbeRel.JobServer
{
  using System;
  using System.Diagnostics;
  using GalbeRel.AutomationCore.Net;
  using GalbeRel.AutomationCore.Utilities;

  public class JobServerConfigurationValues : ICloneable, IEquatable<JobServerConfigurationValues>
  {
    private MessagePort messagePort;
    private MessagePort fileTransferPort;
    private MessagePort discoveryPort;
    private Boolean keepJobData;
    private Boolean openFirewall;
    private String preferredIPAddress;
    private String smtpHost;
    private int smtpPort;
    private int jobQueuePollingIntervalInSeconds;
    private TraceLevel traceLevel;
    private Notifications notifications;
    private String messageLogFile;
    private Boolean enableDiscovery;

    /// <summary>
    /// Defaults for a new configuration: the three ports and the message log file stay null, so
    /// JobServerConfiguration.Update fills the ports from its subclass defaults.
    /// </summary>
    public JobServerConfigurationValues()
    {
      this.keepJobData = false;
      this.openFirewall = true;
      this.preferredIPAddress = "";
      this.smtpHost = "";
      this.smtpPort = 25;
      this.jobQueuePollingIntervalInSeconds = 30;
      this.traceLevel = TraceLevel.Info;
      this.notifications = new Notifications();
      this.enableDiscovery = false;
    }

    /// <summary>
    /// Copies through Update, so no defaults are set first; a null source throws a
    /// NullReferenceException.
    /// </summary>
    public JobServerConfigurationValues(JobServerConfigurationValues other)
    {
      Update(other);
    }

    public void Update(JobServerConfigurationValues other)
    {
      // Plain assignment: the ports and notifications become the same objects as in the source, so
      // a change made through either configuration shows in both.
      messagePort = other.messagePort;
      fileTransferPort = other.fileTransferPort;
      discoveryPort = other.discoveryPort;
      keepJobData = other.keepJobData;
      openFirewall = other.openFirewall;
      preferredIPAddress = other.preferredIPAddress;
      smtpHost = other.smtpHost;
      smtpPort = other.smtpPort;
      jobQueuePollingIntervalInSeconds = other.jobQueuePollingIntervalInSeconds;
      traceLevel = other.traceLevel;
      notifications = other.notifications;
      messageLogFile = other.messageLogFile;
      enableDiscovery = other.enableDiscovery;
    }

    public MessagePort MessagePort
    {
      get { return this.messagePort; }
      set { this.messagePort = value; }
    }

    public MessagePort FileTransferPort
    {
      get { return this.fileTransferPort; }
      set { this.fileTransferPort = value; }
    }

    public MessagePort DiscoveryPort
    {
      get { return this.discoveryPort; }
      set { this.discoveryPort = value; }
    }

    public Boolean KeepJobData
    {
      get { return this.keepJobData; }
      set { this.keepJobData = value; }
    }

    public Boolean OpenFirewall
    {
      get { return openFirewall; }
      set { openFirewall = value; }
    }

    public String PreferredIPAddress
    {
      get { return preferredIPAddress; }
      set { preferredIPAddress = value; }
    }

    public Boolean EnableDiscovery
    {
      get { return enableDiscovery; }
      set { enableDiscovery = value; }
    }

    public String SmtpHost
    {
      get { return this.smtpHost; }
      set { this.smtpHost = value; }
    }

    public int SmtpPort
    {
      get { return this.smtpPort; }
      set { this.smtpPort = value; }
    }

    public int JobQueuePollingIntervalInSeconds
    {
      get { return this.jobQueuePollingIntervalInSeconds; }
      set { this.jobQueuePollingIntervalInSeconds = value; }
    }

    public TraceLevel TraceLevel
    {
      get { return this.traceLevel; }
      set { this.traceLevel = value; }
    }

    public Notifications Notifications
    {
      get { return notifications; }
      set { notifications = value; }
    }

    public String MessageLogFile
    {
      get { return messageLogFile; }
      set { messageLogFile = value; }
    }

    public Object Clone()
    {
      // MemberwiseClone copies the value fields and strings; the mutable port and notification
      // objects are then replaced by their own clones, so they can be edited on the copy alone.
      JobServerConfigurationValues other = (JobServerConfigurationValues)MemberwiseClone();
      if (messagePort != null)
      {
        other.messagePort = (MessagePort)messagePort.Clone();
      }
      if (fileTransferPort != null)
      {
        other.fileTransferPort = (MessagePort)fileTransferPort.Clone();
      }
      if (discoveryPort != null)
      {
        other.discoveryPort = (MessagePort)discoveryPort.Clone();
      }
      if (notifications != null)
      {
        other.notifications = (Notifications)notifications.Clone();
      }
      return other;
    }

    /// <summary>
    /// See base class.
    /// </summary>
    public bool Equals(JobServerConfigurationValues other)
    {
      // Reference check first, then null, then field by field, stopping at the first difference.
      if (this == other)
      {
        return true;
      }
      if (other == null)
      {
        return false;
      }
      if (other.keepJobData != keepJobData)
      {
        return false;
      }
      if (other.openFirewall != openFirewall)
      {
        return false;
      }
      // Addresses and, further down, the SMTP host are compared ignoring case, so "HOST" and
      // "host" count as equal.
      if (!Strings.EqualsIgnoreCase(other.preferredIPAddress, preferredIPAddress))
      {
        return false;
      }
      if (other.enableDiscovery != enableDiscovery)
      {
        return false;
      }
      if (other.smtpPort != smtpPort)
      {
        return false;
      }
      if (other.jobQueuePollingIntervalInSeconds != jobQueuePollingIntervalInSeconds)
      {
        return false;
      }
      if (!Strings.EqualsIgnoreCase(other.smtpHost, smtpHost))
      {
        return false;
      }
      // Object.Equals treats two null ports as equal and otherwise uses the port's own Equals.
      if (!Object.Equals(other.messagePort, messagePort))
      {
        return false;
      }
      if (!Object.Equals(other.fileTransferPort, fileTransferPort))
      {
        return false;
      }
      if (!Object.Equals(other.discoveryPort, discoveryPort))
      {
        return false;
      }
      if (other.traceLevel != traceLevel)
      {
        return false;
      }
      // Notifications go through Object.Equals too, so their own Equals decides whether two sets
      // match.
      if (!Object.Equals(other.notifications, notifications))
      {
        return false;
      }
      // The message log path, unlike the host and address, is compared case-sensitively.
      if (!String.Equals(other.messageLogFile, messageLogFile))
      {
        return false;
      }
      return true;
    }
  }
}
