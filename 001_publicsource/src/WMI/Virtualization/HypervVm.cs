using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Xml;
using System.Xml.Serialization;
using RENRILIO.FENDABEX.Common;
using RENRILIO.FENDABEX.WMI.MSCluster;

namespace RENRILIO.FENDABEX.WMI.Virtualization
{
    /// <summary>
    /// Class contains all of da HyperV settings, objects and methods that are needed
    /// to manage a given VM.
    /// </summary>
	[XmlRootAttribute("HypervVm", IsNullable = false)]
	public class HypervVm : ClusterGroup
	{
		/// <summary>
		/// String fields start as empty strings rather than null, so reads see empty text until
		/// something is assigned. The setters still accept null.
		/// </summary>
		private string vmName = string.Empty;
		private string vmStateStr = string.Empty;
		private string vmStorage = string.Empty;
		private string vmVersion = string.Empty;
		private string os = string.Empty;
		private string fqdn = string.Empty;
		private string operationType = string.Empty;
		private string externalDataRoot = string.Empty;
		private string snapshotDataRoot = string.Empty;
		private string baseVhdRoot = string.Empty;
		private string path = string.Empty;
		private string configXmlFile = string.Empty;
		private string targetBaseConfigDirectory = string.Empty;
		private string targetBaseVHD = string.Empty;
		private string backupLevel = string.Empty;
		private string vmGroupName = string.Empty;
		private string vmGroupId = string.Empty;
		private string snapshotCollectionPath = string.Empty;
		private string rctCollectionPath = string.Empty;
		/// <summary>
		/// New instances default to application-consistent checkpoints until a deserialized or
		/// assigned value replaces this.
		/// </summary>
		private HypervVmCheckpointConsistencyLevel checkpointConsistencyLevel = HypervVmCheckpointConsistencyLevel.vm_application_consistent;
		private string recoverySnapshotId = string.Empty;
	    /// <summary>
	    /// The length of a GUID in its standard hyphenated string form. It is used as the cutoff
	    /// between a real guid name and a placeholder.
	    /// </summary>
	    public const int GuidNameLength = 36;

		/// <summary>
		/// Keeps its trailing space, so a name appended to it needs no separator of its own.
		/// </summary>
		public const string VirtualMachineClusterResourcePrependString = "Virtual Machine ";

        private HypervVmState vmState;
        /// <summary>
        /// Collection fields start as null. A list that is null and a list that is empty are both
        /// treated as "none" by the helpers below.
        /// </summary>
        private List<string> fileList;
        private List<FilePath> configFilesList;
        private List<VhdInfo> vhdList;
        private bool enableIncremental;
        private IncrInfo vmIncrInfo;
        private List<RestoreMap> restoreMapList;
        private List<RenamedFileNames> renamedFileNamesList;
        private List<VmElementMapping> vmElementMappingList;
        private List<VhdMap> vmVHDMapList;
	    private bool hasPassthroughDisks;
        private bool hasSharedDisks;
        private List<StringToStringMapEntry> rctidmap;
        private HypervVmCheckpointStatus chkPointStatus;
        private HypervRCTExtentsStatus extentsStatus;

        /// <summary>
        /// Xml attr defines the name of the VM being managed.
        /// </summary>
		[XmlAttribute()]
		public string VmName
		{
			get { return vmName; }
			set { vmName = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeVmName()
        {
            // The string passed to Contains must match the property name exactly. If a property is
            // renamed and this string is not, the attribute is silently left out whenever a
            // non-empty SerialisedAttributes filter is in use. A null or empty filter means every
            // property is written.
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("VmName");
        }

        /// <summary>
        /// Xml attr. Boolean for if this VM has any shared disks
        /// </summary>
		[XmlAttribute()]
        public bool HasSharedDisks
        {
            get { return hasSharedDisks; }
            set { hasSharedDisks = value; }
        }

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeHasSharedDisks()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("HasSharedDisks");
        }

        /// <summary>
        /// Xml attr. Boolean for if this VM has any passthrough disks
        /// </summary>
        [XmlAttribute()]
        public bool HasPassthroughDisks
        {
            get { return hasPassthroughDisks; }
            set { hasPassthroughDisks = value; }
        }

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeHasPassthroughDisks()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("HasPassthroughDisks");
        }

