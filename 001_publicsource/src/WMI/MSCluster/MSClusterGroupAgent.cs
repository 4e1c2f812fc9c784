using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Management;
using RENRILIO.FENDABEX.WMI;
using RENRILIO.FENDABEX.Common;

namespace RENRILIO.FENDABEX.WMI.MSCluster
{
    /// <summary>
    /// Every string starts at a marker constant rather than null or empty, so callers can print or
    /// compare fields without null checks. IsInstalled stays false until set.
    /// </summary>
    class MSClusterGroupAgent
    {
        public bool IsInstalled { get; set; }
        public string ClusterGroup { get; set; }
        public string ClusterAgentServiceResource { get; set; }
        public string GarladexClusterVarDir { get; set; }
        public string GarladexClusterSysDir { get; set; }
        public string AgentBindIP { get; set; }
        public string BackupAgentIP { get; set; }
        public string BackupAgentMask { get; set; }
        public string BackupAgentName { get; set; }
        public string SelectedClusterNetwork { get; set; }
        public string GarladexServerName { get; set; }
        public string GarladexBackupDomain { get; set; }
        /// <summary>
        /// Port numbers are held as strings so the not-available marker fits. Parse them before
        /// use.
        /// </summary>
        public string GarladexServerPortNumber { get; set; }
        public string GarladexAgentLocalPortNumber { get; set; }
        public string BackupAgentServiceName { get; set; }

        public MSClusterGroupAgent()
        {
            IsInstalled = false;
            ClusterGroup = ClusterConstants.NotAvailableStringConst;
            ClusterAgentServiceResource = ClusterConstants.NotAvailableStringConst;
            GarladexClusterVarDir = ClusterConstants.NotAvailableStringConst;
            // This field defaults to NoneAvailableStringConst, not NotAvailableStringConst like
            // the rest, so a test for the not-available marker does not match its default.
            GarladexClusterSysDir = ClusterConstants.NoneAvailableStringConst;
            AgentBindIP = ClusterConstants.NotAvailableStringConst;
            BackupAgentIP = ClusterConstants.NotAvailableStringConst;
            BackupAgentMask = ClusterConstants.NotAvailableStringConst;
            BackupAgentName = ClusterConstants.NotAvailableStringConst;
            SelectedClusterNetwork = ClusterConstants.NotAvailableStringConst;
            GarladexServerName = ClusterConstants.NotAvailableStringConst;
            GarladexBackupDomain = ClusterConstants.NotAvailableStringConst;
            GarladexServerPortNumber = ClusterConstants.NotAvailableStringConst;
            GarladexAgentLocalPortNumber = ClusterConstants.NotAvailableStringConst;
            BackupAgentServiceName = ClusterConstants.NotAvailableStringConst;
        }
    }

    /// <summary>
    /// A cluster resource group (MSCluster_ResourceGroup) as read from WMI, with the attributes that
    /// only the WMI class has on top of the cluster group service.
    /// </summary>
    class MSClusterGroupService : ClusterGroupService
    {
        /// <summary>
        /// MSCluster_ResourceGroup State values.
        /// </summary>
        public enum ResourceGroupCurrentState
        {
            /// <summary>
            /// Unknown is -1, outside the range 0 to 4 of the other states, so it cannot be
            /// mistaken for a reported state.
            /// </summary>
            Unknown = -1,
            Online = 0,
            Offline = 1,
            Failed = 2,
            PartialOnline = 3,
            Pending = 4
        }

        /// <summary>
        /// MSCluster_ResourceGroup GroupType values.
        /// </summary>
        public enum ClusterGroupTypes : ulong
        {
            /// <summary>
            /// Codes jump from 5 to 100. Casting an unlisted number to this enum does not yield
            /// Unknown; it gives an unnamed value, so such input has to be mapped to Unknown
            /// explicitly.
            /// </summary>
            CoreCluster = 1,
            AvailableStorage = 2,
            Temporary = 3,
            ClusterSharedVolume = 4,
            ClusterStoragePool = 5,
            FileServer = 100,
            PrintServer = 101,
            DhcpServer = 102,
            Dtc = 103,
            Msmq = 104,
            Wins = 105,
            StandAloneDfs = 106,
            GenericApplication = 107,
            GenericService = 108,
            GenericScript = 109,
            IScsiNameService = 110,
            VirtualMachine = 111,
            TsSessionBroker = 112,
            IScsiTarget = 113,
            ScaleoutFileServer = 114,
            VMReplicaBroker = 115,
            TaskScheduler = 116,
            ClusterUpdateAgent = 117,
            ScaleoutCluster = 118,
            StorageReplica = 119,
            Unknown = 9999
        }

