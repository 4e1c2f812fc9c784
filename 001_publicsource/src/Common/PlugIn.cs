/*
 * Models one backup plug-in of a cluster tool. It maps each plug-in type to its display names,
 * registry search name, executable, pin file and command file names. It checks whether the plug-in
 * is installed, and it fetches and caches the client settings for its type. The constructor runs
 * Init, so the naming fields are filled as soon as the object exists. RetrieveClientSettings
 * dispatches on the type to a ClusterConfigData call and stores the result in the one settings
 * field that type uses. That result is kept until Clear marks the object cleared; the next call
 * then fetches again.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace RENRILIO.FENDABEX.Common
{
    internal class PlugIn
    {
        /// <summary>
        /// The values are explicit and not contiguous: 2, 6, 8 and 9 have no member. An int such as
        /// 2 cast to this enum reaches the default branch of Init, so the constructor throws.
        /// </summary>
        internal enum PlugInTypes
        {
            Unknown = -1,
            FailoverFileServer = 0,
            ProxyFileServer = 1,
            ExchangeDAG = 3,
            SQLAlwaysOn = 4,
            SQL = 5,
            SharePoint = 7,
            SharePointAlwaysOn = 10
        }

        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE whose subkeys IsPlugInRegistryEntryPresent
        /// enumerates; each subkey's DisplayName value is matched by substring.
        /// </summary>
        internal const string UninstallKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
        internal const string DisplayNameValue = "DisplayName";

        /// <summary>
        /// Every matching uninstall DisplayName must contain this prefix as well as the plug-in's
        /// ShortNameRegistry.
        /// </summary>
        internal const string BackupPlugInName = "RENRILIO Garladex Backup Plug-in";
        internal const string FSPluginName = "Windows Cluster";
        internal const string ProxyFSPluginName = "Windows Proxy Cluster";
        internal const string HypervName = "Hyper-V VSS";
        internal const string ExchangeDAGName = "Exchange DAG";
        internal const string SAPName = "SAP with Oracle";
        internal const string SQLName = "SQL";
        internal const string SQLAlwaysOnName = "SQL AlwaysOn";
        internal const string SharePointName = "SharePoint";
        internal const string SharePointAlwaysOnName = "SharePoint AlwaysOn";
        internal const string LotusName = "Lotus Domino";
        internal const string OracleName = "Oracle";

        /// <summary>
        /// Pin file name shared with the base client; the FailoverFileServer plug-in uses it as its
        /// own pin file.
        /// </summary>
        internal const string BaseClientPinFile = "windows.pin";

        /// <summary>
        /// Only stored through the IsInstalled property; IsPlugInInstalled returns its answer
        /// without setting this field.
        /// </summary>
        private bool isInstalled;
        /// <summary>
        /// Set by Clear and reset after a successful fetch. While true, RetrieveClientSettings
        /// fetches again even if a settings object is still held.
        /// </summary>
        private bool isCleared;
        private string officialName = string.Empty;
        private string shortNameUI = string.Empty;
        private string shortNameRegistry = string.Empty;
        private string productName = string.Empty;
        private string pinFile = string.Empty;
        private string cmdFile = string.Empty;
        private string exeName = string.Empty;
        private string clientName = string.Empty;
        private PlugInTypes plugInType = PlugInTypes.Unknown;
        private string clusterTerminology = string.Empty;
        /// <summary>
        /// Only one of these five settings fields is used by a given type, as chosen in
        /// GetClientSettings; the others stay null.
        /// </summary>
        private FailoverClientSettings failoverClientSettings;
        private AlwaysonClientSettings alwaysonClientSettings;
        private FederatedClientSettings virtualClientSettings;
        private SharepointClientSettings sharepointClientSettings;
        private SqlClientSettings sqlClientSettings;

        #region Constructors
        /// <summary>
        /// Private, so every instance must be built through the typed constructor and therefore
        /// passes through Init.
        /// </summary>
        private PlugIn()
            : base()
        {
        }

        /// <summary>
        /// Init runs here. An undefined type value throws from the constructor, and Unknown yields
        /// a plug-in named with the not-available constant.
        /// </summary>
        internal PlugIn(PlugInTypes plugInType) : this()
        {
            this.plugInType = plugInType;
            this.Init();
        }
        #endregion

        #region Properties
        internal string OfficialName
        {
            get { return this.officialName; }
            set { this.officialName = value; }
        }

        internal string ShortNameUI
        {
            get { return this.shortNameUI; }
            set { this.shortNameUI = value; }
        }

        internal string ShortNameRegistry
        {
            get { return this.shortNameRegistry; }
            set { this.shortNameRegistry = value; }
        }

        internal string ProductName
        {
            get { return this.productName; }
            set { this.productName = value; }
        }

        internal string PinFile
        {
            get { return this.pinFile; }
            set { this.pinFile = value; }
        }

        internal string CmdFile
        {
            get { return this.cmdFile; }
            set { this.cmdFile = value; }
        }

        internal string ExeName
        {
            get { return this.exeName; }
            set { this.exeName = value; }
        }

        internal string ClientName
        {
            get { return this.clientName; }
            set { this.clientName = value; }
        }

        internal PlugInTypes PlugInType
        {
            // The setter only stores the value; it does not rerun Init. Changing the type
            // afterwards leaves the names, pin file and executable from the original type, while
            // GetClientSettings switches to the new type's field.
            get { return this.plugInType; }
            set { this.plugInType = value; }
        }

        internal bool IsInstalled
        {
            get { return this.isInstalled; }
            set { this.isInstalled = value; }
        }

        internal string ClusterTerminology
        {
            get { return this.clusterTerminology; }
            set { this.clusterTerminology = value; }
        }

        public SqlClientSettings SqlClientSettings
        {
            get
            {
                return this.sqlClientSettings;
            }
            set
            {
                this.sqlClientSettings = value;
            }
        }

        internal AlwaysonClientSettings AlwaysonClientSettings
        {
            get
            {
                return this.alwaysonClientSettings;
            }
            set
            {
                this.alwaysonClientSettings = value;
            }
        }

        internal SharepointClientSettings SharepointClientSettings
        {
            get
            {
                return this.sharepointClientSettings;
            }
            set
            {
                this.sharepointClientSettings = value;
            }
        }

        internal FailoverClientSettings FailoverClientSettings
        {
            get
            {
                return this.failoverClientSettings;
            }
            set
            {
                this.failoverClientSettings = value;
            }
        }

        internal FederatedClientSettings VirtualClientSettings
        {
            get
            {
                return this.virtualClientSettings;
            }
            set
            {
                this.virtualClientSettings = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true at once when cached settings exist and Clear has not run since. Otherwise
        /// it calls the fetch helper for the type, then fills in the cluster var and sys
        /// directories on the fetched object. For ProxyFileServer and Unknown, the
        /// GetClientSettings call on the next line throws before any fetch.
        /// </summary>
        internal bool RetrieveClientSettings(ClusterConfigData clusterConfigData, string defaultGarladexClusterVarDir)
        {
            bool isClientSettingsRead = false;
            ClientSettingsBase existingSettings = this.GetClientSettings();
            // With isCleared false and a non-null cached object, nothing is refetched. A plug-in
            // that was never fetched has null settings, so its first call always fetches.
            if (existingSettings != null && !(this.isCleared)) // if we have already done this and it has not been cleared, no need to do anything....
            {
                return true;
            }

            // SQLAlwaysOn and SharePointAlwaysOn share the AlwaysOn fetch and field; ExchangeDAG
            // uses the field exposed as VirtualClientSettings.
            switch (this.PlugInType)
            {
                case PlugInTypes.FailoverFileServer:
                    isClientSettingsRead = GetFailoverClientSettings(clusterConfigData);
                    break;

                case PlugInTypes.SQLAlwaysOn:
                case PlugInTypes.SharePointAlwaysOn:
                    isClientSettingsRead = GetAlwaysonClientSettings(clusterConfigData);
                    break;

                case PlugInTypes.SharePoint:
                    isClientSettingsRead = GetSharepointClientSettings(clusterConfigData);
                    break;

                case PlugInTypes.SQL:
                    isClientSettingsRead = GetSqlClientSettings(clusterConfigData);
                    break;

                case PlugInTypes.ExchangeDAG:
                    isClientSettingsRead = GetVirtualClientSettings(clusterConfigData);
                    break;

                default:
                    isClientSettingsRead = false;
                    var msg = "Plugin is invalid. Unable to get plugin settings";
                    throw new Exception(msg);
            }
            // Read again after the fetch because each helper replaces its field, possibly with
            // null on failure.
            var clientSettings = this.GetClientSettings();
            if (clientSettings != null)
            {
                // some values are not returned by the commands especially for Exchange DAG, we use default to fill in these values.
                clientSettings.GarladexClusterVarDir = Helpers.IsStringUninitialized(clusterConfigData.GarladexClusterVarDir) ? defaultGarladexClusterVarDir : clusterConfigData.GarladexClusterVarDir;

                // The sys directory has no caller default and becomes empty when the configuration
                // value is uninitialized.
                clientSettings.GarladexClusterSysDir = Helpers.IsStringUninitialized(clusterConfigData.GarladexClusterSysDir) ? string.Empty : clusterConfigData.GarladexClusterSysDir;

            }
            // isCleared is reset only on success, so after a failed fetch a later call tries
            // again.
            if (isClientSettingsRead)
            {
                this.isCleared = false;
            }

            return isClientSettingsRead;
        }


        /// <summary>
        /// Returns the cached settings object for the current type as the base type, or null if
        /// none was fetched. It throws for Unknown, ProxyFileServer and any undefined value, since
        /// none of these has a settings field.
        /// </summary>
        internal ClientSettingsBase GetClientSettings()
        {
            ClientSettingsBase clientSettings = null;
            switch (this.PlugInType)
            {
                case PlugInTypes.SQLAlwaysOn:
                case PlugInTypes.SharePointAlwaysOn:
                    clientSettings = this.AlwaysonClientSettings;
                    break;
                case PlugInTypes.SQL:
                    clientSettings = this.SqlClientSettings;
                    break;
                case PlugInTypes.SharePoint:
                    clientSettings = this.SharepointClientSettings;
                    break;
                case PlugInTypes.ExchangeDAG:
                    clientSettings = this.VirtualClientSettings;
                    break;
                case PlugInTypes.FailoverFileServer:
                    clientSettings = this.FailoverClientSettings;
                    break;
                default:
                    var msg = "Plugin is invalid. Unable to get plugin settings";
                    throw new Exception(msg);
            }

            return clientSettings;
        }

        /// <summary>
        /// Checks the plug-in passed in, not this instance: its ShortNameRegistry and PinFile drive
        /// the lookup. Registry detection is tried first, and the pin file is checked only when no
        /// matching uninstall entry is found. When ClusterConfigData.USE_TEST_DATA is set, it
        /// reports true without looking.
        /// </summary>
        public bool IsPlugInInstalled(PlugIn plugIn, string garladexInstSysDir)
        {
            bool isPlugInInstalled = false;

            if (ClusterConfigData.USE_TEST_DATA)
            {
                return true;
            }

            if (this.IsPlugInRegistryEntryPresent(plugIn.ShortNameRegistry))
            {
                isPlugInInstalled = true;
            }
            else if (this.IsPlugInPinFilePresent(plugIn, garladexInstSysDir))
            {
                isPlugInInstalled = true;
            }

            return isPlugInInstalled;
        }

        /// <summary>
        /// Scans every Uninstall subkey for a DisplayName containing both the backup plug-in prefix
        /// and plugInName, using case-sensitive substring matching. Types that share a registry
        /// name, such as SQL and SQLAlwaysOn or the two SharePoint types, therefore get the same
        /// answer.
        /// </summary>
        private bool IsPlugInRegistryEntryPresent(string plugInName)
        {
            bool isPresent = false;

            string namePrefix = PlugIn.BackupPlugInName;

            if (ClusterConfigData.USE_TEST_DATA)
            {
                return true;
            }
            RegistryKey topKey;

            try
            {
                // If the Uninstall key cannot be opened, topKey is null and GetSubKeyNames throws.
                // The outer catch then logs a warning and the method returns false. The using
                // disposes topKey after the whole loop.
                using (topKey = Registry.LocalMachine.OpenSubKey(PlugIn.UninstallKey))
                foreach (string subKeyName in topKey.GetSubKeyNames())
                {
                    try
                    {
                        // A subkey that fails to open or read throws inside this try. Only that
                        // subkey is skipped with a warning, and the scan goes on to the next name.
                        using (RegistryKey subKey = topKey.OpenSubKey(subKeyName))
                        {
                            string displayName = (string)subKey.GetValue(PlugIn.DisplayNameValue);
                            if (!string.IsNullOrEmpty(displayName) && displayName.Contains(namePrefix) && displayName.Contains(plugInName))
                            {
                                // Searching for "Oracle" would otherwise also match an entry whose
                                // name contains "SAP with Oracle", so such entries are skipped and
                                // the scan continues.
                                if (plugInName == OracleName && displayName.Contains(SAPName)) // no "Oracle" bullet if "SAP with Oracle" is installed
                                {
                                    continue;
                                }
                                else
                                {
                                    isPresent = true;
                                    // Stops at the first qualifying entry; the remaining subkeys
                                    // are not read.
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    {
                        isPresent = false;
                        var msg = string.Format("Unexpected exception while retrieving 'DisplayName' key value for '{0}'", subKeyName);
                        Logging.LogCreate().Warn(msg);
                    }
                }
            }
            catch
            {
                isPresent = false;
                var msg = string.Format(@"Unexpected exception while opening 'HKLM\{0}", PlugIn.UninstallKey);
                Logging.LogCreate().Warn(msg);
            }

            return isPresent;
        }

        /// <summary>
        /// Builds the pin path by plain string concatenation, so garladexInstSysDir must end with a
        /// path separator. For example, a directory ending in a backslash plus "sql.pin" gives a
        /// file directly inside that directory. Without the separator, the file name is glued onto
        /// the last folder name. Any exception is logged as an error and reported as not present.
        /// </summary>
        private bool IsPlugInPinFilePresent(PlugIn plugIn, string garladexInstSysDir)
        {
            bool isPresent = false;
            string pinFullPath = string.Empty;

            if (ClusterConfigData.USE_TEST_DATA)
            {
                return true;
            }
            try
            {
                pinFullPath = garladexInstSysDir + plugIn.PinFile;

                if (File.Exists(pinFullPath))
                {
                    isPresent = true;
                }
            }
            catch
            {
                isPresent = false;
                var msg = string.Format("Unexpected exception while detecting the existence of '{0}'", pinFullPath);
                Logging.LogCreate().Error(msg);
            }

            return isPresent;
        }

        /// <summary>
        /// Fills every naming field from PlugInType. OfficialName and ProductName are built by
        /// formatting ClusterConstants templates with the application short name. ShortNameRegistry
        /// is the substring used for registry detection, and it can differ from the UI name: both
        /// AlwaysOn types search for their base product's name.
        /// </summary>
        private void Init()
        {
            switch (this.PlugInType)
            {
                // Unknown is a valid, inert state: names show the not-available constant and there
                // is no pin or command file. As a result, the pin-file check tests the install
                // directory path alone.
                case PlugInTypes.Unknown:
                    {
                        this.OfficialName = ClusterConstants.NotAvailableStringConst;
                        this.ShortNameUI = ClusterConstants.NotAvailableStringConst;
                        this.ShortNameRegistry = ClusterConstants.NotAvailableStringConst;
                        this.ProductName = ClusterConstants.NotAvailableStringConst;
                        this.ClientName = ClusterConstants.NotAvailableStringConst;
                        this.ClusterTerminology = ClusterConstants.NotAvailableStringConst;
                        this.ExeName = ClusterConstants.NotAvailableStringConst;
                        this.PinFile = string.Empty;
                        this.CmdFile = string.Empty;
                    }
                    break;

                case PlugInTypes.ExchangeDAG:
                    {
                        // The DAG plug-in uses its own DAG terminology rather than the lowercase
                        // cluster word the other types use.
                        this.OfficialName = string.Format(ClusterConstants.Console_Description, ClusterConstants.AppShortName, ExchangeDAGName);
                        this.ShortNameUI = ExchangeDAGName;
                        this.ShortNameRegistry = "Exchange";
                        this.ProductName = string.Format(ClusterConstants.ExchangeDAG_Product_Name, ClusterConstants.AppShortName);
                        this.ClientName = ClusterConstants.ExchangeDAG_Client_Name;
                        this.ClusterTerminology = ClusterConstants.Cluster_DAG_Terminology;
                        this.ExeName = "avexvss.exe";
                        this.PinFile = "avexvss.pin";
                        this.CmdFile = "avexvss.cmd";
                    }
                    break;

                case PlugInTypes.FailoverFileServer:
                    {
                        this.OfficialName = string.Format(ClusterConstants.Console_Description, ClusterConstants.AppShortName, FSPluginName);
                        this.ShortNameUI = FSPluginName;
                        this.ShortNameRegistry = "Windows File System";
                        this.ProductName = string.Format(ClusterConstants.Failover_FileSystem_Product_Name, ClusterConstants.AppShortName);
                        this.ClientName = ClusterConstants.Failover_FileSystem_Client_Name;
                        // FailoverFileServer is detected through the base client's windows.pin
                        // rather than a plug-in-specific pin file.
                        this.ClusterTerminology = ClusterConstants.Cluster.ToLower();
                        this.ExeName = "avagent.exe";
                        this.PinFile = BaseClientPinFile;
                        this.CmdFile = "avagent.cmd";
                    }
                    break;

                case PlugInTypes.ProxyFileServer:
                    {
                        this.OfficialName = string.Format(ClusterConstants.Console_Description, ClusterConstants.AppShortName, ProxyFSPluginName);
                        this.ShortNameUI = ProxyFSPluginName;
                        this.ShortNameRegistry = "Windows Cluster File System";
                        this.ProductName = string.Format(ClusterConstants.Proxy_File_Server_Product_Name, ClusterConstants.AppShortName);
                        this.ClientName = ClusterConstants.Proxy_File_Server_Client_Name;
                        this.ClusterTerminology = ClusterConstants.Cluster_Proxy_Terminology;
                        this.ExeName = "avwinclusterfs.exe";
                        this.PinFile = "winclusterfs.pin";
                        this.CmdFile = "avwinclusterfs.cmd";
                    }
                    break;

                case PlugInTypes.SQLAlwaysOn:
                    {
                        this.OfficialName = string.Format(ClusterConstants.Console_Description, ClusterConstants.AppShortName, SQLAlwaysOnName);
                        this.ShortNameUI = SQLAlwaysOnName;
                        // Same executable, pin and command files as the plain SQL plug-in. Only
                        // the names, product and client strings distinguish the two.
                        this.ShortNameRegistry = SQLName;
                        this.ProductName = string.Format(ClusterConstants.SQLAlwaysOn_Product_Name, ClusterConstants.AppShortName);
                        this.ClientName = ClusterConstants.SQLAlwaysOn_Client_Name;
                        this.ClusterTerminology = ClusterConstants.Cluster.ToLower();
                        this.ExeName = "avsql.exe";
                        this.PinFile = "sql.pin";
                        this.CmdFile = "avsql.cmd";
                    }
                    break;

                case PlugInTypes.SQL:
                    {
                        this.OfficialName = string.Format(ClusterConstants.Console_Description, ClusterConstants.AppShortName, SQLName);
                        this.ShortNameUI = SQLName;
                        this.ShortNameRegistry = SQLName;
                        this.ProductName = string.Format(ClusterConstants.SQL_Product_Name, ClusterConstants.AppShortName);
                        this.ClientName = ClusterConstants.SQL_Client_Name;
                        this.ClusterTerminology = ClusterConstants.Cluster.ToLower();
                        this.ExeName = "avsql.exe";
                        this.PinFile = "sql.pin";
                        this.CmdFile = "avsql.cmd";
                    }
                    break;

                case PlugInTypes.SharePoint:
                    {
                        this.OfficialName = string.Format(ClusterConstants.Console_Description, ClusterConstants.AppShortName, SharePointName);
                        this.ShortNameUI = SharePointName;
                        this.ShortNameRegistry = SharePointName;
                        this.ProductName = string.Format(ClusterConstants.SharePoint_Product_Name, ClusterConstants.AppShortName);
                        this.ClientName = ClusterConstants.SharePoint_Client_Name;
                        this.ClusterTerminology = ClusterConstants.Cluster.ToLower();
                        this.ExeName = "avmossvss.exe";
                        this.PinFile = "avmossvss.pin";
                        this.CmdFile = "avmossvss.cmd";
                    }
                    break;

                case PlugInTypes.SharePointAlwaysOn:
                    {
                        this.OfficialName = string.Format(ClusterConstants.Console_Description, ClusterConstants.AppShortName, SharePointAlwaysOnName);
                        this.ShortNameUI = SharePointAlwaysOnName;
                        // Shares the SharePoint executable, pin and command files; it differs in
                        // names and in fetching through the AlwaysOn settings path.
                        this.ShortNameRegistry = SharePointName;
                        this.ProductName = string.Format(ClusterConstants.SharePoint_Alwayson_Product_Name, ClusterConstants.AppShortName);
                        this.ClientName = ClusterConstants.SharePoint_Alwayson_Client_Name;
                        this.ClusterTerminology = ClusterConstants.Cluster.ToLower();
                        this.ExeName = "avmossvss.exe";
                        this.PinFile = "avmossvss.pin";
                        this.CmdFile = "avmossvss.cmd";
                    }
                    break;

                // Reached for any integer cast to PlugInTypes that has no case here, which makes
                // the constructor fail for that value.
                default:
                    {
                        // throw some exception, unforseen circumstance.
                        var msg = "Plugin is invalid. Unable to initialize the plugin.";
                        throw new Exception(msg);
                    }
            }
        }

        /// <summary>
        /// Passes the type and pin file name to ClusterConfigData, which reports failure by
        /// returning null and filling errMsg. A null result replaces any earlier cached object, and
        /// the warning logged includes errMsg.
        /// </summary>
        protected bool GetVirtualClientSettings(ClusterConfigData clusterConfigData)
        {
            bool result = false;
            string errMsg = string.Empty;
            this.VirtualClientSettings = clusterConfigData.GetVirtualClientSettings(this.PlugInType, this.PinFile, ref errMsg);
            result = (this.VirtualClientSettings != null) ? true : false;

            if (!result)
            {
                var msg = string.Format(ClusterConstants.Application_Name, ClusterConstants.AppShortName) + " is unable to get cluster client settings and cannot continue.\n" + errMsg;
                Logging.LogCreate().Warn(msg);
            }

            return result;
        }

        /// <summary>
        /// Passes this whole plug-in to ClusterConfigData, so the callee can read any of its naming
        /// fields. A null result is logged as a warning with errMsg and returned as false.
        /// </summary>
        protected bool GetFailoverClientSettings(ClusterConfigData clusterConfigData)
        {
            bool result = false;
            string errMsg = string.Empty;
            this.FailoverClientSettings = clusterConfigData.GetFailoverClientSettings(this, ref errMsg);
            result = (this.FailoverClientSettings != null) ? true : false;

            if (!result)
            {
                var msg = string.Format(ClusterConstants.Application_Name, ClusterConstants.AppShortName) + " is unable to get failover client settings and cannot continue.\n" + errMsg;
                Logging.LogCreate().Warn(msg);
            }

            return result;
        }

        /// <summary>
        /// A null result from ClusterConfigData clears the cached SharePoint settings and logs a
        /// warning that includes errMsg.
        /// </summary>
        protected bool GetSharepointClientSettings(ClusterConfigData clusterConfigData)
        {
            bool result = false;
            string errMsg = string.Empty;
            this.SharepointClientSettings = clusterConfigData.GetSharepointClientSettings(ref errMsg);
            result = (this.SharepointClientSettings != null) ? true : false;

            if (!result)
            {
                var msg = string.Format(ClusterConstants.Application_Name, ClusterConstants.AppShortName) + " is unable to get SharePoint client settings and cannot continue.\n" + errMsg;
                Logging.LogCreate().Warn(msg);
            }

            return result;
        }

        /// <summary>
        /// Success means only that a non-null object came back; errMsg is collected but not logged
        /// on this path.
        /// </summary>
        protected bool GetSqlClientSettings(ClusterConfigData clusterConfigData)
        {
            bool result = false;
            string errMsg = string.Empty;
            this.SqlClientSettings = clusterConfigData.GetSqlClientSettings(ref errMsg);
            result = (this.SqlClientSettings != null) ? true : false;

            return result;
        }

        /// <summary>
        /// Used by both SQLAlwaysOn and SharePointAlwaysOn. A null return replaces the cached
        /// AlwaysOn settings and yields false without logging.
        /// </summary>
        protected bool GetAlwaysonClientSettings(ClusterConfigData clusterConfigData)
        {
            bool result = false;
            string errMsg = string.Empty;
            this.AlwaysonClientSettings = clusterConfigData.GetAlwaysonClientSettings(ref errMsg);
            result = (this.AlwaysonClientSettings != null) ? true : false;

            return result;
        }

        /// <summary>
        /// Calls Clear on each held failover, AlwaysOn, SharePoint and SQL settings object and then
        /// drops it. It also sets isCleared, which makes the next RetrieveClientSettings fetch
        /// again regardless of what is still cached.
        /// </summary>
        internal void Clear()
        {
            Logging.LogCreate().Debug("Clearing plug_in holding data...");

            if (this.FailoverClientSettings != null)
            {
                this.FailoverClientSettings.Clear();
                this.FailoverClientSettings = null;
            }

            if (this.AlwaysonClientSettings != null)
            {
                this.AlwaysonClientSettings.Clear();
                this.AlwaysonClientSettings = null;
            }

            if (this.SharepointClientSettings != null)
            {
                this.SharepointClientSettings.Clear();
                this.SharepointClientSettings = null;
            }

            if (this.SqlClientSettings != null)
            {
                this.SqlClientSettings.Clear();
                this.SqlClientSettings = null;
            }

            // Set even when no settings were held, so calling Clear before any fetch is harmless
            // and the first fetch still runs.
            this.isCleared = true;
        }
        #endregion
    }
}
