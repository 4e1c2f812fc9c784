/*
 * Runs the console configure, remove and view operations for a SharePoint client on a cluster,
 * adding SharePoint-specific settings on top of the SQL workflow it extends. Execute validates the
 * environment, builds the client settings, casts the plug-in's settings to
 * SharepointClientSettings and calls Init, then picks an action by operation. Install copies the
 * service description and group network name from the plug-in before handing over to the base
 * install. Uninstall may rebuild the CID bin file list first. InstallCleanup undoes one install
 * step by deleting the agent cluster resource and/or the agent service on the given nodes, logging
 * each outcome.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using RENRILIO.FENDABEX.Common;

namespace RENRILIO.FENDABEX.ClusterConfig.Console
{
    class WorkFlowSharePoint : WorkFlowSQL
    {
        internal WorkFlowSharePoint(string[] tempArgs)
            :
            base(tempArgs)
        {
            // Stores the raw argument array in the inherited field; the base constructor has
            // already received the same array.
            args = tempArgs;
        }

        /// <summary>
        /// Adds no SharePoint-specific checks, so validation is exactly that of the SQL workflow.
        /// </summary>
        internal override void ValidateArgs()
        {
            base.ValidateArgs();
        }

        internal override void Execute()
        {
            ValidateEnvironment();
            ConstructClientSettings();
            // An explicit class cast throws InvalidCastException when the plug-in returns settings
            // of another type, but yields null for null settings; Install and Uninstall check for
            // that null before using ClientSettings.
            ClientSettings = (SharepointClientSettings)CurrentPlugIn.GetClientSettings();
            Init();
            // For Configure and Remove, a false result becomes an exception, so failure reaches
            // the caller only as an exception.
            switch (operation)
            {
                case ConfigFlags.OpTypes.Configure:
                    if (Install())
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resources.Resource1.Install_Operation_Success);
                    else
                        throw new Exception(Resources.Resource1.Install_Operation_Failed);
                    break;
                case ConfigFlags.OpTypes.Remove:
                    if (Uninstall())
                        LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, Resources.Resource1.Uninstall_Operation_Success);
                    else
                        throw new Exception(Resources.Resource1.Uninstall_Operation_Failed);
                    break;
                case ConfigFlags.OpTypes.View:
                    DisplaySummary();
                    break;
                // AddNode and Unknown both fail, and the error text is formatted with the AddNode
                // name in both cases.
                case ConfigFlags.OpTypes.AddNode:
                case ConfigFlags.OpTypes.Unknown:
                    throw new Exception(
                        String.Format(Resources.Resource1.Error_InvalidForPluginOperation,
                            ConfigFlags.OpTypes.AddNode.ToString()));
                // ConfigureProxy and any other value return without doing anything or printing
                // anything.
                case ConfigFlags.OpTypes.ConfigureProxy:
                default:
                    break;
            }
            return;
        }

        /// <summary>
        /// Any exception, including one from base.Install, is rethrown as a new Exception that
        /// carries only the original message. False is returned only when base.Install returns
        /// false without throwing.
        /// </summary>
        internal override bool Install()
        {
            bool retval = false;
            string message = String.Format(Resources.Resource1.Status_Preparing_Install_SharePoint, Resources.Resource1.AppFullName);
            Program.Logger.Info(message);
            try
            {
                // Missing settings throw at once; the catch below then wraps this message in the
                // install-failure text.
                if (ClientSettings == null)
                {
                    message = Resources.Resource1.Status_Required_SharePoint_Client_Missing;
                    Program.Logger.Error(message);
                    throw new Exception(message);
                }
                // Both values are set before base.Install runs so that the base install works with
                // them. The description is the formatted prefix followed directly by the cluster
                // group name, and the network name is the selected group listener.
                ClientSettings.ServiceDescription = String.Format(Resources.Resource1.clusterServiceDescriptionPrefix, Resources.Resource1.AppFullName) + CurrentPlugIn.SharepointClientSettings.ClusterGroupName.ToString();
                ClientSettings.ClusterGroupNetworkName = CurrentPlugIn.SharepointClientSettings.SelectedGroupListener.ToString();

                retval = base.Install();
            }
            catch (Exception e)
            {
                retval = false;
                message = String.Format(Resources.Resource1.Status_Unable_Install_Clients, e.Message);
                Program.Logger.Error(message);
                throw new Exception(message);
            }

            if (retval)
            {
                message = String.Format(Resources.Resource1.Status_Successfully_Installed_SharePoint_Client,
                          Resources.Resource1.AppFullName);
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, message);
            }
            // Runs in both cases: it logs the success text when retval is true, and otherwise logs
            // the earlier preparing message again.
            Program.Logger.Info(message);
            return retval;
        }

        internal override bool Uninstall()
        {
            // Unlike a failed base uninstall, missing settings throw instead of returning false.
            if (ClientSettings == null)
            {
                string message = Resources.Resource1.Status_Required_SharePoint_Client_Missing;
                Program.Logger.Error(message);
                throw new Exception(message);
            }
            // The CID bin file paths are rebuilt from the node list and var directory before the
            // base uninstall, but only for auto-registered clients when the current plug-in type
            // is SQL Always On.
            if (ClientSettings.AutoRegisterClient && CurrentPlugInType == RENRILIO.FENDABEX.Common.PlugIn.PlugInTypes.SQLAlwaysOn)
            {
                ClientSettings.CidBinFiles = base.ConstructCidBinFileVector(ClientSettings.Nodes, ClientSettings.GarladexClusterVarDir);
            }
            return base.Uninstall();
        }

        /// <summary>
        /// Returns true when the no-cleanup flag skips the work or when every deletion succeeds,
        /// and false when any deletion fails or an exception is caught in the switch. The two
        /// ToString calls below sit outside the try, so a null name there throws to the caller.
        /// </summary>
        protected bool InstallCleanup(WorkFlowFailover.InstallSteps step, string[] nodes)
        {
            bool retval = true;

            if (Program.DONT_PERFORM_CLEANUP)
            {
                Program.Logger.Info(String.Format(Resources.Resource1.Status_Skipping_CleanUp_SharePoint, ClusterConstants.clusterConfigWizardNoCleanupFlag));
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO,
                    String.Format(Resources.Resource1.Status_Skipping_CleanUp_SharePoint, ClusterConstants.clusterConfigWizardNoCleanupFlag));

                return true;
            }

            string message = Resources.Resource1.Status_Performing_CleanUp_SharePoint;
            ClusterConfigData clusterData = CurrentClusterData;

            string agentServiceName = ClientSettings.ServiceName.ToString();
            string agentResourceName = ClientSettings.ClusterGroupAgentResourceName.ToString();

            Program.Logger.Info(message);
            try
            {
                switch (step)
                {
                    // The resource step removes the cluster resource and then the service. A
                    // failed resource deletion still lets the service deletion run, and either
                    // failure sets retval to false.
                    case WorkFlowFailover.InstallSteps.CreateAvagentClusterResource:
                        {
                            if (base.DeleteClusterResource(agentResourceName))
                            {
                                message = String.Format(Resources.Resource1.Status_Successfully_Deleted_Resource,
                                    agentResourceName);
                                Program.Logger.Info(message);
                                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, message);
                            }
                            else
                            {
                                retval = false;
                                // GetLastWin32Error reads the last error stored by a P/Invoke call
                                // marked with SetLastError. A zero code is shown as unknown,
                                // because the message for code 0 would read as success.
                                int windowsErrorcode = Marshal.GetLastWin32Error();
                                Win32Exception win32Exp = new Win32Exception(windowsErrorcode);
                                string win32ExpDescription = (windowsErrorcode == 0) ? Resources.Resource1.Unknown : win32Exp.Message;
                                message = String.Format(Resources.Resource1.Status_Unable_Delete_Resource, 
                                    agentResourceName, win32ExpDescription);
                                Program.Logger.Error(message);
                                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, message);
                            }

                            if (base.DeleteAgentServiceOnNodes(nodes, agentServiceName))
                            {
                                message = String.Format(Resources.Resource1.Status_Deleting_Service_Success,
                                    agentServiceName);
                                Program.Logger.Info(message);
                                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, message);
                            }
                            else
                            {
                                retval = false;
                                int windowsErrorcode = Marshal.GetLastWin32Error();
                                Win32Exception win32Exp = new Win32Exception(windowsErrorcode);
                                string win32ExpDescription = (windowsErrorcode == 0) ? Resources.Resource1.Unknown : win32Exp.Message;
                                message = String.Format(Resources.Resource1.Status_Unable_Delete_Service, 
                                    agentServiceName, win32ExpDescription);
                                Program.Logger.Error(message);
                                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, message);
                            }
                         }
                        break;
                    // If only the service step was reached, no cluster resource exists to delete,
                    // so only the service is removed on each node.
                    case WorkFlowFailover.InstallSteps.CreateAvagentService:
                        {
                            if (base.DeleteAgentServiceOnNodes(nodes, agentServiceName))
                            {
                                message = String.Format(Resources.Resource1.Status_Deleting_Service_Success,
                                    agentServiceName);
                                Program.Logger.Info(message);
                                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.INFO, message);
                            }
                            else
                            {
                                retval = false;
                                int windowsErrorcode = Marshal.GetLastWin32Error();
                                Win32Exception win32Exp = new Win32Exception(windowsErrorcode);
                                string win32ExpDescription = (windowsErrorcode == 0) ? Resources.Resource1.Unknown : win32Exp.Message;
                                message = String.Format(Resources.Resource1.Status_Unable_Delete_Service, 
                                    agentServiceName, win32ExpDescription);
                                Program.Logger.Error(message);
                                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, message);
                            }
                        }
                        break;

                    // These steps delete nothing; they only log that no cleanup is needed.
                    case WorkFlowFailover.InstallSteps.StartBackupAvagent:
                        Program.Logger.Info(Resources.Resource1.Info_NoWork_Needed_StartBackupAvagent);
                        break;

                    case WorkFlowFailover.InstallSteps.CheckRegistration:
                        Program.Logger.Info(Resources.Resource1.Info_NoWork_Needed_Checkregistration);
                        break;

                    // Unrecognised steps log a warning, and retval stays true.
                    default:
                        Program.Logger.Warn(Resources.Resource1.Warn_Unknown_SharePoint_Step);
                        break;
                }
                // Logs the last message set; for the steps that only log, this repeats the opening
                // cleanup message.
                Program.Logger.Info(message);
            }
            catch (Exception ex)
            {
                retval = false;
                // The message names the step that was being cleaned up along with the exception
                // text, and it is shown on both log and console.
                message = String.Format(Resources.Resource1.Status_Failed_InstallStep, step.ToString(), ex.Message);
                Program.Logger.Error(message);
                LoggingConsole.DisplayMsgOnConsole(LoggingConsole.MsgType.ERR, message);
            }
            return retval;
        }

    }
}
