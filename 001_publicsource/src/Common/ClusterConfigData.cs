using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RENRILIO.FENDABEX.WMI.MSCluster;
using System.Net;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess; 
using System.Reflection;
using System.Management;
using Microsoft.Win32;
using RENRILIO.FENDABEX.FileServer;

namespace RENRILIO.FENDABEX.Common
{
	///<summary>
	/// Definition of the ClusterConfigData class.  This class maintains all cluster configuration related data.
	/// </summary>
	class ClusterConfigData
	{
		#region Data_Members
      #region Private_Members
      /// <summary>
      /// Several getters re-query WMI whenever their backing field is empty or uninitialized, so
      /// these empty defaults mean "not fetched yet".
      /// </summary>
      private string clusterName = string.Empty;
      private string clusterStatus = string.Empty;
      private string clusterGroup = string.Empty;
      private string clusterServiceName = string.Empty;
      private string clusterAgentServiceResource = string.Empty;

      private string backupAgentName = string.Empty;
      private string backupAgentIP = string.Empty;
      private string backupAgentMask = string.Empty;
      private string backupAgentServiceName = string.Empty;

      /// <summary>
      /// This flag is cleared after the first InitClusterData outside test-data mode. The public
      /// setter lets callers request the host-name lookup again.
      /// </summary>
      private bool isFirstTimeThrough = true;
      private string localNodeName = string.Empty;
      private OSVersionType osVersion = OSVersionType.Unknown;

      private List<RENRILIO.FENDABEX.FileServer.ClusterFileServer> clusterFileServers = new List<RENRILIO.FENDABEX.FileServer.ClusterFileServer>();
      private List<RENRILIO.FENDABEX.FileServer.ClusterFileServer> userSelectedClusterFileServers = new List<RENRILIO.FENDABEX.FileServer.ClusterFileServer>();

      private List<AvailabilityGroup> availabilityGroups = new List<AvailabilityGroup>();
      private List<SqlGroup> sqlGroups = new List<SqlGroup>();
      private List<SharepointGroup> sharepointGroups = new List<SharepointGroup>();
      private List<MSClusterGroupAgent> clusterAgents = new List<MSClusterGroupAgent>();
      private List<ClusterNetwork> clusterNetworks = new System.Collections.Generic.List<ClusterNetwork>();

      private List<string> clusterMountPoints = new List<string>();
      private List<ClusterNetwork> usersClusterNetworks = new List<ClusterNetwork>();
      private string selectedClusterMountPoint = string.Empty;

      // This object keeps track of the ManagementScope query to Win32 so only keep the query results here
      private ClusterDataProvider wmiClusterDataProvider = null;
      // These object keeps track of the query to Win32 for the current cluster group members
      private List<ClusterGroupService> clusterGroupServiceList = new List<ClusterGroupService>();

      private string mostSpecificClusterServerShareName = string.Empty;
      private bool isClusterEnvDirty = false;

      /// <summary>
      /// Only GetClusterGroupAgentProperties assigns this. Most getters below fall back to another
      /// value or log when it is null.
      /// </summary>
      private MSClusterGroupAgent clusterAgent = null;

      private ClusterNetwork selectedClusterNetwork = null; // This is for current cluster group agent that is currently used by the agent server

      private string garladexServerName = string.Empty;
      private string garladexServerIP = string.Empty;


      #endregion Private_Members
      #endregion Data_Members

      #region Public_Members

      #region public Constants

      // Constants related to the server name retrieved from the OS
      internal const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
      //Constants related to retrieval from product key
      internal const string DisplayNameValue = @"DisplayName";

      /// <summary>
      /// This is static, so the switch applies to every instance in the process. When set, WMI and
      /// DNS calls are skipped and fixed sample values are used.
      /// </summary>
      internal static bool USE_TEST_DATA;
      internal static bool IS_VDP;

      #endregion

      #region Public_Methods

      ///<summary>
      /// Private cluster configuration data contstructor
      ///<summary>
      ///<param> None </param>
      ///<returns>N/A</returns>
      ///<exceptions>None</exceptions>
      internal ClusterConfigData()
      {
         // The provider is created first because SetUpDefaultValues reads list properties whose
         // getters query through it.
         InitDataProvider();
         SetUpDefaultValues();

      }

      internal void InitDataProvider()
      {
         try
         {
            // A construction failure leaves the provider null and throws a new exception that
            // carries only the generic message; the underlying cause appears only in the log.
            // Since the constructor calls this method, a failing provider makes the whole object
            // unconstructible.
            wmiClusterDataProvider = new ClusterDataProvider();
         }
         catch (Exception Ex)
         {
                wmiClusterDataProvider = null;
                string Msg = ErrorMsg.Error_Unable_To_Create_ClusterDataProvider;
                Logging.LogCreate().Error(Msg + " Due to the following error: " + Ex.Message);
                throw new Exception(Msg);
            }
        }

        ///<summary>
        /// Private SetUpDefaultValues method
        ///<summary>
        ///<param> None </param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        private void SetUpDefaultValues()
        {
            // Set up cluster default values
            ClusterName = ClusterConstants.NotAvailableStringConst;
            // These assignments go through the property setters, which log with value.ToString().
            // None of the assigned values may be null.
            ClusterGroup = ClusterConstants.NotAvailableStringConst;
            ClusterServiceName = ClusterConstants.NotAvailableStringConst;
            BackupAgentName = ClusterConstants.NotAvailableStringConst;
            // An empty IP and mask make the BackupAgentIP and BackupAgentMask getters fall back to
            // the cluster agent, then the selected network, on their next read.
            BackupAgentIP = string.Empty;
            BackupAgentMask = string.Empty;
			
            ClusterNetworks.Clear(); // Note that we need to use properties here to make sure our cluster network list gets invalidated
            // As with the networks above, the getter may first fill the list from WMI before Clear
            // empties it. Both lists end up empty and are fetched again on their next read.
            ClusterMountPoints.Clear();
        }

        ///<summary>
        /// InitClusterData method
        ///<summary>
        ///<param>errorMsg - out parameter containing any error message generated during this operation</param>
        ///<returns>boolean indicating success or failure</returns>
        ///<exceptions>Exception</exceptions>
        internal bool InitClusterData(ref string errorMsg)
        {
            bool success = false;
            errorMsg = string.Empty;
            
            try
            {
                // Test-data mode and an invalid provider both skip every WMI query, leaving the
                // defaults from SetUpDefaultValues in place.
                if (!USE_TEST_DATA && IsWmiDataProviderValid())
                {
                    // This fills in our cluster lists
                    GetClusterListProperties();
                    GetClusterNodeListProperties();
                    GetClusterNetworkInterfaceProperties();
                    GetClusterNetworkProperties();
                    // GetClusterName and GetClusterStatus read WmiClusterList[0], so they must run
                    // after the list queries above. If moved earlier, they would store the
                    // not-available constant.
                    GetClusterName();
                    GetClusterStatus();
                    // This is built through the ClusterName property, so an uninitialized name is
                    // fetched again before use.
                    MostSpecificClusterServerShareName = "cluster '" + ClusterName + "'";

                    // Need to convert from WMI collections to our collection (cannot bind directly to WMI data because read only and some missing properties)
                    RetrieveClusterNetworkList();
                    // Node conversion needs both the node list and a non-empty interface list.
                    // Without interfaces it logs an error and yields an empty list.
                    RetrieveClusterNodeList();
                }

                // The host name is taken once per instance, on the first pass only. In test-data
                // mode it is never taken, so LocalNodeName stays empty.
                if (IsFirstTimeThrough && !USE_TEST_DATA)
                {
                    LocalNodeName = Dns.GetHostName();
                    isFirstTimeThrough = false;
                }

                // clusterAgent is assigned only by GetClusterGroupAgentProperties, which this
                // method does not call. It is null here unless GetGarladexServerSettings or
                // GetVirtualClientSettings ran earlier on this instance.
                if (clusterAgent != null)
                {
                    // Make sure that our cluster agent resource exists, otherwise we cannot get the cluster agent group info
                    if (DoesClusterAgentResourceExist())
                    {
                        ClusterGroup = clusterAgent.ClusterGroup;
                        if (!USE_TEST_DATA)
                        {
                            GetSelectedClusterNetwork(); // Get the currently selected cluster network from the groupAgent
                        }
                    }
                    else
                    {
                        Logging.LogCreate().Warn("Unable to set initial cluster group name and network because no Cluster Group Agents were detected. This is expected if the cluster has not yet been configured.");
                    }
				}
				else
				{
					Logging.LogCreate().Warn("Unable to set initial cluster group name and network because our Cluster Agent is invalid. This is expected if the cluster has not yet been configured.");

				}

                // Get our list of current cluster networks, no previous selections have been made
                if (!USE_TEST_DATA)
                {
                    // The setter copies the elements into the existing users list. Adding or
                    // removing entries in one list does not affect the other, but the
                    // ClusterNetwork objects themselves are shared.
                    UsersClusterNetworks = ClusterNetworks;
                }

                success = true;
            }
            catch (Exception Ex)
            {
                errorMsg = String.Format("Unable to retrieve the cluster information due to the following error:  {0}", Ex.Message);
                // Every failure is rethrown after errorMsg is set, so this method either returns
                // true or throws; a false return never happens. Only the message of the original
                // exception is kept, not its type or stack.
                throw new Exception(errorMsg);
            }
            return success;
        }

        ///<summary>
        /// DetermineClusterStorageType private method, this method determines the default cluster storage type from the OS version
        ///<summary>
        ///<param> None </param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        internal void DetermineClusterStorageType(PlugIn.PlugInTypes CurrentPlugInType)
        {
            // The cached osVersion is used when known, and WMI is queried only while it is still
            // Unknown. Because GetOSVersion stores its result, later calls skip the query.
            OSVersionType osV = osVersion;
            if (osVersion == OSVersionType.Unknown)
            {
                osV = GetOSVersion();
            }
            // Every supported Windows version defaults to Failover, and only the ExchangeDAG
            // plug-in on Vista and later switches to SMB. Windows 2003 stays Failover for every
            // plug-in.
            switch (osV)
            {
                case OSVersionType.Unknown:
                    // The StorageType setter forwards to the WMI data provider. When the provider
                    // is not valid, the value is dropped with only a warning, so the getter will
                    // still report Unknown.
                    StorageType = ClusterStorageType.Unknown;
                    break;
                case OSVersionType.Win2003SP2:
                    StorageType = ClusterStorageType.Failover;
                    break;
                case OSVersionType.Vista:
                case OSVersionType.Win2008:
                    StorageType = ClusterStorageType.Failover;
                    switch (CurrentPlugInType)
                    {
                        case PlugIn.PlugInTypes.ExchangeDAG:
                            // NOTE: This will cause problems if user wants to use the file change tracking
                            // VirtClient.FileChangeTracking requires the BackupIds file to reside under the disk resource.
                            StorageType = ClusterStorageType.SMB;
                            break;
                    }
                    break;
                case OSVersionType.Win7:
                case OSVersionType.Win2008R2:
                    StorageType = ClusterStorageType.Failover;
                    switch (CurrentPlugInType)
                    {
                        case PlugIn.PlugInTypes.ExchangeDAG:
                            // NOTE: This will cause problems if user wants to use the file change tracking
                            // VirtClient.FileChangeTracking requires the BackupIds file to reside under the disk resource.
                            StorageType = ClusterStorageType.SMB;
                            break;
                    }
                    break;
                case OSVersionType.Win8:
                case OSVersionType.Win2012:
                case OSVersionType.Win2012R2:
                case OSVersionType.Win2016:
                case OSVersionType.Win10:
                case OSVersionType.Win2019:
                    StorageType = ClusterStorageType.Failover;
                    switch (CurrentPlugInType)
                    {
                        case PlugIn.PlugInTypes.ExchangeDAG:
                            // NOTE: This will cause problems if user wants to use the file change tracking
                            // VirtClient.FileChangeTracking requires the BackupIds file to reside under the disk resource.
                            StorageType = ClusterStorageType.SMB;
                            break;
                    }
                    break;
                // An OSVersionType added without a case here lands in this default and gets
                // Unknown storage.
                default:
                    StorageType = ClusterStorageType.Unknown;
                    Logging.LogCreate().Warn("Unknown OS type encountered while trying to determine the cluster storage type");
                    break;
            }
        }

