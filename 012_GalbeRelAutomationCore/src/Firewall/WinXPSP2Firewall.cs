/*
 * Implements the firewall operations on the older profile API reached through NetFwProfile. Ports
 * live in GloballyOpenPorts, keyed by port number and protocol, and applications in
 * AuthorizedApplications, keyed by executable path. Each method catches its own exceptions, logs
 * them as warnings and returns false, null or an empty list. Callers therefore see failure only
 * through return values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using NetFwTypeLib;

namespace GalbeRel.AutomationCore.Firewall
{
    class WinXPSP2Firewall : AbstractWindowsFirewall
    {
        /// <summary>
        /// Returns null when the FwMgr object cannot be created, which leaves the manager with no
        /// firewall.
        /// </summary>
        internal static WinXPSP2Firewall CreateInstance()
        {
            WinXPSP2Firewall firewall = null;

            var netFwMgr = (INetFwMgr)CreateObjectFromProgID("HNetCfg.FwMgr");
            if (netFwMgr != null)
                firewall = new WinXPSP2Firewall(netFwMgr);

            return firewall;
        }

        private WinXPSP2Firewall(INetFwMgr netFwMgr)
            : base(netFwMgr)
        {
            Logger.Information("Found Windows XP SP2 Firewall");
        }
        
        /// <summary>
        /// True only for a listed and enabled entry. A FileNotFoundException from the lookup is
        /// swallowed without a warning and, like any other failure, gives false.
        /// </summary>
        public override bool IsApplicationEnabled(string applicationPath)
        {
            if (Strings.IsEmpty(applicationPath))
                return false;

            try
            {
                var authorizedApplications = NetFwProfile.AuthorizedApplications;
                var authorizedApplication = authorizedApplications.Item(applicationPath);

                return authorizedApplication.Enabled;
            }
            catch (FileNotFoundException) { }
            catch (Exception e)
            {
                Logger.Warning(e.ToString());
            }

            return false;
        }

        public override bool AddApplication(string applicationPath, string displayName)
        {
            if (Strings.IsEmpty(applicationPath))
            {
                Logger.Warning("No application path specified");
                return false;
            }

            if (Strings.IsEmpty(displayName))
            {
                Logger.Warning("No display name specified");
                return false;
            }

            // An entry that is already enabled counts as success without writing. One that is
            // listed but disabled goes on to the Add call.
            if (IsApplicationEnabled(applicationPath))
                return true;

            try
            {
                var authorizedApplication = (INetFwAuthorizedApplication)CreateObjectFromProgID("HNetCfg.FwAuthorizedApplication");
                if (authorizedApplication != null)
                {
                    authorizedApplication.ProcessImageFileName = applicationPath;
                    authorizedApplication.Name = displayName;

                    var authorizedApplications = NetFwProfile.AuthorizedApplications;
                    authorizedApplications.Add(authorizedApplication);

                    return true;
                }
                else
                    Logger.Warning("Couldn't instantiate 'HNetCfg.FwAuthorizedApplication'");
            }
            catch (Exception e)
            {
                Logger.Warning(e.ToString());
            }

            return false;
        }

        public override bool RemoveApplication(string applicationPath)
        {
            // Only an enabled entry is removed; a listed but disabled application makes this
            // return false and stays in the list.
            if (!IsApplicationEnabled(applicationPath))
                return false;

            try
            {
                var authorizedApplications = NetFwProfile.AuthorizedApplications;
                authorizedApplications.Remove(applicationPath);

                return true;
            }
            catch (Exception e)
            {
                Logger.Warning(e.ToString());
            }

            return false;
        }

        public override List<PortDescriptor> GetOpenPorts(string displayName)
        {
            var portDescriptors = new List<PortDescriptor>();

            try
            {
                var openPorts = NetFwProfile.GloballyOpenPorts;
                if (openPorts != null)
                {
                    foreach (INetFwOpenPort openPort in openPorts)
                    {
                        // The name match is exact and case-sensitive, unlike the advanced
                        // implementation, and disabled ports are left out. A null displayName
                        // throws here when any port exists, and the catch then returns the empty
                        // list.
                        if (openPort.Enabled && displayName.Equals(openPort.Name))
                            portDescriptors.Add(new PortDescriptor(openPort.Protocol, openPort.Port, openPort.Name));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warning(e.ToString());
            }

            return portDescriptors;
        }

        /// <summary>
        /// Only port, protocol and name are set; other properties keep whatever the new COM object
        /// starts with. No existing entry is looked for first.
        /// </summary>
        protected override bool AddOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port, string displayName)
        {
            try
            {
                var openPorts = NetFwProfile.GloballyOpenPorts;
                var openPort = (INetFwOpenPort)CreateObjectFromProgID("HNetCfg.FWOpenPort");
                if (openPort == null)
                    return false;

                openPort.Port = port;
                openPort.Protocol = protocol;
                openPort.Name = displayName;

                openPorts.Add(openPort);

                return true;
            }
            catch (Exception e)
            {
                Logger.Warning(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Removes by port and protocol regardless of name, and returns true whenever no exception
        /// occurs.
        /// </summary>
        protected override bool RemoveOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port)
        {
            try
            {
                var ports = NetFwProfile.GloballyOpenPorts;
                ports.Remove(port, protocol);

                return true;
            }
            catch (Exception e)
            {
                Logger.Warning(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// A FileNotFoundException from the lookup returns null without a warning; an entry that is
        /// found but disabled also gives null.
        /// </summary>
        protected override PortDescriptor GetOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port)
        {
            try
            {
                var openPorts = NetFwProfile.GloballyOpenPorts;
                var openPort = openPorts.Item(port, protocol);
                if (openPort != null && openPort.Enabled)
                    return new PortDescriptor(openPort.Protocol, openPort.Port, openPort.Name);
            }
            catch (FileNotFoundException) { }
            catch (Exception e)
            {
                Logger.Warning(e.ToString());
            }
            return null;
        }
    }
}
