/*
 * Checks and sets up Windows Firewall rules that let the SSDP service (SSDPSRV inside svchost.exe,
 * UDP port 1900) through, using the firewall's COM policy object. Each method creates its own
 * HNetCfg.FwPolicy2 object by ProgID, so the methods keep no shared state and can be called in any
 * order. CheckRule reads the active profile mask and the rule list, and reports whether both an
 * inbound and an outbound SSDP allow rule are in force. SetRule turns on the two named SSDP rules
 * if they exist and adds whichever one is missing, and deleteRule removes them by name. Every
 * method except CheckNetworkLocation swallows exceptions instead of passing them to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetFwTypeLib;

namespace SmartShareRestart
{
    /// <summary>
    /// The class has only static methods and no fields, so callers use it without creating an
    /// instance.
    /// </summary>
    class csFWMgr
    {
        #region Public Methods

        /// <summary>
        /// 마지막으로 현재 PC가 접속된 프로파일을 가져옵니다.
        /// </summary>
        /// <returns></returns>
        public static int CheckNetworkLocation()
        {
            // This returns the raw CurrentProfileTypes bitmask, which can hold more than one
            // profile bit at once, for example 3 when the domain (1) and private (2) profiles are
            // both active. Nothing is caught here, so a failure to create the COM object reaches
            // the caller.
            Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
            INetFwPolicy2 _fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

            return _fwPolicy2.CurrentProfileTypes;
        }

        /// <summary>
        /// 방화벽 규칙에 Smart Share가 있는지 확인합니다.
        /// </summary>
        /// <returns></returns>
        public static bool CheckRule()
        {
            // The result starts as false, so a firewall that is on but lacks either SSDP rule
            // reports false.
            bool result = false;

            try
            {
                // Set Firewall rule for Smart Share
                Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
                INetFwPolicy2 _fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

                NET_FW_PROFILE_TYPE2_ fwCurrentProfiles;

                // The switch recognises only a mask with a single profile bit. A combined mask
                // such as 3 (domain 1 plus private 2) falls to default, and the public profile is
                // used. This choice only decides which profile's on/off flag is read below; rule
                // matching still uses the full mask.
                switch (_fwPolicy2.CurrentProfileTypes)
                {
                    case (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN:
                        fwCurrentProfiles = NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN;
                        break;
                    case (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE:
                        fwCurrentProfiles = NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE;
                        break;
                    case (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC:
                        fwCurrentProfiles = NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC;
                        break;
                    default:
                        fwCurrentProfiles = NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC;
                        break;
                }

                // When the chosen profile's flag is false, no rules are read and the method
                // reports true (the "Off" branch).
                if (_fwPolicy2[fwCurrentProfiles] == true)
                {
                    System.Collections.IEnumerator ie = _fwPolicy2.Rules.GetEnumerator();
                    INetFwRule fwRule;

                    // Both flags must be true for the result to be true; finding only one
                    // direction is not enough.
                    bool bFindSsdpIn = false;
                    bool bFindSsdpOut = false;
                    while (ie.MoveNext())
                    {
                        fwRule = (INetFwRule)ie.Current;

                        // A rule counts only if all of these hold: its application path contains
                        // svchost.exe in any case; its description, service name and remote ports
                        // are non-null; its service is SSDPSRV; and 1900 appears in its remote or
                        // local ports.
                        if (fwRule.ApplicationName != null)
                        {
                            if (fwRule.ApplicationName.ToLower().Contains("svchost.exe"))
                            {
                                if (fwRule.Description != null && fwRule.serviceName != null && fwRule.RemotePorts != null)
                                {
                                    if (fwRule.serviceName.ToUpper() == "SSDPSRV" && (fwRule.RemotePorts.Contains("1900") || fwRule.LocalPorts.Contains("1900")))
                                    {
                                        // The rule counts when its profiles are ALL or share a
                                        // profile with the active mask. Example: rule 5 with
                                        // current 1 counts, but rule 4 with current 3 does not.
                                        int CurrentProfilesBitMask = fwRule.Profiles & _fwPolicy2.CurrentProfileTypes;
                                        // Match for at least one profile.
                                        if ((fwRule.Profiles == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL) || (CurrentProfilesBitMask != 0))
                                        {
                                            // Rules that are disabled or that block traffic are
                                            // skipped. Such a rule neither sets nor clears a flag,
                                            // so an allow rule elsewhere in the list still counts.
                                            if (fwRule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW && fwRule.Enabled == true)
                                            {
                                                if (fwRule.Direction == NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN)
                                                    bFindSsdpIn = true;
                                                else if (fwRule.Direction == NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT)
                                                    bFindSsdpOut = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Scanning stops as soon as both directions are found, because later rules
                        // cannot change the result.
                        if (bFindSsdpIn && bFindSsdpOut)
                            break;
                    }

                    if (bFindSsdpIn && bFindSsdpOut)
                        result = true;
                }
                else
                {
                    // Off
                    result = true;
                }
            }
            catch (System.Exception)
            {
                // Any exception, whether from creating the policy object or from reading a rule
                // property, makes the method report false.
                result = false;
            }
            
            return result;
        }

        /// <summary>
        /// 방화벽 규칙을 설정합니다.
        /// </summary>
        public static void SetRule()
        {
            try
            {
                // Set Firewall rule for Smart Share
                Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
                INetFwPolicy2 _fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

                // The scan matches on the upper-cased rule name alone. Any existing SSDP-In or
                // SSDP-Out rule is forced to allow and enabled, whatever its ports, application or
                // profiles are.
                System.Collections.IEnumerator ie = _fwPolicy2.Rules.GetEnumerator();

                INetFwRule fwRule;

                bool bFindSsdpIn = false;
                bool bFindSsdpOut = false;
                while (ie.MoveNext())
                {
                    fwRule = (INetFwRule)ie.Current;

                    if (fwRule.Name.ToUpper() == "LGSS(SSDP-IN)")
                    {
                        fwRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        fwRule.Enabled = true;

                        bFindSsdpIn = true;
                    }
                    if (fwRule.Name.ToUpper() == "LGSS(SSDP-OUT)")
                    {
                        fwRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        fwRule.Enabled = true;

                        bFindSsdpOut = true;
                    }
                }

                // A rule is added only when no rule with that name was found, so calling SetRule
                // again does not add a second copy.
                INetFwRule rule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                if (!bFindSsdpIn)
                {
                    rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    // The path, the SSDPSRV service name, the port 1900 and the non-null
                    // description are the fields CheckRule tests. Changing any of them can make
                    // CheckRule stop recognising this rule.
                    rule.ApplicationName = System.Environment.SystemDirectory + "\\svchost.exe";
                    rule.Description = "Open Port(SSDP) for SELSALIO Smart Share DMC.";
                    rule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    rule.Enabled = true;
                    rule.Grouping = "LGSS(SSDP)";
                    rule.InterfaceTypes = "All";
                    rule.LocalAddresses = "*";
                    rule.Name = "LGSS(SSDP-In)";
                    rule.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
                    rule.RemoteAddresses = "*";
                    rule.LocalPorts = "1900";
                    rule.serviceName = "SSDPSRV";

                    _fwPolicy2.Rules.Add(rule);
                }

                // The outbound rule mirrors the inbound one, except that 1900 goes into
                // RemotePorts, which matches traffic sent to port 1900 on other hosts.
                INetFwRule rule2 = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                if (!bFindSsdpOut)
                {
                    rule2.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    rule2.ApplicationName = System.Environment.SystemDirectory + "\\svchost.exe";
                    rule2.Description = "Open Port(SSDP) for SELSALIO Smart Share DMC.";
                    rule2.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
                    rule2.Enabled = true;
                    rule2.Grouping = "LGSS(SSDP)";
                    rule2.InterfaceTypes = "All";
                    rule2.LocalAddresses = "*";
                    rule2.Name = "LGSS(SSDP-Out)";
                    rule2.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
                    rule2.RemoteAddresses = "*";
                    rule2.RemotePorts = "1900";
                    rule2.serviceName = "SSDPSRV";

                    _fwPolicy2.Rules.Add(rule2);

                }
            }
            catch (System.Exception)
            {

            }
        }


        /// <summary>
        /// 방화벽 규칙을 삭제합니다.
        /// </summary>
        private static void deleteRule()
        {
            try
            {
                // Get Firewall Object
                Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
                INetFwPolicy2 _fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

                // Only the SSDP-In and SSDP-Out names are matched, compared upper-cased, and each
                // match is removed by its name.
                System.Collections.IEnumerator ie = _fwPolicy2.Rules.GetEnumerator();

                while (ie.MoveNext())
                {
                    INetFwRule fwRule = (INetFwRule)ie.Current;

                    if (fwRule.Name.ToUpper() == "LGSS(SSDP-IN)" || fwRule.Name.ToUpper() == "LGSS(SSDP-OUT)")
                    {
                        // Errors are swallowed, so if an exception stops the loop, rules removed
                        // before that point stay removed.
                        _fwPolicy2.Rules.Remove(fwRule.Name);
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }
        #endregion
    }
}