        ///<summary>
        /// GetOSVersion private method
        ///<summary>
        ///<param> None </param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        internal OSVersionType GetOSVersion()
        {
            // Environment.OSVersion is only the fallback. When the WMI query returns a row, that
            // row's Version string replaces it.
            OperatingSystem currentOS = Environment.OSVersion;
            
            bool isServer = true;
            // ProductType stays 0 if the WMI query fails, which leaves isServer true. A
            // workstation whose query failed is therefore classified as the matching server
            // edition.
            uint ProductType = 0;
            string baseOSName = string.Empty;

           try
           {
               using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
               using (ManagementObjectCollection collection = searcher.Get())
               foreach (ManagementObject obj in collection)
               {

                   string name = obj["Name"].ToString();
                   currentOS = new OperatingSystem(PlatformID.Win32NT, new Version(obj["Version"].ToString()));

                   // Win32_OperatingSystem.Name is delimited by '|'. Only the text before the
                   // first '|' is kept as the display name.
                   string[] arr = name.Split('|');

                   if (arr.Length > 0)
                   {
                       // Index 0 is the OS type first. Index 1 is the hard disk path
                       baseOSName = arr[0].Trim();
                       // The WMI value arrives boxed and is unboxed as a uint. Any failure in this
                       // block, including a missing property, is caught below and only logged as a
                       // warning.
                       ProductType = (UInt32)obj["ProductType"];
                   }
                   else
                   {
                       Logging.LogCreate().Error("Invalid OS name returned from WMI query: 'SELECT * FROM Win32_OperatingSystem' in GetOSVersion()");
                   }
               }
           }
           catch(Exception)
            {
               Logging.LogCreate().Warn("Unable to retrieve the OS name from WMI");
           }
          
            // Any other ProductType, including 0 after a failed query, keeps isServer true.
            if (ProductType == 1) // VER_NT_WORKSTATION
            {
               isServer = false;
           }

            if (currentOS.Platform != PlatformID.Win32NT)
            {
                Logging.LogCreate().Info("Unsupported OS platform detected: " + currentOS.Platform.ToString());
            }
            else
            {
                // The name computed from the version numbers is used only for the log line at the
                // end. The WMI name takes precedence whenever the query returned one.
                if (String.IsNullOrEmpty(baseOSName))
               {
                   baseOSName = GetBaseOSNameFromVersion(currentOS.Version.Major, currentOS.Version.Minor, isServer, currentOS.Version.Build);
               }

               // osVersion is assigned only in the recognised branches. For an unsupported version
               // the method returns whatever osVersion already held, which is Unknown on a fresh
               // instance.
               if (currentOS.Version.Major == 5 && currentOS.Version.Minor == 2)
                {
                    osVersion = OSVersionType.Win2003SP2;
                }
                else if (currentOS.Version.Major == 6)
                {
                    switch (currentOS.Version.Minor)
                    {
                        case 0: //6.0
                            osVersion = isServer ? OSVersionType.Win2008 : OSVersionType.Vista;
                            break;
                        case 1: //6.1
                            osVersion = isServer ? OSVersionType.Win2008R2 : OSVersionType.Win7;
                            break;
                        case 2: //6.2
                            osVersion = isServer ? OSVersionType.Win2012 : OSVersionType.Win8;
                            break;
                        case 3: //6.3
                            osVersion = isServer ? OSVersionType.Win2012R2 : OSVersionType.Win8;
                            break;
                        default:
                            baseOSName = string.IsNullOrEmpty(baseOSName) ? "Unsupported OS Version" : baseOSName;
                            Logging.LogCreate().Warn("Unsupported OS Version.Minor value detected: " + currentOS.Version.Minor.ToString());
                            break;
                    }
                }
                else if (currentOS.Version.Major == 10) //Windows Server 2016
                {
                    switch (currentOS.Version.Minor)
                    {
                        case 0: // 10.0
                            osVersion = isServer ? OSVersionType.Win2016 : OSVersionType.Win10;
                            // Server builds from 17763 upward map to Win2019. Example: 10.0.14393
                            // gives Win2016, and 10.0.20348 also gives Win2019 because no later
                            // type exists.
                            if (isServer && currentOS.Version.Build >= 17763)
                            {
                                osVersion = OSVersionType.Win2019;
                            }
                            break;
                        default:
                            baseOSName = string.IsNullOrEmpty(baseOSName) ? "Unsupported OS Version" : baseOSName;
                            Logging.LogCreate().Warn("Unsupported OS Version.Minor value detected: " + currentOS.Version.Minor.ToString());
                            break;
                    }
                }
                else
                {
                    baseOSName = string.IsNullOrEmpty(baseOSName) ? "Unsupported OS Version" : baseOSName;
                    Logging.LogCreate().Warn("Unsupported OS Version.Major value detected: " + currentOS.Version.Major.ToString());
                }
            }

            Logging.LogCreate().Info("Detected operating system name is: '" + baseOSName + "'");
         Logging.LogCreate().Info("Detected operating system version is: '" + currentOS.Version.Major + "." + currentOS.Version.Minor + "'");
         // This method re-queries WMI and logs on every call. Callers that only need the cached
         // value can read OsVersion instead.
         return osVersion;
      }

        ///<summary>
        /// GetBaseOSNameFromVersion method
        ///<summary>
        ///<param> majorVer - OS Version Major value </param>
        ///<param> minorVer - OS Version Minor value </param>
        ///<param> isServer - Boolean that represents if the the OS is server type or not </param>
        ///<param> buildNumber - OS build number </param>
        ///<returns>string</returns>
        ///<exceptions>None</exceptions>
        internal string GetBaseOSNameFromVersion(int majorVer, int minorVer, bool isServer = true, int buildNumber = 0)
        {
            // This is a pure mapping from version numbers to a display string. Anything outside
            // 5.2, 6.0–6.3 and 10.0 gives "Unsupported OS Version" and a warning. Example: (6, 1,
            // false) gives "Windows 7", and (10, 0, true, 17763) gives "Windows Server 2019".
            string baseOSName = string.Empty;

            //Windows Server 2003
            if (majorVer == 5 && minorVer == 2) baseOSName = "Windows Server 2003 SP2";
            else if (majorVer == 6) //Windows Server 2008
            {
                switch (minorVer)
                {
                    case 0: //6.0
                        baseOSName = isServer ? "Windows Server 2008" : "Vista";
                        break;
                    case 1: //6.1
                        baseOSName = isServer ? "Windows Server 2008 R2" : "Windows 7";
                        break;
                    case 2: //6.2
                        baseOSName = isServer ? "Windows Server 2012" : "Windows 8";
                        break;
                    case 3: //6.3
                        baseOSName = isServer ? "Windows Server 2012 R2" : "Windows 8 R2";
                        break;
                    default:
                        baseOSName = "Unsupported OS Version";
                        Logging.LogCreate().Warn("Unsupported OS Version.Minor value detected: " + minorVer.ToString());
                        break;
                }
            }
            else if (majorVer == 10) //Windows Server 2016
            {
                switch (minorVer)
                {
                    case 0: // 10.0
                        baseOSName = isServer ? "Windows Server 2016" : "Windows 10";
                        if (isServer && buildNumber >= 17763)
                        {
                            baseOSName = "Windows Server 2019";
                        }
                        break;
                    default:
                        baseOSName = "Unsupported OS Version";
                        Logging.LogCreate().Warn("Unsupported OS Version.Minor value detected: " + minorVer.ToString());
                        break;
                }
            }
            else
            {
                baseOSName = "Unsupported OS Version";
                Logging.LogCreate().Warn("Unsupported OS Version.Major value detected: " + majorVer.ToString());
            }
            return baseOSName;
        }

        ///<summary>
        /// DoAllRequiredFilesToolsExist method
        ///<summary>
        ///<param>GarladexSysDir - currently installed client's installation directory</param>
        ///<returns>boolean indicating success or failure</returns>
        ///<exceptions>Exception</exceptions>
        internal bool DoAllRequiredFilesToolsExist(string GarladexSysDir)
        {
            bool success = true;

            // The file check runs even in test-data mode, but only a missing file outside
            // test-data mode fails. The method either returns true or throws; it never returns
            // false.
            if (!DoesSupportDllExist(GarladexSysDir) && !USE_TEST_DATA)
            {
                success = false;
                string errStr = String.Format(ErrorMsg.Error_Missing_File, 
                                              String.Format(ClusterConstants.Application_Name,ClusterConstants.AppShortName), 
                                              GarladexSysDir + ClusterConstants.supportDllName);
                Logging.LogCreate().Error(errStr);
                throw new Exception(errStr);
            }

            return success;
        }

        internal bool DoesSupportDllExist(string GarladexInstSysDir)
        {
            // The directory and file name are joined by plain concatenation, so the separator
            // between them has to come from one of the two strings.
            return File.Exists(GarladexInstSysDir + ClusterConstants.supportDllName);
        }

        ///<summary>
        /// GetGarladexServerSettings method
        ///<summary>
        ///<param> None </param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        internal GarladexServerSettings GetGarladexServerSettings(ref string errorMsg)
        {
            // When no agent resource exists, the result keeps the defaults of a new
            // GarladexServerSettings. errorMsg is always empty on return.
            GarladexServerSettings agentSettings = new GarladexServerSettings();
            errorMsg = string.Empty;
            if (IsWmiDataProviderValid())
            {
                // The pin file name is fixed here, unlike GetVirtualClientSettings, which takes it
                // from the caller.
                GarladexAgentFlags avAgentInfo = new GarladexAgentFlags("windows.pin");
                // This must precede GetClusterGroupAgentProperties. That method logs an error and
                // leaves clusterAgent unchanged while AvAgentInfo is null.
                wmiClusterDataProvider.AvAgentInfo = avAgentInfo;  // When this gets set, the Agents settings get retrieved
                GetClusterGroupAgentProperties();

                if (clusterAgent != null)
                {
                    // Make sure that our cluster agent resource exists, otherwise we cannot get the cluster agent group info
                    if (DoesClusterAgentResourceExist())
                    {
                        // Get our data from the avCluster. 
                        // Note that these have already been saved to the registry by the plugin app during install
                        // Get the server name and port, and the agent local port
                        agentSettings.GarladexBackupDomain = clusterAgent.GarladexBackupDomain;
                        agentSettings.GarladexServerName = clusterAgent.GarladexServerName;
                        agentSettings.GarladexServerPortNumber = clusterAgent.GarladexServerPortNumber;
                        agentSettings.GarladexAgentLocalPortNumber = clusterAgent.GarladexAgentLocalPortNumber;
                        Logging.LogCreate().Debug("Successfully retrieved the Garladex server settings.");
                    }
                    else
                    {
                        Logging.LogCreate().Warn(String.Format(ErrorMsg.Warn_Get_Server_Settings, ClusterConstants.AppShortName));
                    }
                }
                else
                {
                    Logging.LogCreate().Warn(String.Format(ErrorMsg.Warn_Cluster_Agent_Invalid, ClusterConstants.AppShortName));
                }
            }
            // This is set even when the provider is invalid or no agent was found. The name is the
            // formatted prefix followed by ClusterName, which may trigger a cluster-name lookup.
            BackupAgentServiceName = String.Format(ClusterConstants.clusterServiceNamePrefix, ClusterConstants.AppShortName) + ClusterName;

            return agentSettings;
        }

        internal FailoverClientSettings GetFailoverClientSettings(PlugIn plugIn, ref string errorMsg)
        {
            Logging.LogCreate().Debug(MethodBase.GetCurrentMethod().Name);

            // Even though we are not using the WMI cluster resource for our information, we need to run this in order
            // to gather up the list of cluster group member services so that we know who belongs to what group.
            GetClusterGroupServices();

            FailoverClientSettings settings = new FailoverClientSettings();
            // No step in this method reports failure through errorMsg, so it is always empty on
            // return.
            errorMsg = string.Empty;

            //The Cluster Service Name will be constructed by the underlying
            // plug-in application utility, avscc, and assigned to the base
            // class cluster service name.
            settings.ServiceName = string.Empty;
            
            settings.ServiceDisplayName = String.Format(ClusterConstants.clusterServiceDisplayNamePrefix, ClusterConstants.AppFullName) + settings.ClusterGroupName;

            settings.ServiceDescription = String.Format(ClusterConstants.ServiceDescription, ClusterConstants.AppFullName, plugIn.ShortNameUI, settings.ClusterGroupName);

            settings.ClusterGroupAgentResourceName = String.Format(ClusterConstants.clusterServiceResourcePrefix, ClusterConstants.AppFullName) + settings.ClusterGroupName;

            // For file system cluster, the name for our agent resource
            settings.ClusterGroupNetworkAddressableResourceName = settings.ClusterGroupName;

            // Set service names...
            //     The name of the service and the resource names are being configured by plugin app.
            return settings;
        }