        public Int64 FailbackWindowEnd { get; set; }
        public Int64 FailbackWindowStart { get; set; }
        /// <summary>
        /// FailoverPeriod is unsigned while the neighbouring values are signed, so a conversion
        /// into it must use the matching type.
        /// </summary>
        public UInt64 FailoverPeriod { get; set; }
        public Int64 FailoverThreshold { get; set; }
        public string InstallDate { get; set; }

        public MSClusterGroupService()
        {
            FailbackWindowEnd = 0;
            FailbackWindowStart = 0;
            FailoverPeriod = 0;
            FailoverThreshold = 0;
            // InstallDate is kept as a raw string and defaults to the not-available marker rather
            // than empty.
            InstallDate = ClusterConstants.NotAvailableStringConst;
        }
    }

    #region MSCluster
    class MSCluster
    {
        /// <summary>
        /// The cluster's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The cluster's current status.
        /// </summary>
        public String Status { get; set; }

        /// <summary>
        /// State of admin access point for the cluster.
        /// </summary>
        public UInt32 AdminAccessPoint { get; set; }

        public bool AccessPointSupported { get; set; }

        /// <summary>
        /// Common constructor for an MSCluster object.
        /// </summary>
        public MSCluster()
        {
            Name = string.Empty;
            Status = string.Empty;
            // These defaults stand until overwritten, so a cluster whose values are never read
            // reports AdminAccessPoint 1 and AccessPointSupported true.
            AdminAccessPoint = 1;
            AccessPointSupported = true;
        }
    }
    #endregion MSCluster
    
    class ShareDisk
    {
        public String Name {get; set;}
        public String ID {get; set;}

        /// <summary>
        /// Main drive letter associated with this physical disk.
        /// </summary>
        public String DriveLetter { get; set; }

        /// <summary>
        /// All drive letters associated with this physical disk.
        /// </summary>
        public List<String> DriveLetters { get; set; }

        /// <summary>
        /// Nothing here keeps DriveLetter among DriveLetters, so both have to be filled when a disk
        /// is read.
        /// </summary>
        internal ShareDisk()
        {
            Name = string.Empty;
            ID = string.Empty;
            DriveLetter = string.Empty;
            DriveLetters = new List<string>();
        }

