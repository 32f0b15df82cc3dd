/*
 * Implements the firewall operations on the INetFwPolicy2 rule collection. A port is found by
 * scanning the rules for an enabled allow rule with the same protocol whose LocalPorts list
 * contains the port. Ports are added as new allow rules and removed by rule name. Rule port lists
 * are comma-separated strings parsed by ToIntegerList, which yields an empty list for wildcards
 * and keywords. Application authorization is not offered and throws.
 */
using System;
using System.Collections.Generic;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;
using NetFwTypeLib;

namespace GalbeRel.AutomationCore.Firewall
{
    class WinAdvancedFirewall : AbstractWindowsFirewall
    {
        private INetFwPolicy2 netFwPolicy2;

        /// <summary>
        /// Returns null unless both the FwMgr and FwPolicy2 objects can be created; the manager
        /// uses that null to fall back to the older implementation.
        /// </summary>
        internal static WinAdvancedFirewall CreateInstance()
        {
            WinAdvancedFirewall firewall = null;

            var netFwMgr = (INetFwMgr)CreateObjectFromProgID("HNetCfg.FwMgr");
            if (netFwMgr != null)
            {
                var netFwPolicy2 = (INetFwPolicy2)CreateObjectFromProgID("HNetCfg.FwPolicy2");
                if (netFwPolicy2 != null)
                    firewall = new WinAdvancedFirewall(netFwMgr, netFwPolicy2);
            }

            return firewall;
        }

        private WinAdvancedFirewall(INetFwMgr netFwMgr, INetFwPolicy2 netFwPolicy2)
            : base(netFwMgr)
        {
            this.netFwPolicy2 = netFwPolicy2;

            Logger.Information("Found Windows Firewall with Advanced Security");
        }

        protected override PortDescriptor GetOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port)
        {
            PortDescriptor portDescriptor = null;

            try
            {
                var rules = netFwPolicy2.Rules;
                // The loop has no break, so when several rules open the same port the descriptor
                // carries the last rule's name.
                foreach (INetFwRule rule in rules)
                {
                    if (IsOpenPortRule(rule, protocol, port))
                        portDescriptor = new PortDescriptor(protocol, port, rule.Name);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return portDescriptor;
        }

        public override List<PortDescriptor> GetOpenPorts(string displayName)
        {
            var portDescriptors = new List<PortDescriptor>();

            try
            {
                var rules = netFwPolicy2.Rules;
                foreach (INetFwRule rule in rules)
                {
                    // Names are compared with Strings.EqualsIgnoreCase. A rule listing several
                    // ports contributes only its first, so LocalPorts "80,443" yields one
                    // descriptor for port 80. Rules whose ports are "*" or a keyword yield none.
                    if (IsAllowRule(rule) && Strings.EqualsIgnoreCase(displayName, rule.Name))
                    {
                        var ports = ToIntegerList(rule.LocalPorts);
                        if (ports.Count != 0)
                        {
                            // The rule's protocol number is cast to the COM enum, so a rule that
                            // is neither TCP nor UDP produces a descriptor with the default
                            // protocol.
                            var portDescriptor = new PortDescriptor((NET_FW_IP_PROTOCOL_)rule.Protocol, ports[0], rule.Name);
                            portDescriptors.Add(portDescriptor);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return portDescriptors;
        }

        /// <summary>
        /// Builds an enabled allow rule for this single port on all profiles and interface types.
        /// Nothing here looks for an existing rule first; RemoveOpenPorts in the manager is how
        /// callers clear older same-named ones.
        /// </summary>
        protected override bool AddOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port, string displayName)
        {
            try
            {
                var rule = (INetFwRule)CreateObjectFromProgID("HNetCfg.FWRule");
                rule.Name = displayName;
                rule.Description = "Allow incoming network traffic over port " + port + " for " + displayName;
                rule.Protocol = (int)protocol;
                rule.LocalPorts = port.ToString();
                rule.InterfaceTypes = "All";
                rule.Enabled = true;
                rule.Profiles = (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL;
                rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;

                netFwPolicy2.Rules.Add(rule);

                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return false;
        }

        protected override bool RemoveOpenPort(NET_FW_IP_PROTOCOL_ protocol, int port)
        {
            try
            {
                // Only the first matching rule is removed, by its name. The result is true
                // whenever no exception occurs, including when no rule matched.
                INetFwRule portRule = null;
                var rules = netFwPolicy2.Rules;
                foreach (INetFwRule rule in rules)
                {
                    if (IsOpenPortRule(rule, protocol, port))
                    {
                        portRule = rule;
                        break;
                    }
                }

                if (portRule != null)
                    rules.Remove(portRule.Name);

                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return false;
        }

        public override bool IsApplicationEnabled(string applicationPath)
        {
            throw new NotSupportedException();
        }

        public override bool AddApplication(string applicationPath, string displayName)
        {
            throw new NotSupportedException();
        }

        public override bool RemoveApplication(string applicationPath)
        {
            throw new NotSupportedException();
        }

        private static bool IsAllowRule(INetFwRule rule)
        {
            return rule.Enabled && rule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
        }

        private static bool IsOpenPortRule(INetFwRule rule, NET_FW_IP_PROTOCOL_ protocol, int port)
        {
            return IsAllowRule(rule) &&
                   rule.Protocol == (int)protocol &&
                   IsInList(rule.LocalPorts, port);
        }

        private static bool IsInList(string commaDelimitedList, int value)
        {
            var list = ToIntegerList(commaDelimitedList);

            return list.Contains(value);
        }

        /// <summary>
        /// Parses a comma-separated port string. A part that fails to convert, such as a range,
        /// stops parsing with a warning, and the numbers read so far are kept: "80,5000-5010" gives
        /// [80].
        /// </summary>
        private static List<int> ToIntegerList(string s)
        {
            var list = new List<int>();

            if (IsIntegerList(s))
            {
                try
                {
                    var splitted = s.Split(new[] {','});
                    foreach (var item in splitted)
                    {
                        var number = Convert.ToInt32(item);
                        list.Add(number);
                    }
                }
                catch 
                {
                    Logger.Warning("Cannot parse integer list : " + s);    
                }
            }

            return list;
        }

        /// <summary>
        /// Treats an empty string and the keywords *, RPC, RPC-EPMap and Teredo, in any case, as
        /// non-numeric; everything else is left to the parser.
        /// </summary>
        private static bool IsIntegerList(string s)
        {
            if (Strings.IsEmpty(s)
                || Strings.EqualsIgnoreCase(s, "*") || Strings.EqualsIgnoreCase(s, "RPC") || Strings.EqualsIgnoreCase(s, "RPC-EPMap") || Strings.EqualsIgnoreCase(s, "Teredo"))
                return false;

            return true;
        }
    }
}