        ///<summary>
        /// GetVirtualClientSettings method
        ///<summary>
        ///<param> None </param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        internal FederatedClientSettings GetVirtualClientSettings(PlugIn.PlugInTypes plugInType, string pinFile, ref string errorMsg)
        {
            errorMsg = string.Empty;

            FederatedClientSettings settings = null;
            // ProxyFileServer gets the derived ProxyClientSettings. Any other plug-in type returns
            // null with errorMsg empty, so callers must check for null rather than relying on
            // errorMsg.
            switch (plugInType)
            {
                case PlugIn.PlugInTypes.ExchangeDAG:
                    settings = new FederatedClientSettings();
                    break;
                case PlugIn.PlugInTypes.ProxyFileServer:
                    settings = new ProxyClientSettings();
                    break;
                default:
                    Logging.LogCreate().Warn("Unexpected VirtualClientType found in ClusterConfigData.GetVirtualClientSettings()!");
                    return null;
            }

            // Unless the test data is used
            if (!USE_TEST_DATA)
            {
                // Make sure the WMI data provider is valid
                if (IsWmiDataProviderValid())
                {
                    // Setting AvAgentInfo before the query is required; without it
                    // GetClusterGroupAgentProperties skips the agent query.
                    GarladexAgentFlags avAgentInfo = new GarladexAgentFlags(pinFile);
                    // Gets the configuration data of the server directly
                    wmiClusterDataProvider.AvAgentInfo = avAgentInfo;
                    GetClusterGroupAgentProperties();

                    if (clusterAgent != null)
                    {
                        if (DoesClusterAgentResourceExist())
                        {
                            // The backup IP, mask and name of the cluster client
                            settings.BackupAgentIP = clusterAgent.BackupAgentIP;
                            settings.BackupAgentMask = clusterAgent.BackupAgentMask;
                            settings.BackupAgentName = clusterAgent.BackupAgentName;
                            settings.ClusterGroup = clusterAgent.ClusterGroup;
                            settings.GarladexClusterVarDir = clusterAgent.GarladexClusterVarDir;
                            settings.GarladexClusterSysDir = clusterAgent.GarladexClusterSysDir;
                        }
                        else
                        {
                            Logging.LogCreate().Warn("Unable to set initial cluster client settings because no Cluster Group Agents were detected. This is expected if the cluster has not yet been configured.");
                        }
					}
					else
					{
						Logging.LogCreate().Warn("Unable to set initial cluster client settings because our Cluster Agent is invalid. This is expected if the cluster has not yet been configured.");
					}
					
					// After the cluster group was renamed, check and assign the proper names
                    settings.BackupAgentName = Helpers.IsStringUninitialized(settings.BackupAgentName) ? BackupAgentName : settings.BackupAgentName;
                    settings.ClusterGroup = Helpers.IsStringUninitialized(settings.ClusterGroup) ? ClusterGroup : settings.ClusterGroup;
                }
            }
            else
            {
                // These are fixed sample values used only in test-data mode.
                settings.BackupAgentIP = "10.5.220.245";
                settings.BackupAgentMask = "255.255.255.0";
                settings.BackupAgentName = "Some Cluster Client Name";
                settings.ClusterAgentServiceResource = "Some Cluster Resource Name";
                settings.ClusterGroup = "Some Group Name";
                settings.GarladexClusterVarDir = string.Empty;    // This is populated by support dll, avscc.exe, so leave blank here.
                settings.GarladexClusterSysDir = string.Empty;    // This is populated by support dll, avscc.exe, so leave blank here.
            }


            // Set service names...
            settings.ClusterAgentServiceResource = String.Format(ClusterConstants.clusterServiceResourcePrefix, ClusterConstants.AppFullName) + ClusterName;
            BackupAgentServiceName = String.Format(ClusterConstants.clusterServiceNamePrefix, ClusterConstants.AppShortName) + ClusterName;
            return settings;
        }

        /// <summary>
        /// GetAlwaysonClientSettings method
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        internal AlwaysonClientSettings GetAlwaysonClientSettings(ref string errorMsg)
        {
            AlwaysonClientSettings settings = new AlwaysonClientSettings();
            errorMsg = string.Empty;

            settings.GarladexClusterVarDir = string.Empty;    // This is populated by support dll, avscc.exe, so leave blank here.
            settings.GarladexClusterSysDir = string.Empty;    // This is populated by support dll, avscc.exe, so leave blank here.

            int installedGroupCount = 0;
            // Reading AvailabilityGroups refills an empty list from WMI, so this loop can trigger
            // a query.
            foreach (AvailabilityGroup item in AvailabilityGroups)
            {
                if (item.IsInstalled)
                {
                    installedGroupCount++;
                }
            }
            // The installed count maps as follows: no groups gives neither flag; none installed
            // gives available only; some installed gives both; all installed gives installed only.
            // Example: 3 groups with 1 installed gives IsInstalled true and AvailabilityForInstall
            // true.
            if (AvailabilityGroups.Count == 0)
            {
                settings.IsInstalled = false;
                settings.AvailabilityForInstall = false;
            }
            else if (installedGroupCount == 0)
            {
                settings.IsInstalled = false;
                settings.AvailabilityForInstall = true;
            }
            else if (installedGroupCount < AvailabilityGroups.Count)
            {
                settings.IsInstalled = true;
                settings.AvailabilityForInstall = true;
            }
            else if (installedGroupCount == AvailabilityGroups.Count)
            {
                settings.IsInstalled = true;
                settings.AvailabilityForInstall = false;
            }
            else
            {
                settings.IsInstalled = false;
                settings.AvailabilityForInstall = false;
            }

            return settings;
        }

        internal SharepointClientSettings GetSharepointClientSettings(ref string errorMsg)
        {
            SharepointClientSettings settings = new SharepointClientSettings();
            errorMsg = string.Empty;

            try
            {
                if (!USE_TEST_DATA)
                {
                    settings.GarladexClusterVarDir = string.Empty;    // This is populated by support dll, avscc.exe, so leave blank here.
                    settings.GarladexClusterSysDir = string.Empty;    // This is populated by support dll, avscc.exe, so leave blank here.

                    int installedGroupCount = 0;
                    // The property read may refill the list from WMI. Because the refill clears
                    // and adds into the same instance, the field counts below see the same
                    // contents.
                    foreach (SharepointGroup item in SharepointGroups)
                    {
                        if (item.IsInstalled)
                        {
                            installedGroupCount++;
                        }
                    }
                    if (sharepointGroups.Count == 0)
                    {
                        settings.IsInstalled = false;
                        settings.AvailabilityForInstall = false;
                    }
                    else if (installedGroupCount == 0)
                    {
                        settings.IsInstalled = false;
                        settings.AvailabilityForInstall = true;
                    }
                    else if (installedGroupCount < sharepointGroups.Count)
                    {
                        settings.IsInstalled = true;
                        settings.AvailabilityForInstall = true;
                    }
                    else if (installedGroupCount == sharepointGroups.Count)
                    {
                        settings.IsInstalled = true;
                        settings.AvailabilityForInstall = false;
                    }
                    else
                    {
                        settings.IsInstalled = false;
                        settings.AvailabilityForInstall = false;
                    }
                }
                else
                {
                    ShareDisk disk1 = new ShareDisk();
                    disk1.DriveLetter = "N:";
                    disk1.ID = "11";
                    disk1.Name = "Shared Disk1";
                    disk1.DriveLetters = new List<string>() { "P:", "Q:", "R:" };

                    ShareDisk disk2 = new ShareDisk();
                    disk2.DriveLetter = "O:";
                    disk2.ID = "22";
                    disk2.Name = "Shared Disk2";
                    disk2.DriveLetters = new List<string>() { "S:", "T:" };

                    // Test data replaces both group fields with new list instances. References to
                    // the old lists held elsewhere keep the old contents.
                    availabilityGroups = new List<AvailabilityGroup>();
                    AvailabilityGroups.Add(new AvailabilityGroup("Availability Group1 for SharePoint",
                                                                 new List<string>() { "Listener1", "Listener2" },
                                                                 true,
                                                                 new List<string>() { "node1", "node2", "node3" },
                                                                 "Availability Group Service Name for SharePoint"));

                    sharepointGroups = new List<SharepointGroup>();
                    SharepointGroups.Add(new SharepointGroup("SharePoint Group name1",
                                                             new List<string>() { "Listener1", "Listener2" },
                                                             false,
                                                             new List<string>() { "node1", "node2", "node3" },
                                                             "SharePoint Group Service Name for SharePoint",
                                                             "node1",
                                                             new List<ShareDisk>() { disk1, disk2 },
                                                             new MSClusterGroupService()));

                    settings.IsInstalled = true;
                    settings.AvailabilityForInstall = true;

                    settings.ClusterGroupName = "TestGroup";
                    settings.SelectedGroupListener = "TestGroup";
                    settings.SharedVolume = "h:\\share\\cluster\\disk";
                    settings.ClusterGroupAgentResourceName = "Avagent resource for TestAVG";
                    settings.AutoRegisterClient = true;

                    settings.ServiceName = "Avagent for TestAVG_TestListener";
                    settings.ServiceDescription = "RENRILIO Garladex SQL backup agent TestAVG_TestListener";
                    settings.Nodes = new string[] { "testclus1", "testclus2", "testclus3" };
                    settings.ServerPort = ClusterConstants.DefaultGarladexServerPort;
                    settings.ClientDomain = ClusterConstants.DefaultGarladexClientDomain;
                }
            }
            catch (Exception ex)
            {
                // Unlike the AlwaysOn and SQL variants, failures here are caught and reported as a
                // null result plus errorMsg.
                settings = null;
                errorMsg = string.Format("Unable to retrieve SharePoint client information due to the following error:  {0}", ex.Message);
            }
            return settings;
        }

        internal SqlClientSettings GetSqlClientSettings(ref string errorMsg)
        {
            SqlClientSettings settings = new SqlClientSettings();
            errorMsg = string.Empty;

            settings.GarladexClusterVarDir = string.Empty;    // This is populated by support dll, avscc.exe, so leave blank here.
            settings.GarladexClusterSysDir = string.Empty;    // This is populated by support dll, avscc.exe, so leave blank here.

            int installedGroupCount = 0;
            // Reading SqlGroups refills an empty list from WMI. The same count-to-flags mapping as
            // the AlwaysOn variant applies below.
            foreach (SqlGroup item in SqlGroups)
            {
                if (item.IsInstalled)
                {
                    installedGroupCount++;
                }
            }
            if (SqlGroups.Count == 0)
            {
                settings.IsInstalled = false;
                settings.AvailabilityForInstall = false;
            }
            else if (installedGroupCount == 0)
            {
                settings.IsInstalled = false;
                settings.AvailabilityForInstall = true;
            }
            else if (installedGroupCount < SqlGroups.Count)
            {
                settings.IsInstalled = true;
                settings.AvailabilityForInstall = true;
            }
            else if (installedGroupCount == SqlGroups.Count)
            {
                settings.IsInstalled = true;
                settings.AvailabilityForInstall = false;
            }
            else
            {
                settings.IsInstalled = false;
                settings.AvailabilityForInstall = false;
            }

            return settings;
        }

        #endregion Public_Methods

        #region WMI_Cluster_Properties

        ///<summary>
        /// GetClusterListProperties method
        ///<summary>
        ///<param> None </param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        internal void GetClusterListProperties()
        {
            if (IsWmiDataProviderValid())
            {
                wmiClusterDataProvider.QueryClusterList(); 
            }
            else
            {
                Logging.LogCreate().Debug("The wmiClusterDataProvider is invalid in ClusterConfigData.GetClusterListProperties()!");
            }
        }


        ///<summary>
        /// GetClusterNodeListProperties method
        ///<summary>
        ///<param> None </param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        internal void GetClusterNodeListProperties()
        {
            if (IsWmiDataProviderValid())
            {
                wmiClusterDataProvider.QueryClusterNodeList(); 
            }
            else
            {
                Logging.LogCreate().Debug("The wmiClusterDataProvider is invalid in ClusterConfigData.GetClusterNodeListProperties()!");
            }
        }

        ///<summary>
        /// GetClusterNetworkInterfaceProperties method
        ///<summary>
        ///<param> None </param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        internal void GetClusterNetworkInterfaceProperties()
        {
            if (IsWmiDataProviderValid())
            {
                wmiClusterDataProvider.QueryClusterNetworkInterface(); 
            }
            else
            {
                Logging.LogCreate().Debug("The wmiClusterDataProvider is invalid in ClusterConfigData.GetClusterNetworkInterfaceProperties()!");
            }
        }

