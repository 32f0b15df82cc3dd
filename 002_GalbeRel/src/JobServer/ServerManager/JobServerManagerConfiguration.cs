/*
 * Holds the job server manager's settings: the worker discovery port, the discovery broadcast
 * interval, the registered-server check interval and a flag that allows several job servers on one
 * machine. Update(other) copies all four fields, with the port shared by reference. The
 * parameterless Update fills in a missing port from the standalone server's default and reports
 * whether it did so. Clone gives the copy its own port instance, and Equals compares all four
 * fields, using EqualPort to handle null ports.
 */
using System; 

using GalbeRel.AutomationCore.Globalization;
using GalbeRel.AutomationCore.Net;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Licensing;

using GalbeRel.JobServer.Licensing;
using GalbeRel.JobServer.Standalone;
using GalbeRel.JobServer.Types;


namespace GalbeRel.JobServer.ServerManager
{
	/// <summary>
	/// Job server manager configuration settings
	/// </summary>
	public class JobServerManagerConfiguration : System.ICloneable, 
												 System.IEquatable<JobServerManagerConfiguration>
	{
		#region Construction

		// ------------------------------------------------------------
		// Construction
		// ------------------------------------------------------------

		public JobServerManagerConfiguration()
		{
			// Defaults: the registered servers are checked every 30 seconds and discovery is
			// broadcast every 600 seconds (ten minutes). The port stays null and the flag stays
			// false.
			this.registeredServerCheckIntervalInSeconds		= 30;
			this.discoveryBroadcastIntervalInSeconds		= 600;
		}//JobServerManagerConfiguration()

		public void Update( JobServerManagerConfiguration other )
		{
			// The port object is shared with other, not cloned.
			this.workerDiscoveryPort						= other.workerDiscoveryPort;
			this.discoveryBroadcastIntervalInSeconds		= other.discoveryBroadcastIntervalInSeconds;
			this.registeredServerCheckIntervalInSeconds		= other.registeredServerCheckIntervalInSeconds;
			this.allowMultipleJobServersOnSameMachine		= other.allowMultipleJobServersOnSameMachine;
		}//Update()

		#endregion //Construction

		#region Properties

		// ------------------------------------------------------------
		// Properties
		// ------------------------------------------------------------

		public MessagePort WorkerDiscoveryPort
		{
			get
			{
				return this.workerDiscoveryPort;
			}
			set
			{
				this.workerDiscoveryPort = value;
			}
		}//WorkerDiscoveryPort

		public int DiscoveryBroadcastIntervalInSeconds
		{
			get
			{
				return discoveryBroadcastIntervalInSeconds;
			}
			set
			{
				discoveryBroadcastIntervalInSeconds = value;
			}
		}//DiscoveryBroadcastIntervalInSeconds

		public int RegisteredServerCheckIntervalInSeconds
		{
			get
			{
				return registeredServerCheckIntervalInSeconds;
			}
			set
			{
				registeredServerCheckIntervalInSeconds = value;
			}
		}//RegisteredServerCheckIntervalInSeconds
		

		/// <summary>
		/// XmlSerializer neither writes nor reads this flag, so a deserialized configuration keeps
		/// the default false; Update(other), Clone and Equals still include it.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore] // This flag is not serialized
		public bool AllowMultipleJobServersOnSameMachine
		{
			get { return allowMultipleJobServersOnSameMachine; }
			set { allowMultipleJobServersOnSameMachine = value; }
		}

		#endregion //Properties
		
		#region Update
		// ------------------------------------------------------------
		// Update
		// ------------------------------------------------------------

		public bool Update()
		{
			// Returns true only when a default port was filled in, so a caller can tell that the
			// configuration changed.
			bool requestWasUpdated = false;

			if ( this.WorkerDiscoveryPort == null )
			{
				// Start with the default port(s)
				StandaloneJobServerConfiguration configuration = new StandaloneJobServerConfiguration();
				this.WorkerDiscoveryPort = configuration.DefaultDiscoveryPort;

				requestWasUpdated = true;
			}

			return requestWasUpdated;
		}//Update()

		#endregion // Update

		#region Cloning
		// ------------------------------------------------------------
		// Cloning
		// ------------------------------------------------------------

		public object Clone()
		{
			// MemberwiseClone already copies the two intervals and the flag; only the port needs
			// its own copy.
			JobServerManagerConfiguration clone = (JobServerManagerConfiguration) MemberwiseClone();

			if ( this.workerDiscoveryPort != null )
				clone.workerDiscoveryPort = (MessagePort) this.workerDiscoveryPort.Clone();

			return clone;
		}//Clone()

		#endregion // Cloning

		#region Equals
		// ------------------------------------------------------------
		// Equals
		// ------------------------------------------------------------

		private static bool EqualPort( MessagePort port1, MessagePort port2 )
		{
			// Two null ports are equal and a null port never equals a non-null one; otherwise the
			// port's own Equals decides.
			if ( port1 == null )
				return port2 == null;
			else
				return port1.Equals( port2 );
		}//EqualPort()

		public bool Equals( JobServerManagerConfiguration other)
		{
			if ( this == other ) return true;
			if ( other == null ) return false;

			// Is the discovery broadcast interval the same?
			if ( other.discoveryBroadcastIntervalInSeconds != this.discoveryBroadcastIntervalInSeconds )
				return false;

			// Is the registered server polling interval the same?
			if ( other.registeredServerCheckIntervalInSeconds != this.registeredServerCheckIntervalInSeconds )
				return false;

			// Is the message port the same?
			if ( ! EqualPort( other.workerDiscoveryPort, this.workerDiscoveryPort ) )
				return false;
			
			// Is the 'allowMultipleJobServersOnSameMachine' flag the same?
			if ( other.allowMultipleJobServersOnSameMachine != this.allowMultipleJobServersOnSameMachine )
				return false;
			
			return true;
		}//Equals()

		#endregion // Equals

		#region Member variables

		private MessagePort		workerDiscoveryPort;
		private int				discoveryBroadcastIntervalInSeconds;
		private int				registeredServerCheckIntervalInSeconds;
		private bool			allowMultipleJobServersOnSameMachine;

		#endregion //Member variables
	}//class

}//namespace
