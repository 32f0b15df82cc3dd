/*
 * Base class for Windows Firewall access through the NetFwTypeLib COM interfaces. A subclass
 * supplies the firewall manager and the protocol-specific port operations. This class looks up the
 * current firewall profile lazily and builds the ProtocolType-based port methods on top of those
 * operations. Adding and removing a port both check for an existing open port first and log the
 * result. ServiceAvailable must have returned true before Enabled is used, because the profile is
 * only fetched there.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

using NetFwTypeLib;
using GalbeRel.AutomationCore.Utilities;
using GalbeRel.AutomationCore.Logging;
using System.ServiceProcess;
using System.Xml.Serialization;

namespace GalbeRel.AutomationCore.Firewall
{
    /**
     * Windows Firewall implementation.
     */
    internal abstract class AbstractWindowsFirewall : IFirewall
    {
        private NetFwTypeLib.INetFwMgr netFwMgr;
        /// <summary>
        /// Null until Initialize succeeds.
        /// </summary>
        private NetFwTypeLib.INetFwProfile netFwProfile;

        public abstract List<PortDescriptor> GetOpenPorts(string displayName);

        public abstract bool IsApplicationEnabled(string applicationPath);

        public abstract bool AddApplication(string applicationPath, string displayName);

        public abstract bool RemoveApplication(string applicationPath);

        protected abstract bool AddOpenPort(NetFwTypeLib.NET_FW_IP_PROTOCOL_ protocol, int port, String displayName);

        protected abstract bool RemoveOpenPort(NetFwTypeLib.NET_FW_IP_PROTOCOL_ protocol, int port);

        protected abstract PortDescriptor GetOpenPort(NetFwTypeLib.NET_FW_IP_PROTOCOL_ protocol, int port);

        protected AbstractWindowsFirewall(NetFwTypeLib.INetFwMgr netFwMgr)
        {
            this.netFwMgr = netFwMgr;
        }

        /// <summary>
        /// Swallows any COM exception; the result only reports whether a profile for the current
        /// profile type was obtained.
        /// </summary>
        private bool Initialize()
        {
            if (this.netFwMgr == null)
            {
                return false;
            }
            try
            {
                INetFwPolicy netFwPolicy = this.netFwMgr.LocalPolicy;
                if (netFwPolicy != null)
                {
                    NET_FW_PROFILE_TYPE_ currentProfileTypes =  this.netFwMgr.CurrentProfileType;
                    Logger.Information("Current firewall profile type : " + currentProfileTypes);

                    this.netFwProfile = netFwPolicy.GetProfileByType(currentProfileTypes);
                }
            }
            catch (Exception)
            {
            }

            return this.netFwProfile != null;

        }

        protected INetFwMgr NetFwMgr
        {
            get { return this.netFwMgr; }
        }

        protected INetFwProfile NetFwProfile
        {
            get { return this.netFwProfile; }
        }


        public bool ServiceAvailable
        {
            get
            {
                if(this.netFwProfile != null)
                {
                    return true;
                }
                // Until a profile has been obtained, every call retries Initialize.
                return Initialize();
            }
        }

        public bool Enabled
        {
            get
            {
                // Reads the cached profile directly, so it throws NullReferenceException unless
                // ServiceAvailable has already returned true.
                return this.netFwProfile.FirewallEnabled;
            }
            set
            {
                this.netFwProfile.FirewallEnabled = value;
            }
        }

        /// <summary>
        /// Returns null when the ProgID is not registered or activation throws; both cases are
        /// logged.
        /// </summary>
        static protected object CreateObjectFromProgID(string progID)
        {
            object instance = null;
            try
            {
                Type t = Type.GetTypeFromProgID(progID);
                if (t != null)
                {
                    instance = Activator.CreateInstance(t);
                }
                else
                {
                    Logger.Information("No type registered for progID '" + progID + "'");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);                
            }

            return instance;
        }

        static protected string GetProtocolName(NetFwTypeLib.NET_FW_IP_PROTOCOL_ protocol)
        {
            // Any protocol other than TCP is named "UDP".
            if (protocol == NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
            {
                return "TCP";
            }
            else
            {
                return "UDP";
            }
        }

        static protected NetFwTypeLib.NET_FW_IP_PROTOCOL_ GetProtocol(ProtocolType protocolType)
        {

            if (protocolType == ProtocolType.Tcp)
            {
                return NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
            }
            else if (protocolType == ProtocolType.Udp)
            {
                return NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
            }
            // Only Tcp and Udp are supported; any other ProtocolType throws.
            throw new ApplicationException("Unsupported protocol type " + protocolType);
        }

        public PortDescriptor GetOpenPort(ProtocolType protocolType, int port)
        {
            NetFwTypeLib.NET_FW_IP_PROTOCOL_ protocol = GetProtocol(protocolType);

            return GetOpenPort(protocol, port);
        }

        public bool AddOpenPort(ProtocolType protocolType, int port, String displayName)
        {
            NetFwTypeLib.NET_FW_IP_PROTOCOL_ protocol = GetProtocol(protocolType);

            // An existing rule counts as success, and the name is compared only for logging.
            // Example: adding TCP 8080 as "Web" when it is open as "web" logs "already open",
            // while an existing name of "Proxy" logs a warning; both return true and leave the
            // rule unchanged.
            PortDescriptor portDescriptor = GetOpenPort(protocol, port);
            if (portDescriptor != null)
            {
                if (displayName != null)
                {
                    String protocolName = GetProtocolName(protocol);
                    if (Strings.EqualsIgnoreCase(displayName, portDescriptor.Name))
                    {
                        Logger.Information(protocolName + " port '" + displayName + "' (" + port + ") already open");
                    }
                    else
                    {
                        Logger.Warning(protocolName + " port '" + displayName + "' (" + port + ") already open under different name '" + portDescriptor.Name + "'");
                    }

                }

                return true;
            }

            bool success = AddOpenPort(protocol, port, displayName);

            if (success)
            {
                Logger.Information("Added Firewall Rule '" + displayName + "' (open " + GetProtocolName(protocol) + " port " + port + ")");
            }

            return success;
        }


        public PortDescriptor RemoveOpenPort(ProtocolType protocolType, int port)
        {
            NetFwTypeLib.NET_FW_IP_PROTOCOL_ protocol = GetProtocol(protocolType);

            // Returns the removed rule's descriptor, or null if the port was not open or removal
            // failed.
            PortDescriptor portDescriptor = GetOpenPort(protocol, port);

            if (portDescriptor != null)
            {
                if (RemoveOpenPort(protocol, port))
                {
                    Logger.Information("Removed Firewall Rule '" + portDescriptor.Name + "' (open " + GetProtocolName(protocol) + " port " + port + ")");
                    return portDescriptor;
                }
            }

            return null;
        }


    }
}
