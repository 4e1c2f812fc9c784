/*
 * Holds the settings objects that cluster client configuration fills in and reads back.
 * ClientSettingsBase keeps the client's directories, service account and registration flag. It is
 * extended for federated clients, which get a cluster group with its own IP and network name, and
 * for failover clients, whose service and resource names are derived from the cluster group name;
 * always-on, SQL and SharePoint variants sit on top of those. Most setters write a debug line with
 * the old and new value before storing. Each Clear override calls base.Clear first and then resets
 * fields of its own level. AvailabilityGroup, its SQL and SharePoint subtypes, and
 * ClusterGroupService describe cluster groups as found, the last built empty or copied from an
 * MSClusterGroupService.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using RENRILIO.FENDABEX.WMI.MSCluster;

namespace RENRILIO.FENDABEX.Common
{
    /// <summary>
    /// Settings common to every kind of cluster client: where the client keeps its files, how its
    /// agent service logs on and whether the client gets registered with the server once configured.
    /// </summary>
    class ClientSettingsBase
    {
        #region Private fields
        /// <summary>
        /// The field initializers match what Clear restores, so a new instance and a cleared one
        /// agree: not installed, auto-registration on, text fields at the NotAvailable placeholder,
        /// and empty address and name lists.
        /// </summary>
        private bool isInstalled = false;
        private bool autoRegisterClient = true;
        private string garladexClusterVarDir = ClusterConstants.NotAvailableStringConst;
        private string garladexClusterSysDir = ClusterConstants.NotAvailableStringConst;
        private string serviceStartName = ClusterConstants.NotAvailableStringConst;
        private string servicePassword = ClusterConstants.NotAvailableStringConst;
        private List<string> ipAddresses = new List<string>();
        private List<string> dnsNames = new List<string>();
        #endregion

        #region Public properties
        /// <summary>
        /// Each logged setter here writes the old and new value at debug level before storing, so a
        /// change can be traced in the log; bools print as True or False, and a null string simply
        /// appears as empty text.
        /// </summary>
        internal bool IsInstalled {
            get { return isInstalled; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "ClientSettingsBase" + ".IsInstalled" + " from '" + isInstalled.ToString() + "' to '" + value.ToString() + "'.");
                isInstalled = value;
            }
        }

        /// <summary>
        /// Get and set whether the client is brought online and registered once it is configured.
        /// </summary>
        internal bool AutoRegisterClient {
            get { return autoRegisterClient; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "ClientSettingsBase" + ".AutoRegisterClient" + " from '" + autoRegisterClient.ToString() + "' to '" + value.ToString() + "'.");
                autoRegisterClient = value;
            }
        }

        internal string GarladexClusterVarDir {
            get { return garladexClusterVarDir; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "ClientSettingsBase" + ".GarladexClusterVarDir" + " from '" + garladexClusterVarDir + "' to '" + value + "'.");
                garladexClusterVarDir = value;
            }
        }

        internal string GarladexClusterSysDir {
            get { return garladexClusterSysDir; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "ClientSettingsBase" + ".GarladexClusterSysDir" + " from '" + garladexClusterSysDir + "' to '" + value + "'.");
                garladexClusterSysDir = value;
            }
        }

        /// <summary>
        /// Get and set the account the agent service logs on as.
        /// </summary>
        internal string ServiceStartName {
            get { return serviceStartName; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "ClientSettingsBase" + ".ServiceStartName" + " from '" + serviceStartName + "' to '" + value + "'.");
                serviceStartName = value;
            }
        }

        /// <summary>
        /// Get and set the password of the agent service account; never written to the log.
        /// </summary>
        internal string ServicePassword {
            get { return servicePassword; }
            set { servicePassword = value; }
        }

        /// <summary>
        /// Unlike the string properties, the two list setters replace the list without logging. The
        /// getters hand out the live list, so a caller that adds to it changes these settings
        /// directly.
        /// </summary>
        internal List<string> IpAddresses {
            get { return ipAddresses; }
            set { ipAddresses = value; }
        }

        internal List<string> DnsNames {
            get { return dnsNames; }
            set { dnsNames = value; }
        }
        #endregion

        internal ClientSettingsBase()
        {
        }

        /// <summary>
        /// Goes through the property setters rather than the fields, so each logged property leaves
        /// a debug line on reset. New list instances are assigned, so lists handed out earlier by
        /// the getters are no longer tied to these settings.
        /// </summary>
        internal virtual void Clear()
        {
            IsInstalled = false;
            AutoRegisterClient = true;
            GarladexClusterVarDir = ClusterConstants.NotAvailableStringConst;
            GarladexClusterSysDir = ClusterConstants.NotAvailableStringConst;
            ServiceStartName = ClusterConstants.NotAvailableStringConst;
            ServicePassword = ClusterConstants.NotAvailableStringConst;
            IpAddresses = new List<string>();
            DnsNames = new List<string>();
        }
    }

    /// <summary>
    /// Client settings for a federated (virtual) cluster client such as the Exchange DAG client: the client
    /// gets a cluster group of its own with an IP address and a network name.
    /// </summary>
    class FederatedClientSettings : ClientSettingsBase
    {
        #region Private fields
        private string backupAgentIP = ClusterConstants.NotAvailableStringConst;
        private string backupAgentMask = ClusterConstants.NotAvailableStringConst;
        private string backupAgentName = ClusterConstants.NotAvailableStringConst;
        private string clusterGroup = ClusterConstants.NotAvailableStringConst;
        private string clusterAgentServiceResource = ClusterConstants.NotAvailableStringConst;
        private string selectedClusterNetwork = ClusterConstants.NotAvailableStringConst;
        #endregion

        #region Public properties
        /// <summary>
        /// Stored as text exactly as given, with no format check on the address, mask or name, the
        /// same as every other setter in this file.
        /// </summary>
        internal string BackupAgentIP {
            get { return backupAgentIP; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FederatedClientSettings" + ".BackupAgentIP" + " from '" + backupAgentIP + "' to '" + value + "'.");
                backupAgentIP = value;
            }
        }

        internal string BackupAgentMask {
            get { return backupAgentMask; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FederatedClientSettings" + ".BackupAgentMask" + " from '" + backupAgentMask + "' to '" + value + "'.");
                backupAgentMask = value;
            }
        }

        internal string BackupAgentName {
            get { return backupAgentName; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FederatedClientSettings" + ".BackupAgentName" + " from '" + backupAgentName + "' to '" + value + "'.");
                backupAgentName = value;
            }
        }

        internal string ClusterGroup {
            get { return clusterGroup; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FederatedClientSettings" + ".ClusterGroup" + " from '" + clusterGroup + "' to '" + value + "'.");
                clusterGroup = value;
            }
        }

        internal string ClusterAgentServiceResource {
            get { return clusterAgentServiceResource; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FederatedClientSettings" + ".ClusterAgentServiceResource" + " from '" + clusterAgentServiceResource + "' to '" + value + "'.");
                clusterAgentServiceResource = value;
            }
        }

        internal string SelectedClusterNetwork {
            get { return selectedClusterNetwork; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "FederatedClientSettings" + ".SelectedClusterNetwork" + " from '" + selectedClusterNetwork + "' to '" + value + "'.");
                selectedClusterNetwork = value;
            }
        }
        #endregion

        internal FederatedClientSettings()
        {
        }

        /// <summary>
        /// Resets the shared base settings first, then the six federated fields back to the
        /// placeholder; ProxyClientSettings inherits this override unchanged.
        /// </summary>
        internal override void Clear()
        {
            base.Clear();
            BackupAgentIP = ClusterConstants.NotAvailableStringConst;
            BackupAgentMask = ClusterConstants.NotAvailableStringConst;
            BackupAgentName = ClusterConstants.NotAvailableStringConst;
            ClusterGroup = ClusterConstants.NotAvailableStringConst;
            ClusterAgentServiceResource = ClusterConstants.NotAvailableStringConst;
            SelectedClusterNetwork = ClusterConstants.NotAvailableStringConst;
        }
    }

    /// <summary>
    /// Client settings for the proxy file server client, a federated client of its own kind.
    /// </summary>
    class ProxyClientSettings : FederatedClientSettings
    {
    }

    /// <summary>
    /// The backup server the agents register with, and the agent's own settings for it.
    /// The defaults are used wherever the cluster holds no configured agent to read them from.
    /// </summary>
    class GarladexServerSettings
    {
        #region Public properties
        /// <summary>
        /// Plain auto-properties with no change logging, so assignments here leave no trace in the
        /// log; the constructor gives their starting values.
        /// </summary>
        internal string GarladexServerName { get; set; }
        internal string GarladexServerIP { get; set; }
        internal string GarladexServerPortNumber { get; set; }
        internal string GarladexAgentLocalPortNumber { get; set; }
        internal string GarladexBackupDomain { get; set; }
        internal string GarladexSysDir { get; set; }
        internal string DefaultGarladexClusterVarDir { get; set; }
        internal string NetBindIP { get; set; }

        /// <summary>
        /// True when the agent is given the server's name (--mcsaddr) rather than its IP address.
        /// </summary>
        internal bool UseServerNameNotIP { get; set; }

        /// <summary>
        /// Directories created while configuring, so that a failed configuration can remove them again.
        /// </summary>
        internal List<DirectoryInfo> CreatedDirectories { get; set; }
        #endregion

        /// <summary>
        /// Server name, IP and bind address begin as placeholders to be filled in, while both ports
        /// and the backup domain take the ClusterConstants defaults. The two directories start as
        /// empty strings rather than the placeholder. The created-directory list starts empty, so
        /// callers can add to it without a null check.
        /// </summary>
        internal GarladexServerSettings()
        {
            GarladexServerName = ClusterConstants.NotAvailableStringConst;
            GarladexServerIP = ClusterConstants.NotAvailableStringConst;
            GarladexServerPortNumber = ClusterConstants.DefaultGarladexServerPort;
            GarladexAgentLocalPortNumber = ClusterConstants.DefaultGarladexLocalPort;
            GarladexBackupDomain = ClusterConstants.DefaultGarladexClientDomain;
            GarladexSysDir = string.Empty;
            DefaultGarladexClusterVarDir = string.Empty;
            NetBindIP = ClusterConstants.NotAvailableStringConst;
            UseServerNameNotIP = true;
            CreatedDirectories = new List<DirectoryInfo>();
        }
    }

    /// <summary>
    /// This is a base class for failover settings that will be inherited for always-on membership settings.
    /// </summary>
    class FailoverClientSettings : ClientSettingsBase
    {
        #region Private fields
        /// <summary>
        /// Every field here except nodes and cidBinFiles has a non-null starting value; those two
        /// start as null, so readers of Nodes or CidBinFiles must allow for null until a caller
        /// assigns them.
        /// </summary>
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
        /// <summary>
        /// These setters call ToString on both the old and the new value, so assigning null throws
        /// a NullReferenceException before anything is stored; the same holds for the string
        /// setters of the derived classes below.
        /// </summary>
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

        /// <summary>
        /// Kept as a string, like the other port values in this file, and starting at
        /// DefaultGarladexServerPort.
        /// </summary>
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
                // The old array goes through ToString and is logged as the word null when unset,
                // while the new one is flattened through Helpers.ConvertStringArrayToString.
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
                // Both lists are flattened only to build the log message; an unset old list logs
                // as empty text.
                string prevList = string.Empty;
                if (cidBinFiles != null) { prevList = Helpers.ConvertStringArrayToString(cidBinFiles.ToArray()); }
                string newList = string.Empty;
                // A null value is ignored: the current list stays and no log line is written, so
                // once set, CidBinFiles cannot be put back to null through this setter.
                if (value != null)
                {
                    newList = Helpers.ConvertStringArrayToString(value.ToArray());
                    Logging.LogCreate().Debug("Changing " + "FailoverClientSettings" + ".CidBinFiles" + " from '" + prevList.ToString() + "' to '" + newList.ToString() + "'.");
                    cidBinFiles = value;
                }
            }
        }

        /// <summary>
        /// Setting the group name also rebuilds four dependent names, so a change of group should
        /// go through here. Setting one of those four properties afterwards overrides its derived
        /// value until the next assignment to ClusterGroupName.
        /// </summary>
        internal string ClusterGroupName {
            get { return clusterGroupName; }
            set
            {
                // Stored first because the names below are built from the new value. ServiceName
                // and ServiceDisplayName fill a ClusterConstants format string with the short or
                // full application name and then append the group name. The agent resource name
                // follows the same pattern with the full application name. The network-addressable
                // resource is named exactly after the group: for group G1 it becomes G1, and each
                // of the other three derived names ends in G1.
                clusterGroupName = value;
                ServiceName = String.Format(ClusterConstants.clusterServiceNamePrefix, ClusterConstants.AppShortName) + clusterGroupName;
                ServiceDisplayName = String.Format(ClusterConstants.clusterServiceDisplayNamePrefix, ClusterConstants.AppFullName) + clusterGroupName;
                ClusterGroupNetworkAddressableResourceName = clusterGroupName;
                ClusterGroupAgentResourceName = String.Format(ClusterConstants.clusterServiceResourcePrefix, ClusterConstants.AppFullName) + clusterGroupName;
                // ClusterGroupNetworkName is not derived from the group name; the log shows
                // whatever value it already holds. This setter logs the new derived values instead
                // of an old-to-new change.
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
            // Assignments go through the setters, so constructing an instance writes a debug line
            // per property. ClusterGroupName comes after the four names it derives, so those end
            // up as the prefixed forms built from the placeholder rather than the bare
            // placeholder.
            ServiceName = ClusterConstants.NotAvailableStringConst;
            ServiceDisplayName = ClusterConstants.NotAvailableStringConst;
            ServiceDescription = ClusterConstants.NotAvailableStringConst;
            ClusterGroupAgentResourceName = ClusterConstants.NotAvailableStringConst;
            ClusterGroupNetworkName = ClusterConstants.NotAvailableStringConst;
            ClusterGroupNetworkAddressableResourceName = ClusterConstants.NotAvailableStringConst;
            ClusterGroupName = ClusterConstants.NotAvailableStringConst;
            ServerPort = ClusterConstants.DefaultGarladexServerPort;
        }

        /// <summary>
        /// Resets the base settings first, then repeats the constructor's assignments in the same
        /// order, so the derived names come out exactly as after construction. Nodes and
        /// CidBinFiles are left untouched and keep their current values.
        /// </summary>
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

    /// <summary>
    /// Adds the state of one always-on group choice to the failover settings: an
    /// install-availability flag, the chosen listener, the current owner and the availability group
    /// name.
    /// </summary>
    class AlwaysonClientSettings : FailoverClientSettings
    {
        /// <summary>
        /// Not initialized explicitly, so it starts as false before the constructor also sets it,
        /// writing a debug line.
        /// </summary>
        private bool availabilityForInstall;
        private string selectedGroupListener = ClusterConstants.NotAvailableStringConst;
        private string currentOwner = ClusterConstants.NotAvailableStringConst;
        private string availabilityGroupName = ClusterConstants.NotAvailableStringConst;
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

        internal string AvailabilityGroupName {
            get { return availabilityGroupName; }
            set
            {
                Logging.LogCreate().Debug("Changing " + "AlwaysonClientSettings" + ".AvailabilityGroupName" + " from '" + availabilityGroupName.ToString() + "' to '" + value.ToString() + "'.");
                availabilityGroupName = value;
            }
        }

        #endregion

        /// <summary>
        /// This is a constructor for client's always-on membership settings.
        /// </summary>
        internal AlwaysonClientSettings()
        {
            // Runs after the FailoverClientSettings constructor. AvailabilityGroupName is not set
            // here or in Clear, so it keeps its field initializer at first and keeps any assigned
            // value across Clear.
            AvailabilityForInstall = false;
            SelectedGroupListener = ClusterConstants.NotAvailableStringConst;
            CurrentOwner = ClusterConstants.NotAvailableStringConst;
        }

        internal override void Clear()
        {
            base.Clear();
            AvailabilityForInstall = false;
            SelectedGroupListener = ClusterConstants.NotAvailableStringConst;
            CurrentOwner = ClusterConstants.NotAvailableStringConst;
        }
    }

    /// <summary>
    /// Client settings for clustered SQL plug-in.
    /// </summary>
    class SqlClientSettings : AlwaysonClientSettings
    {
        #region Private fields
        /// <summary>
        /// Starts at the placeholder, but the constructor then replaces it with an empty string.
        /// </summary>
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
            // A new instance therefore reports no shared disk as empty text. Clear is inherited
            // unchanged from AlwaysonClientSettings, so it leaves ShareDisk as it is.
            ShareDisk = string.Empty;
        }
    }

    /// <summary>
    /// A cluster group a plug-in can put its agent into: an availability group, or a SQL Server or SharePoint group.
    /// </summary>
    class AvailabilityGroup
    {
        internal string Name { get; set; }
        internal List<string> Listeners { get; set; }

        /// <summary>
        /// True when the group already holds an agent resource.
        /// </summary>
        internal bool IsInstalled { get; set; }
        internal List<string> NodeNames { get; set; }
        internal string CurrentOwner { get; set; }
        internal string ClusterGroup { get; set; }
        internal string ResourceNetworkName { get; set; }
        internal List<string> IpAddresses { get; set; }
        internal List<string> DnsNames { get; set; }

        /// <summary>
        /// The constructor the others chain to: it stores the name, the listeners, the installed
        /// flag and the node list as given, keeping the caller's list references rather than
        /// copies. Owner, cluster group and network name start as placeholders, and the address and
        /// DNS lists as new empty lists.
        /// </summary>
        internal AvailabilityGroup(string name, List<string> listeners, bool isInUse, List<string> nodes, string serviceName)
        {
            Name = name;
            Listeners = listeners;
            IsInstalled = isInUse;
            NodeNames = nodes;
            CurrentOwner = ClusterConstants.NotAvailableStringConst;
            ClusterGroup = ClusterConstants.NotAvailableStringConst;
            ResourceNetworkName = ClusterConstants.NotAvailableStringConst;
            IpAddresses = new List<string>();
            DnsNames = new List<string>();
        }

        /// <summary>
        /// Chains to the first constructor, passing resourceName in its serviceName position, then
        /// fills in the owner, cluster group and resource network name. The IP and DNS lists stay
        /// empty.
        /// </summary>
        internal AvailabilityGroup(string name, List<string> listeners, bool isInUse, List<string> nodes, string resourceName, string currentOwner, string clusterGroup, string resourceNetworkName)
            : this(name, listeners, isInUse, nodes, resourceName)
        {
            CurrentOwner = currentOwner;
            ClusterGroup = clusterGroup;
            ResourceNetworkName = resourceNetworkName;
        }

        /// <summary>
        /// Used when the group comes from a cluster group service: the cluster group is taken to be
        /// the group's own name, and the IP and DNS lists are read from clusterGroupService, which
        /// must not be null. ResourceNetworkName stays at the placeholder.
        /// </summary>
        internal AvailabilityGroup(string name, List<string> listeners, bool isInUse, List<string> nodes, string serviceName, string currentOwner, MSClusterGroupService clusterGroupService)
            : this(name, listeners, isInUse, nodes, serviceName)
        {
            CurrentOwner = currentOwner;
            ClusterGroup = name;
            IpAddresses = clusterGroupService.IpAddresses;
            DnsNames = clusterGroupService.DnsNames;
        }
    }

    /// <summary>
    /// Adds the group's shared disks to the service-based AvailabilityGroup form; the disk list is
    /// stored as given.
    /// </summary>
    class SqlGroup : AvailabilityGroup
    {
        internal List<ShareDisk> ShareDisks { get; set; }

        internal SqlGroup(string name, List<string> listeners, bool isInUse, List<string> nodes, string serviceName, string currentOwner, List<ShareDisk> disks, MSClusterGroupService clusterGroupService)
            : base(name, listeners, isInUse, nodes, serviceName, currentOwner, clusterGroupService)
        {
            ShareDisks = disks;
        }
    }

    /// <summary>
    /// Same shape as SqlGroup but a separate type, so code can tell a SharePoint group from a SQL
    /// group by its type.
    /// </summary>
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

        /// <summary>
        /// Unlike most text fields here, the client domain starts at DefaultGarladexClientDomain
        /// rather than the placeholder.
        /// </summary>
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
            // Repeats the field initializers through the setters, which only adds debug lines.
            // Clear is inherited unchanged, so it leaves SharedVolume and ClientDomain as they
            // are.
            SharedVolume = ClusterConstants.NotAvailableStringConst;
            ClientDomain = ClusterConstants.DefaultGarladexClientDomain;
        }
    }

    /// <summary>
    /// Describes a cluster group as read through MSClusterGroupService, or an empty one filled with
    /// placeholders. The group type is held twice, as the raw UInt64 and as the ClusterGroupTypes
    /// enum, and each setter updates the other so the two never disagree.
    /// </summary>
    class ClusterGroupService
    {
        /// <summary>
        /// Backing fields for the two views of the group type; both start at Unknown.
        /// </summary>
        private ulong groupType = (ulong)MSClusterGroupService.ClusterGroupTypes.Unknown;
        private MSClusterGroupService.ClusterGroupTypes clusterGroupType = MSClusterGroupService.ClusterGroupTypes.Unknown;
        public UInt64 AutoFailbackType { get; set; }
        public string Caption { get; set; }        
        public UInt64 Characteristics { get; set; }        
        public UInt64 DefaultOwner { get; set; }
        public string Description { get; set; }
        public UInt64 Flags { get; set; }
        /// <summary>
        /// The cast to the enum accepts any number, so a raw value with no named member is kept and
        /// later prints as that number in ToInfoString.
        /// </summary>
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
        /// <summary>
        /// Assigning the enum writes its underlying number back to groupType, the reverse of the
        /// GroupType setter.
        /// </summary>
        public MSClusterGroupService.ClusterGroupTypes ClusterGroupType { get { return clusterGroupType; } set { clusterGroupType = value; groupType=(ulong)clusterGroupType; } }

        
        /// <summary>
        /// Empty instance: text fields at NotAvailable, numbers at zero and lists empty.
        /// PartOfGroup, VarFolder and SysDir use the separate NotInstalled placeholder instead.
        /// </summary>
        internal ClusterGroupService()
        {
            AutoFailbackType = 0;
            Caption = ClusterConstants.NotAvailableStringConst;
            Characteristics = 0;
            DefaultOwner = 0;
            Description = ClusterConstants.NotAvailableStringConst;
            Flags = 0;
            // Going through the GroupType setter also sets ClusterGroupType to Unknown.
            GroupType = (ulong)MSClusterGroupService.ClusterGroupTypes.Unknown;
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

        /// <summary>
        /// Copies each property from msGroupService, which must not be null. GroupType is assigned
        /// through its setter, so ClusterGroupType is derived from the raw number rather than
        /// copied.
        /// </summary>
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

        /// <summary>
        /// Returns only the name, so anything that shows this object through ToString, such as a
        /// list control, displays the group name; a null Name gives null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// A one-line summary for logs; the group type appears as its enum name, or as its number
        /// when no member matches.
        /// </summary>
        public string ToInfoString()
        {
            return "Name = " + Name + ", DnsName = " + DnsName + ", Caption = " + Caption + ", GroupType = " + ClusterGroupType.ToString() + ", Id = " + Id + ", OwnerNode = " + OwnerNode + ", Status = " + Status;
        }
    }
}
