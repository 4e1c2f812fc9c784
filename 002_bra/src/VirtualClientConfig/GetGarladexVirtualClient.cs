/*
 * Implements the Get-AvVirtualClient cmdlet, which reports a Windows cluster's virtual client
 * setup as text lines on the pipeline. It first asks the shared VirtualClientConfig helper whether
 * the cluster service exists on the given machine and is running. Only then does it query the
 * cluster name, the node list and the resource and group holding the virtual client. Each result
 * is written both to the log and to the output. A missing or stopped service becomes a
 * non-terminating error, and no cluster details are written.
 */
using System;
using System.Management.Automation;
using RENRILIO.FENDABEX.Common;

namespace RENRILIO.Garladex.VirtualClientConfig
{
    [Cmdlet(VerbsCommon.Get, "AvVirtualClient")]
    public class GetGarladexVirtualClient : Cmdlet
    {
        /// <summary>
        /// One helper per cmdlet instance. The lookups below fill its fields (clusterServiceName,
        /// clustername, nodeNames), and later calls read them, so the call order in ProcessRecord
        /// matters.
        /// </summary>
        private VirtualClientConfig virtualclient = new VirtualClientConfig();
        
        #region
        /// <summary>
        /// Garladex WinCluster Service name
        /// </summary>
        [Parameter( Mandatory = false), ValidateNotNull]
        public string ClusterServiceName { get; set; }
        /// <summary>
        /// Garladex Virtual Client Cluster Name
        /// </summary>
        [Parameter(Mandatory = false), ValidateNotNull]
        public string Clustername { get; set; }
        /// <summary>
        /// Garladex Virtual Client Machine Name
        /// </summary>
        [Parameter(Mandatory = false), ValidateNotNull]
        public string MachineName { get; set; }

        #endregion

        protected override void ProcessRecord()
        {
            try
            {
                Logging.LogCreate().Info("Entering GetGarladexVirtualClient");
                
                bool bClusterServiceExist = false;
                // Both parameters are optional and may be null here. The helper resolves the
                // actual service name into clusterServiceName, and the running check below reads
                // that field instead of the parameter.
                if (virtualclient.DoesClusterServiceExist(ClusterServiceName, MachineName))
                {
                    if (virtualclient.isClusterSvcRunning(virtualclient.clusterServiceName))
                    {
                        // Copies the resolved name back so that error records written in the catch
                        // block name the service that was actually found.
                        ClusterServiceName = virtualclient.clusterServiceName;
                        bClusterServiceExist = true;
                    }
                    else
                    {
                        Logging.LogCreate().Error(string.Format("Please check the status of the Cluster Service on the local machine"));
                        string errorMsg = "Cluster Service is not running. Service Status : " + virtualclient.clusterServiceStatus;
                        ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("Cluster Service"), errorMsg, ErrorCategory.OperationStopped, ClusterServiceName);
                        WriteError(errorRecord);
                    }
                }
                else
                {
                    Logging.LogCreate().Error(string.Format("Cluster Service is not running on the Specified Machine"));
                    string errorMsg = (string.Format("Cluster Service is not installed"));
                    ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("Cluster Service"), errorMsg, ErrorCategory.NotInstalled, ClusterServiceName);
                    WriteError(errorRecord);
                }
                // Set only on the running path, so a missing or stopped service ends the command
                // after its error without querying cluster details.
                if (bClusterServiceExist)
                {
                    if (virtualclient.GetClusterName( Clustername))
                    {
                        Logging.LogCreate().Info(string.Format("Cluster name  : {0} ", virtualclient.clustername));
                        WriteObject("\n\nCluster name  : " + virtualclient.clustername);
                        int i;
                        // Nodes are listed only when the node query succeeds, and an empty node
                        // list writes no node lines.
                        if (virtualclient.GetClusterNode())
                        {
                            for (i = 0; i < virtualclient.nodeNames.Count; i++)
                            {
                                Logging.LogCreate().Info(string.Format("Node name[{0}]  : {1}", i, virtualclient.nodeNames[i]));
                                WriteObject(string.Format("Node name[{0}]  : {1}",i, virtualclient.nodeNames[i]));
                            }
                        }
                        // Filled by the out parameters; if the lookup fails, nothing is written
                        // and the command still ends normally.
                        string resName = string.Empty;
                        string groupName = string.Empty;
                        if (virtualclient.GetVirtualClientResource(out resName,out groupName ))
                        {
                            Logging.LogCreate().Info(string.Format("Resource information: Group Name - {0}, Resource Name - {1}", groupName, resName));
                            WriteObject(string.Format("Resource information:\n\t Group Name : {0} \n\tResource Name : {1}", groupName, resName));
                        }

                    }
                    else
                    {
                        // Reached when the cluster lookup fails; it is reported as a warning and
                        // plain output text rather than as an error record.
                        Logging.LogCreate().Warn(string.Format("Invalid cluster name {0}", Clustername));
                        WriteObject("\nInvalid cluster name \n" + Clustername);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format(" Failed with following error : {0} ", ex.Message));
                WriteError(new ErrorRecord(ex, "Get-AvVirtualClient", ErrorCategory.InvalidOperation, ClusterServiceName));
            }
            // Outside the try block, so the log is closed on both the success path and the
            // exception path.
            Logging.CloseLog();
        }
    }
}
