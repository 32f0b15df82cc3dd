/*
 * Holds the manager's settings, with defaults of a 30 second server check, a 600 second discovery
 * broadcast and the broadcast address. Update(other) copies all five fields onto this instance,
 * and Update() fills in a missing discovery port from the standalone defaults. Clone gives the
 * copy its own port, and Equals compares all five fields, so Reconfigure can skip an unchanged
 * configuration.
 */
using GalbeRel.AutomationCore.Net;
using GalbeRel.JobServer.Standalone;
using System;
using System.Xml.Serialization;

namespace GalbeRel.JobServer.ServerManager
{
	public class JobServerManagerConfiguration : ICloneable, IEquatable<JobServerManagerConfiguration>
	{
		public JobServerManagerConfiguration()
		{
			this.registeredServerCheckIntervalInSeconds = 30;
			this.discoveryBroadcastIntervalInSeconds = 600;
			// IPAddress.Broadcast is the limited broadcast address 255.255.255.255.
			this.discoveryBroadcastAddress = System.Net.IPAddress.Broadcast.ToString();
		}

		/// <summary>
		/// Values are overwritten in place, so holders of this instance see them. The port
		/// reference is shared with other, not cloned.
		/// </summary>
		public void Update(JobServerManagerConfiguration other)
		{
			this.workerDiscoveryPort = other.workerDiscoveryPort;
			this.discoveryBroadcastIntervalInSeconds = other.discoveryBroadcastIntervalInSeconds;
			this.discoveryBroadcastAddress = other.discoveryBroadcastAddress;
			this.registeredServerCheckIntervalInSeconds = other.registeredServerCheckIntervalInSeconds;
			this.allowMultipleJobServersOnSameMachine = other.allowMultipleJobServersOnSameMachine;
		}

		private MessagePort workerDiscoveryPort;
		public MessagePort WorkerDiscoveryPort
		{
			get { return this.workerDiscoveryPort; }
			set { this.workerDiscoveryPort = value; }
		}

		private int discoveryBroadcastIntervalInSeconds;
		public int DiscoveryBroadcastIntervalInSeconds
		{
			get { return this.discoveryBroadcastIntervalInSeconds; }
			set { this.discoveryBroadcastIntervalInSeconds = value; }
		}

		private string discoveryBroadcastAddress;
		/// <summary>
		/// The address the discovery request is sent to; the broadcast address by default.
		/// </summary>
		public string DiscoveryBroadcastAddress
		{
			get { return this.discoveryBroadcastAddress; }
			set { this.discoveryBroadcastAddress = value; }
		}

		private int registeredServerCheckIntervalInSeconds;
		public int RegisteredServerCheckIntervalInSeconds
		{
			get { return this.registeredServerCheckIntervalInSeconds; }
			set { this.registeredServerCheckIntervalInSeconds = value; }
		}


		private bool allowMultipleJobServersOnSameMachine;
		/// <summary>
		/// Not serialized to XML, so a loaded configuration keeps false here, though Equals still
		/// compares it.
		/// </summary>
		[XmlIgnore]
		public bool AllowMultipleJobServersOnSameMachine
		{
			get { return this.allowMultipleJobServersOnSameMachine; }
			set { this.allowMultipleJobServersOnSameMachine = value; }
		}
		
		/// <summary>
		/// Returns true only when a default port was filled in, telling the caller the
		/// configuration changed.
		/// </summary>
		public bool Update()
		{
			bool changed = false;
			
			if (WorkerDiscoveryPort == null)
			{
				var defaults = new StandaloneJobServerConfiguration();
				WorkerDiscoveryPort = defaults.DefaultDiscoveryPort;
				changed = true;
			}

			return changed;			
		}

		public object Clone()
		{
			// MemberwiseClone copies the ints, the bool and the string reference; the port is the
			// one mutable reference, so it is cloned separately.
			JobServerManagerConfiguration configuration = (JobServerManagerConfiguration)this.MemberwiseClone();

			if (this.workerDiscoveryPort != null)
			{
				configuration.workerDiscoveryPort = (MessagePort)this.workerDiscoveryPort.Clone();
			}

			return configuration;
		}

		/// <summary>
		/// Two null ports count as equal. A non-null port1 defers to MessagePort.Equals, including
		/// when port2 is null.
		/// </summary>
		private static bool EqualPort(MessagePort port1, MessagePort port2)
		{
			if (port1 == null)
			{
				return (port2 == null);
			}

			return port1.Equals(port2);
		}

		public bool Equals(JobServerManagerConfiguration other)
		{
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			if (other == null)
			{
				return false;
			}
			
			if (other.discoveryBroadcastIntervalInSeconds != this.discoveryBroadcastIntervalInSeconds) { return false; }

			if (other.registeredServerCheckIntervalInSeconds != this.registeredServerCheckIntervalInSeconds) { return false; }
			// Strings compare by value with !=, so equal addresses from separate instances match.
			if (other.discoveryBroadcastAddress != this.discoveryBroadcastAddress) { return false; }

			if (!EqualPort(other.workerDiscoveryPort, this.workerDiscoveryPort)) { return false; }

			if (other.allowMultipleJobServersOnSameMachine != this.allowMultipleJobServersOnSameMachine) { return false; }
			
			return true;
		}
	}
}
