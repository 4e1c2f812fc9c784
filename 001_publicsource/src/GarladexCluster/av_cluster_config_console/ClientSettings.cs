using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using RENRILIO.FENDABEX.WMI.MSCluster;

namespace RENRILIO.FENDABEX.Common
{
    /// <summary>
    /// This is a base class for failover settings that will be inherited for always-on membership settings.
    /// </summary>
    class FailoverClientSettings : ClientSettingsBase
    {
        #region Private fields
        private string serviceName = ClusterConstants.NotAvailableStringConst;
        private string serviceDisplayName = ClusterConstants.NotAvailableStringConst;
        private string serviceDescription = ClusterConstants.NotAvailableStringConst;
        private string[] nodes = null;
        private string clusterGroupAgentResourceName = ClusterConstants.NotAvailableStringConst;
        private string clusterGroupNetworkAddressableResourceName = ClusterConstants.NotAvailableStringConst;
        private string serverPort = ClusterConstants.DefaultGarladexServerPort;
        List<string> cidBinFiles = null;
        private string clusterGroupName = ClusterConstants.NotAvailableStringConst;
        private string clusterGroupNetworkName = ClusterConstants.NotAvailableStringConst;
        #endregion
      
        #region Public properties
        internal string ServiceName {
            get { return serviceName; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FailoverClientSettings" + ".ServiceName" + " from '" + serviceName.ToString() + "' to '" + value.ToString() + "'.");
                serviceName = value;
            }
        }

        internal string ServiceDisplayName {
            get { return (serviceDisplayName); }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FailoverClientSettings" + ".ServiceDisplayName" + " from '" + serviceDisplayName.ToString() + "' to '" + value.ToString() + "'.");
                serviceDisplayName = value;
            }
        }

        internal string ServiceDescription {
            get { return serviceDescription; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FailoverClientSettings" + ".ServiceDescription" + " from '" + serviceDescription.ToString() + "' to '" + value.ToString() + "'.");
                serviceDescription = value;
            }
        }

        internal string ClusterGroupAgentResourceName {
            get { return clusterGroupAgentResourceName; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FailoverClientSettings" + ".ClusterGroupAgentResourceName" + " from '" + clusterGroupAgentResourceName.ToString() + "' to '" + value.ToString() + "'.");
                clusterGroupAgentResourceName = value;
            }
        }

        internal string ClusterGroupNetworkAddressableResourceName {
            get { return clusterGroupNetworkAddressableResourceName; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FailoverClientSettings" + ".ClusterGroupNetworkAddressableResourceName" + " from '" + clusterGroupNetworkAddressableResourceName.ToString() + "' to '" + value.ToString() + "'.");
                clusterGroupNetworkAddressableResourceName = value;
            }
        }

        internal string ServerPort {
            get { return serverPort; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FailoverClientSettings" + ".ServerPort" + " from '" + serverPort.ToString() + "' to '" + value.ToString() + "'.");
                serverPort = value;
            }
        }
               

