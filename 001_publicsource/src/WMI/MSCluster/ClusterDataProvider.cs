/*
 * Reads failover cluster data from the WMI root\mscluster namespace through System.Management and
 * turns it into model objects: clusters, nodes, networks, shared volumes, group services, agent
 * resources, file servers and VMs. All these objects share one `scope` field. The constructors
 * connect it, and several methods replace it with a new connection, so the scope a later call to
 * QueryPropertyCollection uses depends on which method ran last. The Wmi* properties load their
 * lists on first read through the Query* methods and keep them until ClearPluginsData sets them
 * back to null. Some queries need state set beforehand: StorageType for shared volumes,
 * AvAgentInfo for agent resources, and LocalNodeName for group services. Most group and resource
 * discovery walks ASSOCIATORS OF queries from a resource to its group and back to the group's
 * resources, and reads PrivateProperties for DNS names, addresses and startup parameters.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Linq;
using System.Management;

using RENRILIO.FENDABEX.Common;
using RENRILIO.FENDABEX.FileServer;
using RENRILIO.FENDABEX.WMI.Virtualization;

namespace RENRILIO.FENDABEX.WMI.MSCluster
{
    class ClusterDataProvider : WmiBase
    {
        // MSCluster namespace
        const string unknownStringConst = "unknown??";
        /// <summary>
        /// Namespace path with no server part, so ManagementScope resolves it on the local machine;
        /// the node constructor passes it to GetWmiConnection together with a node name instead.
        /// </summary>
        const string wmiClusterNameSpaceLocalNode = "root\\mscluster";

        // scope object
        ManagementScope scope = null;
        // Garladex agent information
        GarladexAgentFlags avAgentInfo = null;
        //MSCluster Lists
        List<MSCluster> clusterList = null;
        /// <summary>
        /// Each cached list stays null until its property is first read; the matching Query* method
        /// then assigns a new list before it queries, so after one attempt the field is non-null
        /// even when nothing was found or the query failed.
        /// </summary>
        List<MSClusterNode> clusterNodeList = null;
        List<MSClusterNetwork> clusterNetworkList = null;
        List<MSClusterNetworkInterface> clusterNetworkInterfaceList = null;
        List<MSClusterCSV> clusterCsvList = null;
        List<MSSqlGroup> sqlGroupList = null;
        List<MSSharepointGroup> sharepointGroupList = null;
        List<MSAvailabilityGroup> availabilityGroupList = null;
        List<MSClusterGroupAgent> clusterGroupAgentList = null;
        List<MSClusterGroupService> clusterGroupServiceList = null;
        /// <summary>
        /// QueryClusterCSV looks at this value and returns an empty list unless it is CSV; set it
        /// before WmiClusterCSVList is first read, because that empty list stays cached.
        /// </summary>
        ClusterStorageType storageType = ClusterStorageType.Unknown;
        /// <summary>
        /// Filled from the __SERVER system property by QueryClusterList when it is still empty.
        /// QueryClusterGroupServices and GetFromClusterResource build a \\node\root\mscluster path
        /// from it, so WmiClusterList should be read before the group services.
        /// </summary>
        string localNodeName = string.Empty;

        /// <summary>
        /// Default constructor which connects to the local machine.
        /// </summary>
        public ClusterDataProvider()
        {
            // Connects at once so that a connection failure shows up during construction. The
            // ManagementException is logged and rethrown, so the caller gets no instance when the
            // namespace cannot be reached.
            try
            {
                // A scope built from the bare namespace path targets the local computer; Connect
                // is what actually opens the WMI connection and raises ManagementException when it
                // fails.
                scope = new ManagementScope(wmiClusterNameSpaceLocalNode);
                scope.Connect();
            }
            catch (ManagementException ex)
            {
                Common.Logging.LogCreate()
                    .Error("Unable to make WMI MSCluster connection due to the following error : " + ex.Message);
                scope = null;

                throw ex;
            }
        }

        /// <summary>
        /// Same as the default constructor, but the scope comes from GetWmiConnection with the
        /// given node name. Only a ManagementException is caught and logged; any other exception
        /// type leaves the constructor unlogged.
        /// </summary>
        public ClusterDataProvider(string node)
        {
            try
            {
                // GetWmiConnection receives the node and the namespace, and Connect is then called
                // on whatever scope it returns.
                scope = GetWmiConnection(node, wmiClusterNameSpaceLocalNode);
                scope.Connect();
            }
            catch (ManagementException ex)
            {
                Common.Logging.LogCreate()
                    .Error("Unable to make WMI MSCluster connection due to the following error : " + ex.Message);
                scope = null;

                throw ex;
            }
        }

        /// <summary>
        /// Must be ClusterStorageType.CSV before WmiClusterCSVList is first read; otherwise
        /// QueryClusterCSV caches an empty list and changing this value later has no effect until
        /// ClearPluginsData.
        /// </summary>
        public ClusterStorageType StorageType
        {
            get { return storageType; }
            set { storageType = value; }
        }

        /// <summary>
        /// QueryClusterGroupAgent reads PinFile from this object to recognise the agent resource,
        /// so it has to be assigned before WmiClusterGroupAgents is first read.
        /// </summary>
        public GarladexAgentFlags AvAgentInfo
        {
            get { return avAgentInfo; }
            set { avAgentInfo = value; }
        }

        /// <summary>
        /// Loads on first read only. Because QueryClusterList assigns a new list before it queries,
        /// an empty or partly filled list from a failed query is cached and returned on every later
        /// read.
        /// </summary>
        public List<MSCluster> WmiClusterList
        {
            get
            {
                if (clusterList == null)
                {
                    QueryClusterList();
                }
                return clusterList;
            }
        }

        /// <summary>
        /// Lazily filled from MSCluster_Node through QueryClusterNodeList; a node with missing
        /// fields still appears, with the default values that method applies.
        /// </summary>
        public List<MSClusterNode> WmiClusterNodeList
        {
            get
            {
                if (clusterNodeList == null)
                {
                    QueryClusterNodeList();
                }
                return clusterNodeList;
            }
        }

        /// <summary>
        /// Lazily filled through QueryClusterNetworkInterface; once loaded the list is reused until
        /// ClearPluginsData resets the field to null.
        /// </summary>
        public List<MSClusterNetworkInterface> WmiClusterNetworkInterfaceList
        {
            get
            {
                if (clusterNetworkInterfaceList == null)
                {
                    QueryClusterNetworkInterface();
                }
                return clusterNetworkInterfaceList;
            }
        }

        /// <summary>
        /// Lazily filled through QueryClusterNetwork; an error while reading any network is thrown
        /// to the reader of this property, but the new list stays assigned.
        /// </summary>
        public List<MSClusterNetwork> WmiClusterNetworkList
        {
            get
            {
                if (clusterNetworkList == null)
                {
                    QueryClusterNetwork();
                }
                return clusterNetworkList;
            }
        }

        /// <summary>
        /// Lazily filled through QueryClusterCSV, whose result depends on StorageType at the moment
        /// of the first read.
        /// </summary>
        public List<MSClusterCSV> WmiClusterCSVList
        {
            get
            {
                if (clusterCsvList == null)
                {
                    QueryClusterCSV();
                }
                return clusterCsvList;
            }
        }

        /// <summary>
        /// Unlike the node and network lists, this one is queried again whenever it is empty, so a
        /// cluster with no matching groups causes a fresh WMI query on every read.
        /// </summary>
        public List<MSSqlGroup> WmiSqlGroupList
        {
            get
            {
                if (sqlGroupList == null || sqlGroupList.Count == 0)
                {
                    QuerySqlGroup();
                }
                return sqlGroupList;
            }
        }

        /// <summary>
        /// Re-queried on every read while the list is null or empty, like WmiSqlGroupList;
        /// QueryAvailabilityGroup swallows its own errors, so this property does not throw them.
        /// </summary>
        public List<MSAvailabilityGroup> WmiAvailabilityGroupList
        {
            get
            {
                if (availabilityGroupList == null || availabilityGroupList.Count == 0)
                {
                    QueryAvailabilityGroup();
                }
                return availabilityGroupList;
            }
        }

        /// <summary>
        /// Re-queried whenever null or empty; QuerySharepointGroup logs and swallows its errors, so
        /// a failed query looks the same as an empty result here.
        /// </summary>
        public List<MSSharepointGroup> WmiSharepointGroupList
        {
            get
            {
                if (sharepointGroupList == null || sharepointGroupList.Count == 0)
                {
                    QuerySharepointGroup();
                }
                return sharepointGroupList;
            }
        }

        /// <summary>
        /// Returns the last agent in the cached list, or a new default MSClusterGroupAgent when the
        /// list is empty. It reads the field directly and does not trigger QueryClusterGroupAgent,
        /// so WmiClusterGroupAgents must have been read first.
        /// </summary>
        public MSClusterGroupAgent MSClusterGroupAgent
        {
            get
            {
                MSClusterGroupAgent clusterGroupAgent = new MSClusterGroupAgent();
                if (clusterGroupAgentList.Count > 0)
                {
                    foreach (MSClusterGroupAgent item in clusterGroupAgentList)
                    {
                        clusterGroupAgent = item;
                    }
                }
                return clusterGroupAgent;
            }
        }

        /// <summary>
        /// Lazily filled through QueryClusterGroupAgent; because that method clears the list and
        /// rethrows on failure, a failed load leaves an empty list that later reads return without
        /// querying again.
        /// </summary>
        public List<MSClusterGroupAgent> WmiClusterGroupAgents
        {
            get
            {
                if (clusterGroupAgentList == null)
                {
                    QueryClusterGroupAgent();
                }
                return clusterGroupAgentList;
            }
        }

        /// <summary>
        /// Lazily filled through QueryClusterGroupServices, which also runs
        /// QueryClusterFileServices and so merges file-server entries into the same list.
        /// </summary>
        public List<MSClusterGroupService> WmiClusterGroupServices
        {
            get
            {
                if (clusterGroupServiceList == null)
                {
                    QueryClusterGroupServices();
                }
                return clusterGroupServiceList;
            }
        }

        /// <summary>
        /// Read when building remote namespace paths; QueryClusterList only sets it when its length
        /// is zero, so an explicit value assigned earlier is kept.
        /// </summary>
        public string LocalNodeName
        {
            get { return localNodeName; }
            set { localNodeName = value; }
        }
        #region Public methods

        /// <summary>
        /// True only when scope exists and reports IsConnected; QueryPropertyCollection refuses to
        /// run a query otherwise and returns null.
        /// </summary>
        public bool IsWMIConnectionValid()
        {
            bool isValid = false;
            if (this.scope != null && this.scope.IsConnected == true)
            {
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// Returns a list of VMs for browswing
        /// </summary>
        public List<HypervVm> GetClusterVMsForBrowse(string clusterName, VmBrowseType browseType)
        {
            // Gets both the VM resources and their configuration resources in one query. VM
            // resources become the candidate results; configuration resources only decide, through
            // VmStoreRootPath, which VM IDs pass the CSV or non-CSV filter. With ShowAll every VM
            // resource that has a VmID is returned as found. With the other browse types the
            // candidates are joined to the filter list by VmID at the end.
            Logging.LogCreate().Debug(string.Format("===> GetClusterVMsForBrowse"));

            ManagementObjectSearcher mgmtObjSearcher = null;
            ManagementObjectCollection mgmtObjCollection = null;
            Logging.LogCreate().Info(String.Format("Start getting the VMs browse: browse type- {0}", browseType.ToString()));
            List<HypervVm> targetVmList = new List<HypervVm>();
            // Candidates for the filtered browse types, keyed by VmID and compared without regard
            // to case; the first resource seen for an ID is kept and later duplicates are only
            // logged.
            Dictionary<string, HypervVm> csvTypeVmList = new Dictionary<string, HypervVm>(StringComparer.InvariantCultureIgnoreCase);
            // VmIDs of configuration resources whose storage path matched the requested browse
            // type; the final pass keeps only candidates whose ID appears here.
            List<string> csvOrNonCsvVmList = new List<string>();
            try
            {
                Logging.LogCreate().Debug("Start connecting with root\\mscluster namespace");
                // Replaces the shared scope field, so QueryPropertyCollection calls made
                // afterwards on this instance also run against this connection.
                scope = GetWmiConnection(wmiClusterNameSpaceLocalNode);
                if (scope == null)
                {
                    throw new Exception("Failed to connect with the namespace " + wmiClusterNameSpaceLocalNode);
                }
                Logging.LogCreate().Debug("Successfully connected with the namespace.");

                // Get CSV owner, resource and VM name
                ObjectQuery query = new ObjectQuery("Select OwnerGroup,Name,OwnerNode,PrivateProperties,Type From mscluster_resource where Type='Virtual Machine' Or Type='Virtual Machine Configuration'");
                Logging.LogCreate().Debug((String.Format("Start executing the query {0}", query)));
                // The query selects only the columns read below; Type tells a VM resource from its
                // configuration resource.
                mgmtObjSearcher = new ManagementObjectSearcher(scope, query);
                mgmtObjCollection = mgmtObjSearcher.Get();
                Logging.LogCreate().Debug((String.Format("Finished executing the query.")));
                HypervVm vm;
                String type;
                foreach (ManagementObject vmMgmtObj in mgmtObjCollection)
                {
                    // Per-resource try block: an error on one resource is logged and the loop
                    // moves on, so one bad entry does not empty the whole result.
                    try
                    {
                        vm = new HypervVm();
                        // A missing Type becomes NotAvailableStringConst, which is not the
                        // configuration type string, so such a resource is handled by the VM
                        // branch below.
                        type = vmMgmtObj["Type"] == null ? ClusterConstants.NotAvailableStringConst : vmMgmtObj["Type"].ToString();
                        // Get various info
                        vm.CsvGroupName = vmMgmtObj["OwnerGroup"] == null ? ClusterConstants.NotAvailableStringConst : vmMgmtObj["OwnerGroup"].ToString();
                        // OwnerGroup, Name and OwnerNode fall back to NotAvailableStringConst when
                        // WMI returns null for them, so these properties are never null on the
                        // HypervVm.
                        vm.CsvResourceName = vmMgmtObj["Name"] == null ? ClusterConstants.NotAvailableStringConst : vmMgmtObj["Name"].ToString();
                        vm.OwnerNodeName = vmMgmtObj["OwnerNode"] == null ? ClusterConstants.NotAvailableStringConst : vmMgmtObj["OwnerNode"].ToString();

                        // VM Guid is available in MSCluster_Resource class so get it for VM's of both SMB and SVM
                        if (vmMgmtObj["PrivateProperties"] != null)
                        {
                            // PrivateProperties is an embedded WMI object; its VmID must be
                            // non-blank, otherwise the resource of either type is skipped by
                            // continue, and a skipped configuration resource never adds its ID to
                            // the filter list.
                            ManagementBaseObject privateProperties = (ManagementBaseObject)vmMgmtObj["PrivateProperties"];
                            string strVMguid = (string)privateProperties["VmID"];
                            // Whitespace-only IDs are treated like missing ones, so every VM that
                            // reaches the branches below has a usable VmGuidName.
                            if (!String.IsNullOrWhiteSpace(strVMguid))
                            {
                                vm.VmGuidName = strVMguid;
                            }
                            else
                            {
                                Logging.LogCreate().Warn(String.Format("The VM ID for this the VM '{0}' is empty. The VM will be excluded from backup or restore", vm.CsvGroupName));
                                continue;
                            }
                        }
                        else
                        {
                            Logging.LogCreate().Warn(String.Format("Cannot retrieve the properties of the VM '{0}'. The VM will be exluded from the backup and restore.", vm.CsvGroupName));
                            continue;
                        }
                       
                        // Configuration resources only feed the filter list and are never added to
                        // the result themselves; with ShowAll their storage path is not even read.
                        if (type == "Virtual Machine Configuration")
                        {
                            // Discard non-csv vm's for CSV Browse type and vice versa
                            if (browseType != VmBrowseType.ShowAll)
                            {
                                // The path starts at NotAvailableStringConst and is replaced only
                                // when VmStoreRootPath has a value.
                                string vmStoreRootPath = ClusterConstants.NotAvailableStringConst;
                                if (vmMgmtObj["PrivateProperties"] != null)
                                {
                                    ManagementBaseObject privateProperties = (ManagementBaseObject)vmMgmtObj["PrivateProperties"];
                                    if (privateProperties != null)
                                    {
                                        vmStoreRootPath = privateProperties["VmStoreRootPath"] == null ? ClusterConstants.NotAvailableStringConst : (string)privateProperties["VmStoreRootPath"];
                                    }
                                }

                                Logging.LogCreate().Debug(String.Format("VmStoreRootPath for the VM {0} is {1}", vm.CsvGroupName, vmStoreRootPath));
                                // Guards the index into the first character below; an empty path
                                // adds nothing to the filter list.
                                if (vmStoreRootPath.Length > 0)
                                {
                                    // The ClusterStorage containment test runs on a lowercased
                                    // copy, while the leading-character test uses the original
                                    // string.
                                    string tmplower = vmStoreRootPath.ToLower();
                                    // ShowCSV accepts paths that contain
                                    // ClusterConstants.ClusterStorage and do not start with a
                                    // backslash; every other filtered browse type accepts the
                                    // reverse.
                                    if (browseType == VmBrowseType.ShowCSV)
                                    {
                                        // A path that starts with a backslash, such as a share
                                        // path of the form \\host\share\..., is treated as non-CSV
                                        // even if it contains the ClusterStorage text.
                                        if (tmplower.Contains(ClusterConstants.ClusterStorage) && vmStoreRootPath[0] != '\\')
                                        {
                                            Logging.LogCreate().Debug(String.Format("Adding CSV VM {0} guid to the configuration list", vm.VmGuidName));
                                            csvOrNonCsvVmList.Add(vm.VmGuidName);
                                        }
                                    }
                                    else
                                    {
                                        // Non-CSV case: the path must lack the ClusterStorage text
                                        // and begin with a backslash, so a local drive path that
                                        // lacks the text matches neither list.
                                        if (!tmplower.Contains(ClusterConstants.ClusterStorage) && vmStoreRootPath[0] == '\\')
                                        {
                                            Logging.LogCreate().Debug(String.Format("Adding SMB VM guid {0} to the configuration list", vm.VmGuidName));
                                            csvOrNonCsvVmList.Add(vm.VmGuidName);
                                        }
                                    }
                                }
                            }
                        }
                       else
                        {
                            // ShowAll returns VM resources in query order without checking for
                            // duplicate IDs; only the filtered modes go through the dictionary.
                            if (browseType == VmBrowseType.ShowAll)
                            {
                                Logging.LogCreate().Info(String.Format("Found the VM: {0}", vm.CsvGroupName));
                                targetVmList.Add(vm);
                            }
                            else
                            {
                                Logging.LogCreate().Debug(String.Format("Adding VM {0} to the VM Browse list", vm.VmName));
                                // The first resource for an ID wins; the two else branches only
                                // log why a resource was left out.
                                if (!string.IsNullOrWhiteSpace(vm.VmGuidName) && !csvTypeVmList.ContainsKey(vm.VmGuidName))
                                {
                                    csvTypeVmList.Add(vm.VmGuidName, vm);
                                }
                                else if (string.IsNullOrWhiteSpace(vm.VmGuidName))
                                {
                                    Logging.LogCreate().Info(String.Format("The VM ID for the VM: {0} is empty, hence ignoring the VM", vm.CsvGroupName));
                                }
                                else
                                {
                                    Logging.LogCreate().Info(String.Format("Another VM with the same VM ID: {0} is already present, hence ignoring the VM", vm.VmGuidName));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged and skipped; the outer catch below only handles failures of the
                        // connection or of the query itself.
                        String errMsg = MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                        Logging.LogCreate().Error(errMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection or query failures are logged and rethrown as a new Exception carrying
                // the method name and the message.
                String errMsg = MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                Logging.LogCreate().Error(errMsg);
                throw new Exception(errMsg);
            }
            finally
            {
                // Runs on success and on failure, so the searcher and the result collection are
                // released in both cases.
                if (mgmtObjSearcher != null)
                {
                    mgmtObjSearcher.Dispose();
                }
                if (mgmtObjCollection != null)
                {
                    mgmtObjCollection.Dispose();
                }
            }
            // Builds the filtered result: each candidate whose VmID is in the filter list is added
            // in dictionary key order. For example, a VM resource with ID A and a configuration
            // resource with ID A whose path starts with a backslash is returned for the non-CSV
            // browse type and filtered out for ShowCSV.
            if (browseType != VmBrowseType.ShowAll)
            {
                // In the filtered modes nothing was added during the loop, so the list is already
                // empty before candidates are copied in.
                targetVmList.Clear();
                foreach (string vmguid in csvTypeVmList.Keys)
                {
                    if (csvOrNonCsvVmList.Contains(vmguid))
                    {
                        Logging.LogCreate().Debug(String.Format("Found the VM: {0}", csvTypeVmList[vmguid].CsvGroupName));
                        targetVmList.Add(csvTypeVmList[vmguid]);
                    }
                    else
                    {
                        Logging.LogCreate().Debug(String.Format("VM '{0}' is filtered for browse type '{1}'", csvTypeVmList[vmguid].CsvGroupName, browseType.ToString()));
                    }
                }
            }
            Logging.LogCreate().Debug(string.Format("<=== GetClusterVMsForBrowse"));
            return targetVmList;
        }

        /// <summary>
        /// Checks if the VM guid exists on current cluster and returns the boolean result.
        /// </summary>
        /// <param name="VMguid">Unique BIOS guid associatee with the VM used to determine if it already exists on the cluster.</param>
        /// <returns>Returns true if a VM with matching guid already exists on the cluster and false otherwise.</returns>
        public bool doesVMexistsOnCluster(string VMguid)
        {
            // Looks for a VM resource whose VmID equals VMguid, ignoring case, and stops at the
            // first match. Every exception, including a failed connection, is logged and turned
            // into false, so false means either that no such VM was found or that the check could
            // not run. The method also replaces the shared scope.
            Logging.LogCreate().Debug(string.Format("===> doesVMexistsOnCluster"));

            // Stays false unless a match is found; the catch block sets it to false again, even
            // when the match was found before the failure.
            bool doesExist = false;
            try
            {
                // get this host's WMI scope
                scope = GetWmiConnection(wmiClusterNameSpaceLocalNode);

                // Only Type='Virtual Machine' resources are searched; configuration resources
                // carry no VmID that this check could use.
                ObjectQuery query = new ObjectQuery("Select * From mscluster_resource where Type='Virtual Machine'");
                // The using blocks dispose the searcher and the collection even when the loop
                // breaks early or an exception escapes.
                using (ManagementObjectSearcher mgmtObjSearcher = new ManagementObjectSearcher(scope, query))
                using (ManagementObjectCollection mgmtObjCollection = mgmtObjSearcher.Get())
                {
                    foreach (ManagementObject vmMgmtObj in mgmtObjCollection)
                    {
                        if (vmMgmtObj["PrivateProperties"] != null)
                        {
                            ManagementBaseObject privateProperties = (ManagementBaseObject)vmMgmtObj["PrivateProperties"];
                            string strVMguid = (string)privateProperties["VmID"];
                            // Blank IDs never match, so a blank VMguid argument returns false.
                            if (!String.IsNullOrWhiteSpace(strVMguid) && strVMguid.Equals(VMguid, StringComparison.InvariantCultureIgnoreCase))
                            {
                                Logging.LogCreate()
                                        .Warn(String.Format("VM '{0}' already exists on the cluster", VMguid));
                                doesExist = true;
                                break;
                            }
                        }
                    }
                } // end using
            }
            catch (Exception e)
            {
                String errMsg = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(errMsg);
                doesExist = false;
            }

            Logging.LogCreate().Debug(string.Format("<=== doesVMexistsOnCluster"));

            return doesExist;
        }

        /// <summary>
        /// Determines whether or not the cluster resrouce name exists on the local node.
        /// </summary>
        /// <param name="resourceName">Cluster resource name being searched for</param>
        /// <returns>Returns boolean value indicating whether or not the resource exists (true) or not (false).</returns>
        public bool IsClusterResourceExists(string resourceName)
        {
            // Unlike doesVMexistsOnCluster, a failure here is rethrown wrapped in a new Exception
            // instead of being reported as false. The method also replaces the shared scope.
            bool doesExist = false;
            try
            {
                // get this host's scope 
                scope = GetWmiConnection(wmiClusterNameSpaceLocalNode);

                // The name is escaped before it goes into the quoted WQL literal, so for example
                // O'Brien is sent as O\'Brien.
                ObjectQuery query = new ObjectQuery("Select Name From mscluster_resource where Name='" + EscapeWqlString(resourceName) + "'");
                using (ManagementObjectSearcher mgmtObjSearcher = new ManagementObjectSearcher(scope, query))
                using (ManagementObjectCollection mgmtObjCollection = mgmtObjSearcher.Get())
                {
                    foreach (ManagementObject resMgmtObj in mgmtObjCollection)
                    {
                        string currResourceName = (string)resMgmtObj["Name"];
                        // The name returned by WMI is compared again without regard to case, so
                        // the result does not depend on how the WQL comparison treats case.
                        if (!string.IsNullOrWhiteSpace(currResourceName) && currResourceName.Equals(resourceName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            doesExist = true;
                            break;
                        }
                    }
                } // end using
                string exists = doesExist ? "does" : "does not";
                Logging.LogCreate().Debug(string.Format("IsClusterResourceExists() found that the cluster resource '{0}' {1} exists in this cluster", resourceName, exists));
            }
            catch (Exception e)
            {
                // The new Exception carries the method name and the original message; the original
                // exception object is not attached.
                String errMsg = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(errMsg);
                throw new Exception(errMsg);
            }

            return doesExist;
        }

        /// <summary>
        /// Returns a list of VMs in this cluster
        /// </summary>
        public void GetClusterVMs(string clusterName, ref List<HypervVm> targetVmList)
        {
            // Gets the VM resources with a VmID and either appends them to the caller's list or
            // passes them to HypervVm.AddVmPropToVmList with that list. The caller's list must not
            // be null, because its Count is read before the try block.
            Logging.LogCreate().Debug(string.Format("===> GetClusterVMs"));

            // Decided once before any VM is added: an empty list passed in means "collect", a
            // non-empty list means each VM is handed to AddVmPropToVmList instead of being
            // appended.
            bool listPassedInEmpty = (targetVmList.Count > 0) ? false : true;

            try
            {
                // get this host's scope 
                scope = GetWmiConnection(wmiClusterNameSpaceLocalNode);

                ObjectQuery query = new ObjectQuery("Select * From mscluster_resource where Type='Virtual Machine'");
                using (ManagementObjectSearcher mgmtObjSearcher = new ManagementObjectSearcher(scope, query))
                using (ManagementObjectCollection mgmtObjCollection = mgmtObjSearcher.Get())
                {
                    foreach (ManagementObject vmMgmtObj in mgmtObjCollection)
                    {
                        try
                        {
                            HypervVm vm = new HypervVm();

                            // We will not add VMs that do not contain a valid VmGuid
                            if (vmMgmtObj["PrivateProperties"] != null)
                            {
                                // Only a null VmID is skipped here; unlike GetClusterVMsForBrowse,
                                // an empty-string ID is accepted.
                                ManagementBaseObject privateProperties = (ManagementBaseObject)vmMgmtObj["PrivateProperties"];
                                // A VM whose PrivateProperties or VmID is null is left out of both
                                // the collect and the merge path.
                                if (privateProperties["VmID"] == null)
                                {
                                    Logging.LogCreate().Debug(string.Format("CSV Group '{0}' VmID is NULL", vm.CsvGroupName));
                                    continue;
                                }
                                // VmID is read before the group, resource and owner names; the
                                // skip checks above decide whether those names are read at all.
                                vm.VmGuidName = ((string)privateProperties["VmID"]);
                            }
                            else
                            {
                                continue;
                            }

                            // Get various info
                            vm.CsvGroupName = vmMgmtObj["OwnerGroup"] == null ? ClusterConstants.NotAvailableStringConst : vmMgmtObj["OwnerGroup"].ToString();
                            vm.CsvResourceName = vmMgmtObj["Name"] == null ? ClusterConstants.NotAvailableStringConst : vmMgmtObj["Name"].ToString();
                            vm.OwnerNodeName = vmMgmtObj["OwnerNode"] == null ? ClusterConstants.NotAvailableStringConst : vmMgmtObj["OwnerNode"].ToString();

                            // If the list being passed in is empty we should not query for VM properties
                            if (listPassedInEmpty)
                            {
                                // Collect mode: the VM is appended with only its ID and names
                                // filled in.
                                targetVmList.Add(vm);
                            }
                            else
                            {
                                // Merge mode: the caller's list is passed by ref to
                                // AddVmPropToVmList on the newly read VM.
                                vm.AddVmPropToVmList(ref targetVmList);
                            }
                        }
                        catch (Exception e)
                        {
                            // An error on one VM is logged and the loop continues; failures of the
                            // connection or the query reach the outer catch and are rethrown.
                            String errMsg = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                            Logging.LogCreate().Error(errMsg);
                        }
                    }
                } // end using
            }
            catch (Exception e)
            {
                // The rethrown exception keeps only the method name and the message of the
                // original failure.
                String errMsg = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(errMsg);
                throw new Exception(errMsg);
            }

            Logging.LogCreate().Debug(string.Format("<=== GetClusterVMs return {0} VMs", targetVmList.Count));
        }

        /// <summary>
        /// Returns the file server info for the given file server
        /// </summary>
        /// <param name="fileServerName">Name of the file server whose info is required</param>
        /// <returns>ClusterFileServer object for the given file server name</returns>
        public ClusterFileServer GetFileServerInfo(string fileServerName)
        {
            // Returns the first resource group whose name contains fileServerName and whose
            // grouptype is 100 or 114. When nothing matches it returns a new ClusterFileServer
            // with its default values. The method replaces the shared scope with a new local
            // connection.
            ManagementObjectSearcher mgmtObjSearcher = null;
            ManagementObjectCollection mgmtObjCollection = null;
            ClusterFileServer fileServer = new ClusterFileServer();

            try
            {
                Logging.LogCreate().Info(String.Format("Get the file server info for the file server {0}",fileServerName));

                // PacketPrivacy asks WMI to encrypt and sign the traffic on this connection; the
                // new scope replaces the shared field.
                ConnectionOptions localConnectionOptions = new ConnectionOptions();
                localConnectionOptions.Authentication = AuthenticationLevel.PacketPrivacy;
                scope = new ManagementScope(wmiClusterNameSpaceLocalNode, localConnectionOptions);
                scope.Connect();

                // LIKE '%name%' matches any group whose name contains the escaped value, so a
                // search for FS1 can also return FS10; only the first row is used.
                String queryString = String.Format("Select Name, OwnerNode, GroupType from mscluster_resourcegroup where (grouptype=100 Or grouptype=114) and name like '%{0}%'", EscapeWqlString(fileServerName));
                Logging.LogCreate().Info(String.Format("Connected with the management scope. Start executing the query {0}.",queryString));

                ObjectQuery query = new ObjectQuery(queryString);

                mgmtObjSearcher = new ManagementObjectSearcher(scope, query);
                mgmtObjCollection = mgmtObjSearcher.Get();
                Logging.LogCreate().Info(String.Format("Finished executing the query."));

                // The loop reads at most one row because of the break below; later matches are
                // ignored.
                foreach (ManagementObject fs in mgmtObjCollection)
                {
                    // The name is always copied; GroupType and OwnerNode depend on the OS version
                    // tests below.
                    fileServer.Name = fs["Name"] == null ? ClusterConstants.NotAvailableStringConst : fs["Name"].ToString();
                    #region handling missing functions
                    // Type is read only when OS.Version is at least 6.1 and OwnerNode only when it
                    // is at least 6.2; below that the defaults of ClusterFileServer stay in place.
                    if (OS.Version >= new Version(6, 1))
                    {
                        fileServer.Type = fs["GroupType"] == null ? ClusterConstants.NotAvailableStringConst : fs["GroupType"].ToString();
                        if (OS.Version >= new Version(6, 2))
                        {
                            fileServer.OwnerNode = fs["OwnerNode"] == null ? ClusterConstants.NotAvailableStringConst : fs["OwnerNode"].ToString();
                        }
                        
                    }
                    #endregion
                    Logging.LogCreate().Info(String.Format("Got the File Server- Name {0} Owner Node {1}",fileServer.Name, fileServer.OwnerNode));
                    break;
                }
            }
            catch (Exception e)
            {
                // Any failure, including the connection, is logged and rethrown as a new Exception
                // with the method name; the finally block still disposes the searcher and the
                // collection.
                String errStr = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(String.Format("Failed to get the file servers : {0}",errStr));
                throw new Exception(errStr);
            }
            finally 
            {
                if (mgmtObjSearcher != null)
                {
                    mgmtObjSearcher.Dispose();
                }

                if (mgmtObjCollection != null)
                {
                    mgmtObjCollection.Dispose();
                }
            }

            Logging.LogCreate().Info(String.Format("Finished geting the file server info."));
            return fileServer;
        }

        /// <summary>
        /// For the given cluster, returns all file servers under all nodes of that cluster
        /// </summary>
        /// <param name="clusterName">Name of the cluster for which we want to get the file servers</param>
        /// <returns>List of all file servers for the given cluster</returns>
        public List<ClusterFileServer> GetFileServerByCluster(string clusterName)
        {
            // Finds the host that answers for the named cluster and lists every file-server group
            // through it, without filtering by owner node.
            try
            {
                //Get the cluster owner
                String clusterOwner = String.Empty;
                // A null or empty cluster name skips the owner lookup and goes straight to the
                // local fallback.
                if (clusterName != null && clusterName.Length > 0)
                {
                    clusterOwner = GetClusterOwner(clusterName);
                }

                if (clusterOwner == null || clusterOwner.Length == 0)
                {
                    // "." names the local computer in a WMI path, so the list is then read from
                    // \\.\root\mscluster. This also happens when GetClusterOwner finds no cluster
                    // of that name and returns null.
                    clusterOwner = ".";
                }
                // isByCluster true makes GetFileServersMain keep every returned group instead of
                // only those owned by the host.
                return GetFileServersMain(clusterOwner,true);
            }
            catch (Exception e)
            {
                String errStr = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(String.Format("Failed to get the file servers : {0}", errStr));
                throw new Exception(errStr);
            }
        }

        /// <summary>
        /// Returns a list of file servers under the cluster owned by the current node
        /// </summary>
        /// <param name="hostName">name of the host (node) on which file servers are to be obtained for logging purpose.</param>
        /// <returns>List of file servers under the owner of this cluster</returns>
        public List<ClusterFileServer> GetFileServers(string hostName )
        {
            // isByCluster false keeps only groups whose OwnerNode equals hostName ignoring case;
            // hostName is also the server in the namespace path that is queried.
            return GetFileServersMain(hostName, false);
        }

        # endregion

        # region query and helper methods

        /// <summary>
        /// Get the MSCluster_Cluster class from the MSCluster WMI namespace and fill the following 
        /// parameters on this object:
        ///     Name
        ///     Status - This property records the state of the cluster. Applications should handle changes to its value
        ///              to ensure full failover capability for the cluster.
        ///     AdminAccessPoint - This property records the means by which the cluster is administered.
        /// 
        /// Unfortunately, AdminAccessPoint does not exist in Windows 2012.  As such, this function will assume
        /// any exception is caused by this missing property.  Future versions of Microsoft Windows may also cause another
        /// issue when this property is removed in the future.
        /// </summary>
        internal void QueryClusterList()
        {
            // The list is assigned before the query, so even a failed or empty query leaves a
            // non-null cached list behind WmiClusterList.
            clusterList = new List<MSCluster>();
            // Runs on the shared scope; a null result means the scope was not connected or the
            // query failed, and is handled like an empty one.
            ManagementObjectCollection collection = QueryPropertyCollection("Select * from MSCluster_Cluster");
            if (collection != null && collection.Count != 0)
            {
                try
                {
                    foreach (ManagementObject listItem in collection)
                    {
                        MSCluster cl = new MSCluster();
                        cl.Name = listItem["Name"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Name"];
                        cl.Status = listItem["Status"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Status"];
                        try
                        {
                            // Any exception while reading or converting AdminAccessPoint is taken
                            // to mean that the property is unsupported, and AccessPointSupported
                            // is set to false; the cluster is still added.
                            cl.AdminAccessPoint = Convert.ToUInt32(listItem["AdminAccessPoint"]);
                        }
                        catch
                        {
                            String errStr = "AdminAcessPoint Property is not supported in MSCluster_Cluster for OS below 2012r2";
                            Logging.LogCreate().Warn(errStr);
                            cl.AccessPointSupported = false;
                        }
                        clusterList.Add(cl);
                        Logging.LogCreate().Info(String.Format("Found and added the following cluster: name = '{0}', status = '{1}'", cl.Name, cl.Status));

                        // Need to make sure users take note if the cluster is in a bad state
                        if (cl.Status != ClusterConstants.Cluster_Status_OK && cl.Status != ClusterConstants.NotAvailableStringConst)
                        {
                            // A status other than the OK constant is logged as a warning, unless
                            // the status was missing and set to NotAvailableStringConst.
                            Logging.LogCreate().Warn(String.Format("Cluster '{0}' was found to be in the {1} state. Check the Event Log for possible causes.", cl.Name, cl.Status));
                        }

                        // Only the first cluster that sees an empty LocalNodeName sets it;
                        // __SERVER is the WMI system property naming the computer that returned
                        // the instance.
                        if (LocalNodeName.Length <= 0)
                            LocalNodeName = (string)listItem["__SERVER"];
                    }
                }
                catch (Exception ex)
                {
                    // The clusters added before the failure stay in the cached list; the exception
                    // is rethrown with a new message.
                    String errMsg = "Unable to retrieve the list of clusters due to the following reason : " + ex.Message;
                    Logging.LogCreate().Error(errMsg);
                    throw new Exception(errMsg);
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to retrieve the list of clusters because the WMI query returned an invalid collection.");
            }
        }
        
        /// <summary>
        /// Reads clusterList directly, so WmiClusterList must have been read first. Only the first
        /// cluster decides the result: true when its access point is supported and AdminAccessPoint
        /// is 0. An empty list gives false.
        /// </summary>
        public bool IsIPLessDag()
        {
            // The return inside the loop body ends the method on the first element, so any later
            // clusters are never looked at.
            foreach (MSCluster cl in clusterList)  {
                return ((cl.AccessPointSupported == true) && (cl.AdminAccessPoint == 0));
            }
            return false;
        }
        /// <summary>
        /// Get the MSCluster_Node class from the MSCluster WMI namespace and fill the following
        /// parameters on this object:
        ///     MajorVersion
        ///     MinorVersion
        ///     Name
        ///     State
        /// </summary>
        internal void QueryClusterNodeList()
        {
            // Reads every MSCluster_Node instance into a node entry. A node with missing values is
            // still added, with the defaults below; any conversion error stops the query and is
            // rethrown.
            clusterNodeList = new List<MSClusterNode>();
            ManagementObjectCollection collection = QueryPropertyCollection("Select * from MSCluster_Node");
            if (collection != null && collection.Count != 0)
            {
                try
                {
                    foreach (ManagementObject listItem in collection)
                    {
                        MSClusterNode node = new MSClusterNode();
                        // Missing version fields fall back to 6, 0 and 0 for major, minor and
                        // build, so a version comparison never sees a null.
                        node.MajorVersion = listItem["MajorVersion"] == null ? 6 : Convert.ToUInt32(listItem["MajorVersion"]);
                        node.MinorVersion = listItem["MinorVersion"] == null ? 0 : Convert.ToUInt32(listItem["MinorVersion"]);
                        node.BuildNumber = listItem["BuildNumber"] == null ? 0 : Convert.ToUInt32(listItem["BuildNumber"]);
                        node.Name = listItem["Name"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Name"];
                        // A missing State is stored as uint.MaxValue cast to ClusterNodeState,
                        // which keeps it apart from any value WMI actually returned.
                        node.State = (ClusterNodeState)(listItem["State"] == null ? uint.MaxValue : Convert.ToUInt32(listItem["State"]));
                        clusterNodeList.Add(node);
                    }
                }
                catch (Exception ex)
                {
                    String errMsg = "Unable to retrieve the list of cluster nodes due to the following reason : " + ex.Message;
                    Logging.LogCreate().Error(errMsg);
                    throw new Exception(errMsg);
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to retrieve the list of cluster nodes because the WMI query returned an invalid collection.");
            }
        }

        /// <summary>
        /// Get the specified resource property value from the MSCluster_Resource class
        /// </summary>
        public string GetPropertyValue(string resourceName, string propertyname)
        {
            // Returns the ToString of one private property of the first resource whose name
            // matches, or an empty string when no resource matches or the query returned nothing.
            // A missing property or a null value throws, and is rethrown with the resource and
            // property names.
            List<string> resourcelist = new List<string>();

            // Lists every resource in the cluster and filters by name in code; the requested name
            // is never put into the WQL.
            ManagementObjectCollection collection = QueryPropertyCollection("Select * from  MSCluster_Resource");

            if (collection != null && collection.Count != 0)
            {
                try
                {
                    foreach (ManagementObject listItem in collection)
                    {
                        // Property values are read through Properties[...].Value; a resource whose
                        // Name is null throws here, and the catch ends the whole search.
                        string name = listItem.Properties["Name"].Value.ToString();
                        // CompareTo is a culture-sensitive comparison; a result of 0 is treated as
                        // the same name.
                        if (name.CompareTo(resourceName) == 0)
                        {
                            // PrivateProperties holds an embedded object with the
                            // resource-specific values; the named property is read from it by
                            // indexer.
                            ManagementBaseObject property = (ManagementBaseObject)listItem.Properties["PrivateProperties"].Value;
                            return property[propertyname].ToString();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The message names both the resource and the property to make the failed
                    // lookup easy to identify in the log.
                    String errMsg = "Unable to retrieve the cluster resource property of '" + resourceName + " - " + propertyname + "' for the following reason: "
                        + ex.Message;
                    Logging.LogCreate().Error(errMsg);
                    throw new Exception(errMsg);
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to retrieve the cluster resource because the WMI query returned an invalid collection.");
            }
            // Reached when no resource matched or the query result was null or empty; callers
            // cannot tell these cases apart from an empty property value.
            return "";
        }

        /// <summary>
        /// Sets the property value of an MSCluster_Resource resource, given the resource name and list of parameters
        /// </summary>
        public void SetPropertyValue(string resourceName, List<MSClusterParameters> parameterlist)
        {
            // Writes the given private properties into every resource named resourceName and
            // commits each write with Put. Parameters of type "string" are stored as given, "int"
            // values go through Int32.Parse, and any other type is ignored. A parse or write
            // failure is rethrown with the resource name.
            List<string> resourcelist = new List<string>();

            // All resources are listed and matched by name in code, as in GetPropertyValue.
            ManagementObjectCollection collection = QueryPropertyCollection("Select * from  MSCluster_Resource");

            if (collection != null && collection.Count != 0)
            {
                try
                {
                    foreach (ManagementObject listItem in collection)
                    {
                        string name = listItem.Properties["Name"].Value.ToString();
                        if (name.CompareTo(resourceName) == 0)
                        {
                            ManagementBaseObject property = (ManagementBaseObject)listItem.Properties["PrivateProperties"].Value;
                            foreach (MSClusterParameters item in parameterlist)
                            {
                                // Type names are compared exactly; "String" or "INT" fall through
                                // and are silently ignored.
                                if (item.Type.Equals("string"))
                                {
                                    property.Properties[item.Name].Value = item.Value;
                                }
                                else if (item.Type.Equals("int"))
                                {
                                    // Int32.Parse throws on text such as "12a" or on values
                                    // outside the int range, which ends the whole update through
                                    // the catch below; "300" becomes 300.
                                    int value = Int32.Parse(item.Value);
                                    property.Properties[item.Name].Value = value;
                                }
                            }
                            // The caller's list is emptied once the first matching resource has
                            // been updated, so any later resource with the same name gets no
                            // parameters, and the caller sees an empty list afterwards.
                            parameterlist.Clear();
                            // The changed embedded object is assigned back to the resource,
                            // because changing the copy held in property alone does not update the
                            // resource instance.
                            listItem.SetPropertyValue("PrivateProperties", property);
                            // Put sends the changed instance back to WMI; until then nothing has
                            // changed on the cluster.
                            listItem.Put();
                        }
                    }
                }
                catch (Exception ex)
                {
                    String errMsg = "Unable to set the cluster resource property of '" + resourceName + "' for the following reason: " 
                        + ex.Message;
                    Logging.LogCreate().Error(errMsg);
                    throw new Exception(errMsg);
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to set the cluster resource property because the WMI query returned an invalid collection.");
            }
        }

        /// <summary>
        /// Get the MSCluster_NetworkInterface class from the MSCluster WMI namespace and fill the following 
        /// parameters on this object:
        ///     Adapter
        ///     Address
        ///     DeviceID
        ///     Name
        ///     Network
        ///     AdapterId
        ///     Node
        /// </summary>
        internal void QueryClusterNetworkInterface()
        {
            // Reads every MSCluster_NetworkInterface instance. Text fields fall back to
            // NotAvailableStringConst, and the address arrays come either from the IPv4/IPv6
            // arrays or, in the other OS branch, from the single Address. Any failure is rethrown
            // and leaves the partly filled list cached.
            clusterNetworkInterfaceList = new List<MSClusterNetworkInterface>();
            // A null result means no connected scope or a failed query; the else branch below only
            // logs it, and the property returns the empty list.
            ManagementObjectCollection collection = QueryPropertyCollection("select * from MSCluster_NetworkInterface");
            if (collection != null && collection.Count != 0)
            {
                try
                {
                    foreach (ManagementObject listItem in collection)
                    {
                        MSClusterNetworkInterface networkInterface = new MSClusterNetworkInterface();
                        networkInterface.Adapter = listItem["Adapter"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Adapter"];
                        networkInterface.Address = listItem["Address"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Address"];
                        networkInterface.DeviceId = listItem["DeviceID"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["DeviceID"];
                        networkInterface.Name = listItem["Name"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Name"];
                        networkInterface.Network = listItem["Network"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Network"];
                        // In this branch the extra adapter, node and address-array properties are
                        // read; the else branch builds the arrays from Address alone.
                        if (OS.Version.Major >= 6 && OS.Version.Minor >= 0)
                        {
                            networkInterface.AdapterId = listItem["AdapterId"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["AdapterId"];
                            networkInterface.Node = listItem["Node"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Node"];
                            // A missing array becomes a one-element array holding
                            // NotAvailableStringConst instead of null, so consumers can index
                            // element 0 without a null check.
                            networkInterface.IPv4AddressArray = listItem["IPv4Addresses"] == null ? new string[] { ClusterConstants.NotAvailableStringConst } : (string[])listItem["IPv4Addresses"];
                            networkInterface.IPv6AddressArray = listItem["IPv6Addresses"] == null ? new string[] { ClusterConstants.NotAvailableStringConst } : (string[])listItem["IPv6Addresses"];
                        }
                        else
                        {
                            // The OS is Windows 2003 so the AdapterId, Node, IPv4Addresses, and IPv6Addresses, are not available to us
                            // https://msdn.microsoft.com/en-us/library/aa369488%28v=vs.85%29.aspx
                            networkInterface.IPv4AddressArray = new string[] { networkInterface.Address };
                            // In this branch the IPv6 list holds only the not-available marker,
                            // while the IPv4 list repeats the Address value read above.
                            networkInterface.IPv6AddressArray = new string[] { ClusterConstants.NotAvailableStringConst };
                            Logging.LogCreate().Debug("ClusterDataProvider.QueryClusterNetworkInterface() - Initializing new MSClusterNetworkInterface's IPv4AddressArray to its single Address property and the IPv6AddressArray to '<not available>'.");
                        }
                        clusterNetworkInterfaceList.Add(networkInterface);
                        Logging.LogCreate().Debug(String.Format("ClusterDataProvider.QueryClusterNetworkInterface() - Added MSClusterNetworkInterface '{0}' to our list", networkInterface.Name));
                    }
                }
                catch (Exception ex)
                {
                    String errMsg = "Unable to retrieve the cluster network interface for the following reason: " + ex.Message;
                    Logging.LogCreate().Error(errMsg);
                    throw new Exception(errMsg);
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to retrieve the cluster network interface because the WMI query returned an invalid collection.");
            }
        }

        /// <summary>
        /// Get the MSCluster_Network class from the MSCluster WMI namespace and fill the following 
        /// parameters on this object:
        ///     Name
        ///     Address
        ///     AddressMask
        ///     State
        ///     Role
        /// </summary>
        internal void QueryClusterNetwork()
        {
            // Reads every MSCluster_Network instance; missing scalar values get defaults, and the
            // address and prefix-length lists are filled only in the branch below. Errors are
            // rethrown and leave the list cached.
            clusterNetworkList = new List<MSClusterNetwork>();
            ManagementObjectCollection collection = QueryPropertyCollection("select * from MSCluster_Network");
            if (collection != null && collection.Count != 0)
            {
                try
                {
                    foreach (ManagementObject listItem in collection)
                    {
                        MSClusterNetwork cn = new MSClusterNetwork();
                        cn.Name = listItem["Name"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Name"];
                        cn.Address = listItem["Address"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Address"];
                        cn.AddressMask = listItem["AddressMask"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["AddressMask"];
                        // A missing State becomes uint.MaxValue before the cast, the same marker
                        // QueryClusterNodeList uses for nodes.
                        cn.State = (ClusterNetworkState)(listItem["State"] == null ? uint.MaxValue : Convert.ToUInt32(listItem["State"]));
                        // A missing Role becomes 0 before the cast to ClusterNetworkRole.
                        cn.Role = (ClusterNetworkRole)(listItem["Role"] == null ? 0 : Convert.ToInt32(listItem["Role"]));
                        if (OS.Version.Major >= 6 && OS.Version.Minor >= 0)
                        {
                            // Prefix lengths are appended to the lists already on the network
                            // object, while the address lists below are replaced by new lists.
                            string[] ipv4PrefLengths = listItem["Ipv4PrefixLengths"] == null ? null : (string[])listItem["Ipv4PrefixLengths"];
                            if (ipv4PrefLengths != null)
                            {
                                cn.Ipv4PrefixLengths.AddRange(ipv4PrefLengths);
                            }
                            
                            // A missing address array gives an empty list, not null; a value that
                            // is not a string array throws on the cast and ends the whole query.
                            cn.Ipv4Addresses = new List<string>(listItem["IPv4Addresses"] == null ? new string[0] : (string[])listItem["IPv4Addresses"]);
                            string[] ipv6PrefLengths = listItem["Ipv6PrefixLengths"] == null ? null : (string[])listItem["Ipv6PrefixLengths"];
                            if (ipv6PrefLengths != null)
                            {
                                cn.Ipv6PrefixLengths.AddRange(ipv6PrefLengths);
                            }

                            cn.Ipv6Addresses = new List<string>(listItem["IPv6Addresses"] == null ? new string[0] : (string[])listItem["IPv6Addresses"]);
                        }
                        else
                        {
                            // The OS is Windows 2003 so Ipv4PrefixLengths & Ipv6PrefixLengths are not available to us; https://msdn.microsoft.com/en-us/library/aa369694%28v=vs.85%29.aspx
                            Logging.LogCreate().Debug("ClusterDataProvider.QueryClusterNetwork() - The OS is Windows 2003 so the following MSCluster_Network are not available to us: Ipv4PrefixLengths & Ipv6PrefixLengths.");
                        }
                        clusterNetworkList.Add(cn);
                        Logging.LogCreate().Debug(String.Format("ClusterDataProvider.QueryClusterNetwork() - Added MSClusterNetwork '{0}' to our list", cn.Name));
                    }
                }
                catch (Exception ex)
                {
                    String errMsg = "Unable to retrieve the cluster network for the following reason: " + ex.Message;
                    Logging.LogCreate().Error(errMsg);
                    throw new Exception(errMsg);
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to retrieve the cluster network because the WMI query returned an invalid collection.");
            }
        }

        // http://msdn.microsoft.com/en-us/library/windows/desktop/aa364852(v=vs.85).aspx
        internal void QueryClusterCSV()
        {
            // When StorageType is CSV, reads each cluster shared volume with its name, volume name
            // and backup state, and looks up its owner node through an association query. A volume
            // with no associated node is left out. In any other storage type the method keeps an
            // empty list.
            clusterCsvList = new List<MSClusterCSV>();

            // Any other storage type leaves the list empty without contacting WMI, and that empty
            // list is cached.
            if (storageType == ClusterStorageType.CSV)
            {

                // Runs on the shared scope; a null or empty result is logged as an error, not
                // thrown.
                ManagementObjectCollection collection = QueryPropertyCollection("select * from MSCluster_ClusterSharedVolume");
                if (collection != null && collection.Count != 0)
                {
                    try
                    {
                        foreach (ManagementObject listItem in collection)
                        {

                            MSClusterCSV csv = new MSClusterCSV();
                            csv.Name = (string)listItem["Name"];
                            csv.VolumeName = (string)listItem["VolumeName"];
                            // BackupState is converted to UInt32 and then cast to int; a missing
                            // value converts to 0.
                            csv.BackupState = (int)Convert.ToUInt32(listItem["BackupState"]);
                            GetSeparator(csv.Name);
                            // The object path of the volume goes inside the braces, and
                            // ResultClass limits the associators to cluster nodes.
                            string query = "ASSOCIATORS OF {" + listItem.ToString() + "} where ResultClass=MSCluster_Node";
                            ManagementObjectCollection ownerCollection = QueryPropertyCollection(query);
                            // A volume is added only when at least one node comes back; the first
                            // node's name becomes OwnerNode.
                            if (ownerCollection != null && ownerCollection.Count != 0)
                            {
                                foreach (ManagementObject item in ownerCollection)
                                {
                                    // Only the first associated node is used; the break stops the
                                    // loop after it.
                                    csv.OwnerNode = (string)item["Name"];
                                    break;
                                }

                                // Added inside the owner check, so the result never contains a
                                // volume with no owner node.
                                clusterCsvList.Add(csv);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        String errMsg = "Unable to retrieve cluster shared volume information for the following reason: " + ex.Message;
                        Logging.LogCreate().Error(errMsg);
                        throw new Exception(errMsg);
                    }
                }
                else
                {
                    Logging.LogCreate().Error("Unable to retrieve the cluster shared volume information because the WMI query returned an invalid collection.");
                }
            }
        }

        /// <summary>
        /// Get the SQL server resource from the MSCluster WMI namespace and fill the following 
        /// parameters on this object:
        /// 
        ///     Name;
        ///     CurrentOwner;
        ///     ListenerDnsName;
        ///     ResourceNetworkName;
        ///     Nodes;
        ///     ShareDisks;
        ///     IsInUse;
        /// </summary>
        internal void QuerySqlGroup()
        {
            // For each resource of the queried type, finds its resource group, skips groups whose
            // State is not 0, and then classifies every associator of the group by its object
            // path. Network names, IP addresses, nodes, disks and agent-service resources feed the
            // MSSqlGroup. Any error is logged at Info level and ends the method, keeping the
            // groups added so far.
            sqlGroupList = new List<MSSqlGroup>();

            string query;
            try
            {
                // WQL accepts the double-quoted string literal used in this query.
                query = "SELECT * from MSCluster_Resource where type = \"SQL Server\"";
                ManagementObjectCollection collection = QueryPropertyCollection(query);
                Logging.LogCreate().Debug(String.Format("WMI query: {0}",query));

                // An empty result is logged as an error and returns the empty list;
                // WmiSqlGroupList will then query again on its next read.
                if ( collection == null || collection.Count == 0)
                {
                    Logging.LogCreate().Error("No MSCluster resource group found.");
                    return;
                }

                MSSqlGroup sql;
                ManagementObjectCollection ownerCollection;
                ManagementObject groupOwner;  
                bool isOnlineSql;
                List<string> collectionKeys;
                ManagementObjectCollection objectCollection;
                bool containsDiskResource, containsSqlService;
                List<string> containedProperties;
                foreach (ManagementBaseObject mgmtObj in collection)
                {
                    sql = new MSSqlGroup();
                    // Resources without a Name property cannot be reported and are skipped.
                    if( !PropertyContains(mgmtObj.Properties, "Name"))
                    {
                        Logging.LogCreate().Debug("Resource group without name property was skipped.");
                        continue;
                    }

                    // This first name is temporary: it is replaced by the group name below, and
                    // again by any group associator found in the classification loop.
                    sql.Name = (string)mgmtObj["Name"];
                    Logging.LogCreate().Debug(String.Format("Found resource group: {0}", sql.Name));
                    Logging.LogCreate().Debug(String.Format("New query system...."));
                    // Finds the resource group that contains this resource.
                    query = "ASSOCIATORS OF {" + mgmtObj.ToString() + "} where ResultClass=MSCluster_ResourceGroup";
                    ownerCollection = QueryPropertyCollection(query);
                    Logging.LogCreate().Debug(String.Format("Query for Group collection: {0}", query));
                    groupOwner = null;
                    if ( ownerCollection == null || ownerCollection.Count == 0)
                    {
                        Logging.LogCreate().Debug(String.Format("Resource Group {0} without associators was skipped", sql.Name));
                        continue;
                    }

                    isOnlineSql = false;
                    collectionKeys = new List<string>();
                    // Only the first group returned is examined, because both paths end in break.
                    // A State of 0, or no State property at all, counts as online; any other State
                    // skips the resource.
                    foreach (ManagementObject ownerGroupObject in ownerCollection)
                    {
                        groupOwner = ownerGroupObject;
                        // The names list filled by PropertyContains is not reused after this
                        // check.
                        if (PropertyContains(ownerGroupObject.Properties, "State", ref collectionKeys) && Convert.ToUInt32(ownerGroupObject["State"]) != 0)
                        {
                            Logging.LogCreate().Debug(String.Format("Skipping Cluster resouce '{0}', because it state is '{1}'", (string)ownerGroupObject["Name"], 
                                ((MSClusterGroupService.ResourceGroupCurrentState)Convert.ToUInt32(ownerGroupObject["State"])).ToString()));
                            break;
                        }

                        // Reached only for the first group and only when it passed the state
                        // check.
                        isOnlineSql = true;
                        break;
                    }
                    // Offline groups produce no entry at all, not even one marked as not in use.
                    if(!isOnlineSql)
                    {
                        continue;
                    }

                    // A group with a null or empty Name is skipped here, because its name becomes
                    // the key of the entry.
                    if(groupOwner == null || string.IsNullOrEmpty((string)groupOwner["Name"]))
                    {
                        Logging.LogCreate().Debug("Resource group without name property was skipped.");
                        continue;
                    }

                    sql.Name = (string)groupOwner["Name"];
                    Logging.LogCreate().Debug(String.Format("Found resource group: {0}", sql.Name));
                    Logging.LogCreate().Debug(String.Format("Group {0} was detected.", groupOwner != null ? groupOwner.ToString() : string.Empty));
                    // Without a ResultClass filter this returns every kind of associated object:
                    // resources, resource types, groups and nodes. The loop tells them apart by
                    // their object path.
                    query = "ASSOCIATORS OF {" + groupOwner.ToString() + "}";
                    objectCollection = QueryPropertyCollection(query);
                    Logging.LogCreate().Debug(String.Format("Query for collection: {0}", query));
                    if (objectCollection == null || objectCollection.Count == 0)
                    {
                        Logging.LogCreate().Debug(String.Format("Resource Group {0} without associators was skipped", sql.Name));
                        continue;
                    }
                    containsDiskResource = false;
                    containsSqlService = false;
                    // Flags are reset per group; each associator either returns early through
                    // continue or falls through to the disk handling at the end of the loop body.
                    foreach (ManagementObject mgmtObject in objectCollection)
                    {
                        containedProperties = new List<string>();
                        // ManagementObject.ToString gives the object path, whose class name is
                        // what the checks below look for.
                        string rawResource = mgmtObject == null ? string.Empty : mgmtObject.ToString();
                        // The names collected by PropertyContains let the Type lookup below avoid
                        // reading a property that does not exist.
                        string resourceName = PropertyContains(mgmtObject.Properties, "Name", ref containedProperties) ? mgmtObject["Name"].ToString() : string.Empty;
                        if (string.IsNullOrEmpty(resourceName))
                        {
                            continue;
                        }

                        // The trailing dot matters: MSCluster_ResourceType and
                        // MSCluster_ResourceGroup paths also contain the text MSCluster_Resource,
                        // but only resource instance paths contain MSCluster_Resource followed by
                        // a dot, so this branch must be tested first.
                        if (rawResource.Contains("MSCluster_Resource."))
                        {
                            string resourceType = containedProperties.Contains("Type") ? mgmtObject.GetPropertyValue("Type").ToString() : string.Empty;
                            Logging.LogCreate().Debug(String.Format("Detected MSCluster_Resource: {0} type: {1}", resourceName, resourceType));
                            // The disk flag is set here and consumed by the disk block at the end
                            // of the same iteration, so the disk details come from the resource
                            // that set it.
                            containsDiskResource = containsDiskResource || resourceType.Equals("Physical Disk");
                            // A resource whose name contains either service prefix marks the group
                            // as in use; the flag only ever changes from false to true within a
                            // group.
                            containsSqlService = containsSqlService || resourceName.Contains(ClusterConstants.clusterServiceResourcePrefix) || resourceName.Contains(ClusterConstants.oldClusterServiceResourcePrefix);
                            // A Network Name resource adds a listener and supplies the node list
                            // and the current owner. A later network name in the same group
                            // replaces the nodes and the owner.
                            if (resourceType.Equals("Network Name"))
                            {
                                sql.Listeners.Add(resourceName);
                                string currentOwner = string.Empty;
                                // GetNodesFromNetworkResource fills currentOwner through ref; when
                                // it finds no node it leaves the value empty, and empty is then
                                // stored.
                                sql.Nodes = GetNodesFromNetworkResource(mgmtObject, ref currentOwner);
                                sql.CurrentOwner = currentOwner;

                                // Get the DNS name - https://msdn.microsoft.com/en-us/library/cc761430%28v=ws.10%29.aspx
                                ManagementBaseObject privateProperties = (ManagementBaseObject)mgmtObject["PrivateProperties"];
                                // DnsName comes from the embedded PrivateProperties object; a
                                // resource without that object adds no DNS name.
                                if (privateProperties != null)
                                {
                                    string dnsName = (string)privateProperties["DnsName"];
                                    sql.ClusterGroupService.DnsNames.Add(dnsName);
                                    Logging.LogCreate().Debug(String.Format("{0} is Network Name and private props was detected {1}", mgmtObject.ToString(), dnsName));
                                }
                            }
                            // Get the IP Address - https://msdn.microsoft.com/en-us/library/cc761428%28v=ws.10%29.aspx
                            if (resourceType.Equals("IP Address", StringComparison.InvariantCultureIgnoreCase) || resourceType.Equals("IPv6 Address", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Both IPv4 and IPv6 address resources, matched ignoring case, add
                                // their Address private property to the group's address list.
                                ManagementBaseObject privateProperties = (ManagementBaseObject)mgmtObject["PrivateProperties"];
                                if (privateProperties != null)
                                {
                                    string ipAddress = (string)privateProperties["Address"];
                                    sql.ClusterGroupService.IpAddresses.Add(ipAddress);
                                    Logging.LogCreate().Debug(String.Format("{0} is IP Address and private props was detected {1}", mgmtObject.ToString(), ipAddress));
                                }
                            }
                        }
                        else if(rawResource.Contains("MSCluster_ResourceType"))
                        {
                            Logging.LogCreate().Debug(String.Format("Detected MSCluster_ResourceType: {0}", resourceName));
                        }
                        else if(rawResource.Contains("MSCluster_ResourceGroup"))
                        {
                            // A group associator replaces the name taken from the owner group
                            // earlier.
                            sql.Name = resourceName;
                            Logging.LogCreate().Debug(String.Format("Detected MSCluster_ResourceGroup: {0}", resourceName));
                        }
                        else if (rawResource.Contains("MSCluster_Node"))
                        {
                            // AddNode's result decides the role: when it returns false, the node
                            // is taken as the current owner.
                            if(sql.AddNode(resourceName))
                            {
                                Logging.LogCreate().Debug(String.Format("Added preferred Node: {0}", resourceName));
                            }
                            else
                            {
                                Logging.LogCreate().Debug(String.Format("Current Owner: {0}", resourceName));
                                // This can replace the owner already set from a network-name
                                // resource, depending on which associator comes later.
                                sql.CurrentOwner = resourceName;
                            }
                        }
                        else
                        {
                            // Associators of any other class are skipped before the disk block.
                            Logging.LogCreate().Debug(String.Format("Detected unmanaged resource: {0}", resourceName));
                            continue;
                        }
                        
                        // The resource that set the flag is turned into a ShareDisk here; the flag
                        // is cleared at the end of this block.
                        if(containsDiskResource)
                        {
                            ShareDisk disk = new ShareDisk();
                            disk.Name = resourceName;
                            // When OS.Version.Major is below 6, the drive letter comes from the
                            // MountVolumeInfo private property; a read failure or an empty result
                            // skips this resource.
                            if(OS.Version.Major < 6)
                            {
                                string driveLetter = string.Empty;
                                try
                                {
                                    ManagementBaseObject privateProperties = (ManagementBaseObject)mgmtObject.GetPropertyValue("PrivateProperties");
                                    byte[] rawDrive = (byte[])privateProperties.GetPropertyValue("MountVolumeInfo");
                                    if(rawDrive.Length >= 32)
                                    {
                                        driveLetter = Convert.ToChar(rawDrive[29]).ToString();
                                    }
                                }
                                catch(Exception e)
                                {
                                    Logging.LogCreate().Error(string.Format("Getting value from 'MountVolumeInfo' Private property failed. {0}", e.Message));
                                    continue;
                                }

                                if (string.IsNullOrEmpty(driveLetter))
                                {
                                    Logging.LogCreate().Debug(String.Format("Resolving driver device letter from private properties 'MountVolumeInfo' of {0} failed.", disk.Name));
                                    continue;
                                }
                                Logging.LogCreate().Debug(String.Format("Drive letter found from private Properties 'MountVolumeInfo' and is: {0}", driveLetter));
                                // A colon is appended, so a letter such as E is stored as E:.
                                disk.DriveLetter = driveLetter + ":";
                            }
                            else
                            {
                                // The ShareDisk built by GetPathOfResource replaces the one
                                // created above, including its Name.
                                disk = GetPathOfResource(rawResource);
                            }

                            // Only disks with a drive or mount path are kept; a path that still
                            // begins with \\?\Volume means no mount point was found.
                            if (!string.IsNullOrEmpty(disk.DriveLetter) && !disk.DriveLetter.StartsWith(@"\\?\Volume"))
                            {
                                Logging.LogCreate().Debug(String.Format("Next disk {0} was added.", disk.DriveLetter));
                                sql.AddShareDisk(disk);
                            }
                            else
                            {
                                Logging.LogCreate().Debug(String.Format("Disk was skipped because of missing letter."));
                            }

                            // Reset after use, so the next non-disk resource does not reach this
                            // block.
                            containsDiskResource = false;
                            Logging.LogCreate().Debug(string.Format("Successfully get disk info: {0}", disk.ToString()));
                        }
                    }

                    // IsInUse reflects whether any resource name in the group contained one of the
                    // service prefixes.
                    sql.IsInUse = containsSqlService;
                    sqlGroupList.Add(sql);
                }
            }
            catch (Exception e)
            {
                // Every failure, including a missing property deep in the loop, ends the query at
                // Info level; groups already added stay in the list.
                Logging.LogCreate().Info("Query for sql group failed with error: " + e.Message);
                return;
            }
        }

        /// <summary>
        /// Return the disk path used in given cluster resource
        /// We need to target CIMV2 namespace to find this partition information for given volume,
        /// as volume information is not stored in msCluster namespace
        ///    
        ///    NOTE: We need to search for the metadata drive letter as well as the mount point in order to do this.
        ///    
        /// </summary>
        /// <param name="rawClusterResource">Cluster resource or group which related with disk resource</param>
        /// <returns>Mapping class contains drive metadata</returns>
        private ShareDisk GetPathOfResource(String rawClusterResource)
        {
            // Follows resource to MSCluster_Disk to MSCluster_DiskPartition. The first partition
            // whose path is not a \\?\Volume path is used as it is; for volume paths the mount
            // point is looked up through Win32_Volume by serial number, and a partition with no
            // mount point is passed over. The returned disk always has an empty Name, and its
            // DriveLetter may stay empty or stay a volume path.
            ShareDisk disk = new ShareDisk();
            disk.Name = string.Empty;
            // rawClusterResource must be a WMI object path, because it is put inside the braces of
            // the ASSOCIATORS OF query.
            String query = "ASSOCIATORS OF {" + rawClusterResource + "} where ResultClass=MSCluster_Disk";
            ManagementObjectCollection collection = QueryPropertyCollection(query);
            // Returns an empty ShareDisk when the resource has no disk associator, and the caller
            // then drops it for having no drive letter.
            if (collection == null || collection.Count == 0)
            {
                Logging.LogCreate().Debug(string.Format("Resource {0} without associators was skipped.", disk.Name));
                return disk;
            }

            // id keeps the disk's object path, used as the target of the partition query, while
            // disk.ID keeps the ID property value.
            string id = string.Empty;
            foreach (ManagementBaseObject item in collection)
            {
                disk.ID = item["ID"] == null? string.Empty : (string)item["ID"];
                // Only the first disk associator is used; the break stops after it.
                id = item.ToString();
                Logging.LogCreate().Debug(String.Format("Get ID: \"{0}\" of disk: \"{1}\" by query: {2}", disk.ID, disk.Name, query));
                break;
            }
            // Without an ID the partition lookup is skipped and a disk with no drive letter is
            // returned.
            if (string.IsNullOrEmpty(disk.ID))
            {
                Logging.LogCreate().Info(string.Format("ID query(\"{0}\") for disk {1} was unsuccessfull.", query, disk.Name));
                return disk;
            }

            //query partition path to check if disk is in use
            query = "ASSOCIATORS OF {" + id + "} where ResultClass=MSCluster_DiskPartition";
            // Reuses collection for the partition query, which runs on the shared scope through
            // QueryPropertyCollection.
            collection = QueryPropertyCollection(query);
            if (collection == null || collection.Count == 0)
            {
                Logging.LogCreate().Debug(String.Format("MSCluster_DiskPartition resource {0} without associators was skipped.", disk.ID));
                return disk;
            }

            // For example, partitions with paths \\?\Volume{...} and E: in that order: the first
            // has no mount point and is passed over, then E: is used and ends the loop.
            foreach (ManagementBaseObject item in collection)
            {
                // A partition without a Path property gets an empty string, which does not contain
                // the volume prefix, so the loop stops at it.
                disk.DriveLetter = PropertyContains(item.Properties, "Path") ? item["Path"].ToString() : string.Empty;
                Logging.LogCreate().Debug(String.Format("Partition detected: '{0}' rawDiskId '{1}'", disk.DriveLetter, id.ToString()));
                // A regular path, such as a drive letter, is used directly.
                if (!disk.DriveLetter.Contains(@"\\?\Volume"))
                {
                    break;
                }

                // The (UInt32) cast unboxes SerialNumber; a missing or differently typed value
                // throws here, and the caller's catch handles it.
                string  mountPoint = SearchForMount((UInt32)item["SerialNumber"]);

                // If the path of the volume if empty, we should move on to the next volume
                if (string.IsNullOrEmpty(mountPoint))
                {
                     // An empty mount point moves on to the next partition; if no partition
                     // resolves, DriveLetter keeps the last volume path it read.
                     Logging.LogCreate().Debug("Skips drive with empty path.");
                     continue;
                }

                // The Win32_Volume Name, a drive root or a folder mount path, replaces the volume
                // path.
                disk.DriveLetter = mountPoint;
                Logging.LogCreate().Debug(String.Format("Search of disk letter return next string {0}", disk.DriveLetter));


                break;
            }

            // Only logged; the disk is returned either way, and callers decide from DriveLetter
            // whether to keep it.
            if (string.IsNullOrEmpty(disk.DriveLetter))
            {
                Logging.LogCreate().Info(string.Format("Query (\"{0}\") for partition path failed.", query));
            }
            Logging.LogCreate().Debug(String.Format("EXIT {0}", MethodBase.GetCurrentMethod().Name));
            return disk;
        }

        ///<summary>
        /// Try to resolve current owner of Cluster Resource including resources from Network Name Resource Group.
        /// Because of missing information(missing propertie or associatior) no node could be found.
        /// </summary>
        /// <param name="clusterResource">Resource</param>
        /// <returns>Node name on which resource is running or empty string when no owner detected</returns>
        private string GetCurrentNode(ManagementObject clusterResource)
        {
            // Returns the node name taken from the first MSCluster_NodeToActiveResource
            // relationship that has a GroupComponent, or an empty string when there is none.
            string targetNode = string.Empty;
            // GetRelationships returns the association instances themselves, not the related
            // nodes, so the node is read from their GroupComponent reference.
            ManagementObjectCollection relatedObjects = clusterResource.GetRelationships("MSCluster_NodeToActiveResource");
            if (relatedObjects == null || relatedObjects.Count == 0)
            {
                Logging.LogCreate().Debug("Search for collection of nodes failed.");
                targetNode = string.Empty;
            }

            // The first relationship with a GroupComponent decides; any further relationships are
            // ignored.
            foreach (ManagementObject nodeWithResource in relatedObjects)
            {
                Logging.LogCreate().Debug(string.Format("Possible current owner '{0}'", nodeWithResource.ToString()));
                // Relationships without a GroupComponent property are skipped.
                if (PropertyContains(nodeWithResource.Properties, "GroupComponent"))
                {
                    Logging.LogCreate().Debug(string.Format("Current owner '{0}' before parsing.", nodeWithResource.ToString()));
                    // GroupComponent holds a node reference path such as
                    // \\HOST\root\mscluster:MSCluster_Node.Name="NODE1".
                    targetNode = nodeWithResource["GroupComponent"].ToString();
                    // Splitting on '=' and taking the second part gives "NODE1" with its quotes,
                    // and Trim('"') removes them, so NODE1 is returned.
                    targetNode = targetNode.Split('=')[1].Trim('\"');
                    Logging.LogCreate().Debug(string.Format("Current owner '{0}' was added", targetNode));
                    break;
                }
            }

            return targetNode;
        }

        /// <summary>
        /// Return nodes in Network Name cluster resource collection
        /// </summary>
        /// <param name="networkResource">Network Name type of resource</param>
        /// <param name="currentOwner">Node on which resource is running or empty string if no node found.</param>
        /// <returns>List of nodes or empty list</returns>
        private List<string> GetNodesFromNetworkResource(ManagementObject networkResource, ref string currentOwner)
        {
            // Returns the distinct names of the nodes related to a Network Name resource, and sets
            // currentOwner through GetCurrentNode. When no node is related, the list is empty and
            // currentOwner keeps the value the caller passed in.
            Logging.LogCreate().Debug(string.Format("GetNodesFromNetworkResource({0})", networkResource.ToString()));
            List<string> targetNodes = new List<string>();

            // GetRelated with a class name returns the related MSCluster_Node objects themselves.
            ManagementObjectCollection relatedObjects = networkResource.GetRelated("MSCluster_Node");
            // Returns before GetCurrentNode is called, so the caller's currentOwner value is not
            // changed in this case.
            if (relatedObjects == null || relatedObjects.Count == 0)
            {
                Logging.LogCreate().Debug("Search for collection of nodes failed.");
                return targetNodes;
            }

            string name;
            // Node names keep the order in which WMI returns them; names that are null or empty
            // are skipped.
            foreach (ManagementObject node in relatedObjects)
            {
                name = node["Name"] == null ? string.Empty : node["Name"].ToString();
                if (string.IsNullOrEmpty(name))
                {
                    Logging.LogCreate().Debug("Failed to resolve node name.");
                    continue;
                }
                // The duplicate check is case-sensitive, so NODE1 and node1 would both be kept.
                if(!targetNodes.Contains(name))
                {
                    targetNodes.Add(name);
                    Logging.LogCreate().Debug(string.Format("Added possible owner: {0}", name));
                }
            }

            // The owner is looked up only after at least one related node was found.
            currentOwner = GetCurrentNode(networkResource);

            return targetNodes;
        }

        /// <summary>
        /// Search for Win32_Volume class to locate mount point of drive letter
        /// </summary>
        /// <param name="serialNumber">Serial number of mount point</param>
        /// <returns>Mount point as a one letter string </returns>
        private string SearchForMount(UInt32 serialNumber)
        {
            // Looks up the Win32_Volume whose SerialNumber matches and returns its Name, the drive
            // root or folder path it is mounted at. It returns an empty string when no volume
            // matches or when any error occurs; errors are only logged at Debug level.
            Logging.LogCreate().Debug(string.Format("Detected volume, search for mount point..."));
            // SerialNumber is numeric, so the value is put into the WQL without quotes.
            string query = string.Format("SELECT * FROM Win32_Volume where SerialNumber = {0}", serialNumber);
            ObjectQuery volumeQuery = new ObjectQuery(query);
            string mountPoint = string.Empty;

            try
            {
                Logging.LogCreate().Debug("Start connecting with root\\CIMV2 namespace");
                // Uses a local scope for root\CIMV2, so the shared mscluster scope is left
                // untouched by this lookup.
                ManagementScope cimScope = GetWmiConnection("root\\CIMV2");
                if (cimScope == null)
                {
                    throw new Exception("Failed to connect with the namespace root\\CIMV2");
                }
                Logging.LogCreate().Debug("Successfully connected with the namespace root\\CIMV2.");
                Logging.LogCreate().Debug((String.Format("Start executing the query {0}", query)));
                // Runs on the CIMV2 scope, not through QueryPropertyCollection, which always uses
                // the shared mscluster scope.
                ManagementObjectSearcher volumeSearcher = new ManagementObjectSearcher(cimScope, volumeQuery);
                ManagementObjectCollection volumes = volumeSearcher.Get();
                foreach (ManagementObject volume in volumes)
                {
                    
                    // Only the first matching volume is used; the break ends the loop.
                    mountPoint = volume.GetPropertyValue("Name").ToString();
                    Logging.LogCreate().Debug(string.Format("Get mount '{0}' point of disk '{1}'", mountPoint, serialNumber));
                    break;
                }
                Logging.LogCreate().Debug((String.Format("Finished executing the query.")));
            }
            catch (Exception e)
            {
                // Failures are logged at Debug level and reported to the caller only as an empty
                // mount point.
                string errMsg = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Debug(errMsg);
            }

            return mountPoint;
        }

        /// <summary>
        /// Query for availability group
        /// </summary>
        internal void QueryAvailabilityGroup()
        {
            // For each availability-group resource, walks its associators. A Network Name gives
            // the listener, a derived name, the nodes, the current owner and whether an
            // agent-service resource sits next to it. A resource group with State 0 marks the
            // availability group online and supplies DNS names and addresses. Only online groups
            // with a current owner are added, and errors are logged at Info level and swallowed.
            availabilityGroupList = new List<MSAvailabilityGroup>();

            string query;
            try
            {
                // The type is given as a double-quoted WQL literal, the same style QuerySqlGroup
                // uses.
                query = "Select * from  MSCluster_Resource where Type=\"SQL Server Availability Group\"";
                ManagementObjectCollection resourceCollection = QueryPropertyCollection(query);
                Logging.LogCreate().Debug(String.Format("WMI query: {0}", query));

                // An empty result returns the empty list, which WmiAvailabilityGroupList will
                // query again on its next read.
                if (resourceCollection == null || resourceCollection.Count == 0)
                {
                    Logging.LogCreate().Error("No Availability Group available");
                    return;
                }

                MSAvailabilityGroup availabilityGroup;
                ManagementObjectCollection associatorsCollection;
                bool isOnline;
                List<string> containedProperties;
                string resourceName, resourceType;
                ManagementObjectCollection groupResources;

                // A new MSAvailabilityGroup is built for each resource; its Name stays empty until
                // a Network Name associator is found.
                foreach (ManagementObject rawGroup in resourceCollection)
                {
                    availabilityGroup = new MSAvailabilityGroup();
                    // Only the presence of the Name property is checked; its value is not read
                    // here.
                    if (!PropertyContains(rawGroup.Properties, "Name"))
                    {
                        Logging.LogCreate().Debug("Resource group without name property was skipped.");
                        continue;
                    }

                    // No ResultClass filter, so resources and the owning resource group both come
                    // back and are told apart below.
                    query = "ASSOCIATORS OF {" + rawGroup.ToString() + "}";
                    Logging.LogCreate().Debug(String.Format("WMI query: {0}", query));
                    associatorsCollection = QueryPropertyCollection(query);
                    // A resource with no associators cannot be online or have an owner, so it is
                    // skipped.
                    if (associatorsCollection == null || associatorsCollection.Count == 0)
                    {
                        Logging.LogCreate().Debug(String.Format("MSCluster_Resource {0} without associattors was skipped.", availabilityGroup.Name));
                        continue;
                    }

                    // ownerGroupName keeps the object path of the first network-name resource
                    // seen; it is the target of the service-resource query below.
                    string ownerGroupName = string.Empty;
                    isOnline = false;
                    // Each associator is handled as either a Network Name resource or a resource
                    // group; anything else falls through and is ignored.
                    foreach (ManagementObject associatorMgmtObj in associatorsCollection)
                    {
                        containedProperties = new List<string>();
                        // The names collected here are used again for the group test below, to
                        // check for State and Name before reading them.
                        resourceType = PropertyContains(associatorMgmtObj.Properties, "Type", ref containedProperties) ? associatorMgmtObj["Type"].ToString() : string.Empty;

                        Logging.LogCreate().Debug(String.Format("Detected MSCluster_Resource: '{0}' type:'{1}'", availabilityGroup.Name, resourceType));
                        // Network Name handling always ends with continue, so a network-name
                        // resource never reaches the group test below.
                        if (!String.IsNullOrEmpty(resourceType) && resourceType.Equals("Network Name"))
                        {
                            // The network-name resource name is the base from which the displayed
                            // group name is derived.
                            availabilityGroup.ResourceNetworkName = (string)associatorMgmtObj["Name"];
                            if (!string.IsNullOrEmpty(availabilityGroup.ResourceNetworkName))
                            {
                                // The DNS name comes from the availability-group resource itself,
                                // not from this associator.
                                string dnsName = GetDNSNameFromClusterResource(rawGroup);
                                // Removes the DNS name plus one separator character from the end.
                                // For example, with ResourceNetworkName AG1_LIS (length 7) and
                                // dnsName LIS (length 3), 7 - 3 - 1 = 3 > 0, so the name becomes
                                // AG1; when the difference is 0 or less the whole network name is
                                // used.
                                availabilityGroup.Name = (availabilityGroup.ResourceNetworkName.Length - dnsName.Length -1 ) > 0 ? 
                                    availabilityGroup.ResourceNetworkName.Substring(0, availabilityGroup.ResourceNetworkName.Length - dnsName.Length - 1) : availabilityGroup.ResourceNetworkName;
                                availabilityGroup.Listeners.Add(dnsName);
                                // Only the first network name's path is kept; later ones do not
                                // change it.
                                ownerGroupName = string.IsNullOrEmpty(ownerGroupName) ? associatorMgmtObj.ToString() : ownerGroupName;

                                string currentOwner = string.Empty;
                                // The node list is replaced each time a network name is handled,
                                // and the owner is set only when one was found.
                                availabilityGroup.Nodes = GetNodesFromNetworkResource(associatorMgmtObj, ref currentOwner);
                                // Without a current owner this network name is skipped; the group
                                // can still be added if a later network name supplies one.
                                if (string.IsNullOrEmpty(currentOwner))
                                {
                                    Logging.LogCreate().Debug(String.Format("Skipp Network Name '{0}' type resource, because current owner could not be found.", availabilityGroup.Name));
                                    continue;
                                }
                                availabilityGroup.CurrentOwner = currentOwner;

                                Logging.LogCreate().Info(String.Format("Found availability group: {0} with listener: {1}", availabilityGroup.Name, availabilityGroup.ResourceNetworkName));
                                // Lists the resources next to the network-name resource to find
                                // out whether an agent-service resource is already registered.
                                query = "ASSOCIATORS OF {" + ownerGroupName + "} where ResultClass=MSCluster_Resource";
                                Logging.LogCreate().Debug(String.Format("WMI query: {0}", query));
                                groupResources = QueryPropertyCollection(query);
                                if (groupResources == null || groupResources.Count == 0)
                                {
                                    Logging.LogCreate().Debug(String.Format("MSCluster_Resource {0} without associators was skipped.", availabilityGroup.ResourceNetworkName));
                                    continue;
                                }
                                // The first resource whose name contains either service prefix
                                // sets ResourceName and IsInUse and ends the search.
                                foreach (ManagementBaseObject item in groupResources)
                                {
                                    resourceName = item["Name"] == null ? string.Empty : item["Name"].ToString();
                                    Logging.LogCreate().Debug(String.Format("Found resource: {0}", resourceName));
                                    if (string.IsNullOrEmpty(resourceName))
                                    {
                                        continue;
                                    }

                                    // Matching uses substring tests, so any name that contains a
                                    // prefix counts.
                                    if (resourceName.Contains(ClusterConstants.clusterServiceResourcePrefix) || resourceName.Contains(ClusterConstants.oldClusterServiceResourcePrefix))
                                    {
                                        availabilityGroup.ResourceName = resourceName;
                                        Logging.LogCreate().Info(String.Format("Found already registered group {0}, {1}", availabilityGroup.Name, availabilityGroup.ResourceName));
                                        availabilityGroup.IsInUse = true;
                                        break;
                                    }
                                }
                                // The network-name handling is complete; the outer loop moves on
                                // to the next associator.
                                continue;
                            }

                            // Reached when the network-name resource had an empty Name.
                            Logging.LogCreate().Info(String.Format("Could not resolve Network Name."));
                            continue;
                        }

                        // Only resource groups that expose a State property are considered;
                        // ClusterGroup is set even when the group turns out to be offline.
                        if (((string)associatorMgmtObj["__CLASS"]).Equals("MSCluster_ResourceGroup", StringComparison.InvariantCultureIgnoreCase) && containedProperties.Contains("State"))
                        {
                            availabilityGroup.ClusterGroup = containedProperties.Contains("Name") ? (string)associatorMgmtObj["Name"] : string.Empty;
                            Logging.LogCreate().Debug(String.Format("Cluster Group set to: {0} in {1}", availabilityGroup.ClusterGroup, MethodBase.GetCurrentMethod().Name));
                            // State 0 is the only value treated as online; any other value is
                            // logged with its ResourceGroupCurrentState name and skipped.
                            if (Convert.ToInt32(associatorMgmtObj["State"]) == 0)
                            {
                                isOnline = true;
                                string groupOwnerName = string.Empty;
                                ManagementObject groupOwnerObj = null;
                                // Used here for its side effect: the group's DNS names and IP
                                // addresses are added to ClusterGroupService, and the returned DNS
                                // name and the group outputs are discarded.
                                GetFromClusterResource(associatorMgmtObj, ref groupOwnerName, ref groupOwnerObj, ref availabilityGroup.ClusterGroupService);
                                continue;
                            }

                            Logging.LogCreate().Debug(String.Format("Skipping Cluster resouce '{0}', because it state is '{1}'", (string)associatorMgmtObj["Name"], 
                                ((MSClusterGroupService.ResourceGroupCurrentState)Convert.ToUInt32(associatorMgmtObj["State"])).ToString()));
                            // An offline group leaves isOnline false unless another online group
                            // associator appears later.
                            continue;
                        }
                    }

                    // Groups whose resource group was never seen online are dropped.
                    if (!isOnline)
                    {
                        Logging.LogCreate().Debug(string.Format("Skip '{0}', because it is not online", availabilityGroup.Name));
                        continue;
                    }
                    // A missing listener is only logged; it does not keep the group out of the
                    // list.
                    if (availabilityGroup.Listeners.Count == 0 || string.IsNullOrEmpty(availabilityGroup.Listeners[0]))
                    {
                        Logging.LogCreate().Debug(String.Format("Cluster availability group {0}, resource without listener name property was detected.", availabilityGroup.Name));
                    }
                    // The current owner, set from a network name, is required; without it the
                    // group is not added.
                    if (string.IsNullOrEmpty(availabilityGroup.CurrentOwner))
                    {
                        Logging.LogCreate().Debug(string.Format("Skip because current owner was not detected."));
                        continue;
                    }

                    availabilityGroupList.Add(availabilityGroup);
                }
            }
            catch (Exception e)
            {
                // Logged at Info level and swallowed, so callers see only the groups added before
                // the failure.
                Logging.LogCreate().Info("Query for sql availability group failed with error: " + e.Message);
            }
        }

        /// <summary>
        /// Query for sharepoint group
        /// </summary>
        internal void QuerySharepointGroup()
        {
            // Goes through every online resource group (State 0 or no State) and classifies its
            // resource associators. Groups with a resource whose Type is the queried database type
            // are kept, together with their disks and mount points, listeners, nodes, owner, IP
            // addresses and whether an agent-service resource is present. Errors are logged at
            // Info level and swallowed.
            sharepointGroupList = new List<MSSharepointGroup>();
            try
            {
                // All resource groups are read; groups are kept or dropped by what their resources
                // contain, not by a query filter.
                ManagementObjectCollection collection = QueryPropertyCollection("SELECT * from MSCluster_ResourceGroup");
                if (collection == null || collection.Count == 0)
                {
                    Logging.LogCreate().Error("No SharePoint Group available");
                    return;
                }

                List<string> collectionKeys;
                MSSharepointGroup sharepointGroup;
                string query;
                ManagementObjectCollection groupResourceCollection;
                bool containsSqlService, containsDiskResource, containsSharepointService, containsNetworkNameResource;
                ManagementObjectCollection disks;
                ManagementObjectCollection partitions;
                string path;
                string mountPoint;
                string currentOwner;
                // collectionKeys is created fresh per group, because PropertyContains appends to
                // the list it is given.
                foreach (ManagementBaseObject mgmtObj in collection)
                {
                    collectionKeys = new List<string>();
                    // The property names collected here are reused for the State check below.
                    if (!PropertyContains(mgmtObj.Properties, "Name", ref collectionKeys))
                    {
                        Logging.LogCreate().Debug("Skipped resource group whithout name property.");
                        continue;
                    }
                    sharepointGroup = new MSSharepointGroup();
                    sharepointGroup.Name = (string)mgmtObj["Name"];
                    Logging.LogCreate().Debug(String.Format("Found resource group: {0}", sharepointGroup.Name));

                    // A group without a State property is treated as online.
                    if (collectionKeys.Contains("State") && Convert.ToUInt32(mgmtObj["State"]) != 0)
                    {
                        Logging.LogCreate().Debug(String.Format("Skipping Cluster resouce '{0}', because is not online '{1}'", sharepointGroup.Name, Convert.ToUInt32(mgmtObj["State"])));
                        continue;
                    }

                    // Unfiltered associators of the group: resources and other associated objects,
                    // told apart by their object path below.
                    query = "ASSOCIATORS OF {" + mgmtObj.ToString() + "}";
                    groupResourceCollection = QueryPropertyCollection(query);
                    if (groupResourceCollection == null || groupResourceCollection.Count == 0)
                    {
                        Logging.LogCreate().Info(String.Format("Query of collection {0} failed.", query));
                        continue;
                    }
                    Logging.LogCreate().Debug(String.Format("Query for collection: {0}", query));

                    // The flags are reset per group; the disk, network-name and service flags are
                    // also cleared as soon as they are used.
                    containsSqlService = false;
                    containsDiskResource = false;
                    containsSharepointService = false;
                    containsNetworkNameResource = false;

                    // Each resource can add a disk, a listener or the in-use mark to the group;
                    // the final decision to keep the group comes after the loop.
                    foreach (ManagementObject resourceObj in groupResourceCollection)
                    {
                        // The object path is used both for the class test and as the target of the
                        // disk query.
                        string rawResource = resourceObj.ToString();
                        string resourceName = (string)resourceObj["Name"];
                        if(string.IsNullOrEmpty(resourceName))
                        {
                            Logging.LogCreate().Debug("Skipped resource without name property.");
                            continue;
                        }

                        // Associators whose path does not contain the resource class name are
                        // skipped before the disk and listener blocks.
                        if (rawResource.Contains("MSCluster_Resource"))
                        {
                            string resourceType = (string)resourceObj["Type"];
                            Logging.LogCreate().Debug(String.Format("Detected MSCluster_Resource: {0} type: {1}", resourceName, resourceType));
                            // The flags only turn true within a group; the disk, network-name and
                            // service flags are cleared again by their blocks below, and the
                            // database-type flag is read after the loop.
                            containsSqlService = containsSqlService || resourceType.Equals("SQL Server");
                            containsDiskResource = containsDiskResource || resourceType.Equals("Physical Disk");
                            containsSharepointService = containsSharepointService || resourceName.Contains(ClusterConstants.clusterServiceResourcePrefix) || resourceName.Contains(ClusterConstants.oldClusterServiceResourcePrefix);
                            containsNetworkNameResource = containsNetworkNameResource || resourceType.Equals("Network Name");
                            // Get the IP Address - https://msdn.microsoft.com/en-us/library/cc761428%28v=ws.10%29.aspx
                            if (resourceType.Equals("IP Address", StringComparison.InvariantCultureIgnoreCase) || resourceType.Equals("IPv6 Address", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // IPv4 and IPv6 address resources, matched ignoring case, add
                                // their Address private property to the group's address list.
                                ManagementBaseObject privateProperties = (ManagementBaseObject)resourceObj["PrivateProperties"];
                                if (privateProperties != null)
                                {
                                    string ipAddress = (string)privateProperties["Address"];
                                    sharepointGroup.ClusterGroupService.IpAddresses.Add(ipAddress);
                                    Logging.LogCreate().Debug(String.Format("{0} is IP Address and private props was detected {1}", resourceObj.ToString(), ipAddress));
                                }
                            }
                        }
                        else
                        { 
                            Logging.LogCreate().Debug(String.Format("Detected unmanaged resource: {0}", resourceName));
                            continue;
                        }

                        // A disk resource is resolved right away: resource, then MSCluster_Disk,
                        // then every partition. Unlike GetPathOfResource, every partition's path
                        // or mount point is collected in DriveLetters.
                        if (containsDiskResource)
                        {
                            // Cleared before any of the continues below, so a failed disk lookup
                            // cannot carry the flag over to the next resource.
                            containsDiskResource = false;
                            ShareDisk disk = new ShareDisk();
                            disk.Name = resourceName;

                            // ResultClass limits the associators to the disk object behind this
                            // disk resource.
                            query = "ASSOCIATORS OF {" + rawResource + "} where ResultClass=MSCluster_Disk";
                            disks = QueryPropertyCollection(query);
                            if (disks == null || disks.Count == 0)
                            {
                                continue;
                            }

                            // Only the first disk associator is used; its object path is the
                            // target of the partition query.
                            string rawDisk = string.Empty;
                            foreach (ManagementBaseObject drive in disks)
                            {
                                disk.ID = (string)drive["ID"];
                                rawDisk = drive.ToString();
                                Logging.LogCreate().Debug(String.Format("Get ID: \"{0}\" of disk: \"{1}\" by query: {2}", disk.ID, disk.Name, query));
                                break;
                            }

                            if (string.IsNullOrEmpty(disk.ID))
                            {
                                Logging.LogCreate().Info(string.Format("ID query(\"{0}\") for disk {1} failed.", query, disk.Name));
                                continue;
                            }

                            // Every partition of the disk is listed; each one adds at most one
                            // entry to DriveLetters.
                            query = "ASSOCIATORS OF {" + rawDisk + "} where ResultClass=MSCluster_DiskPartition";
                            Logging.LogCreate().Debug(String.Format("query: {0}", query));
                            partitions = QueryPropertyCollection(query);
                            if (partitions == null || partitions.Count == 0)
                            {
                                continue;
                            }

                            // For example, partitions E: and \\?\Volume{...} mounted at
                            // C:\Mount\Data give DriveLetters E: and C:\Mount\Data; a volume path
                            // with no mount point adds nothing.
                            foreach (ManagementBaseObject partition in partitions)
                            {
                                path = (string)partition["Path"];
                                Logging.LogCreate().Debug(string.Format("Path '{0}' with serial number '{1}'", path, partition["SerialNumber"]));
                                // Volume paths are looked up through Win32_Volume; any other path
                                // is stored as it is.
                                if (path.Contains(@"\\?\Volume"))
                                {
                                    Logging.LogCreate().Debug(String.Format("Volume {0} was detected, so search for mount point", path));
                                    mountPoint = SearchForMount((UInt32)partition["SerialNumber"]);
                                    if (!string.IsNullOrEmpty(mountPoint))
                                    {
                                        disk.DriveLetters.Add(mountPoint);
                                    }
                                    else
                                    {
                                        Logging.LogCreate().Debug(String.Format("Mount point could not be found for drive {0}", path));
                                    }
                                }
                                else
                                {
                                    // Path values that are not volume paths, such as drive
                                    // letters, are stored without change.
                                    disk.DriveLetters.Add((string)partition["Path"]);
                                }
                            }
                            // A disk that resolved to no paths is not added to the group.
                            if (disk.DriveLetters.Count == 0)
                            {
                                Logging.LogCreate().Info(string.Format("Query (\"{0}\") for partition path failed.", query));
                                continue;
                            }

                            // Only disks with at least one path reach ShareDisks.
                            sharepointGroup.ShareDisks.Add(disk);
                            Logging.LogCreate().Debug(string.Format("Successfully retrived disk info: {0}", disk.ToString()));
                        }

                        // Each Network Name resource adds a listener; the node list and the owner
                        // come from the last one handled.
                        if (containsNetworkNameResource)
                        {
                            // AddListener receives the resource name, not the DNS name from its
                            // private properties.
                            sharepointGroup.AddListener(resourceName);
                            containsNetworkNameResource = false;
                            Logging.LogCreate().Debug(string.Format("Successfully retrived network name: {0}", resourceName));
                            currentOwner = string.Empty;

                            // currentOwner is reset to empty before the call, so a network name
                            // with no related node clears the owner set by an earlier one.
                            sharepointGroup.Nodes = GetNodesFromNetworkResource(resourceObj, ref currentOwner);
                            sharepointGroup.CurrentOwner = currentOwner;
                        }
                    
                        // Once any resource name contains a service prefix the group stays marked
                        // in use.
                        if (containsSharepointService)
                        {
                            sharepointGroup.IsInUse = true;
                            containsSharepointService = false;
                        }
                    }

                    // Only groups that contain a resource of the database type are kept, whatever
                    // else they contain.
                    if (containsSqlService)
                    {
                        sharepointGroupList.Add(sharepointGroup);
                        Logging.LogCreate().Debug(string.Format("Successfully retrived SharePoint Group: {0}", sharepointGroup.Name));
                        containsSqlService = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Swallowed after logging; groups added before the failure stay in the list.
                Logging.LogCreate().Info("Query for SharePoint SQL group failed with next error: " + e.Message);
            }
        }

        /// <summary>
        /// Get the MSCluster Generic agent resource and fill the following
        /// parameters on this object:
        ///     ResourceAgentServiceName
        ///     ClusterGroup
        ///     BackupAgentName
        ///     NetworkName      
        /// </summary>
        internal void QueryClusterGroupAgent()
        {
            // Finds the Generic Service resource whose StartupParameters contain
            // AvAgentInfo.PinFile, ignoring case, and builds an agent entry from its startup
            // flags, its ServiceName, and the IP address resource of its resource group. An agent
            // is added only when at least one owning group is found. Any outer failure clears the
            // list and is rethrown.
            clusterGroupAgentList = new List<MSClusterGroupAgent>();
            try
            {
                // Only Generic Service resources are considered; the filter is appended to the
                // base query.
                String whereClauseFilter = " where Type='Generic Service'  ";
                ManagementObjectCollection agentCollection = QueryPropertyCollection("select * from MSCluster_Resource" + whereClauseFilter);
                // A null collection, meaning no connected scope or a failed query, is only logged;
                // the method then warns that no agent was found.
                if (agentCollection != null)
                {
                    Logging.LogCreate().Info(String.Format("Found {0} cluster resources", agentCollection.Count));

                    foreach (ManagementObject item in agentCollection)
                    {
                        // Without PrivateProperties the startup parameters cannot be read, so the
                        // resource is skipped.
                        if (item["PrivateProperties"] == null)
                        {
                            Logging.LogCreate().Error("Unable to retrieve the 'PrivateProperties' from the cluster resource so we cannot determine if the plug-in's agent resource exists or not.");
                            continue;
                        }

                        ManagementBaseObject property = (ManagementBaseObject)item["PrivateProperties"];
                        string startupParam = string.Empty;
                        string backupAgentService = string.Empty;
                        // A failure reading StartupParameters skips the resource silently; a null
                        // value becomes NotAvailableStringConst, which is then compared to the pin
                        // file.
                        try
                        {
                            startupParam = (property["StartupParameters"] == null) ? ClusterConstants.NotAvailableStringConst : (string)property["StartupParameters"];
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        
                        // A failure reading ServiceName is logged as a warning and the resource is
                        // still processed, using the not-available marker as the service name.
                        try
                        {
                            backupAgentService = (property["ServiceName"] == null) ? ClusterConstants.NotAvailableStringConst : (string)property["ServiceName"];
                        }
                        catch (Exception e)
                        {
                            backupAgentService = ClusterConstants.NotAvailableStringConst;
                            String errStr = "Unable to retrieve the 'ServiceName' information for the following reason: " + e.Message;
                            Logging.LogCreate().Warn(errStr);
                        }

                        // AvAgentInfo must be set, because PinFile is read here for every
                        // resource; both sides are upper-cased, so the match ignores case.
                        if (startupParam.ToUpper().Contains(AvAgentInfo.PinFile.ToUpper()))
                        {
                            Logging.LogCreate().Info(String.Format("Found the plug-in's agent resource associated with pin file: '{0}'.", AvAgentInfo.PinFile));

                            MSClusterGroupAgent clusterGroupAgent = new MSClusterGroupAgent();

                            clusterGroupAgent.IsInstalled = true;
                            clusterGroupAgent.ClusterAgentServiceResource = (item["Name"] == null) ? ClusterConstants.NotAvailableStringConst : (string)item["Name"];

                            // Splitting on "--" leaves each flag at the start of its piece, for
                            // example "x --a 1 --b 2" gives "x ", "a 1 " and "b 2".
                            string[] lstParam = Regex.Split(startupParam, "--");

                            // The first flag constant a piece contains wins, in the order tested;
                            // Substring(flag.Length) assumes the piece starts with that flag.
                            foreach (string avParam in lstParam)
                            {
                                // Each value is the remainder of the piece after the flag, trimmed
                                // of surrounding whitespace.
                                if (avParam.Contains(GarladexAgentFlags.flagMcsAddr))
                                {
                                    clusterGroupAgent.GarladexServerName = avParam.Substring(GarladexAgentFlags.flagMcsAddr.Length).Trim();
                                }
                                else if (avParam.Contains(GarladexAgentFlags.flagMcsPort))
                                {
                                    clusterGroupAgent.GarladexServerPortNumber = avParam.Substring(GarladexAgentFlags.flagMcsPort.Length).Trim();
                                }
                                else if (avParam.Contains(GarladexAgentFlags.flagLocalPort))
                                {
                                    clusterGroupAgent.GarladexAgentLocalPortNumber = avParam.Substring(GarladexAgentFlags.flagLocalPort.Length).Trim();
                                }
                                else if (avParam.Contains(GarladexAgentFlags.flagDpnDomain))
                                {
                                    clusterGroupAgent.GarladexBackupDomain = avParam.Substring(GarladexAgentFlags.flagDpnDomain.Length).Trim();
                                }
                                else if (avParam.Contains(GarladexAgentFlags.flagVarDir))
                                {
                                    // Directory values also have surrounding double quotes
                                    // removed, so a quoted path is stored without them.
                                    clusterGroupAgent.GarladexClusterVarDir = avParam.Substring(GarladexAgentFlags.flagVarDir.Length).Trim().Trim(new char[] { '"' });
                                }
                                else if (avParam.Contains(GarladexAgentFlags.flagSysDir))
                                {
                                    clusterGroupAgent.GarladexClusterSysDir = avParam.Substring(GarladexAgentFlags.flagSysDir.Length).Trim().Trim(new char[] { '"' });
                                }
                                else if (avParam.Contains(GarladexAgentFlags.flagHostName))
                                {
                                    clusterGroupAgent.BackupAgentName = avParam.Substring(GarladexAgentFlags.flagHostName.Length).Trim();
                                }
                                else if (avParam.Contains(GarladexAgentFlags.flagAgentBindIP))
                                {
                                    clusterGroupAgent.AgentBindIP = avParam.Substring(GarladexAgentFlags.flagAgentBindIP.Length).Trim();
                                }
                            }
                            // When no host-name flag was found and BackupAgentName equals the
                            // not-available marker, the agent name is taken from ServiceName with
                            // either known prefix removed. For example, the prefix followed by
                            // NODE1 gives NODE1.
                            if (clusterGroupAgent.BackupAgentName == ClusterConstants.NotAvailableStringConst)
                            {
                                Logging.LogCreate().Debug(string.Format("Service name: '{0}'", backupAgentService));
                                // The current prefix is tested before the old one; a service name
                                // that contains neither is only logged.
                                if (backupAgentService.Contains(ClusterConstants.clusterServiceNamePrefix))
                                {
                                    clusterGroupAgent.BackupAgentName = backupAgentService.Substring(ClusterConstants.clusterServiceNamePrefix.Length).Trim();
                                }
                                else if (backupAgentService.Contains(ClusterConstants.clusterServiceNamePrefixOld))
                                {
                                    clusterGroupAgent.BackupAgentName = backupAgentService.Substring(ClusterConstants.clusterServiceNamePrefixOld.Length).Trim();
                                }
                                else
                                {
                                    Logging.LogCreate().Warn(string.Format("Service name '{0}' is invallid.", backupAgentService));
                                }
                            }
                            GetSeparator(clusterGroupAgent.ClusterAgentServiceResource);

                            // Finds the resource group that owns the agent resource; the agent
                            // entry is added only if at least one group is returned.
                            string query = "ASSOCIATORS OF {" + item.ToString() + "} WHERE ResultClass=MSCluster_ResourceGroup";
                            ManagementObjectCollection resourceGroups = QueryPropertyCollection(query);
                            if (resourceGroups != null && resourceGroups.Count != 0)
                            {
                                // With several groups returned, the last one processed sets
                                // ClusterGroup and the IP details.
                                foreach (ManagementObject resourceGroup in resourceGroups)
                                {
                                    clusterGroupAgent.ClusterGroup = (resourceGroup["Name"] == null) ? ClusterConstants.NotAvailableStringConst : (string)resourceGroup["Name"];
                                    GetSeparator(clusterGroupAgent.ClusterGroup);

                                    // Role = GroupComponent returns the resources that the group
                                    // contains.
                                    string groupResourcesQuery = "ASSOCIATORS OF {" + resourceGroup.ToString() + "} WHERE Role = GroupComponent";
                                    ManagementObjectCollection collection = QueryPropertyCollection(groupResourcesQuery);
                                    // Only null is checked here; an empty collection simply leaves
                                    // the IP fields unset.
                                    if (collection == null)
                                    {
                                        Logging.LogCreate().Info(String.Format("Skipping qurey for {0} cluster group.",clusterGroupAgent.ClusterGroup));
                                        continue;
                                    }

                                    // The first IP or IPv6 address resource sets the agent's
                                    // address, network and mask; the break ignores any others.
                                    foreach (ManagementObject groupResource in collection)
                                    {
                                        try
                                        {
                                            // A missing Type becomes an empty string, so the
                                            // equality checks below are safe.
                                            string type = (groupResource["Type"] == null) ? "" : (string)groupResource["Type"];
                                            if (type.Equals("IP Address") || type.Equals("IPv6 Address"))
                                            {
                                                ManagementBaseObject ipAddrProperty = (ManagementBaseObject)groupResource["PrivateProperties"];
                                                // IPv4 resources report a SubnetMask and IPv6
                                                // resources a PrefixLength; both end up in
                                                // BackupAgentMask as text.
                                                string maskProperty = type.Equals("IP Address") ? "SubnetMask" : "PrefixLength";

                                                clusterGroupAgent.BackupAgentIP = (ipAddrProperty["Address"] == null) ? ClusterConstants.NotAvailableStringConst : (string)ipAddrProperty["Address"];
                                                clusterGroupAgent.SelectedClusterNetwork = (ipAddrProperty["Network"] == null) ? ClusterConstants.NotAvailableStringConst : (string)ipAddrProperty["Network"];
                                                clusterGroupAgent.BackupAgentMask = (ipAddrProperty[maskProperty] == null) ? ClusterConstants.NotAvailableStringConst : ipAddrProperty[maskProperty].ToString();
                                                break;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Logging.LogCreate().Error(String.Format("Unable to read the IP address resource of the cluster group '{0}': {1}", clusterGroupAgent.ClusterGroup, ex.Message));
                                        }
                                    }
                                }

                                // Added after the group scan, with the ServiceName value, or its
                                // not-available marker, as BackupAgentServiceName.
                                clusterGroupAgent.BackupAgentServiceName = backupAgentService;
                                clusterGroupAgentList.Add(clusterGroupAgent);
                            }
                        }
                    }
                }
                else
                {
                    Logging.LogCreate().Error("Unable to retrieve the cluster group agent information because the WMI query returned an invalid collection.");
                }
            }
            catch (Exception e)
            {
                // The list is cleared but stays non-null, so WmiClusterGroupAgents will not query
                // again after this failure.
                clusterGroupAgentList.Clear();
                String errMsg = "Unable to retrieve cluster group agent information for the following reason: " + e.Message;
                Logging.LogCreate().Error(errMsg);
                throw new Exception(errMsg);
            }

            // Only a warning: an empty result is valid and leaves the cached list empty.
            if (clusterGroupAgentList.Count < 1)
            {
                Logging.LogCreate().Warn(String.Format("Unable to retrieve any cluster group agent information for the plug-in associated with pin file: '{0}'.", AvAgentInfo.PinFile));
            }
        }

        /// <summary>
        /// Determines if the plug-in's agent cluster resource exists in the MSCluster namespace
        /// </summary>
        internal bool DoesClusterAgentResourceExist()
        {
            // True when the agent list has at least one entry. The list is read directly, so it
            // must be loaded first through WmiClusterGroupAgents; if it is still null, the
            // exception is caught and false is returned.
            bool doesExist = false;
            try
            {
                // Reads the cached field; no query is made here.
                if (clusterGroupAgentList.Count > 0)
                {
                    doesExist = true;
                }
            }
            catch
            {
                // Any exception, such as a list that was never loaded, is reported as false.
                doesExist = false;
            }

            return doesExist;
        }

        /// <summary>
        /// Get the MSCluster_ResourceGroup class from the MSCluster WMI namespace and fill the
        /// group service parameters on this object, including the disks, network names and IP addresses
        /// of the resources that belong to each group.
        /// </summary>
        internal void QueryClusterGroupServices(string whereClauseFilter = "")
        {
            // Builds one MSClusterGroupService per resource group from
            // \\LocalNodeName\root\mscluster, adds disks, DNS names, addresses and install details
            // for each, and keeps only groups that are online and not yet listed. It then always
            // runs QueryClusterFileServices, which adds file-server entries to the same list. A
            // failure clears the list and is rethrown, and in that case the file-server pass does
            // not run.
            Logging.LogCreate().Debug(MethodBase.GetCurrentMethod().Name);

            // A new list is created on every call, so a repeated call replaces the earlier
            // results.
            clusterGroupServiceList = new List<MSClusterGroupService>();
            try
            {
                // first get a list of all services on the cluster
                ConnectionOptions mgmtConnection = new ConnectionOptions();
                mgmtConnection.Authentication = AuthenticationLevel.PacketPrivacy;
                // LocalNodeName must already hold the node name; this replaces the shared scope
                // with a PacketPrivacy connection to that node.
                scope = new ManagementScope("\\\\" + LocalNodeName + "\\root\\mscluster", mgmtConnection);
                scope.Connect();
                ObjectQuery query = new ObjectQuery("SELECT * FROM MSCluster_ResourceGroup");
                ManagementObjectSearcher mgmtObjSearcher = new ManagementObjectSearcher(scope, query);
                ManagementObjectCollection mgmtObjCollection = mgmtObjSearcher.Get();
                if (mgmtObjCollection != null)
                {
                    foreach (ManagementObject listItem in mgmtObjCollection)
                    {
                        MSClusterGroupService service = new MSClusterGroupService();

                        // First handle attributes common on all windows versions
                        service.AutoFailbackType = listItem["AutoFailbackType"] == null ? 0 : Convert.ToUInt64(listItem["AutoFailbackType"]);
                        // Every scalar property falls back to 0, false or NotAvailableStringConst
                        // when WMI returns null for it.
                        service.Caption = listItem["Caption"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Caption"];
                        service.Characteristics = listItem["Characteristics"] == null ? 0 : Convert.ToUInt64(listItem["Characteristics"]);
                        service.Description = listItem["Description"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Description"];
                        service.FailbackWindowEnd = listItem["FailbackWindowEnd"] == null ? 0 : Convert.ToInt64(listItem["FailbackWindowEnd"]);
                        service.FailbackWindowStart = listItem["FailbackWindowStart"] == null ? 0 : Convert.ToInt64(listItem["FailbackWindowStart"]);
                        service.FailoverPeriod = listItem["FailoverPeriod"] == null ? 0 : Convert.ToUInt64(listItem["FailoverPeriod"]);
                        service.FailoverThreshold = listItem["FailoverThreshold"] == null ? 0 : Convert.ToInt64(listItem["FailoverThreshold"]);
                        service.Flags = listItem["Flags"] == null ? 0 : Convert.ToUInt64(listItem["Flags"]);
                        service.InstallDate = listItem["InstallDate"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["InstallDate"];
                        service.Name = listItem["Name"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Name"];
                        service.PersistentState = listItem["PersistentState"] == null ? false : Convert.ToBoolean(listItem["PersistentState"]);
                        // https://msdn.microsoft.com/en-us/library/cc706553.aspx
                        service.State = listItem["State"] == null ? 0 : Convert.ToUInt32(listItem["State"]);
                        // A missing State is stored as 0, which MSClusterGroupServiceListCheck
                        // treats as online.
                        service.Status = listItem["Status"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Status"];
                        Logging.LogCreate().Debug(String.Format("{0} service state is: '{1}'", service.Name, service.State.ToString()));
                        // next, handle attributes that are not common to 2003, like WIN7 and 2008
                        // Sample query: select * from mscluster_resourcegroup where grouptype=100 Or grouptype=114
                        if (OS.Version >= new Version(6, 1))
                        {
                            // These properties are read only when OS.Version is at least 6.1;
                            // otherwise the else branch sets GroupType to FileServer.
                            service.DefaultOwner = listItem["DefaultOwner"] == null ? 0 : Convert.ToUInt64(listItem["DefaultOwner"]);
                            service.GroupType = listItem["GroupType"] == null ? 0 : Convert.ToUInt64(listItem["GroupType"]);
                            service.Priority = listItem["Priority"] == null ? 0 : Convert.ToUInt64(listItem["Priority"]);
                            Logging.LogCreate().Debug("Detect File Server Resouce group, search if client is already installed.");
                            // Names of every object associated with the group; this call
                            // reconnects the shared scope to the local namespace.
                            List<string> responseList = GetAssociatorsOf(listItem.ToString());
                            // List.Contains needs an associator whose name equals a prefix
                            // exactly; FillFSParameters can still set IsInstalled later through a
                            // substring test on Generic Service resources.
                            service.IsInstalled = responseList.Contains(ClusterConstants.clusterServiceResourcePrefix) ||
                                                responseList.Contains(ClusterConstants.oldClusterServiceResourcePrefix);
							
							Logging.LogCreate().Debug(String.Format("Is installed in {0}, was set to {1}", MethodBase.GetCurrentMethod().Name, service.IsInstalled.ToString()));

                            // Id, IsCore, OwnerNode and StatusInformation are read only when
                            // OS.Version is at least 6.2.
                            if (OS.Version >= new Version(6, 2))
                            {
                                service.Id = listItem["Id"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["Id"];
                                service.IsCore = listItem["IsCore"] == null ? false : Convert.ToBoolean(listItem["IsCore"]);
                                service.OwnerNode = listItem["OwnerNode"] == null ? ClusterConstants.NotAvailableStringConst : (string)listItem["OwnerNode"];
                                service.StatusInformation = listItem["StatusInformation"] == null ? 0 : Convert.ToUInt64(listItem["StatusInformation"]);
                            }
                        }
                        else
                        {
                            // The group type property is not available on this OS, so the group is treated as a file server group
                            service.GroupType = (ulong)MSClusterGroupService.ClusterGroupTypes.FileServer;
                        }

                        // Adds volumes, DNS names and IPv4 addresses, and, if an agent-service
                        // resource is found, IsInstalled, VarFolder and SysDir.
                        FillFSParameters(ref service, listItem);

                        // GetDNSNameFromClusterResource returns the DNS name of the last Network
                        // Name associator, or NotInstalledStringConst when there is none.
                        service.DnsName = GetDNSNameFromClusterResource(listItem); 

                        // Offline groups and names already in the list, compared ignoring case,
                        // are skipped.
                        if (MSClusterGroupServiceListCheck(service))
                        {
                            clusterGroupServiceList.Add(service);
                            Logging.LogCreate().Debug(String.Format("Next service '{0}' has been added into list.", service.Name));
                        }
                        else
                        {
                            Logging.LogCreate().Debug(String.Format("Next service '{0}' has been skipped.", service.Name));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The list is emptied but stays non-null, so WmiClusterGroupServices will not
                // query again until ClearPluginsData runs.
                clusterGroupServiceList.Clear();
                String errMsg = "Unable to retrieve cluster group services information for the following reason: "
                + e.Message;
                Logging.LogCreate().Error(errMsg);
                throw new Exception(errMsg);
            }

            // Reached only when the group pass succeeded; the file-server pass adds to the same
            // list.
            Logging.LogCreate().Debug(String.Format("Proceed with additional search for 'File Server' cluster services"));
            // Runs after the groups are listed, so file-server entries renamed to their owning
            // group are dropped as duplicates by MSClusterGroupServiceListCheck.
            QueryClusterFileServices();
        }

        //NOTE: We make this additional call for file servers because according to Microsoft the File Server cluster service will be deprecated in the future. For more information see:
        // https://msdn.microsoft.com/en-us/library/dn265972.aspx
        // https://msdn.microsoft.com/en-us/library/cc753200.aspx
        internal void QueryClusterFileServices()
        {
            // Adds file-server entries to clusterGroupServiceList, reading them from a query on
            // the base logical-element class. Each File Server resource, or each resource group
            // when OS.Version is exactly 6.0, becomes an entry named after its owning group when
            // one is found. Per-item errors are logged and skipped; a connection or query failure
            // clears the list and is rethrown.
            Logging.LogCreate().Debug(MethodBase.GetCurrentMethod().Name);
            // Lets the method run on its own, without QueryClusterGroupServices having created the
            // list first.
            if (clusterGroupServiceList == null)
            {
                Logging.LogCreate().Debug("clusterGroupServiceList is empty so create new one.");
                clusterGroupServiceList = new List<MSClusterGroupService>();
            }
            try
            {
                // first connect to wmi namespace
                                ConnectionOptions mgmtConnection = new ConnectionOptions();
                                // PacketPrivacy again; the new local scope replaces the shared
                                // field.
                                mgmtConnection.Authentication = AuthenticationLevel.PacketPrivacy;
                                // Unlike QueryClusterGroupServices, this connects to the local
                                // namespace, not to \\LocalNodeName.
                                scope = new ManagementScope(wmiClusterNameSpaceLocalNode, mgmtConnection);
                                scope.Connect();
                
                                // A query on the base class returns instances of all its derived
                                // classes, which is why the loop checks Type and the object path
                                // to pick items.
                                ObjectQuery query = new ObjectQuery("SELECT * FROM MSCluster_logicalelement");
                Logging.LogCreate().Debug(String.Format("Query: {0}", query.ToString()));
                                ManagementObjectSearcher mgmtObjSearcher = new ManagementObjectSearcher(scope, query);
                                ManagementObjectCollection mgmtObjCollection = mgmtObjSearcher.Get();
                                if (mgmtObjCollection != null)
                                {
                                    List<string> containedProperties;
                                    MSClusterGroupService service;
                                    // Each item is handled inside its own try block, so one
                                    // unreadable item does not stop the pass.
                                    foreach (ManagementObject listItem in mgmtObjCollection)
                                    {
                                        try
                                        {
                                            containedProperties = new List<string>();
                
                                            // Items qualify through a File Server Type, or, when
                                            // OS.Version is exactly 6.0, through being a resource
                                            // group.
                                            if ((PropertyContains(listItem.Properties, "Type", ref containedProperties) && ((string)listItem["Type"]).Equals("File Server")) 
                                                || (OS.Version.Major == 6 && OS.Version.Minor == 0 && listItem.ToString().Contains("MSCluster_ResourceGroup")))
                                            {
                                                service = new MSClusterGroupService();
                                                service.Name = listItem["Name"] == null ? ClusterConstants.NotInstalledStringConst : (string)listItem["Name"];
                                                // The two built-in group names in ClusterConstants
                                                // are skipped.
                                                if (service.Name.Equals(ClusterConstants.availableStorage) || service.Name.Equals(ClusterConstants.clusterGroup))
                                                {
                                                    Logging.LogCreate().Debug(string.Format("Skipping general serices {0}", service.Name));
                                                    continue;
                                                }
                
                                                // Without a State property the entry keeps its
                                                // default State; with one, the value decides whether
                                                // the list check accepts it.
                                                if (containedProperties.Contains("State"))
                                                {
                                                    service.State = Convert.ToUInt32(listItem["State"]);
                                                    Logging.LogCreate().Debug(String.Format("{0} File service state is: '{1}'", service.Name, service.State.ToString()));
                                                }
                
                                                // Every entry from this pass is typed as a file
                                                // server, whatever the item's actual class.
                                                service.GroupType = (ulong)MSClusterGroupService.ClusterGroupTypes.FileServer;
                                                // "True" asks GetFromClusterResource to look for an
                                                // owning resource group; it is replaced by that
                                                // group's name or by "False".
                                                string partOfGroupName = "True";
                                                ManagementObject clusterResourceGroup = null;
                                                // Also fills the entry's DNS names and IP addresses,
                                                // and sets clusterResourceGroup to the item itself
                                                // when the item is a group, or to its owning group.
                                                service.DnsName = GetFromClusterResource(listItem, ref partOfGroupName, ref clusterResourceGroup, ref service);
                                                // When no group was found, clusterResourceGroup
                                                // stays null; GetAssociatorsOf then catches the
                                                // error and returns an empty list, so no volumes or
                                                // install details are added.
                                                FillFSParameters(ref service, clusterResourceGroup);
                
                                                // PartOfGroup keeps the raw outcome: a group name,
                                                // or "False".
                                                service.PartOfGroup = partOfGroupName;
                                                // Any value other than "False" replaces the entry's
                                                // name. For example, resource FS-res in group
                                                // FSGroup becomes FSGroup, and is skipped if
                                                // QueryClusterGroupServices already listed FSGroup.
                                                if (!partOfGroupName.Equals("False"))
                                                {
                                                    Logging.LogCreate().Debug(String.Format("Change service name to '{0}', because '{0}' contains File Server resource '{1}'.", partOfGroupName, service.Name));
                                                    service.Name = partOfGroupName;
                                                }
                                                Logging.LogCreate().Debug(String.Format("Group type: '{2}'. Next File server added to service list: '{0}' of cluster resources '{1}', dnsName: '{3}', var folder: '{4}'", 
                                                    service.Name, listItem.ToString(), service.GroupType.ToString(), service.DnsName, service.VarFolder));
                
                                                // The same online and duplicate-name check as the
                                                // group pass, against the list that already holds
                                                // the group entries.
                                                if (MSClusterGroupServiceListCheck(service))
                                                {
                                                    clusterGroupServiceList.Add(service);
                                                    Logging.LogCreate().Debug(String.Format("Next service '{0}' has been added into list.", service.Name));
                                                }
                                                else
                                                {
                                                    Logging.LogCreate().Debug(String.Format("Next service '{0}' has been skipped.", service.Name));
                                                }
                                            }
                                        }
                                        catch (ManagementException e)
                                        {
                                            // Only ManagementException with NotFound is logged;
                                            // any other ManagementException is caught without
                                            // logging and the loop continues.
                                            if (e.ErrorCode.Equals(ManagementStatus.NotFound))
                                            {
                                                Logging.LogCreate().Debug(String.Format("Get property not found, so skipping resource {0}", listItem.ToString()));
                                                continue;
                                            }
                                        }
                                        catch (Exception e) 
                                        {
                                            // Other errors are logged at Debug level with the full
                                            // exception text, and the item is skipped.
                                            Logging.LogCreate().Debug(String.Format("Get property error: {0}, skipping resource {1}", e.ToString(), listItem.ToString()));
                                        }
                                    }
                                }
                else
                                {
                                    Logging.LogCreate().Debug("Query return empty collection.");
                }
            }
            catch (Exception e)
            {
                // Clears every entry, including those added by QueryClusterGroupServices before
                // this pass.
                clusterGroupServiceList.Clear();
                String errMsg = "Unable to retrieve cluster group services information for the following reason: "
                + e.Message;
                Logging.LogCreate().Error(errMsg);
                throw new Exception(errMsg);
            }
        }

        /// <summary>
        /// Clears all lists and variables related to the clusters plug-in
        /// </summary>
        internal void ClearPluginsData()
        {
            // Resets each plugin cache to null so that the next property read queries WMI again.
            // clusterList, LocalNodeName, StorageType, AvAgentInfo and the scope are left as they
            // are.
            if (clusterNodeList != null)
            {
                clusterNodeList.Clear();
                clusterNodeList = null;
            }

            if (clusterNetworkList != null)
            {
                clusterNetworkList.Clear();
                clusterNetworkList = null;
            }

            if (clusterNetworkInterfaceList != null)
            {
                clusterNetworkInterfaceList.Clear();
                clusterNetworkInterfaceList = null;
            }

            if (clusterCsvList != null)
            {
                clusterCsvList.Clear();
                clusterCsvList = null;
            }

            if (sqlGroupList != null)
            {
                sqlGroupList.Clear();
                sqlGroupList = null;
            }

            if (sharepointGroupList != null)
            {
                sharepointGroupList.Clear();
                sharepointGroupList = null;
            }

            if (availabilityGroupList != null)
            {
                availabilityGroupList.Clear();
                availabilityGroupList = null;
            }

            if (clusterGroupAgentList != null)
            {
                clusterGroupAgentList.Clear();
                clusterGroupAgentList = null;
            }

            if (clusterGroupServiceList != null)
            {
                clusterGroupServiceList.Clear();
                clusterGroupServiceList = null;
            }
        }

        /// <summary>
        /// Checks that the service is online and not already part of the list.
        /// </summary>
        /// <param name="tmpService">Cluster service that is going to be evaluated</param>
        /// <returns>Result if: tmpService will be added or not</returns>
        private bool MSClusterGroupServiceListCheck(MSClusterGroupService tmpService)
        {
            // Accepts a service only when it is not null, its State is 0, and no entry in
            // clusterGroupServiceList has the same name ignoring case. clusterGroupServiceList
            // must exist, as both callers make sure it does.
            Logging.LogCreate().Debug(MethodBase.GetCurrentMethod().Name);

            // A null service is rejected without logging.
            if (tmpService == null)
            {
                return false;
            }

            // State 0 is the only online value; any other value is logged with its
            // ResourceGroupCurrentState name and rejected.
            bool resourceOk = tmpService.State == 0;
            if (!resourceOk)
            {
                Logging.LogCreate().Warn(String.Format(ClusterConstants.clusterStateError, tmpService.Name, 
                    ((MSClusterGroupService.ResourceGroupCurrentState)tmpService.State).ToString()));
            }
            else
            {
                // The duplicate check runs only for online services; the first match rejects the
                // new one, so the earlier entry always wins.
                foreach (MSClusterGroupService item in clusterGroupServiceList)
                {
                    if (item.Name.Equals(tmpService.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Logging.LogCreate().Debug(string.Format("Skip service '{0}', because it is already part of Group Service list.", item.Name));
                        return false;
                    }
                }
            }

            return resourceOk;
        }

        /// <summary>
        /// Walks every associator of a resource group and fills the service from it. Physical Disk
        /// resources add volumes that have a drive letter; a Generic Service whose path contains a
        /// service prefix sets IsInstalled and reads VarFolder and SysDir from its startup
        /// parameters. Network Name resources add DNS names and IP Address resources add IPv4
        /// addresses. An associator whose Type cannot be read is logged and skipped.
        /// </summary>
        private void FillFSParameters(ref MSClusterGroupService tmpService, ManagementObject mgmtObj)
        {
            // next, if this is a file server, get the local disk on the cluster that stores the data folder
            Logging.LogCreate().Debug("Detect File Server Resource group, search if client is already installed.");
            // GetAssociatorsOf reconnects the shared scope and returns an empty list on failure,
            // including when mgmtObj is null.
            List<ManagementObject> mgmtObjCollection = GetAssociatorsOf(mgmtObj);
            List<string> containedProperties;
            ShareDisk localDisk;
            // containedProperties is rebuilt for each associator, because PropertyContains appends
            // to it.
            foreach(ManagementObject associator in mgmtObjCollection) 
            {
                containedProperties = new List<string>();
                // A Type of exactly "Physical Disk" is resolved through GetPathOfResource.
                if (PropertyContains(associator.Properties, "Type", ref containedProperties) && (string)associator["Type"] == "Physical Disk")
                {
                    // Only disks with a non-empty DriveLetter are added; that DriveLetter may be a
                    // drive letter, a mount path or a \\?\Volume path.
                    localDisk = GetPathOfResource(associator.ToString());

                    if (!string.IsNullOrEmpty(localDisk.DriveLetter))
                    {
                        tmpService.Volumes.Add(localDisk);
                    }
                }
                else if (!tmpService.IsInstalled && containedProperties.Contains("Type") && (string)associator["Type"] == "Generic Service")
                {
                    // Once IsInstalled is true, later Generic Service associators are no longer
                    // examined, so the first matching agent resource provides VarFolder and
                    // SysDir.
                    tmpService.IsInstalled = associator.ToString().Contains(ClusterConstants.clusterServiceResourcePrefix) ||
                                                associator.ToString().Contains(ClusterConstants.oldClusterServiceResourcePrefix);
                    // The directories are read only when the agent resource was found and exposes
                    // PrivateProperties.
                    if (tmpService.IsInstalled && containedProperties.Contains("PrivateProperties"))
                    {
                        // The parameter constants are trimmed of '-' and '=' to the bare name that
                        // GetParamFrom searches for; a constant of the form --name= becomes name.
                        tmpService.VarFolder = GetParamFrom((ManagementBaseObject)associator["PrivateProperties"], ClusterConstants.varDirParameter.Trim(new char[] { '-', '=' }));
                        tmpService.SysDir = GetParamFrom((ManagementBaseObject)associator["PrivateProperties"], ClusterConstants.sysDirParameter.Trim(new char[] { '-', '=' }));
                    }
                }
                else if (containedProperties.Contains("Type") && (string)associator["Type"] == "Network Name")
                {
                    // Get the DNS name - https://msdn.microsoft.com/en-us/library/cc761430%28v=ws.10%29.aspx
                    ManagementBaseObject privateProperties = (ManagementBaseObject)associator["PrivateProperties"];
                    // Network Name resources without private properties are ignored.
                    if (privateProperties != null)
                    {
                        string dnsName = (string)privateProperties["DnsName"];
                        tmpService.DnsNames.Add(dnsName);
                        Logging.LogCreate().Debug(String.Format("{0} is Network Name and private props was detected {1}",associator.ToString(), dnsName));
                    }
                }
                else if (containedProperties.Contains("Type") && (string)associator["type"] == "IP Address")
                {
                    // Get the IP Address - https://msdn.microsoft.com/en-us/library/cc761428%28v=ws.10%29.aspx
                    ManagementBaseObject privateProperties = (ManagementBaseObject)associator["PrivateProperties"];
                    // Only the Type "IP Address" is tested here, so IPv6 address resources add
                    // nothing in this method.
                    if (privateProperties != null)
                    {
                        string ipAddress = (string)privateProperties["Address"];
                        tmpService.IpAddresses.Add(ipAddress);
                        Logging.LogCreate().Debug(String.Format("{0} is IP Address and private props was detected {1}", associator.ToString(), ipAddress));
                    }
                }
                else
                {
                    Logging.LogCreate().Debug(String.Format("Item '{0}' was skipped.",associator.ToString()));
                }
            }
        }

        /// <summary>
        /// Check wheter or not collection of propertjes contains desired one
        /// </summary>
        /// <param name="propertiesCol">Collection with properties to search</param>
        /// <param name="property">Key propertry name</param>
        /// <returns>Result true or false</returns>
        private bool PropertyContains(PropertyDataCollection propertiesCol, string property)
        {
            // Convenience overload for callers that only need the yes-or-no answer.
            List<string> propertyColList = new List<string>();

            // A new list is passed in, so the collected names are thrown away after the call.
            return PropertyContains(propertiesCol, property, ref propertyColList);
        }

        /// <summary>
        /// Helper for changing raw collection to list of names
        /// </summary>
        /// <param name="propertiesCol">Key target collection to serach</param>
        /// <param name="property">Target name</param>
        /// <param name="propertyColList">Target list of detected</param>
        /// <returns>Result true or false</returns>
        private bool PropertyContains(PropertyDataCollection propertiesCol, string property, ref List<string> propertyColList)
        {
            // Every property name is appended to the caller's list, so a list reused across calls
            // keeps growing and can report names from earlier objects.
            foreach(PropertyData propertyData in propertiesCol)
            {
                propertyColList.Add(propertyData.Name);
            }

            // The membership test is case-sensitive and exact, so a property named name would not
            // match Name.
            return propertyColList.Contains(property);
        }

        /// <summary>
        /// Returns the value of one startup parameter from the StartupParameters private property,
        /// or an empty string when the property is missing, empty or does not contain the
        /// parameter. For example, prog --vardir="C:\var" --other=1 with parameter vardir gives
        /// C:\var.
        /// </summary>
        private string GetParamFrom(ManagementBaseObject privateProperty, string parameter)
        {
            string output = string.Empty;

            try
            {
                // A missing StartupParameters property gives an empty string and an early return.
                string rawProperty = PropertyContains(privateProperty.Properties, "StartupParameters") ? (string)privateProperty["StartupParameters"]: string.Empty;
                if (string.IsNullOrEmpty(rawProperty))
                {
                    return output;
                }

                // Splitting on " --" (space and two dashes) keeps each parameter's name and value
                // together in one piece.
                List<string> startupParameters = new List<string>(rawProperty.Split(new string[] { @" --" }, StringSplitOptions.None));
                Logging.LogCreate().Debug(String.Format("Startup parametrs: {0}", rawProperty.Trim()));
                // Find returns the first piece containing the name; when none contains it, Find
                // returns null, the call on it throws, and the catch returns an empty string.
                string parameterValue = startupParameters.Find(x => x.Contains(parameter)).TrimStart('-').Trim();
                // The text after the first '=' is the value; a piece without '=' throws here and
                // also ends with an empty result.
                parameterValue = parameterValue.Split('=')[1];
                // Surrounding double quotes are removed, so "C:\var" becomes C:\var.
                output = parameterValue.Trim('\"');
                Logging.LogCreate().Debug(String.Format("{0} parameters: {1}", parameter, output));
            }
            catch (Exception e)
            {
                // Failures are logged at Info level with the parameter name and the exception
                // text; the empty result goes back to the caller.
                Logging.LogCreate().Info(string.Format(ClusterConstants.getStartUpParameterFailed, parameter, e.ToString()));
            }

            return output;
        }

        /// <summary>
        /// Returns a collection of managed objects of one of associators of the current instance. Microsoft docs at: https://msdn.microsoft.com/en-us/library/windows/desktop/ff384987%28v=vs.85%29.aspx
        /// </summary>
        /// <param name="managementObject">Object to search</param>
        /// <returns>List of targeted associators in raw format</returns>
        private List<ManagementObject> GetAssociatorsOf(ManagementObject managementObject)
        {
            // Returns every object associated with the given one, through a new PacketPrivacy
            // connection to the local namespace. Any failure, including a null argument, is logged
            // at Debug level and gives the objects collected so far, usually none.
            List<ManagementObject> output = new List<ManagementObject>();

            try 
            {
                ConnectionOptions connection = new ConnectionOptions();
                connection.Authentication = AuthenticationLevel.PacketPrivacy;
                // Replaces the shared scope, so later QueryPropertyCollection calls use this local
                // connection.
                scope = new ManagementScope(wmiClusterNameSpaceLocalNode, connection);
                scope.Connect();
                // The doubled braces in the format string produce literal braces, giving
                // ASSOCIATORS OF {path}.
                ObjectQuery associatorsQuery = new ObjectQuery(string.Format("ASSOCIATORS OF {{{0}}}", managementObject.ToString()));
                Logging.LogCreate().Debug(String.Format("Query: {0}", associatorsQuery.QueryString));
                ManagementObjectSearcher responseObjSearcher = new ManagementObjectSearcher(scope, associatorsQuery);
                ManagementObjectCollection response = responseObjSearcher.Get();
                // Items are copied into a List so callers can enumerate them more than once.
                if (response != null)
                {
                    foreach (ManagementObject item in response)
                    {
                        output.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                // Only logged at Debug level; callers cannot tell a failure from an object with no
                // associators.
                Logging.LogCreate().Debug(String.Format("{0} failed with next error {1}", MethodBase.GetCurrentMethod().Name, e.Message));
            }

            return output;
        }

        /// <summary>
        /// Get the DNS name from the given cluster resource. Microsoft's documentation for the below WMI call can be found here: http://www.microsoft.com/resources/documentation/windows/2000/server/reskit/en-us/clustering-services/d24concl.mspx?mfr=true
        /// </summary>
        private string GetDNSNameFromClusterResource(ManagementObject mgmtObj)
        {
            // Wrapper that keeps only the DNS name. groupOwner starts empty, not "True", so the
            // owning-group search in GetFromClusterResource is not performed, and the IP addresses
            // it collects go into a throwaway service object.
            string groupOwner = string.Empty;
            ManagementObject clusterResourceGroup = null;
            MSClusterGroupService groupService = new MSClusterGroupService();
            // Returns NotInstalledStringConst when no Network Name associator with private
            // properties is found.
            return GetFromClusterResource(mgmtObj, ref groupOwner, ref clusterResourceGroup, ref groupService);
        }

        /// <summary>
        /// Returns a collection of managed objects of one of associators of the given object path.
        /// </summary>
        /// <param name="objectPath">Object path to get its associators</param>
        /// <returns>List of target string item names</returns>
        private List<string> GetAssociatorsOf(string objectPath)
        {
            // Like the object overload, but returns only the Name of each associator. Any failure,
            // including an associator with no Name, ends the loop and returns the names collected
            // so far.
            List<string> output = new List<string>();

            try
            {
                ConnectionOptions connection = new ConnectionOptions();
                connection.Authentication = AuthenticationLevel.PacketPrivacy;
                // Also replaces the shared scope with a new local connection.
                scope = new ManagementScope(wmiClusterNameSpaceLocalNode, connection);
                scope.Connect();
                ObjectQuery associatorsQuery = new ObjectQuery(string.Format("ASSOCIATORS OF {{{0}}}", objectPath));
                Logging.LogCreate().Debug(String.Format("Query: {0}", associatorsQuery.QueryString));
                ManagementObjectSearcher responseObjSearcher = new ManagementObjectSearcher(scope, associatorsQuery);
                ManagementObjectCollection response = responseObjSearcher.Get();
                if (response != null)
                {
                    foreach (ManagementObject item in response)
                    {
                        // A null Name throws here; the catch then returns the partial list.
                        output.Add(item["Name"].ToString());
                    }
                }
            }
            catch (Exception e)
            {
                // Only logged at Debug level, so a partial list looks like a complete one to the
                // caller.
                Logging.LogCreate().Debug(String.Format("{0} failed with next error {1}", MethodBase.GetCurrentMethod().Name, e.Message));
            }

            return output;
        }

        /// <summary>
        /// Gets the DNS name, IP address from the given cluser resource object, and optionally all resource names found, and the owner resource group as well. Microsoft's MSCluster documentation can be found at: http://www.microsoft.com/resources/documentation/windows/2000/server/reskit/en-us/clustering-services/d24concl.mspx?mfr=true
        /// </summary>
        /// <param name="mgmtObj">Object to query in order to find the DNS name and network name and unify clusterServiceResourcePrefix</param>
        /// <param name="groupOwner">Indentify onwer group of element or service</param>
        /// <param name="groupOwnerObj">ManagementObject of group owner</param>
        /// <param name="groupService">Current service</param>
        /// <returns>DNS name if existst or empty string</returns>
        private string GetFromClusterResource(ManagementObject mgmtObj, ref string groupOwner, ref ManagementObject groupOwnerObj, ref MSClusterGroupService groupService)
        {
            // Returns the DNS name of the last Network Name associator of mgmtObj, or
            // NotInstalledStringConst. On the way it adds DNS names and IPv4/IPv6 addresses to
            // groupService. When groupOwner comes in as "True", it replaces it with the name of
            // the first associated resource group and sets groupOwnerObj to that group; when
            // mgmtObj is itself a group, groupOwnerObj is mgmtObj and groupOwner becomes "False".
            string dnsName = ClusterConstants.NotInstalledStringConst;
            // A null object returns at once with groupOwner "False", so callers treat it as not
            // part of any group.
            if (mgmtObj == null)
            {
                groupOwner = "False";
                return dnsName;
            }

            try
            {
                // A resource group is its own owner object; setting groupOwner to "False" also
                // turns off the group search in the loop below.
                if (((string)mgmtObj["__CLASS"]).Equals("MSCluster_ResourceGroup", StringComparison.InvariantCultureIgnoreCase))
                {
                    groupOwnerObj = mgmtObj;
                    groupOwner = "False";
                }
            }
            catch (Exception)
            {
                // A failure reading __CLASS stops before any associator query, and the caller gets
                // the not-installed marker and "False".
                Logging.LogCreate().Debug("Retriving CLASS failed...");
                groupOwner = "False";
                return dnsName;
            }

            Logging.LogCreate().Debug(MethodBase.GetCurrentMethod().Name);

            // The associator scan runs only inside this OS version check; outside it nothing is
            // added and the outputs keep their current values.
            if (OS.Version.Major >= 6 && OS.Version.Minor >= 0)
            {
                String relatedQuery = "ASSOCIATORS OF {" + mgmtObj.ToString() + "}";

                // The searcher takes a \\LocalNodeName path string, not the shared scope, so this
                // method does not change the shared connection.
                ManagementObjectSearcher mgmtObjSearcher = new ManagementObjectSearcher(("\\\\" + LocalNodeName + "\\root\\mscluster"), relatedQuery);
                Logging.LogCreate().Debug(String.Format("scope: {0}, query: {1}",("\\\\" + LocalNodeName + "\\root\\mscluster"),relatedQuery));
                using (mgmtObjSearcher)
                using (ManagementObjectCollection mgmtObjCollection = mgmtObjSearcher.Get())
                {
                    // No associators means dnsName stays NotInstalledStringConst.
                    if (mgmtObjCollection != null)
                    {
                        foreach (ManagementObject item in mgmtObjCollection)
                        {
                            try
                            {
                                // Each associator is handled in its own try block; a failure is
                                // logged at Debug level and the scan continues.
                                string class_name = (string)item["__CLASS"];
                                // The class name is compared ignoring case, so the casing
                                // Mscluster_Resource still matches MSCluster_Resource.
                                if (class_name.Equals("Mscluster_Resource", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    string type = (string)item["Type"];
                                    // Each Network Name adds its DNS name, and the last one seen
                                    // becomes the return value.
                                    if (type.Equals("Network Name", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        // Get the DNS name - https://msdn.microsoft.com/en-us/library/cc761430%28v=ws.10%29.aspx
                                        ManagementBaseObject privateProperties = (ManagementBaseObject)item["PrivateProperties"];
                                        // Network Name resources without private properties leave
                                        // dnsName unchanged.
                                        if (privateProperties != null)
                                        {
                                            dnsName = (string)privateProperties["DnsName"];
                                            groupService.DnsNames.Add(dnsName);
                                            Logging.LogCreate().Debug(String.Format("{0} is Network Name and private props was detected {1}", item.ToString(), dnsName));
                                        }
                                    }
                                    // Get the IP Address - https://msdn.microsoft.com/en-us/library/cc761428%28v=ws.10%29.aspx
                                    if (type.Equals("IP Address", StringComparison.InvariantCultureIgnoreCase) || type.Equals("IPv6 Address", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        // Both IPv4 and IPv6 address resources, matched ignoring
                                        // case, add their Address to groupService.
                                        ManagementBaseObject privateProperties = (ManagementBaseObject)item["PrivateProperties"];
                                        if (privateProperties != null)
                                        {
                                            string ipAddress = (string)privateProperties["Address"];
                                            groupService.IpAddresses.Add(ipAddress);
                                            Logging.LogCreate().Debug(String.Format("{0} is IP Address and private props was detected {1}", item.ToString(), ipAddress));
                                        }
                                    }
                                }
                                else if (groupOwner.Equals("True") && class_name.Equals("MSCluster_ResourceGroup", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // After the first group is found, groupOwner is no longer
                                    // "True", so later groups are ignored; a group without a Name
                                    // property sets "False" and also ends the search.
                                    groupOwner = PropertyContains(item.Properties, "Name") == true ? (string)item["Name"] : "False";
                                    Logging.LogCreate().Debug(String.Format("Group owner was set to {0}",groupOwner));
                                    if (groupOwner != "False")
                                    {
                                        groupOwnerObj = item;
                                        Logging.LogCreate().Debug(String.Format("Group Owner obj was set to {0}", groupOwnerObj));
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Logging.LogCreate().Debug(String.Format("Get cluster resource failed with error {0}", e.Message));
                            }
                        }
                    }//else means that no associators found
                }
            }

            // The DNS name from the last Network Name, or the not-installed marker.
            return dnsName;
        }

        /// <summary>
        /// Returns a list of file servers in the given host
        /// </summary>
        /// <param name="hostName"> Name of the host on which file servers are to be obtained</param>
        /// <param name="isByCluster"> Whether the API is called for gettting file servers by cluster or not</param>
        /// <returns>List of filer servers for the given host</returns>
        private List<ClusterFileServer> GetFileServersMain(string hostName, bool isByCluster)
        {
            // Lists the resource groups with grouptype 100 or 114 on \\hostName\root\mscluster. In
            // by-cluster mode all of them are returned; otherwise only those whose OwnerNode
            // equals hostName, ignoring case. Errors are rethrown wrapped, and the searcher and
            // collection are disposed in every case.
            List<ClusterFileServer> tmpFileServers = new List<ClusterFileServer>();

            ManagementObjectSearcher mgmtObjSearcher = null;
            ManagementObjectCollection mgmtObjCollection = null;

            // hostName goes straight into the path, so "." gives the local computer and a node
            // name gives a remote connection.
            String namespacename = "\\\\" + hostName + "\\root\\mscluster";
            try
            {
                if (isByCluster)
                {
                    Logging.LogCreate().Info(String.Format("Get all the file servers under all the nodes of the cluster owned by {0}",hostName));
                }
                else 
                {
                    Logging.LogCreate().Info(String.Format("Get the File Servers in host {0}",hostName));
                }

                ConnectionOptions localConnectionOptions = new ConnectionOptions();
                localConnectionOptions.Authentication = AuthenticationLevel.PacketPrivacy;
                // Replaces the shared scope with this host's connection, which later
                // QueryPropertyCollection calls will use.
                scope = new ManagementScope(namespacename, localConnectionOptions);
                scope.Connect();
                Logging.LogCreate().Info(String.Format("Connected with the management scope. Start executing the query."));

                // The same grouptype filter as GetFileServerInfo, here without a name filter.
                String queryString = String.Format("Select Name, OwnerNode, GroupType from mscluster_resourcegroup where grouptype=100 Or grouptype=114");
                ObjectQuery query = new ObjectQuery(queryString);

                mgmtObjSearcher = new ManagementObjectSearcher(scope, query);
                mgmtObjCollection = mgmtObjSearcher.Get();
                Logging.LogCreate().Info(String.Format("Finished executing the query."));
                Logging.LogCreate().Debug(String.Format("Start iterating query collection got from WMI."));
                // Each row becomes a new ClusterFileServer; Type and OwnerNode are read only when
                // OS.Version allows, as in GetFileServerInfo.
                foreach (ManagementObject fs in mgmtObjCollection)
                {
                    ClusterFileServer newFileServer = new ClusterFileServer();
                #region handling missing functions
                    newFileServer.Name = fs["Name"] == null ? ClusterConstants.NotAvailableStringConst : fs["Name"].ToString();

                    // GroupType needs OS.Version 6.1 or later and OwnerNode 6.2 or later; below
                    // that the defaults of ClusterFileServer stay.
                    if (OS.Version >= new Version(6, 1))
                    {
                        newFileServer.Type = fs["GroupType"] == null ? ClusterConstants.NotAvailableStringConst : fs["GroupType"].ToString();
                        if (OS.Version >= new Version(6, 2))
                        {
                            newFileServer.OwnerNode = fs["OwnerNode"] == null ? ClusterConstants.NotAvailableStringConst : fs["OwnerNode"].ToString();
                        }
                    }
                #endregion
                    Logging.LogCreate().Info(String.Format("Got the File Server- Name {0} Owner Node {1}",newFileServer.Name, newFileServer.OwnerNode));
                    // In by-cluster mode every group is kept, whichever node owns it.
                    if (isByCluster)
                    {
                        tmpFileServers.Add(newFileServer);
                    }
                    else
                    {
                        // Both sides are lowercased, so NODE1 and node1 match; OwnerNode must be
                        // non-null here, because ToLower is called on it.
                        if (newFileServer.OwnerNode.ToLower() == hostName.ToLower())
                        {
                            tmpFileServers.Add(newFileServer);
                        }
                    }
                }
                Logging.LogCreate().Debug(String.Format("Finished iterating query collection got from WMI."));
            }
            catch (Exception e)
            {
                // The failure is logged and rethrown as a new Exception carrying the method name;
                // the finally block still runs.
                String errStr = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(String.Format("Failed to get the file servers : {0}",errStr));
                throw new Exception(errStr);
            }
            finally
            {
                // Runs after both a normal end and a rethrow, disposing whatever was created.
                if (mgmtObjSearcher != null)
                {
                    mgmtObjSearcher.Dispose();
                }
                if (mgmtObjCollection != null)
                {
                    mgmtObjCollection.Dispose();
                }
            }
            Logging.LogCreate().Info(String.Format("Finished getting the file servers."));
            return tmpFileServers;
        }

        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/cc768240.aspx
        /// 
        /// Get the owner of the cluster. 
        /// Returns null if not found.
        /// </summary>
        private String GetClusterOwner(String clusterName)
        {
            // Returns the __SERVER value, the computer that answered, for the first cluster with
            // that name, or null when none matches. Failures are rethrown wrapped, and the finally
            // block disposes the searcher and collection even after the early return inside the
            // loop.
            ManagementObjectSearcher mgmtObjSearcher = null;
            ManagementObjectCollection mgmtObjCollection = null;
            try
            {
                // An empty name only changes the log message; the query below still filters on the
                // empty name.
                if (clusterName.Length == 0)
                {
                    Logging.LogCreate().Info("Get the owner of the current cluster");
                }
                else
                {
                    Logging.LogCreate().Info(String.Format("Get the owner of the cluster {0}",clusterName));
                }

                ConnectionOptions localConnectionOptions = new ConnectionOptions();
                localConnectionOptions.Authentication = AuthenticationLevel.PacketPrivacy;
                // Reconnects the shared scope to the local namespace with PacketPrivacy before
                // querying.
                scope = new ManagementScope(wmiClusterNameSpaceLocalNode, localConnectionOptions);
                scope.Connect();

                // WMI query for the owner of a cluster
                string queryString = "Select * from mscluster_cluster where Name='" + EscapeWqlString(clusterName) + "'";
                // The cluster name is escaped for the single-quoted literal, so quotes and
                // backslashes in it do not break the WQL.
                ObjectQuery query = new ObjectQuery(queryString);

                mgmtObjSearcher = new ManagementObjectSearcher(scope, query);
                mgmtObjCollection = mgmtObjSearcher.Get();
                // The first match decides; returning from inside the try still runs the finally
                // block.
                foreach (ManagementObject cluster in mgmtObjCollection)
                {
                    // __SERVER is a WMI system property holding the name of the computer that
                    // supplied the instance.
                    return cluster["__SERVER"].ToString();
                }
            }
            catch (Exception e)
            {
                String errStr = MethodBase.GetCurrentMethod().Name + " : " + e.Message;
                Logging.LogCreate().Error(String.Format("Failed to get the cluster owner : {0}",e.Message));
                throw new Exception(errStr);
            }
            finally
            {
                // Runs on every exit path: early return, normal end or exception.
                if (mgmtObjSearcher != null) 
                {
                    mgmtObjSearcher.Dispose();
                }
                if (mgmtObjCollection != null) 
                {
                    mgmtObjCollection.Dispose();
                }
            }
            // No cluster with that name: GetFileServerByCluster then falls back to the local
            // computer.
            return null;
        }

        /// <summary>
        /// Escapes a value so it can be used inside a single-quoted WQL string literal.
        /// </summary>
        private static string EscapeWqlString(string value)
        {
            // null is returned as null, so callers that build a query from it get whatever string
            // concatenation makes of null.
            if (value == null)
            {
                return value;
            }
            // Backslashes are doubled first and quotes escaped second; in the reverse order the
            // backslash added before each quote would be doubled too. For example, a\b'c becomes
            // a\\b\'c.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Helper function to query the given WMI namespace with the given query string.
        /// </summary>
        /// <returns>ManagementObjectCollection</returns>
        private ManagementObjectCollection QueryPropertyCollection(string queryString, string nodename="")
        {
            // Runs the query on the shared scope, whichever method last assigned it, and returns
            // null when the scope is not connected or the query throws. Callers treat null like an
            // empty result.
            if (!IsWMIConnectionValid())
            {
                Logging.LogCreate().Error("Unable to perform WMI queries because our WMI namespace/scope object is invalid.");
                return null;
            }

            // Stays null on failure; the catch only logs, so the caller sees no exception.
            ManagementObjectCollection mgmtObjCollection = null;

            try
            {
                ObjectQuery query = new ObjectQuery(queryString);
                // Each call creates a new searcher on the current scope; the collection is
                // returned to the caller and not disposed here.
                ManagementObjectSearcher mgmtObjSearcher = new ManagementObjectSearcher(scope, query);
                mgmtObjCollection = mgmtObjSearcher.Get();
            }
            catch (Exception e)
            {
                // The full exception text is logged at Error level, together with the query
                // string.
                Logging.LogCreate().Error(String.Format("Query object {0}, return next error: {1}, so return empty collection.", queryString, e.ToString()));
            }

            // Either the query result or null; callers check both null and Count before iterating.
            return mgmtObjCollection;
        }
        #endregion

    }
}
