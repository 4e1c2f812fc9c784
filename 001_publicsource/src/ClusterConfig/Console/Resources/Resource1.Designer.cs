namespace RENRILIO.FENDABEX.ClusterConfig.Console.Resources {
    using System;
    
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resource1 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource1() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RENRILIO.FENDABEX.ClusterConfig.Console.Resources.Resource1", typeof(Resource1).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string All_Cluster_Nodes {
            get {
                return ResourceManager.GetString("All_Cluster_Nodes", resourceCulture);
            }
        }
        
        internal static string AonGrpname_Arg {
            get {
                return ResourceManager.GetString("AonGrpname_Arg", resourceCulture);
            }
        }
        
        internal static string AppFullName {
            get {
                return ResourceManager.GetString("AppFullName", resourceCulture);
            }
        }
        
        internal static string Application_Name {
            get {
                return ResourceManager.GetString("Application_Name", resourceCulture);
            }
        }
        
        internal static string AppShortName {
            get {
                return ResourceManager.GetString("AppShortName", resourceCulture);
            }
        }
        
        internal static string Garladex_Backup_Domain_Name {
            get {
                return ResourceManager.GetString("Garladex_Backup_Domain_Name", resourceCulture);
            }
        }
        
        internal static string Garladex_Backup_Server_Name {
            get {
                return ResourceManager.GetString("Garladex_Backup_Server_Name", resourceCulture);
            }
        }
        
        internal static string Garladex_Server_Settings {
            get {
                return ResourceManager.GetString("Garladex_Server_Settings", resourceCulture);
            }
        }
        
        internal static string Garladex_Windows_Client_Installed {
            get {
                return ResourceManager.GetString("Garladex_Windows_Client_Installed", resourceCulture);
            }
        }
        
        internal static string Avmar_Desired_Plugin_Installed {
            get {
                return ResourceManager.GetString("Avmar_Desired_Plugin_Installed", resourceCulture);
            }
        }
        
        internal static string Backup_Cluster_Client_Name {
            get {
                return ResourceManager.GetString("Backup_Cluster_Client_Name", resourceCulture);
            }
        }
        
        internal static string Check_Avagent_Log_For_More_Info {
            get {
                return ResourceManager.GetString("Check_Avagent_Log_For_More_Info", resourceCulture);
            }
        }
        
        internal static string Check_logs {
            get {
                return ResourceManager.GetString("Check_logs", resourceCulture);
            }
        }
        
        internal static string Cluster {
            get {
                return ResourceManager.GetString("Cluster", resourceCulture);
            }
        }
        
        internal static string Cluster_Client_Settings {
            get {
                return ResourceManager.GetString("Cluster_Client_Settings", resourceCulture);
            }
        }
        
        internal static string Cluster_Configration_Tool {
            get {
                return ResourceManager.GetString("Cluster_Configration_Tool", resourceCulture);
            }
        }
        
        internal static string Cluster_DAG_Terminology {
            get {
                return ResourceManager.GetString("Cluster_DAG_Terminology", resourceCulture);
            }
        }
        
        internal static string Cluster_Group_Name {
            get {
                return ResourceManager.GetString("Cluster_Group_Name", resourceCulture);
            }
        }
        
        internal static string Cluster_Service_Name {
            get {
                return ResourceManager.GetString("Cluster_Service_Name", resourceCulture);
            }
        }
        
        internal static string clusterServiceDescriptionPrefix {
            get {
                return ResourceManager.GetString("clusterServiceDescriptionPrefix", resourceCulture);
            }
        }
        
        internal static string clusterServiceDisplayNamePrefix {
            get {
                return ResourceManager.GetString("clusterServiceDisplayNamePrefix", resourceCulture);
            }
        }
        
        internal static string clusterServiceNamePrefix {
            get {
                return ResourceManager.GetString("clusterServiceNamePrefix", resourceCulture);
            }
        }
        
        internal static string clusterServiceResourcePrefix {
            get {
                return ResourceManager.GetString("clusterServiceResourcePrefix", resourceCulture);
            }
        }
        
        internal static string ConfigConsole_Summary_NodesIP {
            get {
                return ResourceManager.GetString("ConfigConsole_Summary_NodesIP", resourceCulture);
            }
        }
        
        internal static string Console_Info_Check_Registration {
            get {
                return ResourceManager.GetString("Console_Info_Check_Registration", resourceCulture);
            }
        }
        
        internal static string Console_Info_Create_Cluster_Resource {
            get {
                return ResourceManager.GetString("Console_Info_Create_Cluster_Resource", resourceCulture);
            }
        }
        
        internal static string Console_Info_Delete_Agent_Service {
            get {
                return ResourceManager.GetString("Console_Info_Delete_Agent_Service", resourceCulture);
            }
        }
        
        internal static string Console_Info_Delete_Cluster_Resource {
            get {
                return ResourceManager.GetString("Console_Info_Delete_Cluster_Resource", resourceCulture);
            }
        }
        
        internal static string Console_Info_Installing_Agent_Service {
            get {
                return ResourceManager.GetString("Console_Info_Installing_Agent_Service", resourceCulture);
            }
        }
        
        internal static string Console_Info_Start_Backup_Agent {
            get {
                return ResourceManager.GetString("Console_Info_Start_Backup_Agent", resourceCulture);
            }
        }
        
        internal static string Console_Info_Uninitialize_Agent {
            get {
                return ResourceManager.GetString("Console_Info_Uninitialize_Agent", resourceCulture);
            }
        }
        
        internal static string Console_Info_Validate_Args {
            get {
                return ResourceManager.GetString("Console_Info_Validate_Args", resourceCulture);
            }
        }
        
        internal static string Console_Info_Validating_Environment {
            get {
                return ResourceManager.GetString("Console_Info_Validating_Environment", resourceCulture);
            }
        }
        
        internal static string Console_ServerSettings_errorProviderMsg_InvalidUNCPath {
            get {
                return ResourceManager.GetString("Console_ServerSettings_errorProviderMsg_InvalidUNCPath", resourceCulture);
            }
        }
        
        internal static string Console_ServerSettings_errorProviderMsg_InvalidUNCPathOrNet {
            get {
                return ResourceManager.GetString("Console_ServerSettings_errorProviderMsg_InvalidUNCPathOrNet", resourceCulture);
            }
        }
        
        internal static string Console_ServerSettings_errorProviderMsg_minimalVarDir {
            get {
                return ResourceManager.GetString("Console_ServerSettings_errorProviderMsg_minimalVarDir", resourceCulture);
            }
        }
        
        internal static string Console_ServerSettings_errorProviderMsg_OlderCidFile1 {
            get {
                return ResourceManager.GetString("Console_ServerSettings_errorProviderMsg_OlderCidFile1", resourceCulture);
            }
        }
        
        internal static string Error_Already_Configured_As_Proxy {
            get {
                return ResourceManager.GetString("Error_Already_Configured_As_Proxy", resourceCulture);
            }
        }
        
        internal static string Error_AonGrp_Already_Configured {
            get {
                return ResourceManager.GetString("Error_AonGrp_Already_Configured", resourceCulture);
            }
        }
        
        internal static string Error_App_Not_Running_On_Primary {
            get {
                return ResourceManager.GetString("Error_App_Not_Running_On_Primary", resourceCulture);
            }
        }
        
        internal static string Error_App_Not_Running_On_Primary_AG {
            get {
                return ResourceManager.GetString("Error_App_Not_Running_On_Primary_AG", resourceCulture);
            }
        }
        
        internal static string Error_CannotBeEmpty {
            get {
                return ResourceManager.GetString("Error_CannotBeEmpty", resourceCulture);
            }
        }
        
        internal static string Error_ClientDomain_Empty {
            get {
                return ResourceManager.GetString("Error_ClientDomain_Empty", resourceCulture);
            }
        }
        
        internal static string Error_Cluster_Resource_NotExists {
            get {
                return ResourceManager.GetString("Error_Cluster_Resource_NotExists", resourceCulture);
            }
        }

        internal static string Error_ClusterService_Already_Configured {
            get {
                return ResourceManager.GetString("Error_ClusterService_Already_Configured", resourceCulture);
            }
        }
        
        internal static string Error_Console_Federated_Only_Support {
            get {
                return ResourceManager.GetString("Error_Console_Federated_Only_Support", resourceCulture);
            }
        }
        
        internal static string Error_Couldnt_Find_Provided_ClusterService {
            get {
                return ResourceManager.GetString("Error_Couldnt_Find_Provided_ClusterService", resourceCulture);
            }
        }
        
        internal static string Error_Creating_Network_Group_Failed {
            get {
                return ResourceManager.GetString("Error_Creating_Network_Group_Failed", resourceCulture);
            }
        }
        
        internal static string Error_DAG_Already_Configured {
            get {
                return ResourceManager.GetString("Error_DAG_Already_Configured", resourceCulture);
            }
        }
        
        internal static string Error_Deletion_File_Failed_Because {
            get {
                return ResourceManager.GetString("Error_Deletion_File_Failed_Because", resourceCulture);
            }
        }
        
        internal static string Error_Failed_Uninstall_Spec_Clients {
            get {
                return ResourceManager.GetString("Error_Failed_Uninstall_Spec_Clients", resourceCulture);
            }
        }
        
        internal static string Error_File_List_Empty {
            get {
                return ResourceManager.GetString("Error_File_List_Empty", resourceCulture);
            }
        }
        
        internal static string Error_Insufficient_Previliges {
            get {
                return ResourceManager.GetString("Error_Insufficient_Previliges", resourceCulture);
            }
        }
        
        internal static string Error_Invalid_AonGrpName {
            get {
                return ResourceManager.GetString("Error_Invalid_AonGrpName", resourceCulture);
            }
        }
        
        internal static string Error_Invalid_Port {
            get {
                return ResourceManager.GetString("Error_Invalid_Port", resourceCulture);
            }
        }
        
        internal static string Error_Invalid_Server_Settings {
            get {
                return ResourceManager.GetString("Error_Invalid_Server_Settings", resourceCulture);
            }
        }
        
        internal static string Error_Invalid_Var_Dir {
            get {
                return ResourceManager.GetString("Error_Invalid_Var_Dir", resourceCulture);
            }
        }
        
        internal static string Error_InvalidArguement {
            get {
                return ResourceManager.GetString("Error_InvalidArguement", resourceCulture);
            }
        }
        
        internal static string Error_InvalidCombinationArgs {
            get {
                return ResourceManager.GetString("Error_InvalidCombinationArgs", resourceCulture);
            }
        }
        
        internal static string Error_InvalidForPluginOperation {
            get {
                return ResourceManager.GetString("Error_InvalidForPluginOperation", resourceCulture);
            }
        }
        
        internal static string Error_IP_Addr_Failed {
            get {
                return ResourceManager.GetString("Error_IP_Addr_Failed", resourceCulture);
            }
        }
        
        internal static string Error_IP_Is_Empty {
            get {
                return ResourceManager.GetString("Error_IP_Is_Empty", resourceCulture);
            }
        }
        
        internal static string Error_Ip_Not_Set {
            get {
                return ResourceManager.GetString("Error_Ip_Not_Set", resourceCulture);
            }
        }
        
        internal static string Error_Ip_Not_Valid {
            get {
                return ResourceManager.GetString("Error_Ip_Not_Valid", resourceCulture);
            }
        }
        
        internal static string Error_Ip_Unhandled_Family {
            get {
                return ResourceManager.GetString("Error_Ip_Unhandled_Family", resourceCulture);
            }
        }
        
        internal static string Error_IP_Value_Exceeds_255 {
            get {
                return ResourceManager.GetString("Error_IP_Value_Exceeds_255", resourceCulture);
            }
        }
        
        internal static string Error_IPLESS_DAG_Exists {
            get {
                return ResourceManager.GetString("Error_IPLESS_DAG_Exists", resourceCulture);
            }
        }
        
        internal static string Error_Is_Mandatory_Arg {
            get {
                return ResourceManager.GetString("Error_Is_Mandatory_Arg", resourceCulture);
            }
        }
        
        internal static string Error_Is_Mandatory_Arg_AvBackupCredentials {
            get {
                return ResourceManager.GetString("Error_Is_Mandatory_Arg_AvBackupCredentials", resourceCulture);
            }
        }
        
        internal static string Error_Is_Mandatory_Arg_DagClient {
            get {
                return ResourceManager.GetString("Error_Is_Mandatory_Arg_DagClient", resourceCulture);
            }
        }
        
        internal static string Error_Mandatory_Arg_NetworkName {
            get {
                return ResourceManager.GetString("Error_Mandatory_Arg_NetworkName", resourceCulture);
            }
        }
        
        internal static string Error_MissingArguements {
            get {
                return ResourceManager.GetString("Error_MissingArguements", resourceCulture);
            }
        }
        
        internal static string Error_Multiple_AonGrp_Configured_Specify_AonGrp {
            get {
                return ResourceManager.GetString("Error_Multiple_AonGrp_Configured_Specify_AonGrp", resourceCulture);
            }
        }
        
        internal static string Error_Multiple_FailOverInstances_Configued {
            get {
                return ResourceManager.GetString("Error_Multiple_FailOverInstances_Configued", resourceCulture);
            }
        }
        
        internal static string Error_Multiple_Shared_Volumes {
            get {
                return ResourceManager.GetString("Error_Multiple_Shared_Volumes", resourceCulture);
            }
        }
        
        internal static string Error_No_AonGrp_Configured {
            get {
                return ResourceManager.GetString("Error_No_AonGrp_Configured", resourceCulture);
            }
        }
        
        internal static string Error_No_Garladex_Installation {
            get {
                return ResourceManager.GetString("Error_No_Garladex_Installation", resourceCulture);
            }
        }
        
        internal static string Error_No_FailOverInstances_Configured {
            get {
                return ResourceManager.GetString("Error_No_FailOverInstances_Configured", resourceCulture);
            }
        }
        
        internal static string Error_No_Installed_Cluster_Agents {
            get {
                return ResourceManager.GetString("Error_No_Installed_Cluster_Agents", resourceCulture);
            }
        }
        
        internal static string Error_No_Listeners_Found {
            get {
                return ResourceManager.GetString("Error_No_Listeners_Found", resourceCulture);
            }
        }
        
        internal static string Error_No_Parent_For_Sys {
            get {
                return ResourceManager.GetString("Error_No_Parent_For_Sys", resourceCulture);
            }
        }
        
        internal static string Error_No_Req_Plugins {
            get {
                return ResourceManager.GetString("Error_No_Req_Plugins", resourceCulture);
            }
        }
        
        internal static string Error_No_Shared_Volumes {
            get {
                return ResourceManager.GetString("Error_No_Shared_Volumes", resourceCulture);
            }
        }
        
        internal static string Error_No_Valid_Cluster {
            get {
                return ResourceManager.GetString("Error_No_Valid_Cluster", resourceCulture);
            }
        }
        
        internal static string Error_NoCommandLineArgsSpecified {
            get {
                return ResourceManager.GetString("Error_NoCommandLineArgsSpecified", resourceCulture);
            }
        }
        
        internal static string Error_Node_Invalid {
            get {
                return ResourceManager.GetString("Error_Node_Invalid", resourceCulture);
            }
        }
        
        internal static string Error_Nodes_List_Empty {
            get {
                return ResourceManager.GetString("Error_Nodes_List_Empty", resourceCulture);
            }
        }
        
        internal static string Error_NotValidFor {
            get {
                return ResourceManager.GetString("Error_NotValidFor", resourceCulture);
            }
        }
        
        internal static string Error_NoVarDirectory {
            get {
                return ResourceManager.GetString("Error_NoVarDirectory", resourceCulture);
            }
        }
        
        internal static string Error_OperationNameNotSpecified {
            get {
                return ResourceManager.GetString("Error_OperationNameNotSpecified", resourceCulture);
            }
        }
        
        internal static string Error_OperationNotValid {
            get {
                return ResourceManager.GetString("Error_OperationNotValid", resourceCulture);
            }
        }
        
        internal static string Error_PluginIsInvalid {
            get {
                return ResourceManager.GetString("Error_PluginIsInvalid", resourceCulture);
            }
        }
        
        internal static string Error_PluginNameNotSpecified {
            get {
                return ResourceManager.GetString("Error_PluginNameNotSpecified", resourceCulture);
            }
        }
        
        internal static string Error_Port_Validation_Failed {
            get {
                return ResourceManager.GetString("Error_Port_Validation_Failed", resourceCulture);
            }
        }
        
        internal static string Error_Prerequisites_Not_Met {
            get {
                return ResourceManager.GetString("Error_Prerequisites_Not_Met", resourceCulture);
            }
        }
        
        internal static string Error_Provided_Shared_Volume_No_Exists {
            get {
                return ResourceManager.GetString("Error_Provided_Shared_Volume_No_Exists", resourceCulture);
            }
        }
        
        internal static string Error_Proxy_Node_Already_Configured {
            get {
                return ResourceManager.GetString("Error_Proxy_Node_Already_Configured", resourceCulture);
            }
        }
        
        internal static string Error_Proxy_Node_VarDir_Not_Found {
            get {
                return ResourceManager.GetString("Error_Proxy_Node_VarDir_Not_Found", resourceCulture);
            }
        }
        
        internal static string Error_Registering_Server {
            get {
                return ResourceManager.GetString("Error_Registering_Server", resourceCulture);
            }
        }
        
        internal static string Error_Registering_Server_No_Reason {
            get {
                return ResourceManager.GetString("Error_Registering_Server_No_Reason", resourceCulture);
            }
        }
        
        internal static string Error_Resource_NotExist {
            get {
                return ResourceManager.GetString("Error_Resource_NotExist", resourceCulture);
            }
        }
        
        internal static string Error_Retrieve_Server_Settings {
            get {
                return ResourceManager.GetString("Error_Retrieve_Server_Settings", resourceCulture);
            }
        }
        
        internal static string Error_RvalueCannotBeEmpty {
            get {
                return ResourceManager.GetString("Error_RvalueCannotBeEmpty", resourceCulture);
            }
        }
        
        internal static string Error_Service_Nodes_NotInstalled {
            get {
                return ResourceManager.GetString("Error_Service_Nodes_NotInstalled", resourceCulture);
            }
        }
        
        internal static string Error_Specifed_ClusterService_Not_Installed {
            get {
                return ResourceManager.GetString("Error_Specifed_ClusterService_Not_Installed", resourceCulture);
            }
        }
        
        internal static string Error_Specified_AonGrp_Not_Configured {
            get {
                return ResourceManager.GetString("Error_Specified_AonGrp_Not_Configured", resourceCulture);
            }
        }
        
        internal static string Error_Specified_Network_Not_Found {
            get {
                return ResourceManager.GetString("Error_Specified_Network_Not_Found", resourceCulture);
            }
        }
        
        internal static string Error_Unable_To_Continue {
            get {
                return ResourceManager.GetString("Error_Unable_To_Continue", resourceCulture);
            }
        }
        
        internal static string Error_Unable_To_Initialize_ClusterData {
            get {
                return ResourceManager.GetString("Error_Unable_To_Initialize_ClusterData", resourceCulture);
            }
        }
        
        internal static string Error_Unable_To_Set_Plugin {
            get {
                return ResourceManager.GetString("Error_Unable_To_Set_Plugin", resourceCulture);
            }
        }
        
        internal static string Error_UnableToCreateFile {
            get {
                return ResourceManager.GetString("Error_UnableToCreateFile", resourceCulture);
            }
        }
        
        internal static string Error_UnableToReadFile {
            get {
                return ResourceManager.GetString("Error_UnableToReadFile", resourceCulture);
            }
        }
        
        internal static string Error_Uninstall_No_BackupAgent_Found {
            get {
                return ResourceManager.GetString("Error_Uninstall_No_BackupAgent_Found", resourceCulture);
            }
        }
        
        internal static string Error_Unknown_Plugin {
            get {
                return ResourceManager.GetString("Error_Unknown_Plugin", resourceCulture);
            }
        }
        
        internal static string Error_Unknown_Plugin_Detected_VarDir {
            get {
                return ResourceManager.GetString("Error_Unknown_Plugin_Detected_VarDir", resourceCulture);
            }
        }
        
        internal static string Error_Unknown_Plugin_Federated {
            get {
                return ResourceManager.GetString("Error_Unknown_Plugin_Federated", resourceCulture);
            }
        }
        
        internal static string Error_Unknown_PluginType {
            get {
                return ResourceManager.GetString("Error_Unknown_PluginType", resourceCulture);
            }
        }
        
        internal static string Error_UnSupported_OS {
            get {
                return ResourceManager.GetString("Error_UnSupported_OS", resourceCulture);
            }
        }
        
        internal static string Error_UseMsgHelp {
            get {
                return ResourceManager.GetString("Error_UseMsgHelp", resourceCulture);
            }
        }
        
        internal static string Error_Validation_AgentName_Max_FQDN {
            get {
                return ResourceManager.GetString("Error_Validation_AgentName_Max_FQDN", resourceCulture);
            }
        }
        
        internal static string Error_Validation_AgentName_Max_Length {
            get {
                return ResourceManager.GetString("Error_Validation_AgentName_Max_Length", resourceCulture);
            }
        }
        
        internal static string Error_Validation_Fail_ClusterGroup {
            get {
                return ResourceManager.GetString("Error_Validation_Fail_ClusterGroup", resourceCulture);
            }
        }
        
        internal static string Error_Validation_Failed_Avbackupuser {
            get {
                return ResourceManager.GetString("Error_Validation_Failed_Avbackupuser", resourceCulture);
            }
        }
        
        internal static string Error_Validation_Failed_DAGclientIP {
            get {
                return ResourceManager.GetString("Error_Validation_Failed_DAGclientIP", resourceCulture);
            }
        }
        
        internal static string Error_Validation_Failed_Sys_Dir {
            get {
                return ResourceManager.GetString("Error_Validation_Failed_Sys_Dir", resourceCulture);
            }
        }
        
        internal static string Error_Validation_Sys_Failed {
            get {
                return ResourceManager.GetString("Error_Validation_Sys_Failed", resourceCulture);
            }
        }
        
        internal static string Error_Validation_Var_Failed {
            get {
                return ResourceManager.GetString("Error_Validation_Var_Failed", resourceCulture);
            }
        }
        
        internal static string ErrorProvider_Failed_Create_SysDirs {
            get {
                return ResourceManager.GetString("ErrorProvider_Failed_Create_SysDirs", resourceCulture);
            }
        }
        
        internal static string ErrorProvider_Failed_Get_Parent {
            get {
                return ResourceManager.GetString("ErrorProvider_Failed_Get_Parent", resourceCulture);
            }
        }
        
        internal static string ErrorProvider_Invalid_SYS_Dir {
            get {
                return ResourceManager.GetString("ErrorProvider_Invalid_SYS_Dir", resourceCulture);
            }
        }
        
        internal static string ErrorProvider_SYS_Dir_NotOnShere {
            get {
                return ResourceManager.GetString("ErrorProvider_SYS_Dir_NotOnShere", resourceCulture);
            }
        }
        
        internal static string ErrorProvider_Sysdirs_Same {
            get {
                return ResourceManager.GetString("ErrorProvider_Sysdirs_Same", resourceCulture);
            }
        }
        
        internal static string Etc {
            get {
                return ResourceManager.GetString("Etc", resourceCulture);
            }
        }
        
        internal static string File_exists_in_Folder {
            get {
                return ResourceManager.GetString("File_exists_in_Folder", resourceCulture);
            }
        }
        
        internal static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        internal static string Help_AddNode_Desc {
            get {
                return ResourceManager.GetString("Help_AddNode_Desc", resourceCulture);
            }
        }
        
        internal static string Help_AddNode_String {
            get {
                return ResourceManager.GetString("Help_AddNode_String", resourceCulture);
            }
        }
        
        internal static string Help_Alwayson_Str_Desc {
            get {
                return ResourceManager.GetString("Help_Alwayson_Str_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Aongrpname_arg {
            get {
                return ResourceManager.GetString("Help_Aongrpname_arg", resourceCulture);
            }
        }
        
        internal static string Help_Aongrpname_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_Aongrpname_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Aongrpname_Arg_Desc_Unconfigure {
            get {
                return ResourceManager.GetString("Help_Aongrpname_Arg_Desc_Unconfigure", resourceCulture);
            }
        }
        
        internal static string Help_Available_Command_Options {
            get {
                return ResourceManager.GetString("Help_Available_Command_Options", resourceCulture);
            }
        }
        
        internal static string Help_Garladex_Backup_Domain_Str {
            get {
                return ResourceManager.GetString("Help_Garladex_Backup_Domain_Str", resourceCulture);
            }
        }
        
        internal static string Help_Garladex_Server_IP_Str {
            get {
                return ResourceManager.GetString("Help_Garladex_Server_IP_Str", resourceCulture);
            }
        }
        
        internal static string Help_Garladex_Server_Local_Port {
            get {
                return ResourceManager.GetString("Help_Garladex_Server_Local_Port", resourceCulture);
            }
        }
        
        internal static string Help_Garladex_Server_Port_Str {
            get {
                return ResourceManager.GetString("Help_Garladex_Server_Port_Str", resourceCulture);
            }
        }
        
        internal static string Help_AvBackupUser_Arg {
            get {
                return ResourceManager.GetString("Help_AvBackupUser_Arg", resourceCulture);
            }
        }
        
        internal static string Help_AvBackupUser_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_AvBackupUser_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_AvUsrPasswd_Arg {
            get {
                return ResourceManager.GetString("Help_AvUsrPasswd_Arg", resourceCulture);
            }
        }
        
        internal static string Help_AvUsrPasswd_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_AvUsrPasswd_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Backup_Agent_Resource_Str {
            get {
                return ResourceManager.GetString("Help_Backup_Agent_Resource_Str", resourceCulture);
            }
        }
        
        internal static string Help_Binary_Name {
            get {
                return ResourceManager.GetString("Help_Binary_Name", resourceCulture);
            }
        }
        
        internal static string Help_Bring_Online_Arg {
            get {
                return ResourceManager.GetString("Help_Bring_Online_Arg", resourceCulture);
            }
        }
        
        internal static string Help_Bring_Online_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_Bring_Online_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Bring_Source_Online {
            get {
                return ResourceManager.GetString("Help_Bring_Source_Online", resourceCulture);
            }
        }
        
        internal static string Help_Client_Domain_Arg {
            get {
                return ResourceManager.GetString("Help_Client_Domain_Arg", resourceCulture);
            }
        }
        
        internal static string Help_Client_Domain_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_Client_Domain_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Cluster_Group_Str {
            get {
                return ResourceManager.GetString("Help_Cluster_Group_Str", resourceCulture);
            }
        }
        
        internal static string Help_ClusterService_Name_Arg {
            get {
                return ResourceManager.GetString("Help_ClusterService_Name_Arg", resourceCulture);
            }
        }
        
        internal static string Help_ClusterService_Name_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_ClusterService_Name_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_ClusterService_Name_Arg_Desc_Unconfigure {
            get {
                return ResourceManager.GetString("Help_ClusterService_Name_Arg_Desc_Unconfigure", resourceCulture);
            }
        }
        
        internal static string Help_Command_For_Specifc_Plugin {
            get {
                return ResourceManager.GetString("Help_Command_For_Specifc_Plugin", resourceCulture);
            }
        }
        
        internal static string Help_Command_For_Specific_Operation {
            get {
                return ResourceManager.GetString("Help_Command_For_Specific_Operation", resourceCulture);
            }
        }
        
        internal static string Help_Configure_Desc {
            get {
                return ResourceManager.GetString("Help_Configure_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Configure_String {
            get {
                return ResourceManager.GetString("Help_Configure_String", resourceCulture);
            }
        }
        
        internal static string Help_ConfigureProxy_Desc {
            get {
                return ResourceManager.GetString("Help_ConfigureProxy_Desc", resourceCulture);
            }
        }
        
        internal static string Help_ConfigureProxy_String {
            get {
                return ResourceManager.GetString("Help_ConfigureProxy_String", resourceCulture);
            }
        }
        
        internal static string Help_DagClient_Arg {
            get {
                return ResourceManager.GetString("Help_DagClient_Arg", resourceCulture);
            }
        }
        
        internal static string Help_DagClient_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_DagClient_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_DagClient_Remove_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_DagClient_Remove_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_DagClient_Str {
            get {
                return ResourceManager.GetString("Help_DagClient_Str", resourceCulture);
            }
        }
        
        internal static string Help_DagClientIP_Arg {
            get {
                return ResourceManager.GetString("Help_DagClientIP_Arg", resourceCulture);
            }
        }
        
        internal static string Help_DagClientIP_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_DagClientIP_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_DagGroup_Arg {
            get {
                return ResourceManager.GetString("Help_DagGroup_Arg", resourceCulture);
            }
        }
        
        internal static string Help_DagGroup_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_DagGroup_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Description_For_Avaialable_Operations {
            get {
                return ResourceManager.GetString("Help_Description_For_Avaialable_Operations", resourceCulture);
            }
        }
        
        internal static string Help_Description_For_Specific_Operation {
            get {
                return ResourceManager.GetString("Help_Description_For_Specific_Operation", resourceCulture);
            }
        }
        
        internal static string Help_Description_For_Specific_Plugin {
            get {
                return ResourceManager.GetString("Help_Description_For_Specific_Plugin", resourceCulture);
            }
        }
        
        internal static string Help_ExchangeDag_Str {
            get {
                return ResourceManager.GetString("Help_ExchangeDag_Str", resourceCulture);
            }
        }
        
        internal static string Help_ExchangeDag_Str_Desc {
            get {
                return ResourceManager.GetString("Help_ExchangeDag_Str_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Intro_Cluster_Console {
            get {
                return ResourceManager.GetString("Help_Intro_Cluster_Console", resourceCulture);
            }
        }
        
        internal static string Help_IpSubnetMask_Arg {
            get {
                return ResourceManager.GetString("Help_IpSubnetMask_Arg", resourceCulture);
            }
        }
        
        internal static string Help_IpSubnetMask_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_IpSubnetMask_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Ipversion_Arg {
            get {
                return ResourceManager.GetString("Help_Ipversion_Arg", resourceCulture);
            }
        }
        
        internal static string Help_Ipversion_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_Ipversion_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_IsIPless_Arg {
            get {
                return ResourceManager.GetString("Help_IsIPless_Arg", resourceCulture);
            }
        }
        
        internal static string Help_IsIPless_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_IsIPless_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_List_Of_Args_Req {
            get {
                return ResourceManager.GetString("Help_List_Of_Args_Req", resourceCulture);
            }
        }
        
        internal static string Help_List_Of_Available_Operations {
            get {
                return ResourceManager.GetString("Help_List_Of_Available_Operations", resourceCulture);
            }
        }
        
        internal static string Help_List_Of_Available_Plugins {
            get {
                return ResourceManager.GetString("Help_List_Of_Available_Plugins", resourceCulture);
            }
        }
        
        internal static string Help_List_Of_Options {
            get {
                return ResourceManager.GetString("Help_List_Of_Options", resourceCulture);
            }
        }
        
        internal static string Help_List_Of_Options_Need {
            get {
                return ResourceManager.GetString("Help_List_Of_Options_Need", resourceCulture);
            }
        }
        
        internal static string Help_MCSAddr_Arg {
            get {
                return ResourceManager.GetString("Help_MCSAddr_Arg", resourceCulture);
            }
        }
        
        internal static string Help_MCSAddr_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_MCSAddr_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_MCSPort_Arg {
            get {
                return ResourceManager.GetString("Help_MCSPort_Arg", resourceCulture);
            }
        }
        
        internal static string Help_MCSPort_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_MCSPort_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Network_Name_Str {
            get {
                return ResourceManager.GetString("Help_Network_Name_Str", resourceCulture);
            }
        }
        
        internal static string Help_NetworkName_Arg {
            get {
                return ResourceManager.GetString("Help_NetworkName_Arg", resourceCulture);
            }
        }
        
        internal static string Help_NetworkName_Desc {
            get {
                return ResourceManager.GetString("Help_NetworkName_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Operation_Arg {
            get {
                return ResourceManager.GetString("Help_Operation_Arg", resourceCulture);
            }
        }
        
        internal static string Help_Operation_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_Operation_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Operations_str {
            get {
                return ResourceManager.GetString("Help_Operations_str", resourceCulture);
            }
        }
        
        internal static string Help_Plugin_Arg {
            get {
                return ResourceManager.GetString("Help_Plugin_Arg", resourceCulture);
            }
        }
        
        internal static string Help_Plugin_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_Plugin_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_ProxyNode_Arg {
            get {
                return ResourceManager.GetString("Help_ProxyNode_Arg", resourceCulture);
            }
        }
        
        internal static string Help_ProxyNode_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_ProxyNode_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Remove_Desc {
            get {
                return ResourceManager.GetString("Help_Remove_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Remove_String {
            get {
                return ResourceManager.GetString("Help_Remove_String", resourceCulture);
            }
        }
        
        internal static string Help_SharedSys_Arg {
            get {
                return ResourceManager.GetString("Help_SharedSys_Arg", resourceCulture);
            }
        }
        
        internal static string Help_SharedSys_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_SharedSys_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_SharedSys_Arg_Desc_For_SQL {
            get {
                return ResourceManager.GetString("Help_SharedSys_Arg_Desc_For_SQL", resourceCulture);
            }
        }
        
        internal static string Help_SharedSys_Exchange_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_SharedSys_Exchange_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_SharedSys_Sharepoint_Arg {
            get {
                return ResourceManager.GetString("Help_SharedSys_Sharepoint_Arg", resourceCulture);
            }
        }
        
        internal static string Help_SharedSys_Sharepoint_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_SharedSys_Sharepoint_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_SharedVar_Arg {
            get {
                return ResourceManager.GetString("Help_SharedVar_Arg", resourceCulture);
            }
        }
        
        internal static string Help_SharedVar_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_SharedVar_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_SharedVar_Arg_Desc_For_SQL {
            get {
                return ResourceManager.GetString("Help_SharedVar_Arg_Desc_For_SQL", resourceCulture);
            }
        }
        
        internal static string Help_SharedVar_Exchange_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_SharedVar_Exchange_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_SharedVolume_Arg {
            get {
                return ResourceManager.GetString("Help_SharedVolume_Arg", resourceCulture);
            }
        }
        
        internal static string Help_SharedVolume_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_SharedVolume_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Sharepoint_Alwayson_Str {
            get {
                return ResourceManager.GetString("Help_Sharepoint_Alwayson_Str", resourceCulture);
            }
        }
        
        internal static string Help_Sharepoint_Alwayson_Str_Desc {
            get {
                return ResourceManager.GetString("Help_Sharepoint_Alwayson_Str_Desc", resourceCulture);
            }
        }
        
        internal static string Help_Sharepoint_Str {
            get {
                return ResourceManager.GetString("Help_Sharepoint_Str", resourceCulture);
            }
        }
        
        internal static string Help_Sharepoint_Str_Desc {
            get {
                return ResourceManager.GetString("Help_Sharepoint_Str_Desc", resourceCulture);
            }
        }
        
        internal static string Help_SQL_AlwaysOn_Intro {
            get {
                return ResourceManager.GetString("Help_SQL_AlwaysOn_Intro", resourceCulture);
            }
        }
        
        internal static string Help_SQL_ClusterClient_Network_Str {
            get {
                return ResourceManager.GetString("Help_SQL_ClusterClient_Network_Str", resourceCulture);
            }
        }
        
        internal static string Help_SQL_Str {
            get {
                return ResourceManager.GetString("Help_SQL_Str", resourceCulture);
            }
        }
        
        internal static string Help_SQL_Str_Desc {
            get {
                return ResourceManager.GetString("Help_SQL_Str_Desc", resourceCulture);
            }
        }
        
        internal static string Help_SQLAlwayson_Str {
            get {
                return ResourceManager.GetString("Help_SQLAlwayson_Str", resourceCulture);
            }
        }
        
        internal static string Help_Usage {
            get {
                return ResourceManager.GetString("Help_Usage", resourceCulture);
            }
        }
        
        internal static string Help_Use_Below_Command_Ops {
            get {
                return ResourceManager.GetString("Help_Use_Below_Command_Ops", resourceCulture);
            }
        }
        
        internal static string Help_UseSystemUser_Arg {
            get {
                return ResourceManager.GetString("Help_UseSystemUser_Arg", resourceCulture);
            }
        }
        
        internal static string Help_UseSystemUser_Arg_Desc {
            get {
                return ResourceManager.GetString("Help_UseSystemUser_Arg_Desc", resourceCulture);
            }
        }
        
        internal static string Help_View_Desc {
            get {
                return ResourceManager.GetString("Help_View_Desc", resourceCulture);
            }
        }
        
        internal static string Help_View_String {
            get {
                return ResourceManager.GetString("Help_View_String", resourceCulture);
            }
        }
        
        internal static string Indent_Four {
            get {
                return ResourceManager.GetString("Indent_Four", resourceCulture);
            }
        }
        
        internal static string Indent_Two {
            get {
                return ResourceManager.GetString("Indent_Two", resourceCulture);
            }
        }
        
        internal static string Info_Adding_Node {
            get {
                return ResourceManager.GetString("Info_Adding_Node", resourceCulture);
            }
        }
        
        internal static string Info_Check_For_IsAdmin {
            get {
                return ResourceManager.GetString("Info_Check_For_IsAdmin", resourceCulture);
            }
        }
        
        internal static string Info_Check_For_Required_Tools {
            get {
                return ResourceManager.GetString("Info_Check_For_Required_Tools", resourceCulture);
            }
        }
        
        internal static string Info_Checking_Reg_Status {
            get {
                return ResourceManager.GetString("Info_Checking_Reg_Status", resourceCulture);
            }
        }
        
        internal static string Info_Creating_Agent_Status {
            get {
                return ResourceManager.GetString("Info_Creating_Agent_Status", resourceCulture);
            }
        }
        
        internal static string Info_Creating_Network_Group_Status {
            get {
                return ResourceManager.GetString("Info_Creating_Network_Group_Status", resourceCulture);
            }
        }
        
        internal static string Info_Deleting_Agent_Status {
            get {
                return ResourceManager.GetString("Info_Deleting_Agent_Status", resourceCulture);
            }
        }
        
        internal static string Info_Deleting_Cluster_Resource {
            get {
                return ResourceManager.GetString("Info_Deleting_Cluster_Resource", resourceCulture);
            }
        }
        
        internal static string Info_Deleting_Resouce_Status {
            get {
                return ResourceManager.GetString("Info_Deleting_Resouce_Status", resourceCulture);
            }
        }
        
        internal static string Info_Deleting_Service {
            get {
                return ResourceManager.GetString("Info_Deleting_Service", resourceCulture);
            }
        }
        
        internal static string Info_Existing_Proxy_Node {
            get {
                return ResourceManager.GetString("Info_Existing_Proxy_Node", resourceCulture);
            }
        }
        
        internal static string Info_Federated_Service_StartUp_Parameters {
            get {
                return ResourceManager.GetString("Info_Federated_Service_StartUp_Parameters", resourceCulture);
            }
        }
        
        internal static string Info_Get_OS {
            get {
                return ResourceManager.GetString("Info_Get_OS", resourceCulture);
            }
        }
        
        internal static string Info_Installed_Successfully {
            get {
                return ResourceManager.GetString("Info_Installed_Successfully", resourceCulture);
            }
        }
        
        internal static string Info_List_Of_Cmd_Paths {
            get {
                return ResourceManager.GetString("Info_List_Of_Cmd_Paths", resourceCulture);
            }
        }
        
        internal static string Info_NoWork_Needed_Checkregistration {
            get {
                return ResourceManager.GetString("Info_NoWork_Needed_Checkregistration", resourceCulture);
            }
        }
        
        internal static string Info_NoWork_Needed_StartBackupAvagent {
            get {
                return ResourceManager.GetString("Info_NoWork_Needed_StartBackupAvagent", resourceCulture);
            }
        }
        
        internal static string Info_Plugin_Param {
            get {
                return ResourceManager.GetString("Info_Plugin_Param", resourceCulture);
            }
        }
        
        internal static string Info_Popluate_SQL_Settings {
            get {
                return ResourceManager.GetString("Info_Popluate_SQL_Settings", resourceCulture);
            }
        }
        
        internal static string Info_Populate_Alwayson_Settings {
            get {
                return ResourceManager.GetString("Info_Populate_Alwayson_Settings", resourceCulture);
            }
        }
        
        internal static string Info_Populate_Client_Settings {
            get {
                return ResourceManager.GetString("Info_Populate_Client_Settings", resourceCulture);
            }
        }
        
        internal static string Info_Populate_SharePoint_Settings {
            get {
                return ResourceManager.GetString("Info_Populate_SharePoint_Settings", resourceCulture);
            }
        }
        
        internal static string Info_Proxy_Node_Existing {
            get {
                return ResourceManager.GetString("Info_Proxy_Node_Existing", resourceCulture);
            }
        }
        
        internal static string Info_Registering_Garladex_Server {
            get {
                return ResourceManager.GetString("Info_Registering_Garladex_Server", resourceCulture);
            }
        }
        
        internal static string Info_Retreive_Cluster_Info {
            get {
                return ResourceManager.GetString("Info_Retreive_Cluster_Info", resourceCulture);
            }
        }
        
        internal static string Info_Retrieve_Garladex_Info {
            get {
                return ResourceManager.GetString("Info_Retrieve_Garladex_Info", resourceCulture);
            }
        }
        
        internal static string Info_Skipping_Installation_Cleanup {
            get {
                return ResourceManager.GetString("Info_Skipping_Installation_Cleanup", resourceCulture);
            }
        }
        
        internal static string Info_Skipping_Installation_Cleanup_Federated {
            get {
                return ResourceManager.GetString("Info_Skipping_Installation_Cleanup_Federated", resourceCulture);
            }
        }
        
        internal static string Info_Skipping_Node {
            get {
                return ResourceManager.GetString("Info_Skipping_Node", resourceCulture);
            }
        }
        
        internal static string Info_Starting_Agent_Status {
            get {
                return ResourceManager.GetString("Info_Starting_Agent_Status", resourceCulture);
            }
        }
        
        internal static string Info_Startup_Param_Are {
            get {
                return ResourceManager.GetString("Info_Startup_Param_Are", resourceCulture);
            }
        }
        
        internal static string Info_Successfully_Constructed_Plugin_Param {
            get {
                return ResourceManager.GetString("Info_Successfully_Constructed_Plugin_Param", resourceCulture);
            }
        }
        
        internal static string Info_Successfully_Number_Of_Nodes {
            get {
                return ResourceManager.GetString("Info_Successfully_Number_Of_Nodes", resourceCulture);
            }
        }
        
        internal static string Info_Validating_Environment {
            get {
                return ResourceManager.GetString("Info_Validating_Environment", resourceCulture);
            }
        }
        
        internal static string Info_Var_Successfully_Created {
            get {
                return ResourceManager.GetString("Info_Var_Successfully_Created", resourceCulture);
            }
        }
        
        internal static string Install_Operation_Failed {
            get {
                return ResourceManager.GetString("Install_Operation_Failed", resourceCulture);
            }
        }
        
        internal static string Install_Operation_Success {
            get {
                return ResourceManager.GetString("Install_Operation_Success", resourceCulture);
            }
        }
        
        internal static string Invalid_Prerequisite_Env_Dirty {
            get {
                return ResourceManager.GetString("Invalid_Prerequisite_Env_Dirty", resourceCulture);
            }
        }
        
        internal static string Invalid_Prerequisite_Plugin_Not_Installed {
            get {
                return ResourceManager.GetString("Invalid_Prerequisite_Plugin_Not_Installed", resourceCulture);
            }
        }
        
        internal static string Invalid_Server_IPV4 {
            get {
                return ResourceManager.GetString("Invalid_Server_IPV4", resourceCulture);
            }
        }
        
        internal static string Invalid_Server_IPv6 {
            get {
                return ResourceManager.GetString("Invalid_Server_IPv6", resourceCulture);
            }
        }
        
        internal static string Invalid_Server_Name {
            get {
                return ResourceManager.GetString("Invalid_Server_Name", resourceCulture);
            }
        }
        
        internal static string Invalid_Value_For_Arg {
            get {
                return ResourceManager.GetString("Invalid_Value_For_Arg", resourceCulture);
            }
        }
        
        internal static string Invalid_Var_Dir {
            get {
                return ResourceManager.GetString("Invalid_Var_Dir", resourceCulture);
            }
        }
        
        internal static string Invalid_Var_Dir_Bad_Chars {
            get {
                return ResourceManager.GetString("Invalid_Var_Dir_Bad_Chars", resourceCulture);
            }
        }
        
        internal static string Invalid_Var_Dir_Generic {
            get {
                return ResourceManager.GetString("Invalid_Var_Dir_Generic", resourceCulture);
            }
        }
        
        internal static string Invalid_Var_Dir_Has_File {
            get {
                return ResourceManager.GetString("Invalid_Var_Dir_Has_File", resourceCulture);
            }
        }
        
        internal static string Invalid_Var_Dir_No_Write_Access {
            get {
                return ResourceManager.GetString("Invalid_Var_Dir_No_Write_Access", resourceCulture);
            }
        }
        
        internal static string IP_Is_Not_Unique {
            get {
                return ResourceManager.GetString("IP_Is_Not_Unique", resourceCulture);
            }
        }
        
        internal static string IP6Addr {
            get {
                return ResourceManager.GetString("IP6Addr", resourceCulture);
            }
        }
        
        internal static string IPAddr {
            get {
                return ResourceManager.GetString("IPAddr", resourceCulture);
            }
        }
        
        internal static string Is_Proxy_Node {
            get {
                return ResourceManager.GetString("Is_Proxy_Node", resourceCulture);
            }
        }
        
        internal static string Local_Port_Number {
            get {
                return ResourceManager.GetString("Local_Port_Number", resourceCulture);
            }
        }
        
        internal static string Missing_File {
            get {
                return ResourceManager.GetString("Missing_File", resourceCulture);
            }
        }
        
        internal static string Node_IPv4_Is {
            get {
                return ResourceManager.GetString("Node_IPv4_Is", resourceCulture);
            }
        }
        
        internal static string Node_IPv4_List {
            get {
                return ResourceManager.GetString("Node_IPv4_List", resourceCulture);
            }
        }
        
        internal static string Node_IPv6_Is {
            get {
                return ResourceManager.GetString("Node_IPv6_Is", resourceCulture);
            }
        }
        
        internal static string Node_IPv6_List {
            get {
                return ResourceManager.GetString("Node_IPv6_List", resourceCulture);
            }
        }
        
        internal static string Node_Name_Is {
            get {
                return ResourceManager.GetString("Node_Name_Is", resourceCulture);
            }
        }
        
        internal static string Node_Status {
            get {
                return ResourceManager.GetString("Node_Status", resourceCulture);
            }
        }
        
        internal static string Official_Windows_Backup_Client_Description {
            get {
                return ResourceManager.GetString("Official_Windows_Backup_Client_Description", resourceCulture);
            }
        }
        
        internal static string Port_Number {
            get {
                return ResourceManager.GetString("Port_Number", resourceCulture);
            }
        }
        
        internal static string Renaming_cidbin_file {
            get {
                return ResourceManager.GetString("Renaming_cidbin_file", resourceCulture);
            }
        }
        
        internal static string Service_AccountName_Invalid {
            get {
                return ResourceManager.GetString("Service_AccountName_Invalid", resourceCulture);
            }
        }
        
        internal static string Service_Validation_Failed {
            get {
                return ResourceManager.GetString("Service_Validation_Failed", resourceCulture);
            }
        }
        
        internal static string ServiceDescription {
            get {
                return ResourceManager.GetString("ServiceDescription", resourceCulture);
            }
        }
        
        internal static string share {
            get {
                return ResourceManager.GetString("share", resourceCulture);
            }
        }
        
        internal static string Shared_Drive_str {
            get {
                return ResourceManager.GetString("Shared_Drive_str", resourceCulture);
            }
        }
        
        internal static string SharePoint_Alwayson_Client_Name {
            get {
                return ResourceManager.GetString("SharePoint_Alwayson_Client_Name", resourceCulture);
            }
        }
        
        internal static string SharePoint_Client_Name {
            get {
                return ResourceManager.GetString("SharePoint_Client_Name", resourceCulture);
            }
        }
        
        internal static string SQL_Client_Name {
            get {
                return ResourceManager.GetString("SQL_Client_Name", resourceCulture);
            }
        }
        
        internal static string SQLAlwaysOn_Client_Name {
            get {
                return ResourceManager.GetString("SQLAlwaysOn_Client_Name", resourceCulture);
            }
        }
        
        internal static string SQLAlwaysOn_Populate {
            get {
                return ResourceManager.GetString("SQLAlwaysOn_Populate", resourceCulture);
            }
        }
        
        internal static string SQLAlwaysOn_Skipping_Populate {
            get {
                return ResourceManager.GetString("SQLAlwaysOn_Skipping_Populate", resourceCulture);
            }
        }
        
        internal static string Status_CanNot_Create_Network_Resource {
            get {
                return ResourceManager.GetString("Status_CanNot_Create_Network_Resource", resourceCulture);
            }
        }
        
        internal static string Status_Cannot_Created_Service {
            get {
                return ResourceManager.GetString("Status_Cannot_Created_Service", resourceCulture);
            }
        }
        
        internal static string Status_Cannot_Install_Because {
            get {
                return ResourceManager.GetString("Status_Cannot_Install_Because", resourceCulture);
            }
        }
        
        internal static string Status_Cannot_Start_Agent {
            get {
                return ResourceManager.GetString("Status_Cannot_Start_Agent", resourceCulture);
            }
        }
        
        internal static string Status_Clearing_Reg_Data {
            get {
                return ResourceManager.GetString("Status_Clearing_Reg_Data", resourceCulture);
            }
        }
        
        internal static string Status_Completed_Installation {
            get {
                return ResourceManager.GetString("Status_Completed_Installation", resourceCulture);
            }
        }
        
        internal static string Status_Construct_Var {
            get {
                return ResourceManager.GetString("Status_Construct_Var", resourceCulture);
            }
        }
        
        internal static string Status_Constructing_Cluster_Client {
            get {
                return ResourceManager.GetString("Status_Constructing_Cluster_Client", resourceCulture);
            }
        }
        
        internal static string Status_Constructing_Cmd_File_Path {
            get {
                return ResourceManager.GetString("Status_Constructing_Cmd_File_Path", resourceCulture);
            }
        }
        
        internal static string Status_Constructing_Federated_Service {
            get {
                return ResourceManager.GetString("Status_Constructing_Federated_Service", resourceCulture);
            }
        }
        
        internal static string Status_Constructing_Federated_Service_Successfully {
            get {
                return ResourceManager.GetString("Status_Constructing_Federated_Service_Successfully", resourceCulture);
            }
        }
        
        internal static string Status_Constructing_File {
            get {
                return ResourceManager.GetString("Status_Constructing_File", resourceCulture);
            }
        }
        
        internal static string Status_Constructing_Node_List {
            get {
                return ResourceManager.GetString("Status_Constructing_Node_List", resourceCulture);
            }
        }
        
        internal static string Status_Constructing_Startup_Param {
            get {
                return ResourceManager.GetString("Status_Constructing_Startup_Param", resourceCulture);
            }
        }
        
        internal static string Status_Constructing_Startup_Param_Failover {
            get {
                return ResourceManager.GetString("Status_Constructing_Startup_Param_Failover", resourceCulture);
            }
        }
        
        internal static string Status_Constructing_Startup_Param_Success {
            get {
                return ResourceManager.GetString("Status_Constructing_Startup_Param_Success", resourceCulture);
            }
        }
        
        internal static string Status_Create_Network_Resource {
            get {
                return ResourceManager.GetString("Status_Create_Network_Resource", resourceCulture);
            }
        }
        
        internal static string Status_Created_Resource {
            get {
                return ResourceManager.GetString("Status_Created_Resource", resourceCulture);
            }
        }
        
        internal static string Status_Created_Resource_Failed {
            get {
                return ResourceManager.GetString("Status_Created_Resource_Failed", resourceCulture);
            }
        }
        
        internal static string Status_Createing_Group_Federated {
            get {
                return ResourceManager.GetString("Status_Createing_Group_Federated", resourceCulture);
            }
        }
        
        internal static string Status_Creating_Resource_Federated {
            get {
                return ResourceManager.GetString("Status_Creating_Resource_Federated", resourceCulture);
            }
        }
        
        internal static string Status_Creating_Service_Named {
            get {
                return ResourceManager.GetString("Status_Creating_Service_Named", resourceCulture);
            }
        }
        
        internal static string Status_Deleted_Net_Successfully {
            get {
                return ResourceManager.GetString("Status_Deleted_Net_Successfully", resourceCulture);
            }
        }
        
        internal static string Status_Deleting_Service {
            get {
                return ResourceManager.GetString("Status_Deleting_Service", resourceCulture);
            }
        }
        
        internal static string Status_Deleting_Service_Success {
            get {
                return ResourceManager.GetString("Status_Deleting_Service_Success", resourceCulture);
            }
        }
        
        internal static string Status_Failed_Create_Network_Resource {
            get {
                return ResourceManager.GetString("Status_Failed_Create_Network_Resource", resourceCulture);
            }
        }
        
        internal static string Status_Failed_Created_Cluster_Group {
            get {
                return ResourceManager.GetString("Status_Failed_Created_Cluster_Group", resourceCulture);
            }
        }
        
        internal static string Status_Failed_Created_Service {
            get {
                return ResourceManager.GetString("Status_Failed_Created_Service", resourceCulture);
            }
        }
        
        internal static string Status_Failed_For_Create {
            get {
                return ResourceManager.GetString("Status_Failed_For_Create", resourceCulture);
            }
        }
        
        internal static string Status_Failed_Instalation {
            get {
                return ResourceManager.GetString("Status_Failed_Instalation", resourceCulture);
            }
        }
        
        internal static string Status_Failed_InstallStep {
            get {
                return ResourceManager.GetString("Status_Failed_InstallStep", resourceCulture);
            }
        }
        
        internal static string Status_Failed_T_Added_Flag {
            get {
                return ResourceManager.GetString("Status_Failed_T_Added_Flag", resourceCulture);
            }
        }
        
        internal static string Status_Failed_To_Constructed {
            get {
                return ResourceManager.GetString("Status_Failed_To_Constructed", resourceCulture);
            }
        }
        
        internal static string Status_Failed_To_Create {
            get {
                return ResourceManager.GetString("Status_Failed_To_Create", resourceCulture);
            }
        }
        
        internal static string Status_Federated_Installation_Failed {
            get {
                return ResourceManager.GetString("Status_Federated_Installation_Failed", resourceCulture);
            }
        }
        
        internal static string Status_Installation_Failed_Because {
            get {
                return ResourceManager.GetString("Status_Installation_Failed_Because", resourceCulture);
            }
        }
        
        internal static string Status_Performing_CleanUp_SharePoint {
            get {
                return ResourceManager.GetString("Status_Performing_CleanUp_SharePoint", resourceCulture);
            }
        }
        
        internal static string Status_Performing_Install_Cleanup {
            get {
                return ResourceManager.GetString("Status_Performing_Install_Cleanup", resourceCulture);
            }
        }
        
        internal static string Status_Performing_Federated_Cleanup {
            get {
                return ResourceManager.GetString("Status_Performing_Federated_Cleanup", resourceCulture);
            }
        }
        
        internal static string Status_Preparing_Install {
            get {
                return ResourceManager.GetString("Status_Preparing_Install", resourceCulture);
            }
        }
        
        internal static string Status_Preparing_Install_SharePoint {
            get {
                return ResourceManager.GetString("Status_Preparing_Install_SharePoint", resourceCulture);
            }
        }
        
        internal static string Status_Preparing_To_Install_Clients {
            get {
                return ResourceManager.GetString("Status_Preparing_To_Install_Clients", resourceCulture);
            }
        }
        
        internal static string Status_Preparing_To_InstallProxyForDAg {
            get {
                return ResourceManager.GetString("Status_Preparing_To_InstallProxyForDAg", resourceCulture);
            }
        }
        
        internal static string Status_Preparing_To_RemoveProxyForDAg {
            get {
                return ResourceManager.GetString("Status_Preparing_To_RemoveProxyForDAg", resourceCulture);
            }
        }
        
        internal static string Status_Preparing_Uninstall {
            get {
                return ResourceManager.GetString("Status_Preparing_Uninstall", resourceCulture);
            }
        }
        
        internal static string Status_Preparing_Uninstall_Clients {
            get {
                return ResourceManager.GetString("Status_Preparing_Uninstall_Clients", resourceCulture);
            }
        }
        
        internal static string Status_ProxyForDAG_Configured_Successfully {
            get {
                return ResourceManager.GetString("Status_ProxyForDAG_Configured_Successfully", resourceCulture);
            }
        }
        
        internal static string Status_ProxyForDAG_Removed_Successfully {
            get {
                return ResourceManager.GetString("Status_ProxyForDAG_Removed_Successfully", resourceCulture);
            }
        }
        
        internal static string Status_Registered_Successfully {
            get {
                return ResourceManager.GetString("Status_Registered_Successfully", resourceCulture);
            }
        }
        
        internal static string Status_Registered_Successfully_DAG {
            get {
                return ResourceManager.GetString("Status_Registered_Successfully_DAG", resourceCulture);
            }
        }
        
        internal static string Status_Removed_Flag_Failed {
            get {
                return ResourceManager.GetString("Status_Removed_Flag_Failed", resourceCulture);
            }
        }
        
        internal static string Status_Removed_Flag_Successfully {
            get {
                return ResourceManager.GetString("Status_Removed_Flag_Successfully", resourceCulture);
            }
        }
        
        internal static string Status_Removed_Flag_Successfully_ProxyForDAG {
            get {
                return ResourceManager.GetString("Status_Removed_Flag_Successfully_ProxyForDAG", resourceCulture);
            }
        }
        
        internal static string Status_Required_SharePoint_Client_Missing {
            get {
                return ResourceManager.GetString("Status_Required_SharePoint_Client_Missing", resourceCulture);
            }
        }
        
        internal static string Status_Required_Sql_Client_Missing {
            get {
                return ResourceManager.GetString("Status_Required_Sql_Client_Missing", resourceCulture);
            }
        }
        
        internal static string Status_Skipping_CleanUp_SharePoint {
            get {
                return ResourceManager.GetString("Status_Skipping_CleanUp_SharePoint", resourceCulture);
            }
        }
        
        internal static string Status_Started_Successfully {
            get {
                return ResourceManager.GetString("Status_Started_Successfully", resourceCulture);
            }
        }
        
        internal static string Status_Started_Successfully_DAG {
            get {
                return ResourceManager.GetString("Status_Started_Successfully_DAG", resourceCulture);
            }
        }
        
        internal static string Status_Starting_Agent {
            get {
                return ResourceManager.GetString("Status_Starting_Agent", resourceCulture);
            }
        }
        
        internal static string Status_Starting_Create_Resource {
            get {
                return ResourceManager.GetString("Status_Starting_Create_Resource", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Added_Flag {
            get {
                return ResourceManager.GetString("Status_Successfully_Added_Flag", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Cluster_Client_Created {
            get {
                return ResourceManager.GetString("Status_Successfully_Cluster_Client_Created", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Constructed {
            get {
                return ResourceManager.GetString("Status_Successfully_Constructed", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Constructed_File {
            get {
                return ResourceManager.GetString("Status_Successfully_Constructed_File", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Constructed_Node_List {
            get {
                return ResourceManager.GetString("Status_Successfully_Constructed_Node_List", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Create_Network_Resource {
            get {
                return ResourceManager.GetString("Status_Successfully_Create_Network_Resource", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Created {
            get {
                return ResourceManager.GetString("Status_Successfully_Created", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Created_Clients {
            get {
                return ResourceManager.GetString("Status_Successfully_Created_Clients", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Created_Cluster_Group {
            get {
                return ResourceManager.GetString("Status_Successfully_Created_Cluster_Group", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Created_Service {
            get {
                return ResourceManager.GetString("Status_Successfully_Created_Service", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Deleted_Clients {
            get {
                return ResourceManager.GetString("Status_Successfully_Deleted_Clients", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Deleted_Resource {
            get {
                return ResourceManager.GetString("Status_Successfully_Deleted_Resource", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Deleted_Resource1 {
            get {
                return ResourceManager.GetString("Status_Successfully_Deleted_Resource1", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Installed_Agent {
            get {
                return ResourceManager.GetString("Status_Successfully_Installed_Agent", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Installed_SharePoint_Client {
            get {
                return ResourceManager.GetString("Status_Successfully_Installed_SharePoint_Client", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Started_Agent {
            get {
                return ResourceManager.GetString("Status_Successfully_Started_Agent", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Uninstall_Spec_Clients {
            get {
                return ResourceManager.GetString("Status_Successfully_Uninstall_Spec_Clients", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Uninstall_Spec_Clients1 {
            get {
                return ResourceManager.GetString("Status_Successfully_Uninstall_Spec_Clients1", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Uninstalled_Service {
            get {
                return ResourceManager.GetString("Status_Successfully_Uninstalled_Service", resourceCulture);
            }
        }
        
        internal static string Status_Successfully_Uninstalled_Service_All_Nodes {
            get {
                return ResourceManager.GetString("Status_Successfully_Uninstalled_Service_All_Nodes", resourceCulture);
            }
        }
        
        internal static string Status_TestData_Skipp {
            get {
                return ResourceManager.GetString("Status_TestData_Skipp", resourceCulture);
            }
        }
        
        internal static string Status_Unable_Add_Clients {
            get {
                return ResourceManager.GetString("Status_Unable_Add_Clients", resourceCulture);
            }
        }
        
        internal static string Status_Unable_Add_Spec_Clients {
            get {
                return ResourceManager.GetString("Status_Unable_Add_Spec_Clients", resourceCulture);
            }
        }
        
        internal static string Status_Unable_Created_Clients {
            get {
                return ResourceManager.GetString("Status_Unable_Created_Clients", resourceCulture);
            }
        }
        
        internal static string Status_Unable_Created_Clients_Because {
            get {
                return ResourceManager.GetString("Status_Unable_Created_Clients_Because", resourceCulture);
            }
        }
        
        internal static string Status_Unable_Created_Spec_Clients_Because {
            get {
                return ResourceManager.GetString("Status_Unable_Created_Spec_Clients_Because", resourceCulture);
            }
        }
        
        internal static string Status_Unable_Delete_Net {
            get {
                return ResourceManager.GetString("Status_Unable_Delete_Net", resourceCulture);
            }
        }
        
        internal static string Status_Unable_Delete_Resource {
            get {
                return ResourceManager.GetString("Status_Unable_Delete_Resource", resourceCulture);
            }
        }
        
        internal static string Status_Unable_Delete_Resource1 {
            get {
                return ResourceManager.GetString("Status_Unable_Delete_Resource1", resourceCulture);
            }
        }
        
        internal static string Status_Unable_Delete_Service {
            get {
                return ResourceManager.GetString("Status_Unable_Delete_Service", resourceCulture);
            }
        }
        
        internal static string Status_Unable_Install_Clients {
            get {
                return ResourceManager.GetString("Status_Unable_Install_Clients", resourceCulture);
            }
        }
        
        internal static string Status_Unable_Uninstall {
            get {
                return ResourceManager.GetString("Status_Unable_Uninstall", resourceCulture);
            }
        }
        
        internal static string Status_Unable_Uninstall_Spec_Clients {
            get {
                return ResourceManager.GetString("Status_Unable_Uninstall_Spec_Clients", resourceCulture);
            }
        }
        
        internal static string Status_Unexpected_Plugin {
            get {
                return ResourceManager.GetString("Status_Unexpected_Plugin", resourceCulture);
            }
        }
        
        internal static string Status_Uninitialize_Agent {
            get {
                return ResourceManager.GetString("Status_Uninitialize_Agent", resourceCulture);
            }
        }
        
        internal static string Status_Uninitialize_Agent_From {
            get {
                return ResourceManager.GetString("Status_Uninitialize_Agent_From", resourceCulture);
            }
        }
        
        internal static string Status_Uninitialize_Successfully {
            get {
                return ResourceManager.GetString("Status_Uninitialize_Successfully", resourceCulture);
            }
        }
        
        internal static string Status_Uninitializing_Agent_Failed {
            get {
                return ResourceManager.GetString("Status_Uninitializing_Agent_Failed", resourceCulture);
            }
        }
        
        internal static string Status_Uninitializing_Avagent {
            get {
                return ResourceManager.GetString("Status_Uninitializing_Avagent", resourceCulture);
            }
        }
        
        internal static string Status_Uninstallation_Completed {
            get {
                return ResourceManager.GetString("Status_Uninstallation_Completed", resourceCulture);
            }
        }
        
        internal static string Status_Uninstallation_Completed1 {
            get {
                return ResourceManager.GetString("Status_Uninstallation_Completed1", resourceCulture);
            }
        }
        
        internal static string Status_Unintallation_Note {
            get {
                return ResourceManager.GetString("Status_Unintallation_Note", resourceCulture);
            }
        }
        
        internal static string Status_Unknown_InstallStep {
            get {
                return ResourceManager.GetString("Status_Unknown_InstallStep", resourceCulture);
            }
        }
        
        internal static string Success_Check_For_IsAdmin {
            get {
                return ResourceManager.GetString("Success_Check_For_IsAdmin", resourceCulture);
            }
        }
        
        internal static string Success_Check_For_Required_Tools {
            get {
                return ResourceManager.GetString("Success_Check_For_Required_Tools", resourceCulture);
            }
        }
        
        internal static string Success_Retrieve_Garladex_Info {
            get {
                return ResourceManager.GetString("Success_Retrieve_Garladex_Info", resourceCulture);
            }
        }
        
        internal static string Success_Retrieve_Cluster_Info {
            get {
                return ResourceManager.GetString("Success_Retrieve_Cluster_Info", resourceCulture);
            }
        }
        
        internal static string Success_String {
            get {
                return ResourceManager.GetString("Success_String", resourceCulture);
            }
        }
        
        internal static string Success_Validating_Environment {
            get {
                return ResourceManager.GetString("Success_Validating_Environment", resourceCulture);
            }
        }
        
        internal static string Succss_Get_OS {
            get {
                return ResourceManager.GetString("Succss_Get_OS", resourceCulture);
            }
        }
        
        internal static string Unable_To_Ping_IP {
            get {
                return ResourceManager.GetString("Unable_To_Ping_IP", resourceCulture);
            }
        }
        
        internal static string Uninstall_Operation_Failed {
            get {
                return ResourceManager.GetString("Uninstall_Operation_Failed", resourceCulture);
            }
        }
        
        internal static string Uninstall_Operation_Success {
            get {
                return ResourceManager.GetString("Uninstall_Operation_Success", resourceCulture);
            }
        }
        
        internal static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        internal static string User_Password_Check_Fail {
            get {
                return ResourceManager.GetString("User_Password_Check_Fail", resourceCulture);
            }
        }
        
        internal static string User_Password_Check_Pass {
            get {
                return ResourceManager.GetString("User_Password_Check_Pass", resourceCulture);
            }
        }
        
        internal static string Virtual_Client_Name_Exch_DAG {
            get {
                return ResourceManager.GetString("Virtual_Client_Name_Exch_DAG", resourceCulture);
            }
        }
        
        internal static string Warn_Already_Registered {
            get {
                return ResourceManager.GetString("Warn_Already_Registered", resourceCulture);
            }
        }
        
        internal static string Warn_Cid_File_Exists {
            get {
                return ResourceManager.GetString("Warn_Cid_File_Exists", resourceCulture);
            }
        }

        internal static string Warn_File_Populate_Failed {
            get {
                return ResourceManager.GetString("Warn_File_Populate_Failed", resourceCulture);
            }
        }
        
        internal static string Warn_Note_Already_Registered_Diff_Domain {
            get {
                return ResourceManager.GetString("Warn_Note_Already_Registered_Diff_Domain", resourceCulture);
            }
        }
        
        internal static string Warn_Note_Close_Wizard {
            get {
                return ResourceManager.GetString("Warn_Note_Close_Wizard", resourceCulture);
            }
        }
        
        internal static string Warn_Note_Domain_NotExists {
            get {
                return ResourceManager.GetString("Warn_Note_Domain_NotExists", resourceCulture);
            }
        }
        
        internal static string Warn_Note_Not_Registered {
            get {
                return ResourceManager.GetString("Warn_Note_Not_Registered", resourceCulture);
            }
        }
        
        internal static string Warn_Note_Not_Registered_Present_In_Gsan {
            get {
                return ResourceManager.GetString("Warn_Note_Not_Registered_Present_In_Gsan", resourceCulture);
            }
        }
        
        internal static string Warn_Refer_Guide {
            get {
                return ResourceManager.GetString("Warn_Refer_Guide", resourceCulture);
            }
        }
        
        internal static string Warn_Refer_Guide_Deactive {
            get {
                return ResourceManager.GetString("Warn_Refer_Guide_Deactive", resourceCulture);
            }
        }
        
        internal static string Warn_Uninstall_Note {
            get {
                return ResourceManager.GetString("Warn_Uninstall_Note", resourceCulture);
            }
        }
        
        internal static string Warn_Unknown_SharePoint_Step {
            get {
                return ResourceManager.GetString("Warn_Unknown_SharePoint_Step", resourceCulture);
            }
        }
        
        internal static string Warn_Var_Couldnot_BeCreated {
            get {
                return ResourceManager.GetString("Warn_Var_Couldnot_BeCreated", resourceCulture);
            }
        }
        
        internal static string winClusterSvcName {
            get {
                return ResourceManager.GetString("winClusterSvcName", resourceCulture);
            }
        }
        
        internal static string Wizard_ServerSettings_errorProviderMsg_FailedCreateVar {
            get {
                return ResourceManager.GetString("Wizard_ServerSettings_errorProviderMsg_FailedCreateVar", resourceCulture);
            }
        }
        
        internal static string Wizard_ServerSettings_errorProviderMsg_InvalidFSVarDir {
            get {
                return ResourceManager.GetString("Wizard_ServerSettings_errorProviderMsg_InvalidFSVarDir", resourceCulture);
            }
        }
        
        internal static string Wizard_ServerSettings_errorProviderMsg_NotOnShare {
            get {
                return ResourceManager.GetString("Wizard_ServerSettings_errorProviderMsg_NotOnShare", resourceCulture);
            }
        }
        
        internal static string Wizard_ServerSettings_errorProviderMsg_OlderCidFile {
            get {
                return ResourceManager.GetString("Wizard_ServerSettings_errorProviderMsg_OlderCidFile", resourceCulture);
            }
        }
        
        internal static string Wizard_ServerSettings_errorProviderMsg_SameVarDir {
            get {
                return ResourceManager.GetString("Wizard_ServerSettings_errorProviderMsg_SameVarDir", resourceCulture);
            }
        }
        
        internal static string Wizard_ServerSettings_errorProviderMsg_VarDirNotExists {
            get {
                return ResourceManager.GetString("Wizard_ServerSettings_errorProviderMsg_VarDirNotExists", resourceCulture);
            }
        }
        
        internal static string Workflow_Base_NetList_Warn {
            get {
                return ResourceManager.GetString("Workflow_Base_NetList_Warn", resourceCulture);
            }
        }
        
        internal static string Workflow_Failover_CerDeletion_Failed {
            get {
                return ResourceManager.GetString("Workflow_Failover_CerDeletion_Failed", resourceCulture);
            }
        }
        
        internal static string Workflow_Failover_CerDeletion_Succeed {
            get {
                return ResourceManager.GetString("Workflow_Failover_CerDeletion_Succeed", resourceCulture);
            }
        }
    }
}
