// Stand-in Windows host: not part of the product. The Windows FailoverClusters PowerShell module (a binary
// module in this assembly, manifest FailoverClusters/FailoverClusters.psd1): the cmdlets and parameters the
// product's ClusterPSInterface runs, acting through ClusterHost on the cluster of the host state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace WindowsHost.FailoverClusters
{
    #region Output objects
    public enum ClusterNodeState { Unknown = -1, Up = 0, Down = 1, Paused = 2, Joining = 3 }
    public enum ClusterGroupState { Unknown = -1, Online = 0, Offline = 1, Failed = 2, PartialOnline = 3, Pending = 4 }
    public enum ClusterResourceState { Unknown = -1, Inherited = 0, Initializing = 1, Online = 2, Offline = 3, Failed = 4, Pending = 128, OnlinePending = 129, OfflinePending = 130 }
    public enum ClusterNetworkState { Unknown = -1, Unavailable = 0, Down = 1, Partitioned = 2, Up = 3 }
    public enum ClusterNetworkRole { None = 0, Cluster = 1, Client = 2, ClusterAndClient = 3 }

    public class Cluster
    {
        public string Name { get; set; }
        public string Fqdn { get; set; }
        public override string ToString() { return Name; }
    }

    public class ClusterNode
    {
        public string Name { get; set; }
        public ClusterNodeState State { get; set; }
        public override string ToString() { return Name; }
    }

    public class ClusterGroup
    {
        public string Name { get; set; }
        public ClusterNode OwnerNode { get; set; }
        public ClusterGroupState State { get; set; }
        public uint GroupType { get; set; }
        public Cluster Cluster { get; set; }
        public override string ToString() { return Name; }
    }

    public class ClusterResourceType
    {
        public string Name { get; set; }
        public override string ToString() { return Name; }
    }

    public class ClusterResource
    {
        public string Name { get; set; }
        public ClusterResourceType ResourceType { get; set; }
        public ClusterGroup OwnerGroup { get; set; }
        public ClusterNode OwnerNode { get; set; }
        public ClusterResourceState State { get; set; }
        public override string ToString() { return Name; }
    }

    public class ClusterNetwork
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string AddressMask { get; set; }
        public ClusterNetworkRole Role { get; set; }
        public ClusterNetworkState State { get; set; }
        public override string ToString() { return Name; }
    }

    /// <summary>
    /// The output objects made from the instances of the cluster's namespace.
    /// </summary>
    internal static class Objects
    {
        private static int Number(XElement instance, string name)
        {
            long value;
            return long.TryParse(HostState.Text(instance, name), out value) ? (int)value : -1;
        }

        public static Cluster Cluster(XElement ns)
        {
            XElement cluster = HostState.Instances(ns, "MSCluster_Cluster").First();
            return new Cluster { Name = HostState.Text(cluster, "Name"), Fqdn = HostState.Text(cluster, "Fqdn") };
        }

        public static ClusterNode Node(XElement ns, string name)
        {
            XElement node = HostState.Instances(ns, "MSCluster_Node").FirstOrDefault(n => string.Equals(HostState.Text(n, "Name"), name, StringComparison.OrdinalIgnoreCase));
            return new ClusterNode { Name = node == null ? name : HostState.Text(node, "Name"), State = node == null ? ClusterNodeState.Unknown : (ClusterNodeState)Number(node, "State") };
        }

        public static ClusterGroup Group(XElement ns, XElement group)
        {
            return new ClusterGroup { Name = HostState.Text(group, "Name"), OwnerNode = Node(ns, ClusterHost.OwnerNode(ns, group)), State = (ClusterGroupState)Number(group, "State"), GroupType = (uint)Math.Max(0, Number(group, "GroupType")), Cluster = Cluster(ns) };
        }

        public static ClusterResource Resource(XElement ns, XElement resource)
        {
            ClusterGroup group = Group(ns, ClusterHost.GroupOf(ns, resource));
            return new ClusterResource { Name = HostState.Text(resource, "Name"), ResourceType = new ClusterResourceType { Name = HostState.Text(resource, "Type") }, OwnerGroup = group, OwnerNode = group.OwnerNode, State = (ClusterResourceState)Number(resource, "State") };
        }

        public static ClusterNetwork Network(XElement network)
        {
            return new ClusterNetwork { Name = HostState.Text(network, "Name"), Address = HostState.Text(network, "Address"), AddressMask = HostState.Text(network, "AddressMask"), Role = (ClusterNetworkRole)Number(network, "Role"), State = (ClusterNetworkState)Number(network, "State") };
        }
    }
    #endregion

    #region Cmdlet bases
    /// <summary>
    /// Runs a cmdlet's work on the state's cluster: errors of the host become non-terminating error records.
    /// </summary>
    public abstract class ClusterCmdletBase : PSCmdlet
    {
        /// <summary>Errors, with their targets, that the work gives without failing as a whole (a missing name among several); written after its output.</summary>
        protected readonly List<KeyValuePair<HostException, object>> Errors = new List<KeyValuePair<HostException, object>>();

        /// <summary>The cluster named by the cmdlet; null for this machine's cluster.</summary>
        protected abstract string TargetCluster { get; }

        /// <summary>The state's cluster namespace, when the name (null: this machine's cluster) names its cluster.</summary>
        protected static XElement Connect(XDocument doc, string cluster)
        {
            XElement ns = ClusterHost.Namespace(doc);
            if (string.IsNullOrEmpty(cluster))
            {
                XElement local = HostState.FindMachine(doc, null);
                if (local == null || !HostState.IsClusterServiceRunning(local))
                {
                    throw new HostException("The cluster service is not running on this machine.");
                }
                return ns;
            }
            Cluster known = Objects.Cluster(ns);
            if (!string.Equals(cluster, known.Name, StringComparison.OrdinalIgnoreCase) && !string.Equals(cluster, known.Fqdn, StringComparison.OrdinalIgnoreCase) &&
                !(known.Fqdn == null && string.Equals(cluster.Split('.')[0], known.Name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new HostException("The cluster '" + cluster + "' was not found.");
            }
            return ns;
        }

        /// <summary>Loads the state (and saves it after the work when it changes it), then writes the work's objects and errors.</summary>
        protected void Run(bool change, object target, Func<XDocument, XElement, IEnumerable<object>> work)
        {
            List<object> output = new List<object>();
            Errors.Clear();
            try
            {
                if (change)
                {
                    HostState.Update(doc => output.AddRange(work(doc, Connect(doc, TargetCluster))));
                }
                else
                {
                    XDocument doc = HostState.Load();
                    output.AddRange(work(doc, Connect(doc, TargetCluster)));
                }
            }
            catch (HostException ex)
            {
                output.Clear();
                Errors.Add(new KeyValuePair<HostException, object>(ex, target));
            }
            output.ForEach(WriteObject);
            foreach (KeyValuePair<HostException, object> error in Errors)
            {
                HostException ex = error.Key;
                ErrorCategory category = ex.Message.Contains("not found") || ex.Message.Contains("not installed") || ex.Message.Contains("not running") ? ErrorCategory.ObjectNotFound
                    : ex.Message.Contains("already exists") ? ErrorCategory.ResourceExists : ErrorCategory.InvalidOperation;
                WriteError(new ErrorRecord(ex, GetType().Name, category, error.Value));
            }
        }

        /// <summary>The instances of a class, or those of the given names (each missing name is an error).</summary>
        protected List<XElement> Select(XElement ns, string className, string[] names, string kind)
        {
            List<XElement> all = HostState.Instances(ns, className).ToList();
            if (names == null || names.Length == 0)
            {
                return all;
            }
            List<XElement> found = new List<XElement>();
            foreach (string name in names)
            {
                XElement instance = all.FirstOrDefault(i => string.Equals(HostState.Text(i, "Name"), name, StringComparison.OrdinalIgnoreCase));
                if (instance == null)
                {
                    Errors.Add(new KeyValuePair<HostException, object>(new HostException("The cluster " + kind + " '" + name + "' was not found."), name));
                }
                else if (!found.Contains(instance))
                {
                    found.Add(instance);
                }
            }
            return found;
        }
    }

    /// <summary>
    /// A cmdlet with the -Cluster parameter.
    /// </summary>
    public abstract class ClusterCmdlet : ClusterCmdletBase
    {
        /// <summary>The cluster to act on (its short name or FQDN); this machine's cluster when missing.</summary>
        [Parameter]
        public string Cluster { get; set; }

        protected override string TargetCluster { get { return Cluster; } }
    }
    #endregion

    #region Get cmdlets
    /// <summary>Get-Cluster: the cluster.</summary>
    [Cmdlet(VerbsCommon.Get, "Cluster")]
    [OutputType(typeof(Cluster))]
    public class GetClusterCommand : ClusterCmdletBase
    {
        [Parameter(Position = 0)]
        public string Name { get; set; }

        protected override string TargetCluster { get { return Name; } }

        protected override void ProcessRecord()
        {
            Run(false, Name, (doc, ns) => new object[] { Objects.Cluster(ns) });
        }
    }

    /// <summary>Get-ClusterNode: the nodes of the cluster.</summary>
    [Cmdlet(VerbsCommon.Get, "ClusterNode")]
    [OutputType(typeof(ClusterNode))]
    public class GetClusterNodeCommand : ClusterCmdlet
    {
        [Parameter(Position = 0)]
        public string[] Name { get; set; }

        protected override void ProcessRecord()
        {
            Run(false, Cluster, (doc, ns) => Select(ns, "MSCluster_Node", Name, "node").Select(n => Objects.Node(ns, HostState.Text(n, "Name"))));
        }
    }

    /// <summary>Get-ClusterGroup: the groups of the cluster.</summary>
    [Cmdlet(VerbsCommon.Get, "ClusterGroup")]
    [OutputType(typeof(ClusterGroup))]
    public class GetClusterGroupCommand : ClusterCmdlet
    {
        [Parameter(Position = 0)]
        public string[] Name { get; set; }

        protected override void ProcessRecord()
        {
            Run(false, Cluster, (doc, ns) => Select(ns, "MSCluster_ResourceGroup", Name, "group").Select(g => Objects.Group(ns, g)));
        }
    }

    /// <summary>Get-ClusterResource: the resources of the cluster, or of the groups piped in.</summary>
    [Cmdlet(VerbsCommon.Get, "ClusterResource")]
    [OutputType(typeof(ClusterResource))]
    public class GetClusterResourceCommand : ClusterCmdlet
    {
        [Parameter(Position = 0)]
        public string[] Name { get; set; }

        [Parameter(ValueFromPipeline = true)]
        public ClusterGroup InputObject { get; set; }

        protected override string TargetCluster { get { return Cluster ?? (InputObject == null || InputObject.Cluster == null ? null : InputObject.Cluster.Name); } }

        protected override void ProcessRecord()
        {
            Run(false, (object)InputObject ?? Cluster, (doc, ns) =>
            {
                XElement group = InputObject == null ? null : ClusterHost.Group(ns, InputObject.Name);
                return Select(ns, "MSCluster_Resource", Name, "resource").Where(r => group == null || ClusterHost.GroupOf(ns, r) == group).Select(r => Objects.Resource(ns, r));
            });
        }
    }

    /// <summary>Get-ClusterNetwork: the networks of the cluster.</summary>
    [Cmdlet(VerbsCommon.Get, "ClusterNetwork")]
    [OutputType(typeof(ClusterNetwork))]
    public class GetClusterNetworkCommand : ClusterCmdlet
    {
        protected override void ProcessRecord()
        {
            // Unlike the module's Get-ClusterNetwork, which takes a -Name filter, this stub has no
            // Name parameter and always writes every network of the cluster.
            Run(false, Cluster, (doc, ns) => HostState.Instances(ns, "MSCluster_Network").Select(Objects.Network));
        }
    }
    #endregion

    #region Groups and resources
    /// <summary>Add-ClusterGroup: a new empty group, online on this machine.</summary>
    [Cmdlet(VerbsCommon.Add, "ClusterGroup")]
    [OutputType(typeof(ClusterGroup))]
    public class AddClusterGroupCommand : ClusterCmdlet
    {
        [Parameter(Mandatory = true, Position = 0)]
        public string Name { get; set; }

        protected override void ProcessRecord()
        {
            Run(true, Name, (doc, ns) =>
            {
                ClusterHost.CreateGroup(ns, Name, HostState.LocalName);
                XElement group = ClusterHost.Group(ns, Name);
                HostState.SetText(group, "State", "uint32", ((int)ClusterGroupState.Online).ToString());
                return new object[] { Objects.Group(ns, group) };
            });
        }
    }

    /// <summary>Add-ClusterResource: a new offline resource in a group, with the empty private properties of its type.</summary>
    [Cmdlet(VerbsCommon.Add, "ClusterResource")]
    [OutputType(typeof(ClusterResource))]
    public class AddClusterResourceCommand : ClusterCmdlet
    {
        /// <summary>
        /// Private properties are seeded only for these four types, each with empty or zero values,
        /// and any other type gets none. The real cluster creates a resource with the full set of
        /// private properties its resource type defines.
        /// </summary>
        private static readonly Dictionary<string, object[]> PrivateProperties = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "IP Address", new object[] { "Address", "string", "", "SubnetMask", "string", "", "Network", "string", "", "EnableDhcp", "uint32", 0 } },
            { "IPv6 Address", new object[] { "Address", "string", "", "PrefixLength", "uint32", 0, "Network", "string", "" } },
            { "Network Name", new object[] { "Name", "string", "", "DnsName", "string", "" } },
            { "Generic Service", new object[] { "ServiceName", "string", "", "StartupParameters", "string", "", "UseNetworkName", "uint32", 0 } },
        };

        [Parameter(Mandatory = true, Position = 0)]
        public string Name { get; set; }

        [Parameter(Mandatory = true)]
        public string ResourceType { get; set; }

        [Parameter(Mandatory = true)]
        public string Group { get; set; }

        protected override void ProcessRecord()
        {
            object[] properties;
            PrivateProperties.TryGetValue(ResourceType, out properties);
            Run(true, Name, (doc, ns) => new object[] { Objects.Resource(ns, ClusterHost.CreateResource(ns, Group, Name, ResourceType, properties ?? new object[0])) });
        }
    }

    /// <summary>Set-ClusterResourceDependency: replaces a resource's dependencies with the expression "[A]" or "[A] and [B]".</summary>
    [Cmdlet(VerbsCommon.Set, "ClusterResourceDependency")]
    public class SetClusterResourceDependencyCommand : ClusterCmdlet
    {
        [Parameter(Mandatory = true, Position = 0)]
        public string Resource { get; set; }

        [Parameter(Mandatory = true, Position = 1)]
        [AllowEmptyString]
        public string Dependency { get; set; }

        protected override void ProcessRecord()
        {
            Run(true, Resource, (doc, ns) =>
            {
                string expression = Dependency ?? string.Empty;
                // Only bracketed names joined by "and" are accepted. The real cmdlet also takes
                // "or" and parenthesised expressions, which this stub rejects as unsupported.
                if (!Regex.IsMatch(expression, @"^\s*(\[[^\]]+\]\s*(and\s*\[[^\]]+\]\s*)*)?$", RegexOptions.IgnoreCase))
                {
                    throw new HostException("The dependency expression '" + expression + "' is not supported.");
                }
                ClusterHost.ClearDependencies(ns, ClusterHost.Resource(ns, Resource));
                foreach (Match match in Regex.Matches(expression, @"\[([^\]]+)\]"))
                {
                    ClusterHost.AddDependency(ns, Resource, match.Groups[1].Value);
                }
                return new object[0];
            });
        }
    }

    /// <summary>Remove-ClusterResource: deletes a resource (offline first).</summary>
    [Cmdlet(VerbsCommon.Remove, "ClusterResource")]
    public class RemoveClusterResourceCommand : ClusterCmdlet
    {
        [Parameter(Mandatory = true, Position = 0)]
        public string Name { get; set; }

        /// <summary>
        /// Force is never read. The real cmdlet asks for confirmation unless -Force is given, while
        /// this stub deletes without asking.
        /// </summary>
        [Parameter]
        public SwitchParameter Force { get; set; }

        protected override void ProcessRecord()
        {
            Run(true, Name, (doc, ns) => { ClusterHost.DeleteResource(doc, ns, Name); return new object[0]; });
        }
    }

    /// <summary>Remove-ClusterGroup: deletes a group that holds no resources.</summary>
    [Cmdlet(VerbsCommon.Remove, "ClusterGroup")]
    public class RemoveClusterGroupCommand : ClusterCmdlet
    {
        [Parameter(Mandatory = true, Position = 0)]
        public string Name { get; set; }

        /// <summary>
        /// Force is never read here either, so the group is removed without the confirmation prompt
        /// the real cmdlet shows when -Force is absent.
        /// </summary>
        [Parameter]
        public SwitchParameter Force { get; set; }

        protected override void ProcessRecord()
        {
            Run(true, Name, (doc, ns) =>
            {
                // The real cmdlet offers -RemoveResources to delete the resources along with the
                // group. This stub has no such parameter, so any resource left in the group makes
                // the removal fail.
                if (ClusterHost.ResourcesOf(ns, ClusterHost.Group(ns, Name)).Count > 0)
                {
                    throw new HostException("The cluster group '" + Name + "' still contains resources: remove them first.");
                }
                ClusterHost.DeleteGroup(doc, ns, Name);
                return new object[0];
            });
        }
    }
    #endregion

    #region Online and offline
    /// <summary>Start-ClusterGroup: brings every resource of a group online, in dependency order.</summary>
    [Cmdlet(VerbsLifecycle.Start, "ClusterGroup")]
    [OutputType(typeof(ClusterGroup))]
    public class StartClusterGroupCommand : ClusterCmdlet
    {
        [Parameter(Mandatory = true, Position = 0)]
        public string Name { get; set; }

        protected override void ProcessRecord()
        {
            Run(true, Name, (doc, ns) =>
            {
                XElement group = ClusterHost.Group(ns, Name);
                List<XElement> resources = ClusterHost.ResourcesOf(ns, group);
                foreach (XElement resource in resources.Where(r => HostState.Text(r, "State") != ClusterHost.Online.ToString()))
                {
                    try
                    {
                        ClusterHost.BringOnline(doc, ns, resource);
                    }
                    catch (HostException ex)
                    {
                        if (!Errors.Any(e => e.Key.Message == ex.Message))
                        {
                            Errors.Add(new KeyValuePair<HostException, object>(ex, HostState.Text(resource, "Name")));
                        }
                    }
                }
                int online = resources.Count(r => HostState.Text(r, "State") == ClusterHost.Online.ToString());
                ClusterGroupState state = Errors.Count == 0 ? ClusterGroupState.Online : online > 0 ? ClusterGroupState.PartialOnline : ClusterGroupState.Failed;
                HostState.SetText(group, "State", "uint32", ((int)state).ToString());
                return new object[] { Objects.Group(ns, group) };
            });
        }
    }
    #endregion
}
