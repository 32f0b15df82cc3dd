/*
 * Holds the job server's settings: message, file-transfer and discovery ports, the firewall and
 * preferred IP options, the SMTP host and port, the queue polling interval, the trace level,
 * notifications, the message log file and the discovery switch. The default constructor sets the
 * defaults and leaves the three ports and the log file null. The copy constructor and Update copy
 * every field by reference, so both objects then share the same port and Notifications instances.
 * Clone instead gives the copy the results of the ports' and notifications' own Clone methods.
 * Equals compares every field, treating the IP address and SMTP host case-insensitively.
 */
using System; 

using GalbeRel.AutomationCore.Globalization;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Licensing;
using GalbeRel.JobServer.Licensing;
using GalbeRel.JobServer.Types;
using System.Diagnostics;

namespace GalbeRel.JobServer
{
	/// <summary>
	/// Job server configuration settings
	/// </summary>
	public class JobServerConfigurationValues : System.ICloneable, 
												System.IEquatable<JobServerConfigurationValues> 
	{
		/// <summary>
		/// May be null, since the default constructor does not set any of the three ports; Clone
		/// and Equals both allow for that.
		/// </summary>
		private MessagePort messagePort;
		private MessagePort fileTransferPort;
		private MessagePort discoveryPort;

		private bool keepJobData;
		private bool openFirewall;
		/// <summary>
		/// Empty by default; Equals ignores case, so "HOST" and "host" count as the same value.
		/// </summary>
		private string preferredIPAddress;

		private string smtpHost;
		private int smtpPort;
		
		/// <summary>
		/// Defaults to 30 seconds.
		/// </summary>
		private int jobQueuePollingIntervalInSeconds;
		private TraceLevel traceLevel;
		private Notifications notifications;
		/// <summary>
		/// Null by default; unlike the IP address and SMTP host, it is compared case-sensitively in
		/// Equals.
		/// </summary>
		private string messageLogFile;
		
		private bool enableDiscovery;
		
		public JobServerConfigurationValues()
		{
			this.keepJobData = false;
			this.openFirewall = true;
			this.preferredIPAddress = "";
			this.smtpHost = "";
			this.smtpPort = 25;
			this.jobQueuePollingIntervalInSeconds = 30;
			this.traceLevel = System.Diagnostics.TraceLevel.Info;
			this.notifications = new Notifications();
			this.enableDiscovery = false;
		}

		/// <summary>
		/// Every field comes from other, so other must not be null, or Update throws a
		/// NullReferenceException.
		/// </summary>
		public JobServerConfigurationValues(JobServerConfigurationValues other)
		{
			this.Update(other);
		}//JobServerConfigurationValues()

		/// <summary>
		/// Shallow copy: the MessagePort and Notifications objects are shared with other rather
		/// than duplicated; use Clone to get separate instances.
		/// </summary>
		public void Update(JobServerConfigurationValues other)
		{
			this.messagePort = other.messagePort;
			this.fileTransferPort = other.fileTransferPort;
			this.discoveryPort = other.discoveryPort;
			this.keepJobData = other.keepJobData;
			this.openFirewall = other.openFirewall;
			this.preferredIPAddress = other.preferredIPAddress;
			this.smtpHost = other.smtpHost;
			this.smtpPort = other.smtpPort;
			this.jobQueuePollingIntervalInSeconds = other.jobQueuePollingIntervalInSeconds;
			this.traceLevel = other.traceLevel;
			this.notifications = other.notifications;
			this.messageLogFile = other.messageLogFile;
			this.enableDiscovery = other.enableDiscovery;
		}//Update()

		#region Properties

		public MessagePort MessagePort
		{
			get
			{
				return messagePort;
			}
			set
			{
				this.messagePort = value;
			}
		}//MessagePort

		public MessagePort FileTransferPort
		{
			get
			{
				return fileTransferPort;
			}
			set
			{
				this.fileTransferPort = value;
			}
		}//FileTransferPort

		public MessagePort DiscoveryPort
		{
			get
			{
				return discoveryPort;
			}
			set
			{
				this.discoveryPort = value;
			}
		}//DiscoveryPort

		public bool KeepJobData
		{
			get
			{
				return this.keepJobData;
			}
			set
			{
				this.keepJobData = value;
			}
		}//KeepJobData

		public bool OpenFirewall
		{
			get
			{
				return this.openFirewall;
			}
			set
			{
				this.openFirewall = value;
			}
		}//OpenFirewall

		public string PreferredIPAddress
		{
			get
			{
				return this.preferredIPAddress;
			}
			set
			{
				this.preferredIPAddress = value;
			}
		}//PreferredIPAddress


		public bool EnableDiscovery
		{
			get	
			{
				return this.enableDiscovery;
			}
			set 
			{
				this.enableDiscovery = value;
			}
		}

		public string SmtpHost
		{
			get
			{
				return this.smtpHost;
			}
			set
			{
				this.smtpHost = value;
			}
		}//SmtpHost

		public int SmtpPort
		{
			get
			{
				return this.smtpPort;
			}
			set
			{
				this.smtpPort = value;
			}
		}//SmtpPort


		public int JobQueuePollingIntervalInSeconds
		{
			get
			{
				return jobQueuePollingIntervalInSeconds;
			}
			set
			{
				jobQueuePollingIntervalInSeconds = value;
			}
		}//JobQueuePollingIntervalInSeconds

		public System.Diagnostics.TraceLevel TraceLevel
		{
			get
			{
				return traceLevel;
			}
			set
			{
				this.traceLevel = value;
			}
		}//TraceLevel

		public Notifications Notifications
		{
			get 
			{
				return this.notifications;
			}
			set 
			{
				this.notifications = value;
			}
		}//Notifications
		
		public string MessageLogFile
		{
			get	
			{
				return this.messageLogFile;
			}
			set 
			{
				this.messageLogFile = value;
			}
		}//MessageLogFile
				
		#endregion // Properties


		#region Cloning/Comparison
		// ------------------------------------------------------------
		// Cloning/Comparison
		// ------------------------------------------------------------

		public object Clone()
		{
			// MemberwiseClone already copies the value fields and the immutable strings, so only
			// the reference-type members below need replacing, and each one is replaced only when
			// it is non-null.
			JobServerConfigurationValues clone = (JobServerConfigurationValues) MemberwiseClone();

			if ( this.messagePort != null )
				clone.messagePort = (MessagePort) this.messagePort.Clone();

			if ( this.fileTransferPort != null )
				clone.fileTransferPort = (MessagePort) this.fileTransferPort.Clone();
				
			if ( this.discoveryPort != null )
				clone.discoveryPort = (MessagePort) this.discoveryPort.Clone();
			
			if ( this.notifications != null )
				clone.notifications = (Notifications) this.notifications.Clone();
				
			return clone;
		}//Clone()

		public bool Equals( JobServerConfigurationValues other)
		{
			// Covers the same instance passed in; == is a reference comparison here because the
			// class defines no operator of its own.
			if ( this == other ) return true;
			if ( other == null ) return false;

			// Is 'keepJobData' the same?
			if ( other.keepJobData != this.keepJobData )
				return false;
			
			// Is 'openFirewall' the same?
			if ( other.openFirewall != this.openFirewall )
				return false;
			
			// Is the 'preferredIPAddress' the same?
			if ( ! Strings.EqualsIgnoreCase(other.preferredIPAddress, this.preferredIPAddress ) )
				return false;			

			// Is the 'enableDiscovery' the same?
			if ( other.enableDiscovery != this.enableDiscovery ) 
				return false;

			// Is the 'smtpPort' the same?
			if ( other.smtpPort != this.smtpPort )
				return false;

			// Is the queue polling interval the same?
			if ( other.jobQueuePollingIntervalInSeconds != this.jobQueuePollingIntervalInSeconds )
				return false;

			// Is the 'smtpHost' the same?
			if ( ! Strings.EqualsIgnoreCase(other.smtpHost, this.smtpHost ) )
				return false;

			// Is the message port the same?
			if ( ! object.Equals( other.messagePort, this.messagePort ) )
				return false;

			// Is the fileTransfer port the same?
			if ( ! object.Equals( other.fileTransferPort, this.fileTransferPort ) )
				return false;
			
			// Is the discovery port the same?
			if ( ! object.Equals( other.discoveryPort, this.discoveryPort ) )
				return false;
		
			// Is the 'traceLevel' the same?
			if ( other.traceLevel != this.traceLevel )
				return false;

			// Are the notification options the same?
			if ( !object.Equals( other.notifications, this.notifications ) )
				return false;
				
			// Is the 'messageLogFile' the same?				
			if ( !object.Equals( other.messageLogFile, this.messageLogFile ) )
				return false;

			// Every field was checked above, so each of the thirteen settings takes part in
			// equality.
			return true;
		}//Equals()
	
		#endregion // Cloning/Comparison

	}//class JobServerConfigurationValues


}//namespace
