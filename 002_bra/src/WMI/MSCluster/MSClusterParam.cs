using System.Xml.Serialization;


namespace RENRILIO.FENDABEX.WMI.MSCluster
{
    /// <summary>
    /// One private property of a cluster resource to set: its name, its value as text and its type ("string" or "int").
    /// </summary>
    internal class MSClusterParameters
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// The shown callers use only the types "string" and "int". An int value is still passed as
        /// text, such as "1".
        /// </summary>
        public MSClusterParameters(string name, string value, string type)
        {
            Name = name;
            Value = value;
            Type = type;
        }
    }

    internal enum ClusterStorageType
    {
        Unknown = -1,   //Storage type unkown
        CSV = 0,        // CLUSTER_STORAGE_CSV
        Failover = 1,   //Storage_failover
        SMB = 2,        //STORAGE_SMB
        CSV_SMB = 3     //STORAGE_CSV_SMB
    }
  
    /// <summary>
    /// The values match the node states of the Windows cluster API, with -1 for a node that was not
    /// found.
    /// </summary>
    internal enum ClusterNodeState
    {
        Unknown = -1,//not found
        Up = 0,//up
        Down = 1, //Down
        Paused = 2,//Paused
        Joining = 3  //indications that the node is joining the cluster.
    }
 
    /// <summary>
    /// The values match the network states of the Windows cluster API, with -1 when there is no
    /// such network.
    /// </summary>
    internal enum ClusterNetworkState
    {
        Unknown = -1,   //not item
        Unavailable = 0,//Cluster_network_unavailabe
        Down = 1,       //Down
        Partitioned = 2,//partitioned
        Up = 3          //fully available
    }

   
    internal enum ClusterNetworkRole
    {
        ClusterNetwrokRoleNone = 0,             //Role none
        ClusterNetwrokRoleInternalUse = 1,      //Role internal use only
        ClusterNetworkRoleClientAccess = 2,     //Role Client access
        /// <summary>
        /// 3 combines internal use (1) and client access (2), as 1 | 2.
        /// </summary>
        ClusterNetworkRoleInternalAndClient = 3 //Role Internal and Client
    }
}
