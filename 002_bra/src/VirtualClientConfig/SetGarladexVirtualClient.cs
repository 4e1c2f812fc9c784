/*
 * Implements Set-AvVirtualClient, which replaces the virtual client in an existing cluster group
 * with one built from the current settings, overlaid by any parameters given. It reads the current
 * agent record from cluster data, merges and validates the values, and builds the new plug-in
 * specific configuration and command files before anything is removed. A bad value therefore stops
 * the command while the old client is still in place. It then deregisters the old client and
 * deletes its agent and cluster resources through one helper, and recreates the agent service, IP
 * resource and registration through the new one in the same group. Any failure is thrown and
 * reported as a single error.
 */
using System;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Net.Sockets;
using RENRILIO.FENDABEX.Common;
using RENRILIO.FENDABEX.WMI.MSCluster;


namespace RENRILIO.Garladex.VirtualClientConfig
{
    [Cmdlet(VerbsCommon.Set, "AvVirtualClient")]
    public class SetGarladexVirtualClient : Cmdlet
    {

        /// <summary>
        /// Describes the client being replaced. It is filled by the cluster queries at the start
        /// and used only for the removal steps.
        /// </summary>
        private VirtualClientConfig virtualclient = new VirtualClientConfig();
        const string msgConfigure = "Changing RENRILIO Virtual Client";
        #region Input Parameters
                
        /// <summary>
        /// Garladex WinCluster Service name
        /// </summary>
        [ValidateNotNull,Parameter(Position = 0, Mandatory = true)]
        public string ClusterServiceName { get; set; }
        /// <summary>
        /// Garladex Virtual Client Cluster Name 
        /// </summary>
        [ValidateNotNull, Parameter(Mandatory = false)]
        public string Clustername { get; set; }
        /// <summary>
        /// Garladex Virtual Client IP Address
        /// </summary>
        [ValidateNotNull, Parameter(Mandatory = false)]
        public string IpAddress { get; set; }
        /// <summary>
        /// Garladex Virtual Client Net Mask
        /// </summary>
        [ Parameter(Mandatory = false), ValidateNotNull]
        public string NetMask { get; set; }
        /// <summary>
        /// Garladex Server IPAddress 
        /// </summary>
         [ Parameter(Mandatory = false), ValidateNotNull]
        public string GarladexServerIpAddress { get; set; }
        /// <summary>
        /// Garladex Server's DNS Name 
        /// </summary>
        [ValidateNotNull, Parameter(Mandatory = false)]
        public string GarladexServerDnsAddress { get; set; }
        /// <summary>
        /// Garladex Virtual Client Name
        /// </summary>
        [ Parameter( Mandatory = false),ValidateNotNull]
        public string ClientNetworkName { get; set; }
        /// <summary>
        /// Garladex Virtual Client - VarDir
        /// </summary>
        [ValidateNotNull,Parameter( Mandatory = true)]
        public string Vardir { get; set; }
        /// <summary>
        /// Garladex Server's Port Number where this plugin should be registered
        /// </summary>
        [ValidateNotNull,Parameter( Mandatory = false)]
        public int GarladexServerPortNumber { get; set; }
        /// <summary>
        /// Garladex Client Domain Name
        /// </summary>
        [ValidateNotNull,Parameter( Mandatory = false)]
        public string GarladexClientDomain { get; set; }
        /// <summary>
        /// Garladex plugin name
        /// </summary>
        [ Parameter( Mandatory = false), ValidateNotNull]
        public string PluginName { get; set; }

        #endregion

