/*
 * Sets up a backup client on Windows nodes and clusters, and exposes its install and uninstall as
 * the PowerShell cmdlets Install-AvWindowsPluginService and Uninstall-AvWindowsPluginService.
 * virtualClientDAGConfig adds the --federated flag to avexvss.cmd and builds a Generic Service
 * cluster resource whose startup parameters carry the server, port, domain and var directory.
 * virtualClientProxyConfig takes its var directory either from an install path or from SetVarDir,
 * and forwards flag additions and removals to the Utility cmd-file helpers. The install cmdlet
 * checks the OS version, the base client and an existing service in that order before it registers
 * the assembly and installs the cluster service. The uninstall cmdlet removes the service,
 * unregisters the assembly and deletes files, each step running only after the previous one
 * succeeded.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.ServiceProcess;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Net;
using System.Net.Sockets;

using RENRILIO.FENDABEX.FileServer;
using RENRILIO.FENDABEX.WMI;
using RENRILIO.FENDABEX.WMI.MSCluster;
using RENRILIO.FENDABEX.WMI.Virtualization;
using RENRILIO.FENDABEX.Common;

using System.Xml.Serialization;
using System.Security;

namespace RENRILIO.Garladex.VirtualClientConfig
{
    /// <summary>
    /// Its cmd file is avexvss.cmd in vardir, and its agent runs as a cluster Generic Service
    /// resource.
    /// </summary>
    public class virtualClientDAGConfig : VirtualClientConfig
    {
        /// <summary>
        /// The same flag is written to the cmd file and passed in the agent's startup parameters.
        /// </summary>
        private static string flagFederated = "--federated";
        private static string cmdfilename = "avexvss.cmd";

        public  virtualClientDAGConfig(string vardir, string garladexServerName): base(vardir, garladexServerName)
        {
        }

       
        public override Boolean createCmdFile()
        {
            // Adds --federated with no blank line before it; succeeds also when the file already
            // holds it, and records failures in errorString.
            return Utility.AddFlagToCmdFile(flagFederated, cmdfilename, vardir, errorString, false);
        }

        /// <summary>
        /// Setup the clusre generic serivce for Garladex Snapshot on Exchange
        /// </summary>
        /// <param name="avamarportNumber">The port number on which the Avamarserver is running</param>
        /// <param name="garladexClientDomain">The Garladex client domain name</param>
        /// <returns>true if successfull, false otherwise </returns>
        public override Boolean configureAvagentService(int avamarportNumber,string garladexClientDomain)
        {
            // The resource name is the service resource prefix followed by the cluster name, and
            // every later property write and the dependency use this same name.
            string serviceResourceName = ClusterConstants.clusterServiceResourcePrefix + clustername;
            clusterInterface.CreateClusterResource(clustername, serviceResourceName, "Generic Service",
                clusterServiceName);
            
            // The Windows service that the resource controls is named with the service name prefix
            // followed by the cluster name.
            string localserviceName = ClusterConstants.clusterServiceNamePrefix + clustername;
            List<MSClusterParameters> newProps = new List<MSClusterParameters>();
            newProps.Add(new MSClusterParameters("ServiceName", localserviceName, "string"));
            // agentlocalport is the server port plus 2, so port 28001 gives 28003, and the log
            // file is avagent.log inside vardir.
            string startupParameters = "--service " + "--mcsaddr=" + garladexServerName +
                                " --mcsport=" + String.Format("{0}", avamarportNumber)
                                + " --agentlocalport=" + String.Format("{0}", (avamarportNumber + 2))
                                + " --netbind=" + "."                               
                                + " --dpndomain=" + garladexClientDomain
                                + " --vardir=" + vardir 
                                + " --logfile=" + vardir + "\\avagent.log"
                                + " --pin_include=" + "windows.pin,avexvss.pin"
                                + " --hostname=" + clusterNetworkName                               
                                       +" --disablegui=false"
                                       +" --federated ";

            newProps.Add(new MSClusterParameters("StartupParameters", startupParameters, "string"));

            // This first write sets ServiceName and StartupParameters.
            setClusterData(serviceResourceName, newProps);
           
            string resourceName = clusterNetworkName + " resource";
            // The dependency target is the network name resource, named after clusterNetworkName
            // with " resource" appended.
            clusterInterface.SetClusterResourceDependency(serviceResourceName, resourceName, clustername);

            // newProps still holds the first two entries, so the second write sets them again
            // together with UseNetworkName as the int 1.
            newProps.Add(new MSClusterParameters("UseNetworkName", String.Format("{0}", 1), "int"));
            setClusterData(serviceResourceName, newProps);

            // The group is started only after all properties and the dependency are set.
            clusterInterface.StartClusterGroup(clustername, clusterServiceName);

            return true;
        }    
        

    }
    /// <summary>
    /// Knows only its install path and var directory, and edits cmd files there through Utility.
    /// </summary>
    public class virtualClientProxyConfig : VirtualClientConfig
    {
        /// <summary>
        /// Sets no install path or var directory; both cmdlets call SetVarDir right after this
        /// constructor.
        /// </summary>
        public virtualClientProxyConfig()
        {
        }

        /// <summary>
        /// Example: "C:\client" becomes "C:\client\" with vardir "C:\client\var"; vardir gets no
        /// trailing backslash because the Utility helpers add one.
        /// </summary>
        public  virtualClientProxyConfig(string installPath)
        {
            if (!installPath.EndsWith("\\"))
            {
                this.installPath = installPath + "\\";
            }
            else
            {
                this.installPath = installPath;
            }

            vardir = this.installPath + "var";

        }


        public override Boolean createCmdFile()
        {
            return base.createCmdFile();

        }

        /// <summary>
        /// Adds a flag to any named cmd file in vardir with no blank line before it.
        /// </summary>
        public override Boolean createCmdFile(String flag, String filename)
        {
            return Utility.AddFlagToCmdFile(flag, filename, vardir, errorString, false);
        }


        /// <summary>
        /// Like the two-argument form, but onNewLine true writes a blank line before the flag.
        /// </summary>
        public override Boolean createCmdFile(String flag, String filename, Boolean onNewLine)
        {
            return Utility.AddFlagToCmdFile(flag, filename, vardir, errorString, onNewLine);
        }

        public Boolean removeFlagFromCmdFile(string flag, string fileName)
        {
            // Removes every line containing the flag, ignoring case, and returns false if the file
            // is missing.
            return Utility.RemoveFlagFromCmdFile(flag, fileName, vardir);
        }


    }


    [Cmdlet(VerbsLifecycle.Install, "AvWindowsPluginService")]
    public class InstallWinPluginService : Cmdlet
    {
        /// <summary>
        /// Optional; a missing or empty value is replaced with this machine's host name.
        /// </summary>
        [Parameter(Position = 0, Mandatory = false)]
        [ValidateNotNull]
        public string NodeName { get; set; }
        

        private const string msgConfigure = "Configuring RENRILIO Backup Configuration";
        private VirtualClientConfig proxyclient;

        /// <summary>
        /// A failed check writes a non-terminating error and skips installation, while a failed
        /// registration or service install throws and the catch turns it into an error record.
        /// </summary>
        protected override void ProcessRecord()
        {
            Logging.LogCreate().Info("Entering Install-AvWindowsPluginService");
            
            try
            {

                WriteProgress(new ProgressRecord(1, msgConfigure, "Validating Parameters"));

                if (NodeName == null || NodeName == String.Empty)
                    NodeName = Dns.GetHostName();

                proxyclient = new virtualClientProxyConfig();
                // The parameterless constructor sets no var directory, so it is derived from the
                // node here.
                proxyclient.SetVarDir(NodeName);

                WriteProgress(new ProgressRecord(1, msgConfigure, "Verifying Installed components"));                

                if(!proxyclient.IsWin2012orNewer(NodeName))
                {
                    string errMsg = String.Format("{0} is not running Windows Server 2012 or newer", NodeName);
                    
                    Logging.LogCreate().Error(errMsg);

                    WriteError(new ErrorRecord(new ArgumentException("Invalid OS VERSION "
                        ), errMsg, ErrorCategory.InvalidArgument, NodeName));
                }

                else if (!proxyclient.IsbaseClientInstalled(NodeName))
                {

                    string errMsg = String.Format("{0} doesn't have the base client installed", NodeName);

                    Logging.LogCreate().Error(errMsg);

                    WriteError(new ErrorRecord(new ArgumentException("Invalid configuration "), errMsg, ErrorCategory.ResourceUnavailable,
                        NodeName));

                }

                else if (!proxyclient.IsServiceInstalled(NodeName))
                {

                    WriteProgress(new ProgressRecord(1, msgConfigure, "Installing Service"));
                    // Assembly registration must succeed before the service is installed; a false
                    // result throws to the catch below.
                    bool returnStatus = proxyclient.RunRegAsm(NodeName);


                    if (returnStatus == false)
                    {
                        string errMsg = String.Format("Failed to Register Assmebly on {0}", NodeName);
                        Logging.LogCreate().Error(errMsg);
                        throw new System.Exception(errMsg);
                    }

                    returnStatus = proxyclient.InstallWinClusterSvc(NodeName, true);

                    if (returnStatus == false)
                    {
                        string errMsg = String.Format("Failed to install Wincluster Service on {0}", NodeName);
                        Logging.LogCreate().Error(errMsg);

                        throw new System.Exception(errMsg);
                    }
                    Logging.LogCreate().Info(String.Format("Proxy configuration completed successfully on Node {0}", NodeName));

                }else
                {
                    
                    // An already installed service ends the cmdlet with no changes and no error.
                    Logging.LogCreate().Info("Garladex Windows Service is already installed and configured");
                }

            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(String.Format("New-AvProxyClient " +
                    "failed to configure the, Windows returned the following error {0}", ex.Message));
                WriteError(new ErrorRecord(ex, "Install-AvWindowsPluginService", ErrorCategory.InvalidResult, NodeName));
            }
            // Runs after both success and the catch, since the catch does not rethrow.
            Logging.CloseLog();

        }


    }

    [Cmdlet(VerbsLifecycle.Uninstall, "AvWindowsPluginService")]
    public class UninstallWinPluginService : Cmdlet
    {
        [ValidateNotNull]
        [Parameter(Position = 0, Mandatory = false)]
        public string NodeName { get; set; }

        /// <summary>
        /// When given, the var directory is built from this path instead of from the node name.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNull]
        public string Installpath { get; set; }

        private VirtualClientConfig proxyclient;
      


        protected override void ProcessRecord()
        {
            if (NodeName == null || NodeName == String.Empty)
                NodeName = Dns.GetHostName();
           

            WriteProgress(new ProgressRecord(1, "Uninstalling  RENRILIO Backup Configuration", "Perfoming uninstall operation"));


            if (Installpath != null && Installpath != String.Empty)
            {

                proxyclient = new virtualClientProxyConfig(Installpath);
            }
            else
            {
                proxyclient = new virtualClientProxyConfig();
                proxyclient.SetVarDir(NodeName);
            }

            // Steps run in order and stop at the first failure, which is written as an error
            // record and skips the later steps.
            bool returnStatus = proxyclient.UnInstallWinClusterSvc(NodeName);

            if (returnStatus == false)
            {
                string errMsg = String.Format("Failed to uninstall Wincluster Service on {0}", NodeName);
                Logging.LogCreate().Error(errMsg);
                WriteError(new ErrorRecord(new ArgumentException("Uninstall failed"), errMsg, ErrorCategory.InvalidResult, NodeName));
            }
            else
            {

                returnStatus = proxyclient.UnRegisterAssembly(NodeName);

                if (returnStatus == false)
                {
                    string errMsg = String.Format("Failed to Unregister Assembly on {0}", NodeName);
                    Logging.LogCreate().Error(errMsg);
                    WriteError(new ErrorRecord(new ArgumentException("Unregister failed"), errMsg, ErrorCategory.InvalidResult, NodeName));

                }
                else
                {
                    returnStatus = proxyclient.removeLogFiles(NodeName);

                    if (returnStatus == false)
                    {
                        string errMsg = String.Format("Failed to remove  files installed by '{0} on {1}", ClusterConstants.winClusterSvcName,
                            NodeName);
                        Logging.LogCreate().Error(errMsg);
                        WriteError(new ErrorRecord(new ArgumentException("File deletion failed"), errMsg, ErrorCategory.InvalidResult, NodeName));
                    }

                }


            }

            Logging.CloseLog();


        }
       

    }

    /// <summary>
    /// Unknown is 0, so an unset variable of this type reads as Unknown.
    /// </summary>
    public enum IPAddressType
    {
        Unknown = 0,    // Invalid, unknown, or intentionally left uninitialized 
        IPv4 = 1,       // The IP address is an IPv4 address 
        IPv6 = 2        // The IP address is an IPv6 address
    };


   
}
