/*
 * Declares a firewall contract covering service availability, an enabled switch, per-application
 * entries keyed by executable path, and open ports keyed by protocol and port number. Ports can
 * also be listed by display name, and removing one returns a PortDescriptor rather than a bool.
 */
using NetFwTypeLib;
using System.Collections.Generic;
using System.Net.Sockets;

namespace GalbeRel.AutomationCore.Firewall
{
    public interface IFirewall
    {
        bool ServiceAvailable { get; }
        bool Enabled { get; set; }
        bool IsApplicationEnabled(string applicationPath);
        bool AddApplication(string applicationPath, string displayName);
        bool RemoveApplication(string applicationPath);
        PortDescriptor GetOpenPort(ProtocolType protocolType, int port);
        List<PortDescriptor> GetOpenPorts(string displayName);
        bool AddOpenPort(ProtocolType protocolType, int port, string displayName);
        PortDescriptor RemoveOpenPort(ProtocolType protocolType, int port);
    }
}
