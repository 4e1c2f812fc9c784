/*
 * Implements Remove-AvVirtualClient, which deletes a virtual client and its cluster group. The
 * helper is filled with the cluster name, the nodes and the group's resources, and then the client
 * is deregistered from the server. Only after that succeeds are the agent resource, the cluster
 * resources and finally the group removed. Any failure is thrown and reported as a single error.
 */
using System;
using System.Management.Automation;
using RENRILIO.FENDABEX.Common;

namespace RENRILIO.Garladex.VirtualClientConfig
{
    [Cmdlet(VerbsCommon.Remove, "AvVirtualClient")]
    public class UninstallGarladexVirtualClient : Cmdlet
    {
        const string msgUninstall = "Removing RENRILIO Virtual Client";

        #region inputs
        /// <summary>
        /// Filled by the queries in ProcessRecord and read by the removal calls that follow them.
        /// </summary>
        private VirtualClientConfig virtualclient = new VirtualClientConfig();
        /// <summary>
        /// Garladex Cluster Group Name
        /// </summary>
        [Parameter(Position = 0, Mandatory = true)]
        public string ClusterGroup { get; set; }
        /// <summary>
        /// Cluster Name
        /// </summary>
        [Parameter(Mandatory = false)]
        public string ClusterName { get; set; }

        #endregion

        protected override void ProcessRecord()
        {
            try
            {
                Logging.LogCreate().Info("Performing Remove-AvVirtualClient");
                 
                WriteProgress(new ProgressRecord(1, msgUninstall, "Gathering Cluster configuration information"));

                if (virtualclient.GetClusterName( ClusterName) ){
                    virtualclient.GetClusterNode();
                    // The return values of these lookups are not checked; the deregistration below
                    // decides whether removal proceeds.
                    virtualclient.GetClusterResourceInfo(ClusterGroup);

                    if (virtualclient.DeregisterFromAvServer())
                    {

                        WriteProgress(new ProgressRecord(1, msgUninstall, "Removing avagent service from the nodes"));

                        // Resources are removed before the group that contains them.
                        virtualclient.DeleteAvagentResource();

                        WriteProgress(new ProgressRecord(1, msgUninstall, "Removing cluster resources from the cluster group"));

                        virtualclient.DeleteClusterResource();
                        virtualclient.RemoveClusterGroup();
                    }
                    else
                    {
                        throw new Exception("Failed to de-register from garladex server");
                    }
                 }
                else
                {
                     string errMsg = string.Format("Failed to get cluster name : {0} ", ClusterName);
                     Logging.LogCreate().Error(errMsg);
                     throw new Exception(errMsg);
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Remove-AvVirtualClient Failed :{0} ", ex.Message));
                // The original message is placed in the record's target object.
                ErrorRecord errorRecord = new ErrorRecord(new ArgumentException("Failed "), "Remove-AvVirtualClient", ErrorCategory.ObjectNotFound, ex.Message);
                WriteError(errorRecord);
            }
            Logging.CloseLog();
        }
    }
}
