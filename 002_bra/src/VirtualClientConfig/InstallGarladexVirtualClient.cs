/*
 * Implements New-AvVirtualClient, which sets up a virtual backup client on a Windows cluster.
 * ProcessRecord runs a fixed chain of checks on the client IP, net mask, server port, server
 * address, var directory, plug-in and client network name, and the first one that fails writes a
 * single error and stops. The checks share state: validateIpAddress records the address family in
 * the static ipAddrType, which validateNetMask and the later resource call read. validatePlugin
 * builds the plug-in specific VirtualClientConfig from Vardir and the server name chosen by
 * checkGarladexIpAddress. With all checks passed, it validates the cluster network, writes command
 * files, creates the agent service on the nodes, a cluster group and an IP resource, then
 * registers the agent with the server.
 */
using System;
using System.Management.Automation;
using System.Net;
using RENRILIO.FENDABEX.Common;
using System.IO;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace RENRILIO.Garladex.VirtualClientConfig
{
    [Cmdlet(VerbsCommon.New, "AvVirtualClient")]
    public class InstallGarladexVirtualClient : Cmdlet
    {
        #region Input Parameters
        /// <summary>
        /// Garladex Virtual Client IP Address
        /// </summary>
        [ValidateNotNull,Parameter(Position = 0, Mandatory = true)]
        public string IpAddress { get; set; }
        /// <summary>
        /// Garladex Virtual Client Net Mask
        /// </summary>
        [ ValidateNotNull, Parameter( Position = 1, Mandatory = true)]
        public string NetMask { get; set; }
        /// <summary>
        /// Garladex Virtual Client - VarDir
        /// </summary>
        [ValidateNotNull,  Parameter(Position = 2, Mandatory = true)]
        public string Vardir { get; set; }
        /// <summary>
        /// Garladex plugin name
        /// </summary>
        [ValidateNotNull, Parameter(Position = 3, Mandatory = true)]
        public string PluginName { get; set; }
        
        /// <summary>
        /// Garladex Server Ip Address
        /// </summary>
        [ValidateNotNull,Parameter( Mandatory = false)]
        public string GarladexServerIpAddress {  get;  set;}
        /// <summary>
        /// Garladex Server's DNS address 
        /// </summary>
        [ValidateNotNull,Parameter( Mandatory = false)]
        public string GarladexServerDnsAddress { get; set;}
        /// <summary>
        /// Cluster Name
        /// </summary>
        [ValidateNotNull, Parameter(Mandatory = false)]
        public string ClusterName { get; set; }
        /// <summary>
        /// Cluster Group Name 
        /// </summary>
        [ ValidateNotNull, Parameter( Mandatory = false)]
        public string ClusterGroup { get; set; }
        /// <summary>
        /// Garladex Virtual Client Name
        /// </summary>
        [ ValidateNotNull, Parameter(Mandatory = false)]
        public string ClientNetworkName { get; set; }
        /// <summary>
        /// Cluster Network Name 
        /// </summary>
        [ValidateNotNull,Parameter( Position = 4, Mandatory = false)]
        public string ClusterNetworkName { get; set; }
        /// <summary>
        /// Garladex Server's Port Number where this plugin should be registered
        /// </summary>
        [ValidateNotNull,Parameter(Mandatory =  false)]
        public int GarladexServerPortNumber { get; set; }
        /// <summary>
        /// Garladex Client Domain Name
        /// </summary>

        [ValidateNotNull, Parameter(Mandatory = false)]
        public string GarladexClientDomain { get; set; }
        #endregion


        /// <summary>
        /// Activity titles for WriteProgress: the first covers parameter validation, the second the
        /// cluster configuration steps.
        /// </summary>
        const string msgConfigure = "Configuring RENRILIO Backup Configuration";
        const string msgConfigureClient = "Configuring RENRILIO Virtual Client";
        private string commandName = "New-avvirtualClient";
        /// <summary>
        /// Stays null until validatePlugin assigns the plug-in specific subclass, so every call on
        /// it must come after that check in the chain.
        /// </summary>
        private VirtualClientConfig virtualclient;
        /// <summary>
        /// Set by checkGarladexIpAddress from the server IP or, failing that, the DNS name, and
        /// passed to the configuration constructor in validatePlugin.
        /// </summary>
        private string garladexServerName;
        /// <summary>
        /// Static, so it holds the family left by the most recent validateIpAddress call. It starts
        /// as IPv4 and ends up naming the family of the client address and mask that
        /// AddClusterResource receives.
        /// </summary>
        private static IPAddressType ipAddrType = IPAddressType.IPv4;

        protected override void ProcessRecord()
        {
            try
            {
                Logging.LogCreate().Info("Entering " + commandName);

                // The checks run in this order because later ones depend on side effects of
                // earlier ones. The IP check sets ipAddrType for the mask check, and the server
                // address check sets garladexServerName before validatePlugin uses it.
                WriteProgress(new ProgressRecord(1, msgConfigure, "Validating Parameters"));
                //Validate the inputs 
                if (!validateIpAddress(IpAddress))
                {
                    Logging.LogCreate().Error(string.Format("Invalid IP Address : {0} ", IpAddress));
                    string errorMsg = ("Invalid IP Address Field " + IpAddress);
                    ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("IPAddress"), errorMsg, ErrorCategory.InvalidArgument, IpAddress);
                    WriteError(errorRecord);
                }
                else if (!validateNetMask())
                {
                    Logging.LogCreate().Error(string.Format("Invalid Netmask Field : {0} ", NetMask));
                    string errorMsg = ("Invalid Netmask Field " + NetMask);
                    ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("Net Mask"), errorMsg, ErrorCategory.InvalidArgument, NetMask);
                    WriteError(errorRecord);
                }
                else if (GarladexServerPortNumber != 0 && !validatePortNum(GarladexServerPortNumber))
                {
                    // Reached only for a nonzero port outside the accepted range. A port of 0
                    // counts as not given and is replaced by 28001 just before registration.
                    Logging.LogCreate().Error(string.Format("Invalid port number : {0} ", GarladexServerPortNumber));
                    string errorMsg = "Invalid port number" + GarladexServerPortNumber;
                    ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("Invalid port number"), errorMsg, ErrorCategory.InvalidArgument, GarladexServerPortNumber);
                    WriteError(errorRecord);
                }
                else if (!checkGarladexIpAddress())
                {
                    // Fails when neither a server IP nor a DNS name was given, or when the given
                    // IP does not parse.
                    Logging.LogCreate().Error(string.Format("Invalid Garladex Server IP Address : {0} ", GarladexServerIpAddress));
                    string errorMsg = ("Invalid Garladex Server IP Address ");
                    ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("serverName"), errorMsg, ErrorCategory.InvalidArgument, GarladexServerIpAddress);
                    WriteError(errorRecord);
                }
                else if (!validateVarDir( Vardir,PluginName ))
                {

                    // Reached when the var directory check or its creation fails inside
                    // validateVarDir.
                    Logging.LogCreate().Error(string.Format("Invalid var directory path : {0} ", Vardir));
                    string errorMsg = ("Invalid var directory path. Please check the path is in SMB share and 'cid.bin' does not already exist.");
                    ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("vardir path"), errorMsg, ErrorCategory.InvalidArgument, Vardir);
                    WriteError(errorRecord);
                }

                else if (!validatePlugin(PluginName))
                {
                    // Plug-in names are compared exactly, so only the two lower-case names handled
                    // in validatePlugin pass.
                    Logging.LogCreate().Error(string.Format("Invalid Plugin: {0} ", PluginName));
                    string errorMsg = ("Invalid Plugin");
                    ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("plugin name"), errorMsg, ErrorCategory.InvalidArgument, PluginName);
                    WriteError(errorRecord);
                }
                else if (!validateClientName(ClientNetworkName))
                {
                    // A null ClientNetworkName also lands here, so the name is required in
                    // practice even though the parameter is optional.
                    Logging.LogCreate().Error(string.Format("Invalid Client Network Name: {0} ", ClientNetworkName));
                    string errorMsg = ("Invalid Client Network Name");
                    ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("plugin name"), errorMsg, ErrorCategory.InvalidArgument, ClientNetworkName);
                    WriteError(errorRecord);
                }
                else
                {
                    // First use of virtualclient, which validatePlugin assigned in the chain
                    // above.
                    if (!virtualclient.ValidateClusterNetwork(ClusterNetworkName, ClusterName))
                    {
                        Logging.LogCreate().Error(string.Format("Invalid ClusterNetwork: {0} ", ClusterNetworkName));
                        string errorMsg = ("Invalid Cluster Network");
                        string clusterNetwork = "\r\nAvailable Cluster Networks: ";
                        // When the network is unknown, the networks the helper collected are
                        // printed to the console so the user can pick a valid one.
                        foreach (PSObject network in virtualclient.clusterNetworks)
                        {
                            clusterNetwork += " " + network.ToString();
                        }
                        Console.WriteLine(clusterNetwork);
                        ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("Cluster Network Name"), errorMsg, ErrorCategory.InvalidData, ClusterNetworkName);
                        WriteError(errorRecord);
                        
                    }
                    else
                    {


                        Logging.LogCreate().Info("Creating command file ");

                            WriteProgress(new ProgressRecord(1, msgConfigureClient, "Creating command files for plugin"));
                            //Create all the command files.

                            if (!virtualclient.createCmdFile())
                            {
                                Logging.LogCreate().Error(string.Format("Failed to create command file in location {0} ", Vardir));
                                
                                ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("Create Command File"), virtualclient.errorString.ToString(), ErrorCategory.InvalidData, ClusterNetworkName);
                                WriteError(errorRecord );
                                // Closed here because this early return skips the CloseLog call at
                                // the end of the method.
                                Logging.CloseLog();
                                return;
                            }


                            
                            //Get cluster name and node names
                            WriteProgress(new ProgressRecord(1, msgConfigureClient, "Verifying the cluster name"));
                            // Unlike the steps below, a failure here writes an error without
                            // throwing, and none of the following steps run.
                            if (!virtualclient.GetClusterName(ClusterName))
                            {
                                string errorMsg = "Unable to get cluster information";

                                Logging.LogCreate().Error(string.Format(errorMsg));
                                ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("cluster Group name"), errorMsg, ErrorCategory.ObjectNotFound, "");
                                WriteError(errorRecord);
                            }
                            else
                            {
                                //Create Avagent on all cluster nodes
                                WriteProgress(new ProgressRecord(1, msgConfigureClient, "Creating Avagent service on the cluster nodes"));
                                Logging.LogCreate().Info(string.Format("Creating Avagent service on the cluster nodes"));

                                // From here on, each step throws on failure, so the catch block
                                // reports it and the remaining steps are skipped.
                                if (!virtualclient.CreateAvagentServiceOnNode())
                                {
                                    throw new Exception("Failed to add the windows service.");
                                }
                                //
                                //Create a cluster group
                                //
                                WriteProgress(new ProgressRecord(1, msgConfigureClient, "Creating new cluster group to the cluster "));
                                Logging.LogCreate().Info(string.Format("Creating new cluster group to the cluster"));

                                if (!virtualclient.CreateClusterGroup(ClusterGroup))
                                {
                                    throw new Exception(string.Format("Failed to create the cluster group- {0}", ClusterGroup));
                                }

                                //
                                //Create Cluster Resource
                                //
                                WriteProgress(new ProgressRecord(1, msgConfigureClient, "Creating new cluster resource by IP Address"));
                                Logging.LogCreate().Info(string.Format("Creating new cluster resource by IP Address : {0}", IpAddress));
                                // ipAddrType here is IPv4 when the client address and mask are
                                // IPv4, or IPv6 when the client address is IPv6, because the IPv6
                                // mask check leaves it unchanged.
                                if (!virtualclient.AddClusterResource(ClientNetworkName, IpAddress, NetMask, ipAddrType))
                                {
                                    throw new Exception(string.Format("Failed to add the cluster resource- {0}", ClientNetworkName));
                                }

                                //
                                //Create ressources 
                                //
                                WriteProgress(new ProgressRecord(1, msgConfigureClient, "Creating new cluster resource for Avagent Service"));
                                Logging.LogCreate().Info(string.Format("Creating new cluster resource for Avagent Service"));

                                // Defaults are applied only now, after the port check has run. An
                                // omitted domain becomes "clients" and an omitted port becomes
                                // 28001.
                                if (GarladexClientDomain == null)
                                {
                                    GarladexClientDomain = "clients";
                                }
                                if (GarladexServerPortNumber == 0)
                                {
                                    GarladexServerPortNumber = 28001;
                                }
                                if (!virtualclient.configureAvagentService(GarladexServerPortNumber, GarladexClientDomain))
                                {
                                    throw new Exception("Failed to register with garladex server.");
                                }

                                // Shown only after every configuration step has succeeded.
                                virtualclient.DisplayClusterGroup();
                            }
                    }
                 }
            }
                catch (Exception ex)
                {
                    Logging.LogCreate().Error(string.Format("{0} failed : {1}", commandName, ex.Message));
                    // Every failure is wrapped in a new ArgumentException, and the original
                    // message goes into the record's target object, so callers find the cause
                    // there rather than in the exception.
                    ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("Failed"), commandName + " failed", ErrorCategory.ObjectNotFound, ex.Message);
                    WriteError(errorRecord);
                }
                // Runs on both the normal and the failed path; only the command file failure
                // returns earlier.
                Logging.CloseLog();
        }

        private bool checkGarladexIpAddress()
        {
                bool bRetValue = false; 
          

                if ((GarladexServerIpAddress == null) && (GarladexServerDnsAddress == null))
                {
                    return bRetValue;
                }

                if (GarladexServerIpAddress != null)
                {
                    // validateIpAddress overwrites the shared ipAddrType, so the client's family
                    // is saved and restored here. Otherwise a server address of another family
                    // would change the family later passed to AddClusterResource.
                    IPAddressType clientAddressType = ipAddrType;
                    bRetValue = validateIpAddress(GarladexServerIpAddress);
                    ipAddrType = clientAddressType;
                    garladexServerName = GarladexServerIpAddress;
                }
                else
                {
                    garladexServerName = GarladexServerDnsAddress ;
                    bRetValue = true;
                }

            return bRetValue;
        }
        /// <summary>
        /// Returns true when the var directory is usable, creating it if needed. For hypervvss, the
        /// shared helper checks the path and reports through result; any other plug-in only tests
        /// whether the directory exists. A missing directory is created and then rechecked, unless
        /// the hypervvss check has already failed. Exceptions, for example from directory creation,
        /// are logged and yield false.
        /// </summary>
        private bool validateVarDir(string vardir,string PluginName)
        {
            bool retValue = true;
            ReturnValues result = ReturnValues.defaultReturn;

            try
            {
                if (vardir.Length > 0)
                {
                    if (PluginName == "hypervvss")
                    {
                        VirtualClientUtility virtualClientUtility = new VirtualClientUtility();
                        // result is passed by ref and is the only way this method learns whether
                        // the directory already exists on this path.
                        if (!virtualClientUtility.ValidateSMBFederatedVar(vardir, ref result))
                        {
                            retValue = false;
                        }

                    }
                    else
                    {
                        if (Directory.Exists(vardir))
                        {
                            result = ReturnValues.directoryExist;
                        }
                    }

                    // Example: a plain path that does not exist leaves result at defaultReturn, so
                    // the directory is created and its existence afterwards decides the return
                    // value.
                    if (result != ReturnValues.directoryExist)
                    {
                        
                        if (retValue == true)
                        {
                            Logging.LogCreate().Info("Var directory not found. Creating new Var directory " + vardir);

                            Directory.CreateDirectory(vardir);
                            retValue = Directory.Exists(vardir);

                            if (!retValue)
                            {
                                Logging.LogCreate().Error("Unable to create var directory " + vardir);
                            }
                        }
                    }
                }
                else
                {
                    Logging.LogCreate().Error("Invalid var directory name specified");
                }


            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error("Unable to validate Var dir due to the following error : " + ex.Message);
                retValue = false;
            }
            return retValue;
        }

        /// <summary>
        /// The lower bound is exclusive and the upper bound inclusive.
        /// </summary>
        private bool validatePortNum(int portnumber)
        {
            if ( (portnumber > ClusterConstants.Min_Port_Number) && (portnumber <= ClusterConstants.Max_Port_Number))
            {
                return true;
            }
            return false;
        }

        private bool validateNetMask()
        {
            bool result = false;

            if (ipAddrType == IPAddressType.IPv4)
            {
                // validateIpAddress sets ipAddrType to the mask's own family
                result = validateIpAddress(NetMask) && ipAddrType == IPAddressType.IPv4;
            }
            else if (ipAddrType == IPAddressType.IPv6)
            {
                int mask = -1;

                try
                {
                    if (int.TryParse(NetMask,out mask))
                    {
                        if (mask >= ClusterConstants.Min_Subnet_Prefix_Length && mask <= ClusterConstants.Max_Subnet_Prefix_Length)
                        {
                            result = true;
                        }
                    }
                }
                catch(Exception  ex)
                {
                    Logging.LogCreate().Error(string.Format("Failed to parse the Net Mask '{0}' : Exception '{1}'", NetMask, ex.Message));
                }
            }
            else
            {
                // Reached for any other family, such as Unknown.
                Logging.LogCreate().Error(string.Format("Cannot validate the Net Mask: Validate the IP address."));
                result = false;
            }

            return result;
        }


        /// <summary>
        /// Accepts a client network name that is non-empty, short enough, matches the FQDN pattern
        /// and does not already answer a ping. Length is measured on the part before the first dot;
        /// a name without a dot, or one starting with a dot, is measured whole. Example: in
        /// 'vc01.corp.local' the host part has length 4, which is compared against
        /// Max_Agent_Name_Length and Max_Agent_FQDN_Length.
        /// </summary>
        protected virtual bool validateClientName(string agentName)
        {
            bool retValue = false;
            int domainPos = agentName == null ? -1 : agentName.IndexOf('.');

            if (domainPos <= 0)
            {
                domainPos = agentName == null ? 0 : agentName.Length;
            }
            if (string.IsNullOrEmpty(agentName) || (domainPos > ClusterConstants.Max_Agent_FQDN_Length))
            {
                Logging.LogCreate().Error(string.Format("The client network name '{0}' is invalid", agentName));
                retValue = false;
            }
            else if (domainPos > ClusterConstants.Max_Agent_Name_Length && domainPos <= ClusterConstants.Max_Agent_FQDN_Length)
            {
                // A host part longer than the plain name limit but within the FQDN limit is also
                // rejected, though it is logged only as a warning.
                Logging.LogCreate().Warn(string.Format("The client network name '{0}' is invalid", agentName));
                retValue = false;
            }
            else
            {
                try
                {
                    //check for FQDN
                    if (Regex.IsMatch(agentName, ClusterConstants.regexFQDN))
                    {
                        try
                        {
                            using Ping pingSender = new Ping();
                            // A reply within one second means some host already uses the name, so
                            // it is rejected. A timeout or any other status means the name is
                            // free.
                            PingReply reply = pingSender.Send(agentName, 1000);
                            if (reply.Status != IPStatus.Success)
                            {
                                //no host with that name
                                retValue = true;
                            }
                            else
                            {
                                //host with that name already exists
                                retValue = false;
                                Logging.LogCreate().Error(string.Format("The agent name '{0}' is duplicated with existing agent or FQDN names", agentName));
                            }
                        }
                        //catch exception incase ping isnt able to resolve the name i.e. no hosts with that name
                        catch (Exception )
                        {
                            // A name that cannot be resolved throws here, and that counts as free.
                            retValue = true;
                        }
                    }
                    else
                    {
                        retValue = false;
                        Logging.LogCreate().Error(string.Format("Not a valid client name" ));
                    }
                }
                catch (Exception ex)
                {
                    Logging.LogCreate().Error(string.Format("Failed to validate the client name '{0}'- Exception '{1}'", agentName,ex.Message));
                    retValue = false;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Returns true for any string that parses as IPv4 or IPv6 and records its family in the
        /// static ipAddrType. Other families set Unknown and return false. An unparseable string
        /// returns false and leaves ipAddrType unchanged.
        /// </summary>
        private bool validateIpAddress(string ipAddr)
        {
            bool isValidIP = false;

            try
            {
                IPAddress addr;
                if (IPAddress.TryParse(ipAddr, out addr))
                {
                    if (addr.AddressFamily == AddressFamily.InterNetwork)
                    { 
                        isValidIP = true;
                        ipAddrType= IPAddressType.IPv4;
                    }
                    else if (addr.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        isValidIP = true;
                        ipAddrType = IPAddressType.IPv6;
                    }
                    else
                    {
                        ipAddrType = IPAddressType.Unknown;
                        isValidIP = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Failed to parse IP address or netmask '{0}' : Exception '{1}'", ipAddr, ex.Message));
                isValidIP = false;
            }

            return isValidIP;
        }


        private bool validateDnsName(string dnsName)
        {
            Regex r = new Regex(@"^(([a-zA-Z]|[a-zA-Z][a-zA-Z0-9\-]*[a-zA-Z0-9])\.)*([A-Za-z]|[A-Za-z][A-Za-z0-9\-]*[A-Za-z0-9])$");

            return r.IsMatch(dnsName);
        }

        /// <summary>
        /// Builds the plug-in specific configuration from Vardir and garladexServerName, so it must
        /// run after checkGarladexIpAddress. Any other name returns false and leaves virtualclient
        /// null.
        /// </summary>
        private bool validatePlugin(string pluginName)
        {
            bool result = false;
            if ( (pluginName == "hypervvss") )
            {
                result = true;
                virtualclient = new VirtualClientCsvConfig(Vardir, garladexServerName);
            }
            else if ( (pluginName == "avexvss"))
            {
                virtualclient = new virtualClientDAGConfig(Vardir, garladexServerName);
                result = true;
            }

            return result;
        }
    }
}
