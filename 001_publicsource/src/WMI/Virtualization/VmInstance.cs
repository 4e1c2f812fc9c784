/*
 * Defines plain data classes that XmlSerializer turns into and from XML describing Hyper-V VM
 * backup and restore state. They cover snapshot identity, VHD details, parent/child VHD maps with
 * changed extents, source-to-destination restore pairs, renamed files and single file paths. Most
 * scalar values are written as XML attributes, while the two lists, AvhdFileList and
 * RCTExtentsList, become wrapper elements with one child element per entry. The classes only hold
 * values and contain no WMI, PowerShell or file-system calls. XmlRootAttribute names the element
 * only when a class is serialized as the document root; as a nested member, the property name
 * decides the element name.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.ServiceProcess;
using System.Xml;
using System.Xml.Serialization;

namespace RENRILIO.FENDABEX.WMI.Virtualization
{
    /// <summary>
    /// Records which snapshot a VM entry refers to and whether it was a user snapshot. With no
    /// constructor declared, the implicit parameterless one leaves SnapId empty and IsUserSnap
    /// false, which is also what XmlSerializer starts from when reading.
    /// </summary>
    [XmlRootAttribute(ElementName = "VmInstance", IsNullable = false)]
    public class VmInstance
    {
        #region Members
        String snapid = String.Empty;
        /// <summary>
        /// Its property has no [XmlAttribute], so unlike SnapId it is written as a child element
        /// such as &lt;IsUserSnap&gt;true&lt;/IsUserSnap&gt; rather than as an attribute. XML using
        /// the attribute form would not be read into this property.
        /// </summary>
        private bool isusersnap;
        #endregion
        #region Properties

        [XmlAttribute]
        public String SnapId
        {
            get { return snapid; }
            set { snapid = value; }

        }
        /// <summary>
        /// Identifies if the VM was a user snapshot. Default is  false
        /// </summary>
        public bool IsUserSnap
        {
            get { return this.isusersnap; }
            set { this.isusersnap = value; }
        }
        #endregion
    }
    /// <summary>
    /// Describes one VHD file: its path, size, two identifiers, the controller slot it is attached
    /// to and its snapshot membership. Only SetVhdControllerInfo fills the controller values, so a
    /// VhdInfo built by either constructor reports empty strings for all three until that call.
    /// </summary>
    [XmlRootAttribute(ElementName = "VhdInfo", IsNullable = false)]
    public class VhdInfo
    {
        #region Members
        string vhdFilePath = String.Empty;
        /// <summary>
        /// Defaults to 0. As a value-type attribute it is always written, so an unset size appears
        /// as VhdSize="0" rather than being left out.
        /// </summary>
        ulong vhdSize;
        string id = String.Empty;
        string uniqueID = String.Empty;
        /// <summary>
        /// Controller number, type and address are kept as strings and copied as given; no format
        /// is enforced here.
        /// </summary>
        string controller_number = String.Empty;
        string controller_type = String.Empty;
        string controller_address = String.Empty;
        /// <summary>
        /// Neither constructor touches SnapId or IsUserSnap, so they keep their field defaults,
        /// empty and false, until set through the properties.
        /// </summary>
        String snapid = String.Empty;
        private bool isusersnap;
        #endregion
        #region Properties

        [XmlAttribute]
        public String VhdFilePath
        {
            get { return vhdFilePath; }
            set { vhdFilePath = value; }
        }

        [XmlAttribute]
        public ulong VhdSize
        {
            get { return vhdSize; }
            set { vhdSize = value; }
        }
        [XmlAttribute]
        public string ID
        {
            get { return id; }
            set { id = value; }
        }
        [XmlAttribute]
        public string UniqueID
        {
            get { return uniqueID; }
            set { uniqueID = value; }
        }

        [XmlAttribute]
        public string VhdControllerNumber
        {
            get { return controller_number; }
            set { controller_number = value; }
        }
        [XmlAttribute]
        public string VhdControllerType
        {
            get { return controller_type; }
            set { controller_type = value; }
        }
        [XmlAttribute]
        public string VhdControllerAddress
        {
            get { return controller_address; }
            set { controller_address = value; }
        }

        [XmlAttribute]
        public String SnapId
        {
            get { return snapid; }
            set { snapid = value; }
        }
        /// <summary>
        /// Identifies if the VHD was captured during an export of a HYPER-V user snapshot.
        /// Only these parent VHDs can be imported into a new VM or exported into a child VHD using the Hyper-V 
        /// WMI interface DOS shell. Applicable only for parent VHD.
        /// </summary>
        [XmlAttribute]
        public bool IsUserSnap
        {
            get { return this.isusersnap; }
            set { this.isusersnap = value; }
        }
        #endregion

        // Provide an explicit default constructor
        public VhdInfo()
        {
            // XmlSerializer needs this public parameterless constructor to create instances when
            // reading XML. It re-applies the same empty defaults that the field initializers
            // already set.
            this.VhdFilePath = string.Empty;
            this.VhdSize = 0;
            this.id = string.Empty; ;
            this.uniqueID = string.Empty;
            this.controller_number = string.Empty;
            this.controller_type = string.Empty;
            this.controller_address = string.Empty;
        }
        /// <summary>
        /// Stores the identifying values directly and clears the controller slot. A null filePath,
        /// id or uniqueid is stored as null, and XmlSerializer then omits that attribute instead of
        /// writing an empty one.
        /// </summary>
        public VhdInfo(string filePath, ulong size, string id, string uniqueid)
        {
            this.VhdFilePath = filePath;
            this.VhdSize = size;
            this.ID = id;
            this.UniqueID = uniqueid;
            this.controller_number = string.Empty;
            this.controller_type = string.Empty;
            this.controller_address = string.Empty;
        }
        /// <summary>
        /// Function to set the controller infor for a Vhd.
        /// </summary>
        /// <param name="controller_number"></param>
        /// <param name="controller_type"></param>
        /// <param name="controller_address"></param>
        public void SetVhdControllerInfo(string controller_number, string controller_type, string controller_address)
        {
            // All three values are replaced together, so passing empty strings clears the whole
            // controller slot; there is no partial update.
            this.controller_number = controller_number;
            this.controller_type = controller_type;
            this.controller_address = controller_address;
        }
    }
    /// <summary>
    /// Holds a source/destination identifier pair plus its ElementType. All three default to empty
    /// strings and are written as attributes, so an unset mapping still serializes with empty
    /// values.
    /// </summary>
    [XmlRootAttribute("VmElementMapping", IsNullable = false)]
    public class VmElementMapping
    {
        #region Members
        string restoreSource = String.Empty;
        string restoreDestination = String.Empty;
        string elementType = String.Empty;
        #endregion

        #region Properties
        /// <summary>
        /// VM Element identifier at the source. 
        /// Backup technology specific identifier received as part of save results or VDR.
        /// </summary>
        [XmlAttribute]
        public string RestoreSource
        {
            get { return restoreSource; }
            set { restoreSource = value; }
        }

        /// <summary>
        /// VM Element identifier at the destination. 
        /// </summary>
        [XmlAttribute]
        public string RestoreDestination
        {
            get { return restoreDestination; }
            set { restoreDestination = value; }
        }

        /// <summary>
        /// VM Element catergory. 
        /// Esx backup tech. select the elements to be backed up using the type.
        /// Type is one of VIServerObjectId, PropertyCollectorId, DataCenterId, ClusterId, DataStoreId, VmInstanceId, VmInstanceSelectionSetId, VMDKId, CompositeId:FullVM
        /// Hyper-V selects all VM elements, ClusterSVID, VMGUID, VHD
        /// Restore backend needs to understand how esx recognizes objects and bifurcate the call appropriately.
        /// </summary>
        [XmlAttribute]
        public string ElementType
        {
            get { return elementType; }
            set { elementType = value; }
        }
        #endregion
    }
    /// <summary>
    /// Wraps a single child VHD path, so a list of them serializes as repeated ChildVhdFile
    /// elements, each carrying a File attribute.
    /// </summary>
    [XmlRootAttribute("ChildVhdFile", IsNullable = false)]
    public class ChildVhdFile
    {
        #region Members
        string file = String.Empty;
        #endregion
        #region Properties
        [XmlAttribute]
        public string File
        {
            get { return file; }
            set { file = value; }
        }
        #endregion
    }
    [XmlRootAttribute("IncrInfo", IsNullable = false)]
    public class IncrInfo
    {
        #region Members

        /// <summary>
        /// Has no initializer, so the list is null on a new IncrInfo and must be assigned before
        /// entries are added. With [XmlArray] the list is written as an &lt;AvhdFileList&gt;
        /// wrapper holding one ChildVhdFile element per entry, and a null list is not written at
        /// all.
        /// </summary>
        List<ChildVhdFile> avhdFileList;
        #endregion
        #region Properties

        [XmlArray]
        public List<ChildVhdFile> AvhdFileList
        {
            get { return avhdFileList; }
            set { avhdFileList = value; }
        }
        #endregion
    }
    /// <summary>
    /// Ties a child VHD to its parent and carries identifiers, size, controller slot, snapshot
    /// flags, a disk instance id and the changed extents found in the child.
    /// </summary>
    [XmlRootAttribute("VhdMap", IsNullable = false)]
    public class VhdMap
    {
        #region Members
        string parent = String.Empty;
        string child = String.Empty;
        string controller_number = String.Empty;
        string controller_type = String.Empty;
        string controller_address = String.Empty;
        string id = String.Empty;
        string uniqueid = String.Empty;
        ulong size;
        String snapid = String.Empty;
        private bool isusersnap;
        string diskInstanceId = String.Empty;
        /// <summary>
        /// List of changed extents noticed in a child VHD.
        /// Always returned asscending order of offset
        /// </summary>
        List<RCTExtents> rctExtentsList;
        #endregion

        #region Properties
        /// <summary>
        /// Like AvhdFileList, this is null until assigned, because neither constructor creates it.
        /// XmlSerializer writes one RCTExtents element per entry inside an &lt;RCTExtentsList&gt;
        /// wrapper, keeping list order, so any ordering must already be in place before
        /// serializing.
        /// </summary>
        [XmlArray]
        public List<RCTExtents> RCTExtentsList
        {
            get { return rctExtentsList; }
            set { rctExtentsList = value; }
        }
        [XmlAttribute]
        public string Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        [XmlAttribute]
        public string Child
        {
            get { return child; }
            set { child = value; }
        }

        [XmlAttribute]
       public string ID
        {
            get { return id; }
            set { id = value; }
        }
        [XmlAttribute]
        public string UniqueID
        {
            get { return uniqueid; }
            set { uniqueid = value; }
        }
        [XmlAttribute]
        public ulong Size
        {
            get { return size; }
            set { size = value; }
        }
        [XmlAttribute]
        public string VhdControllerNumber
        {
            get { return controller_number; }
            set { controller_number = value; }
        }
        [XmlAttribute]
        public string VhdControllerType
        {
            get { return controller_type; }
            set { controller_type = value; }
        }
        [XmlAttribute]
        public string VhdControllerAddress
        {
            get { return controller_address; }
            set { controller_address = value; }
        }
        [XmlAttribute]
        public String SnapId
        {
            get { return snapid; }
            set { snapid = value; }
        }
        /// <summary>
        /// Identifies if the Vhd map belongs to a VHD captured during a Hyper-V user snapshot.
        /// This applies to the full parent VHD, and a merged AVHD file.
        /// </summary>
        [XmlAttribute]
        public bool IsUserSnap
        {
            get { return this.isusersnap; }
            set { this.isusersnap = value; }
        }

        [XmlAttribute]
        public string DiskInstanceId
        {
            get { return this.diskInstanceId; }
            set { this.diskInstanceId = value; }
        }
        #endregion

        #region constructors
        /// <summary>
        /// XmlSerializer requires this parameterless constructor. It restates the field defaults
        /// and leaves RCTExtentsList null, with SnapId and IsUserSnap at their initial values.
        /// </summary>
        public VhdMap()
        {
            child = string.Empty;
            id = string.Empty;
            uniqueid = string.Empty;
            size = 0;
            parent = string.Empty;
            controller_number = string.Empty;
            controller_type = string.Empty;
            controller_address = string.Empty;
            diskInstanceId = string.Empty;
        }
        /// <summary>
        /// The argument order is child, id, uniqueid, size, parent, diskInstanceId, so parent comes
        /// after size rather than next to child. Swapping the two path strings still compiles
        /// because both are strings. Controller info starts empty and must be set with
        /// SetControllerInfo.
        /// </summary>
        public VhdMap(string child, string id, string uniqueid, ulong size, string parent, string diskInstanceId)
        {
            this.child = child;
            this.id = id;
            this.uniqueid = uniqueid;
            this.size = size;
            this.parent = parent;
            this.controller_number = string.Empty;
            this.controller_type = string.Empty;
            this.controller_address = string.Empty;
            this.diskInstanceId = diskInstanceId;
        }
        #endregion

        /// <summary>
        /// Function to set the controller infor for a Vhd.
        /// </summary>
        /// <param name="controller_number"></param>
        /// <param name="controller_type"></param>
        /// <param name="controller_address"></param>
        public void SetControllerInfo(string controller_number, string controller_type, string controller_address)
        {

            // Performs the same whole-slot replacement as VhdInfo.SetVhdControllerInfo, under a
            // different method name.
            this.controller_number = controller_number;
            this.controller_type = controller_type;
            this.controller_address = controller_address;
        }
    }
    /// <summary>
    /// A source-to-destination pair like VmElementMapping, but without an element type; both values
    /// default to empty strings.
    /// </summary>
    [XmlRootAttribute("RestoreMap", IsNullable = false)]
    public class RestoreMap
    {
        #region Members
        string restoreSource = String.Empty;
        string restoreDestination = String.Empty;
        #endregion
        #region Properties
        [XmlAttribute]
        public string RestoreSource
        {
            get { return restoreSource; }
            set { restoreSource = value; }
        }
        [XmlAttribute]
        public string RestoreDestination
        {
            get { return restoreDestination; }
            set { restoreDestination = value; }
        }

        #endregion
    }
    /// <summary>
    /// Pairs a file's earlier name with its new name; both default to empty strings and are written
    /// as attributes.
    /// </summary>
    [XmlRootAttribute("RenamedFileNames", IsNullable = false)]
    public class RenamedFileNames
    {
        #region Members
        string originalfilename = String.Empty;
        string renamedfilename = String.Empty;
        #endregion
        #region Properties
        [XmlAttribute]
        public string OriginalFileName
        {
            get { return originalfilename; }
            set { originalfilename = value; }
        }
        [XmlAttribute]
        public string RenamedFileName
        {
            get { return renamedfilename; }
            set { renamedfilename = value; }
        }
        #endregion
    }
    /// <summary>
    /// One changed range as an offset and a length, both unsigned 64-bit values. As value-type
    /// attributes they are always written, so an extent with Offset 0 and Length 0 still appears as
    /// Offset="0" Length="0".
    /// </summary>
    [XmlRootAttribute("RCTExtents", IsNullable = false)]
    public class RCTExtents
    {
        #region Members
        ulong offset;
        ulong length;
        #endregion

        #region Properties
        [XmlAttribute]
        public ulong Offset
        {
            get { return offset; }
            set { offset = value; }
        }
        [XmlAttribute]
        public ulong Length
        {
            get { return length; }
            set { length = value; }
        }
        #endregion
    }
    /// <summary>
    /// Wraps a single path string as a FilePathName attribute, so that paths can be serialized as
    /// separate elements.
    /// </summary>
    [XmlRootAttribute("FilePath", IsNullable = false)]
    public class FilePath
    {
        #region Members
        string filePathName = String.Empty;
        #endregion

        #region properties
        [XmlAttribute]
        public string FilePathName
        {
            get { return filePathName; }
            set { filePathName = value; }
        }
        #endregion
    }
}
