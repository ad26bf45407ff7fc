/*
 * Checks and creates Windows Firewall rules for SSDP, for an inbound TCP rule on port 2869, and
 * for inbound rules of the DMS and DMR executables, using the firewall's COM policy object. Each
 * method creates its own policy object, reads the active profile mask and walks the rule list, so
 * calls share no state and need no set order. CheckRule and CheckRule_DMSDMR only read rules. They
 * return true when the required allow rules are found, or when the chosen profile's flag is false.
 * SetRule and SetRule_DMSDMR enable the matching rules they find and add the missing ones. The
 * check methods turn exceptions into false, and the set methods return quietly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetFwTypeLib;
using Type = NetFwTypeLib.ComType; // the COM types by ProgID, or the in-memory firewall where there is no COM

namespace SmartShareRestart
{
    /// <summary>
    /// All members are static. Compared with an SSDP-only check, this class also requires the TCP
    /// 2869 rule, and it adds a separate check and setup for the DMS and DMR programs.
    /// </summary>
    public class csFWMgr_RS
    {


        #region Public Methods

        /// <summary>
        /// 마지막으로 현재 PC가 접속된 프로파일을 가져옵니다.
        /// </summary>
        /// <returns></returns>
        public static int CheckNetworkLocation()
        {
            // This returns the raw profile bitmask, which may hold several bits. Exceptions from
            // creating the policy object are not caught here.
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
            // The result stays false unless all three rules are found or the profile flag below is
            // false.
            bool result = false;

            try
            {
                // Set Firewall rule for Smart Share
                Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
                INetFwPolicy2 _fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

                NET_FW_PROFILE_TYPE2_ fwCurrentProfiles;

                // Only a mask with a single bit selects its own profile. A mask such as 5 (domain
                // 1 plus public 4) goes to default, and the public profile's flag decides whether
                // the rules are checked at all.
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

                // A false flag skips the scan and returns true, which is the "Off" case below.
                if (_fwPolicy2[fwCurrentProfiles] == true)
                {
                    System.Collections.IEnumerator ie = _fwPolicy2.Rules.GetEnumerator();
                    INetFwRule fwRule;

                    bool bFindSsdpIn = false;
                    bool bFindSsdpOut = false;
                    // This is the third requirement: an enabled inbound allow rule on TCP local
                    // port 2869 in the SSDP grouping.
                    bool bFindUpnpIn = false;
                    while (ie.MoveNext())
                    {
                        fwRule = (INetFwRule)ie.Current;

                        if (fwRule.ApplicationName != null)
                        {
                            // SSDP rules are recognised by svchost.exe in the application path,
                            // SSDPSRV as the service name and 1900 in either port list. The
                            // description, service name and remote ports must be non-null before
                            // these tests run.
                            if (fwRule.ApplicationName.ToLower().Contains("svchost.exe"))
                            {
                                if (fwRule.Description != null && fwRule.serviceName != null && fwRule.RemotePorts != null)
                                {
                                    if (fwRule.serviceName.ToUpper() == "SSDPSRV" && (fwRule.RemotePorts.Contains("1900") || fwRule.LocalPorts.Contains("1900")))
                                    {
                                        // This keeps only the current-profile bits of the rule.
                                        // The test below passes when any of them is left.
                                        // Example: rule 6 with current 2 gives 2, so the rule
                                        // is counted. Rule 4 with current 2 gives 0.
                                        int CurrentProfilesBitMask = fwRule.Profiles & _fwPolicy2.CurrentProfileTypes;
                                        // Match for at least one profile.
                                        if ((fwRule.Profiles == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL) || (CurrentProfilesBitMask != 0))
                                        {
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
                            else if (fwRule.ApplicationName.ToUpperInvariant().Contains("SYSTEM"))
                            {
                                // This branch is reached only for rules whose path lacks
                                // svchost.exe but contains SYSTEM in any case, such as the rule
                                // SetRule creates with application name System. Such a rule also
                                // needs a non-null description, local ports and grouping, 2869
                                // among its local ports, and a grouping equal, ignoring case, to
                                // the string SetRule writes.
                                if (fwRule.Description != null && fwRule.LocalPorts != null && fwRule.Grouping != null)
                                {
                                    if (fwRule.LocalPorts.Contains("2869") && fwRule.Grouping.ToUpperInvariant() == "LGSS(SSDP)" )
                                    {
                                        // The profile test is the same as for SSDP: the rule's
                                        // profiles are ALL, or share a bit with the current mask.
                                        // For example, rule 2 with current mask 3 gives 2, so the
                                        // rule counts.
                                        int CurrentProfilesBitMask = fwRule.Profiles & _fwPolicy2.CurrentProfileTypes;
                                        // Match for at least one profile.
                                        if ((fwRule.Profiles == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL) || (CurrentProfilesBitMask != 0))
                                        {
                                            if (fwRule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW && fwRule.Enabled == true)
                                            {
                                                // Only the inbound direction is tracked; an outbound
                                                // allow rule on 2869 sets nothing.
                                                if (fwRule.Direction == NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN)
                                                    bFindUpnpIn = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Scanning stops once all three flags are set.
                        if (bFindSsdpIn && bFindSsdpOut && bFindUpnpIn)
                            break;
                    }

                    if (bFindSsdpIn && bFindSsdpOut && bFindUpnpIn)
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
                // Any exception while reading the policy or a rule makes the check report false.
                result = false;
            }
            
            return result;
        }

        /// <summary>
        /// 방화벽 규칙에 Smart Share가 있는지 확인합니다.
        /// </summary>
        /// <returns></returns>
        public static bool CheckRule_DMSDMR()
        {
            bool result = false;

            // The four flags cover DMS and DMR, each over UDP and over TCP. bfind_Blocked records
            // any matching rule for the current profiles that is not an enabled allow rule.
            bool bfind_DMS_in_UDP = false;
            bool bfind_DMR_in_UDP = false;
            bool bfind_DMS_in_TCP = false;
            bool bfind_DMR_in_TCP = false;
            bool bfind_Blocked = false;

            try
            {
                // Set Firewall rule for Smart Share
                Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
                INetFwPolicy2 _fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

                NET_FW_PROFILE_TYPE2_ fwCurrentProfiles;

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

                // If the chosen profile's flag is false, the method returns true without looking
                // at any rules.
                if (_fwPolicy2[fwCurrentProfiles] == true)
                {
                    System.Collections.IEnumerator ie = _fwPolicy2.Rules.GetEnumerator();

                    while (ie.MoveNext())
                    {
                        INetFwRule fwRule = (INetFwRule)ie.Current;

                        // A rule is matched first by name, ignoring case, and then by its full
                        // application path, also ignoring case. The path is the parent of the
                        // startup folder plus the DMS subfolder and executable. For example, a
                        // startup path of C:\App\Bin gives a path under C:\App\DMS. A rule with
                        // this name but a null application name throws, and the catch then returns
                        // false.
                        if (fwRule.Name.ToUpperInvariant() == ("SmartShare DMS").ToUpperInvariant())
                        {
                            if (fwRule.ApplicationName.ToUpperInvariant() == (System.IO.Directory.GetParent(System.Windows.Forms.Application.StartupPath).FullName + "\\DMS\\SmartShareDMS.exe").ToUpperInvariant())
                            {
                                int CurrentProfilesBitMask = fwRule.Profiles & _fwPolicy2.CurrentProfileTypes;
                                // Match for at least one profile.
                                if ((fwRule.Profiles == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL) || (CurrentProfilesBitMask != 0))
                                {
                                    // A matching rule for the current profiles that is disabled or
                                    // blocking sets bfind_Blocked. That vetoes the result even if
                                    // other rules allow both protocols. Rules limited to other
                                    // profiles are ignored entirely.
                                    if (fwRule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW && fwRule.Enabled == true)
                                    {
                                        // UDP and TCP are tested separately. A rule set to any
                                        // other protocol value passes the allow test but sets
                                        // neither flag.
                                        if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                                            bfind_DMS_in_UDP = true;
                                        if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                                            bfind_DMS_in_TCP = true;
                                    }
                                    else
                                    {
                                        bfind_Blocked = true;
                                    }
                                }
                            }
                        }

                        if (fwRule.Name.ToUpperInvariant() == ("SmartShare DMR").ToUpperInvariant())
                        {
                            if (fwRule.ApplicationName.ToUpperInvariant() == (System.IO.Directory.GetParent(System.Windows.Forms.Application.StartupPath).FullName + "\\DMR\\SmartShareDMR.exe").ToUpperInvariant())
                            {
                                int CurrentProfilesBitMask = fwRule.Profiles & _fwPolicy2.CurrentProfileTypes;
                                // Match for at least one profile.
                                if ((fwRule.Profiles == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL) || (CurrentProfilesBitMask != 0))
                                {
                                    if (fwRule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW && fwRule.Enabled == true)
                                    {
                                        if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                                            bfind_DMR_in_UDP = true;
                                        if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                                            bfind_DMR_in_TCP = true;
                                    }
                                    else
                                    {
                                        bfind_Blocked = true;
                                    }
                                }
                            }
                        }
                    }

                    // Example: DMS has UDP and TCP allow rules, but DMR has only a UDP one.
                    // bfind_DMR_in_TCP stays false, so the result is false. A single disabled DMS
                    // rule for the current profile also gives false.
                    if (bfind_Blocked == false 
                        && bfind_DMS_in_UDP == true && bfind_DMR_in_UDP == true
                       && bfind_DMS_in_TCP == true && bfind_DMR_in_TCP == true)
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
                // Exceptions, including a null rule name or application path on a compared rule,
                // make the check report false.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// 방화벽 규칙을 설정합니다.
        /// </summary>
        public static void SetRule_DMSDMR()
        {
            try
            {
                // An "in" flag means a rule with that name and path covering a current profile was
                // found, and it has been switched to allow and enabled. An "out" flag means such a
                // rule exists, but only for other profiles.
                bool binclude_DMS_in_UDP = false;
                bool binclude_DMS_out_UDP = false;
                bool binclude_DMR_in_UDP = false;
                bool binclude_DMR_out_UDP = false;
                bool binclude_DMS_in_TCP = false;
                bool binclude_DMS_out_TCP = false;
                bool binclude_DMR_in_TCP = false;
                bool binclude_DMR_out_TCP = false;

                // Add Firewall rule for Smart Share
                Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
                INetFwPolicy2 _fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

                // Existing rules are changed in place during the scan. An exception stops the
                // method, keeping the changes made so far and skipping every addition below.
                System.Collections.IEnumerator ie = _fwPolicy2.Rules.GetEnumerator();

                while (ie.MoveNext())
                {
                    INetFwRule fwRule = (INetFwRule)ie.Current;

                    if (fwRule.Name.ToUpperInvariant() == ("SmartShare DMS").ToUpperInvariant())
                    {
                        if (fwRule.ApplicationName.ToUpperInvariant() == (System.IO.Directory.GetParent(System.Windows.Forms.Application.StartupPath).FullName + "\\DMS\\SmartShareDMS.exe").ToUpperInvariant())
                        {
                            // The profile test is the same as in CheckRule_DMSDMR: ALL, or any bit
                            // shared with the current mask.
                            int CurrentProfilesBitMask = fwRule.Profiles & _fwPolicy2.CurrentProfileTypes;
                            // Match for at least one profile.
                            if ((fwRule.Profiles == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL) || (CurrentProfilesBitMask != 0))
                            {
                                fwRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                                fwRule.Enabled = true;

                                if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                                    binclude_DMS_in_UDP = true;
                                if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                                    binclude_DMS_in_TCP = true;
                            }
                            else
                            {
                                // This is reached for rules limited to profiles outside the
                                // current mask. For example, rule 4 (public) with current mask 3
                                // sets the out flag for its protocol.
                                if (fwRule.Profiles != (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL)
                                {
                                    if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                                        binclude_DMS_out_UDP = true;
                                    if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                                        binclude_DMS_out_TCP = true;
                                }
                            }
                        }
                    }

                    if (fwRule.Name.ToUpperInvariant() == ("SmartShare DMR").ToUpperInvariant())
                    {
                        if (fwRule.ApplicationName.ToUpperInvariant() == (System.IO.Directory.GetParent(System.Windows.Forms.Application.StartupPath).FullName + "\\DMR\\SmartShareDMR.exe").ToUpperInvariant())
                        {
                            int CurrentProfilesBitMask = fwRule.Profiles & _fwPolicy2.CurrentProfileTypes;
                            // Match for at least one profile.
                            if ((fwRule.Profiles == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL) || (CurrentProfilesBitMask != 0))  
                            {
                                fwRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                                fwRule.Enabled = true;

                                if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                                    binclude_DMR_in_UDP = true;
                                if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                                    binclude_DMR_in_TCP = true;
                            }
                            else
                            {
                                if (fwRule.Profiles != (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL)
                                {
                                    if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                                        binclude_DMR_out_UDP = true;
                                    if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                                        binclude_DMR_out_TCP = true;
                                }
                            }
                        }
                    }
                }

                // If no DMS UDP rule covers the current profiles, a new one is added. The new rule
                // gets only action, path, inbound direction, enabled, name and protocol;
                // everything else keeps the rule object's defaults.
                if (!binclude_DMS_in_UDP)
                {
                    // DMS
                    INetFwRule rule1 = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                    rule1.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    rule1.ApplicationName = System.IO.Directory.GetParent(System.Windows.Forms.Application.StartupPath).FullName + "\\DMS\\SmartShareDMS.exe";
                    rule1.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    rule1.Enabled = true;
                    rule1.Name = "SmartShare DMS";
                    rule1.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;

                    // When the only DMS UDP rule is for other profiles, the new rule is limited to
                    // the current mask. Example: an existing rule for profile 4 with current mask
                    // 2 leaves the old rule untouched and adds one with Profiles 2.
                    if (binclude_DMS_out_UDP )
                        rule1.Profiles = _fwPolicy2.CurrentProfileTypes;
                    
                    // 추가
                    _fwPolicy2.Rules.Add(rule1); 
                }

                // TCP gets its own rule with the same name, so several rules can share the DMS
                // name. The checks match each of them by name and path.
                if (!binclude_DMS_in_TCP)
                {
                    // DMS
                    INetFwRule rule1 = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                    rule1.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    rule1.ApplicationName = System.IO.Directory.GetParent(System.Windows.Forms.Application.StartupPath).FullName + "\\DMS\\SmartShareDMS.exe";
                    rule1.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    rule1.Enabled = true;
                    rule1.Name = "SmartShare DMS";
                    rule1.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;

                    if (binclude_DMS_out_TCP)
                        rule1.Profiles = _fwPolicy2.CurrentProfileTypes;
                    
                    // 추가
                    _fwPolicy2.Rules.Add(rule1); 
                }

                // The DMR rules follow the same pattern as DMS, using the DMR subfolder path and
                // the DMR out flags to decide whether to limit Profiles.
                if (!binclude_DMR_in_UDP)
                {
                    // DMR
                    INetFwRule rule2 = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                    rule2.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    rule2.ApplicationName = System.IO.Directory.GetParent(System.Windows.Forms.Application.StartupPath).FullName + "\\DMR\\SmartShareDMR.exe";
                    rule2.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    rule2.Enabled = true;
                    rule2.Name = "SmartShare DMR";
                    rule2.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
                    
                    if (binclude_DMR_out_UDP)
                        rule2.Profiles = _fwPolicy2.CurrentProfileTypes;

                    // 추가
                    _fwPolicy2.Rules.Add(rule2);
                }

                // After this block, both programs have a current-profile rule for each protocol,
                // unless an exception stopped the method earlier.
                if (!binclude_DMR_in_TCP)
                {
                    // DMR
                    INetFwRule rule2 = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                    rule2.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    rule2.ApplicationName = System.IO.Directory.GetParent(System.Windows.Forms.Application.StartupPath).FullName + "\\DMR\\SmartShareDMR.exe";
                    rule2.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    rule2.Enabled = true;
                    rule2.Name = "SmartShare DMR";
                    rule2.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;

                    if (binclude_DMR_out_TCP)
                        rule2.Profiles = _fwPolicy2.CurrentProfileTypes;

                    // 추가
                    _fwPolicy2.Rules.Add(rule2); 
                }
            }
            catch (System.Exception)
            {

            }
        }
        
        
        /// <summary>
        /// 방화벽 규칙을 설정합니다. (유,무선 겸용)
        /// </summary>
        public static void SetRule()
        {
            try
            {
                // Set Firewall rule for Smart Share
                Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
                INetFwPolicy2 _fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

                System.Collections.IEnumerator ie = _fwPolicy2.Rules.GetEnumerator();

                INetFwRule fwRule;

                // Three named rules are looked for by upper-cased name. Each one found is forced
                // to allow and enabled, whatever its ports, application or profiles, and only the
                // names not found are added below.
                bool bFindSsdpIn = false;
                bool bFindSsdpOut = false;
                bool bFindUpnpIn = false;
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
                    if (fwRule.Name.ToUpper() == "LGSS(UPNP-IN)")
                    {
                        fwRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        fwRule.Enabled = true;

                        bFindUpnpIn = true;
                    }
                }

                // The fields of each added rule are what CheckRule matches on. Changing the path,
                // service name, port, description or grouping can make CheckRule report false even
                // after SetRule has run.
                INetFwRule rule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                if (!bFindSsdpIn)
                {
                    rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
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

                // The outbound SSDP rule uses RemotePorts 1900, which is the port list CheckRule
                // can match for outbound traffic.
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

                // The application name System and TCP local port 2869 send this rule into
                // CheckRule's second branch. That branch also needs the grouping to stay equal to
                // the SSDP group and the description to be non-null. Unlike the SSDP rules, remote
                // addresses are limited to LocalSubnet.
                INetFwRule rule3 = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                if (!bFindUpnpIn)
                {
                    rule3.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    rule3.ApplicationName = "System";
                    rule3.Description = "Open Port(SSDP) for SELSALIO Smart Share";
                    rule3.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    rule3.Enabled = true;
                    rule3.Grouping = "LGSS(SSDP)";
                    rule3.InterfaceTypes = "All";
                    rule3.LocalAddresses = "*";
                    rule3.Name = "LGSS(UPnP-In)";
                    rule3.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
                    rule3.RemoteAddresses = "LocalSubnet";
                    rule3.LocalPorts = "2869";

                    _fwPolicy2.Rules.Add(rule3);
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

                // Only the SSDP-In and SSDP-Out names are removed. The UPnP-In rule that SetRule
                // adds is left in place.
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
