using System;
using System.Collections.Generic;
using System.Text;

using RENRILIO.FENDABEX.Common;
using RENRILIO.FENDABEX.WMI.MSCluster;

namespace RENRILIO.Garladex.VirtualClientConfig
{
    /// <summary>
    /// The virtual client of the Hyper-V VSS plug-in, which backs up the virtual machines of the cluster
    /// shared volumes through a federated agent.
    /// </summary>
    public class VirtualClientCsvConfig : VirtualClientConfig
    {
        private static string pinFile = "avhypervvss" + ClusterConstants.pinExtension;

        /// <summary>
        /// Seconds to wait for the agent to register once its group is started.
        /// </summary>
        private const int registrationTimeout = 60;

        public VirtualClientCsvConfig(string vardir, string garladexServerName) : base(vardir, garladexServerName)
        {
        }

        /// <summary>
        /// Makes the plug-in federated and lets it browse the cluster shared volumes only.
        /// </summary>
        public override Boolean createCmdFile()
        {
            // The && short-circuits, so the CSV browse flag is written only if the federated flag
            // was written.
            return createCmdFile(ClusterConstants.federatedFlag, ClusterConstants.hypervCmdFileName) &&
                   createCmdFile(ClusterConstants.browseCSVflag, ClusterConstants.hypervCmdFileName);
        }

        /// <summary>
        /// Creates the agent's Generic Service resource in the client's group, depending on the client's
        /// network name, starts the group and waits for the agent to register.
        /// </summary>
        /// <param name="avamarportNumber">The port number of the Garladex server</param>
        /// <param name="garladexClientDomain">The Garladex client domain name</param>
        /// <returns>true if the agent registered, false otherwise</returns>
        public override Boolean configureAvagentService(int avamarportNumber, string garladexClientDomain)
        {
            string serviceResourceName = ClusterConstants.clusterServiceResourcePrefix + clustername;
            // The name must stay prefix plus cluster name, because GetVirtualClientResource looks
            // the agent up by it.
            if (!clusterInterface.CreateClusterResource(clustername, serviceResourceName, "Generic Service", clusterServiceName))
            {
                return false;
            }

            StringBuilder parameters = new StringBuilder(ClusterConstants.serviceParameter);
            parameters.Append(" " + ClusterConstants.mcsAddressParameter + garladexServerName);
            parameters.Append(" " + ClusterConstants.mcsPortParameter + avamarportNumber);
            // The agent's local port is the server port plus 2. For example, server port 28001
            // gives local port 28003.
            parameters.Append(" " + ClusterConstants.agentLocalPortParameter + (avamarportNumber + 2));
            parameters.Append(" " + ClusterConstants.netBindParameter + ".");
            parameters.Append(" " + ClusterConstants.dpnDomainParameter + garladexClientDomain);
            parameters.Append(" " + ClusterConstants.varDirParameter + vardir);
            parameters.Append(" " + ClusterConstants.logfileParameter + vardir + "\\" + ClusterConstants.avagentLogFile);
            // The plug-in's pin file is loaded in addition to windows.pin.
            parameters.Append(" " + ClusterConstants.pinIncludeParameter + "windows.pin," + pinFile);
            parameters.Append(" " + ClusterConstants.hostNameParameter + clusterNetworkName);
            parameters.Append(" " + ClusterConstants.federatedFlag);

            // ServiceName must match the service that CreateAvagentServiceOnNode installs on every
            // node under the same prefix plus cluster name.
            setClusterData(serviceResourceName, new List<MSClusterParameters>
            {
                new MSClusterParameters("ServiceName", ClusterConstants.clusterServiceNamePrefix + clustername, "string"),
                new MSClusterParameters("StartupParameters", parameters.ToString(), "string"),
                new MSClusterParameters("UseNetworkName", "1", "int")
            });

            // Requires AddClusterResource to have created the network name resource with the same
            // " resource" suffix. The group is started only after the dependency is set.
            if (!clusterInterface.SetClusterResourceDependency(serviceResourceName, clusterNetworkName + " resource", clustername) ||
                !clusterInterface.StartClusterGroup(clustername, clusterServiceName))
            {
                return false;
            }

            // Waits up to registrationTimeout (60) seconds. On failure the resources and the
            // running group are left in place.
            bool registered = VirtualClientUtility.CheckRegistration(vardir, registrationTimeout);
            if (!registered)
            {
                Logging.LogCreate().Error(string.Format("The virtual client '{0}' did not register with the Garladex server '{1}'.", clusterNetworkName, garladexServerName));
            }
            return registered;
        }
    }
}