        /// <summary>
        /// Get and set the array of cluster node names.
        /// </summary>
        internal string[] Nodes {
            get { return (nodes); }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FailoverClientSettings" + ".Nodes" + " from '" + ((nodes != null) ? nodes.ToString() : "null") + "' to '" + Helpers.ConvertStringArrayToString(value) + "'.");
                nodes = value;
            }
        }

          
        /// <summary>
        /// Get and set the list of CID files.
        /// </summary>
        internal List<string> CidBinFiles {
            get { return (cidBinFiles); }
            set
            { 
                string prevList = string.Empty;
                if (cidBinFiles != null) { prevList = Helpers.ConvertStringArrayToString(cidBinFiles.ToArray()); }
                string newList = string.Empty;
                if (value != null)
                {
                    newList = Helpers.ConvertStringArrayToString(value.ToArray());
                    Logging.LogCreate().Debug("Changing " + "FailoverClientSettings" + ".CidBinFiles" + " from '" + prevList.ToString() + "' to '" + newList.ToString() + "'.");
                    cidBinFiles = value;
                }
            }
        }

        internal string ClusterGroupName {
            get { return clusterGroupName; }
            set
            {
                clusterGroupName = value;
                ServiceName = String.Format(ClusterConstants.clusterServiceNamePrefix, ClusterConstants.AppShortName) + clusterGroupName;
                ServiceDisplayName = String.Format(ClusterConstants.clusterServiceDisplayNamePrefix, ClusterConstants.AppFullName) + clusterGroupName;
                ClusterGroupNetworkAddressableResourceName = clusterGroupName;
                ClusterGroupAgentResourceName = String.Format(ClusterConstants.clusterServiceResourcePrefix, ClusterConstants.AppFullName) + clusterGroupName;
                Logging.LogCreate().Debug("FailoverClientSettings.ClusterGroupName property: ClusterGroupName = '" + clusterGroupName + "', ServiceName = '" + ServiceName + "', ServiceDisplayName = '" + ServiceDisplayName + "', ClusterGroupNetworkAddressableResourceName = '" + ClusterGroupNetworkAddressableResourceName + "', ClusterGroupAgentResourceName = '" + ClusterGroupAgentResourceName + "', ClusterGroupNetworkName = '" + clusterGroupNetworkName);
            }
        }
        
        internal string ClusterGroupNetworkName {
            get { return clusterGroupNetworkName; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FailoverClientSettings" + ".ClusterGroupNetworkName" + " from '" + clusterGroupNetworkName.ToString() + "' to '" + value.ToString() + "'.");
                clusterGroupNetworkName = value;
            }
        }
        #endregion

        /// <summary>
        /// This is a base class constructor that will be inherited by the always-on client settings class
        /// </summary>
        internal FailoverClientSettings()
        {
            ServiceName = ClusterConstants.NotAvailableStringConst;
            ServiceDisplayName = ClusterConstants.NotAvailableStringConst;
            ServiceDescription = ClusterConstants.NotAvailableStringConst;
            ClusterGroupAgentResourceName = ClusterConstants.NotAvailableStringConst;
            ClusterGroupNetworkName = ClusterConstants.NotAvailableStringConst;
            ClusterGroupNetworkAddressableResourceName = ClusterConstants.NotAvailableStringConst;
            ClusterGroupName = ClusterConstants.NotAvailableStringConst;
            ServerPort = ClusterConstants.DefaultGarladexServerPort;
        }

        internal override void Clear()
        {
            base.Clear();
            ServiceName = ClusterConstants.NotAvailableStringConst;
            ServiceDisplayName = ClusterConstants.NotAvailableStringConst;
            ServiceDescription = ClusterConstants.NotAvailableStringConst;
            ClusterGroupAgentResourceName = ClusterConstants.NotAvailableStringConst;
            ClusterGroupNetworkName = ClusterConstants.NotAvailableStringConst;
            ClusterGroupNetworkAddressableResourceName = ClusterConstants.NotAvailableStringConst;
            ClusterGroupName = ClusterConstants.NotAvailableStringConst;
            ServerPort = ClusterConstants.DefaultGarladexServerPort;
        }
    }

    class AlwaysonClientSettings : FailoverClientSettings
    {
        private bool availabilityForInstall;
        private string selectedGroupListener = ClusterConstants.NotAvailableStringConst;
        private string currentOwner = ClusterConstants.NotAvailableStringConst;
        private string availatilityGroupName = ClusterConstants.NotAvailableStringConst;
        #region Public properties

        internal bool AvailabilityForInstall {
            get { return availabilityForInstall; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "AlwaysonClientSettings" + ".AvailabilityForInstall" + " from '" + availabilityForInstall.ToString() + "' to '" + value.ToString() + "'.");
                availabilityForInstall = value;
            }
        }

        internal string SelectedGroupListener {
            get { return selectedGroupListener; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "AlwaysonClientSettings" + ".SelectedGroupListener" + " from '" + selectedGroupListener.ToString() + "' to '" + value.ToString() + "'.");
                selectedGroupListener = value;
            }
        }

        internal string CurrentOwner {
            get { return currentOwner; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "AlwaysonClientSettings" + ".CurrentOwner" + " from '" + currentOwner.ToString() + "' to '" + value.ToString() + "'.");
                currentOwner = value;
            }
        }

        internal string AvailatilityGroupName {
            get { return availatilityGroupName; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "AlwaysonClientSettings" + ".AvailatilityGroupName" + " from '" + availatilityGroupName.ToString() + "' to '" + value.ToString() + "'.");
                availatilityGroupName = value;
            }
        }

        #endregion

        /// <summary>
        /// This is a constructor for client's always-on membership settings.
        /// </summary>
        internal AlwaysonClientSettings()
        {
            AvailabilityForInstall = false;
            SelectedGroupListener = ClusterConstants.NotAvailableStringConst;
            SelectedGroupListener = ClusterConstants.NotAvailableStringConst;
        }

        internal override void Clear()
        {
            base.Clear();
            AvailabilityForInstall = false;
            SelectedGroupListener = ClusterConstants.NotAvailableStringConst;
            SelectedGroupListener = ClusterConstants.NotAvailableStringConst;
        }
    }

    /// <summary>
    /// Client settings for clustered SQL plug-in.
    /// </summary>
    class SqlClientSettings : AlwaysonClientSettings
    {
        #region Private fields
        private string shareDisk = ClusterConstants.NotAvailableStringConst;
        #endregion

        #region Public properties
        /// <summary>
        /// Get and set the shared disk device.
        /// </summary>
        internal string ShareDisk {
            get { return shareDisk; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "SqlClientSettings" + ".ShareDisk" + " from '" + shareDisk.ToString() + "' to '" + value.ToString() + "'.");
                shareDisk = value;
            }
        }
        #endregion

        /// <summary>
        /// Constructor for a new SQL object.
        /// </summary>
        internal SqlClientSettings()
        {
            ShareDisk = string.Empty;
        }
    }

    class SharepointGroup : AvailabilityGroup
    {
        internal List<ShareDisk> ShareDisks { get; set; }

        internal SharepointGroup(string name, List<string> listeners, bool isInUse, List<string> nodes, string serviceName, string currentOwner, List<ShareDisk> disks, MSClusterGroupService clusterGroupService)
            : base(name, listeners, isInUse, nodes, serviceName, currentOwner, clusterGroupService)
        {
            ShareDisks = disks;
        }
    }

    /// <summary>
    /// Client settings for clustered Sharepoint plug-in.
    /// </summary>
    class SharepointClientSettings : AlwaysonClientSettings
    {
        #region Private Fields

        private string sharedVolume = ClusterConstants.NotAvailableStringConst;
        private string clientDomain = ClusterConstants.DefaultGarladexClientDomain;

        #endregion

        #region Public properties

        internal string SharedVolume {
            get { return sharedVolume; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "SharepointClientSettings" + ".SharedVolume" + " from '" + sharedVolume.ToString() + "' to '" + value.ToString() + "'.");
                sharedVolume = value;
            }
        }

        internal string ClientDomain {
            get { return clientDomain; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "SharepointClientSettings" + ".ClientDomain" + " from '" + clientDomain.ToString() + "' to '" + value.ToString() + "'.");
                clientDomain = value;
            }
        }

        #endregion

        /// <summary>
        /// Constructor for a new Sharepoint object.
        /// </summary>
        internal SharepointClientSettings()
        {
            SharedVolume = ClusterConstants.NotAvailableStringConst;
            ClientDomain = ClusterConstants.DefaultGarladexClientDomain;
        }
    }

    class ClusterGroupService
    {
        private ulong groupType = 9999;
        private MSClusterGroupService.ClusterGroupTypes clusterGroupType = MSClusterGroupService.ClusterGroupTypes.Unknown;
        public UInt64 AutoFailbackType { get; set; }
        public string Caption { get; set; }        
        public UInt64 Characteristics { get; set; }        
        public UInt64 DefaultOwner { get; set; }
        public string Description { get; set; }
        public UInt64 Flags { get; set; }
        public UInt64 GroupType { get { return groupType; } set { groupType = value; clusterGroupType = (MSClusterGroupService.ClusterGroupTypes)groupType; } }
        public string Id { get; set; }
        public bool IsCore { get; set; }
        public string Name { get; set; }
        public string DnsName { get; set; }
        public List<string> DnsNames { get; set; }
        public List<string> IpAddresses { get; set; }
        public string OwnerNode { get; set; }
        public bool PersistentState { get; set; }
        public UInt64 Priority { get; set; }
        public UInt64 State { get; set; }
        public string Status { get; set; }
        public UInt64 StatusInformation { get; set; }
        public string PartOfGroup { get; set; }
        public string VarFolder { get; set; }        
        public string SysDir { get; set; }
        public List<ShareDisk> Volumes { get; set; }
        public bool IsInstalled { get; set; }
        public MSClusterGroupService.ClusterGroupTypes ClusterGroupType { get { return clusterGroupType; } set { clusterGroupType = value; groupType=(ulong)clusterGroupType; } }

        
        internal ClusterGroupService()
        {
            AutoFailbackType = 0;
            Caption = ClusterConstants.NotAvailableStringConst;
            Characteristics = 0;
            DefaultOwner = 0;
            Description = ClusterConstants.NotAvailableStringConst;
            Flags = 0;
            GroupType = 9999;
            Id = ClusterConstants.NotAvailableStringConst;
            IsCore = false;
            DnsName = ClusterConstants.NotAvailableStringConst;
            DnsNames = new List<string>();
            IpAddresses = new List<string>();
            Name = ClusterConstants.NotAvailableStringConst;
            OwnerNode = ClusterConstants.NotAvailableStringConst;
            PersistentState = false;
            Priority = 0;
            State = 0;
            Status = ClusterConstants.NotAvailableStringConst;
            StatusInformation = 0;
            PartOfGroup = ClusterConstants.NotInstalledStringConst;
            VarFolder = ClusterConstants.NotInstalledStringConst;            
            SysDir = ClusterConstants.NotInstalledStringConst;
            Volumes = new List<ShareDisk>();
            IsInstalled = false;
        }

        internal ClusterGroupService(MSClusterGroupService msGroupService)
        {
            AutoFailbackType = msGroupService.AutoFailbackType;
            Caption = msGroupService.Caption;
            Characteristics = msGroupService.Characteristics;
            DefaultOwner = msGroupService.DefaultOwner;
            Description = msGroupService.Description;
            Flags = msGroupService.Flags;
            GroupType = msGroupService.GroupType;
            Id = msGroupService.Id;
            IsCore = msGroupService.IsCore;
            Name = msGroupService.Name;
            DnsName = msGroupService.DnsName;
            DnsNames = msGroupService.DnsNames;
            IpAddresses = msGroupService.IpAddresses;
            OwnerNode = msGroupService.OwnerNode;
            PersistentState = msGroupService.PersistentState;
            Priority = msGroupService.Priority;
            State = msGroupService.State;
            Status = msGroupService.Status;
            StatusInformation = msGroupService.StatusInformation;
            PartOfGroup = msGroupService.PartOfGroup;
            VarFolder = msGroupService.VarFolder;
            SysDir = msGroupService.SysDir;
            Volumes = msGroupService.Volumes;
            IsInstalled = msGroupService.IsInstalled;
        }

        public override string ToString()
        {
            return Name;
        }

        public string ToInfoString()
        {
            string info = "Name = " + Name + ", DnsName = " + DnsName + ", Caption = " + Caption + ", GroupType = " + ClusterGroupType.ToString() + ", Id = " + Id + ", OwnerNode = " + OwnerNode + ", Status = " + Status;
            return info;
        }
    }
}
