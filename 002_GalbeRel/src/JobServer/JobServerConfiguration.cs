/*
 * Holds a job server's saved settings: the service name, data directory, class configuration and
 * optional job-staging section, plus abstract default ports that each concrete server supplies.
 * Update fills in ports that are still null after loading and passes the call on to the staging
 * section. Serialize writes the object as XML through CreateXmlSerializer, which subclasses
 * override to describe their own polymorphic lists. Each read of a notification property parses
 * the inherited notification text into a mail URL.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using GalbeRel.AutomationCore;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Configuration;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Printing;
using GalbeRel.JobServer.Staging;
using GalbeRel.JobServer.Notification;


namespace GalbeRel.JobServer
{
    public abstract class JobServerConfiguration : JobServerConfigurationValues, IConfiguration
    {
        private string                  serviceName;
        private string                  dataDirectory;
        private ClassConfiguration      classes;

        private JobStagingConfiguration jobStagingConfiguration;


        public JobServerConfiguration(string serviceName, DirectoryInfo dataDirectory)
        {
            this.serviceName      = serviceName;
            // Only the full path string is stored, so it serializes as plain text; a null
            // DirectoryInfo leaves the path null, and DataDirectoryInfo copes with that.
            this.dataDirectory    = ((dataDirectory != null) ? dataDirectory.FullName : null);
            this.classes          = new ClassConfiguration();
        }


        public virtual bool Update(Version fromVersion)
        {
            // Each step ORs into this flag, so a single filled-in value is enough to report the
            // configuration as changed.
            bool updated = false;

            if (MessagePort == null)
            {
                MessagePort = this.DefaultMessagePort;
                updated = true;
            }

            if (FileTransferPort == null)
            {
                FileTransferPort = this.DefaultFileTransferPort;
                updated = true;
            }

            // Discovery is optional: a subclass whose DefaultDiscoveryPort is null leaves
            // DiscoveryPort unset and does not count as a change.
            if ((DiscoveryPort == null) && (DefaultDiscoveryPort != null))
            {
                DiscoveryPort = this.DefaultDiscoveryPort;
                updated = true;
            }

            // When the JobStaging element was absent the field stays null and that section is
            // skipped.
            if (jobStagingConfiguration != null)
            {
                updated |= jobStagingConfiguration.Update(fromVersion);
            }

            return updated;
        }


        public string ServiceName
        {
            get { return serviceName; }
            set { serviceName = value; }
        }

        [XmlIgnore]
        public abstract MessagePort DefaultMessagePort { get; }

        [XmlIgnore]
        public abstract MessagePort DefaultDiscoveryPort { get; }

        public abstract string ConfigFileBasename { get; }

        [XmlIgnore]
        public MessagePort DefaultFileTransferPort
        {
            // Builds a new socket port with the number 0 on every read; XmlIgnore keeps it out of
            // the written file.
            get { return MessagePort.CreateSocketInstance(0); }
        }

        public string DataDirectory
        {
            get { return dataDirectory; }
            set { dataDirectory = value; }
        }

        public DirectoryInfo DataDirectoryInfo
        {
            // If the stored path cannot be turned into a DirectoryInfo, for example because it is
            // null, the error is logged and the system temp directory is returned instead.
            get { try { return new DirectoryInfo(dataDirectory); } catch (Exception e) { Logger.Error(e.ToString()); return FileUtilities.SystemTempDirectory; } }
        }

        public ClassConfiguration Classes
        {
            get { return classes; }
            set { classes = value; }
        }

        [XmlElement("JobStaging")]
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
                // The text is parsed on every read; if Notifications or the parse result is null,
                // null is returned and no flags are set.
                MailNotificationURL url = (this.Notifications != null) ? MailNotificationURL.Parse(this.Notifications.OnSuccess) : null;
                if (url != null)
                {
                    url.AttachResults = true;
                    url.SendOnSuccess = true;
                }
                return url;
            }
        }

        [XmlIgnore]
        public MailNotificationURL OnFailureNotification
        {
            get
            {
                MailNotificationURL url = (this.Notifications != null) ? MailNotificationURL.Parse(this.Notifications.OnFailure) : null;
                // Failure mails get the log file attached, while success mails instead get the
                // results attached and the success flag set.
                if (url != null) url.AttachLogFile = true;
                return url;
            }
        }

        public virtual XmlSerializer CreateXmlSerializer()
        {
            // Uses the runtime type so that subclass properties are included; subclasses override
            // this to add attribute overrides.
            return new XmlSerializer(this.GetType());
        }

        public bool Serialize(FileInfo file)
        {            
            try
            {
                XmlSerializer xmlSerializer = this.CreateXmlSerializer();
                 XmlSerializerNamespaces xmlNamespaces = new XmlSerializerNamespaces();
                 // Mapping the empty prefix to the empty namespace stops the serializer from
                 // writing the default xsi and xsd namespace declarations on the root element.
                 xmlNamespaces.Add("", "");        

                Logger.Information("Writing configuration file " + file.FullName);
                // FileMode.Create overwrites any existing file, truncating it first.
                using (FileStream fileStream = new FileStream(file.FullName, FileMode.Create))
                {
                    xmlSerializer.Serialize(fileStream, this, xmlNamespaces);

                    return true;
                }            
            }
            catch(Exception e)
            {
                // Any failure, whether opening the file or serializing, is logged and reported as
                // false rather than thrown.
                Logger.Error(e.ToString());
                return false;
            }
        }
    }
}
