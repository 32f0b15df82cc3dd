// Stand-in for the Windows Firewall COM interop types (namespace NetFwTypeLib, from hnetcfg.dll).
// No registry serves them and Mono has no COM: these declare only the members that
// GalbeRel.AutomationCore's Firewall/ calls. The objects come from Type.GetTypeFromProgID,
// which finds nothing here, so FirewallManager reports no firewall.
using System.Collections;

namespace NetFwTypeLib
{
	public enum NET_FW_IP_PROTOCOL_
	{
		NET_FW_IP_PROTOCOL_TCP = 6,
		NET_FW_IP_PROTOCOL_UDP = 17
	}

	public enum NET_FW_PROFILE_TYPE_
	{
	}

	public enum NET_FW_PROFILE_TYPE2_
	{
		NET_FW_PROFILE2_ALL = 2147483647
	}

	public enum NET_FW_ACTION_
	{
		NET_FW_ACTION_ALLOW = 1
	}

	public interface INetFwMgr
	{
		INetFwPolicy LocalPolicy { get; }
		NET_FW_PROFILE_TYPE_ CurrentProfileType { get; }
	}

	public interface INetFwPolicy
	{
		INetFwProfile GetProfileByType(NET_FW_PROFILE_TYPE_ profileType);
	}

	public interface INetFwProfile
	{
		bool FirewallEnabled { get; set; }
		INetFwAuthorizedApplications AuthorizedApplications { get; }
		INetFwOpenPorts GloballyOpenPorts { get; }
	}

	public interface INetFwAuthorizedApplications : IEnumerable
	{
		INetFwAuthorizedApplication Item(string imageFileName);
		void Add(INetFwAuthorizedApplication app);
		void Remove(string imageFileName);
	}

	public interface INetFwAuthorizedApplication
	{
		string ProcessImageFileName { get; set; }
		string Name { get; set; }
		bool Enabled { get; set; }
	}

	public interface INetFwOpenPorts : IEnumerable
	{
		INetFwOpenPort Item(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);
		void Add(INetFwOpenPort port);
		void Remove(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);
	}

	public interface INetFwOpenPort
	{
		int Port { get; set; }
		NET_FW_IP_PROTOCOL_ Protocol { get; set; }
		string Name { get; set; }
		bool Enabled { get; set; }
	}

	public interface INetFwPolicy2
	{
		INetFwRules Rules { get; }
	}

	public interface INetFwRules : IEnumerable
	{
		void Add(INetFwRule rule);
		void Remove(string name);
	}

	public interface INetFwRule
	{
		string Name { get; set; }
		string Description { get; set; }
		int Protocol { get; set; }
		string LocalPorts { get; set; }
		string InterfaceTypes { get; set; }
		bool Enabled { get; set; }
		int Profiles { get; set; }
		NET_FW_ACTION_ Action { get; set; }
	}
}
