/*
 * Implements Set-AvProxyClient, which changes proxy settings on one node through a proxy-specific
 * VirtualClientConfig. After setting the helper's var directory from the node name, it continues
 * only if the service is installed there. The two switches then act independently: one writes the
 * hypervvss command file, and the other changes the plug-in service credentials and restarts the
 * service. Failures become non-terminating errors.
 */
using System;
using System.Management.Automation;
using RENRILIO.FENDABEX.Common;

namespace RENRILIO.Garladex.VirtualClientConfig
{
    [Cmdlet(VerbsCommon.Set, "AvProxyClient")]
    public class SetGarladexProxyClient : Cmdlet
    {
        const string msgConfigure = "Configuring RENRILIO Backup Configuration";
        private VirtualClientConfig proxyclient;

        [Parameter(Position = 0, Mandatory = true), ValidateNotNull]
        public string NodeName { get; set; }

        /// <summary>
        /// Both flags are false when omitted, so each action runs only when asked for.
        /// </summary>
        [ValidateNotNull]
        [Parameter( Mandatory = false)]
        public bool InstallProxy { get; set; }

        [Parameter(Mandatory = false), ValidateNotNull]
        public bool ChangeServiceCredentials { get; set; }


        protected override void ProcessRecord()
        {
            WriteProgress(new ProgressRecord(1, msgConfigure, "Creating command files"));
            // A new helper is created for each record, and SetVarDir is called before any other
            // method on it.
            proxyclient = new virtualClientProxyConfig();
            proxyclient.SetVarDir(NodeName);
            Logging.LogCreate().Info("Entering Set-AvProxyClient");

            if (proxyclient.IsServiceInstalled(NodeName))
            {

                if (InstallProxy == true)
                {
                    WriteProgress(new ProgressRecord(1, msgConfigure, "Creating command files"));
                    Logging.LogCreate().Info("Creating Hypervvss command file");
                    // A failed command file writes an error but does not stop the credential
                    // change below.
                    if (!proxyclient.createCmdFile(ClusterConstants.proxyFlag,ClusterConstants.hypervCmdFileName))
                    {
                        WriteError(new ErrorRecord(new ArgumentException("Create Command File"), proxyclient.errorString.ToString(), ErrorCategory.InvalidData, NodeName));
                    }
                }

                // Both switches may be set together; the command file is written first.
                if (ChangeServiceCredentials == true)
                {
                    WriteProgress(new ProgressRecord(1, msgConfigure, "Changing the user credentials"));
                    Logging.LogCreate().Info("Changing the user credential");
                    if (proxyclient.ChangeServiceCredentials(NodeName))
                    {
                        // The restart runs only after the credentials changed and is bounded by
                        // the cluster restart timeout constant.
                        if (!proxyclient.RestartHelperService(ClusterConstants.winClusterSvcRestartTimeout))
                        {
                            Logging.LogCreate().Error("Failed to restart the RENRILIO Garladex Plug-in Service for Windows. Please try to restart manually.");
                            WriteError(new ErrorRecord(new ArgumentException("Restart failed"), "Failed to restart the RENRILIO Garladex Plug-in Service for Windows. Please try to restart manually.", ErrorCategory.InvalidResult, NodeName));
                            return;
                        }
                    }
                    else
                    {
                        Logging.LogCreate().Error(string.Format("Failed to change the credentials for the RENRILIO Garladex Plug-in Service"));
                        string errorMsg = (string.Format("Failed to change the credentials for the RENRILIO Garladex Plug-in Service"));
                        ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("Logon failed"), errorMsg, ErrorCategory.InvalidResult, NodeName);
                        WriteError(errorRecord);
                        return;
                    }
                }

            }
            else
            {
                // Reached when the service check fails; neither action runs.
                string errorMsg = string.Format("Wincluster service is not installed, Failed to change Proxy setting on {0}",NodeName);
                Logging.LogCreate().Error(errorMsg);

                ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("Set Proxy configuration failed"), errorMsg, ErrorCategory.NotInstalled, NodeName);
                WriteError(errorRecord);

            }
            
        }
    }
}
