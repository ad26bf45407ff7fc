// Stands in for the Windows Firewall interop types (NetFwTypeLib, the v2 interfaces of the Windows SDK's netfw.h)
// that 013 and 014 use. On Windows these interfaces reach the real COM objects: each is [ComImport] with the SDK's
// interface id and lists the SDK's members in vtable order, up to the last member the code calls.
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    public enum NET_FW_PROFILE_TYPE2_
    {
        NET_FW_PROFILE2_DOMAIN = 1,
        NET_FW_PROFILE2_PRIVATE = 2,
        NET_FW_PROFILE2_PUBLIC = 4,
        NET_FW_PROFILE2_ALL = 0x7fffffff
    }

    /// <summary>
    /// Unlike the SDK's enum, this one has no NET_FW_ACTION_MAX member; NET_FW_RULE_DIRECTION_
    /// below likewise lacks NET_FW_RULE_DIR_MAX.
    /// </summary>
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK = 0,
        NET_FW_ACTION_ALLOW = 1
    }

    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1,
        NET_FW_RULE_DIR_OUT = 2
    }

    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17,
        NET_FW_IP_PROTOCOL_ANY = 256
    }

    [ComImport, Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
    public interface INetFwPolicy2
    {
        int CurrentProfileTypes { get; }
        [IndexerName("FirewallEnabled")]
        bool this[NET_FW_PROFILE_TYPE2_ profileType] { get; set; }
        object get_ExcludedInterfaces(NET_FW_PROFILE_TYPE2_ profileType);
        void set_ExcludedInterfaces(NET_FW_PROFILE_TYPE2_ profileType, object interfaces);
        bool get_BlockAllInboundTraffic(NET_FW_PROFILE_TYPE2_ profileType);
        void set_BlockAllInboundTraffic(NET_FW_PROFILE_TYPE2_ profileType, bool block);
        bool get_NotificationsDisabled(NET_FW_PROFILE_TYPE2_ profileType);
        void set_NotificationsDisabled(NET_FW_PROFILE_TYPE2_ profileType, bool disabled);
        bool get_UnicastResponsesToMulticastBroadcastDisabled(NET_FW_PROFILE_TYPE2_ profileType);
        void set_UnicastResponsesToMulticastBroadcastDisabled(NET_FW_PROFILE_TYPE2_ profileType, bool disabled);
        INetFwRules Rules { get; }
    }

    [ComImport, Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009")]
    public interface INetFwRules
    {
        int Count { get; }
        void Add(INetFwRule rule);
        void Remove(string name);
        INetFwRule Item(string name);
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();
    }

    [ComImport, Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2")]
    public interface INetFwRule
    {
        string Name { get; set; }
        string Description { get; set; }
        string ApplicationName { get; set; }
        string serviceName { get; set; }
        int Protocol { get; set; }
        string LocalPorts { get; set; }
        string RemotePorts { get; set; }
        string LocalAddresses { get; set; }
        string RemoteAddresses { get; set; }
        string IcmpTypesAndCodes { get; set; }
        NET_FW_RULE_DIRECTION_ Direction { get; set; }
        object Interfaces { get; set; }
        string InterfaceTypes { get; set; }
        bool Enabled { get; set; }
        string Grouping { get; set; }
        int Profiles { get; set; }
        bool EdgeTraversal { get; set; }
        NET_FW_ACTION_ Action { get; set; }
    }
}
