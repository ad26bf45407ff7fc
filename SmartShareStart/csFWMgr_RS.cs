/*
 * Reads and edits Windows Firewall rules through the HNetCfg.FwPolicy2 COM policy so that SSDP on
 * port 1900, UPnP on TCP 2869, and UDP and TCP traffic for the executables under the DMS and DMR
 * subfolders of the application directory can pass. CheckRule and CheckRule_DMSDMR walk the rule
 * collection and return true only when every needed allow rule is enabled for an active profile,
 * or when the firewall is off for the profile they pick. SetRule and SetRule_DMSDMR walk it the
 * same way, enable the rules they find and add the ones that are missing. Each method creates its
 * own policy object, so no state is shared. Failures make the checks return false and are
 * swallowed by the setters.
 */
using System.IO.Compression;
using System.Management;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Net.Sockets;
using System.Timers;
using System.Windows.Forms;

// Firewall Policy COM-object Used to Manage Firewall Rules to allow UPnP Traffic to connect/disconnect to/from devices
using NetFwTypeLib;
using Type = NetFwTypeLib.ComType; // the COM types by ProgID, or the in-memory firewall where there is no COM

namespace SmartShareStart
{
    /// <summary>
    /// Has no fields and only static methods, and every call reads the live rule collection afresh,
    /// so a check run after a setter sees the rules as the setter left them.
    /// </summary>
    public class csFWMgr_RS
    {
        #region ########## Firewall Related Operation

        /// <summary>
        /// Returns the raw bitmask of active profiles rather than a single profile. With the
        /// NetFwTypeLib values domain 1, private 2 and public 4, being on a domain and a private
        /// network at once gives 3. Nothing is caught here, so a COM failure reaches the caller.
        /// </summary>
        public static int CheckNetworkLocation()
        {
            Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");

            // Retrieve an instance of the COM-object of type HNetCfg.FwPolicy2.
            INetFwPolicy2 fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

            //Get the current profile types.
            return fwPolicy2.CurrentProfileTypes;

        }

