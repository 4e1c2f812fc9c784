/*
 * Wraps Windows PowerShell failover-cluster and Hyper-V cmdlets so C# callers can query and change
 * clusters, cluster groups, resources, nodes, shared volumes, VM groups and virtual disks. The
 * cluster methods share one runspace that the constructor opens with the FailOverClusters module
 * imported, and each call builds a fresh pipeline from typed Command and CommandParameter objects.
 * The VM group and disk methods instead open a short-lived runspace of their own, and several of
 * them run script text with names embedded through QuoteLiteral. Most bool-returning methods log
 * exceptions and PowerShell error records and return false on either, while the void methods let
 * exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Principal;

using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.IO;

namespace RENRILIO.FENDABEX.PowerShell.FailOverClusters
{
 public class ClusterPSInterface
    {
  private Runspace remoteRunSpace;   // Runspace created by Powershell to use it outside powershell
        public ClusterPSInterface()   // constructor to load cluster power shell Module
        {
            // Opening the runspace and importing the module once here lets every later call on the
            // field resolve the cluster cmdlets without importing them again.
            remoteRunSpace = RunspaceFactory.CreateRunspace();
            remoteRunSpace.Open();
            Pipeline pipeLine = remoteRunSpace.CreatePipeline();
            Command importCmd = new Command("Import-Module");
            CommandParameter importParam = new CommandParameter("Name", "FailOverClusters");
            importCmd.Parameters.Add(importParam);
            pipeLine.Commands.Add(importCmd);
            pipeLine.Invoke();
        }

        // Escapes a value for use inside a single-quoted PowerShell string.
        private static string QuoteLiteral(string value)
        {
            // Doubling each single quote lets the value sit inside '...' in script text, so a'b
            // becomes a''b, which PowerShell reads back as a'b. Null stays null, and string.Format
            // then renders it as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        public void GetClusterConfig(string clusterName, out Collection<PSObject> results)
        {
            // An empty clusterName leaves out -Name, so Get-Cluster targets its default, the local
            // cluster. A null clusterName throws at the Length check, because there is no null
            // test.
            Pipeline pipeLine = remoteRunSpace.CreatePipeline();
            Command cmd = new Command("Get-Cluster");
            if (clusterName.Length != 0)
            {
                CommandParameter param = new CommandParameter("Name", clusterName);
                cmd.Parameters.Add(param);
            }
            pipeLine.Commands.Add(cmd);
            results = pipeLine.Invoke();

         }

        private bool CheckForErrors(Pipeline pipeLine)
        { 
            // Assumes success until the error stream proves otherwise.
            bool result=true;
            // ReadToEnd drains the pipeline's error stream, so this has to run after Invoke, and a
            // second call on the same pipeline would find nothing left to read.
            Collection<Object> errors = pipeLine.Error.ReadToEnd();
            if ( errors.Count > 0) 
            {
                // Any error record at all makes the result false, and each record is logged before
                // returning.
                result =false;
                foreach (Object error in errors)
                    RENRILIO.FENDABEX.Common.Logging.LogCreate().Error(String.Format("Error in executing the powershell command: {0}",error.ToString()));
            }
            return result;
        }
        public bool CreateClusterGroup(string clusterName, string clusterGroupName)
        {
            bool retValue = true;
            try
            {
                Pipeline pipeLine = remoteRunSpace.CreatePipeline();
                Command cmd = new Command("Add-ClusterGroup");
                CommandParameter nameParam = new CommandParameter("Name", clusterGroupName);

                // Because clusterName.Length is read inside the try, a null name ends in the catch
                // and returns false instead of throwing.
                if (clusterName.Length != 0)
                {
                    CommandParameter param = new CommandParameter("Cluster", clusterName);
                    cmd.Parameters.Add(param);
                }
                cmd.Parameters.Add(nameParam);

                pipeLine.Commands.Add(cmd);
                pipeLine.Invoke();
                // Invoke does not throw for non-terminating cmdlet errors, so the error stream
                // decides the result.
                retValue = CheckForErrors(pipeLine);
            }
            catch (Exception ex)
            {
                RENRILIO.FENDABEX.Common.Logging.LogCreate().Error(String.Format("Failed to create the cluster group- Exception '{0}'", ex.Message));
                retValue = false;
            }
            return retValue;
        }

        public void GetClusterGroup(string clusterName, string ClusterGroupName, out Collection<PSObject> clusterInfo)
        {
            Pipeline pipeLine = remoteRunSpace.CreatePipeline();
            Command cmd = new Command("Get-ClusterGroup");
            // Both filters are optional. An empty clusterName drops -Cluster, and a null or empty
            // group name drops -Name so that all groups come back.
            if (clusterName.Length != 0)
            {
                CommandParameter param = new CommandParameter("Cluster", clusterName);
                cmd.Parameters.Add(param);
            }
            if ((ClusterGroupName != null) && (ClusterGroupName!=string.Empty))
            {
                CommandParameter nameParam = new CommandParameter("Name", ClusterGroupName);
                cmd.Parameters.Add(nameParam);
            }
            pipeLine.Commands.Add(cmd);
            clusterInfo = pipeLine.Invoke();
        }

        public void GetClusterNetworkInterface(string clusterName, out Collection<PSObject> netInterface)
        {
            Pipeline pipeLine = remoteRunSpace.CreatePipeline();
            Command cmd = new Command("Get-ClusterNetworkInterface");
            // Unlike its sibling getters, this one tests for null as well as empty, so either
            // value leaves out -Cluster.
            if ((clusterName != null) && (clusterName != string.Empty))
            {
                CommandParameter param = new CommandParameter("Cluster", clusterName);
                cmd.Parameters.Add(param);
            }

            pipeLine.Commands.Add(cmd);
            netInterface = pipeLine.Invoke();
        }

        public void GetClusterNetwork(string clusterName, out Collection<PSObject> clusNetworks)
        {
            Pipeline pipeLine = remoteRunSpace.CreatePipeline();
            Command cmd = new Command("Get-ClusterNetwork");
            // Only null is tested here, so an empty string is still passed on as -Cluster ''.
            if (clusterName != null)
            {
                CommandParameter param = new CommandParameter("Cluster", clusterName);
                cmd.Parameters.Add(param);
            }
            pipeLine.Commands.Add(cmd);
            clusNetworks = pipeLine.Invoke();
        }
        //Retrieves the names of the specified cluster's nodes.
        public void GetClusterNode(string clusterName, out Collection<PSObject> nodes)
        {
            Pipeline pipeLine = remoteRunSpace.CreatePipeline();
            Command cmd = new Command("Get-ClusterNode");
            // An empty clusterName leaves out -Cluster, and the result objects go to the caller
            // unchanged.
            if (clusterName.Length != 0)
            {
                CommandParameter param = new CommandParameter("Cluster", clusterName);
                cmd.Parameters.Add(param);
            }
            pipeLine.Commands.Add(cmd);
            nodes = pipeLine.Invoke();
        }


        public bool CreateClusterResource(string clusterName, string resourcename, string resourceType, string groupName)
        {
            bool retValue = true;
            try
            {
                Pipeline pipeLine = remoteRunSpace.CreatePipeline();
                Command cmd = new Command("Add-ClusterResource");

                if (clusterName.Length != 0)
                {
                    CommandParameter param = new CommandParameter("Cluster", clusterName);
                    cmd.Parameters.Add(param);
                }
                CommandParameter nameParam = new CommandParameter("Name", resourcename);
                CommandParameter typeNameParam = new CommandParameter("ResourceType", resourceType);
                // Add-ClusterResource places the new resource in the group named by groupName, so
                // that group must already exist on the cluster.
                CommandParameter groupNameParam = new CommandParameter("Group", groupName);
                cmd.Parameters.Add(nameParam);
                cmd.Parameters.Add(typeNameParam);
                cmd.Parameters.Add(groupNameParam);

                pipeLine.Commands.Add(cmd);
                pipeLine.Invoke();
                // The result comes only from the error stream, because the objects the cmdlet
                // returns are not read.
                retValue = CheckForErrors(pipeLine);
            }
            catch (Exception ex)
            {
                RENRILIO.FENDABEX.Common.Logging.LogCreate().Error(String.Format("Failed to create the cluster resource: {0}", ex.Message));
                retValue = false;              
            }
            return retValue;
        }
        //Sets a resource dependency for a resource in a cluster.
        public bool SetClusterResourceDependency(string resource1, string resource2, string clustername)
        {
            bool retValue = true;
            try
            {
                Pipeline pipeLine = remoteRunSpace.CreatePipeline();
                Command cmd = new Command("Set-ClusterResourceDependency");
                // The brackets turn the name into a dependency expression. For resource2 "Disk 1"
                // this gives "[Disk 1]", which makes resource1 depend on that single resource.
                string propVal= "[" + resource2 + "]";
                  CommandParameter paramResource = new CommandParameter("Resource", resource1);
                 CommandParameter paramDependency = new CommandParameter("Dependency", propVal);

                 // This Length check sits inside the try, so a null clustername is logged and
                 // returns false.
                 if (clustername.Length != 0)
                {
                    CommandParameter param = new CommandParameter("Cluster", clustername);
                    cmd.Parameters.Add(param);
                }
                    cmd.Parameters.Add(paramResource);
                    cmd.Parameters.Add(paramDependency);
                    pipeLine.Commands.Add(cmd);
                    pipeLine.Invoke();
                   retValue = CheckForErrors(pipeLine);
           }
            catch (Exception ex)
            {
                RENRILIO.FENDABEX.Common.Logging.LogCreate().Error("Failed to set the clusre resource dependency- " + ex.Message);
                retValue = false;              
            }
            return retValue;
        }

        public bool NewVMGroup(String GroupName,string vmCollectionType,string groupowner, out string groupID)
        {
            using Runspace remoteRunSpace = RunspaceFactory.CreateRunspace();

            // This local runspace shadows the field, so New-VMGroup runs without the cluster
            // module import, and the runspace is disposed when the method returns.
            remoteRunSpace.Open();

            bool retValue = true;
            // groupID starts empty, so callers get "" whenever no group object comes back or an
            // exception is caught.
            groupID = String.Empty;

            RENRILIO.FENDABEX.Common.Logging.LogCreate().Info(
                String.Format("Creating new vm group with group name '{0}' and owner node '{1}'", GroupName.ToString(), groupowner.ToString()));
            try
            {
                using (Pipeline pipeline = remoteRunSpace.CreatePipeline())
                {
                    Command cmd = new Command("New-VMGroup");
                    CommandParameter paramName = new CommandParameter("Name", GroupName);
                    CommandParameter paramGroupType = new CommandParameter("GroupType", vmCollectionType);
                    CommandParameter paramComputerName = new CommandParameter("ComputerName", groupowner);
                    cmd.Parameters.Add(paramName);
                    cmd.Parameters.Add(paramGroupType);
                    cmd.Parameters.Add(paramComputerName);

                    pipeline.Commands.Add(cmd);
                    Collection<PSObject> results = pipeline.Invoke();

                    foreach (PSObject result in results)
                    {
                        // If several objects come back, the loop keeps only the last InstanceId.
                        // With none, groupID stays empty.
                        groupID = (result.Properties["InstanceId"].Value).ToString();
                    }

                    // Errors are checked after the results are read, so groupID may be filled in
                    // even when the method returns false.
                    if (pipeline.Error.Count > 0)
                    {
                        retValue = false;
                        // Each error record is logged separately before the method reports
                        // failure.
                        Collection<Object> errors = pipeline.Error.ReadToEnd();
                        for (int i = 0; i < errors.Count; i++)
                        {
                            RENRILIO.FENDABEX.Common.Logging.LogCreate().Error(
                               String.Format("New-VMGroup failed with {0}.", errors[i].ToString()));
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                RENRILIO.FENDABEX.Common.Logging.LogCreate().Error(
                    String.Format("Exception in New-VMGroup {0}.", exp.Message));
                retValue = false;
            }
            Console.WriteLine("Exit New-VMGroup");
            return retValue;
        }

        public bool AddVMGroupMember(string vmGroupName, string vmObjectList, string groupOwner)
        {
            using Runspace remoteRunSpace = RunspaceFactory.CreateRunspace();
            using Pipeline pipeline = remoteRunSpace.CreatePipeline();
            // The runspace is opened after the pipeline object is created from it, and both are
            // disposed when the method returns.
            remoteRunSpace.Open();


            bool retValue = true;

            // execute the command;
            try
            {
                // vmObjectList is placed after -VM without quoting, so the caller passes
                // PowerShell expression text that evaluates to VM objects. Only the group name and
                // owner go through QuoteLiteral. For group g, owner h and list (Get-VM -Name x),
                // the script is Add-VMGroupMember -Name 'g' -ComputerName 'h' -VM (Get-VM -Name
                // x).
                string cmdString= string.Format("Add-VMGroupMember -Name '{0}' -ComputerName '{1}' -VM {2}",QuoteLiteral(vmGroupName),QuoteLiteral(groupOwner),vmObjectList);
                pipeline.Commands.AddScript(cmdString.ToString());
                Console.WriteLine(cmdString.ToString());
                pipeline.Invoke();
                // Success is judged only from the error stream, because the script writes no
                // result that is read.
                retValue = CheckForErrors(pipeline);
            }
            catch (Exception exp)
            {
                RENRILIO.FENDABEX.Common.Logging.LogCreate().Error(
                    String.Format("Exception in Add-VMGroupMember {0}.", exp.Message));
                retValue = false;
            }
            Console.WriteLine("exit Add-VMGroupMember");
            return retValue;
        }


        public bool RemoveVMGroupMember(string vmObjectList,string vmGroupName, string groupOwner)
        {
            using Runspace remoteRunSpace = RunspaceFactory.CreateRunspace();
            using Pipeline pipeline = remoteRunSpace.CreatePipeline();
            using Pipeline pipeline2 = remoteRunSpace.CreatePipeline();

            remoteRunSpace.Open();
            bool retValue = true;
            // inst counts the objects that vmObjectList yields when it runs alone, and that count
            // gates the removal.
            int inst = 0;

            try
            {
                 // The list expression is first run by itself as a script, to see whether it
                 // selects any VM before anything is removed.
                 pipeline.Commands.AddScript(vmObjectList.ToString());
                 Console.WriteLine(vmObjectList.ToString());
                 Collection<PSObject> resultInstance = pipeline.Invoke();
                 inst = resultInstance.Count;

                 // The first pipeline's commands are cleared once it has run, and the removal runs
                 // through the separate pipeline2 on the same runspace.
                 pipeline.Commands.Clear();
                // With no matching VMs nothing is removed and the method returns true, so an empty
                // selection does not count as a failure.
                if (inst > 0)
                {
                    // The same expression text is evaluated again as the -VM argument, so the VMs
                    // are looked up a second time inside the removal script.
                    string vmGroupMemberCmd= string.Format("Remove-VMGroupMember -Name '{0}' -ComputerName '{1}' -VM {2}",  QuoteLiteral(vmGroupName),QuoteLiteral(groupOwner), vmObjectList);
                    pipeline2.Commands.AddScript(vmGroupMemberCmd.ToString());
                    Console.WriteLine(vmGroupMemberCmd.ToString());
                    pipeline2.Invoke();
                    retValue = CheckForErrors(pipeline2);
                }
            }
            catch (Exception exp)
            {
                RENRILIO.FENDABEX.Common.Logging.LogCreate().Error(
                   String.Format("Exception in Remove-VMGroupMember {0}.", exp.Message));
                retValue = false;
            }
            Console.WriteLine("exit Remove-VMGroupMember");
            return retValue;
        }


        public bool RemoveVMGroupMember(string vmGroupName, string groupOwner, HashSet<string> vmids)
        {
            // retValue starts true, so an empty vmids set returns true without running any
            // command.
            bool retValue = true;
            using (Runspace remoteRunSpace = RunspaceFactory.CreateRunspace())
            {
                remoteRunSpace.Open();

                // Each id gets its own pipeline and its own try, so a failure for one VM is
                // recorded and the loop moves on to the rest.
                foreach (string vmid in vmids)
                {
                    try
                    {
                        using (Pipeline pipeline = remoteRunSpace.CreatePipeline())
                        {
                            // The VM is looked up on the host that owns the group. For owner h,
                            // group g and id 1234, the script is Remove-VMGroupMember -Name 'g'
                            // -ComputerName 'h' -VM (Get-VM -ComputerName 'h' -ID '1234').
                            string vmCmd = string.Format("(Get-VM -ComputerName '{0}' -ID '{1}')", QuoteLiteral(groupOwner), QuoteLiteral(vmid));
                            string vmGroupMemberCmd = string.Format("Remove-VMGroupMember -Name '{0}' -ComputerName '{1}' -VM {2}", QuoteLiteral(vmGroupName), QuoteLiteral(groupOwner), vmCmd);
                            pipeline.Commands.AddScript(vmGroupMemberCmd.ToString());
                            Console.WriteLine(vmGroupMemberCmd.ToString());
                            pipeline.Invoke();
                            // CheckForErrors is evaluated before the && so that its errors are
                            // logged for every VM, even after an earlier failure. Putting retValue
                            // first would short-circuit and skip both the check and the logging.
                            retValue = CheckForErrors(pipeline) && retValue;
                        }

                    }
                    catch (Exception exp)
                    {
                        // Exceptions in this overload are written to the console rather than to
                        // the log, and they still turn the overall result false.
                        Console.WriteLine(String.Format("Exception in Remove-VMGroupMember {0}.", exp.Message));
                        retValue = false;
                    }
                }
            }
            return retValue;
        }


        public bool RemoveVMGroup(string groupName, string groupOwner)
        {
            using Runspace remoteRunSpace = RunspaceFactory.CreateRunspace();
            using Pipeline pipeline = remoteRunSpace.CreatePipeline();
            remoteRunSpace.Open();


            bool retValue = true;

            try
            {
                // -Force makes Remove-VMGroup run without asking for confirmation, which this
                // runspace has no interactive host to give. For group g and owner h, the script is
                // Remove-VMGroup -Name 'g' -ComputerName 'h' -Force.
                string cmd = string.Format("Remove-VMGroup -Name '{0}' -ComputerName '{1}' -Force", QuoteLiteral(groupName), QuoteLiteral(groupOwner));
                pipeline.Commands.AddScript(cmd.ToString());
                Console.WriteLine(cmd.ToString());
                pipeline.Invoke();
                // The result depends only on whether the removal wrote error records.
                retValue = CheckForErrors(pipeline);
            }

            catch (Exception exp)
            {
                RENRILIO.FENDABEX.Common.Logging.LogCreate().Error(
                    String.Format("Exception in Remove-VMGroup {0}.", exp.Message));
                retValue = false;
            }
            Console.WriteLine("exit Remove-VMGroup");
            return retValue;
        }


        public bool GetVHDInfo(string vmid, out string vhdpath, out UInt64 b_ByteLength)
        {
            using Runspace remoteRunSpace = RunspaceFactory.CreateRunspace();
            remoteRunSpace.Open();
            // The outputs start as null and 0, so callers get those values when nothing is found
            // or an exception is caught.
            vhdpath = null;
            b_ByteLength = 0;

            bool retValue = true;
            try
            {
                using (Pipeline pipeline = remoteRunSpace.CreatePipeline())
                {
                    Command cmd = new Command("Get-VHD");
                    CommandParameter paramName = new CommandParameter("Id", vmid);
                    cmd.Parameters.Add(paramName);
                    pipeline.Commands.Add(cmd);
                    Collection<PSObject> results = pipeline.Invoke();

                    // Errors are logged and the result becomes false, but any objects that were
                    // returned are still read below.
                    if (pipeline.Error.Count > 0)
                    {
                        retValue = false;
                        Collection<Object> errors = pipeline.Error.ReadToEnd();
                        for (int i = 0; i < errors.Count; i++)
                        {
                            RENRILIO.FENDABEX.Common.Logging.LogCreate().Error(
                               String.Format("Get-VHD failed with {0}.", errors[i].ToString()));
                        }
                    }

                    // Each object overwrites the outputs, so when several disks come back the last
                    // one wins.
                    foreach (PSObject result in results)
                    {
                        // Convert.ToUInt64 turns a null Size into 0 and throws on values outside
                        // the UInt64 range, which lands in the catch.
                        b_ByteLength = Convert.ToUInt64(result.Properties["Size"].Value);
                        string vhdType = (result.Properties["VhdType"].Value).ToString();

                        // For a differencing disk the parent's path is reported instead of its
                        // own, while b_ByteLength still comes from the differencing disk's own
                        // Size.
                        if (vhdType.Equals("Differencing"))
                        {
                            vhdpath = (result.Properties["ParentPath"].Value).ToString();
                        }
                        else
                        {
                            vhdpath = (result.Properties["Path"].Value).ToString();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                RENRILIO.FENDABEX.Common.Logging.LogCreate().Error(
                    String.Format("Exception in Get-VHD {0}.", exp.Message));
                retValue = false;
            }
            Console.WriteLine("Exit Get-VHD");
            return retValue;
        }

        public bool GetVMGroup(String node, string groupName, out System.Collections.Generic.List<string> groupNames)
        {
            // The list is created before anything else, so the caller gets an empty list, never
            // null, even when an exception is caught.
            groupNames = new List<string>();
            Collection<PSObject> results;
            using Runspace remoteRunSpace = RunspaceFactory.CreateRunspace();
            using Pipeline pipeline = remoteRunSpace.CreatePipeline();
            remoteRunSpace.Open();
            bool retValue = true;

            // Run Cmd Get-VMGroup
            try
            {
                // Taking .Name inside the script makes the results plain name values. For node n1
                // and group g, the script is (Get-VMGroup -ComputerName 'n1' -Name 'g').Name.
                string cmd = @"(Get-VMGroup -ComputerName '" + QuoteLiteral(node) + "' -Name '" + QuoteLiteral(groupName) + "').Name";
                pipeline.Commands.AddScript(cmd.ToString());
                Console.WriteLine(cmd.ToString());
                results = pipeline.Invoke();

                foreach (PSObject result in results)
                {
                    // Reading stops at the first null result, so any names after it are not added.
                    if (result == null)
                    {
                        break;
                    }
                    groupNames.Add(result.ToString());
                }
            }
            catch (Exception exp)
            {
                RENRILIO.FENDABEX.Common.Logging.LogCreate().Error(
                   String.Format("Exception in GetVMGroup {0}.", exp.Message));
                // Names collected before an exception stay in groupNames even though the method
                // returns false.
                retValue = false;
            }
            return retValue;
        }

        public void StartResource(string clustername, string resourceName)
        {
            // There is no try and no error-stream check here, so only thrown exceptions reach the
            // caller, and non-terminating cmdlet errors are left unread.
            Pipeline pipeLine = remoteRunSpace.CreatePipeline();
            // PowerShell resolves cmdlet names without regard to case, so the lowercase spelling
            // still finds Start-ClusterResource.
            Command cmd = new Command("Start-clusterResource");
            CommandParameter nameParam = new CommandParameter("Name", resourceName);
            if (clustername.Length != 0)
            {
                CommandParameter param = new CommandParameter("Cluster", clustername);
                cmd.Parameters.Add(param);
            }
            cmd.Parameters.Add(nameParam);

            pipeLine.Commands.Add(cmd);
            pipeLine.Invoke();
       }
        //Brings a specified Windows Server failover cluster group online
        public bool StartClusterGroup(string clusterName, string clusterGroup)
        {
            bool retValue = true;
            try
            {
                Pipeline pipeLine = remoteRunSpace.CreatePipeline();
                Command cmd = new Command("Start-ClusterGroup");
                CommandParameter nameParam = new CommandParameter("Name", clusterGroup);
                    // A null clusterName fails here inside the try, so it is logged and the method
                    // returns false.
                    if (clusterName.Length != 0)
                    {
                        CommandParameter param = new CommandParameter("Cluster", clusterName);
                        cmd.Parameters.Add(param);
                    }
                cmd.Parameters.Add(nameParam);
                pipeLine.Commands.Add(cmd);
                pipeLine.Invoke();
                // Non-terminating errors from Start-ClusterGroup become false through the error
                // stream, and exceptions become false in the catch.
                retValue = CheckForErrors(pipeLine);
            }
            catch (Exception ex)
            {
                retValue = false;
                RENRILIO.FENDABEX.Common.Logging.LogCreate().Error("Failed to start the cluster group- " + ex.Message);
            }

            return retValue;
        }
        //Retrieves information about the resources in the failover cluster.
        public void GetClusterResource(string clusterName, string clusterGroupName,out Collection<PSObject> clusterRes)
        {
            // Get-ClusterGroup output is piped into Get-ClusterResource, so only resources of the
            // selected groups come back. Without a group name, every group and therefore every
            // resource is included.
            Pipeline pipeLine = remoteRunSpace.CreatePipeline();
            Command cmdGroup = new Command("Get-ClusterGroup");
            if ((clusterGroupName != null) && (clusterGroupName != string.Empty))
            {
                // Parameter names also bind without regard to case, so "name" reaches -Name.
                CommandParameter param=new CommandParameter("name", clusterGroupName);
                cmdGroup.Parameters.Add(param);
            }
            if (clusterName.Length != 0)
            {
                CommandParameter param = new CommandParameter("Cluster", clusterName);
                cmdGroup.Parameters.Add(param);
            }

            pipeLine.Commands.Add(cmdGroup);
            Command cmdRes = new Command("Get-ClusterResource");
            pipeLine.Commands.Add(cmdRes);
            clusterRes = pipeLine.Invoke();
        }

        public void SetClusterIPResourceParams(string clusterName, string name, string ipAddress, string subnet)
        {
            // The resource object is fetched first, because each ClusterParameter built below
            // takes it as the first item of its argument list.
            Pipeline resourcePipeLine = remoteRunSpace.CreatePipeline();
            Command getResourceCmd = new Command("Get-ClusterResource");
            CommandParameter nameParam = new CommandParameter("Name", name);
            if (clusterName.Length != 0)
            {
                CommandParameter clusterParam = new CommandParameter("Cluster", clusterName);
                getResourceCmd.Parameters.Add(clusterParam);
            }
               
            getResourceCmd.Parameters.Add(nameParam);
            resourcePipeLine.Commands.Add(getResourceCmd);
            Collection<PSObject> clusterRes = resourcePipeLine.Invoke();
            Pipeline addressPipeLine = remoteRunSpace.CreatePipeline();
            Command cmdPropAddress = new Command("New-Object");
            // New-Object builds a ClusterParameter from the list of resource, parameter name and
            // value, and pipes it to Set-ClusterParameter, which writes that property on the
            // resource.
            CommandParameter typeName = new CommandParameter("type", "Microsoft.FailoverClusters.PowerShell.ClusterParameter");
            Collection<object> argument=new Collection<object>();
            argument.Add(clusterRes);
            argument.Add("Address");
            argument.Add(ipAddress);
            CommandParameter addressArgument = new CommandParameter("ArgumentList", argument);
            cmdPropAddress.Parameters.Add(typeName);
            cmdPropAddress.Parameters.Add(addressArgument);
            addressPipeLine.Commands.Add(cmdPropAddress);
            addressPipeLine.Commands.Add(new Command("Set-ClusterParameter"));
            addressPipeLine.Invoke();
            // SubnetMask is set in its own pipeline after Address, using the same resource objects
            // and the same typeName parameter object.
            Pipeline paramSubnetPipeLine = remoteRunSpace.CreatePipeline();
            Command cmdPropSubnet = new Command("New-Object");
            Collection<object> subnetArgument = new Collection<object>();
            subnetArgument.Add(clusterRes);
            subnetArgument.Add("SubnetMask");
            subnetArgument.Add(subnet);
            cmdPropSubnet.Parameters.Add(typeName);
            cmdPropSubnet.Parameters.Add(new CommandParameter("ArgumentList", subnetArgument));
            paramSubnetPipeLine.Commands.Add(cmdPropSubnet);
            paramSubnetPipeLine.Commands.Add(new Command("Set-ClusterParameter"));
            // No error stream is read and nothing is returned, so the caller learns of failure
            // only through exceptions.
            paramSubnetPipeLine.Invoke();
        }

        public void RemoveClusterResource(string clustername, string name)
        {
            Pipeline deletepipeLine = remoteRunSpace.CreatePipeline();
            Command deleteclusterres = new Command("Remove-clusterResource");
            CommandParameter deleteName = new CommandParameter("Name", name);
            if (clustername.Length != 0)
            {
                CommandParameter param = new CommandParameter("Cluster", clustername);
                deleteclusterres.Parameters.Add(param);
            }
            // A CommandParameter with only a name acts as a switch, here -Force, so the removal
            // proceeds without a confirmation prompt.
            CommandParameter forceApply = new CommandParameter("Force");
            deleteclusterres.Parameters.Add(deleteName);
            deleteclusterres.Parameters.Add(forceApply);
            deletepipeLine.Commands.Add(deleteclusterres);
            deletepipeLine.Invoke();
        }
        // Stop a cluster resource
        public void StopResource(string clustername,string resourceName)
        {
            // Stop-ClusterResource follows the same shape as StartResource: an optional -Cluster,
            // then -Name, with no error-stream check.
            Pipeline pipeLine = remoteRunSpace.CreatePipeline();
            Command cmd = new Command("Stop-clusterResource");
            CommandParameter nameParam = new CommandParameter("Name", resourceName);
            CommandParameter param1;
            if (clustername.Length != 0)
            {
                param1 = new CommandParameter("Cluster", clustername);
                cmd.Parameters.Add(param1);
            }

            cmd.Parameters.Add(nameParam);
            pipeLine.Commands.Add(cmd);
            pipeLine.Invoke();
        }
        //Deletes a Windows Server failover cluster group.
        public void RemoveClusterGroup(string clustername, string name)
        {
            Pipeline deletepipeLine = remoteRunSpace.CreatePipeline();
            Command deleteclustergroup = new Command("Remove-ClusterGroup");
            CommandParameter deleteName = new CommandParameter("Name", name);
            // Uses the same -Force switch as RemoveClusterResource, so no confirmation is
            // requested.
            CommandParameter forceApply = new CommandParameter("Force");
            if (clustername.Length != 0)
            {
                CommandParameter param = new CommandParameter("Cluster", clustername);
                deleteclustergroup.Parameters.Add(param);
            }
            deleteclustergroup.Parameters.Add(deleteName);
            deleteclustergroup.Parameters.Add(forceApply);
            deletepipeLine.Commands.Add(deleteclustergroup);
            deletepipeLine.Invoke();

        }

        public void PauseClusterNode(string nodename, string clustername="")
        {
            // clustername defaults to "", which leaves out -Cluster. A null value would throw at
            // the Length check.
            Pipeline pipeLine = remoteRunSpace.CreatePipeline();
            Command cmd = new Command("Suspend-ClusterNode");
            CommandParameter param = new CommandParameter("Name", nodename);
            cmd.Parameters.Add(param);
            if (clustername.Length != 0)
            {
               CommandParameter param2 = new CommandParameter("Cluster", clustername);
                cmd.Parameters.Add(param2);
            }
            pipeLine.Commands.Add(cmd);
            pipeLine.Invoke();

        }

        public void ResumeClusterNode(string nodename, string clustername="")
        {
            Pipeline pipeLine = remoteRunSpace.CreatePipeline();
            // Works like PauseClusterNode with the same default. The lowercase cmdlet name still
            // resolves because lookup ignores case.
            Command cmd = new Command("resume-ClusterNode");
            CommandParameter param = new CommandParameter("Name", nodename);
            cmd.Parameters.Add(param);
            if (clustername.Length != 0)
            {
               CommandParameter param2 = new CommandParameter("Cluster", clustername);
                cmd.Parameters.Add(param2);
            }
            pipeLine.Commands.Add(cmd);
            pipeLine.Invoke();
        }

        public bool MoveCSVOwnership(string owner, string csvname)
        {
            bool retValue = true;
            Pipeline pipeLine = remoteRunSpace.CreatePipeline();
            // No -Cluster parameter is passed, so the move targets whichever cluster the cmdlet
            // resolves by default.
            Command cmd = new Command("Move-ClusterSharedVolume");
            CommandParameter param = new CommandParameter("Name", csvname);
            cmd.Parameters.Add(param);
            CommandParameter param1 = new CommandParameter("Node", owner);           
            cmd.Parameters.Add(param1);
            pipeLine.Commands.Add(cmd);
            Collection<PSObject> result = pipeLine.Invoke();
            // The move counts as failed when the cmdlet returns nothing or writes any error
            // record. For example, one output object and no errors gives true, and zero objects
            // gives false even without errors.
            if(result.Count==0 || pipeLine.Error.Count >0)
            {
                  retValue=false;
                // CheckForErrors is called here only to log the records; its return value is
                // ignored because retValue is already false.
                if(pipeLine.Error.Count >0)
                    CheckForErrors(pipeLine);
            }
            return retValue;
        }
    }
}
