/*
 * Drives the console workflow that configures backup-agent clients on a Windows failover cluster,
 * one plug-in type at a time. ValidateEnvironment must run first. It builds the shared
 * ClusterConfigData, server settings, node list and plug-in list, then calls SetPlugInType to
 * choose the current plug-in and probe each node. ConstructClientSettings then reads command-line
 * flags from runflags into the current plug-in's settings object, validating ports, directories,
 * addresses and credentials on the way. Install and Uninstall pass those settings, together with
 * the agent and plug-in parameter strings built here, to native functions in the support DLL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.IO;
using System.Management;
using System.Diagnostics; //To access EventLog class
using System.Security.Principal;
using System.ServiceProcess;
using RENRILIO.FENDABEX.WMI.MSCluster;
using RENRILIO.FENDABEX.Common;
using System.DirectoryServices.AccountManagement;
using RENRILIO.FENDABEX.ClusterConfig.Console.Resources;

namespace RENRILIO.FENDABEX.ClusterConfig.Console
{
    /// <summary>
    /// Holds all state shared by validation, settings construction, and install or removal, so its
    /// methods expect to run on one instance in that order. Many members are virtual, so a derived
    /// workflow can replace a single step and keep the rest of the sequence.
    /// </summary>
    internal class WorkFlowBase : CmdBase       
    {
        #region variables
        /// <summary>
        /// These words are substituted into the status message that
        /// CreateClusterGroupNetworkResource logs after the native call returns.
        /// </summary>
        protected const string successfulText = "successful";
        protected const string unsuccessfulText = "unsuccessful";
        internal const int Max_Num_Clusters = 1;
        protected StringBuilder errorString;
        #region private
        private string productName = string.Empty;
        private string clientName = string.Empty;
        private string binDir = string.Empty;
        private string varDir = string.Empty;
        /// <summary>
        /// Only ConstructFederatedClientSettings sets this, and only for the ConfigureProxy
        /// operation.
        /// </summary>
        private bool isIpLessClusterConfiguration = false;
        /// <summary>
        /// Copied from the current plug-in by ConstructCommonClientSettings.
        /// ConstructAgentServiceParameters and Uninstall both append windows.pin to it before
        /// passing it on.
        /// </summary>
        private string pinFile = string.Empty;
        private string cmdFile = string.Empty;
        /// <summary>
        /// Filled by ConstructPluginParameters during Install and then handed to install_agents as
        /// the plug-in argument.
        /// </summary>
        private string pluginParameters = string.Empty;
        /// <summary>
        /// Filled by ConstructAgentServiceParameters during Install and then handed to
        /// install_agents as the agent argument.
        /// </summary>
        private string agentParameters  = string.Empty;
        private string proxyNodeSelected = string.Empty;
        /// <summary>
        /// When this holds a value, Configure of a federated client is refused and Remove skips the
        /// client lookup entirely.
        /// </summary>
        private string proxyNodeExisting = string.Empty;
        private string installPath = string.Empty;
        /// <summary>
        /// Stays Unknown until ValidateEnvironment reads it. IsWin2012OrNewer and InitPlugInList
        /// both depend on it, so they must run after that read.
        /// </summary>
        private ClusterConfigData.OSVersionType osVersion = ClusterConfigData.OSVersionType.Unknown;
        /// <summary>
        /// Static, so it is shared by every workflow instance. It is passed to install_agents and
        /// check_registration. ConstructCommonClientSettings replaces it with
        /// Program.avagentRegistrationTimeout whenever that value is non-zero.
        /// </summary>
        internal static int avagentRegistrationTimeout = 60;
        /// <summary>
        /// Starts true and is overwritten by the install-directory lookup in ValidateEnvironment,
        /// which throws when the lookup reports false.
        /// </summary>
        private bool gotGarladexInfo = true;
        private string avInstallDirBin = String.Empty; //Directory that gets populated after Garladex Windows Agent installation  
        private string avInstallDirVar = String.Empty; //Directory that gets populated after Garladex Windows Agent installation              
        private string clusterTypeDescriptionAbbrev = String.Empty; //Abbreviation relevant to cluster type
        private bool isIPv4 = true; //Is client to be set IPv4
        /// <summary>
        /// Summarises the per-node agent flags. DetermineInstalledNodes computes it and
        /// ConstructFederatedConfigureClientSettings reads it.
        /// </summary>
        internal enum NodesInstalled { Unknown = -1, NoNodesInstalled = 0, SomeNodesInstalled, AllNodesInstalled }; 
        private NodesInstalled whatNodesInstalled = NodesInstalled.Unknown;            
        /// <summary>
        /// Static time window that CheckRegistration uses to limit the agent log scan. An end time
        /// still at MinValue means the window runs until the moment of the scan.
        /// </summary>
        private static DateTime operationStartTime = DateTime.MinValue;
        private static DateTime operationEndTime = DateTime.MinValue;
        /// <summary>
        /// Filled from the cluster by RetrieveInitialClusterInformation. SetPlugInType later writes
        /// per-node install flags into these same ClusterNode objects.
        /// </summary>
        private List<ClusterNode> clusterNodes = new List<ClusterNode>();
        private string localNodeName = string.Empty;
        /// <summary>
        /// Filled by InitPlugInList. SetPlugInType appends to it when asked for a type the list
        /// lacks.
        /// </summary>
        private List<PlugIn> plugInList = new List<PlugIn>();
        protected PlugIn.PlugInTypes currentPlugInType = PlugIn.PlugInTypes.Unknown;
        /// <summary>
        /// Set only by SetPlugInType. Init, ConstructClientSettings and Install all dereference it,
        /// so a plug-in type must be chosen before any of them runs.
        /// </summary>
        private PlugIn currentPlugIn = null;
        private string virtualClientName = string.Empty; //Cluster group or relationship name
        /// <summary>
        /// Decided by SetPlugInType from the plug-in type. It selects the Federated or Failover
        /// branches in the prerequisite checks and the node probing.
        /// </summary>
        private ClusterConfigData.VirtualClientTypes virtualClientType = ClusterConfigData.VirtualClientTypes.Unknown;
        private bool isUserAdmin = false; //Does the user have admin privileges to set show, start, and stop          
        private bool doMultipleClustersExist = false;
        /// <summary>
        /// Replaced during ValidateEnvironment by the result of RetrieveGarladexServerInformation.
        /// The Construct methods then overwrite individual fields from command-line flags or from
        /// an existing agent.
        /// </summary>
        private GarladexServerSettings garladexServerSettings;
        /// <summary>
        /// The cluster snapshot that nearly every method here reads. ValidateEnvironment creates it
        /// before anything else.
        /// </summary>
        private ClusterConfigData currentClusterData;
        private ClientSettingsBase clientSettings;
        #region Dll Imports
        /// <summary>
        /// Every import below binds to this DLL. Each import sets SetLastError, so
        /// Marshal.GetLastWin32Error returns the native failure code after a call returns false.
        /// </summary>
        internal const string supportDllName = "av_cluster_config_support.dll";
        /// <summary>
        /// The return value is marshalled as a one-byte boolean (UnmanagedType.I1). Strings are
        /// passed as UTF-16 pointers, and the node list as an array of them. number_nodes must
        /// equal the array length, which is why Install passes nodes.Length.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool install_agents
        (
            int number_nodes,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] clusterNodeArray,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterName,
            [MarshalAs(UnmanagedType.LPWStr)] string cmdPath,
            [MarshalAs(UnmanagedType.LPWStr)] string varDir,
            [MarshalAs(UnmanagedType.LPWStr)] string serviceName,
            [MarshalAs(UnmanagedType.LPWStr)] string serviceDisplayName,
            [MarshalAs(UnmanagedType.LPWStr)] string serviceDescription,
            [MarshalAs(UnmanagedType.LPWStr)] string serviceStartName,
            [MarshalAs(UnmanagedType.LPWStr)] string servicePassword,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupAgentResourceName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkNodeName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkResourceName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkIpAddress,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkIpAddressResourceName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkClusterNetworkName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkNetmask,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkFamily,
            [MarshalAs(UnmanagedType.LPWStr)] string agentParameters,
            [MarshalAs(UnmanagedType.LPWStr)] string pluginParameters,
            bool activate,
            int registration_timeout
        );

        /// <summary>
        /// Takes the node array and a pin-include list, with the same one-byte boolean result as
        /// the other imports.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool add_agents 
        (
            int number_nodes,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] clusterNodeArray,            
            [MarshalAs(UnmanagedType.LPWStr)] string pinInclude
        );

        /// <summary>
        /// Uninstall calls this with the Up nodes that have an agent. The pin list it passes has
        /// windows.pin appended.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool uninstall_agents
        (
            int number_nodes,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] clusterNodeArray,            
            [MarshalAs(UnmanagedType.LPWStr)] string pinInclude
        );

        /// <summary>
        /// Takes the nodes along with the names of the group, the agent resource and the service,
        /// plus the agent parameter string.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool uninstall_agent_run
        (
            int number_nodes,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] clusterNodeArray,
            [MarshalAs(UnmanagedType.LPWStr)] string clustergroup_name,
            [MarshalAs(UnmanagedType.LPWStr)] string clustergroup_agent_resourcename,
            [MarshalAs(UnmanagedType.LPWStr)] string servicename,
            [MarshalAs(UnmanagedType.LPWStr)] string agent_parameters
        );

        /// <summary>
        /// Wrapped by InstallAgentServiceOnNodes. servicePassword may be an empty string, because
        /// Install uses an empty password for the system account.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool install_agent_service_on_nodes
        (
            int number_nodes,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] clusterNodeArray,
            [MarshalAs(UnmanagedType.LPWStr)] string serviceName,
            [MarshalAs(UnmanagedType.LPWStr)] string serviceDisplayName,
            [MarshalAs(UnmanagedType.LPWStr)] string serviceDescription,
            [MarshalAs(UnmanagedType.LPWStr)] string serviceStartName,
            [MarshalAs(UnmanagedType.LPWStr)] string servicePassword
        );

        /// <summary>
        /// Wrapped by CreateClusterGroupNetworkResource, which derives the family argument from the
        /// parsed IP address.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool create_cluster_group_network_resource
        (
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupAgentResourceName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkNodeName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkResourceName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkIpAddress,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkIpAddressResourceName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkClusterNetworkName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkNetmask,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkFamily
        );

        /// <summary>
        /// Wrapped by CreateAgentResourceInClusterGroup. The agent resource is created in the named
        /// group and linked to the named network resource.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool create_agent_resource_in_group
        (
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupAgentResourceName,
            [MarshalAs(UnmanagedType.LPWStr)] string serviceName,
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupNetworkResourceName,
            [MarshalAs(UnmanagedType.LPWStr)] string agentParameters
        );

        /// <summary>
        /// Wrapped by StartBackupAgent, which passes the agent resource name.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool start_backup_agent
        (
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupAgentResourceName
        );

        /// <summary>
        /// Wrapped by CheckRegistration. The var dir tells the native side where the agent keeps
        /// its files, and the timeout is the shared avagentRegistrationTimeout.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool check_registration
        (
            [MarshalAs(UnmanagedType.LPWStr)] string varDir,
           int registration_timeout
        );

        /// <summary>
        /// Wrapped by DeleteAgentServiceOnNodes. The service is deleted on each node in the array.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool delete_agent_service_on_nodes
        (
            int numberNodes,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] clusterNodeArray,
            [MarshalAs(UnmanagedType.LPWStr)] string serviceName
        );

        /// <summary>
        /// Wrapped by DeleteClusterResource, which passes a single resource name.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool delete_cluster_resource
        (
            [MarshalAs(UnmanagedType.LPWStr)] string resourceName
        );

        /// <summary>
        /// Deletes the cluster group with the given name.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool delete_cluster_group
        (
            [MarshalAs(UnmanagedType.LPWStr)] string groupName
        );

        /// <summary>
        /// Wrapped by UninitializeAgent, which calls it only after confirming that the resource
        /// exists.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool uninitialize_agent
        (
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupAgentResourceName,
            [MarshalAs(UnmanagedType.LPWStr)] string agentParameters
        );

        /// <summary>
        /// The native side writes its result into the caller's StringBuilder. bufferSize should not
        /// exceed that builder's capacity, which is the usual contract for a StringBuilder output
        /// buffer.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static bool get_network_resources_from_plugins_group
        (
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupName,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder clusterGroupAgentNetworkResourceName,
            int bufferSize
        );

        /// <summary>
        /// Takes a single wide-string argument.
        /// </summary>
        [DllImport(supportDllName, ExactSpelling = false, SetLastError = true)]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        internal extern static void set_prefix
        (
            [MarshalAs(UnmanagedType.LPWStr)] string setprefix
        );

        #endregion
        #endregion
        #region internal variables

        //Common
        internal WorkFlowBase(string[] tempArgs)
            : base(tempArgs)
        {            
            // runflags, which every Construct method searches, is supplied by CmdBase from the
            // same argument array.
            errorString = new StringBuilder();           
        }

        internal virtual void Init()
        {           
            // CurrentPlugIn must already be set by SetPlugInType, or this dereferences null.
            // Install reads ClientSettings for the var dir, the start account and the
            // auto-register flag.
            this.ClientSettings = this.CurrentPlugIn.GetClientSettings();
        }

        internal string ProductName
        {
            get { return this.productName; }
            set { this.productName = value; }
        }

        internal string ClientName
        {
            get { return this.clientName; }
            set { this.clientName = value; }
        }

        internal string BinDir
        {
            get { return this.binDir; }
            set { this.binDir = value; }
        }

        internal string VarDir
        {
            get { return this.varDir; }
            set { this.varDir = value; }
        }

        internal string PinFile
        {
            get { return this.pinFile; }
            set { this.pinFile = value; }
        }

        internal string CmdFile
        {
            get { return this.cmdFile; }
            set { this.cmdFile = value; }
        }

        internal bool IsIpLessClusterConfiguration
        {
            get { return this.isIpLessClusterConfiguration; }
            set { this.isIpLessClusterConfiguration = value; }
        }

        internal string ProxyNodeSelected
        {
            get { return this.proxyNodeSelected; }
            set { this.proxyNodeSelected = value; }
        }

        internal string ProxyNodeExisting
        {
            get { return this.proxyNodeExisting; }
            set { this.proxyNodeExisting = value; }
        }

        internal string InstallPath
        {
            get { return this.installPath; }
            set { this.installPath = value; }
        }

        internal string PluginParameters
        {
            get { return this.pluginParameters; }
            set { this.pluginParameters = value; }
        }

        internal string AgentParameters
        {
            get { return this.agentParameters; }
            set { this.agentParameters = value; }
        }

        protected string ConcatenatedNetworkList
        {
            get
            {
                List<string> ipList = new List<string>();
                string netList = string.Empty;
                foreach (ClusterNode cn in this.ClusterNodes)
                {
                    ipList.AddRange(cn.IPv4AddressList);
                    ipList.AddRange(cn.IPv6AddressList);
                }
                try
                {
                    // Empty or null entries are dropped, so a node with an empty first entry adds
                    // no stray comma.
                    ipList.RemoveAll(network => string.IsNullOrEmpty(network));
                    netList = string.Join(",", ipList.ToArray());
                }
                catch (Exception ex)
                {
                    Program.Logger.Warn(string.Format(Resource1.Workflow_Base_NetList_Warn, ex.Message));
                    throw ex;
                }
                return netList;
            }
        }

        internal string ClusterTypeDescriptionAbbrev
        {
            get { return this.clusterTypeDescriptionAbbrev; }
            set { this.clusterTypeDescriptionAbbrev = value; }
        }        

        #region Console GUI Section
        internal List<PlugIn> PlugInList
        {
            // Exposes the live list, so callers see entries that SetPlugInType adds later.
            get { return plugInList; }
        }

        internal ClientSettingsBase ClientSettings
        {
            get { return clientSettings; }
            set { clientSettings = value; }
        }

        internal ClusterConfigData.VirtualClientTypes VirtualClientType
        {
            get 
            {
                return this.virtualClientType; 
            }
            set 
            {
                // Every change is logged at debug level so the path of plug-in selection can be
                // traced in the log.
                Program.Logger.Debug("Changing WorkFlowBase.VirtualClientType from '" + this.virtualClientType.ToString() + "' to '" + value.ToString() + "'.");
                this.virtualClientType = value; 
            }
        }

        internal string VirtualClientName
        {
            get { return this.virtualClientName; }
            set 
            {
                Program.Logger.Debug("Changing WorkFlowBase.VirtualClientName from '" + this.virtualClientName.ToString() + "' to '" + value.ToString() + "'.");
                this.virtualClientName = value; 
            }
        }

        internal bool IsIPv4
        {
            get { return this.isIPv4; }
            set { 
                Program.Logger.Debug("Changing WorkFlowBase.IsIPv4 from '" + this.isIPv4.ToString() + "' to '" + value.ToString() + "'.");
                this.isIPv4 = value; 
            }
        }

        internal List<ClusterNode> ClusterNodes
        {
            get { return this.clusterNodes; }
            set
            {
                // The setter refills the existing list instead of replacing it, so references
                // taken earlier through the getter see the new contents. Because the list is
                // cleared first, assigning the list to itself leaves it empty.
                this.clusterNodes.Clear();
                this.clusterNodes.AddRange(value);
            }
        }

        internal NodesInstalled WhatNodesInstalled
        {
            get { return this.whatNodesInstalled; }
            set
            {
                Program.Logger.Debug("Changing WorkFlowBase.WhatNodesInstalled from '" + this.whatNodesInstalled.ToString() + "' to '" + value.ToString() + "'.");
                this.whatNodesInstalled = value;
            }
        }

        internal PlugIn CurrentPlugIn
        {
            // Read-only here. Only SetPlugInType assigns the field behind it.
            get { return this.currentPlugIn; }
        }

        internal string LocalNodeName
        {
            get { return this.localNodeName; }
            set
            {
                Program.Logger.Debug("Changing WorkFlowBase.LocalNodeName from '" + this.localNodeName.ToString() + "' to '" + value.ToString() + "'.");
                this.localNodeName = value;
            }
        }

        internal ClusterConfigData.OSVersionType OsVersion
        {
            get { return this.osVersion; }
            set { this.osVersion = value; }
        }

        internal bool IsUserAdmin
        {
            get { return this.isUserAdmin; }
            set { this.isUserAdmin = value; }
        }

        internal string GarladexInstSysDir
        {
            get { return this.avInstallDirBin; }
            set
            {
            Program.Logger.Debug("Changing WorkFlowBase.GarladexInstSysDir from '" + this.avInstallDirBin.ToString() + "' to '" + value.ToString() + "'.");
            this.avInstallDirBin = value;
            }
        }

        internal string GarladexInstVarDir
        {
            get { return this.avInstallDirVar; }
            set
            {
            Program.Logger.Debug("Changing WorkFlowBase.GarladexInstVarDir from '" + this.avInstallDirVar.ToString() + "' to '" + value.ToString() + "'.");
            this.avInstallDirVar = value;
            }
        }

        internal bool GotGarladexInfo
        {
            get { return this.gotGarladexInfo; }
            set { this.gotGarladexInfo = value; }
        }

        internal GarladexServerSettings GarladexServerSettings
        {
            get { return this.garladexServerSettings; }
            set { this.garladexServerSettings = value; }
        }

        internal ClusterConfigData CurrentClusterData
        {
            get { return this.currentClusterData; }
            set { this.currentClusterData = value; }
        }

        internal PlugIn.PlugInTypes CurrentPlugInType
        {
            // Read-only here. SetPlugInType is the way to change it, because it also refreshes
            // everything that depends on the type.
            get { return this.currentPlugInType; }
        }

        internal bool DoMultipleClustersExist
        {
            get { return this.doMultipleClustersExist; }
        }

        internal static DateTime OperationStartTime
        {
            // Static, so every workflow instance shares the same operation window.
            get { return WorkFlowBase.operationStartTime; }
            set { WorkFlowBase.operationStartTime = value; }
        }

        internal static DateTime OperationEndTime
        {
            get { return WorkFlowBase.operationEndTime; }
            set { WorkFlowBase.operationEndTime = value; }
        }
        #endregion
        #endregion
        #endregion
        #region methods
        /// <summary>
        /// Runs every precondition check in a fixed order and throws on the first failure, so state
        /// is filled only up to that point. Each step depends on earlier ones: server settings need
        /// CurrentClusterData, the plug-in list needs OsVersion and the install bin dir, and
        /// SetPlugInType needs the node list and GarladexServerSettings.
        /// </summary>
        protected virtual void ValidateEnvironment()
        {
            Program.Logger.Debug("==>WorkFlowBase::ValidateEnvironment()");            
            Program.Logger.Info(Resource1.Info_Validating_Environment);

            // GarladexInfo only locates the local agent install. The fresh GarladexServerSettings
            // stored here is replaced by RetrieveGarladexServerInformation a few steps later.
            GarladexInfo ai = new GarladexInfo();
            this.GarladexServerSettings = new GarladexServerSettings();
            ClusterConfigData ccd = new ClusterConfigData();            
            this.currentClusterData = ccd; //Populate the various cluster data so installation can be validated.         

            string errMessage = string.Empty;

            if (CurrentClusterData == null)
            {
                errMessage = string.Format(Resource1.Error_No_Valid_Cluster, Resource1.Application_Name);
                throw new Exception(errMessage);
            }
            
            #region Super User Check     
            Program.Logger.Info(Resource1.Info_Get_OS);
            // Unknown means ClusterConfigData did not recognise the OS. IsWin2012OrNewer compares
            // this value later, so it has to be known before InitPlugInList runs.
            this.osVersion = ccd.GetOSVersion();
            if (osVersion == ClusterConfigData.OSVersionType.Unknown)
            {                 
                errMessage = string.Format(Resource1.Error_UnSupported_OS, Resource1.Application_Name);
                Program.Logger.Error(errMessage);
                throw new Exception(errMessage);
            }
            Program.Logger.Info(Resource1.Succss_Get_OS);

            Program.Logger.Info(Resource1.Info_Check_For_IsAdmin);
            // Admin rights are checked before any cluster or file-system work, so a user without
            // them never reaches those steps.
            this.isUserAdmin = Helpers.IsUserAdmin();
            if (this.isUserAdmin == false)
            {
                errMessage = string.Format(Resource1.Error_Insufficient_Previliges, Resource1.Application_Name);
                Program.Logger.Error(errMessage);
                throw new Exception(errMessage);
            }
            Program.Logger.Info(Resource1.Success_Check_For_IsAdmin);
            #endregion
            #region GarladexServer Check
            Program.Logger.Info(Resource1.Info_Retrieve_Garladex_Info);
            // Fills avInstallDirBin through the ref argument. A false return means no local agent
            // install was found.
            this.gotGarladexInfo = ai.GetGarladexInstallDirectory(ref this.avInstallDirBin);
            if (this.gotGarladexInfo == false)
            {
                errMessage = string.Format(Resource1.Error_No_Garladex_Installation, Resource1.Application_Name);
                Program.Logger.Error(errMessage);
                throw new Exception(errMessage);
            }
            // For example, C:\Agent\bin\ becomes C:\Agent\var\. A path that does not contain \bin\
            // is left unchanged.
            this.avInstallDirVar = avInstallDirBin.Replace(@"\bin\", @"\var\", StringComparison.OrdinalIgnoreCase); //Should work no matter the case of Garladex Agent install directory
                          
            errMessage = string.Empty;
            // The message is reset so that the wrapped error below embeds only the text from this
            // call.
            if (!RetrieveGarladexServerInformation(ref errMessage))
            {
                errMessage = string.Format(Resource1.Error_Unable_To_Continue, Resource1.Application_Name, ClusterConstants.AppShortName, errMessage);
                Program.Logger.Error(errMessage);
                throw new Exception(errMessage);
            }
            Program.Logger.Info(Resource1.Success_Retrieve_Garladex_Info);
            #endregion
            #region Cluster Check
            Program.Logger.Info(Resource1.Info_Retreive_Cluster_Info);
            // determine the cluster configuration
            if (!RetrieveInitialClusterInformation())
            {
                // RetrieveInitialClusterInformation throws on its own failure paths, so this
                // branch exists only to wrap a plain false return.
                errMessage = Resource1.Error_Unable_To_Initialize_ClusterData;
                    errMessage = string.Format(Resource1.Error_Unable_To_Continue, Resource1.Application_Name, ClusterConstants.AppShortName, errMessage);
                    Program.Logger.Error(errMessage);
                    throw new Exception(errMessage);
            }
            Program.Logger.Info(Resource1.Success_Retrieve_Garladex_Info);               
            #endregion
            // Later checks compare this host name with the current owner of the selected group,
            // case-insensitively.
            this.LocalNodeName = Dns.GetHostName();                
            #region Assessing Cluster Prerequisites                
            #region Make initial PlugIn list, which will be need later in code
            // Each plug-in in the list carries an IsInstalled flag, and at least one must be true.
            // The file-server entry chosen for the OS is always marked installed, unless IS_VDP
            // keeps it out of the list.
            InitPlugInList();
            int numInstalledPlugins = 0;
            foreach (PlugIn pi in this.PlugInList)
            {
                if (pi.IsInstalled == true)
                {
                    numInstalledPlugins++;
                }
            }
            if (numInstalledPlugins == 0)
            {
                errMessage = Resource1.Application_Name + Resource1.Error_No_Req_Plugins;
                Program.Logger.Error(errMessage);
                throw new Exception(errMessage);
            }
            #endregion
            Program.Logger.Info(Resource1.Info_Check_For_Required_Tools);
            // The required files are looked for under the local agent bin dir, so that directory
            // must be known before this check.
            if (ccd.DoAllRequiredFilesToolsExist(this.GarladexInstSysDir) == false)
            {
                errMessage = string.Format(Resource1.Missing_File, Resource1.Application_Name, this.GarladexInstSysDir + ClusterConstants.supportDllName);
                Program.Logger.Error(errMessage);
                throw new Exception(errMessage);
            }
            Program.Logger.Info(Resource1.Success_Check_For_Required_Tools);
            // The Plugin flag must be present. Its value is parsed case-insensitively and must
            // name a PlugIn.PlugInTypes member, otherwise Enum.Parse throws.
            BaseFlag tempFlagPlugin = runflags.SearchArg(ConfigFlags.ArgType.Plugin);
            PlugIn.PlugInTypes plugInType = (PlugIn.PlugInTypes)Enum.Parse(typeof(PlugIn.PlugInTypes), tempFlagPlugin.FlagValue, true);
            //Ensure that the required plugin is installed
            if (SetPlugInType(plugInType) == false)
            {
                Program.Logger.Error(Resource1.Error_Unable_To_Set_Plugin);
                throw new Exception(Resource1.Error_Unable_To_Set_Plugin);
            }
            // Runs after SetPlugInType because it reads the VirtualClientType and the per-node
            // flags that SetPlugInType has just written.
            if (this.AreAllPrerequisitesMet(ref errMessage) == false)
            {
                //ok, now couldn't have gotten this far if everything wasn't pretty set, but just to err on the side of caution...
                Program.Logger.Error(errMessage + " " + Resource1.Error_Prerequisites_Not_Met);
                throw new Exception(errMessage + " " + Resource1.Error_Prerequisites_Not_Met);
            }
            #endregion
            Program.Logger.Info(Resource1.Success_Validating_Environment);
            Program.Logger.Debug("<==WorkFlowBase::ValidateEnvironment()");
        }

        /// <summary>
        /// Returns true when every node reports the current plug-in installed, and also for an
        /// empty node list. FailoverFileServer never fails the check. Any type not listed,
        /// including Unknown, throws. The loop stops at the first node without the plug-in.
        /// </summary>
        internal bool DoAllNodesHaveThePlugInInstalled()
        {
            bool bAllNodesHaveInstalledPlugin = true;
            string szErr = string.Empty;
            foreach (ClusterNode cn in this.ClusterNodes)
            {
                switch (this.CurrentPlugInType)
                {
                    case PlugIn.PlugInTypes.ProxyFileServer:                    
                    case PlugIn.PlugInTypes.ExchangeDAG: 
                    case PlugIn.PlugInTypes.SQLAlwaysOn:
                    case PlugIn.PlugInTypes.SQL:
                    case PlugIn.PlugInTypes.SharePoint:
                    case PlugIn.PlugInTypes.SharePointAlwaysOn:
                        if (cn.IsDesiredPlugInInstalled == false)
                        {
                            bAllNodesHaveInstalledPlugin = false;
                        }
                        break;
                    case PlugIn.PlugInTypes.FailoverFileServer:
                        break;
                    default:                        
                        szErr = Resource1.Error_Unknown_Plugin + "in ClusterConfigConsole.DoAllNodesHaveThePlugInInstalled().";
                        Program.Logger.Warn(szErr);
                        throw new Exception(szErr);
                }
                if (bAllNodesHaveInstalledPlugin == false) { break; }
            }
            return bAllNodesHaveInstalledPlugin;
        }

        /// <summary>
        /// Builds server settings from ClusterConfigData and stores them in GarladexServerSettings.
        /// It returns false, possibly with errorMsg set by GetGarladexServerSettings, when no
        /// settings object comes back. Where a cluster value is uninitialized, the field falls back
        /// to the value on the GarladexServerSettings member.
        /// </summary>
        private bool RetrieveGarladexServerInformation(ref string errorMsg)
        {
            ClusterConfigData cdata = this.CurrentClusterData;

            if (cdata == null)
            {
                errorMsg = string.Format(Resource1.Error_Retrieve_Server_Settings, ClusterConstants.AppShortName);
                Program.Logger.Error(errorMsg);
                return false;
            }

            GarladexServerSettings aiSettings = null;
            aiSettings = cdata.GetGarladexServerSettings(ref errorMsg);

            if (aiSettings != null)
            {
                // An existing agent resource means the cluster already records a deployed client.
                // All six fields are then taken from it wherever they are set.
                if (cdata.DoesClusterAgentResourceExist())
                {
                    aiSettings.GarladexServerName = Helpers.IsStringUninitialized(cdata.GarladexServerName) ? GarladexServerSettings.GarladexServerName : cdata.GarladexServerName;
                    aiSettings.GarladexServerIP = Helpers.IsStringUninitialized(cdata.GarladexServerIP) ? GarladexServerSettings.GarladexServerIP : cdata.GarladexServerIP;
                    aiSettings.GarladexBackupDomain = Helpers.IsStringUninitialized(cdata.GarladexBackupDomain) ? GarladexServerSettings.GarladexBackupDomain : cdata.GarladexBackupDomain;
                    aiSettings.GarladexServerPortNumber = Helpers.IsStringUninitialized(cdata.GarladexServerPortNumber) ? GarladexServerSettings.GarladexServerPortNumber : cdata.GarladexServerPortNumber;
                    // The var dir has no fallback: an uninitialized cluster value becomes an empty
                    // string.
                    aiSettings.DefaultGarladexClusterVarDir = Helpers.IsStringUninitialized(cdata.GarladexClusterVarDir) ? string.Empty : cdata.GarladexClusterVarDir;
                    aiSettings.GarladexAgentLocalPortNumber = Helpers.IsStringUninitialized(cdata.GarladexAgentLocalPortNumber) ? GarladexServerSettings.GarladexAgentLocalPortNumber : cdata.GarladexAgentLocalPortNumber;
                }
                else
                {
                    // Without an agent resource, only the server name is carried over and the
                    // default var dir starts empty.
                    aiSettings.GarladexServerName = Helpers.IsStringUninitialized(cdata.GarladexServerName) ? GarladexServerSettings.GarladexServerName : cdata.GarladexServerName;
                    aiSettings.DefaultGarladexClusterVarDir = string.Empty;
                }

                // SQLAlwaysOn always starts with an empty default var dir, whatever the cluster
                // recorded.
                if (this.CurrentPlugInType == PlugIn.PlugInTypes.SQLAlwaysOn)
                {
                    aiSettings.DefaultGarladexClusterVarDir = string.Empty;
                }
            }
            else
            {
                Program.Logger.Error(string.Format(Resource1.Error_Invalid_Server_Settings, ClusterConstants.AppShortName));
            }
            // A null result is stored too, so after a false return later readers of the property
            // see null.
            this.GarladexServerSettings = aiSettings;
            if (this.GarladexServerSettings != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Loads and validates the cluster data, then copies the cluster's node list into
        /// ClusterNodes. Every failure path throws, so the method only ever returns true.
        /// </summary>
        internal bool RetrieveInitialClusterInformation()
        {
            bool retVal = false;
            string errorProviderMsg = string.Empty;

            string msg = string.Empty;
            // The multiple-cluster restriction applies only below Win2012 and is not applied when
            // test data is in use.
            if ((!this.IsWin2012OrNewer()) && this.DoMultipleClustersExist && (!ClusterConfigData.USE_TEST_DATA))
            {
                msg = "It is not possible to have multiple clusters in a non-Windows Server 2012 environment!";
                Program.Logger.Warn(msg);
                throw new Exception(msg);
            }

            ClusterConfigData cdata = this.CurrentClusterData;
            // The storage type is worked out for whatever plug-in type is current at this moment.
            // SetPlugInType repeats this call once the real type is chosen.
            cdata.DetermineClusterStorageType(this.CurrentPlugInType);
            if (cdata.InitClusterData(ref errorProviderMsg))
            {
                string invalidClusterElements = string.Empty;
                // invalidClusterElements receives the names of the failing elements, which are
                // listed in the message below.
                retVal = cdata.IsClusterValid(ref invalidClusterElements);
                if (retVal == true)
                {
                    // With test data the node list is left untouched, so test setups keep the
                    // nodes they supplied.
                    if (ClusterConfigData.USE_TEST_DATA == false)
                    {
                        this.ClusterNodes.Clear();
                        this.ClusterNodes.AddRange(cdata.RetrieveClusterNodeList());
                    }                    
                }
                else
                {
                    // The application-name template is filled with the short name before the fixed
                    // explanatory text is appended.
                    msg = string.Format(ClusterConstants.Application_Name, ClusterConstants.AppShortName)
                        + " is unable to continue. Please check that the " + this.ClusterTypeDescriptionAbbrev + " environment is properly configured." +
                        "\nThe following cluster elements are not valid:\n" + invalidClusterElements;
                    Program.Logger.Error(msg);
                    throw new Exception(msg);
                }
            }
            else
            {
                msg = string.Format(ClusterConstants.Application_Name, ClusterConstants.AppShortName)
                       + " is unable to continue. Please check that the " + this.ClusterTypeDescriptionAbbrev + " environment is properly configured." +
                       "\n" + errorProviderMsg;            
                Program.Logger.Error(msg);
                throw new Exception(msg);
            }

            return retVal;
        }        

        /// <summary>
        /// Appends one entry per supported type, so a second call would add duplicates;
        /// SetPlugInType uses the first entry with a matching type. Before Win2012 the file-server
        /// entry is FailoverFileServer, from Win2012 on it is ProxyFileServer. That entry is marked
        /// installed without a check and left out when IS_VDP is set. The other five types are
        /// probed under GarladexInstSysDir, which must be set before this runs.
        /// </summary>
        internal void InitPlugInList()
        {
            Program.Logger.Debug("InitPlugInList");
            PlugIn tempPlugIn = null;

            if (!this.IsWin2012OrNewer())
            {
                tempPlugIn = new PlugIn(PlugIn.PlugInTypes.FailoverFileServer);
                tempPlugIn.IsInstalled = true;
                if (ClusterConfigData.IS_VDP == false) { this.plugInList.Add(tempPlugIn); }
            }
            else
            {
                tempPlugIn = new PlugIn(PlugIn.PlugInTypes.ProxyFileServer);
                tempPlugIn.IsInstalled = true;
                if (ClusterConfigData.IS_VDP == false) { this.plugInList.Add(tempPlugIn); }
            }            

            tempPlugIn = new PlugIn(PlugIn.PlugInTypes.SQLAlwaysOn);
            // IsPlugInInstalled looks under the local agent bin dir, so the result describes this
            // machine only. Per-node results come later from SetPlugInType.
            tempPlugIn.IsInstalled = tempPlugIn.IsPlugInInstalled(tempPlugIn, this.GarladexInstSysDir);
            plugInList.Add(tempPlugIn);

            tempPlugIn = new PlugIn(PlugIn.PlugInTypes.SQL);
            tempPlugIn.IsInstalled = tempPlugIn.IsPlugInInstalled(tempPlugIn, this.GarladexInstSysDir);
            plugInList.Add(tempPlugIn);

            tempPlugIn = new PlugIn(PlugIn.PlugInTypes.SharePoint);
            tempPlugIn.IsInstalled = tempPlugIn.IsPlugInInstalled(tempPlugIn, this.GarladexInstSysDir);
            plugInList.Add(tempPlugIn);

            tempPlugIn = new PlugIn(PlugIn.PlugInTypes.SharePointAlwaysOn);
            tempPlugIn.IsInstalled = tempPlugIn.IsPlugInInstalled(tempPlugIn, this.GarladexInstSysDir);
            plugInList.Add(tempPlugIn);

                tempPlugIn = new PlugIn(PlugIn.PlugInTypes.ExchangeDAG);
                tempPlugIn.IsInstalled = tempPlugIn.IsPlugInInstalled(tempPlugIn, this.GarladexInstSysDir);
                plugInList.Add(tempPlugIn);            
        }

        /// <summary>
        /// Relies on the OSVersionType values being ordered by release, so any version at or after
        /// Win2012 counts.
        /// </summary>
        internal bool IsWin2012OrNewer()
        {
            bool retVal = false;

            if (this.OsVersion >= ClusterConfigData.OSVersionType.Win2012 || this.OsVersion >= ClusterConfigData.OSVersionType.Win2012R2)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Switches the current plug-in and refreshes everything that depends on it: the PlugIn
        /// object, the cluster storage type, the default client settings, the naming fields, the
        /// virtual client type and the per-node install flags. It returns false when the default
        /// settings cannot be read; types without a naming case below throw instead.
        /// </summary>
        internal bool SetPlugInType(PlugIn.PlugInTypes plugInType)
        {
            bool plugInTypeSetSuccessfully = true;
            string errMsg = string.Empty;            
            //If nothing to do, just return
            if (plugInType == this.CurrentPlugInType)
            {
                // When the type is unchanged nothing is refreshed, so the node flags keep their
                // last values.
                Program.Logger.Debug("Changing plug-in type to '" + plugInType + "' results in no change. Skipping body of SetPlugInType()");
                return true;
            }
            if (plugInType == PlugIn.PlugInTypes.Unknown)
            {
                // Unknown is stored without a PlugIn lookup, so currentPlugIn keeps its previous
                // object.
                Program.Logger.Debug("Changing plug-in type to '" + plugInType + "'. Skipping body of SetPlugInType()");
                this.currentPlugInType = plugInType;
                return true;
            }
            
            Program.Logger.Info("Changing plug-in type to '" + plugInType + "'");

            bool foundPlugIn = false;
            // Reusing the list entry keeps its IsInstalled flag with it. A type the list lacks
            // gets a new entry, whose flag is whatever PlugIn sets by default.
            foreach (PlugIn pi in this.plugInList)
            {
                if (pi.PlugInType == plugInType)
                {
                    foundPlugIn = true;
                    this.currentPlugIn = pi;
                    break;
                }
            }
            if (foundPlugIn == false)
            {
                PlugIn newPlugIn = new PlugIn(plugInType);
                this.plugInList.Add(newPlugIn);
                this.currentPlugIn = newPlugIn;
            }
            this.currentPlugInType = plugInType;

            ClusterConfigData cdata = this.CurrentClusterData;
            cdata.DetermineClusterStorageType(this.CurrentPlugInType);
            // Needs GarladexServerSettings to be non-null, which a successful
            // RetrieveGarladexServerInformation guarantees.
            if (this.currentPlugIn.RetrieveClientSettings(this.CurrentClusterData, this.GarladexServerSettings.DefaultGarladexClusterVarDir) == false) //Sets these settings to default
            {
                Program.Logger.Error("Unable to retrieve the required settings for '" + this.currentPlugIn.ShortNameUI + "'.");
                return false;
            }

            // The current culture's TextInfo is used, so ToTitleCase follows the user's locale.
            TextInfo myTI = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo;
            // ExchangeDAG, SQLAlwaysOn, SharePoint and SharePointAlwaysOn become Federated
            // clients, and SQL becomes a Failover client. FailoverFileServer and ProxyFileServer
            // reach the default case and throw.
            switch (this.CurrentPlugInType)
            {         
                case PlugIn.PlugInTypes.ExchangeDAG:
                    this.ClusterTypeDescriptionAbbrev = Resource1.Cluster_DAG_Terminology;
                    this.VirtualClientName = Resource1.Virtual_Client_Name_Exch_DAG;
                    this.VirtualClientType = ClusterConfigData.VirtualClientTypes.Federated;
                    break;
                case PlugIn.PlugInTypes.SQLAlwaysOn:
                    this.ClusterTypeDescriptionAbbrev = myTI.ToTitleCase(Resource1.Cluster);
                    this.VirtualClientName = Resource1.SQLAlwaysOn_Client_Name;
                    this.VirtualClientType = ClusterConfigData.VirtualClientTypes.Federated;
                    break;
                case PlugIn.PlugInTypes.SQL:
                    this.clusterTypeDescriptionAbbrev = myTI.ToTitleCase(Resource1.Cluster);
                    this.VirtualClientName = Resource1.SQL_Client_Name;
                    this.VirtualClientType = ClusterConfigData.VirtualClientTypes.Failover;
                    break;
                case PlugIn.PlugInTypes.SharePoint:
                    this.ClusterTypeDescriptionAbbrev = myTI.ToTitleCase(Resource1.Cluster);
                    this.VirtualClientName = Resource1.SharePoint_Client_Name;
                    this.VirtualClientType = ClusterConfigData.VirtualClientTypes.Federated;
                    break;
                case PlugIn.PlugInTypes.SharePointAlwaysOn:
                    this.ClusterTypeDescriptionAbbrev = myTI.ToTitleCase(Resource1.Cluster);
                    this.VirtualClientName = Resource1.SharePoint_Alwayson_Client_Name;
                    this.VirtualClientType = ClusterConfigData.VirtualClientTypes.Federated;
                    break;
                case PlugIn.PlugInTypes.Unknown:
                    errMsg = "Unexpected PlugInType of 'Unknown' was specified";
                    Program.Logger.Info(errMsg);
                    throw new Exception(errMsg);
                default:
                    errMsg = "Unknown PlugInType of '" + plugInType + "' was specified";
                    Program.Logger.Warn(errMsg);
                    throw new Exception(errMsg);
            }

            bool isWindowsPluginInstalled = false;
            bool isDesiredPluginInstalled = false;
            bool isAgentInstalled = false;
            string agentStatus = string.Empty;

            #region loop over all nodes
            foreach (ClusterNode cn in this.ClusterNodes)
            {
                isWindowsPluginInstalled = false;
                isDesiredPluginInstalled = false;
                isAgentInstalled = false;
                agentStatus = string.Empty;

                // Probing needs a live cluster, so with test data the nodes keep whatever flags
                // they already carry.
                if (ClusterConfigData.USE_TEST_DATA == false)
                {
                    // Only Federated clients are probed for an agent service. For Failover the
                    // agent flag stays false on every node, which DetermineInstalledNodes then
                    // reports as no nodes installed.
                    switch (this.VirtualClientType)
                    {
                        case ClusterConfigData.VirtualClientTypes.Federated:
                            isAgentInstalled = this.CurrentClusterData.IsAgentInstalledOnNode(cn.Name, this.CurrentClusterData.BackupAgentServiceName, this.VirtualClientType);
                            Program.Logger.Info("The cluster client of '" + this.CurrentClusterData.BackupAgentServiceName + "' was found to be " + ((isAgentInstalled == true) ? "installed" : "not installed"));
                            break;
                        case ClusterConfigData.VirtualClientTypes.Unknown:
                            Program.Logger.Warn(Resource1.Error_Unknown_Plugin_Federated + " in WorkFlowBase.SetPlugInType()!");
                            break;
                        default:
                            break;
                    }
                    // The flags are written back into the shared ClusterNode objects.
                    // ConstructNodes, DetermineInstalledNodes and the prerequisite checks all read
                    // them later.
                    cn.IsAgentInstalled = isAgentInstalled;
                    // Both flags come back through ref arguments. The Windows base client flag
                    // feeds DoAllNodesHaveWindowsAgentInstalled, and the desired plug-in flag
                    // feeds DoAllNodesHaveThePlugInInstalled.
                    this.CurrentClusterData.ArePluginsInstalled(cn.Name, this.CurrentPlugIn, ref isWindowsPluginInstalled, ref isDesiredPluginInstalled);
                    Program.Logger.Info("The base windows client plug-in was found to be " + ((isWindowsPluginInstalled == true) ? "installed" : "not installed on node '" + cn.Name + "'"));
                    Program.Logger.Info("The plug-in '" + this.currentPlugIn.ShortNameUI + "' was found to be " + ((isDesiredPluginInstalled == true) ? "installed" : "not installed on node '" + cn.Name + "'"));
                    cn.IsWindowsBaseClientInstalled = isWindowsPluginInstalled;
                    cn.IsDesiredPlugInInstalled = isDesiredPluginInstalled;
                }
            }
            #endregion
            // Must follow the node loop, because it summarises the agent flags that the loop has
            // just written.
            DetermineInstalledNodes();
            if (plugInTypeSetSuccessfully == false)
            {
                this.currentPlugInType = PlugIn.PlugInTypes.Unknown;
                errMsg = "Unable to set the new PlugInType to '" + plugInType + "', return to the 'Unknown' PlugInType";
                Program.Logger.Error(errMsg);
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR,errMsg);
            }
            return plugInTypeSetSuccessfully;
        }

        /// <summary>
        /// True only when the list holds an entry of that type whose IsInstalled flag is set. It
        /// reads PlugInList, so InitPlugInList must have run first.
        /// </summary>
        internal bool IsSpecificPlugInInstalled(PlugIn.PlugInTypes plugInType)
        {
            bool retVal = false;
            foreach (PlugIn pi in this.PlugInList)
            {
                if (pi.PlugInType == plugInType && pi.IsInstalled == true)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Classifies the nodes by agent flag. With three nodes and agents on two of them, both
        /// flags are cleared during the loop and the result is SomeNodesInstalled. An empty node
        /// list keeps both flags true and is reported as AllNodesInstalled, because that test comes
        /// first.
        /// </summary>
        private void DetermineInstalledNodes()
        {
            this.WhatNodesInstalled = NodesInstalled.NoNodesInstalled;
            bool noNodesAreInstalled = true;
            bool allNodesAreInstalled = true;

            foreach (ClusterNode cn in this.ClusterNodes)
            {
                if (cn.IsAgentInstalled == true)
                {
                    noNodesAreInstalled = false;
                }
                else
                {
                    allNodesAreInstalled = false;
                }
            }

            if (allNodesAreInstalled == true)
            {
                this.WhatNodesInstalled = NodesInstalled.AllNodesInstalled;
            }
            else if (noNodesAreInstalled == true)
            {
                this.WhatNodesInstalled = NodesInstalled.NoNodesInstalled;
            }
            else //all the other cases
            {
                this.WhatNodesInstalled = NodesInstalled.SomeNodesInstalled;
            }

            // The environment counts as dirty when some node has the agent but the cluster group
            // does not exist. AreAllPrerequisitesMet and ConstructFederatedConfigureClientSettings
            // both read this flag.
            this.CurrentClusterData.IsClusterEnvDirty = false;
            if (noNodesAreInstalled == false && this.CurrentClusterData.DoesClusterGroupExist() == false)
            {
                this.CurrentClusterData.IsClusterEnvDirty = true;
            }  
        }

        /// <summary>
        /// Returns false at the first node without the Windows base client. An empty node list
        /// yields true.
        /// </summary>
        internal bool DoAllNodesHaveWindowsAgentInstalled()
        {
            bool isWindowsPluginInstalled = true;
            foreach (ClusterNode cn in this.ClusterNodes)
            {
                if (cn.IsWindowsBaseClientInstalled == false)
                {
                    isWindowsPluginInstalled = false;
                    break;
                }
            }
            return isWindowsPluginInstalled;
        }
        //For installation only, does not apply to removal
        private bool AreAllPrerequisitesMet(ref string errStr)
        {
            // Checks, in order, that every node has the Windows base client, then the current
            // plug-in, then, for Federated clients only, that the environment is not dirty. The
            // first two failures return false at once with errStr set; the dirty case sets errStr
            // and falls through. Types other than Federated and Failover throw. Test data forces
            // true, but only when neither early return was taken.
            bool arePrereqMet = true;            
            string msg = string.Empty;
                    
            //Need to check that the Garladex Windows Agent has been install first, and that the particular plugin has been installed               
            #region switch for VirtualClientType
            switch (this.VirtualClientType)
            {                    
                case ClusterConfigData.VirtualClientTypes.Federated:
                    if (this.DoAllNodesHaveWindowsAgentInstalled() == false)
                    {
                        msg = string.Format(Resource1.Invalid_Prerequisite_Plugin_Not_Installed,
                            string.Format(Resource1.Official_Windows_Backup_Client_Description, Resource1.AppShortName));
                        errStr = msg;
                        Program.Logger.Error(msg);
                        arePrereqMet = false;
                        return arePrereqMet;
                    }
                    break;
                case ClusterConfigData.VirtualClientTypes.Failover:
                    if (this.DoAllNodesHaveWindowsAgentInstalled() == false)
                    {
                        msg = string.Format(Resource1.Invalid_Prerequisite_Plugin_Not_Installed,
                            string.Format(Resource1.Official_Windows_Backup_Client_Description, Resource1.AppShortName));
                        errStr = msg;
                        Program.Logger.Error(msg);
                        arePrereqMet = false;
                        return arePrereqMet;
                    }
                    break;
                default:
                    msg = Resource1.Error_Console_Federated_Only_Support;
                    throw new Exception(msg);
            }
            #endregion
            #region switch for plugin
            // Same split as the switch above, reached only after every node passed the Windows
            // client check.
            switch (this.VirtualClientType)
            {                
                case ClusterConfigData.VirtualClientTypes.Federated:
                    if (this.DoAllNodesHaveThePlugInInstalled() == false)
                    {
                        msg = string.Format(Resource1.Invalid_Prerequisite_Plugin_Not_Installed, this.CurrentPlugIn.OfficialName);
                        errStr = msg;
                        Program.Logger.Error(msg);
                        arePrereqMet = false;
                        return arePrereqMet;
                    }
                    break;
                case ClusterConfigData.VirtualClientTypes.Failover:
                    if (this.DoAllNodesHaveThePlugInInstalled() == false)
                    {
                        msg = string.Format(Resource1.Invalid_Prerequisite_Plugin_Not_Installed, this.CurrentPlugIn.OfficialName);
                        errStr = msg;
                        Program.Logger.Error(msg);
                        arePrereqMet = false;
                        return arePrereqMet;
                    }
                    break;
                default:                    
                    msg = Resource1.Error_Console_Federated_Only_Support;
                    throw new Exception(msg);
            }

            #endregion
            //All nodes must have the EXACT same plugins
            //No DAG can be in a mixed state where, say, N1 & N2 have plugin A installed and N3 has plugin B installed
            //If it is in this mixed state, the configuration should not continue
            #region Check if the environment is dirty
            if (this.VirtualClientType == ClusterConfigData.VirtualClientTypes.Federated)
            {
                // The message reports how many nodes already carry an agent, for example 2 when
                // two of three nodes have one.
                if (this.CurrentClusterData.IsClusterEnvDirty == true)
                {
                    int numExisting = 0;
                    foreach (ClusterNode cn in this.ClusterNodes)
                    {
                        if (cn.IsAgentInstalled == true)
                        {
                            numExisting++;
                        }
                    }
                    errStr = string.Format(Resource1.Invalid_Prerequisite_Env_Dirty, numExisting);
                    arePrereqMet = false;
                }
            }
            #endregion
            if (ClusterConfigData.USE_TEST_DATA == true)
            {
                arePrereqMet = true;
            }
            return arePrereqMet;
        }

        /// <summary>
        /// Fills the shared fields from the current plug-in, then builds the type-specific settings
        /// from the command-line flags. FailoverFileServer and ProxyFileServer get only the common
        /// part. SetPlugInType must have succeeded first, because CurrentPlugIn is read throughout.
        /// </summary>
        internal void ConstructClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructCommonClientSettings()");
            Program.Logger.Info(Resource1.Info_Populate_Client_Settings);
            ConstructCommonClientSettings();
            switch (this.CurrentPlugInType)
            {
                case PlugIn.PlugInTypes.SQLAlwaysOn:
                case PlugIn.PlugInTypes.SharePointAlwaysOn:
                    ConstructAlwaysonClientSettings();
                    break;
                case PlugIn.PlugInTypes.SQL:
                    ConstructSQLClientSettings();
                    break;
                case PlugIn.PlugInTypes.SharePoint:
                    ConstructSharePointClientSettings();
                    break;               
                case PlugIn.PlugInTypes.ExchangeDAG:
                    ConstructFederatedClientSettings();
                    break;
                default:
                    break;
            }
            Program.Logger.Debug("<==WorkFlowBase::ConstructCommonClientSettings()");
        }

        /// <summary>
        /// Copies the per-plug-in file and product names into this workflow and points BinDir and
        /// VarDir at the local agent install.
        /// </summary>
        private void ConstructCommonClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructCommonClientSettings()");
            // For the SharePoint types, when the SQL plug-in is also installed, the plug-in's own
            // pin list is widened to two pin files. This happens before PinFile is copied below,
            // so the copy picks up the change.
            if (this.CurrentPlugInType == PlugIn.PlugInTypes.SharePoint ||
                this.CurrentPlugInType == PlugIn.PlugInTypes.SharePointAlwaysOn)
            {
                    if (this.IsSpecificPlugInInstalled(PlugIn.PlugInTypes.SQL) == true)
                    {
                        this.CurrentPlugIn.PinFile = "avmossvss.pin,sql.pin";
                    }
            }
            this.PinFile = this.CurrentPlugIn.PinFile;
            this.CmdFile = this.CurrentPlugIn.CmdFile;
            this.ProductName = this.CurrentPlugIn.ProductName;
            this.ClientName = this.CurrentPlugIn.ClientName;
            this.BinDir = this.GarladexInstSysDir;
            this.VarDir = this.GarladexInstVarDir;

            // A zero from Program keeps the current value, which is 60 unless changed earlier. The
            // field is static, so the change applies to every workflow instance.
            if (Program.avagentRegistrationTimeout != 0)
            {
                avagentRegistrationTimeout = Program.avagentRegistrationTimeout;
            }
            Program.Logger.Debug("<==WorkFlowBase::ConstructCommonClientSettings()");
        }

        /// <summary>
        /// Only Configure and Remove build AlwaysOn settings; the other operations need none. The
        /// Operation flag must be present and must name a ConfigFlags.OpTypes member, otherwise
        /// parsing fails.
        /// </summary>
        private void ConstructAlwaysonClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructAlwaysonClientSettings()");
            Program.Logger.Info(Resource1.Info_Populate_Alwayson_Settings);

            #region Preparation for Construct Alwayson Client Settings

            BaseFlag bf = null;
            string tmpStr = string.Empty;

            ConfigFlags.OpTypes operation = ConfigFlags.OpTypes.Unknown;
            
            bf = runflags.SearchArg(ConfigFlags.ArgType.Operation);
            operation = (ConfigFlags.OpTypes)Enum.Parse(typeof(ConfigFlags.OpTypes), bf.FlagValue, true);
            #endregion
            switch (operation)
            {
                case ConfigFlags.OpTypes.Configure:
                    ConstructAlwaysonConfigureClientSettings();
                    break;
                case ConfigFlags.OpTypes.Remove:
                    ConstructAlwaysonRemoveClientSettings();
                    break;
                case ConfigFlags.OpTypes.View: break;
                case ConfigFlags.OpTypes.AddNode: break;
                case ConfigFlags.OpTypes.ConfigureProxy: break;
                case ConfigFlags.OpTypes.Unknown: break;
                default: break;
            }
            Program.Logger.Debug("<==WorkFlowBase::ConstructAlwaysonClientSettings()");
        }

        /// <summary>
        /// Builds AlwaysonClientSettings for a new configuration. The availability group step must
        /// come first, because it fills Nodes, which ValidateVarDir uses later in this method for
        /// the per-node folder checks.
        /// </summary>
        private void ConstructAlwaysonConfigureClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructAlwaysonConfigureClientSettings()");

            BaseFlag bf = null;
            string tmpStr = string.Empty;

            // Both calls write shared state: IsIPv4 on this workflow, and the backup domain on
            // GarladexServerSettings.
            this.PopulateIsIPV4();
            this.PopulateClientDomain();

            #region construct alwayson config group name
            bf = runflags.SearchArg(ConfigFlags.ArgType.AonGrpName);
            // Without AonGrpName there is no group to configure, so the method throws before any
            // lookup.
            if (bf == null) //Mandatory argument
            {
                tmpStr = Resource1.Error_Is_Mandatory_Arg;
                throw new Exception(string.Format(tmpStr, ConfigFlags.ArgType.AonGrpName.ToString()));
            }

            //Convert aon grp name to cluster grpName
            string clusterGrpName = this.GetClusterGrpNameForAlwayson(bf.FlagValue);

            // An unknown group name maps to an empty cluster group. That matches no availability
            // group below, so the method ends in the invalid-name error.
            bool isAonGrpNameValid = false;
            // The group is refused when an agent already exists in its cluster group.
            if (this.IsAonGrpConfigured(bf) == true)
            {
                Program.Logger.Error(Resource1.Error_AonGrp_Already_Configured);
                throw new Exception(Resource1.Error_AonGrp_Already_Configured);
            }
            foreach (AvailabilityGroup ag in this.CurrentClusterData.AvailabilityGroups)
            {
                Program.Logger.Info(string.Format("Comparing Availability grp cluster name '{0}', Specified Alwayson group cluster name '{1}'", ag.ClusterGroup, clusterGrpName));                
                if (ag.ClusterGroup.ToLower().Equals(clusterGrpName.ToLower()))
                {
                    // Configuration must run on the node that currently owns the group. The
                    // cluster data is cleared before throwing.
                    if (ag.CurrentOwner.ToLower().Equals(this.LocalNodeName.ToLower()) == false)
                    {
                        this.CurrentClusterData.ClearClusterData();
                        Program.Logger.Error(Resource1.Error_App_Not_Running_On_Primary_AG);
                        throw new Exception(Resource1.Error_App_Not_Running_On_Primary_AG);
                    }
                    // A group without listeners is rejected, because the service name and
                    // SelectedGroupListener both come from its first listener.
                    if (ag.Listeners.Count > 0)
                    {
                        isAonGrpNameValid = true;

                        this.CurrentPlugIn.AlwaysonClientSettings.IpAddresses = ag.IpAddresses;
                        this.CurrentPlugIn.AlwaysonClientSettings.DnsNames = ag.DnsNames;
                        this.CurrentPlugIn.AlwaysonClientSettings.AvailabilityGroupName = ag.Name;
                        this.CurrentPlugIn.AlwaysonClientSettings.ClusterGroupNetworkName = ag.ResourceNetworkName;
                        this.CurrentPlugIn.AlwaysonClientSettings.ClusterGroupName = ag.ClusterGroup;
                        // The service name is the formatted prefix followed by the first listener.
                        // The display name, resource name and description are built from the
                        // cluster group name instead.
                        this.CurrentPlugIn.AlwaysonClientSettings.ServiceName = string.Format(Resource1.clusterServiceNamePrefix, Resource1.AppShortName) + ag.Listeners[0];                       
                        this.CurrentPlugIn.AlwaysonClientSettings.ServiceDisplayName = string.Format(Resource1.clusterServiceDisplayNamePrefix, Resource1.AppFullName) + CurrentPlugIn.AlwaysonClientSettings.ClusterGroupName;
                        this.CurrentPlugIn.AlwaysonClientSettings.ClusterGroupAgentResourceName = string.Format(Resource1.clusterServiceResourcePrefix, Resource1.AppFullName) + CurrentPlugIn.AlwaysonClientSettings.ClusterGroupName;
                        this.CurrentPlugIn.AlwaysonClientSettings.ClusterGroupNetworkAddressableResourceName = CurrentPlugIn.AlwaysonClientSettings.ClusterGroupName;
                        this.CurrentPlugIn.AlwaysonClientSettings.SelectedGroupListener = ag.Listeners[0];
                        this.CurrentPlugIn.AlwaysonClientSettings.CurrentOwner = ag.CurrentOwner;
                        this.CurrentPlugIn.AlwaysonClientSettings.ServiceDescription = string.Format(Resource1.ServiceDescription,
                            Resource1.AppFullName, this.CurrentPlugIn.ShortNameUI, CurrentPlugIn.AlwaysonClientSettings.ClusterGroupName);
                        // Nodes holds only the nodes listed for this availability group, so later
                        // per-node folder checks visit only those nodes.
                        this.CurrentPlugIn.AlwaysonClientSettings.Nodes = ag.NodeNames.ToArray();
                        break;
                    }
                    else
                    {
                        tmpStr = Resource1.Error_No_Listeners_Found;
                        this.CurrentClusterData.ClearClusterData();
                        Program.Logger.Error(tmpStr);
                        throw new Exception(tmpStr);
                    }
                }
            }
            // Reached when no availability group has a matching cluster group.
            if (!isAonGrpNameValid)
            {
                tmpStr = Resource1.Error_Invalid_AonGrpName;
                this.CurrentClusterData.ClearClusterData();
                throw new Exception(tmpStr);
            }
            #endregion

            #region construct mcs port for alwayson config
            bf = null;
            // MCSPort is optional. A supplied value must pass ValidatePortNumber, and the chosen
            // port is also copied into GarladexServerSettings.
            bf = runflags.SearchArg(ConfigFlags.ArgType.MCSPort);
            if (bf == null)
            {
                this.CurrentPlugIn.AlwaysonClientSettings.ServerPort = ClusterConstants.DefaultGarladexServerPort;
            }
            else
            {
                if (this.ValidatePortNumber(bf.FlagValue, ref tmpStr) == false)
                {
                    Program.Logger.Error(string.Format(Resource1.Error_Port_Validation_Failed, bf.FlagValue, tmpStr));
                    throw new Exception(string.Format(Resource1.Error_Port_Validation_Failed, bf.FlagValue, tmpStr));
                }
                this.CurrentPlugIn.AlwaysonClientSettings.ServerPort = bf.FlagValue;
            }
            this.GarladexServerSettings.GarladexServerPortNumber = CurrentPlugIn.AlwaysonClientSettings.ServerPort;
            #endregion

            #region construct client var dir for alwayson config
            bf = null;
            // VarDir is mandatory for the AlwaysOn types. ValidateVarDir sends it to
            // ValidateVarDirSQLAlwaysOn, which may create folders on the nodes.
            bf = runflags.SearchArg(ConfigFlags.ArgType.VarDir);
            if (bf == null)
            {
                Program.Logger.Error(string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.VarDir.ToString()));
                throw new Exception(string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.VarDir.ToString()));
            }
            else
            {
                if (this.ValidateVarDir(bf.FlagValue, ref tmpStr) == false)
                {   
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tmpStr);
                    Program.Logger.Error(Resource1.Error_Invalid_Var_Dir);
                    throw new Exception(Resource1.Error_Invalid_Var_Dir);
                }
                this.CurrentPlugIn.AlwaysonClientSettings.GarladexClusterVarDir = bf.FlagValue;
            }
            #endregion

            #region construct client sys dir for alwayson config
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.SysDir);
            if (bf == null)
            {
                // Without SysDir, SharePointAlwaysOn stops here, while SQLAlwaysOn derives the sys
                // dir from the var dir.
                if (CurrentPlugInType == PlugIn.PlugInTypes.SharePointAlwaysOn)
                {
                    Program.Logger.Error(string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.SysDir.ToString()));
                    throw new Exception(string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.SysDir.ToString()));
                }
                //Populate etc dir using the parent dir structure of garladex client
                string tempVarDir = this.CurrentPlugIn.AlwaysonClientSettings.GarladexClusterVarDir;                
                // The added trailing backslash makes GetParent return the var dir itself, so
                // Parent is the directory above it. For example, D:\agents\var gives D:\agents,
                // and the sys dir becomes D:\agents\etc.
                DirectoryInfo tempDir = Directory.GetParent((tempVarDir.EndsWith("\\") ? tempVarDir : tempVarDir + "\\"));
                string sysParentDir = null;
                // Throws when the var dir is itself a root, because there is then no parent
                // directory to place etc under.
                if (tempDir.Parent == null)
                {
                    sysParentDir = tempDir.FullName;
                    this.CurrentClusterData.ClearClusterData();
                    Program.Logger.Error(Resource1.Error_No_Parent_For_Sys);
                    throw new Exception(Resource1.Error_No_Parent_For_Sys);
                }
                sysParentDir = tempDir.Parent.FullName;
                string tmpPath = sysParentDir + "\\" + "etc";                                                
                if (this.ValidateSysDir(tmpPath, ref tmpStr) == false)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tmpStr);
                    Program.Logger.Error(tmpStr);
                    tmpStr = Resource1.Error_Validation_Failed_Sys_Dir;
                    throw new Exception(tmpStr);
                }
                this.CurrentPlugIn.AlwaysonClientSettings.GarladexClusterSysDir = tmpPath;
                // The sys dir is also stored on the server settings, because
                // ConstructAgentServiceParameters reads it from there.
                this.GarladexServerSettings.GarladexSysDir = tmpPath;
            }
            else
            {
                if (this.ValidateSysDir(bf.FlagValue, ref tmpStr) == false)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tmpStr);
                    Program.Logger.Error(tmpStr);
                    tmpStr = Resource1.Error_Validation_Failed_Sys_Dir;
                    throw new Exception(tmpStr);
                }
                this.CurrentPlugIn.AlwaysonClientSettings.GarladexClusterSysDir = bf.FlagValue;
                this.GarladexServerSettings.GarladexSysDir = bf.FlagValue;
            }
            #endregion

            // MCSAddr is mandatory here and supplies only the server name.
            this.PopulateGarladexServer();

            #region construct register client option
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.BringOnline);
            if (bf == null)
            {
                this.CurrentPlugIn.AlwaysonClientSettings.AutoRegisterClient = true;
            }
            else
            {
                // Any value other than false, in any letter case, turns auto-registration on, so
                // no or 0 still count as true.
                this.CurrentPlugIn.AlwaysonClientSettings.AutoRegisterClient = ((bf.FlagValue.ToLower() == "false") ? false : true);
            }
            #endregion            
            Program.Logger.Debug("<==WorkFlowBase::ConstructAlwaysonConfigureClientSettings()");
        }

        /// <summary>
        /// Finds the existing agent to remove and copies its recorded names, folders and server
        /// values into the settings. When AonGrpName is given, the group must exist and be
        /// configured; when it is not, exactly one configured availability group must exist. In
        /// either case this node must own the group.
        /// </summary>
        private void ConstructAlwaysonRemoveClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructAlwaysonRemoveClientSettings()");

            BaseFlag bf = null;
            string tmpStr = string.Empty;

            #region construct alwayson config group name
            bf = runflags.SearchArg(ConfigFlags.ArgType.AonGrpName);
            if (bf != null)//If Explicit removal is requested
            {
                if (!this.IsAonGrpValid(bf))
                {
                    this.CurrentClusterData.ClearClusterData();
                    Program.Logger.Error(Resource1.Error_Invalid_AonGrpName);
                    throw new Exception(Resource1.Error_Invalid_AonGrpName);
                }
                if (!this.IsAonGrpConfigured(bf))
                {
                    this.CurrentClusterData.ClearClusterData();
                    Program.Logger.Error(Resource1.Error_Specified_AonGrp_Not_Configured);
                    throw new Exception(Resource1.Error_Specified_AonGrp_Not_Configured);
                }

                MSClusterGroupAgent selectedAgent = null;

                foreach (MSClusterGroupAgent mga in this.CurrentClusterData.ClusterAgents)
                {
                    // Matches the agent whose cluster group is the one that the given availability
                    // group name maps to.
                    if (mga.ClusterGroup.ToLower().Equals(this.GetClusterGrpNameForAlwayson(bf.FlagValue).ToLower()))
                    {
                        selectedAgent = mga;
                        foreach (AvailabilityGroup ag in this.CurrentClusterData.AvailabilityGroups)
                        {
                            if (ag.ClusterGroup.ToLower().Equals(selectedAgent.ClusterGroup.ToLower()))
                            {
                                if (ag.CurrentOwner.ToLower().Equals(this.LocalNodeName.ToLower()) == false)
                                {
                                    this.CurrentClusterData.ClearClusterData();
                                    Program.Logger.Error(Resource1.Error_App_Not_Running_On_Primary_AG);
                                    throw new Exception(Resource1.Error_App_Not_Running_On_Primary_AG);
                                }
                                break;
                            }
                        }
                        // The values come from the deployed agent rather than from the command
                        // line, so removal targets exactly what was installed.
                        this.CurrentPlugIn.AlwaysonClientSettings.ClusterGroupName = selectedAgent.ClusterGroup;
                        this.CurrentPlugIn.AlwaysonClientSettings.ServiceName = selectedAgent.BackupAgentServiceName;
                        this.CurrentPlugIn.AlwaysonClientSettings.ClusterGroupAgentResourceName = selectedAgent.ClusterAgentServiceResource;
                        foreach (AvailabilityGroup ag in this.CurrentClusterData.AvailabilityGroups)
                        {
                            if (ag.ClusterGroup.ToLower().Equals(selectedAgent.ClusterGroup.ToLower()))
                            {
                                this.CurrentPlugIn.AlwaysonClientSettings.Nodes = ag.NodeNames.ToArray();
                                break;
                            }
                        }
                        this.CurrentPlugIn.AlwaysonClientSettings.GarladexClusterVarDir = selectedAgent.GarladexClusterVarDir;
                        this.CurrentPlugIn.AlwaysonClientSettings.GarladexClusterSysDir = selectedAgent.GarladexClusterSysDir;

                        this.GarladexServerSettings.GarladexServerName = selectedAgent.GarladexServerName;
                        this.GarladexServerSettings.GarladexBackupDomain= selectedAgent.GarladexBackupDomain;
                        this.GarladexServerSettings.GarladexServerIP = selectedAgent.GarladexServerName;
                        this.GarladexServerSettings.GarladexServerPortNumber = selectedAgent.GarladexServerPortNumber;
                        this.GarladexServerSettings.GarladexAgentLocalPortNumber = selectedAgent.GarladexAgentLocalPortNumber;
                        break;
                    }
                }
            }
            else
            {
                // Counting the configured groups decides whether the target is unambiguous:
                // exactly one is used, more than one requires AonGrpName, and none is an error.
                int InstalledCount = 0;
                foreach (AvailabilityGroup ag in this.CurrentClusterData.AvailabilityGroups)
                {
                    if (ag.IsInstalled==true)
                    {
                        InstalledCount++;
                    }                
                }
                if (InstalledCount == 1)
                {
                    MSClusterGroupAgent selectedAgent = null;
                    foreach (MSClusterGroupAgent mga in this.CurrentClusterData.ClusterAgents)
                    {
                        foreach (AvailabilityGroup ag in this.CurrentClusterData.AvailabilityGroups)
                        {
                            if (ag.ClusterGroup.ToLower().Equals(mga.ClusterGroup.ToLower()))
                            {
                                if (ag.CurrentOwner.ToLower().Equals(this.LocalNodeName.ToLower()) == false)
                                {
                                    Program.Logger.Error(Resource1.Error_App_Not_Running_On_Primary_AG);
                                    throw new Exception(Resource1.Error_App_Not_Running_On_Primary_AG);
                                }
                                selectedAgent = mga;
                                this.CurrentPlugIn.AlwaysonClientSettings.ClusterGroupName = selectedAgent.ClusterGroup;
                                this.CurrentPlugIn.AlwaysonClientSettings.ServiceName = selectedAgent.BackupAgentServiceName;
                                this.CurrentPlugIn.AlwaysonClientSettings.ClusterGroupAgentResourceName = selectedAgent.ClusterAgentServiceResource;
                                this.CurrentPlugIn.AlwaysonClientSettings.Nodes = ag.NodeNames.ToArray();
                                this.CurrentPlugIn.AlwaysonClientSettings.GarladexClusterVarDir = selectedAgent.GarladexClusterVarDir;
                                this.CurrentPlugIn.AlwaysonClientSettings.GarladexClusterSysDir = selectedAgent.GarladexClusterSysDir;
                                this.GarladexServerSettings.GarladexServerName = selectedAgent.GarladexServerName;
                                this.GarladexServerSettings.GarladexBackupDomain= selectedAgent.GarladexBackupDomain;
                                this.GarladexServerSettings.GarladexServerIP = selectedAgent.GarladexServerName;
                                this.GarladexServerSettings.GarladexServerPortNumber = selectedAgent.GarladexServerPortNumber;
                                this.GarladexServerSettings.GarladexAgentLocalPortNumber = selectedAgent.GarladexAgentLocalPortNumber;
                                break;
                            }
                        }
                    }
                }
                else if(InstalledCount > 1) 
                {
                    Program.Logger.Error(Resource1.Error_Multiple_AonGrp_Configured_Specify_AonGrp);
                    throw new Exception(Resource1.Error_Multiple_AonGrp_Configured_Specify_AonGrp);
                }
                else 
                {
                    Program.Logger.Error(Resource1.Error_No_AonGrp_Configured);
                    throw new Exception(Resource1.Error_No_AonGrp_Configured);
                }
            }
            #endregion
            this.CurrentPlugIn.AlwaysonClientSettings.AutoRegisterClient = true; //This does not matter.  Currently only used when adding a node            
            Program.Logger.Debug("<==WorkFlowBase::ConstructAlwaysonRemoveClientSettings()");
        }

        /// <summary>
        /// Same dispatch as the AlwaysOn variant. The Operation flag must be present and valid, and
        /// only Configure and Remove do any work.
        /// </summary>
        private void ConstructSQLClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructSQLClientSettings()");
            Program.Logger.Info(Resource1.Info_Popluate_SQL_Settings);

            #region Preparation for Construct SQL Client Settings
            BaseFlag bf = null;
            string tmpStr = string.Empty;

            ConfigFlags.OpTypes operation = ConfigFlags.OpTypes.Unknown;
            
            bf = runflags.SearchArg(ConfigFlags.ArgType.Operation);
            operation = (ConfigFlags.OpTypes)Enum.Parse(typeof(ConfigFlags.OpTypes), bf.FlagValue, true);
            #endregion
            switch (operation)
            {
                case ConfigFlags.OpTypes.Configure:
                    ConstructSQLConfigureClientSettings();                   
                    break;
                case ConfigFlags.OpTypes.Remove:
                    ConstructSQLRemoveClientSettings();
                    break;
                case ConfigFlags.OpTypes.View: break;
                case ConfigFlags.OpTypes.AddNode: break;
                case ConfigFlags.OpTypes.ConfigureProxy: break;
                case ConfigFlags.OpTypes.Unknown: break;
                default: break;
            }
            Program.Logger.Debug("<==WorkFlowBase::ConstructSQLClientSettings()");           
        }

        /// <summary>
        /// Builds SqlClientSettings for a new failover SQL client from the ClusterService flag,
        /// which names the SQL cluster group. The group must be owned by this node and not yet
        /// configured. The shared volume is chosen before the sys and var dirs, because the default
        /// var dir and ValidateTextBoxForSharedDrive both depend on it.
        /// </summary>
        private void ConstructSQLConfigureClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructSQLConfigureClientSettings()");

            BaseFlag bf = null;
            string tmpStr = string.Empty;

            this.PopulateIsIPV4();
            this.PopulateClientDomain();

            #region populate garladex config port
            bf = null;
            // The port is read first and copied to GarladexServerSettings, where
            // ConstructAgentServiceParameters and the registration messages find it.
            bf = runflags.SearchArg(ConfigFlags.ArgType.MCSPort);
            if (bf == null)
            {
                this.CurrentPlugIn.SqlClientSettings.ServerPort = ClusterConstants.DefaultGarladexServerPort;
            }
            else
            {
                if (this.ValidatePortNumber(bf.FlagValue, ref tmpStr) == false)
                {
                    Program.Logger.Error(string.Format(Resource1.Error_Port_Validation_Failed, bf.FlagValue, tmpStr));
                    throw new Exception(string.Format(Resource1.Error_Port_Validation_Failed, bf.FlagValue, tmpStr));
                }
                this.CurrentPlugIn.SqlClientSettings.ServerPort = bf.FlagValue;
            }
            this.GarladexServerSettings.GarladexServerPortNumber = CurrentPlugIn.SqlClientSettings.ServerPort;
            #endregion

            #region construct alwayson config group name
            bf = runflags.SearchArg(ConfigFlags.ArgType.ClusterService);
            if (bf == null) //Mandatory argument
            {
                tmpStr = string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.ClusterService.ToString());
                Program.Logger.Error(tmpStr);
                throw new Exception(tmpStr);
            }

            bool isClusterSvcValid = false;
            foreach (SqlGroup sg in this.CurrentClusterData.SqlGroups)
            {
                // Group names are matched case-insensitively.
                if (bf.FlagValue.ToLower() == sg.Name.ToLower())
                {
                    if (sg.CurrentOwner.ToLower().Equals(this.LocalNodeName.ToLower()) == false)
                    {
                        this.CurrentClusterData.ClearClusterData();
                        Program.Logger.Error(Resource1.Error_App_Not_Running_On_Primary_AG);
                        throw new Exception(Resource1.Error_App_Not_Running_On_Primary_AG);
                    }
                    // A group that already has a client is refused, not reconfigured.
                    if (sg.IsInstalled == true)
                    {
                        Program.Logger.Error(string.Format(Resource1.Error_ClusterService_Already_Configured, sg.Name));
                        throw new Exception(string.Format(Resource1.Error_ClusterService_Already_Configured, sg.Name));
                    }
                    else
                    {
                        isClusterSvcValid = true;
                        this.CurrentPlugIn.SqlClientSettings.ClusterGroupName = sg.Name;
                        // The first listener supplies both the suffix of the service name and the
                        // network name.
                        this.CurrentPlugIn.SqlClientSettings.SelectedGroupListener = sg.Listeners[0];
                        this.CurrentPlugIn.SqlClientSettings.ServiceName = string.Format(Resource1.clusterServiceNamePrefix, Resource1.AppShortName) + this.CurrentPlugIn.SqlClientSettings.SelectedGroupListener.ToString();
                        this.CurrentPlugIn.SqlClientSettings.ClusterGroupAgentResourceName = string.Format(Resource1.clusterServiceResourcePrefix, Resource1.AppFullName) + this.CurrentPlugIn.SqlClientSettings.ClusterGroupName.ToString();
                        this.CurrentPlugIn.SqlClientSettings.GarladexClusterVarDir = this.CurrentPlugIn.SqlClientSettings.ShareDisk + "\\Program Files\\Backup Agents for Cluster Groups\\" +
                           this.CurrentPlugIn.SqlClientSettings.ClusterGroupName + "\\var\\";
                        this.CurrentPlugIn.SqlClientSettings.ServiceDisplayName = string.Format(Resource1.clusterServiceDisplayNamePrefix, Resource1.AppFullName) + this.CurrentPlugIn.SqlClientSettings.ClusterGroupName;
                        this.CurrentPlugIn.SqlClientSettings.ClusterGroupNetworkName = this.CurrentPlugIn.SqlClientSettings.SelectedGroupListener;
                        this.CurrentPlugIn.SqlClientSettings.Nodes = sg.NodeNames.ToArray();
                        this.CurrentPlugIn.SqlClientSettings.IpAddresses = sg.IpAddresses;
                        this.CurrentPlugIn.SqlClientSettings.DnsNames = sg.DnsNames;
                        BaseFlag tempFlagShare = null;
                        tempFlagShare = runflags.SearchArg(ConfigFlags.ArgType.SharedVolume);

                        // Without SharedVolume, the group must have exactly one shared disk;
                        // having none or several is an error.
                        if (tempFlagShare == null)
                        {                            
                            if (sg.ShareDisks.Count > 1)
                            {                                
                                Program.Logger.Error(Resource1.Error_Multiple_Shared_Volumes); 
                                throw new Exception(Resource1.Error_Multiple_Shared_Volumes);                                
                            }
                            else if (sg.ShareDisks.Count == 0)
                            {                                
                                Program.Logger.Error(Resource1.Error_No_Shared_Volumes); 
                                throw new Exception(Resource1.Error_No_Shared_Volumes);                               
                            }
                            else
                            {                                
                                this.CurrentPlugIn.SqlClientSettings.ShareDisk = sg.ShareDisks[0].DriveLetter; 
                            }
                        }
                        else
                        {
                            bool tempShareFoundFlag = false;
                            // The value is normalised to drive form, so E and E: both become E:.
                            // It is then compared with each disk's DriveLetter, ignoring case.
                            tempFlagShare.FlagValue = tempFlagShare.FlagValue.Trim();
                            if (!tempFlagShare.FlagValue.EndsWith(@":"))
                            {
                                tempFlagShare.FlagValue += @":";
                            }
                            foreach (ShareDisk tempShareChk in sg.ShareDisks)
                            {
                                if (tempShareChk.DriveLetter.ToLower().Equals(tempFlagShare.FlagValue.ToLower()))
                                {
                                    tempShareFoundFlag = true;
                                    this.CurrentPlugIn.SqlClientSettings.ShareDisk = tempShareChk.DriveLetter;
                                }
                            }
                            if (!tempShareFoundFlag)
                            {                                
                                Program.Logger.Error(Resource1.Error_Provided_Shared_Volume_No_Exists);
                                throw new Exception(Resource1.Error_Provided_Shared_Volume_No_Exists);                                
                            }
                        }
                    }
                }
            }
            // Also reached when no SQL group has the given name.
            if (!isClusterSvcValid)
            {
                Program.Logger.Error(string.Format(Resource1.Error_Couldnt_Find_Provided_ClusterService, bf.FlagValue));
                throw new Exception(string.Format(Resource1.Error_Couldnt_Find_Provided_ClusterService, bf.FlagValue));
            }
            #endregion

            #region construct client sys dir for sql config
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.SysDir);
            // SysDir has no default for SQL. ValidateSysDir may create the folder.
            if (bf == null)
            {
                tmpStr = string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.SysDir.ToString());
                Program.Logger.Error(tmpStr);
                throw new Exception(tmpStr);
            }
            else
            {
                if (this.ValidateSysDir(bf.FlagValue, ref tmpStr) == false)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tmpStr);
                    Program.Logger.Error(Resource1.Error_Validation_Failed_Sys_Dir);
                    throw new Exception(Resource1.Error_Validation_Failed_Sys_Dir);
                }
                this.CurrentPlugIn.SqlClientSettings.GarladexClusterSysDir = bf.FlagValue;
            }
            // ConstructAgentServiceParameters reads the sys dir from GarladexServerSettings, not
            // from the plug-in settings, so it is copied there.
            this.GarladexServerSettings.GarladexSysDir = CurrentPlugIn.SqlClientSettings.GarladexClusterSysDir;
            #endregion

            #region construct client var dir for sql config
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.VarDir);
            if (bf == null)
            {
                // Rebuilt here because ShareDisk was chosen only after the first assignment. For
                // example, share E: and group SQLGRP give E:\Program Files\Backup Agents for
                // Cluster Groups\SQLGRP\var\.
                this.CurrentPlugIn.SqlClientSettings.GarladexClusterVarDir = this.CurrentPlugIn.SqlClientSettings.ShareDisk + "\\Program Files\\Backup Agents for Cluster Groups\\" +
                           this.CurrentPlugIn.SqlClientSettings.ClusterGroupName + "\\var\\";
                // The default is validated like a supplied value: it must lie on the selected
                // shared drive and may be created.
                if (this.ValidateVarDir(this.CurrentPlugIn.SqlClientSettings.GarladexClusterVarDir, ref tmpStr) == false)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tmpStr);
                    Program.Logger.Error(Resource1.Error_Validation_Var_Failed);
                    throw new Exception(Resource1.Error_Validation_Var_Failed);
                }
            }
            else
            {
                if (this.ValidateVarDir(bf.FlagValue, ref tmpStr) == false)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tmpStr);
                    Program.Logger.Error(Resource1.Error_Validation_Var_Failed);
                    throw new Exception(Resource1.Error_Validation_Var_Failed);
                }
                this.CurrentPlugIn.SqlClientSettings.GarladexClusterVarDir = bf.FlagValue;
            }
            #endregion

            this.PopulateGarladexServer();

            #region construct register client option
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.BringOnline);
            if (bf == null)
            {
                this.CurrentPlugIn.SqlClientSettings.AutoRegisterClient = true;
            }
            else
            {
                this.CurrentPlugIn.SqlClientSettings.AutoRegisterClient = ((bf.FlagValue.ToLower() == "false") ? false : true);
            }
            #endregion            
            Program.Logger.Debug("<==WorkFlowBase::ConstructSQLConfigureClientSettings()");
        }

        /// <summary>
        /// Finds the SQL group client to remove. Without ClusterService, exactly one configured SQL
        /// group must exist, and its agent is used; with it, the agent whose cluster group has that
        /// name is used. In both cases this node must own the group.
        /// </summary>
        private void ConstructSQLRemoveClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructSQLRemoveClientSettings()");

            BaseFlag bf = null;
            string tmpStr = string.Empty;

            #region construct remove sql group name
            bf = runflags.SearchArg(ConfigFlags.ArgType.ClusterService);
            // Counted up front, but used only when no group was named.
            int InstalledCount = 0;
            foreach (SqlGroup sg in this.CurrentClusterData.SqlGroups)
            {
                if (sg.IsInstalled == true)
                {
                    InstalledCount++;
                }
            }
            if (bf == null)//If Explicit removal is not requested
            {                                 
                if (InstalledCount == 0)
                {
                   Program.Logger.Error(Resource1.Error_No_FailOverInstances_Configured);
                   throw new Exception(Resource1.Error_No_FailOverInstances_Configured);
                }
                else if (InstalledCount == 1)
                {
                    MSClusterGroupAgent selectedAgent = null;
                    foreach (MSClusterGroupAgent mga in this.CurrentClusterData.ClusterAgents)
                    {
                        foreach (SqlGroup sg in this.CurrentClusterData.SqlGroups)
                        {
                            if (sg.Name.ToLower().Equals(mga.ClusterGroup.ToLower()))
                            {
                                if (sg.CurrentOwner.ToLower().Equals(this.LocalNodeName.ToLower()) == false)
                                {
                                    Program.Logger.Error(Resource1.Error_App_Not_Running_On_Primary);
                                    throw new Exception(Resource1.Error_App_Not_Running_On_Primary_AG);
                                }
                                selectedAgent = mga;
                                this.CurrentPlugIn.SqlClientSettings.ClusterGroupName = selectedAgent.ClusterGroup;
                                this.CurrentPlugIn.SqlClientSettings.ServiceName = selectedAgent.BackupAgentServiceName;
                                this.CurrentPlugIn.SqlClientSettings.ClusterGroupAgentResourceName = selectedAgent.ClusterAgentServiceResource;
                                this.CurrentPlugIn.SqlClientSettings.Nodes = sg.NodeNames.ToArray();
                                this.CurrentPlugIn.SqlClientSettings.GarladexClusterVarDir = selectedAgent.GarladexClusterVarDir;
                                this.CurrentPlugIn.SqlClientSettings.GarladexClusterSysDir = selectedAgent.GarladexClusterSysDir;
                                this.GarladexServerSettings.GarladexServerName = selectedAgent.GarladexServerName;
                                this.GarladexServerSettings.GarladexBackupDomain= selectedAgent.GarladexBackupDomain;
                                this.GarladexServerSettings.GarladexServerIP = selectedAgent.GarladexServerName;
                                this.GarladexServerSettings.GarladexServerPortNumber = selectedAgent.GarladexServerPortNumber;
                                this.GarladexServerSettings.GarladexAgentLocalPortNumber = selectedAgent.GarladexAgentLocalPortNumber;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    Program.Logger.Error(Resource1.Error_Multiple_FailOverInstances_Configued);
                    throw new Exception(Resource1.Error_Multiple_FailOverInstances_Configued);
                }
            }
            else
            {
                bool isClusterSvcValid = false;
                foreach (MSClusterGroupAgent mga in this.CurrentClusterData.ClusterAgents)
                {
                    // The match is on the agent's cluster group, so naming a group that has no
                    // agent ends in the not-installed error.
                    if (mga.ClusterGroup.ToLower() == bf.FlagValue.ToLower())
                    {
                        isClusterSvcValid = true;
                        this.CurrentPlugIn.SqlClientSettings.ClusterGroupName = mga.ClusterGroup;
                        this.CurrentPlugIn.SqlClientSettings.ServiceName = mga.BackupAgentServiceName;
                        this.CurrentPlugIn.SqlClientSettings.ClusterGroupAgentResourceName = mga.ClusterAgentServiceResource;
                        this.CurrentPlugIn.SqlClientSettings.GarladexClusterSysDir = mga.GarladexClusterSysDir;
                        this.CurrentPlugIn.SqlClientSettings.GarladexClusterVarDir = mga.GarladexClusterVarDir;
                        // Nodes comes from the SQL group of the same name. If none matches, Nodes
                        // keeps its earlier value.
                        foreach (SqlGroup sg in this.CurrentClusterData.SqlGroups)
                        {
                            if (sg.Name.ToLower().Equals(mga.ClusterGroup.ToLower()))
                            {
                                if (sg.CurrentOwner.ToLower().Equals(this.LocalNodeName.ToLower()) == false)
                                {
                                    Program.Logger.Error(Resource1.Error_App_Not_Running_On_Primary);
                                    throw new Exception(Resource1.Error_App_Not_Running_On_Primary_AG);
                                }
                                this.CurrentPlugIn.SqlClientSettings.Nodes = sg.NodeNames.ToArray();
                            }
                        }
                        this.GarladexServerSettings.GarladexServerName = mga.GarladexServerName;
                        this.GarladexServerSettings.GarladexBackupDomain = mga.GarladexBackupDomain;
                        this.GarladexServerSettings.GarladexServerIP = mga.GarladexServerName;
                        this.GarladexServerSettings.GarladexServerPortNumber = mga.GarladexServerPortNumber;
                        this.GarladexServerSettings.GarladexAgentLocalPortNumber = mga.GarladexAgentLocalPortNumber;
                        break;
                    }
                }
                if (!isClusterSvcValid)
                {
                    Program.Logger.Error(Resource1.Error_Specifed_ClusterService_Not_Installed);
                    throw new Exception(Resource1.Error_Specifed_ClusterService_Not_Installed);
                }
            }
            #endregion
            Program.Logger.Debug("<==WorkFlowBase::ConstructSQLRemoveClientSettings()");
        }

        /// <summary>
        /// Uses the operation field from CmdBase instead of reparsing the Operation flag. Only
        /// Configure and Remove do any work.
        /// </summary>
        private void ConstructSharePointClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructSharePointClientSettings()");
            Program.Logger.Info(Resource1.Info_Populate_SharePoint_Settings);
            switch(this.operation)
            {
                case (ConfigFlags.OpTypes.Configure):
                    ConstructSharePointConfigureClientSettings();
                    break;
                case (ConfigFlags.OpTypes.Remove):
                    ConstructSharePointRemoveClientSettings();
                    break;
                case (ConfigFlags.OpTypes.AddNode):
                    break;
                case (ConfigFlags.OpTypes.ConfigureProxy):
                    break;
                case (ConfigFlags.OpTypes.View):
                    break;
                case (ConfigFlags.OpTypes.Unknown):
                    break;
            }
            Program.Logger.Debug("<==WorkFlowBase::ConstructSharePointClientSettings()");
        }

        /// <summary>
        /// Mirrors the SQL configure path, using SharepointGroups and the SharedVolume setting.
        /// Here the volume is the first drive letter of each shared disk, and the port is read
        /// last, after the var dir.
        /// </summary>
        private void ConstructSharePointConfigureClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructSharePointConfigureClientSettings()");

            BaseFlag bf = null;
            string tmpStr = string.Empty;

            this.PopulateIsIPV4();
            this.PopulateClientDomain();

            #region construct alwayson config group name
            bf = runflags.SearchArg(ConfigFlags.ArgType.ClusterService);
            if (bf == null) //Mandatory argument
            {
                tmpStr = string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.ClusterService.ToString());
                Program.Logger.Error(tmpStr);
                throw new Exception(tmpStr);
            }

            bool isClusterSvcValid = false;
            foreach (SharepointGroup sg in this.CurrentClusterData.SharepointGroups)
            {
                if (bf.FlagValue.ToLower() == sg.Name.ToLower())
                {
                    if (sg.CurrentOwner.ToLower().Equals(this.LocalNodeName.ToLower()) == false)
                    {
                        this.CurrentClusterData.ClearClusterData();
                        Program.Logger.Error(Resource1.Error_App_Not_Running_On_Primary_AG);
                        throw new Exception(Resource1.Error_App_Not_Running_On_Primary_AG);
                    }
                    if (sg.IsInstalled == true)
                    {
                        Program.Logger.Error(string.Format(Resource1.Error_ClusterService_Already_Configured, sg.Name));
                        throw new Exception(string.Format(Resource1.Error_ClusterService_Already_Configured, sg.Name));
                    }
                    else
                    {
                        isClusterSvcValid = true;
                        this.CurrentPlugIn.SharepointClientSettings.ClusterGroupName = sg.Name;
                        this.CurrentPlugIn.SharepointClientSettings.SelectedGroupListener = sg.Listeners[0];
                        this.CurrentPlugIn.SharepointClientSettings.ServiceName = string.Format(Resource1.clusterServiceNamePrefix, Resource1.AppShortName) + this.CurrentPlugIn.SharepointClientSettings.SelectedGroupListener.ToString();
                        this.CurrentPlugIn.SharepointClientSettings.ClusterGroupAgentResourceName = string.Format(Resource1.clusterServiceResourcePrefix, Resource1.AppFullName) + this.CurrentPlugIn.SharepointClientSettings.ClusterGroupName.ToString();
                        this.CurrentPlugIn.SharepointClientSettings.GarladexClusterVarDir = this.CurrentPlugIn.SharepointClientSettings.SharedVolume + "\\Program Files\\Backup Agents for Cluster Groups\\" +
                           this.CurrentPlugIn.SharepointClientSettings.ClusterGroupName + "\\var\\";
                        this.CurrentPlugIn.SharepointClientSettings.ServiceDisplayName = string.Format(Resource1.clusterServiceDisplayNamePrefix, Resource1.AppFullName) + this.CurrentPlugIn.SharepointClientSettings.ClusterGroupName;
                        this.CurrentPlugIn.SharepointClientSettings.ClusterGroupNetworkName = this.CurrentPlugIn.SharepointClientSettings.SelectedGroupListener;
                        this.CurrentPlugIn.SharepointClientSettings.Nodes = sg.NodeNames.ToArray();
                        this.CurrentPlugIn.SharepointClientSettings.IpAddresses = sg.IpAddresses;
                        this.CurrentPlugIn.SharepointClientSettings.DnsNames = sg.DnsNames;
                        
                        BaseFlag tempFlagShare = null;
                        tempFlagShare = runflags.SearchArg(ConfigFlags.ArgType.SharedVolume);

                        if (tempFlagShare == null)
                        {
                            if (sg.ShareDisks.Count > 1)
                            {
                                Program.Logger.Error(Resource1.Error_Multiple_Shared_Volumes);
                                throw new Exception(Resource1.Error_Multiple_Shared_Volumes);
                            }
                            else if (sg.ShareDisks.Count == 0)
                            {
                                Program.Logger.Error(Resource1.Error_No_Shared_Volumes);
                                throw new Exception(Resource1.Error_No_Shared_Volumes);
                            }
                            else
                            {
                                // DriveLetters[0] is used, so a disk with several letters is
                                // matched and stored by its first letter.
                                this.CurrentPlugIn.SharepointClientSettings.SharedVolume = sg.ShareDisks[0].DriveLetters[0];
                            }
                        }
                        else
                        {
                            bool tempShareFoundFlag = false;
                            tempFlagShare.FlagValue = tempFlagShare.FlagValue.Trim();
                            if (!tempFlagShare.FlagValue.EndsWith(@":"))
                            {
                                tempFlagShare.FlagValue += @":";
                            }

                            foreach (ShareDisk tempShareChk in sg.ShareDisks)
                            {
                                if (tempShareChk.DriveLetters[0].ToLower().Equals(tempFlagShare.FlagValue.ToLower()))
                                {
                                    tempShareFoundFlag = true;
                                    this.CurrentPlugIn.SharepointClientSettings.SharedVolume = tempShareChk.DriveLetters[0];
                                }
                            }
                            if (!tempShareFoundFlag)
                            {
                                Program.Logger.Error(Resource1.Error_Provided_Shared_Volume_No_Exists);
                                throw new Exception(Resource1.Error_Provided_Shared_Volume_No_Exists);
                            }
                        }
                    }
                }
            }
            if (!isClusterSvcValid)
            {                
                Program.Logger.Error(string.Format(Resource1.Error_Couldnt_Find_Provided_ClusterService, bf.FlagValue));
                throw new Exception(string.Format(Resource1.Error_Couldnt_Find_Provided_ClusterService, bf.FlagValue));
            }
            #endregion

            #region construct client sys dir for sql config
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.SysDir);
            if (bf == null)
            {
                tmpStr = string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.SysDir.ToString());
                Program.Logger.Error(tmpStr);
                throw new Exception(tmpStr);
            }
            else
            {
                if (this.ValidateSysDir(bf.FlagValue, ref tmpStr) == false)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tmpStr);                    
                    Program.Logger.Error(Resource1.Error_Validation_Failed_Sys_Dir);
                    throw new Exception(Resource1.Error_Validation_Failed_Sys_Dir);
                }
                this.CurrentPlugIn.SharepointClientSettings.GarladexClusterSysDir = bf.FlagValue;
            }            
            this.GarladexServerSettings.GarladexSysDir = CurrentPlugIn.SharepointClientSettings.GarladexClusterSysDir;
            #endregion

            #region construct client var dir for sql config
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.VarDir);
            if (bf == null)
            {
                // Rebuilt once SharedVolume is known. For volume F: and group SPGRP it becomes
                // F:\Program Files\Backup Agents for Cluster Groups\SPGRP\var\.
                this.CurrentPlugIn.SharepointClientSettings.GarladexClusterVarDir = this.CurrentPlugIn.SharepointClientSettings.SharedVolume + "\\Program Files\\Backup Agents for Cluster Groups\\" +
                           this.CurrentPlugIn.SharepointClientSettings.ClusterGroupName + "\\var\\";
                if (this.ValidateVarDir(this.CurrentPlugIn.SharepointClientSettings.GarladexClusterVarDir, ref tmpStr) == false)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tmpStr);                    
                    Program.Logger.Error(Resource1.Error_Validation_Var_Failed);
                    throw new Exception(Resource1.Error_Validation_Var_Failed);
                }
            }
            else
            {
                if (this.ValidateVarDir(bf.FlagValue, ref tmpStr) == false)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tmpStr);                    
                    Program.Logger.Error(Resource1.Error_Validation_Var_Failed); 
                    throw new Exception(Resource1.Error_Validation_Var_Failed);
                }
                this.CurrentPlugIn.SharepointClientSettings.GarladexClusterVarDir = bf.FlagValue;
            }
            #endregion

            #region construct garladex config port
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.MCSPort);
            if (bf == null)
            {
                this.CurrentPlugIn.SharepointClientSettings.ServerPort = ClusterConstants.DefaultGarladexServerPort;
            }
            else
            {
                if (this.ValidatePortNumber(bf.FlagValue, ref tmpStr) == false)
                {
                    Program.Logger.Error(string.Format(Resource1.Error_Port_Validation_Failed, bf.FlagValue, tmpStr));
                    throw new Exception(string.Format(Resource1.Error_Port_Validation_Failed, bf.FlagValue, tmpStr));
                }
                this.CurrentPlugIn.SharepointClientSettings.ServerPort = bf.FlagValue;
            }
            this.GarladexServerSettings.GarladexServerPortNumber = CurrentPlugIn.SharepointClientSettings.ServerPort;
            #endregion
            this.PopulateGarladexServer();

            #region construct register client option
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.BringOnline);
            if (bf == null)
            {
                this.CurrentPlugIn.SharepointClientSettings.AutoRegisterClient = true; 
            }
            else
            {
                this.CurrentPlugIn.SharepointClientSettings.AutoRegisterClient = ((bf.FlagValue.ToLower() == "false") ? false : true);
            }
            #endregion
            Program.Logger.Debug("<==WorkFlowBase::ConstructSharePointConfigureClientSettings()");
        }

        /// <summary>
        /// Applies the same selection rules as the SQL removal, but to SharepointGroups and the
        /// SharePoint settings.
        /// </summary>
        private void ConstructSharePointRemoveClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructSharePointRemoveClientSettings()");

            BaseFlag bf = null;
            string tmpStr = string.Empty;

            #region construct remove sql group name
            bf = runflags.SearchArg(ConfigFlags.ArgType.ClusterService);
            int InstalledCount = 0;
            foreach (SharepointGroup sg in this.CurrentClusterData.SharepointGroups)
            {
                if (sg.IsInstalled == true)
                {
                    InstalledCount++;
                }
            }
            if (bf == null)//If Explicit removal is not requested
            {
                if (InstalledCount == 0)
                {
                    Program.Logger.Error(Resource1.Error_No_FailOverInstances_Configured);
                    throw new Exception(Resource1.Error_No_FailOverInstances_Configured);
                }
                else if (InstalledCount == 1)
                {
                    MSClusterGroupAgent selectedAgent = null;
                    foreach (MSClusterGroupAgent mga in this.CurrentClusterData.ClusterAgents)
                    {
                        foreach (SharepointGroup sg in this.CurrentClusterData.SharepointGroups)
                        {
                            if (sg.Name.ToLower().Equals(mga.ClusterGroup.ToLower()))
                            {
                                if (sg.CurrentOwner.ToLower().Equals(this.LocalNodeName.ToLower()) == false)
                                {
                                    Program.Logger.Error(Resource1.Error_App_Not_Running_On_Primary);
                                    throw new Exception(Resource1.Error_App_Not_Running_On_Primary_AG);
                                }
                                selectedAgent = mga;
                                this.CurrentPlugIn.SharepointClientSettings.ClusterGroupName = selectedAgent.ClusterGroup;
                                this.CurrentPlugIn.SharepointClientSettings.ServiceName = selectedAgent.BackupAgentServiceName;
                                this.CurrentPlugIn.SharepointClientSettings.ClusterGroupAgentResourceName = selectedAgent.ClusterAgentServiceResource;
                                this.CurrentPlugIn.SharepointClientSettings.Nodes = sg.NodeNames.ToArray();
                                this.CurrentPlugIn.SharepointClientSettings.GarladexClusterVarDir = selectedAgent.GarladexClusterVarDir;
                                this.CurrentPlugIn.SharepointClientSettings.GarladexClusterSysDir = selectedAgent.GarladexClusterSysDir;
                                this.GarladexServerSettings.GarladexServerName = selectedAgent.GarladexServerName;
                                this.GarladexServerSettings.GarladexBackupDomain= selectedAgent.GarladexBackupDomain;
                                this.GarladexServerSettings.GarladexServerIP = selectedAgent.GarladexServerName;
                                this.GarladexServerSettings.GarladexServerPortNumber = selectedAgent.GarladexServerPortNumber;
                                this.GarladexServerSettings.GarladexAgentLocalPortNumber = selectedAgent.GarladexAgentLocalPortNumber;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    Program.Logger.Error(Resource1.Error_Multiple_FailOverInstances_Configued);
                    throw new Exception(Resource1.Error_Multiple_FailOverInstances_Configued);
                }
            }
            else
            {
                bool isClusterSvcValid = false;
                foreach (MSClusterGroupAgent mga in this.CurrentClusterData.ClusterAgents)
                {
                    if (mga.ClusterGroup.ToLower() == bf.FlagValue.ToLower())
                    {
                        isClusterSvcValid = true;
                        this.CurrentPlugIn.SharepointClientSettings.ClusterGroupName = mga.ClusterGroup;
                        this.CurrentPlugIn.SharepointClientSettings.ServiceName = mga.BackupAgentServiceName;
                        this.CurrentPlugIn.SharepointClientSettings.ClusterGroupAgentResourceName = mga.ClusterAgentServiceResource;
                        this.CurrentPlugIn.SharepointClientSettings.GarladexClusterSysDir = mga.GarladexClusterSysDir;
                        this.CurrentPlugIn.SharepointClientSettings.GarladexClusterVarDir = mga.GarladexClusterVarDir;
                        foreach (SharepointGroup sg in this.CurrentClusterData.SharepointGroups)
                        {
                            if (sg.Name.ToLower().Equals(mga.ClusterGroup.ToLower()))
                            {
                                if (sg.CurrentOwner.ToLower().Equals(this.LocalNodeName.ToLower()) == false)
                                {
                                    Program.Logger.Error(Resource1.Error_App_Not_Running_On_Primary);
                                    throw new Exception(Resource1.Error_App_Not_Running_On_Primary_AG);
                                }
                                this.CurrentPlugIn.SharepointClientSettings.Nodes = sg.NodeNames.ToArray();
                            }
                        }
                        this.GarladexServerSettings.GarladexServerName = mga.GarladexServerName;
                        this.GarladexServerSettings.GarladexBackupDomain = mga.GarladexBackupDomain;
                        this.GarladexServerSettings.GarladexServerIP = mga.GarladexServerName;
                        this.GarladexServerSettings.GarladexServerPortNumber = mga.GarladexServerPortNumber;
                        this.GarladexServerSettings.GarladexAgentLocalPortNumber = mga.GarladexAgentLocalPortNumber;
                        break;
                    }
                }
                if (!isClusterSvcValid)
                {
                   Program.Logger.Error(Resource1.Error_Specifed_ClusterService_Not_Installed);
                   throw new Exception(Resource1.Error_Specifed_ClusterService_Not_Installed);
                }
            }
            #endregion
            Program.Logger.Debug("<==WorkFlowBase::ConstructSharePointRemoveClientSettings()");
        }        

        /// <summary>
        /// For the federated client: Configure is refused when the cluster is IP-less or a proxy
        /// node already exists. ConfigureProxy only flags an IP-less configuration and builds no
        /// settings here. Remove looks up the existing client. The other operations do nothing.
        /// </summary>
        private void ConstructFederatedClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructFederatedClientSettings()");
            switch (this.operation)
            {
                case ConfigFlags.OpTypes.Configure:
                    if (this.CurrentClusterData.IsIpless())
                    {
                        this.CurrentClusterData.ClearClusterData();
                        Program.Logger.Error(Resource1.Error_IPLESS_DAG_Exists);
                        throw new Exception(Resource1.Error_IPLESS_DAG_Exists);
                    }
                    if (!Helpers.IsStringUninitialized(this.ProxyNodeExisting))
                    {
                        this.CurrentClusterData.ClearClusterData();
                        Program.Logger.Error(string.Format(Resource1.Error_Already_Configured_As_Proxy,this.ProxyNodeExisting));
                        throw new Exception(string.Format(Resource1.Error_Already_Configured_As_Proxy,this.ProxyNodeExisting));
                    }
                    ConstructFederatedConfigureClientSettings();
                    break;
                case ConfigFlags.OpTypes.ConfigureProxy:
                    this.IsIpLessClusterConfiguration = true;
                    break;
                case ConfigFlags.OpTypes.Remove:
                    ConstructFederatedRemoveClientSettings();
                    break;
            }
            Program.Logger.Debug("<==WorkFlowBase::ConstructFederatedClientSettings()");
        }

        /// <summary>
        /// Builds VirtualClientSettings and server settings for a new federated client. The
        /// mandatory flags are MCSAddr, SysDir, VarDir, UseSystemUser, the account name and
        /// password when the system account is not used, and DagClientIP. An invalid value throws,
        /// usually after clearing the cluster data.
        /// </summary>
        private void ConstructFederatedConfigureClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructFederatedConfigureClientSettings()");
            BaseFlag bf = null;
            string tmpStr = null;

            bool useSystemUser = false;

            //Cannot have multiple DAG profiles in the target DAG
            //Dirty values can occur in a number of circumstances where there is a mismatch in prerequisites
            //A dirty environment indicates that uninstallation must be undertaken
            if ((this.CurrentClusterData.IsClusterEnvDirty == false) && (this.WhatNodesInstalled == NodesInstalled.AllNodesInstalled))
            {
                // A clean environment with agents on every node is already configured. A dirty or
                // partial environment is allowed to continue.
                string errStr = string.Format(Resource1.Error_DAG_Already_Configured, this.CurrentClusterData.ClusterName);
                this.CurrentClusterData.ClearClusterData();
                Program.Logger.Error(errStr);
                throw new Exception(errStr);
            }

            #region populate IP version
            this.PopulateIsIPV4();
            #endregion

            #region construct client domain
            this.PopulateClientDomain();
            #endregion
            #region construct garladex config port
            bf = null;
            // The port goes straight to GarladexServerSettings, because this client keeps no
            // per-plug-in port.
            bf = runflags.SearchArg(ConfigFlags.ArgType.MCSPort);
            if (bf == null)
            {
                this.GarladexServerSettings.GarladexServerPortNumber = ClusterConstants.DefaultGarladexServerPort;
            }
            else
            {
                if (this.ValidatePortNumber(bf.FlagValue, ref tmpStr) == false)
                {
                    Program.Logger.Error(string.Format(Resource1.Error_Port_Validation_Failed, bf.FlagValue, tmpStr));
                    throw new Exception(string.Format(Resource1.Error_Port_Validation_Failed, bf.FlagValue, tmpStr));
                }
                this.GarladexServerSettings.GarladexServerPortNumber = bf.FlagValue;
            }
            #endregion
            this.PopulateGarladexServer();

            #region construct client sys dir for federated config
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.SysDir);
            if (bf == null)
            {
                tmpStr = string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.SysDir.ToString());
                Program.Logger.Error(tmpStr);
                throw new Exception(tmpStr);
            }
            else
            {
                if (this.ValidateSysDir(bf.FlagValue, ref tmpStr) == false)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tmpStr);
                    Program.Logger.Error(Resource1.Error_Validation_Failed_Sys_Dir);
                    throw new Exception(Resource1.Error_Validation_Failed_Sys_Dir);
                }
                this.CurrentPlugIn.VirtualClientSettings.GarladexClusterSysDir = bf.FlagValue;
            }
            this.GarladexServerSettings.GarladexSysDir = CurrentPlugIn.VirtualClientSettings.GarladexClusterSysDir;
            #endregion

            #region construct client var dir for federated config
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.VarDir);
            if (bf == null)
            {
                tmpStr = string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.VarDir.ToString());
                Program.Logger.Error(tmpStr);
                throw new Exception(tmpStr);
            }
            else
            {
                if (this.ValidateVarDir(bf.FlagValue, ref tmpStr) == false)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tmpStr);
                    Program.Logger.Error(Resource1.Error_Validation_Var_Failed);
                    throw new Exception(Resource1.Error_Validation_Var_Failed);
                }
                this.CurrentPlugIn.VirtualClientSettings.GarladexClusterVarDir = bf.FlagValue;
            }
            #endregion

            #region construct userSystem flag
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.UseSystemUser);
            if (bf == null)
            {
                tmpStr = string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.UseSystemUser.ToString());
                Program.Logger.Error(tmpStr);
                throw new Exception(tmpStr);
            }
            else
            {
                // Only true or false, in any letter case, are accepted; any other value throws.
                if (bf.FlagValue.ToLower() == "false")
                {
                    useSystemUser = false;
                }
                else if (bf.FlagValue.ToLower() == "true")
                {
                    useSystemUser = true;
                }
                else
                {
                    Program.Logger.Error(string.Format(Resource1.Invalid_Value_For_Arg, bf.FlagValue, ConfigFlags.ArgType.UseSystemUser.ToString()));
                    throw new Exception(string.Format(Resource1.Invalid_Value_For_Arg, bf.FlagValue, ConfigFlags.ArgType.UseSystemUser.ToString()));
                }
            }
            #endregion
            // With the system account no credentials are stored, and Install then falls back to
            // ClusterConstants.SystemAccountName with an empty password.
            if (!useSystemUser)
            {
                #region avbackupUser
                bf = null;
                bf = runflags.SearchArg(ConfigFlags.ArgType.AvBackupUser);
                if (bf == null)
                {
                    tmpStr = string.Format(Resource1.Error_Is_Mandatory_Arg_AvBackupCredentials, ConfigFlags.ArgType.AvBackupUser.ToString());
                    Program.Logger.Error(tmpStr);
                    this.CurrentClusterData.ClearClusterData();
                    throw new Exception(tmpStr);
                }
                BaseFlag bfPswd = runflags.SearchArg(ConfigFlags.ArgType.AvUsrPasswd);
                if (bfPswd == null)
                {
                    tmpStr = string.Format(Resource1.Error_Is_Mandatory_Arg_AvBackupCredentials, ConfigFlags.ArgType.AvUsrPasswd.ToString());
                    Program.Logger.Error(tmpStr);
                    this.CurrentClusterData.ClearClusterData();
                    throw new Exception(tmpStr);
                }
                // ValidateUser throws on a badly formed name or a lookup failure. A false return
                // means the domain rejected the password.
                if (this.ValidateUser(bf.FlagValue, bfPswd.FlagValue) == true)
                {
                    this.CurrentPlugIn.VirtualClientSettings.ServiceStartName = bf.FlagValue;
                    this.CurrentPlugIn.VirtualClientSettings.ServicePassword = bfPswd.FlagValue;
                }
                else
                {
                    this.CurrentClusterData.ClearClusterData();
                    Program.Logger.Error(Resource1.Error_Validation_Failed_Avbackupuser);
                    throw new Exception(Resource1.Error_Validation_Failed_Avbackupuser);
                }
                #endregion
            }
            #region federated client
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.DagClientIP);
            //Client IP is mandatory
            if (bf == null)
            {
                tmpStr = string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.DagClientIP.ToString());
                Program.Logger.Error(tmpStr);
                throw new Exception(tmpStr);
            }
            else
            {
                // ValidateAgentIP requires a dotted four-field IPv4 address that does not answer a
                // ping.
                if (!this.ValidateAgentIP(bf.FlagValue, ref tmpStr))
                {
                    this.CurrentClusterData.ClearClusterData();
                    Program.Logger.Error(string.Format(Resource1.Error_Validation_Failed_DAGclientIP, tmpStr));
                    throw new Exception(string.Format(Resource1.Error_Validation_Failed_DAGclientIP, tmpStr));
                }
                this.CurrentPlugIn.VirtualClientSettings.BackupAgentIP= bf.FlagValue;
            }

            #region construct network name
            // With several cluster networks the user must pick one by name. The error message
            // lists the network names joined without separators.
            if (this.CurrentClusterData.ClusterNetworks.Count > 1)
            {
                bf = runflags.SearchArg(ConfigFlags.ArgType.NetworkName);
                string tempNetworkNameString = string.Empty;
                foreach (ClusterNetwork tempClusterNet in this.CurrentClusterData.ClusterNetworks)
                {
                    tempNetworkNameString += tempClusterNet.Name;
                }
                if (bf == null) //Mandatory for multiple class C networks
                {
                    tmpStr = string.Format(Resource1.Error_Mandatory_Arg_NetworkName, tempNetworkNameString);
                    Program.Logger.Error(tmpStr);
                    this.CurrentClusterData.ClearClusterData();
                    throw new Exception(tmpStr);
                }
                else
                {
                    bool isClusterNetworkSpecifiedValid = false;
                    foreach (ClusterNetwork tempClusterNet in this.CurrentClusterData.ClusterNetworks)
                    {
                        if (tempClusterNet.Name.ToLower().Equals(bf.FlagValue.ToLower()))
                        {
                            isClusterNetworkSpecifiedValid = true;
                            this.CurrentPlugIn.VirtualClientSettings.SelectedClusterNetwork = tempClusterNet.Name;
                            this.CurrentClusterData.SelectedClusterNetwork = tempClusterNet;
                            break;
                        }
                    }
                    if (!isClusterNetworkSpecifiedValid)
                    {
                        this.CurrentClusterData.ClearClusterData();
                        Program.Logger.Error(string.Format(Resource1.Error_Specified_Network_Not_Found, bf.FlagValue, tempNetworkNameString));
                        throw new Exception(string.Format(Resource1.Error_Specified_Network_Not_Found, bf.FlagValue, tempNetworkNameString));
                    }
                }
            }
            else
            {
                // With a single network, it is chosen implicitly by its name.
                this.CurrentPlugIn.VirtualClientSettings.SelectedClusterNetwork = this.CurrentClusterData.ClusterNetworks[0].Name;
            }
            bf = runflags.SearchArg(ConfigFlags.ArgType.IpSubnetMask);
            // Without IpSubnetMask, the mask is taken from
            // CurrentClusterData.SelectedClusterNetwork.
            if (bf == null)
            {   //If the mask is not specified, use the selected network's mask
                this.CurrentPlugIn.VirtualClientSettings.BackupAgentMask = this.CurrentClusterData.SelectedClusterNetwork.AddressMask;
            }
            else
            {
                this.CurrentPlugIn.VirtualClientSettings.BackupAgentMask = bf.FlagValue;
            }
            #endregion

            #region construct moniker
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.DagClient);           
            // DagClient and DagGroup are optional. When a flag is absent, the matching setting
            // keeps its earlier value.
            if (bf != null)
            {
                tmpStr = string.Empty;
                if (this.ValidateAgentName(bf.FlagValue, ref tmpStr))
                {
                    this.CurrentPlugIn.VirtualClientSettings.BackupAgentName = bf.FlagValue;
                }
                else
                {
                    Program.Logger.Error(tmpStr);
                    throw new Exception(tmpStr);
                }
            }
            #endregion
            #region construct cluster group
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.DagGroup);
            if (bf != null)
            {
                tmpStr = string.Empty;
                if (this.ValidateClusterGroupName(bf.FlagValue, ref tmpStr))
                {
                    this.CurrentPlugIn.VirtualClientSettings.ClusterGroup = bf.FlagValue;
                }
                else
                {
                    Program.Logger.Error(tmpStr);
                    throw new Exception(tmpStr);
                }
            }
            #endregion
            #region construct register client option
            bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.BringOnline);
            if (bf == null)
            {
                this.CurrentPlugIn.VirtualClientSettings.AutoRegisterClient = true;
            }
            else
            {
                this.CurrentPlugIn.VirtualClientSettings.AutoRegisterClient = ((bf.FlagValue.ToLower() == "false") ? false : true);
            }
            #endregion
            #endregion
            Program.Logger.Debug("<==WorkFlowBase::ConstructFederatedConfigureClientSettings()");
        }

        /// <summary>
        /// Looks the client up only when no proxy node is recorded. The DagClient name is matched
        /// case-insensitively against each agent's BackupAgentName, and that agent's group,
        /// resource and network are copied for the uninstall.
        /// </summary>
        private void ConstructFederatedRemoveClientSettings()
        {
            Program.Logger.Debug("==>WorkFlowBase::ConstructFederatedRemoveClientSettings()");
            BaseFlag bf = null;
            if (Helpers.IsStringUninitialized(this.ProxyNodeExisting))
            {
                bf = runflags.SearchArg(ConfigFlags.ArgType.DagClient);
                //Moniker is mandatory
                if (bf == null)
                {
                    Program.Logger.Error(string.Format(Resource1.Error_Is_Mandatory_Arg_DagClient, ConfigFlags.ArgType.DagClient.ToString()));
                    throw new Exception(string.Format(Resource1.Error_Is_Mandatory_Arg_DagClient, ConfigFlags.ArgType.DagClient.ToString()));
                }
                bool isDAGValid = false;
                foreach (MSClusterGroupAgent mga in this.CurrentClusterData.ClusterAgents)
                {
                    if (mga.BackupAgentName.ToLower() == bf.FlagValue.ToLower())
                    {
                        isDAGValid = true;
                        this.CurrentPlugIn.VirtualClientSettings.ClusterGroup = mga.ClusterGroup;
                        this.CurrentPlugIn.VirtualClientSettings.ClusterAgentServiceResource = mga.ClusterAgentServiceResource;
                        this.CurrentPlugIn.VirtualClientSettings.SelectedClusterNetwork = mga.SelectedClusterNetwork;
                        break;
                    }
                }
                if (!isDAGValid)
                {
                    this.CurrentClusterData.ClearClusterData();
                    Program.Logger.Error(string.Format(Resource1.Error_Uninstall_No_BackupAgent_Found,bf.FlagValue));
                    throw new Exception(string.Format(Resource1.Error_Uninstall_No_BackupAgent_Found,bf.FlagValue));
                }
            }
            Program.Logger.Debug("<==WorkFlowBase::ConstructFederatedRemoveClientSettings()");
        }

        /// <summary>
        /// Defaults to IPv4. Any IPVersion value other than IPv4, compared case-insensitively,
        /// selects IPv6, including values that are neither.
        /// </summary>
        private void PopulateIsIPV4()
        {
            BaseFlag bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.IPVersion);
            if (bf == null)
            {
                this.IsIPv4 = true;
            }
            else
            {
                if (bf.FlagValue.ToLower() == ConfigFlags.IPtype.IPv4.ToString().ToLower())
                {
                    this.IsIPv4 = true;
                }
                else
                {
                    this.IsIPv4 = false;
                }
            }
        }

        /// <summary>
        /// Without ClientDomain, ClusterConstants.DefaultGarladexClientDomain is used. A supplied
        /// value is taken as is, with no validation here.
        /// </summary>
        private void PopulateClientDomain()
        {
            BaseFlag bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.ClientDomain);
            if (bf == null)
            {
                this.GarladexServerSettings.GarladexBackupDomain = ClusterConstants.DefaultGarladexClientDomain;
            }
            else
            {
                this.GarladexServerSettings.GarladexBackupDomain = bf.FlagValue;
            }
        }

        /// <summary>
        /// MCSAddr is required on every configure path. It sets the server name only, not the IP.
        /// </summary>
        private void PopulateGarladexServer()
        {
            BaseFlag bf = null;
            bf = runflags.SearchArg(ConfigFlags.ArgType.MCSAddr);
            if (bf == null)
            {
                Program.Logger.Error(string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.MCSAddr.ToString()));
                throw new Exception(string.Format(Resource1.Error_Is_Mandatory_Arg, ConfigFlags.ArgType.MCSAddr.ToString()));
            }
            else
            {
                this.GarladexServerSettings.GarladexServerName = bf.FlagValue;
            }
        }

        /// <summary>
        /// Compares against the availability group name, not its cluster group, ignoring case.
        /// </summary>
        private bool IsAonGrpValid(BaseFlag flag)
        {
            bool bRetVal = false;
            foreach (AvailabilityGroup ag in this.CurrentClusterData.AvailabilityGroups)
            {
                if (ag.Name.ToLower().Equals(flag.FlagValue.ToLower()))
                {
                    bRetVal = true;
                    break;
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Maps the availability group name to its cluster group, then looks for an agent in that
        /// cluster group. An unknown name maps to an empty string, which matches only an agent
        /// whose cluster group is empty.
        /// </summary>
        private bool IsAonGrpConfigured(BaseFlag flag)
        {
            bool bRetVal = false;
            string clusterAonGrpName = this.GetClusterGrpNameForAlwayson(flag.FlagValue.ToLower());
            foreach (MSClusterGroupAgent mga in this.CurrentClusterData.ClusterAgents)
            {
                if (mga.ClusterGroup.ToLower().Equals(clusterAonGrpName.ToLower()))
                {
                    bRetVal = true;
                    break;
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Returns an empty string when no availability group has the given name.
        /// </summary>
        private string GetClusterGrpNameForAlwayson(string aonGrpName)
        {
            string retVal = string.Empty;
            foreach (AvailabilityGroup ag in this.CurrentClusterData.AvailabilityGroups)
            {
                if (ag.Name.ToLower().Equals(aonGrpName.ToLower()))
                {
                    retVal = ag.ClusterGroup;
                    break;
                }
            }
            return retVal;
                
        }

        /// <summary>
        /// Compares against ClusterGroup with case-sensitive Equals, unlike the other lookups here.
        /// </summary>
        private bool ValidateAonGrpName(string aonGrpName)
        {
            bool retVal = false;
            foreach (AvailabilityGroup ag in this.CurrentClusterData.AvailabilityGroups) {
                if (ag.ClusterGroup.Equals(aonGrpName))
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Validate Var dir for any plugin install
        /// the function calls the apropriate validation method depinding on the plugin selected
        /// </summary>
        /// <param name="dirPath"></param>
        /// <param name="errorProviderMsg"></param>
        /// <returns></returns>
        private bool ValidateVarDir(string dirPath, ref string errorProviderMsg)
        {
            // Chooses the rule set by plug-in type: network locations for ExchangeDAG, per-node
            // checks for the two AlwaysOn types, and a file-system check followed by a
            // shared-drive check for SQL and SharePoint. The shared-drive check runs only when the
            // file-system check passed. Other types throw.
            bool bvalid = false;
            switch (this.CurrentPlugInType)
            {
                case PlugIn.PlugInTypes.ExchangeDAG:
                    bvalid = ValidateVarDirForExchangeDAG(dirPath, ref errorProviderMsg);
                    break;

                case PlugIn.PlugInTypes.SQLAlwaysOn :
                case PlugIn.PlugInTypes.SharePointAlwaysOn:
                    bvalid = ValidateVarDirSQLAlwaysOn(dirPath, ref errorProviderMsg);
                    break;

                case PlugIn.PlugInTypes.SQL :
                case PlugIn.PlugInTypes.SharePoint:
                    bvalid = ValidateVarDirForFileSystem(dirPath, ref errorProviderMsg);
                    if(bvalid)
                        bvalid = ValidateTextBoxForSharedDrive(dirPath, ref errorProviderMsg);
                    break;

                default:
                    string msg = Resource1.Error_Unknown_Plugin_Detected_VarDir;
                    throw new Exception(msg);
            }
            return bvalid;
        }


        /// <summary>
        /// Validates the var dir for an Exchange DAG install; may be overridden by derived workflows.
        /// </summary>
        /// <param name="dirPath"></param>
        /// <param name="errorProviderMsg"></param>
        /// <returns></returns>
        protected virtual bool ValidateVarDirForExchangeDAG(string dirPath, ref string errorProviderMsg)
        {
            // Accepts a path within the length limit that is either UNC or on a mapped network
            // drive. An existing folder must not already hold the cid file, and a missing folder
            // is created. Spaces and quotes are stripped first, so a quoted \\srv\share\var
            // becomes \\srv\share\var.
            bool bRetVal = false;
            dirPath = dirPath.Trim();
            dirPath = dirPath.Replace("\"", String.Empty);

            string varDir = dirPath;
            errorProviderMsg = string.Empty;


            if (varDir.Length > 0 && varDir.Length <= ClusterConstants.Max_Var_Dir_Length)
            {
                bool bValidUNC = false;
                bool bNetPath = false;
                bool bNotTheSameAsInstalled = false;

                #region Checking for UNC path
                // For a non-UNC path, the drive of its root decides: only a network drive passes.
                // An ArgumentException from the path or drive classes counts as invalid.
                bValidUNC = NativeMethods.PathIsUNC(varDir);
                if (bValidUNC == false)
                {
                    errorProviderMsg = Resources.Resource1.Console_ServerSettings_errorProviderMsg_InvalidUNCPath;
                    {
                        try
                        {
                            FileInfo fi1 = new FileInfo(varDir);
                            if (fi1 != null && fi1.Directory != null && fi1.Directory.Root != null)
                            {
                                DriveInfo di1 = new DriveInfo(fi1.Directory.Root.FullName);
                                if (di1 != null)
                                {
                                    bNetPath = (di1.DriveType == DriveType.Network) ? true : false;
                                }
                                else
                                {
                                    bNetPath = false;
                                }
                            }
                            else
                            {
                                bNetPath = false;
                            }
                            if (bNetPath == false)
                            {
                                errorProviderMsg = Resources.Resource1.Console_ServerSettings_errorProviderMsg_InvalidUNCPathOrNet;
                            }
                            else
                            {
                                errorProviderMsg = String.Empty;
                            }
                        }
                        catch (ArgumentException)
                        {
                            errorProviderMsg = Resources.Resource1.Console_ServerSettings_errorProviderMsg_InvalidUNCPathOrNet;
                        }
                    }
                }
                #endregion

                if ((bValidUNC || bNetPath) && bNotTheSameAsInstalled == false)
                {
                    // checkForCidBinInVarDir prints its own message when it finds the cid file, so
                    // the user sees that message plus the one set here.
                    if (System.IO.Directory.Exists(dirPath) == true)
                    {
                        if (checkForCidBinInVarDir(varDir) == false)
                        {
                            bRetVal = false;
                            errorProviderMsg = Resources.Resource1.Console_ServerSettings_errorProviderMsg_OlderCidFile1;
                        }
                        else
                        {
                            bRetVal = true;
                        }
                    }
                    else
                    {
                        // CreateFolder records each new folder in
                        // GarladexServerSettings.CreatedDirectories and sets errorProviderMsg on
                        // failure.
                        bRetVal = CreateFolder(dirPath, ref errorProviderMsg);
                    }
                }
            }
            else
            {
                errorProviderMsg = string.Format(Resources.Resource1.Console_ServerSettings_errorProviderMsg_minimalVarDir, Common.ClusterConstants.Max_Var_Dir_Length);
            }

            // Every failure is logged here, once, with whichever message the path taken last left
            // in errorProviderMsg.
            if (bRetVal == false)
            {
                Common.Logging logger = Program.Logger;
                logger.Error(errorProviderMsg);
            }

            return bRetVal;
        }

        /// <summary>
        /// ValidateVarDirSQLAlwaysOn validate the var dir for SQL Always on and SharePoint Always on
        /// depending on the folder selected, var on share folder or local
        /// Validate var or local var folder 
        /// </summary>
        /// <param name="dirPath"></param>
        /// <param name="errorProviderMsg"></param>
        /// <returns></returns>
        private bool ValidateVarDirSQLAlwaysOn(string dirPath, ref string errorProviderMsg)
        {
            // Runs the file-system check first, which may already create the folder on this
            // machine; with test data it stops there. On a network path, a subfolder is created
            // per cluster node. On a local path, each node's administrative-share copy of the path
            // is checked for the cid file or created.
            Program.Logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().ToString());
            bool retVal = ValidateVarDirForFileSystem(dirPath, ref errorProviderMsg);
            // Clears the message on success, so an old text is not passed back to the caller.
            errorProviderMsg = retVal ? String.Empty : errorProviderMsg;

            if (retVal == false || ClusterConfigData.USE_TEST_DATA == true)
            {
                return retVal;
            }

            //If selected folder is on NetShare, create subfolders with names of nodes
            if (NativeMethods.PathIsNetworkPath(dirPath) == true)
            {
                retVal = CreateSubFoldersOnAllNodes(dirPath, ref errorProviderMsg);
                Program.Logger.Debug(string.Format("Var folder is on share drive '{0}', so subfolders for nodes were created.", dirPath));
                return retVal;
            }

            //If selected folder is on Local drive, check if dirPath doesn`t contain cidFile 
            List<string> errorProviderMsgs = new List<string>();
            // Nodes must already be set. ConstructAlwaysonConfigureClientSettings sets it before
            // validating the var dir.
            string[] nodes= CurrentPlugIn.AlwaysonClientSettings.Nodes;
            retVal = NodeFolderValidation(dirPath, new List<string>() { ClusterConstants.cidFile }, nodes,ref errorProviderMsgs);
            if (retVal == false)
            {
                // Messages from every node are joined with a semicolon, so one error names all the
                // failing paths.
                errorProviderMsg = string.Join("; ", errorProviderMsgs.ToArray());
                Program.Logger.Error(errorProviderMsg);
            }
            return retVal;
        }

        /// <summary>
        /// Checks that file from files exists in folder that specified in
        /// </summary>
        /// <param name="files"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        private bool FilesExistInFolder(List<string> files, string folder)
        {
            // Returns true as soon as any one of the files exists. An empty list or an empty
            // folder gives false. Paths are joined with exactly one backslash, so \\N1\D$\v\ and
            // a.txt give \\N1\D$\v\a.txt.
            Program.Logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().ToString());
            if (files == null || files.Count == 0 || Helpers.IsStringUninitialized(folder))
            {
                return false;
            }
            foreach (string file in files)
            {
                if (System.IO.File.Exists(folder.TrimEnd('\\') + "\\" + file))
                {
                    Program.Logger.Debug(string.Format("File '{0}' already exists on path '{1}'", file, folder));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check that dirPath doesnt contain files in the folder that specified in params
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="files"></param>
        /// <param name="errorProviderMsgs"></param>
        /// <returns></returns>
        private bool NodeFolderValidation(string folder, List<string> files, string[] nodes, ref List<string> errorProviderMsgs)
        {
            // Turns a local path into each node's administrative-share path and checks it there;
            // D:\cluster\var becomes \\N1\D$\cluster\var for node N1. An existing folder fails if
            // it holds any listed file, and a missing one is created. All nodes are visited, so
            // every failure is collected. Network and UNC input is refused outright.
            Program.Logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().ToString());
            bool retVal = true;
            if (Helpers.IsStringUninitialized(folder) || 
                NativeMethods.PathIsNetworkPath(folder) || 
                folder.StartsWith(@"\\"))
            {
                Program.Logger.Debug(string.Format("Folder is invalid.", ""));
                return false;
            }

            string shareFolderPath = folder.TrimEnd('\\');

            // Replacing the colon gives the administrative share name, so D: becomes D$.
            shareFolderPath = shareFolderPath.Replace(':', '$');

            List<string> errMsgs = new List<string>();
            foreach (string node in nodes)
            {
                string createDirPath = @"\\" + node + @"\" + shareFolderPath;
                if (System.IO.Directory.Exists(createDirPath))
                {
                    // An empty list, as ValidateSysDirForLocalFolder passes, means only the
                    // existence or creation of the folder is checked.
                    if (files != null && files.Count >= 1)
                    {
                        if (FilesExistInFolder(files, createDirPath))
                        {
                            retVal = false;
                            errorProviderMsgs.Add(string.Format(Resource1.File_exists_in_Folder, createDirPath, string.Join(", ", files.ToArray())));
                        }
                    }
                }
                else
                {
                    string tmpMsg = string.Empty;
                    if (CreateFolder(createDirPath, ref tmpMsg) == false)
                    {
                        retVal = false;
                        Program.Logger.Debug(string.Format("Failed to create directory {0}.", createDirPath));
                    }
                    if (!Helpers.IsStringUninitialized(tmpMsg))
                    {
                        errorProviderMsgs.Add(tmpMsg);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Creates folder\node for each cluster node, for example \\srv\share\var\N1 and
        /// \\srv\share\var\N2. It keeps going after a failure, so errorProviderMsg ends up with the
        /// last failure's text, and the result is false if any node failed.
        /// </summary>
        private bool CreateSubFoldersOnAllNodes(string folder, ref string errorProviderMsg)
        {
            Program.Logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().ToString());
            bool retVal = true;
            foreach (ClusterNode node in ClusterNodes)
            {
                string dirName = string.Format(@"{0}\{1}", folder.TrimEnd('\\'), node.Name);
                if (CreateFolder(dirName, ref errorProviderMsg))
                {
                    Program.Logger.Debug(string.Format("Directory '{0}' was succesfully created.", dirName));
                }
                else
                {
                    Program.Logger.Debug(string.Format("Failed to create directory '{0}', because of error: '{1}'", dirName, errorProviderMsg));
                    retVal = false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Validates a var dir path of any kind. It must be trimmed and unquoted, within the length
        /// limit, and not the local agent's own var dir; the folder is then either created or
        /// checked to be free of the cid file. The message is preset to the generic invalid-path
        /// text, which is what an empty or overlong path reports.
        /// </summary>
        private bool ValidateVarDirForFileSystem(string dirPath, ref string errorProviderMsg)
        {
            bool bRetVal = false;
            dirPath = dirPath.Trim().Replace("\"", String.Empty);
            errorProviderMsg = String.Format(Resources.Resource1.Wizard_ServerSettings_errorProviderMsg_InvalidFSVarDir, dirPath);
            string varDir = dirPath.ToLower();

            if (varDir.Length > 0 && varDir.Length <= ClusterConstants.Max_Var_Dir_Length)
            {
                // Both paths are lower-cased and given a trailing backslash before the comparison,
                // so C:\Agent\Var and c:\agent\var\ count as the same folder.
                string installedAgentDir = this.GarladexInstVarDir.ToLower();

                if (installedAgentDir[installedAgentDir.Length - 1] != '\\')
                {
                    installedAgentDir += "\\";
                }

                if (varDir[varDir.Length - 1] != '\\')
                {
                    varDir += "\\";
                }

                //Checking that mountpath folder is not same as directory path where avagent is installed
                if (varDir.Equals(installedAgentDir))
                {
                    errorProviderMsg = string.Format(Resources.Resource1.Wizard_ServerSettings_errorProviderMsg_SameVarDir,
                        Resources.Resource1.AppShortName, this.GarladexInstVarDir);
                    bRetVal = false;
                }
                else
                {
                    // A missing folder is created, recursively if needed. The detailed reason goes
                    // to the log, and the user sees a shorter message.
                    if (Directory.Exists(varDir) == false)
                    {           
                        string tmpErrStr = string.Empty;
                        bRetVal = CreateFolder(varDir, ref tmpErrStr);
                        if (!bRetVal)
                        {
                            errorProviderMsg = string.Format(Resources.Resource1.Wizard_ServerSettings_errorProviderMsg_FailedCreateVar);
                            Program.Logger.Error(string.Format(Resources.Resource1.Wizard_ServerSettings_errorProviderMsg_VarDirNotExists, varDir, tmpErrStr));
                        }
                    }
                    else if (checkForCidBinInVarDir(varDir) == false)
                    {
                        bRetVal = false;
                        errorProviderMsg = Resources.Resource1.Wizard_ServerSettings_errorProviderMsg_OlderCidFile;
                    }
                    else
                    {
                        bRetVal = true;
                    }
                }
            }

            if (bRetVal == false)
            {
                Common.Logging logger = Program.Logger;
                logger.Error(errorProviderMsg);
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns true when the folder has no ClusterConstants.cidFile. When the file exists, it
        /// reports to both console and log and returns false. The path must be non-empty, because
        /// its last character is read.
        /// </summary>
        private bool checkForCidBinInVarDir(string usersVarDir)
        {
            bool retVal = true;
            if (usersVarDir[usersVarDir.Length - 1] != '\\')
            {
                usersVarDir += "\\";
            }
            string cidFile = usersVarDir + Common.ClusterConstants.cidFile;

            if (File.Exists(cidFile))
            {
                retVal = false;
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, Resources.Resource1.Renaming_cidbin_file);
                Program.Logger.Error(Resources.Resource1.Renaming_cidbin_file);
            }

            return retVal;
        }

        /// <summary>
        /// Creates vaf folder
        /// if varDir is not a valid path to create
        /// the errorProvider is filled with apropriate message
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="errorProviderMsg"></param>
        /// <returns></returns>
        private bool CreateFolder(string folder, ref string errorProviderMsg)
        {
            // Creates a folder and any missing parents by recursing on the parent first, and adds
            // every directory it makes to GarladexServerSettings.CreatedDirectories. For
            // \\N1\D$\a\b where only \\N1\D$ exists, a is created and added, then b. Exceptions
            // become a message in errorProviderMsg and a false result.
            Program.Logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().ToString());
            if (Directory.Exists(folder))
            {
                Program.Logger.Debug(string.Format("Skip creating directory, because '{0}' folder already exists.", folder));
                return true;
            }

            bool bRetVal = false;

            try
            {
                string parentDir = new DirectoryInfo(folder).Parent.FullName;
                if (!Directory.Exists(parentDir))
                {
                    bRetVal = CreateFolder(parentDir, ref errorProviderMsg);
                }else{
                    bRetVal = true;
                }
                if(bRetVal == true)
                {
                this.GarladexServerSettings.CreatedDirectories.Add(Directory.CreateDirectory(folder));
                Program.Logger.Debug(string.Format("'{0}' folder was created and add into list of Created Directories.", folder));
                bRetVal = true;
                }
            }
            catch (DirectoryNotFoundException)
            {
                // DirectoryNotFoundException derives from IOException, so it must be caught before
                // the IOException handler to get its own message.
                bRetVal = false;                
                errorProviderMsg = Resources.Resource1.Invalid_Var_Dir;
            }
            catch (UnauthorizedAccessException)
            {
                bRetVal = false;
                errorProviderMsg = string.Format(Resources.Resource1.Invalid_Var_Dir_No_Write_Access, Resources.Resource1.share);
            }
            catch (NotSupportedException)
            {
                bRetVal = false;
                errorProviderMsg = Resources.Resource1.Invalid_Var_Dir_Bad_Chars;
            }
            catch (IOException)
            {
                // Covers the remaining IO failures. Directory.CreateDirectory raises IOException,
                // for instance, when a file already has the folder's name.
                bRetVal = false;
                errorProviderMsg = Resources.Resource1.Invalid_Var_Dir_Has_File;
            }
            catch (Exception)
            {
                bRetVal = false;
                errorProviderMsg = Resources.Resource1.Invalid_Var_Dir_Generic;
            }
            return bRetVal;
        }

        /// <summary>
        /// Measures only the text before the first dot against the host-name and FQDN limits. A
        /// name without a dot gives -1 and passes both tests.
        /// </summary>
        private bool ValidateServerName(string serverName, ref string errMsg)
        {
            bool bRetVal = false;
            int dotIndex = serverName.IndexOf('.');
            if (string.IsNullOrEmpty(serverName) || dotIndex > ClusterConstants.Max_Server_FQDN_Length)
            {
                errMsg = Resources.Resource1.Invalid_Server_Name; //"Invalid name, the maximum name lenght is 255.";
                bRetVal = false;
            }
            else if (((dotIndex > ClusterConstants.Max_Server_Name_Length) && (dotIndex <= ClusterConstants.Max_Server_FQDN_Length)))
            {
                errMsg = Resources.Resource1.Invalid_Server_Name;
                bRetVal = false;
            }
            else
            {
                bRetVal = true;
            }
            return bRetVal;
        }

        // validate IP 
        private bool ValidateAgentIP(string agentIP, ref string errMsg)
        {
            //empty address not validated 
            bool bRetVal = false;
            if (string.IsNullOrEmpty(agentIP))
            {
                errMsg = Resources.Resource1.Error_IP_Is_Empty;
                return bRetVal;
            }

            string strAgentIP = agentIP;
            string tmpAddrField = string.Empty;
            
            bool allZeros = true;
            int index = 0;
            int count = 0;
            int addrField = 0;
            while (index != -1)
            {
                index = strAgentIP.IndexOf(".");
                if (index != -1)
                {
                    tmpAddrField = strAgentIP.Substring(0, index);
                }
                else
                {
                    tmpAddrField = strAgentIP;
                }
                if (!int.TryParse(tmpAddrField, out addrField))
                {
                    errMsg = Resources.Resource1.Invalid_Server_IPV4;
                    bRetVal = false;
                    return bRetVal;
                }
                if (addrField < 0 || addrField > 255)
                {
                    errMsg = Resources.Resource1.Error_IP_Value_Exceeds_255;
                    bRetVal = false;
                    return bRetVal;
                }
                if (addrField != 0)
                {
                    allZeros = false; 
                }
                if (index != -1)
                {
                    index++;
                    strAgentIP = strAgentIP.Substring(index, strAgentIP.Length - index);
                }
                count++;
            }

            if (allZeros || count != 4)
            {
                bRetVal = false;
                errMsg = Resources.Resource1.Invalid_Server_IPV4;
                return bRetVal;
            }

            //ping IP address, should be unique
            Ping pingSender = new Ping();
            // A reply within one second means the address is already in use, so a successful ping
            // makes the address invalid.
            if (agentIP != string.Empty)
            {
                PingReply pingReply = pingSender.Send(agentIP, 1000);
                if (pingReply.Status == IPStatus.Success)
                {
                    errMsg = Resources.Resource1.IP_Is_Not_Unique;
                    bRetVal = false;
                }
                else
                {
                    bRetVal = true;                    
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Validate the agent name or moniker
        /// this function should be override in inherited classes
        /// </summary>
        /// <param name="agentName"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        protected virtual bool ValidateAgentName(string agentName, ref string errStr)
        {
            // Checks the length of the host label first: the text before the first dot, or the
            // whole name when it has no dot or starts with one. Then it checks the FQDN pattern,
            // then that the name does not answer a ping. A ping that throws, for example for a
            // name that cannot be resolved, counts as free and is accepted. Derived workflows may
            // override this.
            bool bRetVal = false;            
            int dotIndex = agentName.IndexOf('.');
            if (dotIndex <= 0) { dotIndex = agentName.Length; }

            if (string.IsNullOrEmpty(agentName) || dotIndex > ClusterConstants.Max_Agent_FQDN_Length)
            {
                errStr = Resources.Resource1.Error_Validation_AgentName_Max_Length;
                bRetVal = false;
            }
            else if (((dotIndex > ClusterConstants.Max_Agent_Name_Length) && (dotIndex <= ClusterConstants.Max_Agent_FQDN_Length)))
            {
                errStr = Resources.Resource1.Error_Validation_AgentName_Max_FQDN;
                bRetVal = false;
            }
            else
            {
                try
                {
                    // The pattern comes from ClusterConstants.regexFQDN. A name that fails it is
                    // reported as having disallowed characters.
                    if (Regex.IsMatch(agentName, ClusterConstants.regexFQDN))
                    {
                        //check if the server name does not exist in the network
                        try
                        {
                            Ping pingSender = new Ping();
                            PingReply reply = pingSender.Send(agentName, 1000);

                            if (reply.Status != IPStatus.Success)
                            {
                                //Ping failed, the name does not exists in the network
                                bRetVal = true;
                            }
                            else
                            {
                                bRetVal = false;
                                errStr = string.Format("The agent name '{0}' is a duplicate of an existing agent or FQDN name",agentName);
                                Program.Logger.Error(string.Format("The agent name '{0}' is a duplicate of an existing agent or FQDN name", agentName));
                                //The ping to name was succesfull, than it is used on the network
                            }
                        }
                        catch (Exception)
                        {
                            bRetVal = true;
                        }
                    }
                    else
                    {
                        bRetVal = false;
                        errStr = string.Format("Not a valid client name. Only '-' and '.' special characters are allowed", agentName);
                        Program.Logger.Error(string.Format("Not a valid client name. Only '-' and '.' special characters are allowed", agentName));
                    }
                }
                catch (Exception ex)
                {
                    errStr = string.Format("Failed to validate the client name '{0}'- Exception '{1}'", agentName, ex.Message);
                    Program.Logger.Error(string.Format("Failed to validate the client name '{0}'- Exception '{1}'", agentName, ex.Message));
                    bRetVal = false;
                }
            }
            return bRetVal;            
        }

        /// <summary>
        /// Checks only for a non-empty name no longer than Max_Cluster_Group_Name_Length. It is
        /// virtual, so a derived workflow can add rules.
        /// </summary>
        protected virtual bool ValidateClusterGroupName(string groupName, ref string errMsg)
        {
            bool bRetVal = false;
            if (string.IsNullOrEmpty(groupName) || groupName.Length > ClusterConstants.Max_Cluster_Group_Name_Length)
            {
                bRetVal = false;
                errMsg = Resources.Resource1.Error_Validation_Fail_ClusterGroup;
            }
            else
            {
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// An address that parses as IPv4 is rejected at once. Anything else, including text that
        /// does not parse, goes on to a one-second ping, whose outcome decides the result. Unlike
        /// ValidateAgentIP, a reply here means valid.
        /// </summary>
        private bool ValidateServerIPv6(string serverIP, ref string errMsg)
        {
            bool bRetVal = false;
            string tmpErrMsg = Resources.Resource1.Invalid_Server_IPv6; //"Not a valid IPv6 address."; //'Regex would be difficult'

            //Try parsing the string to determine if it is valid IPv6, if so, good.
            string strNetAddr = serverIP;
            IPAddress tmpAddr;
            if (IPAddress.TryParse(strNetAddr,out tmpAddr))
            {
                if (tmpAddr.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    bRetVal = true;
                }
                else
                {
                    errMsg = Resources.Resource1.Invalid_Server_IPv6;
                    return bRetVal;
                }
            }

            //ping IP addr, should be unique
            Ping pingSender = new Ping();
            strNetAddr = serverIP;

            if (strNetAddr != string.Empty)
            {
                PingReply pingReply = pingSender.Send(strNetAddr, 1000);
                if (pingReply.Status == IPStatus.Success)
                {
                    bRetVal = true;
                }
                else
                {
                    errMsg = Resources.Resource1.Unable_To_Ping_IP;
                    bRetVal = false;
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Rejects an empty domain or one longer than Max_Domain_Length. The characters themselves
        /// are not checked.
        /// </summary>
        private bool ValidateClientDomain(string strDomain, ref string errMsg)
        {
            bool bRetVal = false;

            if (string.IsNullOrEmpty(strDomain) || strDomain.Length > ClusterConstants.Max_Domain_Length)
            {
                errMsg = Resources.Resource1.Error_ClientDomain_Empty; //Client domain cannot be empty
                bRetVal = false;
            }
            else
            {
                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Accepts only whole numbers from Min_Port_Number to Max_Port_Number inclusive. Values
        /// such as 0x1C or 28002.5 fail TryParse.
        /// </summary>
        private bool ValidatePortNumber(string strPort, ref string errMsg)
        {
            bool bRetVal = false;
            int port;

            if (string.IsNullOrEmpty(strPort) || !int.TryParse(strPort, out port) || (port < ClusterConstants.Min_Port_Number || port > ClusterConstants.Max_Port_Number))
            {
                errMsg = Resources.Resource1.Error_Invalid_Port; //"Port number must be between 1025 and 65535"
                bRetVal = false;
            }
            else
            {
                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// A network sys dir must differ from the local agent's etc folder, and is created if it
        /// does not exist. A local sys dir is accepted only for SQL and SQLAlwaysOn, through
        /// ValidateSysDirForLocalFolder; other types get the not-on-share message.
        /// </summary>
        private bool ValidateSysDir(string dirPath, ref string errorProviderMsg)
        {
            Program.Logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().ToString());
            bool bRetVal = false;
            dirPath = dirPath.Trim().Replace("\"", string.Empty);
            // A value that Helpers treats as uninitialized becomes empty, so it fails the test
            // below.
            dirPath = Helpers.IsStringUninitialized(dirPath) ? string.Empty : dirPath;
            errorProviderMsg = string.Format(Resources.Resource1.ErrorProvider_Invalid_SYS_Dir, dirPath);

            if(!Helpers.IsStringUninitialized(dirPath) &&
                ClusterConfigData.USE_TEST_DATA == false)
            {
                string mCSysDirPath = dirPath.ToLower();

                if (mCSysDirPath.Length > 0 && mCSysDirPath.Length <= ClusterConstants.Max_Var_Dir_Length &&
                    NativeMethods.PathIsNetworkPath(mCSysDirPath))
                {
                    //check for "sysdir\etc"  dir
                    string dirEtc = ClusterConstants.NotAvailableStringConst;
                    try
                    {
                        // The local etc folder sits beside the agent's bin dir; C:\agent\bin
                        // without a trailing backslash gives c:\agent\etc. If this step fails,
                        // dirEtc is emptied, which leaves the result false.
                        dirEtc = Directory.GetParent(this.GarladexInstSysDir).ToString().ToLower().TrimEnd('\\');
                        dirEtc = dirEtc + "\\" + Resource1.Etc;
                        Program.Logger.Debug(string.Format("Parent dir of '{0}' directory is '{1}'", dirEtc, this.GarladexInstSysDir));
                    }
                    catch (Exception ex)
                    {
                        errorProviderMsg = string.Format(Resource1.ErrorProvider_Failed_Get_Parent, this.GarladexInstSysDir, ex.Message);
                        dirEtc = String.Empty;
                    }

                    mCSysDirPath = mCSysDirPath.TrimEnd('\\').ToLower();

                    Program.Logger.Debug(string.Format("Compare local sysdir '{0}' with cluster sysdir '{1}'.", dirEtc, mCSysDirPath));
                    // A cluster sys dir equal to the local agent's etc folder is refused, so the
                    // cluster client cannot share the local agent's sys dir.
                    if (!Helpers.IsStringUninitialized(dirEtc) &&
                        mCSysDirPath.Equals(dirEtc))
                    {
                        errorProviderMsg = String.Format(Resources.Resource1.ErrorProvider_Sysdirs_Same, Resources.Resource1.AppShortName, this.GarladexInstVarDir);
                    }
                    else if (!Helpers.IsStringUninitialized(dirEtc))
                    {
                        if (System.IO.Directory.Exists(mCSysDirPath) == false)
                        {
                            string tmpErrStr = string.Empty;
                            bRetVal = CreateFolder(mCSysDirPath, ref tmpErrStr);
                            if (!bRetVal)
                            {                                
                                errorProviderMsg = String.Format(Resources.Resource1.ErrorProvider_Failed_Create_SysDirs);
                                Program.Logger.Error(string.Format("The specified SYSDIR directory does not exist '{0}' and failed to create it. Exception- {1}", mCSysDirPath, tmpErrStr));
                            }
                        }
                        else
                        {
                            bRetVal = true;
                        }
                    }
                }
                else if (NativeMethods.PathIsNetworkPath(mCSysDirPath) == false)
                {
                    //Directory path is on local drive
                    if ((bRetVal == false) &&
                        (CurrentPlugInType == PlugIn.PlugInTypes.SQL || CurrentPlugInType == PlugIn.PlugInTypes.SQLAlwaysOn))
                    {
                        // Only SQL and SQLAlwaysOn may keep a sys dir on a local drive.
                        bRetVal = ValidateSysDirForLocalFolder(dirPath);
                    }
                    else
                    {
                        errorProviderMsg = String.Format(Resources.Resource1.ErrorProvider_SYS_Dir_NotOnShere, mCSysDirPath);
                    }
                }
            }

            if(bRetVal == false)
            {
                Common.Logging logger = Program.Logger;
                logger.Error(errorProviderMsg);
            }

            return bRetVal;
        }

        /// <summary>
        /// For SQL, the local path is first tried as a path on the selected shared drive, and
        /// passing that returns true. Otherwise, and always for SQLAlwaysOn, the path is mapped to
        /// each node's administrative share and must exist there or be creatable. Only these two
        /// types set nodes, and ValidateSysDir calls this method only for them.
        /// </summary>
        private bool ValidateSysDirForLocalFolder(string dirPath)
        {
            Program.Logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().ToString());
            bool bRetVal = false;
            string errStr = string.Empty;
            
            if (NativeMethods.PathIsNetworkPath(dirPath) == true)
            {
                return bRetVal;
            }            
            //Textbox value is not on share disk, expect error message about nonshare dir                        
            string[] nodes = null;

            bool mustBeInSharedDisk = false;
            switch (this.CurrentPlugInType)
            {
                case PlugIn.PlugInTypes.SQLAlwaysOn:
                    nodes = CurrentPlugIn.AlwaysonClientSettings.Nodes;
                    break;
                case PlugIn.PlugInTypes.SQL:
                    nodes = CurrentPlugIn.SqlClientSettings.Nodes;
                    mustBeInSharedDisk = true;
                    break;
            }
            
            if (mustBeInSharedDisk)
            {
                bRetVal = ValidateTextBoxForSharedDrive(dirPath, ref errStr);
            }
            if (bRetVal)
            {
                return bRetVal;
            }

            //If selected folder is on Local drive validate that it doesn`t contains cidFile 
            List<string> errorMsgs = new List<string>();
            bRetVal = NodeFolderValidation(dirPath, new List<string>(), nodes, ref errorMsgs);          
            if (bRetVal == false)
            {
                // errStr goes only to the log; the caller's message is not updated.
                errStr = string.Join("; ", errorMsgs.ToArray());
                Program.Logger.Error(errStr);
            }
            return bRetVal;
        }

        /// <summary>
        /// Accepts a path whose drive matches the selected shared disk, comparing with trailing
        /// backslashes removed, so E:\data\var on shared disk E: passes. Failing that, a path that
        /// starts with the shared-disk text, ignoring case, is accepted. An accepted path that does
        /// not exist is created. Only SharePoint and SQL set a shared disk here.
        /// </summary>
        private bool ValidateTextBoxForSharedDrive(string dirPath, ref string errorProviderMsg)
        {     
            errorProviderMsg = string.Empty;

            bool bRetVal = false;
            //first check for "sharedVolume"
            string shareDisk = string.Empty;
            if (CurrentPlugInType == PlugIn.PlugInTypes.SharePoint)
            {
                shareDisk = CurrentPlugIn.SharepointClientSettings.SharedVolume;
            }
            else if (CurrentPlugInType == PlugIn.PlugInTypes.SQL)
            {
                shareDisk = CurrentPlugIn.SqlClientSettings.ShareDisk;
            }
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
                DriveInfo drInfo = new DriveInfo(dirInfo.Root.FullName);
                Common.Logging logger = Program.Logger;
                                      string msg = string.Format("Testing directory {0} drive name {1} and share disk selected {2}",
                    dirInfo.ToString(),
                    drInfo.Name.TrimEnd('\\'),
                    shareDisk.TrimEnd('\\'));
                logger.Debug(msg);
                bRetVal = (drInfo.Name.TrimEnd('\\') == shareDisk.TrimEnd('\\'));
                if (!bRetVal)
                {
                    if (!dirInfo.ToString().StartsWith(shareDisk, StringComparison.CurrentCultureIgnoreCase))
                    {
                        errorProviderMsg = Resources.Resource1.Wizard_ServerSettings_errorProviderMsg_NotOnShare;
                    }
                    else
                    {
                        bRetVal = true;
                        errorProviderMsg = string.Empty;
                    }
                }
            }
            catch (ArgumentException)
            {
                // Raised for a path or drive name that DirectoryInfo or DriveInfo cannot handle.
                errorProviderMsg = Resources.Resource1.Wizard_ServerSettings_errorProviderMsg_NotOnShare;
                bRetVal = false;
            }

            if (bRetVal && Directory.Exists(dirPath))
            {
                bRetVal = true;
            }
            else if (bRetVal)
            {
                bRetVal = CreateFolder(dirPath, ref errorProviderMsg);
            }

            if (bRetVal == false)
            {
                Common.Logging logger = Program.Logger;
                logger.Error(errorProviderMsg);
            }

            return bRetVal;
        }

        /// <summary>
        /// Validate credential of internal accounts registered in alwayson cluster
        /// </summary>
        /// <param name="accountName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        protected virtual bool ValidateUser(string accountName, string password)
        {
            bool bRetVal = false;
            try
            {
                //Check if accountName contains Domain name
                if (accountName.Contains('\\'))
                {
                    //Parse accountName    
                    Program.Logger.Debug("Parse account name...");
                    string[] names = accountName.Split('\\');
                    using (PrincipalContext pc = new PrincipalContext(ContextType.Domain, names[0]))
                    {
                        //Validate credentials of account
                        bRetVal = pc.ValidateCredentials(names[1], password);

                        if (bRetVal)
                        {
                            Program.Logger.Info(Resource1.User_Password_Check_Pass);
                        }
                        else
                        {
                            Program.Logger.Error(Resource1.User_Password_Check_Fail);
                            LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, Resource1.User_Password_Check_Fail);
                        }
                    }
                }
                else //If not throw exception
                {
                    Program.Logger.Error(Resource1.Service_AccountName_Invalid);
                    throw new Exception(Resource1.Service_AccountName_Invalid);
                }
            }
            catch (Exception ex)
            {
                Program.Logger.Error(string.Format(Resource1.Service_Validation_Failed, ex.Message));
                throw new Exception(string.Format(Resource1.Service_Validation_Failed, ex.Message));
            }
            return bRetVal;
        }                                                                                                        

        /// <summary>
        /// Builds every argument for install_agents from the current cluster, plug-in and client
        /// settings, then makes one native call that installs on the Up nodes still without an
        /// agent. Failures are logged, not thrown: a false native result is explained from
        /// GetLastWin32Error, and any exception becomes false.
        /// </summary>
        internal virtual bool Install()
        {
            bool retVal = false;
            ClusterConfigData cdata = this.CurrentClusterData;
            PlugIn cpi = this.CurrentPlugIn;
            string strStatusMsg = String.Format(Resource1.Status_Preparing_Install, Resource1.AppFullName);
            Program.Logger.Info(strStatusMsg);

            try
            {
                #region short prep
                // Passing true selects the Up nodes that have no agent yet.
                string[] nodes = ConstructNodes(true);
                string serviceDisplayName = String.Format(Resource1.clusterServiceDisplayNamePrefix, Resource1.AppFullName) + cdata.ClusterName;
                string serviceDescription = String.Format(Resource1.clusterServiceDescriptionPrefix, Resource1.AppFullName) + cdata.ClusterName;
                // An unset start name means the service runs as ClusterConstants.SystemAccountName
                // with an empty password.
                string startName = Helpers.IsStringUninitialized(this.clientSettings.ServiceStartName) ? ClusterConstants.SystemAccountName : this.clientSettings.ServiceStartName;
                string startPassword = Helpers.IsStringUninitialized(this.clientSettings.ServicePassword) ? "" : this.clientSettings.ServicePassword;
                // The network and address resource names are derived from the agent name; agent
                // DAGCLIENT gives DAGCLIENTresource and DAGCLIENT address resource.
                string clusterGroupNetworkResourceName = cpi.VirtualClientSettings.BackupAgentName + "resource";
                string clusterGroupNetworkIpAddressResourceName = cpi.VirtualClientSettings.BackupAgentName + " address resource";
                string clusterGroupNetworkFamily = string.Empty;
                if (this.IsIPv4)
                {
                    clusterGroupNetworkFamily = Resource1.IPAddr;
                }
                else
                {
                    clusterGroupNetworkFamily = Resource1.IP6Addr;
                }
                #endregion
                // Both calls store their results in AgentParameters and PluginParameters, which
                // the native call reads, so they must run before it.
                ConstructAgentServiceParameters();
                ConstructPluginParameters();

                string cmdString = ConvertCmdFilesToCmdPaths();

                //install_agents    
                Program.Logger.Info(string.Format(@"Common Install calling install_agents() with the following params: number_nodes={0}, clusterNodeArray={1}, clusterName={2}, cmdPath={3}, varDir={4}, serviceName={5}, serviceDisplayName={6}, serviceDescription={7}, serviceStartName={20}, clusterGroupName={8}, clusterGroupAgentResourceName={9}, clusterGroupNetworkNodeName={10}, clusterGroupNetworkResourceName={11}, clusterGroupNetworkIpAddress={12}, clusterGroupNetworkIpAddressResourceName={13}, clusterGroupNetworkClusterNetworkName={14}, clusterGroupNetworkNetmask={15}, clusterGroupNetworkFamily={16}, agentParameters={17}, pluginParameters={18}, activate={19}",
                    nodes.Length,
                    Helpers.ConvertStringArrayToString(nodes),
                    cdata.ClusterName,
                    cmdString,
                    this.ClientSettings.GarladexClusterVarDir,
                    cdata.BackupAgentServiceName,
                    serviceDisplayName,
                    serviceDescription,
                    cdata.ClusterGroup,
                    cpi.VirtualClientSettings.ClusterAgentServiceResource,
                    cpi.VirtualClientSettings.BackupAgentName.Trim(),
                    clusterGroupNetworkResourceName,
                    cpi.VirtualClientSettings.BackupAgentIP,
                    clusterGroupNetworkIpAddressResourceName,
                    cpi.VirtualClientSettings.SelectedClusterNetwork,
                    cpi.VirtualClientSettings.BackupAgentMask,
                    clusterGroupNetworkFamily,
                    this.AgentParameters,
                    this.PluginParameters,
                    this.ClientSettings.AutoRegisterClient,
                    startName
                    ));

                // The log line above includes the start account but not startPassword; only the
                // native call receives the password.
                retVal = install_agents
                (
                    nodes.Length,
                    nodes,
                    cdata.ClusterName,
                    cmdString,
                    this.ClientSettings.GarladexClusterVarDir,
                    cdata.BackupAgentServiceName,
                    serviceDisplayName,
                    serviceDescription,
                    startName,
                    startPassword,
                    cdata.ClusterGroup,
                    cpi.VirtualClientSettings.ClusterAgentServiceResource,
                    cpi.VirtualClientSettings.BackupAgentName.Trim(),
                    clusterGroupNetworkResourceName,
                    cpi.VirtualClientSettings.BackupAgentIP,
                    clusterGroupNetworkIpAddressResourceName,
                    cpi.VirtualClientSettings.SelectedClusterNetwork,
                    cpi.VirtualClientSettings.BackupAgentMask,
                    clusterGroupNetworkFamily,
                    this.AgentParameters,
                    this.PluginParameters,
                    this.ClientSettings.AutoRegisterClient,
                    avagentRegistrationTimeout
                );

                if (retVal)
                {
                    strStatusMsg = String.Format(Resource1.Status_Successfully_Created_Clients, Resource1.AppFullName);
                    Program.Logger.Info(strStatusMsg);
                }
                else
                {
                    // GetLastWin32Error is meaningful because the import sets SetLastError. A code
                    // of zero means the DLL gave no reason, and the Unknown text is shown instead.
                    int err = Marshal.GetLastWin32Error();
                    Win32Exception ex = new Win32Exception(err);
                    string et = err == 0 ? Resource1.Unknown : ex.Message;
                    strStatusMsg = String.Format(Resource1.Status_Unable_Created_Clients_Because, Resource1.AppFullName, et);
                    Program.Logger.Error(strStatusMsg);
                }

            }
            catch (Exception ex)
            {
                retVal = false;
                strStatusMsg = String.Format(Resource1.Status_Unable_Created_Spec_Clients_Because, ex.Message);
                Program.Logger.Error(strStatusMsg);
            }

            return retVal;
        }

        /// <summary>
        /// Prefixes each command file with the client var dir and appends the separator after every
        /// entry, so the result ends with a separator. a.cmd and b.cmd with var dir X:\v\ give
        /// X:\v\a.cmd, separator, X:\v\b.cmd, separator. An empty CmdFile still yields one entry:
        /// the var dir followed by a backslash.
        /// </summary>
        protected string ConvertCmdFilesToCmdPaths()
        {
            //Actual command file resides in the var directory of the new agent, assume folder structure is set
            StringBuilder cmds = new StringBuilder();
            // Each character of the separator string acts as a split point.
            string[] cmdsSeparate = this.CmdFile.Split(ClusterConstants.multiCmdFileSeparator.ToCharArray());
            foreach (string cmd in cmdsSeparate)
            {
                string cmdStr = this.ClientSettings.GarladexClusterVarDir.TrimEnd('\\') + "\\" + cmd;
                cmds.Append(cmdStr + ClusterConstants.multiCmdFileSeparator);
            }
            Program.Logger.Info(string.Format(Resource1.Info_List_Of_Cmd_Paths, cmds.ToString()));         
            return cmds.ToString();
        }

        /// <summary>
        /// Installs agent service on specified nodes
        /// </summary>
        /// <param name="nodes">The machines on which to install the service</param>
        /// <param name="serviceName">The agent name</param>
        /// <param name="serviceDisplayName">The agent display name</param>
        /// <param name="serviceDescription">The agent description name</param>
        /// <param name="serviceStartName">The service start name</param>
        /// <returns>If successful, returns true; otherwise false</returns>
        protected virtual bool InstallAgentServiceOnNodes(string[] nodes, string serviceName, string serviceDisplayName, string serviceDescription, string serviceStartName, string servicePassword)
        {
            // Installs the service on the given nodes in one native call. Failures are written to
            // console and log and return false instead of throwing. The password is passed to the
            // native call but not logged.
            bool retVal = false;
            ClusterConfigData cdata = this.CurrentClusterData;
            string nodesToString = Helpers.ConvertStringArrayToString(nodes);
            string strStatusMsg = "Starting to install '" + cdata.BackupAgentServiceName + "' on '" + nodesToString + "'...";
            try
            {
                Program.Logger.Info(string.Format("Common InstallAgentServiceOnNodes calling install_agent_service_on_nodes() with the following params: number_nodes={0}, clusterNodeArray={1}, serviceName={2}, serviceDisplayName={3}, serviceDescription={4}, serviceStartName={5}",
                    nodes.Length, nodesToString, serviceName, serviceDisplayName, serviceDescription, serviceStartName));

                retVal = install_agent_service_on_nodes(nodes.Length, nodes, serviceName, serviceDisplayName, serviceDescription, serviceStartName, servicePassword);
                if (retVal)
                {
                    strStatusMsg = string.Format(Resource1.Info_Installed_Successfully, serviceName);
                    Program.Logger.Info(strStatusMsg);
                }
                else
                {
                    int err = Marshal.GetLastWin32Error();
                    Win32Exception ex = new Win32Exception(err);
                    string et = err == 0 ? Resource1.Unknown : ex.Message;
                    strStatusMsg = string.Format(Resource1.Status_Installation_Failed_Because, serviceName, et);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, strStatusMsg);
                    Program.Logger.Error(strStatusMsg);
                }
            }
            catch (Exception ex)
            {
                strStatusMsg = string.Format(Resource1.Status_Cannot_Install_Because, serviceName, ex.Message);
                Program.Logger.Error(strStatusMsg);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Parses the IP to choose the family text, IPv4 or IPv6, then calls the native creator. A
        /// null, malformed or other-family address returns false, with a message on console and
        /// log, before any native call is made.
        /// </summary>
        protected virtual bool CreateClusterGroupNetworkResource
        (
            string clusterGroupName,
            string clusterGroupAgentResourceName,
            string clusterGroupNetworkNodeName,
            string clusterGroupNetworkResourceName,
            string clusterGroupNetworkIpAddress,
            string clusterGroupNetworkIpAddressResourceName,
            string clusterGroupNetworkClusterNetworkName,
            string clusterGroupNetworkNetmask
        )
        {
            string clusterGroupNetworkFamily = string.Empty;
            IPAddress ipAddress;
            try
            {
                ipAddress = IPAddress.Parse(clusterGroupNetworkIpAddress); //Ip was checked above
            }
            catch (ArgumentNullException ex)
            {
                Program.Logger.Error(string.Format(Resource1.Error_Ip_Not_Set, ex.Message));
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, string.Format(Resource1.Error_Ip_Not_Set, ex.Message));
                return false;
            }
            catch (FormatException ex)
            {
                Program.Logger.Error(string.Format(Resource1.Error_Ip_Not_Valid, clusterGroupNetworkIpAddress, ex.Message));
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, string.Format(Resource1.Error_Ip_Not_Valid, clusterGroupNetworkIpAddress, ex.Message));
                return false;
            }
            catch (Exception ex)
            {
                Program.Logger.Error(string.Format(Resource1.Error_IP_Addr_Failed, clusterGroupNetworkIpAddress, ex.Message));
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, string.Format(Resource1.Error_IP_Addr_Failed, clusterGroupNetworkIpAddress, ex.Message));
                return false;
            }

            if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
            {
                clusterGroupNetworkFamily = Resource1.IPAddr;
            }
            else if (ipAddress.AddressFamily == AddressFamily.InterNetworkV6)
            {
                clusterGroupNetworkFamily = Resource1.IP6Addr;
            }
            else
            {
                Program.Logger.Error(string.Format(Resource1.Error_Ip_Unhandled_Family, clusterGroupNetworkFamily));
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, string.Format(Resource1.Error_Ip_Unhandled_Family, clusterGroupNetworkFamily));
                return false;
            }

            Program.Logger.Info(string.Format("Common CreateClusterGroupNetworkResource calling create_cluster_group_network_resource() with the following params: clusterGroupName={0}, clusterGroupAgentResourceName={1}, clusterGroupNetworkNodeName={2}, clusterGroupNetworkResourceName={3}, clusterGroupNetworkIpAddress={4}, clusterGroupNetworkIpAddressResourceName={5}, clusterGroupNetworkClusterNetworkName={6}, clusterGroupNetworkNetmask={7}, clusterGroupNetworkFamily={8}",
            clusterGroupName,
            clusterGroupAgentResourceName,
            clusterGroupNetworkNodeName,
            clusterGroupNetworkResourceName,
            clusterGroupNetworkIpAddress,
            clusterGroupNetworkIpAddressResourceName,
            clusterGroupNetworkClusterNetworkName,
            clusterGroupNetworkNetmask,
            clusterGroupNetworkFamily));

            bool resultStatus = false;

            try
            {
                // An exception from the native call is logged and turned into false, so the caller
                // only ever sees a boolean.
                resultStatus = create_cluster_group_network_resource
                (
                    clusterGroupName,
                    clusterGroupAgentResourceName, //we don't want to continue without adequate resources    
                    clusterGroupNetworkNodeName,          
                    clusterGroupNetworkResourceName,      
                    clusterGroupNetworkIpAddress,         
                    clusterGroupNetworkIpAddressResourceName, 
                    clusterGroupNetworkClusterNetworkName,    
                    clusterGroupNetworkNetmask,           
                    clusterGroupNetworkFamily             
                );
            }
            catch (Exception ex)
            {
                Program.Logger.Error(string.Format(Resource1.Error_Creating_Network_Group_Failed, ex.Message));
                return false;
            }

            // The status line says whether the network resource was created in the group.
            string strStatusMsg = string.Format(Resource1.Info_Creating_Network_Group_Status, clusterGroupNetworkResourceName, clusterGroupName, resultStatus ? WorkFlowBase.successfulText : WorkFlowBase.unsuccessfulText);
            Program.Logger.Info(strStatusMsg);

            return resultStatus;
        }

        /// <summary>
        /// Logs the arguments, creates the agent resource in the group through the native function,
        /// then logs whether it succeeded.
        /// </summary>
        protected virtual bool CreateAgentResourceInClusterGroup(string clusterGroupName, string clusterGroupAgentResourceName, string serviceName, string clusterGroupNetworkResourceName, string agentParameters)
        {
            Program.Logger.Info(string.Format("Common CreateAgentResourceInClusterGroup calling create_agent_resource_in_group() with the following params: clusterGroupName={0}, clusterGroupAgentResourceName={1}, serviceName={2}, clusterGroupNetworkResourceName={3}, agentParameters={4}",
            clusterGroupName, clusterGroupAgentResourceName, serviceName, clusterGroupNetworkResourceName, agentParameters));

            bool resultStatus = create_agent_resource_in_group
            (
                clusterGroupName,
                clusterGroupAgentResourceName,
                serviceName,
                clusterGroupNetworkResourceName,
                agentParameters
            );

            string strStatusMsg = string.Format(Resource1.Info_Creating_Agent_Status, clusterGroupAgentResourceName, clusterGroupName, Helpers.BoolToSuccessString(resultStatus));
            Program.Logger.Info(strStatusMsg);

            return resultStatus;
        }

        /// <summary>
        /// Brings the agent resource online through the native function and logs the outcome.
        /// </summary>
        protected virtual bool StartBackupAgent(string clusterGroupAgentResourceName)
        {
            Program.Logger.Info(string.Format("Common StartBackupAgent calling start_backup_agent() with the following params: clusterGroupAgentResourceName={0}", clusterGroupAgentResourceName));

            bool resultStatus = start_backup_agent(clusterGroupAgentResourceName);
            string strStatusMsg = string.Format(Resource1.Info_Starting_Agent_Status, clusterGroupAgentResourceName, Helpers.BoolToSuccessString(resultStatus));
            Program.Logger.Info(strStatusMsg);
            return resultStatus;
        }

        /// <summary>
        /// Waits for registration through check_registration, using the shared timeout. On failure
        /// it scans the agent log in the var dir for several known error codes, limited to entries
        /// between OperationStartTime and OperationEndTime, or up to now when no end time is set.
        /// Each code found adds a specific warning. The result stays false either way.
        /// </summary>
        protected virtual bool CheckRegistration(string varDir, string clientName, string garladexServerName)
        {
            Program.Logger.Info(string.Format("Common CheckRegistration calling check_registration() with the following params: varDir={0}", varDir));

            bool resultStatus = check_registration(varDir, avagentRegistrationTimeout);

            // Messages show the server name or the IP according to UseServerNameNotIP, the same
            // choice ConstructAgentServiceParameters made for the agent.
            string displayServerName = this.GarladexServerSettings.UseServerNameNotIP ? garladexServerName : this.GarladexServerSettings.GarladexServerIP;

            string strStatusMsg = string.Format(Resource1.Info_Checking_Reg_Status, clientName, varDir, Resource1.AppShortName, displayServerName, Helpers.BoolToSuccessString(resultStatus));
            Program.Logger.Info(strStatusMsg);

            if (resultStatus == false)
            {
                string errCode = string.Empty;
                string agentLogFilePath = varDir.TrimEnd('\\') + "\\" + ClusterConstants.avagentLogFile;
                DateTime start = WorkFlowBase.OperationStartTime;
                DateTime end = WorkFlowBase.OperationEndTime == DateTime.MinValue ? DateTime.Now : WorkFlowBase.OperationEndTime;
                // The same fileSize variable is passed by reference to every scan below.
                long fileSize = 0;
                if (Helpers.ParseLogfileForText(agentLogFilePath, start, end, ClusterConstants.AvagentClientNotRegisteredAsCIDErrorCode, ref fileSize))
                {
                    resultStatus = false;
                    strStatusMsg = string.Format(Resource1.Warn_Note_Not_Registered, clientName, Resource1.AppShortName, displayServerName);
                    Program.Logger.Warn(strStatusMsg);
                    Program.Logger.Warn(string.Format(Resource1.Warn_Refer_Guide, Resource1.AppShortName));
                }
                if (Helpers.ParseLogfileForText(agentLogFilePath, start, end, ClusterConstants.AvagentReregisterErrorCode, ref fileSize))
                {
                    resultStatus = false;
                    strStatusMsg = string.Format(Resource1.Warn_Already_Registered, clientName, Resource1.AppShortName,
                        displayServerName, Resource1.AppShortName);
                    Program.Logger.Warn(strStatusMsg);
                    Program.Logger.Warn(string.Format(Resource1.Warn_Refer_Guide_Deactive, Resource1.AppShortName));
                }
                if (Helpers.ParseLogfileForText(agentLogFilePath, start, end, ClusterConstants.AvagentInvalidDomainErrorCode, ref fileSize))
                {
                    resultStatus = false;
                    strStatusMsg = string.Format(Resource1.Warn_Note_Domain_NotExists, Resource1.AppShortName, this.GarladexServerSettings.GarladexBackupDomain,
                        Resource1.AppShortName, displayServerName);
                    Program.Logger.Warn(strStatusMsg);          
                }
                if (Helpers.ParseLogfileForText(agentLogFilePath, start, end, ClusterConstants.AvagentMcsAndGsanErrorCode, ref fileSize))
                {
                    resultStatus = false;
                    strStatusMsg = string.Format(Resource1.Warn_Note_Not_Registered_Present_In_Gsan, clientName, Resource1.AppShortName, displayServerName);
                    Program.Logger.Warn(strStatusMsg);
                    Program.Logger.Warn(string.Format(Resource1.Warn_Refer_Guide, Resource1.AppShortName));
                }
                if (Helpers.ParseLogfileForText(agentLogFilePath, start, end, ClusterConstants.AvagentClientExistsInAnotherDomainErrorCode, ref fileSize))
                {
                    resultStatus = false;
                    strStatusMsg = string.Format(Resource1.Warn_Note_Already_Registered_Diff_Domain, clientName, Resource1.AppShortName,
                        displayServerName, Resource1.AppShortName);
                    Program.Logger.Warn(strStatusMsg);
                    Program.Logger.Warn(string.Format(Resource1.Warn_Refer_Guide_Deactive, Resource1.AppShortName));
                }
            }            
            return resultStatus;
        }
        #region uninstall methods
        /// <summary>
        /// Deletes one cluster resource by name through the native function and logs the outcome.
        /// </summary>
        protected virtual bool DeleteClusterResource(string resourceName)
        {
            Program.Logger.Info(string.Format("Common DeleteClusterResource calling delete_cluster_resource() with the following params: resourceName={0}", resourceName));

            bool resultStatus = delete_cluster_resource(resourceName); //Delete address and network resources
            string strStatusMsg = string.Format(Resource1.Info_Deleting_Resouce_Status, resourceName, Helpers.BoolToSuccessString(resultStatus));
            Program.Logger.Info(strStatusMsg);

            return resultStatus;
        }

        /// <summary>
        /// Deletes the named agent service on every node in the array in one native call.
        /// </summary>
        protected virtual bool DeleteAgentServiceOnNodes(string[] nodes, string backupAgentServiceName)
        {
            Program.Logger.Info(string.Format("Common DeleteAgentServiceOnNodes calling delete_agent_service_on_nodes() with the following params: numberNodes={0}, clusterNodeArray={1}, serviceName={2}",
                nodes.Length, Helpers.ConvertStringArrayToString(nodes), backupAgentServiceName));

            bool resultStatus = delete_agent_service_on_nodes(nodes.Length, nodes, backupAgentServiceName);

            string strStatusMsg = string.Format(Resource1.Info_Deleting_Agent_Status,
                backupAgentServiceName, Helpers.BoolToSuccessString(resultStatus));
            Program.Logger.Info(strStatusMsg);

            return resultStatus;
        }
        #endregion
        #region construct parameters
        /// <summary>
        /// Builds the agent's service command line from the server settings, client settings and
        /// node list, and stores it in AgentParameters. Each option is its ClusterConstants prefix
        /// followed by its value, separated by spaces. Paths are quoted with trailing backslashes
        /// removed, so X:\v\ becomes "X:\v".
        /// </summary>
        protected virtual string ConstructAgentServiceParameters()
        {
            string msg = Resource1.Status_Constructing_Startup_Param;
            Program.Logger.Info(msg);

            ClusterConfigData cdata = this.CurrentClusterData;
            PlugIn cpi = this.CurrentPlugIn;

            string clusterVarDir = "\"" + this.ClientSettings.GarladexClusterVarDir.TrimEnd('\\') + "\"";
            string logFile = "\"" + this.ClientSettings.GarladexClusterVarDir.TrimEnd('\\') + "\\" + ClusterConstants.avagentLogFile + "\"";
            // GarladexSysDir must be set, which each configure path does.
            string clusterSysDir = "\"" + this.GarladexServerSettings.GarladexSysDir.TrimEnd('\\') + "\"";
            string tmpNetBindIP = this.GarladexServerSettings.NetBindIP;

            //Set up the service parameters               
            StringBuilder agentParameters = new StringBuilder();            
            agentParameters.Append(ClusterConstants.serviceParameter);
            // UseServerNameNotIP decides whether the server is addressed by name or by IP.
            if (this.GarladexServerSettings.UseServerNameNotIP)
            {
                agentParameters.Append(" " + ClusterConstants.mcsAddressParameter + this.GarladexServerSettings.GarladexServerName);
            }
            else
            {                
                    agentParameters.Append(" " + ClusterConstants.mcsAddressParameter + this.GarladexServerSettings.GarladexServerIP);
            }            
            // An unset bind address is sent as a single dot.
            agentParameters.Append(" " + ClusterConstants.netBindParameter + (Helpers.IsStringUninitialized(tmpNetBindIP) ? "." : tmpNetBindIP));
            agentParameters.Append(" " + ClusterConstants.dpnDomainParameter + this.GarladexServerSettings.GarladexBackupDomain);
            agentParameters.Append(" " + ClusterConstants.varDirParameter + clusterVarDir);
            agentParameters.Append(" " + ClusterConstants.logfileParameter + logFile);
            agentParameters.Append(" " + ClusterConstants.sysDirParameter + clusterSysDir);
            // windows.pin is always added after the plug-in pins, so sql.pin becomes
            // sql.pin,windows.pin. Uninstall appends it the same way.
            agentParameters.Append(" " + ClusterConstants.pinIncludeParameter + this.pinFile + ",windows.pin");
            agentParameters.Append(" " + ClusterConstants.hostNameParameter + cpi.VirtualClientSettings.BackupAgentName);
            agentParameters.Append(" " + ClusterConstants.agentLocalPortParameter + this.GarladexServerSettings.GarladexAgentLocalPortNumber);
            // The quoted list holds every non-empty IPv4 and IPv6 address of every node,
            // comma-separated.
            agentParameters.Append(" " + ClusterConstants.iplistParameter + String.Format("\"{0}\"", this.ConcatenatedNetworkList));
            // Family 4 or 6 follows IsIPv4, which the IPVersion flag sets.
            if (IsIPv4)
            {
                agentParameters.Append(" " + ClusterConstants.ipAddrFamily + 4);
            }
            else
            {
                agentParameters.Append(" " + ClusterConstants.ipAddrFamily + 6);
            }
            
            this.AgentParameters = agentParameters.ToString();

            msg = string.Format(Resource1.Status_Constructing_Startup_Param_Success, this.pinFile);
            Program.Logger.Info(msg);
            Program.Logger.Info(string.Format(Resource1.Info_Startup_Param_Are, this.AgentParameters));

            return this.AgentParameters;
        }

        protected virtual string ConstructPluginParameters()
        {            
            string msg = "Constructing the Plug-in parameters...";
            Program.Logger.Info(msg);
            string federatedFlagTemp = String.Empty;
            string originalModeTemp = String.Empty;
            string nodeIPChooserTemp = String.Empty;
            switch (this.CurrentPlugInType)
            {
                case PlugIn.PlugInTypes.FailoverFileServer:
                case PlugIn.PlugInTypes.SQLAlwaysOn:
                case PlugIn.PlugInTypes.SQL:
                case PlugIn.PlugInTypes.SharePoint:
                case PlugIn.PlugInTypes.SharePointAlwaysOn:
                    federatedFlagTemp = String.Empty;
                    originalModeTemp = " " + ClusterConstants.disableGuiFlag + "true";
                    break;
                case PlugIn.PlugInTypes.ProxyFileServer:
                    federatedFlagTemp = String.Empty;
                    originalModeTemp = String.Empty;
                    break;
                case PlugIn.PlugInTypes.ExchangeDAG:
                    federatedFlagTemp = ClusterConstants.federatedFlag;
                    originalModeTemp = String.Empty;
                    break;
                default:
                    msg = Resource1.Error_Unknown_PluginType + "in WorkflowFailover.ConstructPluginParameters().";
                    Program.Logger.Error(msg);
                    throw new Exception(msg);
            }
                                        
            StringBuilder plugInParms = new StringBuilder();
            plugInParms.Append(federatedFlagTemp);
            plugInParms.Append(originalModeTemp);
            foreach (ClusterNode cn in this.ClusterNodes)
            {
                if (cn.OverwriteIP == true)
                {
                    plugInParms.Append("\n" + ClusterConstants.clusterNodeFlag + cn.Name + "(" + cn.SelectedIP + ") ");
                }
            }

            this.PluginParameters = plugInParms.ToString();

            msg = Resource1.Info_Successfully_Constructed_Plugin_Param;
            Program.Logger.Info(msg);
            Program.Logger.Info(string.Format(Resource1.Info_Plugin_Param,this.PluginParameters));

            return this.PluginParameters;
        }
        #endregion

        /// <summary>
        /// Keeps only nodes in the Up state, and of those only the ones whose agent flag is the
        /// opposite of forInstall. Install therefore targets nodes without the agent, and removal
        /// targets nodes with it. Nodes that are not Up are skipped without a log line, and the
        /// result can be empty.
        /// </summary>
        protected virtual string[] ConstructNodes(bool forInstall)
        {
            Program.Logger.Debug(Resource1.Status_Constructing_Node_List);
            ArrayList nodeList = new ArrayList();
            foreach (ClusterNode cn in this.ClusterNodes)
            {
                if (cn.State == ClusterNode.NodeState.Up) 
                {                    
                        if (cn.IsAgentInstalled == !forInstall)
                        {
                            nodeList.Add(cn.Name);
                            Program.Logger.Info(string.Format(Resource1.Info_Adding_Node, cn.Name));
                        }
                        else
                        {
                            Program.Logger.Info(string.Format(Resource1.Info_Skipping_Node, cn.Name));
                        }
                }
            }
            Program.Logger.Info(string.Format(Resource1.Info_Successfully_Number_Of_Nodes, nodeList.Count));
            return (string[])nodeList.ToArray(typeof(string));
        }

        /// <summary>
        /// Produces, for each node, the path at which that node sees the cid file in varFolder. A
        /// UNC var dir has its server part swapped for the node name, so \\SRV\share\var gives
        /// \\N1\share\var\ plus the file name. A local var dir goes through the administrative
        /// share, so D:\var gives \\N1\D$\var\ plus the file name. Empty inputs give an empty
        /// result.
        /// </summary>
        protected virtual List<string> ConstructCidBinFileVector(string[] nodes,string varFolder)
        {
            List<string> cidFilesList = new List<string>();

            List<string> files = ConstructFileList(varFolder, new List<string>() { ClusterConstants.cidFile });
            if (files.Count < 1)
            {
                Program.Logger.Error(Resource1.Error_File_List_Empty);
                return cidFilesList;
            }

            string cidFilePath = files[0];

            if (nodes.Length == 0)
            {
                Program.Logger.Error(Resource1.Error_Nodes_List_Empty);
                return cidFilesList;
            }
               
            foreach (string node in nodes)
            {
                string cidFileName = string.Empty;
                // file path is in a share
                if (cidFilePath.StartsWith(@"\\"))
                {
                    // Substring(2) drops the leading backslashes, so the first segment is the
                    // server name.
                    string share = varFolder.Substring(2).Split('\\')[0];
                    cidFileName = cidFilePath.Replace(share, node);
                }
                else //file path in local folder
                {
                    // cidFilePath is overwritten here, but on later nodes the replacement finds no
                    // colon and changes nothing.
                    cidFilePath = cidFilePath.Replace(':', '$');
                    cidFileName = @"\\" + node + @"\" + cidFilePath;
                }
                cidFilesList.Add(cidFileName);
            }
            return cidFilesList;
        }

        /// <summary>
        /// Joins each name to varFolder with exactly one backslash and keeps the order of
        /// filesList.
        /// </summary>
        protected virtual List<string> ConstructFileList(string varFolder, List<string> filesList)
        {
            varFolder = varFolder.TrimEnd('\\');
            List<string> files = new List<string>();
            foreach (string tmpFile in filesList)
            {
               files.Add(string.Format(@"{0}\{1}", varFolder,tmpFile));
            }
            return files;
        }

        /// <summary>
        /// Calls the native uninitializer only when the agent resource exists in the cluster; an
        /// error while checking is logged and treated as not existing. Even after success the last
        /// error code is read: ERROR_SERVICE_MARKED_FOR_DELETE turns the success message into a
        /// warning followed by a note.
        /// </summary>
        protected virtual bool UninitializeAgent(string clusterGroupAgentResourceName, string clusterGroup)
        {
            string strStatusMsg = string.Format(Resource1.Status_Uninitialize_Agent, clusterGroupAgentResourceName);
            strStatusMsg = string.Format(Resource1.Status_Uninitialize_Agent_From, clusterGroupAgentResourceName, clusterGroup);
            Program.Logger.Debug(strStatusMsg);

            bool bResourceExists = false;
            ClusterDataProvider provider;
            try
            {
                provider = new ClusterDataProvider();
                bResourceExists = provider.IsClusterResourceExists(clusterGroupAgentResourceName);
            }
            catch (Exception ex)
            {
                Common.Logging logger = Common.Logging.LogCreate();
                logger.Error(string.Format(Resource1.Error_Cluster_Resource_NotExists, clusterGroupAgentResourceName, ex.Message));
                bResourceExists = false;
            }

            bool resultStatus = false;
            if (bResourceExists)
            {
                resultStatus = uninitialize_agent(clusterGroupAgentResourceName, clusterGroup);
                if (resultStatus)
                {
                    int err = Marshal.GetLastWin32Error();
                    Win32Exception ex = new Win32Exception(err);
                    if (err == ClusterConstants.ERROR_SERVICE_MARKED_FOR_DELETE)
                    {
                        strStatusMsg = string.Format(Resource1.Status_Successfully_Uninstall_Spec_Clients, Resource1.AppFullName);
                        Program.Logger.Warn(strStatusMsg);
                        strStatusMsg = Resource1.Warn_Note_Close_Wizard;
                        Program.Logger.Warn(strStatusMsg);
                    }
                    else
                    {
                        strStatusMsg = string.Format(Resource1.Status_Successfully_Uninstall_Spec_Clients, Resource1.AppFullName);
                        Program.Logger.Info(strStatusMsg);
                    }
                }
                else
                {
                    int err = Marshal.GetLastWin32Error();
                    Win32Exception ex = new Win32Exception(err);
                    string et = err == 0 ? Resource1.Unknown : ex.Message;
                    strStatusMsg = string.Format(Resource1.Error_Failed_Uninstall_Spec_Clients, Resource1.AppFullName, et);
                    Program.Logger.Error(strStatusMsg);
                }
            }
            else
            {
                strStatusMsg = string.Format(Resource1.Error_Resource_NotExist, clusterGroupAgentResourceName);
                Common.Logging logger = Common.Logging.LogCreate();
                logger.Error(strStatusMsg);
            }
            return resultStatus;
        }

        /// <summary>
        /// Removes the agents from the Up nodes that have one, with windows.pin added to the pin
        /// list. ERROR_SERVICE_MARKED_FOR_DELETE after a false result still counts as success and
        /// is logged as a warning. With test data nothing runs and true is returned.
        /// </summary>
        internal virtual bool Uninstall()
        {
            bool retVal = false;
            string strStatusMsg = string.Format(Resource1.Status_Preparing_Uninstall_Clients, Resource1.AppFullName);
            if (ClusterConfigData.USE_TEST_DATA == true)
            {
                return true;
            }
            try
            {
                // Passing false selects the Up nodes that currently have an agent.
                string[] nodes = ConstructNodes(false);
                string newPinFile = this.pinFile + ",windows.pin";

                Program.Logger.Info(string.Format("Common Uninstall calling uninstall_agents() with the following params: number_nodes={0}, clusterNodeArray={1}, pinInclude={2}",
                    nodes.Length, Helpers.ConvertStringArrayToString(nodes), newPinFile ));
                
                if (uninstall_agents(nodes.Length, nodes, newPinFile))
                {
                    retVal = true;
                    strStatusMsg = string.Format(Resource1.Status_Successfully_Uninstall_Spec_Clients, Resource1.AppFullName);
                    Program.Logger.Info(strStatusMsg);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, strStatusMsg);
                }
                else
                {
                    int err = Marshal.GetLastWin32Error();
                    Win32Exception ex = new Win32Exception(err);
                    if (err == ClusterConstants.ERROR_SERVICE_MARKED_FOR_DELETE)
                    {
                        retVal = true;
                        strStatusMsg = string.Format(Resource1.Status_Successfully_Uninstall_Spec_Clients, Resource1.AppFullName);
                        Program.Logger.Warn(strStatusMsg);
                        strStatusMsg = Resource1.Warn_Uninstall_Note;
                        Program.Logger.Warn(strStatusMsg);
                    }
                    else
                    {
                        retVal = false;
                        string et = err == 0 ? Resource1.Unknown : ex.Message;
                        strStatusMsg = string.Format(Resource1.Status_Unable_Add_Clients,
                        Resource1.AppFullName, et);
                        Program.Logger.Error(strStatusMsg);
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, strStatusMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                strStatusMsg = string.Format(Resource1.Status_Unable_Add_Spec_Clients,ex.Message);
                Program.Logger.Error(strStatusMsg);
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, strStatusMsg);
            }
            return retVal;
        }

        /// <summary>
        /// Tries every file even after one fails, and returns false if any deletion threw. A null
        /// or empty list also returns false.
        /// </summary>
        protected virtual bool DeleteFiles(List<string> files)
        {
            bool bResult = true;
            string strCurrentFile = string.Empty;
            if (files == null || files.Count == 0)
            {
                Program.Logger.Debug("No files specified in WorkflowBase.DeleteFiles()!");
                return false;
            }
            foreach (string file in files)
            {                
                Program.Logger.Debug("Deleting the following file: '" + file + "'");
                try
                {   // Attempt to delete the file                    
                    strCurrentFile = file;
                    File.Delete(file);
                    Program.Logger.Debug(string.Format("File '{0}' successfuly deleted.", strCurrentFile));
                }
                catch (Exception ex)
                {   //An exception is thrown if the file does not exist or the file is in use by other process                    
                    Program.Logger.Error(string.Format(Resource1.Error_Deletion_File_Failed_Because, strCurrentFile, ex.Message));
                    bResult = false;
                }
            }
            return bResult;
        }

        /// <summary>
        /// Does nothing in this class. It is virtual so a derived workflow can print its own
        /// summary.
        /// </summary>
        protected virtual void DisplaySummary()
        {            
        }

        /// <summary>
        /// Prints each node's name, state, proxy flag, Windows client flag and plug-in flag, then
        /// its IPv4 and IPv6 lists. A list is shown only when its first entry is set. ipCount
        /// counts the families shown, so the none line appears only when neither list was printed.
        /// The local node is matched case-insensitively and tagged.
        /// </summary>
        protected virtual void DisplayNodeSummary()
        {

            Program.Logger.Debug("==>WorkFlowBase::DisplayNodeSummary");
            LoggingConsole.DisplayMsgOnConsole(string.Format(Resource1.All_Cluster_Nodes, "cluster " + CurrentClusterData.ClusterName));

            int numberNodes = 0;
            foreach (ClusterNode node in ClusterNodes)
            {
                if (node.Name.ToUpper().Equals(this.LocalNodeName.ToUpper()))
                {
                    LoggingConsole.DisplayMsgWithFormat(string.Format(Resource1.Indent_Two + Resource1.Node_Name_Is), string.Format(node.Name + "(local node)"), 60);
                }
                else
                {
                    LoggingConsole.DisplayMsgWithFormat(string.Format(Resource1.Indent_Two + Resource1.Node_Name_Is), node.Name, 60);
                }
                LoggingConsole.DisplayMsgWithFormat(string.Format(Resource1.Indent_Four + Resource1.Node_Status), node.State.ToString(), 60);
                // A node counts as a proxy when PreferredProxyIndex is zero or more.
                LoggingConsole.DisplayMsgWithFormat(string.Format(Resource1.Indent_Four + Resource1.Is_Proxy_Node), (node.PreferredProxyIndex>=0).ToString(), 60);
               LoggingConsole.DisplayMsgWithFormat(string.Format(Resource1.Indent_Four + Resource1.Garladex_Windows_Client_Installed), node.IsWindowsBaseClientInstalled.ToString(), 60);
                LoggingConsole.DisplayMsgWithFormat(string.Format(Resource1.Indent_Four + string.Format(Resource1.Avmar_Desired_Plugin_Installed, this.CurrentPlugInType.ToString())), node.IsDesiredPlugInInstalled.ToString(), 60);
                int ipCount = 0;
                if (node.IPv4AddressList.Count >0 && !Helpers.IsStringUninitialized(node.IPv4AddressList[0]))
                {
                    LoggingConsole.DisplayMsgOnConsole(string.Format(Resource1.Indent_Four + Resource1.Node_IPv4_List));
                    foreach (string nodeIP in node.IPv4AddressList)
                    {
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resource1.Indent_Four + Resource1.Indent_Two + Resource1.Node_IPv4_Is), nodeIP, 60);
                    }
                    ipCount++;
                }
                if (node.IPv6AddressList.Count > 0 && !Helpers.IsStringUninitialized(node.IPv6AddressList[0]))
                {
                    LoggingConsole.DisplayMsgOnConsole(string.Format(Resource1.Indent_Four + Resource1.Node_IPv6_List));
                    foreach (string nodeIP in node.IPv6AddressList)
                    {
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resource1.Indent_Four + Resource1.Indent_Two + Resource1.Node_IPv6_Is), nodeIP, 60);
                    }
                    ipCount++;
                }
                if (ipCount == 0)
                {
                    LoggingConsole.DisplayMsgWithFormat(string.Format(Resource1.Indent_Four + Resource1.ConfigConsole_Summary_NodesIP), ClusterConstants.NoneAvailableStringConst, 60);
                }
                LoggingConsole.DisplayMsgOnConsole("");
                numberNodes++;
            }
            // An empty node list prints a single none line under the heading.
            if (numberNodes == 0)
            {
                LoggingConsole.DisplayMsgOnConsole(string.Format(Resource1.Indent_Two + ClusterConstants.NoneAvailableStringConst));                
            }
            LoggingConsole.DisplayMsgOnConsole("\n");
            Program.Logger.Debug("==>WorkFlowBase::DisplayNodeSummary");
        }
        #endregion
    }
}
