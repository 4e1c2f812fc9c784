using System.Management.Automation;
using System.Net;
using RENRILIO.FENDABEX.Common;


namespace RENRILIO.Garladex.VirtualClientConfig
{
    [Cmdlet(VerbsCommon.Set, "AvVirtualClient")]
    public class SetGarladexVirtualClient : Cmdlet
    {

        private VirtualClientConfig virtualclient = new VirtualClientConfig();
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
            
         }
    }
}
