/*
 * Holds the option names used to start the agent, taken from ClusterConstants with their leading
 * dashes removed, plus a PIN file setting for one start request.
 */
using System;
using System.Management;
using System.Linq;
using RENRILIO.FENDABEX.Common;
using RENRILIO.FENDABEX.FileServer;

namespace RENRILIO.FENDABEX.WMI.MSCluster
{
    /// <summary>
    /// The Agent flags which are used to start an Garladex VM agent from client.
    /// </summary>
    class GarladexAgentFlags
    {
        /// <summary>
        /// Garladex flags used to start an Garladex VM agent from client.
        /// </summary>
        public static readonly string flagMcsAddr = ClusterConstants.mcsAddressParameter.TrimStart(new char[] { '-' });
        /// <summary>
        /// Like the address flag above, each flag is computed once when the class is first used.
        /// TrimStart removes every leading dash, so both "-x" and "--x" become "x".
        /// </summary>
        public static readonly string flagMcsPort = ClusterConstants.mcsPortParameter.TrimStart(new char[] { '-' });
        public static readonly string flagLocalPort = ClusterConstants.agentLocalPortParameter.TrimStart(new char[] { '-' });
        public static readonly string flagDpnDomain = ClusterConstants.dpnDomainParameter.TrimStart(new char[] { '-' });
        public static readonly string flagVarDir = ClusterConstants.varDirParameter.TrimStart(new char[] { '-' });
        public static readonly string flagSysDir = ClusterConstants.sysDirParameter.TrimStart(new char[] { '-' });
        public static readonly string flagHostName = ClusterConstants.hostNameParameter.TrimStart(new char[] { '-' });
        public static readonly string flagAgentBindIP = ClusterConstants.netBindParameter.TrimStart(new char[] { '-' });

        public string PinFile
        {
            get { return pinFile; }
            set { pinFile = value; }
        }
        /// <summary>
        /// The string.Empty initializer is always overwritten, because both constructors assign
        /// PinFile.
        /// </summary>
        private string pinFile = string.Empty;

        public GarladexAgentFlags()
        {
            // Without a PIN file, the not-available marker from ClusterConstants is stored instead
            // of an empty string.
            PinFile = ClusterConstants.NotAvailableStringConst;
        }

        public GarladexAgentFlags(string pinFile)
        {
            PinFile = pinFile;
        }
    }
}
