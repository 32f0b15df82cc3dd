/*
 * Fronts the Windows firewall through one IFirewall chosen at construction: the advanced-security
 * implementation when it can be created, otherwise the XP SP2 one, otherwise none. Public calls
 * first check that a firewall object exists and its service is available, most also that it is
 * enabled. When a check fails they return false, zero or an empty list instead of touching the
 * firewall. SafeAddOpenPort hands a port to a FirewallPortOpener, a BackgroundLoop that polls
 * until the service is reachable, optionally removes same-named ports, then adds the new one.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Threading;

namespace GalbeRel.AutomationCore.Firewall
{
    public class FirewallManager : Singleton<FirewallManager>
    {
        /// <summary>
        /// One opener is built per SafeAddOpenPort call; it keeps its own attempt count and calls
        /// back into the manager that created it.
        /// </summary>
        private class FirewallPortOpener : BackgroundLoop
        {
            private readonly FirewallManager firewallMgr;
            private readonly ProtocolType protocolType;
            private readonly int port;
            private readonly string name;
            private readonly bool cleanupOld;
            private readonly int maxNumRetries;

            private int retryCount;

            internal FirewallPortOpener(FirewallManager firewallMgr, ProtocolType protocolType, int port, string name, bool cleanupOld, int retryIntervalInSeconds, int maxNumRetries)
                : base(retryIntervalInSeconds)
            {
                this.firewallMgr = firewallMgr;
                this.protocolType = protocolType;
                this.port = port;
                this.name = name;
                this.cleanupOld = cleanupOld;
                this.maxNumRetries = maxNumRetries;

                retryCount = 0;
            }

            /// <summary>
            /// Returns true to ask for another attempt and false when finished. Once the service is
            /// reachable it cleans up if asked, adds the port, and counts as finished whatever
            /// AddOpenPort returns. Otherwise it counts a failed attempt: with maxNumRetries 3, the
            /// third failure makes retryCount 3 and returns false.
            /// </summary>
            protected override bool Action()
            {
                if (firewallMgr.FirewallAccessible)
                {
                    if (retryCount > 0)
                        Logger.Information("Firewall accessible after " + (retryCount + 1) + " retries");

                    if (cleanupOld)
                        firewallMgr.RemoveOpenPorts(name, protocolType, port);

                    firewallMgr.AddOpenPort(protocolType, port, name);

                    return false;
                }

                retryCount++;

                return retryCount < maxNumRetries;
            }
        }

        private IFirewall firewall;

        public FirewallManager()
        {
            try
            {
                // An exception while creating or querying either implementation ends in the catch
                // below and leaves firewall null, so every later call takes its fallback result.
                firewall = WinAdvancedFirewall.CreateInstance();
                if (firewall == null)
                    firewall = WinXPSP2Firewall.CreateInstance();

                if (FirewallAccessible)
                {
                    var state = firewall.Enabled ? "enabled" : "disabled";
                    Logger.Information("Firewall service available - firewall is " + state);
                }
                else
                {
                    Logger.Information("No Windows firewall found");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                firewall = null;
            }
        }

        private bool FirewallAccessible
        {
            get { return firewall != null && firewall.ServiceAvailable; }
        }

        public bool FirewallEnabled
        {
            get { return FirewallAccessible && firewall.Enabled; }
        }

        public bool IsAdvanced
        {
            get { return firewall is WinAdvancedFirewall; }
        }

        /// <summary>
        /// Returns the requested state when the service is reachable and false when it is not, so
        /// false alone does not tell a disable from an unreachable firewall. Nothing is written
        /// when the state already matches.
        /// </summary>
        public bool SetFirewallEnabled(bool enabled)
        {
            if (!FirewallAccessible)
                return false;

            if (FirewallEnabled == enabled)
                return enabled;

            firewall.Enabled = enabled;

            return enabled;
        }

        public bool IsPortOpen(ProtocolType protocolType, int port)
        {
            if (!FirewallEnabled)
                return false;

            var portDescriptor = firewall.GetOpenPort(protocolType, port);
            return portDescriptor != null;
        }

        public List<PortDescriptor> GetOpenPorts(string displayName)
        {
            return FirewallEnabled
                ? firewall.GetOpenPorts(displayName)
                   : new List<PortDescriptor>();
        }

        public bool AddOpenPort(ProtocolType protocolType, int port, string name)
        {
            if (!FirewallEnabled)
                return false;

            return firewall.AddOpenPort(protocolType, port, name);
        }

        public bool RemoveOpenPort(ProtocolType protocolType, int port)
        {
            if (!FirewallEnabled)
                return false;

            var removedPort = firewall.RemoveOpenPort(protocolType, port);

            return removedPort != null;
        }

        public int RemoveOpenPorts(string displayName, ProtocolType protocolType)
        {
            return RemoveOpenPorts(displayName, protocolType, -1);
        }

        /// <summary>
        /// Removes every open port with this display name and protocol except portToKeep. The
        /// overload above passes -1, which matches no real port, so all are removed. Example: TCP
        /// ports 80 and 8080 named "App" with portToKeep 8080 removes 80 and returns 1. Each
        /// removal is counted whether or not it succeeded.
        /// </summary>
        public int RemoveOpenPorts(string displayName, ProtocolType protocolType, int portToKeep)
        {
            if (!FirewallEnabled)
                return 0;

            var numRemoved = 0;

            var openPorts = firewall.GetOpenPorts(displayName);
            foreach (var openPort in openPorts)
            {
                if (openPort.ProtocolType.Equals(protocolType) && openPort.Port != portToKeep)
                {
                    Logger.Warning("Found different port with name '" + displayName + "' - cleaning up");
                    firewall.RemoveOpenPort(openPort.ProtocolType, openPort.Port);

                    numRemoved++;
                }
            }

            return numRemoved;
        }

        /// <summary>
        /// Returns at once and reports no result; the port is added later on the opener's loop. It
        /// only requires a firewall object, because the opener itself waits for the service.
        /// </summary>
        public void SafeAddOpenPort(ProtocolType protocolType, int port, string name, bool cleanupOld, int retryIntervalInSeconds, int maxNumRetries)
        {
            if (firewall == null)
                return;

            var opener = new FirewallPortOpener(this, protocolType, port, name, cleanupOld, retryIntervalInSeconds, maxNumRetries);

            opener.Start();
        }

        /// <summary>
        /// These application calls are forwarded unchanged; the advanced implementation throws
        /// NotSupportedException for them, and that exception reaches the caller.
        /// </summary>
        public bool IsApplicationEnabled(string applicationPath)
        {
            if (!FirewallEnabled)
                return false;

            return firewall.IsApplicationEnabled(applicationPath);
        }

        public bool AddApplication(string applicationPath, string displayName)
        {
            if (!FirewallEnabled)
                return false;

            return firewall.AddApplication(applicationPath, displayName);
        }

        public bool RemoveApplication(string applicationPath)
        {
            if (!FirewallEnabled)
                return false;

            return firewall.RemoveApplication(applicationPath);
        }
    }
}
