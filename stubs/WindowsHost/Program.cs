// Stand-in Windows host: not part of the product. The command line that the stand-in native support
// library (native/av_cluster_config_support.c) runs for each of its exports: "dotnet WindowsHost.dll
// <export> <arguments>", node lists given as a count followed by the names. Exit code 0 is success.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WindowsHost
{
    internal static class Program
    {
        internal static int Main(string[] args)
        {
            try
            {
                Queue<string> arguments = new Queue<string>(args.Skip(1));
                switch (args.Length > 0 ? args[0].ToLowerInvariant() : string.Empty)
                {
                    case "install_agent_service_on_nodes":
                        {
                            List<string> nodes = Nodes(arguments);
                            string name = arguments.Dequeue(), display = arguments.Dequeue(), description = arguments.Dequeue(), startName = arguments.Dequeue();
                            HostState.Update(doc => nodes.ForEach(node => Services.InstallAgent(doc, node, name, display, description, startName)));
                            break;
                        }
                    case "delete_agent_service_on_nodes":
                        {
                            List<string> nodes = Nodes(arguments);
                            string name = arguments.Dequeue();
                            HostState.Update(doc => nodes.ForEach(node => Services.Delete(doc, node, name)));
                            break;
                        }
                    case "create_cluster_group_network_resource":
                        {
                            string group = arguments.Dequeue(), agentResource = arguments.Dequeue(), networkNodeName = arguments.Dequeue(), networkResource = arguments.Dequeue();
                            string ip = arguments.Dequeue(), ipResource = arguments.Dequeue(), clusterNetwork = arguments.Dequeue(), netmask = arguments.Dequeue(), family = arguments.Dequeue();
                            HostState.Update(doc => CreateGroupWithNetworkName(doc, group, networkNodeName, networkResource, ip, ipResource, clusterNetwork, netmask, family));
                            break;
                        }
                    case "create_agent_resource_in_group":
                        {
                            string group = arguments.Dequeue(), resource = arguments.Dequeue(), service = arguments.Dequeue(), networkResource = arguments.Dequeue(), parameters = arguments.Dequeue();
                            HostState.Update(doc => CreateAgentResource(doc, group, resource, service, networkResource, parameters));
                            break;
                        }
                    case "start_backup_agent":
                        {
                            string resource = arguments.Dequeue();
                            HostState.Update(doc => ClusterHost.BringOnline(doc, ClusterHost.Namespace(doc), ClusterHost.Resource(ClusterHost.Namespace(doc), resource)));
                            break;
                        }
                    case "uninstall_agents":
                        {
                            List<string> nodes = Nodes(arguments);
                            string pinInclude = arguments.Dequeue();
                            HostState.Update(doc =>
                            {
                                List<XElement> agents = AgentsOf(doc, pinInclude);
                                if (agents.Count == 0)
                                {
                                    throw new HostException("No agent with the plug-ins '" + pinInclude + "' is configured.");
                                }
                                agents.ForEach(agent => UninstallAgent(doc, agent, nodes));
                            });
                            break;
                        }
                    case "install_agents":
                        {
                            List<string> nodes = Nodes(arguments);
                            string[] a = Enumerable.Range(0, 19).Select(i => arguments.Dequeue()).ToArray();
                            bool activate = arguments.Dequeue() == "1";
                            HostState.Update(doc =>
                            {
                                nodes.ForEach(node => Services.InstallAgent(doc, node, a[3], a[4], a[5], a[6]));
                                if (!string.IsNullOrEmpty(a[12]))
                                {
                                    CreateGroupWithNetworkName(doc, a[8], a[10], a[11], a[12], a[13], a[14], a[15], a[16]);
                                }
                                CreateAgentResource(doc, a[8], a[9], a[3], a[11], a[17]);
                                if (activate)
                                {
                                    ClusterHost.BringOnline(doc, ClusterHost.Namespace(doc), ClusterHost.Resource(ClusterHost.Namespace(doc), a[9]));
                                }
                            });
                            break;
                        }
                    case "logon_user":
                        {
                            string user = arguments.Dequeue(), domain = arguments.Dequeue(), password = arguments.Dequeue();
                            return Security.Logon(HostState.Load(), domain, user, password) ? 0 : 1;
                        }
                    case "open_policy":
                        HostState.GetMachine(HostState.Load(), arguments.Dequeue());
                        break;
                    case "lookup_account":
                        {
                            string sid = Security.Sid(HostState.Load(), arguments.Dequeue());
                            if (sid == null)
                            {
                                return 1;
                            }
                            Console.WriteLine(sid);
                            break;
                        }
                    case "add_account_right":
                        {
                            string machine = arguments.Dequeue(), sid = arguments.Dequeue(), right = arguments.Dequeue();
                            HostState.Update(doc => Security.AddAccountRight(doc, machine, sid, right));
                            break;
                        }
                    case "regasm.exe":
                        HostState.Update(doc => Security.RegAsm(doc, arguments.ToArray()));
                        break;
                    case "installutil.exe":
                        HostState.Update(doc => Security.InstallUtil(doc, arguments.ToArray()));
                        break;
                    case "check_registration":
                        return Agent.IsRegistered(arguments.Dequeue()) ? 0 : 1;
                    case "uninitialize_agent":
                        {
                            string resource = arguments.Dequeue();
                            HostState.Update(doc => Uninitialize(doc, resource));
                            break;
                        }
                    case "delete_cluster_resource":
                        {
                            string resource = arguments.Dequeue();
                            HostState.Update(doc => ClusterHost.DeleteResource(doc, ClusterHost.Namespace(doc), resource));
                            break;
                        }
                    default:
                        Console.Error.WriteLine("WindowsHost: unknown command '" + (args.Length > 0 ? args[0] : string.Empty) + "'.");
                        return 2;
                }
                return 0;
            }
            catch (Exception ex) when (ex is HostException || ex is System.IO.IOException || ex is InvalidOperationException)
            {
                Console.Error.WriteLine("WindowsHost: " + ex.Message);
                return 1;
            }
        }

        private static List<string> Nodes(Queue<string> arguments)
        {
            int count = int.Parse(arguments.Dequeue());
            List<string> nodes = new List<string>();
            for (int i = 0; i < count; i++)
            {
                nodes.Add(arguments.Dequeue());
            }
            return nodes;
        }

        /// <summary>
        /// A new group owned by this machine, holding an IP address resource and a network name that depends on it.
        /// </summary>
        private static void CreateGroupWithNetworkName(XDocument doc, string group, string networkNodeName, string networkResource, string ip, string ipResource, string clusterNetwork, string netmask, string family)
        {
            XElement ns = ClusterHost.Namespace(doc);
            if (!HostState.Instances(ns, "MSCluster_Network").Any(n => string.Equals(HostState.Text(n, "Name"), clusterNetwork, StringComparison.OrdinalIgnoreCase)))
            {
                throw new HostException("The cluster network '" + clusterNetwork + "' was not found.");
            }
            ClusterHost.CreateGroup(ns, group, HostState.LocalName);
            ClusterHost.CreateResource(ns, group, ipResource, family, "Address", "string", ip, "SubnetMask", "string", netmask, "Network", "string", clusterNetwork, "EnableDhcp", "uint32", 0);
            ClusterHost.CreateResource(ns, group, networkResource, "Network Name", "Name", "string", networkNodeName, "DnsName", "string", networkNodeName);
            ClusterHost.AddDependency(ns, networkResource, ipResource);
        }

        /// <summary>
        /// The agent's Generic Service resource in a group, depending on the group's network name resource.
        /// </summary>
        private static void CreateAgentResource(XDocument doc, string group, string resource, string service, string networkResource, string parameters)
        {
            XElement ns = ClusterHost.Namespace(doc);
            if (!string.IsNullOrEmpty(networkResource) && ClusterHost.GroupOf(ns, ClusterHost.Resource(ns, networkResource)) != ClusterHost.Group(ns, group))
            {
                throw new HostException("The network name resource '" + networkResource + "' is not in the group '" + group + "'.");
            }
            ClusterHost.CreateResource(ns, group, resource, "Generic Service", "ServiceName", "string", service, "StartupParameters", "string", parameters, "UseNetworkName", "uint32", 1);
            if (!string.IsNullOrEmpty(networkResource))
            {
                ClusterHost.AddDependency(ns, resource, networkResource);
            }
        }

        private static string ServiceOf(XElement agent)
        {
            return HostState.Text(ClusterHost.PrivateProperties(agent), "ServiceName");
        }

        /// <summary>
        /// The agent resources whose --pin_include is the given list of plug-in pin files.
        /// </summary>
        private static List<XElement> AgentsOf(XDocument doc, string pinInclude)
        {
            return HostState.Instances(ClusterHost.Namespace(doc), "MSCluster_Resource")
                .Where(r => HostState.Text(r, "Type") == "Generic Service" &&
                    string.Equals(Agent.Flag(HostState.Text(ClusterHost.PrivateProperties(r), "StartupParameters"), "pin_include"), pinInclude, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        /// <summary>
        /// Removes an agent: deregisters it, deletes its resource (and the group when nothing but the client's
        /// network resources is left in it), its services on the nodes and its registration file.
        /// </summary>
        private static void UninstallAgent(XDocument doc, XElement agent, List<string> nodes)
        {
            XElement ns = ClusterHost.Namespace(doc);
            string parameters = HostState.Text(ClusterHost.PrivateProperties(agent), "StartupParameters");
            XElement group = ClusterHost.GroupOf(ns, agent);
            Uninitialize(doc, HostState.Text(agent, "Name"));
            ClusterHost.DeleteResource(doc, ns, HostState.Text(agent, "Name"));
            if (group != null && ClusterHost.ResourcesOf(ns, group).All(r => new[] { "IP Address", "IPv6 Address", "Network Name" }.Contains(HostState.Text(r, "Type"))))
            {
                ClusterHost.DeleteGroup(doc, ns, HostState.Text(group, "Name"));
            }
            foreach (string node in nodes.Where(n => Services.Find(doc, n, ServiceOf(agent)) != null))
            {
                Services.Delete(doc, node, ServiceOf(agent));
            }
            string varDir = Agent.Flag(parameters, "vardir");
            if (!string.IsNullOrEmpty(varDir))
            {
                System.IO.File.Delete(Agent.VarFile(varDir, Agent.CidFile));
            }
        }

        /// <summary>
        /// Takes the agent resource offline and deregisters its client from the backup server.
        /// </summary>
        private static void Uninitialize(XDocument doc, string resourceName)
        {
            XElement ns = ClusterHost.Namespace(doc);
            XElement resource = ClusterHost.Resource(ns, resourceName);
            ClusterHost.TakeOffline(doc, ns, resource);
            XElement group = ClusterHost.GroupOf(ns, resource);
            Agent.Deregister(doc, HostState.Text(ClusterHost.PrivateProperties(resource), "StartupParameters"), group == null ? resourceName : ClusterHost.NetworkName(ns, group));
        }
    }
}