        ///<summary>
        /// GetClusterNetworkProperties method
        ///<summary>
        ///<param> None </param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        internal void GetClusterNetworkProperties()
        {
            if (IsWmiDataProviderValid())
            {
                wmiClusterDataProvider.QueryClusterNetwork(); 
            }
            else
            {
                Logging.LogCreate().Debug("The wmiClusterDataProvider is invalid in ClusterConfigData.GetClusterNetworkProperties()!");
            }
        }

        ///<summary>
        /// GetClusterCSVProperties method
        ///<summary>
        ///<param> None </param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        internal void GetClusterCSVProperties()
        {
            if (IsWmiDataProviderValid())
            {
                wmiClusterDataProvider.QueryClusterCSV(); 
            }
            else
            {
                Logging.LogCreate().Debug("The wmiClusterDataProvider is invalid in ClusterConfigData.GetClusterCSVProperties()!");
            }
        }

        ///<summary>
        /// GetClusterGroupAgentProperties method
        ///<summary>
        ///<param> None </param>
        ///<returns>A MSClusterGroupAgent object</returns>
        ///<exceptions>None</exceptions>
        internal MSClusterGroupAgent GetClusterGroupAgentProperties()
        {
            if (IsWmiDataProviderValid())
            {
                if (wmiClusterDataProvider.AvAgentInfo != null)
                {
                    wmiClusterDataProvider.QueryClusterGroupAgent();
                    // The provider's agent replaces clusterAgent even when it is null, so a failed
                    // query discards any agent found earlier.
                    clusterAgent = wmiClusterDataProvider.MSClusterGroupAgent;
                    if (clusterAgent == null)
                    {
                        Logging.LogCreate().Error("Failed to retrieve a valid Cluster Agent from our WMI provider.");
                    }
                }
                else
                {
                    Logging.LogCreate().Error("wmiClusterDataProvider.AvAgentInfo is null in ClusterConfigData.GetClusterGroupAgentProperties()!"); 
                }
            }
            else
            {
                Logging.LogCreate().Debug("The wmiClusterDataProvider is invalid in ClusterConfigData.GetClusterGroupAgentProperties()!");
            }
            // The current clusterAgent is returned in every branch. If the query was skipped, this
            // is the agent from an earlier call, possibly null.
            return clusterAgent;
        }

        ///<summary>
        /// GetClusterGroupServices method
        ///<summary>
        ///<param> None </param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        internal void GetClusterGroupServices()
        {
            Logging.LogCreate().Debug(MethodBase.GetCurrentMethod().Name);
            if (IsWmiDataProviderValid())
            {
                wmiClusterDataProvider.QueryClusterGroupServices("");
            }
            else
            {
                Logging.LogCreate().Debug("The wmiClusterDataProvider is invalid in ClusterConfigData.GetClusterGroupServices()!");
            }
        }

        #endregion WMI_Cluster_Properties

        #region Cluster_Validation_Methods

        ///<summary>
        /// IsWmiDataProviderValid method
        ///<summary>
        ///<param></param>
        ///<returns>boolean</returns>
        internal bool IsWmiDataProviderValid()
        {
            bool isValid = false;
            if (wmiClusterDataProvider != null && wmiClusterDataProvider.IsWMIConnectionValid())
            {
                isValid = true;
            }
            if (!isValid)
            {
                // This is logged as an error on each failed check. Many getters call this method,
                // so an invalid provider produces repeated entries.
                Logging.LogCreate().Error("The WMI Data Provider is not valid.");
            }
            return isValid;
        }

        internal bool IsIpless()
        {
            // Requires a non-null data provider.
            return wmiClusterDataProvider.IsIPLessDag();
        }


        ///<summary>
        /// IsClusterValid method
        ///<summary>
        ///<param> And out parameter that will tell us what is invalid for message purposes </param>
        ///<returns>bool indicating if cluster configuration data is valid</returns>
        ///<exceptions>None</exceptions>
        internal bool IsClusterValid(ref string invalidClusterElements)
        {
            invalidClusterElements = string.Empty;

            bool isValid = true;

            // Valid cluster config data must have...
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Two messages are built in step. sb is newline-separated and goes to the caller;
            // sb_pt is space-separated, names internal fields, and goes only to the log.
            System.Text.StringBuilder sb_pt = new System.Text.StringBuilder();

            // Passing null checks the local node. All checks run and accumulate rather than
            // stopping at the first failure.
            if (!IsClusterServiceRunning(null))
            {
                sb.Append("The required 'Cluster Service' is not running.\n");
                sb_pt.Append("The required 'Cluster Service' is not running. ");
                isValid = false;
            }

            if (!IsWmiDataProviderValid())
            {
                sb.Append("The WMI ManagementScope is unavailable.\n");
                sb_pt.Append("The wmiClusterDataProvider is invalid. ");
                isValid = false;
            }
            else 
            {
                // Make sure we have a valid cluster name
                if (Helpers.IsStringUninitialized(ClusterName))
                {
                    sb.Append("The ClusterName is uninitialized.\n");
                    sb_pt.Append("The ClusterName is uninitialized. ");
                    isValid = false;
                }

                // Make sure we have a valid cluster status
                if (!Helpers.IsStringUninitialized(ClusterStatus))
                {
                    if (ClusterStatus != ClusterConstants.Cluster_Status_OK)
                    {
                        sb.Append("The ClusterStatus is not 'OK'.\n");
                        sb_pt.Append("The ClusterStatus is not 'OK'. ");
                        isValid = false;
                    }
                }

                // Make sure cluster lists are valid and not empty
                if (wmiClusterDataProvider.WmiClusterList == null)
                {
                    sb.Append("No available clusters were found.\n");
                    sb_pt.Append("The wmiClusterDataProvider.WmiClusterList is null. ");
                    isValid = false;
                }
                // A null list and an empty list give the same user text but distinct log text.
                if (wmiClusterDataProvider.WmiClusterList != null && wmiClusterDataProvider.WmiClusterList.Count <=0)
                {
                    sb.Append("No available clusters were found.\n");
                    sb_pt.Append("The wmiClusterDataProvider.WmiClusterList is empty. ");
                    isValid = false;
                }
                if (wmiClusterDataProvider.WmiClusterNodeList == null)
                {
                    sb.Append("No available cluster nodes were found.\n");
                    sb_pt.Append("The wmiClusterDataProvider.WmiClusterNodeList is null. ");
                    isValid = false;
                }
                if (wmiClusterDataProvider.WmiClusterNodeList != null && wmiClusterDataProvider.WmiClusterNodeList.Count <=0)
                {
                    sb.Append("No available cluster nodes were found.\n");
                    sb_pt.Append("The wmiClusterDataProvider.WmiClusterNodeList is empty. ");
                    isValid = false;
                }
                if (wmiClusterDataProvider.WmiClusterNetworkInterfaceList == null)
                {
                    sb.Append("No available cluster network interfaces were found.\n");
                    sb_pt.Append("The wmiClusterDataProvider.WmiClusterNetworkInterfaceList is null. ");
                    isValid = false;
                }
                if (wmiClusterDataProvider.WmiClusterNetworkInterfaceList != null && wmiClusterDataProvider.WmiClusterNetworkInterfaceList.Count <=0)
                {
                    sb.Append("No available cluster network interfaces were found.\n");
                    sb_pt.Append("The wmiClusterDataProvider.WmiClusterNetworkInterfaceList is empty. ");
                    isValid = false;
                }
                if (wmiClusterDataProvider.WmiClusterNetworkList == null)
                {
                    sb.Append("No available cluster networks were found.\n");
                    sb_pt.Append("The wmiClusterDataProvider.WmiClusterNetworkList is null. ");
                    isValid = false;
                }
                if (wmiClusterDataProvider.WmiClusterNetworkList != null && wmiClusterDataProvider.WmiClusterNetworkList.Count <=0)
                {
                    sb.Append("No available cluster networks were found.\n");
                    sb_pt.Append("The wmiClusterDataProvider.WmiClusterNetworkList is empty. ");
                    isValid = false;
                }

                // Make sure we have a IPv4 or IPv6 addresses available
                if (IPsInUse == NetworkIPsInUse.None)
                {
                    sb.Append("No cluster network IP addresses were found.\n");
                    sb_pt.Append("No cluster network IP addresses were found. ");
                    isValid = false;
                }
            }

            if (!isValid)
            {
                // invalidClusterElements stays empty when the cluster is valid.
                invalidClusterElements = sb.ToString();
                Logging.LogCreate().Warn("The current cluster data is not valid because: " + sb_pt.ToString());
            }
            return isValid;
        }

        ///<summary>
        /// IsVirtualClientValid method
        ///<summary>
        ///<param> None </param>
        ///<returns>bool indicating if cluster client configuration data is valid</returns>
        ///<exceptions>None</exceptions>
        internal bool IsVirtualClientValid()
        {
            bool isValid = true;

            // Valid cluster config data must have...
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            if (!IsWmiDataProviderValid())
            {
                sb.Append("wmiClusterDataProvider is invalid");
                isValid = false;
            }
            else
            {
                // Make sure we have a valid cluster name
                if (Helpers.IsStringUninitialized(ClusterName))
                {
                    sb.Append("ClusterName is uninitialized, ");
                    isValid = false;
                }

                // Make sure we know what cluster agent name to use for the avagent service to look for this node
                if (Helpers.IsStringUninitialized(ClusterServiceName))
                {
                    sb.Append("ClusterServiceName is uninitialized, ");
                    isValid = false;
                }

                // Make sure we know what cluster agent name to use for the avagent service to look for this node
                if (Helpers.IsStringUninitialized(ClusterAgentServiceResource))
                {
                    sb.Append("ClusterAgentServiceResource is uninitialized, ");
                    isValid = false;
                }


                // Make sure we know what agent name to use for the avagent service to look for this node
                if (Helpers.IsStringUninitialized(BackupAgentName))
                {
                    sb.Append("BackupAgentName is uninitialized, ");
                    isValid = false;
                }

                // Make sure we know what agent IP address to use for the avagent service to look for this node
                if (Helpers.IsStringUninitialized(BackupAgentIP))
                {
                    // Reading BackupAgentIP, BackupAgentMask and BackupAgentName runs their
                    // fallback getters. Those may cache values from the cluster agent or the
                    // selected network as a side effect of this check.
                    sb.Append("BackupAgentIP is uninitialized, ");
                    isValid = false;
                }

                // Make sure we know what agent IP address to use for the avagent service to look for this node
                if (Helpers.IsStringUninitialized(BackupAgentMask))
                {
                    sb.Append("BackupAgentMask is uninitialized, ");
                    isValid = false;
                }

                // Make sure we know what agent service name to use for the avagent service to look for this node
                if (Helpers.IsStringUninitialized(BackupAgentServiceName))
                {
                    sb.Append("BackupAgentServiceName is uninitialized, ");
                    isValid = false;
                }
            }

            if (!isValid)
            {
                // Failures are logged at Info level only; no detail is returned to the caller.
                Logging.LogCreate().Info("The current cluster client data is not valid because: " + sb.ToString());
            }
            return isValid;
        }

        internal bool DoesClusterGroupExist()
        {
            bool exists = true;
            // The ClusterGroup getter substitutes a default name when the field is uninitialized.
            // This method checks the result after that substitution.
            if (Helpers.IsStringUninitialized(ClusterGroup))
            {
                exists = false;
            }

            return exists;
        }

        internal bool DoesClusterAgentResourceExist()
        {
            bool exists = false;
            // A null provider counts as not existing. Each call logs the outcome.
            if (wmiClusterDataProvider != null)
            {
                exists = wmiClusterDataProvider.DoesClusterAgentResourceExist();
            }
            
            if (exists)
            {
                Logging.LogCreate().Info("The cluster agent resource currently exists.");
            }
            else
            {
                Logging.LogCreate().Warn("The cluster agent resource does not exist. This is expected if the cluster has not yet been configured.");
            }

            return exists;
        }


