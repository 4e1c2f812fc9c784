/*
 * Reads and changes Windows state on a local or remote node through WMI's root\cimv2 namespace.
 * File-share discovery queries Win32_Share, keeps only plain disk shares whose names carry a
 * server prefix, and groups them by that server. The file-server lookup first asks the cluster
 * provider which node owns the server, then runs that share query against it. Service methods bind
 * Win32_Service, call its create, Change or delete method, and turn the WMI ReturnValue into a
 * bool. The other queries read one property each and return an empty string or false on failure
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Linq;
using RENRILIO.FENDABEX.Common;
using System.ServiceProcess;

namespace RENRILIO.FENDABEX.WMI.CIMv2
{
    /// <summary>
    /// The service, computer-system, product, OS and feature methods get their scope from
    /// GetWmiConnection. GetFileShares builds and connects its own ManagementScope instead. Only
    /// the two share methods let exceptions escape; every other public method catches, logs and
    /// returns a default.
    /// </summary>
    public class Cimv2DataProvider : WmiBase
    {
        /// <summary>
        /// This namespace is passed to GetWmiConnection by every method except GetFileShares, which
        /// builds its own local or UNC namespace path.
        /// </summary>
        private const string wmi_cimv2_name_space = @"root\CIMV2";

        /// <summary>
        /// Escape a value used inside a quoted WQL string literal.
        /// </summary>
        private static string EscapeWqlString(string value)
        {
            // A null value passes straight through. When string.Format later inserts it, it
            // becomes an empty string, so the LIKE pattern turns into '%%'.
            if (value == null)
                return null;
            // Backslashes are doubled before quotes are escaped. In the reverse order, the
            // backslash added in front of each quote would be doubled again. Example: O'Neil\A
            // becomes O\'Neil\\A.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Get the file shares on the cluster virtual node or file server.
        /// </summary>
        /// <param name="hostName"></param>
        /// <returns></returns>
        public Dictionary<string, List<FENDABEX.FileServer.FileShare>> GetFileShares(string hostName)
        {
            // An empty fileServerName makes the overload below skip the WHERE clause and return
            // every qualifying share on the host.
            return GetFileShares(hostName, string.Empty);
        }

        /// <summary>
        /// Get the file shares by the WMI. only get the non-admin shares.
        /// </summary>
        /// <returns></returns>
        public  Dictionary<string, List<FENDABEX.FileServer.FileShare>> GetFileShares(string hostName, string fileServerName)
        {
            // Keys are the server part of each share name, compared case-insensitively. As a
            // result, "FS1" and "fs1" land in the same list, and callers can look up a server name
            // in any case.
            Dictionary<string, List<FENDABEX.FileServer.FileShare>> sharesDic = new Dictionary<string, List<RENRILIO.FENDABEX.FileServer.FileShare>>(StringComparer.InvariantCultureIgnoreCase);
            //The share is the non admin share.
            ManagementObjectSearcher searcher = null;
            ManagementObjectCollection queryCollection = null;
            List<FENDABEX.FileServer.FileShare> shares = new List<RENRILIO.FENDABEX.FileServer.FileShare>();
            string namespacePath = string.Empty;
            // An empty hostName targets the local machine's namespace. Any other value is used as
            // a remote machine name in a UNC-style path.
            if (hostName != string.Empty)
                namespacePath = @"\\" + hostName + @"\root\cimv2";
            else
                namespacePath = @"root\cimv2";
            try
            {
                Common.Logging.LogCreate().Info(string.Format("Get the file shares under the host {0}", hostName));
                // Passing null for the connection options means the scope uses default
                // ConnectionOptions, so the caller's own identity is used.
                ManagementScope scope = new ManagementScope(namespacePath, null);
                // Connecting explicitly makes an unreachable host or access failure surface here,
                // inside the try, rather than later at searcher.Get().
                scope.Connect();
                Common.Logging.LogCreate().Info(string.Format("Connected with management scope. Start query execution."));
                string queryString = null;
                //query to get all the shares
                if (fileServerName == string.Empty)
                    queryString = string.Format("Select Name, Path, Description, Type from Win32_Share");
                else
                    queryString = string.Format("Select Name, Path, Description, Type from Win32_Share where name like '%{0}%'", EscapeWqlString(fileServerName));
                // With a file server name, the LIKE '%name%' pattern matches anywhere in the share
                // name. A filter of "FS1" therefore also returns shares of "FS10", and each of
                // those lands under its own dictionary key.
                ObjectQuery query = new ObjectQuery(queryString);
                searcher = new ManagementObjectSearcher(scope, query);
                // The searcher and its result collection are both disposed in the finally block,
                // whether the loop completes or throws.
                queryCollection = searcher.Get();
                Common.Logging.LogCreate().Info(string.Format("Finished executing the query {0}.", queryString));
                Common.Logging.LogCreate().Debug(string.Format("Start iterating the query collection got executing the query."));
                foreach (ManagementObject share in queryCollection)
                {
                    Common.Logging.LogCreate().Info(string.Format("Retrieve the share info"));
                    // Only share names that begin with a backslash are considered. These carry
                    // their server in the form \\FS1\Data; plain names such as "Data" are skipped.
                    string name = share["Name"].ToString();
                    //if the share name starts with '\', which always is true..
                    if ((name.Length > 0) && (name[0] == '\\'))
                    {
                        // The sentinel is non-zero, so a share whose Type cannot be read fails the
                        // shareType == 0 test and is skipped rather than aborting the scan.
                        uint shareType = 0x80000000;//this initial value does not mean anything, it does not equal to any type value, so it won't be matched checking shareType
                        try
                        {
                            // The unboxing cast needs the property to hold a uint. A null or
                            // differently typed value throws here and is handled by the local
                            // catch.
                            shareType = (uint)share["Type"];
                        }
                        catch (Exception e)
                        {
                            Common.Logging.LogCreate().Debug(string.Format("Failed to get the type for the file share- {0}. Exception- {1}", name, e.Message));
                            shareType = 0x80000000;
                        }
                        // Type 0 is the plain disk-drive share. Printer, IPC and administrative
                        // shares have other values (administrative ones set the high bit), so they
                        // fall through to continue.
                        if (shareType == 0)
                        {
                            //Get the file share info
                            Common.Logging.LogCreate().Info(string.Format("Start parsing the file share {0}", name));
                            RENRILIO.FENDABEX.FileServer.FileShare fileShare = new RENRILIO.FENDABEX.FileServer.FileShare();
                            // Worked example for "\\FS1\Data": the last backslash is at index 5,
                            // so Name becomes "Data". The server is Substring(2, 3), which is
                            // "FS1", because the two leading backslashes are dropped.
                            int ipos = name.LastIndexOf('\\');
                            fileShare.Name = name.Substring(ipos + 1);
                            // A null Path or Description makes ToString throw. That exception is
                            // not caught locally, so the outer catch fails the whole call rather
                            // than skipping just this share.
                            fileShare.Path = share["Path"].ToString();
                            fileShare.Description = share["Description"].ToString();
                            //this hostName may be a virtual hostname of a file server
                            string fileServer = name.Substring(2, ipos - 2);
                            // Shares are appended to the list for an existing server key; the
                            // first share seen for a server creates its list.
                            if (sharesDic.ContainsKey(fileServer))
                                sharesDic[fileServer].Add(fileShare);
                            else
                            {
                                List<FENDABEX.FileServer.FileShare> sharesList = new List<RENRILIO.FENDABEX.FileServer.FileShare>();
                                sharesList.Add(fileShare);
                                sharesDic.Add(fileServer, sharesList);
                            }
                            Common.Logging.LogCreate().Info(string.Format("Got the file share: Name {0} path {1} description {2}", fileShare.Name, fileShare.Path, fileShare.Description));
                        }
                        else
                            continue;//this is not a file server, ignor it
                    }
                    else
                        continue;//this is not a file server, ignor it
                }
                Common.Logging.LogCreate().Debug(string.Format("Finished iterating the query collection got executing the query."));
            }
            catch (Exception e)
            {
                // The original exception is replaced by a plain Exception whose message is
                // prefixed with "GetFileShares : ". The original type and inner exception are not
                // kept, so callers can only inspect the message.
                string errMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Common.Logging.LogCreate().Error(string.Format("Failed to get the file shares on the host {0} : {1}", hostName, errMsg));
                throw new Exception(errMsg);
            }
            finally
            {
                // Cleanup runs even when the query or the loop throws. Each object is disposed
                // only if it was created before the failure.
                if (searcher != null) searcher.Dispose();
                if (queryCollection != null) queryCollection.Dispose();
            }
            Common.Logging.LogCreate().Info(string.Format("Finished getting the file shares."));
            return sharesDic;
        }

        /// <summary>
        /// Get the file shares by the File Server name.
        /// </summary>
        /// <param name="serverName">The file server name.</param>
        /// <returns></returns>
        public List<RENRILIO.FENDABEX.FileServer.FileShare> GetFileSharesByFileServer(string serverName)
        {
            FENDABEX.Common.Logging.LogCreate().Debug(string.Format("====>GetFileSharesByFileServer for server {0}", serverName));
            // The cluster provider is used only to resolve the server's type and owner node. The
            // share query itself goes through GetFileShares in this class.
            WMI.MSCluster.ClusterDataProvider provider = new MSCluster.ClusterDataProvider();
            List<RENRILIO.FENDABEX.FileServer.FileShare> shares = null;
            try
            {
                FENDABEX.Common.Logging.LogCreate().Debug(string.Format("Get the file server info"));
                // A null result is turned into a "File Server Not Found!" exception. The catch
                // below rewraps it as "GetFileSharesByFileServer : File Server Not Found!".
                RENRILIO.FENDABEX.FileServer.ClusterFileServer fileServer = provider.GetFileServerInfo(serverName);
                FENDABEX.Common.Logging.LogCreate().Debug(string.Format("Finished getting the file server info."));
                if (fileServer != null)
                {
                    string hostName = null;
                    //This is cluster, the node for the file server is a virtual node
                    if (int.Parse(fileServer.Type) == (int)MSCluster.MSClusterGroupService.ClusterGroupTypes.ScaleoutFileServer)
                        hostName = string.Empty;
                    //This is a client without the cluster
                    else
                        hostName = fileServer.OwnerNode;
                    FENDABEX.Common.Logging.LogCreate().Debug(string.Format("Start getting the shares."));
                    // serverName is passed as the LIKE filter. The returned dictionary may hold
                    // entries for other servers whose names contain serverName.
                    Dictionary<string, List<RENRILIO.FENDABEX.FileServer.FileShare>> sharesDic = GetFileShares(hostName, serverName);
                    FENDABEX.Common.Logging.LogCreate().Debug(string.Format("Finished getting the file shares by file server {0}", serverName));
                    //Since the serverName search, this Dictionary will only contain one server, it is not a loop
                    //Return the shares for the file clients
                    if (sharesDic != null && sharesDic.ContainsKey(fileServer.Name))
                    {
                        shares = sharesDic[fileServer.Name];
                        foreach (RENRILIO.FENDABEX.FileServer.FileShare share in shares)
                        {
                            FENDABEX.Common.Logging.LogCreate().Debug(string.Format("The share {0} is found.", share.Name));
                        }
                            
                    }
                    else
                    {
                        FENDABEX.Common.Logging.LogCreate().Warn(string.Format("Did not get any file shares for the file server '{0}'", serverName));
                        // When no shares are found for the server, the method returns null rather
                        // than an empty list, so callers must check for null.
                        shares = null;
                    }
                }
                else throw new Exception("File Server Not Found!");

            }
            catch (Exception ex)
            {
                string errMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                FENDABEX.Common.Logging.LogCreate().Error(string.Format("Failed to get the file servers and shares : {0}", errMsg));
                // Failures coming out of GetFileShares are wrapped a second time. Their message
                // then reads "GetFileSharesByFileServer : GetFileShares : ...".
                throw new Exception(errMsg);
            }
            FENDABEX.Common.Logging.LogCreate().Debug("<====GetFileSharesByFileServer");
            return shares;
        }

        /// <summary>
        /// Add a Windows service on the node
        /// </summary>
        /// <param name="nodename">The node</param>
        /// <param name="svcname">The service name</param>
        /// <param name="binpath">The path to the executable </param>
        /// <param name="displayName">The display name</param>
        /// <returns></returns>
        public bool AddWindowsServiceOnNode(string nodename, string svcname, string binpath, string displayName, string startMode = "Manual")
        {
            // Starts as true and is set to false on a non-zero WMI return code or on any
            // exception. The method itself never throws.
            bool ret = true;
            try
            {
                ManagementScope scope = GetWmiConnection(nodename, wmi_cimv2_name_space);
                string WIN32_SERVICE = "Win32_Service";
                ObjectGetOptions options = new ObjectGetOptions(null);
                ManagementPath managementPath = new ManagementPath(WIN32_SERVICE);
                // Create is a static method of the Win32_Service class, so it is invoked on the
                // class rather than on a service instance.
                ManagementClass managementClass = new ManagementClass(scope, managementPath, options);

                ManagementBaseObject inParams =
                    managementClass.GetMethodParameters("create");

                // Apply the parameters to create.
                ServiceType type = ServiceType.Win32OwnProcess;
                // svcname becomes the service key name, which ChangeServiceCredentials and
                // DeleteServiceOnNode later use to build the object path.
                inParams["Name"] = svcname;
                inParams["DisplayName"] = displayName;
                inParams["PathName"] = binpath;
                // Win32OwnProcess has the value 16, meaning the service runs in its own process.
                inParams["ServiceType"] = type;
                inParams["StartMode"] = startMode;
                
                // Invoke the create method.
                ManagementBaseObject result =
                managementClass.InvokeMethod("create", inParams, null);

                // The unboxing cast requires ReturnValue to be a uint. Zero means success; any
                // other code is logged and reported as false without further interpretation.
                uint rc = (uint)result.Properties["ReturnValue"].Value;
                if (rc != 0)
                {
                    Common.Logging.LogCreate().Error(string.Format("Failed to add the windows service '{0}' on node '{1}' : error code '{2}'", svcname, nodename, rc));
                    ret = false;
                }
                    

            }
            catch (Exception e)
            {
                Common.Logging.LogCreate().Error(string.Format("Failed to Add windows service {0}  on node {1} Message from Windows was : {2}", svcname, nodename, e.Message));
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Add a Windows service on the node with a crentials
        /// </summary>
        /// <param name="nodename">The node</param>
        /// <param name="svcname">The service name</param>
        /// <param name="binpath">The path to the executable </param>
        /// <param name="displayName">The display name</param>
        /// <param name="username">The user name to run the service</param>
        /// <param name="password">The password.</param>
        /// <returns>true when the service was created</returns>
        public bool AddWindowsServiceOnNode(string nodename, string svcname, string binpath, string displayName, string username, string password, string startMode="Manual")
        {
            // Same as the overload above, but also sets the account the service logs on as. True
            // comes back only when Create returns zero.
            bool ret = true;
            try
            {
                ManagementScope scope = GetWmiConnection(nodename, wmi_cimv2_name_space);
                string WIN32_SERVICE = "Win32_Service";
                ObjectGetOptions options = new ObjectGetOptions(null);
                ManagementPath managementPath = new ManagementPath(WIN32_SERVICE);
                ManagementClass managementClass = new ManagementClass(scope, managementPath, options);

                ManagementBaseObject inParams =
                    managementClass.GetMethodParameters("create");

                // Apply the parameters to create.
                ServiceType type = ServiceType.Win32OwnProcess;
                inParams["Name"] = svcname;
                inParams["DisplayName"] = displayName;
                inParams["PathName"] = binpath;
                inParams["ServiceType"] = type;
                inParams["StartMode"] = startMode;
                // StartName and StartPassword set the service's logon account. Neither value is
                // written to the log; only the service and node names are.
                inParams["StartName"] = username;
                inParams["StartPassword"] = password;

                // Invoke the create method.
                ManagementBaseObject result =
                managementClass.InvokeMethod("create", inParams, null);

                // A non-zero code is logged with the service and node names and turned into false.
                uint rc = (uint)result.Properties["ReturnValue"].Value;
                if (rc != 0)
                {
                    Common.Logging.LogCreate().Error(string.Format("Failed to add the windows service '{0}' on node '{1}' : error code '{2}'", svcname, nodename, rc));
                    ret = false;
                }
            }
            catch (Exception e)
            {
                Common.Logging.LogCreate().Error(string.Format("Failed to Add windows service {0}  on node {1} Message from Windows was : {2}", svcname, nodename, e.Message));
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Change the service credentials
        /// </summary>
        /// <param name="nodename">The node name</param>
        /// <param name="svcname">The service name</param>
        /// <param name="username">The user name used to run the service.</param>
        /// <param name="password">The password.</param>
        /// <returns>true when the credentials were changed</returns>
        public bool ChangeServiceCredentials(string nodename, string svcname, string username, string password)
        {
            // Starts as true and becomes false on a non-zero Change return code or on any
            // exception. Nothing is thrown to the caller.
            bool ret = true;
            try
            {
                ManagementScope scope = GetWmiConnection(nodename, wmi_cimv2_name_space);
                // The service is addressed by its key Name inside a single-quoted object path.
                // svcname is inserted without passing through EscapeWqlString.
                string servicePath = string.Format("Win32_Service.Name='{0}'", svcname);
                Common.Logging.LogCreate().Info(servicePath);
                ObjectGetOptions options = new ObjectGetOptions(null);
                ManagementPath managementPath = new ManagementPath(servicePath);
                // If no service with that name exists, the call below fails when the object is
                // bound. The catch then logs the failure and returns false.
                ManagementObject service = new ManagementObject(scope, managementPath, options);
                ManagementBaseObject inParams =
                    service.GetMethodParameters("Change");

                // Apply the parameters to create.
                inParams["StartName"] = username;
                inParams["StartPassword"] = password;

                // Invoke the create method.
                ManagementBaseObject result =
                service.InvokeMethod("Change", inParams, null);

                // Zero from Change means success. Other codes are logged with the service name and
                // node.
                uint rc = (uint)result.Properties["ReturnValue"].Value;
                if (rc != 0)
                {
                    Common.Logging.LogCreate().Error(string.Format("Failed to change credentials for the windows service '{0}' on node '{1}' : error code '{2}'", svcname, nodename, rc));
                    ret = false;
                }
            }
            catch (Exception e)
            {
                Common.Logging.LogCreate().Error(string.Format("Failed to change credentials for  windows service {0}  on node {1} Message from Windows was : {2}", svcname, nodename, e.Message));
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Delete the windows service on the node
        /// </summary>
        /// <param name="nodename">The node name.</param>
        /// <param name="svcname">The service name.</param>
        /// <returns>true when the service was deleted</returns>
        public bool DeleteServiceOnNode(string nodename, string svcname)
        {
            // Any failure to bind the named service or to run delete, including a service that
            // does not exist, ends in the catch and returns false.
            bool ret = true;
            try
            {
                ManagementScope scope = GetWmiConnection(nodename, wmi_cimv2_name_space);
                string servicePath = string.Format("Win32_Service.Name='{0}'", svcname);
                ObjectGetOptions options = new ObjectGetOptions(null);
                ManagementPath managementPath = new ManagementPath(servicePath);
                ManagementObject service = new ManagementObject(scope, managementPath, options);
                // Delete takes no input parameters, so null is passed for both the parameters and
                // the invoke options.
                ManagementBaseObject result =
                service.InvokeMethod("delete", null, null);

                // A non-zero return code is logged and returned as false.
                uint rc = (uint)result.Properties["ReturnValue"].Value;
                if (rc != 0)
                {
                    Common.Logging.LogCreate().Error(string.Format("Failed to delete the service '{0}' on node '{1}' : error code '{2}'", svcname, nodename, rc));
                    ret = false;
                }
            }
            catch (Exception e)
            {
                Common.Logging.LogCreate().Error(string.Format("Failed to delete Service {0}  on node {1}. Message from Windows was : {2}", svcname, nodename, e.Message));
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Determines if a target node is a virtual machine by checking the WMI for the manufacturer and model.
        /// </summary>
        /// <param name="nodeName">Name of the node.</param>
        /// <returns></returns>
        public bool IsVirtualMachine(string nodeName)
        {
            // Each property read opens its own WMI query. Because GetComputerSystemProperty
            // returns an empty string on any failure, an unreachable node is reported as not
            // virtual.
            bool result = false;
            string manufacturer = GetComputerSystemProperty(nodeName, "Manufacturer");
            // The function returns false early, before the Model query, when Manufacturer is
            // blank.
            if (string.IsNullOrWhiteSpace(manufacturer))
            {
                Common.Logging.LogCreate().Error(string.Format("Unable to determine if '{0}' is a virtual machine or not because the WMI property of 'Manufacturer' is empty. We will assume it is not.", nodeName));
                return false;
            }
            string model = GetComputerSystemProperty(nodeName, "Model");
            if (string.IsNullOrWhiteSpace(model))
            {
                Common.Logging.LogCreate().Error(string.Format("Unable to determine if '{0}' is a virtual machine or not because the WMI property of 'Model' is empty. We will assume it is not.", nodeName));
                return false;
            }
            // Only two exact manufacturer/model pairs count, compared case-insensitively. For
            // example, "microsoft corporation" with "Virtual Machine" gives true, while "VMware,
            // Inc." with any other model string gives false.
            if (string.Compare(manufacturer, "Microsoft Corporation", /*ignoreCase:*/ true) == 0)
            {
                if (string.Compare(model, "Virtual Machine", /*ignoreCase:*/ true) == 0)
                    result = true;
            }
            else if (string.Compare(manufacturer, "VMware, Inc.", /*ignoreCase:*/ true) == 0)
            {
                if (string.Compare(model, "VMware Virtual Platform", /*ignoreCase:*/ true) == 0)
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Get a property value from the Win32_ComputerSystem WMI object for a target node
        /// </summary>
        /// <param name="nodename">The node name</param>
        /// <param name="propertyName">The property from the Win32_ComputerSystem to get</param>
        /// <returns></returns>
        public string GetComputerSystemProperty(string nodename, string propertyName)
        {
            // The empty string is returned when the query fails, finds no instance, or the
            // property value is null (ToString then throws and the catch leaves result unchanged).
            string result = string.Empty;
            try
            {
                ManagementScope scope = GetWmiConnection(nodename, wmi_cimv2_name_space);
                // propertyName is concatenated into both the select list and the indexer, so it
                // must be a valid Win32_ComputerSystem property name. An unknown name fails inside
                // the try and yields an empty string.
                string queryString = "select " + propertyName + " from win32_computerSystem";
                ObjectQuery query = new ObjectQuery(queryString);
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
                using (ManagementObjectCollection queryCollection = searcher.Get())
                foreach (ManagementObject computerSystem in queryCollection)
                {
                    // Only the first instance is read; the break ends the loop after it.
                    result = computerSystem[propertyName].ToString();
                    Common.Logging.LogCreate().Info(string.Format("{0}: {1} ", propertyName, result));
                    break;
                }
            }
            catch (Exception e)
            {
                Common.Logging.LogCreate().Error(string.Format("Failed to get Property {0} on node {1} , Message from Windows was : {2}", propertyName, nodename, e.Message));
            }
            return result;
        }

        /// <summary>
        /// Check if a product is installed
        /// </summary>
        /// <param name="nodename">The node name.</param>
        /// <param name="productname">The product name.</param>
        /// <returns></returns>
        public bool IsProductInstalled(string nodename, string productname)
        {
            // Stays false when the query fails, returns no rows, or no row's name matches exactly.
            bool result = false;
            try
            {
                ManagementScope scope = GetWmiConnection(nodename, wmi_cimv2_name_space);
                // The product name is escaped before it is placed inside the single-quoted WQL
                // literal, so quotes and backslashes in the name do not end the literal early.
                string queryString = "select Name from win32_product where Name='" + EscapeWqlString(productname) + "'";
                ObjectQuery query = new ObjectQuery(queryString);
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
                using (ManagementObjectCollection queryCollection = searcher.Get())
                foreach (ManagementObject product in queryCollection)
                {
                    Common.Logging.LogCreate().Info(string.Format("{0}: {1} ", nodename, product["Name"].ToString()));
                    // The comparison is ordinal and case-sensitive. A row returned by the query
                    // whose Name differs from productname only in letter case is not counted as
                    // installed.
                    if (productname.Equals(product["Name"].ToString()))
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Common.Logging.LogCreate().Error(string.Format("WMI could not find a value for the product {0} on node {1}.  Message from Windows was {2}.  : {0}", productname, nodename, e.Message));
            }

            return result;
        }
        /// <summary>
        /// Get the install location of a product
        /// </summary>
        /// <param name="nodename">The node name.</param>
        /// <param name="productname">The product name.</param>
        /// <returns></returns>
        public string GetProductPath(string nodename, string productname)
        {
            // Returned unchanged as an empty string if the product is not found, the query fails,
            // or its install location is null.
            string installPath = "";
            try
            {
                ManagementScope scope = GetWmiConnection(nodename, wmi_cimv2_name_space);
                // Same escaped name filter as IsProductInstalled, with the install location
                // fetched in the same query.
                string queryString = "select Name,installlocation  from win32_product where Name='" + EscapeWqlString(productname) + "'";
                ObjectQuery query = new ObjectQuery(queryString);
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
                using (ManagementObjectCollection queryCollection = searcher.Get())
                foreach (ManagementObject product in queryCollection)
                {
                    // An exact, case-sensitive name match is required before the location is
                    // taken; the first match wins.
                    if (productname.Equals(product["Name"].ToString()))
                    {
                        // A null install location makes ToString throw. The catch then logs the
                        // failure and the empty path is returned.
                        installPath =  product["installlocation"].ToString();
                        Common.Logging.LogCreate().Info(string.Format("{0} Productname: {1}  Location :  {2}",nodename,productname,installPath));
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Common.Logging.LogCreate().Error(string.Format("Failed to get Product path {0} in node {1}. Message from Windows  : {2}",productname,nodename, e.Message));
            }
            Common.Logging.LogCreate().Info(string.Format("Exit {0} Productname: {1}  Location :  {2}", nodename, productname, installPath));
            return installPath;
        }


        /// <summary>
        // Get the os name
        /// </summary>
        /// <param name="nodename">The node name.</param>
        /// <returns></returns>
        public string GetOSName(string nodename)
        {
            // Stays empty when the query fails or returns no instance.
            string osName = "";

            try
            {
                ManagementScope scope = GetWmiConnection(nodename, wmi_cimv2_name_space);
                string queryString = "select Name  from win32_operatingsystem";
                ObjectQuery query = new ObjectQuery(queryString);
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
                using (ManagementObjectCollection queryCollection = searcher.Get())
                foreach (ManagementObject operatingSystem in queryCollection)
                {
                    Common.Logging.LogCreate().Info(string.Format("GetOSVersion {0}: {1} ", nodename, operatingSystem["Name"].ToString()));
                    // The Name value is returned exactly as WMI reports it, without parsing.
                    osName = operatingSystem["Name"].ToString();
                    break; //On Windows 64-bit there could be to matches. clus and win32 .. just get 1
                }
            }
            catch (Exception e)
            {
                Common.Logging.LogCreate().Error(string.Format("Failed to get OS name on node {0}   Message from Windows : {1}", nodename,  e.Message));
            }
            return osName;
        }

        /// <summary>
        // Get the os version
        /// </summary>
        /// <param name="nodename">The node name.</param>
        /// <returns></returns>
        public string GetOSVersion(string nodename)
        {
            // Stays empty when the query fails or returns no instance.
            string osVersion = "";

            try
            {
                ManagementScope scope = GetWmiConnection(nodename, wmi_cimv2_name_space);
                string queryString = "select Version  from win32_operatingsystem";
                ObjectQuery query = new ObjectQuery(queryString);
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
                using (ManagementObjectCollection queryCollection = searcher.Get())
                foreach (ManagementObject operatingSystem in queryCollection)
                {
                    Common.Logging.LogCreate().Info(string.Format("GetOSVersion {0}: {1} ", nodename, operatingSystem["Version"].ToString()));
                    // The version is returned as the raw string from the first operating-system
                    // instance.
                    osVersion = operatingSystem["Version"].ToString();
                    break; //On Windows 64-bit there could be to matches. clus and win32 .. just get 1
                }
            }
            catch (Exception e)
            {
                Common.Logging.LogCreate().Error(string.Format("Failed to get OS version on node {0}   Message from Windows : {1}", nodename, e.Message));
            }
            return osVersion;
        }


        /// <summary>
        /// Determines whether [is role or feature present] [the specified nodename].
        /// </summary>
        /// <param name="nodename">The nodename.</param>
        /// <param name="rolename">The rolename.</param>
        /// <returns></returns>
        public bool IsRoleOrFeaturePresent(string nodename, string rolename)
        {
            // Stays false when the query fails, the feature list is empty, or no feature name
            // matches.
            bool result = false;
            try
            {
                ManagementScope scope = GetWmiConnection(nodename, wmi_cimv2_name_space);
                // All installed features are fetched and filtered in the loop rather than by a
                // WHERE clause.
                string queryString = "select Name  from win32_serverFeature";
                ObjectQuery query = new ObjectQuery(queryString);
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
                using (ManagementObjectCollection queryCollection = searcher.Get())
                foreach (ManagementObject feature in queryCollection)
                {
                    // The match is exact and case-sensitive. A null rolename throws on the first
                    // row, which the catch turns into a logged failure and a false result.
                    if (rolename.Equals(feature["Name"].ToString()))
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Common.Logging.LogCreate().Error(string.Format("Failed to get Role/Feature {0} on node {1}   Message from Windows : {2}", rolename, nodename,  e.Message));
            }
            return result;
        }
    }
}
