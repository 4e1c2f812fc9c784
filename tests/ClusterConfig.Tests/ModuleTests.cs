/*
 * Runs the VirtualClientConfig cmdlets through PwshRunner against each test's HostSample. It
 * checks the cluster resources, agent service, cmd file, agent log and backup server client list
 * they leave. NewClient is the base New-AvVirtualClient command, reused as is or with one part
 * replaced by string substitution, and Group is the cluster group it produces. In
 * ModuleErrorTests, refused New and Set calls must leave the state file text unchanged, and
 * removing an unknown group must report a failure.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WindowsHost;
using Xunit;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// The VirtualClientConfig cmdlets in PowerShell on the stand-in cluster. New-AvVirtualClient pings the
    /// client's name, so these run inside the isolated network namespace too.
    /// </summary>
    public class ModuleTests
    {
        /// <summary>
        /// The group New-AvVirtualClient is expected to create on CLUSTER1; Set and Remove address
        /// the client by this name.
        /// </summary>
        internal const string Group = "RENRILIO Garladex backup cluster client for CLUSTER1";
        /// <summary>
        /// The error rows replace the exact -PluginName and -IpAddress text written here, so
        /// changing that text turns their Replace into a no-op. The doubled C# escapes give
        /// \\fileserver\vc\var inside PowerShell single quotes.
        /// </summary>
        internal const string NewClient = "New-AvVirtualClient -IpAddress 198.51.100.40 -NetMask 255.255.255.0 -Vardir '\\\\fileserver\\vc\\var' -PluginName avexvss " +
                                          "-GarladexServerDnsAddress mcs.corp.example -GarladexClientDomain /clients -ClientNetworkName VCLIENT1";

        /// <summary>
        /// Returns the Address private property of the resource named 'VCLIENT1 address resource',
        /// or null when no such resource exists.
        /// </summary>
        private static string Address(XDocument state)
        {
            XElement ip = ClusterHost.FindResource(ClusterHost.Namespace(state), "VCLIENT1 address resource");
            return ip == null ? null : HostState.Text(ClusterHost.PrivateProperties(ip), "Address");
        }

        [Fact]
        public void NewAndGet_CreateTheClientGroupAndRegister()
        {
            using (HostSample sample = new HostSample())
            {
                // New and Get run in one PowerShell call; Get's output must show the agent
                // resource online and NODE2 as a node.
                string output = PwshRunner.Run(sample, NewClient + "; Get-AvVirtualClient");
                Assert.Contains("RENRILIO Garladex Backup Agent resource for CLUSTER1 (Generic Service) : Online", output);
                Assert.Contains("Node name[1]  : NODE2", output);
                Assert.Matches(@"Group Name : RENRILIO Garladex backup cluster client for CLUSTER1\s+Resource Name : RENRILIO Garladex Backup Agent resource for CLUSTER1", output);

                Assert.Equal("198.51.100.40", Address(sample.State));
                Assert.NotNull(Services.Find(sample.State, "NODE2", "Garladex Backup Agent for CLUSTER1"));
                // As with the console's DAG configure, the cmd file in the var dir holds only
                // --federated.
                Assert.Equal(new[] { "--federated" }, File.ReadAllLines(@"\\fileserver\vc\var\avexvss.cmd"));
                Assert.Contains("registered client VCLIENT1 in /clients", File.ReadAllText(@"\\fileserver\vc\var\avagent.log"));
            }
        }

        [Fact]
        public void Get_ShowsTheVirtualClientBesideTheConsolesSqlAgent()
        {
            using (HostSample sample = new HostSample())
            {
                FailoverTests.ConfigureSql();
                // Get still lists the virtual client's group and resource when a
                // console-configured SQL agent is also present.
                Assert.Matches(@"Group Name : " + Group + @"\s+Resource Name : RENRILIO Garladex Backup Agent resource for CLUSTER1",
                    PwshRunner.Run(sample, NewClient + "; Get-AvVirtualClient"));
            }
        }

        [Fact]
        public void Set_MovesTheClientToItsNewAddressAndVarDir()
        {
            using (HostSample sample = new HostSample())
            {
                PwshRunner.Run(sample, NewClient);
                // Set changes address and var dir together; the client gets a cid.bin in the new
                // var dir, and the server still holds exactly one client, VCLIENT1.
                PwshRunner.Run(sample, "Set-AvVirtualClient -ClusterServiceName '" + Group + "' -Vardir '\\\\fileserver\\vc\\var2' -IpAddress 198.51.100.41");

                Assert.Equal("198.51.100.41", Address(sample.State));
                Assert.True(File.Exists(@"\\fileserver\vc\var2\cid.bin"));
                Assert.Equal("VCLIENT1", (string)sample.State.Root.Element("BackupServer").Elements("Client").Single().Attribute("Name"));
            }
        }

        [Fact]
        public void Set_MovesAnIPv6ClientToItsNewVarDir()
        {
            using (HostSample sample = new HostSample())
            {
                // Swaps the IPv4 address and mask for an IPv6 address with prefix length 64; Set
                // is given only a new var dir, and the address must stay as it was.
                PwshRunner.Run(sample, NewClient.Replace("-IpAddress 198.51.100.40 -NetMask 255.255.255.0", "-IpAddress fd00::40 -NetMask 64"));
                PwshRunner.Run(sample, "Set-AvVirtualClient -ClusterServiceName '" + Group + "' -Vardir '\\\\fileserver\\vc\\var2'");

                Assert.Equal("fd00::40", Address(sample.State));
                Assert.True(File.Exists(@"\\fileserver\vc\var2\cid.bin"));
            }
        }

        [Fact]
        public void Remove_DeletesTheClientAndDeregisters()
        {
            using (HostSample sample = new HostSample())
            {
                PwshRunner.Run(sample, NewClient);
                // Remove takes the group by name and must delete the group, the client's resource,
                // the local agent service and the server's client entry.
                PwshRunner.Run(sample, "Remove-AvVirtualClient -ClusterGroup '" + Group + "'");

                XElement ns = ClusterHost.Namespace(sample.State);
                Assert.DoesNotContain(HostState.Instances(ns, "MSCluster_ResourceGroup"), g => HostState.Text(g, "Name") == Group);
                Assert.Null(ClusterHost.FindResource(ns, "VCLIENT1 resource"));
                Assert.Null(Services.Find(sample.State, HostState.LocalName, "Garladex Backup Agent for CLUSTER1"));
                Assert.Empty(sample.State.Root.Element("BackupServer").Elements("Client"));
            }
        }
    }

    /// <summary>
    /// The parameter checks of the cmdlets: each is refused with an error and changes nothing.
    /// </summary>
    public class ModuleErrorTests
    {
        /// <summary>
        /// Each row names the expected error, the part of NewClient to replace, and its
        /// replacement: an unknown plug-in, an IPv4 address whose last part is above 255, and port
        /// 80.
        /// </summary>
        [Theory]
        [InlineData("New-AvVirtualClient: plugin name", "-PluginName avexvss", "-PluginName foo")]
        [InlineData("New-AvVirtualClient: IPAddress", "-IpAddress 198.51.100.40", "-IpAddress 198.51.100.400")]
        [InlineData("New-AvVirtualClient: Invalid port number", "-PluginName avexvss", "-PluginName avexvss -GarladexServerPortNumber 80")]
        public void NewWithBadParameter_IsRefused(string reason, string parameter, string badParameter)
        {
            using (HostSample sample = new HostSample())
            {
                // The state file text taken before the cmdlet is compared after it, so a refusal
                // must change nothing in the host state.
                string before = File.ReadAllText(sample.FilePath);
                Assert.Contains(reason, PwshRunner.Run(sample, ModuleTests.NewClient.Replace(parameter, badParameter)));
                Assert.Equal(before, File.ReadAllText(sample.FilePath));
            }
        }

        [Fact]
        public void NewWhoseCmdFileCannotBeWritten_IsRefused()
        {
            using (HostSample sample = new HostSample())
            {
                // A directory created at the cmd file's path makes the file unwritable, so New
                // fails at creating the command file before any state change.
                Directory.CreateDirectory(@"\\fileserver\vc\var\avexvss.cmd");
                string before = File.ReadAllText(sample.FilePath);
                Assert.Contains("New-AvVirtualClient: Create Command File", PwshRunner.Run(sample, ModuleTests.NewClient));
                Assert.Equal(before, File.ReadAllText(sample.FilePath));
            }
        }

        [Fact]
        public void SetWhoseCmdFileCannotBeWritten_KeepsTheClient()
        {
            using (HostSample sample = new HostSample())
            {
                PwshRunner.Run(sample, ModuleTests.NewClient);
                // Same method for Set's new var dir: the client made by New must survive the
                // failed Set with the state text unchanged.
                Directory.CreateDirectory(@"\\fileserver\vc\var2\avexvss.cmd");
                string before = File.ReadAllText(sample.FilePath);
                Assert.Contains("Set-AvVirtualClient: Failed to configure", PwshRunner.Run(sample, "Set-AvVirtualClient -ClusterServiceName '" + ModuleTests.Group + "' -Vardir '\\\\fileserver\\vc\\var2'"));
                Assert.Equal(before, File.ReadAllText(sample.FilePath));
            }
        }

        [Fact]
        public void RemoveOfAMissingGroup_IsAnError()
        {
            using (HostSample sample = new HostSample())
            {
                // Removing a group that does not exist must report a failure in the output.
                Assert.Contains("Remove-AvVirtualClient: Failed", PwshRunner.Run(sample, "Remove-AvVirtualClient -ClusterGroup Nope"));
            }
        }
    }
}
