/*
 * Sets up and removes a virtual client on a failover cluster. It works through PowerShell cluster
 * calls (ClusterPSInterface), WMI (Cimv2DataProvider) and ClusterDataProvider. The instance fields
 * are shared state: GetClusterName sets clustername, which the later cluster calls use, and
 * GetClusterNode fills nodeNames for the per-node work. Setup runs CreateClusterGroup and
 * ValidateClusterNetwork before AddClusterResource, because that method reads the chosen group and
 * network. Removal runs GetClusterResourceInfo first, since the deregister and delete methods read
 * the resource and group names it stores. SetVarDir must precede the plug-in service methods,
 * which build paths from installPath and vardir.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Net;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Microsoft.Win32;

using RENRILIO.FENDABEX.Common;
using RENRILIO.FENDABEX.WMI.CIMv2;
using RENRILIO.FENDABEX.WMI.MSCluster;
using RENRILIO.FENDABEX.PowerShell.FailOverClusters;

namespace RENRILIO.Garladex.VirtualClientConfig
{
    /// <summary>
    /// A virtual client of the cluster: its own cluster group with an IP address, a network name and the
    /// backup agent resource, and the Garladex plug-in service of the nodes. The plug-in specific parts
    /// (cmd files, the agent's startup parameters) come from the derived classes.
    /// </summary>
    public class VirtualClientConfig
    {
        #region Fields
        /// <summary>
        /// Set by the constructor or by SetVarDir. Read by the cmd-file writers and by
        /// removeLogFiles.
        /// </summary>
        public string vardir = string.Empty;
        public string installPath = string.Empty;
        /// <summary>
        /// Handed to Utility.AddFlagToCmdFile with every cmd-file write.
        /// </summary>
        public StringBuilder errorString = new StringBuilder();
        public string garladexServerName = string.Empty;
        /// <summary>
        /// Set by GetClusterName. It is the cluster that every ClusterPSInterface call here
        /// targets, and the suffix of the agent's service and resource names.
        /// </summary>
        public string clustername = string.Empty;

        /// <summary>
        /// The cluster service of a machine (Get-AvVirtualClient), else the virtual client's cluster group.
        /// </summary>
        public string clusterServiceName = string.Empty;
        /// <summary>
        /// Holds the status text from isClusterSvcRunning, or the exception message when the status
        /// could not be read.
        /// </summary>
        public string clusterServiceStatus = string.Empty;

        /// <summary>
        /// The virtual client's network name.
        /// </summary>
        public string clusterNetworkName = string.Empty;
        /// <summary>
        /// Filled by GetClusterNode. CreateAvagentServiceOnNode loads it when it is empty, but
        /// DeleteAvagentResource walks it as it stands.
        /// </summary>
        public List<string> nodeNames = new List<string>();
        public Collection<PSObject> clusterNetworks = new Collection<PSObject>();
        internal ClusterPSInterface clusterInterface;

        /// <summary>
        /// Set by DoesClusterServiceExist. When it is empty, isClusterSvcRunning uses the local
        /// host name.
        /// </summary>
        private string machineName = string.Empty;
        /// <summary>
        /// Empty until ValidateClusterNetwork finds a network. AddClusterResource writes it as the
        /// IP resource's Network property.
        /// </summary>
        private string selectedClusterNetwork = string.Empty;
        /// <summary>
        /// These three names are set by GetClusterResourceInfo; AddClusterResource sets the IP and
        /// network name ones. The removal methods read them.
        /// </summary>
        internal string agentResourceName = string.Empty;
        internal string ipResourceName = string.Empty;
        internal string networkResourceName = string.Empty;
        #endregion

        #region Dll Imports
        /// <summary>
        /// I1 marshals the native one-byte bool. SetLastError lets Marshal.GetLastWin32Error be
        /// read after a failed call. DeregisterFromAvServer passes the agent resource's name and
        /// the group name.
        /// </summary>
        [DllImport("av_cluster_config_support.dll", ExactSpelling = false, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        private extern static bool uninitialize_agent
        (
            [MarshalAs(UnmanagedType.LPWStr)] string clusterGroupAgentResourceName,
            [MarshalAs(UnmanagedType.LPWStr)] string agentParameters
        );
        #endregion

        #region Constructors
        public VirtualClientConfig()
        {
            // Each instance gets its own ClusterPSInterface, so the cluster calls of two instances
            // share no interface object.
            clusterInterface = new ClusterPSInterface();
        }

        /// <summary>
        /// Chains to the parameterless constructor so that clusterInterface is created here too.
        /// </summary>
        public VirtualClientConfig(string vardir, string garladexServerName) : this()
        {
            this.vardir = vardir;
            this.garladexServerName = garladexServerName;
        }
        #endregion

        #region Cmd files and agent service
        /// <summary>
        /// Writes the plug-in's flags into its cmd file; the base client has none.
        /// </summary>
        public virtual Boolean createCmdFile()
        {
            // Returns success, so a virtual client with no plug-in flags goes through the cmd-file
            // step unchanged.
            return true;
        }

        public virtual Boolean createCmdFile(String flag, String filename)
        {
            // Writes the flag into vardir's file without starting a new line (onNewLine is false).
            return Utility.AddFlagToCmdFile(flag, filename, vardir, errorString, false);
        }

        public virtual Boolean createCmdFile(String flag, String filename, Boolean onNewLine)
        {
            return Utility.AddFlagToCmdFile(flag, filename, vardir, errorString, onNewLine);
        }

        /// <summary>
        /// Creates and starts the plug-in's backup agent resource; the plug-in classes know its parameters.
        /// </summary>
        public virtual Boolean configureAvagentService(int avamarportNumber, string garladexClientDomain)
        {
            // Plug-in classes override this method. The base version logs and reports failure, so
            // configuration with no plug-in stops here.
            Logging.LogCreate().Error("No plug-in is selected for the virtual client, so its agent cannot be configured.");
            return false;
        }

        /// <summary>
        /// Sets private properties of a cluster resource.
        /// </summary>
        internal void setClusterData(string resourceName, List<MSClusterParameters> parameters)
        {
            // Each call creates a new ClusterDataProvider. Every parameter carries a property
            // name, a value and its type as text, for example "string" or "int".
            new ClusterDataProvider().SetPropertyValue(resourceName, parameters);
        }
        #endregion

        #region Cluster information
        /// <summary>
        /// Checks that the cluster service (ClusSvc unless named) is installed on the machine (this one unless named).
        /// </summary>
        public bool DoesClusterServiceExist(string serviceName, string machine)
        {
            // With both arguments null or empty, the check is for
            // ClusterConstants.ClusterServiceName on Dns.GetHostName(). Both chosen values stay in
            // the fields for isClusterSvcRunning.
            clusterServiceName = string.IsNullOrEmpty(serviceName) ? ClusterConstants.ClusterServiceName : serviceName;
            machineName = string.IsNullOrEmpty(machine) ? Dns.GetHostName() : machine;
            return Utility.DoesServiceExist(clusterServiceName, machineName);
        }

        public bool isClusterSvcRunning(string serviceName)
        {
            bool isRunning = false;
            try
            {
                using ServiceController service = new ServiceController(serviceName, string.IsNullOrEmpty(machineName) ? Dns.GetHostName() : machineName);
                clusterServiceStatus = service.Status.ToString();
                isRunning = service.Status == ServiceControllerStatus.Running;
            }
            catch (Exception ex)
            {
                // After a failure the message stands in clusterServiceStatus, and the method
                // returns false.
                clusterServiceStatus = ex.Message;
                Logging.LogCreate().Error(string.Format("Unable to get the status of the service '{0}': {1}", serviceName, ex.Message));
            }
            return isRunning;
        }

        /// <summary>
        /// Reads the cluster's name (the given cluster, else the one this machine belongs to).
        /// </summary>
        public bool GetClusterName(string name)
        {
            try
            {
                Collection<PSObject> clusters;
                // Only the first returned cluster's Name is kept. Any exception, including a
                // missing Name property, is logged and gives false.
                clusterInterface.GetClusterConfig(name ?? string.Empty, out clusters);
                if (clusters.Count > 0)
                {
                    clustername = clusters[0].Properties["Name"].Value.ToString();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Unable to get the cluster '{0}': {1}", name, ex.Message));
            }
            return false;
        }

        public bool GetClusterNode()
        {
            Collection<PSObject> nodes;
            // Reads the nodes of clustername, so GetClusterName must have succeeded first.
            // Exceptions are not caught here.
            clusterInterface.GetClusterNode(clustername, out nodes);
            // Replaces the list rather than adding to it, so calling this twice gives no duplicate
            // nodes.
            nodeNames = nodes.Select(node => node.Properties["Name"].Value.ToString()).ToList();
            return nodeNames.Count > 0;
        }

        /// <summary>
        /// Finds the virtual client's backup agent resource and its cluster group.
        /// </summary>
        public bool GetVirtualClientResource(out string resourceName, out string groupName)
        {
            resourceName = string.Empty;
            groupName = string.Empty;
            Collection<PSObject> resources;
            // An empty group filter lists every resource of the cluster. The first resource whose
            // name equals the prefix plus clustername (case-sensitive) and whose type is Generic
            // Service wins.
            clusterInterface.GetClusterResource(clustername, string.Empty, out resources);
            foreach (PSObject resource in resources)
            {
                string name = resource.Properties["Name"].Value.ToString();
                if (name == ClusterConstants.clusterServiceResourcePrefix + clustername && resource.Properties["ResourceType"].Value.ToString() == "Generic Service")
                {
                    resourceName = name;
                    groupName = resource.Properties["OwnerGroup"].Value.ToString();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the cluster network for the client's IP address: the named one, or the cluster's only network.
        /// </summary>
        public bool ValidateClusterNetwork(string networkName, string cluster)
        {
            // This uses the cluster argument, not clustername. The list read here also stays in
            // clusterNetworks.
            clusterInterface.GetClusterNetwork(cluster, out clusterNetworks);
            List<string> names = clusterNetworks.Select(network => network.Properties["Name"].Value.ToString()).ToList();
            if (string.IsNullOrEmpty(networkName))
            {
                // With no name given, a cluster with exactly one network selects it. With two or
                // more networks the method returns false, so the caller must name one.
                selectedClusterNetwork = names.Count == 1 ? names[0] : string.Empty;
            }
            else
            {
                // A named network is matched ignoring case. For example "public" selects "Public",
                // and no match gives false.
                selectedClusterNetwork = names.FirstOrDefault(name => name.Equals(networkName, StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
            }
            return !string.IsNullOrEmpty(selectedClusterNetwork);
        }

        /// <summary>
        /// Shows the virtual client's cluster group and its resources.
        /// </summary>
        public void DisplayClusterGroup()
        {
            Collection<PSObject> resources;
            // The group filter is clusterServiceName, so it must hold the group name and not a
            // service name left by DoesClusterServiceExist.
            clusterInterface.GetClusterResource(clustername, clusterServiceName, out resources);
            Console.WriteLine("Cluster group : " + clusterServiceName);
            foreach (PSObject resource in resources)
            {
                Console.WriteLine(string.Format("\t{0} ({1}) : {2}", resource.Properties["Name"].Value, resource.Properties["ResourceType"].Value, resource.Properties["State"].Value));
            }
        }
        #endregion

        #region Configuration
        /// <summary>
        /// Installs the backup agent as the virtual client's service on every node of the cluster.
        /// </summary>
        public bool CreateAvagentServiceOnNode()
        {
            Cimv2DataProvider cimv2 = new Cimv2DataProvider();
            // The agent service gets the same name on every node: the prefix plus clustername.
            string serviceName = ClusterConstants.clusterServiceNamePrefix + clustername;
            // Nodes are loaded only when none are known yet. An empty cluster fails before any
            // service is created.
            if (nodeNames.Count == 0 && !GetClusterNode())
            {
                return false;
            }
            foreach (string node in nodeNames)
            {
                // A node without the registry value gets a null path and stops the loop.
                string imagePath = AgentImagePath(node);
                // The loop stops at the first failing node. Services already created on earlier
                // nodes stay in place.
                if (string.IsNullOrEmpty(imagePath) ||
                    !cimv2.AddWindowsServiceOnNode(node, serviceName, imagePath, ClusterConstants.clusterServiceDisplayNamePrefix + clustername))
                {
                    Logging.LogCreate().Error(string.Format("Failed to create the service '{0}' on node '{1}'.", serviceName, node));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The backup agent program of a node's base client (its avbackup service's ImagePath).
        /// </summary>
        private static string AgentImagePath(string node)
        {
            // Opens the node's registry remotely. A node that cannot be reached throws, and
            // nothing in this class catches it.
            using (RegistryKey machine = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, node))
            using (RegistryKey key = machine.OpenSubKey(ClusterConstants.servicesKey + ClusterConstants.avbackupKey))
            {
                // A missing key gives null, which CreateAvagentServiceOnNode treats as failure.
                return key == null ? null : (string)key.GetValue(ClusterConstants.avImagePath);
            }
        }

        /// <summary>
        /// Creates the virtual client's cluster group (by default the product's group for the cluster).
        /// </summary>
        public bool CreateClusterGroup(string groupName)
        {
            // The default name is built from ClusterConstants.Default_Cluster_Group_Name, with
            // AppFullName as {0} and clustername as {1}. Either way the result replaces
            // clusterServiceName for the resource calls that follow.
            clusterServiceName = string.IsNullOrEmpty(groupName) ? string.Format(ClusterConstants.Default_Cluster_Group_Name, ClusterConstants.AppFullName, clustername) : groupName;
            return clusterInterface.CreateClusterGroup(clustername, clusterServiceName);
        }

        /// <summary>
        /// Adds the client's IP address and its network name, which depends on it, to the client's group.
        /// </summary>
        public bool AddClusterResource(string clientNetworkName, string ipAddress, string netMask, IPAddressType ipAddressType)
        {
            clusterNetworkName = clientNetworkName;
            // For clientNetworkName "VC1" the resources are named "VC1 address resource" and "VC1
            // resource".
            ipResourceName = clientNetworkName + " address resource";
            networkResourceName = clientNetworkName + " resource";

            bool isIPv6 = ipAddressType == IPAddressType.IPv6;
            // The IP resource comes first, because the network name resource must depend on it. A
            // failure here returns before anything else is created.
            if (!clusterInterface.CreateClusterResource(clustername, ipResourceName, isIPv6 ? ClusterConstants.ipv6Address : ClusterConstants.ipAddress, clusterServiceName))
            {
                return false;
            }
            setClusterData(ipResourceName, new List<MSClusterParameters>
            {
                new MSClusterParameters("Address", ipAddress, "string"),
                isIPv6 ? new MSClusterParameters("PrefixLength", netMask, "int") : new MSClusterParameters("SubnetMask", netMask, "string"),
                new MSClusterParameters("Network", selectedClusterNetwork, "string")
            });

            // If this step fails, the IP resource created above stays in the group.
            if (!clusterInterface.CreateClusterResource(clustername, networkResourceName, "Network Name", clusterServiceName))
            {
                return false;
            }
            setClusterData(networkResourceName, new List<MSClusterParameters>
            {
                new MSClusterParameters("Name", clientNetworkName, "string"),
                new MSClusterParameters("DnsName", clientNetworkName, "string")
            });
            // Makes the network name depend on the IP address, so the cluster brings the address
            // online before the name.
            return clusterInterface.SetClusterResourceDependency(networkResourceName, ipResourceName, clustername);
        }
        #endregion

        #region Removal
        /// <summary>
        /// Reads the virtual client's resources from its cluster group.
        /// </summary>
        public void GetClusterResourceInfo(string groupName)
        {
            // The group name is kept so that DeregisterFromAvServer and RemoveClusterGroup address
            // the same group.
            clusterServiceName = groupName;
            Collection<PSObject> resources;
            clusterInterface.GetClusterResource(clustername, groupName, out resources);
            foreach (PSObject resource in resources)
            {
                string name = resource.Properties["Name"].Value.ToString();
                // When a type occurs more than once, the last resource of that type wins. Other
                // types are ignored, and names left by an earlier call remain when the group lacks
                // that type.
                switch (resource.Properties["ResourceType"].Value.ToString())
                {
                    case "Generic Service":
                        agentResourceName = name;
                        break;
                    case "Network Name":
                        networkResourceName = name;
                        break;
                    case "IP Address":
                    case "IPv6 Address":
                        ipResourceName = name;
                        break;
                }
            }
        }

        /// <summary>
        /// Uninitialises the virtual client's backup agent at the Garladex server.
        /// </summary>
        public bool DeregisterFromAvServer()
        {
            // Fails without calling the native code when GetClusterResourceInfo found no Generic
            // Service resource.
            if (string.IsNullOrEmpty(agentResourceName))
            {
                Logging.LogCreate().Error(string.Format("No backup agent resource was found in the cluster group '{0}'.", clusterServiceName));
                return false;
            }
            return uninitialize_agent(agentResourceName, clusterServiceName);
        }

        /// <summary>
        /// Deletes the backup agent resource and its service on the nodes.
        /// </summary>
        public void DeleteAvagentResource()
        {
            // The service name is read while the resource still exists, before it is removed
            // below.
            string serviceName = new ClusterDataProvider().GetPropertyValue(agentResourceName, "ServiceName");
            clusterInterface.RemoveClusterResource(clustername, agentResourceName);
            Cimv2DataProvider cimv2 = new Cimv2DataProvider();
            // Only nodes already in nodeNames are visited, so GetClusterNode must have run first.
            foreach (string node in nodeNames)
            {
                cimv2.DeleteServiceOnNode(node, serviceName);
            }
        }

        /// <summary>
        /// Deletes the client's network name and IP address resources.
        /// </summary>
        public void DeleteClusterResource()
        {
            // The network name goes before the IP address it depends on, the reverse of
            // AddClusterResource. Empty names are skipped.
            foreach (string resource in new[] { networkResourceName, ipResourceName }.Where(r => !string.IsNullOrEmpty(r)))
            {
                clusterInterface.RemoveClusterResource(clustername, resource);
            }
        }

        public void RemoveClusterGroup()
        {
            // Removes the group named in clusterServiceName, so the resources should be deleted
            // first.
            clusterInterface.RemoveClusterGroup(clustername, clusterServiceName);
        }
        #endregion

        #region Plug-in service of the nodes
        /// <summary>
        /// Sets the install and var directories from the node's Garladex base client.
        /// </summary>
        public void SetVarDir(string node)
        {
            string path = new Cimv2DataProvider().GetProductPath(node, ClusterConstants.baseClientName);
            // A trailing slash is added only when missing. For example "C:\Prog\X" gives
            // installPath "C:\Prog\X\" and vardir "C:\Prog\X\var". A null or empty path gives
            // vardir "var".
            installPath = string.IsNullOrEmpty(path) || path.EndsWith("\\") || path.EndsWith("/") ? path : path + "\\";
            vardir = installPath + "var";
        }

        public bool IsWin2012orNewer(string node)
        {
            Version version;
            // Version 6.2 is Windows Server 2012. "6.3.9600" gives true, "6.1.7601" gives false,
            // and text that does not parse gives false.
            return Version.TryParse(new Cimv2DataProvider().GetOSVersion(node), out version) && version >= new Version(6, 2);
        }

        public bool IsbaseClientInstalled(string node)
        {
            return new Cimv2DataProvider().IsProductInstalled(node, ClusterConstants.baseClientName);
        }

        public bool IsServiceInstalled(string node)
        {
            return Utility.DoesServiceExist(ClusterConstants.winClusterSvcName, node);
        }

        private string ServiceProgram
        {
            // Built from installPath, so it is "bin\" plus the service's file name relative to the
            // base client; SetVarDir must run first.
            get { return installPath + "bin\\" + ClusterConstants.winClusterSvcName + ClusterConstants.exeExtension; }
        }

        public bool RunRegAsm(string node)
        {
            // /codebase registers the assembly together with its file location.
            return Utility.RunRegAsm("\"" + ServiceProgram + "\" /codebase");
        }

        public bool UnRegisterAssembly(string node)
        {
            return Utility.RunRegAsm("\"" + ServiceProgram + "\" /unregister");
        }

        /// <summary>
        /// Installs the plug-in service: with InstallUtil, or over WMI.
        /// </summary>
        public bool InstallWinClusterSvc(string node, bool useInstallUtil)
        {
            // The WMI branch creates the service on the named node with Automatic start. The
            // InstallUtil branch hands the quoted program path to Utility.RunInstallUtil.
            if (useInstallUtil)
            {
                return Utility.RunInstallUtil("\"" + ServiceProgram + "\"");
            }
            return new Cimv2DataProvider().AddWindowsServiceOnNode(node, ClusterConstants.winClusterSvcName, ServiceProgram, ClusterConstants.winClusterSvcDisplayName, "Automatic");
        }

        public bool UnInstallWinClusterSvc(string node)
        {
            // /u tells InstallUtil to uninstall.
            return Utility.RunInstallUtil("/u \"" + ServiceProgram + "\"");
        }

        /// <summary>
        /// Removes the log files that the plug-in service writes in the var dir.
        /// </summary>
        public bool removeLogFiles(string node)
        {
            bool removed = true;
            // Both files are attempted even when the first deletion fails. A single failure makes
            // the result false.
            foreach (string logFile in new[] { ClusterConstants.winClusterSvcName + ClusterConstants.logExtension, ClusterConstants.hypervLogFileName })
            {
                try
                {
                    // TrimEnd avoids a doubled separator. For example vardir "C:\X\var\" gives
                    // "C:\X\var\" followed by the file name.
                    File.Delete(vardir.TrimEnd('\\') + "\\" + logFile);
                }
                catch (Exception ex)
                {
                    Logging.LogCreate().Error(string.Format("Unable to remove the file '{0}': {1}", logFile, ex.Message));
                    removed = false;
                }
            }
            return removed;
        }

        public bool ChangeServiceCredentials(string node)
        {
            return UserAuthentication.ValidateUser(node, ClusterConstants.winClusterSvcName);
        }

        public bool RestartHelperService(int timeoutInMilliseconds)
        {
            // The timeout is in milliseconds and is passed through unchanged.
            return Utility.RestartGarladexHelperService(ClusterConstants.winClusterSvcName, timeoutInMilliseconds);
        }
        #endregion
    }
}