        /// <summary>
        /// Cast ShareDisk to a nice printable string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only the main drive letter is printed. A disk without one prints "drive letter is "
            // with nothing after it.
            return (string.Format ("Disk {0} ID is {1} and drive letter is {2}", Name, ID, DriveLetter));
        }
    }

    class MSAvailabilityGroup
    {
        /// <summary>
        /// Name of the availability group.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// List of listeners for the availability group.
        /// </summary>
        public List<String> Listeners { get; set; }

        /// <summary>
        /// Is this group currently in use.
        /// </summary>
        public bool IsInUse { get; set; }

        /// <summary>
        /// Main resource name for the availabiltiy group.
        /// </summary>
        public String ResourceName { get; set; }
        
        /// <summary>
        /// Network resource for this availability group.
        /// </summary>
        public String ResourceNetworkName { get; set; }

        /// <summary>
        /// List of available nodes for this availability group.
        /// </summary>
        public List<String> Nodes { get; set; }

        /// <summary>
        /// This is a public field, not a property. The constructor gives each group its own
        /// instance, so it is non-null unless reassigned.
        /// </summary>
        public MSClusterGroupService ClusterGroupService;

        /// <summary>
        /// Cluster group this availability group belongs to.
        /// 
        /// This variable is currently only set for SharePoint backups.
        /// </summary>
        public string ClusterGroup { get; set; }

        public string CurrentOwner { get; set; }

        /// <summary>
        /// Default AvailabilityGroup constructor.  Sets all of the property variables
        /// to their initial state.
        /// </summary>
        public MSAvailabilityGroup()
        {
            Name = string.Empty ;
            Listeners = new List<String> ();
            IsInUse = false;
            ResourceName = string.Empty ;
            ResourceNetworkName = string.Empty ;
            Nodes = new List<String> ();
            ClusterGroupService = new MSClusterGroupService();
            CurrentOwner = string.Empty;
            this.ClusterGroup = string.Empty;
        }

        /// <summary>
        /// Add a node to the list of nodes in the availability group.
        /// </summary>
        /// <param name="nodeName">Node to add to available nodes list.</param>
        /// <returns>Result of node addition.</returns>
        internal bool AddNode(string nodeName)
        {
            // Default string equality is ordinal and case-sensitive, so "Node1" and "node1" are
            // both kept. Returns false and leaves the list unchanged when the name is already
            // present.
            if ( !Nodes.Contains (nodeName) ) {
                Nodes.Add (nodeName);
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Each subclass declares its own ShareDisks list. The base constructor runs first, so the
    /// inherited lists are also ready.
    /// </summary>
    class MSSqlGroup : MSAvailabilityGroup
    {
        public List<ShareDisk> ShareDisks { get; set; }

        internal MSSqlGroup()
        {
            ShareDisks = new List<ShareDisk>();
        }

        internal void AddShareDisk(ShareDisk shareDisk)
        {
            // ShareDisk does not override Equals, so Contains compares references. Only the same
            // instance is skipped, and two objects for one disk ID are both added.
            if ( !ShareDisks.Contains(shareDisk) )
                ShareDisks.Add (shareDisk);
        }
    }

    class MSSharepointGroup : MSAvailabilityGroup
    {
        public List<ShareDisk> ShareDisks { get; set; }

        internal MSSharepointGroup()
        {
            ShareDisks = new List<ShareDisk>();
        }

        internal void AddShareDisk(ShareDisk shareDisk)
        {
            // This uses the same reference comparison as MSSqlGroup, so a second object with the
            // same ID is added.
            if ( !ShareDisks.Contains(shareDisk) )
                ShareDisks.Add (shareDisk);
        }

        /// <summary>
        /// Add a listener to the list of listeners for this availabilty group.
        /// </summary>
        /// <param name="listener">Listener to add.</param>
        internal void AddListener(string listener)
        {
            // Adds to the inherited Listeners list. A duplicate is skipped silently, compared
            // case-sensitively.
            if ( !Listeners.Contains(listener) )
                Listeners.Add (listener);
        }
    }

    class MSClusterNode
    {
        public string Name { get; set; }
        public ClusterNodeState State { get; set; }
        public UInt32 MajorVersion { get; set; }
        public UInt32 MinorVersion { get; set; }
        public UInt32 BuildNumber { get; set; }
        public bool IsClusterOwner { get; set; }

        public MSClusterNode()
        {
            Name = string.Empty;
            State = ClusterNodeState.Unknown;
            // BuildNumber is not set here and stays 0.
            MajorVersion = 6;
            MinorVersion = 0;
            IsClusterOwner = false;
        }
    }

    class MSClusterNetworkInterface
    {
        /// <summary>
        /// Name of this network interface.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Associated hardware adapter name.
        /// </summary>
        public string Adapter { get; set; }

        /// <summary>
        /// Associated hardware adapdter GUID.
        /// </summary>
	    public string AdapterId	{ get; set; }

        /// <summary>
        /// MAC Address for this network interface.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Unique resource GUID id to file communications.
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Parent cluster network name.
        /// </summary>
        public string Network { get; set; }

        public string Node { get; set; }

        public string[] IPv4AddressArray { get; set; }

        public string[] IPv6AddressArray { get; set; }

        public MSClusterNetworkInterface()
        {
            Name = string.Empty;
            Adapter = string.Empty;
            AdapterId = string.Empty;
            Address = string.Empty;
            DeviceId = string.Empty;
            Network = string.Empty;
            // Both address arrays start null, unlike the lists in MSClusterNetwork, which start
            // empty. Check for null before enumerating.
            IPv4AddressArray = null;
            IPv6AddressArray = null;
        }
    }

    class MSClusterNetwork
    {
        public string Name { get; set; }

        public string Address { get; set; }

        public ClusterNetworkRole Role { get; set; }

        public List<string> Ipv4Addresses { get; set; }

        public List<string> Ipv6Addresses { get; set; }

        public List<string> Ipv4PrefixLengths { get; set; }

        public List<string> Ipv6PrefixLengths { get; set; }

        public string AddressMask { get; set; }

        public ClusterNetworkState State { get; set; }

        public MSClusterNetwork()
        {
            Name = string.Empty;
            Address = string.Empty;
            AddressMask = string.Empty;
            // The four lists are filled independently. Nothing here keeps an address list and its
            // prefix-length list the same length.
            Ipv4Addresses = new List<string>();
            Ipv4PrefixLengths = new List<string>();
            Ipv6Addresses = new List<string>();
            Ipv6PrefixLengths = new List<string>();
            State = ClusterNetworkState.Unknown;
            Role = ClusterNetworkRole.ClusterNetwrokRoleNone;
        }
    }

    #region MSCluster CSV
    class MSClusterCSV
    {
        public string Name { get; set; }

        /// <summary>
        /// Denotes if the snapshot is available.  If the snapshot is not found, it is
        /// either offline or disabled.  
        /// 
        /// 0:Success 
        /// 1:Snapshot not found.
        /// 2:Snapshot disabled.
        /// 3:Snapshot offline.
        /// </summary>
        public int BackupState { get; set; }

        /// <summary>
        /// Volume information for the snapshot being backed-up.
        /// </summary>
		public string VolumeName { get; set; }

        /// <summary>
        /// Owner of the particular snapshot being backed-up
        /// </summary>
		public string OwnerNode{ get; set; }

        public MSClusterCSV()
        {
            Name = string.Empty;
            // 0 means success per the states above, so a new object reports success before any
            // check has run.
            BackupState = 0;
            VolumeName = string.Empty;
            OwnerNode = string.Empty;
        }
    }
    #endregion MSCluster CSV
}