		/// <summary>
		/// A text form of the state, kept separately from VmState. Nothing in this class keeps the
		/// two in step.
		/// </summary>
		[XmlAttribute()]
		public string VMStateStr
		{
			get { return vmStateStr; }
			set { vmStateStr = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeVMStateStr()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("VMStateStr");
        }

        /// <summary>
        /// Xml attr.  Contains the location details for where the VM's information is
        /// stored.
        /// </summary>
		[XmlAttribute()]
		public string VMStorage
		{
			get { return vmStorage; }
			set { vmStorage = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeVMStorage()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("VMStorage");
        }

        /// <summary>
        /// Xml attr.
        /// </summary>
		[XmlAttribute()]
		public string VMVersion
		{
			get { return vmVersion; }
			set { vmVersion = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeVMVersion()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("VMVersion");
        }

        /// <summary>
        /// Xml attr.
        /// </summary>
		[XmlAttribute()]
		public string RecoverySnapshotId
		{
			get { return recoverySnapshotId; }
			set { recoverySnapshotId = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeRecoverySnapshotId()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("RecoverySnapshotId");
        }

		[XmlAttribute()]
		public string OS
		{
			get { return os; }
			set { os = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeOS()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("OS");
        }

		[XmlAttribute()]
		public string FQDN
		{
			get { return fqdn; }
			set { fqdn = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeFQDN()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("FQDN");
        }

		[XmlAttribute()]
		public string OperationType
		{
			get { return operationType; }
			set { operationType = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeOperationType()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("OperationType");
        }

        /// <summary>
        /// Xml attr. Root directory of where external data is kept.
        /// </summary>
		[XmlAttribute()]
		public string ExternalDataRoot
		{
			get { return externalDataRoot; }
			set { externalDataRoot = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeExternalDataRoot()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("ExternalDataRoot");
        }

        /// <summary>
        /// Xml attr.  Root directory of where snapshot data is kept.
        /// </summary>
		[XmlAttribute()]
		public string SnapshotDataRoot
		{
			get { return snapshotDataRoot; }
			set { snapshotDataRoot = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeSnapshotDataRoot()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("SnapshotDataRoot");
        }

        /// <summary>
        /// Xml attr.  Root directory of where the base VHD's are stored.
        /// </summary>
        [XmlAttribute()]
        public string BaseVhdRoot
        {
            get { return baseVhdRoot; }
            set { baseVhdRoot = value; }
        }

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeBaseVhdRoot()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("BaseVhdRoot");
        }

        /// <summary>
        /// Xml attr.  The name of the XML file that contains the VM configuration info.
        /// </summary>
		[XmlAttribute()]
		public string ConfigXmlFile
		{
			get { return configXmlFile; }
			set { configXmlFile = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeConfigXmlFile()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("ConfigXmlFile");
        }

        /// <summary>
        /// Xml attr.  The level of data that we're backing-up.
        /// </summary>
		[XmlAttribute()]
		public string BackupLevel
		{
			get { return backupLevel; }
			set { backupLevel = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeBackupLevel()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("BackupLevel");
        }

        /// <summary>
        /// Xml attr.  Path to VM storage directory.
        /// </summary>
		[XmlAttribute()]
		public string Path
		{
			get { return path; }
			set { path = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializePath()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("Path");
        }

        /// <summary>
        /// Xml element.  List of all of the files involved in a backup and where that
        /// file is actually stored.
        /// </summary>
		[XmlElement()]
		public List<string> FileList
		{
			get { return fileList; }
			set { fileList = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeFileList()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("FileList");
        }

        /// <summary>
        /// Xml Array.  Array of all of the configuration files for this VM and where that
        /// file is actually stored.
        /// </summary>
		[XmlArray]
		public List<FilePath> ConfigFilesList
		{
			get { return configFilesList; }
			set { configFilesList = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeConfigFilesList()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("ConfigFilesList");
        }
        
        /// <summary>
        /// Xml array.  Array of rctid of all of the vhds for this vm and where that rect
        /// file is actually stored.
        /// </summary>
        [XmlArray()]
        public List<StringToStringMapEntry> RctIdsMap
        {
            get { return rctidmap; }
            set { rctidmap = value; }
        }

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeRctIdsMap()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("RctIdsMap");
        }
        
        /// <summary>
        /// Xml elem.  List of VHD(s) for the given VM.
        /// </summary>
		[XmlElement()]
		public List<VhdInfo> VhdList
		{
			get { return vhdList; }
			set { vhdList = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeVhdList()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("VhdList");
        }

        /// <summary>
        /// Xml array.  Contains the mapping of the VHD(s) to their corresponding pools.
        /// </summary>
        [XmlArray()]
        public List<VhdMap> VmVhdMapList
        {
            get { return vmVHDMapList; }
            set { vmVHDMapList = value; }
        }

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeVmVhdMapList()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("VmVhdMapList");
        }

        /// <summary>
        /// Xml attr. Denotes the state of the VM.
        /// </summary>
		[XmlAttribute()]
		public HypervVmState VmState
		{
			get { return vmState; }
			set { vmState = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeVmState()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("VmState");
        }

        /// <summary>
        /// Xml attr. 
        /// </summary>
		[XmlAttribute()]
		public bool EnableIncremental
		{
			get { return enableIncremental; }
			set { enableIncremental = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeEnableIncremental()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("EnableIncremental");
        }

        /// <summary>
        /// Xml Attr.
        /// </summary>
		[XmlAttribute()]
		public string TargetBaseVHD
		{
			// There is no backing state here. The value is recomputed from RestoreMapList on every
			// read, so it follows changes to that list right away. The targetBaseVHD field is
			// never read or written.
			get { return findTargetBaseVHD(); }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeTargetBaseVHD()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("TargetBaseVHD");
        }

        /// <summary>
        /// Xml attr.
        /// </summary>
		[XmlAttribute()]
		public string TargetBaseConfigDirectory
		{
			// This is a lazy cache. Once a non-empty directory has been found or set, it is kept
			// even if VmElementMappingList changes later. An empty result is not cached, so the
			// lookup runs again on every read until a mapping is present. Assigning null or an
			// empty string turns the lookup back on.
			get
			{
				if ( string.IsNullOrEmpty( targetBaseConfigDirectory ) ) {
					targetBaseConfigDirectory = findTargetBaseConfigDirectory();
				}
				return targetBaseConfigDirectory;
			}
			set { targetBaseConfigDirectory = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeTargetBaseConfigDirectory()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("TargetBaseConfigDirectory");
        }

        /// <summary>
        /// Xml elem.  List of all of the AVHD files that are part of a given VM backup.
        /// </summary>
		[XmlElement()]
		public IncrInfo VmIncrInfo
		{
			get { return vmIncrInfo; }
			set { vmIncrInfo = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeVmIncrInfo()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("VmIncrInfo");
        }

        /// <summary>
        /// Xml array.  Contains the mapping information for any source redirected restores that are
        /// associated with a given VM.
        /// </summary>
		[XmlArray()]
		public List<VmElementMapping> VmElementMappingList
		{
			get { return vmElementMappingList; }
			set { vmElementMappingList = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeVmElementMappingList()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("VmElementMappingList");
        }

        /// <summary>
        /// Xml array. Contains the mappings for any redirected restores that are happening.
        /// </summary>
		[XmlArray()]
		public List<RestoreMap> RestoreMapList
		{
			get { return restoreMapList; }
			set { restoreMapList = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeRestoreMapList()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("RestoreMapList");
        }

        /// <summary>
        /// Xml array. Contains the mappings for any renamed restores.
        /// </summary>
        [XmlArray()]
        public List<RenamedFileNames> RenamedFileNamesList
        {
            get { return renamedFileNamesList; }
            set { renamedFileNamesList = value; }
        }

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeRenamedFileNamesList()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("RenamedFileNamesList");
        }

        /// <summary>
        /// Convenience method to determine if this VM uses incremental backup functionality. 
        /// </summary>
		[XmlIgnore()]
		public bool IsIncremental
		{
			// Needs AvhdFileList to be non-null whenever VmIncrInfo is set. A VmIncrInfo with an
			// empty AVHD list counts as not incremental.
			get { return (vmIncrInfo != null) && (vmIncrInfo.AvhdFileList.Count > 0); }
		}

        /// <summary>
        /// Convenience method to see if this is a redirected VM restore.
        /// </summary>
		[XmlIgnore()]
		public bool IsRedirectedRestore
		{
			// A null list and an empty list both mean this is not a redirected restore. XmlIgnore
			// keeps this derived flag out of the XML, since RestoreMapList already carries the
			// data.
			get { return (restoreMapList != null) && (restoreMapList.Count > 0); }
		}

        /// <summary>
        /// Xml attr.  Contains the VM group name.
        /// </summary>
		[XmlAttribute()]
		public string VmGroupName
		{
			get { return vmGroupName; }
			set { vmGroupName = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeVmGroupName()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("VmGroupName");
        }

        /// <summary>
        /// Xml attr.  ID of VM group in cluster.
        /// </summary>
		[XmlAttribute()]
		public string VmGroupId
		{
			get { return vmGroupId; }
			set { vmGroupId = value; }
		}

        /// <summary>
        /// XmlSerializer finds this by its name pattern, ShouldSerialize plus the property name.
        /// Like the others, it writes VmGroupId when SerialisedAttributes is null or empty, or when
        /// it names "VmGroupId".
        /// </summary>
        public bool ShouldSerializeVmGroupId()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("VmGroupId");
        }

        /// <summary>
        /// Xml attr. Directory where snapshot info for VM group is stored
        /// </summary>
		[XmlAttribute()]
		public string SnapshotCollectionPath
		{
			get { return snapshotCollectionPath; }
			set { snapshotCollectionPath = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeSnapshotCollectionPath()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("SnapshotCollectionPath");
        }

        /// <summary>
        /// Xml attr. Directory where RCT info for VM group is stored.
        /// </summary>
 		[XmlAttribute()]
		public string RctCollectionPath
		{
			get { return rctCollectionPath; }
			set { rctCollectionPath = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeRctCollectionPath()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("RctCollectionPath");
        }

        /// <summary>
        /// Xml attr.  Denotes if the VHD checkpoint has actually been created.
        /// </summary>
		[XmlAttribute()]
		public HypervVmCheckpointStatus ChkPointStatus
		{
			get { return chkPointStatus; }
			set { chkPointStatus = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeChkPointStatus()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("ChkPointStatus");
        }

        /// <summary>
        /// Xml attr.  Denotes if we've created the extents yet or not.
        /// </summary>
		[XmlAttribute()]
		public HypervRCTExtentsStatus ExtentsStatus
		{
			get { return extentsStatus; }
			set { extentsStatus = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeExtentsStatus()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("ExtentsStatus");
        }

        /// <summary>
        /// Xml attr.  Contains the type of checkpoint consistency for the VM.
        /// </summary>
		[XmlAttribute()]
		public string CheckpointConsistencyLevelStr
		{
			// Maps the consistency level to and from its text name. The strings must match the
			// enum member names exactly.
			get { 
				if (checkpointConsistencyLevel == HypervVmCheckpointConsistencyLevel.vm_application_consistent)
					return "vm_application_consistent";
				else if (checkpointConsistencyLevel == HypervVmCheckpointConsistencyLevel.vm_crash_consistent)
					return "vm_crash_consistent";
				else
					return "vm_unknown_consistent";
			}
			set { 
				// Any other text, including null or a name in different letter case, becomes
				// vm_unknown_consistent rather than raising an error. This property and
				// CheckpointConsistencyLevel share one field, so when both are deserialized,
				// whichever is applied last decides the value.
				if (value == "vm_application_consistent")
					checkpointConsistencyLevel = HypervVmCheckpointConsistencyLevel.vm_application_consistent;
				else if (value == "vm_crash_consistent")
					checkpointConsistencyLevel = HypervVmCheckpointConsistencyLevel.vm_crash_consistent;
				else
					checkpointConsistencyLevel = HypervVmCheckpointConsistencyLevel.vm_unknown_consistent;
			}
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeCheckpointConsistencyLevelStr()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("CheckpointConsistencyLevelStr");
        }

        /// <summary>
        /// Xml attr.  Denotes the type of checkpoint consistency the VM uses.
        /// </summary>
		[XmlAttribute()]
		public HypervVmCheckpointConsistencyLevel CheckpointConsistencyLevel
		{
			get { return checkpointConsistencyLevel; }
			set { checkpointConsistencyLevel = value; }
		}

        /// <summary>
        /// Serialize changes to list depending on <see cref="SerialisedAttributes"/>.
        /// 
        /// ShouldSerialize methods like this are looked for by serialization code... even if they don't show
        /// up as being used in this class :-/
        /// </summary>
        /// <returns>Bool depending on if we should serialize.</returns>
        public bool ShouldSerializeCheckpointConsistencyLevel()
        {
            return SerialisedAttributes == null || SerialisedAttributes.Count == 0 || SerialisedAttributes.Contains("CheckpointConsistencyLevel");
        }

        /// <summary>
        /// Method to find the destination of a redirected restore.
        /// </summary>
        /// <param name="source">The restore source.</param>
        /// <returns>The restore destination.</returns>
		public string FindDestination(string source)
		{
			string ret = string.Empty;

			// A null map list is treated the same as an empty one and gives an empty result.
			if (restoreMapList != null)
			{
				foreach (RestoreMap item in restoreMapList)
				{
					// RestoreSource must be non-null on every entry that is reached before a
					// match.
					if (item.RestoreSource.ToUpper().Equals(source.ToUpper()))
					{
						ret = item.RestoreDestination;
						break;
					}
				}
			}
			return ret;
		}

        /// <summary>
        /// Helper method to find the targeted base VHD.
        /// </summary>
        /// <returns>Target base path to VHD.</returns>
		private string findTargetBaseVHD()
		{
			string ret = string.Empty;

			if (restoreMapList != null)
			{
				foreach (RestoreMap item in restoreMapList)
				{
					// Only the text after the last dot counts as the extension. For example,
					// "disk.v1.VHDX" splits into three parts and its extension is "VHDX". A name
					// with no dot gives a single part and is skipped.
					string[] sa = item.RestoreSource.Split('.');
					int saCount = sa.GetLength(0);
					if (saCount >= 2)
					{
						// The last part of the split is used, so only the final extension is
						// tested.
						string ext = sa[saCount - 1];
						if (ext.ToUpper().Equals("VHD") || ext.ToUpper().Equals("VHDX"))
						{
							ret = item.RestoreDestination;
							break;
						}
					}
				}
			}
			return ret;
		}

        /// <summary>
        /// Helper method readies the VM's configuration mapping to the base config.
        /// directory.
        /// </summary>
        /// <returns>Target base configuration directory for VM.</returns>
		private string findTargetBaseConfigDirectory()
		{
			string ret = string.Empty;

			if (vmElementMappingList != null)
			{
				foreach (VmElementMapping item in vmElementMappingList)
				{
					// Ordinal, case-sensitive equality. A differently cased ElementType will not
					// match.
					if (item.ElementType == "VM Configuration")
					{
						ret = item.RestoreDestination;
						break;
					}
				}
			}
			return ret;
		}

        /// <summary>
        /// Method that add VM properties to a passed list reference.
        /// </summary>
        /// <param name="targetVmList">List to add VM into.</param>
        /// <returns>Results of addition.</returns>
		public bool AddVmPropToVmList(ref List<HypervVm> targetVmList)
		{
            Logging.LogCreate().Debug(string.Format("===> AddVmPropToVmList"));
            bool ret = false;
            string vmNameLower;
            // vmguidname has the details.
			foreach (HypervVm item in targetVmList)
			{
                // A GUID in its standard hyphenated text form is 36 characters (8-4-4-4-12).
                // Anything shorter is treated as "no guid yet", so the entry falls back to name
                // matching. This branch calls ToLower on item.VmName, so that name must not be
                // null here.
                if ((string.IsNullOrWhiteSpace(item.VmGuidName)) || (item.VmGuidName.Length < HypervVm.GuidNameLength))
                {
                    vmNameLower = item.VmName.ToLower();
                    // Either this VM's CsvGroupName or its own name may match the entry's name,
                    // both compared case-insensitively. Blank names are skipped on purpose, so an
                    // entry with an empty name is not matched by a VM whose names are also empty.
                    if ((!string.IsNullOrWhiteSpace(this.CsvGroupName) && vmNameLower.Equals(this.CsvGroupName.ToLower()))
                        || (!string.IsNullOrWhiteSpace(this.vmName) && vmNameLower.Equals(this.vmName.ToLower())))
                    {
                        // The guid name is stored on the entry so that later passes over the same
                        // list match it by guid rather than by name.
                        item.VmGuidName = this.VmGuidName;
                        ret = true;
                    }
                }
                else if (this.VmGuidName.ToLower().Equals(item.VmGuidName.ToLower()))
                {
                    ret = true;
                }

                // ret is set only in the current iteration before the break, so this block runs
                // for exactly one entry at most.
                if (ret)
                {
                    // The group, resource and owner node are taken from this instance and
                    // overwrite whatever the list entry held.
                    item.CsvGroupName = this.CsvGroupName;
                    item.CsvResourceName = this.CsvResourceName;
                    item.OwnerNodeName = this.OwnerNodeName;
                    Logging.LogCreate().Debug(string.Format("This VM <{0}> is in the list", item.VmGuidName));
                    Logging.LogCreate().Debug(string.Format("CSVGroup:'{0}', Resource:'{1}', Owner:'{2}'", this.CsvGroupName, this.CsvResourceName, this.OwnerNodeName));
                    break;
                }
			}
            Logging.LogCreate().Debug(string.Format("<=== AddVmPropToVmList"));
            return (ret);
		}

	}


    /// <summary>
    /// Class stores string to string mappings in a Xml serializable manner.
    /// </summary>
    [XmlRoot("StringToStringMapEntry", IsNullable = false)]
    public class StringToStringMapEntry
    {
        #region [ XML members ]
        /// <summary>
        /// Both entries start empty rather than null, so an entry built without a key or value
        /// still serializes both attributes.
        /// </summary>
        private string key = string.Empty;
        private string value = string.Empty;
        #endregion
        #region [ XML properties ]
        /// <summary>
        /// Xml attr. Map source entry.
        /// </summary>
        [XmlAttribute()]
        public string Key
        {
            get { return key; }
            set { key = value; }
        }
        /// <summary>
        /// Xml attr. Map destination entry.
        /// </summary>
        [XmlAttribute()]
        public string Value
        {
            // Inside a getter there is no implicit value parameter, so this returns the field. In
            // the setter below, "this." is required because the parameter named value hides the
            // field.
            get { return value; }
            set { this.value = value; }
        }
        #endregion

    }
}
