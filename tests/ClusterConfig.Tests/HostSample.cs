using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WindowsHost;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// A fresh copy of the stand-in host's sample state for one test, named by WINDOWS_HOST_STATE.
    /// </summary>
    internal sealed class HostSample : IDisposable
    {
        internal HostSample()
        {
            FilePath = Path.Combine(Path.GetTempPath(), "hoststate-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "samples", "cluster.xml"), FilePath);
            Environment.SetEnvironmentVariable(HostState.StateVariable, FilePath);
        }

        internal string FilePath { get; private set; }

        internal XElement ClusterNamespace(XDocument doc)
        {
            return doc.Root.Elements("Namespace").Single();
        }

        /// <summary>
        /// Puts a Generic Service resource with the given startup parameters into a cluster group.
        /// </summary>
        internal void AddAgentResource(string group, string resource, string startupParameters)
        {
            HostState.Update(doc =>
            {
                XElement ns = ClusterNamespace(doc);
                XElement agent = HostState.NewInstance("MSCluster_Resource", "Name", "string", resource, "Type", "string", "Generic Service");
                agent.Add(new XElement("P", new XAttribute("Name", "PrivateProperties"), new XAttribute("Type", "object"),
                    HostState.NewInstance("MSCluster_Property", "ServiceName", "string", "Garladex Backup Agent for " + group, "StartupParameters", "string", startupParameters)));
                ns.Add(agent);
                XElement association = new XElement("Instance", new XAttribute("Class", "MSCluster_ResourceGroupToResource"),
                    new XElement("P", new XAttribute("Name", "GroupComponent"), new XAttribute("Type", "ref"), "MSCluster_ResourceGroup.Name=\"" + group + "\""),
                    new XElement("P", new XAttribute("Name", "PartComponent"), new XAttribute("Type", "ref"), "MSCluster_Resource.Name=\"" + resource + "\""));
                ns.Add(association);
            });
        }

        public void Dispose()
        {
            File.Delete(FilePath);
        }
    }
}
