/*
 * Installs and uninstalls a backup agent in failover-cluster mode. It creates an agent service on
 * each cluster node and builds the agent's startup parameter string. It then creates a cluster
 * resource in the configured group that carries those parameters, and can start that resource and
 * check that the agent registered. Init must run first, because it loads ClientSettings, which
 * every other method reads. ConstructAgentServiceParameters must run before
 * CreateAvagentClusterResource, since the resource is created from the AgentParameters value that
 * it stores. When an install step fails, InstallCleanup removes what earlier steps created, chosen
 * by the InstallSteps value. Uninstall walks the steps in reverse, and any failure aborts the
 * rest.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using RENRILIO.FENDABEX.Common;
using System.Text;
using RENRILIO.FENDABEX.ClusterConfig.Console.Resources;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;
using static RENRILIO.FENDABEX.Common.PlugIn;


namespace RENRILIO.FENDABEX.ClusterConfig.Console
{
    /// <summary>
    /// Failover workflow built on WorkFlowBase. ClientSettings stays null until Init runs, so
    /// Install and Uninstall depend on Init having been called.
    /// </summary>
    class WorkFlowFailover : WorkFlowBase
    {
        /// <summary>
        /// Backing field for ClientSettings. Uninstall reads it both directly and through the
        /// property, and both refer to the same object.
        /// </summary>
        private FailoverClientSettings clientSettings;

        /// <summary>
        /// The client settings for the failover
        /// </summary>
        internal FailoverClientSettings ClientSettings
        {
            get { return clientSettings; }
            set { clientSettings = value; }
        }

        /// <summary>
        /// Runs the base initialization before reading CurrentPlugIn. The cast requires the
        /// plug-in's GetClientSettings to return a FailoverClientSettings; any other runtime type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        internal override void Init()
        {
            base.Init();
            this.ClientSettings = (FailoverClientSettings)this.CurrentPlugIn.GetClientSettings();
        }

        /// <summary>
        /// Only forwards the arguments to the base class; failover settings are loaded later by
        /// Init, not here.
        /// </summary>
        internal WorkFlowFailover(string[] tempArgs)
            : base(tempArgs)
        { 
            }

        /// <summary>
        /// Installing client using avagent.  This code is used by the Wizard and Installer to install the failover client
        /// </summary>
        /// <returns></returns>
        internal override bool Install()
        {

            // Starts false and is set only by the step results, so every path that throws leaves
            // it false for the finally block and the final service-marking loop.
            bool bRet = false;

            ClusterConfigData data = this.CurrentClusterData;
            String avagentServiceName = ClientSettings.ServiceName;
            String avagentClusterGroupResourceName = ClientSettings.ClusterGroupAgentResourceName;
            String avagentServiceDisplayName = ClientSettings.ServiceDisplayName;
            // The description is the formatted prefix with the application name, followed directly
            // by the cluster group name with no separator added.
            String avagentServiceDescription = string.Format(Resource1.clusterServiceDescriptionPrefix, Resource1.AppFullName) + ClientSettings.ClusterGroupName;
            // An uninitialized start name falls back to the system account constant, and an
            // uninitialized password becomes an empty string, so the install call never receives
            // an uninitialized value for either.
            String avagentServiceStartName = Helpers.IsStringUninitialized(ClientSettings.ServiceStartName) ? ClusterConstants.SystemAccountName : ClientSettings.ServiceStartName;
            String avagentServicePassword = Helpers.IsStringUninitialized(ClientSettings.ServicePassword) ? String.Empty : ClientSettings.ServicePassword;
            String clusterGroupNetworkResourceName = ClientSettings.ClusterGroupNetworkName;
            // The IP address resource name is derived from the backup agent name, e.g. a
            // BackupAgentName of "agent1" gives "agent1 address resource".
            String clusterGroupNetworkIPAddressResourceName = data.BackupAgentName + " address resource";

            // Only logs that the start name was uninitialized; the message shows the service name,
            // and the fallback itself was already applied above.
            if (Helpers.IsStringUninitialized(ClientSettings.ServiceStartName))
            {
                Program.Logger.Debug(string.Format("ClientSettings.ServiceStartName is uninitialized '{0}'", avagentServiceName));
            }

            string outputMsg = "Preparing to install the " + this.ProductName + " clients...";
            Program.Logger.Info(outputMsg);

            // Test-data mode waits one second, marks matching services as installed and returns
            // true, without touching any node or cluster object. Matching is by suffix: a
            // ServiceName of "xSQL" matches a service named "SQL".
            if (ClusterConfigData.USE_TEST_DATA)
            {
                Thread.Sleep(1000);
                foreach (ClusterGroupService service in this.CurrentClusterData.ClusterGroupServices)
                {
                    if (ClientSettings.ServiceName.EndsWith(service.Name))
                    {
                        Program.Logger.Debug(string.Format("Service '{0}' successfully installed.", service.Name));
                        service.IsInstalled = true;
                    }
                }
                return true;
            }

            // Each failing step below cleans up what it can and then throws, so the catch block
            // turns every failure, including failures of parameter construction, into a false
            // return with a logged message.
            try
            {
                //Construct "avagent" service on every cluster node with help of powershell
                //ClientSettings.Nodes need to be set, so if it is not set yet, here will setup it.
                if (ClientSettings.Nodes == null || ClientSettings.Nodes.Length < 1)
                    ClientSettings.Nodes = ConstructNodes(true);

                // Must run before CreateAvagentClusterResource, because it stores AgentParameters,
                // which that method passes to the cluster resource. It throws for the
                // ProxyFileServer or an unrecognised plug-in type, which aborts installation
                // before anything is created.
                this.ConstructAgentServiceParameters();
                this.ConstructPluginParameters();
                Program.Logger.Debug(string.Format("Install Agent Service On Nodes with next parameters: nodes={0}, service name={1}, service display name={2}, service description={3}, service Start Name={4}", string.Join(", ", ClientSettings.Nodes), avagentServiceName, avagentServiceDisplayName, avagentServiceDescription, avagentServiceStartName));
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Console_Info_Installing_Agent_Service);
                // Creates the agent service on every node in ClientSettings.Nodes. When
                // ClientSettings.Nodes was empty, it was filled just above by
                // ConstructNodes(true).
                bRet = InstallAgentServiceOnNodes(ClientSettings.Nodes, avagentServiceName, avagentServiceDisplayName, avagentServiceDescription, avagentServiceStartName, avagentServicePassword);

                if (bRet)
                {
                    outputMsg = "Successfully installed agent on nodes";
                    Program.Logger.Info(outputMsg);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, outputMsg);
                }
                else
                {
                    outputMsg = "Service on nodes not installed";
                    Program.Logger.Error(outputMsg);
                    // Only the per-node services exist at this point, so cleanup for this step
                    // deletes them from the nodes. The exception that follows is caught below and
                    // turned into a false result.
                    this.InstallCleanup(InstallSteps.CreateAvagentService, ClientSettings.Nodes);
                    throw new Exception(outputMsg);
                }

                Program.Logger.Info(string.Format("serviceName={0}, clusterGroupAgentResourceName={1}, clusterGroupNetworkResourceName={2}, clusterGroupNetworkIpAddressResourceName={3}", avagentServiceName, avagentClusterGroupResourceName, clusterGroupNetworkResourceName, clusterGroupNetworkIPAddressResourceName));
                //Construct "avagent" resource inside cluster group with help of powershell with its associated service and network resource.
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Console_Info_Create_Cluster_Resource);
                // CreateAvagentClusterResource handles its own exceptions and reports failure only
                // through its return value, so the failure branch below must throw to stop the
                // install.
                bRet = CreateAvagentClusterResource(avagentServiceName, avagentClusterGroupResourceName, clusterGroupNetworkResourceName, clusterGroupNetworkIPAddressResourceName);

                if (bRet)
                {
                    outputMsg = "Successfully installed the RENRILIO Garladex clients";
                    Program.Logger.Info(outputMsg);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, outputMsg);
                }
                else
                {
                    outputMsg = "Unable to install the RENRILIO Garladex clients";
                    Program.Logger.Error(outputMsg);
                    // At this stage cleanup deletes the cluster resource first and then the agent
                    // services on all nodes.
                    this.InstallCleanup(InstallSteps.CreateAvagentClusterResource, ClientSettings.Nodes);
                    throw new Exception("Failed in CreateAvagentClusterResource()");
                }

                /* 3.Start the resource*/
                string tMessage = string.Empty;

                // Starting the resource and checking registration run only when AutoRegisterClient
                // is set; otherwise installation is reported complete right after the resource is
                // created.
                if (ClientSettings.AutoRegisterClient)
                {
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Console_Info_Start_Backup_Agent);
                    if (!StartBackupAgent(avagentClusterGroupResourceName))
                    {
                        // The last Win32 error code is turned into text, and a code of zero is
                        // reported as "Unknown" instead of the system message for success.
                        int intErr = Marshal.GetLastWin32Error();
                        Win32Exception ex = new Win32Exception(intErr);
                        string displayErrMsg = intErr == 0 ? "Unknown" : ex.Message;
                        tMessage = "Cannot start the cluster resource agent" + avagentClusterGroupResourceName + "' due to the following reason: " + displayErrMsg;
                        Program.Logger.Error(tMessage);
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tMessage);
                        // InstallCleanup takes no action for the StartBackupAvagent step, so the
                        // created resource and services stay in place when the start fails.
                        this.InstallCleanup(InstallSteps.StartBackupAvagent, ClientSettings.Nodes);
                        throw new Exception(tMessage);
                    }
                    tMessage = "Successfully started the cluster resource agent '" + avagentClusterGroupResourceName + "'";
                    Program.Logger.Info(tMessage);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, tMessage);

                    //Register avagent onto MC using firstboot
                    Program.Logger.Debug(string.Format("Variables for check registration GarladexClusterVarDir={0}, ServiceName={1}, GarladexServerName={2}", ClientSettings.GarladexClusterVarDir, ClientSettings.ServiceName, this.GarladexServerSettings.GarladexServerName));
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Console_Info_Check_Registration);
                    // Checks registration using the cluster var directory, the service name and
                    // the server name, after the resource has started successfully.
                    if (!CheckRegistration(ClientSettings.GarladexClusterVarDir, ClientSettings.ServiceName, this.GarladexServerSettings.GarladexServerName))
                    {
                        // The server shown in the error is its name or its IP, following the same
                        // UseServerNameNotIP choice used when building the agent's address
                        // parameter.
                        string garladexServer = this.GarladexServerSettings.UseServerNameNotIP ? this.GarladexServerSettings.GarladexServerName : GarladexServerSettings.GarladexServerIP;
                        int intErr = Marshal.GetLastWin32Error();
                        Win32Exception excpt = new Win32Exception(intErr);
                        // With no error code, the message omits a reason and points the user to
                        // the agent log instead.
                        if (intErr == 0)
                            tMessage = string.Format(Resource1.Error_Registering_Server_No_Reason, Resource1.AppShortName, garladexServer) + Resource1.Check_Avagent_Log_For_More_Info;
                        else
                            tMessage = string.Format(Resource1.Error_Registering_Server, Resource1.AppShortName, garladexServer, excpt.Message);
                        Program.Logger.Error(tMessage);
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tMessage);
                        // A registration failure deletes both the cluster resource and the node
                        // services, the same as a failure to create the resource.
                        this.InstallCleanup(InstallSteps.CheckRegistration, ClientSettings.Nodes);
                        throw new Exception("CheckRegistration() failed");
                    }

                    tMessage = string.Format(Resource1.Status_Registered_Successfully, ClientName);
                    Program.Logger.Info(tMessage);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, tMessage);

                    outputMsg = string.Format(Resource1.Status_Started_Successfully, ClientName);
                    Program.Logger.Info(outputMsg);
                }

                // Replaces any earlier message, so a successful run logs this completion text in
                // the finally block.
                outputMsg = string.Format(Resource1.Status_Completed_Installation, CurrentPlugIn.OfficialName, LocalNodeName);
            }
            catch (Exception e)
            {
                // Any exception from the try block, whether thrown by a step above or raised
                // inside a called method, is reported with its message and forces a false result.
                outputMsg = string.Format(Resource1.Status_Failed_Instalation, e.Message);
                bRet = false;
            }
            finally
            {
                if (bRet)
                    Program.Logger.Info(outputMsg);
                else
                    Program.Logger.Error(outputMsg);
            }

            // Services are marked installed only on success, using the same suffix match as the
            // test-data branch.
            foreach (ClusterGroupService service in this.CurrentClusterData.ClusterGroupServices)
            {
                if (bRet && ClientSettings.ServiceName.EndsWith(service.Name))
                {
                    Program.Logger.Debug(string.Format("Service '{0}' successfully installed.", service.Name));
                    service.IsInstalled = true;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Builds the agent's command-line parameter string from the server settings and client
        /// settings, stores it in AgentParameters and returns it.
        /// </summary>
        protected override string ConstructAgentServiceParameters()
        {
            string tMessage = Resource1.Status_Constructing_Startup_Param_Failover;
            Program.Logger.Info(tMessage);

            //ASSERT: GarladexSettings are set
            //ASSERT: ClusterConfig is set


            ClusterConfigData data = this.CurrentClusterData;

            // Trailing backslashes are trimmed before quoting, so that "C:\var\" becomes
            // "\"C:\var\"" and the closing quote is never preceded by a backslash.
            string avagentClusterVarDir = "\"" + ClientSettings.GarladexClusterVarDir.TrimEnd(new char[] { '\\' }) + "\"";
            // The log file path is the trimmed var directory, a backslash and the log file name,
            // all inside one pair of quotes.
            string avagentClusterLogFile = "\"" + ClientSettings.GarladexClusterVarDir.TrimEnd(new char[] { '\\' }) + "\\" + ClusterConstants.avagentLogFile + "\"";
            string avagentClusterSysDir = "\"" + this.GarladexServerSettings.GarladexSysDir.TrimEnd(new char[] { '\\' }) + "\"";
            // An uninitialized bind address is later written as "." rather than left empty.
            string netBindIP = this.GarladexServerSettings.NetBindIP; // No address in the network information means '.'.
            string disableApi = string.Empty;
            string disableWebRestart = string.Empty;
            string disableWebRestore = string.Empty;

            // Only the SQL and SharePoint plug-in families are accepted. SQL types set the disable
            // flag to "true", SharePoint types set it to "false", and web restart and restore stay
            // empty for both. ProxyFileServer and any other type throw.
            switch (base.CurrentPlugInType)
            {
                case PlugInTypes.ProxyFileServer:
                    tMessage = string.Format(Resource1.Status_Unexpected_Plugin, this.CurrentPlugInType.ToString());
                    Program.Logger.Error(tMessage);
                    throw new Exception(tMessage);
                case PlugInTypes.SQLAlwaysOn:
                case PlugInTypes.SQL:
                    disableApi = "true";
                    disableWebRestart = string.Empty;
                    disableWebRestore = string.Empty;
                    break;
                case PlugInTypes.SharePoint:
                case PlugInTypes.SharePointAlwaysOn:
                    disableApi = "false";
                    disableWebRestart = string.Empty;
                    disableWebRestore = string.Empty;
                    break;
                default:
                    tMessage = Resource1.Error_Unknown_Plugin;
                    Program.Logger.Error(tMessage);
                    throw new Exception(tMessage);
            }

            // The service parameter goes first, followed by the server address and port, the
            // network binding, the domain, the directories, the pin files, the flags, the IP list
            // and the address family.
            StringBuilder sb = new StringBuilder();
            sb.Append(ClusterConstants.serviceParameter);
            // The server is addressed by name when UseServerNameNotIP is set, and by IP otherwise.
            if (this.GarladexServerSettings.UseServerNameNotIP)
                sb.Append(" " + ClusterConstants.mcsAddressParameter + GarladexServerSettings.GarladexServerName);
            else
                sb.Append(" " + ClusterConstants.mcsAddressParameter + GarladexServerSettings.GarladexServerIP);

            sb.Append(" " + ClusterConstants.mcsPortParameter + GarladexServerSettings.GarladexServerPortNumber);
            // An uninitialized bind address gives the parameter followed by "." and nothing else.
            sb.Append(" " + ClusterConstants.netBindParameter + (Helpers.IsStringUninitialized(netBindIP) ? "." : netBindIP));
            sb.Append(" " + ClusterConstants.dpnDomainParameter + GarladexServerSettings.GarladexBackupDomain);
            sb.Append(" " + ClusterConstants.varDirParameter + avagentClusterVarDir);
            sb.Append(" " + ClusterConstants.logfileParameter + avagentClusterLogFile);
            sb.Append(" " + ClusterConstants.sysDirParameter + avagentClusterSysDir);
            // Two pin files are listed, separated by a comma: the workflow's PinFile first, then
            // windows.pin.
            sb.Append(" " + ClusterConstants.pinIncludeParameter + this.PinFile + ",windows.pin");
            sb.Append(" " + ClusterConstants.disableGuiFlag + disableApi);
            // Both web values are empty for every accepted plug-in type, so these two appends add
            // only spaces to the string.
            sb.Append(" " + disableWebRestart);
            sb.Append(" " + disableWebRestore);
            // The concatenated network list is wrapped in double quotes as a single argument.
            sb.Append(" " + ClusterConstants.iplistParameter + string.Format("\"{0}\"", this.ConcatenatedNetworkList));

            // The address family is written as 4 when IsIPv4 is true and as 6 otherwise.
            if (IsIPv4)
                sb.Append(" " + ClusterConstants.ipAddrFamily + "4");
            else
                sb.Append(" " + ClusterConstants.ipAddrFamily + "6");


            // Stored in AgentParameters so that CreateAvagentClusterResource can pass it to the
            // cluster resource it creates.
            this.AgentParameters = sb.ToString();


            tMessage = string.Format(Resource1.Status_Constructing_Startup_Param_Success, this.PinFile);
            Program.Logger.Info(tMessage);
            Program.Logger.Info(string.Format(Resource1.Info_Startup_Param_Are, this.AgentParameters));

            return this.AgentParameters;
        }


        /// <summary>
        /// Create backup agent resource on windows cluster pane.
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="clusterGroupAgentResourceName"></param>
        /// <param name="clusterGroupNetworkResourceName"></param>
        /// <param name="clusterGroupNetworkIPAddressResourceName"></param>
        /// <returns>boolean for creation success</returns>
        protected bool CreateAvagentClusterResource(string serviceName, string clusterGroupAgentResourceName,
            string clusterGroupNetworkResourceName, string clusterGroupNetworkIPAddressResourceName)
        {
            // Reports failure through its return value: the exception thrown on failure is caught
            // within this same method, logged, and turned into false.
            bool bRet = true;
            string resultMsg = String.Empty;
            ClusterConfigData data = this.CurrentClusterData;

            try
            {
                resultMsg = string.Format(Resource1.Status_Starting_Create_Resource, clusterGroupAgentResourceName, ClientSettings.ClusterGroupName);
                // Creates the resource in the configured cluster group, tied to the service and
                // network resource, using the AgentParameters built earlier.
                bRet = base.CreateAgentResourceInClusterGroup(ClientSettings.ClusterGroupName, clusterGroupAgentResourceName, serviceName, clusterGroupNetworkResourceName, this.AgentParameters);

                if (bRet)
                {
                    resultMsg = string.Format(Resource1.Status_Created_Resource, clusterGroupAgentResourceName, ClientSettings.ClusterGroupName);
                    Program.Logger.Info(resultMsg);
                }
                else
                {
                    // A zero error code is shown as the resource's Unknown text; any other code is
                    // shown as its system message.
                    int intErr = Marshal.GetLastWin32Error();
                    Win32Exception excpt = new Win32Exception(intErr);
                    string displayErrMsg = intErr == 0 ? Resource1.Unknown : excpt.Message;
                    resultMsg = string.Format(Resource1.Status_Created_Resource_Failed, clusterGroupAgentResourceName, displayErrMsg);
                    Program.Logger.Error(resultMsg);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, resultMsg);
                    // Jumps to this method's own catch block, which logs a second message naming
                    // the group, the data's BackupAgentServiceName and this exception's text.
                    throw new Exception("CreateAgentResourceInClusterGroup() returns failure.");
                }
            }
            catch (Exception e)
            {
                string tMessage = string.Format(Resource1.Status_Cannot_Created_Service, ClientSettings.ClusterGroupName, data.BackupAgentServiceName, e.Message);
                Program.Logger.Error(tMessage);
                bRet = false;
            }
            return bRet;
        }


        /// <summary>
        /// Delete stale cluster resources/services if access-abortive failures were experienced under particular install stages.
        /// </summary>
        /// <param name="step"></param>
        /// <param name="nodes"></param>
        /// <returns>True: cleanup is successful</returns>
        protected bool InstallCleanup(InstallSteps step, string[] nodes)
        {
            // Returns false only when an exception escapes a step; failed deletions are logged and
            // still return true.
            bool bRet = true;
            // The no-cleanup program flag skips all removal and reports success.
            if (Program.DONT_PERFORM_CLEANUP)
            {
                Program.Logger.Info(string.Format(Resource1.Info_Skipping_Installation_Cleanup, ClusterConstants.clusterConfigWizardNoCleanupFlag));
                return bRet;
            }

            string resultMsg = Resource1.Status_Performing_Install_Cleanup;
            ClusterConfigData data = this.CurrentClusterData;
            string avagentServiceName = ClientSettings.ServiceName;
            string avagentClusterGroupResourceName = ClientSettings.ClusterGroupAgentResourceName;

            Program.Logger.Info(resultMsg);
            LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, resultMsg);

            try
            {
                // Cleanup depends on how far the install got. After the resource or registration
                // step, the resource and then the node services are deleted; after the service
                // step, only the services are deleted; after the start step, nothing is removed.
                switch (step)
                {
                    case InstallSteps.CreateAvagentClusterResource:
                    case InstallSteps.CheckRegistration:
                        // Remove the cluster resources if the permcheck failed
                        if (base.DeleteClusterResource(avagentClusterGroupResourceName))
                            resultMsg = string.Format(Resource1.Status_Successfully_Deleted_Resource, avagentClusterGroupResourceName);
                        else
                        {
                            // The error text is built the same way for every failed deletion: code
                            // zero gives the Unknown text, and any other code gives the system
                            // message.
                            int intErr = Marshal.GetLastWin32Error();
                            Win32Exception excpt = new Win32Exception(intErr);
                            string displayErrMsg = intErr == 0 ? Resource1.Unknown : excpt.Message;
                            resultMsg = string.Format(Resource1.Status_Unable_Delete_Resource, avagentClusterGroupResourceName, displayErrMsg);
                        }
                        Program.Logger.Info(resultMsg);

                        // Remove the agent on all the nodes.
                        if (base.DeleteAgentServiceOnNodes(nodes, avagentServiceName))
                            resultMsg = string.Format(Resource1.Status_Deleting_Service_Success, avagentServiceName);
                        else
                        {
                            int intErr = Marshal.GetLastWin32Error();
                            Win32Exception excpt = new Win32Exception(intErr);
                            string displayErrMsg = intErr == 0 ? Resource1.Unknown : excpt.Message;
                            resultMsg = string.Format(Resource1.Status_Unable_Delete_Service, avagentServiceName, displayErrMsg);
                        }
                        Program.Logger.Info(resultMsg);
                        break;

                    case InstallSteps.CreateAvagentService:
                        // Remove the agent on all the nodes.
                        if (base.DeleteAgentServiceOnNodes(nodes, avagentServiceName))
                            resultMsg = string.Format(Resource1.Status_Deleting_Service_Success, avagentServiceName);
                        else
                        {
                            int intErr = Marshal.GetLastWin32Error();
                            Win32Exception excpt = new Win32Exception(intErr);
                            string displayErrMsg = intErr == 0 ? Resource1.Unknown : excpt.Message;
                            resultMsg = string.Format(Resource1.Status_Unable_Delete_Service, avagentServiceName, displayErrMsg);
                        }
                        Program.Logger.Info(resultMsg);
                        break;

                    case InstallSteps.StartBackupAvagent:
                        break;

                    default:
                        Program.Logger.Info(Resource1.Status_Unknown_InstallStep);
                        break;
                }
            }
            catch (Exception e)
            {
                // The exception is logged with the step's enum name, and the method reports
                // failure.
                bRet = false;
                resultMsg = string.Format(Resource1.Status_Failed_InstallStep, step.ToString(), e.Message);
                Program.Logger.Error(resultMsg);
            }

            return bRet;

        }

        /// <summary>
        /// Uninstall the backup agent client
        /// </summary>
        /// <returns></returns>
        internal override bool Uninstall()
        {
            // Uninstall reverses the install in order: it uninitializes the agent at the server,
            // deletes the cluster resource, deletes the services on the nodes, and then deletes
            // the registration and certificate files.
            bool bRet = false;

            // Shared across the steps, and reused to test for the marked-for-delete code after the
            // service deletion.
            int intErr = 0;

            ClusterConfigData data = this.CurrentClusterData;
            string tMessage = string.Format(Resource1.Status_Preparing_Uninstall, this.ProductName);
            Program.Logger.Info(tMessage);

            // Test-data mode only marks matching services as not installed and returns true.
            if (ClusterConfigData.USE_TEST_DATA)
            {
                Thread.Sleep(1000);
                foreach (ClusterGroupService service in this.CurrentClusterData.ClusterGroupServices)
                {
                    if (ClientSettings.ServiceName.EndsWith(service.Name))
                    {
                        Program.Logger.Debug(string.Format("Service '{0}' successfully uninstalled.", service.Name));
                        service.IsInstalled = false;
                    }
                }
                return true;
            }


            // Each step throws on failure without undoing earlier steps, so a failure partway
            // through leaves the later steps not done.
            try
            {
                String avagentServiceName = ClientSettings.ServiceName;
                String avagentClusterGroupResourceName = ClientSettings.ClusterGroupAgentResourceName;
                String avagentClusterGroupName = ClientSettings.ClusterGroupName;

                /*1. Uninitialize the agent at MC server via MC CLI*/
                //Delete the resource from cluster
                if (ClientSettings.Nodes == null || ClientSettings.Nodes.Length < 1)
                    ClientSettings.Nodes = ConstructNodes(false);

                // 1 b.Uninitialize the resource from MC.
                Program.Logger.Info(string.Format("Uninitializing avagent '{0}' from MC server(clusterGroupName: {1})", avagentClusterGroupResourceName, avagentClusterGroupName));
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Console_Info_Uninitialize_Agent);
                // Uninitializes the agent using the cluster resource name and the group name. This
                // runs before the resource is deleted.
                bRet = UninitializeAgent(avagentClusterGroupResourceName, avagentClusterGroupName);

                if (bRet)
                {
                    tMessage = string.Format(Resource1.Status_Uninitialize_Successfully, avagentClusterGroupResourceName);
                    Program.Logger.Info(tMessage);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, tMessage);
                }
                else
                {
                    intErr = Marshal.GetLastWin32Error();
                    Win32Exception ex = new Win32Exception(intErr);
                    string displayErrMsg = intErr == 0 ? Resource1.Unknown : ex.Message;
                    tMessage = string.Format(Resource1.Status_Uninitializing_Agent_Failed, avagentClusterGroupResourceName, displayErrMsg);
                    Program.Logger.Error(tMessage);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tMessage);
                    throw new Exception(tMessage);
                }

                // 1 c.Remove avagent cluster resources
                Program.Logger.Info(string.Format(Resource1.Info_Deleting_Cluster_Resource, avagentClusterGroupResourceName));
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Console_Info_Delete_Cluster_Resource);
                // Deletes the cluster resource. Its success and failure messages are formatted
                // with the service name rather than the resource name.
                bRet = DeleteClusterResource(avagentClusterGroupResourceName);

                if (bRet)
                {
                    tMessage = string.Format(Resource1.Status_Successfully_Deleted_Resource, avagentServiceName);
                    Program.Logger.Info(tMessage);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, tMessage);
                }
                else
                {
                    intErr = Marshal.GetLastWin32Error();
                    Win32Exception ex = new Win32Exception(intErr);
                    string displayErrMsg = intErr == 0 ? Resource1.Unknown : ex.Message;
                    tMessage = string.Format(Resource1.Status_Unable_Delete_Resource, avagentServiceName, displayErrMsg);
                    Program.Logger.Error(tMessage);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tMessage);
                    throw new Exception(tMessage);
                }

                // 1 d.Remove avagent service resources.
                string strNodeList = Helpers.ConvertStringArrayToString(ClientSettings.Nodes);
                Program.Logger.Info(string.Format(Resource1.Info_Deleting_Service, avagentServiceName, strNodeList));
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resource1.Console_Info_Delete_Agent_Service);
                bRet = DeleteAgentServiceOnNodes(ClientSettings.Nodes, avagentServiceName);
                // The error code is read even when the deletion reports success, so that a service
                // only marked for deletion can be told apart from one fully removed.
                intErr = Marshal.GetLastWin32Error();
                if (bRet)
                {
                    Win32Exception ex = new Win32Exception(intErr);
                    // A service marked for deletion still counts as success, but a warning and a
                    // note are logged and shown instead of the all-nodes success message.
                    if (intErr == ClusterConstants.ERROR_SERVICE_MARKED_FOR_DELETE)
                    {
                        bRet = true;
                        tMessage = Resource1.Status_Successfully_Uninstalled_Service;
                        Program.Logger.Warn(tMessage);
                        tMessage = Resource1.Status_Unintallation_Note;
                        Program.Logger.Warn(tMessage);
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.WARN, tMessage);
                    }
                    else
                    {
                        tMessage = Resource1.Status_Successfully_Uninstalled_Service_All_Nodes;
                        Program.Logger.Info(String.Format(tMessage));
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, tMessage);
                    }
                }
                else
                {
                    Win32Exception ex = new Win32Exception(intErr);
                    string displayErrMsg = intErr == 0 ? Resource1.Unknown : ex.Message;
                    tMessage = string.Format(Resource1.Status_Unable_Delete_Service, avagentServiceName, displayErrMsg);
                    Program.Logger.Error(tMessage);
                    LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, tMessage);
                    throw new Exception(tMessage);
                }

                /* 2.*/
                // Delete registration info
                tMessage = Resource1.Status_Clearing_Reg_Data;
                Program.Logger.Info(tMessage);

                // Only a null list is replaced, by one built from the var directory and the cid
                // file name; an empty list is passed to DeleteFiles unchanged.
                if (ClientSettings.CidBinFiles == null)
                {
                    Program.Logger.Debug(string.Format("CidBinFiles is empty, create default one from var directory."));
                    ClientSettings.CidBinFiles = ConstructFileList(ClientSettings.GarladexClusterVarDir, new List<string> { ClusterConstants.cidFile });
                }
                // Failing to delete the registration files aborts the uninstall before the
                // certificate files are touched.
                bRet = DeleteFiles(ClientSettings.CidBinFiles);
                if (bRet)
                {
                    tMessage = string.Format(Resource1.Status_Successfully_Deleted_Clients, Resource1.AppFullName);
                    Program.Logger.Info(tMessage);
                }
                else
                {
                    tMessage = string.Format(Resource1.Status_Unable_Uninstall, Resource1.AppFullName);
                    Program.Logger.Error(tMessage);
                    throw new Exception(tMessage);
                }

                // Delete the Garladex cert.bin and dpnkeystore.bin files
                List<string> certFiles = new List<string>();
                // Certificate files are deleted only when the sys directory is set; otherwise this
                // step is skipped and the result from the file deletion above stands.
                if (!Helpers.IsStringUninitialized(this.clientSettings.GarladexClusterSysDir))
                {
                    certFiles = ConstructFileList(this.clientSettings.GarladexClusterSysDir, ClusterConstants.certFiles);
                    Program.Logger.Info(string.Join(", ", certFiles));
                    bRet = DeleteFiles(certFiles);
                    if (bRet)
                    {
                        tMessage = string.Format(Resource1.Workflow_Failover_CerDeletion_Succeed, Resource1.AppFullName);
                        Program.Logger.Info(tMessage);
                    }
                    else
                    {
                        tMessage = string.Format(Resource1.Workflow_Failover_CerDeletion_Failed, Resource1.AppFullName);
                        Program.Logger.Error(tMessage);
                        throw new Exception(tMessage);
                    }
                }

                // A run that reaches this point logs the completion message as info in the finally
                // block.
                tMessage = string.Format(Resource1.Status_Uninstallation_Completed, CurrentPlugIn.OfficialName, LocalNodeName);
                Program.Logger.Info(tMessage);
            }
            catch (Exception e)
            {
                // Any failure replaces the message with the uninstall-failed text and forces a
                // false result.
                tMessage = string.Format(Resource1.Status_Unable_Uninstall_Spec_Clients, e.Message);
                bRet = false;
            }
            finally
            {
                if (bRet)
                    Program.Logger.Info(tMessage);
                else
                    Program.Logger.Error(tMessage);
            }

            // Services are marked uninstalled only on success. Unlike Install, a match also counts
            // when the service name ends with the service's PartOfGroup value.
            if (bRet)
            {
                foreach (ClusterGroupService service in this.CurrentClusterData.ClusterGroupServices)
                {
                    if (ClientSettings.ServiceName.EndsWith(service.Name) || ClientSettings.ServiceName.EndsWith(service.PartOfGroup))
                    {
                        Program.Logger.Debug(string.Format("Service '{0}' successfully uninstalled.", service.Name));
                        service.IsInstalled = false;
                    }
                }
            }

            return bRet;
        }

        /// <summary>
        /// Numbered from 1 in the order Install performs the steps; InstallCleanup uses these
        /// values to decide what to remove.
        /// </summary>
        protected enum InstallSteps { CreateAvagentService = 1, CreateAvagentClusterResource, StartBackupAvagent, CheckRegistration, };
    }
}
