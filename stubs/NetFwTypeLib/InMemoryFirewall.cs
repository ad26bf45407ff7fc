// Stands in for the Windows firewall behind the COM classes HNetCfg.FwPolicy2 and HNetCfg.FWRule, where there is
// no COM (Mono). Rules and the profile state are shared by every policy object of the process, as the real firewall
// keeps them; a new rule starts with the real defaults. When FIREWALL_STANDIN_FILE names a file, the state is read
// from it on first use and written back to it when the process exits, so that another process can see it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace NetFwTypeLib
{
    public class FirewallState
    {
        public int CurrentProfileTypes = (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE;
        public int EnabledProfiles = 7;
        public List<FwRule> Rules = new List<FwRule>();

        static readonly string file = Environment.GetEnvironmentVariable("FIREWALL_STANDIN_FILE");
        internal static readonly FirewallState Current = Load();

        static FirewallState Load()
        {
            if (string.IsNullOrEmpty(file))
                return new FirewallState();
            XmlSerializer serializer = new XmlSerializer(typeof(FirewallState));
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { using (Stream w = File.Create(file)) serializer.Serialize(w, Current); };
            if (!File.Exists(file))
                return new FirewallState();
            using (Stream r = File.OpenRead(file))
                return (FirewallState)serializer.Deserialize(r);
        }
    }

    public class FwRule : INetFwRule
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ApplicationName { get; set; }
        public string serviceName { get; set; }
        public int Protocol { get; set; } = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_ANY;
        public string LocalPorts { get; set; } = "*";
        public string RemotePorts { get; set; } = "*";
        public string LocalAddresses { get; set; } = "*";
        public string RemoteAddresses { get; set; } = "*";
        public string IcmpTypesAndCodes { get; set; }
        public NET_FW_RULE_DIRECTION_ Direction { get; set; } = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
        [XmlIgnore]
        public object Interfaces { get; set; }
        public string InterfaceTypes { get; set; } = "All";
        public bool Enabled { get; set; }
        public string Grouping { get; set; }
        public int Profiles { get; set; } = (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL;
        public bool EdgeTraversal { get; set; }
        public NET_FW_ACTION_ Action { get; set; } = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
    }

    public class FwPolicy2 : INetFwPolicy2
    {
        FirewallState state = FirewallState.Current;

        public int CurrentProfileTypes { get { return state.CurrentProfileTypes; } }

        public bool this[NET_FW_PROFILE_TYPE2_ profileType]
        {
            get { return (state.EnabledProfiles & (int)profileType) != 0; }
            set { state.EnabledProfiles = value ? state.EnabledProfiles | (int)profileType : state.EnabledProfiles & ~(int)profileType; }
        }

        public INetFwRules Rules { get { return new FwRules(state.Rules); } }

        // Settings the code never reads or writes.
        public object get_ExcludedInterfaces(NET_FW_PROFILE_TYPE2_ profileType) { throw new NotSupportedException(); }
        public void set_ExcludedInterfaces(NET_FW_PROFILE_TYPE2_ profileType, object interfaces) { throw new NotSupportedException(); }
        public bool get_BlockAllInboundTraffic(NET_FW_PROFILE_TYPE2_ profileType) { throw new NotSupportedException(); }
        public void set_BlockAllInboundTraffic(NET_FW_PROFILE_TYPE2_ profileType, bool block) { throw new NotSupportedException(); }
        public bool get_NotificationsDisabled(NET_FW_PROFILE_TYPE2_ profileType) { throw new NotSupportedException(); }
        public void set_NotificationsDisabled(NET_FW_PROFILE_TYPE2_ profileType, bool disabled) { throw new NotSupportedException(); }
        public bool get_UnicastResponsesToMulticastBroadcastDisabled(NET_FW_PROFILE_TYPE2_ profileType) { throw new NotSupportedException(); }
        public void set_UnicastResponsesToMulticastBroadcastDisabled(NET_FW_PROFILE_TYPE2_ profileType, bool disabled) { throw new NotSupportedException(); }
    }

    class FwRules : INetFwRules
    {
        readonly List<FwRule> rules;

        public FwRules(List<FwRule> rules) { this.rules = rules; }

        public int Count { get { return rules.Count; } }
        public void Add(INetFwRule rule) { rules.Add((FwRule)rule); }
        public void Remove(string name) { rules.RemoveAll(r => r.Name == name); }
        public INetFwRule Item(string name) { return rules.Find(r => r.Name == name); }
        public IEnumerator GetEnumerator() { return rules.ToArray().GetEnumerator(); }
    }

    /// <summary>
    /// Type.GetTypeFromProgID for the firewall's COM classes: the real COM type where there is COM (Windows), else the
    /// in-memory firewall's class of that ProgID. A file that reaches the firewall names it as its Type.
    /// </summary>
    public class ComType : System.Reflection.TypeDelegator
    {
        ComType(Type type) : base(type) { }

        public static new ComType GetTypeFromProgID(string progID)
        {
            try
            {
                return new ComType(Type.GetTypeFromProgID(progID));
            }
            catch (NotImplementedException)
            {
                return new ComType(progID == "HNetCfg.FwPolicy2" ? typeof(FwPolicy2) : typeof(FwRule));
            }
        }
    }
}