        ///<summary>
        /// ArePluginsInstalled method
        ///<summary>
		internal void ArePluginsInstalled(string nodeName, PlugIn currPlugin, ref bool isWindowsBaseInstalled, ref bool isDesiredPlugInInstalled)
        {
            isWindowsBaseInstalled = false;
            isDesiredPlugInInstalled = false;
            string agentShortNameToCheckFor = string.Empty;

            try
            {
                // The proxy file server plug-in and any plug-in without a registry short name are
                // checked against the base client name instead.
                if (currPlugin != null && !String.IsNullOrEmpty(currPlugin.ShortNameRegistry) && currPlugin.PlugInType != PlugIn.PlugInTypes.ProxyFileServer)
                {
                    agentShortNameToCheckFor = currPlugin.ShortNameRegistry;
                }
                else
                {
                    agentShortNameToCheckFor = String.Format(ClusterConstants.baseClientName,ClusterConstants.AppFullName);
                }
                Logging.LogCreate().Debug(String.Format("Checking to see if '{0}' is installed on node '{1}'...", agentShortNameToCheckFor, nodeName));
                using RegistryKey rkBaseKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, nodeName);
                using RegistryKey rkUninstallKey = rkBaseKey.OpenSubKey(UninstallKey);
                // OpenSubKey returns null when the Uninstall key is missing, and GetSubKeyNames
                // then throws. The outer catch reports that as an open failure. The using
                // declarations close both keys when the try block exits.
                String[] subkeynames = rkUninstallKey.GetSubKeyNames();
                foreach (string keyname in subkeynames)
                {
                    try
                    {
                        using (RegistryKey rkSubKey = rkUninstallKey.OpenSubKey(keyname))
                        {
                            // A subkey that vanished since listing gives a null key, and a
                            // non-string DisplayName fails the cast. Both land in the inner catch,
                            // and the scan moves on to the next subkey.
                            String displayname = (String)rkSubKey.GetValue(DisplayNameValue);
                            if (!string.IsNullOrEmpty(displayname))
                            {
                                // First route: an entry naming the base client marks the base as
                                // installed. It also counts as the plug-in when it contains the
                                // target name.
                                if (displayname.Contains(String.Format(ClusterConstants.baseClientNameStr,ClusterConstants.AppShortName)))
                                {
                                    isWindowsBaseInstalled = true;
                                    Logging.LogCreate().Debug(String.Format("Check if '{0}' is part of '{1}'", agentShortNameToCheckFor, displayname));
                                    if (displayname.Contains(agentShortNameToCheckFor))
                                    {
                                        isDesiredPlugInInstalled = true;
                                    }
                                }
                                // Second route: an entry containing BackupPlugInName and the
                                // target name marks the plug-in without touching the base flag, so
                                // the plug-in can be found before the base entry.
                                if (!string.IsNullOrEmpty(agentShortNameToCheckFor) && displayname.Contains(ClusterConstants.BackupPlugInName))
                                {
                                    if (displayname.Contains(agentShortNameToCheckFor))
                                    {
                                        if (!isDesiredPlugInInstalled)
                                        {
                                            isDesiredPlugInInstalled = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception Ex)
                    {
                        isDesiredPlugInInstalled = false;
                        Logging.LogCreate().Info("Unexpected exception while retrieving 'DisplayName' key value for '" + keyname + "' on node '" + nodeName + "'. The error is : " + Ex.Message);
                    }
                    // The scan stops only when both flags are set; otherwise every subkey is read.
                    if(isWindowsBaseInstalled)
                    {
                        if (isDesiredPlugInInstalled)
                        {
                            break; // Only way this will not get out of the loop here is if the plugin indicator check ("Backup Agent") fails later
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any failure to open the remote registry leaves the plug-in flag false. A base
                // flag that was already set is kept.
                isDesiredPlugInInstalled = false;
                Logging.LogCreate().Error("Unexpected exception while opening 'HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall' on node '" + nodeName + "'. The error is : " + Ex.Message);
                String remoteErrorMsg = "Make sure that '" + nodeName + "' is on the network, has remote administration enabled, and that the Remote Registry service is running";
                
                Logging.LogCreate().Error(remoteErrorMsg);
            }

            Logging.LogCreate().Debug("Determined that the base client " + (isWindowsBaseInstalled ? "is" : "is not") + " installed and the desired plug-in " + (isDesiredPlugInInstalled ? "is" : "is not") + " installed on node '" + nodeName + "'");
        }


        ///<summary>
        /// IsAgentInstalledOnNode method
        ///<summary>
        ///<param>
        ///<returns>bool</returns>
        ///<exceptions>None</exceptions>
        internal bool IsAgentInstalledOnNode(string nodeName, string agentServiceName, VirtualClientTypes clientType)
        {
            bool agentServiceInstalled = false;
            try
            {
                // ServiceController does not contact the node until ServiceHandle is read. A
                // missing service or an unreachable node then throws, which the catch turns into
                // false.
                using (ServiceController svc = new ServiceController(agentServiceName, nodeName))
                if (svc != null && svc.ServiceHandle != null)
                {
                    Logging.LogCreate().Info( "The agent '" +
                                              agentServiceName +
                                              "' was found to be installed on node '" +
                                              nodeName + "'");
                    agentServiceInstalled = true;
                    svc.Close();
                }
            }
            catch (Exception Ex)
            {
                agentServiceInstalled = false;
                Logging.LogCreate().Warn("The agent '" + agentServiceName + "' was not found to be installed on node '" + nodeName + "' due to the following error: " + Ex.Message);
            }
            return agentServiceInstalled;
        }

        ///<summary>
        /// IsClusterServiceRunning method
        ///<summary>
        ///<param>nodeName - the node to check, or null/empty for the local node</param>
        ///<returns>bool</returns>
        ///<exceptions>None</exceptions>
        internal static bool IsClusterServiceRunning(string nodeName)
        {
            bool clusterServiceRunning = false;
            try
            {
                ServiceController svc = null;
                // Null, empty or whitespace selects the local machine. nodeName is then replaced
                // by a placeholder that is used only in log text.
                if (String.IsNullOrWhiteSpace(nodeName))
                {
                    svc = new ServiceController(ClusterConstants.ClusterServiceName);
                    nodeName = "<local node>";
                }
                else
                {
                    svc = new ServiceController(ClusterConstants.ClusterServiceName, nodeName);
                }
                using (svc)
                if (svc != null && svc.ServiceHandle != null)
                {
                    // Only Running counts. States such as StartPending or Paused return false,
                    // with a warning naming the state.
                    if (svc.Status == ServiceControllerStatus.Running)
                    {
                        clusterServiceRunning = true;
                        Logging.LogCreate().Info("The 'Cluster Service' is installed and 'Running' on node '" + nodeName + "'");
                    }
                    else
                    {
                        clusterServiceRunning = false;
                        Logging.LogCreate().Warn("The 'Cluster Service' is installed on node '" + nodeName + "' but is not in the required 'Running' state. It is in the '" + svc.Status.ToString() + "' state.");
                    }
                    svc.Close();
                }
                else
                {
                    clusterServiceRunning = false;
                    Logging.LogCreate().Warn("The 'Cluster Service' is not installed on node '" + nodeName + "'");
                }
            }
            catch (Exception Ex)
            {
                clusterServiceRunning = false;
                Logging.LogCreate().Warn("Unable to determine if the 'Cluster Service' is running on node '" + nodeName + "' due to the following error: " + Ex.Message);
            }
            return clusterServiceRunning;
        }

        ///<summary>
        /// ClearClusterData method
        ///<summary>
        ///<param> None </param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        internal void ClearClusterData()
        {
            // This does nothing when the provider is null.
            if (wmiClusterDataProvider != null)
            {
                wmiClusterDataProvider.ClearPluginsData();
                // These lists are cleared in place, so anyone holding them sees them emptied.
                // Their getters fetch from WMI on the next read because they refill empty lists.
                availabilityGroups.Clear();
                sqlGroups.Clear();
                clusterGroupServiceList.Clear();
                Logging.LogCreate().Debug("Finished cleaning...");
            }
        }

        #endregion Cluster_Validation_Methods

        #region Private_Methods

        ///<summary>
        /// GetClusterName method
        ///<summary>
        ///<param>None</param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        private void GetClusterName()
        {
            string name = ClusterConstants.NotAvailableStringConst;
            if (wmiClusterDataProvider != null && wmiClusterDataProvider.WmiClusterList != null && wmiClusterDataProvider.WmiClusterList.Count > 0)
            {
                // Only the first cluster in the WMI list is used.
                name = wmiClusterDataProvider.WmiClusterList[0].Name;
            }
            else
            {
                Logging.LogCreate().Error("Unable to get the cluster name because the cluster list is invalid or empty.");
            }
            // The field is written directly, bypassing the setter's log line. On failure it
            // becomes the not-available constant.
            clusterName = name;
        }

        ///<summary>
        /// GetClusterStatus method
        ///<summary>
        ///<param>None</param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        private void GetClusterStatus()
        {
            string status = ClusterConstants.NotAvailableStringConst;
            if (wmiClusterDataProvider != null && wmiClusterDataProvider.WmiClusterList != null && wmiClusterDataProvider.WmiClusterList.Count > 0)
            {
                status = wmiClusterDataProvider.WmiClusterList[0].Status;
                // The not-available value is excluded so that a missing status does not produce
                // the bad-state warning.
                if (status != ClusterConstants.Cluster_Status_OK && status != ClusterConstants.NotAvailableStringConst)
                {
                    Logging.LogCreate().Warn("Cluster '" + clusterName + "' was found to be in the '" + status + "' state. Unless corrected, this will not work as a valid cluster for configuration purposes.");
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to get the cluster status because the cluster list is invalid or empty.");
            }
            clusterStatus = status;
        }

		///<summary>
		/// GetClusterNodes method
		///<summary>
		///<param></param>
		///<returns>List of nodes</returns>
		///<exceptions></exceptions>
		public List<ClusterNode> RetrieveClusterNodeList()
        {
            List<ClusterNode> resultList = new List<ClusterNode>();
            // The interface list must be non-empty even just to collect node names; with no
            // interfaces the result is empty.
            if (wmiClusterDataProvider != null && wmiClusterDataProvider.WmiClusterNetworkInterfaceList != null && wmiClusterDataProvider.WmiClusterNetworkInterfaceList.Count > 0)
            {
                if (wmiClusterDataProvider.WmiClusterNodeList != null)
                {
                    foreach (MSClusterNode node in wmiClusterDataProvider.WmiClusterNodeList)
                    {
                        // If the cluster node is down, do not allow it or we will get a connection exception
                        if (node.State == ClusterNodeState.Down || node.State == ClusterNodeState.Unknown)
                        {
                            Logging.LogCreate().Info("Cluster node '" + node.Name + "' is down or in an unknown state.");
                        }
                        else
                        {
                            bool isBase, isFS, isEXCH;
                            isBase = isFS = isEXCH = false; // Initially we are not checking
                            ClusterNode cn = new ClusterNode(node.Name, node.State, isFS, isEXCH, isBase);
                            cn.IsClusterOwner = node.IsClusterOwner;
                            cn.MajorVersion = (int)node.MajorVersion;
                            cn.MinorVersion = (int)node.MinorVersion;
                            //For Windows Server 2016, we need is Server to equal True.
                            cn.OS = GetBaseOSNameFromVersion(cn.MajorVersion, cn.MinorVersion,true, (int)node.BuildNumber);
                            // Nodes below major version 6 get empty address lists and no interface
                            // lookup.
                            if (node.MajorVersion < 6)
                            {
                                Logging.LogCreate().Info("Unable to collect IP related properties for node '" + node.Name + "'. This is expected on Windows 2003.");
                                cn.IPv4AddressList = new List<string>();
                                cn.IPv6AddressList = new List<string>();
                            }
                            else
                            {
                                foreach (MSClusterNetworkInterface nic in wmiClusterDataProvider.WmiClusterNetworkInterfaceList)
                                {
                                    // Interfaces are matched to nodes by exact, case-sensitive
                                    // name. A node with several matching interfaces gets all their
                                    // addresses appended in list order.
                                    if (nic.Node == null)
                                    {
                                        Logging.LogCreate().Error("Invalid Node property for '" + nic.Name + "'.");
                                    }
                                    else if (nic.Node.Equals(cn.Name))
                                    {
                                        // Node, IPv4 
                                        if (cn.IPv4AddressList == null)
                                        {
                                            cn.IPv4AddressList = new List<string>();
                                        }
                                        for (int i = 0; i < nic.IPv4AddressArray.Length; i++)
                                        {
                                            cn.IPv4AddressList.Add(nic.IPv4AddressArray[i]);
                                        }
                                        // Node, IPv6 
                                        if (cn.IPv6AddressList == null)
                                        {
                                            cn.IPv6AddressList = new List<string>();
                                        }
                                        for (int i = 0; i < nic.IPv6AddressArray.Length; i++)
                                        {
                                            cn.IPv6AddressList.Add(nic.IPv6AddressArray[i]);
                                        }
                                    }
                                }
                            }
                            Logging.LogCreate().Info(String.Format("Adding the following cluster node to our list: name = {0}, state = {1}",cn.Name, cn.State));
                            resultList.Add(cn);
                        }
                    }
                }
                else
                {
                    Logging.LogCreate().Error("Unable to get the cluster node list because the cluster node list is invalid.");
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to get the cluster node list because the cluster network interface list is invalid or empty.");
            }
            return resultList;
        }

        ///<summary>
        /// GetClusterMountPoints method
        ///<summary>
        ///<param>None</param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        private void RetrieveClusterCSVMountList()
        {
            // The list is cleared first, so an invalid provider leaves it empty, which makes the
            // ClusterMountPoints getter try again on the next read.
            clusterMountPoints.Clear();
            if (wmiClusterDataProvider != null && wmiClusterDataProvider.WmiClusterCSVList != null)
            {
                foreach (MSClusterCSV csv in wmiClusterDataProvider.WmiClusterCSVList)
                {
                    Logging.LogCreate().Info("Adding '" + csv.Name + "' to the list of CSV mount points.");
                    clusterMountPoints.Add(csv.Name);
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to retrieve the list of CSV mount points because our WMI connection is invalid");
            }
        }

        ///<summary>
        /// GetClusterSqlGroups method
        ///<summary>
        ///<param>None</param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        private void RetrieveClusterSqlGroupList()
        {
            // The list is cleared in place before refilling, so the SqlGroups getter hands out the
            // same instance each time. An invalid provider leaves it empty.
            sqlGroups.Clear();
            if (wmiClusterDataProvider != null && wmiClusterDataProvider.WmiSqlGroupList != null)
            {
                foreach (MSSqlGroup group in wmiClusterDataProvider.WmiSqlGroupList)
                {
                    SqlGroup sg = new SqlGroup(group.Name, group.Listeners, group.IsInUse, group.Nodes, "service Name", group.CurrentOwner, group.ShareDisks, group.ClusterGroupService);
                    Logging.LogCreate().Info("Adding '" + sg.Name + "' to the list of SQL groups.");
                    sqlGroups.Add(sg);
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to retrieve the list of cluster SQL groups because our WMI connection is invalid");
            }
        }

        ///<summary>
        /// GetClusterAvailabilityGroups method
        ///<summary>
        ///<param>None</param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        private void RetrieveClusterAvailabilityGroupList()
        {
            // The list is cleared in place, keeping the instance that the AvailabilityGroups
            // setter and getter share.
            availabilityGroups.Clear();
            if (wmiClusterDataProvider != null && wmiClusterDataProvider.WmiAvailabilityGroupList != null)
            {
                foreach (MSAvailabilityGroup group in wmiClusterDataProvider.WmiAvailabilityGroupList)
                {
                    AvailabilityGroup ag = new AvailabilityGroup(group.Name, group.Listeners, group.IsInUse, group.Nodes, group.ResourceName, group.CurrentOwner, group.ClusterGroup, group.ResourceNetworkName);
                    Logging.LogCreate().Info(String.Format("Adding '{0}' to the list of availability groups. Cluster group = '{1}'; Cluster Resource Network Name = '{2}'", ag.Name, group.ClusterGroup, group.ResourceNetworkName));
                    availabilityGroups.Add(ag);
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to retrieve the list of cluster availability groups because our WMI connection is invalid");
            }
        }

        ///<summary>
        /// GetClusterAgents method
        ///<summary>
        ///<param>None</param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        private void RetrieveClusterAgentsList()
        {
            // This list holds the provider's agent objects themselves rather than copies made
            // here.
            clusterAgents.Clear();
            if (wmiClusterDataProvider != null && wmiClusterDataProvider.WmiClusterGroupAgents != null)
            {
                foreach (MSClusterGroupAgent clusterAgent in wmiClusterDataProvider.WmiClusterGroupAgents)
                {
                    Logging.LogCreate().Info("Adding '" + clusterAgent.BackupAgentName + "' to the list of cluster agents.");
                    clusterAgents.Add(clusterAgent);
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to retrieve the list of cluster agents because our WMI connection is invalid");
            }
        }

        ///<summary>
        /// GetClusterSharepointGroups method
        ///<summary>
        ///<param>None</param>
        ///<returns>N/A</returns>
        ///<exceptions>None</exceptions>
        private void RetrieveClusterSharepointGroupList()
        {
            sharepointGroups.Clear();
            if (wmiClusterDataProvider != null && wmiClusterDataProvider.WmiSharepointGroupList != null)
            {
                foreach (MSSharepointGroup group in wmiClusterDataProvider.WmiSharepointGroupList)
                {
                    SharepointGroup sg = new SharepointGroup(group.Name, group.Listeners, group.IsInUse, group.Nodes, "Service Name", group.CurrentOwner, group.ShareDisks, group.ClusterGroupService);
                    Logging.LogCreate().Info("Adding '" + sg.Name + "' to the list of SharePoint groups.");
                    sharepointGroups.Add(sg);
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to retrieve the list of cluster SharePoint groups because our WMI connection is invalid");
            }
        }

        ///<summary>
        /// GetClusterNetworkList method
        ///<summary>
        ///<param>None</param>
        ///<returns>List of cluster networks objects and sets the _clusterNetworks list of cluster network objects</returns>
        ///<exceptions>None</exceptions>
        private void RetrieveClusterNetworkList()
        {
            // Networks are built into a separate list and swapped in only after every conversion
            // succeeds; on an exception the previous networks stay. The swap assigns a new
            // instance, so lists obtained earlier from ClusterNetworks do not see the refresh.
            List<ClusterNetwork> networkList = new List<ClusterNetwork>();
            if (wmiClusterDataProvider != null && wmiClusterDataProvider.WmiClusterNetworkList != null)
            {
                try
                {
                    foreach (MSClusterNetwork network in wmiClusterDataProvider.WmiClusterNetworkList)
                    {
                        ClusterNetwork cn = new ClusterNetwork(network.Name, network.Address, network.AddressMask, network.Ipv4Addresses,
                                                                network.Ipv4PrefixLengths, network.Ipv6Addresses, network.Ipv6PrefixLengths,
                                                                network.State, network.Role);
                        Logging.LogCreate().Info("Adding '" + cn.Name + "' to the list of cluster networks.");
                        networkList.Add(cn);
                    }
                    clusterNetworks = networkList;
                }
                catch (Exception Ex)
                {
                    Logging.LogCreate().Error("Unable to create the list of cluster networks due to the following error: " + Ex.Message);
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to create the list of cluster networks because our WMI connection is invalid");
            }
        }

        ///<summary>
        /// GetClusterGroupServices method
        ///<summary>
        ///<param>None</param>
        ///<returns>List of cluster group service objects and sets the _clusterGroupServiceList list of cluster group service objects</returns>
        ///<exceptions>None</exceptions>
        private void RetrieveClusterGroupServices()
        {
            Logging.LogCreate().Debug(MethodBase.GetCurrentMethod().Name);
            // As with networks, the previous list survives a failed conversion. A successful one
            // replaces the instance rather than refilling it.
            List<ClusterGroupService> groupServiceList = new List<ClusterGroupService>();
            // Note that this collection is obtain through a more specific query than the "DefaultClusterResources" WMI collection
            if (wmiClusterDataProvider != null && wmiClusterDataProvider.WmiClusterGroupServices != null)
            {
                try
                {
                    foreach (MSClusterGroupService cgs in wmiClusterDataProvider.WmiClusterGroupServices)
                    {
                        ClusterGroupService newGroup = new ClusterGroupService(cgs);
                        Logging.LogCreate().Debug("Adding '" + newGroup.Name + "' of type '" + newGroup.ClusterGroupType.ToString() + "' to the list of cluster group services.");
                        groupServiceList.Add(newGroup);
                    }
                    clusterGroupServiceList = groupServiceList;
                }
                catch (Exception Ex)
                {
                    Logging.LogCreate().Error("Unable to create the list of cluster group services due to the following error: " + Ex.Message);
                }
            }
            else
            {
                Logging.LogCreate().Error("Unable to create the list of cluster group services because our WMI connection is invalid");
            }
        }

        ///<summary>
        /// GetClusterFileServers method
        ///<summary>
        ///<param>None</param>
        ///<returns>List of cluster file server objects and sets the clusterFileServers list of cluster file server objects</returns>
        ///<exceptions>None</exceptions>
        private void RetrieveClusterFileServers()
        {
            // The old instance is emptied before being replaced, so anyone still holding it sees
            // an empty list rather than stale entries.
            clusterFileServers.Clear();

            clusterFileServers = FileServerBrowse.GetFileServersByCluster(ClusterName);
        }


		///<summary>
		/// GetSelectedClusterNetwork method
		///<summary>
		///<param>None</param>
		///<returns>N/A</returns>
		///<exceptions>None</exceptions>
		private void GetSelectedClusterNetwork()
       {
          // With no networks the method returns without assigning selectedClusterNetwork, which
          // then stays null. Reading ClusterNetworks here can itself start a WMI retrieval,
          // because that getter refills an empty list.
          if (ClusterNetworks.Count < 1)
          {
             Logging.LogCreate().Error("Unable to get the selected cluster network because there are no cluster networeks available.");
             return;
          }
         
            //  Only a network that allows both internal and client access
            // By default the cluster cluster provides a network for both Internal Cluster Communications and client access.
            ClusterNetwork selectedNetwork = null;
            // Selection order is: an agent-selected network matched by name, then a network with
            // the InternalAndClient role, then ClusterNetworks[0]. This loop has no break, so when
            // several networks have the InternalAndClient role the last one in list order is kept.
            // Example: for [A Internal, B InternalAndClient, C InternalAndClient] with no agent
            // selection the result is C, and with agent selection "a" the result is A.
            foreach (ClusterNetwork cn in ClusterNetworks)
            {
                if (cn.Role == ClusterNetworkRole.ClusterNetworkRoleInternalAndClient)
                {
                    selectedNetwork = cn;
                }
            }
            if (selectedNetwork == null)
            {
                selectedNetwork = ClusterNetworks[0];
            }

            if (clusterAgent != null)
            {
                // Make sure that we are able to retrieve the name of the selected cluster network
                if (!Helpers.IsStringUninitialized(clusterAgent.SelectedClusterNetwork))
                {
                    try
                    {
                        // Find the network object from the network list using the selected cluster network
                        foreach (ClusterNetwork cn in ClusterNetworks)
                        {
                            // Both names are upper-cased before comparing, so "Public" matches
                            // "PUBLIC". If no name matches, the role-based choice made above is
                            // kept without any further log line.
                            if (cn.Name.ToUpper().Equals(clusterAgent.SelectedClusterNetwork.ToUpper()))
                            {
                                selectedNetwork = cn;
                                Logging.LogCreate().Debug("Setting selected cluster network as '" + selectedNetwork.Name + "'");
                                break;
                            }
                        }
                    }
                    catch (Exception Ex)
                    {
                        Logging.LogCreate().Error("Unable to get the selected cluster network due to the following error: " + Ex.Message + ". We will use the first one found: '" + selectedNetwork.Name + "'");
                    }
                }
                else
                {
                    Logging.LogCreate().Warn("Unable to get the selected cluster network because the cluster group agent does not have a selected cluster network. We will use the first one found: '" + selectedNetwork.Name + "'");
                }
            }
            else
            {
               Logging.LogCreate().Warn("Unable to get the selected cluster network because the cluster group agent is invalid.. We will use the first one found: '" + selectedNetwork.Name + "'");

            }

            Logging.LogCreate().Info("Setting selected cluster network '" + selectedNetwork.Name + "'.");
           selectedClusterNetwork = selectedNetwork; // This is the resource that the avagent will be using
        }
        #endregion Private_Methods



		internal void GetGarladexServerName()
		{
			string sName = String.Empty;
			if (clusterAgent != null)
			{
				try
				{
					IPAddress temp;
					bool pass = IPAddress.TryParse(clusterAgent.GarladexServerName, out temp);
					if (!pass)
					{  
						sName = clusterAgent.GarladexServerName;
					}
				}
				catch (Exception Ex)
				{
					Logging.LogCreate().Error(String.Format(ErrorMsg.Error_Unable_Get_Server_Name, ClusterConstants.AppShortName, Ex.Message));
				}
			}
			else
			{
				Logging.LogCreate().Error(String.Format(ErrorMsg.Error_Unable_Get_Server_Name_Invalid_Agent, ClusterConstants.AppShortName));

			}
			Logging.LogCreate().Info(String.Format(ErrorMsg.Info_Setting_Server_Name, ClusterConstants.AppShortName, sName));
			// An empty result is stored as empty. The GarladexServerName getter therefore calls
			// this method again, with its log lines, on every read until a name is found.
			garladexServerName = sName;
		}

		internal void GetGarladexServerIP()
		{
			string sIP = String.Empty;
			if (clusterAgent != null)
			{
				try
				{
					IPAddress temp;
					// This is the mirror of GetGarladexServerName: only a value that parses as an
					// IPAddress is kept. For any given agent value, exactly one of the two fields
					// ends up non-empty.
					bool pass = IPAddress.TryParse(clusterAgent.GarladexServerName, out temp);
					if (pass)
					{
						sIP = clusterAgent.GarladexServerName;
					}
				}
				catch (Exception Ex)
				{
					Logging.LogCreate().Error(String.Format(ErrorMsg.Error_Unable_Get_Server_IP,ClusterConstants.AppShortName, Ex.Message));
				}
			}
			else
			{
				Logging.LogCreate().Error(String.Format(ErrorMsg.Error_Unable_Get_Server_IP_Invalid_Agent, ClusterConstants.AppShortName));
			}
			Logging.LogCreate().Info(String.Format(ErrorMsg.Info_Setting_Server_IP, ClusterConstants.AppShortName, sIP));
			// An empty result is stored, so the GarladexServerIP getter repeats this lookup and
			// its logging on each read while the agent value is a host name.
			garladexServerIP = sIP;
		}

		#endregion Public_Members
		#region Properties

		#region Public_Properties


        ///<summary>
        /// OsVersion property
        ///<summary>
        internal OSVersionType OsVersion
        {
            get { return osVersion; }
            set { osVersion = value; }
        }

        ///<summary>
        /// LocalNodeName property
        ///<summary>
        internal string LocalNodeName
        {
            get { return localNodeName; }
            set { localNodeName = value; }
        }

        ///<summary>
        /// IsFirstTimeThrough property..this is for first time plugin app launch detection only
        ///<summary>
        internal bool IsFirstTimeThrough
        {
            get { return isFirstTimeThrough; }
            set { isFirstTimeThrough = value; }
        }


        ///<summary>
        /// CurrentNetworkIP property..this is depedent on the OS vesion
        ///<summary>
        internal NetworkIPsInUse IPsInUse
        {
            // The value is computed on every read and every found address is logged; nothing is
            // cached. IsClusterValid reads it once per validation.
            get
            {
                bool atLeastOneIpv4 = false;
                bool atLeastOneIpv6 = false;
                NetworkIPsInUse ipInUse = NetworkIPsInUse.None;
                // This reads the clusterNetworks field, not the ClusterNetworks property. An empty
                // list is not refilled from WMI here, so it yields None unless the OS is Windows
                // 2003.
                foreach (ClusterNetwork cn in clusterNetworks)
                {
                    // Check for IPv4 address and make sure it is not empty
                    if (cn.Ipv4Addresses != null && cn.Ipv4Addresses.Count > 0 && cn.Ipv4Addresses[0] != string.Empty)
                    {

                        Logging.LogCreate().Info("Found Cluster Network IPv4 address: " + cn.Ipv4Addresses[0]);
                        atLeastOneIpv4 = true;
                    }

                    // Check for IPv6 address and make sure it is not empty
                    if (cn.Ipv6Addresses != null && cn.Ipv6Addresses.Count > 0 && cn.Ipv6Addresses[0] != string.Empty)
                    {
                        Logging.LogCreate().Info("Found Cluster Network IPv6 address: " + cn.Ipv6Addresses[0]);
                        atLeastOneIpv6 = true;
                    }
                }

                if (atLeastOneIpv6 && atLeastOneIpv4)
                {
                    Logging.LogCreate().Info("Cluster Network has both IPv4 and IPv6 addresses.");
                    ipInUse = NetworkIPsInUse.IPv4AndIPv6;
                }
                else if (atLeastOneIpv6 && !atLeastOneIpv4)
                {
                    Logging.LogCreate().Info("Cluster Network has only IPv6 addresses.");
                    ipInUse = NetworkIPsInUse.IPv6;
                }
                else if (atLeastOneIpv4 && !atLeastOneIpv6)
                {
                    Logging.LogCreate().Info("Cluster Network has only IPv4 addresses.");
                    ipInUse = NetworkIPsInUse.IPv4;
                }
                else
                {
                    // This branch is reached only when no network has a non-empty first IPv4 or
                    // IPv6 address. GetOSVersion runs a WMI query and also updates the cached
                    // osVersion field, so reading IPsInUse can change OsVersion.
                    OSVersionType os = this.GetOSVersion();
                    if (os == OSVersionType.Win2003SP2)
                    {
                        ipInUse = NetworkIPsInUse.IPv4;
                        Logging.LogCreate().Info("Windows 2003 Cluster Network. Assuming IPv4 IP.");
                    }
                    else
                    {
                        Logging.LogCreate().Error("No Cluster IP addresses found!");
                    }

                }
                return ipInUse;
            }
        }

        ///<summary>
        /// StorageType property..this tells us the CSV or a Failover cluster for this cluster and operating system
        ///<summary>
        internal ClusterStorageType StorageType
        {
            get
            {
                ClusterStorageType storageType = ClusterStorageType.Unknown;
                if (IsWmiDataProviderValid())
                {
                    storageType = wmiClusterDataProvider.StorageType;
                }
                else
                {
                    Logging.LogCreate().Warn("Unable to get our cluster storage type because our WMI data provider is invalid");
                }
                return storageType; 
            }

            set
            {
                if (IsWmiDataProviderValid())
                {
                    wmiClusterDataProvider.StorageType = value;
                    Logging.LogCreate().Info("Setting our cluster storage type to '" + wmiClusterDataProvider.StorageType.ToString() + "'.");

                }
                else
                {
                    Logging.LogCreate().Warn("Unable to set our cluster storage type because our WMI data provider is invalid");
                }
            }
        }

        ///<summary>
        /// ClusterName property
        ///<summary>
        internal string ClusterName
        {
            get
            {
                // The name is reloaded from the first WMI cluster whenever the field is
                // uninitialized.
                if (Helpers.IsStringUninitialized(this.clusterName))
                {
                    GetClusterName();
                }
                return clusterName; 
            }
            set
            {
                // value must not be null, because the log line calls value.ToString() before
                // assignment. The same holds for the other logging setters below.
                Logging.LogCreate().Debug("Changing ClusterConfigData.ClusterName from '" + clusterName.ToString() + "' to '" + value.ToString() + "'.");
                clusterName = value;
            }
        }

        ///<summary>
        /// ClusterStatus property
        ///<summary>
        internal string ClusterStatus
        {
            get
            {
                if (Helpers.IsStringUninitialized(clusterStatus))
                {
                    GetClusterStatus();
                }
                return clusterStatus;
            }
            set
            {
                Logging.LogCreate().Debug("Changing ClusterConfigData.ClusterStatus from '" + clusterStatus.ToString() + "' to '" + value.ToString() + "'.");
                clusterStatus = value;
            }
        }

        ///<summary>
        /// BackupAgentServiceName property
        ///<summary>
        internal string BackupAgentServiceName
        {
            get 
            {
                // An empty field reads as the not-available constant, so this getter never returns
                // an empty string.
                if (backupAgentServiceName.Length > 0)
                {
                    return backupAgentServiceName; 
                }
                return ClusterConstants.NotAvailableStringConst;
            }
            set 
            {
                Logging.LogCreate().Debug("Changing ClusterConfigData.BackupAgentServiceName from '" + backupAgentServiceName.ToString() + "' to '" + value.ToString() + "'.");
                backupAgentServiceName = value;
            }
        }

        ///<summary>
        /// ClusterServiceName property
        ///<summary>
        internal string ClusterServiceName
        {
            get { return clusterServiceName; }
            set
            {
                Logging.LogCreate().Debug("Changing ClusterConfigData.ClusterServiceName from '" + clusterServiceName.ToString() + "' to '" + value.ToString() + "'.");
                clusterServiceName = value;
                // The value is stored trimmed. A null value throws in the log line above before
                // anything is stored.
                clusterServiceName = clusterServiceName.Trim();
            }
        }
			

        ///<summary>
        /// IsClusterEnvDirty property..this is for first time plugin app launch detection only
        ///<summary>
        internal bool IsClusterEnvDirty
        {
         get { return isClusterEnvDirty; }
         set
         {
                Logging.LogCreate().Debug("Changing ClusterConfigData.IsClusterEnvDirty from '" + isClusterEnvDirty.ToString() + "' to '" + value.ToString() + "'.");
            isClusterEnvDirty = value;
            }
        }

        ///<summary>
        /// ClusterNetworks property..this is a read only list of the current cluster nodes
        ///<summary>
        internal List<ClusterNetwork> ClusterNetworks
        {
            get
            {
                // Re-grab the networks if after a refresh our list is reset
                if (clusterNetworks == null || clusterNetworks.Count == 0)
                {
                    // Empty results are never cached, so on a cluster with no networks every read
                    // repeats the WMI retrieval.
                    RetrieveClusterNetworkList();   // Grabs the networks from WMI
                }
                return clusterNetworks;
            }
            set
            {
                // This is becuase the details view is binding to this list and directly modifying it
                clusterNetworks.Clear();
                // Clear runs before AddRange, so passing the very list this getter returned
                // empties it. The same holds for every Clear/AddRange setter in this class.
                // Keeping the instance keeps bound views attached.
                clusterNetworks.AddRange(value);
                // The users list is overwritten on every set, dropping any earlier user selection.
                UsersClusterNetworks = value;   // By adding this to our cluster network list, now we need to add them to our selectable list
            }
        }

        ///<summary>
        /// ClusterSqlGroups property..this is a read only list of the current cluster SQL groups
        ///<summary>
        internal List<SqlGroup> SqlGroups
        {
            get
            {
                // Re-grab the SQL groups if after a refresh our list is reset
                if (sqlGroups == null || sqlGroups.Count == 0)
                {
                    // The same refetch-on-empty rule applies, so a cluster without SQL groups is
                    // queried on every read.
                    RetrieveClusterSqlGroupList();   // Grabs the SQL groups from WMI
                }
                return sqlGroups;
            }
        }

        ///<summary>
        /// ClusterAvailabilityGroups property..this is a read only list of the current clusteravailability groups
        ///<summary>
        internal List<AvailabilityGroup> AvailabilityGroups
        {
            get
            {
                // Re-grab the cluster availability groups if after a refresh our list is reset
                if (availabilityGroups == null || availabilityGroups.Count == 0)
                {
                    RetrieveClusterAvailabilityGroupList(); // Grabs the avg groups from WMI
                }
                return availabilityGroups;
            }
            set
            {
                // This is becuase the details view is binding to this list and directly modifying it
                availabilityGroups.Clear();
                availabilityGroups.AddRange(value);
            }
        }

        ///<summary>
        /// SharepointGroups property..this is a read only list of the current cluster SharePoint groups
        ///<summary>
        internal List<SharepointGroup> SharepointGroups
        {
            get
            {
                // Re-grab the SharePoint groups if after a refresh our list is reset
                if (sharepointGroups == null || sharepointGroups.Count == 0)
                {
                    RetrieveClusterSharepointGroupList();   // Grabs the SharePoint groups from WMI
                }
                return sharepointGroups;
            }
        }

        ///<summary>
        /// ClusterAgents property..this is a read only list of the current MSCLusterGroupAgents
        ///<summary>
        internal List<MSClusterGroupAgent> ClusterAgents
        {
            get
            {
                // Re-grab the cluster agents if after a refresh our list is reset
                if (clusterAgents == null || clusterAgents.Count == 0)
                {
                    RetrieveClusterAgentsList();    // Grabs the cluster agents from WMI
                }
                return clusterAgents;
            }
        }

        ///<summary>
        /// UsersClusterNetworks property..this is cluster network list that only gets modified by the users
        ///<summary>
        internal List<ClusterNetwork> UsersClusterNetworks
        {
            get { return usersClusterNetworks; }
            set
            {
                // Passing usersClusterNetworks itself leaves it empty, since Clear runs before
                // AddRange.
                usersClusterNetworks.Clear();
                usersClusterNetworks.AddRange(value);
            }
        }

        ///<summary>
        /// ClusterMountPoints property..this is a read only list of the current cluster mount points
        ///<summary>
        internal List<string> ClusterMountPoints
        {
            get
            {
                // Re-grab the cluster groups if after a refresh our list is reset
                if (clusterMountPoints == null || clusterMountPoints.Count == 0)
                {
                    RetrieveClusterCSVMountList();
                }
                return clusterMountPoints;
            }
            set
            {
                clusterMountPoints.Clear();
                clusterMountPoints.AddRange(value);
            }
        }

        ///<summary>
        /// ClusterGroup property..this is read only status of the current cluster group
        ///<summary>
        internal string ClusterGroup
        {
            get 
            {
                if (Helpers.IsStringUninitialized(clusterGroup))
                {
                    // The default group name is derived from AppFullName and ClusterName and then
                    // cached. Reading it can trigger a cluster-name lookup.
                    clusterGroup = String.Format(ClusterConstants.Default_Cluster_Group_Name, 
                                                 ClusterConstants.AppFullName, 
                                                 ClusterName);
                }
                return clusterGroup;
            }
            set
            {
                Logging.LogCreate().Debug("Changing ClusterConfigData.ClusterGroup from '" + clusterGroup.ToString() + "' to '" + value.ToString() + "'.");
                clusterGroup = value;
            }
        }

        ///<summary>
        /// ClusterGroupServices property..this is a read only list of the current cluster group services
        ///<summary>
        internal List<ClusterGroupService> ClusterGroupServices
        {
            get
            {
                // Re-grab the cluster group services if after a refresh our list is reset
                if (clusterGroupServiceList == null || clusterGroupServiceList.Count == 0)
                {
                    RetrieveClusterGroupServices();
                }
                return clusterGroupServiceList;
            }
            set
            {
                clusterGroupServiceList.Clear();
                clusterGroupServiceList.AddRange(value);
            }
        }

        ///<summary>
        /// ClusterAgentrResource property..this is our cluster resource name of the clustered client/agent
        ///<summary>
        internal string ClusterAgentServiceResource
        {
            get { return clusterAgentServiceResource; }
            set
            {
            Logging.LogCreate().Debug("Changing ClusterConfigData.ClusterAgentServiceResource from '" + clusterAgentServiceResource.ToString() + "' to '" + value.ToString() + "'.");
                clusterAgentServiceResource = value;
            }
        }

        ///<summary>
        /// GarladexClusterVarDir property..grabs our avClusterVarDir property from the agent cluster resource
        ///</summary>
        internal string GarladexClusterVarDir
        {
            get 
            {
                // The not-available constant is returned when there is no agent. The
                // server-related getters further down return an empty string instead.
                string value = ClusterConstants.NotAvailableStringConst;
                if (clusterAgent != null)
                {
                    value = clusterAgent.GarladexClusterVarDir;
                }
                else
                {
                    Logging.LogCreate().Error("ClusterAgent is null in ClusterConfigData.GarladexClusterVarDir property!");

                }
                return value;
            }
        }

        ///<summary>
        /// GarladexClusterSysDir property..grabs our avClusterSysDir property from the agent cluster resource
        ///</summary>
        internal string GarladexClusterSysDir
        {
            get 
            {
                string value = ClusterConstants.NotAvailableStringConst;
                if (clusterAgent != null)
                {
                    value = clusterAgent.GarladexClusterSysDir;
                }
                else
                {
                    Logging.LogCreate().Error("ClusterAgent is null in ClusterConfigData.GarladexClusterSysDir property!");

                }
                return value; 
            }
        }


        ///<summary>
        /// BackupAgentIP property..this is our cluster archive data resource virtual IP
        ///<summary>
        internal string BackupAgentIP
        {
            get 
            {
                if (clusterAgent == null)
                {
                    Logging.LogCreate().Warn("ClusterAgent is null in ClusterConfigData.BackupAgentIP property!");
                }
                else if (clusterAgent != null && Helpers.IsStringUninitialized(backupAgentIP))
                {
                    // Fallback order is: the cached value, then the cluster agent's value, then
                    // the selected network's address. Once any step yields a value it is cached,
                    // so later changes to the agent or network are not picked up.
                    backupAgentIP = clusterAgent.BackupAgentIP;
                }
                if (Helpers.IsStringUninitialized(backupAgentIP) && SelectedClusterNetwork != null)
                {
                    // Reading SelectedClusterNetwork may run the network selection, which can
                    // query WMI.
                    backupAgentIP = SelectedClusterNetwork.Address;
                }
                return backupAgentIP; 
            }
            set 
            {
                Logging.LogCreate().Debug("Changing ClusterConfigData.BackupAgentIP from '" + backupAgentIP.ToString() + "' to '" + value.ToString() + "'.");
                backupAgentIP = value;
            }
        }

        ///<summary>
        /// BackupAgentMask property..this is our cluster archive data resource virtual IP network address mask
        ///<summary>
        internal string BackupAgentMask
        {
            get 
            {
                if (clusterAgent == null)
                {
                    Logging.LogCreate().Warn("ClusterAgent is null in ClusterConfigData.BackupAgentMask property!");
                }
                else if (clusterAgent != null && Helpers.IsStringUninitialized(backupAgentMask))
                {
                    // The mask follows the same fallback chain as BackupAgentIP, ending at the
                    // selected network's mask.
                    backupAgentMask = clusterAgent.BackupAgentMask;
                }
				if (Helpers.IsStringUninitialized(backupAgentMask) && SelectedClusterNetwork != null)
				{
					backupAgentMask = SelectedClusterNetwork.AddressMask;
				}

                return backupAgentMask; 
            }
            set 
            {
                Logging.LogCreate().Debug("Changing ClusterConfigData.BackupAgentMask from '" + backupAgentMask.ToString() + "' to '" + value.ToString() + "'.");
                backupAgentMask = value;
            }
        }

        ///<summary>
        /// BackupAgentName property..this is our cluster archive data resource virtual name
        ///<summary>
        internal string BackupAgentName
        {
            get 
            {
                if (clusterAgent == null)
                {
                    Logging.LogCreate().Warn("ClusterAgent is null in ClusterConfigData.BackupAgentName property!");
                }
                else if (clusterAgent != null && Helpers.IsStringUninitialized(backupAgentName))
                {
                    backupAgentName = clusterAgent.BackupAgentName;
                }
                if (Helpers.IsStringUninitialized(backupAgentName))
                {
                    // The last resort is a name formatted from ClusterName. It is cached like the
                    // other values.
                    backupAgentName = String.Format(ClusterConstants.Default_Backup_Agent_Name, ClusterName);
                }
                return backupAgentName; 
            }
            set 
            {
                Logging.LogCreate().Debug("Changing ClusterConfigData.BackupAgentName from '" + backupAgentName.ToString() + "' to '" + value.ToString() + "'.");
                backupAgentName = value;
            }
        }
        ///<summary>
        /// SelectedClusterNetwork property..this is the currently selected cluster network
        ///<summary>
        internal ClusterNetwork SelectedClusterNetwork
        {
            get
            {
                if (selectedClusterNetwork == null)
                {
                    GetSelectedClusterNetwork();
                }

			if(selectedClusterNetwork == null)
			{
				// The fallback takes the first entry of the field directly, without refilling it
				// from WMI. With no networks the property returns null.
				selectedClusterNetwork = clusterNetworks.Count > 0 ? clusterNetworks[0] : null;
			}
							
                return selectedClusterNetwork;
            }
            set
            {
            // All new client setting measures (new client setting, fresh install, refresh, change selected network, etc) will set this value.
                Logging.LogCreate().Debug("Changing ClusterConfigData.SelectedClusterNetwork from '" + (selectedClusterNetwork != null ? selectedClusterNetwork.ToString() : "null") + "' to '" + value.ToString() + "'.");
                // The log line above calls value.ToString(), so passing null throws and this
                // setter cannot clear the selection.
                selectedClusterNetwork = value;
            }
        }

        ///<summary>
        /// GarladexServerName property
        ///<summary>
        internal string GarladexServerName
        {
			get
			{
				if (Helpers.IsStringUninitialized(garladexServerName))
				{
					GetGarladexServerName();
				}
				return garladexServerName;
			}
        }

        ///<summary>
        /// GarladexServerIP property
        ///<summary>
        internal string GarladexServerIP
        {
			get
			{
				if (Helpers.IsStringUninitialized(garladexServerIP))
				{
					GetGarladexServerIP();
				}
				return garladexServerIP;
			}
        }

        ///<summary>
        /// GarladexBackupDomain property..Resource retrieval of Garladex user domain hosting the backups
        ///<summary>
        internal string GarladexBackupDomain
        {
            get
            {
                string value = string.Empty;
                if (clusterAgent != null)
                {
                    value = clusterAgent.GarladexBackupDomain;
                }
                else
                {
                    Logging.LogCreate().Error("ClusterAgent is null in ClusterConfigData.GarladexBackupDomain property!");

                }
                return value;
            }
        }

        ///<summary>
        /// GarladexServerPortNumber property..Resource retrieval of Garladex agent server port
        ///<summary>
        internal string GarladexServerPortNumber
        {
            get 
            {
                string value = string.Empty;
                if (clusterAgent != null)
                {
                    value = clusterAgent.GarladexServerPortNumber;
                }
                else
                {
                    Logging.LogCreate().Error("ClusterAgent is null in ClusterConfigData.GarladexServerPortNumber property!");

                }
                return value; 
            }
        }

        ///<summary>
        /// GarladexAgentLocalPortNumber property..Resource retrieval of Garladex backup agent port
        ///<summary>
        internal string GarladexAgentLocalPortNumber
        {
            get 
            {
                string value = string.Empty;
                if (clusterAgent != null)
                {
                    value = clusterAgent.GarladexAgentLocalPortNumber;
                }
                else
                {
                    Logging.LogCreate().Error("ClusterAgent is null in ClusterConfigData.GarladexAgentLocalPortNumber property!");

                }
                return value; 
            }
        }

        ///<summary>
        /// ClusterFileServers property..this is a read only list of the current Garladex backup file servers on this server's subnet
        ///<summary>
        internal List<RENRILIO.FENDABEX.FileServer.ClusterFileServer> ClusterFileServers
        {
            get
            {
                // Re-grab the cluster file servers if after a refresh our list is reset
                if (clusterFileServers == null || clusterFileServers.Count == 0)
                {
                    // File servers are looked up by ClusterName. An empty result is fetched again
                    // on the next read.
                    RetrieveClusterFileServers();
                }
                return clusterFileServers;
            }
            set
            {
                clusterFileServers.Clear();
                clusterFileServers.AddRange(value);
            }
        }

        ///<summary>
        /// UserSelectedClusterFileServers property..this is a clustered file server list that only gets modified by the users
        ///<summary>
        internal List<RENRILIO.FENDABEX.FileServer.ClusterFileServer> UserSelectedClusterFileServers
        {
            get { return userSelectedClusterFileServers; }
            set
            {
                userSelectedClusterFileServers.Clear();
                userSelectedClusterFileServers.AddRange(value);
            }
        }

        ///<summary>
        /// MostSpecificClusterServerShareName property..this is and informational UI string to tell users what the ? with their share request
        ///<summary>
        internal string MostSpecificClusterServerShareName
        {
            get { return mostSpecificClusterServerShareName; }
            set { mostSpecificClusterServerShareName = value; }
        }



        #endregion Public_Properties

        #region StructEnum
        internal enum OSVersionType
        {
            /// <summary>
            /// DetermineClusterStorageType treats Unknown and any unlisted value as an unknown
            /// storage type. A new member needs a case there to get Failover.
            /// </summary>
            Unknown = -1,
            Win2003SP2 = 0,
            Vista = 1,
            Win2008 = 2,
            Win7 = 3,
            Win2008R2 = 4,
            Win8 = 5,
            Win2012 = 6,
            Win2012R2 = 7,
            Win2016 = 8,
            Win10 = 9,
            Win2019 = 10
        }
        #endregion StructEnum
        #endregion Properties

        #region Fields

        //  OS version specifics used by configuration wizards and details menu..the values are initialized from settings
        #region Enums
        internal enum VirtualClientTypes
        {
            Unknown = -1,
            Failover = 0,     // A non-clustered storage configuration option
            Federated = 1,      // Wrapper for both cluster types: CSV and MSCS based clusters: one installation
            ProxyPhysical = 2,     // For other things besides CSV, , each has its own Garladex installation
            ProxyVirtual = 3,     // For other things besides CSV, , each has its own Garladex installation
        }


        internal enum NetworkIPsInUse
        {
            /// <summary>
            /// None is 0, the default, and is returned when nothing is found. Numerically
            /// IPv4AndIPv6 (3) equals IPv4 (1) | IPv6 (2), though the getter assigns each value
            /// directly.
            /// </summary>
            None = 0,
            IPv4 = 1,
            IPv6 = 2,
            IPv4AndIPv6 = 3
        }
        #endregion Enums
        #endregion Fields
    }
}
