using System;
using System.Collections.Generic;
using RENRILIO.FENDABEX.WMI.MSCluster;

namespace RENRILIO.FENDABEX.Common
{
    ///<summary>
    /// A node of the cluster, with what the configuration has found installed on it.
    /// </summary>
    class ClusterNode
    {
        /// <summary>
        /// The node's cluster state, as MSCluster_Node reports it.
        /// </summary>
        internal enum NodeState
        {
            Unknown = -1,
            Up = 0,
            Down = 1,
            Paused = 2,
            Joining = 3
        }

        #region Public properties
        internal string Name { get; set; }
        internal NodeState State { get; set; }
        internal bool IsClusterOwner { get; set; }
        internal int MajorVersion { get; set; }
        internal int MinorVersion { get; set; }
        internal string OS { get; set; }
        internal List<string> IPv4AddressList { get; set; }
        internal List<string> IPv6AddressList { get; set; }
        internal bool IsAgentInstalled { get; set; }
        internal bool IsWindowsBaseClientInstalled { get; set; }
        internal bool IsDesiredPlugInInstalled { get; set; }

        /// <summary>
        /// True when the agent must use SelectedIP on this node instead of the node's own address.
        /// </summary>
        internal bool OverwriteIP { get; set; }
        internal string SelectedIP { get; set; }

        /// <summary>
        /// Position of the node in the list of preferred proxy nodes, or -1 when it is no proxy.
        /// </summary>
        internal int PreferredProxyIndex { get; set; }
        #endregion

        /// <summary>
        /// The cast keeps the numeric value of ClusterNodeState, so both enums must use the same
        /// number for each state; a value with no member here stays an unnamed number. OS starts as
        /// the not-available text, and the owner, agent and IP override flags start off until they
        /// are set later.
        /// </summary>
        internal ClusterNode(string name, ClusterNodeState state, bool isFileSystemPlugInInstalled, bool isExchangePlugInInstalled, bool isBaseClientInstalled)
        {
            Name = name;
            State = (NodeState)state;
            IsClusterOwner = false;
            OS = ClusterConstants.NotAvailableStringConst;
            IsAgentInstalled = false;
            IsWindowsBaseClientInstalled = isBaseClientInstalled;
            // Either plug-in counts, so a node with only the Exchange plug-in also reads as having
            // the desired plug-in.
            IsDesiredPlugInInstalled = isFileSystemPlugInInstalled || isExchangePlugInInstalled;
            OverwriteIP = false;
            SelectedIP = string.Empty;
            // -1 marks a node that is not a preferred proxy, so any real position must be 0 or
            // more.
            PreferredProxyIndex = -1;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    ///<summary>
    /// A cluster network the agent's IP address resource can be put on.
    /// </summary>
    class ClusterNetwork : MSClusterNetwork
    {
        internal ClusterNetwork(string name, string address, string addressMask, List<string> ipv4Addresses, List<string> ipv4PrefixLengths,
                                List<string> ipv6Addresses, List<string> ipv6PrefixLengths, ClusterNetworkState state, ClusterNetworkRole role)
        {
            Name = name;
            Address = address;
            AddressMask = addressMask;
            Ipv4Addresses = ipv4Addresses;
            Ipv4PrefixLengths = ipv4PrefixLengths;
            Ipv6Addresses = ipv6Addresses;
            Ipv6PrefixLengths = ipv6PrefixLengths;
            State = state;
            Role = role;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