        protected override void ProcessRecord()
        {
            try
            {
                Logging.LogCreate().Info("Entering Set-AvVirtualClient");
                WriteProgress(new ProgressRecord(1, msgConfigure, "Gathering Cluster configuration information"));
                if (!virtualclient.GetClusterName(Clustername))
                {
                    throw new Exception(string.Format("Failed to get cluster name : {0} ", Clustername));
                }
                // Return values are not used here; these calls populate the helper before
                // DeregisterFromAvServer and the delete calls.
                virtualclient.GetClusterNode();
                virtualclient.GetClusterResourceInfo(ClusterServiceName);
                // ClusterServiceName serves as the cluster group name when looking up the current
                // agent.
                MSClusterGroupAgent current = GetCurrentAgent("windows.pin");
                if (current == null)
                {
                    throw new Exception(string.Format("No virtual client is configured in the cluster group '{0}'", ClusterServiceName));
                }

                string ipAddress = IpAddress ?? current.BackupAgentIP;
                string netMask = NetMask ?? current.BackupAgentMask;
                string clientName = ClientNetworkName ?? current.BackupAgentName;
                string serverName = GarladexServerIpAddress ?? GarladexServerDnsAddress ?? current.GarladexServerName;
                // The stored port is text and is parsed here; a non-numeric value throws, and the
                // catch block reports it.
                int port = GarladexServerPortNumber != 0 ? GarladexServerPortNumber : int.Parse(current.GarladexServerPortNumber);
                string domain = GarladexClientDomain ?? current.GarladexBackupDomain;
                // Without -PluginName, the plug-in is avexvss when an agent for its pin file
                // exists in the group, otherwise hypervvss.
                string plugin = PluginName ?? (GetCurrentAgent("avexvss.pin") != null ? "avexvss" : "hypervvss");

                IPAddress address, mask;
                int prefixLength;
                // For an IPv4 address, the mask must parse as an address; for any other family, it
                // must parse as an integer prefix length.
                if (!IPAddress.TryParse(ipAddress, out address) ||
                    (address.AddressFamily == AddressFamily.InterNetwork ? !IPAddress.TryParse(netMask, out mask) : !int.TryParse(netMask, out prefixLength)))
                {
                    throw new ArgumentException(string.Format("Invalid IP Address '{0}' or Net Mask '{1}'", ipAddress, netMask));
                }
                // Same bounds as the install command: an exclusive minimum and an inclusive
                // maximum.
                if (port <= ClusterConstants.Min_Port_Number || port > ClusterConstants.Max_Port_Number)
                {
                    throw new ArgumentException("Invalid port number " + port);
                }

                VirtualClientConfig newclient;
                if (plugin == "avexvss")
                {
                    newclient = new virtualClientDAGConfig(Vardir, serverName);
                }
                else if (plugin == "hypervvss")
                {
                    newclient = new VirtualClientCsvConfig(Vardir, serverName);
                }
                else
                {
                    throw new ArgumentException("Invalid Plugin " + plugin);
                }

                // Done with the new configuration before anything is removed, reusing the cluster
                // network recorded for the current agent.
                if (!newclient.ValidateClusterNetwork(current.SelectedClusterNetwork, Clustername) || !newclient.createCmdFile())
                {
                    throw new Exception(string.Format("Failed to configure the virtual client '{0}'", clientName));
                }

                WriteProgress(new ProgressRecord(1, msgConfigure, "Removing the current virtual client"));
                if (!virtualclient.DeregisterFromAvServer())
                {
                    throw new Exception("Failed to de-register from garladex server");
                }
                // Only the agent and cluster resources are removed. The group stays and receives
                // the new resources, so no group is created below.
                virtualclient.DeleteAvagentResource();
                virtualclient.DeleteClusterResource();

                WriteProgress(new ProgressRecord(1, msgConfigure, "Configuring the virtual client"));
                newclient.GetClusterName(Clustername);
                newclient.GetClusterNode();
                // Set directly because no cluster group is created on this path.
                newclient.clusterServiceName = ClusterServiceName;
                // Stops at the first failed step. The address family passed to the resource comes
                // from the parsed client address.
                if (!newclient.CreateAvagentServiceOnNode() ||
                    !newclient.AddClusterResource(clientName, ipAddress, netMask, address.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddressType.IPv6 : IPAddressType.IPv4) ||
                    !newclient.configureAvagentService(port, domain))
                {
                    throw new Exception(string.Format("Failed to configure the virtual client '{0}'", clientName));
                }
                newclient.DisplayClusterGroup();
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Set-AvVirtualClient Failed :{0} ", ex.Message));
                WriteError(new ErrorRecord(ex, "Set-AvVirtualClient", ErrorCategory.InvalidArgument, ClusterServiceName));
            }
            Logging.CloseLog();
        }

        /// <summary>
        /// The agent configured in the virtual client's cluster group for the given plug-in pin file, or null.
        /// </summary>
        private MSClusterGroupAgent GetCurrentAgent(string pinFile)
        {
            // Creates a new provider for each call, filtered by the pin file. The group match
            // ignores case, and the first matching agent wins.
            ClusterDataProvider provider = new ClusterDataProvider();
            provider.AvAgentInfo = new GarladexAgentFlags(pinFile);
            provider.QueryClusterGroupAgent();
            return provider.WmiClusterGroupAgents.FirstOrDefault(agent => string.Equals(agent.ClusterGroup, ClusterServiceName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
