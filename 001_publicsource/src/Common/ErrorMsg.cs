/*
 * Holds composite format templates for messages about reaching a server, reading cluster server
 * settings and finding required files; the numbered placeholders are filled with string.Format at
 * the call site.
 */
namespace RENRILIO.FENDABEX.Common {
    /// <summary>
    /// Each template is a static field, not a const, so code anywhere in the assembly can reassign
    /// it before it is formatted.
    /// </summary>
    class ErrorMsg {
        /// <summary>
        /// Needs three arguments; {2} sits directly after the final period with no separator, so a
        /// caller adding detail must supply its own leading space or newline.
        /// </summary>
        static internal string Error_Unable_To_Continue         = "{0} is unable to continue. Please check that the {1} server is running and can be contacted.{2}";
        static internal string Error_Retrieve_Server_Settings = "Unable to retrieve {0} server settings because the cluster information is invalid";
        static internal string Error_Missing_File             = "The {0} was unable to find the required file: {1}." +
                                                                "Please reinstall the GarladexClient-windows package and try again.";
        static internal string Error_Unable_Get_Server_Name   = "Unable to get the {0} server name because of the following error: {1}";
        static internal string Error_Unable_Get_Server_Name_Invalid_Agent = "Unable to get the {0} server name because the cluster agent is invalid.";
        static internal string Info_Setting_Server_Name       = "Setting {0} server name to '{1}'.";
        /// <summary>
        /// Needs four arguments; {2} is the new server port and {3} is the default port the message
        /// says will be used instead.
        /// </summary>
        static internal string Warn_Unable_Update_Agent_Loc_Port = "Unable to update {0} agent local port number based on new {1} server port number of '{2}'. Will use default of '{3}'";
        static internal string Info_Setting_Server_IP = "Setting {0} server IP to '{1}'.";
        static internal string Error_Unable_Get_Server_IP_Invalid_Agent = "Unable to get the {0} server IP because the cluster agent is invalid.";
        static internal string Error_Unable_Get_Server_IP     = "Unable to get the {0} server IP because of the following error: {1}";
        /// <summary>
        /// Both of these warnings take one argument, and their text treats the failure as expected
        /// before the cluster is configured.
        /// </summary>
        static internal string Warn_Get_Server_Settings = "Unable to get {0} server settings because no Cluster Group Agents were detected. This is expected if the cluster has not yet been configured.";
        static internal string Warn_Cluster_Agent_Invalid = "Unable to get {0} server settings because our Cluster Agent is invalid. This is expected if the cluster has not yet been configured.";
        static internal string Error_Unable_To_Create_ClusterDataProvider = "Unable to create the required ClusterDataProvider object. Garladex cluster configuration is unable to continue.";
        static internal string Error_No_Parent_Dir = "Couldn't find the parent directory of the installation bin directory";

    }
}