        /// <summary>
        /// Check Firewall Rule
        /// </summary>
        /// <returns>Firewall Rule is allowed: true, Firewall Rule is not allowed: false</returns>
        public static bool CheckRule()
        {
            // Starts as false, so any path that neither finds all three rules nor sees the
            // firewall off reports not allowed.
            bool result = false;

            try
            {

                // Retrieve the firewall type from the program identifier, which is case sensitive HNetCfg.FwPolicy2.
                Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");

                // Retrieve an instance of the COM-object of type HNetCfg.FwPolicy2.
                INetFwPolicy2 fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

                //Get the current profile types.
                NET_FW_PROFILE_TYPE2_ currProfiles;

                // Only an exact single-profile value maps to itself. A combined mask such as 3
                // (domain plus private) matches no case and falls to public, so the on/off test
                // below then reads the public profile's state.
                switch (fwPolicy2.CurrentProfileTypes)
                {
                    case (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN:
                        currProfiles = NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN;
                        break;
                    case (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE:
                        currProfiles = NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE;
                        break;
                    case (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC:
                        currProfiles = NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC;
                        break;
                    default:
                        currProfiles = NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC;
                        break;
                }

                // if firewall is on
                if (fwPolicy2[currProfiles])
                {
                    // The enumerator is driven by hand so the loop can stop as soon as all three
                    // flags are set.
                    System.Collections.IEnumerator rules = fwPolicy2.Rules.GetEnumerator();

                    INetFwRule fwRule;

                    // These flags only ever go from false to true, so a later rule cannot clear a
                    // match found earlier, and the order of rules in the collection does not
                    // change the result.
                    bool isInFlag = false;
                    bool isOutFlag = false;
                    bool isInUPnpFlag = false;

                    while (rules.MoveNext())
                    {
                        fwRule = (INetFwRule)rules.Current;

                        // Rules with no application name are skipped before any string work is
                        // done on that name.
                        if (fwRule.ApplicationName != null)
                        {
                            // The svchost test must come before the SYSTEM test in the else
                            // branch. An svchost path under the system directory, such as one in
                            // system32, upper-cases to text that also contains SYSTEM, and would
                            // otherwise be judged as a UPnP candidate.
                            if (fwRule.ApplicationName.ToLower().Contains("svchost.exe"))
                            {
                                // Description, service name and remote ports must all be present,
                                // so a rule lacking a description is ignored even if its service
                                // and ports match.
                                if (fwRule.Description != null && fwRule.serviceName != null && fwRule.RemotePorts != null)
                                {
                                    // Ports are matched by substring, so a list such as
                                    // "1900,2869" counts. The rule may name 1900 as a remote port
                                    // (the outbound shape SetRule builds) or as a local port (the
                                    // inbound shape).
                                    if (fwRule.serviceName.ToUpper() == "SSDPSRV" && (fwRule.RemotePorts.Contains("1900") || fwRule.LocalPorts.Contains("1900")))
                                    {
                                        int matched = fwRule.Profiles & fwPolicy2.CurrentProfileTypes;

                                        // A rule counts if it covers all profiles or at least one
                                        // active profile. Example: rule 6, active 2 gives matched
                                        // 2, which counts. Rule 4, active 2 gives matched 0, so it
                                        // is skipped.
                                        if (fwRule.Profiles == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL || matched != 0)
                                        {
                                            // Only enabled allow rules set a flag. A blocking or
                                            // disabled rule is passed over rather than counted
                                            // against the result, unlike in CheckRule_DMSDMR.
                                            if (fwRule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW && fwRule.Enabled == true)
                                            {
                                                // Direction decides which flag is set, so one
                                                // inbound and one outbound SSDP rule are both
                                                // needed.
                                                if (fwRule.Direction == NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN)
                                                {
                                                    isInFlag = true;
                                                }
                                                else if (fwRule.Direction == NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT)
                                                {
                                                    isOutFlag = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (fwRule.ApplicationName.ToUpperInvariant().Contains("SYSTEM"))
                            {
                                // The UPnP rule is recognised by local port 2869 together with the
                                // LGSS(SSDP) group, which is the group SetRule gives its UPnP
                                // rule.
                                if (fwRule.Description != null && fwRule.LocalPorts != null && fwRule.Grouping != null)
                                {
                                    if (fwRule.LocalPorts.Contains("2869") && fwRule.Grouping.ToUpperInvariant() == "LGSS(SSDP)")
                                    {
                                        int matched = fwRule.Profiles & fwPolicy2.CurrentProfileTypes;

                                        // Same scope test as above: a rule with Profiles 7 against
                                        // an active mask of 4 gives 4, so it counts.
                                        if (fwRule.Profiles == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL || matched != 0)
                                        {
                                            if (fwRule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW && fwRule.Enabled == true)
                                            {
                                                // Only an inbound rule counts for UPnP; an outbound
                                                // rule with the same port and group sets nothing.
                                                if (fwRule.Direction == NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN)
                                                {
                                                    isInUPnpFlag = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Stops the walk once all three rules are found. The same test is repeated
                        // after the loop because the loop can also end by running out of rules.
                        if (isInFlag & isOutFlag & isInUPnpFlag)
                        {
                            break;
                        }
                    } // GetEnumerator

                    if (isInFlag & isOutFlag & isInUPnpFlag)
                    {
                        result = true;
                    }
                }
                else // firewall is off
                {
                    // With the firewall off for the chosen profile no rule is needed, so the rule
                    // list is never read.
                    result = true;
                }
            }
            catch (Exception)
            {
                // Any exception, such as the COM class failing to be created, is reported as not
                // allowed, so a caller cannot tell a failure from missing rules.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Check Firewall Rule
        /// </summary>
        /// <returns>Firewall Rule is allowed: true, Firewall Rule is not allowed: false</returns>
        public static bool CheckRule_DMSDMR()
        {
            bool result = false;

            bool isInFlag_DMS = false;
            bool isOutFlag_DMS = false;
            bool isInFlag_DMR = false;
            bool isOutFlag_DMR = false;
            // isNotAllowFlag is a veto. Any in-scope DMS or DMR rule that blocks traffic or is
            // disabled makes the result false, even when matching allow rules exist.
            bool isNotAllowFlag = false;

            try
            {
                int matched;

                // Retrieve the firewall type from the program identifier, which is case sensitive HNetCfg.FwPolicy2.
                Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");

                // Retrieve an instance of the COM-object of type HNetCfg.FwPolicy2.
                INetFwPolicy2 fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

                //Get the current profile types.
                NET_FW_PROFILE_TYPE2_ currProfiles;

                // Same profile choice as CheckRule: a combined mask falls back to public.
                switch (fwPolicy2.CurrentProfileTypes)
                {
                    case (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN:
                        currProfiles = NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN;
                        break;
                    case (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE:
                        currProfiles = NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE;
                        break;
                    case (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC:
                        currProfiles = NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC;
                        break;
                    default:
                        currProfiles = NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC;
                        break;
                }

                // if firewall is on
                if (fwPolicy2[currProfiles])
                {
                    System.Collections.IEnumerator rules = fwPolicy2.Rules.GetEnumerator();

                    INetFwRule fwRule;

                    // There is no early exit here, unlike CheckRule, because a blocking rule later
                    // in the list must still be seen to set the veto.
                    while (rules.MoveNext())
                    {
                        fwRule = (INetFwRule)rules.Current;


                        // A rule must match both the name and the full executable path. The path
                        // is built from the application base directory and compared without regard
                        // to case, so a rule with this name that points at another folder is
                        // ignored.
                        if (fwRule.Name.ToUpperInvariant() == "SMARTSHARE DMS")
                        {
                            if (fwRule.ApplicationName.ToUpperInvariant() == (AppDomain.CurrentDomain.BaseDirectory + "DMS\\SmartShareDMS.exe").ToUpperInvariant())
                            {
                                matched = fwRule.Profiles & fwPolicy2.CurrentProfileTypes;

                                if (fwRule.Profiles == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL || matched != 0)
                                {
                                    if (fwRule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW && fwRule.Enabled == true)
                                    {
                                        // Protocol, not direction, picks the flag: a UDP rule
                                        // fills the In flag and a TCP rule fills the Out flag,
                                        // whatever direction the rule has.
                                        if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                                        {
                                            isInFlag_DMS = true;
                                        }

                                        if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                                        {
                                            isOutFlag_DMS = true;
                                        }
                                    }
                                    else
                                    {
                                        // Reached for an in-scope rule that is not an enabled
                                        // allow rule, whether it blocks or is only disabled. Rules
                                        // outside every active profile never reach this point, so
                                        // they cannot veto.
                                        isNotAllowFlag = true;
                                    }
                                }
                            }
                        }

                        // The DMR rule is judged exactly like the DMS rule, only with its own
                        // name, path and flags.
                        if (fwRule.Name.ToUpperInvariant() == "SMARTSHARE DMR")
                        {
                            if (fwRule.ApplicationName.ToUpperInvariant() == (AppDomain.CurrentDomain.BaseDirectory + "DMR\\SmartShareDMR.exe").ToUpperInvariant())
                            {
                                matched = fwRule.Profiles & fwPolicy2.CurrentProfileTypes;

                                if (fwRule.Profiles == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL || matched != 0)
                                {
                                    if (fwRule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW && fwRule.Enabled == true)
                                    {
                                        if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                                        {
                                            isInFlag_DMR = true;
                                        }

                                        if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                                        {
                                            isOutFlag_DMR = true;
                                        }
                                    }
                                    else
                                    {
                                        isNotAllowFlag = true;
                                    }
                                }
                            }
                        }
                    } // GetEnumerator

                    // All four protocol flags and no veto are needed. For example, if DMS UDP, DMS
                    // TCP and DMR UDP are present but DMR TCP is missing, the result is false.
                    if (!isNotAllowFlag & isInFlag_DMS & isOutFlag_DMS & isInFlag_DMR & isOutFlag_DMR)
                    {
                        result = true;
                    }
                }
                else // firewall is off
                {
                    result = true;
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Works in two passes. First it walks the rules, turns every DMS or DMR rule that applies
        /// to an active profile into an enabled allow rule, and notes which protocols those rules
        /// cover. Then it adds a new inbound rule for each name-and-protocol pair that is still
        /// uncovered, so at most four rules are added per call.
        /// </summary>
        public static void SetRule_DMSDMR()
        {
            // The whole method sits in one try with an empty catch. A failure at any point ends it
            // silently, and any edits and additions made up to that point stay in place.
            try
            {
                // The IsSetting flags record a protocol already covered by an in-scope rule. The
                // IsSettingAllProfile flags record that a rule for that name and protocol exists
                // but applies to no active profile.
                bool fInRuleForDMS_IsSetting = false;
                bool fOutRuleForDMS_IsSetting = false;

                bool fInRuleForDMR_IsSetting = false;
                bool fOutRuleForDMR_IsSetting = false;

                bool fInRuleForDMS_IsSettingAllProfile = false;
                bool fOutRuleForDMS_IsSettingAllProfile = false;

                bool fInRuleForDMR_IsSettingAllProfile = false;
                bool fOutRuleForDMR_IsSettingAllProfile = false;
                
                int matched;

                // Retrieve the firewall type from the program identifier, which is case sensitive HNetCfg.FwPolicy2.
                Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");

                // Retrieve an instance of the COM-object of type HNetCfg.FwPolicy2.
                INetFwPolicy2 fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

                

                //GET INFO   ##########

                // find all group rules

                System.Collections.IEnumerator rules = fwPolicy2.Rules.GetEnumerator();

                INetFwRule fwRule;

                




                while (rules.MoveNext())
                {
                    fwRule = (INetFwRule)rules.Current;


                    if (fwRule.Name.ToUpperInvariant() == "SMARTSHARE DMS")
                    {
                        if (fwRule.ApplicationName.ToUpperInvariant() == (AppDomain.CurrentDomain.BaseDirectory + "DMS\\SmartShareDMS.exe").ToUpperInvariant())
                        {
                            matched = fwRule.Profiles & fwPolicy2.CurrentProfileTypes;

                            // Same scope test as in the check methods: the rule must cover all
                            // profiles or at least one active profile.
                            if (fwRule.Profiles == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL || matched != 0)
                            {
                                // An in-scope rule is made an enabled allow rule instead of being
                                // duplicated, so a blocking or disabled rule of this name and path
                                // is turned back on.
                                fwRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                                fwRule.Enabled = true;

                                if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                                {
                                    fInRuleForDMS_IsSetting = true;
                                }

                                if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                                {
                                    fOutRuleForDMS_IsSetting = true;
                                }
                            }
                            else
                            {
                                // Reaching this branch means a rule exists for this name and
                                // protocol but covers none of the active profiles. The flag set
                                // here makes the rule added later take the active profiles.
                                if (fwRule.Profiles != (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL)
                                {
                                    if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                                    {
                                        // Example: a DMS UDP rule with Profiles 1 while the active
                                        // mask is 2 gives matched 0.
                                        // fInRuleForDMS_IsSettingAllProfile is set and
                                        // fInRuleForDMS_IsSetting stays false, so a new UDP rule
                                        // with Profiles 2 is added below.
                                        fInRuleForDMS_IsSettingAllProfile = true;
                                    }

                                    if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                                    {
                                        fOutRuleForDMS_IsSettingAllProfile = true;
                                    }
                                }
                            }
                        }
                    }

                    // The DMR pass mirrors the DMS pass, with its own name, executable path and
                    // four flags.
                    if (fwRule.Name.ToUpperInvariant() == "SMARTSHARE DMR")
                    {
                        if (fwRule.ApplicationName.ToUpperInvariant() == (AppDomain.CurrentDomain.BaseDirectory + "DMR\\SmartShareDMR.exe").ToUpperInvariant())
                        {
                            matched = fwRule.Profiles & fwPolicy2.CurrentProfileTypes;
                            
                            if (fwRule.Profiles == (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL || matched != 0)
                            {
                                fwRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                                fwRule.Enabled = true;

                                if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                                {
                                    fInRuleForDMR_IsSetting = true;
                                }

                                if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                                {
                                    fOutRuleForDMR_IsSetting = true;
                                }
                            }
                            else
                            {
                                if (fwRule.Profiles != (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL)
                                {
                                    if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                                    {
                                        fInRuleForDMR_IsSettingAllProfile = true;
                                    }

                                    if (fwRule.Protocol == (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                                    {
                                        fOutRuleForDMR_IsSettingAllProfile = true;
                                    }
                                }
                            }
                        }
                    }
                } // GetEnumerator
                    
                




                //SET RULE   #####

                //DMS

                if (!fInRuleForDMS_IsSetting) //UDP
                {
                    // Each new rule is created from the HNetCfg.FWRule ProgID and is inbound. Its
                    // Name and ApplicationName are the same text the first pass compares after
                    // upper-casing, so a later call finds this rule instead of adding another.
                    INetFwRule firewallRule_DMS_IN = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                    firewallRule_DMS_IN.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    firewallRule_DMS_IN.ApplicationName = AppDomain.CurrentDomain.BaseDirectory + "DMS\\SmartShareDMS.exe";
                    firewallRule_DMS_IN.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    firewallRule_DMS_IN.Enabled = true;
                    firewallRule_DMS_IN.Name = "SmartShare DMS";

                    firewallRule_DMS_IN.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;

                    if (fInRuleForDMS_IsSettingAllProfile)
                    {
                        // Profiles is set only when an out-of-scope rule exists. Otherwise the new
                        // rule keeps whatever profiles a fresh FWRule starts with.
                        firewallRule_DMS_IN.Profiles = fwPolicy2.CurrentProfileTypes;
                    }

                    fwPolicy2.Rules.Add(firewallRule_DMS_IN);
                }

                // The TCP rule is built like the UDP one, also inbound, and differs only in
                // protocol and in the two flags that govern it.
                if (!fOutRuleForDMS_IsSetting) //TCP
                {
                    INetFwRule firewallRule_DMS_OUT = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                    firewallRule_DMS_OUT.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    firewallRule_DMS_OUT.ApplicationName = AppDomain.CurrentDomain.BaseDirectory + "DMS\\SmartShareDMS.exe";
                    firewallRule_DMS_OUT.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    firewallRule_DMS_OUT.Enabled = true;
                    firewallRule_DMS_OUT.Name = "SmartShare DMS";

                    firewallRule_DMS_OUT.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;

                    if (fOutRuleForDMS_IsSettingAllProfile)
                    {
                        firewallRule_DMS_OUT.Profiles = fwPolicy2.CurrentProfileTypes;
                    }

                    fwPolicy2.Rules.Add(firewallRule_DMS_OUT);
                }




                //DMR

                if (!fInRuleForDMR_IsSetting) //UDP
                {
                    // The DMR rules repeat the DMS construction with the DMR executable path and
                    // name.
                    INetFwRule firewallRule_DMR_IN = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                    firewallRule_DMR_IN.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    firewallRule_DMR_IN.ApplicationName = AppDomain.CurrentDomain.BaseDirectory + "DMR\\SmartShareDMR.exe";
                    firewallRule_DMR_IN.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    firewallRule_DMR_IN.Enabled = true;
                    firewallRule_DMR_IN.Name = "SmartShare DMR";

                    firewallRule_DMR_IN.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;

                    if (fInRuleForDMR_IsSettingAllProfile)
                    {
                        firewallRule_DMR_IN.Profiles = fwPolicy2.CurrentProfileTypes;
                    }

                    fwPolicy2.Rules.Add(firewallRule_DMR_IN);
                }

                if (!fOutRuleForDMR_IsSetting) //TCP
                {
                    INetFwRule firewallRule_DMR_OUT = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                    firewallRule_DMR_OUT.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    firewallRule_DMR_OUT.ApplicationName = AppDomain.CurrentDomain.BaseDirectory + "DMR\\SmartShareDMR.exe";
                    firewallRule_DMR_OUT.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    firewallRule_DMR_OUT.Enabled = true;
                    firewallRule_DMR_OUT.Name = "SmartShare DMR";

                    firewallRule_DMR_OUT.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;

                    if (fOutRuleForDMR_IsSettingAllProfile)
                    {
                        firewallRule_DMR_OUT.Profiles = fwPolicy2.CurrentProfileTypes;
                    }

                    // If an Add throws, the rules added before it stay and any remaining rules are
                    // skipped by the empty catch.
                    fwPolicy2.Rules.Add(firewallRule_DMR_OUT);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Finds the three LGSS rules by upper-cased name, makes each one an enabled allow rule,
        /// and adds only those not found. Unlike CheckRule, it ignores profiles, ports and
        /// application when searching, so it can treat a rule as present that CheckRule does not
        /// count, for example one limited to an inactive profile.
        /// </summary>
        public static void SetRule()
        {
            try
            {
                // Retrieve the firewall type from the program identifier, which is case sensitive HNetCfg.FwPolicy2.
                Type tNetFwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");

                // Retrieve an instance of the COM-object of type HNetCfg.FwPolicy2.
                INetFwPolicy2 fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(tNetFwPolicy2);

                // find all group rules
                System.Collections.IEnumerator rules = fwPolicy2.Rules.GetEnumerator();

                INetFwRule fwRule;

                bool inFlag = false; // check for 1900 with svchost.exe: SSDP receive only
                bool outFlag = false; // check for 1900 with svchost.exe: SSDP send only
                bool inUPnpFlag = false; // check for 2869 with System: UPnP receive only 

                while (rules.MoveNext())
                {
                    fwRule = (INetFwRule)rules.Current;

                    // Names are compared after ToUpper, so the mixed-case names this method gives
                    // new rules match on a later call, and no duplicates are added. A rule with
                    // any other name is left alone, even if it has the same ports.
                    if (fwRule.Name.ToUpper() == "LGSS(SSDP-IN)")
                    {
                        // A found rule is forced to allow and enabled, whatever state it was in.
                        fwRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        fwRule.Enabled = true;
                        inFlag = true;
                    }

                    if (fwRule.Name.ToUpper() == "LGSS(SSDP-OUT)")
                    {
                        fwRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        fwRule.Enabled = true;
                        outFlag = true;
                    }

                    if (fwRule.Name.ToUpper() == "LGSS(UPNP-IN)")
                    {
                        fwRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        fwRule.Enabled = true;
                        inUPnpFlag = true;
                    }
                } // GetEnumerator



                // A rule object is created for each kind even when that kind already exists; it is
                // filled in and added only when its flag is false.
                INetFwRule firewallRuleIn = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));

                if (!inFlag) // receive SSDP
                {
                    firewallRuleIn.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    // The inbound SSDP rule targets svchost.exe in the system directory for the
                    // SSDPSRV service on local UDP port 1900, which is the shape CheckRule's
                    // svchost branch looks for.
                    firewallRuleIn.ApplicationName = System.Environment.SystemDirectory + "\\svchost.exe";
                    firewallRuleIn.Description = "Open Port(SSDP) for SELSALIO Smart Share DMC.";
                    firewallRuleIn.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    firewallRuleIn.Enabled = true;
                    firewallRuleIn.Grouping = "LGSS(SSDP)"; //add to group
                    firewallRuleIn.InterfaceTypes = "All";
                    firewallRuleIn.LocalAddresses = "*";
                    firewallRuleIn.Name = "LGSS(SSDP-In)";
                    firewallRuleIn.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
                    firewallRuleIn.RemoteAddresses = "*";
                    firewallRuleIn.LocalPorts = "1900";
                    firewallRuleIn.serviceName = "SSDPSRV";

                    fwPolicy2.Rules.Add(firewallRuleIn);
                }


                INetFwRule firewallRuleOut = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));

                // The outbound SSDP rule differs from the inbound one only in direction and in
                // naming 1900 as the remote port, which CheckRule also accepts.
                if (!outFlag) // send SSDP
                {
                    firewallRuleOut.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    firewallRuleOut.ApplicationName = System.Environment.SystemDirectory + "\\svchost.exe";
                    firewallRuleOut.Description = "Open Port(SSDP) for SELSALIO Smart Share DMC.";
                    firewallRuleOut.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
                    firewallRuleOut.Enabled = true;
                    firewallRuleOut.Grouping = "LGSS(SSDP)"; //add to group
                    firewallRuleOut.InterfaceTypes = "All";
                    firewallRuleOut.LocalAddresses = "*";
                    firewallRuleOut.Name = "LGSS(SSDP-Out)";
                    firewallRuleOut.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
                    firewallRuleOut.RemoteAddresses = "*";
                    firewallRuleOut.RemotePorts = "1900";
                    firewallRuleOut.serviceName = "SSDPSRV";

                    fwPolicy2.Rules.Add(firewallRuleOut);
                }


                INetFwRule firewallRuleIn_UPnP = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));

                // The UPnP rule is TCP on local port 2869, limited to remote addresses on the
                // local subnet, and placed in the LGSS(SSDP) group that CheckRule requires.
                if (!inUPnpFlag) // receive UPnP
                {
                    firewallRuleIn_UPnP.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    // The application name System contains no svchost, so CheckRule judges this
                    // rule in its SYSTEM branch.
                    firewallRuleIn_UPnP.ApplicationName = "System";
                    firewallRuleIn_UPnP.Description = "Open Port(SSDP) for SELSALIO Smart Share";
                    firewallRuleIn_UPnP.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    firewallRuleIn_UPnP.Enabled = true;
                    firewallRuleIn_UPnP.Grouping = "LGSS(SSDP)"; //add to group
                    firewallRuleIn_UPnP.InterfaceTypes = "All";
                    firewallRuleIn_UPnP.LocalAddresses = "*";
                    firewallRuleIn_UPnP.Name = "LGSS(UPnP-In)";
                    firewallRuleIn_UPnP.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
                    firewallRuleIn_UPnP.RemoteAddresses = "LocalSubnet";
                    firewallRuleIn_UPnP.LocalPorts = "2869";

                    fwPolicy2.Rules.Add(firewallRuleIn_UPnP);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the two SSDP rules that SetRule names, while the LGSS(UPnP-In) rule is not
        /// matched and stays. The upper-cased comparison only chooses which rules to remove; Remove
        /// is passed each rule's stored name.
        /// </summary>
        private static void deleteRule()
        {
            // Any failure is swallowed by the empty catch, so the caller gets no sign of whether
            // rules were removed.
            try
            {
                // Retrieve the firewall type from the program identifier, which is case sensitive HNetCfg.FwPolicy2.

                // Retrieve an instance of the COM-object of type HNetCfg.FwPolicy2.
                INetFwPolicy2 fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));

                // find all group rules
                System.Collections.IEnumerator rules = fwPolicy2.Rules.GetEnumerator();

                INetFwRule fwRule;

                while (rules.MoveNext())
                {
                    fwRule = (INetFwRule)rules.Current;

                    if (fwRule.Name.ToUpper() == "LGSS(SSDP-IN)" || fwRule.Name.ToUpper() == "LGSS(SSDP-OUT)")
                    {
                        fwPolicy2.Rules.Remove(fwRule.Name);
                    }
                } // GetEnumerator
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
