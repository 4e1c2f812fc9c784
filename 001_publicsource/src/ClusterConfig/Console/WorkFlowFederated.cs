/*
 * Runs the console workflow for a federated cluster client. ValidateArgs parses the command line
 * and checks the arguments each operation needs. Execute then looks for a node already acting as
 * proxy, rebuilds the client settings and dispatches to Configure, ConfigureProxy, Remove or View.
 * Configure writes plugin and avtar cmd files, installs the agent service on the nodes, creates
 * the cluster group with its network and agent resources, and can start and register the agent,
 * undoing stages through InstallCleanup on failure. ConfigureProxy and the IP-less removal only
 * add or strip flag lines in one node's plugin cmd file, and Execute turns each false result into
 * an exception.
 */
using RENRILIO.FENDABEX.ClusterConfig.Console.Resources;
using RENRILIO.FENDABEX.Common;
using RENRILIO.FENDABEX.WMI.CIMv2;
using RENRILIO.FENDABEX.WMI.MSCluster;
using System;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace RENRILIO.FENDABEX.ClusterConfig.Console
{
    /// <summary>
    /// Federated variant of WorkFlowBase. It overrides argument validation, Init, Execute, the
    /// summary and the agent service parameters. Between its steps it passes state through
    /// inherited members such as InstallPath, ProxyNodeExisting, ProxyNodeSelected and
    /// AgentParameters.
    /// </summary>
    class WorkFlowFederated : WorkFlowBase
    {
        /// <summary>
        /// Holds the plugin's client settings cast to FederatedClientSettings. Init and Execute
        /// reassign it from CurrentPlugIn. The install and uninstall steps read the cluster group,
        /// agent name, IP, mask, selected network and cluster var directory from it.
        /// </summary>
        private FederatedClientSettings clientSettings;
        internal FederatedClientSettings ClientSettings
        {
            get { return clientSettings; }
            set { clientSettings = value; }
        }

        /// <summary>
        /// Passes the raw arguments to the base class and also keeps them in args, which Parse
        /// reads during ValidateArgs.
        /// </summary>
        internal WorkFlowFederated(string[] tempArgs): base(tempArgs)
        {
            args = tempArgs;
        }

        internal override void ValidateArgs()
        {
            // Parse has to run first, because every check below depends on operation, which it
            // fills from the command line.
            Parse(); 

            // Unknown means no operation was recognized. It is logged and rejected as an
            // ArgumentException before any required-argument check runs.
            if (operation == ConfigFlags.OpTypes.Unknown)
            {
                Program.Logger.Error(Resource1.Error_OperationNameNotSpecified);
                throw new ArgumentException(Resource1.Error_OperationNameNotSpecified);
            }

            // AddNode is a valid ConfigFlags operation, but this workflow rejects it with a
            // general Exception whose message names the operation.
            if (operation == ConfigFlags.OpTypes.AddNode)
            {
                string error = string.Format(
                    Resource1.Error_InvalidForPluginOperation, ConfigFlags.OpTypes.AddNode.ToString());
                throw new Exception(error);
            }
              
           
            // Operation specific arg validation
            PopulateReqArgsList();
            // FindMissingArgs compares the parsed flags against reqArgs, so PopulateReqArgsList
            // must fill that list first. An operation without a case in the switch adds nothing
            // and therefore requires nothing.
            FindMissingArgs();            
        }

        //populates the required args based on the operation
        private void PopulateReqArgsList()
        {
            Program.Logger.Debug("==>WorkFlowFederated::PopulateReqArgsList");
            // Each case appends to reqArgs. Configure needs the most, including the MCS address,
            // var and system directories, client IP and the system-user flag. ConfigureProxy adds
            // only ProxyNode, and InstallIPLess relies on that flag being present when it looks it
            // up again.
            switch (operation)
            {
                case ConfigFlags.OpTypes.Configure:
                    reqArgs.Add(ConfigFlags.ArgType.Plugin);
                    reqArgs.Add(ConfigFlags.ArgType.Operation);
                    reqArgs.Add(ConfigFlags.ArgType.MCSAddr);
                    reqArgs.Add(ConfigFlags.ArgType.VarDir);
                    reqArgs.Add(ConfigFlags.ArgType.SysDir);
                    reqArgs.Add(ConfigFlags.ArgType.DagClientIP);
                    reqArgs.Add(ConfigFlags.ArgType.UseSystemUser);
                    break;

                case ConfigFlags.OpTypes.ConfigureProxy:
                    reqArgs.Add(ConfigFlags.ArgType.Plugin);
                    reqArgs.Add(ConfigFlags.ArgType.Operation);
                    reqArgs.Add(ConfigFlags.ArgType.ProxyNode);
                    break;

                case ConfigFlags.OpTypes.View:
                    reqArgs.Add(ConfigFlags.ArgType.Plugin);
                    reqArgs.Add(ConfigFlags.ArgType.Operation);
                    break;

                case ConfigFlags.OpTypes.Remove:
                    reqArgs.Add(ConfigFlags.ArgType.Plugin);
                    reqArgs.Add(ConfigFlags.ArgType.Operation);
                    break;
            }
            Program.Logger.Debug("<==WorkFlowFederated::PopulateReqArgsList");
        }

        //Initializes the plugin object
        internal override void Init()
        {
            // base.Init prepares CurrentPlugIn before its settings are read. The cast throws
            // InvalidCastException if the plugin returns a settings object of another type.
            base.Init();
            ClientSettings = (FederatedClientSettings)CurrentPlugIn.GetClientSettings();
        }

        //Executes the main operations.
        internal override void Execute()
        {
            // The order matters here. GetProxyNodeDetails needs ClusterNodes to find the requested
            // and the existing proxy nodes, and ConstructClientSettings must rebuild the settings
            // before they are read back.
            ValidateEnvironment();
            GetProxyNodeDetails();
            ConstructClientSettings();
            // ClientSettings is read again after ConstructClientSettings, and Init repeats that
            // read after refreshing the plugin, so the switch below works with the rebuilt
            // settings.
            ClientSettings = (FederatedClientSettings)CurrentPlugIn.GetClientSettings();
            //as the variables are reinitialized, we need to reinit the client wizard values to the new one
            //update this object's plugin after the construct
            this.Init();           
            // The install and uninstall methods mostly report failure by returning false rather
            // than throwing. Each false is converted here into an exception carrying the
            // operation-failed text, and true only prints the success message.
            switch (operation)
            {
                case ConfigFlags.OpTypes.Configure:
                    if (InstallIPBased() != false)
                    {
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Install_Operation_Success);
                    }
                    else
                    {
                        throw new Exception(Resource1.Install_Operation_Failed);
                    }
                    break;

                case ConfigFlags.OpTypes.ConfigureProxy:
                    if (InstallIPLess() != false)
                    {
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Install_Operation_Success);
                    }
                    else
                    {
                        throw new Exception(Resource1.Install_Operation_Failed);
                    }
                    break;

                case ConfigFlags.OpTypes.Remove:
                    // Remove chooses its path from what GetProxyNodeDetails found. If some node's
                    // plugin cmd file already holds the federated flag, the IP-less proxy setup is
                    // removed; otherwise the IP-based cluster client is uninstalled.
                    if (!Helpers.IsStringUninitialized(ProxyNodeExisting))
                    {
                        if (this.UninstallIPLess() != false)
                        {
                            LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Uninstall_Operation_Success);
                        }
                        else
                        {
                            throw new Exception(Resource1.Uninstall_Operation_Failed);
                        }
                    }
                    else
                    {
                        if (this.UninstallIPBased() != false)
                        {
                            LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Uninstall_Operation_Success);

                        }
                        else
                        {
                            throw new Exception(Resource1.Uninstall_Operation_Failed);
                        }
                    }
                    break;

                case ConfigFlags.OpTypes.View:
                    DisplaySummary();
                    break;

                // ValidateArgs also rejects these two operations. Here both fail with the same
                // formatted message, built from the AddNode name.
                case ConfigFlags.OpTypes.AddNode:
                case ConfigFlags.OpTypes.Unknown:
                    string error = string.Format(
                     Resource1.Error_InvalidForPluginOperation, ConfigFlags.OpTypes.AddNode.ToString());
                    throw new Exception(error);

                // Any other operation value passes through the switch without doing anything.
                default:
                    break;
            }
        }

        /// <summary>
        /// Install stages numbered from 1 in the order InstallIPBased reaches them. InstallCleanup
        /// compares steps with &gt;=, so a later step undoes every stage it handles below it, and
        /// reordering the members changes what gets cleaned up.
        /// </summary>
        protected enum InstallSteps
        {
            CreatePluginCmds = 1,
            CreateAvagentService,
            CreateClusterGroupAndNetworkResource,
            CreateAvagentClusterResource,
            StartBackupAvagent,
            CheckRegistration
        }

        //Displays the summary of the operation
        protected override void DisplaySummary()
        {
            Program.Logger.Debug("==>WorkFlowFederated::DisplaySummary()");
            // The base class prints the node details first. This method then adds the existing
            // proxy node, if any, followed by the cluster client settings.
            base.DisplayNodeSummary();

            // The proxy line appears only when GetProxyNodeDetails found a node whose plugin cmd
            // file contains the federated flag. Execute runs that scan before View reaches this
            // method.
            if (!Helpers.IsStringUninitialized(ProxyNodeExisting))
            {
                LoggingConsole.DisplayMsgWithFormat(Resource1.Info_Proxy_Node_Existing, ProxyNodeExisting, 60);
                LoggingConsole.DisplayMsgOnConsole ("\n");
            }
            LoggingConsole.DisplayMsgOnConsole(Resource1.Cluster_Client_Settings);
            // Only the first entry of ClusterAgents is shown, even when there are more. With no
            // agents, each field prints NotInstalledStringConst instead, and the
            // SelectedClusterNetwork line is printed only in the installed case.
            if (CurrentClusterData.ClusterAgents.Count > 0)
            {
                MSClusterGroupAgent agent = CurrentClusterData.ClusterAgents[0];
                LoggingConsole.DisplayMsgWithFormat(
                    string.Format(Resource1.Indent_Four + Resource1.Help_DagClient_Str),
                    agent.BackupAgentName, 40);
                LoggingConsole.DisplayMsgWithFormat(
                        string.Format(Resource1.Indent_Four + Resource1.Help_Cluster_Group_Str),
                        agent.ClusterGroup, 40);
                LoggingConsole.DisplayMsgWithFormat(
                        string.Format(Resource1.Indent_Four + Resource1.Help_Backup_Agent_Resource_Str),
                        agent.ClusterAgentServiceResource, 40);
                LoggingConsole.DisplayMsgWithFormat(
                        string.Format(Resource1.Indent_Four + Resource1.Help_Garladex_Server_IP_Str),
                        agent.GarladexServerName, 40);
                LoggingConsole.DisplayMsgWithFormat(
                        string.Format(Resource1.Indent_Four + Resource1.Help_Garladex_Backup_Domain_Str),
                        agent.GarladexBackupDomain, 40);
                LoggingConsole.DisplayMsgWithFormat(
                        string.Format(Resource1.Indent_Four + Resource1.Help_Network_Name_Str),
                        agent.SelectedClusterNetwork, 40);
                LoggingConsole.DisplayMsgOnConsole ("");
            }
            else
            {
                LoggingConsole.DisplayMsgWithFormat(
                    string.Format(Resource1.Indent_Four + Resource1.Help_DagClient_Str),
                    ClusterConstants.NotInstalledStringConst, 40);
                LoggingConsole.DisplayMsgWithFormat(
                        string.Format(Resource1.Indent_Four + Resource1.Help_Cluster_Group_Str),
                        ClusterConstants.NotInstalledStringConst, 40);
                LoggingConsole.DisplayMsgWithFormat(
                        string.Format(Resource1.Indent_Four + Resource1.Help_Backup_Agent_Resource_Str),
                        ClusterConstants.NotInstalledStringConst, 40);
                LoggingConsole.DisplayMsgWithFormat(
                        string.Format(Resource1.Indent_Four + Resource1.Help_Garladex_Server_IP_Str),
                        ClusterConstants.NotInstalledStringConst, 40);
                LoggingConsole.DisplayMsgWithFormat(
                        string.Format(Resource1.Indent_Four + Resource1.Help_Garladex_Backup_Domain_Str),
                        ClusterConstants.NotInstalledStringConst, 40);
            }

            Program.Logger.Debug("<==WorkFlowFederated::DisplaySummary()");

        }
        private void GetProxyNodeDetails()
        {
            Program.Logger.Debug("==>WorkFlowFederated::GetProxyNodeDetails()");

             //Try to find the node name from cmd line arg
            BaseFlag nodeArg = runflags.SearchArg(ConfigFlags.ArgType.ProxyNode);
            bool isFound = false;
            if(nodeArg != null)
            {
                foreach(ClusterNode node in ClusterNodes)
                {
                    if(nodeArg.FlagValue.ToLower() == node.Name.ToLower())
                    {
                        isFound = true; 
                        ProxyNodeSelected = nodeArg.FlagValue;
                        break;
                    }
                }
                // An unmatched node name clears the cluster data, logs the error and throws. This
                // ends Execute before any file or cluster object is changed.
                if(!isFound)
                {
                    string message = string.Format(Resource1.Error_Node_Invalid, nodeArg.FlagValue, CurrentClusterData.ClusterName);
                    CurrentClusterData.ClearClusterData();
                    Program.Logger.Error(message);
                    throw new Exception(message);
                }
            }
            
            // Scans each node for one whose plugin cmd file already contains the federated flag.
            // ProxyNodeExisting is reset on every pass and kept only at the first match, so it
            // ends empty when no node has the flag. Each VarDirectoryPath call also overwrites
            // InstallPath, which ends as the matching node's var path, or as the last node's
            // result when none matches.
            foreach(ClusterNode node in ClusterNodes)
            {
                string selectedNode = node.Name;
                ProxyNodeExisting = string.Empty;
                string sInstallPath = VarDirectoryPath(selectedNode);
                // An empty path means the node's var directory was not found, and the node is
                // skipped without reading any file.
                if(sInstallPath != string.Empty && this.DoesConfigFlagExist(ClusterConstants.federatedFlag, sInstallPath))
                {
                    ProxyNodeExisting = selectedNode;
                    Program.Logger.Info(string.Format(Resource1.Info_Existing_Proxy_Node, ProxyNodeExisting));
                    break;
                }
            }
            
            Program.Logger.Debug("<==WorkFlowFederated::GetProxyNodeDetails()");
        }

        /// <summary>
        /// Returns a node's var directory and also stores it in InstallPath, which the IP-less
        /// install and removal later use. The result is empty when no path is found or when an
        /// exception is caught.
        /// </summary>
        internal string VarDirectoryPath(string proxyNodeSelected)
        {
            InstallPath = string.Empty;
            try
            {
                Cimv2DataProvider cimv2DataProvider = new Cimv2DataProvider();
                if (cimv2DataProvider == null)
                {
                    Program.Logger.Error("Unable to create the Cimv2DataProvider which is required to detect backup agent service on remote machine.");
                    return InstallPath;
                }
                // The local node uses the known var directory with trailing backslashes removed.
                // The comparison with LocalNodeName is exact and case-sensitive.
                if (proxyNodeSelected.Equals(LocalNodeName))
                {
                    InstallPath = GarladexInstVarDir.TrimEnd(new char[] { '\\' });
                }
                else
                {
                    string varPath = String.Empty;
                    // For a remote node, the path comes from GarladexInfo first, with a CIM query
                    // for the base client product as the fallback. An empty result leaves the
                    // return value empty.
                    if (!GarladexInfo.GetInstallPathForRemoteNode(proxyNodeSelected, ref varPath))
                        varPath = cimv2DataProvider.GetProductPath(proxyNodeSelected, ClusterConstants.baseClientName);

                    if (string.IsNullOrEmpty(varPath))
                        return InstallPath;
                    // Turns the local install path into an administrative share path on the remote
                    // node. Example: for node N2 and path C:\Program Files\App\, the colon becomes
                    // '$' and the trailing backslash is dropped, giving \\N2\C$\Program
                    // Files\App\var.
                    varPath = varPath.Replace(':', '$');
                    varPath = varPath.TrimEnd(new char[] { '\\' });
                    InstallPath = "\\\\" + proxyNodeSelected + "\\" + varPath + "\\var";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either lookup are logged rather than thrown, so callers only
                // ever see an empty path.
                Program.Logger.Error("The following error occurred while fetching the Var directory of the node: " + ex.Message);
            }
            return InstallPath;
        }

        /// <summary>
        /// Reports whether a line exactly equal to cmdFileFlag appears in CurrentPlugIn.CmdFile
        /// under varDir. The comparison is ordinal and case-sensitive with no trimming, so a line
        /// with trailing spaces does not match.
        /// </summary>
        public bool DoesConfigFlagExist(string cmdFileFlag, string varDir)
        {
            bool exists = false;
            string pluginCmdFilepath = varDir + "\\" + CurrentPlugIn.CmdFile;
            try
            {
                // A missing file gives false. A read error is logged and also gives false, so an
                // unreachable node looks the same as a node without the flag.
                if (File.Exists(pluginCmdFilepath))
                {
                    using (StreamReader sr = new StreamReader(pluginCmdFilepath))
                    {
                        while (!sr.EndOfStream)
                        {
                            String line = sr.ReadLine();
                            if(line.Equals(cmdFileFlag))
                            {
                                exists = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.Logger.Error(ex.Message);
            }
            return exists;
        }

        /// <summary>
        /// Constructor a cmd file which will be used as a --plugincmdpath flag.
        /// </summary>
        /// <param name="pluginCmdFilePath"></param>
        /// <returns></returns>
        
        protected bool ConstructCmdFile(string pluginCmdFilePath)
        {
            // Trailing commas are stripped first; for example, a.cmd,, becomes a.cmd. An empty
            // result returns true without touching any file, so callers count it as success.
            string cmdFilePath = pluginCmdFilePath.TrimEnd(',');

            if (string.IsNullOrEmpty(cmdFilePath))
            {
                Program.Logger.Debug(string.Format("Unable to construct cmd path '{0}' because it is empty.", pluginCmdFilePath));

                // Nothing to do but its not fatal, fix this issue from the caller.
                // Return from here.
                return true;
            }
            string status = string.Format(Resource1.Status_Constructing_Cmd_File_Path,
                           cmdFilePath);
            Program.Logger.Info(status);
            string[] cmdTextLines = null;
            bool ret = false;
            try
            {
                // The existing lines are read once, before the append writer opens. Each entry
                // below is checked against that snapshot, so entries written earlier in this same
                // call are not rechecked against each other.
                if (File.Exists(cmdFilePath))
                {
                    // Lets read all the lines, we need this to avoid duplicate entries
                    cmdTextLines = System.IO.File.ReadAllLines(cmdFilePath);
                }

                // Create the file even if it does not exists, and append the parameters.
                using (StreamWriter sw = new StreamWriter(cmdFilePath, true))
                {
                    // Add `--federated' cmdline for federated backup support
                    if (cmdTextLines == null || !Helpers.DoesFlagExistInTextline(cmdTextLines, ClusterConstants.federatedFlag))
                    {
                        // The federated flag is written whenever the snapshot lacks it. The proxy
                        // flag below is added only when IsIpLessClusterConfiguration is set.
                        sw.WriteLine(ClusterConstants.federatedFlag);
                    }

                    if (IsIpLessClusterConfiguration)
                    {
                        if (cmdTextLines == null || !Helpers.DoesFlagExistInTextline(cmdTextLines, ClusterConstants.proxyForDAGflag))
                        {
                            sw.WriteLine(ClusterConstants.proxyForDAGflag);
                        }
                    }

                    string flagToAdd;
                    foreach (ClusterNode cn in ClusterNodes)
                    {
                        // Only nodes flagged OverwriteIP get an entry, written as
                        // --clusternode=Name(SelectedIP) followed by a space. The presence check
                        // uses that whole string, including the IP.
                        if (cn.OverwriteIP == true)
                        {
                            flagToAdd = "--clusternode=" + cn.Name + "(" + cn.SelectedIP + ") ";
                            if (cmdTextLines == null || !Helpers.DoesFlagExistInTextline(cmdTextLines, flagToAdd))
                            {
                                sw.WriteLine(flagToAdd);
                            }
                        }
                    }

                    sw.Close();
                }
                // Success is reported only after the writer has closed without error. Any IO
                // exception, such as a missing directory or denied access, is logged and turns
                // into false.
                ret = true;
                status = string.Format(Resource1.Status_Successfully_Constructed, cmdFilePath);
                Program.Logger.Info(status);
            }
            catch (Exception e)
            {
                status = string.Format(Resource1.Status_Failed_To_Constructed, cmdFilePath,
                 e.Message);
                Program.Logger.Error(status);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Constructor a cmd file which will be used as a --plugincmdpath flag.
        /// </summary>
        /// <param name="avtarFilePath"></param>
        /// <returns></returns>
        protected bool ConstructAvtarCmdFile(string avtarFilePath)
        {
            // Makes sure the avtar cmd file contains the browseCSVflag line. The line is appended,
            // creating the file if needed, only when FlagExistInCmdFile does not already find it.
            string status = string.Format(Resource1.Status_Constructing_File, avtarFilePath);
            Program.Logger.Info(status);
            bool ret = false;
            try
            {
                // Lets check the flag first
                if (!FlagExistInCmdFile(avtarFilePath, ClusterConstants.browseCSVflag))
                {
                    // Create the file even if it does not exists, and append the parameters.
                    using (StreamWriter sw = new StreamWriter(avtarFilePath, true))
                    {
                        sw.WriteLine(ClusterConstants.browseCSVflag);
                        
                        sw.Close();
                    }
                }
                // Finding the flag already present also counts as success. A read or write
                // exception, including one raised by FlagExistInCmdFile, is logged and gives
                // false.
                ret = true;
                status = string.Format(Resource1.Status_Successfully_Constructed_File, avtarFilePath, Resource1.AppShortName);
                Program.Logger.Info(status);
            }
            catch (Exception e)
            {
                status = string.Format(Resource1.Status_Failed_To_Constructed, avtarFilePath,
                 e.Message);
                Program.Logger.Error(status);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Returns false for a missing file without creating it. Read errors are not caught here
        /// and reach the caller.
        /// </summary>
        private bool FlagExistInCmdFile(string cmdPath, string flag) 
        {
            bool flagPresent = false;
            if (File.Exists(cmdPath))
            {
                // Lets read all the lines, we need this to avoid duplicate entries
                string[] cmdTextLines = System.IO.File.ReadAllLines(cmdPath);
                flagPresent = Helpers.DoesFlagExistInTextline(cmdTextLines, flag);
            }
            return flagPresent;
        }

        /// <summary>
        /// Constructs the avagent service startup parameters, adding the
        /// federated flag for federated clients.
        /// </summary>
        /// <returns></returns>
        protected override string ConstructAgentServiceParameters()
        {
            string status = Resource1.Status_Constructing_Federated_Service;
            Program.Logger.Info(status);
            // The base call fills AgentParameters, which this method extends and returns. The
            // federated flag is appended after a space only for federated virtual clients; other
            // types keep the base parameters unchanged.
            base.ConstructAgentServiceParameters();
            if (VirtualClientType == ClusterConfigData.VirtualClientTypes.Federated)
            {
                AgentParameters = AgentParameters + " " + ClusterConstants.federatedFlag;
            }

            status = Resource1.Status_Constructing_Federated_Service_Successfully;
            Program.Logger.Info(status);
            Program.Logger.Info(string.Format(Resource1.Info_Federated_Service_StartUp_Parameters, AgentParameters));
            return AgentParameters;
        }
        
        /// <summary>
        /// Undoes the install stages reached by step. When Program.DONT_PERFORM_CLEANUP is set,
        /// nothing is removed and true is returned. A failed deletion is only logged, and false
        /// comes back only when an exception escapes a cleanup call.
        /// </summary>
        protected bool InstallCleanup(InstallSteps step, string[] nodes, string clustergroup_network_resourcename)
        {
            bool ret = true;
            if (Program.DONT_PERFORM_CLEANUP == true)
            {
                Program.Logger.Info(string.Format(Resource1.Info_Skipping_Installation_Cleanup_Federated,
                ClusterConstants.clusterConfigWizardNoCleanupFlag));
                return ret;
            }
            string status = Resource1.Status_Performing_Federated_Cleanup;
            ClusterConfigData cldata = CurrentClusterData;
            Program.Logger.Info(status);
            try
            {
                // Enum order drives this. CreatePluginCmds removes nothing, CreateAvagentService
                // deletes the agent service on the given nodes, and any later step also deletes
                // the network resource and calls Uninstall. Example: StartBackupAvagent (5) runs
                // both blocks.
                if (step >= InstallSteps.CreateAvagentService)
                {
                    if (DeleteAgentServiceOnNodes(nodes, cldata.BackupAgentServiceName))
                    {
                        status = string.Format(Resource1.Status_Deleting_Service_Success, cldata.BackupAgentServiceName);
                    }
                    else
                    {
                        // GetLastWin32Error returns the code left by the last platform call that
                        // set it. A zero code has no system text, so the Unknown resource string
                        // replaces the Win32Exception message.
                        int errorCode = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                        System.ComponentModel.Win32Exception e = new System.ComponentModel.Win32Exception(errorCode);
                        string message;
                        if (errorCode == 0)
                            message = Resource1.Unknown;
                        else
                            message = e.Message;
                        status = string.Format(Resource1.Status_Unable_Delete_Service, cldata.BackupAgentServiceName, message);

                    }
                    Program.Logger.Info(status);
                }

                if (step >= InstallSteps.CreateClusterGroupAndNetworkResource)
                {
                    if (DeleteClusterResource(clustergroup_network_resourcename))
                    {
                        status = string.Format(Resource1.Status_Deleted_Net_Successfully, clustergroup_network_resourcename);
                    }
                    else
                    {
                        // Same error handling as the service deletion: a nonzero Win32 code
                        // supplies the message, and zero falls back to Unknown.
                        int errorCode = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                        System.ComponentModel.Win32Exception e = new System.ComponentModel.Win32Exception(errorCode);
                        string message;
                        if (errorCode == 0)
                            message = Resource1.Unknown;
                        else
                            message = e.Message;
                        status = string.Format(Resource1.Status_Unable_Delete_Net, clustergroup_network_resourcename, message);
                    }
                    Program.Logger.Info(status);

                    // Uninstall runs after the network resource deletion, and only for steps from
                    // CreateClusterGroupAndNetworkResource onward.
                    Uninstall();
                }

                Program.Logger.Info(status);
            }
            catch (Exception e)
            {
                ret = false;
                status = string.Format(Resource1.Status_Failed_InstallStep, step.ToString(),
                    e.Message);
                Program.Logger.Error(status);
            }
            return ret;
        }

        // Only creates the resource and then checks whether it exists in the cluster manager
        protected bool CreateAvagentClusterResource(string clustergroup_agent_resourcename,
           string clustergroup_network_resourcename, string clustergroup_network_ip_address_resourcename)
        {
            // Creates the agent resource in ClientSettings.ClusterGroup for the service named by
            // CurrentClusterData.BackupAgentServiceName. It passes the network resource name and
            // AgentParameters, so ConstructAgentServiceParameters must already have run.
            string status = Resource1.Status_Creating_Resource_Federated;
            Program.Logger.Info(status);
            bool ret = false;
            try
            {
                status = string.Format(Resource1.Status_Starting_Create_Resource,
                        clustergroup_agent_resourcename, ClientSettings.ClusterGroup);
                Program.Logger.Info(status);
                ret = CreateAgentResourceInClusterGroup(ClientSettings.ClusterGroup,
                    clustergroup_agent_resourcename, CurrentClusterData.BackupAgentServiceName,
                    clustergroup_network_resourcename, AgentParameters);

                if (ret == true)
                {
                    status = string.Format(Resource1.Status_Created_Resource,
                         clustergroup_agent_resourcename, ClientSettings.ClusterGroup);
                    Program.Logger.Info(status);

                }
                else
                {
                    // A false result is turned into an exception inside the try, so it reaches the
                    // same catch as real errors. Either way the method logs and returns false
                    // instead of throwing.
                    int errorCode = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    System.ComponentModel.Win32Exception e = new System.ComponentModel.Win32Exception(errorCode);
                    string message;
                    if (errorCode == 0)
                        message = Resource1.Unknown;
                    else
                        message = e.Message;
                    status = string.Format(Resource1.Status_Created_Resource_Failed,
                         clustergroup_agent_resourcename, message);
                    throw new System.Exception(status);
                }

            }
            catch (Exception e)
            {
                status = string.Format(Resource1.Status_Cannot_Created_Service,
                    ClientSettings.ClusterGroup, CurrentClusterData.BackupAgentServiceName, e.Message);
                Program.Logger.Error(status);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Builds AgentParameters first, then creates the cluster group with its network name and
        /// IP address resources from ClientSettings, using the trimmed agent name, IP, mask and
        /// selected cluster network. Building the parameters here lets
        /// CreateAvagentClusterResource, called next, pass them ready.
        /// </summary>
        protected bool CreateClusterGroupAndNetworkResource(string clustergroup_agent_resourcename,
            string clustergroup_network_resourcename, string clustergroup_network_ip_address_resourcename)
        {
            string status = Resource1.Status_Createing_Group_Federated;
            Program.Logger.Info(status);
            bool ret = false;

            ConstructAgentServiceParameters();

            try
            {
                status = string.Format(Resource1.Status_Create_Network_Resource,
                 clustergroup_network_resourcename, ClientSettings.ClusterGroup, ClientSettings.BackupAgentIP);
                Program.Logger.Info(status);
                ret = CreateClusterGroupNetworkResource(ClientSettings.ClusterGroup,
                    clustergroup_agent_resourcename, ClientSettings.BackupAgentName.Trim(), clustergroup_network_resourcename,
                    ClientSettings.BackupAgentIP, clustergroup_network_ip_address_resourcename, ClientSettings.SelectedClusterNetwork, ClientSettings.BackupAgentMask);
                if (ret == true)
                {
                    status = string.Format(Resource1.Status_Successfully_Create_Network_Resource,
                       clustergroup_network_resourcename, ClientSettings.ClusterGroup);
                    Program.Logger.Info(status);

                }
                else
                {
                    // Same failure pattern as the agent resource: the Win32 text, or Unknown when
                    // the code is zero, goes into a message that is thrown and caught just below,
                    // leaving false as the result.
                    int errorCode = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    System.ComponentModel.Win32Exception e = new System.ComponentModel.Win32Exception(errorCode);
                    string message;
                    if (errorCode == 0)
                        message = Resource1.Unknown;
                    else
                        message = e.Message;
                    status = string.Format(Resource1.Status_Failed_Create_Network_Resource, clustergroup_network_resourcename,
                        ClientSettings.ClusterGroup, message);
                    throw new System.Exception(status);
                }

            }
            catch (Exception e)
            {
                ret = false;
                status = string.Format(Resource1.Status_CanNot_Create_Network_Resource,
                  clustergroup_network_resourcename, ClientSettings.ClusterGroup, clustergroup_agent_resourcename,
                 e.Message);
                Program.Logger.Error(status);
            }
            return ret;
        }

        /// <summary>
        /// Configures the IP-based federated client in four stages: cmd files, agent service on the
        /// nodes, cluster group with network and agent resources, and, when auto-registration is
        /// on, start plus registration check. Each failure logs, runs InstallCleanup where a stage
        /// has changed the system, and throws into the final catch, so the method returns false
        /// instead of throwing.
        /// </summary>
        internal bool InstallIPBased()
        {
            bool ret = false;
            // Resource names come from the cluster and agent names. With BackupAgentName agent1,
            // the network resource is "agent1 resource" and the IP address resource is "agent1
            // address resource". The agent resource name is the formatted service prefix followed
            // by ClusterName.
            string clustergroup_agent_resourcename = String.Format(Resource1.clusterServiceResourcePrefix, Resource1.AppFullName) + CurrentClusterData.ClusterName;
            string clustergroup_network_resourcename = ClientSettings.BackupAgentName + " resource";
            string clustergroup_network_ip_address_resourcename = ClientSettings.BackupAgentName + " address resource";
            string status = string.Format(Resource1.Status_Preparing_To_Install_Clients,
               ProductName);
            Program.Logger.Info(status);
            try
            {
                /////////////////////////////////////////////////////
                //Step 1 - Create Var Plugin Cmds
                string commandPaths = ConvertCmdFilesToCmdPaths();

                // ConvertCmdFilesToCmdPaths may return several paths joined by
                // multiCmdFileSeparator, and each piece is handled separately. An empty piece
                // passes ConstructCmdFile as success and is not shown on the console.
                string[] multipleCommandPaths = commandPaths.Split(ClusterConstants.multiCmdFileSeparator.ToCharArray());

                // For creating multiple cmd files
                foreach (string pluginCmdFilePath in multipleCommandPaths)
                {
                    status = string.Format(Resource1.Status_Construct_Var, CmdFile,
                               ClientSettings.GarladexClusterVarDir);
                    Program.Logger.Info(status);
                    ret = ConstructCmdFile(pluginCmdFilePath);

                    Program.Logger.Info(String.Format("Variable values : pluginCmdFilePath : {0}",
                        pluginCmdFilePath));

                    if (ret == true)
                    {
                        status = string.Format(Resource1.Status_Successfully_Created, pluginCmdFilePath);
                        Program.Logger.Info(status);
                        if (!Helpers.IsStringUninitialized(pluginCmdFilePath))
                        {
                            LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                        }
                    }
                    else
                    {
                        status = string.Format(Resource1.Status_Failed_To_Create, pluginCmdFilePath);
                        Program.Logger.Error(status);
                        // A failed cmd file stops the install before any service or cluster object
                        // exists, so no InstallCleanup call is made here.
                        throw new System.Exception(status);
                    }
                }
                /////////////////////////////////////////////////////
                string avtarCommandPath = ClientSettings.GarladexClusterVarDir.TrimEnd('\\') + "\\" + ClusterConstants.avtarCmdFile;

                // The avtar cmd file sits in the cluster var directory. Trailing backslashes are
                // trimmed before joining, so the path has a single separator.
                status = string.Format(Resource1.Status_Constructing_Cluster_Client, avtarCommandPath,
                    Resource1.AppShortName);
                Program.Logger.Info(status);
                ret = ConstructAvtarCmdFile(avtarCommandPath);

                Program.Logger.Info(String.Format("Variable values : avtarFilePath : {0}",
                        avtarCommandPath));

                if (ret == true)
                {
                    status = string.Format(Resource1.Status_Successfully_Cluster_Client_Created, avtarCommandPath,
                        Resource1.AppShortName);
                    Program.Logger.Info(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                }
                else
                {
                    status = string.Format(Resource1.Status_Failed_For_Create, avtarCommandPath,
                        Resource1.AppShortName);
                    Program.Logger.Error(status);
                    throw new System.Exception(status);
                }

                // SMB storage also needs browseSMBList in the avtar cmd file. errorString collects
                // the helper's failure text, and that text is what gets logged when the helper
                // fails.
                if (CurrentClusterData.StorageType == ClusterStorageType.SMB)
                {
                    ret = Helpers.AddFlagToCmdFile(ClusterConstants.browseSMBList, ClusterConstants.avtarCmdFile, ClientSettings.GarladexClusterVarDir,
                        errorString, false);

                    Program.Logger.Info(string.Format("Variable values : this.ClientSettings.GarladexClusterVarDir : {0}",
                        ClientSettings.GarladexClusterVarDir));

                    if (ret == true)
                    {
                        status = string.Format(Resource1.Status_Successfully_Added_Flag, ClusterConstants.browseSMBList,
                            ClusterConstants.avtarCmdFile);
                        Program.Logger.Info(status);
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                    }
                    else
                    {
                        status = string.Format(Resource1.Status_Failed_T_Added_Flag, ClusterConstants.browseSMBList,
                            ClusterConstants.avtarCmdFile);
                        Program.Logger.Error(errorString.ToString());
                        throw new System.Exception(status);
                    }
                }

                /////////////////////////////////////////////////////
                /////////////////////////////////////////////////////
                //Step 2 - Create Avagent Service
                string[] nodes = ConstructNodes(true);
                // The service display name and description are formatted resource prefixes
                // followed by the cluster name.
                string serviceDisplayName = String.Format(
                    Resource1.clusterServiceDisplayNamePrefix, Resource1.AppFullName) + CurrentClusterData.ClusterName;
                string serviceDescription = String.Format(
                    Resource1.clusterServiceDescriptionPrefix, Resource1.AppFullName) + CurrentClusterData.ClusterName;
                // The service account falls back to SystemAccountName, and the password to an
                // empty string, when the plugin leaves them uninitialized.
                string serviceStartName = Helpers.IsStringUninitialized(CurrentPlugIn.VirtualClientSettings.ServiceStartName) ?
                                            ClusterConstants.SystemAccountName : CurrentPlugIn.VirtualClientSettings.ServiceStartName;
                string servicePassword = Helpers.IsStringUninitialized(CurrentPlugIn.VirtualClientSettings.ServicePassword) ?
                                            string.Empty : CurrentPlugIn.VirtualClientSettings.ServicePassword;
                string nodeString = Helpers.ConvertStringArrayToString(nodes);
                status = string.Format(Resource1.Status_Creating_Service_Named, CurrentClusterData.BackupAgentServiceName,
                            serviceDisplayName, nodeString);
                Program.Logger.Info(status);
                // The password itself never reaches the log: a non-empty value is logged as
                // ******** and an empty one as empty.
                Program.Logger.Info(string.Format("Variable values : nodes = {0}, base.CurrentClusterData.BackupAgentServiceName = {1}, serviceDisplayName = {2}, serviceDescription = {3}, serviceStartName = {4}, servicePassword = {5}",
                    nodes, CurrentClusterData.BackupAgentServiceName, serviceDisplayName, serviceDescription,
                    serviceStartName, string.IsNullOrEmpty(servicePassword) ? string.Empty : "********"));
                // Installing the service on each node from ConstructNodes(true) is the first step
                // that changes the system. From here on, every failure calls InstallCleanup with
                // the step reached.
                ret = InstallAgentServiceOnNodes(nodes, CurrentClusterData.BackupAgentServiceName,
                                serviceDisplayName, serviceDescription,
                                serviceStartName, servicePassword);
                if (ret == true)
                {
                    status = Resource1.Status_Successfully_Installed_Agent;
                    Program.Logger.Info(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                }
                else
                {
                    status = Resource1.Error_Service_Nodes_NotInstalled;
                    Program.Logger.Error(status);
                    // Cleanup at CreateAvagentService deletes the service from the nodes and
                    // leaves cluster resources alone, since none have been created yet.
                    InstallCleanup(InstallSteps.CreateAvagentService, nodes, clustergroup_network_resourcename);
                    throw new Exception(status);
                }
                /////////////////////////////////////////////////////

                /////////////////////////////////////////////////////
                //Step 3 - Create Cluster Group, Network and Service Resource

                Program.Logger.Info(string.Format("Variable values : clustergroupAgentResourcename = {0}, clustergroupNetworkResourcename = {1}, clustergroupNetworkIpAddressResourcename = {2}",
                    clustergroup_agent_resourcename, clustergroup_network_resourcename, clustergroup_network_ip_address_resourcename));
                // CreateClusterGroupAndNetworkResource also builds AgentParameters, which the
                // agent resource created next depends on.
                ret = CreateClusterGroupAndNetworkResource(clustergroup_agent_resourcename, clustergroup_network_resourcename, clustergroup_network_ip_address_resourcename);
                if (ret == true)
                {
                    status = Resource1.Status_Successfully_Created_Cluster_Group;
                    Program.Logger.Info(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                }
                else
                {
                    status = Resource1.Status_Failed_Created_Cluster_Group;
                    Program.Logger.Error(status);
                    // From this step on, cleanup also deletes the network resource and calls
                    // Uninstall, in addition to removing the service.
                    InstallCleanup(InstallSteps.CreateClusterGroupAndNetworkResource, nodes, clustergroup_network_resourcename);
                    throw new Exception(status);
                }

                //CreateAvagentClusterResource must happen after CreateClusterGroup and CreateNetworkResource
                ret = CreateAvagentClusterResource(clustergroup_agent_resourcename,
                      clustergroup_network_resourcename, clustergroup_network_ip_address_resourcename);

                if (ret == true)
                {
                    status = Resource1.Status_Successfully_Created_Service;
                    Program.Logger.Info(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                }
                else
                {
                    status = Resource1.Status_Failed_Created_Service;
                    Program.Logger.Error(status);
                    InstallCleanup(InstallSteps.CreateAvagentClusterResource, nodes, clustergroup_network_resourcename);
                    throw new System.Exception(status);
                }
                /////////////////////////////////////////////////////

                if (ret == true)
                {
                    status = string.Format(Resource1.Status_Successfully_Created_Clients, Resource1.AppFullName);
                    Program.Logger.Info(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                }
                else
                {
                    status = string.Format(Resource1.Status_Unable_Created_Clients, Resource1.AppFullName);
                    Program.Logger.Error(status);
                    throw new System.Exception(status);
                }
                /////////////////////////////////////////////////////

                /////////////////////////////////////////////////////
                //Step 4 - Start the service
                if (ClientSettings.AutoRegisterClient == true)
                {
                    //Start Avagent Service
                    status = string.Format(Resource1.Status_Starting_Agent, clustergroup_agent_resourcename);
                    // Reached only when AutoRegisterClient is true. Without it, the install
                    // returns true after creating the resources and does not start the agent.
                    Program.Logger.Info(status);

                    if (!StartBackupAgent(clustergroup_agent_resourcename))
                    {
                        // If the start fails with error code zero, the message points to the logs
                        // rather than to a system error text.
                        int errorCode = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                        System.ComponentModel.Win32Exception e = new System.ComponentModel.Win32Exception(errorCode);
                        string message;
                        if (errorCode == 0)
                            message = Resource1.Check_logs;
                        else
                            message = e.Message;
                        status = string.Format(Resource1.Status_Cannot_Start_Agent,
                            clustergroup_agent_resourcename, message);
                        Program.Logger.Error(status);
                        InstallCleanup(InstallSteps.StartBackupAvagent, nodes, clustergroup_network_resourcename);
                        throw new System.Exception(status);
                    }
                    status = string.Format(Resource1.Status_Successfully_Started_Agent,
                        clustergroup_agent_resourcename);
                    Program.Logger.Info(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);

                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO,
                        Resource1.Info_Registering_Garladex_Server);

                    Program.Logger.Info(string.Format("Variable values : this.ClientSettings.GarladexClusterVarDir = {0}, this.ClientSettings.BackupAgentName = {1}, base.WizardData.GarladexServerSettings.GarladexServerName = {2}",
                        ClientSettings.GarladexClusterVarDir, ClientSettings.BackupAgentName, GarladexServerSettings.GarladexServerName));

                    // Registration is checked against the server name, while the error message
                    // shows the name or the IP depending on UseServerNameNotIP. A failure runs the
                    // fullest cleanup: the service, the network resource and Uninstall.
                    if (!CheckRegistration(ClientSettings.GarladexClusterVarDir, ClientSettings.BackupAgentName,
                        GarladexServerSettings.GarladexServerName))
                    {
                        string avmServer = GarladexServerSettings.UseServerNameNotIP ? GarladexServerSettings.GarladexServerName : GarladexServerSettings.GarladexServerIP;
                        int errorCode = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                        System.ComponentModel.Win32Exception e = new System.ComponentModel.Win32Exception(errorCode);
                        string message = errorCode == 0 ? Resource1.Unknown + ". " + Resource1.Check_Avagent_Log_For_More_Info : e.Message;

                        status = String.Format(Resource1.Error_Registering_Server, Resource1.AppShortName, avmServer, message);
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, status);
                        Program.Logger.Error(status);
                        InstallCleanup(InstallSteps.CheckRegistration, nodes, clustergroup_network_resourcename);
                        throw new System.Exception("Check registration failed");
                    }
                    status = String.Format(Resource1.Status_Registered_Successfully_DAG,
                        ClientSettings.BackupAgentName);
                    Program.Logger.Info(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                    status = String.Format(Resource1.Status_Started_Successfully_DAG,
                        ClientSettings.BackupAgentName);
                    Program.Logger.Info(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                    /////////////////////////////////////////////////////
                }
            }
            catch (Exception e)
            {
                // Every failure above ends here. The reason is logged and shown on the console,
                // and false is returned for Execute to convert into an exception.
                status = string.Format(Resource1.Status_Federated_Installation_Failed, e.Message);
                Program.Logger.Error(status);
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, status);
                ret = false;
            }
            finally
            {
                // The finally block logs the last status again, at Info on success and at Error
                // otherwise.
                if (ret == true)
                    Program.Logger.Info(status);
                else
                    Program.Logger.Error(status);
            }
            return ret;
        }

        /// <summary>
        /// Sets up an IP-less proxy on ProxyNodeSelected by writing flags to that node's plugin cmd
        /// file; no service or cluster resource is created. If another node already holds the
        /// federated flag, its flags are removed first, and a failed removal is only a warning.
        /// </summary>
        internal bool InstallIPLess()
        {
            bool ret = false;
            string status = string.Format(Resource1.Status_Preparing_To_InstallProxyForDAg,
               ProductName);
            Program.Logger.Info(status);
            try
            {
                if (!(String.IsNullOrEmpty(ProxyNodeExisting)))
                {
                    BaseFlag proxyNodeArg = runflags.SearchArg(ConfigFlags.ArgType.ProxyNode);
                    // Requesting the node that is already the proxy is an error. Names compare
                    // case-insensitively, and the cluster data is cleared before throwing.
                    if (proxyNodeArg.FlagValue.ToLower() == ProxyNodeExisting.ToLower())
                    {
                        CurrentClusterData.ClearClusterData();
                        Program.Logger.Error(Resource1.Error_Proxy_Node_Already_Configured);
                        throw new Exception(Resource1.Error_Proxy_Node_Already_Configured);
                    }
                    // The flags are removed from InstallPath, which VarDirectoryPath set while
                    // GetProxyNodeDetails scanned for the existing proxy. This must happen before
                    // the VarDirectoryPath call below, which overwrites InstallPath. With &&, the
                    // proxy flag is not removed if removing the federated flag fails.
                    if (Helpers.RemoveFlagFromCmdFile(ClusterConstants.federatedFlag, CurrentPlugIn.CmdFile, InstallPath) && Helpers.RemoveFlagFromCmdFile(ClusterConstants.proxyForDAGflag, CurrentPlugIn.CmdFile, InstallPath))
                    {
                        status = String.Format(Resource1.Status_Removed_Flag_Successfully_ProxyForDAG, ClusterConstants.federatedFlag, CurrentPlugIn.CmdFile, ProxyNodeExisting);
                        Program.Logger.Info(status);
                        ret = true;

                        status = String.Format(Resource1.Status_ProxyForDAG_Removed_Successfully, ProxyNodeExisting);
                        Program.Logger.Info(status);
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                    }
                    else
                    {
                        status = String.Format(Resource1.Status_Removed_Flag_Failed, ClusterConstants.federatedFlag, CurrentPlugIn.CmdFile);
                        Program.Logger.Warn(status);
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.WARN, status);
                    }
                }
                // The new proxy's var directory must be found. An empty path aborts the setup with
                // an error naming the node.
                string proxyNodeVarDir = VarDirectoryPath(ProxyNodeSelected);
                if (string.IsNullOrEmpty(proxyNodeVarDir))
                {
                    throw new Exception(string.Format(Resource1.Error_Proxy_Node_VarDir_Not_Found, ProxyNodeSelected));
                }
                string pluginCmdFilePath = proxyNodeVarDir + "\\" + CmdFile;
                status = string.Format(Resource1.Status_Construct_Var, CmdFile,
                                VarDir);
                Program.Logger.Info(status);
             
                // ConstructCmdFile adds the federated flag, and the proxy flag when
                // IsIpLessClusterConfiguration is set, skipping lines the file already has.
                ret = ConstructCmdFile(pluginCmdFilePath);
                if (ret == true)
                {
                    status = string.Format(Resource1.Status_Successfully_Created, pluginCmdFilePath);
                    Program.Logger.Info(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                }
                else
                {
                    status = string.Format(Resource1.Status_Failed_To_Create, pluginCmdFilePath);
                    Program.Logger.Error(status);
                    throw new System.Exception(status);
                }
                status = string.Format(Resource1.Status_ProxyForDAG_Configured_Successfully,
                    ProxyNodeSelected);
                Program.Logger.Info(status);
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
            }
            catch (Exception e)
            {
                // Any failure is logged, shown and returned as false. There is no cleanup, so
                // flags already removed from a previous proxy stay removed.
                status = string.Format(Resource1.Status_Federated_Installation_Failed, e.Message);
                Program.Logger.Error(status);
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, status);
                ret = false;
            }
            finally
            {
                if (ret == true)
                    Program.Logger.Info(status);
                else
                    Program.Logger.Error(status);
            }
            return ret;
        }




        /// <summary>
        /// Removes the IP-based client. The agent resource in the cluster group is uninitialized
        /// first; only after that does Uninstall run and the federated and SMB flags get stripped
        /// from the cluster var directory's cmd files.
        /// </summary>
        internal bool UninstallIPBased()
        {
            string status = String.Empty;

            #region Main Uninstallation

            /////////////////////////////////////////////////////
            //Uninstall Cluster Group, Cluster Network and Service

            status = string.Format(Resource1.Status_Uninitializing_Avagent,
                ClientSettings.ClusterAgentServiceResource);
            Program.Logger.Info(status);
            LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
            bool result = UninitializeAgent(ClientSettings.ClusterAgentServiceResource, ClientSettings.ClusterGroup);
            int errorCode = 0;
            if (result == true)
            {
                status = string.Format(Resource1.Status_Uninitialize_Successfully,
                    ClientSettings.ClusterAgentServiceResource);
                Program.Logger.Info(status);
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
            }
            else
            {
                // When uninitializing fails with error code zero, the message points to the logs
                // instead of a system error text.
                errorCode = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                System.ComponentModel.Win32Exception e = new System.ComponentModel.Win32Exception(errorCode);
                string message;
                if (errorCode == 0)
                    message = Resource1.Check_logs;
                else
                    message = e.Message;
                status = string.Format(Resource1.Status_Uninitializing_Agent_Failed,
                    ClientSettings.ClusterAgentServiceResource, message);
                Program.Logger.Error(status);
                // This method has no catch, so the exception leaves Execute directly, carrying
                // this message rather than the generic uninstall failure.
                throw new Exception(status);
            }
            // Flags are removed only when Uninstall succeeds. A false result returns with the cmd
            // files unchanged, and Execute then reports the uninstall as failed.
            result = Uninstall();
            ///////////////////////////////////
            //Common Uninstall
            if (result)
            {
                //Remove var
                if (this.VirtualClientType == ClusterConfigData.VirtualClientTypes.Federated)
                {
                    // The federated flag is stripped only for federated virtual clients. A failed
                    // removal is a warning and does not change the result.
                    if (Helpers.RemoveFlagFromCmdFile(ClusterConstants.federatedFlag,
                        CurrentPlugIn.CmdFile, ClientSettings.GarladexClusterVarDir))
                    {
                        status = string.Format(Resource1.Status_Removed_Flag_Successfully,
                            ClusterConstants.federatedFlag, CurrentPlugIn.CmdFile);
                        Program.Logger.Info(status);
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                    }
                    else
                    {
                        status = string.Format(Resource1.Status_Removed_Flag_Failed,
                            ClusterConstants.federatedFlag, CurrentPlugIn.CmdFile);
                        Program.Logger.Warn(status);
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.WARN, status);
                    }

                }

                // The browseSMBList flag is removed from the avtar cmd file only for SMB storage,
                // matching the condition under which InstallIPBased added it.
                if (CurrentClusterData.StorageType == ClusterStorageType.SMB)
                {
                    if (Helpers.RemoveFlagFromCmdFile(ClusterConstants.browseSMBList, ClusterConstants.avtarCmdFile, ClientSettings.GarladexClusterVarDir))
                    {
                        status = string.Format(Resource1.Status_Removed_Flag_Successfully,
                            ClusterConstants.browseSMBList, ClusterConstants.avtarCmdFile);
                        Program.Logger.Info(status);
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                    }
                    else
                    {
                        status = string.Format(Resource1.Status_Removed_Flag_Failed,
                            ClusterConstants.browseSMBList, ClusterConstants.avtarCmdFile);
                        Program.Logger.Warn(status);
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.WARN, status);
                    }
                }
            }

            ///////////////////////////////////

            #endregion


            return result;
        }


        /// <summary>
        /// Removes the proxy setup by stripping the federated and proxy flags from the plugin cmd
        /// file in InstallPath, which VarDirectoryPath set while GetProxyNodeDetails scanned the
        /// nodes. No service or cluster resource is touched.
        /// </summary>
        internal bool UninstallIPLess()
        {
            bool ret = false;
            string status = String.Empty;
            status = string.Format(Resource1.Status_Preparing_To_RemoveProxyForDAg,
               ProductName);
            Program.Logger.Info(status);
            // Only federated virtual clients are handled. Any other type skips the removal and
            // returns false, which Execute reports as a failed uninstall.
            if (this.VirtualClientType == ClusterConfigData.VirtualClientTypes.Federated)
            {
                // Both removals must succeed for true. With &&, the proxy flag removal is skipped
                // when the federated flag removal fails, and the failure branch then warns about
                // both flags.
                if (Helpers.RemoveFlagFromCmdFile(ClusterConstants.federatedFlag,
                    CurrentPlugIn.CmdFile, InstallPath) && Helpers.RemoveFlagFromCmdFile(ClusterConstants.proxyForDAGflag, CurrentPlugIn.CmdFile, InstallPath))
                {
                    status = String.Format(Resource1.Status_Removed_Flag_Successfully_ProxyForDAG, ClusterConstants.federatedFlag, CurrentPlugIn.CmdFile, ProxyNodeExisting);
                    Program.Logger.Info(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                    status = String.Format(Resource1.Status_Removed_Flag_Successfully_ProxyForDAG, ClusterConstants.proxyForDAGflag, CurrentPlugIn.CmdFile, ProxyNodeExisting);
                    Program.Logger.Info(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                    ret = true;

                    status = String.Format(Resource1.Status_ProxyForDAG_Removed_Successfully, ProxyNodeExisting);
                    Program.Logger.Info(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, status);
                }
                else
                {
                    status = String.Format(Resource1.Status_Removed_Flag_Failed,
                        ClusterConstants.federatedFlag, CurrentPlugIn.CmdFile);
                    Program.Logger.Warn(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.WARN, status);

                    status = String.Format(Resource1.Status_Removed_Flag_Failed,
                        ClusterConstants.proxyForDAGflag, CurrentPlugIn.CmdFile);
                    Program.Logger.Warn(status);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.WARN, status);
                }
            }

            return ret;
        }
    }
}
