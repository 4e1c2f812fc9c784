/*
 * Drives the console's exchangedag plug-in through configure, configureproxy, view and remove, and
 * checks the cluster resources, services, cmd files and backup server client list that result;
 * DagErrorTests checks the jobs' refusals. Configure builds the shared configure argument list and
 * refuses to run on a machine with a default route. Each test runs inside its own HostSample, and
 * FailoverTests.Run asserts the exit code: 1 for success, 0 for a refused job.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WindowsHost;
using Xunit;

namespace ClusterConfig.Tests
{
    /// <summary>
    /// The Exchange DAG client. Its configuration pings the DAG client's address, so these tests run only
    /// inside a network namespace with no route out (stubs/WindowsHost/isolated-network).
    /// </summary>
    public class DagTests
    {
        /// <summary>
        /// On this Linux host a backslash is not a path separator, so these UNC strings name files
        /// in the current directory, which HostSample sets to its own work directory.
        /// </summary>
        internal const string VarDir = @"\\fileserver\dag\var";
        /// <summary>
        /// The cmd file on NODE2, reached through its admin share path, that configureproxy is
        /// expected to edit and remove deletes.
        /// </summary>
        internal const string ProxyCmdFile = @"\\NODE2\C$\Program Files\avs\var\avexvss.cmd";

        internal static string[] Configure(params string[] more)
        {
            // Skips the header row of /proc/net/route and fails if any destination column reads
            // 00000000, a default route, because configure pings the DAG client's address.
            Assert.DoesNotContain(File.ReadAllLines("/proc/net/route").Skip(1), line => line.Split('\t')[1] == "00000000");
            // Callers' extra flags follow the fixed set of plug-in, operation, server address, var
            // dir and sys dir.
            return new[] { "--plugin=exchangedag", "--operation=configure", "--mcsaddr=mcs.corp.example", "--vardir=" + VarDir, @"--sysdir=\\fileserver\dag\etc" }.Concat(more).ToArray();
        }

        [Fact]
        public void Configure_CreatesTheClientGroupAndRegisters()
        {
            using (HostSample sample = new HostSample())
            {
                // With --usesystemuser=false an account and password are passed, and the agent
                // service on NODE2 must then run as that account.
                Assert.Contains("Configuration completed successfully", FailoverTests.Run(1, Configure("--dagclientip=198.51.100.30", "--usesystemuser=false",
                    @"--avbackupuser=CORP\avbackup", "--avusrpasswd=Backup!2026", "--dagclient=DAGCLIENT1")));

                XElement ns = ClusterHost.Namespace(sample.State);
                XElement group = ClusterHost.Group(ns, "RENRILIO Garladex backup cluster client for CLUSTER1");
                // The new client group must hold exactly one Generic Service, one IP Address and
                // one Network Name resource, compared after sorting by type.
                Assert.Equal(new[] { "Generic Service", "IP Address", "Network Name" }, ClusterHost.ResourcesOf(ns, group).Select(r => HostState.Text(r, "Type")).OrderBy(t => t));
                Assert.Equal(@"CORP\avbackup", HostState.Text(Services.Find(sample.State, "NODE2", "Garladex Backup Agent for CLUSTER1"), "StartName"));
                // Configure writes only --federated into the cmd file in the given var dir and
                // leaves a cid.bin beside it.
                Assert.Equal(new[] { "--federated" }, File.ReadAllLines(VarDir + @"\avexvss.cmd"));
                Assert.True(File.Exists(VarDir + @"\cid.bin"));
                // The view then lists the client, its group and the sample's single network.
                Assert.Matches(@"DAG client:\s+DAGCLIENT1\s+Cluster group:\s+RENRILIO Garladex backup cluster client for CLUSTER1[\s\S]*Cluster network:\s+Cluster Network 1",
                    FailoverTests.Run(1, "--plugin=exchangedag", "--operation=view"));
            }
        }

        [Fact]
        public void ConfigureProxy_MarksTheNodesCmdFile()
        {
            using (new HostSample())
            {
                Assert.Contains("'NODE2' as the proxy node", FailoverTests.Run(1, "--plugin=exchangedag", "--operation=configureproxy", "--proxynode=NODE2"));
                // After configureproxy, NODE2's cmd file holds --federated followed by
                // --proxy-for-dag, and view reports NODE2 as the proxy.
                Assert.Equal(new[] { "--federated", "--proxy-for-dag" }, File.ReadAllLines(ProxyCmdFile));
                Assert.Matches(@"Existing proxy node:\s+NODE2", FailoverTests.Run(1, "--plugin=exchangedag", "--operation=view"));
            }
        }

        [Fact]
        public void Remove_ProxyNodeAndIpBasedClient()
        {
            using (HostSample sample = new HostSample())
            {
                FailoverTests.Run(1, "--plugin=exchangedag", "--operation=configureproxy", "--proxynode=NODE2");
                // remove without --dagclient takes out the proxy node, and the whole cmd file on
                // NODE2 disappears, not just the flag.
                Assert.Contains("Successfully removed the proxy node 'NODE2'", FailoverTests.Run(1, "--plugin=exchangedag", "--operation=remove"));
                Assert.False(File.Exists(ProxyCmdFile));

                // Configures a system-user client without --dagclient; remove then names it
                // Av-CLUSTER1 and must succeed.
                FailoverTests.Run(1, Configure("--dagclientip=198.51.100.30", "--usesystemuser=true"));
                Assert.Contains("Removal completed successfully", FailoverTests.Run(1, "--plugin=exchangedag", "--operation=remove", "--dagclient=Av-CLUSTER1"));
                XElement ns = ClusterHost.Namespace(sample.State);
                // Removal is checked on every side: no backup client group, no agent service on
                // the local node, no cid.bin and no client left on the sample backup server.
                Assert.DoesNotContain(HostState.Instances(ns, "MSCluster_ResourceGroup"), g => HostState.Text(g, "Name").Contains("backup cluster client"));
                Assert.Null(Services.Find(sample.State, HostState.LocalName, "Garladex Backup Agent for CLUSTER1"));
                Assert.False(File.Exists(VarDir + @"\cid.bin"));
                Assert.Empty(sample.State.Root.Element("BackupServer").Elements("Client"));
            }
        }
    }

    /// <summary>
    /// The checks of a DAG configuration.
    /// </summary>
    public class DagErrorTests
    {
        /// <summary>
        /// Each row must be refused with exit code 0: an IPv6 client address, an address already in
        /// use on the network, and a wrong password for the backup account.
        /// </summary>
        [Theory]
        [InlineData("Not a valid IPv4 address", "--dagclientip=2001:db8::5", "--usesystemuser=true")]
        [InlineData("already in use on the network", "--dagclientip=198.51.100.11", "--usesystemuser=true")]
        [InlineData("password of the backup user account is not valid", "--dagclientip=198.51.100.30", "--usesystemuser=false", @"--avbackupuser=CORP\avbackup", "--avusrpasswd=wrong")]
        public void BadClientOrAccount_IsRefused(string reason, params string[] more)
        {
            using (new HostSample())
            {
                Assert.Contains(reason, FailoverTests.Run(0, DagTests.Configure(more)));
            }
        }

        [Fact]
        public void ProxyNodeWithoutAKnownVarDir_IsRefused()
        {
            using (new HostSample())
            {
                // Removes NODE2's registry key ending in Services\avbackup and its Win32_Product
                // instance, so nothing on that node gives its var dir.
                HostState.Update(doc =>
                {
                    XElement node = HostState.FindMachine(doc, "NODE2");
                    node.Descendants("Key").Single(k => ((string)k.Attribute("Path")).EndsWith(@"Services\avbackup")).Remove();
                    node.Descendants("Instance").Single(i => (string)i.Attribute("Class") == "Win32_Product").Remove();
                });
                Assert.Contains("Unable to determine the var directory of the node 'NODE2'",
                    FailoverTests.Run(0, "--plugin=exchangedag", "--operation=configureproxy", "--proxynode=NODE2"));
                // With no var dir found, the cmd path would reduce to \avexvss.cmd; the assert
                // shows that file was not written.
                Assert.False(File.Exists(@"\avexvss.cmd"));
            }
        }

        [Fact]
        public void ExistingProxyNode_StopsConfigure()
        {
            using (new HostSample())
            {
                FailoverTests.Run(1, "--plugin=exchangedag", "--operation=configureproxy", "--proxynode=NODE2");
                // A proxy node set earlier blocks a later configure, and the message names that
                // node.
                Assert.Contains("'NODE2' is already configured as the proxy node", FailoverTests.Run(0, DagTests.Configure("--dagclientip=198.51.100.30", "--usesystemuser=true")));
            }
        }

        [Fact]
        public void SeveralNetworks_NeedNetworkName()
        {
            using (HostSample sample = new HostSample())
            {
                HostState.Update(doc =>
                {
                    // Copies the only network instance, renames the copy and inserts it after the
                    // original, so the cluster has two networks.
                    XElement network = HostState.Instances(ClusterHost.Namespace(doc), "MSCluster_Network").Single();
                    XElement second = new XElement(network);
                    HostState.SetText(second, "Name", "string", "Cluster Network 2");
                    network.AddAfterSelf(second);
                });
                // With two networks configure is refused until --networkname picks one; the same
                // arguments plus that flag then succeed.
                Assert.Contains("Specify the network with --networkname", FailoverTests.Run(0, DagTests.Configure("--dagclientip=198.51.100.30", "--usesystemuser=true")));
                Assert.Contains("Configuration completed successfully", FailoverTests.Run(1, DagTests.Configure("--dagclientip=198.51.100.30", "--usesystemuser=true", "--networkname=Cluster Network 2")));
            }
        }
    }
}
