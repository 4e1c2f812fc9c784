// Stand-in Windows host: not part of the product. The failover cluster's own operations (what the
// product's native support library and the FailoverClusters cmdlets ask of it), carried out on the
// root\MSCluster namespace of the host state: agent services on nodes, groups, resources, dependencies,
// bringing resources online and offline.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WindowsHost
{
    public class HostException : Exception
    {
        public HostException(string message) : base(message) { }
    }

    public static class ClusterHost
    {
        public const uint Online = 2;
        public const uint Offline = 3;

        #region Lookups
        public static XElement Namespace(XDocument doc)
        {
            XElement ns = doc.Root.Elements("Namespace").FirstOrDefault(n => string.Equals((string)n.Attribute("Name"), @"root\MSCluster", StringComparison.OrdinalIgnoreCase));
            if (ns == null)
            {
                throw new HostException("This machine is not a node of a failover cluster.");
            }
            return ns;
        }

        private static XElement Named(XElement ns, string className, string name)
        {
            return HostState.Instances(ns, className).FirstOrDefault(i => string.Equals(HostState.Text(i, "Name"), name, StringComparison.OrdinalIgnoreCase));
        }

        public static XElement Group(XElement ns, string name)
        {
            XElement group = Named(ns, "MSCluster_ResourceGroup", name);
            if (group == null)
            {
                throw new HostException("The cluster group '" + name + "' was not found.");
            }
            return group;
        }

        public static XElement FindResource(XElement ns, string name)
        {
            return Named(ns, "MSCluster_Resource", name);
        }

        public static XElement Resource(XElement ns, string name)
        {
            XElement resource = FindResource(ns, name);
            if (resource == null)
            {
                throw new HostException("The cluster resource '" + name + "' was not found.");
            }
            return resource;
        }

        public static List<string> NodeNames(XElement ns)
        {
            return HostState.Instances(ns, "MSCluster_Node").Select(n => HostState.Text(n, "Name")).ToList();
        }

        private static string Ref(string className, string name)
        {
            return className + ".Name=\"" + name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public static string GroupRef(string name) { return Ref("MSCluster_ResourceGroup", name); }
        public static string ResourceRef(string name) { return Ref("MSCluster_Resource", name); }
        public static string NodeRef(string name) { return Ref("MSCluster_Node", name); }

        private static void Associate(XElement ns, string className, string role1, string ref1, string role2, string ref2)
        {
            ns.Add(new XElement("Instance", new XAttribute("Class", className),
                new XElement("P", new XAttribute("Name", role1), new XAttribute("Type", "ref"), ref1),
                new XElement("P", new XAttribute("Name", role2), new XAttribute("Type", "ref"), ref2)));
        }

        /// <summary>
        /// The node that owns a group: the node of its MSCluster_NodeToActiveGroup association.
        /// </summary>
        public static string OwnerNode(XElement ns, XElement group)
        {
            XElement node = Cim.Associators(ns, group, "MSCluster_Node", "PartComponent", "MSCluster_NodeToActiveGroup").FirstOrDefault();
            return node == null ? HostState.Text(group, "OwnerNode") : HostState.Text(node, "Name");
        }

        public static XElement GroupOf(XElement ns, XElement resource)
        {
            return Cim.Associators(ns, resource, "MSCluster_ResourceGroup", "PartComponent", "MSCluster_ResourceGroupToResource").FirstOrDefault();
        }

        public static List<XElement> ResourcesOf(XElement ns, XElement group)
        {
            return Cim.Associators(ns, group, "MSCluster_Resource", "GroupComponent", "MSCluster_ResourceGroupToResource");
        }

        /// <summary>
        /// The DNS name of the group's Network Name resource, else the group's name.
        /// </summary>
        public static string NetworkName(XElement ns, XElement group)
        {
            XElement networkName = ResourcesOf(ns, group).FirstOrDefault(r => HostState.Text(r, "Type") == "Network Name");
            return networkName == null ? HostState.Text(group, "Name") : HostState.Text(PrivateProperties(networkName), "DnsName");
        }

        public static XElement PrivateProperties(XElement resource)
        {
            XElement p = HostState.Property(resource, "PrivateProperties");
            if (p == null)
            {
                p = new XElement("P", new XAttribute("Name", "PrivateProperties"), new XAttribute("Type", "object"), new XElement("Instance", new XAttribute("Class", "MSCluster_Property")));
                resource.Add(p);
            }
            return p.Element("Instance");
        }
        #endregion

        #region Groups and resources
        public static void CreateGroup(XElement ns, string name, string ownerNode)
        {
            if (Named(ns, "MSCluster_ResourceGroup", name) != null || FindResource(ns, name) != null)
            {
                throw new HostException("The cluster group '" + name + "' already exists.");
            }
            ns.Add(HostState.NewInstance("MSCluster_ResourceGroup", "Name", "string", name, "State", "uint32", 0, "OwnerNode", "string", ownerNode, "GroupType", "uint32", 9999, "Status", "string", "OK"));
            Associate(ns, "MSCluster_NodeToActiveGroup", "GroupComponent", NodeRef(ownerNode), "PartComponent", GroupRef(name));
        }

        /// <summary>
        /// Adds an offline resource to a group; every node may own it and the group's owner is its active node.
        /// </summary>
        public static XElement CreateResource(XElement ns, string groupName, string name, string type, params object[] privateProperties)
        {
            XElement group = Group(ns, groupName);
            if (FindResource(ns, name) != null)
            {
                throw new HostException("The cluster resource '" + name + "' already exists.");
            }
            XElement resource = HostState.NewInstance("MSCluster_Resource", "Name", "string", name, "Type", "string", type, "OwnerGroup", "string", HostState.Text(group, "Name"), "State", "uint32", Offline);
            XElement properties = PrivateProperties(resource);
            for (int i = 0; i + 2 < privateProperties.Length; i += 3)
            {
                HostState.SetText(properties, (string)privateProperties[i], (string)privateProperties[i + 1], Convert.ToString(privateProperties[i + 2]));
            }
            ns.Add(resource);
            Associate(ns, "MSCluster_ResourceGroupToResource", "GroupComponent", GroupRef(HostState.Text(group, "Name")), "PartComponent", ResourceRef(name));
            Associate(ns, "MSCluster_NodeToActiveResource", "GroupComponent", NodeRef(OwnerNode(ns, group)), "PartComponent", ResourceRef(name));
            foreach (string node in NodeNames(ns))
            {
                Associate(ns, "MSCluster_ResourceToPossibleOwner", "GroupComponent", ResourceRef(name), "PartComponent", NodeRef(node));
            }
            return resource;
        }

        /// <summary>
        /// Makes a resource depend on another one of the same group.
        /// </summary>
        public static void AddDependency(XElement ns, string resourceName, string dependsOn)
        {
            XElement resource = Resource(ns, resourceName);
            XElement antecedent = Resource(ns, dependsOn);
            if (GroupOf(ns, resource) != GroupOf(ns, antecedent))
            {
                throw new HostException("The resources '" + resourceName + "' and '" + dependsOn + "' are not in the same group.");
            }
            Associate(ns, "MSCluster_ResourceToDependentResource", "Antecedent", ResourceRef(HostState.Text(antecedent, "Name")), "Dependent", ResourceRef(HostState.Text(resource, "Name")));
        }

        /// <summary>
        /// Removes every dependency of a resource on other resources.
        /// </summary>
        public static void ClearDependencies(XElement ns, XElement resource)
        {
            foreach (XElement association in Cim.References(ns, resource).Where(r => r.Value == "Dependent" && (string)r.Key.Attribute("Class") == "MSCluster_ResourceToDependentResource").Select(r => r.Key).ToList())
            {
                association.Remove();
            }
        }

        private static void RemoveAssociations(XElement ns, XElement instance)
        {
            foreach (XElement association in Cim.References(ns, instance).Select(r => r.Key).Distinct().ToList())
            {
                association.Remove();
            }
        }

        public static void DeleteResource(XDocument doc, XElement ns, string name)
        {
            XElement resource = Resource(ns, name);
            if (Cim.Associators(ns, resource, "MSCluster_Resource", "Antecedent", "MSCluster_ResourceToDependentResource").Count > 0)
            {
                throw new HostException("Other resources depend on the cluster resource '" + name + "'.");
            }
            if (HostState.Text(resource, "State") == Online.ToString())
            {
                TakeOffline(doc, ns, resource);
            }
            RemoveAssociations(ns, resource);
            resource.Remove();
        }

        public static void DeleteGroup(XDocument doc, XElement ns, string name)
        {
            XElement group = Group(ns, name);
            List<XElement> resources = ResourcesOf(ns, group);
            foreach (XElement resource in resources)
            {
                if (HostState.Text(resource, "State") == Online.ToString())
                {
                    TakeOffline(doc, ns, resource);
                }
            }
            foreach (XElement resource in resources)
            {
                RemoveAssociations(ns, resource);
                resource.Remove();
            }
            RemoveAssociations(ns, group);
            group.Remove();
        }
        #endregion

        #region Online and offline
        /// <summary>
        /// Brings a resource online on its group's owner node, and first the resources it depends on. A Generic
        /// Service resource starts its service there; the backup agent then registers with its server.
        /// </summary>
        public static void BringOnline(XDocument doc, XElement ns, XElement resource)
        {
            foreach (XElement antecedent in Cim.Associators(ns, resource, "MSCluster_Resource", "Dependent", "MSCluster_ResourceToDependentResource"))
            {
                if (HostState.Text(antecedent, "State") != Online.ToString())
                {
                    BringOnline(doc, ns, antecedent);
                }
            }
            if (HostState.Text(resource, "Type") == "Generic Service")
            {
                XElement group = GroupOf(ns, resource);
                string node = OwnerNode(ns, group);
                XElement service = Services.Find(doc, node, HostState.Text(PrivateProperties(resource), "ServiceName"));
                if (service == null)
                {
                    throw new HostException("The service of the resource '" + HostState.Text(resource, "Name") + "' is not installed on node '" + node + "'.");
                }
                HostState.SetText(service, "State", "string", "Running");
                Agent.Start(doc, HostState.Text(PrivateProperties(resource), "StartupParameters"), NetworkName(ns, group));
            }
            HostState.SetText(resource, "State", "uint32", Online.ToString());
        }

        /// <summary>
        /// Resources that depend on this one stay online here. A failover cluster takes a
        /// resource's dependents offline before taking the resource itself offline.
        /// </summary>
        public static void TakeOffline(XDocument doc, XElement ns, XElement resource)
        {
            if (HostState.Text(resource, "Type") == "Generic Service")
            {
                XElement group = GroupOf(ns, resource);
                XElement service = group == null ? null : Services.Find(doc, OwnerNode(ns, group), HostState.Text(PrivateProperties(resource), "ServiceName"));
                if (service != null)
                {
                    HostState.SetText(service, "State", "string", "Stopped");
                }
            }
            HostState.SetText(resource, "State", "uint32", Offline.ToString());
        }
        #endregion
    }

    /// <summary>
    /// Windows services of the nodes (Win32_Service instances of their root\cimv2).
    /// </summary>
    public static class Services
    {
        private static XElement Cimv2(XDocument doc, string node)
        {
            return HostState.FindNamespace(doc, HostState.GetMachine(doc, node), @"root\cimv2");
        }

        public static XElement Find(XDocument doc, string node, string name)
        {
            return HostState.Instances(Cimv2(doc, node), "Win32_Service").FirstOrDefault(s => string.Equals(HostState.Text(s, "Name"), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Installs the backup agent (the node's avagent.exe) as a service of the given name.
        /// </summary>
        public static void InstallAgent(XDocument doc, string node, string name, string displayName, string description, string startName)
        {
            if (Find(doc, node, name) != null)
            {
                throw new HostException("The service '" + name + "' already exists on node '" + node + "'.");
            }
            XElement agent = Find(doc, node, "avbackup");
            if (agent == null)
            {
                throw new HostException("The Garladex client is not installed on node '" + node + "'.");
            }
            Cimv2(doc, node).Add(HostState.NewInstance("Win32_Service", "Name", "string", name, "DisplayName", "string", displayName,
                "Description", "string", description, "PathName", "string", HostState.Text(agent, "PathName"), "StartMode", "string", "Manual",
                "StartName", "string", string.IsNullOrEmpty(startName) ? "LocalSystem" : startName, "State", "string", "Stopped"));
        }

        public static void Delete(XDocument doc, string node, string name)
        {
            XElement service = Find(doc, node, name);
            if (service == null)
            {
                throw new HostException("The service '" + name + "' does not exist on node '" + node + "'.");
            }
            service.Remove();
        }
    }
}
