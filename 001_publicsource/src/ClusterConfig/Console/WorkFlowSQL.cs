/*
 * Runs the console workflow for the SQL, SQL AlwaysOn and SharePoint cluster plugins, on top of
 * WorkFlowFailover. ValidateArgs rejects bad operations and builds the required-argument list for
 * each plugin. Execute prepares the client settings and then dispatches Configure, Remove or View.
 * Install and Uninstall fill in service values on the shared ClientSettings property before
 * calling the base class. For SQL AlwaysOn with a local var directory, Install also copies cid.bin
 * from the current owner's path to the other nodes' paths. ClientSettings must be set (Init does
 * this, and Execute calls Init) before Install or Uninstall, which return false while it is null,
 * except for SharePoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENRILIO.FENDABEX.Common;
using static RENRILIO.FENDABEX.Common.PlugIn;
using RENRILIO.FENDABEX.WMI.MSCluster;
using System.IO;

namespace RENRILIO.FENDABEX.ClusterConfig.Console
{
    /// <summary>
    /// Two plugin enums are used side by side. Init, DisplaySummary and PopulateReqArgsList switch
    /// on plugin (ConfigFlags.PluginTypes), while Install and Uninstall test CurrentPlugInType
    /// (PlugInTypes). A change to one set of branches may need the matching change in the other.
    /// </summary>
    class WorkFlowSQL : WorkFlowFailover
    {
        /// <summary>
        /// Backing field for ClientSettings. It stays null until Init assigns it, and Init leaves
        /// it unchanged for plugin types other than SQLAlwaysOn and SQL.
        /// </summary>
        AlwaysonClientSettings clientSettings = null;
        /// <summary>
        /// The base class also has a ClientSettings member, reached as base.ClientSettings in
        /// Install. Writes through this property without base. update only this field.
        /// </summary>
        internal AlwaysonClientSettings ClientSettings
        {
            get
            {
                return clientSettings;
            }
            set
            {
                clientSettings = value;
            }
        }

        /// <summary>
        /// Passes the raw command-line arguments to WorkFlowFailover unchanged; nothing is parsed
        /// here.
        /// </summary>
        internal WorkFlowSQL (string[] tempArgs) : base(tempArgs)
        {
        }

        /// <summary>
        /// Runs base.Init first, then asks the current plugin for its client settings and stores
        /// them by plugin type. Both the SQLAlwaysOn and SQL branches land in the same
        /// AlwaysonClientSettings-typed property. Any other plugin, SharePoint included, leaves the
        /// property as it was.
        /// </summary>
        internal override void Init()
        {
            base.Init();
            ClientSettingsBase settings = CurrentPlugIn.GetClientSettings();
            switch(plugin)
            {
                case ConfigFlags.PluginTypes.SQLAlwaysOn:
                    // If the plugin returns another settings type, this cast throws
                    // InvalidCastException rather than leaving the property null.
                    ClientSettings = (AlwaysonClientSettings)settings;
                    break;
                case ConfigFlags.PluginTypes.SQL:
                    ClientSettings = (SqlClientSettings)settings;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Order matters here. The environment is validated and client settings are constructed
        /// before they are read, and Init then re-reads them by plugin type. That way
        /// ClientSettings is set before Install or Uninstall checks it for null.
        /// </summary>
        internal override void Execute()
        {
            base.ValidateEnvironment();
            ConstructClientSettings();
            // This cast applies to every plugin type and runs before Init's type-specific
            // assignment.
            ClientSettings = (AlwaysonClientSettings)CurrentPlugIn.GetClientSettings();
            Init();
            // The operation is read again from the run flags; this local variable shadows the
            // operation member that ValidateArgs checks.
            BaseFlag operationFlag = this.runflags.SearchArg(ConfigFlags.ArgType.Operation);
            // Enum.Parse ignores case here, so configure or CONFIGURE both select Configure. A
            // value that names no member throws ArgumentException and stops Execute before any
            // operation runs.
            ConfigFlags.OpTypes operation = (ConfigFlags.OpTypes)Enum.Parse(typeof(ConfigFlags.OpTypes), operationFlag.FlagValue, true);
            String msg = null;
            switch(operation)
            {
                    
                case ConfigFlags.OpTypes.Configure:
                    // A false result from Install becomes an exception carrying the failure
                    // message, so callers see failure only as a thrown exception.
                    if (Install())
                    {
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO,
                            Resources.Resource1.Install_Operation_Success);
                    }
                    else
                    {
                        throw new Exception(Resources.Resource1.Install_Operation_Failed);
                    }
                    break;
                case ConfigFlags.OpTypes.Remove:
                    if (Uninstall())
                    {
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO,
                            Resources.Resource1.Uninstall_Operation_Success);
                    }
                    else
                    {
                        throw new Exception(Resources.Resource1.Uninstall_Operation_Failed);
                    }
                    break;
                case ConfigFlags.OpTypes.View:
                    // View changes nothing on the cluster; it only prints the summary.
                    this.DisplaySummary();
                    break;
                // Unknown and AddNode share one branch, and the error message is formatted with
                // the AddNode name in both cases.
                case ConfigFlags.OpTypes.Unknown:
                case ConfigFlags.OpTypes.AddNode:
                    msg = string.Format(Resources.Resource1.Error_InvalidForPluginOperation, ConfigFlags.OpTypes.AddNode.ToString());
                    throw new Exception(msg);
                // ConfigureProxy and any other value finish without output or error.
                case ConfigFlags.OpTypes.ConfigureProxy:
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Prints the base node summary, a client settings header, then one block per group for the
        /// current plugin. Plugin types outside the listed cases get only the node summary and
        /// header.
        /// </summary>
        protected override void DisplaySummary()
        {
            base.DisplayNodeSummary();
            LoggingConsole.DisplayMsgOnConsole(Resources.Resource1.Cluster_Client_Settings);

            switch (plugin)
            {
                case ConfigFlags.PluginTypes.SQLAlwaysOn:
                case ConfigFlags.PluginTypes.SharePointAlwaysOn:
                    // Each availability group prints its name and five settings lines. The third
                    // argument to DisplayMsgWithFormat is 35 in this block and 50 in the SQL and
                    // SharePoint blocks.
                    foreach(RENRILIO.FENDABEX.Common.AvailabilityGroup alwaysOnGrp in CurrentClusterData.AvailabilityGroups)
                    {
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Two + Resources.Resource1.Cluster_Group_Name), alwaysOnGrp.Name, 35);

                        //Dumb values; the datamodel uses a static string to represent a non-available value
                        string grpSvc = String.Empty;
                        string backupdomain = String.Empty;
                        string garladexServerIp = String.Empty;
                        string garladexServerPort = String.Empty;
                        string garladexLocalPort = String.Empty;

                        // Only installed groups look up agent values. The service name is the
                        // formatted prefix followed by the group's ClusterGroup, not its Name.
                        if (alwaysOnGrp.IsInstalled)
                        {
                            grpSvc = String.Format (Resources.Resource1.clusterServiceDisplayNamePrefix, Resources.Resource1.AppFullName) + alwaysOnGrp.ClusterGroup;
                            // Agents are matched on ClusterGroup, ignoring case through ToLower.
                            // Every agent is checked, so when several match, the last one's values
                            // are shown. When none match, the four agent values stay empty
                            // strings.
                            foreach (MSClusterGroupAgent agent in CurrentClusterData.ClusterAgents)
                            {
                                if (agent.ClusterGroup.ToLower().Equals(alwaysOnGrp.ClusterGroup.ToLower()))
                                {
                                    // Uninitialized agent values fall back field by field. A
                                    // missing server name shows the not-available text, while
                                    // missing ports and backup domain show the ClusterConstants
                                    // defaults.
                                    garladexServerIp = Helpers.IsStringUninitialized(agent.GarladexServerName) ? ClusterConstants.NotAvailableStringConst : agent.GarladexServerName;
                                    garladexServerPort = Helpers.IsStringUninitialized(agent.GarladexServerPortNumber) ? ClusterConstants.DefaultGarladexServerPort : agent.GarladexServerPortNumber;
                                    garladexLocalPort = Helpers.IsStringUninitialized(agent.GarladexAgentLocalPortNumber) ? ClusterConstants.DefaultGarladexLocalPort : agent.GarladexAgentLocalPortNumber;
                                    backupdomain = Helpers.IsStringUninitialized(agent.GarladexBackupDomain) ? ClusterConstants.DefaultGarladexClientDomain : agent.GarladexBackupDomain;
                                }
                            }
                        }
                        else
                        {
                            // A group that is not installed shows the not-installed text for the
                            // service and the not-available text for every other field, never the
                            // defaults.
                            grpSvc = ClusterConstants.NotInstalledStringConst;
                            garladexServerIp = ClusterConstants.NotAvailableStringConst;
                            garladexServerPort = ClusterConstants.NotAvailableStringConst;
                            garladexLocalPort = ClusterConstants.NotAvailableStringConst;
                            backupdomain = ClusterConstants.NotAvailableStringConst;
                        }

                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Four + Resources.Resource1.Backup_Cluster_Client_Name), grpSvc, 35);
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Four + Resources.Resource1.Help_Garladex_Server_IP_Str), garladexServerIp, 35);
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Four + Resources.Resource1.Help_Garladex_Server_Port_Str), garladexServerPort, 35);
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Four + Resources.Resource1.Help_Garladex_Server_Local_Port), garladexLocalPort, 35);
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Four + Resources.Resource1.Help_Garladex_Backup_Domain_Str), backupdomain, 35);

                        //newline
                        LoggingConsole.DisplayMsgOnConsole(String.Empty);

                    }
                    // Checked after the loop, so the none-available line is printed only when the
                    // collection is empty, directly under the header.
                    if (CurrentClusterData.AvailabilityGroups.Count < 1)
                    {
                        LoggingConsole.DisplayMsgOnConsole(ClusterConstants.NoneAvailableStringConst);
                    }
                    break;

                case ConfigFlags.PluginTypes.SQL:
                    // SQL groups print six lines each, adding the client network name. They print
                    // the backup domain before the two ports, unlike the AlwaysOn block.
                    foreach (SqlGroup sqlgrp in CurrentClusterData.SqlGroups)
                    {
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Two + Resources.Resource1.Cluster_Service_Name), sqlgrp.Name, 50);

                        //Dumb values; the datamodel uses a static string to represent a non-available value
                        string grpSvc = String.Empty;
                        string clientName = String.Empty;
                        string backupdomain = String.Empty;
                        string garladexServerIp = String.Empty;
                        string garladexServerPort = String.Empty;
                        string garladexLocalPort = String.Empty;

                        if (sqlgrp.IsInstalled)
                        {
                            grpSvc = String.Format(Resources.Resource1.clusterServiceDisplayNamePrefix, Resources.Resource1.AppFullName) + sqlgrp.Name;
                            // The client name is the first entry of Listeners; any further
                            // listeners are not shown.
                            clientName = sqlgrp.Listeners[0];
                            foreach (MSClusterGroupAgent agent in CurrentClusterData.ClusterAgents)
                            {
                                // SQL groups match agents against the group's Name, whereas
                                // availability groups match against ClusterGroup.
                                if (agent.ClusterGroup.ToLower().Equals(sqlgrp.Name.ToLower()))
                                {
                                    garladexServerIp = Helpers.IsStringUninitialized(agent.GarladexServerName) ? ClusterConstants.NotAvailableStringConst : agent.GarladexServerName;
                                    garladexServerPort = Helpers.IsStringUninitialized(agent.GarladexServerPortNumber) ? ClusterConstants.DefaultGarladexServerPort : agent.GarladexServerPortNumber;
                                    garladexLocalPort = Helpers.IsStringUninitialized(agent.GarladexAgentLocalPortNumber) ? ClusterConstants.DefaultGarladexLocalPort : agent.GarladexAgentLocalPortNumber;
                                    backupdomain = Helpers.IsStringUninitialized(agent.GarladexBackupDomain) ? ClusterConstants.DefaultGarladexClientDomain : agent.GarladexBackupDomain;
                                }
                            }
                        }
                        else
                        {
                            grpSvc = ClusterConstants.NotInstalledStringConst;
                            clientName = ClusterConstants.NotInstalledStringConst;
                            garladexServerIp = ClusterConstants.NotAvailableStringConst;
                            garladexServerPort = ClusterConstants.NotAvailableStringConst;
                            garladexLocalPort = ClusterConstants.NotAvailableStringConst;
                            backupdomain = ClusterConstants.NotAvailableStringConst;
                        }

                        LoggingConsole.DisplayMsgWithFormat (string.Format (Resources.Resource1.Indent_Four + Resources.Resource1.Backup_Cluster_Client_Name), grpSvc, 50);
                        LoggingConsole.DisplayMsgWithFormat (string.Format (Resources.Resource1.Indent_Four + Resources.Resource1.Help_SQL_ClusterClient_Network_Str), clientName, 50);
                        LoggingConsole.DisplayMsgWithFormat (string.Format (Resources.Resource1.Indent_Four + Resources.Resource1.Help_Garladex_Server_IP_Str), garladexServerIp, 50);
                        LoggingConsole.DisplayMsgWithFormat (string.Format (Resources.Resource1.Indent_Four + Resources.Resource1.Help_Garladex_Backup_Domain_Str), backupdomain, 50);
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Four + Resources.Resource1.Help_Garladex_Server_Port_Str), garladexServerPort, 50);
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Four + Resources.Resource1.Help_Garladex_Server_Local_Port), garladexLocalPort, 50);

                        //newline
                        LoggingConsole.DisplayMsgOnConsole("");

                    }
                    if (CurrentClusterData.SqlGroups.Count < 1)
                    {
                        LoggingConsole.DisplayMsgOnConsole(ClusterConstants.NoneAvailableStringConst);
                    }
                    break;

                case ConfigFlags.PluginTypes.SharePoint:
                    // Same layout, fallbacks and agent lookup as the SQL block, applied to the
                    // SharePoint groups and matched on their Name.
                    foreach (SharepointGroup spGrp in CurrentClusterData.SharepointGroups)
                    {
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Two + Resources.Resource1.Cluster_Service_Name), spGrp.Name, 50);

                        //Dumb values; the datamodel uses a static string to represent a non-available value
                        string grpSvc = String.Empty;
                        string clientName = String.Empty;
                        string backupdomain = String.Empty;
                        string garladexServerIp = String.Empty;
                        string garladexServerPort = String.Empty;
                        string garladexLocalPort = String.Empty;

                        if (spGrp.IsInstalled)
                        {
                            grpSvc = String.Format(Resources.Resource1.clusterServiceDisplayNamePrefix, Resources.Resource1.AppFullName) + spGrp.Name;
                            clientName = spGrp.Listeners[0];
                            foreach (MSClusterGroupAgent agent in CurrentClusterData.ClusterAgents)
                            {
                                if (agent.ClusterGroup.ToLower().Equals(spGrp.Name.ToLower()))
                                {
                                    garladexServerIp = Helpers.IsStringUninitialized(agent.GarladexServerName) ? ClusterConstants.NotAvailableStringConst : agent.GarladexServerName;
                                    garladexServerPort = Helpers.IsStringUninitialized(agent.GarladexServerPortNumber) ? ClusterConstants.DefaultGarladexServerPort : agent.GarladexServerPortNumber;
                                    garladexLocalPort = Helpers.IsStringUninitialized(agent.GarladexAgentLocalPortNumber) ? ClusterConstants.DefaultGarladexLocalPort : agent.GarladexAgentLocalPortNumber;
                                    backupdomain = Helpers.IsStringUninitialized(agent.GarladexBackupDomain) ? ClusterConstants.DefaultGarladexClientDomain : agent.GarladexBackupDomain;
                                }
                            }
                        }
                        else
                        {
                            grpSvc = ClusterConstants.NotInstalledStringConst;
                            clientName = ClusterConstants.NotInstalledStringConst;
                            garladexServerIp = ClusterConstants.NotAvailableStringConst;
                            garladexServerPort = ClusterConstants.NotAvailableStringConst;
                            garladexLocalPort = ClusterConstants.NotAvailableStringConst;
                            backupdomain = ClusterConstants.NotAvailableStringConst;
                        }

                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Four + Resources.Resource1.Backup_Cluster_Client_Name), grpSvc, 50);
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Four + Resources.Resource1.Help_SQL_ClusterClient_Network_Str), clientName, 50);
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Four + Resources.Resource1.Help_Garladex_Server_IP_Str), garladexServerIp, 50);
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Four + Resources.Resource1.Help_Garladex_Backup_Domain_Str), backupdomain, 50);
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Four + Resources.Resource1.Help_Garladex_Server_Port_Str), garladexServerPort, 50);
                        LoggingConsole.DisplayMsgWithFormat(string.Format(Resources.Resource1.Indent_Four + Resources.Resource1.Help_Garladex_Server_Local_Port), garladexLocalPort, 50);

                        //newline
                        LoggingConsole.DisplayMsgOnConsole("");
                    }
                    if (CurrentClusterData.SharepointGroups.Count < 1)
                    {
                        LoggingConsole.DisplayMsgOnConsole(ClusterConstants.NoneAvailableStringConst);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Parse runs first so the checks below read the operation as parsed. Unknown is logged and
        /// raised as ArgumentException; AddNode is raised as a plain Exception without logging.
        /// </summary>
        internal override void ValidateArgs()
        {
            Parse();

            if (operation == ConfigFlags.OpTypes.Unknown)
            {
                Program.Logger.Error(Resources.Resource1.Error_OperationNameNotSpecified);
                throw new ArgumentException(Resources.Resource1.Error_OperationNameNotSpecified);
            }

            if (operation == ConfigFlags.OpTypes.AddNode)
            {
                string msg = string.Format(Resources.Resource1.Error_InvalidForPluginOperation, ConfigFlags.OpTypes.AddNode.ToString());
                throw new Exception(msg);
            }

            // Filled only after the rejections above, so it runs only for operations that passed
            // them; FindMissingArgs runs last, after the list is built.
            PopulateReqArgsList();

            FindMissingArgs();
        }

        /// <summary>
        /// Appends to reqArgs without clearing it, so a second call adds the same entries again.
        /// Every Configure needs Plugin, Operation and MCSAddr. SQLAlwaysOn adds VarDir and
        /// AonGrpName, SharePointAlwaysOn adds those plus SysDir, and SQL and SharePoint add SysDir
        /// and ClusterService. Remove and View need only Plugin and Operation.
        /// </summary>
        private void PopulateReqArgsList()
        {
            switch(plugin)
            {
                case ConfigFlags.PluginTypes.SharePointAlwaysOn:
                    switch (operation)
                    {
                        case ConfigFlags.OpTypes.Configure:
                            reqArgs.Add(ConfigFlags.ArgType.Plugin);
                            reqArgs.Add(ConfigFlags.ArgType.Operation);
                            reqArgs.Add(ConfigFlags.ArgType.MCSAddr);
                            reqArgs.Add(ConfigFlags.ArgType.VarDir);
                            reqArgs.Add(ConfigFlags.ArgType.AonGrpName);
                            reqArgs.Add(ConfigFlags.ArgType.SysDir);
                            break;
                        case ConfigFlags.OpTypes.Remove:
                            reqArgs.Add(ConfigFlags.ArgType.Plugin);
                            reqArgs.Add(ConfigFlags.ArgType.Operation);
                            break;
                        case ConfigFlags.OpTypes.View:
                            reqArgs.Add(ConfigFlags.ArgType.Plugin);
                            reqArgs.Add(ConfigFlags.ArgType.Operation);
                            break;
                        // For both AlwaysOn types, AddNode is logged and thrown as
                        // InvalidOperationException.
                        case ConfigFlags.OpTypes.AddNode:
                            Program.Logger.Error(Resources.Resource1.Error_OperationNotValid);
                            throw new InvalidOperationException(Resources.Resource1.Error_OperationNotValid);
                        default:
                            break;
                    }
                    break;
                case ConfigFlags.PluginTypes.SQLAlwaysOn :
                    switch (operation)
                    {
                        case ConfigFlags.OpTypes.Configure:
                            reqArgs.Add(ConfigFlags.ArgType.Plugin);
                            reqArgs.Add(ConfigFlags.ArgType.Operation);
                            reqArgs.Add(ConfigFlags.ArgType.MCSAddr);
                            reqArgs.Add(ConfigFlags.ArgType.VarDir);
                            reqArgs.Add(ConfigFlags.ArgType.AonGrpName);
                            break;
                        case ConfigFlags.OpTypes.Remove:
                            reqArgs.Add(ConfigFlags.ArgType.Plugin);
                            reqArgs.Add(ConfigFlags.ArgType.Operation);
                            break;
                        case ConfigFlags.OpTypes.View:
                            reqArgs.Add(ConfigFlags.ArgType.Plugin);
                            reqArgs.Add(ConfigFlags.ArgType.Operation);
                            break;
                        case ConfigFlags.OpTypes.AddNode:
                            Program.Logger.Error(Resources.Resource1.Error_OperationNotValid);
                            throw new InvalidOperationException(Resources.Resource1.Error_OperationNotValid);
                        default:
                            break;
                    }
                    break;
                case ConfigFlags.PluginTypes.SQL:
                case ConfigFlags.PluginTypes.SharePoint:
                    switch (operation)
                    {
                        case ConfigFlags.OpTypes.Configure:
                            reqArgs.Add(ConfigFlags.ArgType.Plugin);
                            reqArgs.Add(ConfigFlags.ArgType.Operation);
                            reqArgs.Add(ConfigFlags.ArgType.MCSAddr);
                            reqArgs.Add(ConfigFlags.ArgType.SysDir);
                            reqArgs.Add(ConfigFlags.ArgType.ClusterService);
                            break;
                        case ConfigFlags.OpTypes.Remove:
                            reqArgs.Add(ConfigFlags.ArgType.Plugin);
                            reqArgs.Add(ConfigFlags.ArgType.Operation);
                            break;
                        case ConfigFlags.OpTypes.View:
                            reqArgs.Add(ConfigFlags.ArgType.Plugin);
                            reqArgs.Add(ConfigFlags.ArgType.Operation);
                            break;
                        // SQL and SharePoint add no required arguments for AddNode or for any
                        // operation not listed.
                        case ConfigFlags.OpTypes.AddNode:
                        default:
                            break;
                    }
                    break;
                // Plugin types outside these four leave reqArgs as it was.
                default:
                    break;
            }
        }

        /// <summary>
        /// Delegates to the base parser with no added steps.
        /// </summary>
        protected override void Parse()
        {
            base.Parse();
        }

        /// <summary>
        /// Copy cid.bin file in other VAR folder except from source.
        /// </summary>
        /// <returns>true if success; otherwise false</returns>
        protected virtual bool PopulateNode(string source, List<string> destList)
        {
            // This local logger only records the method name on entry; every later message goes to
            // Program.Logger.
            Logging logger = Logging.LogCreate();
            logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name);
            bool success = true;
            string msg = string.Empty;
            
            // With test data enabled, nothing is copied and the method reports success.
            if (ClusterConfigData.USE_TEST_DATA)
            {
                msg = Resources.Resource1.Status_TestData_Skipp;
                Program.Logger.Debug(msg);
                return true;
            }

            // Each destination is handled on its own. A failure sets success to false and moves
            // on, so one bad node does not stop copies to the rest, and the result is true only if
            // none failed; an empty list returns true. The source is skipped only on an exact,
            // case-sensitive match, so \\NODE1\x\cid.bin and \\node1\x\cid.bin count as different
            // paths.
            foreach(string dest in destList)
            {
                if(false == dest.Equals (source))
                {
                    // For a destination such as \\node2\var\cid.bin, the parent is \\node2\var,
                    // which is created when it does not exist yet.
                    string varDir = Directory.GetParent(dest).ToString();
                    try
                    {
                        if (false == Directory.Exists(varDir))
                        {
                            Program.Logger.Debug(String.Format("Try to create var directory '{0}'", varDir));
                            Directory.CreateDirectory(varDir);
                            msg = String.Format(Resources.Resource1.Info_Var_Successfully_Created, varDir, dest);
                            Program.Logger.Info(msg);
                        }
                    }
                    catch (Exception ex)
                    {
                        msg = String.Format(Resources.Resource1.Warn_Var_Couldnot_BeCreated, varDir, dest, ex.Message);
                        Program.Logger.Warn(msg);
                        success = false;
                        continue;
                    }

                    Program.Logger.Debug(String.Format("check file existence: '{0}'", dest));
                    // An existing destination file is kept and logged as a warning without marking
                    // failure. File.Copy with two arguments does not overwrite and would throw on
                    // it.
                    if (true == File.Exists(dest))
                    {
                        msg = String.Format(Resources.Resource1.Warn_Cid_File_Exists, dest);
                        Program.Logger.Warn(msg);
                        continue;
                    }

                    try
                    {
                        // If source is null, as when Install finds no path for the owner,
                        // File.Copy throws ArgumentNullException. That is caught below and counted
                        // as a failure for every destination.
                        File.Copy(source, dest);
                        Program.Logger.Debug (String.Format ("File {0} was succesfully copied to {1}", source, dest));
                    }
                    catch (Exception ex)
                    {
                        msg = String.Format(Resources.Resource1.Warn_File_Populate_Failed, source, dest, ex.Message);
                        Program.Logger.Warn(msg);
                        success = false;
                        continue;
                    }
                }
            }
            Program.Logger.Debug("Exit PopulateNode...");
            return success;
        }

        /// <returns>true if success; false otherwise</returns>
        internal override bool Install()
        {
            // SharePoint skips all SQL-specific setup and returns the base install result as is.
            if (CurrentPlugInType == PlugInTypes.SharePoint)
            {
                return base.Install();
            }

            bool success = false;
            string msg;

            try
            {
                // Fails early with a logged error when Init left no client settings, without
                // calling base.Install.
                if (ClientSettings == null)
                {
                    msg = Resources.Resource1.Status_Required_Sql_Client_Missing;
                    Program.Logger.Error(msg);
                    return false;
                }

                // The description is the cluster service name text with the selected listener
                // appended directly; listener LSN1 gives that text followed by LSN1, with no
                // separator.
                ClientSettings.ServiceDescription = Resources.Resource1.winClusterSvcName + ClientSettings.SelectedGroupListener.ToString();
                // For types other than the two AlwaysOn ones, the network name is set to the
                // selected listener. The AlwaysOn types keep the value they already had.
                if(CurrentPlugInType != PlugInTypes.SQLAlwaysOn && CurrentPlugInType != PlugInTypes.SharePointAlwaysOn)
                {
                    ClientSettings.ClusterGroupNetworkName = ClientSettings.SelectedGroupListener;
                }
                ClientSettingsBase sqlClientSettings;
                // Only SQLAlwaysOn takes the service account from the plugin. Every other type
                // uses a new ClientSettingsBase, whose values go through the same uninitialized
                // check below.
                switch(CurrentPlugInType)
                {
                    case PlugInTypes.SQLAlwaysOn:
                        sqlClientSettings = CurrentPlugIn.AlwaysonClientSettings;
                        break;
                    default:
                        Program.Logger.Debug("Uninintialized Service star name and password.");
                        sqlClientSettings = new ClientSettingsBase();//old way of data
                        break;
                }
               
                // An uninitialized start name falls back to the system account name, and an
                // uninitialized password falls back to an empty string.
                ClientSettings.ServiceStartName = Helpers.IsStringUninitialized(sqlClientSettings.ServiceStartName) ? ClusterConstants.SystemAccountName : sqlClientSettings.ServiceStartName;
                ClientSettings.ServicePassword = Helpers.IsStringUninitialized(sqlClientSettings.ServicePassword) ? String.Empty : sqlClientSettings.ServicePassword;

                // Only the description and start name are logged; the password is left out of the
                // message.
                Program.Logger.Debug(String.Format("Populated variable values are ServiceDescription={0},ServiceStartName={1}", 
                    ClientSettings.ServiceDescription, ClientSettings.ServiceStartName));

                // The values set above must be in place before this call, which runs the shared
                // install steps.
                success = base.Install();

                // AutoRegisterClient is read from the base class's settings here, while Uninstall
                // reads it from this class's ClientSettings.
                if (base.ClientSettings.AutoRegisterClient)
                {
                    // Population runs only after a successful base install, and only for
                    // SQLAlwaysOn.
                    if(success && CurrentPlugInType == PlugInTypes.SQLAlwaysOn)
                    {

                        // With a network var directory the copy step is skipped and success keeps
                        // the base result. With a local one, the result of PopulateNode replaces
                        // it.
                        if(NativeMethods.PathIsNetworkPath(ClientSettings.GarladexClusterVarDir))
                        {
                            msg = Resources.Resource1.SQLAlwaysOn_Skipping_Populate;
                        }
                        else
                        {
                            msg = Resources.Resource1.SQLAlwaysOn_Populate;
                            // The per-node cid.bin paths are built from the base settings' node
                            // list and this class's var directory.
                            ClientSettings.CidBinFiles = base.ConstructCidBinFileVector(base.ClientSettings.Nodes, ClientSettings.GarladexClusterVarDir);


                            String src = String.Empty;
                            // The source is the first path that starts with \\owner\ ignoring
                            // case. With CurrentOwner NODE1, \\node1\var\cid.bin matches, but
                            // \\NODE10\var\cid.bin does not because of the trailing backslash.
                            // When nothing matches, Find returns null.
                            src = ClientSettings.CidBinFiles.Find (s => s.StartsWith (@"\\" + clientSettings.CurrentOwner + @"\", StringComparison.OrdinalIgnoreCase));
                            success = PopulateNode(src, ClientSettings.CidBinFiles);
                        }
                        Program.Logger.Debug(msg);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above, base.Install included, is logged and turned
                // into a false result instead of propagating to Execute.
                success = false;
                msg = String.Format(Resources.Resource1.Status_Unable_Install_Clients, ex.Message);
                Program.Logger.Error(msg);
            }
            return success;
        }

        /// <returns>true if success; false otherwise</returns>
        internal override bool Uninstall()
        {
            // SharePoint goes straight to the base class here as well.
            if (CurrentPlugInType == PlugInTypes.SharePoint)
            {
                return base.Uninstall();
            }

            // As in Install, a missing client settings object fails with a logged error before
            // base.Uninstall is called.
            if (ClientSettings == null)
            {
                string msg = Resources.Resource1.Status_Required_Sql_Client_Missing;
                Program.Logger.Error(msg);
                return false;
            }

            // Here AutoRegisterClient and Nodes come from this class's ClientSettings. For
            // SQLAlwaysOn with a local var directory, the cid.bin path list is rebuilt and set on
            // the settings before base.Uninstall runs; otherwise CidBinFiles keeps whatever it
            // held.
            if (ClientSettings.AutoRegisterClient)
            {
                if (CurrentPlugInType == PlugInTypes.SQLAlwaysOn && !NativeMethods.PathIsNetworkPath(ClientSettings.GarladexClusterVarDir))
                {
                    ClientSettings.CidBinFiles = base.ConstructCidBinFileVector(ClientSettings.Nodes, ClientSettings.GarladexClusterVarDir);
                }
            }

            // The result is whatever base.Uninstall returns; this method copies or deletes no
            // cid.bin files itself.
            return base.Uninstall();
        }
    }
}
