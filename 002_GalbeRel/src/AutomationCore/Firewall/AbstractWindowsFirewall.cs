/*
 * Base for Windows Firewall access through the COM firewall manager. It finds the current profile
 * on demand and maps socket protocol types to firewall protocol codes, while subclasses do the
 * actual rule lookup, creation and removal. The public AddOpenPort and RemoveOpenPort first ask
 * the subclass for an existing rule on that protocol and port. So adding a port that is already
 * open succeeds without creating a rule, and removing one that is absent returns null. Enabled
 * uses the cached profile directly, so it depends on an earlier ServiceAvailable read having
 * returned true.
 */
using System;
using NetFwTypeLib;
using System.Collections.Generic;
using System.Net.Sockets;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Firewall
{
	/// <summary>
	/// Base class for the genuine Windows Firewall that implements
	/// IFirewall using the NetFirewall library.
	/// </summary>
	/// <threadsafety static="false" instance="false"/>
	internal abstract class AbstractWindowsFirewall : IFirewall
	{
		// Constructor ////////////////////////////////////////////////////////

		protected AbstractWindowsFirewall(INetFwMgr netFwMgr)
		{
			this.netFwMgr = netFwMgr;
		}

		// Protected helpers //////////////////////////////////////////////////

		/// <summary>
		/// Checks whether the firewall service is available and 
		/// whether the current firewall profile can be determined.
		/// </summary>
		/// <returns>true if the firewall profile could be determined; otherwise false</returns>
		private bool Initialize()
		{
			// With no manager there is no service, and no COM call is made.
			if (netFwMgr == null)
			{
				return false;
			}
            
			// COM errors while reading the policy or profile are swallowed; the profile then stays
			// null, Initialize reports false, and the next ServiceAvailable read tries again.
			try
			{
				INetFwPolicy netFwPolicy = netFwMgr.LocalPolicy;
				if (netFwPolicy != null)
				{
					NET_FW_PROFILE_TYPE_ currentProfileType = netFwMgr.CurrentProfileType;

					Logger.Information("Current firewall profile type : " + currentProfileType);

					// Cached for the object's lifetime, so later profile switches are not picked
					// up.
					netFwProfile = netFwPolicy.GetProfileByType(currentProfileType);
				}
			}
			catch (Exception)
			{
			}  

			return (netFwProfile != null);
		}

		protected INetFwMgr NetFwMgr
		{
			get { return netFwMgr; }
		}

		protected INetFwProfile NetFwProfile
		{
			get { return netFwProfile; }
		}
	
		protected static object CreateObjectFromProgID(string progID)
		{
            object result = null;
			try
			{	
				// A ProgID that is not registered is logged as information and gives null;
				// activation failures are logged as errors and also give null.
				Type type = Type.GetTypeFromProgID(progID);
				if (type != null)
				{
					result = Activator.CreateInstance(type);
				}
				else
				{
					Logger.Information("No type registered for progID '" + progID + "'");
				}
			}
			catch (Exception exception)
			{
				Logger.Error(exception);
			}

			return result;
		}

		protected static string GetProtocolName(NET_FW_IP_PROTOCOL_ protocol)
		{
			// Any code other than TCP is named UDP in log text.
			return protocol == NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP ? "TCP" : "UDP";
		}

		protected static NET_FW_IP_PROTOCOL_ GetProtocol(System.Net.Sockets.ProtocolType protocolType)
		{
			if (protocolType == ProtocolType.Tcp)
			{
				return NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
			}
			
			if (protocolType == ProtocolType.Udp)
			{
				return NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
			}

			// Only TCP and UDP map to firewall codes; any other protocol throws, and the exception
			// reaches callers of the public GetOpenPort, AddOpenPort and RemoveOpenPort.
			throw new ApplicationException("Unsupported protocol type " + protocolType);
		}

		protected abstract PortDescriptor GetOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port);
		
		// IFirewall //////////////////////////////////////////////////////////

		public bool ServiceAvailable
		{
			get
			{
				// Short-circuits: once a profile is cached, Initialize is not run again.
				return netFwProfile != null || Initialize();
			}
		}

		public bool Enabled
		{
			get
			{
				// Throws if no profile was resolved, so read ServiceAvailable first.
				return netFwProfile.FirewallEnabled;
			}
			set
			{
				netFwProfile.FirewallEnabled = value;
			}
		}

		public PortDescriptor GetOpenPort(System.Net.Sockets.ProtocolType protocolType, int port)
		{
			NET_FW_IP_PROTOCOL_ protocol = GetProtocol(protocolType);
			return GetOpenPort(protocol, port);
		}
		
		public abstract List<PortDescriptor> GetOpenPorts(String displayName);
		
		public bool AddOpenPort(ProtocolType protocolType, int port, string displayName)
		{
			NET_FW_IP_PROTOCOL_ protocol = GetProtocol(protocolType);

			// An existing rule always wins and is left as it is. For example, adding TCP 8080 as
			// "Agent" when a rule named "agent" exists logs "already open", while one named
			// "Other" logs a warning; both cases return true.
			PortDescriptor descriptor = GetOpenPort(protocol, port);
			if (descriptor != null)
			{
				// With a null display name, an already-open port returns true without logging.
				if (displayName != null)
				{	
					string protocolName = GetProtocolName(protocol);
					if (Strings.EqualsIgnoreCase(displayName,descriptor.Name))
					{
						Logger.Information(protocolName + " port '" + displayName + "' (" + port + ") already open");
					}
					else
					{
						Logger.Warning(protocolName + " port '" + displayName + "' (" + port + ") already open under different name '" + descriptor.Name + "'");
					}
				}
				return true;
			}

			// This calls the protected abstract overload that takes the firewall protocol code,
			// not this method again.
			bool result = AddOpenPort(protocol, port, displayName);
			if (result)
			{
				Logger.Information("Added Firewall Rule '" + displayName + "' (open " + GetProtocolName(protocol) + " port " + port + ")");
			}
			return result;
		}

		public PortDescriptor RemoveOpenPort(ProtocolType protocolType, int port)
		{
			NET_FW_IP_PROTOCOL_ protocol = GetProtocol(protocolType);

			// The descriptor is fetched before removal so its name can still be logged and
			// returned.
			PortDescriptor portDescriptor = GetOpenPort(protocol, port);
			if (portDescriptor != null)
			{
				if (RemoveOpenPort(protocol, port))
				{
					Logger.Information("Removed Firewall Rule '" + portDescriptor.Name + "' (open " + 
									   GetProtocolName(protocol) + " port " + port + ")");
					return portDescriptor;
				}
			}

			// Null when no rule existed or the subclass failed to remove it.
			return null;
		}

		public abstract bool IsApplicationEnabled(string applicationPath);

		public abstract bool AddApplication(string applicationPath, string displayName);
		
		public abstract bool RemoveApplication(string applicationPath);
		
		protected abstract bool AddOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port, string displayName);
		
		protected abstract bool RemoveOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port);

		// Member variables ///////////////////////////////////////////////////

		private INetFwMgr netFwMgr = null;

		private INetFwProfile netFwProfile = null;
	}
}
