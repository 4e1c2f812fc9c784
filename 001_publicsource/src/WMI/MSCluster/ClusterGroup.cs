/*
 * Holds a cluster group's shared-volume group name, resource name, configuration name, VmGuidName
 * value, owner node and numeric group type as XML attributes for XmlSerializer, with an optional
 * filter on which of them get written. Before writing each property the serializer calls its
 * matching ShouldSerialize method. All six of these methods return true when SerialisedAttributes
 * is null or empty, and otherwise only for property names found in that list. The filter is
 * consulted only while serializing, so it must be set before the call and has no effect when
 * reading XML back.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.ServiceProcess;
using System.Xml;
using System.Xml.Serialization;

namespace RENRILIO.FENDABEX.WMI.MSCluster
{
    public class ClusterGroup
    {
        #region Members
        string csvGroupName = String.Empty;
        string csvResourceName = String.Empty;
        string resourceConfigurationName = String.Empty;
        string vmGuidName = String.Empty;
        string ownerNodeName = String.Empty;
        uint groupType;
        /// <summary>
        /// Names of the properties to emit. List.Contains compares whole strings case-sensitively,
        /// so an entry of "ownerNodeName" would not select OwnerNodeName.
        /// </summary>
        List<string> serialisedAttributes;
        #endregion
        #region Properties
        /// <summary>
        /// Hyper-V cluster cluster shared volume
        /// </summary>
        [XmlAttribute]
        public string CsvGroupName
        {
            get { return this.csvGroupName; }
            set { this.csvGroupName = value; }
        }
        public Boolean ShouldSerializeCsvGroupName()
        {
            // XmlSerializer finds this method through its ShouldSerialize<Property> name and skips
            // CsvGroupName when it returns false. For example, a list holding only "VmGuidName"
            // makes this return false, while a null or empty list makes it return true. The other
            // ShouldSerialize methods repeat the same test with their own property name.
            return ((this.serialisedAttributes == null) || (this.serialisedAttributes.Count == 0) || this.serialisedAttributes.Contains("CsvGroupName"));   
        }

        /// <summary>
        /// Resource name
        /// </summary>
        [XmlAttribute]
        public string CsvResourceName
        {
            get { return this.csvResourceName; }
            set { this.csvResourceName = value; }
        }
         public Boolean ShouldSerializeCsvResourceName()
        {
            return ((this.serialisedAttributes == null) || (this.serialisedAttributes.Count == 0) || this.serialisedAttributes.Contains("CsvResourceName"));
        }

        /// <summary>
        /// Configuration name
        /// </summary>
        [XmlAttribute]
        public string CsvResourceConfigurationName
        {
            get { return this.resourceConfigurationName; }
            set { this.resourceConfigurationName = value; }
        }
         public Boolean ShouldSerializeCsvResourceConfigurationName()
        {
            return ((this.serialisedAttributes == null) || (this.serialisedAttributes.Count == 0) || this.serialisedAttributes.Contains("CsvResourceConfigurationName"));
        }

        /// <summary>
        /// Unique name.
        /// </summary>
        [XmlAttribute]
        public string VmGuidName
        {
            get { return this.vmGuidName; }
            set { this.vmGuidName = value; }
        }
         public Boolean ShouldSerializeVmGuidName()
        {
            return ((this.serialisedAttributes == null) || (this.serialisedAttributes.Count == 0) || this.serialisedAttributes.Contains("VmGuidName"));
        }

        /// <summary>
        /// COnwer node
        /// </summary>
        [XmlAttribute]
        public string OwnerNodeName
        {
            get { return this.ownerNodeName; }
            set { this.ownerNodeName = value; }
        }
         public Boolean ShouldSerializeOwnerNodeName()
        {
            return ((this.serialisedAttributes == null) || (this.serialisedAttributes.Count == 0) || this.serialisedAttributes.Contains("OwnerNodeName"));
        }

        /// <summary>
        /// Cluster wmi GroupType 
        /// </summary>
        [XmlAttribute]
        public uint GroupType
        {
            get { return this.groupType; }
            set { this.groupType = value; }
        }
         /// <summary>
         /// Without a filter, GroupType is written even when it is 0, because this check looks only
         /// at the list and never at the value.
         /// </summary>
         public Boolean ShouldSerializeGroupType()
        {
            return ((this.serialisedAttributes == null) || (this.serialisedAttributes.Count == 0) || this.serialisedAttributes.Contains("GroupType"));
        }

        /// <summary>
        /// Marked XmlIgnore so the filter shapes the output but never appears in it. After
        /// deserialization the list stays null, so an object read back and written again emits
        /// every attribute.
        /// </summary>
        [XmlIgnore]
        public List<string> SerialisedAttributes
        {
            get { return this.serialisedAttributes; }
            set { this.serialisedAttributes = value; }
        }
        #endregion
    }
   
}
