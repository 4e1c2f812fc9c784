/*
 * Decides whether a proposed var directory may be used: its parent must be a UNC share or a mapped
 * network drive, and every cluster node must be granted access in that folder's access rules,
 * either by its machine account or through group membership. ValidateSMBFederatedVar passes the
 * parent path to VardirPermissionCheckHelper. That method classifies the path, converts it to UNC
 * form and calls CheckPermissionandAccess. CheckPermissionandAccess refreshes the static node
 * list, then walks the access rules, collecting matched node names through machineAccountStatus
 * and GroupNodes. These static fields are shared by every instance, and CheckRegistration
 * separately polls for cid.bin.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Management;
using RENRILIO.FENDABEX.WMI.MSCluster;
using System.IO;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using RENRILIO.FENDABEX.WMI;


namespace RENRILIO.FENDABEX.Common
{
    class VirtualClientUtility
    {
        /// <summary>
        /// Classification returned by GetPathDriveType; only mappedDrive and defaultDrive (a UNC
        /// path) are passed on to the permission check.
        /// </summary>
        enum DriveTypes
        {
            //local drives
            localDrive = 0,
            //network drives
            mappedDrive = 1,
            defaultDrive = 2
        }
        /// <summary>
        /// Replaced on every GetNodeList call and shared by all instances because it is static.
        /// </summary>
        private static List<MSClusterNode> nodes;
        /// <summary>
        /// Upper-cased names of nodes found to have access. It is reset at the start of each
        /// CheckPermissionandAccess, filled by machineAccountStatus and GroupNodes, and kept free
        /// of duplicates.
        /// </summary>
        private static List<string> nodesWithAccess;
        /// <summary>
        /// Set through ref by UNCConvert.convertToUNC; a badFormat value makes
        /// CheckPermissionandAccess return permissionCheckFailed.
        /// </summary>
        private static UNCFormatCheck formatCheck;
        
        
        /// <summary>
        /// Returns true only when the parent passes the permission check and, if the directory
        /// already exists, it holds no cid.bin. directoryExist is written only when the directory
        /// exists; otherwise the caller's value is left untouched.
        /// </summary>
        public bool ValidateSMBFederatedVar(string path, ref ReturnValues directoryExist)
        {   
            string parentDir = null;
            bool retVal = false;
            // Example: "\\srv\share\var\" is trimmed to "\\srv\share\var", so parentDir becomes
            // "\\srv\share\" with its trailing backslash. A path with no backslash gives i = -1
            // and an empty parentDir.
            int i = path.TrimEnd('\\').LastIndexOf("\\");
            parentDir = path.Substring(0, i + 1);
            // Only permissionCheckSuccess passes; defaultReturn, nodePermissionFailed and
            // permissionCheckFailed all lead to false.
            if (VardirPermissionCheckHelper(parentDir) == ReturnValues.permissionCheckSuccess)
            {
                retVal = true;
                
                if (Directory.Exists(path))
                {
                    directoryExist = ReturnValues.directoryExist;
                    // Adds the separator so that the file name joins onto the directory correctly.
                    if (path[path.Length - 1] != '\\')
                        path = path + "\\";
                    string cidFile = path + "cid.bin";
                    // A leftover cid.bin rejects the directory even though the permissions passed.
                    if (File.Exists(cidFile))
                    {
                        Logging.LogCreate().Error(string.Format("Older cid.bin exists in the var dir '{0}'.", path));
                        retVal = false;
                    }
                }
            }
            else
                retVal = false;
            
            return retVal;
        }
        /// <summary>
        /// Waits for cid.bin to be created in the var dir
        /// </summary>
        /// <param name="path">location of the var dir</param>
        /// <param name="timeout">timeout in secs</param>
        /// <returns>true if cid.bin exists, false if cid.bin was not created within timeout secs</returns>
        public static bool CheckRegistration(string path, int timeout)
        {
            // Indexing the last character requires a non-empty path; an empty string throws here.
            if (path[path.Length - 1] != '\\')
                path = path + '\\';
            string cidFile = path + "cid.bin";
            bool bRet = false;

            // Checks once per second, so timeout counts seconds. With timeout 3 the file is
            // checked up to three times across about three seconds, and a timeout of zero or less
            // returns false without checking.
            for (int i = 0; i < timeout; i++)
            {
                if (File.Exists(cidFile))
                {
                    bRet = true;
                    break;
                }
                else
                    System.Threading.Thread.Sleep(1000); // 1 second sleep
            }
            return bRet;
        }

        /// <summary>
        /// Loads nodes from the cluster provider. Any failure falls back to a one-entry list for
        /// the local host, so the later count comparison still has a target.
        /// </summary>
        static private void GetNodeList()
        {
            try
            {
                ClusterDataProvider cluster = new ClusterDataProvider();
                nodes = cluster.WmiClusterNodeList;

            }
            catch(Exception ex)
            {
                Logging.LogCreate().Error(string.Format("Could not create list of nodes {0}", ex.ToString()));
                getLocalNode();//get the local node as this could be standalone NT or een vapp or vma
            }
        }

        /// <summary>
        /// The single node is named by Dns.GetHostName, so the permission check then needs only
        /// this machine to have access.
        /// </summary>
        static private void getLocalNode()
        {
            nodes = new List<MSClusterNode>();

            MSClusterNode clusterInfo = new MSClusterNode();
            clusterInfo.Name = Dns.GetHostName();
            clusterInfo.State = ClusterNodeState.Up;
            clusterInfo.IsClusterOwner = false;
            nodes.Add(clusterInfo);
        }

        /// <summary>
        /// Adds MachineName, upper-cased, only when it matches a known node case-insensitively;
        /// names outside nodes are ignored.
        /// </summary>
        private void machineAccountStatus(string MachineName)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                if(string.Compare(nodes[i].Name, MachineName, true) == 0)
                {
                    if (!nodesWithAccess.Contains(MachineName.ToUpper()))
                        nodesWithAccess.Add(MachineName.ToUpper());
                }
            }
        }

        /// <summary>
        /// Looks up groupName in the computer's domain and adds every node that is a direct or
        /// nested member (GetMembers(true)). Lookup errors are logged as warnings and swallowed, so
        /// such a group simply adds no nodes.
        /// </summary>
        private void GroupNodes(string groupName)
        {
            string domain;
            // This call is outside the try, so a failure here (for example, no domain) goes to the
            // caller's handler instead of being logged as a warning.
            domain = "" + Domain.GetComputerDomain();
            try
            {
                using (PrincipalContext oPrincipalContext = new PrincipalContext(ContextType.Domain, domain))
                {
                    using GroupPrincipal group = GroupPrincipal.FindByIdentity(oPrincipalContext, groupName);
                    if (group != null)
                    {
                        foreach (Principal p in group.GetMembers(true))
                        {
                            for (int i = 0; i < nodes.Count; i++)
                            {
                                if (string.Compare(nodes[i].Name, p.Name.ToString(), true) == 0)
                                {
                                    if (!nodesWithAccess.Contains(nodes[i].Name.ToUpper()))
                                        nodesWithAccess.Add(nodes[i].Name.ToUpper());
                                }
                            }
                        }
                        group.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogCreate().Warn(string.Format("Group Enumeration problem '{0}'", ex.Message));
            }
        }
        /// <summary>
        /// Compares the number of nodes granted access against the node count. An empty node list
        /// skips the rule walk and leaves the result at success.
        /// </summary>
        private ReturnValues CheckPermissionandAccess(string path, DriveTypes driveType)
        {
            ReturnValues retval = ReturnValues.permissionCheckSuccess;
            try
            {
                GetNodeList();
                nodesWithAccess = new List<string>();
                if (nodes.Count > 0 && formatCheck != UNCFormatCheck.badFormat)
                {
                    // i counts one node as already covered; it becomes 1 only for localDrive,
                    // which the callers in this class never pass, so here it stays 0.
                    int i = 0;
                    
                    if (driveType == DriveTypes.localDrive)
                        i = i + 1;
                    using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                    {
                        if (identity != null)
                        {
                            try
                            {
                                FileInfo sourceFolderInfo = new FileInfo(path);
                                // Reads both explicit and inherited rules, with identities
                                // translated to names such as DOMAIN\Name.
                                AuthorizationRuleCollection rules = sourceFolderInfo.GetAccessControl().GetAccessRules(true, true,
                                    typeof(NTAccount));
                                foreach (FileSystemAccessRule rule in rules)//look through all the users that have access to the directory
                                {
                                    string value = rule.IdentityReference.Value;
                                    int slashPresent = value.IndexOf("\\");
                                    int dollarPresent = value.LastIndexOf("$");

                                    // Stops once every node is accounted for, which avoids group
                                    // lookups for the remaining rules.
                                    if (i + nodesWithAccess.Count == nodes.Count) //all nodes assessed break
                                        break;
                                    // Example: for "CORP\NODE1$" the slash is at 4 and the dollar
                                    // at 10, so Substring(5, 5) yields "NODE1".
                                    if (slashPresent > 0 && dollarPresent > 0)//DOMAIN\MachineName$
                                    {
                                        string normalName = value.Substring(slashPresent + 1, dollarPresent - slashPresent - 1);
                                        machineAccountStatus(normalName); //this function adds machineName to the nodeswithAccess list
                                    }

                                    // Any identity with no $ after the first character is treated
                                    // as a group. For "BUILTIN\Administrators" the slash is at 7,
                                    // so groupName is "Administrators"; with no backslash,
                                    // slashPresent is -1 and the whole value is used.
                                    if (dollarPresent <= 0)//not a machine Account. Should be groupName like DOMAIN\Domain Admins
                                    {
                                        string groupName = value.Substring(slashPresent + 1, value.Length - slashPresent - 1);
                                        GroupNodes(groupName);//this function adds machineName to the nodeswithAccess list that are members of the groupName
                                    }
                                }
                                // Example: with three nodes and two matched, 0 + 2 != 3, so the
                                // result is nodePermissionFailed.
                                if (i + nodesWithAccess.Count != nodes.Count)
                                {
                                    retval = ReturnValues.nodePermissionFailed;
                                    Logging.LogCreate().Error(string.Format("Not adequate permissions for the var directory location to be accessed by all nodes in the cluster"));
                                }
                            }
                            catch (Exception ex)
                            {
                                retval = ReturnValues.permissionCheckFailed;
                                Logging.LogCreate().Error(string.Format("Couldn't retrieve permissions of the destination folder '{0}'", ex.Message));
                            }
                        }
                    }
                }
                //badFormat is users or other mnemonic for invalid shares on Windows
                if (formatCheck == UNCFormatCheck.badFormat)
                {
                    // Overrides any earlier result, because the rule walk above is skipped for
                    // badFormat.
                    retval = ReturnValues.permissionCheckFailed;
                    Logging.LogCreate().Error(string.Format("Not a valid destination Path"));
                }
            }
            catch (Exception ex)
            {
                retval = ReturnValues.permissionCheckFailed;
                Logging.LogCreate().Error(string.Format("Error checking permissions of the destination folder '{0}'", ex.Message));
            }
            return retval;
        }

        /// <summary>
        /// Returns defaultReturn for local or unrecognised paths and on exceptions; otherwise it
        /// returns the permission result for the UNC form of the path.
        /// </summary>
        private ReturnValues VardirPermissionCheckHelper(string newPath)
        {
            ReturnValues retVal = ReturnValues.defaultReturn;

            UNCConvert cv = new UNCConvert();
            
            try
            {
                //check whether the path is a UNC share or mapped share
                //Local folders or Drives not allowed . Share is a MUST!
                //first UNC or mapped - if it is not that then not admissible
                //if not unc check mapped
                //if mapped it gets converted into UNC
                if (newPath.StartsWith("\\\\"))//this is a simple UNC 
                {
                    string destPathUNC = cv.convertToUNC(newPath, ref formatCheck);
                    retVal = CheckPermissionandAccess(destPathUNC, DriveTypes.defaultDrive);//checks permission for each intended node to be able to write in the var directory

                }
                else
                {
                    // Applies to drive-letter paths; a path shorter than three characters throws
                    // in GetPathDriveType and lands in the catch below.
                    DriveTypes driveType = GetPathDriveType(newPath);
                    if (driveType == DriveTypes.mappedDrive)
                    {
                        string destPathUNC = cv.convertToUNC(newPath, ref formatCheck);//converts the mapped drive to a UNC path
                        retVal = CheckPermissionandAccess(destPathUNC, driveType);//checks permission for each intended node to be able to write in the var directory
                    }
                    else
                    {
                        // Local and unknown locations both return defaultReturn, which
                        // ValidateSMBFederatedVar treats as failure.
                        retVal = ReturnValues.defaultReturn;
                        if(driveType == DriveTypes.localDrive)
                            Logging.LogCreate().Info(string.Format("{0}", "Virtual Client doesn't allows var directory to be in a local path. Please choose a share path"));
                        Logging.LogCreate().Info(string.Format("{0}", "Unknown Directory Location"));
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = ReturnValues.defaultReturn;
                Logging.LogCreate().Error(string.Format("Not a valid dir location '{0}'", ex.Message));
            }
            return retVal;
        }

        /// <summary>
        /// Compares the first three characters, e.g. "Z:\", case-insensitively against each drive
        /// root. Network gives mappedDrive and Fixed gives localDrive; any other drive type, or no
        /// match, stays defaultDrive.
        /// </summary>
        private DriveTypes GetPathDriveType(string newpath)
        {
            //first check if mapped drive
            string driveName = newpath.Substring(0, 3);
            DriveInfo[] drvInfo = DriveInfo.GetDrives();
            DriveTypes retVal = DriveTypes.defaultDrive;
            foreach (DriveInfo drv in drvInfo)
            {
                string val = drv.Name;
                var type = drv.DriveType;
                if (string.Compare(val, driveName, true) == 0)
                {
                    if (type == DriveType.Network)
                    {
                        retVal = DriveTypes.mappedDrive;
                        break;
                    }
                    if (type == DriveType.Fixed)
                    {
                        retVal = DriveTypes.localDrive;
                        break;
                    }
                }
            }
            return retVal;
        }
    }
}
