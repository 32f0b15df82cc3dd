/*
 * Manages inbound allow rules through the Windows Firewall COM policy object INetFwPolicy2, on top
 * of AbstractWindowsFirewall, which receives the older INetFwMgr. CreateInstance builds both COM
 * objects and yields null when either cannot be created. Lookups walk every rule in
 * netFwPolicy2.Rules and keep only enabled allow rules whose protocol matches and whose LocalPorts
 * string, parsed as a comma-separated integer list, contains the port. Adding creates one rule per
 * port that applies to all profiles and interface types. Removal deletes by the name of the first
 * matching rule. COM errors are logged and turned into null, an empty list or false.
 */
using System;
using System.Collections.Generic;
using NetFwTypeLib;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore.Firewall {
    internal class WinAdvancedFirewall : AbstractWindowsFirewall  {
        private INetFwPolicy2 netFwPolicy2;

        #region Constructors

        /// <summary>
        /// Both ProgIDs must yield an object; if either gives null, no instance is built and the
        /// caller receives null.
        /// </summary>
        internal static WinAdvancedFirewall CreateInstance() {
            WinAdvancedFirewall waf = null;
            INetFwMgr fwMgr = (INetFwMgr) CreateObjectFromProgID("HNetCfg.FwMgr");
            if (fwMgr != null) {
                INetFwPolicy2 fwPolicy2 = (INetFwPolicy2) CreateObjectFromProgID("HNetCfg.FwPolicy2");
                if (fwPolicy2 != null) {
                    waf = new WinAdvancedFirewall(fwMgr, fwPolicy2);
                }
            }
            return waf;
        }

        private WinAdvancedFirewall(INetFwMgr netFwMgr, INetFwPolicy2 netFwPolicy2)
            : base(netFwMgr) {
            this.netFwPolicy2 = netFwPolicy2;
            Logger.Information("Found Windows Firewall with Advanced Security");
        }

        #endregion

        protected override PortDescriptor GetOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port) {
            PortDescriptor pd = null;
            try {
                INetFwRules fwRules = netFwPolicy2.Rules;
                // There is no break, so when several rules open the port, the descriptor carries
                // the name of the last match.
                foreach (INetFwRule fwRule in fwRules) {
                    if (IsOpenPortRule(fwRule, protocol, port)) {
                        pd = new PortDescriptor(protocol, port, fwRule.Name);
                    }
                }
            } catch (Exception x) {
                Logger.Error(x);
            }
            return pd;
        }
        public override List<PortDescriptor> GetOpenPorts(string displayName) {
            List<PortDescriptor> pds = new List<PortDescriptor>();
            try {
                INetFwRules fwRules = netFwPolicy2.Rules;
                foreach (INetFwRule fwRule in fwRules) {
                    // The name match trims and ignores case, so " MyApp " matches "myapp".
                    if (IsAllowRule(fwRule) && Strings.EqualsIgnoreCase(displayName, fwRule.Name)) {
                        // Only the first listed port is reported, so "80,443" yields one
                        // descriptor for 80; a rule with "*" or another non-integer list yields
                        // none.
                        List<int> ports = ToIntegerList(fwRule.LocalPorts);
                        if (ports.Count > 0) {
                            PortDescriptor pd = new PortDescriptor(
                                (NET_FW_IP_PROTOCOL_) fwRule.Protocol,
                                ports[0],
                                fwRule.Name);
                            pds.Add(pd);
                        }
                    }
                }
            } catch (Exception x) {
                Logger.Error(x);
            }
            return pds;
        }
        protected override bool AddOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port, string displayName) {
            try {
                INetFwRule fwRule = (INetFwRule) CreateObjectFromProgID("HNetCfg.FWRule");
                fwRule.Name = displayName;
                fwRule.Description = "Allow incoming network traffic over port " + port +
                    " for " + displayName;
                fwRule.Protocol = (int) protocol;
                fwRule.LocalPorts = port.ToString();
                // "All" interface types together with NET_FW_PROFILE2_ALL make the rule apply on
                // every network type and profile.
                fwRule.InterfaceTypes = "All";
                fwRule.Enabled = true;
                fwRule.Profiles = (int) NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL;
                fwRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                netFwPolicy2.Rules.Add(fwRule);
                return true;
            } catch (Exception x) {
                Logger.Error(x);
            }
            return false;
        }

        protected override bool RemoveOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port) {
            try {
                INetFwRule fwRule = null;
                INetFwRules fwRules = netFwPolicy2.Rules;
                foreach (INetFwRule fwr in fwRules) {
                    // Stops at the first enabled allow rule that covers the protocol and port;
                    // other matching rules stay in place.
                    if (IsOpenPortRule(fwr, protocol, port)) {
                        fwRule = fwr;
                        break;
                    }
                }
                if (fwRule != null) {
                    fwRules.Remove(fwRule.Name);
                }
                // True is also returned when no rule matched, so the result means only that no COM
                // error occurred.
                return true;
            } catch (Exception x) {
                Logger.Error(x);
                return false;
            }
        }

        #region Private methods

        private static bool IsAllowRule(INetFwRule rule) {
            // Disabled rules and block rules never count as opening a port.
            if (!rule.Enabled || rule.Action != NET_FW_ACTION_.NET_FW_ACTION_ALLOW) {
                return false;
            }
            return true;
        }
        private static bool IsOpenPortRule(INetFwRule rule, NET_FW_IP_PROTOCOL_ protocol, int port) {
            return IsAllowRule(rule) && (rule.Protocol == (int) protocol) &&
                IsInList(rule.LocalPorts, port);
        }
        private static bool IsInList(string commaDelimitedList, int value) {
            List<int> integers = ToIntegerList(commaDelimitedList);
            return integers.Contains(value);
        }
        /// <summary>
        /// Parsing stops at the first entry that is not an integer, and the entries read so far are
        /// kept; for example, "80,90-95" gives [80] and logs a warning.
        /// </summary>
        private static List<int> ToIntegerList(string s) {
            List<int> integers = new List<int>();
            if (IsIntegerList(s)) {
                try {
                    string[] values = s.Split(',');
                    foreach (string value in values) {
                        int i = Convert.ToInt32(value);
                        integers.Add(i);
                    }
                } catch {
                    Logger.Warning("Cannot parse integer list : " + s);
                }
            }
            return integers;
        }
        /// <summary>
        /// Empty input and the firewall keywords "*", "RPC", "RPC-EPMap" and "Teredo" are rejected
        /// before parsing, so they give an empty list.
        /// </summary>
        private static bool IsIntegerList(string s) {
            if (Strings.IsEmpty(s) ||
                Strings.EqualsIgnoreCase(s, "*") ||
                Strings.EqualsIgnoreCase(s, "RPC") ||
                Strings.EqualsIgnoreCase(s, "RPC-EPMap") ||
                Strings.EqualsIgnoreCase(s, "Teredo")) {
                return false;
            }
            return true;
        }

        #endregion
    }
}
