using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using WindowsHost;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// A fresh copy of the stand-in host's sample state for one test, named by WINDOWS_HOST_STATE (also for the
    /// host processes the native support library starts), and a working directory of its own, where the
    /// product's drive-letter paths (E:\...) land.
    /// </summary>
    internal sealed class HostSample : IDisposable
    {
        /// <summary>
        /// Environment.SetEnvironmentVariable on Unix changes only the .NET copy of the
        /// environment, so libc setenv (overwrite 1) also puts the path where native code and the
        /// processes it starts read it.
        /// </summary>
        [DllImport("libc", SetLastError = true)]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>
        /// Captured when the object is created, before the constructor moves into the work
        /// directory, so Dispose can return to it.
        /// </summary>
        private readonly string previousDirectory = Directory.GetCurrentDirectory();

        internal HostSample()
        {
            // A new GUID per sample gives each test its own directory and state file, so tests
            // never share state.
            WorkDirectory = Path.Combine(Path.GetTempPath(), "hoststate-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(WorkDirectory);
            FilePath = Path.Combine(WorkDirectory, "state.xml");
            // The shipped sample is copied, so a test may change its state without touching the
            // sample.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "samples", "cluster.xml"), FilePath);
            Environment.SetEnvironmentVariable(HostState.StateVariable, FilePath);
            setenv(HostState.StateVariable, FilePath, 1);
            // Relative paths the product and the tests use resolve here from now on.
            Directory.SetCurrentDirectory(WorkDirectory);
        }

        internal string FilePath { get; private set; }
        internal string WorkDirectory { get; private set; }

        internal XDocument State
        {
            // Each read calls HostState.Load again, so it shows what the processes a test ran have
            // written.
            get { return HostState.Load(); }
        }

        internal XElement ClusterNamespace(XDocument doc)
        {
            // Single throws unless the root has exactly one Namespace element.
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
                // The association refers to the group and the resource by strings of the form
                // Class.Name="value" built from the given names.
                XElement association = new XElement("Instance", new XAttribute("Class", "MSCluster_ResourceGroupToResource"),
                    new XElement("P", new XAttribute("Name", "GroupComponent"), new XAttribute("Type", "ref"), "MSCluster_ResourceGroup.Name=\"" + group + "\""),
                    new XElement("P", new XAttribute("Name", "PartComponent"), new XAttribute("Type", "ref"), "MSCluster_Resource.Name=\"" + resource + "\""));
                ns.Add(association);
            });
        }

        /// <summary>
        /// Lets the sample's backup server listen on another port.
        /// </summary>
        internal void SetBackupServerPort(string port)
        {
            HostState.Update(doc => doc.Root.Element("BackupServer").SetAttributeValue("Port", port));
        }

        public void Dispose()
        {
            // Leave the directory first, so the process doesn't keep working inside a deleted one;
            // the recursive delete removes everything the test wrote.
            Directory.SetCurrentDirectory(previousDirectory);
            Directory.Delete(WorkDirectory, true);
        }
    }
}
